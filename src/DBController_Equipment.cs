/*
 * Lists the item IDs saved in PlayerInventoryList as a scrolling column of buttons cloned from a
 * template, with a selector and a description for the chosen one. Equipped items are GameSave
 * ints: CurrentWeapon, CurrentArmor and CurrentSpell0 to 2, where -1 means empty. EquipItem and
 * SellItem change those and the saved list, then rebuild the buttons. Initialize measures the
 * spacing from the two templates, so it must run before any rebuild.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The player's items, one row each; a row opens the EquipConfirm dialog for its item, which
/// equips, unequips or sells it through this screen.
/// </summary>
public class DBController_Equipment : DBControllerHandler
{
	public tk2dButton ItemButtonTemplate;
	public tk2dButton SecondButtonTemplate;
	public tk2dTextMesh ItemInfo;
	public tk2dBaseSprite Selector;
	public DBController_EquipConfirm ConfirmationScreen;
	public tk2dUIScrollableArea ScrollableContent;
	public Color ItemNameColor = Color.black;
	public Color EquippedColor = new Color(0.2f, 0.4f, 1f);

	/// <summary>
	/// Items[i] belongs to ButtonsToPress[i]. Every rebuild keeps the two in step.
	/// </summary>
	[HideInInspector]
	public List<Inventory> Items = new List<Inventory>();
	/// <summary>The spell slot (0 to 2) EquipItem puts a spell in.</summary>
	[HideInInspector]
	public int CurrentButtonAssignment;

	private List<HotSpot> ItemButtons = new List<HotSpot>();
	private Vector3 Offset;
	private Vector3 SelectorOffset;

	public override void Initialize()
	{
		MainCharacter.ItemFill();
		// Button i goes at the first template's position plus Offset times i. Templates 50 units
		// apart put the third button at -100.
		Offset = SecondButtonTemplate.transform.position - ItemButtonTemplate.transform.position;
		SelectorOffset = Selector.transform.position - ItemButtonTemplate.transform.position;
		CurrentButton = 0;
		RefreshInventory();
		GenerateButtons();
		base.Initialize();
	}

	public void RefreshInventory()
	{
		Items.Clear();
		foreach (int ID in GameSave.GetGlobalIntArray("PlayerInventoryList", new int[0]))
			Items.Add(Inventory.FromID(ID));
	}

	bool IsEquipped(Inventory Item)
	{
		// An item counts as equipped when its ID is in any of the three spell slots, the weapon
		// slot or the armor slot.
		for (int j = 0; j < 3; j++)
		{
			if (GameSave.GetGlobalInt("CurrentSpell" + j, -1) == Item.ID)
				return true;
		}
		return GameSave.GetGlobalInt("CurrentWeapon", -1) == Item.ID || GameSave.GetGlobalInt("CurrentArmor", -1) == Item.ID;
	}

	void GenerateButtons()
	{
		// The template is turned on so its clones are active, then turned off again at the end.
		ItemButtonTemplate.gameObject.SetActive(true);
		// The selector may be a child of an old button (see UpdateButtons). It is moved back here
		// so destroying those buttons does not destroy it too.
		Selector.transform.parent = this.transform;
		for (int i = 0; i < ButtonsToPress.Length; i++)
			DestroyImmediate(ButtonsToPress[i].gameObject);
		ItemButtons.Clear();
		ButtonsToPress = new HotSpot[Items.Count];
		for (int i = 0; i < Items.Count; i++)
		{
			tk2dButton button = Instantiate(ItemButtonTemplate) as tk2dButton;
			button.transform.parent = ScrollableContent.contentContainer.transform;
			button.transform.position = ItemButtonTemplate.transform.position + (Offset * i);
			ButtonsToPress[i] = button.GetComponent<HotSpot>();
			// Each button calls ConfirmItem with its own index.
			ButtonsToPress[i].ActionsOnClick.methodReflects.Add(new MethodReflects(this, "ConfirmItem", i.ToString(), MethodReflects.ParseType.Int));
			tk2dTextMesh label = button.GetComponentInChildren<tk2dTextMesh>();
			PotionItem potion = Items[i] as PotionItem;
			label.text = potion != null ? potion.EntryName : Items[i].Name;
			label.color = IsEquipped(Items[i]) ? EquippedColor : ItemNameColor;
			label.Commit();
			ItemButtons.Add(ButtonsToPress[i]);
		}
		// With no items, Clamp(0, 0, -1) yields -1. UpdateButtons then skips the selector and
		// description.
		CurrentButton = Mathf.Clamp(CurrentButton, 0, Items.Count - 1);
		UpdateButtons();
		// The length covers one row more than there are buttons: four buttons 50 apart give 250.
		ScrollableContent.ContentLength = Mathf.Abs(Offset.y * (ButtonsToPress.Length + 1));
		ItemButtonTemplate.gameObject.SetActive(false);
		SecondButtonTemplate.gameObject.SetActive(false);
	}

	public void ConfirmItem(int i)
	{
		if (!TutorialHandle.VerifyAndStep(DBStepName.SelectEquipItem, i, false)) return;
		ConfirmationScreen.LoadItem(Items[i].ID);
		TutorialHandle.SetVignette(ConfirmationScreen);
		TutorialHandle.HideDialogBox();
		CurrentButton = i;
		UpdateButtons();
	}

	/// <summary>
	/// Equips the item in its slot (a spell in CurrentButtonAssignment, and out of the other spell
	/// slots); an item already in that slot is taken off.
	/// </summary>
	public void EquipItem(int ID)
	{
		int ItemIndex = Items.FindIndex(item => item.ID == ID);
		if (!TutorialHandle.VerifyAndStep(DBStepName.SelectEquipItem, ItemIndex, true)) return;
		string Slot = null;
		if (Items[ItemIndex].Type == Inventory.InventoryType.Weapon)
			Slot = "CurrentWeapon";
		else if (Items[ItemIndex].Type == Inventory.InventoryType.Armor)
			Slot = "CurrentArmor";
		else if (Items[ItemIndex].Type == Inventory.InventoryType.Spell)
		{
			// A spell goes in the slot CurrentButtonAssignment chooses. The loop takes it out of
			// the other two slots, so a spell sits in at most one slot.
			Slot = "CurrentSpell" + CurrentButtonAssignment;
			for (int j = 0; j < 3; j++)
			{
				if (j != CurrentButtonAssignment && GameSave.GetGlobalInt("CurrentSpell" + j, -1) == ID)
					GameSave.SetGlobalInt("CurrentSpell" + j, -1);
			}
		}
		// Items of any type other than weapon, armor or spell change nothing.
		if (Slot == null)
			return;
		// Toggles the item: if the slot already holds this ID it becomes -1, otherwise it gets the
		// ID.
		GameSave.SetGlobalInt(Slot, GameSave.GetGlobalInt(Slot, -1) == ID ? -1 : ID);
		MainCharacter.ItemFill();
		GenerateButtons();
	}

	/// <summary>Sells the item for the price EquipConfirm shows, taking it off first.</summary>
	public void SellItem(int ID)
	{
		int ItemIndex = Items.FindIndex(item => item.ID == ID);
		if (ItemIndex < 0)
			return;
		foreach (string Slot in new string[] { "CurrentWeapon", "CurrentArmor", "CurrentSpell0", "CurrentSpell1", "CurrentSpell2" })
		{
			if (GameSave.GetGlobalInt(Slot, -1) == ID)
				GameSave.SetGlobalInt(Slot, -1);
		}
		// The item sells for 65% of its cost, rounded down: a cost of 15 gives 9.75, so 9 gold.
		MainCharacter.CurrentGold += Mathf.FloorToInt(Items[ItemIndex].Cost * 0.65f);
		List<int> inventory = new List<int>(GameSave.GetGlobalIntArray("PlayerInventoryList", new int[0]));
		// List.Remove removes only the first matching ID, so a duplicate stays in the inventory.
		inventory.Remove(ID);
		GameSave.SetGlobalIntArray("PlayerInventoryList", inventory.ToArray());
		MainCharacter.ItemFill();
		RefreshInventory();
		GenerateButtons();
	}

	public override void UpdateButtons()
	{
		base.UpdateButtons();
		// Guards against -1 (no items) and an index without a live button.
		if (CurrentButton >= 0 && CurrentButton < Items.Count && ItemButtons.Contains(ButtonsToPress[CurrentButton]))
		{
			Selector.transform.parent = ButtonsToPress[CurrentButton].transform;
			Selector.transform.position = ButtonsToPress[CurrentButton].transform.position + SelectorOffset;
			ItemInfo.text = Items[CurrentButton].GetDescription();
			ItemInfo.Commit();
		}
		if (ButtonsToPress.Length > 1)
			ScrollableContent.Value = CurrentButton / (ButtonsToPress.Length - 1f);
	}

	public override void ChangeVisibility(bool Visibility)
	{
		base.ChangeVisibility(Visibility);
		// Rebuilds on every show after Initialize, so changes saved while the screen was hidden
		// appear.
		if (Initialized && Visibility)
		{
			RefreshInventory();
			GenerateButtons();
		}
	}
}
