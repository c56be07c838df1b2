/*
 * Sets up and runs a playable level. Awake registers it as DBGameGlobal.currentLevel. Start wires
 * hints, audio, hotspot glints and cheat tints, writes the current scene names to the save, runs
 * ActionOnLoad, raises OnLevelLoaded and configures the back button. While enabled it adds play
 * time to GameSave.PlayerTime and listens for the controller's pre-load event to fade its music.
 * Update plays random ambient sounds and glints. The serializable classes below hold its audio and
 * hint settings.
 */
using UnityEngine;
using System.Collections.Generic;


public class Level : MonoBehaviour
{
	public string BackButtonScene;
	public ConditionHelper BackButtonCondition;
	public string ParentScene;
	public GameObject BackgroundObject;
	public bool ControlCamera = true;
	
	public LevelAudioOptions AudioOptions;
	public LevelHintSystem HintSystem;
	public ActionOnHelper ActionOnLoad;

	//Timers
	float AmbientTimer = 0.0f;
	float GlintTimer = 0.0f;
	
	float LevelStartTime = 0.0f;

    public static OnVoidDelegate OnLevelLoaded;
	
	List<ParticleSystem> RandomParticleList;
	int CurrentParticle = 0;

	static public Level instance
    {
        get
        {
            return DBGameGlobal.currentLevel;
        }
    }
    
    void Awake()
    {   
        // Opened before the globals exist, the level loads them and removes itself, so it never
        // becomes current.
        if (!DBGlobal.Exists)
        {
            DBGlobal.LoadDBGlobal();
            Destroy(gameObject);
            return;
        }

		DBGameGlobal.currentLevel = this;
    }

	public void Start()
	{
		// Only the registered current level runs setup.
		if (this != DBGameGlobal.currentLevel) return;

		if (DBGameGlobal.ResetInputAfterLevelLoad)
		{ 
			Debug.Log("Resetting everything after level load");
			FGSystem.enable = true;
			if(CameraControls.instance != null)
			{
				CameraControls.instance.Enable();
			}
		}

        BFG.StopAds();

		SetupHints();

		SetupAudio();

		SetupHitInfo();
		
		SetupCheats();
		
		// ParentScene, when set, overrides the scene name the controller loaded.
		GameSave.SetCurrentParentScene((ParentScene != string.Empty) ? ParentScene : GlobalSceneController.LoadedParentScene);
		GameSave.SetCurrentChildScene(GlobalSceneController.LoadedChildScene);

		ActionOnLoad.RunAction(gameObject);

        if (OnLevelLoaded != null)
        {
            OnLevelLoaded();
        }

        if (DBGameGlobal.Exists)
        {
            if (DBGameGlobal.BackButton != null)
            {
				// The back button is clickable whenever a back scene is set, but only navigates
				// when BackButtonCondition passes; otherwise its target is empty.
				DBGameGlobal.BackButton.collider.enabled = (BackButtonScene != string.Empty);
				DBGameGlobal.BackButton.ActionsOnClick.GoToScene = (BackButtonCondition.CheckConditions()) ? BackButtonScene : string.Empty;
            }
        }
	}
	
    
	void OnEnable()
	{
		// Unity calls Awake before OnEnable on the same object, so currentLevel is already set
		// when this check runs.
		if(DBGameGlobal.currentLevel != this)
			return;		
		
		StartGameTimer();

        GlobalSceneController.PreSceneLoadEvent += PreSceneLoad;
	}
	
	void OnDisable()
	{
        if (this != DBGameGlobal.currentLevel) return;
		
		EndGameTimer();
		
        GlobalSceneController.PreSceneLoadEvent -= PreSceneLoad;
		
	    // Clears music only when this level supplied its own, leaving other music untouched.
	    if (AudioOptions.LevelMusic != null)
	    {
	        GlobalAudioListener.Clear(AudioChannels.Music);
	    }
	}
	
