/*
 * Breakable chest. On load it pre-creates a hidden pickup from its destructable settings. When
 * hit, it plays its open animation, shows the pickup rising and fading, grants it through Accept
 * and destroys it. It then writes a save flag that makes later loads remove the chest.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DungeonChest : DungeonObject, DungeonDestructable {
	public DestructableSettings DestructSettings;

	public tk2dSpriteAnimator Animate;
	public string OpenAnimation;

	public DungeonSound SFXOnOpen;
	[HideInInspector] public bool Destroyed = false;

	/// <summary>
	/// The item is generated before the saved flag is checked.
	/// </summary>
	public override void Load(DungeonRoom Room) {
		base.Load(Room);
		GenerateItem();
		if (GameSave.GetGlobalBool(ObjectID + "Destoyed", false)) {
			Destroyed = false;
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Does nothing when an item already exists, so repeated loads do not create duplicates. The
	/// chosen prefab is replaced by a hidden instance parented to the chest.
	/// </summary>
	public void GenerateItem(bool Force = false) {
		if (DestructSettings.ItemLeftBehind == null) {
			DestructSettings.ItemLeftBehind = DestructSettings.GetItem(Force);
			if (DestructSettings.ItemLeftBehind != null) {
				DestructSettings.ItemLeftBehind = Instantiate(DestructSettings.ItemLeftBehind) as InGamePickup;
				DestructSettings.ItemLeftBehind.transform.parent = transform;
				DestructSettings.ItemLeftBehind.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Every call starts a routine, but only the first one proceeds, because Destroyed is set
	/// before the first wait.
	/// </summary>
	public void Hit() {
		StartCoroutine(OnDestructRoutine());
	}


	public IEnumerator OnDestructRoutine() {
		if (Destroyed) {
			yield break;
		}
		if (Animate == null) {
			Animate = GetComponent<tk2dSpriteAnimator>();
		}
		SFXOnOpen.Play();
		Destroyed = true;
		Animate.Play(OpenAnimation);
		// Waits for the open clip to finish, for example 10 frames at 20 fps waits 0.5s.
		float FrameDuration = Animate.GetClipByName(OpenAnimation).frames.Length / Animate.GetClipByName(OpenAnimation).fps;
		yield return new WaitForSeconds(FrameDuration);

		if (DestructSettings.ItemLeftBehind != null) {
			if (DestructSettings.ItemLeftBehind.name.Contains("Gold")) {
				// Gold quantity is five times the distribution value, floored, so 3.7 gives 18.
				DestructSettings.ItemLeftBehind.Amount = Mathf.FloorToInt(FormulaController.GetDistributionData("Gold") * 5);
			}
			DestructSettings.ItemLeftBehind.gameObject.SetActive(true);
			Go.to(DestructSettings.ItemLeftBehind.transform, 1f, new GoTweenConfig().setEaseType(GoEaseType.BounceOut).position(Vector3.up * 3, true));
			DestructSettings.ItemLeftBehind.SortToTop = true;
			DestructSettings.ItemLeftBehind.transform.position = transform.position + Vector3.right * 2;
			DestructSettings.ItemLeftBehind.collider.enabled = false;

			yield return new WaitForSeconds(0.5f);
			// Checked again because the item may have been destroyed during the wait.
			if (DestructSettings.ItemLeftBehind != null) {
				Go.to(DestructSettings.ItemLeftBehind.GetComponent<tk2dBaseSprite>(), 0.5f, new GoTweenConfig().colorProp("color", Color.clear, false));
			}
		}
		
		if (DestructSettings.ItemLeftBehind != null) {
			DestructSettings.ItemLeftBehind.Accept();
		}

		if (DestructSettings.ItemLeftBehind != null) {
			// The one-second delay lets the 0.5s fade finish before removal.
			Destroy(DestructSettings.ItemLeftBehind.gameObject, 1f);
			DestructSettings.ItemLeftBehind = null;
		}

		// This key matches the one read in Load, so the chest is removed the next time it loads.
		GameSave.SetGlobalBool(ObjectID + "Destoyed", true);
	}
}
