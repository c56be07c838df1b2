/*
 * Runs the shop screen. It builds a rotating stock of weapons and armour saved under
 * "InventoryList", and rebuilds spells and potions from the global magic and potion tables. It
 * then lays out one cloned button for each item that passes the current kind filter. Initialize
 * must run RefreshInventory before ChangeFilter, because GenerateButtons only reads the lists that
 * RefreshInventory fills. A click calls ConfirmItem, which opens the confirmation screen; BuyItem
 * then charges gold, writes owned IDs under "PlayerInventoryList" and rebuilds the lists and
 * buttons, while UpdateButtons previews stats as if the highlighted item were equipped.
 */
using UnityEngine;
using System.Collections.Generic;

public class DBController_Store : DBControllerHandler {
	
	public tk2dBaseSprite[] FilterButtons;
	public tk2dButton ItemButtonTemplate;
	public GameObject ItemButtonName;
	public GameObject ItemButtonCost;
	public tk2dButton SecondButtonTemplate;
	public tk2dTextMesh ItemInfo;
	public tk2dBaseSprite Selector;
	
	public StatScreenVariables Stats;
	
	/// <summary>
	/// Kind shown: -1 is all, 0 weapons and 1 armour (both from RefreshItems), 2 spells and 3
	/// potions (both from StaticItems); FilterButtons[Filter+1] is drawn pressed.
	/// </summary>
	public int Filter = -1;
	
	public DBController_BuyConfirmation ConfirmationScreen;
	public tk2dUIScrollableArea ScrollableContent;
	public tk2dTextMesh Level;
	public tk2dTextMesh XP;
	public tk2dTextMesh XPNeeded;
	/// <summary>
	/// The rotating stock is regenerated once the level reaches the last recorded reset level plus
	/// this many, or once PlayerTime passes NumberOfSecondsBeforeReset (30 minutes by default).
	/// </summary>
	public int NumberOfLevelsBeforeReset = 1;
	public float NumberOfSecondsBeforeReset = 30.0f*60.0f;
	
	/// <summary>
	/// Rotating weapon and armour stock; its IDs are what is saved under "InventoryList", so a
	/// bought piece stays out of the shop until the next reset.
	/// </summary>
	[HideInInspector]
	public List<Inventory> RefreshItems = new List<Inventory>();
	/// <summary>
	/// Spells and potions, rebuilt from data tables on every RefreshInventory and never saved.
	/// </summary>
	[HideInInspector]
	public List<Inventory> StaticItems = new List<Inventory>();
	/// <summary>
	/// Items passing the filter; index i here matches ButtonsToPress[i], ItemNames[i], ItemCosts[i]
	/// and the int that ConfirmItem receives.
	/// </summary>
	private List<Inventory> FilteredItems = new List<Inventory>();
	private List<HotSpot> ItemButtons = new List<HotSpot>();
	
	/// <summary>
	/// Spacing between consecutive buttons, measured from the two templates; button i sits at the
	/// first template plus i times this.
	/// </summary>
	private Vector3 Offset;
	/// <summary>
	/// Selector position relative to a button, kept so the selector can be re-placed on whichever
	/// button is current.
	/// </summary>
	private Vector3 SelectorOffset;
	private tk2dTextMesh[] ItemNames;
	private tk2dTextMesh[] ItemCosts;
	public Color ItemNameColor = Color.black;
	public Color CannotAffordColor = Color.gray;
	
	public override void Initialize ()
	{
		MainCharacter.ItemFill();
		Offset = SecondButtonTemplate.transform.position - ItemButtonTemplate.transform.position;
		SelectorOffset = Selector.transform.position - ItemButtonTemplate.transform.position;
		CurrentButton = 0;
		// The lists must be filled before ChangeFilter, which rebuilds the buttons from them.
		RefreshInventory();
		ChangeFilter(-1);
		base.Initialize();
	}
	
