/*
 * Handles a hotspot's secondary click by flying a hint particle from the hint button to a target
 * and, where it has text, showing hint text. SendHints tries an unwon hidden-object game first,
 * then the current level's inventory items, then its scene hints, and stops at the first that
 * fires. The particle coroutines hold HintSystemInProgress until the flight plus hang time has
 * passed, so repeat requests are ignored until then. Both ends of each flight are placed 10 units
 * in front of the main camera.
 */
using UnityEngine;
using System.Collections;

public class HintSystem : HotSpot
{
	public Strings_t	DefaultHintString;

	/// <summary>
	/// Set at the start of each particle coroutine and cleared at its end. When no particle prefab
	/// is found, it is cleared in the same frame.
	/// </summary>
	bool				HintSystemInProgress;

	/// <summary>
	/// A secondary click sends hints and still runs the base HotSpot behaviour.
	/// </summary>
	public override bool SecondaryClickAction (FGEvent message)
	{
		SendHints();
		return base.SecondaryClickAction (message);
	}

	public void SendHints()
	{
		// While a particle coroutine is running, further requests are ignored.
		if( HintSystemInProgress )
			return;

		HiddenObjectGame HOG = DBGameGlobal.currentHOG;
		// If no hidden item can be picked, control falls through to the level's inventory items
		// and scene hints.
		if(HOG != null)
		if(!HOG.GameWon)
		{
			HiddenObjects randomItem = HOG.GetRandomHiddenItem(true);

			if(randomItem != null)
			{
				// Picks a second random item, which may differ from the one checked for null.
				StartCoroutine( SendHintToHiddenObject(HOG.GetRandomHiddenItem(true)) );
				return;
			}
		}
		
		Level CurrentLevel = DBGameGlobal.currentLevel;
		if(CurrentLevel != null)
		{
			var SceneInventoryItems = CurrentLevel.HintSystem.InventoryItems;
			for(int i=0; i < SceneInventoryItems.Count; i++)
			{
				if(SceneInventoryItems[i]==null)
					continue;
				if(!SceneInventoryItems[i].CheckIfValid())
					continue;
				if(SceneInventoryItems[i].transform==null)
					continue;
				// Items with a disabled collider are skipped because they cannot be clicked.
				if(!SceneInventoryItems[i].collider.enabled)
					continue;
				
				StartCoroutine( SendHintToInventoryItem( SceneInventoryItems[i].transform ) );
				
				// The particle is sent whether or not this entry has text, and the return below
				// ends the search at this item either way.
				InventoryItem item = DBGameGlobal.inventoryController.FindInventoryItem(SceneInventoryItems[i].Inventory);
				
				if(item.String != Strings_t.NONE)
				{
					string HintText = StringDictionary.GetString(item.String, Actions_t.Hint);
					if(!string.IsNullOrEmpty(HintText))
					{
						StartCoroutine(ShowText( HintText ));
					}
				}

				return;
			}
			
			// Reached only when no inventory item passed every check above.
			var Hints = CurrentLevel.HintSystem.SceneHints;
			for(int i=0; i < Hints.Count; i++)
			{
				bool Run = false;
				// The first scene hint with a location or non-empty text wins. The scene hint's
				// conditions are not checked here.
				if(Hints[i].HintLocation != null)
				{
					Run = true;
					StartCoroutine(SendHintToHintLocation(Hints[i].HintLocation));
				}
				if(Hints[i].String != Strings_t.NONE)
				{
					string HintText = StringDictionary.GetString(Hints[i].String, Actions_t.Hint);
					if(!string.IsNullOrEmpty(HintText))
					{
						Run = true;
						StartCoroutine(ShowText( HintText ));
					}
				}
				
				if(Run)
					return;
				
			}
		}
	}
	public virtual IEnumerator SendHintToHiddenObject(HiddenObjects HiddenObject)
	{
		HintSystemInProgress = true;

		Object HintParticleObj = null;
		// Particle order: the hidden object's own override, then its game's override, then the
		// global HOParticle. Only the global one is created at a given position, but every result
		// is repositioned below.
		if( HiddenObject.ParticleOverride != null )
			HintParticleObj = Instantiate( HiddenObject.ParticleOverride );
		else if( HiddenObject.Game.ParticleOverride != null )
			HintParticleObj = Instantiate( HiddenObject.Game.ParticleOverride );
		else if( DBGameGlobal.HintSettings.HOParticle != null )
			HintParticleObj = Instantiate( DBGameGlobal.HintSettings.HOParticle, Vector3.zero, Quaternion.identity );

		// Only a ParticleSystem result is animated.
		ParticleSystem HintParticle = HintParticleObj as ParticleSystem;

		// If the chosen prefab is not a ParticleSystem, no sound plays and the flag clears at
		// once.
		if( HintParticle != null )
		{
			GlobalAudioListener.sfxObject.PlayOneShot( DBGameGlobal.HintSettings.HintSound );
			HintParticle.transform.position = GetHintButtonPos();
			Go.to( HintParticle.transform, DBGameGlobal.HintSettings.HintAnimationDuration, new GoTweenConfig().setEaseType(GoEaseType.CubicInOut).position(GetTopLayerPosition(HiddenObject.transform.position), false));

			// The wait below equals the destroy delay, so the flag clears when the particle is
			// removed. For example, a 1.5 second flight plus a 2 second hang gives 3.5 seconds.
			Destroy( HintParticle.gameObject, GetParticleDuration() );
			yield return new WaitForSeconds( GetParticleDuration() );
		}

		HintSystemInProgress = false;
	}
	
