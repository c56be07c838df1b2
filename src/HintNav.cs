/*
 * Gives the player one hint per press, working down a fixed priority list: the active mini-game,
 * the hidden-object game, inventory items, inventory hints, scene hints, global hints, and finally
 * a default text. A refill bar (a ShowHide) gates how often hints can be used. Start wires the
 * bar's show and hide actions so that using a hint starts a cycle that ends in HintReady. Most
 * hints send a particle from this button's screen position to the target, and the camera flies
 * there if the target is off screen. The component registers itself globally as "HintButton" while
 * enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HintNav : MonoBehaviour {

	public float HintZOffset = 10f;

	public ShowHide RefillBar;
	public GameObject HintIsReady;
	public GameObject HiddenObjectHintParticle;
	public GameObject TraversalHintParticle;

	public UIHeadsUpText HeadsUpTextOverride;

	public GameObject HiddenObjectHintParticle_CE;
	public GameObject TraversalHintParticle_CE;
	private bool ShowIsMeter;

	void OnEnable()
	{
		// Registered under "HintButton" only while enabled, so other code can find the active
		// button through DBGameGlobal.
		DBGameGlobal.SetGlobal( "HintButton", this );
	}

	void OnDisable()
	{
		DBGameGlobal.RemoveGlobal( "HintButton" );
	}

	// Use this for initialization
	void Start() {

		// In the "Epilogue" sub-save, each _CE particle that is assigned replaces its normal
		// counterpart. Unassigned ones leave the normal particle in place.
		if( GameSave.SubSave == "Epilogue" )
		{
			if ( HiddenObjectHintParticle_CE != null )
				HiddenObjectHintParticle = HiddenObjectHintParticle_CE;
			if ( TraversalHintParticle_CE != null )
				TraversalHintParticle = TraversalHintParticle_CE;
		}

		// The bar's visibility at start picks the mode. In meter mode, hiding queues a Show and
		// showing calls HintReady, so DisableHintReady's Hide leads back to HintReady. In the
		// other mode, the roles of Show and Hide are swapped.
		if( RefillBar.visible )
		{
			RefillBar.ActionsOnHide.methodReflects.Add( new MethodReflects(RefillBar, "Show", string.Empty, MethodReflects.ParseType.String ) );
			RefillBar.ActionsOnShow.methodReflects.Add( new MethodReflects(this, "HintReady", string.Empty, MethodReflects.ParseType.String ) );
			ShowIsMeter = true;
		}
		else
		{
			RefillBar.ActionsOnShow.methodReflects.Add( new MethodReflects(RefillBar, "Hide", string.Empty, MethodReflects.ParseType.String ) );
			RefillBar.ActionsOnHide.methodReflects.Add( new MethodReflects(this, "HintReady", string.Empty, MethodReflects.ParseType.String ) );
			ShowIsMeter = false;
		}
	}

	/// <summary>
	/// Cursor shared by scrolled inventory hints and the default hint strings, so each press can
	/// pick a different entry.
	/// </summary>
	int InternalHint = 0;
	/// <summary>
	/// Stops at the first source that produces a hint. The default-string branch does not return,
	/// so navigation-spot particles are also sent after a default text. A press is ignored while
	/// the bar is still animating (InProgress).
	/// </summary>
	public void Begin()
	{
		if( HeadsUpTextOverride == null )
			HeadsUpTextOverride = DBGameGlobal.headsUpText;

		if(RefillBar.InProgress)
			return;

		GlobalAudioListener.sfxObject.PlayOneShot( DBGameGlobal.HintSettings.HintSound );
		Debug.Log("Hinting at >> CurrentMiniGame");
		// A mini-game that is not yet won handles the hint itself through OnHelp. In this branch,
		// hint readiness is not consumed here.
		if(CurrentGameData.instance.m_CurrentMiniGame != null)
		if(!CurrentGameData.instance.m_CurrentMiniGame.HasWon())
		{
			CurrentGameData.instance.m_CurrentMiniGame.OnHelp.RunAction( CurrentGameData.instance.m_CurrentMiniGame.gameObject, null );
			return;
		}

		Debug.Log("Hinting at >> HiddenObjectGame");
		if(HiddenObjectGame.instance != null)
		if(!HiddenObjectGame.instance.GameWon)
		{
			// UsedGameHints is counted and readiness consumed even if SendHiddenObjectHint later
			// finds no item.
			StartCoroutine( SendHiddenObjectHint() );
			HiddenObjectGame.instance.UsedGameHints++;
			DisableHintReady();
			return;
		}

		Debug.Log("Hinting at >> InventoryItems ("+Level.instance.HintSystem.InventoryItems.Count+")");
		// The first item that is non-null, valid and not ignored gets a particle. This always
		// consumes readiness, since there is no Deplete flag.
		if( Level.instance.HintSystem.InventoryItems.Count > 0 )
		{
			// loop through items, find first viable + activate
			for(int i=0; i < Level.instance.HintSystem.InventoryItems.Count; i++)
			{
				ScreenToInventory Item = Level.instance.HintSystem.InventoryItems[i];
				if(Item != null)
				if(Item.CheckIfValid())
				if(!Item.IgnoreHints)
				{
					Debug.Log("Hinting at >> Level.instance.HintSystem.ParticleOverride ("+Level.instance.HintSystem.ParticleOverride+")");
					StartCoroutine( SendHintParticlesToLocation(Item.transform, Level.instance.HintSystem.ParticleOverride) );
					Debug.Log("Hinting at >> DisableHintReady");
					DisableHintReady();
					return;
				}
			}
		}

		Debug.Log("Hinting at >> InventoryHints: "+ Level.instance.HintSystem.InventoryHints.Count );
		if(Level.instance.HintSystem.InventoryHints.Count > 0)
		{

			for(int ix=0; ix < Level.instance.HintSystem.InventoryHints.Count; ix++)
			{
				int hintIndex = ix;
				// With scrolling on, each pass advances the cursor before reading. For example,
				// with 3 hints and InternalHint 0, the order checked is 1, 2, 0, so the next press
				// starts from a different hint.
				if(DBGameGlobal.HintSettings.ScrollThroughSceneHints)
				{
					InternalHint = (InternalHint + 1) % Level.instance.HintSystem.InventoryHints.Count;
					hintIndex = InternalHint;
				}
				
				InventoryHint Hint = Level.instance.HintSystem.InventoryHints[hintIndex];

				InventoryItem HeldItem = InventoryController.instance.FindInInventory( Hint.ConditionalItem );

				// A hint applies only when the player holds at least Hint.Count of its conditional
				// item.
				if(HeldItem != null)
					if(HeldItem.Count >= Hint.Count)
						if( RunHint( Hint.String, Hint.HintLocation, Hint.Deplete ) )
							return;
			}

		}

		Debug.Log("Hinting at >> SceneHints");
		if(Level.instance.HintSystem.SceneHints.Count > 0)
		{

			for(int i=0; i < Level.instance.HintSystem.SceneHints.Count; i++)
			{
				if(RunLevelHint( Level.instance.HintSystem.SceneHints[i] ))
					return;
			}

		}


		Debug.Log("Hinting at >> DBGameGlobal.OtherHints");
		// GLOBAL
		if(DBGameGlobal.HintSettings.OtherHints.Count > 0)
		{

			for(int i=0; i < DBGameGlobal.HintSettings.OtherHints.Count; i++)
			{
				if(RunGlobalHint( DBGameGlobal.HintSettings.OtherHints[i] ))
					return;
			}

		}

		Debug.Log("Hinting at >> DBGameGlobal.DefaultHintString "+DBGameGlobal.HintSettings.DefaultHintString.Count);
		if(DBGameGlobal.HintSettings.DefaultHintString.Count > 0)
		{
			// The modulo keeps the shared cursor in range, because scene-hint scrolling may have
			// left it larger than this list. For example, a cursor of 5 with 3 strings shows index
			// 2, then becomes 3.
			InternalHint = InternalHint % DBGameGlobal.HintSettings.DefaultHintString.Count;
			Debug.Log( StringDictionary.GetString( DBGameGlobal.HintSettings.DefaultHintString[InternalHint], Actions_t.Hint ) );
			HeadsUpTextOverride.ShowText( StringDictionary.GetString( DBGameGlobal.HintSettings.DefaultHintString[InternalHint], Actions_t.Hint ) );
			InternalHint++;
		}

		// Every navigation spot gets a particle. Spots without a ShowHide must pass CheckIfValid,
		// and spots with one must be visible.
		if( Level.instance != null )
			for(int i=0; i < DBGameGlobal.navigationSpots.Count; i++)
			{


				ShowHide sh  = DBGameGlobal.navigationSpots[i].GetComponent<ShowHide>();
				if( (sh == null && DBGameGlobal.navigationSpots[i]!=null && DBGameGlobal.navigationSpots[i].CheckIfValid()) || (sh != null && Utils.IsObjectVisible(sh.gameObject)) )
					StartCoroutine(SendHintParticlesToLocation( DBGameGlobal.navigationSpots[i].transform, Level.instance.HintSystem.ParticleOverride ));
			}
	}

	/// <summary>
	/// Fires only when the hint exists, its conditions hold, and its location is either absent or
	/// visible. Returns whether RunHint actually showed something.
	/// </summary>
	public bool RunLevelHint( LevelHint LevelHint )
	{
		if(LevelHint != null)
		if(LevelHint.Condition.CheckConditions())
		{
			if(LevelHint.HintLocation == null || Utils.IsObjectVisible(LevelHint.HintLocation.gameObject))
			if( RunHint( LevelHint.String, LevelHint.HintLocation, LevelHint.Deplete, Level.instance.HintSystem.ParticleOverride ) )
				return true;
		}

		return false;
	}

	/// <summary>
	/// Like RunLevelHint, but also requires the currently loaded parent scene to be listed in
	/// RelevantLevels.
	/// </summary>
	public bool RunGlobalHint( GlobalHint GlobalHint )
	{
		if(GlobalHint != null)
		if(GlobalHint.Condition.CheckConditions())
		if(GlobalHint.RelevantLevels.Contains( GlobalSceneController.LoadedParentScene ))
		if( RunHint( GlobalHint.String, GlobalHint.HintLocation, GlobalHint.Deplete, Level.instance.HintSystem.ParticleOverride ) )
			return true;

		return false;
	}

	/// <summary>
	/// Returns true if a particle was sent or a non-empty text was shown. Deplete then decides
	/// whether readiness is consumed. A location that is not visible rejects the hint outright,
	/// without showing its text.
	/// </summary>
	public bool RunHint( Strings_t String, Transform Location, bool Deplete, GameObject ParticleOverride = null)
	{
		bool Run = false;
		if(Location != null)
		{
			if(!Utils.IsObjectVisible(Location.gameObject))
				return false;

			// Particle fallback order: the caller's override, then the global HintParticle, then
			// TraversalHintParticle.
			if( ParticleOverride == null )
				ParticleOverride = DBGameGlobal.HintSettings.HintParticle == null ? null : DBGameGlobal.HintSettings.HintParticle.gameObject;
			if( ParticleOverride == null )
				ParticleOverride = TraversalHintParticle;
		}

		if(Location != null)
		{
			StartCoroutine( SendHintParticlesToLocation( Location, ParticleOverride ) );
			Run = true;
		}

		if(String != Strings_t.NONE)
		{
			string HintText = StringDictionary.GetString(String, Actions_t.Hint);
			if(HintText != string.Empty)
			{
				HeadsUpTextOverride.ShowText(HintText);
				Run = true;
			}
		}

		if(Run)
		{
			if(Deplete)
			{
				DisableHintReady();
				Debug.Log("Ran the function (DisableHintReady)");
			}
			return true;
		}
		return false;
	}

	public void DisableHintReady()
	{
		if(ShowIsMeter)
			RefillBar.Hide();
		else
			RefillBar.Show();

		if( HintIsReady != null ) HintIsReady.SetActive(false);
	}

	public void HintReady()
	{
		if( HintIsReady != null ) HintIsReady.SetActive(true);
		return;
	}

	/// <summary>
	/// Flies a particle from this button to the target along a curve for 2 seconds with cubic
	/// ease-out, holds it for 3 seconds, then destroys it. The caller does not wait for this.
	/// </summary>
	public IEnumerator SendHintParticlesToLocation(Transform targetObj,  GameObject ParticlePrefab = null ) {

		Debug.Log(ParticlePrefab);
		if(ParticlePrefab == null) 
			ParticlePrefab = TraversalHintParticle;
		Debug.Log(ParticlePrefab);
		
		if(ParticlePrefab == null) {
			Debug.LogWarning("TraversalHintParticle Particle is null");
			yield break;
		}

		
		Debug.Log("Calc From Positional Data");
		// Converts the button's UI-camera position to the main camera. Both ends are then placed
		// HintZOffset in front of the camera's z, so the particle stays in one depth plane.
		Vector3 fromPos = Utils.GetObjectToCameraPosition(transform, CameraControls.uiCamera, CameraControls.main);
		fromPos.z = CameraControls.main.transform.position.z + HintZOffset;
		Vector3 toPos = new Vector3(targetObj.transform.position.x, targetObj.transform.position.y, fromPos.z);
		toPos.z = CameraControls.main.transform.position.z + HintZOffset;
		
		
		Debug.Log("Place better if off screen");
		// Targets near an edge are pulled inward by half their size. If the adjusted point is
		// already on screen, the camera does not move.
		AlignToScreen(ref toPos, targetObj);
		bool OnScreen = IsOnScreen(toPos);


		Debug.Log("Inst. the object");
		GameObject particle = Instantiate(ParticlePrefab, fromPos, Quaternion.identity) as GameObject;
		// Parented to the level, so the particle goes away with the level if the level is
		// destroyed first.
		particle.transform.parent = Level.instance.transform;
		if( CameraControls.instance != null && !OnScreen )
			CameraControls.instance.FlyTo( toPos );

		Debug.Log("Move. the object");
		yield return StartCoroutine(Go.to(particle.transform, 2f, new GoTweenConfig().positionPath(new GoSpline( GenerateCurvedPath(fromPos, toPos), false), false, GoLookAtType.None,null).setEaseType(GoEaseType.CubicOut)).waitForCompletion());
		
		yield return new WaitForSeconds(3f);
		Destroy(particle);
	}
	
	
	/// <summary>
	/// Attaches a particle to a random hidden item and flies the camera to that item. The saved
	/// PlayerHintCount is incremented only when an item is found.
	/// </summary>
	IEnumerator SendHiddenObjectHint() {

		if(HiddenObjectHintParticle == null) {
			Debug.LogWarning("HiddenObjectHintParticle is null");
			yield break;
		}
		
		HiddenObjects item = HiddenObjectGame.instance.GetRandomHiddenItem(true);
		
		if(item != null) {

			GameSave.SetGlobalInt("PlayerHintCount", GameSave.GetGlobalInt("PlayerHintCount", 0)+1);

			GameObject particle = Instantiate( HiddenObjectHintParticle ) as GameObject;
			// The particle is parented to the item but starts at the button's position. Tweening
			// its local position to (0,0,-10) then moves it onto the item, slightly toward the
			// camera.
			particle.transform.parent = item.transform;
			Vector3 newPos = Utils.GetObjectToCameraPosition(transform, CameraControls.uiCamera, CameraControls.main);
			newPos.z = CameraControls.main.transform.position.z + 10f;
			particle.transform.position = newPos;
			Go.to(particle.transform, 2f, new GoTweenConfig().setEaseType(GoEaseType.CubicOut).localPosition(Vector3.forward * -10f, false));

			if( CameraControls.instance != null )
				CameraControls.instance.FlyTo( item.transform.position );

			Destroy(particle.gameObject, 4f);
		}

		yield break;
	}

	
	/// <summary>
	/// The bounds are a rectangle centred on the world origin with the main camera's orthographic
	/// half-extents. Its y is the top edge, which is why the y tests compare against y and y minus
	/// height. A point outside any edge is moved half the target's size back inward, using the tk2d
	/// sprite scale when a sprite is present.
	/// </summary>
	public void AlignToScreen(ref Vector3 pos, Transform targetObj) {
		
		Rect ScreenCoordinates = new Rect(Camera.main.orthographicSize * Camera.main.aspect * -1, Camera.main.orthographicSize, Camera.main.orthographicSize * Camera.main.aspect * 2, Camera.main.orthographicSize * 2);
		
		Vector3 TargetObjSize = targetObj.transform.localScale;
		if(targetObj.GetComponent<tk2dBaseSprite>())
			TargetObjSize = 	 targetObj.GetComponent<tk2dBaseSprite>().scale;
		
		if(pos.x < ScreenCoordinates.x)
			pos.x += TargetObjSize.x/2;
		
		if(pos.x > ScreenCoordinates.x + ScreenCoordinates.width)
			pos.x -= TargetObjSize.x/2;
		
		if(pos.y > ScreenCoordinates.y)
			pos.y -= TargetObjSize.y/2;
		
		if(pos.y < ScreenCoordinates.y - ScreenCoordinates.height)
			pos.y += TargetObjSize.y/2;
	}
	
	
	/// <summary>
	/// Only x and y of the screen point are tested against the pixel rectangle.
	/// </summary>
	public bool IsOnScreen(Vector3 pos) {
		if(!(new Rect(0, 0, Screen.width, Screen.height)).Contains(Camera.main.WorldToScreenPoint( pos )))
			return false;
		return true;
		
	}
	
	
	/// <summary>
	/// The bend is a quarter of the vertical distance. For example, from y=0 to y=8, arcCoef is 2,
	/// giving points at y 2, 2, 6, 8, 8. The first and last points are repeated, and every point
	/// uses fromPos.z.
	/// </summary>
	public Vector3[] GenerateCurvedPath(Vector3 fromPos, Vector3 toPos) {
		
		float arcCoef = (toPos.y - fromPos.y)/4f;
		
		return new []{
			new Vector3(fromPos.x,                 fromPos.y+arcCoef,      fromPos.z),
			new Vector3(fromPos.x,                 fromPos.y+arcCoef,      fromPos.z),
			new Vector3(toPos.x,                   toPos.y-arcCoef,        fromPos.z),
			toPos,
			toPos
		};
	}
}
