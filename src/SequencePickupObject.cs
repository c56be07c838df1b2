/*
 * A clickable sequence item. Start hides it if the save marks it found, and otherwise looks up
 * dragObj by its name plus "_U". A click informs the controller, adds any inventory item and saves
 * the found flag.
 */
using UnityEngine;
using System;

public class SequencePickupObject : HotSpot {

    public string objGUID = Guid.NewGuid().ToString();

    
    public SequencePickup theController;
    public GameObject dragObj;

    public bool Multitouch;
    public GameObject MultitouchObj;

    public bool Required = false;
    public bool Disabled;

    public GameObject hintObj;

	public Inventory_Items_t InvItem;

    public void Start()
    {
        if(GameSave.GetChapterInt((objGUID + "_found"), 0) == 1)
        {
            this.GetComponent<ShowHide>().Hide(false);
        }
        else
        {
            if (dragObj == null)
            {
                dragObj = GameObject.Find(this.gameObject.name + "_U");
            }
        }
    }

	public override bool InitialClickAction(FGEvent message) {
        theController.Click(this);
		
		// NONE means the click gives no inventory item.
		if(InvItem != Inventory_Items_t.NONE) {
			InventoryController.instance.AddToInventory(InvItem, 1);
		}
		
        GameSave.SetChapterInt((objGUID + "_found"), 1);
        return true;
    }
}
