/*
 * Tracks one drag of an inventory item. The constructor lifts the item, or its separate drag
 * object, by an offset. Each Update raycasts from the finger to find a HotSpotInvDrop target and
 * moves the dragged object. MouseUp then offers the item to the last target found.
 */
using UnityEngine;

public class DragFromInventory {
	private InventoryItem _Item;
	private Vector3 _StartPos;
	private int _InventorySlot;

	private float _WorldZ;
	private Vector2 _Offset = Vector3.up * 50;
	private bool _MoveObject = true; // do we move the dragged object at all?

	private HotSpotInvDrop _LastHit = null;

	public DragFromInventory(int InventorySlot, bool MoveObject = true) {
		_InventorySlot = InventorySlot;

		_MoveObject = MoveObject;

		_Offset = InventoryController.instance.GetOffset();

		_WorldZ = InventoryController.instance.ItemDragZPosition;
		
		_Item = InventoryController.instance.Inventory[InventorySlot];
		// Read before any translate, so StartVector holds the item's resting position.
		_StartPos = Item.transform.position;
		
		if(_MoveObject) {
			if(Item.UsesDragObject == true) {
				Item.renderer.enabled = false;
				Item.DragObject.renderer.enabled = true;
				Item.DragObject.transform.Translate(_Offset);
			} else {
				Item.renderer.enabled = true;
				Item.transform.Translate(_Offset);
			}
		}
	}

	public InventoryItem Item { get { return _Item; } }
	public Vector3 StartVector { get { return _StartPos; } }
	public int _InventorySlotIndex { get { return _InventorySlot; } }
	public HotSpotInvDrop LastHit { get { return _LastHit; } }

	public bool Movable { get { return _MoveObject; } }
	public void Update (Vector2 FingerPos, Vector2 Delta) {
		// A move with no delta keeps the previous LastHit and position.
		if(Delta.magnitude == 0) { return; }

		Vector3 FingerPosition = new Vector3(FingerPos.x, FingerPos.y); 
		if(Movable) {
			FingerPosition.x += _Offset.x;
			FingerPosition.y += _Offset.y;
			// _WorldZ becomes the camera distance given to ScreenToWorldPoint below; when not
			// movable, z stays 0.
			FingerPosition.z = _WorldZ;
		}
		
		Ray RayToWorld;
		RaycastHit HitInfo;
		
		HotSpotInvDrop LastInvHit = null;
		
		// Cameras are tried in order and the first hit carrying a HotSpotInvDrop wins; hits
		// without one do not stop the search.
		for (int i = 0; i < FGSystem.cameras.Length; ++i)
		{
			HitInfo = new RaycastHit();
			RayToWorld = FGSystem.cameras[i].ScreenPointToRay(FingerPosition);
			
			if (Physics.Raycast(RayToWorld, out HitInfo, 1000))
			{
				LastInvHit = HitInfo.collider.GetComponent<HotSpotInvDrop>();

				if(LastInvHit != null) { break; }
			}
		}
		
		// Overwritten on every moving update, so sliding off a target resets it to null.
		_LastHit = LastInvHit;
		
		FingerPosition = CameraControls.uiCamera.ScreenToWorldPoint(FingerPosition);

		if(_MoveObject) {
			if(Item.UsesDragObject == true) {
				FingerPosition.z = Item.DragObject.transform.position.z;
				Item.DragObject.transform.position = FingerPosition;
			} else {
				FingerPosition.z = Item.transform.position.z;
				Item.transform.position = FingerPosition;
			}
		}
	}
	public bool MouseUp() {
		bool bDidDrop = false;
		if(_LastHit != null) {
			// Returns false when the last update found no target.
			bDidDrop = _LastHit.OnDropInventoryItem(Item.Item);
		}
		return bDidDrop;
	}
}
