/*
 * Holds one persistent DBGlobal component, which the rest of the game reaches through static
 * properties, and the serialized settings types it exposes. The private instance getter finds a
 * scene object named DBGlobal, or else instantiates the Resources prefab, or else builds a bare
 * object. For managed scenes it then hands the level already loaded to
 * GlobalSceneController.ChangeScene. Awake picks the device and purchase platforms, reads
 * per-platform product strings from a CSV, loads saved players, raises onStart and bumps the
 * launch count. Unlock state, rating, cheat mode, launch count and subtitles live in GameSave, and
 * purchase or restore results from DBMobileInterface lead to UnlockFullGame, which raises onUnlock
 * and stops ads.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// Inspector-serialized switches read through DBGlobal.Settings. UseManaged and NonManagedScenes
/// feed IsNonManaged, which decides whether LoadDBGlobal routes the starting level through
/// GlobalSceneController.
/// </summary>
[System.Serializable]
public class GlobalSettings
{
    public bool UseChapters;

    public bool Localization;
	
    public bool UseFreshCanvas = true;
	public bool UseManaged = true;
	
    /// <summary>
    /// Scenes in here will still use the manage system, but it won't yell at 
    /// you if they don't have a global game or a TaskListExecutor. 
    /// You won't be able to use GlobalSceneController.ChangeScene() within these scenes.
    /// </summary>
    public List<string> NonManagedScenes = new List<string>();
}

/// <summary>
/// Per-store build values. Awake reads only PurchasableIngame: when the current platform's entry
/// has it false, the purchase platform becomes Full.
/// </summary>
[System.Serializable]
public class PlatformBuildSettings 
{
    public bool PurchasableIngame;
    public string BundleID = string.Empty;
    public string Manifest = string.Empty;
}

/// <summary>
/// Product data set on the DBGlobal component. ReadPlatformCSV overwrites ProductID, SupportPage,
/// PrivacyPolicy and TermsOfService in Awake, so inspector values for those four are replaced at
/// startup, by an empty string when the CSV lacks the row.
/// </summary>
[System.Serializable]
public class DBProductInfo
{

    public string GoogleIAPKey;
	public string ProductID;
    public DeviceString ProductUpgrade;
    public DeviceString FlurryID;
    public string SupportPage;
    public string TermsOfService;
    public string PrivacyPolicy;

    public PlatformBuildSettings IOSBuildSettings;
    public PlatformBuildSettings KindleBuildSettings;
    public PlatformBuildSettings GoogleBuildSettings;
    public PlatformBuildSettings OUYABuildSettings;
    public PlatformBuildSettings WindowMobileBuildSettings;

}
[System.Serializable]
public class DeviceString 
{
    /// <summary>
    /// Returns the field matching DBGlobal.DevicePlatform, so reading it forces the DBGlobal
    /// instance to load. A platform value with no branch yields an empty string.
    /// </summary>
    public string device 
    {
        get {
            if(DBGlobal.DevicePlatform == DevicePlatform.iPhone)
            {
                return iPhone;
            }
            else if(DBGlobal.DevicePlatform == DevicePlatform.iPad)
            {
                return iPad;
            }
            else if(DBGlobal.DevicePlatform == DevicePlatform.Google)
            {
                return Google;
            }
            else if(DBGlobal.DevicePlatform == DevicePlatform.Amazon)
            {
                return Amazon;
            }
            else if(DBGlobal.DevicePlatform == DevicePlatform.Ouya)
            {
                return Ouya;
            }
            else if(DBGlobal.DevicePlatform == DevicePlatform.WindowsMobile)
            {
                return WindowsMobile;
            }
            return string.Empty;
        }
    }
    public string iPhone = "iPhone";
    public string iPad = "iPad";
    public string Google = "Android";
    public string Amazon = "Kindle";
    public string Ouya = "OUYA";
    public string WindowsMobile = "Windows Mobile";
}

public class DBGlobal : MonoBehaviour 
{
   
    /// <summary>
    /// Set to null once ReadPlatformCSV has copied its values, so the CSV is read once per
    /// instance.
    /// </summary>
    public TextAsset PlatformCSV;

    /// <summary>
    /// Taken from the inspector, except on OUYA hardware, where Awake forces Ouya before anything
    /// reads it.
    /// </summary>
    public DevicePlatform _DevicePlatform;
    public PurchasePlatform _PurchasePlatform;
    public DBProductInfo _ProductInfo;
    public GlobalSettings _Settings;
    /// <summary>
    /// An empty string here makes GlobalGameScene return null instead.
    /// </summary>
    public string _GlobalGameScene;
    public LoadingScreen _LoadingScreen;
    /// <summary>
    /// Serves only as the default for CheatMode until a value is saved under CHEAT_MODE.
    /// </summary>
    public bool _CheatMode;
    public GlobalSceneController _globalSceneController;
    public GlobalAudioListener _globalAudioListener;
    public FGSystem _fgSystem;

    /// <summary>
    /// Set by Awake of the first instance. Later copies see it set and destroy themselves in Awake.
    /// </summary>
    private static DBGlobal _instance = null;

    /// <summary>
    /// onStart fires once, from Awake of the first instance, so subscribers added later never see
    /// it. onUnlock fires on every _UnlockFullGame call, repeats included.
    /// </summary>
    public delegate void DBGlobalEventHandler();
    public static event DBGlobalEventHandler onStart;
    public static event DBGlobalEventHandler onUnlock;

    #region Cache

    /// <summary>
    /// Every static accessor here goes through instance, which loads DBGlobal on first use and
    /// returns null once shutdown has begun. That makes these accessors throw a
    /// NullReferenceException after OnApplicationQuit.
    /// </summary>
    public static DevicePlatform DevicePlatform {
        get {
            return instance._DevicePlatform;
        }
    }
    public static PurchasePlatform PurchasePlatform {
        get {
            return instance._PurchasePlatform;
        }
    }
    public static DBProductInfo ProductInfo {
        get {
            return instance._ProductInfo;
        }
    }
    public static GlobalSettings Settings {
        get {
            return instance._Settings;
        }
    }
    public static string GlobalGameScene {
        get {
            return instance._GlobalGameScene != string.Empty ? instance._GlobalGameScene : null;
        }
    }
    public static LoadingScreen LoadingScreen {
        get {
            return instance._LoadingScreen;
        }
    }
    /// <summary>
    /// Unlike instance, this never triggers loading. It reports false as soon as shutdown starts,
    /// even though _instance is still set.
    /// </summary>
    public static bool Exists
    {
        get {
            if(ShutdownInitiated)
                return false;

            return _instance != null;
        }
    }
    /// <summary>
    /// Set at the end of OnApplicationQuit and not cleared anywhere in this class.
    /// </summary>
    public static bool ShutdownInitiated = false;
    #endregion

    #region Game Save Properties

    /// <summary>
    /// The flags in this region are stored as 1 or -1 with -1 as the default, so a missing key
    /// reads false and only a stored value above 0 counts as true.
    /// </summary>
    public static bool IsUnlocked {
        get {
            return GameSave.GetInt(@"581fd1d0-7bd1-431a-8bb1-8f251c63f9569154755c-bc7a-4455-af53-0ebab4ee38ea", -1) > 0;
        }
        set {
            GameSave.SetInt(@"581fd1d0-7bd1-431a-8bb1-8f251c63f9569154755c-bc7a-4455-af53-0ebab4ee38ea", value ? 1 : -1);
        }
    }

    public static bool IsRated {
        get {
            return GameSave.GetInt("HasRated", -1) > 0;
        }
        set {
            GameSave.SetInt("HasRated", value ? 1 : -1);
        }
    }

    /// <summary>
    /// When nothing is saved, the inspector flag _CheatMode supplies the default, mapped to 1 or -1
    /// the same way.
    /// </summary>
    public static bool CheatMode {
        get {
            return GameSave.GetInt("CHEAT_MODE", instance._CheatMode ? 1 : -1) > 0;
        }
        set {
            GameSave.SetInt("CHEAT_MODE", value ? 1 : -1);
        }
    }
    /// <summary>
    /// Defaults to 0 and rises by one in each first-instance Awake.
    /// </summary>
    public static int LaunchCount {
        get {
            return GameSave.GetInt("LAUNCH_COUNT", 0);
        }
        set {
            GameSave.SetInt("LAUNCH_COUNT", value);
        }
    }
    public static bool Subtitles {
        get {
            return GameSave.GetInt("SUBTITLES_ENABLED", -1) > 0;
        }
        set {
            GameSave.SetInt("SUBTITLES_ENABLED", value ? 1 : -1);
        }
    }
    #endregion

    /// <summary>
    /// Lazy accessor behind every static property. It returns null once shutdown has begun, and
    /// otherwise calls LoadDBGlobal whenever no instance is registered.
    /// </summary>
    private static DBGlobal instance
    {
        get { 
			if(ShutdownInitiated)
			{
				return null;
			}
            //Load the Global!
            if(!Exists)
                LoadDBGlobal();
            return _instance;
        }
    }

    /// <summary>
    /// Loads a DB Global 
    /// </summary>
    public static void LoadDBGlobal()
    {
        // Prefers an object already in the scene named exactly DBGlobal, then the prefab at
        // Resources/Prefabs/DBGlobal, then a new object with the component added.
        GameObject globalObject = GameObject.Find("DBGlobal");

        if(globalObject == null)
        {
            globalObject = Instantiate(Resources.Load("Prefabs/DBGlobal", typeof(GameObject)), Vector3.zero, Quaternion.identity) as GameObject;
        }

        if(globalObject == null)
        {
            globalObject = new GameObject("DBGlobal");
            globalObject.AddComponent<DBGlobal>();
        }

        // A found object must carry a DBGlobal component, otherwise _instance stays null here.
        _instance = globalObject.GetComponent<DBGlobal>();
		
		// IsNonManaged reads Settings through instance, which now finds _instance set and does not
		// load again.
		if(!IsNonManaged(Application.loadedLevelName))
			GlobalSceneController.ChangeScene(Application.loadedLevelName, string.Empty);
    }


    /// <summary>
    /// The setters load DBGlobal first when needed. GlobalAudioListener sets and clears
    /// audioListener from its own OnEnable and OnDisable.
    /// </summary>
    public static GlobalSceneController sceneController {
        get {
            return instance._globalSceneController;
        }
        set {
            instance._globalSceneController = value;
        }
    }
    public static GlobalAudioListener audioListener {
        get {
            return instance._globalAudioListener;
        }
        set {
            instance._globalAudioListener = value;
        }
    }
	
	public static FGSystem fgSystem {
        get {
            return instance._fgSystem;
        }
        set {
            instance._fgSystem = value;
        }
    }
    /// <summary>
    /// Scene names are matched exactly by List.Contains, case included. Turning UseManaged off
    /// makes every scene non-managed.
    /// </summary>
    public static bool IsNonManaged(string Scene)
    {
        if(!Settings.UseManaged)
            return true;
        if(Settings.NonManagedScenes.Contains(Scene))
            return true;
        return false;
    }
    #region Unity Functions


    void Awake()
    {
        // Forces 1280x720 fullscreen on OUYA hardware. This runs before the duplicate check, so a
        // copy about to be destroyed applies it too.
        if(OuyaSDK.IsOUYA())
        {
            Screen.SetResolution(1280, 720, true);
        }

        // Only the first DBGlobal persists across scenes and runs the startup sequence below. Any
        // other copy destroys its own GameObject.
        if (_instance != null && _instance != this)
        {
            DestroyImmediate(this.gameObject);
        }
        else
        {
            _instance = this;
            DontDestroyOnLoad(this.gameObject);

            
            // The purchase platform starts as Free on every platform and becomes Full below only
            // through the build settings.
            if(OuyaSDK.IsOUYA())
            {
                _DevicePlatform = DevicePlatform.Ouya;
				_PurchasePlatform = PurchasePlatform.Free;
            }
			else {
				_PurchasePlatform = PurchasePlatform.Free;
			}
			// GetBuildSettings depends on DevicePlatform, so the Ouya override above must come
			// first. For example, Google with PurchasableIngame false gives Full. A null result
			// leaves Free.
			PlatformBuildSettings buildSettings = GetBuildSettings();
			if(buildSettings != null && !buildSettings.PurchasableIngame)
				_PurchasePlatform = PurchasePlatform.Full;
			
            if(Application.isEditor)
                Go.logLevel = GoLogLevel.Error;
            else
                Go.logLevel = GoLogLevel.None;
           
            // Must follow both platform choices, because the CSV column index is computed from
            // them.
            ReadPlatformCSV();

            // Runs before onStart, so onStart handlers run after GameSave.ReadPlayers.
            GameSave.ReadPlayers();
            
            if(onStart != null)
                onStart();
            
            LaunchCount++;
        }
    }
    
    /// <summary>
    /// Tears down the companion objects while instance still works, then sets ShutdownInitiated
    /// last. The accessors used here go through instance, which returns null once that flag is set.
    /// OnDisable also skips unsubscribing after it.
    /// </summary>
    void OnApplicationQuit()
    {
        if(DBGameGlobal.Exists)
        {
            DBGameGlobal.Destroy();
        }
        
        if(audioListener != null && audioListener.gameObject != null) {
            DestroyImmediate(audioListener.gameObject);
        }
        if(sceneController != null && sceneController.gameObject != null) {
            DestroyImmediate(sceneController.gameObject);
        }
		if(fgSystem != null && fgSystem.gameObject != null) {
            DestroyImmediate(fgSystem.gameObject);
        }
        
		ShutdownInitiated = true;
    }

    /// <summary>
    /// Escape, which Unity also reports for the Android back key, quits from the level named
    /// Main_Menu and loads Main_Menu from any other level, without going through
    /// GlobalSceneController.
    /// </summary>
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
			if(Application.loadedLevelName == "Main_Menu")
				Application.Quit();
			else
            	Application.LoadLevel("Main_Menu");
        }
    }
    #endregion
    
    /// <summary>
    /// Unlocks when either the saved flag is set or Awake made the platform Full. Each call fires
    /// onUnlock again.
    /// </summary>
    public static void CheckVersion()
    {
               
        if(DBGlobal.IsUnlocked || PurchasePlatform == PurchasePlatform.Full)
        {
            UnlockFullGame();
        }
    }
    
    
    #region Google Play Delegates
   
    
    /// <summary>
    /// On OUYA an OuyaPurchase component must sit on the DBGlobal object. Other platforms go
    /// through DBMobileInterface, whose result events are wired in OnEnable. In the editor the game
    /// unlocks at once and the platform call still follows.
    /// </summary>
    public static void MakePurchase()
    {
        if(UnityEngine.Application.isEditor)
        {
            UnlockFullGame();    
        }

        if(DevicePlatform == DevicePlatform.Ouya)
        {
            instance.GetComponent<OuyaPurchase>().BeginPurchase();
        }
        else
        {
            DBMobileInterface.Purchase();
        }
    }

    /// <summary>
    /// Mirrors MakePurchase, calling restore instead of purchase on each path.
    /// </summary>
    public static void ActivatePreviousPurchase()
    {
        if(UnityEngine.Application.isEditor)
        {
            UnlockFullGame();
        }

        if(DevicePlatform == DevicePlatform.Ouya)
        {
            instance.GetComponent<OuyaPurchase>().RestorePurchase();
        }
        else
        {
            DBMobileInterface.Restore();
        }
    }

    /// <summary>
    /// Subscribes only off OUYA. Both success events lead to the static UnlockFullGame and both
    /// failure events to the same alert.
    /// </summary>
    void OnEnable()
    {
        if(DevicePlatform != DevicePlatform.Ouya)
        {
            DBMobileInterface.OnPurchaseSucceed += UnlockFullGame;
            DBMobileInterface.OnRestoreSucceed += UnlockFullGame;
            DBMobileInterface.OnPurchaseFailed += OnPurchaseFail;
            DBMobileInterface.OnRestoreFailed += OnPurchaseFail;
        }
    }

    /// <summary>
    /// Skipped once shutdown has begun, because DevicePlatform would then read through a null
    /// instance and throw.
    /// </summary>
    void OnDisable()
    {
        if(!ShutdownInitiated && DevicePlatform != DevicePlatform.Ouya)
        {
            DBMobileInterface.OnPurchaseSucceed -= UnlockFullGame;
            DBMobileInterface.OnRestoreSucceed -= UnlockFullGame;
            DBMobileInterface.OnPurchaseFailed -= OnPurchaseFail;
            DBMobileInterface.OnRestoreFailed -= OnPurchaseFail;
        }
    }
    
    /// <summary>
    /// A failed purchase and a failed restore show the same message.
    /// </summary>
    void OnPurchaseFail()
    {
        EtceteraAndroid.showAlert("Error", "There was an error purchasing this title.", "Okay");
    }

    #endregion
    
    /// <summary>
    /// Unlocks the full game cross platform!
    /// </summary>
    public static void UnlockFullGame()
    {
        instance._UnlockFullGame();
    }
    
    /// <summary>
    /// Being virtual, it can be overridden by a subclass placed on the DBGlobal object, and the
    /// static UnlockFullGame reaches that override through instance.
    /// </summary>
    public virtual void _UnlockFullGame()
    {
		// Saved before onUnlock runs, so handlers that read IsUnlocked already see true.
		IsUnlocked = true;

		if(onUnlock != null)
			onUnlock();
		
		DBMobileInterface.StopAds();
    }

    /// <summary>
    /// Reads the platform CSV.
    /// </summary>
    private void ReadPlatformCSV()
    {
        // Each entry maps a row key to its column values. A missing row leaves the field empty,
        // but a row with fewer than index + 1 columns throws.
        Dictionary<string, string[]> csv = Utils.ReadCSV(PlatformCSV);

        // The CSV has two columns per device platform, Free then Full. For example, platform 2 with
        // purchase value 1 (Full) gives index 5; the purchase values start at 0.
        int index = ((int)DevicePlatform * 2) + (int)PurchasePlatform;

        ProductInfo.ProductID = csv.ContainsKey("ProductID") ? csv["ProductID"][index] : string.Empty;
        ProductInfo.SupportPage = csv.ContainsKey("SupportPage") ? csv["SupportPage"][index] : string.Empty;
        ProductInfo.PrivacyPolicy = csv.ContainsKey("PrivacyPolicy") ? csv["PrivacyPolicy"][index] : string.Empty;
        ProductInfo.TermsOfService = csv.ContainsKey("TermsOfService") ? csv["TermsOfService"][index] : string.Empty;

        PlatformCSV = null;
    }

    /// <summary>
    /// iPhone and iPad share the iOS entry. Any platform without a branch returns null.
    /// </summary>
    public PlatformBuildSettings GetBuildSettings ()
    {
        if(DevicePlatform == DevicePlatform.iPhone)
        {
            return ProductInfo.IOSBuildSettings;
        }
        else if (DevicePlatform == DevicePlatform.iPad)
        {
            return ProductInfo.IOSBuildSettings;
        }
        else if(DevicePlatform == DevicePlatform.Google)
        {
            return ProductInfo.GoogleBuildSettings;
        }
        else if(DevicePlatform == DevicePlatform.Amazon)
        {
            return ProductInfo.KindleBuildSettings;
        }
        else if(DevicePlatform == DevicePlatform.Ouya)
        {
            return ProductInfo.OUYABuildSettings;
        }
        else if(DevicePlatform == DevicePlatform.WindowsMobile)
        {
            return ProductInfo.WindowMobileBuildSettings;
        }
        
        return null;
    }
}
/// <summary>
/// The static constructor fills MODEL and MANUFACTURER from android.os.Build on first use of the
/// class. On any other runtime platform both stay null.
/// </summary>
public class BuildAndroid {
  
    static BuildAndroid()
    {
        if(Application.platform != RuntimePlatform.Android) return;
        AndroidJavaClass buildClass = new AndroidJavaClass("android.os.Build");
        MANUFACTURER = buildClass.GetStatic<System.String>("MANUFACTURER");
        MODEL = buildClass.GetStatic<System.String>("MODEL");
    }
    public static string MODEL { get; set; }
    public static string MANUFACTURER { get; set; } 
}