	void OnDestroy()
	{
		// Runs for any destroyed Level, current or not, emptying the shared hotspot lists and the
		// current-level slot.
		DBGameGlobal.inventoryDrops.Clear();
		DBGameGlobal.navigationSpots.Clear();
		
	    DBGameGlobal.glintSpots.Clear();
		DBGameGlobal.currentLevel = null;
	}
    
    /// <summary>
    /// Invoked through the controller's PreSceneLoadEvent before the loading screen appears; fades
    /// level music out with zero duration.
    /// </summary>
    void PreSceneLoad()
    {
        if (AudioOptions.LevelMusic != null)
        {
            GlobalAudioListener.FadeOut(0.0f, AudioChannels.Music);
        }
    }

	void Update()
	{
		UpdateAudio();
	    
	    UpdateGlints();
	}
	
	#region GameTimers

	public void StartGameTimer()
	{
	    LevelStartTime = Time.time;
	}
	
	/// <summary>
	/// Adds the time since StartGameTimer to the saved total: with PlayerTime 100 and a start at 20
	/// s, reading at 50 s gives 130.
	/// </summary>
	public float CheckGameTimer()
	{
		return GameSave.PlayerTime + (Time.time - LevelStartTime);
	}
	
	public void EndGameTimer()
	{
		// OnDisable saves the total and OnEnable restarts the clock, so time spent disabled is not
		// counted.
		GameSave.PlayerTime = CheckGameTimer();
	}
	#endregion
	
    void UpdateGlints()
    {
	    if(GameSave.GamePlayMode != GameMode.RELAXED && DBGameGlobal.glintSpots.Count > 0)
	    {
			GlintTimer -= Time.deltaTime;
			if(GlintTimer < 0.0f)
			{
				{
					// Steps round-robin through the shuffled list, at most one full pass, to the
					// next non-null particle.
					for(int i = 0; i < RandomParticleList.Count; i++)
					{
						CurrentParticle = (CurrentParticle + 1) % RandomParticleList.Count;
						if(RandomParticleList[CurrentParticle] != null)
						{
                            HotSpot hotSpot = RandomParticleList[CurrentParticle].transform.parent.GetComponent<HotSpot>();
                            if (hotSpot != null)
                            {
                                if (!hotSpot.CheckIfValid() || !hotSpot.glint)
                                {
                                    // Returning leaves GlintTimer negative with CurrentParticle
                                    // already advanced, so the next frame tries the following
                                    // particle.
                                    return;
                                }
                            }
                            
							RandomParticleList[CurrentParticle].transform.localScale = Vector3.one;
							RandomParticleList[CurrentParticle].enableEmission = true;
							RandomParticleList[CurrentParticle].Play();
							this.StartCoroutine(this.StopGlint(CurrentParticle, RandomParticleList[CurrentParticle].duration));
							// The next glint comes two to five seconds after this one ends, less
							// the frame overshoot: a 1 s glint gives a 3 to 6 s gap.
							GlintTimer += Random.Range(RandomParticleList[CurrentParticle].duration+2.0f, RandomParticleList[CurrentParticle].duration+5.0f);
							break;
						}
					}
				}
			}
		}
    }
    
    /// <summary>
    /// Stops a particle by index after its duration. RandomParticleList is assigned only in
    /// SetupHitInfo, so the index still points at the same particle.
    /// </summary>
    System.Collections.IEnumerator StopGlint(int i, float delay)
    {
    	yield return new WaitForSeconds(delay);
    	
		if(RandomParticleList[i] != null)
		{
			RandomParticleList[i].Stop();			
			RandomParticleList[i].enableEmission = false;
		}
    }
	
    #region Hint Options

    void SetupHints()
    {
        // Items are collected from active children only when none were assigned.
        if (HintSystem.InventoryItems.Count == 0)
        {
            ScreenToInventory[] InventoryItems = GetComponentsInChildren<ScreenToInventory>(false);
            HintSystem.InventoryItems = new List<ScreenToInventory>(InventoryItems);
        }
    }
    #endregion
    
