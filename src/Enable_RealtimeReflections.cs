/*
 * Once a second, switches the RealtimeReflections component on this object on or off according to
 * GameSettings.qualityLevel. At levels 0 and 1 it is turned off and the fixed cubemap is assigned
 * to the listed renderers' materials; at level 2 it is turned back on, and any other level changes
 * nothing.
 */
using UnityEngine;

public class Enable_RealtimeReflections : MonoBehaviour {
	public Cubemap cubemap;
	public Renderer[] renderers;
	private int qualityLevel;
	private RealtimeReflections realtimeReflections;

	void Start () {
		realtimeReflections = gameObject.GetComponent("RealtimeReflections") as RealtimeReflections;
		qualityLevel = GameSettings.qualityLevel;
		InvokeRepeating ("UpdateActivation", 0.0f, 1.0f);

	}
	
	void UpdateActivation () {
		qualityLevel = GameSettings.qualityLevel;
		if (qualityLevel == 0) {
			realtimeReflections.enabled = false;
			SetUpRenderers();
		} 
		if (qualityLevel == 1) {
			realtimeReflections.enabled = false;
			SetUpRenderers();
		} 
		if (qualityLevel == 2) {
			realtimeReflections.enabled = true;
		} 
	}

	void SetUpRenderers () {
		foreach(Renderer renderer in renderers) {
			if(renderer.sharedMaterials != null) {
				foreach(Material material in renderer.sharedMaterials) {
					// Materials without a _Cube slot are skipped. Shared materials are edited, so
					// the cubemap reaches every renderer that uses them.
					if(material.HasProperty("_Cube")) {
						material.SetTexture("_Cube", cubemap);
					}
				}
			}
		}
	}
}
