using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A cell the walker can stand in, as World.GetPathNode builds it: the cost of the step into it
/// and the estimate of what is left to the end.
/// </summary>
public class PathNode {

	public Vector3 position;
	public int cost;
	public int distance;

}

public class PathFinder : MonoBehaviour {

	public bool pathReady = false;
	List<Vector3> path = new List<Vector3> ();
	Vector3[] directions = { Vector3.forward, Vector3.back, Vector3.left, Vector3.right };

	/// <summary>
	/// A* over block cells. The neighbours of a cell are the path nodes one step away in the four
	/// horizontal directions. Where no path exists pathReady stays false.
	/// </summary>
	public IEnumerator FindPath (Vector3 start, Vector3 end)
	{
		pathReady = false;
		path.Clear ();
		Dictionary<Vector3, int> costs = new Dictionary<Vector3, int> ();
		Dictionary<Vector3, int> open = new Dictionary<Vector3, int> ();
		Dictionary<Vector3, Vector3> cameFrom = new Dictionary<Vector3, Vector3> ();
		HashSet<Vector3> closed = new HashSet<Vector3> ();
		costs [start] = 0;
		open [start] = 0;

		while (open.Count > 0) {
			// the open cell with the lowest cost plus estimate is taken next
			Vector3 current = start;
			int best = int.MaxValue;
			foreach (KeyValuePair<Vector3, int> cell in open) {
				if (cell.Value < best) {
					best = cell.Value;
					current = cell.Key;
				}
			}
			if (current == end) {
				while (current != start) {
					path.Insert (0, current);
					current = cameFrom [current];
				}
				pathReady = true;
				yield break;
			}
			open.Remove (current);
			closed.Add (current);

			foreach (Vector3 dir in directions) {
				PathNode node = World.GetPathNode (current + dir, end);
				if (node == null || closed.Contains (node.position))
					continue;
				int cost = costs [current] + node.cost;
				if (!costs.ContainsKey (node.position) || cost < costs [node.position]) {
					costs [node.position] = cost;
					cameFrom [node.position] = current;
					open [node.position] = cost + node.distance;
				}
			}
		}
	}

	public List<Vector3> GetPath () {
		return path;
	}
}