	#region Hotspot Options

	void SetupHitInfo()
	{
		if (!DBGameGlobal.Exists) return;
		
		HotSpot[] hotSpots = GetComponentsInChildren<HotSpot>();
	   	DBGameGlobal.navigationSpots.Clear();	    
		DBGameGlobal.glintSpots.Clear();
	    
		for (int i = 0; i < hotSpots.Length; i++)
		{
			if (hotSpots[i].ActionsOnClick.GoToScene != string.Empty)
			{
				DBGameGlobal.navigationSpots.Add(hotSpots[i]);
			}
			
			if (hotSpots[i].glint)
			{
				// Each glinting hotspot and dragger gets its own particle from GlintPrefab,
				// parented to it and placed 25 units along local negative z.
				ParticleSystem glint = Instantiate(DBGameGlobal.GlintPrefab) as ParticleSystem;
				glint.transform.parent = hotSpots[i].transform;
				glint.transform.localPosition = -Vector3.forward*25f;
				DBGameGlobal.glintSpots.Add(glint);
			}
		}
		
		Dragger[] dragObjects = GetComponentsInChildren<Dragger>();

		for (int i = 0; i < dragObjects.Length; i++)
		{
			if(dragObjects[i].glint)
			{
				ParticleSystem glint = Instantiate(DBGameGlobal.GlintPrefab) as ParticleSystem;
				glint.transform.parent = dragObjects[i].transform;
				glint.transform.localPosition = -Vector3.forward*25f;
				DBGameGlobal.glintSpots.Add(glint);
			}
		}
		
	    for (int i = 0; i < HintSystem.AdditionalNavigation.Count; i++)
	    {
            DBGameGlobal.navigationSpots.Add(HintSystem.AdditionalNavigation[i]);
	    }
	    
	    // The shuffled list fixes the glint order. All particles start stopped, so only
	    // UpdateGlints plays them.
	    RandomParticleList = Utils.ShuffleList<ParticleSystem>(DBGameGlobal.glintSpots);
		for (int i = 0; i < RandomParticleList.Count; i++)
		{
			RandomParticleList[i].Stop();
		}
		
	}	
	
	#endregion 


	#region Audio Options

	void SetupAudio()
	{
		if (AudioOptions.AmbientSamples.Length > 0)
		{
			AmbientTimer = UnityEngine.Random.Range(AudioOptions.AmbientRangeMin, AudioOptions.AmbientRangeMax);
		}
    
		if (AudioOptions.LevelEnvironment != null)
		{
		    GlobalAudioListener.enviromentObject.clip = AudioOptions.LevelEnvironment;
		    GlobalAudioListener.enviromentObject.Play();
		}
    
		// Music priority is a playlist when nothing is playing, then the level's own looping
		// track, then the jukebox if it is idle. The playlist starts at once or after 10 to 40
		// seconds.
		if (AudioOptions.PlaySongFromPlaylist.Length > 0 && !GlobalAudioListener.musicObject.isPlaying)
		{
		    Debug.Log("Pick from Playlist");
		    Invoke("PlaySongFromPlaylist", AudioOptions.PlaySongAtRandomTime ? Random.Range(10f, 40f) : 0f);
		}
		else if (AudioOptions.LevelMusic != null)
		{
		    Debug.Log("Get LevelMusic");
		    GlobalAudioListener.FadeOut(0, AudioChannels.Music);
		    Invoke("PlayLevelMusic", 1.0f);
		}
		else if (Jukebox.instance != null && !Jukebox.instance.IsPlaying)
		{
		    Debug.Log("Play from Jukebox");
		    GlobalAudioListener.FadeIn(1.0f, AudioChannels.Music);
		    Jukebox.instance.Play();
            Jukebox.instance.NextTrack();
		}
	}

