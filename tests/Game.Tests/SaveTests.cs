using UnityEngine;
using Xunit;

public class SaveSample : MonoBehaviour
{
	public int Score;
	public string Title = string.Empty;
	public GameMode Mode;
}

public class SaveTests
{
	public SaveTests()
	{
		Boot.Fresh();
	}

	[Fact]
	public void PlayerProfilesAreSavedAndFallBackToDefault()
	{
		GameSave.AddPlayer("Ann", true);
		GameSave.AddPlayer("Bob");
		string ann = GameSave.CurrentPlayerGUID;
		Assert.Equal("Ann", GameSave.PlayerName);

		Boot.DropSaveState();
		GameSave.ReadPlayers();
		Assert.Equal(new[] { "Ann", "Bob" }, GameSave.Players.ConvertAll(p => p.playerName).ToArray());
		Assert.Equal(ann, GameSave.CurrentPlayerGUID);
		Assert.Equal("Ann", GameSave.CurrentPlayerName);

		GameSave.SetCurrentPlayer(GameSave.Players[1].playerGUID);
		Assert.Equal("Bob", GameSave.PlayerName);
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
	}

	[Fact]
	public void GameDataSaverRoundTripsListedFields()
	{
		GameObject go = new GameObject("Saved");
		SaveSample sample = go.AddComponent<SaveSample>();
		GameDataSaver saver = go.AddComponent<GameDataSaver>();
		int index = System.Array.IndexOf(go.GetComponents(typeof(Component)), sample) + 1;
		ComponentMemberList list = new ComponentMemberList();
		list.name = "SaveSample";
		list.componentIndex = index;
		list.AddField("Score");
		list.AddField("Mode");
		saver.members = new[] { list };
		saver.saveTier = SaveGameMaster.SAVE_TIER.SAVEGAME;

		sample.Score = 42;
		sample.Title = "kept";
		sample.Mode = GameMode.Hard;
		saver.Save("slot", 1, "7");
		sample.Score = 3;
		sample.Title = "changed";
		sample.Mode = GameMode.Timed;
		saver.Load("slot", 1, "7");

		Assert.Equal(42, sample.Score);
		Assert.Equal(GameMode.Hard, sample.Mode);
		Assert.Equal("changed", sample.Title);
	}
}
