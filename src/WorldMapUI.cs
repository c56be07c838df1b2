/*
 * Cycles through a ring of windows, hiding the visible one and showing its neighbour. It then
 * points the tutorial vignette at the newly shown window's handler. Awake resets the formula
 * controller before the first window is set.
 */
using UnityEngine;

public class WorldMapUI : MonoBehaviour {
	public ShowHide[] Windows;
	
	public DBController_Tutorial TutorialHandle;
	
	public AudioClip ChangeWindowSound;
	
	void Awake() {
        FormulaController.Reset();
	}
	
	void Start() {
		TutorialHandle.SetVignette(Windows[0].GetComponent<DBControllerHandler>());
	}
	
	public void NextWindow() {
		int which = 0;
		// If several windows are visible the last one wins, and if none is visible index 0 is
		// used.
		for(int i = 0;i < Windows.Length;i++) {
			if(Windows[i].visible) {
				which = i;
			}
		}
		Windows[which].Hide();
		// Mathf.Repeat wraps the index, so with three windows, going forward from 2 gives 0.
		which = (int)Mathf.Repeat(which + 1, Windows.Length);
		Windows[which].Show();
		
		TutorialHandle.SetVignette(Windows[which].GetComponent<DBControllerHandler>());
		
		if(ChangeWindowSound != null) {
			GlobalAudioListener.PlayOnce(ChangeWindowSound, AudioChannels.SFX);
		}
	}
	public void PreviousWindow() {
		int which = 0;
		for(int i = 0;i < Windows.Length;i++) {
			if(Windows[i].visible) {
				which = i;
			}
		}
		Windows[which].Hide();
		// Wrapping backwards from 0 gives the last window.
		which = (int)Mathf.Repeat(which - 1, Windows.Length);
		Windows[which].Show();
		
		TutorialHandle.SetVignette(Windows[which].GetComponent<DBControllerHandler>());
		
		if(ChangeWindowSound != null) {
			GlobalAudioListener.PlayOnce(ChangeWindowSound, AudioChannels.SFX);
		}
	}
	
	public void GoToMainMenu() {
		GlobalSceneController.ChangeScene("Main_Menu", string.Empty);
	}
}
