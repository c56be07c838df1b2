using System;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using S = States_t;
using I = Inventory_Items_t;
using T = Strings_t;

public class AdventureTests
{
	Camera cam;

	/// <summary>
	/// xUnit builds a new instance for every test, so each test starts from Boot.Fresh with exactly
	/// one player added.
	/// </summary>
	public AdventureTests()
	{
		Boot.Fresh();
		GameSave.AddPlayer("Ann", true);
	}

	// ---- host: the DBGlobal prefab, the global scene, scene parts, input ----

	static GameObject BuildDBGlobal(bool managed)
	{
		GameObject go = Host.BuildDBGlobal();
		DBGlobal global = go.GetComponent<DBGlobal>();
		// The level-start test registers its global scene under this same name, "_Global".
		global._GlobalGameScene = "_Global";
		global._Settings.UseManaged = managed;
		return go;
	}

	/// <summary>The global scene: camera, DBGameGlobal with its settings, the heads-up text.</summary>
	void BuildGlobalScene()
	{
		cam = Make<Camera>("Main Camera", null, 0, 0, 0);
		cam.tag = "MainCamera";
		cam.orthographic = true;
		// Half the screen height as orthographic size gives one world unit per screen pixel
		// vertically, so test coordinates read as pixels.
		cam.orthographicSize = Screen.height / 2f;
		cam.transform.position = new Vector3(0, 0, -10);
		Transform go = Go("DBGameGlobal").transform;
		go.gameObject.SetActive(false);
		DBGameGlobal g = go.gameObject.AddComponent<DBGameGlobal>();
		HiddenObjectSettings hos = g._HiddenObjectSettings;
		hos.TextContainer = Make<ShowHide>("HOList", go);
		// Three text slots, 30 apart; Slots() reads one entry per slot, with "-" for a slot left
		// inactive.
		for (int i = 0; i < 3; i++)
			Make<tk2dTextMesh>("Slot" + i, hos.TextContainer.transform, 0, 300 - 30 * i, 0);
		hos.TextObjectStrikethrough = Go("Strike", go);
		hos.GameTitleTextObject = Make<tk2dTextMesh>("HOTitle", go);
		hos.PickupSounds = new[] { Clip() };
		hos.WinSound = Clip();
		// Short stall and animation times keep the Run waits after a find to a second or two.
		hos.StallTime = hos.AnimationTime = 0.1f;
		g._HintSettings.HOParticle = Make<ParticleSystem>("HOParticle", go);
		g._HintSettings.HintParticle = Make<ParticleSystem>("HintParticle", go);
		g._GlintPrefab = Make<ParticleSystem>("Glint", go);
		// A one-second glint that does not loop, so the glint tests see each spot start and stop.
		g._GlintPrefab.loop = false;
		g._GlintPrefab.duration = 1f;
		g._BackButton = Make<HotSpot>("Back", go, -400, -300, 40);
		Make<UIHeadsUpText>("HUD", go, 0, -300).TextBox = Make<tk2dTextMesh>("HUDText", go);
		go.gameObject.SetActive(true);
	}

	/// <summary>DBGlobal and the global scene built in place, without a scene load; then one frame.</summary>
	void Globals()
	{
		BuildDBGlobal(false).SetActive(true);
		BuildGlobalScene();
		Engine.Step();
	}

	/// <summary>An inactive level root: activate it once its parts are in place.</summary>
	static Transform LevelRoot()
	{
		GameObject root = Go("Level");
		root.SetActive(false);
		root.AddComponent<Level>();
		return root.transform;
	}

	static Level LevelOf(Transform root) => root.GetComponent<Level>();

