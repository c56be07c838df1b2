/*
 * Drives scene changes through one persistent controller stored in DBGlobal.sceneController, and
 * the static members forward to it. DoChangeScene only records the target scenes, trims audio and
 * arms the state machine. Update then moves one LoadingStage per frame. The stages show the
 * loading screen and wait out its duration, clear the old content, and load the global, primary
 * and child scenes in the slots named by the three load-order fields. They then hide the screen
 * and raise OnSceneLoad.
 */
using UnityEngine;

public class GlobalSceneController : MonoBehaviour
{
    public delegate void OnVoidDelegate();
    
	/// <summary>
	/// Each load order is the LoadStep index, 0 to 2, of a scene. Index 0 loads without additive
	/// mode and so replaces the open scenes, while later indices add to them.
	/// </summary>
	public int PrimarySceneLoadOrder = 1;
	public int SecondarySceneLoadOrder = 2;
	public int GlobalSceneLoadOrder = 0;
	
	private bool m_loadingNewPrimary = false;
    private bool m_isLoadingScene = false;
    private LoadingStage m_loadingStage = LoadingStage.Finished;

	/// <summary>
	/// Holds the target of the latest DoChangeScene, so it names the scene being loaded during the
	/// sequence and the loaded one afterwards.
	/// </summary>
	private string m_loadingParentScene = string.Empty;
	private string m_loadingChildScene = string.Empty;
	private string m_previousChapter = string.Empty;
    private event OnVoidDelegate OnSceneLoad;
    private event OnVoidDelegate PreSceneLoad;
	
	//Timers
	float CountdownTimer = 0.0f;
	
    static public bool Exists {get{return (DBGlobal.sceneController != null);} }

    static public void ChangeScene(string parentScene = "", string childScene = "")
    {
        DBGlobal.sceneController.DoChangeScene(parentScene, childScene);
    }

    static public void ReturnToPreviousChapter()
    {
        if (DBGlobal.sceneController.m_previousChapter == string.Empty)
        {
            DBGlobal.sceneController.m_previousChapter = DBGlobal.Settings.NonManagedScenes[0];
        }
        DBGlobal.sceneController.DoChangeScene(DBGlobal.sceneController.m_previousChapter);
    }

	static public string LoadedParentScene {get{return DBGlobal.sceneController.m_loadingParentScene;}}
	static public string LoadedChildScene {get{return DBGlobal.sceneController.m_loadingChildScene;} }

    /// <summary>
    /// These properties return and replace the private event's delegate, so callers can use += and
    /// -= on them, as Level does.
    /// </summary>
    static public OnVoidDelegate OnSceneLoadEvent { get { return DBGlobal.sceneController.OnSceneLoad; } set { DBGlobal.sceneController.OnSceneLoad = value; } }
    static public OnVoidDelegate PreSceneLoadEvent { get { return DBGlobal.sceneController.PreSceneLoad; } set { DBGlobal.sceneController.PreSceneLoad = value; } }

	void Start () 
	{
		FGSystem.SetupCameras();
		m_loadingParentScene = Application.loadedLevelName;
	}
		
	void OnEnable()
	{
		// If an instance already exists and it isn't this one, destroy this one
		if (DBGlobal.sceneController != null && DBGlobal.sceneController != this) 
		{
			// A second controller is removed at once, so every static call keeps reaching the
			// first instance.
			DestroyImmediate(gameObject);
		} 
		else 
		{
			DBGlobal.sceneController = this;
		}
	}

	void OnDisable()
	{
	    if (DBGlobal.sceneController == this)
	    {
	        DBGlobal.sceneController = null;
	    }
	}

    void DoChangeScene(string parentScene = "", string secondScene = "")
    {
        if (DBGameGlobal.Exists)
        {
            DBGameGlobal.Unpause();
        }
        
        // Taken before the target fields are overwritten, so it names the scene being left.
        m_previousChapter = LoadedParentScene;

        if (parentScene == string.Empty) 
        {
            parentScene = GameSave.GetCurrentParentScene();
        }
        
        if (parentScene == "Main_Menu" || parentScene == "WorldMap")
        {
            GlobalAudioListener.Clear();
        }
        else
        {
            // Clear out all but music
            GlobalAudioListener.Clear(AudioChannels.Enviromental, AudioChannels.EnviromentalSecond, AudioChannels.Movie, AudioChannels.SFX);
        }

        // Both checks run before m_loadingParentScene changes, so the second tests the scene being
        // left: entering a non-managed scene schedules the jukebox's CancelInvoke, and leaving one
        // schedules its Play.
        if (DBGlobal.IsNonManaged(parentScene))
        {
            if (Jukebox.instance != null)
                Jukebox.instance.Invoke("CancelInvoke", 0.5f);
        }
        else if (DBGlobal.IsNonManaged(m_loadingParentScene))
        {
            if (Jukebox.instance != null)
                Jukebox.instance.Invoke("Play", 1f);
        }

        if(parentScene != "Main_Menu")
            BFG.StopAds();
		
        m_loadingStage = LoadingStage.Loading;
        m_isLoadingScene = true;

        // A fresh primary load is needed when nothing was loaded, when the old scene is
        // non-managed, or, with chapters on, when the parent changes. A new child under the same
        // managed parent keeps the primary loaded. All three tests compare against the scene
        // before this change.
        m_loadingNewPrimary = (LoadedParentScene == string.Empty);
        m_loadingNewPrimary |= DBGlobal.IsNonManaged(LoadedParentScene);
        m_loadingNewPrimary |= DBGlobal.Settings.UseChapters && parentScene != LoadedParentScene;

		m_loadingParentScene = parentScene;
		m_loadingChildScene = secondScene;
    }