	private void GenerateButtons()
	{
		// Templates are switched on for cloning so the copies start active, and are hidden again
		// at the end.
		ItemButtonTemplate.gameObject.SetActive(true);
		SecondButtonTemplate.gameObject.SetActive(true);
		// UpdateButtons may have parented the selector to an old button; moving it out first keeps
		// it from being destroyed along with that button.
		Selector.transform.parent = this.transform;
		ItemButtons = new List<HotSpot>();
		for(int i = 0; i < ButtonsToPress.Length; i++)
		{
			DestroyImmediate(ButtonsToPress[i].gameObject);
		}
		FilteredItems.Clear();
		for(int i = 0; i < RefreshItems.Count; i++)
		{
			// Weapons and armour come only from RefreshItems and spells and potions only from
			// StaticItems; Filter -1 takes every entry of both lists, in that order.
			if(Filter == 0 && RefreshItems[i].Type == Inventory.InventoryType.Weapon || Filter < 0)
				FilteredItems.Add (RefreshItems[i]);
			else if(Filter == 1 && RefreshItems[i].Type == Inventory.InventoryType.Armor)
				FilteredItems.Add(RefreshItems[i]);
		}
		for(int i = 0; i < StaticItems.Count; i++)
		{
			if(Filter == 2 && StaticItems[i].Type == Inventory.InventoryType.Spell || Filter < 0)
				FilteredItems.Add(StaticItems[i]);
			else if(Filter == 3 && StaticItems[i].Type == Inventory.InventoryType.Potion)
				FilteredItems.Add(StaticItems[i]);
		}
		
		
		ButtonsToPress = new HotSpot[FilteredItems.Count];
		ItemNames = new tk2dTextMesh[FilteredItems.Count];
		ItemCosts = new tk2dTextMesh[FilteredItems.Count];
		for(int i = 0; i < ButtonsToPress.Length; i++)
		{
			tk2dButton button = Instantiate(ItemButtonTemplate) as tk2dButton;
			button.transform.parent = ScrollableContent.contentContainer.transform;
			// Example: a template at y=0 and a second template at y=-40 put button 3 at y=-120.
			button.transform.position = ItemButtonTemplate.transform.position+(Offset*i);
			tk2dTextMesh[] labels = button.GetComponentsInChildren<tk2dTextMesh>();
			// Name and cost labels are found by matching child names against the names of the two
			// reference objects.
			foreach(tk2dTextMesh t in labels)
			{
				if(t.name == ItemButtonName.name)
					ItemNames[i] = t;
				if(t.name == ItemButtonCost.name)
					ItemCosts[i] = t;
			}
			ButtonsToPress[i] = button.GetComponent<HotSpot>();
			// The click is routed by reflection to ConfirmItem, with this button's index as its
			// argument.
			ButtonsToPress[i].ActionsOnClick.methodReflects.Add(new MethodReflects(this,"ConfirmItem",i.ToString(),MethodReflects.ParseType.Int));
			ItemNames[i].text = FilteredItems[i].Name;
			ItemNames[i].color = ItemNameColor;
			ItemNames[i].Commit();
			
			ItemCosts[i].text = FilteredItems[i].Cost.ToString();
			// Cost is black when gold covers it, otherwise CannotAffordColor; this check is made
			// only when the buttons are built.
			ItemCosts[i].color = MainCharacter.CurrentGold >= FilteredItems[i].Cost?Color.black:CannotAffordColor;
			ItemCosts[i].Commit();
			ItemButtons.Add(ButtonsToPress[i]);
		}
		UpdateButtons();
		// Scroll length covers every button plus one spacing: a spacing of 40 and 5 buttons give
		// 240.
		ScrollableContent.ContentLength = Mathf.Abs(Offset.y*(ButtonsToPress.Length+1));
		ItemButtonTemplate.gameObject.SetActive(false);
		SecondButtonTemplate.gameObject.SetActive(false);
	}
	
