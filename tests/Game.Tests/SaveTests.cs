/*
 * Checks GameSave and GameDataSaver by the state they leave behind: each fact starts from
 * Boot.Fresh, writes through the public API, then reads back directly or after Boot.DropSaveState
 * forces a reload. Chapter values are expected to be keyed by player, sub-save and round together,
 * and GameDataSaver should restore only the fields named in its member lists.
 */
using System.Globalization;
using UnityEngine;
using Xunit;

/// <summary>
/// Covers the field kinds GameDataSaver is asked to restore: int, enum, enum array, float array,
/// bool array and a component reference. Title is never listed, so a test can see that an unlisted
/// field is left alone.
/// </summary>
public class SaveSample : MonoBehaviour
{
	public int Score;
	public string Title = string.Empty;
	public GameMode Mode;
	public GameMode[] Modes;
	public float[] Speeds;
	public bool[] Flags;
	public Rigidbody Body;
}

public class SaveTests
{
	public SaveTests()
	{
		// xUnit builds a new instance for each fact, so this reset runs before every test and no
		// player or key carries over.
		Boot.Fresh();
	}

	[Fact]
	public void PlayerProfilesAreSavedAndFallBackToDefault()
	{
		GameSave.AddPlayer("Ann", true);
		GameSave.AddPlayer("Bob");
		string ann = GameSave.CurrentPlayerGUID;
		Assert.Equal("Ann", GameSave.PlayerName);

		// After the in-memory state is dropped, ReadPlayers has to rebuild the names, their order
		// and the current player from saved data alone.
		Boot.DropSaveState();
		GameSave.ReadPlayers();
		Assert.Equal(new[] { "Ann", "Bob" }, GameSave.Players.ConvertAll(p => p.playerName).ToArray());
		Assert.Equal(ann, GameSave.CurrentPlayerGUID);
		Assert.Equal("Ann", GameSave.CurrentPlayerName);

		GameSave.SetCurrentPlayer(GameSave.Players[1].playerGUID);
		Assert.Equal("Bob", GameSave.PlayerName);
		// Removing the current player leaves GameSave.NullPlayer as both GUID and name, while the
		// other profile stays listed.
		GameSave.RemovePlayer(GameSave.CurrentPlayerGUID);
		Assert.Equal(GameSave.NullPlayer, GameSave.CurrentPlayerGUID);
		Assert.Equal(GameSave.NullPlayer, GameSave.PlayerName);
		Assert.Single(GameSave.Players);
	}

	[Fact]
	public void ChapterKeysAreScopedByPlayerSubSaveAndRound()
	{
		GameSave.AddPlayer("Ann", true);
		GameSave.SetChapterInt("Key", 5);
		Assert.Equal(5, GameSave.GetChapterInt("Key"));

		// Sub-save, round and player each form part of the key: changing any one of them hides the
		// stored 5, and restoring all three brings it back.
		GameSave.SubSave = "b";
		Assert.Equal(0, GameSave.GetChapterInt("Key"));
		GameSave.SubSave = string.Empty;
		GameSave.CurrentRound = 1;
		Assert.Equal(0, GameSave.GetChapterInt("Key"));
		GameSave.CurrentRound = 0;
		GameSave.AddPlayer("Bob", true);
		Assert.Equal(0, GameSave.GetChapterInt("Key"));
		GameSave.SetCurrentPlayer(GameSave.Players[0].playerGUID);
		Assert.Equal(5, GameSave.GetChapterInt("Key"));

		// PlayerTime follows the current player in the same way: Bob starts at 0 and Ann's 100
		// returns when she is selected again.
		GameSave.PlayerTime = 100f;
		GameSave.SetCurrentPlayer(GameSave.Players[1].playerGUID);
		Assert.Equal(0f, GameSave.PlayerTime);
		GameSave.SetCurrentPlayer(GameSave.Players[0].playerGUID);
		Assert.Equal(100f, GameSave.PlayerTime);
	}

	[Fact]
	public void PositionsSurviveACommaLocaleAndAMissingBackupKeepsTheSaves()
	{
		CultureInfo before = CultureInfo.CurrentCulture;
		CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
		comma.NumberFormat.NumberDecimalSeparator = ",";
		try
		{
			CultureInfo.CurrentCulture = comma;
			// Under a culture that writes 1,5, the position must still read back exactly.
			GameSave.WriteVector3("Key", new Vector3(1.5f, -2.25f, 3f));
			Assert.Equal(new Vector3(1.5f, -2.25f, 3f), GameSave.ReadVector3("Key", Vector3.zero));
		}
		finally
		{
			CultureInfo.CurrentCulture = before;
		}

		GameSave.AddPlayer("Ann", true);
		// RecoverBackup with a file that does not exist must leave the saved Players key in place.
		GameSave.RecoverBackup("NoSuchBackup.txt");
		Assert.True(PlayerPrefs.HasKey("Players"));
	}

	[Fact]
	public void GameDataSaverRoundTripsListedFields()
	{
		GameObject go = new GameObject("Saved");
		SaveSample sample = go.AddComponent<SaveSample>();
		GameDataSaver saver = go.AddComponent<GameDataSaver>();
		// The component index is the sample's position in GetComponents plus one; Transform comes
		// first, so SaveSample at 1 gives 2.
		int index = System.Array.IndexOf(go.GetComponents(typeof(Component)), sample) + 1;
		ComponentMemberList list = new ComponentMemberList();
		list.name = "SaveSample";
		list.componentIndex = index;
		list.AddField("Score");
		list.AddField("Mode");
		list.AddField("Modes");
		list.AddField("Speeds");
		list.AddField("Flags");
		list.AddField("Body");
		saver.members = new[] { list };
		saver.saveTier = SaveGameMaster.SAVE_TIER.SAVEGAME;

		sample.Score = 42;
		sample.Title = "kept";
		sample.Mode = GameMode.Hard;
		sample.Modes = new[] { GameMode.Hard, GameMode.Timed };
		sample.Speeds = new[] { 1.5f };
		Rigidbody body = sample.Body = go.AddComponent<Rigidbody>();
		saver.Save("slot", 1, "7");
		// The second save uses the same slot, tier and id with an empty Speeds array, and the
		// loaded result is empty, so the later save is the one kept.
		sample.Speeds = new float[0];
		saver.Save("slot", 1, "7");
		sample.Modes = null;
		sample.Speeds = null;
		sample.Body = null;
		sample.Score = 3;
		sample.Title = "changed";
		sample.Mode = GameMode.Timed;
		saver.Load("slot", 1, "7");
		// The Rigidbody reference is checked only after the shared manager's ResolveReferences
		// runs, following Load.
		SaveGameManager.instance.ResolveReferences();

		Assert.Equal(42, sample.Score);
		Assert.Equal(GameMode.Hard, sample.Mode);
		// Title was not listed, so it keeps the value set after saving.
		Assert.Equal("changed", sample.Title);
		Assert.Equal(new[] { GameMode.Hard, GameMode.Timed }, sample.Modes);
		Assert.Empty(sample.Speeds);
		// Flags was never assigned before saving, yet it is expected to load as an empty array
		// rather than null.
		Assert.Empty(sample.Flags);
		Assert.Same(body, sample.Body);
	}
}
