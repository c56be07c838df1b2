/*
 * Runs the title menu: on start it shows the saved player's name, opens player entry when no
 * players exist, starts menu audio, and fires the configured actions for unlock, missing internet
 * and a prior rating. Begin enters the start scene through a coroutine that first sends the player
 * to name or game-mode selection if required, then fades out and hands off to the global scene
 * controller. The player and game-mode panels get a back reference so they can call into this
 * menu.
 */
using UnityEngine;
using System.Collections;

public class MainMenuController : MonoBehaviour
{
    public string WelcomeBackMessage = string.Empty;

    public GameObject PlayerWelcomeObject;
    public tk2dTextMesh PlayerNameObject;
    
    public bool RequirePlayerSelect;
    public PlayerEntryController PlayerEntryObject;

    public bool RequireGameMode;
    public GameModeController GameModeObject;

    public string StartScene;
    public string EpilogueScene;

    public AudioClip MenuMusic;
    public AudioClip MenuAmbient;

    public ActionOnHelper ActionIfUnlocked;
    public ActionOnHelper ActionIfNoWifi;
    public ActionOnHelper ActionOnRated;

    public GameObject ContinueButton;

    public ShowHide FadeOutShowObject;

    public float FadeOutWait = 0.35f;

    /// <summary>
    /// Set once a scene change passes its checks, so repeated Begin calls start only one
    /// transition; nothing here resets it.
    /// </summary>
    bool CurrentlyChangingScene = false;

    string DefaultName = string.Empty;

    void Start()
    {
        DBGlobal.CheckVersion();
        
        // Passing false treats the saved name as returning, so WelcomeBackMessage is prefixed;
        // with message "Welcome back, " and name Player1 the label reads "Welcome back, Player1".
        ChangePlayerName(GameSave.CurrentPlayerName, false);

        if (this.PlayerEntryObject != null)
        {
            this.PlayerEntryObject.MainMenu = this;
            // With no saved players the entry panel opens at once, and the Continue button is
            // hidden further down.
            if (GameSave.Players.Count == 0)
                this.PlayerEntryObject.Show();
        }

        if (this.GameModeObject != null)
        {
            this.GameModeObject.MainMenu = this;
        }

        if (MenuMusic != null)
            GlobalAudioListener.Play(MenuMusic, AudioChannels.Music, true);
        if (MenuAmbient != null)
        {
            GlobalAudioListener.Play(MenuAmbient, AudioChannels.Enviromental, true);
            GlobalAudioListener.ChangeVolume(0.25f, AudioChannels.Enviromental);
        }

        if (DBGlobal.IsUnlocked)
            OnUnlock();
        
        if (!Utils.InternetReachable())
            ActionIfNoWifi.RunAction(gameObject);

        // Any non-empty saved HasRated value counts as rated, so the rated action runs on each
        // menu load; the OnRating event covers ratings made while the menu is open.
        if (GameSave.GetString("HasRated", string.Empty) != string.Empty)
            OnRating();

        if (this.ContinueButton != null && GameSave.Players.Count == 0)
            ContinueButton.SetActive(false);

        if (!DBGlobal.IsUnlocked)
            DBMobileInterface.StartAds();

       BFG.LogMainMenuShown();

        FGSystem.enable = true;
        tk2dUIManager.Instance.InputEnabled = true;
    }

    /// <summary>
    /// Paired with OnDisable so the static events stop calling this menu once it is disabled.
    /// </summary>
    void OnEnable()
    {
        DBGlobal.onUnlock += OnUnlock;
        BFG.OnRating += OnRating;
    }

    void OnDisable()
    {
        DBGlobal.onUnlock -= OnUnlock;
        BFG.OnRating -= OnRating;
    }

    void OnUnlock()
    {
        ActionIfUnlocked.RunAction(gameObject);
    }

    void OnRating()
    {
        ActionOnRated.RunAction(gameObject);
    }

    public void ShowAchievements()
    {
        DBMobileInterface.ShowAchievements();
    }

    public void ChangePlayerName(string newName, bool firstTime = true)
    { 
        if (this.PlayerNameObject != null)
        {
            string welcomeBackMessage = (firstTime ? string.Empty : WelcomeBackMessage);
            // "_Default" marks no chosen player: the label shows DefaultName and the welcome
            // object is hidden, though the message prefix still applies when firstTime is false.
            if (newName == "_Default")
            {
                newName = DefaultName;
                if (PlayerWelcomeObject != null)
                    this.PlayerWelcomeObject.SetActive(false);
            }
            else if (this.PlayerWelcomeObject != null)
                this.PlayerWelcomeObject.SetActive(!firstTime);
            this.PlayerNameObject.text = welcomeBackMessage + newName;
            this.PlayerNameObject.Commit();
        }
    }

    public void ChangeGameMode(GameMode mode)
    {
        GameSave.GamePlayMode = mode;
    }

    public void ChangeStartingScene(string NewStartingScene)
    {
        this.StartScene = NewStartingScene;
    }

    /// <summary>
    /// Also called from GameModeController.Confirm; clears SubSave and reloads CurrentRound from
    /// the save before the guarded scene change.
    /// </summary>
    public void Begin()
    {
        GameSave.SubSave = string.Empty;
        GameSave.CurrentRound = GameSave.GetInt("CurrentRound", 0);
        ChangeScene(StartScene);
    }

    public void Clear()
    {
    }

    private void ChangeScene(string Scene)
    {
        if (!CurrentlyChangingScene)
            StartCoroutine(ChangeSceneRoutine(Scene));
    }

    /// <summary>
    /// Exits early, without setting CurrentlyChangingScene, when a required player or game mode is
    /// missing, so Begin can run again once the panel is completed.
    /// </summary>
    IEnumerator ChangeSceneRoutine(string Scene)
    {
        if (this.PlayerEntryObject != null && GameSave.PlayerName == "_Default" && this.RequirePlayerSelect)
        {
            this.PlayerEntryObject.Show();
            yield break;
        }

        if (this.GameModeObject != null && GameModeController.ProvidedGameMode == false && this.RequireGameMode)
        {
            this.GameModeObject.Show();
            yield break;
        }

        CurrentlyChangingScene = true;
        CurrentGameData.RefreshData();
        // Input is off during the fade so no clicks land mid-transition, and is switched back on
        // just before the scene controller takes over.
        FGSystem.enable = false;
        tk2dUIManager.Instance.InputEnabled = false;

        GlobalAudioListener.FadeOut(0f, AudioChannels.Music);

        if (FadeOutShowObject != null)
            FadeOutShowObject.Show();

        yield return new WaitForSeconds(FadeOutWait);
        ClearMusic();

        FGSystem.enable = true;
        tk2dUIManager.Instance.InputEnabled = true;

        // StartScene is passed through GameSave.GetCurrentParentScene, and its result is the scene
        // loaded.
        GlobalSceneController.ChangeScene(GameSave.GetCurrentParentScene(Scene), string.Empty);
    }

    void ClearMusic()
    {
        Debug.Log("Clearing Music");
        GlobalAudioListener.Clear(AudioChannels.Music);
    }

    void OnApplicationPause(bool PauseStatus)
    {
        // Rechecks connectivity each time the app resumes, as well as at Start.
        if (!PauseStatus)
        {
            if (!Utils.InternetReachable())
                ActionIfNoWifi.RunAction(gameObject);
        }
    }
}