	void PlayLevelMusic()
	{
		GlobalAudioListener.FadeIn(1.0f, AudioChannels.Music);
		GlobalAudioListener.musicObject.clip = AudioOptions.LevelMusic;
		GlobalAudioListener.musicObject.loop = true;
		GlobalAudioListener.musicObject.Play();
	}
	#endregion
	
	void SetupCheats()
	{
		int showCheats  = GameSave.GetInt( "cheats_enabled", 0 );
		
		// Only a stored value of 1 enables cheat tints: active hidden objects turn red and every
		// ScreenToInventory in the scene turns green.
		if( showCheats == 1 )
		{
		
			ScreenToInventory[] sceneItems = Object.FindObjectsOfType( typeof( ScreenToInventory ) ) as ScreenToInventory[];
			
			GameObject levelObject = instance.gameObject;
			
			if( levelObject.GetComponent<HiddenObjectGame>() )
			{
				for( int i = 0; i < HiddenObjectGame.instance.HiddenObjects.Count; i++ )
				{
					if( HiddenObjectGame.instance.HiddenObjects[i].Active )
					{
						HiddenObjectGame.instance.HiddenObjects[i].renderer.material.color = Color.red;
					}
				}
			}
			
			for( int i = 0; i < sceneItems.Length; i++ )
			{
				sceneItems[i].renderer.material.color = Color.green;
			}
			
		}
	}
	
	void UpdateAudio()
	{
		if (AudioOptions.AmbientSamples.Length > 0)
		{
		    if (AmbientTimer < 0)
		    {
				AudioClip ambientClip=AudioOptions.AmbientSamples[Random.Range(0, AudioOptions.AmbientSamples.Length)];
		        GlobalAudioListener.sfxObject.PlayOneShot(ambientClip);
				
				// The next gap is measured from the end of the clip: a 3 s clip with the default 2
				// to 15 range plays again after 5 to 18 s.
				AmbientTimer = ambientClip.length + UnityEngine.Random.Range(AudioOptions.AmbientRangeMin, AudioOptions.AmbientRangeMax); 
		    }
		    else
		    {
		        AmbientTimer -= Time.deltaTime;
		    }
		}
	}
    
	public void PlaySongFromPlaylist()
	{
		Jukebox.instance.SetPlaylist(AudioOptions.PlaySongFromPlaylist);
		Jukebox.instance.Play();
		GlobalAudioListener.musicObject.loop = false;
	}
}

[System.Serializable]
public class LevelAudioOptions
{
    public AudioClip LevelEnvironment;
    public AudioClip LevelMusic;
	public AudioClip[] AmbientSamples;
	/// <summary>
	/// Range in seconds for the random pause between ambient samples.
	/// </summary>
	public float AmbientRangeMin = 2.0f;
	public float AmbientRangeMax = 15.0f;
	
	public bool PlaySongAtRandomTime = false;
	public string PlaySongFromPlaylist = string.Empty;
}
	
[System.Serializable]
public class LevelHintSystem
{
	public GameObject ParticleOverride;
	public bool Enabled = true;
    public List<InventoryHint> InventoryHints = new List<InventoryHint>();
    public List<ScreenToInventory> InventoryItems = new List<ScreenToInventory>();
	

    public List<LevelHint> SceneHints = new List<LevelHint>();

    /// <summary>
    /// Extra hotspots counted as navigation alongside those with a GoToScene target.
    /// </summary>
    public List<HotSpot> AdditionalNavigation = new List<HotSpot>();
}

[System.Serializable]
public class LevelHint
{
    public ConditionHelper Condition;
    public Transform HintLocation;
    public Strings_t String;
	public bool Deplete = true;
}

[System.Serializable]
public class GlobalHint
    : LevelHint
{
    public List<string> RelevantLevels = new List<string>();
}

[System.Serializable]
public class InventoryHint
{
	public Inventory_Items_t ConditionalItem;
    public Transform HintLocation;
	public Strings_t String;
    public int Count = 1;
    public bool Deplete = true;
}
