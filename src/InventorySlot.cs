/*
 * Starts dragging this slot's item out of the inventory when a drag begins on it; other input is
 * ignored.
 */
using System;

public class InventorySlot : UIWidget
{
	public int SlotID;
	public UnityEngine.Vector3 localPosition
	{
		get{	return transform.localPosition;}
		set{	transform.localPosition = value;}
	}

	public virtual void OnInput(FGEvent message)
	{
		if (message.type == FGEvent.Type.OnDragBegin)
		{
			InventoryController.instance.DragFromInventory(SlotID);
			return;
		}
	}
}