	static GameObject Go(string name, Transform parent = null, float x = 0, float y = 0)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, 0);
		return go;
	}

	/// <summary>A component on a new object, with a box collider w wide (none for 0).</summary>
	static T Make<T>(string name, Transform parent = null, float x = 0, float y = 0, float w = 0) where T : Component
	{
		GameObject go = Go(name, parent, x, y);
		// A width of 0 or less adds no collider, so the object can't be tapped; the collider is
		// always 40 high and 1 deep.
		if (w > 0)
			go.AddComponent<BoxCollider>().size = new Vector3(w, 40, 1);
		return go.AddComponent<T>();
	}

	static void Run(float seconds) => Engine.Run(seconds);
	static CurrentGameData Data => CurrentGameData.instance;
	/// <summary>
	/// One frame after activation, so the new parts have run a frame before the test checks them.
	/// </summary>
	static void Start(Transform root)
	{
		root.gameObject.SetActive(true);
		Engine.Step();
	}

	/// <summary>
	/// One second of mono sound at 44100 samples per second.
	/// </summary>
	static AudioClip Clip() => AudioClip.Create("clip", 44100, 1, 44100, false);
	static ActionOnHelper Adds(params S[] s) => new ActionOnHelper { AddState = s };
	static bool Has(S s) => Data.HasState(s);
	static void Add(S s) => Data.AddState(s);
	/// <summary>
	/// Hidden text reads as empty, so a check only matches while the text is on screen.
	/// </summary>
	static string Hud() => UIHeadsUpText.instance.visible ? UIHeadsUpText.instance.TextBox.text : string.Empty;

	static Precondition State(S s, Actions_t text = Actions_t.NONE)
	{
		Precondition p = new Precondition();
		p.State.State = s;
		p.State.StringAction = text;
		return p;
	}

	/// <summary>
	/// Press and release fall on separate frames. The point goes through cam, so Globals or
	/// BuildGlobalScene must have run first.
	/// </summary>
	void Tap(float x, float y)
	{
		Engine.SetMousePosition(cam.WorldToScreenPoint(new Vector3(x, y, 0)));
		Engine.SetMouseButton(0, true);
		Engine.Step();
		Engine.SetMouseButton(0, false);
		Engine.Step();
	}

	void Tap(Component c) => Tap(c.transform.position.x, c.transform.position.y);

	/// <summary>
	/// The button goes down before the first move. Six positions (t = 0, 0.2 … 1) get one frame
	/// each, and the release comes on a seventh frame at the end point.
	/// </summary>
	void Drag(Vector3 from, float x, float y)
	{
		Vector3 to = new Vector3(x, y, 0);
		Engine.SetMouseButton(0, true);
		for (int i = 0; i <= 5; i++)
		{
			Engine.SetMousePosition(cam.WorldToScreenPoint(Vector3.Lerp(from, to, i / 5f)));
			Engine.Step();
		}
		Engine.SetMouseButton(0, false);
		Engine.Step();
	}

	// ---- 1. level start ----

	[Fact]
	public void LevelStartLoadsGlobalsRegistersAndSetsUpTheScene()
	{
		// The prefab path runs with UseManaged on, unlike Globals, which builds DBGlobal in place.
		Engine.RegisterPrefab("Prefabs/DBGlobal", BuildDBGlobal(true));
		Engine.RegisterScene("_Global", BuildGlobalScene);
		AudioClip music = Clip(), ambience = Clip();
		Engine.RegisterScene("L01", () =>
		{
			Transform root = LevelRoot();
			Level level = LevelOf(root);
			level.BackButtonScene = "Map";
			level.AudioOptions.LevelMusic = music;
			level.AudioOptions.LevelEnvironment = ambience;
			level.ActionOnLoad = Adds(S.Hint_Button_Gwen);
			// Both doors glint, but only Door0 has a scene to go to, so it alone is a navigation
			// spot.
			for (int i = 0; i < 2; i++)
			{
				HotSpot spot = Make<HotSpot>("Door" + i, root, 100 * i, 0, 40);
				spot.glint = true;
				spot.ActionsOnClick.GoToScene = i == 0 ? "L02" : string.Empty;
			}
			Make<ScreenToInventory>("Key", root, 0, 100, 40);
			Make<Dragger>("Handle", root, 200, 0, 40).glint = true;
			root.gameObject.SetActive(true);
		});
		float before = GameSave.PlayerTime;

		Application.LoadLevel("L01");
		Run(3f);
		Level current = Level.instance;
		Assert.True(DBGlobal.Exists && DBGameGlobal.Exists && current.name == "Level");
		Assert.Single(current.HintSystem.InventoryItems);
		Assert.Same(ambience, GlobalAudioListener.enviromentObject.clip);
		Assert.Same(music, GlobalAudioListener.musicObject.clip);
		Assert.True(GlobalAudioListener.musicObject.isPlaying);
		Assert.Equal("Door0", Assert.Single(DBGameGlobal.navigationSpots).name);
		// Three glint spots: the two doors and the handle.
		Assert.Equal(3, DBGameGlobal.glintSpots.Count);
		Assert.True(DBGameGlobal.BackButton.collider.enabled);
		Assert.Equal("Map", DBGameGlobal.BackButton.ActionsOnClick.GoToScene);
		Assert.Equal("L01", GameSave.GetCurrentParentScene());
		Assert.True(Has(S.Hint_Button_Gwen));

		// The most spots glinting at once over 240 frames; 1 means glints play one at a time.
		Func<int> glinting = () =>
		{
			int most = 0;
			for (int i = 0; i < 240; i++, Engine.Step())
				most = Math.Max(most, DBGameGlobal.glintSpots.FindAll(p => p != null && p.isPlaying).Count);
			return most;
		};
		Assert.Equal(1, glinting());
		// A hotspot taken away while its glint plays leaves the others glinting.
		while (!DBGameGlobal.glintSpots.Exists(p => p.isPlaying))
			Engine.Step();
		// Destroys the particle's parent, the hotspot itself, while its glint plays.
		Object.Destroy(DBGameGlobal.glintSpots.Find(p => p.isPlaying).transform.parent.gameObject);
		Engine.Step();
		// The destroyed spot stays in the list as a null entry rather than being removed.
		Assert.Single(DBGameGlobal.glintSpots.FindAll(p => p == null));
		Assert.Equal(1, glinting());
		// In relaxed mode no spot glints once the current glint has ended.
		GameSave.GamePlayMode = GameMode.RELAXED;
		Run(1.1f);
		Assert.Equal(0, glinting());
		current.enabled = false;
		Assert.InRange(GameSave.PlayerTime - before, 15f, 21f);
	}

	// ---- 2. hidden-object round ----

	static HiddenObjects Hidden(Transform parent, string name, float x)
	{
		HiddenObjects h = Make<HiddenObjects>(name + x, parent, x, 0, 40);
		h.Name = name;
		h.GUID = name + x;
		return h;
	}

	/// <summary>
	/// Two objects share the name "Cup", so the list has two names for three objects.
	/// </summary>
	static HiddenObjectGame Round(Transform root)
	{
		HiddenObjectGame hog = root.gameObject.AddComponent<HiddenObjectGame>();
		hog.objGUID = "round";
		hog.GameTitle = "Find";
		hog.PickupSounds = new AudioClip[0];
		// With 3, the third quick miss in a row counts as spam.
		hog.MaxTapCountsBeforeSpam = 3;
		hog.ActionOnWin = Adds(S.main_game_complete);
		Hidden(root, "Cup", -200);
		Hidden(root, "Key", 0);
		Hidden(root, "Cup", 200);
		Start(root);
		return hog;
	}

	static string[] Slots() => Array.ConvertAll(DBGameGlobal.HiddenObjectSettings.TextObjects, t => t.gameObject.activeSelf ? t.text : "-");
	static string Title() => DBGameGlobal.HiddenObjectSettings.GameTitleTextObject.text;

	[Fact]
	public void HiddenObjectRoundListsStrikesReloadsAndWins()
	{
		Globals();
		DBGameGlobal.HiddenObjectSettings.SpamAction = Adds(S.Hint_Button_Gwen);
		Transform root = LevelRoot();
		HiddenObjectGame hog = Round(root);
		Assert.Same(hog, DBGameGlobal.currentHOG);
		// Objects with the same name share one slot, with their count in brackets; the unused
		// third slot shows "-".
		Assert.Equal(new[] { "Cup (2)", "Key", "-" }, Slots());
		// The title counts objects, not names: 0 of 3.
		Assert.Equal("Find\n0 / 3", Title());
		Func<string[]> order = () => hog.HiddenObjects.ConvertAll(h => h.name).ToArray();
		string[] before = order();
		// Picking random items must leave the list's order as it was.
		for (int i = 0; i < 5; i++)
			hog.GetRandomHiddenItem();
		Assert.Equal(before, order());

		// (0, 0) is Key0.
		Tap(0, 0);
		// The save key is objGUID + GUID + "ObjectActive": "round" + "Key0" gives
		// "roundKey0ObjectActive".
		Assert.False(GameSave.GetChapterBool("roundKey0ObjectActive", true));
		Assert.True(hog.HiddenObjects.Find(h => h.Name == "Key").Strikethrough.activeSelf);
		Assert.Equal("Find\n1 / 3", Title());
		Assert.True(GlobalAudioListener.sfxObject.isPlaying);
		Run(2f);
		Assert.Null(GameObject.Find("Key0"));
		// Finding one Cup takes the count off its slot, which then reads "Cup".
		Tap(-200, 0);
		Run(1.5f);
		Assert.Equal(new[] { "Cup", "Key", "-" }, Slots());

		// A reload restores the finds.
		Object.DestroyImmediate(root.gameObject);
		// The root keeps its old variable, so later taps and the wall go to the new level.
		hog = Round(root = LevelRoot());
		Assert.Equal(new[] { "Cup", "Key", "-" }, Slots());
		// The Cup at -200 was found before the reload, so it starts inactive.
		Assert.False(hog.HiddenObjects[0].gameObject.activeSelf);
		Assert.Equal("Find\n2 / 3", Title());

		// Misses on the level's wall: three seconds apart, then three fast ones.
		Go("Wall", root, 0, 200).AddComponent<BoxCollider>();
		// Misses three seconds apart never reach the spam count.
		for (int i = 0; i < 3; i++)
		{
			Tap(0, 200);
			Run(3f);
		}
		Assert.False(Has(S.Hint_Button_Gwen));
		for (int i = 0; i < 3; i++)
			Tap(0, 200);
		Assert.True(Has(S.Hint_Button_Gwen));
		Data.RemoveState(S.Hint_Button_Gwen);
		// The count restarts after spam, so one more miss does not add the state again.
		Tap(0, 200);
		Assert.False(Has(S.Hint_Button_Gwen));
		Assert.False(hog.GameWon);
		Tap(200, 0);
		Run(2f);
		// Winning saves objGUID + "GameWon" and runs ActionOnWin.
		Assert.True(hog.GameWon && GameSave.GetChapterBool("roundGameWon") && Has(S.main_game_complete));
	}

	[Fact]
	public void RoundFindsWithoutStrikeTemplateAndSkipsByKeyOnlyInCheatMode()
	{
		Globals();
		DBGameGlobal.HiddenObjectSettings.TextObjectStrikethrough = null;
		HiddenObjectGame hog = Round(LevelRoot());
		Tap(0, 0);
		Assert.Equal("Find\n1 / 3", Title());
		Run(2f);
		Assert.Null(GameObject.Find("Key0"));

		// Holds B for one frame, then waits for any finish to play out.
		Action pressB = () =>
		{
			Engine.SetKey(KeyCode.B, true);
			Engine.Step();
			Engine.SetKey(KeyCode.B, false);
			Run(2f);
		};
		pressB();
		Assert.False(hog.GameWon);
		DBGlobal.CheatMode = true;
		pressB();
		Assert.True(hog.GameWon);
	}

	[Fact]
	public void DisablingAnOlderRoundLeavesTheCurrentRoundsList()
	{
		Globals();
		HiddenObjectGame first = Round(LevelRoot());
		GameObject go = Go("Round2");
		go.SetActive(false);
		HiddenObjectGame next = go.AddComponent<HiddenObjectGame>();
		next.objGUID = "round2";
		next.GameTitle = "Next";
		next.PickupSounds = new AudioClip[0];
		Hidden(go.transform, "Lamp", 100);
		go.SetActive(true);
		Engine.Step();
		Assert.Equal(new[] { "Lamp", "-", "-" }, Slots());

		// Disabling the older round must neither change the current round nor hide its list.
		first.enabled = false;
		Engine.Step();
		Assert.Same(next, DBGameGlobal.currentHOG);
		Assert.Equal(new[] { "Lamp", "-", "-" }, Slots());
		Assert.True(DBGameGlobal.HiddenObjectSettings.TextContainer.visible);
	}

	// ---- 3. hints ----

	static void TextHint(Transform root, Strings_t text)
	{
		LevelOf(root).HintSystem.SceneHints.Add(new LevelHint { Condition = new ConditionHelper(), String = text, Deplete = false });
	}

	[Fact]
	public void HintButtonPointsAtAnUnfoundObjectElseALevelHint()
	{
		Globals();
		Transform root = LevelRoot();
		HiddenObjectGame hog = root.gameObject.AddComponent<HiddenObjectGame>();
		hog.ParticleOverride = Make<ParticleSystem>("Sparkle");
		HiddenObjects key = Hidden(root, "Key", 300);
		TextHint(root, T.HINT_03_small_key);
		HintSystem button = Make<HintSystem>("HintButton", root, -400, 300, 40);
		Start(root);

		// The button points at the only unfound object, the key at x = 300, with the round's
		// ParticleOverride.
		Tap(button);
		Run(1f);
		Assert.Equal(300f, GameObject.Find("Sparkle(Clone)").transform.position.x, 1);
		// A second tap while the sparkle plays must not add a second one.
		Tap(button);
		Assert.Single(Array.FindAll(Object.FindObjectsOfType<ParticleSystem>(), p => p.name == "Sparkle(Clone)"));
		Run(2f);
		Assert.Null(GameObject.Find("Sparkle(Clone)"));
		Tap(key);
		Run(2f);
		Assert.True(hog.GameWon);
		// With nothing left to find, the button falls back to the level's text hint.
		Tap(button);
		Assert.Equal("A small key would open this.", Hud());
	}

	[Fact]
	public void HintNavWalksItsOrderAndRecharges()
	{
		Globals();
		// A play area 4000 wide lets the camera pan toward the lamp at 600 and the exit at 1600.
		cam.gameObject.AddComponent<CameraControls>().playArea2D = new Vector2(4000, 768);
		Transform root = LevelRoot();
		HiddenObjectGame hog = root.gameObject.AddComponent<HiddenObjectGame>();
		HiddenObjects key = Hidden(root, "Key", 0);
		ScreenToInventory lamp = Make<ScreenToInventory>("Lamp", root, 600, 0, 400);
		lamp.Inventory = I.Valve;
		TextHint(root, T.HINT_03_small_key);
		DBGameGlobal.HintSettings.DefaultHintString.Add(T.HINT_GLOBAL_01_get_net);
		HintNav nav = Make<HintNav>("HintNav", root, -400, 300);
		nav.RefillBar = Make<ShowHide>("Refill", nav.transform);
		nav.RefillBar.visible = true;
		nav.RefillBar.showProperties = new ShowHideProperties(1f, ShowHideRevealType.Fade);
		nav.HintIsReady = Go("Ready", nav.transform);
		nav.HiddenObjectHintParticle = Go("HOHint");
		nav.TraversalHintParticle = Go("PathHint");
		Make<HotSpot>("Exit", root, 1600, 0, 2000).ActionsOnClick.GoToScene = "Hall";
		LevelOf(root).HintSystem.InventoryHints.Add(new InventoryHint { ConditionalItem = I.Small_key, String = T.HINT_02_battery_use_here, Deplete = false });
		InventoryController bar = Bar();
		Start(root);

		// The first hint goes to the round: one game hint used, and its particle is parented to
		// the key.
		nav.Begin();
		Assert.Equal(1, hog.UsedGameHints);
		Assert.Same(key.transform, GameObject.Find("HOHint(Clone)").transform.parent);
		Assert.False(nav.HintIsReady.activeSelf);
		// Right after a hint the nav is recharging, so a second Begin uses no hint.
		nav.Begin();
		Assert.Equal(1, hog.UsedGameHints);
		Run(2.5f);
		Assert.True(nav.HintIsReady.activeSelf);

		// Once the round is skipped, the next hint is a path hint toward the lamp, and the camera
		// moves right.
		hog.Skip();
		Run(2f);
		nav.Begin();
		Run(2f);
		Assert.NotNull(GameObject.Find("PathHint(Clone)"));
		Assert.True(cam.transform.position.x > 100f);
		Run(2f);
		Object.Destroy(lamp.gameObject);
		// An item in the bar that matches an inventory hint comes ahead of the level's text hint.
		bar.AddToInventory(I.Small_key, 1);
		Engine.Step();
		nav.Begin();
		Assert.Equal("A battery would fit here.", Hud());
		bar.RemoveFromInventory(I.Small_key);
		Engine.Step();
		nav.Begin();
		Assert.Equal("A small key would open this.", Hud());
		// With no scene hints left, a global hint listed for this level is used.
		LevelOf(root).HintSystem.SceneHints.Clear();
		DBGameGlobal.HintSettings.OtherHints.Add(new GlobalHint { Condition = new ConditionHelper(), String = T.HINT_01_net_use_here, Deplete = false });
		DBGameGlobal.HintSettings.OtherHints[0].RelevantLevels.Add(GlobalSceneController.LoadedParentScene);
		nav.Begin();
		Assert.Equal("The net could be used here.", Hud());
		// With no hints of any kind, the default string is shown, and the path hint still appears.
		DBGameGlobal.HintSettings.OtherHints.Clear();
		Run(5f);
		nav.Begin();
		Assert.Equal("I need something to catch the fireflies with.", Hud());
		Run(0.1f);
		Assert.NotNull(GameObject.Find("PathHint(Clone)"));
	}

	[Fact]
	public void HintsReachItemsOnScreenWithTheLevelsOwnParticle()
	{
		Globals();
		Bar();
		Transform root = LevelRoot();
		Make<ScreenToInventory>("Lamp", root, 200, 0, 40).Inventory = I.Valve;
		HintSystem button = Make<HintSystem>("HintButton", root, -400, 300, 40);
		HintNav nav = Make<HintNav>("HintNav", root, -400, 250);
		nav.RefillBar = Make<ShowHide>("Refill", nav.transform);
		nav.TraversalHintParticle = Go("PathHint");
		Start(root);

		nav.Begin();
		Run(1f);
		Assert.NotNull(GameObject.Find("PathHint(Clone)"));
		Run(5f);
		// The level's own particle replaces the global HintParticle.
		LevelOf(root).HintSystem.ParticleOverride = Go("LevelSparkle");
		Tap(button);
		Run(1f);
		Assert.NotNull(GameObject.Find("LevelSparkle(Clone)"));
		Assert.Null(GameObject.Find("HintParticle(Clone)"));
		Run(2f);
		Assert.Null(GameObject.Find("LevelSparkle(Clone)"));
	}

	// ---- 4. hotspots and actions ----

	[Fact]
	public void HotSpotTapChecksItsConditionThenRunsItsActions()
	{
		Engine.RegisterScene("Hall", () => Go("HallMarker"));
		Globals();
		Transform root = LevelRoot();
		ShowHide door = Make<ShowHide>("Door", root, 0, 200);
		HotSpot panel = Make<HotSpot>("Panel", root, 0, 0, 40);
		panel.AssociatedString = T._00_04_the_panel_is_closed;
		// Look with a failed condition shows the hotspot's AssociatedString and runs none of its
		// actions.
		panel.EnabledWhen.RequiredALL = new[] { State(S.Hint_Button_Gwen, Actions_t.Look) };
		ActionOnHelper a = panel.ActionsOnClick;
		a.ShowObjects = new[] { door };
		a.AddState = new[] { S.main_game_complete };
		a.RemoveState = new[] { S.Hint_Button_Gwen };
		a.AudioOptions.playSound = Clip();
		a.SceneActions.ObjectiveOptions.ObjectiveToAdd = new[] { T._00_04_something_missing };
		a.DataOptions.Achievement = "opened";
		a.GoToScene = "Hall";
		Start(root);

		Tap(panel);
		Assert.Equal("The panel is closed.", Hud());
		Assert.False(door.visible || Has(S.main_game_complete));
		Add(S.Hint_Button_Gwen);
		Tap(panel);
		Assert.True(door.visible && Has(S.main_game_complete) && !Has(S.Hint_Button_Gwen));
		Assert.True(GlobalAudioListener.transObject.isPlaying);
		Assert.Equal(new[] { T._00_04_something_missing }, Data.Objectives.ToArray());
		Assert.Contains("opened", AchievementScript.Reported);
		// The scene change comes a second later, after the actions have run.
		Run(1f);
		Assert.Equal("Hall", Application.loadedLevelName);
		Assert.NotNull(GameObject.Find("HallMarker"));
	}

	[Fact]
	public void HotSpotKindsActAsTheirCodeSays()
	{
		Globals();
		Add(S.prologue_game_complete);
		Transform root = LevelRoot();
		ConditionalHotspot cond = Make<ConditionalHotspot>("Cond", root, -300, 0, 40);
		cond.ActionsOnClick.AddState = new[] { S.Hint_Button_Blueprint };
		// The first entry has no condition; the second needs the state the first one adds.
		cond.ConditionalActions = new[] {
			new ConditionalActionOnHelper { Condition = new ConditionHelper(), Action = Adds(S.Hint_Button_Gwen) },
			new ConditionalActionOnHelper { Condition = new ConditionHelper { RequiredALL = new[] { State(S.Hint_Button_Gwen) } }, Action = Adds(S.main_game_complete) } };
		StateMachineHotSpot machine = Make<StateMachineHotSpot>("Machine", root, -200, 0, 40);
		machine.objGUID = "machine";
		machine.States = new[] { new EZSimpleState { State = S.main_game_complete, Precondition = new ActionOnHelper(), Postcondition = new ActionOnHelper { RemoveState = new[] { S.prologue_game_complete } } } };
		machine.States[0].Precondition.TextOptions = new TextShow { String = T._00_04_something_missing, Action = Actions_t.Look };
		SwitchHotspot lever = Make<SwitchHotspot>("Lever", root, 200, 0, 200);
		lever.onSwitch = Adds(S.RESTORE_BOOKPAGE_0);
		BlockFreeHotspot free = Make<BlockFreeHotspot>("Free", root, 0, 200, 40);
		free.ActionsOnClick.RemoveState = new[] { S.RESTORE_BOOKPAGE_0 };
		RunActionOnState onState = root.gameObject.AddComponent<RunActionOnState>();
		onState.State = S.prologue_game_complete;
		// RunActionOnState fires at start because the prologue state is already set.
		onState.StateExists = Adds(S.Hint_Button_Blueprint);
		Start(root);
		Assert.True(Has(S.Hint_Button_Blueprint));
		Data.RemoveState(S.Hint_Button_Blueprint);

		Tap(machine);
		Assert.Equal("Something is missing here.", Hud());
		// Only the first matching conditional action runs, and it runs instead of ActionsOnClick.
		Tap(cond);
		Assert.True(Has(S.Hint_Button_Gwen) && !Has(S.main_game_complete) && !Has(S.Hint_Button_Blueprint));
		Run(1f);
		Tap(cond);
		Assert.True(Has(S.main_game_complete));
		Run(1f);
		Tap(machine);
		Assert.False(Has(S.prologue_game_complete));
		// The saved machine value counts the states gone through: 1 after the only one.
		Assert.Equal(1, GameSave.GetChapterInt("machine"));

		// The lever's collider is 200 wide around x = 200, so the drag from 130 to 280 stays on
		// it.
		Drag(new Vector3(130, 0, 0), 280, 0);
		Assert.True(lever.switchState && Has(S.RESTORE_BOOKPAGE_0));
		// With FGSystem off, only a raw touch reaches the BlockFreeHotspot.
		FGSystem.enable = false;
		Engine.SetTouches(new Touch(0, cam.WorldToScreenPoint(free.transform.position), TouchPhase.Ended));
		Engine.Step();
		Engine.SetTouches();
		FGSystem.enable = true;
		Assert.False(Has(S.RESTORE_BOOKPAGE_0));
	}

	/// <summary>
	/// Errors that act writes to Console.Error; the old writer comes back even if act throws.
	/// </summary>
	static string Errors(Action act)
	{
		System.IO.TextWriter was = Console.Error;
		System.IO.StringWriter log = new System.IO.StringWriter();
		Console.SetError(log);
		try
		{
			act();
		}
		finally
		{
			Console.SetError(was);
		}
		return log.ToString();
	}

	[Fact]
	public void UnsetConditionsAndShowActionsAreSkipped()
	{
		Globals();
		Transform root = LevelRoot();
		HotSpot spot = Make<HotSpot>("Spot", root, 0, 0, 40);
		// A null condition counts as met rather than throwing.
		spot.EnabledWhen = null;
		spot.ActionsOnClick.AddState = new[] { S.Hint_Button_Gwen };
		BlockFreeHotspot free = Make<BlockFreeHotspot>("Free", root, 0, 200, 40);
		free.EnabledWhen = null;
		free.ActionsOnClick.AddState = new[] { S.main_game_complete };
		ShowHide door = Make<ShowHide>("Door", root, 0, -200);
		// A null show action is skipped; the hide action still runs.
		door.ActionsOnShow = null;
		door.ActionsOnHide = Adds(S.prologue_game_complete);
		Start(root);

		Assert.DoesNotContain("Exception", Errors(() =>
		{
			Tap(spot);
			FGSystem.enable = false;
			Engine.SetTouches(new Touch(0, cam.WorldToScreenPoint(free.transform.position), TouchPhase.Ended));
			Engine.Step();
			Engine.SetTouches();
			FGSystem.enable = true;
		}));
		Assert.True(Has(S.Hint_Button_Gwen) && Has(S.main_game_complete));
		door.Show();
		Assert.True(door.visible);
		Assert.False(Has(S.prologue_game_complete));
		door.Hide();
		Assert.True(Has(S.prologue_game_complete));
	}

	[Fact]
	public void SwipeOverOneHotSpotActsOnce()
	{
		Globals();
		Transform root = LevelRoot();
		ShowHide door = Make<ShowHide>("Door", root, 0, 200);
		// An 800-wide pad covers the whole drag, so an odd number of toggles would also leave the
		// door shown; shown means exactly one.
		HotSpot pad = Make<HotSpot>("Pad", root, 0, 0, 800);
		pad.activateType = FGEvent.Type.OnSwipe;
		pad.ActionsOnClick.reflectTo = door;
		pad.ActionsOnClick.methodName = "Toggle";
		Start(root);

		Drag(new Vector3(-300, 0, 0), 300, 0);
		Assert.True(door.visible);
	}

	[Fact]
	public void ConditionGroupsCheckCountsStatesAndMethodsAndNameTheFailingOne()
	{
		Globals();
		InventoryController bar = Bar();
		TutorialManager tutorial = Make<TutorialManager>("Tutorial");
		Engine.Step();
		Precondition keys = new Precondition(), tutorialsOn = new Precondition();
		keys.Inventory.Inventory = I.Small_key;
		keys.Inventory.InventoryCount = 2;
		tutorialsOn.Reflection = new MethodReflects(tutorial, "IsTutorialsOn");
		ConditionHelper c = new ConditionHelper
		{
			RequiredALL = new[] { keys },
			RequiredANY = new[] { State(S.Hint_Button_Gwen), State(S.Hint_Button_Blueprint) },
			NotALL = new[] { State(S.main_game_complete), State(S.prologue_game_complete) },
			NotANY = new[] { tutorialsOn },
		};
		Precondition failed = null;
		bar.AddToInventory(I.Small_key, 1);
		// One key of the two needed: RequiredALL fails, and failed names that entry.
		Assert.False(c.CheckConditions(ref failed));
		Assert.Same(keys, failed);
		bar.AddToInventory(I.Small_key, 1);
		Assert.False(c.CheckConditions(ref failed));
		// Neither ANY state is set; failed names the last ANY entry checked.
		Assert.Same(c.RequiredANY[1], failed);

		Add(S.Hint_Button_Blueprint);
		// NotALL fails only when all its states are set, so one of the two still passes.
		Add(S.main_game_complete);
		failed = null;
		Assert.True(c.CheckConditions(ref failed));
		Assert.Null(failed);
		Add(S.prologue_game_complete);
		Assert.False(c.CheckConditions());
		Data.RemoveState(S.prologue_game_complete);
		tutorial.TurnTutorialsOn();
		// NotANY fails as soon as its method returns true.
		Assert.False(c.CheckConditions());
	}

	// ---- 5. picking up and the inventory bar ----

	/// <summary>The bar: three slots at the bottom, an off-screen point each side, a dictionary of key and valve.</summary>
	static InventoryController Bar()
	{
		Transform go = Go("InventoryBar").transform;
		go.gameObject.SetActive(false);
		InventoryController bar = go.gameObject.AddComponent<InventoryController>();
		bar.InventoryContainer = go.gameObject.AddComponent<ShowHide>();
		bar.InventoryContainer.visible = true;
		bar.StartingInventorySlots = new InventorySlot[3];
		for (int i = 0; i < 3; i++)
			(bar.StartingInventorySlots[i] = Make<InventorySlot>("Slot" + i, go, -100 + 100 * i, -300, 40)).SlotID = i;
		bar.LeftOffscreenSlotPositions = new[] { Go("Left", go, -200, -300).transform };
		bar.RightOffscreenSlotPositions = new[] { Go("Right", go, 200, -300).transform };
		bar.ItemNamePrefab = Make<tk2dTextMesh>("ItemName", go).gameObject;
		bar.MultiUseActivatePrefab = Go("MultiUse", go);
		bar.ItemCountPrefab = Make<tk2dTextMesh>("Counter", go, 0, -5000).gameObject;
		bar.StringOnMiss = T.InventoryDropMiss;
		// The dictionary sits off screen at y = -5000, so its items can't be tapped.
		bar.InventoryDictionaryParent = Go("Dictionary", go, 0, -5000);
		foreach (I id in new[] { I.Small_key, I.Valve })
		{
			InventoryItem item = Make<InventoryItem>(id.ToString(), bar.InventoryDictionaryParent.transform, 0, 0, 40);
			item.Item = id;
			item.ShowCount = true;
			item.gameObject.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Diffuse"));
		}
		go.gameObject.SetActive(true);
		return bar;
	}

	static ScreenToInventory Pickup(Transform parent, I id, float x)
	{
		GameObject go = Go(id + "InScene", parent, x, 0);
		go.AddComponent<BoxCollider>().size = new Vector3(40, 40, 1);
		// Inactive until the item and GUID are set, so the pickup starts with them.
		go.SetActive(false);
		ScreenToInventory s = go.AddComponent<ScreenToInventory>();
		s.Inventory = id;
		s.objGUID = id.ToString();
		go.SetActive(true);
		return s;
	}

	static HotSpotInvDrop Lock(Transform parent)
	{
		// The lock sits at (300, 150), the drop point of a finger at (300, 0).
		HotSpotInvDrop drop = Make<HotSpotInvDrop>("Lock", parent, 300, 150, 40);
		drop.Inventory = new[] { new AcceptInventoryData { Item = I.Small_key, WantsInventoryWhen = new ConditionHelper(), InvDropAction = Adds(S.main_game_complete) } };
		return drop;
	}

	static I[] Held() => InventoryController.instance.Inventory.ConvertAll(i => i.Item).ToArray();

	[Fact]
	public void PickedUpItemsFillTheBarAreSavedAndUsedByDragging()
	{
		Globals();
		InventoryController bar = Bar();
		Transform root = LevelRoot();
		Pickup(root, I.Small_key, 0);
		ScreenToInventory valve = Pickup(root, I.Valve, 200);
		valve.AssociatedString = T._00_04_i_forgot_disconnected;
		valve.PickupWhen.RequiredALL = new[] { State(S.Hint_Button_Gwen, Actions_t.Look) };
		Start(root);

		Tap(0, 0);
		Run(3f);
		Tap(200, 0);
		Run(3f);
		Assert.Equal("I forgot it's disconnected.", Hud());
		Assert.Equal(new[] { I.Small_key }, Held());
		Add(S.Hint_Button_Gwen);
		Tap(200, 0);
		Run(3f);
		Assert.Equal(new[] { I.Small_key, I.Valve }, Held());
		Assert.Null(GameObject.Find("Small_keyInScene"));
		// A picked-up item leaves a global bool named after the item plus " Showing".
		Assert.True(GameSave.GetGlobalBool("Small_key Showing", false));
		Assert.Same(bar.InventorySlots[0].transform, bar.Inventory[0].transform.parent);

		// The next start reads the bar back from the save.
		Object.DestroyImmediate(bar.gameObject);
		Object.DestroyImmediate(root.gameObject);
		bar = Bar();
		root = LevelRoot();
		Lock(root);
		Start(root);
		Assert.Equal(new[] { I.Small_key, I.Valve }, Held());

		// Onto nothing: back to its slot with the miss text. The drop point lies the bar's offset (150 px) above the finger.
		Drag(new Vector3(-100, -300, 0), -300, 0);
		Run(1f);
		Assert.Equal("That doesn't go there.", Hud());
		// A miss puts the item back in its slot at local (0, 0, -1).
		Assert.Equal(-Vector3.forward, bar.Inventory[0].transform.localPosition);
		// The finger at (300, 0) drops the key onto the lock at (300, 150).
		Drag(new Vector3(-100, -300, 0), 300, 0);
		Run(1f);
		Assert.True(Has(S.main_game_complete));
		Assert.Equal(new[] { I.Valve }, Held());
		int[] ids, counts, uses;
		GameSave.ReadInventory(out ids, out counts, out uses);
		Assert.Equal(new[] { (int)I.Valve }, ids);
	}

	[Fact]
	public void SelectedStackIsUsedByTapsAndSceneSlotsPlaceAndReturnItems()
	{
		Globals();
		InventoryController bar = Bar();
		Transform root = LevelRoot();
		HotSpotInvDrop drop = Lock(root);
		SceneInventoryHotSpot shelf = Make<SceneInventoryHotSpot>("Shelf", root, -300, 150, 160);
		shelf.siType = SceneInventoryHotSpot.TYPE.TapBackToInventory;
		shelf.objGUID = "shelf";
		shelf.Inventory = new[] { new AcceptInventoryData { Item = I.Valve, WantsInventoryWhen = new ConditionHelper(), InvDropAction = new ActionOnHelper() } };
		Start(root);
		bar.AddToInventory(I.Small_key, 2);
		bar.AddToInventory(I.Valve, 1);
		Assert.Equal(2, bar.Inventory[0].Count);

		Run(1f);
		// Selecting the stack lets each tap on the lock use one item from it.
		bar.MultiUseActivate(0);
		Assert.True(bar.MultiUseActivatePrefab.activeSelf);
		Tap(drop);
		Assert.Equal(1, bar.Inventory[0].Count);
		Run(1f);
		Tap(drop);
		Run(1f);
		Assert.Equal(new[] { I.Valve }, Held());
		// When the last one is used, no item stays selected.
		Assert.Null(InventoryController.SelectedItem);

		// The finger at (-300, 0) drops onto the shelf at (-300, 150).
		Drag(bar.InventorySlots[0].transform.position, -300, 0);
		Run(1f);
		Assert.Empty(Held());
		Assert.Equal(I.Valve, shelf.CurrentItem);
		// The shelf saves the held item's value under its objGUID, and 0 once it is empty.
		Assert.Equal((int)I.Valve, GameSave.GetChapterInt("shelf"));
		// (-240, 150) is inside the shelf's 160-wide collider (x from -380 to -220).
		Tap(-240, 150);
		Run(3f);
		Assert.Equal(new[] { I.Valve }, Held());
		Assert.Equal(I.NONE, shelf.CurrentItem);
		Assert.Equal(0, GameSave.GetChapterInt("shelf"));
	}

	[Fact]
	public void RefusedItemShowsWhyAndStatesDoneOutOfOrderAreSkipped()
	{
		Globals();
		InventoryController bar = Bar();
		Transform root = LevelRoot();
		HotSpotInvDrop drop = Lock(root);
		drop.AssociatedString = T._00_04_the_panel_is_closed;
		drop.Inventory[0].WantsInventoryWhen.RequiredALL = new[] { State(S.Hint_Button_Gwen, Actions_t.Look) };
		StateMachineHotSpot machine = Make<StateMachineHotSpot>("Machine", root, -300, 150, 40);
		machine.objGUID = "machine";
		machine.States = new[] {
			new EZSimpleState { State = S.Hint_Button_Blueprint, Precondition = new ActionOnHelper(), Postcondition = new ActionOnHelper() },
			new EZSimpleState { Inventory = I.Valve, Any = true, Precondition = new ActionOnHelper(), Postcondition = new ActionOnHelper() },
			new EZSimpleState { State = S.main_game_complete, Precondition = new ActionOnHelper(), Postcondition = Adds(S.prologue_game_complete) } };
		Start(root);
		bar.AddToInventory(I.Small_key, 2);
		bar.AddToInventory(I.Valve, 1);
		Run(1f);

		bar.MultiUseActivate(0);
		Tap(drop);
		Assert.Equal("The panel is closed.", Hud());
		Assert.Equal(2, bar.Inventory[0].Count);
		bar.MultiUseActivate(0);

		// The valve dragged onto the machine completes the middle state first.
		Drag(bar.InventorySlots[1].transform.position, -300, 0);
		Run(1f);
		Assert.Equal(new[] { I.Small_key }, Held());
		Add(S.Hint_Button_Blueprint);
		Tap(machine);
		Run(1f);
		Add(S.main_game_complete);
		Tap(machine);
		Assert.True(Has(S.prologue_game_complete));
		// The three states end in 3 whatever order they were done in.
		Assert.Equal(3, GameSave.GetChapterInt("machine"));
	}

	[Fact]
	public void InventoryLoadsPastAnUnknownItemStacksWithoutATriggerAndKeepsItsLabel()
	{
		Globals();
		// Fireflies has no dictionary entry in Bar, so the load skips it and keeps reading.
		GameSave.WriteInventory(new[] { (int)I.Small_key, (int)I.Fireflies, (int)I.Valve }, new[] { 1, 1, 1 }, new[] { 1, 1, 1 });
		InventoryController bar = Bar();
		Engine.Step();
		Assert.Equal(new[] { I.Small_key, I.Valve }, Held());

		// A kind already held, sent without a trigger object, adds to its stack and ends its pending add.
		int pending = InventoryController.PendingAdds;
		bar.SendItemToInventory((GameObject)Object.Instantiate(bar.FindInventoryItem(I.Small_key).gameObject), null);
		Engine.Run(2f);
		InventoryItem key = bar.Inventory[0];
		Assert.Equal(2, key.Count);
		Assert.Equal(pending, InventoryController.PendingAdds);
		tk2dTextMesh label = key.FoundNeededCounter.GetComponentInChildren<tk2dTextMesh>();
		Assert.Equal("2", label.text);

		// With its counter object cleared, the cached label still follows the count.
		key.FoundNeededCounter = null;
		// The label must keep following the count with the counter object cleared.
		key.Count = 3;
		Assert.Equal("3", label.text);
	}

	[Fact]
	public void SceneSlotsShowANewItemAndKeepOneAnotherSlotRefuses()
	{
		Globals();
		Transform root = LevelRoot();
		InventoryController bar = Bar();
		SceneInventoryHotSpot shelf = Make<SceneInventoryHotSpot>("Shelf", root, -300, 150, 160);
		shelf.siType = SceneInventoryHotSpot.TYPE.TapBackToInventory;
		shelf.objGUID = "shelf";
		shelf.Inventory = new[] { new AcceptInventoryData { Item = I.Valve, WantsInventoryWhen = new ConditionHelper(), InvDropAction = new ActionOnHelper() },
			new AcceptInventoryData { Item = I.Small_key, WantsInventoryWhen = new ConditionHelper(), InvDropAction = new ActionOnHelper() } };
		// The display object sits far off screen at y = 5000; only the valve has one.
		shelf.Displays = new[] { new ScreenInventoryProxy { SceneGameObject = Go("ValveOnShelf", null, 0, 5000), Inventory = I.Valve } };
		SceneInventoryHotSpot hook = Make<SceneInventoryHotSpot>("Hook", root, 300, 150, 160);
		hook.objGUID = "hook";
		hook.Inventory = new[] { new AcceptInventoryData { Item = I.Valve, WantsInventoryWhen = new ConditionHelper(), InvDropAction = new ActionOnHelper() } };
		GameSave.SetChapterInt("shelf", (int)I.Valve);
		root.gameObject.SetActive(true);
		Engine.Step();
		bar.AddToInventory(I.Small_key, 1);

		// The valve shown by its display object goes back; the key, which has none, shows on the shelf.
		Assert.Equal(I.Valve, shelf.CurrentItem);
		Engine.Run(1f);
		Tap(-240, 150);
		Engine.Run(3f);
		Assert.Equal(new[] { I.Small_key, I.Valve }, Held());
		Drag(bar.InventorySlots[0].transform.position, -300, 0);
		Engine.Run(1f);
		Assert.Equal(I.Small_key, shelf.CurrentItem);
		// An item with no display object shows on the shelf's swatch, at the shelf's height of
		// 150.
		Assert.Equal(150f, shelf.Swatch.transform.position.y, 0);

		// The hook does not take the key: the drop fails, the key stays on the shelf and in its save.
		DraggingParams drop = new DraggingParams(shelf.Swatch, hook.gameObject, S.NONE);
		// The hook accepts only the valve, so a key dropped from the shelf is refused.
		shelf.OnDraggerDrop(drop);
		Assert.False(drop.bSucceedDrop);
		Assert.Equal(I.NONE, hook.CurrentItem);
		Assert.Equal(I.Small_key, shelf.CurrentItem);
		Assert.Equal((int)I.Small_key, GameSave.GetChapterInt("shelf"));
	}

	// ---- 6. journal ----

	[Fact]
	public void JournalUnlocksPagesOpensTheBookAndStepsThroughPhotos()
	{
		// page2 is two states past page1, and is unlocked first.
		const S page1 = S.RESTORE_BOOKPAGE_0, page2 = S.RESTORE_BOOKPAGE_0 + 2;
		S[] needs = { S.NONE, page1, page2 };
		Globals();
		Bar();
		DBGameGlobal.SetGlobal("HeadsUpDisplay", Make<ShowHide>("HeadsUpDisplay"));
		Transform root = LevelRoot();
		JournalSystem journal = root.gameObject.AddComponent<JournalSystem>();
		journal.Pages = Array.ConvertAll(needs, n => new JournalPage { ShowContent = new ShowHide[0], HideContent = new ShowHide[0],
			Entries = new[] { new JournalEntry { EntryContent = Make<ShowHide>("Entry" + n, root), RequiredState = n } } });
		journal.OnNewPage = Adds(S.Hint_Button_Gwen);
		JournalController book = root.gameObject.AddComponent<JournalController>();
		book.Book = Make<tk2dAnimatedSprite>("Book", root);
		book.Book.anim = book.Book.gameObject.AddComponent<tk2dSpriteAnimation>();
		// A 30-frame clip played once; the after-play actions wait for it to end.
		book.Book.anim.clips = new[] { new tk2dSpriteAnimationClip { frames = new tk2dSpriteAnimationFrame[30], wrapMode = tk2dSpriteAnimationClip.WrapMode.Once } };
		ShowHide afterPlay = Make<ShowHide>("AfterPlay", root);
		book.ActionsAfterPlay.reflectTo = afterPlay;
		book.ActionsAfterPlay.methodName = "Toggle";
		Start(root);
		Func<bool[]> shown = () => Array.ConvertAll(journal.Pages, p => p.Entries[0].EntryContent.visible);

		// Opened before any page: the actions run once the book animation ends.
		book.ShowHideIt();
		Run(1.5f);
		Assert.True(afterPlay.visible);
		Engine.Step();
		// The actions run once, not again on the next frame.
		Assert.True(afterPlay.visible);

		journal.OnShow();
		Assert.Equal(new[] { true, false, false }, shown());
		Add(page2);
		// JournalPage holds the index of the newest page within Pages: page2 is at 2.
		Assert.Equal(2, GameSave.GetGlobalInt("JournalPage"));
		Assert.True(Has(S.Hint_Button_Gwen) && book.Book.Playing);
		Assert.Equal(1, GameSave.GetChapterInt("CASE_REPORT_BOOK_OPEN"));
		journal.OnShow();
		Run(1f);
		Assert.Equal(new[] { false, false, true }, shown());
		journal.Previous();
		Run(1f);
		Assert.Equal(new[] { true, false, false }, shown());
		Add(page1);
		// The entries order keeps the order the pages were unlocked in, page2 first.
		Assert.Equal(new[] { (int)page2, (int)page1 }, new[] { GameSave.GetGlobalInt("JournalEntriesOrder_0"), GameSave.GetGlobalInt("JournalEntriesOrder_1") });
		Run(2f);
		book.ShowHideIt();
		Assert.False(afterPlay.visible);
		Assert.Equal(0, GameSave.GetChapterInt("CASE_REPORT_BOOK_OPEN"));

		// The photo pages: the cover, then the recorded pages in the order they came.
		JournalPageController photos = Make<JournalPageController>("Photos");
		photos.StartingStates = new S[0];
		photos.HintStates = needs;
		photos.CameraImages = Array.ConvertAll(needs, n => Make<ShowHide>("Photo" + (int)n, photos.transform));
		photos.pageNumberDisplay = Make<tk2dTextMesh>("PageNumber", photos.transform);
		photos.localizationObjects = new Renderer[0];
		Engine.Step();
		// The cover first, then the photos in the order their states were added.
		Assert.Equal(new[] { "Photo0", "Photo1002", "Photo1000" }, photos.OrderedPages.ConvertAll(p => p.name).ToArray());
		Assert.Equal("3", photos.pageNumberDisplay.text);
		photos.prevImage();
		Run(1f);
		Assert.Equal("2", photos.pageNumberDisplay.text);
		Assert.True(photos.CameraImages[2].visible && !photos.CameraImages[1].visible);
		photos.nextImage();
		photos.nextImage();
		Assert.Equal("3", photos.pageNumberDisplay.text);
	}

	[Fact]
	public void JournalPhotosSkipARecordedPageTheyHaveNoImageFor()
	{
		Globals();
		Bar();
		JournalController book = Make<JournalController>("Journal");
		book.Book = Make<tk2dAnimatedSprite>("Book");
		book.Book.anim = book.Book.gameObject.AddComponent<tk2dSpriteAnimation>();
		book.Book.anim.clips = new[] { new tk2dSpriteAnimationClip { frames = new tk2dSpriteAnimationFrame[30], wrapMode = tk2dSpriteAnimationClip.WrapMode.Once } };
		Engine.Step();
		CurrentGameData.instance.AddState(S.RESTORE_BOOKPAGE_0 + 2);
		CurrentGameData.instance.AddState(S.RESTORE_BOOKPAGE_0);

		JournalPageController photos = Make<JournalPageController>("Photos");
		photos.StartingStates = new States_t[0];
		photos.HintStates = new[] { S.NONE, S.RESTORE_BOOKPAGE_0 };
		photos.CameraImages = new[] { Make<ShowHide>("Cover", photos.transform), Make<ShowHide>("Photo", photos.transform) };
		photos.pageNumberDisplay = Make<tk2dTextMesh>("PageNumber", photos.transform);
		photos.localizationObjects = new Renderer[0];
		Engine.Step();
		// The recorded page with no image is skipped, so only two pages are left.
		Assert.Equal(new[] { "Cover", "Photo" }, photos.OrderedPages.ConvertAll(p => p.name).ToArray());
		Assert.Equal("2", photos.pageNumberDisplay.text);
	}

	// ---- 7. world map ----

	[Fact]
	public void WorldMapPlacesMarkersMovesTheCameraAndLoadsAQuest()
	{
		Engine.RegisterScene("QuestLoader", () => Go("QuestScene"));
		Engine.RegisterScene("Main_Menu", () => Go("MenuScene"));
		Globals();
		GameSave.SetGlobalBool("TutorialCompleted", true);
		DBController_Tutorial tutorial = Make<DBController_Tutorial>("Tutorial");
		tutorial.Pointer = Make<VignettePointer>("Pointer");
		WorldMap map = Make<WorldMap>("Map");
		map.gameObject.AddComponent<MeshRenderer>();
		map.transform.localScale = new Vector3(2048, 1536, 1);
		map.MapCamera = cam;
		// Each of the 32 mask pixels covers 64 units of the 2048-wide map and 48 of its 1536
		// height, from the centre.
		map.AlphaMask = new Texture2D(32, 32);
		map.AlphaMask.SetPixel(8, 8, Color.red);
		map.AlphaMask.SetPixel(24, 16, Color.red);
		map.AlphaMask.Apply();
		Engine.Step();
		WorldMapUI ui = Make<WorldMapUI>("MapUI");
		ui.TutorialHandle = tutorial;
		ui.Windows = Array.ConvertAll(new[] { "Quests", "Equipment", "Store" }, n => Make<ShowHide>(n, ui.transform));
		ui.Windows[0].visible = true;
		Engine.Step();
		Assert.Equal(384f, cam.orthographicSize);

		Vector3 a = map.GetRandomCoord(true), b = map.GetRandomCoord(true);
		// Pixel (8, 8) gives 8 × 64 − 1024 = -512 and 8 × 48 − 768 = -384; pixel (24, 16) gives
		// 512 and 0. Markers sit at z = -1.
		Assert.Equal(new[] { new Vector3(-512, -384, -1), new Vector3(512, 0, -1) }, a.x < b.x ? new[] { a, b } : new[] { b, a });
		map.MoveToPosition(new Vector3(512, 0, 0));
		Run(1f);
		Assert.Equal(192f, cam.orthographicSize, 1);
		Assert.Equal(512f, cam.transform.position.x, 1);

		Func<string> shown = () => Array.Find(ui.Windows, w => w.visible).name;
		ui.NextWindow();
		Assert.Equal("Equipment", shown());
		// Going back past the first window wraps around to the last.
		ui.PreviousWindow();
		ui.PreviousWindow();
		Assert.Equal("Store", shown());

		// The quest number is saved before the quest loader scene loads.
		map.LoadADungeon(7);
		Run(1f);
		Assert.Equal(7, GameSave.GetGlobalInt("CurrentQuest"));
		Assert.NotNull(GameObject.Find("QuestScene"));
		ui.GoToMainMenu();
		Run(1f);
		Assert.Equal("Main_Menu", Application.loadedLevelName);
	}

	// ---- 8. heads-up text, objectives, tutorial ----

	static TutorialManager Tutorial()
	{
		GameObject go = Go("Tutorial");
		go.SetActive(false);
		TutorialManager t = go.AddComponent<TutorialManager>();
		t.objGUID = "tut";
		t.RememberStep = true;
		// Each step turns input off for one second.
		t.DisableInputAfterStep = 1f;
		t.Steps = new[] { Adds(S.Hint_Button_Gwen), Adds(S.Hint_Button_Blueprint) };
		go.SetActive(true);
		return t;
	}

	[Fact]
	public void HeadsUpTextObjectivesAndTutorialSteps()
	{
		Globals();
		UIHeadsUpText hud = UIHeadsUpText.instance;
		UIHeadsUpText local = Make<UIHeadsUpText>("LocalHud");
		local.Global = false;
		local.TextBox = Make<tk2dTextMesh>("LocalText", local.transform);
		UIObjectives objectives = Make<tk2dTextMesh>("Objectives").gameObject.AddComponent<UIObjectives>();
		objectives.BeforeEachObjectiveText = "- ";
		TutorialManager tutorial = Tutorial();
		Engine.Step();
		// Destroying a non-global HUD leaves the global one as instance.
		Object.Destroy(local.gameObject);
		Engine.Step();

		Assert.Same(hud, UIHeadsUpText.instance);
		hud.ShowText("Hello");
		// Text is still up after four seconds and gone by 5.1.
		Run(4f);
		Assert.Equal("Hello", Hud());
		Run(1.1f);
		Assert.False(hud.visible);

		Data.AddObjective(T._00_04_something_missing);
		Data.AddObjective(T._00_04_i_forgot_disconnected);
		Assert.Equal("- Something is missing here.\n- I forgot it's disconnected.", objectives.ObjectiveTextObject.text);
		Data.RemoveObjective(T._00_04_something_missing);
		Assert.Equal("- I forgot it's disconnected.", objectives.ObjectiveTextObject.text);

		// While tutorials are off, RunStep does nothing.
		tutorial.RunStep();
		Assert.False(Has(S.Hint_Button_Gwen));
		tutorial.TurnTutorialsOn();
		tutorial.RunStep();
		Assert.True(Has(S.Hint_Button_Gwen));
		Assert.False(FGSystem.enable);
		Run(1.1f);
		Assert.True(FGSystem.enable && TutorialManager.TutorialInputOn);
		// A new start resumes at the remembered step and plays it.
		Object.DestroyImmediate(tutorial.gameObject);
		Tutorial();
		Engine.Step();
		Assert.True(Has(S.Hint_Button_Blueprint));
	}
}
