/*
 * Represents an inventory item with a use count and a stack count, shown on an optional counter
 * text, plus hit tests for dropping it onto hotspots or other inventory slots. Setting Count can
 * roll a spent stack over into the next use, then refreshes the counter text and its visibility.
 * Hit tests prefer a hotspot that wants this item; otherwise they fall back to the overlapping one
 * with the lowest z.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InventoryItem : MonoBehaviour
{
	public int _numberOfUses = 1;
	public int _count = 1;
	public InventoryParticle acceptParticle = InventoryParticle.AcceptPrimary;
	public string AppendToCount = string.Empty;
	public int MinToShowCount = 2;

	public Inventory_Items_t Item;
	public Inventory_Items_t WantsItem;
	public Inventory_Items_t ResultItem;
	public Strings_t String;
	public GameObject DragObject;
	public InventoryParticle attachedParticle;

	public bool ShowCount;

	[HideInInspector]
	public GameObject FoundNeededCounter;

	[HideInInspector]
	public string Name;
	private tk2dTextMesh textMesh;

	public bool UsesDragObject
	{
		get
		{
			return DragObject != null;
		}
	}

	public Vector3 localPosition
	{
		get
		{
			return this.transform.localPosition;
		}
		set
		{
			this.transform.localPosition = value;
		}
	}

	/// <summary>
	/// Exposes euler angles as a Vector3 property named localRotation, which DropFailAnimation
	/// tweens by that name.
	/// </summary>
	public Vector3 localRotation
	{
		get
		{
			return this.transform.localEulerAngles;
		}
		set
		{
			this.transform.localEulerAngles = value;
		}
	}

	public int Count
	{
		get
		{
			return _count;
		}
			
		set
		{
			Debug.Log("Count Change" + value);
			_count =  value;
			// Rollover must run before the counter refresh so the text shows the adjusted count.
			NumberOfUsesUpdate();
			Debug.Log("Pre Counter Update" + _count);
			CounterUpdate();
		}
	}

	public void CounterUpdate(){
		// The text mesh is cached from the counter object when one is found; otherwise the last
		// cached mesh, if any, is reused.
		if (FoundNeededCounter != null && FoundNeededCounter.GetComponentInChildren<tk2dTextMesh>() != null)
		{
			textMesh = FoundNeededCounter.GetComponentInChildren<tk2dTextMesh>();
		}
		Debug.Log(textMesh);
		if (textMesh != null){
			textMesh.text = _count.ToString() + AppendToCount;
			Debug.Log("CounterUpdate" + _count);
			textMesh.Commit();
			foreach (Renderer renderer in ((FoundNeededCounter != null) ? FoundNeededCounter : textMesh.gameObject).GetComponentsInChildren<Renderer>())
			{
				// The count is hidden unless counting is on and the count reaches MinToShowCount,
				// so with the default of 2 a single item shows no number.
				renderer.enabled = ShowCount && _count >= MinToShowCount;
			}
		}	
	}	
	public int NumberOfUses
	{
		get
		{
			return _numberOfUses;
		}

		set
		{
			_numberOfUses =  value;
		}
	}

	public void NumberOfUsesUpdate(){
		// When a stack empties and further uses remain, one use is consumed and the count refills
		// to 1. For example, 3 uses at count 0 become 2 uses at count 1. On the last use the count
		// stays at 0.
		if (_count == 0 && _numberOfUses >1 ){
			_numberOfUses--;
			_count =1;
		}	
	}	


	public Vector3 LocalPosition
	{
		get
		{
			return this.transform.localPosition;
		}
			
		set
		{
			this.transform.localPosition = value;
		}
	}

	public InventorySlot GetSlot()
	{
		int index = InventoryController.instance.Inventory.IndexOf(this);
		return InventoryController.instance.InventorySlots[index];
	}

	void Start()
	{
		Name = StringDictionary.GetItemName(Item);	
		// A non-empty suffix forces the counter on.
		if (AppendToCount != string.Empty){
			ShowCount = true;
		}

	}

	public HotSpotInvDrop HitTest( ref Vector3 pos, List<HotSpotInvDrop> HotSpots)
	{
		HotSpotInvDrop result = null;
		
		foreach(HotSpotInvDrop hotSpot in HotSpots)
		{
			Debug.Log(hotSpot);
			Debug.Log(pos);
			if (hotSpot == null || hotSpot.gameObject == null) {
				continue;
			}
			
			if (Utils.BoxCollide(hotSpot.gameObject, ref pos)) 
			{
				if (hotSpot.HitTestWantsInventory(Item))
				{
					return hotSpot;
				}
				else
				{
					// Among overlapping hotspots that don't want this item, the one with the
					// lowest world z is kept as a fallback.
					if (result == null || result.transform.position.z > hotSpot.transform.position.z)
					{
						result = hotSpot;
						continue;
					}
				}
			}
		}
		return result;
	}

	public HotSpotInvDrop HitTest( ref Vector3[] posArray, List<HotSpotInvDrop> HotSpots)
	{
		HotSpotInvDrop result = null;
		
		foreach(HotSpotInvDrop hotSpot in HotSpots)
		{
			if (hotSpot == null || hotSpot.gameObject == null) {
				continue;
			}
			
			// Any listed point inside a hotspot counts as a hit, and a hotspot that wants the item
			// is returned at once.
			for (int i = 0; i < posArray.Length; i++) {
				if (Utils.BoxCollide(hotSpot.gameObject, ref posArray [i])) {
					if (hotSpot.HitTestWantsInventory (Item)) {
						return hotSpot;
					} else {
						if (result == null || result.transform.position.z > hotSpot.transform.position.z) {
							result = hotSpot;
							continue;
						}
					}
				}			
			}
		}
		return result;
	}
	

	public InventoryItem HitTestInv( ref Vector3 pos)
	{
		for(int i = 0; i < InventoryController.instance.Inventory.Count; ++i)
		{
			// Assumes slots are indexed in step with the inventory list; empty entries are
			// skipped.
			if (Utils.BoxCollide(InventoryController.instance.InventorySlots[i].gameObject, ref pos) && InventoryController.instance.Inventory[i] != null) 
			{
				return InventoryController.instance.Inventory[i];
			}
		}
		return null;
	}

	public bool WantsInventory(Inventory_Items_t invID)
	{
		return (this.WantsItem == invID);
	}

	public IEnumerator DropFailAnimation()
	{
		List<Vector3> eulers = new List<Vector3>();
		// The z rotation path runs 30, -60, 60, -60, 60, -30, eased sine-out over 0.9 seconds.
		eulers.Add(Vector3.forward * 30);
		for(int i = 0; i < 2; ++i)
		{
			eulers.Add(-Vector3.forward * 60);
			eulers.Add(Vector3.forward * 60);
		}
		eulers.Add(-Vector3.forward * 30);
		
		yield return StartCoroutine
			(
				Go.to(this, 0.9f, 
				      new GoTweenConfig()
				      .vector3PathProp("localRotation", new GoSpline(eulers, true), true)
				      .setEaseType(GoEaseType.SineOut)
				      )
				.waitForCompletion()
				);
	}
}
