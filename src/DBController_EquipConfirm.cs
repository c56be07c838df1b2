/*
 * Dialog for an owned item. LoadItem shows the item's name and a sell price of 65% of its cost
 * rounded down, then picks which controls apply based on the item type. The equip label reads
 * Unequip or Equip depending on whether the item sits in a saved equip slot. Weapons and armor get
 * Equip on A and Sell on Y, spells show a slot panel navigated by the base handler, and potions
 * get neither. Every exit hides the dialog and returns input focus to the equipment screen.
 */
using System;
using UnityEngine;

public class DBController_EquipConfirm : DBControllerHandler
{
    public tk2dTextMesh Title;
    public tk2dTextMesh Description;
    public DBController_Equipment EquipmentScreen;
    public HotSpot EquipButton;
    public HotSpot SellButton;
    public GameObject SpellBuyingParent;
    ShowHide ShowHider;
    Inventory Item;
    int ItemID = -1;

    public override void Initialize()
    {
        base.Initialize();

        ShowHider = GetComponent<ShowHide>();
    }

    void Update()
    {
        if (ShowHide.CurrentVignette != null)
            if (!Utils.IsAncestor(ShowHide.CurrentVignette.gameObject, this.gameObject) || ShowHide.CurrentVignette.InProgress)
                return;

        if (!Utils.IsObjectVisible(this.gameObject))
            return;

        HandleButtonPress();
        HandleJoysticks();
    }

    public void LoadItem(int id)
    {
        ItemID = id;

        Item = Inventory.FromID(ItemID);

        Title.text = Item.Name.Replace(Item.ItemMaterial, string.Empty).Trim();
        Title.Commit();

        // Example: a cost of 100 shows 65; a cost of 15 gives 9.75, which floors to 9.
        Description.text = "Cost: " + Mathf.FloorToInt(Item.Cost * 0.65f);
        Description.Commit();

        ShowHider.Show();

        // Stays false for potions and any other type, since no slot is checked for them.
        bool isEquipped = false;

        if (Item.Type == Inventory.InventoryType.Weapon)
        {
            EquipButton.gameObject.SetActive(true);
            SellButton.gameObject.SetActive(true);
            SpellBuyingParent.gameObject.SetActive(false);
            if (GameSave.GetGlobalInt("CurrentWeapon", -1) == Item.ID)
                isEquipped = true;
        }
        else if (Item.Type == Inventory.InventoryType.Armor)
        {
            EquipButton.gameObject.SetActive(true);
            SellButton.gameObject.SetActive(true);
            SpellBuyingParent.gameObject.SetActive(false);
            if (GameSave.GetGlobalInt("CurrentArmor", -1) == Item.ID)
                isEquipped = true;
        }
        else if (Item.Type == Inventory.InventoryType.Spell)
        {
            EquipButton.gameObject.SetActive(false);
            SellButton.gameObject.SetActive(false);
            SpellBuyingParent.gameObject.SetActive(true);
            // A spell counts as equipped if it sits in any of the three saved slots, CurrentSpell0
            // to CurrentSpell2.
            for (int j = 0; j < 3; j++)
            {
                if (GameSave.GetGlobalInt("CurrentSpell" + j, -1) == Item.ID)
                    isEquipped = true;
            }
        }
        else if (Item.Type == Inventory.InventoryType.Potion)
        {
            EquipButton.gameObject.SetActive(false);
            SellButton.gameObject.SetActive(false);
            SpellBuyingParent.gameObject.SetActive(false);
        }

        // activeSelf is read right after the type branches have set it.
        if (EquipButton.gameObject.activeSelf)
        {
            tk2dTextMesh label = EquipButton.GetComponentInChildren<tk2dTextMesh>();
            label.text = isEquipped ? "Unequip" : "Equip";
            label.Commit();
        }
    }

    public override void HandleButtonPress()
    {
        // Only spells get the base navigation and A-on-selection, so their slot buttons in
        // ButtonsToPress can be chosen; other types use the fixed mapping below.
        if (Item != null && Item.Type == Inventory.InventoryType.Spell)
            base.HandleButtonPress();

        // At most one action fires per frame, checking A, then O, then Y. Each plays the sound of
        // ButtonsToPress entry 0, 1 or 2, so that list needs at least three entries.
        if (ButtonUp(OuyaSDK.KeyEnum.BUTTON_A) && EquipButton.gameObject.activeInHierarchy)
        {
            Invoke("Equip", 0);
            HandleSound(ButtonsToPress[0]);
        }
        else if (ButtonUp(OuyaSDK.KeyEnum.BUTTON_O))
        {
            Invoke("Cancel", 0);
            HandleSound(ButtonsToPress[1]);
        }
        else if (ButtonUp(OuyaSDK.KeyEnum.BUTTON_Y) && SellButton.gameObject.activeInHierarchy)
        {
            Invoke("Sell", 0);
            HandleSound(ButtonsToPress[2]);
        }
    }

    public void EquipSpell(int Spell)
    {
        // Stores the chosen slot on the equipment screen before equipping, so it is set when
        // EquipItem runs.
        EquipmentScreen.CurrentButtonAssignment = Spell;
        Equip();
    }

    public void Equip()
    {
        EquipmentScreen.EquipItem(Item.ID);
        ShowHider.Hide();
        ShowHide.CurrentVignette = EquipmentScreen.GetComponent<ShowHide>();
        TutorialHandle.SetVignette(EquipmentScreen);
    }

    public void Sell()
    {
        EquipmentScreen.SellItem(Item.ID);
        ShowHider.Hide();
        ShowHide.CurrentVignette = EquipmentScreen.GetComponent<ShowHide>();
        TutorialHandle.SetVignette(EquipmentScreen);
        // Sell and Cancel also reopen the tutorial dialog box; Equip does not.
        TutorialHandle.ShowDialogBox();
    }

    public void Cancel()
    {
        ShowHider.Hide();
        ShowHide.CurrentVignette = EquipmentScreen.GetComponent<ShowHide>();
        TutorialHandle.SetVignette(EquipmentScreen);
        TutorialHandle.ShowDialogBox();
    }
}
