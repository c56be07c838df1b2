/*
 * Builds the quest list screen: it works out which quests are offered, creates one scrolling
 * button and one world-map marker per quest, and lets the player pick one for confirmation.
 * Initialize calls RefreshQuests first, because the button, marker and ButtonsToPress arrays are
 * all built from the Quests list it fills. A quest's index is the same in Quests, ButtonsToPress
 * and QuestMarkers, and LoadQuest and UpdateButtons rely on that to find the matching marker.
 * Selecting a quest moves the map to its marker and hands the quest to ConfirmBox.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class DBController_Quests : DBControllerHandler
{
	public tk2dButton QuestButtonTemplate;//button so I can get location and fill scroll area, and then disable it.
	public tk2dButton SecondButtonTemplate;//to get offset for quest buttons
	public tk2dBaseSprite Selector;
	public tk2dTextMesh QuestDescriptor;
	public WorldMap Map;
	public DBController_QuestConfirm ConfirmBox;
	public tk2dUIScrollableArea ScrollableContent;
	/// <summary>
	/// Distance from the first template button to the selector, reapplied to whichever quest button
	/// is current.
	/// </summary>
	Vector3 SelectorOffset;
	/// <summary>
	/// One marker per quest, at the same index as its entry in Quests.
	/// </summary>
	List<GameObject> QuestMarkers=new List<GameObject>();
	List<tk2dUIItem> QuestButtonUIButtons=new List<tk2dUIItem>();
	List<HotSpot> QuestButtons=new List<HotSpot>();//this a list of quests NOT a list of controller buttons
	List<DungeonQuest> Quests = new List<DungeonQuest>();
	
	public List<DungeonQuest> LoadedQuests{get{return Quests;}}
	public override void Initialize ()
	{
		RefreshQuests();
		ButtonsToPress=new HotSpot[Quests.Count];
		// The gap between the two templates sets the spacing, so button i sits i gaps below the
		// first.
		Vector3 ButtonStep=SecondButtonTemplate.transform.position-QuestButtonTemplate.transform.position;
		SelectorOffset=Selector.transform.position-QuestButtonTemplate.transform.position;
		for(int i=0;i<Quests.Count;i++)
		{
			tk2dButton SpawnedButton=Instantiate(QuestButtonTemplate) as tk2dButton;
			SpawnedButton.transform.parent=ScrollableContent.contentContainer.transform;
			SpawnedButton.transform.position=QuestButtonTemplate.transform.position+(ButtonStep*i);
			ButtonsToPress[i]=SpawnedButton.GetComponent<HotSpot>();
			// The click action calls LoadQuest with this button's index, passed as text and parsed
			// back to an int.
			ButtonsToPress[i].ActionsOnClick.methodReflects.Add(new MethodReflects(this,"LoadQuest",i.ToString(),MethodReflects.ParseType.Int));
			tk2dTextMesh Dest=SpawnedButton.GetComponentInChildren<tk2dTextMesh>();
			Dest.text=Quests[i].Destination;
			if(Quests[i].Completed)
				Dest.color=Color.grey;
			Dest.Commit();//apply colors and texts
			QuestButtons.Add(ButtonsToPress[i]);//don't care about QuestButtonUIButtons, since we don't use scroll to push it.
			
			Vector3 RandomLoc=Map.GetRandomCoord(true);
			// Each marker prefab is looked up by the quest's scene name, with TerrainScene used
			// when no prefab of that name exists.
			GameObject PrefabMarker=Resources.Load("Prefabs/Map Marker/"+Quests[i].QuestScene,typeof(GameObject)) as GameObject;
			
			if(PrefabMarker==null)
				PrefabMarker=Resources.Load("Prefabs/Map Marker/TerrainScene",typeof(GameObject))as GameObject;
			
			QuestMarkers.Add(Instantiate(PrefabMarker,RandomLoc,Quaternion.identity)as GameObject);
		}
		// Scroll length covers every button, for example a step of -0.5 in y across 6 quests gives
		// 3.
		ScrollableContent.ContentLength=Mathf.Abs(ButtonStep.y*Quests.Count);
		// The templates are hidden only after the loop, because Unity clones inherit the active
		// state of the object they are copied from.
		QuestButtonTemplate.gameObject.SetActive(false);
		SecondButtonTemplate.gameObject.SetActive(false);
		
		base.Initialize ();
	}
	
	public override void HandleButtonPress()
	{
		base.HandleButtonPress();
		if(ButtonUp(OuyaSDK.KeyEnum.BUTTON_O))
		{
			LoadQuest(CurrentButton);
		}
	}
	
	public override void ChangeVisibility (bool Visibility)
	{
		base.ChangeVisibility (Visibility);
		// Hiding the screen before Initialize has run skips the cancel, since ConfirmBox has
		// nothing loaded yet.
		if(Initialized && !Visibility)
		{
			ConfirmBox.Cancel();
		}
	}
	
	public void LoadQuest(int i)
	{
		// The tutorial can veto the selection, and then nothing moves.
		if(!TutorialHandle.VerifyAndStep(DBStepName.GoToQuest,-1,false))
			return;
		
		Map.MoveToPosition(QuestMarkers[i].transform.position);
		// ConfirmBox receives the sorted list index as well as the quest's ID.
		ConfirmBox.LoadQuest(i,Quests[i].ID);
		
		TutorialHandle.SetVignette(ConfirmBox);
		TutorialHandle.HideDialogBox();
		CurrentButton=i;
		UpdateButtons();
	}
	
	public void RefreshQuests()
	{
		List<int> QuestIDs=new List<int>(GameSave.GetGlobalIntArray("QuestList",new int[0]));
		//search for completed quests
		
		bool QuestsUnlocked=DBGlobal.IsUnlocked||DBGlobal.DevicePlatform!=DevicePlatform.Ouya;
		// On Ouya the quests stay locked until DBGlobal.IsUnlocked is set; everywhere else this
		// branch always runs.
		if(QuestsUnlocked)
		{	int atLevel=0;
			int above=0;
			int below=0;
		
			for(int i=0;i<QuestIDs.Count;i++)
			{
				DungeonQuest Quest=new DungeonQuest(QuestIDs[i],-1);
				// Quests whose minimum level is more than 2 below the hero's are dropped, and i is
				// stepped back so the element that shifts into slot i is not skipped.
				if(Quest.MinimumLevel-MainCharacter.CurrentLevel<-2)
				{
					QuestIDs.RemoveAt(i);
					i--;
					continue;
				}
				else if(!Quest.Completed)
				{
					// Open quests are counted by their level against the hero's.
					if(Quest.MinimumLevel-MainCharacter.CurrentLevel<0)
						below++;
					else if(Quest.MinimumLevel-MainCharacter.CurrentLevel==0)
						atLevel++;
					else if(Quest.MinimumLevel-MainCharacter.CurrentLevel>0)
						above++;
				}
				
			}
			
			// The targets are 2 open quests below the hero's level, 2 at it and 1 above. The
			// counts become shortfalls, which go negative when there is a surplus.
			below=2-below;
			atLevel=2-atLevel;
			above=1-above;
			// New quests are added only when at least 2 are missing in total. For example, at
			// level 5 with a single open level-4 quest, the shortfalls are 1, 2 and 1, so four
			// quests are added.
			if(below+atLevel+above>=2)
			{
				for(int i=0;i<below;i++)
				{
					// A quest built with ID -1 and a level is a new one, and only its resulting ID
					// is saved.
					QuestIDs.Add(new DungeonQuest(-1,MainCharacter.CurrentLevel-1).ID);
				}
				for(int i=0;i<atLevel;i++)
				{
					QuestIDs.Add(new DungeonQuest(-1,MainCharacter.CurrentLevel).ID);
				}
				for(int i=0;i<above;i++)
				{
					QuestIDs.Add(new DungeonQuest(-1,MainCharacter.CurrentLevel+1).ID);
				}
			}
		}
		else
		{
			QuestIDs.Clear(); // in case i added in prematurely, this will make sure we don't remove quests before actually putting them in.

			QuestIDs.Add(0);
			QuestIDs.Add(1);
		}
		
		// The IDs are saved in list order before sorting, so the saved order can differ from the
		// order on screen.
		GameSave.SetGlobalIntArray("QuestList",QuestIDs.ToArray());
		Quests.Clear();
		for(int i=0;i<QuestIDs.Count;i++)
		{
			Quests.Add(new DungeonQuest(QuestIDs[i],-1));
		}


		// Sorting puts open quests before completed ones, then orders them by rising minimum
		// level.
		Quests.Sort(SortQuests);
	}

	int SortQuests(DungeonQuest a, DungeonQuest b)
	{
		if(a.Completed!=b.Completed)
		{
			return a.Completed?1:-1;
		}
		else
		{
			if(a.MinimumLevel!=b.MinimumLevel)
			{
				return a.MinimumLevel<b.MinimumLevel?-1:1;
			}
			else
			{
				return 0;
			}
		}
	}
	
	public override void UpdateButtons ()
	{
		base.UpdateButtons ();
		// Guards against being called before the buttons exist or with an index past the end.
		if(ButtonsToPress!=null&&CurrentButton<ButtonsToPress.Length&&ButtonsToPress.Length>0)
		{
			
			if(QuestButtons.Contains(ButtonsToPress[CurrentButton]))
			{
				Selector.transform.parent=ButtonsToPress[CurrentButton].transform;
				Selector.transform.position=ButtonsToPress[CurrentButton].transform.position+SelectorOffset;
				QuestDescriptor.text=String.Empty;
				QuestDescriptor.Commit();
				Map.MoveToPosition(QuestMarkers[CurrentButton].transform.position);
				if(ButtonsToPress.Length>1)
					ScrollableContent.Value=CurrentButton/((float)ButtonsToPress.Length-1);
			}
		}
	}
}