    void Update()
    {
        if (CountdownTimer > 0.0f)
        {
            CountdownTimer -= Time.deltaTime;
            return;
        }

        // While Unity reports a level load in progress, the stage machine waits.
        if (m_isLoadingScene && !Application.isLoadingLevel)
        {
            switch (m_loadingStage)
            {
                case LoadingStage.Loading:
                    if (DBGlobal.IsNonManaged(m_loadingParentScene))
                        break;
                    if (PreSceneLoad != null) PreSceneLoad();
                    if (DBGlobal.LoadingScreen != null)
                    {
                        DBGlobal.LoadingScreen.Show();
                        CountdownTimer = DBGlobal.LoadingScreen.Duration;
                    }
                    break;
                case LoadingStage.Initial:
                    if (DBGlobal.IsNonManaged(m_loadingParentScene))
                        break;
                    if (DBGlobal.Settings.UseFreshCanvas)
                    {
                        Application.LoadLevel("BlankScene");
                    }
                    else
                    {
                        DBGameGlobal.Clean(m_loadingNewPrimary);                        
                    }
                    Resources.UnloadUnusedAssets();
                    System.GC.Collect();
                    break;
				case LoadingStage.FirstLoad:
					// Slot 0 loads only with UseFreshCanvas or a fresh primary; otherwise the
					// existing scenes stay and slots 1 and 2 add to them.
					if (DBGlobal.Settings.UseFreshCanvas || m_loadingNewPrimary) 
						LoadStep(0);
					break;
				case LoadingStage.SecondLoad:
					LoadStep(1);
					break;
				case LoadingStage.ThirdLoad:
					LoadStep(2);
					break;			
                case LoadingStage.PostSceneLoad:
                    DestroyImmediate(GameObject.Find("BlankCameraToDestroy"));
                    if (DBGlobal.LoadingScreen != null)
                    {
                        DBGlobal.LoadingScreen.Hide();
                    }
                    if (OnSceneLoadEvent != null) OnSceneLoadEvent();
					if (Level.instance == null || Level.instance.AudioOptions.LevelMusic == null)
	                    GlobalAudioListener.FadeIn(1f, AudioChannels.Music);
					HideProgressDialog ();
		            m_isLoadingScene = false;
		            break;
				default:
		            m_isLoadingScene = false;
		            break;
            }
			
            FGSystem.SetupCameras();
            // The next stage is the LoadingStage with the next integer value, so the enum's
            // declared order is the order of the stages. Values past PostSceneLoad fall to the
            // default case, which ends the sequence.
            m_loadingStage = (LoadingStage)(((int)m_loadingStage)+1);
        } 
    }

	void LoadStep(int i)
	{
		// One scene loads per step: the first whose order equals the index. If two fields share a
		// value, the later one is never loaded. The child scene loads only when chapters are in
		// use.
		if (DBGlobal.GlobalGameScene != null && GlobalSceneLoadOrder == i)
			GlobalLoad(i != 0);				
		else if (PrimarySceneLoadOrder == i)
			PrimaryLoad(i != 0);	
	    else if(DBGlobal.Settings.UseChapters && SecondarySceneLoadOrder == i)
			SecondaryLoad(i != 0);
	}

	#region Load Functions

	void GlobalLoad(bool additive = false)
	{
		if (DBGlobal.IsNonManaged(m_loadingParentScene))
			return;
		
		if (additive)
			Application.LoadLevelAdditive(DBGlobal.GlobalGameScene);
		else
			Application.LoadLevel(DBGlobal.GlobalGameScene);
	}

	void PrimaryLoad(bool additive = false)
	{
		if (DBGlobal.IsNonManaged(m_loadingParentScene))
		{
			Application.LoadLevel(m_loadingParentScene);
		}
		else if (additive)
		{
			Application.LoadLevelAdditiveAsync(m_loadingParentScene);
		}
		else
		{
			Application.LoadLevel(m_loadingParentScene);
		}		
	}
	
	void SecondaryLoad(bool additive = false)
	{
		if (DBGlobal.IsNonManaged(m_loadingParentScene))
			return;
        
        // An empty or NONE child is resolved from the save, seeded with the chapter's starting
        // scene; if that still yields nothing, only a warning is logged.
        if (m_loadingChildScene == string.Empty || m_loadingChildScene == "NONE")
        {
            m_loadingChildScene = GameSave.GetCurrentChildScene(ChapterController.instance.StartingScene);
        }
       
        if (m_loadingChildScene != string.Empty && m_loadingChildScene != "NONE")
        {
            if (additive)
                Application.LoadLevelAdditiveAsync(m_loadingChildScene);
            else
                Application.LoadLevel(m_loadingChildScene);
        }
        else
        {
            Debug.LogWarning("No scene was available to load...");
        }
	}
	#endregion

	#region Progress Popup

	void ShowProgressDialog()
	{
	}
	
	void HideProgressDialog()
	{
		if (ChapterController.instance != null)
		{
		    ChapterController.instance.FadeScreenIn();
		}
	}

	#endregion
}
