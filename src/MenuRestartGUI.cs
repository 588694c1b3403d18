/*
 * Draws the end-of-race menu once JFinish enables it. MENU loads CarSelection, RESTART reloads the
 * scene named after the SceneName-tagged object, OPTIONS sets GameSettings.GUIEnabled, and two
 * image buttons open web pages.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class MenuRestartGUI : MonoBehaviour {
	public GUISkin gameSkin;
	public GameObject currentLevelObject;
	private string currentLevelName;
	public GUISkin cwsBadgeSkin;
	public Texture cwsBadge;
	public GUISkin btnTextureSkin;
	public Texture btnTexture;

	/// <summary>
	/// The tagged object is looked up in OnEnable, which runs before Start copies its name. With
	/// ExecuteInEditMode these callbacks also run in the editor.
	/// </summary>
	void OnEnable () {
		if (!currentLevelObject) {
			currentLevelObject = GameObject.FindWithTag ("SceneName");
		}
	}
	
	void Start () {
		currentLevelName = currentLevelObject.name;
	}
	
	void OnGUI () {
		GUI.skin = gameSkin;
		if (GUI.Button (new Rect (Screen.width / 2 - 100, Screen.height / 2 - 90, 200, 40), "MENU")) {
			// Disabling the component stops OnGUI from drawing the menu.
			enabled = false;
			Application.LoadLevel ("CarSelection");
		}
		if (GUI.Button (new Rect (Screen.width / 2 - 100, Screen.height / 2 + 46, 200, 40), "RESTART")) {
			enabled = false;
			Application.LoadLevel (currentLevelName);
		}
		if (GUI.Button (new Rect (Screen.width / 2 - 100, Screen.height / 2 + 94, 200, 40), "OPTIONS")) {
			GameSettings.GUIEnabled = true;
		}
		
		GUI.skin = cwsBadgeSkin;
		if (GUI.Button (new Rect (0, Screen.height - 110, 206, 58), cwsBadge)) {
			Application.OpenURL ("http://chrome.google.com/webstore/detail/speed-rally-pro/WEBSTORE_APP_ID");
		}
		GUI.skin = btnTextureSkin;
		if (GUI.Button (new Rect (1, Screen.height - 170, 84, 50), btnTexture)) {
			Application.OpenURL ("http://www.studio-games.example/");
		}
	}
}