	public void RefreshInventory()
	{
		// Saved stock IDs; the list is empty on a first visit.
		List<int> IDs = new List<int>(GameSave.GetGlobalIntArray("InventoryList",new int[0]));
		// Time reset: with the default 1800 seconds and PlayerTime at 2000, PlayerTime drops to
		// 200 and the stock is regenerated; only one period is subtracted per call.
		if(GameSave.PlayerTime > NumberOfSecondsBeforeReset)
		{
			GameSave.PlayerTime-=NumberOfSecondsBeforeReset;
			IDs.Clear ();
		}
		// Level reset: with a saved level of 1 and one level per reset, reaching level 2 records 2
		// and regenerates the stock.
		if(GameSave.GetGlobalInt("ShopInventoryPrevLevel",1)+NumberOfLevelsBeforeReset <= MainCharacter.CurrentLevel)
		{
			GameSave.SetGlobalInt("ShopInventoryPrevLevel",MainCharacter.CurrentLevel);
			IDs.Clear();
		}
		
		RefreshItems.Clear();
		// An empty list, from a reset or a first visit, generates 10 new items (8 weapons, then 2
		// armour) and saves their IDs at once, so later visits load the same stock.
		if(IDs.Count == 0)
		{
			for(int i = 0; i < 10; i++)
			{
				if(i<8)
					RefreshItems.Add(new WeaponItem(-1,-1));
				else if(i<10)
					RefreshItems.Add (new ArmorItem(-1,1));
				IDs.Add (RefreshItems[RefreshItems.Count-1].ID);
			}
			GameSave.SetGlobalIntArray("InventoryList",IDs.ToArray ());
		}
		else
		{
			// Otherwise the stock is rebuilt from the saved IDs, in saved order.
			for(int i = 0; i < IDs.Count; i++)
			{
				RefreshItems.Add(Inventory.FromID(IDs[i]));
			}
		}
		
		StaticItems.Clear();
		CSVToDictionarySubclassed magicData = DBGameGlobal.GetGlobal("MagicData").GetComponent<CSVToDictionarySubclassed>();
		List<string> AvailableKeys = magicData.DistinctBaseKeys;
		List<int> SpellIDs = new List<int>(GameSave.GetGlobalIntArray("PlayerInventoryList",new int[0]));
		// Each owned spell's name is removed from the keys offered at tier 1; its next tier is
		// offered instead, while its tier is below the material ID for the current level plus one.
		for(int i = 0; i < SpellIDs.Count; i++)
		{
			SpellItem item = Inventory.FromID(SpellIDs[i]) as SpellItem;
			if(item != null)
			{
				AvailableKeys.Remove(item.BaseName);
				if(item.Tier < FormulaController.GetMaterialID(MainCharacter.CurrentLevel)+1)
				{
					StaticItems.Add(new SpellItem(item.BaseName,item.Tier+1));
				}
			}
		}
		// Spells not owned are offered at tier 1 only when their table row has Purchasable set to
		// 1.
		for(int i = 0; i < AvailableKeys.Count; i++)
		{
			if(magicData.GetDataAsInt(AvailableKeys[i],1,"Purchasable") == 1)
			{
				StaticItems.Add(new SpellItem(AvailableKeys[i],1));
			}
		}
		
		CSVToDictionary potionData = DBGameGlobal.GetGlobal("PotionData").GetComponent<CSVToDictionary>();
		// Every potion row with a positive cost is offered; zero-cost rows are skipped.
		for(int i = 0; i < potionData.Keys.Count; i++)
		{
			PotionItem item = new PotionItem(potionData.Keys[i]);
			if(item.Cost > 0)
				StaticItems.Add(item);
		}
	}
	
	public void ConfirmItem(int i)
	{
		// Step false only checks that the tutorial asks for this index; the step advances in
		// BuyItem, after the confirmation.
		if(!TutorialHandle.VerifyAndStep(DBStepName.SelectBuyItem,i,false)) return;
		// The confirmation screen gets the item's ID, and its purchase comes back through BuyItem
		// with that same ID.
		ConfirmationScreen.LoadItem(FilteredItems[i].ID);
		TutorialHandle.SetVignette(ConfirmationScreen);
		TutorialHandle.HideDialogBox();
		CurrentButton = i;
		UpdateButtons();
	}
	
