/*
 * Lets the game run from code, with no editor. It registers the DBGlobal prefab and one builder
 * per scene with Engine; a builder runs when its scene is loaded and creates that scene's objects
 * through the private helpers. RegisterGame must run before any scene is loaded. BuildDBGlobal
 * builds the persistent root once, with its audio, input and loading-screen children. Tap, Type
 * and Key set input on Engine, step frames and then let half a second of game time pass.
 * ScreenTexts reads back what the player would see.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// The engine's part: what the DBGlobal prefab and the scenes hold, built as the editor would have
/// saved them (blank placeholder art), and the player's input delivered through the engine.
/// </summary>
public static class Host
{
	/// <summary>
	/// The main menu starts this scene (menu.StartScene), and its ChapterController sends play on
	/// to StartLevel.
	/// </summary>
	public const string StartChapter = "Chapter_01";
	public const string StartLevel = "L01_Hall";

	/// <summary>
	/// The prefab is built once, here. Each scene is registered as a delegate, so its objects are
	/// made anew every time it loads.
	/// </summary>
	public static void RegisterGame(string projectRoot)
	{
		Engine.ProjectRoot = projectRoot;
		Engine.RegisterPrefab("Prefabs/DBGlobal", BuildDBGlobal());
		Engine.RegisterScene("Main_Menu", BuildMainMenu);
		// BlankScene holds nothing but a depth-0 camera.
		Engine.RegisterScene("BlankScene", () => Camera("BlankCameraToDestroy", 0));
		Engine.RegisterScene("_GlobalGameScene", () =>
		{
			new GameObject("DBGameGlobal").AddComponent<DBGameGlobal>();
			Camera("Main Camera", 0).tag = "MainCamera";
		});
		Engine.RegisterScene(StartChapter, () =>
		{
			ChapterController chapter = new GameObject("ChapterController").AddComponent<ChapterController>();
			chapter.StartingScene = StartLevel;
		});
		Engine.RegisterScene(StartLevel, () => Text("LevelTitle", "The hall", null, new Vector3(0, 100, 0)));
	}

	public static GameObject BuildDBGlobal()
	{
		GameObject go = new GameObject("DBGlobal");
		// The object is inactive while it is assembled. In Unity, components added to an inactive
		// object get no Awake until it is activated, so every field set below is in place by then.
		go.SetActive(false);
		DBGlobal global = go.AddComponent<DBGlobal>();
		global.PlatformCSV = Resources.Load("PlatformCSV", typeof(TextAsset)) as TextAsset;
		global._GlobalGameScene = "_GlobalGameScene";
		global._Settings.UseChapters = true;
		global._Settings.NonManagedScenes.Add("Main_Menu");
		go.AddComponent<OuyaPurchase>();
		go.AddComponent<Jukebox>();
		global._globalSceneController = Child("GlobalSceneController", go).AddComponent<GlobalSceneController>();

		GameObject sound = Child("GlobalAudioListener", go);
		GlobalAudioListener audio = sound.AddComponent<GlobalAudioListener>();
		audio.m_musicObject = sound.AddComponent<AudioSource>();
		// All six sources sit on the one listener object: one for music, three for effects and two
		// for environment sound.
		audio.m_sfxObject = new[] { sound.AddComponent<AudioSource>(), sound.AddComponent<AudioSource>(), sound.AddComponent<AudioSource>() };
		audio.m_enviromentObject = new[] { sound.AddComponent<AudioSource>(), sound.AddComponent<AudioSource>() };
		global._globalAudioListener = audio;

		GameObject input = Child("FGSystem", go);
		FGSystem fg = input.AddComponent<FGSystem>();
		// From here on, go is the FGSystem child, so every recognizer lands on it. The root is
		// reached through global.gameObject below for that reason.
		go = input;
		fg.rayCaster = go.AddComponent<ScreenRaycaster>();
		fg.tapRecognizer = go.GetComponent<TapRecognizer>();
		// Double tap is a second TapRecognizer of its own that needs two taps.
		fg.doubleTapRecognizer = go.AddComponent<TapRecognizer>();
		fg.doubleTapRecognizer.RequiredTaps = 2;
		fg.dragRecognizer = go.GetComponent<DragRecognizer>();
		fg.pinchRecognizer = go.GetComponent<PinchRecognizer>();
		fg.swipeRecognizer = go.GetComponent<SwipeRecognizer>();
		fg.longPressRecognizer = go.GetComponent<LongPressRecognizer>();
		fg.twistRecognizer = go.GetComponent<TwistRecognizer>();
		fg.fingerDownDetector = go.AddComponent<FingerDownDetector>();
		fg.fingerUpDetector = go.AddComponent<FingerUpDetector>();
		global._fgSystem = fg;

		// The loading screen hangs under the DBGlobal root. Panel starts it hidden and slides it
		// 5000 units up.
		GameObject loading = Child("LoadingScreen", global.gameObject);
		global._LoadingScreen = loading.AddComponent<LoadingScreen>();
		Panel(global._LoadingScreen, false);
		Text("LoadingText", "Loading...", loading.transform, Vector3.zero);
		return global.gameObject;
	}

	static GameObject Child(string name, GameObject parent)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	/// <summary>
	/// Builds the menu camera, the MainMenuController with its texts and buttons, and two panels
	/// that start hidden: player select and game mode.
	/// </summary>
	static void BuildMainMenu()
	{
		Camera("Main Camera", 0).tag = "MainCamera";
		GameObject root = new GameObject("MainMenu");
		MainMenuController menu = root.AddComponent<MainMenuController>();
		menu.WelcomeBackMessage = "Welcome back, ";
		menu.PlayerWelcomeObject = Text("Welcome", "Welcome!", root.transform, new Vector3(0, 300, 0)).gameObject;
		menu.PlayerNameObject = Text("PlayerName", string.Empty, root.transform, new Vector3(0, 250, 0));
		menu.StartScene = StartChapter;
		menu.RequirePlayerSelect = true;
		menu.RequireGameMode = true;
		// 441000 samples at 44100 Hz in 2 channels makes a 10-second stereo clip.
		menu.MenuMusic = AudioClip.Create("MenuMusic", 441000, 2, 44100, false);
		menu.MenuAmbient = AudioClip.Create("MenuAmbient", 441000, 2, 44100, false);
		Button("Begin", "Begin", root.transform, new Vector3(-200, -300, 0), menu, "Begin");
		// Continue calls the same Begin method as the Begin button. The menu keeps it as
		// ContinueButton.
		menu.ContinueButton = Button("Continue", "Continue", root.transform, new Vector3(200, -300, 0), menu, "Begin").gameObject;

		GameObject players = new GameObject("PlayerPanel");
		players.transform.parent = root.transform;
		PlayerEntryController entry = players.AddComponent<PlayerEntryController>();
		entry.ControlBox = Panel(players.AddComponent<ShowHide>(), false);
		entry.NameText = Text("TypedName", string.Empty, players.transform, new Vector3(0, 150, 0));
		entry.PlayerEntryObjects = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			// The three rows sit at y = 80, 0 and -80.
			PlayerEntry row = Box("Player" + (i + 1), players.transform, new Vector3(0, 80 - i * 80, 0)).AddComponent<PlayerEntry>();
			row.TextObj = Text("Player" + (i + 1) + "Name", string.Empty, row.transform, Vector3.zero);
			row.HighlightObj = Art("Player" + (i + 1) + "Highlight", row.transform);
			entry.PlayerEntryObjects[i] = row.gameObject;
		}
		// HotSpot calls these methods by name on the target, so each string must match a method of
		// PlayerEntryController.
		Button("NewPlayer", "New player", players.transform, new Vector3(-300, -200, 0), entry, "NewPlayer");
		Button("Confirm", "OK", players.transform, new Vector3(-100, -200, 0), entry, "Confirm");
		Button("Remove", "Remove", players.transform, new Vector3(100, -200, 0), entry, "Remove");
		Button("Close", "Close", players.transform, new Vector3(300, -200, 0), entry, "Hide");
		Button("Players", "Players", root.transform, new Vector3(0, -350, 0), entry, "Show");
		menu.PlayerEntryObject = entry;

		GameObject modes = new GameObject("ModePanel");
		modes.transform.parent = root.transform;
		GameModeController mode = modes.AddComponent<GameModeController>();
		mode.ControlBox = Panel(modes.AddComponent<ShowHide>(), false);
		mode.PlayGameOnConfirm = true;
		string[] names = Enum.GetNames(typeof(GameMode));
		mode.GameModeEntryObjects = new GameObject[names.Length];
		for (int i = 0; i < names.Length; i++)
		{
			GameModeEntry row = Box(names[i], modes.transform, new Vector3(0, 150 - i * 80, 0)).AddComponent<GameModeEntry>();
			// The cast gives the right mode only while GameMode's values run 0, 1, 2 and so on in
			// declaration order, the same order Enum.GetNames returns.
			row.Mode = (GameMode)i;
			row.HighlightObj = Art(names[i] + "Highlight", row.transform);
			Text(names[i] + "Label", names[i], row.transform, Vector3.zero);
			mode.GameModeEntryObjects[i] = row.gameObject;
		}
		Button("ConfirmMode", "Play", modes.transform, new Vector3(0, -250, 0), mode, "Confirm");
		menu.GameModeObject = mode;
	}

	/// <summary>
	/// An orthographic size of half the screen height makes one world unit one pixel. A 600-pixel
	/// screen gives size 300, showing y from -300 to 300, so the pixel offsets used in this class
	/// map straight onto the screen.
	/// </summary>
	static Camera Camera(string name, float depth)
	{
		Camera camera = new GameObject(name).AddComponent<Camera>();
		camera.orthographic = true;
		camera.orthographicSize = Screen.height / 2f;
		camera.depth = depth;
		// At z = -10 the camera sits in front of the objects, which are built at z = 0.
		camera.transform.position = new Vector3(0, 0, -10);
		return camera;
	}

	/// <summary>
	/// ShowPos is read from the panel's current local position, so the panel must be placed before
	/// it is passed in.
	/// </summary>
	static ShowHide Panel(ShowHide panel, bool visible)
	{
		panel.visible = visible;
		panel.ShowPos = panel.transform.localPosition;
		panel.HidePos = panel.ShowPos + new Vector3(0, 5000, 0);
		panel.showProperties.reveal = ShowHideRevealType.Slide;
		return panel;
	}

	/// <summary>Blank placeholder art.</summary>
	static Renderer Art(string name, Transform parent)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = Vector3.zero;
		return go.AddComponent<MeshRenderer>();
	}

	static GameObject Box(string name, Transform parent, Vector3 position)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = position;
		// The 160 by 60 collider is the area a tap must hit, for both buttons and list rows.
		go.AddComponent<BoxCollider>().size = new Vector3(160, 60, 1);
		return go;
	}

	static HotSpot Button(string name, string label, Transform parent, Vector3 position, MonoBehaviour target, string method)
	{
		HotSpot button = Box(name, parent, position).AddComponent<HotSpot>();
		button.ActionsOnClick.reflectTo = target;
		button.ActionsOnClick.methodName = method;
		Text(name + "Label", label, button.transform, Vector3.zero);
		return button;
	}

	/// <summary>
	/// Returns the text mesh. Callers that need the object take .gameObject from it.
	/// </summary>
	static tk2dTextMesh Text(string name, string text, Transform parent, Vector3 position)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = position;
		tk2dTextMesh mesh = go.AddComponent<tk2dTextMesh>();
		mesh.text = text;
		return mesh;
	}

	/// <summary>A tap on the named object, where a camera shows it.</summary>
	public static bool Tap(string name)
	{
		// In Unity, GameObject.Find returns only active objects and takes the first one with that
		// name.
		GameObject go = GameObject.Find(name);
		if (go == null)
			return false;
		// Starts from the main camera and keeps the deepest camera, which is drawn last and so on
		// top. If there is no main camera, the first camera found is taken.
		Camera camera = UnityEngine.Camera.main;
		foreach (Camera c in UnityEngine.Camera.allCameras)
		{
			if (camera == null || c.depth > camera.depth)
				camera = c;
		}
		Vector3 point = camera.WorldToScreenPoint(go.transform.position);
		// The screen point is in pixels from the bottom left. An object off screen gets no input,
		// and the method returns false.
		if (point.x < 0 || point.x > Screen.width || point.y < 0 || point.y > Screen.height)
			return false;
		// Press and release happen on separate frames, so the game sees the button go down in one
		// frame and up in the next.
		Engine.SetMousePosition(point);
		Engine.SetMouseButton(0, true);
		Engine.Step();
		Engine.SetMouseButton(0, false);
		Engine.Step();
		Wait(0.5f);
		return true;
	}

	public static void Type(string text)
	{
		// The trailing newline makes the text arrive as if the player pressed Enter after typing
		// it.
		Engine.SetKeyboardText(text + "\n");
		Engine.Step();
		Wait(0.5f);
	}

	public static void Key(string key)
	{
		// The name is parsed ignoring case, so "space" gives KeyCode.Space. An unknown name throws
		// ArgumentException.
		KeyCode code = (KeyCode)Enum.Parse(typeof(KeyCode), key, true);
		Engine.SetKey(code, true);
		Engine.Step();
		// No frame is stepped after the release; the frames of Wait see it.
		Engine.SetKey(code, false);
		Wait(0.5f);
	}

	public static void Wait(float seconds)
	{
		Engine.Run(seconds);
	}

	/// <summary>The texts a camera shows now, top to bottom.</summary>
	public static List<string> ScreenTexts()
	{
		// Each key is the negative world y. Sorting ascending then puts the highest text first: y
		// 300 becomes -300 and comes before y -300, which becomes 300.
		List<KeyValuePair<float, string>> found = new List<KeyValuePair<float, string>>();
		foreach (tk2dTextMesh mesh in UnityEngine.Object.FindObjectsOfType(typeof(tk2dTextMesh)))
		{
			// Skips meshes that are inactive, empty, without a renderer, or not seen by any
			// camera.
			if (mesh.gameObject.activeInHierarchy && mesh.text != string.Empty && mesh.renderer != null && mesh.renderer.isVisible)
				found.Add(new KeyValuePair<float, string>(-mesh.transform.position.y, mesh.text));
		}
		// List.Sort is not stable, so texts at the same height may come out in either order.
		found.Sort((a, b) => a.Key.CompareTo(b.Key));
		return found.ConvertAll(p => p.Value);
	}
}
