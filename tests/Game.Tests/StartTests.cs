/*
 * Drives the game's start-up through the xUnit test host: booting, scene changes and the loading
 * screen, the main menu, player profiles, choosing a mode from Begin, and the paid-unlock gate.
 * Each fact resets the engine in the constructor, opens the menu where needed, and then acts
 * through Host taps, key presses, typing and waits. Two facts keep the player-prefs file across a
 * simulated quit and a fresh boot, so saved data can be read back by the second boot.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Counts calls to Unlocked, so the trial-gate fact can see whether the menu's unlock action, which
/// names its target object and method, actually ran.
/// </summary>
public class UnlockProbe : MonoBehaviour
{
	public int Runs;

	public void Unlocked()
	{
		Runs++;
	}
}

/// <summary>The start: boot, scene flow, main menu, profiles, modes, Begin and the trial gate.</summary>
public class StartTests
{
	/// <summary>
	/// xUnit builds a new instance for every fact, so each test starts from a fresh boot, and
	/// clearing alerts makes LastAlert reflect only the current test.
	/// </summary>
	public StartTests()
	{
		Boot.Fresh();
		Host.RegisterGame(Boot.Root);
		EtceteraAndroid.Alerts.Clear();
	}

	static void OpenMenu()
	{
		Application.LoadLevel("Main_Menu");
		Host.Wait(1f);
	}

	/// <summary>
	/// GameObject.Find returns null for a missing or inactive object, so an unknown panel name
	/// fails here rather than at the assertion.
	/// </summary>
	static ShowHide Panel(string name)
	{
		return GameObject.Find(name).GetComponent<ShowHide>();
	}

	[Fact]
	public void BootLoadsThePrefabOnceAndCountsLaunches()
	{
		// A new empty prefs file is why the launch count read below starts at 1.
		Engine.PlayerPrefsFile = System.IO.Path.GetTempFileName();
		Assert.Equal(PurchasePlatform.Free, DBGlobal.PurchasePlatform);
		Assert.Equal("game.unlock.none.free", DBGlobal.ProductInfo.ProductID);
		Assert.Equal(new[] { "a", "b" }, Utils.ReadCSV(new TextAsset("Key,a,b"))["Key"]);
		Assert.Equal(1, DBGlobal.LaunchCount);
		GameObject first = GameObject.Find("DBGlobal(Clone)");

		// Adding a second DBGlobal prefab and loading the menu must still leave one DBGlobal, keep
		// the first clone alive and leave the launch count at 1.
		UnityEngine.Object.Instantiate(Resources.Load("Prefabs/DBGlobal", typeof(GameObject)));
		OpenMenu();
		Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(DBGlobal)));
		Assert.True(first != null);
		Assert.Equal(1, DBGlobal.LaunchCount);

		// The prefs path is kept across Quit and Fresh and set again after the reset, so the
		// second boot reads the same file and the count goes from 1 to 2.
		string prefs = Engine.PlayerPrefsFile;
		Application.Quit();
		Boot.Fresh();
		Engine.PlayerPrefsFile = prefs;
		Host.RegisterGame(Boot.Root);
		Assert.Equal(PurchasePlatform.Free, DBGlobal.PurchasePlatform);
		Assert.Equal(2, DBGlobal.LaunchCount);
	}

	[Fact]
	public void SceneFlowStepsThroughLoadingToTheChildScene()
	{
		OpenMenu();
		bool loaded = false;
		GlobalSceneController.OnSceneLoadEvent += () => loaded = true;
		GlobalSceneController.ChangeScene(Host.StartChapter, string.Empty);
		// After one engine step the loading screen is already up; after two seconds of waiting it
		// is hidden again and the child scene is in place.
		Engine.Step();
		Assert.True(DBGlobal.LoadingScreen.visible);
		Host.Wait(2f);

		Assert.True(loaded);
		Assert.False(DBGlobal.LoadingScreen.visible);
		Assert.True(GameObject.Find("DBGameGlobal") != null);
		Assert.Equal(Host.StartLevel, ChapterController.instance.StartingScene);
		Assert.Contains("The hall", Host.ScreenTexts());

		// Escape on the menu requests quit, whereas in a chapter it only returns to the menu, as
		// the next fact checks.
		GlobalSceneController.ReturnToPreviousChapter();
		Host.Wait(1f);
		Assert.Equal("Main_Menu", Application.loadedLevelName);
		Host.Key("Escape");
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void EscapeOutsideTheMenuGoesToTheMenu()
	{
		GlobalSceneController.ChangeScene(Host.StartChapter, string.Empty);
		Host.Wait(2f);
		Host.Key("Escape");
		Assert.Equal("Main_Menu", Application.loadedLevelName);
		Assert.False(Engine.QuitRequested);
	}

	[Fact]
	public void MenuStartWithoutPlayersOpensThePlayerPanel()
	{
		OpenMenu();
		Assert.True(Panel("PlayerPanel").visible);
		Assert.False(GameObject.Find("MainMenu").transform.Find("Continue").gameObject.activeSelf);
		Assert.Equal("MenuMusic", GlobalAudioListener.musicObject.clip.name);
		Assert.True(GlobalAudioListener.musicObject.isPlaying);
		Assert.Equal(0.25f, DBGlobal.audioListener.m_enviromentObject[0].volume, 3);
		Assert.True(DBMobileInterface.AdsShowing);
		Assert.True(FGSystem.enable);
		Assert.True(tk2dUIManager.Instance.InputEnabled);
	}

	[Fact]
	public void PlayersAreAddedSelectedRemovedAndReadBack()
	{
		Engine.PlayerPrefsFile = System.IO.Path.GetTempFileName();
		OpenMenu();
		// With no players the player panel is open, so typing Ann creates the first player; Bob,
		// added through NewPlayer, becomes the current player.
		Host.Type("Ann");
		Host.Tap("Players");
		Host.Tap("NewPlayer");
		Host.Type("Bob");
		Assert.Equal("Bob", GameSave.PlayerName);
		Assert.Contains("Bob", Host.ScreenTexts());

		string prefs = Engine.PlayerPrefsFile;
		Application.Quit();
		Boot.Fresh();
		Engine.PlayerPrefsFile = prefs;
		Host.RegisterGame(Boot.Root);
		OpenMenu();
		Assert.Contains("Welcome back, Bob", Host.ScreenTexts());
		Assert.False(Panel("PlayerPanel").visible);
		// Tap returns false here because a returning player starts with the panel closed.
		Assert.False(Host.Tap("NewPlayer"));

		Host.Tap("Players");
		// Player1 is Ann, added first; removing the current player leaves NullPlayer selected and
		// only Bob in the list.
		Host.Tap("Player1");
		Assert.Equal("Ann", GameSave.PlayerName);
		Host.Tap("Remove");
		Assert.Equal(GameSave.NullPlayer, GameSave.CurrentPlayerGUID);
		Assert.Equal(new List<string> { "Bob" }, GameSave.Players.ConvertAll(p => p.playerName));
	}

	[Fact]
	public void BeginAsksForPlayerThenModeThenLoadsTheStartScene()
	{
		OpenMenu();
		Host.Tap("Close");
		Host.Tap("Begin");
		Assert.True(Panel("PlayerPanel").visible);
		Host.Type("Ann");
		Host.Tap("Begin");
		Assert.True(Panel("ModePanel").visible);

		Host.Tap("Timed");
		Host.Tap("ConfirmMode");
		Assert.Equal(GameMode.Timed, GameSave.GamePlayMode);
		Assert.True(GameModeController.ProvidedGameMode);
		Host.Wait(3f);
		Assert.Contains("The hall", Host.ScreenTexts());
		Assert.Equal(Host.StartChapter, GlobalSceneController.LoadedParentScene);
	}

	[Fact]
	public void TrialGateHoldsUntilTheStoreAnswersPaid()
	{
		OpenMenu();
		UnlockProbe probe = GameObject.Find("MainMenu").AddComponent<UnlockProbe>();
		MainMenuController menu = GameObject.Find("MainMenu").GetComponent<MainMenuController>();
		menu.ActionIfUnlocked.reflectTo = probe;
		menu.ActionIfUnlocked.methodName = "Unlocked";
		Assert.False(DBGlobal.IsUnlocked);
		Assert.Equal(0, probe.Runs);

		// Without TestAnswersPaid the purchase fails: the game stays locked, an alert is shown,
		// ads stay on and the probe does not run. With the flag set, the purchase unlocks, runs
		// the action once and hides ads.
		DBGlobal.MakePurchase();
		Assert.False(DBGlobal.IsUnlocked);
		Assert.Equal("There was an error purchasing this title.", EtceteraAndroid.LastAlert.message);
		Assert.True(DBMobileInterface.AdsShowing);

		DBMobileInterface.TestAnswersPaid = true;
		DBGlobal.MakePurchase();
		Assert.True(DBGlobal.IsUnlocked);
		Assert.Equal(1, probe.Runs);
		Assert.False(DBMobileInterface.AdsShowing);
	}
}