	public void BuyItem(int ID)
	{
		// The index is found by ID in the current filtered list; if IDs repeat, the last match
		// wins.
		int ItemIndex = -1;
		for(int i = 0; i < FilteredItems.Count; i++)
		{
			if(FilteredItems[i].ID == ID)
				ItemIndex = i;
		}
		if(!TutorialHandle.VerifyAndStep(DBStepName.SelectBuyItem,ItemIndex,true)) return;
		// When gold is short nothing happens, and no list changes.
		if(MainCharacter.CurrentGold >= FilteredItems[ItemIndex].Cost)
		{
			// Potions stack: if a potion with the same base name is already owned, its count is
			// raised and saved, and no new ID is added.
			if(FilteredItems[ItemIndex].Type == Inventory.InventoryType.Potion)
			{
				PotionItem inventoryOwned = null;
				List<int> inventory = new List<int>(GameSave.GetGlobalIntArray("PlayerInventoryList",new int[0]));
				for(int i = 0; i < inventory.Count; i++)
				{
					Inventory inv = Inventory.FromID(inventory[i]);
					if(inv != null && inv.BaseName == FilteredItems[ItemIndex].BaseName)
					{
						inventoryOwned = inv as PotionItem;
						break;
					}
				}
				
				MainCharacter.CurrentGold -= FilteredItems[ItemIndex].Cost;
				if(inventoryOwned != null)
				{
					inventoryOwned.Count++;
					inventoryOwned.Save();
				}
				else
				{
					inventory.Add(FilteredItems[ItemIndex].ID);
					GameSave.SetGlobalIntArray("PlayerInventoryList",inventory.ToArray());
					SaveInventory();
				}
			}
			else if(FilteredItems[ItemIndex].Type == Inventory.InventoryType.Spell)
			{
				// Spells upgrade in place: the first owned spell with the same base name is
				// removed before the new tier's ID is added, so each spell keeps one entry.
				List<int> inventory = new List<int>(GameSave.GetGlobalIntArray("PlayerInventoryList",new int[0]));
				for(int i = 0; i < inventory.Count; i++)
				{
					Inventory item = Inventory.FromID(inventory[i]);
					if(item.BaseName == FilteredItems[ItemIndex].BaseName)
					{
						inventory.Remove(item.ID);
						break;
					}
				}
				inventory.Add(FilteredItems[ItemIndex].ID);
				GameSave.SetGlobalIntArray("PlayerInventoryList",inventory.ToArray());
				MainCharacter.CurrentGold -= FilteredItems[ItemIndex].Cost;
				SaveInventory();
				if((FilteredItems[ItemIndex] as SpellItem).Tier == 6)
					AchievementScript.AddAchievement("its_0020_tier6spell");
			}
			else
			{
				// Weapons and armour are added as new entries and taken out of RefreshItems;
				// SaveInventory then writes the shortened stock.
				List<int> inventory = new List<int>(GameSave.GetGlobalIntArray("PlayerInventoryList",new int[0]));
				inventory.Add (FilteredItems[ItemIndex].ID);
				GameSave.SetGlobalIntArray("PlayerInventoryList",inventory.ToArray());
				MainCharacter.CurrentGold -= FilteredItems[ItemIndex].Cost;
				RefreshItems.Remove(FilteredItems[ItemIndex]);
				SaveInventory();
				WeaponItem weapon = FilteredItems[ItemIndex] as WeaponItem;
				if(weapon != null && weapon.Name.Contains("of "))
					AchievementScript.AddAchievement("its_0024_legendary");
			}
			// The lists are reloaded so spell tiers reflect the purchase, then the buttons are
			// rebuilt with fresh cost colours.
			RefreshInventory();
			GenerateButtons();
		}
	}
	