	public virtual IEnumerator SendHintToInventoryItem(Transform InventoryItem)
	{
		// Inventory items share the hint-location path, so they use the same level-override and
		// global particle choice.
		yield return StartCoroutine(SendHintToHintLocation(InventoryItem));
	}

	public virtual IEnumerator SendHintToHintLocation(Transform HintObject)
	{
		HintSystemInProgress = true;
		Object HintParticleObj = null;
		if( DBGameGlobal.currentLevel.HintSystem.ParticleOverride != null )
			HintParticleObj = Instantiate( DBGameGlobal.currentLevel.HintSystem.ParticleOverride, Vector3.zero, Quaternion.identity );
		// The level override wins over the global HintParticle.
		else if( DBGameGlobal.HintSettings.HintParticle != null )
			HintParticleObj = Instantiate( DBGameGlobal.HintSettings.HintParticle, Vector3.zero, Quaternion.identity );

		// The level override is a GameObject, the global particle a ParticleSystem.
		GameObject HintParticle = HintParticleObj is Component ? ((Component)HintParticleObj).gameObject : HintParticleObj as GameObject;

		// Particles of either type are handled by the same code, because both were reduced to a
		// GameObject above.
		if( HintParticle != null )
		{
			GlobalAudioListener.sfxObject.PlayOneShot( DBGameGlobal.HintSettings.HintSound );
			HintParticle.transform.position = GetHintButtonPos();
			Go.to( HintParticle.transform, DBGameGlobal.HintSettings.HintAnimationDuration, new GoTweenConfig().setEaseType(GoEaseType.CubicInOut).position(GetTopLayerPosition(HintObject.position), false));

			Destroy( HintParticle.gameObject, GetParticleDuration() );
			yield return new WaitForSeconds( GetParticleDuration() );
		}
		HintSystemInProgress = false;
	}

	float GetParticleDuration()
	{
		// Total particle lifetime is the flight time plus the hang time. For example, 1.5 + 2
		// gives 3.5 seconds.
		return DBGameGlobal.HintSettings.HintAnimationDuration + DBGameGlobal.HintSettings.HintHangDuration;
	}

	Vector3 GetHintButtonPos()
	{
		Vector3 buttonPos = transform.position - Vector3.forward;
		// The button's UI position is mapped into main-camera world space, and its depth is set to
		// match GetTopLayerPosition so both tween ends share one z.
		buttonPos = Utils.GetObjectToCameraPosition( transform, CameraControls.uiCamera, CameraControls.main );
		buttonPos.z = CameraControls.main.transform.position.z + 10f;
		return buttonPos;
	}

	Vector3 GetTopLayerPosition( Vector3 NewPosition )
	{
		// Only the depth changes; x and y of the target are kept.
		NewPosition.z = CameraControls.main.transform.position.z + 10f;
		return NewPosition;
	}

	public virtual IEnumerator ShowText( string StringToShow )
	{
		// The text is shown at once and the coroutine ends without touching HintSystemInProgress,
		// so text alone never blocks later hints.
		DBGameGlobal.headsUpText.ShowText(StringToShow);
		yield break;
	}
}
