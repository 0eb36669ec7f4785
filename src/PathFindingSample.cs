/*
 * Pressing G asks the PathFinder on this object for a path from here to endPos. Once pathReady is
 * set, Update steers the CharacterController toward each node in turn until the last one is
 * reached.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PathFindingSample : MonoBehaviour {

	public Transform endPos;
	bool followPath = false;
	int currentPathNode = 0;
	PathFinder pathFinder;
	CharacterController charCon;
	public float speed = 3;

	void Start( ) {
		charCon = GetComponent<CharacterController> ();
		pathFinder = GetComponent<PathFinder> ();
	}
	
	void Update () {
		if(Input.GetKeyDown(KeyCode.G))
		{
			StartCoroutine(MoveToPos ());
		}
		
		if (followPath && pathFinder.pathReady) {
			List<Vector3> pathPlaces = pathFinder.GetPath();
			// Nodes are block positions, so adding 0.5 on x and z aims at the block's centre.
			// Matching y to ours means only horizontal distance counts.
			Vector3 nextPos = pathPlaces[currentPathNode] + new Vector3(0.5f, 0, 0.5f);
			nextPos.y = transform.position.y;
			Vector3 dir = nextPos - transform.position;
			dir.y = 0;
			if (Vector3.Distance(nextPos, transform.position) < 0.1f) {
				if (currentPathNode == pathPlaces.Count - 1) {
					followPath = false;
					currentPathNode = 0;
				} else {
					currentPathNode++;
				}
			} else {
				charCon.SimpleMove(dir.normalized * speed);
			}
		}
	}
	
	IEnumerator MoveToPos ()
	{
		StartCoroutine(pathFinder.FindPath (World.GetBlockPos (transform.position), World.GetBlockPos(endPos.position)));
		while (!pathFinder.pathReady) {
			yield return null;
		}
		currentPathNode = 0;
		followPath = true;
	}
}
