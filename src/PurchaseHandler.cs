/*
 * Hides the DisableIfUnlocked objects once the full game is unlocked, and offers purchase and
 * restore actions. Start subscribes to the unlock event and applies it at once if the game is
 * already unlocked, and OnDisable unsubscribes. In the editor both actions unlock directly instead
 * of calling the purchase or restore routines.
 */
using UnityEngine;

public class PurchaseHandler : MonoBehaviour {
	public static OnVoidDelegate MakePurchaseRequest;
	public static OnVoidDelegate MakeRestoreRequest;
	
	public GameObject[] DisableIfUnlocked = new GameObject[0];
	
	void Start() {
		if (DBGlobal.Exists && !DBGlobal.ShutdownInitiated) {
			DBGlobal.onUnlock += OnUnlock;
			if (DBGlobal.IsUnlocked) {
				OnUnlock();
			}
		}
	}
	
	void OnDisable() {
		if (DBGlobal.Exists && !DBGlobal.ShutdownInitiated) {
			DBGlobal.onUnlock -= OnUnlock;
		}
	}
	
	/// <summary>
	/// Invoked when the game is unlocked (either through purchasing it or restoring a purchase)
	/// </summary>
	void OnUnlock() {
		for(int i = 0;i < DisableIfUnlocked.Length;i++) {
			DisableIfUnlocked[i].SetActive(false);
		}
	}
	
	public void PurchaseGame() {
		if(Application.isEditor) {
			DBGlobal.UnlockFullGame();
		}
		else {
			DBGlobal.MakePurchase();
		}
	}
	
	public void RestoreGame() {
		if(Application.isEditor) {
			DBGlobal.UnlockFullGame();
		}
		else {
			DBGlobal.ActivatePreviousPurchase();
		}
	}
}
