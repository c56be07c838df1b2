/*
 * Shows the loaded scene index and a button that loads scene number scene.
 */
using UnityEngine;

public class SwitchScene : MonoBehaviour {
	
	public int scene;
	
	void OnGUI ()
	{
		GUI.Label(new Rect(200, 0, 180, 25), "Scene: " + Application.loadedLevel);
		if (GUILayout.Button("Switch Scene")) {
			Application.LoadLevel(scene);
		}
	}
	
}
