/*
 * Provides the shared lifecycle of a minigame: starting, becoming the single current minigame,
 * enabling its colliders, pausing when hidden, winning and closing. Progress is saved per chapter
 * under keys prefixed by objGUID, so a won or started minigame keeps that state across loads. Run
 * registers the minigame as current and turns colliders on after a second, and Close unregisters
 * it and turns them off. Update forwards to UpdateMiniGame only while the minigame is current and
 * not complete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MinigameBehaviourOptions
{
	public bool DestroyOnWin;
	public bool AutoPauseResume = true;
	public bool DisableColliders = true;
}

public class MiniGame : MonoBehaviour 
{
	public  MinigameBehaviourOptions Options;

	public 	bool 				AutoStart;                                      
	public 	ActionOnHelper		OnWin;
	public 	ActionOnHelper		OnHelp;
	public 	ShowHide			OwnerShowHide;
	
	/// <summary>
	/// Prefix of every saved key for this minigame; changing it leaves the saved won, hint, started
	/// and start-time values under the old keys.
	/// </summary>
	public	string objGUID 		= Guid.NewGuid().ToString();
	public	bool 				AutoHideOnWin 		= true;
	
	public	List<GameObject>	HideDisabledColliders = new List<GameObject>();
	public	bool 				ShowHelpOnFirst = true;

	[HideInInspector]
	public	bool 				ControlEnabled = true;                         
	[HideInInspector]
	public bool					Complete;
	[HideInInspector]
	public MiniGames_t			CurrentMiniGame;

	[HideInInspector]
	public float				TimeStarted;

	public bool 				 Active				
	{ 
		get 
		{
			return CurrentGameData.instance.m_CurrentMiniGame == this && !Complete;
		} 
	}
	
	private bool AlreadyStarted
	{
		get
		{
			return GameSave.GetChapterBool(objGUID + "AlreadyStarted", false);
		}
		set
		{
			GameSave.SetChapterBool(objGUID + "AlreadyStarted", value);
		}
	}

	void OnEnable()
	{
		BaseOnEnable();
	}
	
	public virtual void BaseOnEnable()
	{
		if (OwnerShowHide == null)
		{
			OwnerShowHide = GetComponent<ShowHide>();
		}
		
		if (HasWonMinigame(objGUID))
		{
			Complete = true;
		}
	}
	
	void OnDisable()
	{
		BaseOnDisable();
	}
	
	public virtual void BaseOnDisable()
	{
	}
	
	void Start()
	{
		// Colliders start off unless this is already the current minigame.
		if (Active == false)
		{
			SetColliders(false);
		}
		
		if (AutoStart)
		{
			Begin();
		}
	}
	
	public void  Begin()
	{
		if(Complete == false && Active == false)
		{
			// The help hint runs automatically only the first time per chapter save.
			if (ShowHelpOnFirst && !GameSave.GetChapterBool("" + objGUID + "shownhint", false))
			{
				OnHelp.RunAction(gameObject);
				GameSave.SetChapterBool(objGUID + "shownhint", true);
			}
			
			Run();
		}
	}
	
	public void  Help()
	{
			OnHelp.RunAction(gameObject);
	}
	
	public virtual void Run()
	{
		
		if (Complete == false && Active == false)
		{
			AlreadyStarted = true;
			TimeStarted = GameSave.GetChapterInt("" + objGUID + "_minigame_start", -1);
			// A stored start time is reused; the default of -1 means none was saved, so the
			// current time is taken.
			TimeStarted = (TimeStarted < 0 ? Time.time : TimeStarted);
			CurrentGameData.instance.SetCurrentMiniGame(this);
			
			// Delayed so colliders come on a second after starting; Close cancels this if it is
			// still pending.
			Invoke("SetCollidersOn", 1.0f);
			if (OwnerShowHide != null)
			{
				if (OwnerShowHide.visible == false)
				{
					OwnerShowHide.Show();				
				}
			}
		}
	}
	public void  SetCollidersOn()
	{
		SetColliders(true);
	}
	
	public void ChangeVisibility(bool Showing)
	{
		// Visibility changes are ignored until the minigame has been started once or auto-starts.
		if (!AlreadyStarted && !AutoStart)
		{
			return;
		}
		
		if (Options.AutoPauseResume && Showing && !Active)
		{
			Run();
		}
		
		if (!Showing)
		{
			Close();
		}
	}
	
	
	public virtual void Close()
	{
		Debug.Log("MiniGame " + CurrentGameData.instance.m_CurrentMiniGame);

		// After a win, Complete makes Active false, so the owner is not hidden here; HideMiniGame
		// hides it separately.
		if (Active && OwnerShowHide != null)
		{
			if (OwnerShowHide.visible)
			{
				OwnerShowHide.Hide();
			}
		}
		
		if (CurrentGameData.instance != null)
		{
			if (CurrentGameData.instance.m_CurrentMiniGame == this)
			{
				CurrentGameData.instance.SetCurrentMiniGame(null);
			}
		}
		
		CancelInvoke("SetCollidersOn");
		SetColliders(false);

		if (Complete && Options.DestroyOnWin)
		{
				// Destruction waits for the owner's reveal duration, or happens at once when there
				// is no owner.
				var reveal = OwnerShowHide == null ? 0 : OwnerShowHide.hideProperties.revealDuration;
				Destroy(this.gameObject, reveal);
		}
	}
	
	public virtual void  Skip()
	{
		BFG.LogMiniGameSkipped(this.name);
		GameSave.SetGlobalInt("SkippedMinigames", GameSave.GetGlobalInt("SkippedMinigames") + 1);
		Win();
	}
	
	public virtual void  Reset()
	{
	}
	
	public virtual void Win()
	{
		Debug.Log("MiniGame " + name + " has been won.");

		Complete = true;
		GameSave.SetChapterInt(objGUID + "won", 1);
		OnWin.RunAction(gameObject);

		Debug.Log("MiniGame " + AutoHideOnWin);
		// Any help objects still showing are hidden once the game is won.
		for (int i = 0; i < OnHelp.ShowObjects.Length; ++i)
		{
			if (OnHelp.ShowObjects[i] != null)
			{
				OnHelp.ShowObjects[i].Hide();
			}
		}
		if (AutoHideOnWin)
		{
			HideMiniGame();
		}
	}
	
	public virtual void  UpdateMiniGame()
	{
	}
	
	public virtual void  HideMiniGame()
	{
		Close();
		if (OwnerShowHide != null)
		{
			if (OwnerShowHide.visible)
			{
				OwnerShowHide.Hide();				
			}
		}	
	}
	
	void Update()
	{
		if (Active)
		{
			UpdateMiniGame();
		}
	}
	
	public static bool HasWonMinigame(string guid)
	{
		return GameSave.GetChapterInt(guid + "won") > 0;
	}
	
	public void SetColliders(bool Enabled)
	{
		StartCoroutine(SetCollidersRoutine(Enabled));
	}
	
	public IEnumerator SetCollidersRoutine(bool Enabled)
	{
		// When this option is off, colliders are never toggled.
		if (Options.DisableColliders)
		{
			List<Collider> RunningColliderList = new List<Collider>();
			foreach (GameObject Collide in HideDisabledColliders)
			{
				Collider[] Colliders = Collide.GetComponentsInChildren<Collider>();
				RunningColliderList.AddRange(Colliders);
				foreach (Collider Col in Colliders)
				{
					Col.enabled = Enabled;
				}
			}
			
			// After the next physics step, each toggled collider's local position is reassigned to
			// its own value.
			yield return new WaitForFixedUpdate();
			
			foreach (Collider Col in RunningColliderList)
			{
				Col.transform.localPosition += Vector3.zero;
			}
		}
	}

	public bool HasWon() {
		return Complete;
	}

	public bool HasNotWon() {
		return !Complete;
	}

	public bool IsRunning() {
		return Active;
	}

	public bool IsNotRunning() {
		return !Active;
	}
}
