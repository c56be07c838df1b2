/*
 * Accepts inventory items dropped on the hotspot, where each AcceptInventoryData entry pairs an
 * item with a condition and an action. FindValidInventoryItem picks the entry, and
 * OnDropInventoryItem consumes the item and runs that entry's action. OnInput skips normal clicks
 * while the selected item would be accepted.
 */
using System;
using UnityEngine;

public class HotSpotInvDrop : HotSpot {
	public AcceptInventoryData[] Inventory = new AcceptInventoryData[1];
	public UIDialogBox TextBox;
	public bool DontConsumeInventory;

	void Awake(){
		DBGameGlobal.inventoryDrops.Add(this);
	}

	public virtual bool HitTestWantsInventory(Inventory_Items_t item){
		return FindValidInventoryItem(item).validInventory != null;
	}
	
	public PreconditionAID FindValidInventoryItem(Inventory_Items_t item){
		Precondition prec = null;
		var preconditionAID = new PreconditionAID();
		// The first entry with the same item whose condition passes wins; otherwise the result
		// keeps the last non-null failing precondition and the entry checked then, for the message
		// in OnDropInventoryItem.
		foreach(var entry in Inventory){
			if(entry.Item == item && entry.WantsInventoryWhen.CheckConditions(ref prec)){
				preconditionAID.validInventory = entry;
				
				return preconditionAID;
			}
			if(prec != null){
				preconditionAID.prec = prec;
				preconditionAID.precInventory = entry;
			}
		}
		
		return preconditionAID;
	}

	public virtual bool OnDropInventoryItem(Inventory_Items_t item){
		var match = FindValidInventoryItem(item);
		if(match.validInventory != null){
			var foundItem = match.validInventory;
			
			if(!DontConsumeInventory){
				// Removes the count the condition checks, at least one: a condition counting 3
				// removes 3, and one counting 0 removes 1.
				var consumeAmount = Mathf.Max(foundItem.WantsInventoryWhen.CountInventory(item), 1);
				InventoryController.instance.RemoveFromInventory(item, consumeAmount, true);;
			}
			
			foundItem.InvDropAction.RunAction(gameObject);
			// True means the item was consumed; with DontConsumeInventory set, the action still
			// runs but false is returned.
			return !DontConsumeInventory;
		}else{
			if(match.prec != null && match.precInventory != null && match.precInventory.WantsInventoryWhen != null){
				match.precInventory.WantsInventoryWhen.ShowString(match.prec,AssociatedString);
			}
		}
		return false;
	}

	public override void OnInput(FGEvent message) {
		PreconditionAID match = null;
		if(InventoryController.SelectedItem != null){
			match = FindValidInventoryItem(InventoryController.SelectedItem.Item);
		}
		if(match == null || match.validInventory == null){
			base.OnInput(message);
		}
	}
}

[Serializable]
public class AcceptInventoryData{
	public Inventory_Items_t Item;
	public ConditionHelper WantsInventoryWhen;
	public ActionOnHelper InvDropAction;
}

[Serializable]
public class PreconditionAID{
	public AcceptInventoryData precInventory;
	public AcceptInventoryData validInventory;
	public Precondition prec;
}
