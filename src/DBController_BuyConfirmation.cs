/*
 * Confirmation dialog for buying one store item. LoadItem fills the title and description from the
 * item and shows the dialog; releasing A buys and releasing O cancels. Both paths hide the dialog
 * and hand input focus back to the store screen and its tutorial.
 */
using System;
using UnityEngine;

public class DBController_BuyConfirmation : DBControllerHandler
{
    public tk2dTextMesh Title;
    public tk2dTextMesh Description;
    public DBController_Store StoreScreen;
    ShowHide ShowHider;
    Inventory Item;

    public override void Initialize()
    {
        base.Initialize();
        ShowHider = GetComponent<ShowHide>();
    }

    /// <summary>
    /// Same gating as the base Update, without the FG system check.
    /// </summary>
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
        Item = Inventory.FromID(id);

        // The title is the item name with its material text removed and the result trimmed.
        Title.text = Item.Name.Replace(Item.ItemMaterial, string.Empty).Trim();
        Title.Commit();

        Description.text = Item.GetDescription() + "\nCost: " + Item.Cost;
        Description.Commit();

        ShowHider.Show();
    }

    public override void HandleButtonPress()
    {
        if (ButtonUp(OuyaSDK.KeyEnum.BUTTON_A))
        {
            Invoke("Buy", 0);
            HandleSound(ButtonsToPress[0]);
        }
        else if (ButtonUp(OuyaSDK.KeyEnum.BUTTON_O))
        {
            Invoke("Cancel", 0);
            HandleSound(ButtonsToPress[1]);
        }
    }

    public void Buy()
    {
        StoreScreen.BuyItem(Item.ID);
        ShowHider.Hide();
        // Making the store the current vignette lets the store's Update accept input again.
        ShowHide.CurrentVignette = StoreScreen.GetComponent<ShowHide>();
        TutorialHandle.SetVignette(StoreScreen);
    }

    public void Cancel()
    {
        ShowHider.Hide();
        ShowHide.CurrentVignette = StoreScreen.GetComponent<ShowHide>();
        TutorialHandle.SetVignette(StoreScreen);
        TutorialHandle.ShowDialogBox();
    }
}
