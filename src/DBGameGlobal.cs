using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The global object of managed scenes, loaded with the scene DBGlobal.GlobalGameScene names.
/// Its inspector settings are read through the static accessors (defaults while none is loaded);
/// the registries are static, so scene parts can register before or without it.
/// </summary>
public class DBGameGlobal : MonoBehaviour
{
	public HiddenObjectSettings _HiddenObjectSettings;
	public HintSettings _HintSettings;
	public ParticleSystem _GlintPrefab;
	public HotSpot _BackButton;
	public bool _ResetInputAfterLevelLoad = true;
	public Vector3 _DraggerOffset;

	public static Level currentLevel;
	public static HiddenObjectGame currentHOG;
	public static InventoryController inventoryController;
	public static UIHeadsUpText headsUpText;
	public static LevelFader fader;
	public static CameraControls cameraControls;
	public static PopupCameraControls popupCameraControls;
	public static List<HotSpot> navigationSpots = new List<HotSpot>();
	public static List<ParticleSystem> glintSpots = new List<ParticleSystem>();
	public static List<HotSpotInvDrop> inventoryDrops = new List<HotSpotInvDrop>();

	/// <summary>
	/// Named globals; GetGlobal gives null for a key never set or removed.
	/// </summary>
	public static Dictionary<string, Component> Dictionary = new Dictionary<string, Component>();

	private static DBGameGlobal _instance = null;

	// The root objects alive when the global scene started: the persistent ones and the global scene.
	private List<Transform> sceneRoots = new List<Transform>();

	#region Cache

	public static bool Exists
	{
		get { return _instance != null; }
	}
	public static HiddenObjectSettings HiddenObjectSettings
	{
		get { return Exists ? _instance._HiddenObjectSettings : null; }
	}
	public static HintSettings HintSettings
	{
		get { return Exists ? _instance._HintSettings : null; }
	}
	public static ParticleSystem GlintPrefab
	{
		get { return Exists ? _instance._GlintPrefab : null; }
	}
	public static HotSpot BackButton
	{
		get { return Exists ? _instance._BackButton : null; }
	}
	public static bool ResetInputAfterLevelLoad
	{
		get { return Exists && _instance._ResetInputAfterLevelLoad; }
	}
	public static Vector3 DraggerOffset
	{
		get { return Exists ? _instance._DraggerOffset : Vector3.zero; }
	}
	#endregion

	void Awake()
	{
		_instance = this;
	}

	void Start()
	{
		foreach (Transform t in FindObjectsOfType(typeof(Transform)) as Transform[])
		{
			if (t.parent == null)
				sceneRoots.Add(t);
		}
	}

	void OnDestroy()
	{
		if (_instance == this)
			_instance = null;
	}

	public static void Destroy()
	{
		if (Exists)
			DestroyImmediate(_instance.gameObject);
		_instance = null;
	}

	public static void Pause()
	{
		Time.timeScale = 0f;
	}

	public static void Unpause()
	{
		Time.timeScale = 1f;
	}

	/// <summary>
	/// Clears the canvas in place of loading BlankScene: destroys every root object but DBGlobal's
	/// and, unless a new primary (and with it a new global scene) is loaded next, the global scene's.
	/// </summary>
	public static void Clean(bool newPrimary)
	{
		List<Transform> keep = new List<Transform>();
		if (Exists && !newPrimary)
			keep.AddRange(_instance.sceneRoots);

		Component[] persistent = { (Component)FindObjectOfType(typeof(DBGlobal)), DBGlobal.sceneController, DBGlobal.audioListener, DBGlobal.fgSystem, DBGlobal.LoadingScreen };
		foreach (Component c in persistent)
		{
			if (c != null)
				keep.Add(c.transform.root);
		}

		foreach (Transform t in FindObjectsOfType(typeof(Transform)) as Transform[])
		{
			if (t.parent == null && !keep.Contains(t))
				Destroy(t.gameObject);
		}
	}

	public static Component GetGlobal(string key)
	{
		Component value;
		return Dictionary.TryGetValue(key, out value) ? value : null;
	}

	public static void SetGlobal(string key, Component value)
	{
		Dictionary[key] = value;
	}

	public static void RemoveGlobal(string key)
	{
		Dictionary.Remove(key);
	}
}
