using UnityEngine;

/// <summary>
/// The options window: MenuRestartGUI's OPTIONS button opens it, and Enable_RealtimeReflections
/// reads the quality level chosen here.
/// </summary>
public class GameSettings : MonoBehaviour {
	public static int qualityLevel;
	public static bool GUIEnabled;

	void OnGUI () {
		if (!GUIEnabled) {
			return;
		}
		if (GUI.Button (new Rect (Screen.width / 2 + 120, Screen.height / 2 - 90, 200, 40), "LOW")) {
			qualityLevel = 0;
		}
		if (GUI.Button (new Rect (Screen.width / 2 + 120, Screen.height / 2 - 44, 200, 40), "MEDIUM")) {
			qualityLevel = 1;
		}
		if (GUI.Button (new Rect (Screen.width / 2 + 120, Screen.height / 2 + 2, 200, 40), "HIGH")) {
			qualityLevel = 2;
		}
		if (GUI.Button (new Rect (Screen.width / 2 + 120, Screen.height / 2 + 94, 200, 40), "BACK")) {
			GUIEnabled = false;
		}
	}
}