	/// <summary>
	/// Persists only RefreshItems, the rotating stock; StaticItems is rebuilt on every refresh.
	/// </summary>
	public void SaveInventory()
	{
		List<int> SaveItems = new List<int>();
		for(int i = 0; i < RefreshItems.Count; i++)
		{
			SaveItems.Add (RefreshItems[i].ID);
		}
		GameSave.SetGlobalIntArray("InventoryList",SaveItems.ToArray());
	}
	
	public override void OnLeft (bool OnPress)
	{
		// Cycles left through -1..3, wrapping from -1 to 3.
		int NextFilter = Filter - 1;
		if(NextFilter < -1)
		{
			NextFilter = 3;
		}
		// While the tutorial is on, filters change only when the current step asks for a filter
		// change.
		if(!TutorialHandle.VerifyBehaviour(DBStepName.ChangeFilterTo)) return;
		if(OnPress)
		{
			Filter = NextFilter;
			ChangeFilter(Filter);
			// The sound comes from the filter button at CurrentButton, guarded against an index
			// past the array or an empty slot.
			if(CurrentButton < FilterButtons.Length && FilterButtons[CurrentButton] != null)
				HandleSound(FilterButtons[CurrentButton].GetComponent<tk2dButton>());
		}
	}
	
	public override void OnRight (bool OnPress)
	{
		// Cycles right, wrapping from 3 to -1.
		int NextFilter = Filter + 1;
		if(NextFilter > 3)
		{
			NextFilter = -1;
		}
		if(!TutorialHandle.VerifyBehaviour(DBStepName.ChangeFilterTo)) return;
		if(OnPress)
		{
			Filter = NextFilter;
			ChangeFilter(Filter);
			if(CurrentButton < FilterButtons.Length&& FilterButtons[CurrentButton] != null)
				HandleSound(FilterButtons[CurrentButton].GetComponent<tk2dButton>());
		}
	}
	
	public void ChangeFilter(int NewFilter)
	{
		Filter = NewFilter;
		for(int i = 0; i < FilterButtons.Length; i++)
		{
			tk2dButton button = FilterButtons[i].GetComponent<tk2dButton>();
			// The button index is Filter+1, so the All button is FilterButtons[0].
			if(i == Filter+1)
				FilterButtons[i].SetSprite(button.buttonDownSprite);
			else
				FilterButtons[i].SetSprite(button.buttonUpSprite);
		}
		// The highlight returns to the first item of the new list before the list is built.
		CurrentButton = 0;
		GenerateButtons();
		// Choosing a kind may complete a tutorial step asking for it, or fires the tutorial's fail
		// action when it does not match. VerifyAndStep reads -1 as any value, so All is checked only
		// against a step asking for All.
		if(Filter >= 0 || TutorialHandle.TutorialOn && TutorialHandle.VerifyBehaviour(DBStepName.ChangeFilterTo) && TutorialHandle.Elements[TutorialHandle.TutorialStep].Argument < 0) TutorialHandle.VerifyAndStep(DBStepName.ChangeFilterTo,Filter,true);
		// Moves the tutorial pointer for the step that is now current.
		TutorialHandle.SetVignette(this);
	}
	
	public override void HandleJoysticks ()
	{
		base.HandleJoysticks ();
	}
	
