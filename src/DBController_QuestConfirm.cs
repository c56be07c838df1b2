using UnityEngine;

/// <summary>
/// Shows the quest picked on the list and makes it the one to load; the first button goes to it.
/// </summary>
public class DBController_QuestConfirm : DBControllerHandler
{
	public tk2dTextMesh Title;
	public tk2dTextMesh Description;
	public WorldMap Map;
	ShowHide ShowHider;
	int QuestID = -1;

	public override void Initialize()
	{
		base.Initialize();
		ShowHider = GetComponent<ShowHide>();
	}

	public void LoadQuest(int Row, int QuestID)
	{
		this.QuestID = QuestID;
		DungeonQuest Quest = new DungeonQuest(QuestID);
		Title.text = Quest.Destination;
		Title.Commit();
		Description.text = Quest.QuestSynopsis;
		Description.Commit();
		QuestLoader.CurrentQuestID = QuestID;
		CurrentButton = 0;
		ShowHider.Show();
	}

	public void GoToQuest()
	{
		if (!TutorialHandle.VerifyAndStep(DBStepName.GoToQuest, -1, true)) return;
		Map.LoadADungeon(QuestID);
	}

	public void Cancel()
	{
		ShowHider.Hide();
	}
}
