using UnityEngine;

public class PlayerGUI : MonoBehaviour {

	public enum GuiState { None, Save, Load }
	public static GuiState currentGuiState;

	public GameObject savePanel;
	public GameObject loadPanel;

	void Update () {
		// PlayerScript sets the state with keys I and O; each panel shows while its state is on.
		savePanel.SetActive (currentGuiState == GuiState.Save);
		loadPanel.SetActive (currentGuiState == GuiState.Load);
	}

	public void Load () {
		StartCoroutine (WorldSerializer.LoadMap ("TheMap"));
		currentGuiState = GuiState.None;
	}

}
