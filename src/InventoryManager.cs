/*
 * Keeps a block inventory as nine comma-separated numbers in inv.txt under the persistent data
 * path. Slot 0 holds the pickaxe value and slots 1 to 8 hold block counts. Start creates inv.txt
 * and pos.txt with defaults if they are missing, then loads the inventory and refreshes the GameUI
 * labels. Each add or remove writes the whole array back to disk and refreshes the labels again.
 */
using UnityEngine;
using System.IO;

public class InventoryManager : MonoBehaviour {

	/// <summary>
	/// Filled by Load from the split file. Entries are parsed on every read, so a non-numeric entry
	/// makes int.Parse throw.
	/// </summary>
	public string[] invFile;
	private string blankFile = "1,0,0,0,0,0,0,0,0";
	private string blankPosFile = "50,100,50";
	//1: sand
	//2: cobble
	//3: sandbrick
	//4: wood
	//5: stonebrick
	//6: glass
	//7: brick
	//8: stone

	void Start () {
		if (!File.Exists(Application.persistentDataPath + "/inv.txt"))
		{
			FileStream fs = new FileStream(Application.persistentDataPath + "/inv.txt", FileMode.CreateNew);
			fs.Close();
			File.AppendAllText(Application.persistentDataPath + "/inv.txt", blankFile);
		}
		if(!File.Exists(Application.persistentDataPath + "/pos.txt"))
		{
			FileStream fs = new FileStream(Application.persistentDataPath + "/pos.txt", FileMode.CreateNew);
			fs.Close();
			File.AppendAllText(Application.persistentDataPath + "/pos.txt", blankPosFile);
		}
		Load();
		GetComponent<GameUI>().UpdateTextInventory();
	}

	public int GetPickaxe () {
		return int.Parse (invFile [0]);
	}

	public int GetBlockAmount (int bType) {
		// bType indexes the array directly, so it must be 0 to 8 for a nine-entry file.
		return int.Parse(invFile [bType]);
	}

	public void AddBlock (int bType, int amount) {
		int a = int.Parse(invFile [bType]);
		a += amount;
		invFile [bType] = a.ToString ();
		Save ();
	}

	public void RemoveBlock (int bType, int amount) {
		int a = int.Parse(invFile [bType]);
		a -= amount;
		invFile [bType] = a.ToString ();
		Save ();
	}

	public int BlockInt (string Name) {
		if (Name == "Sand") { return 1; }
		if (Name == "Cobble") { return 2; }
		if (Name == "Sandbrick") { return 3; }
		if (Name == "Wood") { return 4; }
		if (Name == "Stonebrick") { return 5; }
		if (Name == "Glass") { return 6; }
		if (Name == "Brick") { return 7; }
		if (Name == "Stone") { return 8; }
		// Unknown names map to 0, which is the pickaxe slot.
		return 0;
	}

	public void UpgradePickaxe (int newPick) {
		// Unlike AddBlock, this does not call Save, so the new value reaches disk only on a later
		// Save.
		invFile [0] = newPick.ToString ();
	}

	public void Load () {
		invFile = File.ReadAllText(Application.persistentDataPath + "/inv.txt").Split(',');
	}

	public void Save () {
		string str = string.Empty;
		// Exactly nine entries are written back, for example 1,0,3,0,0,0,0,0,0, with no trailing
		// comma.
		for (int i = 0; i <= 8; i++) {
			str += invFile [i];
			if (i != 8) { str += ","; }
		}
		File.WriteAllText(Application.persistentDataPath + "/inv.txt", str);
		Debug.Log (File.ReadAllText(Application.persistentDataPath + "/inv.txt"));
		GetComponent<GameUI>().UpdateTextInventory();
	}

	public void SavePos (int x, int y, int z) {
		File.WriteAllText(Application.persistentDataPath + "/pos.txt", x.ToString() + "," + y.ToString() + "," + z.ToString());
	}

}
