/*
 * Drives the menu, audio, game-state, timing and screen components inside a scene built for each
 * test, advancing frames with Engine.Step and Engine.Run and reading results from components,
 * PlayerPrefs and the recorders on Engine, DBMobileInterface and EtceteraAndroid. The constructor
 * resets saves, the static volume caps and the guide page. Helpers build objects inactive, wire
 * their fields, then activate them, so start-up code sees a finished setup. ShellProbe takes the
 * actions the components fire and records their names in order.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Records the messages the shell's actions send to it.</summary>
public class ShellProbe : MonoBehaviour
{
	/// <summary>
	/// The probe's methods are private, so they are reached only by the methodName strings given to
	/// Call, and those strings must match these names exactly.
	/// </summary>
	public List<string> Calls = new List<string>();
	void Main() { Calls.Add("Main"); }
	void Epilogue() { Calls.Add("Epilogue"); }
	void Prologue() { Calls.Add("Prologue"); }
	void Bonus() { Calls.Add("Bonus"); }
	void StartAds() { Calls.Add("StartAds"); }
}

public class ShellTests : System.IDisposable
{
	public ShellTests()
	{
		Boot.Fresh();
		// The volume caps are static, so each test puts them back at 1; the crossfade test lowers
		// the music cap to 0.5.
		GlobalAudioListener.MaxMusicVolume = GlobalAudioListener.MaxSFXVolume = GlobalAudioListener.MaxEnviroVolume = 1f;
		// The guide's page is static as well and would otherwise carry over from an earlier guide
		// test.
		StrategyGuideController._currentPage = -1;
	}

	// Disabled objects drop their handlers from the game's static events, so later tests don't reach them.
	public void Dispose()
	{
		// Only root objects are deactivated, because children go inactive along with their parent.
		foreach (GameObject go in Object.FindObjectsOfType(typeof(GameObject)) as GameObject[])
			if (go != null && go.transform.parent == null)
				go.SetActive(false);
		BFG.BFGInternal = null;
	}

	// The DBGlobal the scenes find, with its audio channels: music, SFX/transition/movie, two ambience.
	static GlobalAudioListener Global()
	{
		// The object stays inactive until every field and audio slot is assigned, so DBGlobal and
		// GlobalAudioListener wake up with a complete setup.
		GameObject go = Inactive("DBGlobal");
		DBGlobal global = go.AddComponent<DBGlobal>();
		global.PlatformCSV = Resources.Load("PlatformCSV", typeof(TextAsset)) as TextAsset;
		global._Settings.UseManaged = false;
		GlobalAudioListener audio = go.AddComponent<GlobalAudioListener>();
		audio.m_musicObject = go.AddComponent<AudioSource>();
		audio.m_sfxObject = new[] { go.AddComponent<AudioSource>(), go.AddComponent<AudioSource>(), go.AddComponent<AudioSource>() };
		audio.m_enviromentObject = new[] { go.AddComponent<AudioSource>(), go.AddComponent<AudioSource>() };
		global._globalAudioListener = audio;
		go.SetActive(true);
		return audio;
	}

	static GameObject Inactive(string name)
	{
		// Inactive objects hold back Awake and OnEnable until SetActive(true), which gives the
		// test time to assign fields first.
		GameObject go = new GameObject(name);
		go.SetActive(false);
		return go;
	}

	static T Add<T>(string name) where T : Component
	{
		return new GameObject(name).AddComponent<T>();
	}

	static ShowHide Panel(string name, bool visible = false)
	{
		GameObject go = Inactive(name);
		ShowHide panel = go.AddComponent<ShowHide>();
		// The visible flag is set while the object is inactive, so the ShowHide starts in that
		// state.
		panel.visible = visible;
		go.SetActive(true);
		return panel;
	}

	static ActionOnHelper Call(MonoBehaviour probe, string method)
	{
		// Gives a component action field a target and the name of the method to reach on it.
		return new ActionOnHelper { reflectTo = probe, methodName = method };
	}

	static AudioClip Clip(string name, float seconds)
	{
		// The clip has one channel at 1000 samples per second, so the sample count equals
		// milliseconds: Clip("two", 2) has 2000 samples and lasts two seconds.
		return AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);
	}

	[Fact]
	public void OptionsMenuLoadsSavedVolumesAndSavesChangedChannels()
	{
		GlobalAudioListener audio = Global();
		PlayerPrefs.SetFloat("MusicVolume", 0.4f);
		PlayerPrefs.SetInt("FXVolumeCheckbox", 0);
		GameObject go = Inactive("Options");
		OptionsMenu menu = go.AddComponent<OptionsMenu>();
		menu.SFXAndEnviroCombined = true;
		menu.MusicVolumeReader = Add<tk2dUIScrollbar>("Music");
		menu.SoundVolumeReader = Add<tk2dUIScrollbar>("Sound");
		menu.SoundVolumeCheckbox = Add<tk2dUIItem>("SoundCheck").gameObject.AddComponent<tk2dUIToggleButton>();
		go.SetActive(true);
		Engine.Step();

		// Music shows the saved 0.4. No FXVolume was saved, so the sound slider shows 0.6.
		Assert.Equal(0.4f, menu.MusicVolumeReader.Value);
		Assert.Equal(0.6f, menu.SoundVolumeReader.Value);
		Assert.False(menu.SoundVolumeCheckbox.IsOn);
		Assert.True(audio.m_musicObject.volume > 0f);
		// The sound checkbox was saved off (0), so the third SFX slot and second ambience slot are
		// silent while music still plays.
		Assert.Equal(0f, audio.m_sfxObject[2].volume + audio.m_enviromentObject[1].volume);

		// Two changes in a row: only the last value, 0.2, ends up saved and applied.
		menu.MusicVolumeReader.Value = 0.7f;
		menu.MusicVolumeReader.Value = 0.2f;
		Assert.Equal(0.2f, PlayerPrefs.GetFloat("MusicVolume"));
		Assert.Equal(0.2f, audio.m_musicObject.volume, 3);

		// Turning the checkbox on saves 1 and brings SFX and ambience back to the slider's 0.6.
		// With SFXAndEnviroCombined set, the next slider move writes both FXVolume and
		// EnviroVolume.
		menu.SoundVolumeCheckbox.uiItem.SimulateClick();
		Assert.Equal(1, PlayerPrefs.GetInt("FXVolumeCheckbox"));
		Assert.Equal(0.6f, audio.m_sfxObject[0].volume, 3);
		Assert.Equal(0.6f, audio.m_enviromentObject[1].volume, 3);
		menu.SoundVolumeReader.Value = 0.3f;
		Assert.Equal(0.3f, PlayerPrefs.GetFloat("FXVolume"));
		Assert.Equal(0.3f, PlayerPrefs.GetFloat("EnviroVolume"));
	}

	[Fact]
	public void OptionsMenuButtonsSaveTheirKeysPauseAndReachOutside()
	{
		Global();
		GameObject go = Inactive("Options");
		OptionsMenu menu = go.AddComponent<OptionsMenu>();
		menu.JoystickCheckbox = Add<tk2dUIToggleButton>("Joystick");
		menu.HandidnessCheck = Panel("Hand", true);
		menu.SupportURL = "http://support";
		menu.PrivacyPolicyURL = "http://privacy";
		menu.TermsOfServiceURL = "http://terms";
		go.SetActive(true);
		Engine.Step();

		menu.ToggleSubtitles();
		// From a fresh save, one toggle stores 1.
		Assert.Equal(1, PlayerPrefs.GetInt("SUBTITLES_ENABLED"));
		bool cheats = DBGlobal.CheatMode;
		menu.ToggleCheats();
		Assert.Equal(!cheats, DBGlobal.CheatMode);
		// The check panel was built visible; one call turns off both the saved flag and the panel.
		menu.SetHandidness();
		Assert.False(GameSave.Handidness);
		Assert.False(menu.HandidnessCheck.visible);
		menu.ToggleJoystick();
		// The default of 1 tells a stored 0 apart from a missing key.
		Assert.Equal(0, PlayerPrefs.GetInt("JoystickFixedOn", 1));

		menu.PauseGame();
		Assert.Equal(0f, Time.timeScale);
		menu.UnpauseGame();
		Assert.Equal(1f, Time.timeScale);
		menu.Support();
		menu.PrivacyPolicy();
		menu.TermsOfService();
		// The three link buttons open their configured addresses in call order, as
		// Engine.OpenedUrls records them.
		Assert.Equal(new[] { "http://support", "http://privacy", "http://terms" }, Engine.OpenedUrls);
		menu.EmailAFriend();
		// The subject and body are checked as DBMobileInterface last received them.
		Assert.Equal("Check out Into the Shadows!", DBMobileInterface.LastMailSubject);
		Assert.Contains("Into the Shadows, by Syvero Studios", DBMobileInterface.LastMailBody);
	}

	[Fact]
	public void JabberSlidersSetAndSaveTheirChannels()
	{
		GlobalAudioListener audio = Global();
		PlayerPrefs.SetFloat("EnviroVolume", 0.5f);
		GameObject go = Inactive("Jabber");
		JabberOptionsMenu menu = go.AddComponent<JabberOptionsMenu>();
		menu.SoundVolumeReader = Add<tk2dUIScrollbar>("Sound");
		menu.EnvironmentReader = Add<tk2dUIScrollbar>("Enviro");
		go.SetActive(true);
		Engine.Step();

		// The environment slider reads the saved EnviroVolume when it starts.
		Assert.Equal(0.5f, menu.EnvironmentReader.Value);
		menu.SoundVolumeReader.Value = 0.25f;
		// The sound slider's effect is checked on SFX slot 1.
		Assert.Equal(0.25f, audio.m_sfxObject[1].volume);
		menu.EnvironmentReader.Value = 0.75f;
		// The environment slider both saves its value and sets the second ambience slot.
		Assert.Equal(0.75f, PlayerPrefs.GetFloat("EnviroVolume"));
		Assert.Equal(0.75f, audio.m_enviromentObject[1].volume);
	}

	[Fact]
	public void VolumeSliderDragSetsTheShownValueAndSavesOnRelease()
	{
		Camera cam = Add<Camera>("Camera");
		cam.orthographic = true;
		cam.orthographicSize = 384;
		cam.transform.position = new Vector3(512, 384, -10);
		Add<ScreenRaycaster>("Input").Cameras = new[] { cam };
		cam.gameObject.AddComponent<DragRecognizer>();

		PlayerPrefs.SetFloat("MusicVolume", 0.5f);
		GameObject music = Inactive("MusicSource");
		AudioSource source = music.AddComponent<AudioSource>();
		VolumeReader reader = music.AddComponent<VolumeReader>();
		reader.VolumeName = "MusicVolume";
		music.SetActive(true);

		GameObject handle = Inactive("Handle");
		// The collider is 1000 units wide, so every press in this test lands on the handle.
		handle.AddComponent<BoxCollider>().size = new Vector3(1000, 1000, 1);
		UIWidgetSlider slider = handle.AddComponent<UIWidgetSlider>();
		slider.zeroPosition = new GameObject("Zero").transform;
		// zeroPosition is at x 400 and onePosition at x 600, so the value is (x - 400) / 200.
		slider.zeroPosition.position = new Vector3(400, 384, 0);
		slider.onePosition = new GameObject("One").transform;
		slider.onePosition.position = new Vector3(600, 384, 0);
		VolumeController controller = handle.AddComponent<VolumeController>();
		controller.VolumeItem.Add(reader);
		handle.SetActive(true);
		Engine.Step();
		// The saved 0.5 places the handle at 400 + 0.5 × 200 = 500.
		Assert.Equal(500f, handle.transform.position.x, 3);

		Engine.SetMousePosition(new Vector3(500, 384, 0));
		Engine.SetMouseButton(0, true);
		Engine.Step();
		Engine.SetMousePosition(new Vector3(560, 384, 0));
		Engine.Step();
		// Dragging to 560 gives (560 - 400) / 200 = 0.8, and this is applied to the source while
		// the drag is still going.
		Assert.Equal(0.8f, source.volume, 3);
		Engine.SetMousePosition(new Vector3(700, 384, 0));
		Engine.Step();
		// At x 700 the drag is still in progress and nothing is saved yet: the stored value is
		// still 0.5.
		Assert.Equal(0.5f, PlayerPrefs.GetFloat("MusicVolume"));
		Engine.SetMouseButton(0, false);
		Engine.Step();
		// On release the value is saved as 1, even though 700 lies past onePosition: (700 - 400) /
		// 200 = 1.5 is held to 1.
		Assert.Equal(1f, PlayerPrefs.GetFloat("MusicVolume"), 3);

		// Hidden and shown again, the slider still sets and saves; a value set reads back.
		handle.SetActive(false);
		handle.SetActive(true);
		Engine.SetMouseButton(0, true);
		Engine.Step();
		// The press starts with the mouse still at 700 and moves to 440, giving (440 - 400) / 200
		// = 0.2.
		Engine.SetMousePosition(new Vector3(440, 384, 0));
		Engine.Step();
		Assert.Equal(0.2f, source.volume, 3);
		Engine.SetMouseButton(0, false);
		Engine.Step();
		Assert.Equal(0.2f, PlayerPrefs.GetFloat("MusicVolume"), 3);
		slider.currentValue = 0.6f;
		Assert.Equal(0.6f, slider.currentValue);
		// Setting currentValue to 0.6 moves the handle to 400 + 0.6 × 200 = 520.
		Assert.Equal(520f, handle.transform.position.x, 3);
	}

	[Fact]
	public void VolumeMenusHiddenAndShownAgainStillSetAndSave()
	{
		GlobalAudioListener audio = Global();
		GameObject go = Inactive("Options");
		OptionsMenu menu = go.AddComponent<OptionsMenu>();
		menu.MusicVolumeReader = Add<tk2dUIScrollbar>("Music");
		menu.MusicVolumeCheckbox = Add<tk2dUIItem>("MusicCheck").gameObject.AddComponent<tk2dUIToggleButton>();
		JabberOptionsMenu jabber = go.AddComponent<JabberOptionsMenu>();
		jabber.EnvironmentReader = Add<tk2dUIScrollbar>("Enviro");
		go.SetActive(true);
		Engine.Step();
		// Deactivating and reactivating the menus runs their disable and enable paths; the sliders
		// and checkbox below must still work after that.
		go.SetActive(false);
		go.SetActive(true);
		Engine.Step();

		menu.MusicVolumeReader.Value = 0.3f;
		Assert.Equal(0.3f, PlayerPrefs.GetFloat("MusicVolume"));
		Assert.Equal(0.3f, audio.m_musicObject.volume, 3);
		menu.MusicVolumeCheckbox.uiItem.SimulateClick();
		// The default of 1 shows the click stored a real 0.
		Assert.Equal(0, PlayerPrefs.GetInt("MusicVolumeCheckbox", 1));
		jabber.EnvironmentReader.Value = 0.4f;
		Assert.Equal(0.4f, PlayerPrefs.GetFloat("EnviroVolume"));
		Assert.Equal(0.4f, audio.m_enviromentObject[1].volume);
	}

	[Fact]
	public void AudioChannelsPlayFadeClearCrossfadeAndMove()
	{
		GlobalAudioListener audio = Global();
		AudioClip theme = Clip("theme", 30), hit = Clip("hit", 1), next = Clip("next", 30);
		GlobalAudioListener.Play(theme);
		// The SFX slot is checked after 0.6 s, which is past the 0.5 passed to PlayOnce.
		GlobalAudioListener.PlayOnce(hit, AudioChannels.SFX, 0.5f);
		Assert.True(audio.m_musicObject.isPlaying && audio.m_musicObject.loop);
		Engine.Run(0.6f);
		Assert.True(audio.m_sfxObject[0].isPlaying);

		// The music volume is near half at 0.5 s and zero by 1.2 s, so the fade lasts about a
		// second.
		GlobalAudioListener.FadeOut(0f, AudioChannels.Music);
		Engine.Run(0.5f);
		Assert.InRange(audio.m_musicObject.volume, 0.4f, 0.6f);
		Engine.Run(0.7f);
		Assert.Equal(0f, audio.m_musicObject.volume);
		GlobalAudioListener.FadeIn(1f, AudioChannels.Music);
		Engine.Run(1.2f);
		Assert.Equal(1f, audio.m_musicObject.volume);
		// One call can set several channels at once; the second ambience slot takes the 0.5.
		GlobalAudioListener.ChangeVolume(0.5f, AudioChannels.Enviromental, AudioChannels.EnviromentalSecond);
		Assert.Equal(0.5f, audio.m_enviromentObject[1].volume);

		GlobalAudioListener.Play(hit, AudioChannels.Transition, false);
		// Clear empties only the transition slot's clip; the music clip stays.
		GlobalAudioListener.Clear(AudioChannels.Transition);
		Assert.Null(audio.m_sfxObject[1].clip);
		Assert.Same(theme, audio.m_musicObject.clip);

		GlobalAudioListener.MaxMusicVolume = 0.5f;
		audio.StartCoroutine(audio.Crossfade(next, AudioChannels.Music, 1f, 1f));
		Engine.Run(3f);
		Assert.Same(next, audio.m_musicObject.clip);
		// The crossfade ends at the 0.5 music cap.
		Assert.Equal(0.5f, audio.m_musicObject.volume);

		GlobalAudioListener.MoveTo(new Vector3(3, 4, 0));
		// MoveTo moves the listener's own object.
		Assert.Equal(new Vector3(3, 4, 0), audio.transform.position);
	}

	[Fact]
	public void RandomizerLoopsOneClipAndJukeboxPlaysTrackAfterTrack()
	{
		GlobalAudioListener audio = Global();
		GameObject go = Inactive("Ambience");
		go.AddComponent<AudioSource>();
		AudioClip[] clips = { Clip("a", 1), Clip("b", 1) };
		go.AddComponent<AudioRandomizer>().AudioFiles = clips;
		go.SetActive(true);
		// On activation the randomizer gives its AudioSource one of the listed clips and sets it
		// to loop.
		Assert.Contains(go.GetComponent<AudioSource>().clip, clips);
		Assert.True(go.GetComponent<AudioSource>().loop);

		Jukebox jukebox = Add<Jukebox>("Jukebox");
		jukebox.Playlists = new[] { new Jukebox.Playlist { Name = "menu", Tracks = new[] { Clip("one", 1), Clip("two", 2) } } };
		jukebox.Play();
		Assert.Equal("one", audio.m_musicObject.clip.name);
		// Track one lasts 1 s, so at 1.2 s track two is playing on the music slot.
		Engine.Run(1.2f);
		Assert.Equal("two", audio.m_musicObject.clip.name);
		Assert.True(audio.m_musicObject.isPlaying && jukebox.IsPlaying);
		Engine.Run(2f);
		// Track two lasts 2 s, so at 3.2 s the playlist has wrapped back to track one.
		Assert.Equal("one", audio.m_musicObject.clip.name);
	}

	[Fact]
	public void PurchaseAndRestoreButtonsReachTheStoreAndStayLocked()
	{
		Global();
		// The network is reported reachable, so the purchase path goes on to issue a request.
		Engine.SetInternetReachability(NetworkReachability.ReachableViaLocalAreaNetwork);
		GameObject buy = new GameObject("BuyButton");
		PurchaseHandler handler = Add<PurchaseHandler>("Store");
		handler.DisableIfUnlocked = new[] { buy };
		BFGController bfg = Add<BFGController>("BFG");
		bfg.Upsell = Panel("Upsell");
		bfg.ShowAds = true;
		BFG.BFGInternal = Add<ShellProbe>("BFGInternal").gameObject;
		Engine.Step();
		int requests = DBMobileInterface.PurchaseRequests;
		int alerts = EtceteraAndroid.Alerts.Count;

		handler.PurchaseGame();
		Assert.Equal(requests + 1, DBMobileInterface.PurchaseRequests);
		Assert.True(EtceteraAndroid.Alerts.Count > alerts);
		// The game is not unlocked here, and the purchase attempt leaves an alert titled Error.
		Assert.Equal("Error", EtceteraAndroid.LastAlert.title);
		alerts = EtceteraAndroid.Alerts.Count;
		handler.RestoreGame();
		bfg.ActivatePreviousPurchase();
		Assert.Equal(requests + 1, DBMobileInterface.PurchaseRequests);
		// RestoreGame and ActivatePreviousPurchase each add one restore request without a purchase
		// request.
		Assert.Equal(2, DBMobileInterface.RestoreRequests);
		Assert.True(EtceteraAndroid.Alerts.Count > alerts);
		bfg.PurchaseGame();
		Assert.Equal(requests + 2, DBMobileInterface.PurchaseRequests);

		Assert.False(DBGlobal.IsUnlocked);
		// Nothing was unlocked, so the object listed in DisableIfUnlocked stays active.
		Assert.True(buy.activeSelf);
		bfg.ShowUpsell();
		Assert.True(bfg.Upsell.visible);
		// Even with ShowAds on, no message reaches the BFGInternal object, StartAds included.
		Assert.Empty(BFG.BFGInternal.GetComponent<ShellProbe>().Calls);
	}

	[Fact]
	public void GameStateRunsSavedStateActionsAndSavesCompletedStates()
	{
		ShellProbe probe = Add<ShellProbe>("Probe");
		GameObject go = Inactive("GameState");
		GameStateController state = go.AddComponent<GameStateController>();
		state.OnMainGameComplete = Call(probe, "Main");
		state.OnEpilogueComplete = Call(probe, "Epilogue");
		state.OnPrologueComplete = Call(probe, "Prologue");
		state.OnBonusContentComplete = Call(probe, "Bonus");
		PlayerPrefs.SetInt("CurrentGameState", 2);
		go.SetActive(true);
		Engine.Step();
		// A saved state of 2 makes start-up fire Main and then Epilogue.
		Assert.Equal(new[] { "Main", "Epilogue" }, probe.Calls);

		probe.Calls.Clear();
		state.CompleteBonusContent();
		Assert.Equal(4, PlayerPrefs.GetInt("CurrentGameState"));
		// Completing bonus content stores 4 and fires Main and then Bonus.
		Assert.Equal(new[] { "Main", "Bonus" }, probe.Calls);
		state.CompleteMainGame();
		Assert.Equal(1, PlayerPrefs.GetInt("CurrentGameState"));
		Assert.Equal(1, GameSave.CurrentRound);
		// Completing the main game stores 1, raises CurrentRound to 1 and saves that round.
		Assert.Equal(1, PlayerPrefs.GetInt("CurrentRound"));
	}

	static GameModes Modes(GameMode mode)
	{
		GameSave.GamePlayMode = mode;
		GameObject go = Inactive("GameModes");
		GameModes modes = go.AddComponent<GameModes>();
		modes.checkForRewards = "empty";
		// 125 seconds is shown as 2:05, since 2 × 60 + 5 = 125.
		modes.LevelDuration = 125;
		modes.Timer = Panel("Timer").gameObject.AddComponent<tk2dTextMesh>();
		modes.TimeModeFail = Panel("Fail");
		modes.Photos = Panel("Photos", true);
		modes.Hint = Panel("Hint", true);
		modes.changeTimeButtons = Panel("TimeButtons");
		go.SetActive(true);
		Engine.Step();
		return modes;
	}

	[Fact]
	public void TimedModeCountsDownTakesTimeChangesAndFailsAtZeroHardModeHidesHelp()
	{
		Global();
		// Cheat mode is switched on first; after that the timed level shows its time buttons and
		// the hard one does not.
		Add<OptionsMenu>("Options").ToggleCheats();
		GameModes hard = Modes(GameMode.Hard);
		Assert.False(hard.Photos.visible || hard.Hint.visible || hard.Timer.GetComponent<ShowHide>().visible);
		GameModes modes = Modes(GameMode.Timed);
		Assert.Equal("2:05", modes.Timer.text);
		Assert.True(modes.Photos.visible && modes.changeTimeButtons.visible && !hard.changeTimeButtons.visible);

		modes.addTime();
		Engine.Step();
		// addTime takes 125 s to 185 s (3:05), and addTimeSmall then takes it to 195 s (3:15).
		Assert.Equal("3:05", modes.Timer.text);
		modes.addTimeSmall();
		Engine.Step();
		Assert.Equal("3:15", modes.Timer.text);
		modes.removeTimeSmall();
		Engine.Step();
		// removeTimeSmall takes 195 s down to 115 s (1:55), which is 80 s less.
		Assert.Equal("1:55", modes.Timer.text);

		modes.RatingPauseTimer();
		Engine.Run(5f);
		modes.UnpauseTimer();
		Engine.Step();
		// Five seconds spent paused do not count.
		Assert.Equal("1:55", modes.Timer.text);
		Engine.Run(2f);
		Assert.Equal("1:53", modes.Timer.text);

		Engine.Run(112f);
		// From 113 s, 112 more seconds leave 1 s on the clock, so no fail panel is shown yet.
		Assert.False(modes.TimeModeFail.visible || hard.TimeModeFail.visible);
		Engine.Run(1f);
		Assert.True(modes.TimeModeFail.visible);
		// At zero the fail panel shows and the timer text is cleared.
		Assert.Equal(string.Empty, modes.Timer.text);
	}

	[Fact]
	public void LevelFaderFadesBetweenSubLevels()
	{
		GameObject go = Inactive("Fader");
		ShowHide fade = go.AddComponent<ShowHide>();
		fade.showProperties = new ShowHideProperties(0.5f, ShowHideRevealType.Fade);
		LevelFader fader = go.AddComponent<LevelFader>();
		// The fader's own ShowHide calls back to the fader by method name when a fade in or out
		// completes.
		fade.ActionsOnShow = Call(fader, "LevelFader_FadeInCompletion");
		fade.ActionsOnHide = Call(fader, "LevelFader_FadeOutCompletion");
		fader.levels = new[] { Panel("A").gameObject, Panel("B").gameObject, Panel("C").gameObject };
		go.SetActive(true);
		Engine.Run(1f);
		System.Func<bool[]> shown = () => System.Array.ConvertAll(fader.levels, l => l.GetComponent<ShowHide>().visible);
		// After start-up only the first sub-level is visible.
		Assert.Equal(new[] { true, false, false }, shown());

		fader.NextLevel();
		fader.NextLevel();
		Engine.Run(0.3f);
		// Two NextLevel calls within one fade advance just one level, and the index has not
		// changed yet at 0.3 s.
		Assert.Equal(0, LevelFader.LevelIndex);
		Engine.Run(1f);
		Assert.Equal(new[] { false, true, false }, shown());
		fader.GoToLevel(2);
		Engine.Run(1.2f);
		Assert.Same(fader.levels[2], LevelFader.GetCurrentLevel());
		fader.PreviousLevel();
		Engine.Run(1.2f);
		Assert.Equal(new[] { false, true, false }, shown());
		// Once the moves settle on B, the fader's own panel is hidden.
		Assert.False(fade.visible);
	}

	[Fact]
	public void SkipButtonFillsItsMeterThenWinsTheMinigame()
	{
		GameObject go = Inactive("Skip");
		SkipButton skip = go.AddComponent<SkipButton>();
		skip.RefillTime = 2f;
		skip.RefillBar = Add<tk2dClippedSprite>("Bar");
		skip.SkipIsReady = new GameObject("Ready");
		go.SetActive(true);
		MiniGame game = Add<MiniGame>("Puzzle");
		// With ShowHelpOnFirst off, Begin starts the minigame without help.
		game.ShowHelpOnFirst = false;
		Engine.Step();
		Assert.False(skip.SkipIsReady.activeSelf);

		game.Begin();
		Engine.Run(1f);
		// With RefillTime 2, the bar is about half full after 1 s.
		Assert.InRange(skip.RefillBar.ClipRect.width, 0.4f, 0.6f);
		skip.Skip();
		// Skipping before the meter is full does nothing.
		Assert.False(game.Complete);
		Engine.Run(1.1f);
		Assert.True(skip.SkipIsReady.activeSelf);
		skip.Skip();
		Assert.True(MiniGame.HasWonMinigame(game.objGUID));
		// A full skip records a win under the minigame's objGUID and hides the ready marker again.
		Assert.False(skip.SkipIsReady.activeSelf);
	}

	[Fact]
	public void SlideShowAdvancesOnTimeOrTapThenFinishes()
	{
		ShellProbe probe = Add<ShellProbe>("Probe");
		GameObject go = Inactive("Slides");
		SlideShowWidget show = go.AddComponent<SlideShowWidget>();
		show.slideDuration = 3f;
		show.slides = new GameObject[2];
		for (int i = 0; i < 2; i++)
		{
			show.slides[i] = new GameObject("Slide" + i);
			show.slides[i].AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
		}
		show.onFinish = Call(probe, "Main");
		go.SetActive(true);
		// These ShowHide components are read after activation, so the widget has already added
		// them to the slides.
		ShowHide first = show.slides[0].GetComponent<ShowHide>(), second = show.slides[1].GetComponent<ShowHide>();
		Engine.Run(0.2f);
		Assert.True(first.visible);
		show.AdvanceSlide();
		// A tap at 0.2 s leaves the second slide hidden; a tap at 1.2 s switches slides at once.
		Assert.False(second.visible);
		Engine.Run(1f);
		show.AdvanceSlide();
		Assert.True(second.visible);
		Assert.False(first.visible);
		Engine.Run(3.2f);
		// At 3.2 s into the second slide it is hidden, but onFinish has not fired yet.
		Assert.False(second.visible || probe.Calls.Count > 0);
		Engine.Run(1f);
		// A second later onFinish has fired exactly once.
		Assert.Equal(new[] { "Main" }, probe.Calls);
	}

	[Fact]
	public void FullscreenMoviePlaysLocalizedOncePerChapter()
	{
		ShellProbe probe = Add<ShellProbe>("Probe");
		CultureInfo culture = CultureInfo.CurrentUICulture;
		CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
		try
		{
			GameObject go = Inactive("Movie");
			SimplePlayFullscreenMovie movie = go.AddComponent<SimplePlayFullscreenMovie>();
			movie.actionAfterPlay = Call(probe, "Main");
			go.SetActive(true);
			Engine.Step();
			movie.Play();
			// Under the French UI culture, the movie file with the _fr suffix is chosen.
			Assert.Equal(new[] { "Chapter_01/L21_Manor_Grave/hubIntroStage_fr.mp4" }, Engine.PlayedMovies);
			Assert.Equal(2, probe.Calls.Count);
			movie.autoplayType = FullscreenMovieAutoplayType.EachTime;
			movie.Play();
			// With EachTime autoplay, Play records a second movie.
			Assert.Equal(2, Engine.PlayedMovies.Count);
		}
		finally
		{
			CultureInfo.CurrentUICulture = culture;
		}
	}

	static StrategyGuideController Guide()
	{
		GameObject go = Inactive("Guide");
		StrategyGuideController guide = go.AddComponent<StrategyGuideController>();
		// The first page lists no pictures and the second lists one, which controls whether the
		// side renderers show.
		guide.Pages = new[]
		{
			new StrategyGuideController.StrategyGuidePage { Pages = new int[0], Title = Strings_t.InventoryDropMiss, Body = Strings_t._00_04_something_missing },
			new StrategyGuideController.StrategyGuidePage { Pages = new[] { 1 }, Title = Strings_t._00_04_the_panel_is_closed, Body = Strings_t._00_04_i_forgot_disconnected },
		};
		MeshRenderer side = Add<MeshRenderer>("Side");
		side.sharedMaterial = new Material((Shader)null);
		guide.SideRenderers = new Renderer[] { side };
		guide.PictureShowHide = Panel("Picture");
		guide.PictureShowHide.gameObject.AddComponent<MeshRenderer>();
		guide.textBox = Add<tk2dTextMesh>("Text");
		guide.titleBox = Add<tk2dTextMesh>("Title");
		guide.pageNumDisplay = Add<tk2dTextMesh>("PageNum");
		go.SetActive(true);
		Engine.Step();
		return guide;
	}

	[Fact]
	public void StrategyGuideTurnsPagesShowsPicturesAndRemembersThePage()
	{
		StrategyGuideController guide = Guide();
		Assert.Equal("That doesn't go there.", guide.titleBox.text);
		// The side renderer is hidden on a page with no pictures.
		Assert.False(guide.SideRenderers[0].gameObject.activeSelf);
		guide.NextPage();
		Assert.Equal("The panel is closed.", guide.titleBox.text);
		Assert.Equal("I forgot it's disconnected.", guide.textBox.text);
		// The page number is shown one-based, so the second page reads 2.
		Assert.Equal("2", guide.pageNumDisplay.text);
		Assert.True(guide.SideRenderers[0].gameObject.activeSelf);
		guide.ShowPicture(0);
		Assert.True(guide.PictureShowHide.visible);
		// The picture panel shows the same material as the side renderer for picture 0.
		Assert.Same(guide.SideRenderers[0].sharedMaterial, guide.PictureShowHide.renderer.sharedMaterial);

		StrategyGuideController._currentPage = -1;
		// Even with the static page reset, a new guide opens at the second page, so the page is
		// remembered somewhere other than that field.
		Assert.Equal("The panel is closed.", Guide().titleBox.text);
	}

	[Fact]
	public void DialogBoxShowsTextForItsTime()
	{
		ShowHide panel = Panel("Dialog");
		UIDialogBox box = panel.gameObject.AddComponent<UIDialogBox>();
		box.ShowSeconds = 2f;
		tk2dTextMesh text = Add<tk2dTextMesh>("Text");
		text.transform.parent = panel.transform;
		Engine.Step();
		box.ShowObjText("Hello");
		box.ShowObjText("Dropped");
		// A message sent while another is still showing is dropped.
		Assert.Equal("Hello", text.text);
		Assert.True(panel.visible);
		Engine.Run(2.1f);
		// ShowSeconds is 2, so the panel is hidden by 2.1 s.
		Assert.False(panel.visible);
		box.ShowObjText("Again");
		Assert.Equal("Again", text.text);

		// Hidden early by hand, the next message keeps its own full time.
		Engine.Run(1f);
		box.HideText();
		box.ShowObjText("Next");
		Engine.Run(1.5f);
		// After HideText, Next gets the full 2 s: it is still shown at 1.5 s and hidden by 2.1 s.
		Assert.True(panel.visible);
		Assert.Equal("Next", text.text);
		Engine.Run(0.6f);
		Assert.False(panel.visible);
	}

	[Fact]
	public void EscapeHeldOutsideTheMenuGoesToTheMenuAndStaysThere()
	{
		Global();
		Engine.SetKey(KeyCode.Escape, true);
		Engine.Run(0.1f);
		Assert.Equal("Main_Menu", Application.loadedLevelName);
		// Escape is still held after the menu loads, yet no quit is requested.
		Assert.False(Engine.QuitRequested);
	}

	[Fact]
	public void TellAFriendComposesTheMailFromItsTemplates()
	{
		Global();
		BFGController bfg = Add<BFGController>("BFG");
		bfg.EmailGameName = new LocalizedStringCollection("Into the Shadows");
		bfg.EmailSubject = new LocalizedStringCollection("Try @game_name on @device");
		bfg.EmailBody = new LocalizedStringCollection("@game_name for @device: @link");
		Engine.Step();
		bfg.TellAFriend();
		string device = bfg.EmailDeviceName.device;
		Assert.Equal("Try Into the Shadows on " + device, DBMobileInterface.LastMailSubject);
		// @game_name, @device and @link are replaced in both templates, using the device name and
		// device link fields for the two device values.
		Assert.Equal("Into the Shadows for " + device + ": " + bfg.EmailDeviceLink.device, DBMobileInterface.LastMailBody);
	}

	[Fact]
	public void AnInstantFadeInShowsAndAParticlePulseStops()
	{
		GameObject sign = new GameObject("Sign");
		sign.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit"));
		sign.renderer.material.color = Color.white;
		FadeIn fadeIn = new FadeIn(sign, 0f);
		Engine.Step();
		// With zero duration, the first Update already returns true and alpha is 1.
		Assert.True(fadeIn.Update());
		Assert.Equal(1f, sign.renderer.material.color.a);

		GameObject sparks = new GameObject("Sparks");
		sparks.AddComponent<ParticleEmitter>();
		FadeOutIn pulse = new FadeOutIn(sparks, 1f, 1f, 0.2f);
		// A fade on an object with a particle emitter and no renderer still updates, and KillFade
		// stops it.
		Assert.True(pulse.Update());
		pulse.KillFade();
	}

	[Fact]
	public void ScreenAnchorsKeepTheirScaleAndPlaceThroughHideShowAndCameraResets()
	{
		GameObject global = Host.BuildDBGlobal();
		global.GetComponent<DBGlobal>()._Settings.UseManaged = false;
		global.SetActive(true);
		Add<DBGameGlobal>("DBGameGlobal");
		Camera cam = Add<Camera>("Main Camera");
		cam.tag = "MainCamera";
		cam.orthographic = true;
		cam.transform.position = new Vector3(0, 0, -10);
		CameraControls controls = cam.gameObject.AddComponent<CameraControls>();
		controls.playAreaPadding = 384f;
		UIScaleToOrtho badge = Add<UIScaleToOrtho>("Badge");
		UIScreenPositioner corner = Add<UIScreenPositioner>("Corner");
		corner.ListenForOnReset = true;
		Engine.Step();
		// A play-area padding of 384 gives an orthographic size of 768, scale 2 and a corner at
		// 1024, 768.
		Assert.Equal(768f, cam.orthographicSize);
		Assert.Equal(new Vector3(2, 2, 2), badge.transform.localScale);
		Assert.Equal(new Vector3(1024, 768, 0), corner.transform.position);

		badge.gameObject.SetActive(false);
		badge.gameObject.SetActive(true);
		corner.gameObject.SetActive(false);
		corner.gameObject.SetActive(true);
		GlobalSceneController.OnSceneLoadEvent();
		// The scene load event and the hide and show do not reset the badge's scale.
		Assert.Equal(new Vector3(2, 2, 2), badge.transform.localScale);
		controls.playAreaPadding = 0f;
		controls.Reset();
		Assert.Equal(Vector3.one, badge.transform.localScale);
		// With the padding at 0, Reset halves both values: scale 1 and a corner at 512, 384.
		Assert.Equal(new Vector3(512, 384, 0), corner.transform.position);

		// A top-down camera: the XY anchor keeps the object's height and places it on the ground.
		Camera down = Add<Camera>("Down");
		down.orthographic = true;
		down.orthographicSize = 5f;
		down.transform.position = new Vector3(0, 10, 0);
		down.transform.rotation = Quaternion.Euler(90, 0, 0);
		UIScreenPositioner flat = Inactive("Flat").AddComponent<UIScreenPositioner>();
		flat.transform.position = new Vector3(0, 0, 3);
		flat.targetCamera = down;
		flat.XY = true;
		flat.gameObject.SetActive(true);
		Engine.Step();
		Assert.Equal(0f, flat.transform.position.y, 3);
		// The z value moves from 3 to 5, equal to the camera's orthographic size.
		Assert.Equal(5f, flat.transform.position.z, 3);
	}

	[Fact]
	public void SpriteControllerRestoresItsSavedSprite()
	{
		tk2dSpriteCollectionData collection = Add<tk2dSpriteCollectionData>("Collection");
		collection.spriteDefinitions = new[] { new tk2dSpriteDefinition { name = "a" }, new tk2dSpriteDefinition { name = "b" }, new tk2dSpriteDefinition { name = "c" } };
		GameObject go = new GameObject("Door");
		go.AddComponent<tk2dSprite>().SetSprite(collection, 0);
		SpriteController controller = go.AddComponent<SpriteController>();
		controller.SwitchSprite(collection, 2);

		GameObject again = Inactive("Door");
		again.AddComponent<tk2dSprite>().SetSprite(collection, 0);
		again.AddComponent<SpriteController>().objGUID = controller.objGUID;
		again.SetActive(true);
		// A new controller given the first one's objGUID restores sprite 2 when it activates.
		Assert.Equal(2, again.GetComponent<tk2dSprite>().spriteId);
	}

	[Fact]
	public void CheatItemStaysOnlyInCheatMode()
	{
		Global();
		GameObject item = new GameObject("CheatItem");
		item.AddComponent<CheatItem>();
		DBGlobal.CheatMode = true;
		GameObject kept = new GameObject("CheatItem2");
		kept.AddComponent<CheatItem>();
		Engine.Step();
		// Each item judges cheat mode as it is added: the first, added while cheat mode was off,
		// is destroyed, and Unity's == treats a destroyed object as null.
		Assert.True(item == null);
		Assert.False(kept == null);
	}

	[Fact]
	public void SubtitlesAndCuePointsLoadFromAPath()
	{
		string path = Path.Combine(Path.GetTempPath(), "shell-cues.xml");
		File.WriteAllText(path, "<CuePointsCollection><CuePoints><Subtitle><Time>1.5</Time><Speaker>Ann</Speaker><Text>Hi</Text></Subtitle>"
			+ "<Subtitle><Time>3</Time><Speaker>Bob</Speaker><Text>Bye</Text></Subtitle></CuePoints></CuePointsCollection>");
		Subtitles subtitles = Subtitles.Load(path);
		CuePoints cues = CuePoints.Load(path);
		File.Delete(path);
		Assert.Equal("Bye", subtitles.Subtitle[1].Text);
		Assert.Equal("Bob", cues.Subtitle[1].Speaker);
		// Both types read the same file, and the 1.5 Time comes through as the cue's delay.
		Assert.Equal(1.5f, cues.Subtitle[0].delay);
		// Once the file is deleted, Load returns null.
		Assert.Null(CuePoints.Load(path));
	}

	[Fact]
	public void PlatformTweaksFollowTheReportedPlatformAndScreen()
	{
		Global();
		Add<ScreenRotation>("Rotation");
		Engine.SetDeviceOrientation(DeviceOrientation.PortraitUpsideDown);
		Engine.Step();
		// PortraitUpsideDown is expected to give LandscapeRight, and LandscapeLeft stays as it is.
		Assert.Equal(ScreenOrientation.LandscapeRight, Screen.orientation);
		Engine.SetDeviceOrientation(DeviceOrientation.LandscapeLeft);
		Engine.Step();
		Assert.Equal(ScreenOrientation.LandscapeLeft, Screen.orientation);

		PlatformSpecificObject ouyaOnly = Add<PlatformSpecificObject>("OuyaOnly");
		ouyaOnly.Targets.Add(DevicePlatform.Ouya);
		PlatformSpecificObject hiddenOnOuya = Add<PlatformSpecificObject>("NotOnOuya");
		hiddenOnOuya.Targets.Add(DevicePlatform.Ouya);
		hiddenOnOuya.EnableTarget = false;
		Camera cam = Add<Camera>("Camera");
		cam.orthographicSize = 4f;
		OuyaManagement scale = cam.gameObject.AddComponent<OuyaManagement>();
		scale.ScaleIf = OuyaManagement.OuyaManagementSettings.IsNotOuya;
		scale.ScaleBy = 1.5f;
		OuyaManagement ouyaOff = Add<OuyaManagement>("OuyaOff");
		ouyaOff.Disable = true;
		Engine.Step();

		Assert.False(ouyaOnly.gameObject.activeSelf);
		Assert.True(hiddenOnOuya.gameObject.activeSelf);
		// The camera is scaled only on other platforms: 4 × 1.5 = 6.
		Assert.Equal(6f, cam.orthographicSize);
		// Disable leaves this object active when not running on the listed platform.
		Assert.True(ouyaOff.gameObject.activeSelf);
	}

	[Fact]
	public void FontSetterInASceneSwapsToTheFontForTheScreenWidth()
	{
		GameObject hd = Inactive("TestFont_hddata");
		hd.AddComponent<tk2dFontData>();
		// The prefab is registered at the path the setter is expected to load for TestFontdata at
		// this width.
		Engine.RegisterPrefab("Fonts/TestFont/TestFont_hddata", hd);
		tk2dTextMesh text = null;
		Engine.RegisterScene("Fonts", () =>
		{
			Add<FontSetter>("FontSetter");
			text = Add<tk2dTextMesh>("Label");
			text.font = Add<tk2dFontData>("TestFontdata");
			text.scale = Vector3.one;
		});
		Engine.SetScreenSize(2048, 1536);
		Application.LoadLevel("Fonts");
		Engine.Step();
		Assert.Equal("TestFont_hddata", text.font.name);
		// At 2048 by 1536 the label swaps to the hd font and its scale halves, from 1 to 0.5.
		Assert.Equal(new Vector3(0.5f, 0.5f, 0.5f), text.scale);
	}
}
