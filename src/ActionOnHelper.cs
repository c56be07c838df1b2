/*
 * Runs one configured batch of game-world effects when something triggers it, reading each setting
 * from the option objects it owns (text, audio, animation, minigame, scene and data settings).
 * RunAction is the entry point: it first checks a per-object saved flag, then applies the effects
 * in a fixed order, ending with the step that can change whether the trigger fires again. Revert
 * takes back only the states the action added. CalculateDuration estimates how long the visible
 * effects last, so a caller can wait for them. Between calls, the only state kept is PlayAudioTime
 * and the objects cached inside the option classes.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ActionOnHelper
{
	/// <summary>
	/// Three-way switch used by SceneActionSettings; NoChange leaves the target as it is.
	/// </summary>
	public enum DisableEnableSetting
	{
		NoChange,
		Disable,
		Enable
	}

	/// <summary>
	/// Applied after every other effect: Enabled and Disabled toggle go's collider, SpamPrevention
	/// turns off HotSpot input and invokes EnableCollider after 1.5 seconds, and DisablePermanently
	/// also saves a flag that makes later RunAction calls return early.
	/// </summary>
	public enum SwitchFlagSetting
	{
		NoChange,
		SpamPrevention,
		Enabled,
		Disabled,
		DisablePermanently
	}

	public string methodName = string.Empty;
	
	public MonoBehaviour reflectTo;

	public string GoToScene = string.Empty;

	public ShowHide[] ShowObjects = new ShowHide[0];

	public ShowHide[] HideObjects = new ShowHide[0];

	public States_t[] AddState = new States_t[0];

	public States_t[] RemoveState = new States_t[0];

	public TextShow TextOptions = new TextShow();

	public AudioOptions AudioOptions = new AudioOptions();

	public List<MethodReflects> methodReflects = new List<MethodReflects>();

	public SwitchFlagSetting ActionEnabledTo;

	public Widget[] StartWidgets = new Widget[0];

	public MinigameOptions MinigameOptions = new MinigameOptions();

	public ActionAnimationOptions AnimationOptions = new ActionAnimationOptions();

	public DataOptions DataOptions = new DataOptions();

	/// <summary>
	/// Earliest Time.time at which the sound may play again; it is set to the end of the last clip,
	/// so repeated triggers don't overlap it.
	/// </summary>
	private float PlayAudioTime;
	
	public SceneActionSettings SceneActions = new SceneActionSettings();

	/// <summary>
	/// Removes each non-NONE state listed in AddState; states taken away through RemoveState are
	/// not restored.
	/// </summary>
	public void Revert()
	{
		for (int i = 0; i < AddState.Length; i++)
		{
			if (AddState[i] != States_t.NONE)
			{
				CurrentGameData.instance.RemoveState(AddState[i]);
			}
		}
	}

	/// <summary>
	/// Later steps see the game state already changed by earlier ones; for example, a state added
	/// here is present by the time the reflected methods run.
	/// </summary>
	public void RunAction(GameObject go, object[] parameters = null)
	{
		// The key is the object's name GUID plus a fixed suffix, read with default true, so an
		// object that never wrote the key runs normally.
		string nameGUID = Utils.GetNameGUID(go);
		
		if(!GameSave.GetChapterBool(nameGUID+"ActionOnHelperEnabled", true))
		{
			// A permanently disabled trigger loses its collider each time it reaches this point.
			if(go.collider != null)
			{
				go.collider.enabled = false;
			}
			
			return;
		}
			
		// Text goes to the explicit text mesh if one is set, otherwise to the heads-up text,
		// otherwise only to the log.
		if (TextOptions.String != Strings_t.NONE)
		{
			if (TextOptions.OptionalTarget != null)
			{
				TextOptions.OptionalTarget.text = StringDictionary.GetString(TextOptions.String, TextOptions.Action);
				TextOptions.OptionalTarget.Commit();
			}
			else if (UIHeadsUpText.instance != null)
			{
				UIHeadsUpText.instance.ShowText(StringDictionary.GetString(TextOptions.String, TextOptions.Action));
			}
			else
			{
				Debug.Log("No Target for Text");
			}
		}

		// Removals run before additions, so a state listed in both arrays ends up present.
		for (int i = 0; i < RemoveState.Length; i++)
		{
			if (RemoveState[i] != States_t.NONE)
			{
				CurrentGameData.instance.RemoveState(RemoveState[i]);
			}
		}
		
		for (int j = 0; j < AddState.Length; j++)
		{
			if (AddState[j] != States_t.NONE)
			{
				CurrentGameData.instance.AddState(AddState[j]);
			}
		}

		// SendMessage calls methodName by name on the target's GameObject; an empty name only
		// logs.
		if (reflectTo != null)
		{
			if (methodName.Length == 0)
			{
				Debug.Log("Please assign method name for reflectTo for " + reflectTo.gameObject.name);
			}
			else
			{
				reflectTo.SendMessage(methodName);
			}
		}

		if (methodReflects != null)
		{
			for (int j = 0; j < methodReflects.Count; j++)
			{
				methodReflects[j].Run();
			}
		}

		if (ShowObjects != null)
		{
			ShowHide[] showObjects = ShowObjects;
			foreach (ShowHide showHide in showObjects)
			{
				if (showHide != null)
				{
					showHide.Show(true, true);
				}
			}
		}

		if (HideObjects != null)
		{
			ShowHide[] hideObjects = HideObjects;

			foreach(ShowHide showHide in hideObjects)
			{
				if(showHide != null)
				{
					showHide.Hide(true, true);
				}
			}
		}

		if (StartWidgets != null)
		{
			Widget[] startWidgets = StartWidgets;
			foreach (Widget widget in startWidgets)
			{
				widget.Begin();
			}
		}

		// Example: a 2-second clip played at Time.time 10 sets PlayAudioTime to 12, so a trigger
		// at 11 stays silent. With no source set, a scene change sends the sound to the transition
		// object and anything else sends it to the effects object.
		if (AudioOptions.playSound != null && Time.time > PlayAudioTime)
		{
			if (AudioOptions.audioSource == null && GoToScene != string.Empty)
			{
				GlobalAudioListener.transObject.PlayOneShot(AudioOptions.playSound);
			}
			else if(AudioOptions.audioSource == null)
			{
				GlobalAudioListener.sfxObject.PlayOneShot(AudioOptions.playSound);
			}
			else
			{
				AudioOptions.audioSource.audio.PlayOneShot(AudioOptions.playSound);
			}
			PlayAudioTime = Time.time + AudioOptions.playSound.length;
		}

		// ChangePlaylist defaults to empty, which leaves the playlist alone.
		if (AudioOptions.ChangePlaylist != string.Empty)
		{
			Jukebox.instance.SetPlaylist(AudioOptions.ChangePlaylist);
		}

		// Without a scene controller the level loads directly; otherwise the controller handles
		// the change.
		if (GoToScene != null && GoToScene.Length != 0)
		{
			if (!GlobalSceneController.Exists)
			{
				Application.LoadLevel(GoToScene);
			}
			else if (GlobalSceneController.Exists)
			{
				GlobalSceneController.ChangeScene(GoToScene, string.Empty);
			}
		}

		// The animation index is passed as a float to each sprite's Play; AdditionalSprites must
		// be non-null here, but null entries in it are skipped.
		if (AnimationOptions.PlayAnimation != -1)
		{
			tk2dAnimatedSprite animatedSprite = go.GetComponent<tk2dAnimatedSprite>();
			if (animatedSprite != null)
			{
				animatedSprite.Play((float)AnimationOptions.PlayAnimation);
			}
			
			for(int i = 0; i < AnimationOptions.AdditionalSprites.Length; ++i )
			{
				if( AnimationOptions.AdditionalSprites[i] == null )
				{
					continue;
				}
				
				AnimationOptions.AdditionalSprites[i].Play( (float)AnimationOptions.PlayAnimation );
			}
		}

		if (AnimationOptions.PlayAnimatedSequence != -1 && go.animation != null)
		{
			go.animation.Play();
		}

		// Names pair with animations by index, and an animation with no matching non-null name
		// plays its default clip; for example, three animations and one name play names[0] once
		// and then the default twice.
		if (AnimationOptions.PlayOtherAnimation != null)
		{
			for (int k = 0; k < AnimationOptions.PlayOtherAnimation.Length; k++)
			{
				if (k < AnimationOptions.OtherAnimName.Length && AnimationOptions.OtherAnimName[k] != null)
				{
					AnimationOptions.PlayOtherAnimation[k].Play(AnimationOptions.OtherAnimName[k]);
				}
				else
				{
					AnimationOptions.PlayOtherAnimation[k].Play();
				}
			}
		}

		// The controller found or added for the first go is stored in the shared SwitchSprite
		// entry, so later calls reuse it whatever go they pass. A SpriteController is added only
		// when go has a tk2dBaseSprite.
		if (AnimationOptions.SwitchSprite.Collection != null && AnimationOptions.SwitchSprite.SpriteID >= 0)
		{
			if (AnimationOptions.SwitchSprite.Controller == null)
			{
				AnimationOptions.SwitchSprite.Controller = go.GetComponent(typeof(SpriteController)) as SpriteController;
				if (AnimationOptions.SwitchSprite.Controller == null && go.GetComponent<tk2dBaseSprite>() != null)
				{
					AnimationOptions.SwitchSprite.Controller = go.AddComponent<SpriteController>();
				}
			}
			if (AnimationOptions.SwitchSprite.Controller != null)
			{
				AnimationOptions.SwitchSprite.Controller.SwitchSprite(AnimationOptions.SwitchSprite.Collection, AnimationOptions.SwitchSprite.SpriteID);
			}
		}

		if (AnimationOptions.SwitchExt != null && AnimationOptions.SwitchExt.Sprite != null)
		{
			// FromExtension holds comma-separated suffixes, and each one is switched to
			// ToExtension; "_a,_b" makes two calls. Parts are not trimmed, so "_a, _b" passes "
			// _b".
			string[] fromExtensions = AnimationOptions.SwitchExt.FromExtension.Split(',');
			for (int m = 0; m < fromExtensions.Length; m++)
			{
				Utils.SwitchSpriteExt(AnimationOptions.SwitchExt.Sprite, fromExtensions[m], AnimationOptions.SwitchExt.ToExtension);
			}
		}
		
		if(DataOptions.Achievement != string.Empty)
		{
			AchievementScript.AddAchievement(DataOptions.Achievement);
		}

		// The prefab is created and begun only while no instance is held in InstantiatedObject.
		if (MinigameOptions.InstantiateFromPrefab != null && MinigameOptions.InstantiatedObject == null)
		{
			MinigameOptions.InstantiatedObject = Object.Instantiate(MinigameOptions.InstantiateFromPrefab) as MiniGame;
			MinigameOptions.InstantiatedObject.Begin();
		}

		if (MinigameOptions.HideCurrentMinigame)
		{
			if(CurrentGameData.CurrentMinigame == null)
			{
				Debug.Log("Trying to Hide Minigame that isn't set");
			}
			else
			{
				CurrentGameData.instance.m_CurrentMiniGame.HideMiniGame();
			}
		}

		// Destroy with zero delay takes effect at the end of the frame, not immediately.
		if (MinigameOptions.DestroyObject != null)
		{
			Object.Destroy(MinigameOptions.DestroyObject, 0f);
		}

		if (SceneActions.CameraControls == DisableEnableSetting.Disable)
		{
			if (CameraControls.instance != null)
			{
				CameraControls.instance.Disable();
			}
		}
		else if (SceneActions.CameraControls == DisableEnableSetting.Enable && CameraControls.instance != null)
		{
			CameraControls.instance.Enable();
		}
		
		// Hint changes apply only when the global object and its hint settings exist; the
		// replacement string is set before additions and removals.
		if(DBGameGlobal.Exists)
		{
			if(DBGameGlobal.HintSettings != null)
			{
				if(SceneActions.ChangeGlobalHintString != Strings_t.NONE)
				{
					DBGameGlobal.HintSettings.ChangeString(SceneActions.ChangeGlobalHintString);
				}
				
				if(SceneActions.AddGlobalHintStrings.Length > 0)
				{
					DBGameGlobal.HintSettings.AddStrings(SceneActions.AddGlobalHintStrings);
				}
				
				if(SceneActions.RemoveGlobalHintStrings.Length > 0)
				{
					DBGameGlobal.HintSettings.RemoveStrings(SceneActions.RemoveGlobalHintStrings);
				}	
			}
		}		

		// Both input systems are switched together, so neither keeps accepting input on its own.
		if (SceneActions.GlobalInput == DisableEnableSetting.Disable)
		{
			FGSystem.enable = false;
			tk2dUIManager.Instance.InputEnabled = false;
		}
		else if (SceneActions.GlobalInput == DisableEnableSetting.Enable)
		{
			FGSystem.enable = true;
			tk2dUIManager.Instance.InputEnabled = true;
		}

		if (SceneActions.BackButton == DisableEnableSetting.Disable)
		{
			DBGameGlobal.BackButton.collider.enabled = false;
		}
		else if (SceneActions.BackButton == DisableEnableSetting.Enable)
		{
			DBGameGlobal.BackButton.collider.enabled = true;
		}

		// Objectives are added before others are removed, and every entry is passed on, including
		// default-initialized ones.
		if (CurrentGameData.instance != null)
		{
			for (int j = 0; j < SceneActions.ObjectiveOptions.ObjectiveToAdd.Length; j++)
			{
				CurrentGameData.instance.AddObjective(SceneActions.ObjectiveOptions.ObjectiveToAdd[j]);
			}

			for (int j = 0; j < SceneActions.ObjectiveOptions.ObjectiveToRemove.Length; j++)
			{
				CurrentGameData.instance.RemoveObjective(SceneActions.ObjectiveOptions.ObjectiveToRemove[j]);
			}
		}

		// The HUD is looked up by its global name on every call.
		if(SceneActions.HUDAction == SceneActionSettings.ShowHideActionEnum.Show)
		{
			DBGameGlobal.GetGlobal("HeadsUpDisplay").GetComponent<ShowHide>().Show(false, true);
		}
		else if(SceneActions.HUDAction == SceneActionSettings.ShowHideActionEnum.Hide)
		{
			DBGameGlobal.GetGlobal("HeadsUpDisplay").GetComponent<ShowHide>().Hide(false, true);
		}
		
		if(SceneActions.InventoryBarAction == SceneActionSettings.ShowHideActionEnum.Show)
		{
			InventoryController.instance.ShowInventory(false);
		}
		else if(SceneActions.InventoryBarAction == SceneActionSettings.ShowHideActionEnum.Hide)
		{
			InventoryController.instance.HideInventory(false);
		}
		
		// Runs last, so the trigger's collider is settled after all other effects; NoChange falls
		// through every branch.
		if(ActionEnabledTo == SwitchFlagSetting.Enabled)
		{
			go.collider.enabled = true;
		}
		else if(ActionEnabledTo == SwitchFlagSetting.Disabled)
		{
			go.collider.enabled = false;
		}
		else if(ActionEnabledTo == SwitchFlagSetting.SpamPrevention)
		{
			// HotSpot input is cut at once, and the HotSpot's EnableCollider method is invoked by
			// name 1.5 seconds later.
			go.GetComponent<HotSpot>().enableInput = false;
			go.GetComponent<HotSpot>().Invoke("EnableCollider", 1.5f);
		}
		else if(ActionEnabledTo == SwitchFlagSetting.DisablePermanently)
		{
			if(go.collider != null)
			{
				go.collider.enabled = false;
			}
			
			// Writing false under the same key checked at the top makes every later RunAction
			// return early.
			string s = Utils.GetNameGUID(go);
			GameSave.SetChapterBool(s+"ActionOnHelperEnabled", false);	
		}
	}

	/// <summary>
	/// Returns the longest of the effect durations, not their sum. Example: show 0.5 s, hide 1.2 s,
	/// clip 0.8 s and a scene change with a 1 s loading screen give max(0.5, 1.2, 0.8, 2) = 2. Null
	/// show/hide entries and animations without a clip count as 0, and with nothing configured the
	/// result is 0.
	/// </summary>
	public float CalculateDuration()
	{
		float maxDuration = 0f;

		for (int i = 0; i < ShowObjects.Length; i++)
		{
			float duration = ShowObjects[i] == null ? 0f : ShowObjects[i].showProperties.revealDuration;
			if (duration > maxDuration)
			{
				maxDuration = duration;
			}
		}

		for (int i = 0; i < HideObjects.Length; i++)
		{
			float hideDuration = HideObjects[i] == null ? 0f : HideObjects[i].hideProperties.revealDuration;
			if (hideDuration > maxDuration)
			{
				maxDuration = hideDuration;
			}
		}

		for (int i = 0; i < AnimationOptions.PlayOtherAnimation.Length; i++)
		{
			float length = AnimationOptions.PlayOtherAnimation[i].clip == null ? 0f : AnimationOptions.PlayOtherAnimation[i].clip.length;
			if (length > maxDuration)
			{
				maxDuration = length;
			}
		}

		if (!string.IsNullOrEmpty(GoToScene))
		{
			// Loading time counts as twice the loading screen's Duration.
			float loadingScreenTime = DBGlobal.LoadingScreen.Duration * 2f;
			if (loadingScreenTime > maxDuration)
			{
				maxDuration = loadingScreenTime;
			}
		}

		return maxDuration;
	}
}
