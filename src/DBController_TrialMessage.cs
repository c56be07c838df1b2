/*
 * For locked copies, half a second after setup, shows this object's panel once every loaded quest
 * is completed, which also holds when no quests are loaded.
 */
using UnityEngine;

public class DBController_TrialMessage : DBControllerHandler {
	
	public DBController_Quests QuestHandler;
	private ShowHide ShowHideObj;
	
	public override void Initialize ()
	{
		base.Initialize ();
		if(!DBGlobal.IsUnlocked)
		{
			this.Invoke("TrialMessage",0.5f);
			ShowHideObj = this.GetComponent<ShowHide>();
		}
	}
	
	void TrialMessage()
	{
		bool CanShow = true;
		for(int i = 0; i < QuestHandler.LoadedQuests.Count; i++)
		{
			if(QuestHandler.LoadedQuests[i].Completed == false)
			{
				CanShow = false;
			}
		}
		if(CanShow)
		{
			ShowHideObj.Show();
		}
	}
}