	public override void UpdateButtons ()
	{
		base.UpdateButtons ();
		WeaponItem weapon = MainCharacter.PlayerWeapon;
		SpellItem spellItem = null;
		// The selector and description are set only when the index falls inside the new list and
		// its button belongs to the generated set.
		if(ButtonsToPress != null && CurrentButton < FilteredItems.Count && ItemButtons.Contains(ButtonsToPress[CurrentButton]))
		{
			Selector.transform.parent = ButtonsToPress[CurrentButton].transform;
			Selector.transform.position = ButtonsToPress[CurrentButton].transform.position + SelectorOffset;
			ItemInfo.text = FilteredItems[CurrentButton].GetDescription();
			ItemInfo.Commit();
			
			// A highlighted weapon or spell replaces the equipped weapon and the default magic
			// figure in the damage lines below.
			if(FilteredItems[CurrentButton].Type == Inventory.InventoryType.Weapon)
			{
				weapon = (WeaponItem)FilteredItems[CurrentButton];
			}
			if(FilteredItems[CurrentButton].Type == Inventory.InventoryType.Spell)
			{
				spellItem = (SpellItem)FilteredItems[CurrentButton];
			}
			
		}
		if(CurrentButton < FilteredItems.Count && FilteredItems[CurrentButton] != null)
		{
			Level.text = "Level: "+MainCharacter.CurrentLevel;
			Level.Commit();
			XP.text = "Current XP: "+MainCharacter.Exp;
			XP.Commit();
			XPNeeded.text = "XP Needed: "+(FormulaController.ExperiencetoLevelUp-MainCharacter.Exp);
			XPNeeded.Commit();
			// Each stat shows its base value scaled by the highlighted item's bonus fraction:
			// power 10, LevelAdd 2 and BonusPower 0.25 give ceil(12 × 1.25) = 15.
			Stats.HP.text = "Health: "+Mathf.CeilToInt (FormulaController.Health*(1.0f+FilteredItems[CurrentButton].BonusHealth));
			Stats.HP.Commit();
			Stats.Magika.text = "Magika: "+Mathf.CeilToInt (FormulaController.Magika*(1.0f+FilteredItems[CurrentButton].BonusWisdom));
			Stats.Magika.Commit();
			Stats.Power.text = "POWER: "+Mathf.CeilToInt ((GameSave.GetGlobalInt("PlayerPower",1) + FormulaController.LevelAdd)*(1.0f+FilteredItems[CurrentButton].BonusPower));
			Stats.Power.Commit();
			Stats.Dex.text = "SPEED: "+Mathf.CeilToInt ((GameSave.GetGlobalInt("PlayerDexterity",1) + FormulaController.LevelAdd)*(1.0f+FilteredItems[CurrentButton].BonusDexterity));
			Stats.Dex.Commit();
			Stats.Stamina.text = "STAMINA: "+Mathf.CeilToInt ((GameSave.GetGlobalInt("PlayerStamina",1) + FormulaController.LevelAdd)*(1.0f+FilteredItems[CurrentButton].BonusStamina));
			Stats.Stamina.Commit();
			Stats.Wisdom.text = "WISDOM: "+Mathf.CeilToInt ((GameSave.GetGlobalInt("PlayerWisdom",1) + FormulaController.LevelAdd)*(1.0f+FilteredItems[CurrentButton].BonusWisdom));
			Stats.Wisdom.Commit();
			Stats.Kroupas.text = ""+MainCharacter.CurrentGold;
			Stats.Kroupas.Commit();
			Stats.MeleeDamage.text = "Melee: "+(weapon!=null?weapon.Damage + FormulaController.Power:FormulaController.Power);
			Stats.MeleeDamage.Commit();
			Stats.MagicDamage.text = "Magic: "+(spellItem!=null?spellItem.CalculatedDamage:FormulaController.MagicDamage + FormulaController.Wisdom);
			Stats.MagicDamage.Commit();
			Stats.CritChance.text = "Crit Chance: %"+FormulaController.CriticalHitChance;
			Stats.CritChance.Commit();
			Stats.MissChance.text = "Miss Chance: %"+FormulaController.DodgeChance;
			Stats.MissChance.Commit();
		Stats.PlayerTitle.text = MainCharacter.PlayerTitle;
		Stats.PlayerTitle.Commit();
		}
		if(ButtonsToPress.Length > 1)
		{
			// The scroll follows the highlight: button 2 of 5 gives 0.5. With zero or one button
			// this is skipped, since the divisor would be zero or below.
			ScrollableContent.Value = (CurrentButton)/(ButtonsToPress.Length-1f);
		}
	}
	
	public override void ChangeVisibility (bool Visibility)
	{
		base.ChangeVisibility (Visibility);
		// The buttons are rebuilt on each visibility change after setup, so cost colours match
		// current gold.
		if(Initialized)
			GenerateButtons();
	}
}
