/*
 * Runs the scripted tutorial as a list of steps, each naming the action a screen must see and an
 * optional argument such as an item or button index. Screens call VerifyBehaviour to gate input
 * and VerifyAndStep to check an action, advance TutorialStep and swap the step's dialog panel; a
 * mismatch runs OnFail. After each screen change, SetVignette moves the pointer onto the button
 * the current step expects and, for item steps, rewrites that item to the scripted one. Whether
 * the tutorial starts is kept in the saved "TutorialCompleted" flag.
 */
using UnityEngine;
using System.Collections;

public class DBController_Tutorial : MonoBehaviour {
	
	public DBController_TutorialElement[] Elements;
	/// <summary>
	/// Index into Elements of the step being awaited; it equals Elements.Length once the tutorial
	/// finishes, when TutorialOn is false.
	/// </summary>
	[HideInInspector]
	public int TutorialStep = 0;
	[HideInInspector]
	public bool TutorialOn = true;
	public ActionOnHelper OnFail = new ActionOnHelper();
	
	public WorldMapUI WorldMapUI;
	public VignettePointer Pointer;
	public HotSpot LeftButton;
	public HotSpot RightButton;
	
	//Tutorial elements
	public ShowHide InitialQuestion;
	public DBController_Equipment EquipmentScreen;
	public DBController_Store StoreScreen;
	
	private ShowHide VignetteCache;
	
	void Start()
	{
		// A first run asks whether to take the tutorial; later runs switch it off and remove the
		// pointer.
		if(!GameSave.GetGlobalBool("TutorialCompleted",false))
		{
			InitialQuestion.Show();
		}
		else
		{
			TutorialOn = false;
			Destroy (Pointer.gameObject);
		}
	}
	
	public bool VerifyBehaviour(DBStepName Behavior)
	{
		// Checks only the step kind, never its argument, and never runs OnFail; with the tutorial
		// off, every action passes.
		if(TutorialOn)
		{
			return Elements[TutorialStep].StepName == Behavior;
		}
		else return true;
	}
	
	public bool VerifyAndStep(DBStepName Behavior, int Argument = -1, bool Step = true)
	{
		if(TutorialOn)
		{
			if(Elements[TutorialStep].StepName == Behavior)
			{
				// A negative Argument matches any step argument, so a caller passing -1 accepts
				// whatever index the step expects.
				if(Argument < 0 || Elements[TutorialStep].Argument == Argument)
				{
					// Step false confirms the match without advancing, so a caller can check an
					// action whose completion comes later.
					if(Step)
					{
						TutorialStep++;
						// The previous dialog is hidden unless the next step reuses the same
						// panel; the length test comes first, so the last step does not index past
						// the array.
						if(Elements[TutorialStep-1].StepShowHide != null && (TutorialStep >= Elements.Length || Elements[TutorialStep-1].StepShowHide != Elements[TutorialStep].StepShowHide))
							Elements[TutorialStep-1].StepShowHide.Hide();
						if(TutorialStep < Elements.Length)
						{
							if(Elements[TutorialStep].StepShowHide != null)
							{
								Elements[TutorialStep].StepShowHide.Show ();
								tk2dTextMesh[] labels = Elements[TutorialStep].StepShowHide.GetComponentsInChildren<tk2dTextMesh>();
								for(int i = 0; i < labels.Length; i++)
								{
									// Labels named for the Ouya show only on that platform, and
									// Touch labels only on others.
									if(labels[i].name.Contains("Ouya"))
										labels[i].gameObject.SetActive(DBGlobal.DevicePlatform == DevicePlatform.Ouya);
									if(labels[i].name.Contains("Touch"))
										labels[i].gameObject.SetActive(DBGlobal.DevicePlatform != DevicePlatform.Ouya);
								}
							}
								
						}
						else
						{
							// Passing the last step ends the tutorial, after which every check
							// returns true.
							TutorialOn = false;
						}
					}
					return true;
				}
				else
				{
					OnFail.RunAction(this.gameObject,null);
					return false;
				}
			}
			else
			{
				OnFail.RunAction(this.gameObject,null);
				return false;
			}
		}
		else return true;
		
	}
	
	public void StartTutorial()
	{
		// The flag is saved as soon as the tutorial starts, so the opening question is not shown
		// again even if the player quits midway.
		GameSave.SetGlobalBool("TutorialCompleted",true);
		GameSave.SetGlobalBool("InGameTutorial",true);
		TutorialOn = true;
		TutorialStep = 0;
		if(Elements[TutorialStep].StepShowHide != null)
		{
			Elements[TutorialStep].StepShowHide.Show ();
		}
		SetVignette(ShowHide.CurrentVignette.GetComponent<DBControllerHandler>());
	}
	
	public void StopTutorial()
	{
		TutorialOn = false;
		GameSave.SetGlobalBool("TutorialCompleted",true);
		Destroy (Pointer.gameObject);
	}
	
