/*
 * Runs the in-game panels: it toggles the crafting panel, swaps between two inventory pages and
 * writes block counts from the InventoryManager on the same object into Text objects found by
 * name. Crafting takes three of block 1 and adds one of the chosen type. Save stores the map and
 * this object's rounded position.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameUI : MonoBehaviour {

	/// <summary>
	/// Which inventory page is shown. Page 1 covers block types 1 to 4, and any other value covers
	/// 5 to 8.
	/// </summary>
	int invpage = 1;
	public GameObject inv1;
	public GameObject inv2;

	public GameObject craftpanel;
	private bool craftopen = false;

	public Button change;
	public Sprite right;
	public Sprite left;

	void Start () {
		inv1.SetActive(true);
		inv2.SetActive(false);
	}

	public void Save () {
		WorldSerializer.SaveMap ("TheMap");
		// The position is rounded to whole units before it is stored, so x 12.6 is saved as 13.
		GetComponent<InventoryManager> ().SavePos (Mathf.RoundToInt (transform.position.x), Mathf.RoundToInt (transform.position.y), Mathf.RoundToInt (transform.position.z));
	}

	public void OpenCloseCrafting () {
		if (craftopen) {
			craftopen = false;
			craftpanel.SetActive (false);
		} else {
			craftopen = true;
			craftpanel.SetActive (true);
		}
	}

	public void Craft (int block) {
		// Every recipe costs three of block 1, whatever block is chosen.
		if (GetComponent<InventoryManager>().GetBlockAmount(1) >= 3) {
			GetComponent<InventoryManager>().RemoveBlock(1, 3);
			if (block == 2) { GetComponent<InventoryManager> ().AddBlock (2, 1); }
			if (block == 3) { GetComponent<InventoryManager> ().AddBlock (3, 1); }
			if (block == 4) { GetComponent<InventoryManager> ().AddBlock (4, 1); }
			if (block == 5) { GetComponent<InventoryManager> ().AddBlock (5, 1); }
			if (block == 6) { GetComponent<InventoryManager> ().AddBlock (6, 1); }
			if (block == 7) { GetComponent<InventoryManager> ().AddBlock (7, 1); }
			if (block == 8) { GetComponent<InventoryManager> ().AddBlock (8, 1); }
		}
	}

	public void UpdateTextInventory () {
		if (invpage == 1) {
			for (int i = 1; i <= 4; i++) {
				// GameObject.Find only returns active objects, so the labels named Text1 to Text4
				// must be active whenever page 1 is shown.
				GameObject final = GameObject.Find ("Text" + i.ToString ());
				Text itemAmount = final.GetComponent<Text> ();
				itemAmount.text = GetComponent<InventoryManager> ().GetBlockAmount (i).ToString ();
			}
		} else {
			for (int i = 5; i <= 8; i++) {
				GameObject final = GameObject.Find ("Text" + i.ToString ());
				Text itemAmount = final.GetComponent<Text> ();
				itemAmount.text = GetComponent<InventoryManager> ().GetBlockAmount (i).ToString ();
			}
		}
	}

	public void Change () {
		if (invpage == 1) {
			inv1.SetActive (false);
			inv2.SetActive (true);
			invpage = 2;
			change.GetComponent<Image> ().sprite = left;
			// Counts are refreshed after the swap so the newly active labels show current values.
			GetComponent<GameUI>().UpdateTextInventory();
		} else {
			inv1.SetActive (true);
			inv2.SetActive (false);
			invpage = 1;
			change.GetComponent<Image> ().sprite = right;
			GetComponent<GameUI>().UpdateTextInventory();
		}
	}

}