	public void SetVignette(DBControllerHandler Handler)
	{
		// The routine never yields before its end, so StartCoroutine runs it to completion within
		// this call.
		StartCoroutine(SetVignetteRoutine(Handler));
	}
	
	void ChangeItemOnStep(Inventory Item)
	{
		// Overriding rewrites the real item with the step's scripted name, cost and type and saves
		// it, so the item the dialog names is the one on offer.
		if(Elements[TutorialStep].OverrideItem)
		{
			Item.BaseName = Elements[TutorialStep].Settings.ForceBaseName;
			Item.Name = Elements[TutorialStep].Settings.ForceName;
			Item.Cost = Elements[TutorialStep].Settings.ForceCost;
			Item.Type = Elements[TutorialStep].Settings.ForceType;
			WeaponItem wep = Item as WeaponItem;
			if(wep != null)
			{
				wep.SpriteSet = "Broadsword";
				wep.Save();
			}
			else Item.Save();
			
			StoreScreen.UpdateButtons();
		}
		if(Elements[TutorialStep].StepShowHide != null)
		{
			tk2dTextMesh[] labels = Elements[TutorialStep].StepShowHide.GetComponentsInChildren<tk2dTextMesh>();
			for(int i = 0; i < labels.Length; i++)
			{
				// The step's "@Item" placeholder is replaced by the forced name when one is set,
				// otherwise by the item's own name; once replaced, later calls find no
				// placeholder.
				if(Elements[TutorialStep].Settings.ForceBaseName != string.Empty)
					labels[i].text = labels[i].text.Replace ("@Item",Elements[TutorialStep].Settings.ForceName);
				else
					labels[i].text = labels[i].text.Replace ("@Item",Item.Name);
				labels[i].Commit();
			}
		}
	}
	
	public System.Collections.IEnumerator SetVignetteRoutine(DBControllerHandler Handler)
	{
		if(!TutorialOn) yield break;
		Vector3 Offset = Vector3.zero;
		// On a new vignette the pointer is hidden. If that panel is still moving in or shown,
		// Offset is the distance left to its show position, so the pointer lands where the button
		// will end up.
		if(ShowHide.CurrentVignette != VignetteCache)
		{
			Pointer.Hide();
			VignetteCache = ShowHide.CurrentVignette;
			if(VignetteCache != null && ShowHide.CurrentVignette.InProgress || ShowHide.CurrentVignette.IsShowing())
			{
				Offset = ShowHide.CurrentVignette.ShowPos - ShowHide.CurrentVignette.transform.localPosition;
			}
		}
		bool VignettePointed = false;
		if(Elements[TutorialStep].StepName == DBStepName.SelectBuyItem)
		{
			DBController_Store StoreHandler = Handler as DBController_Store;
			if(StoreHandler != null)
			{
				// The store is made to highlight the expected item before the pointer is placed on
				// its button.
				StoreHandler.CurrentButton = Elements[TutorialStep].Argument;
				StoreHandler.UpdateButtons();
				HotSpot TargetButton = StoreHandler.ButtonsToPress[StoreHandler.CurrentButton];
				Pointer.SetScale(96,115);
				Pointer.SetSort (25);
				Pointer.ShowAtPoint(TargetButton.transform.position + Offset);
				VignettePointed = true;
			}
			DBController_BuyConfirmation BuyHandler = Handler as DBController_BuyConfirmation;
			if(BuyHandler != null)
			{
				HotSpot TargetButton = BuyHandler.ButtonsToPress[0];
				Pointer.SetScale(96,110);
				// Confirmation dialogs use sort 100 so the pointer draws above them; list screens
				// use 25.
				Pointer.SetSort (100);
				Pointer.ShowAtPoint(TargetButton.transform.position + Offset);
				VignettePointed = true;
			}
			//Set the item
			ChangeItemOnStep(StoreScreen.RefreshItems[Elements[TutorialStep].Argument]);
		}
		else if(Elements[TutorialStep].StepName == DBStepName.ChangeFilterTo)
		{
			DBController_Store StoreHandler = Handler as DBController_Store;
			if(StoreHandler != null)
			{
				Pointer.SetScale(115,115);
				Pointer.SetSort (25);
				// Filter buttons are indexed by filter plus one, matching ChangeFilter, so -1
				// points at the first button.
				Pointer.ShowAtPoint(StoreHandler.FilterButtons[Elements[TutorialStep].Argument+1].transform.position + Offset);
				VignettePointed = true;
			}
			// Only a filter step that carries an item index rewrites that stock item.
			if(Elements[TutorialStep].Argument >= 0)
				ChangeItemOnStep(StoreScreen.RefreshItems[Elements[TutorialStep].Argument]);
		}
		else if(Elements[TutorialStep].StepName == DBStepName.SelectEquipItem)
		{
			DBController_Equipment EquipmentHandler = Handler as DBController_Equipment;
			if(EquipmentHandler != null)
			{
				EquipmentHandler.CurrentButton = Elements[TutorialStep].Argument;
				EquipmentHandler.UpdateButtons();
				HotSpot TargetButton = EquipmentHandler.ButtonsToPress[EquipmentHandler.CurrentButton];
				Pointer.SetScale(96,115);
				Pointer.SetSort (25);
				Pointer.ShowAtPoint(TargetButton.transform.position + Offset);
				VignettePointed = true;
			}
			DBController_EquipConfirm EquipHandler = Handler as DBController_EquipConfirm;
			if(EquipHandler != null)
			{
				HotSpot TargetButton = EquipHandler.ButtonsToPress[0];
				Pointer.SetScale(96,110);
				Pointer.SetSort (100);
				Pointer.ShowAtPoint(TargetButton.transform.position + Offset);
				VignettePointed = true;
			}
			//Set the item
			EquipmentScreen.RefreshInventory();
			ChangeItemOnStep(EquipmentScreen.Items[Elements[TutorialStep].Argument]);
		}
		else if(Elements[TutorialStep].StepName == DBStepName.IncreaseStat)
		{
			DBController_Stats StatsHandler = Handler as DBController_Stats;
			if(StatsHandler != null)
			{
				if(Elements[TutorialStep].Argument >= 0)
				{
					StatsHandler.CurrentButton = Elements[TutorialStep].Argument;
				}
				StatsHandler.UpdateButtons();
				Pointer.SetScale(60,60);
				Pointer.SetSort (25);
				// In a run of consecutive stat increases, the pointer is placed only on the first
				// step; later steps leave it where it is.
				if(Elements[TutorialStep-1].StepName != DBStepName.IncreaseStat)
				{
					HotSpot TargetButton = StatsHandler.ButtonsToPress[StatsHandler.CurrentButton];
					Pointer.ShowAtPoint(TargetButton.transform.position + Offset);
				}
				VignettePointed = true;
			}
		}
		else if(Elements[TutorialStep].StepName == DBStepName.DecreaseStat)
		{
			DBController_Stats StatsHandler = Handler as DBController_Stats;
			if(StatsHandler != null)
			{
				StatsHandler.CurrentButton = Elements[TutorialStep].Argument;
				StatsHandler.UpdateButtons();
				HotSpot TargetButton = StatsHandler.ButtonsToPress[StatsHandler.CurrentButton];
				Pointer.SetScale(0,0);
				Pointer.SetSort (25);
				Pointer.ShowAtPoint(TargetButton.transform.position + Offset);
				VignettePointed = true;
			}
			
			
		}
		else if(Elements[TutorialStep].StepName == DBStepName.GoToQuest)
		{
			DBController_Quests QuestHandler = Handler as DBController_Quests;
			if(QuestHandler != null)
			{
				QuestHandler.CurrentButton = Elements[TutorialStep].Argument;
				QuestHandler.UpdateButtons();
				HotSpot TargetButton = QuestHandler.ButtonsToPress[QuestHandler.CurrentButton];
				Pointer.SetScale(96,115);
				Pointer.SetSort (25);
				Pointer.ShowAtPoint(TargetButton.transform.position + Offset);
				VignettePointed = true;
			}
			
			DBController_QuestConfirm QuestConfirmHandler = Handler as DBController_QuestConfirm;
			if(QuestConfirmHandler != null)
			{
				ShowHide ConfirmShowHide = QuestConfirmHandler.GetComponent<ShowHide>();
				HotSpot TargetButton = QuestConfirmHandler.ButtonsToPress[0];
				Pointer.SetScale(96,110);
				Pointer.SetSort (100);
				// The quest confirmation measures its offset from its own panel rather than from
				// the current vignette.
				Offset = ConfirmShowHide.ShowPos - ConfirmShowHide.transform.localPosition;
				Pointer.ShowAtPoint(TargetButton.transform.position + Offset);
				VignettePointed = true;
			}
		}
		// When no screen matched, the pointer rests on RightButton.
		if(!VignettePointed)
		{
			Pointer.SetScale(115,115);
			Pointer.SetSort (25);
			Pointer.ShowAtPoint(RightButton.transform.position + Offset);
		}
		yield break;
	}
	
	public void HideDialogBox()
	{
		// These hide or show the current step's dialog, for example while the store's confirmation
		// screen is open; they do nothing when the tutorial is off.
		if(TutorialOn && Elements[TutorialStep].StepShowHide != null)
		{
			Elements[TutorialStep].StepShowHide.Hide ();
		}
	}
	
	public void ShowDialogBox()
	{
		if(TutorialOn && Elements[TutorialStep].StepShowHide != null)
		{
			Elements[TutorialStep].StepShowHide.Show ();
		}
	}
}
