/*
 * Keeps the player's held items in a row of slots that scroll sideways, and moves items between
 * the scene and that row. Item templates come from a dictionary of InventoryItem children; each
 * held item is an Instantiate copy of a template, parented to the slot whose index matches its
 * position in Inventory. Start builds the table of slot positions before LoadInventory refills the
 * row from the save, and every later add, remove and scroll places slots through that table using
 * SlotIndex as the scroll offset. Taps and drags arrive as FGSystem events and go to a
 * DragFromInventory object held in InventoryDragger. The static PendingAdds counter rises while a
 * send-to-inventory coroutine runs and falls when it ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;

public class InventoryController : MonoBehaviour
{
 
    /// <summary>
    /// Signature of the OnAdd and OnRemove events; both receive the InventoryItem that was added or
    /// removed.
    /// </summary>
    public delegate void InventoryItemHandler(InventoryItem Item);
    public event InventoryItemHandler OnAdd;
    public event InventoryItemHandler OnRemove;
	//Static Current API
    public static InventoryController instance
    {
        // Returns the cached controller from DBGameGlobal, falling back to a scene search when the
        // cache is empty; Awake fills the cache and OnDestroy clears it, so the search only runs
        // before Awake or after the controller is gone.
        get
        {
            if (DBGameGlobal.inventoryController == null)
            {
                DBGameGlobal.inventoryController = FindObjectOfType(typeof(InventoryController)) as InventoryController;
            }
            return DBGameGlobal.inventoryController;
        }
    }
    #region Globals
    /// <summary>
    /// Item templates searched by FindInventoryItem; FillInventory replaces this array with the
    /// children of InventoryDictionaryParent when that parent is set.
    /// </summary>
    public InventoryItem[] InventoryDictionary;
    public GameObject InventoryDictionaryParent;
    public ShowHide InventoryContainer;
    public InventorySlot[] StartingInventorySlots;
    /// <summary>
    /// Fixed points beyond the left and right edges of the visible row; their counts are
    /// LeftSlotPadding and RightSlotPadding and they flank the visible slots in SlotVectors.
    /// </summary>
    public Transform[] LeftOffscreenSlotPositions, RightOffscreenSlotPositions;
    public AudioClip InventorySound, inventoryMissSound;
    public GameObject PrimaryOnTapParticle, SecondaryOnTapParticle, AttachedToSlotParticle, InventoryAcceptedParticle, ItemCountPrefab, ItemNamePrefab, MultiUseActivatePrefab;
    public ShowHide LeftArrow, RightArrow;
    public bool AutoShowHide;

    public bool InventoryMissAnimation;
    public Strings_t StringOnMiss;

	
	
    public Vector3 ItemNameOffset = new Vector3(50, -20, -5);
    /// <summary>
    /// Base drag offset; GetOffset scales it up on wider screens.
    /// </summary>
    public Vector2 DragOffset = Vector3.up * 50;
    public float ItemDragZPosition = 8;
    public float InventoryAnimationTime = 0.25f, InventoryAnimationDelay = 0.5f;    
    public GoEaseType InventorySlotEaseType = GoEaseType.SineOut;
    public float SlotScrollSpeed = 0.5f;
    /// <summary>
    /// Scale multiplier applied to a trigger while it pauses in AnimateTriggerDelay; 1 leaves its
    /// size unchanged.
    /// </summary>
    public float ScaleFactorOnStall = 1;
    #endregion Globals

    #region Hidden_Globals
    
    /// <summary>
    /// World and local positions of every left offscreen point, starting slot and right offscreen
    /// point, in that order, built once in Start.
    /// </summary>
    [HideInInspector]
    public Vector3[] SlotVectors, SlotLocalVectors;
    /// <summary>
    /// SlotIndex is how many slots the row is scrolled left, so slot SlotIndex sits in the first
    /// visible position; NumberOfSlots is the count of visible slots.
    /// </summary>
    [HideInInspector]
    public int SlotIndex, NumberOfSlots;
    [HideInInspector]
    public Transform SlotParent;

    /// <summary>
    /// Inactive-position clone of the first starting slot, used as the template for every slot
    /// CreateNewSlot adds.
    /// </summary>
    [HideInInspector]
    public GameObject InventorySlotPrefab;

    /// <summary>
    /// Held items in slot order: the item at index i is parented to InventorySlots[i].
    /// </summary>
    [HideInInspector]
    public List<InventoryItem> Inventory = new List<InventoryItem>();
    [HideInInspector]
    public List<InventorySlot> InventorySlots = new List<InventorySlot>();

    /// <summary>
    /// Current selection: a movable dragger for a drag in progress, or a non-movable one for a
    /// multi-use item picked by tap.
    /// </summary>
    private DragFromInventory InventoryDragger;
    
    public static int PendingAdds = 0;//Static number for Level to see if its ok to Transition since animations are pending.
    private int DebugAddInventoryIndex = 0;

    [HideInInspector]
    public bool VisibleInventory = true;
    private bool EnableScrolling = true;

    /// <summary>
    /// Time.time of the last tap that OnTap passed to the dragger; taps within 0.65 seconds of it
    /// are ignored.
    /// </summary>
    private float TimeSinceLastTap = 0;
	#endregion Hidden_Globals
	
	
    /// <summary>
    /// Includes slots added past the starting ones, so it can exceed NumberOfSlots.
    /// </summary>
    public int CurrentSlotCount
    {
        get
        {
            return InventorySlots.Count;
        }
    }
    public int LeftSlotPadding
    {
        get
        {
            return LeftOffscreenSlotPositions.Length;
        }
    }
    public int RightSlotPadding
    {
        get
        {
            return RightOffscreenSlotPositions.Length;
        }
    }

    //Static Current API
    public static InventoryItem SelectedItem
    {
        get
        {
            // Null when nothing is being dragged or selected.
            if (instance.InventoryDragger != null)
            {
                return instance.InventoryDragger.Item;
            }
            return null;
        }
    }

    #region Monobehavior
    void Awake()
    {
        // Registers this instance before any Start runs, so other objects reading instance in
        // their Start find it without a scene search.
        DBGameGlobal.inventoryController = this;
    }

    void Start()
    {
        // Must run before LoadInventory, which looks up saved ids in the dictionary.
        FillInventory();
        //Setup Inventory Slot Vectors
        var i = 0;
        // Total length is left padding plus visible slots plus right padding, e.g. 2 + 5 + 2 = 9
        // positions.
        SlotVectors = new Vector3[LeftOffscreenSlotPositions.Length + StartingInventorySlots.Length + RightOffscreenSlotPositions.Length];
        SlotLocalVectors = new Vector3[LeftOffscreenSlotPositions.Length + StartingInventorySlots.Length + RightOffscreenSlotPositions.Length];
        for (var l = 0; l < LeftOffscreenSlotPositions.Length; l++)
        {
            SlotVectors[i] = LeftOffscreenSlotPositions[l].position;
            SlotLocalVectors[i] = LeftOffscreenSlotPositions[l].localPosition;
            i++;
        }

        for (var s = 0; s < StartingInventorySlots.Length; s++)
        {
            SlotVectors[i] = StartingInventorySlots[s].transform.position;
            SlotLocalVectors[i] = StartingInventorySlots[s].transform.localPosition;
            i++;
        }

        for (var r = 0; r < RightOffscreenSlotPositions.Length; r++)
        {
            SlotVectors[i] = RightOffscreenSlotPositions[r].position;
            SlotLocalVectors[i] = RightOffscreenSlotPositions[r].localPosition;
            i++;
        }


        // The starting slots become the first entries of InventorySlots; later slots are appended
        // by CreateNewSlot.
        for (var s = 0; s < StartingInventorySlots.Length; s++)
        {
            InventorySlots.Add(StartingInventorySlots[s]);
        }


        SlotParent = InventorySlots[0].transform.parent;
        // The clone is placed far below the scene at y -20000 so the template never shows on
        // screen.
        InventorySlotPrefab = Instantiate(InventorySlots[0].gameObject, Vector3.down * 20000, Quaternion.identity) as GameObject;
        NumberOfSlots = StartingInventorySlots.Length;

        // The name label and multi-use marker are shared single objects, shown and reparented on
        // demand.
        ItemNamePrefab.SetActive(false);
        MultiUseActivatePrefab.SetActive(false);

        // Runs last because adding items needs SlotLocalVectors, NumberOfSlots and the slot list
        // set up above.
        LoadInventory();
    }
    void OnEnable()
    {
        // Subscriptions are paired with the removals in OnDisable so a disabled controller
        // receives no gestures.
        FGSystem.OnTapEvent += OnTap;
        FGSystem.OnDragEvent += OnDrag;
        FGSystem.OnDragEndEvent += OnDragEnd;
    }
    void OnDisable()
    {
        FGSystem.OnTapEvent -= OnTap;
        FGSystem.OnDragEvent -= OnDrag;
        FGSystem.OnDragEndEvent -= OnDragEnd;
    }

    void OnDestroy()
    {
        InventorySlots.Clear();
        InventorySlots = null;

        SlotVectors = null;

        // PendingAdds is static and outlives this object, so it is reset here for the next
        // controller.
        PendingAdds = 0;//Static number for Level to see if its ok to Transition since animations are pending.

        DBGameGlobal.inventoryController = null;
    }
    #endregion Monobehavior

    #region Dictionary

    //Fill InventoryDictionary
    void FillInventory()
    {
        // Without a parent the array keeps whatever was assigned in the inspector.
        if (InventoryDictionaryParent != null)
        {
            InventoryDictionary = InventoryDictionaryParent.GetComponentsInChildren<InventoryItem>();
        }
    }
    public void PlayPickupSound()
    {
        if (InventorySound != null)
        {
            GlobalAudioListener.sfxObject.PlayOneShot(InventorySound);
        }
    }

    //Inventory Dictionary Accessor.  Takes in an Inventory_Items_t ID.  You'll probably want to pass in the int.
    public InventoryItem FindInInventory(int id)
    {
        // Casts the int to the enum and searches the held items, not the dictionary.
        return this.FindInInventory((Inventory_Items_t)id);
    }

    //Inventory Dictionary Accessor.  Takes in an Inventory_Items_t ID.
    public InventoryItem FindInInventory(Inventory_Items_t id)
    {
        // Searches Inventory, the items the player holds; returns the first with the id, or null.
        foreach (InventoryItem item in Inventory)
        {
            if (item.Item == id)
            {
                return item;
            }
        }
        return null;
    }

    // A copy of a dictionary item, or null for an id the dictionary does not hold.
    InventoryItem CopyOfItem(InventoryItem item)
    {
        // Instantiate copies the template so changes to the held item's Count or NumberOfUses
        // leave the dictionary entry untouched.
        return (item != null) ? Instantiate(item) as InventoryItem : null;
    }

    public InventoryItem FindInventoryItem(int id)
    {
        // Casts the int to the enum and searches the dictionary templates.
        return this.FindInventoryItem((Inventory_Items_t)id);
    }

    //Inventory Dictionary Accessor.  Takes in an Inventory_Items_t ID.
    public InventoryItem FindInventoryItem(Inventory_Items_t id)
    {
        // Refills the dictionary from its parent when empty, covering calls made before Start has
        // run.
        if (InventoryDictionary.Length == 0){
			FillInventory();
		}

        foreach (InventoryItem item in InventoryDictionary)
        {
            if (item.Item == id)
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Reads the template's Count, not the held amount; an id missing from the dictionary gives 1.
    /// </summary>
    public int ItemCount(Inventory_Items_t id)
    {
        var item = FindInventoryItem(id);
        if (item != null){
            return item.Count;
        }else{
            return 1;//Default
        }
    }
    #endregion Dictionary

    #region Inventory
    public void LoadInventory()
    {
        int[] ItemIDs;
        int[] ItemCounts;
        int[] ItemNumberOfUses;
        // Three parallel arrays from the save: entry i holds the id, stack count and uses left of
        // one item.
        GameSave.ReadInventory(out ItemIDs, out ItemCounts, out ItemNumberOfUses);
        if (ItemIDs != null && ItemCounts != null)
        {
            for (var i = 0; i < ItemIDs.Length; i++)
            {

                // Ids with no dictionary template are logged and skipped, so one missing template
                // does not stop the rest loading.
                var ItemInstance = CopyOfItem(FindInventoryItem(ItemIDs[i]));
                if(ItemInstance != null){
                	ItemInstance.Count = ItemCounts[i];
                	ItemInstance.NumberOfUses = ItemNumberOfUses[i];
                	AddToInventory(ItemInstance.gameObject, ItemInstance.Item, ItemInstance.Count);
                	// Snaps the row so the newest slots are visible, e.g. 7 slots with 5 visible
                	// gives SlotIndex 2.
                	this.SlotIndex = this.InventorySlots.Count - this.NumberOfSlots;
                	MoveSlotsTo(SlotIndex);
                }else{
                	Debug.Log("Can't find item " + ItemIDs[i]);
                }
            }
        }

        // Marks the chapter's PrimaryScenePlayed flag the first time the inventory loads in that
        // chapter.
        if (GameSave.GetChapterInt("PrimaryScenePlayed", 0) == 0)
        {
            GameSave.SetChapterInt("PrimaryScenePlayed", 1);
        }
    }

    /// <summary>
    /// Adds each listed item with its template's Count; ids without a template are logged and
    /// skipped.
    /// </summary>
    public void AddInventoryItemsFromList(Inventory_Items_t[] ids)
    {
       	foreach(var id in ids){
       		var ItemInstance = CopyOfItem(this.FindInventoryItem(id));
			if(ItemInstance == null){
				Debug.Log("Can't find inventory item preset in scene " + id);
				continue;
			}
			if(ItemInstance.gameObject == null){
				Debug.Log("Can't add preset inventory item... be sure inventory csv has correct names " + id);
				continue;
			}
			AddToInventory(ItemInstance.gameObject, ItemInstance.Item, ItemInstance.Count);
       	}
    }
    
    #endregion Inventory

    //====================================================================================================================
    #region InventoryDrag
    //We wrote our own drag functions instead of OnGUIMouseDown OnGUIMouseMove OnGUIMouseUp so we could be sure the delta move was correctly added and to make sure no one else touched our sprite before us.
    //Trigger Drag Start
    void OnTap(TapGesture gesture)
    {
        // Only acts on a non-movable (multi-use) selection, and only when more than 0.65 seconds
        // have passed since the last accepted tap, so a double tap is not applied twice.
        if(InventoryDragger != null && !InventoryDragger.Movable && Time.time - TimeSinceLastTap > 0.65f){
            // Moves the selection to the tap point with a unit delta and releases it there,
            // applying the selected item where the player tapped.
            InventoryDragger.Update(gesture.Position, Vector2.one);
            InventoryDragger.MouseUp();
            
            TimeSinceLastTap = Time.time;
            
            // Clears the selection once the stack is used up; otherwise the item stays selected
            // for the next tap.
            if(InventoryDragger.Item.Count == 0){
                InventoryDragger = null;
            }
        }
    }
    void OnDrag(DragGesture gesture)
    {
        // Only a movable dragger follows the finger; a tap-selected multi-use item ignores drag
        // motion.
        if (InventoryDragger != null && InventoryDragger.Movable)
        {
            this.InventoryDragger.Update(gesture.Position, gesture.DeltaMove);
        }
    }
    void OnDragEnd(DragGesture gesture)
    {
        this.OnInventoryDraggerRelease();
    }
    //Trigger Drag End
    #endregion InventoryDrag

    void OnInventoryDraggerRelease()
    {
        if (InventoryDragger != null)
        {
            // A false result from MouseUp means the drop was not taken, so the item goes back to
            // its slot and the miss text is shown.
            if (!InventoryDragger.MouseUp())
            {
                var AnimateInInventory = true;

                //Check for Dupe
                var HandleMatchFound = FindInInventory(InventoryDragger.Item.Item);

                // When the item's id is found among the held items it returns to its slot without
                // the miss sound or animation, and the selection is kept.
                if (HandleMatchFound != null)
                {
                    AnimateInInventory = false;
                }

                //Floating Text
                UIHeadsUpText.instance.ShowText(StringDictionary.GetString(StringOnMiss, Actions_t.Look));
                
                SendItemBackToInventory(InventoryDragger.Item.gameObject, InventoryDragger._InventorySlotIndex, AnimateInInventory);

                if (AnimateInInventory)
                {
                    MultiUseDeactivate();
                    InventoryDragger = null;
                }
            }

            // A movable dragger is always cleared at the end of a release, and its name label
            // hidden.
            if (InventoryDragger != null && InventoryDragger.Movable)
            {
                InventoryDragger = null;
                ItemNamePrefab.SetActive(false);
            }
        }
    }
    
    void SendItemBackToInventory(GameObject ItemToReturn, int NewSlotIndex, bool AnimateToInventory)
	{
		StartCoroutine(SendItemBackToInventoryRoutine(ItemToReturn, NewSlotIndex, AnimateToInventory));
	}
	
    /// <summary>
    /// The miss sound and optional fail animation play only when AnimateToInventory is set; the
    /// rotation reset then lets the item sit square in its slot.
    /// </summary>
    IEnumerator SendItemBackToInventoryRoutine(GameObject ItemToReturn, int NewSlotIndex, bool AnimateToInventory)
	{
		if(AnimateToInventory){
			GlobalAudioListener.sfxObject.PlayOneShot(inventoryMissSound);
			if(InventoryMissAnimation){
				yield return StartCoroutine(ItemToReturn.GetComponent<InventoryItem>().DropFailAnimation());
			}
		}
		ItemToReturn.transform.localRotation = Quaternion.identity;
		// Passes no trigger and the item's own slot index, so a non-negative index takes the
		// BackToSlot path of SendItemToInventoryRoutine.
		StartCoroutine(SendItemToInventoryRoutine(ItemToReturn, null, NewSlotIndex));
	}

    public bool HasInventoryItem(Inventory_Items_t id)
    {
        return FindInInventory(id) != null;
    }
    
    public void AddToInventory(Inventory_Items_t id, int numberAdded)
    {
	    // Works on a fresh copy of the template, so the dictionary entry is never parented into a
	    // slot.
	    var ItemInstance = CopyOfItem(FindInventoryItem(id));
	    if (ItemInstance != null && ItemInstance.gameObject != null)
	    {
	        AddToInventory(ItemInstance.gameObject, id, numberAdded);
	    }
	}
	
    /// <summary>
    /// A new id takes the slot at index Inventory.Count, creating one if needed; a held id grows
    /// its stack by numberAdded and the incoming swatch is destroyed. Either way the change is
    /// saved and the arrows refreshed.
    /// </summary>
    public void AddToInventory(GameObject Swatch, Inventory_Items_t id, int numberAdded = 1)
    {
        var HandleThatAlreadyExists = FindInInventory(id);
        var SwatchItem = Swatch.GetComponent<InventoryItem>();
        if (HandleThatAlreadyExists != null)
        {
        	//Increase stack
        	HandleThatAlreadyExists.Count += numberAdded;
        	
        	//Destroy the new swatch.  It's a dupe!
            Destroy(SwatchItem.gameObject);
            
            //Trigger OnAdd Event
            if (OnAdd != null){
                // Destroy is deferred to the end of the frame, so the handlers still receive a
                // live swatch object even though it is not the held item.
                OnAdd(SwatchItem);
            }
        }else{
            var index = Inventory.Count;
            // Keeps the rule that Inventory[i] lives in InventorySlots[i]; a new slot is made only
            // when every existing slot is filled.
            var Slot = (index < InventorySlots.Count) ? InventorySlots[index] : CreateNewSlot();
            Swatch.transform.parent = Slot.transform;
            Swatch.transform.localPosition = -Vector3.forward;
            Swatch.gameObject.SetActive(true);
            // The collider is turned off so the held item no longer takes scene taps as a pickup.
            Swatch.collider.enabled = false;

            if (SwatchItem.attachedParticle != InventoryParticle.None)
            {
                CreateParticleSystem(SwatchItem.attachedParticle, Slot.transform.position - Vector3.forward * 2, Swatch);
            }

            // Overwrites any count on the swatch with the amount passed in.
            SwatchItem.Count = numberAdded;
            Inventory.Add(SwatchItem);
            
            //Trigger OnAdd Event
            if (OnAdd != null){
                OnAdd(SwatchItem);
            }

            CreateTextCounter(SwatchItem);
        }
        
        CurrentGameData.instance.NotifyInventoryChanged(id);//Force Save
        AdjustArrows();
    }

    public InventorySlot CreateNewSlot()
    {
        var scale = InventorySlotPrefab.transform.localScale;
        // New slots appear at the last right offscreen position and are scrolled into place later.
        var slotObject = Instantiate(InventorySlotPrefab, SlotVectors[SlotVectors.Length - 1], Quaternion.identity) as GameObject;
        var NewSlot = slotObject.GetComponent<InventorySlot>();
        NewSlot.transform.parent = SlotParent;
        NewSlot.transform.localScale = scale;
        // SlotID is the slot's index in InventorySlots, e.g. the sixth slot gets 5 and the name
        // InventorySlot5.
        NewSlot.SlotID = InventorySlots.Count;
        NewSlot.name = "InventorySlot" + NewSlot.SlotID;

        InventorySlots.Add(NewSlot);

        return NewSlot;
    }
    public void RemoveSlot(int SlotIndex)
    {
        // The shared name label and multi-use marker may be parented under this slot's item, so
        // they are detached first to survive the slot's destruction.
        ItemNamePrefab.transform.parent = null;
        ItemNamePrefab.SetActive(false);
        MultiUseActivatePrefab.transform.parent = null;
        MultiUseActivatePrefab.SetActive(false);
        Destroy(InventorySlots[SlotIndex].gameObject);
        InventorySlots.RemoveAt(SlotIndex);
        // Renumbers the remaining slots so each SlotID matches its index again after the removal.
        for(var i = 0; i < InventorySlots.Count; i++){
            InventorySlots[i].GetComponent<InventorySlot>().SlotID = i;
        }

        // Keeps at least NumberOfSlots slots so the visible row never shows a gap.
        if (this.InventorySlots.Count < this.NumberOfSlots)
        {
            CreateNewSlot();
        }
    }

	public void SendItemToInventory(GameObject Swatch, GameObject Trigger, int SlotPosition = -1){
		StartCoroutine(SendItemToInventoryRoutine(Swatch, Trigger, SlotPosition));
	}
	
	/// <summary>
	/// NewObject is an item not yet held, BackToSlot is a held item returning to its own slot,
	/// AddToCount is a new copy of an id already held.
	/// </summary>
	enum SendToInventoryStatus{
		NewObject,
		BackToSlot,
		AddToCount,
	}
	
    /// <summary>
    /// Increments PendingAdds on entry and decrements it at the end, so the count stays raised for
    /// the whole animation; the slot scroll, trigger animations and final placement run in sequence
    /// through the yields.
    /// </summary>
    public IEnumerator SendItemToInventoryRoutine(GameObject Swatch, GameObject Trigger, int SlotPosition)
    {
        //Trigger Global "Wait to Load Level" flag.
        PendingAdds++;
        // Opens the inventory so the animation into the slot can be seen.
        ShowInventory(false);
        InventoryItem item = Swatch.GetComponent<InventoryItem>();

		//Trigger always Animates... unless its a UIHelper from UseButton
        var Animate = true;
		if(Trigger != null){
			var TriggerScript = Trigger.GetComponent<ScreenToInventory>();
			if(TriggerScript != null){
				// A trigger without a ScreenToInventory component keeps Animate true; with one,
				// its Animate flag decides.
				Animate = TriggerScript.Animate;
			}
		}
		
		// A negative SlotPosition marks an item coming from the scene; a slot index marks a held
		// item returning to its slot.
		SendToInventoryStatus objectStatus = (SlotPosition < 0) ? SendToInventoryStatus.NewObject : SendToInventoryStatus.BackToSlot;
		if(objectStatus == SendToInventoryStatus.NewObject){
			//if the item to be sent to inventory isn't equal to zero and also exists in the inventory,
			//Then we will add it to the count of the inventory item and get rid of the trigger.
			var ExistingItem = this.FindInInventory(item.Item);
			if(ExistingItem != null){
				objectStatus = SendToInventoryStatus.AddToCount;
				// For a stack increase, SlotPosition becomes the existing item's index so the row
				// scrolls to that slot.
				SlotPosition = this.Inventory.IndexOf(ExistingItem);
			}
		}
		
		InventoryItem ItemInstance = null;
        if (objectStatus == SendToInventoryStatus.NewObject)
        {
        	if(Animate && Trigger != null){
				//Trigger Animation
				Trigger.transform.position = Swatch.transform.position;
				CreateParticleSystem(item.acceptParticle, Trigger.transform.position - Vector3.forward * 2, Trigger);
			}

			//Create a New Item and add to inventory
			AddToInventory(Swatch, item.Item, item.Count);

			//Get new instance of item to undo the AddToInventory animation and give us a reference to the new swatch instance.
			SlotPosition = this.Inventory.Count - 1;
			// The item just added is last in Inventory; it is hidden so the trigger can fly to the
			// slot before the item appears.
			ItemInstance = this.Inventory[SlotPosition];
			ItemInstance.gameObject.SetActive(false);
		
			//Change Appearance of Trigger object
			SwitchSprite(Trigger);
		
			// Without animation the item shows at once in the block after this one.
			if(Animate && ItemInstance != null){
				//Fade and shrink trigger
                if (Trigger != null) { yield return StartCoroutine(AnimateTriggerDelay(Trigger)); }
				//Slot Scrolls into View
				yield return StartCoroutine(ScrollSlotsToRoutine(SlotPosition, false));

				//Trigger flies to item
                if (Trigger != null && ItemInstance != null) { Trigger.transform.parent = ItemInstance.transform.parent; }
                if (Trigger != null) { yield return StartCoroutine(AnimateTriggerToInventory(Trigger)); }
			}
        }
        else if (objectStatus == SendToInventoryStatus.BackToSlot)
        {
            // The held item is reparented to its matching slot and eased back from wherever it was
            // dropped.
            ItemInstance = this.Inventory[SlotPosition];
            ItemInstance.transform.parent = InventorySlots[SlotPosition].transform;
			
			if(Animate){
            	yield return StartCoroutine(AnimateItemToInventory(ItemInstance, Vector3.forward * -2));
			}
        }
        else if (objectStatus == SendToInventoryStatus.AddToCount)
        {
            ItemInstance = this.Inventory[SlotPosition];
            // Adds one to the held stack and destroys the incoming swatch.
            AddToInventory(Swatch, ItemInstance.Item, 1);
            ItemInstance.transform.parent = InventorySlots[SlotPosition].transform;
            
            // Moves the trigger from the scene camera's view into the UI camera's space so it can
            // fly to the slot on screen.
            if (Trigger != null) { Trigger.transform.position = Utils.GetObjectToCameraPosition(Trigger.transform, CameraControls.main, CameraControls.uiCamera); }
			if(Animate){
				//Trigger Animation
				
				SwitchSprite(Trigger);
				yield return StartCoroutine(AnimateTriggerDelay(Trigger));
                if (Trigger != null && ItemInstance != null) { Trigger.transform.parent = ItemInstance.transform.parent; }

				
				// Started without waiting so the row scrolls while the trigger flies to the slot.
				StartCoroutine(ScrollSlotsToRoutine(SlotPosition, true));
                if (Trigger != null) { yield return StartCoroutine(AnimateTriggerToInventory(Trigger)); }
			}
        }

        // Every path that found an item ends with it shown and seated just in front of its slot.
        if (ItemInstance != null)
        {
			ItemInstance.transform.localPosition = -Vector3.forward;
			ItemInstance.gameObject.SetActive(true);
        }

        if (objectStatus == SendToInventoryStatus.NewObject && Swatch != null)
        {
            CreateParticleSystem(InventoryParticle.AcceptPrimary, Swatch.transform.position);
        }


        //Destroy Trigger Object.

        if (Trigger != null)
        {
			// The trigger fades over 0.25 seconds and is destroyed after 0.3, so the fade finishes
			// first; without animation it is hidden at once.
			if(Animate){
				Utils.FadeColor(Trigger, Color.clear, 0.25f);
			}else{
				Trigger.SetActive(false);
			}
            Destroy(Trigger.gameObject, 0.3f);
        }
        
        PendingAdds--;
        yield return null;
    }
    public IEnumerator AnimateTriggerDelay(GameObject Trigger)
    {
        // A zero or negative delay skips the pause entirely.
        if (InventoryAnimationDelay > 0 && Trigger != null)
        {
			Utils.FadeColor(Trigger, Color.white, InventoryAnimationDelay);
            // Fades the trigger to white and scales it by ScaleFactorOnStall over the delay,
            // waiting until the scale tween completes.
            yield return StartCoroutine(Go.to(Trigger.transform, InventoryAnimationDelay, new GoTweenConfig().scale(Trigger.transform.localScale * ScaleFactorOnStall, false).setEaseType(GoEaseType.CubicOut)).waitForCompletion());
        }
    }
    
    public IEnumerator AnimateTriggerToInventory(GameObject Trigger)
    {
        if (Trigger != null)
        {
        	// Resets the tint so the trigger shows at full colour while flying.
        	var BaseSprite = Trigger.GetComponent<tk2dBaseSprite>();
            if (BaseSprite != null)
            {
                BaseSprite.color = Color.white;
            }else if (Trigger.renderer != null && Trigger.renderer.material.HasProperty("_Color"))
            {
                Trigger.renderer.material.color = Utils.ShaderColor;
            }
            // The trigger has been reparented to the slot's transform by the caller, so tweening
            // its local position to just in front of the origin lands it on the slot, taking twice
            // InventoryAnimationTime.
            yield return StartCoroutine(Go.to(Trigger.transform, InventoryAnimationTime * 2f, new GoTweenConfig().localPosition(-Vector3.forward, false).setEaseType(GoEaseType.CubicInOut)).waitForCompletion());
        }
    }
    public IEnumerator AnimateItemToInventory(InventoryItem ItemInstance, Vector3 Position)
    {
        // Eases the item's LocalPosition property to just in front of its slot over
        // InventoryAnimationTime.
        yield return StartCoroutine(Go.to(ItemInstance, InventoryAnimationTime, new GoTweenConfig().vector3Prop("LocalPosition", -Vector3.forward, false).setEaseType(GoEaseType.CircOut)).waitForCompletion());
    }

    public void CreateTextCounter(InventoryItem ItemInstance)
    {

		// Creates the counter object only once per item; later calls just refresh it.
		if (ItemInstance.FoundNeededCounter == null && ItemCountPrefab != null)
        {
            ItemInstance.FoundNeededCounter = Instantiate(ItemCountPrefab) as GameObject;
            ItemInstance.FoundNeededCounter.transform.parent = ItemInstance.transform;
            ItemInstance.FoundNeededCounter.transform.localPosition = -Vector3.forward * 2;
        }
        ItemInstance.CounterUpdate();
    }

    void SwitchSprite(GameObject Trigger)
    {
        if (Trigger != null)
        {
            var sprite = Trigger.GetComponent<tk2dSprite>();
            if(sprite != null){
                // A sprite whose name ends in "/0" is switched to the matching "/1" sprite, but
                // only when that lookup gives an id above zero.
                var spriteDefName = sprite.GetCurrentSpriteDef().name;
                if (spriteDefName.EndsWith("/0"))
                {
                    var newSpriteId = sprite.Collection.GetSpriteIdByName(spriteDefName.Replace("/0", "/1"));

                    if (newSpriteId > 0)
                    {
                        sprite.spriteId = newSpriteId;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Maps the particle type to its prefab; None, an unmapped type or an unset prefab creates
    /// nothing.
    /// </summary>
    public void CreateParticleSystem(InventoryParticle particle, Vector3 pos, GameObject parent = null)
    {
        if (particle == InventoryParticle.None)
        {
            return;
        }

        GameObject ParticlePrefab = null;

        if (particle == InventoryParticle.OnClickPrimary)
        {
            ParticlePrefab = PrimaryOnTapParticle;
        }
        else if (particle == InventoryParticle.OnClickSecondary)
        {
            ParticlePrefab = SecondaryOnTapParticle;
        }
        else if (particle == InventoryParticle.AttachedPrimary)
        {
            ParticlePrefab = AttachedToSlotParticle;
        }
        else if (particle == InventoryParticle.AcceptPrimary)
        {
            ParticlePrefab = InventoryAcceptedParticle;
        }

        if (ParticlePrefab == null)
        {
            return;
        }

        var ParticleInstance = Instantiate(ParticlePrefab, pos, ParticlePrefab.transform.rotation) as GameObject;
        if (parent != null)
        {
            ParticleInstance.transform.parent = parent.transform;
        }
        // Non-looping effects are destroyed after one cycle; looping ones stay until their parent
        // goes.
        if (!ParticleInstance.particleSystem.loop)
        {
            Destroy(ParticleInstance, ParticleInstance.particleSystem.duration);
        }
    }
    
    public void MoveSlotsTo(int DesiredSlot)
    {
        // Negative targets snap to the first slot.
        if (DesiredSlot < 0)
        {
            DesiredSlot = 0;
        }
        if (DesiredSlot > this.InventorySlots.Count - this.NumberOfSlots)
        {
            DesiredSlot = DesiredSlot - this.NumberOfSlots;
        }

        //Find newSlotIndex
        if (0 <= DesiredSlot && DesiredSlot < SlotLocalVectors.Length)
        {
            // Snaps every slot without animation, killing running scroll tweens (id 1001) first so
            // none moves a slot afterwards.
            for (var i = 0; i < this.InventorySlots.Count; i++)
            {
                Utils.KillAllTweensWithID(1001, this.InventorySlots[i]);
                this.InventorySlots[i].transform.localPosition = GetSampleSlotPosition(DesiredSlot, i);
            }
        }
        this.SlotIndex = DesiredSlot;
        AdjustArrows();
    }
    public void ScrollSlotsTo(int DesiredSlot)
    {
        StartCoroutine(ScrollSlotsToRoutine(DesiredSlot));
    }
    /// <summary>
    /// Clamps the target to the range from 0 to slot count minus visible count, then moves one slot
    /// per step, each step taking SlotScrollSpeed divided by the step count, e.g. 0.5 seconds from
    /// 0 to 4 gives four 0.125-second steps.
    /// </summary>
    public IEnumerator ScrollSlotsToRoutine(int DesiredSlot, bool MoveSlotsToIndex = true)
    {/*Scans through an array of points off the screen and on the screen to show an effect of the inventory icons scrolling forever.
        DesiredSlot is the index of the current inventory item you want to scroll up to(leftmost) */
        DesiredSlot = Mathf.Clamp(DesiredSlot, 0, Mathf.Max(0, InventorySlots.Count - this.NumberOfSlots));
        if (DesiredSlot >= SlotLocalVectors.Length)
        {
            yield return StartCoroutine(MoveSlotsToSlotIndex());
        }

        var Delta = DesiredSlot - SlotIndex;
        var Iterations = Mathf.Abs(DesiredSlot - SlotIndex);
        var IncAmount = (Delta > 0) ? 1 : -1;
        for (var i = 0; i < Iterations; i++)
        {
            // Steps SlotIndex one at a time toward the target so each slot passes through the
            // in-between positions.
            if (SlotIndex == DesiredSlot || (SlotIndex > DesiredSlot && IncAmount < 0) || (SlotIndex < DesiredSlot && IncAmount > 0))
            {
                SlotIndex += IncAmount;
                yield return StartCoroutine(MoveSlotsToSlotIndex(SlotScrollSpeed / Iterations));
            }
        }

        //Move then End
        if (MoveSlotsToIndex)
        {
            yield return StartCoroutine(MoveSlotsToSlotIndex());
        }
    }
    

    //Scrolls Slot[index] objects along the SlotVectors array (SlotIndex is the offset of that array)
    //
    //Scroll Speed is 0 on intital snap, otherwise its assigned to the Animation's time it takes to scroll to the new position.
    public IEnumerator MoveSlotsToSlotIndex(float ScrollSpeed = 0)
    {
        // Zero stands for the default speed SlotScrollSpeed.
        if (ScrollSpeed == 0)
        {
            ScrollSpeed = SlotScrollSpeed;
        }
        for (var slotID = 0; slotID < this.InventorySlots.Count; slotID++)
        {
        	// Running scroll tweens on the slot are killed before a new one starts so two tweens
        	// never fight over its position.
        	Utils.KillAllTweensWithID(1001, this.InventorySlots[slotID]);
            Go.to(this.InventorySlots[slotID], ScrollSpeed, new GoTweenConfig().vector3Prop("localPosition", GetSampleSlotPosition(SlotIndex, slotID), false).setId(1001).setEaseType(InventorySlotEaseType));
        }
        // Waits for the tween length before refreshing the arrows so they match the settled row.
        yield return new WaitForSeconds(ScrollSpeed);
        AdjustArrows();
    }

    /// <summary>
    /// Maps slot SampleSlotID to a position in SlotLocalVectors, shifted by the scroll offset. With
    /// padding 2, 5 visible and padding 2 there are 9 positions; at SampleSlotIndex 3, slot 3 maps
    /// to 3 - 3 + 2 = 2, the first visible spot, slot 1 to 0, far left, and slot 10 to 9, clamped
    /// to 8.
    /// </summary>
    Vector3 GetSampleSlotPosition(int SampleSlotIndex, int SampleSlotID)
    {//Private function that gets used by ScrollSlots
        //Scrolling Left will produce a negative value.
        SampleSlotID -= SampleSlotIndex;
        SampleSlotID += this.LeftSlotPadding;
        //for each SlotIndex to keep it within bounds of the the local vectors array.
        SampleSlotID = Mathf.Clamp(SampleSlotID, 0, this.LeftSlotPadding + this.NumberOfSlots + this.RightSlotPadding - 1);

        return SlotLocalVectors[SampleSlotID];
    }
    public void ScrollLeft()
    {
        if (EnableScrolling)
        {
            // Opens the inventory before scrolling.
            ShowInventory(true);
            ScrollSlotsTo(SlotIndex - 1);
            // Blocks further scroll requests until RenableScrolling runs after one
            // SlotScrollSpeed.
            EnableScrolling = false;
            Invoke("RenableScrolling", SlotScrollSpeed);
        }
    }
    public void ScrollRight()
    {
        if (EnableScrolling)
        {
            ShowInventory(true);
            ScrollSlotsTo(SlotIndex + 1);
            EnableScrolling = false;
            Invoke("RenableScrolling", SlotScrollSpeed);
        }
    }
    void RenableScrolling()
    {
        EnableScrolling = true;
    }
    /// <summary>
    /// Does nothing unless both arrows are set.
    /// </summary>
    public void AdjustArrows()
    {
        if (this.LeftArrow != null && this.RightArrow != null)
        {
            if (this.SlotIndex <= 0)
            {
                this.LeftArrow.Hide(false, true);
            }
            else
            {
                this.LeftArrow.Show(false, true);
            }

            // With 5 visible slots, 7 items and SlotIndex 2, 2 + 5 >= 7 hides the right arrow
            // because the last item is already visible.
            if (this.SlotIndex + this.NumberOfSlots >= this.Inventory.Count)
            {
                this.RightArrow.Hide(false, true);
            }
            else
            {
                this.RightArrow.Show(false, true);
            }
        }
    }
    public void DragFromInventory(int InventoryIndex)
    {
        //if a previous item is selected cancel it.
        if (InventoryDragger != null && !InventoryDragger.Movable)
        {
            MultiUseDeactivate();
            InventoryDragger = null;
        }

        // A drag starts only for an index that holds an item and when no drag is already in
        // progress.
        if (InventoryDragger == null && InventoryIndex < this.Inventory.Count)
        {
            InventoryDragger = new DragFromInventory(InventoryIndex, true);

            //Show Text
            ItemNamePrefab.SetActive(true);
            // The shared name label is parented to the item so it follows it during the drag.
            ItemNamePrefab.transform.parent = Inventory[InventoryIndex].transform;
            ItemNamePrefab.transform.position = Inventory[InventoryIndex].transform.position + ItemNameOffset;
            ItemNamePrefab.transform.rotation = Quaternion.identity;
            ItemNamePrefab.GetComponent<tk2dTextMesh>().text = Inventory[InventoryIndex].Name;
            ItemNamePrefab.GetComponent<tk2dTextMesh>().Commit();
        }
    }
    public void MultiUseActivate(int InventoryIndex)
    {
        bool IsIndexOfCurrent = false;

        //if a previous item is selected cancel it.
        if (InventoryDragger != null && !InventoryDragger.Movable)
        {
            MultiUseDeactivate();
            
            // Tapping the already selected item only deselects it.
            IsIndexOfCurrent = (Inventory[InventoryIndex] == InventoryDragger.Item);
            InventoryDragger = null;
        }
        
        if (!IsIndexOfCurrent && InventoryDragger == null && InventoryIndex < this.Inventory.Count)
        {
            // Only items with more than one in the stack or more than one use left can be selected
            // this way.
            if(this.Inventory[InventoryIndex].Count > 1 || this.Inventory[InventoryIndex].NumberOfUses > 1){
                InventoryDragger = new DragFromInventory(InventoryIndex, false);
                MultiUseActivatePrefab.SetActive(true);
                MultiUseActivatePrefab.transform.parent = Inventory[InventoryIndex].transform;
                MultiUseActivatePrefab.transform.localPosition = Vector3.forward;
                MultiUseActivatePrefab.transform.rotation = Quaternion.identity;
			}
        }
    }
    public void MultiUseDeactivate()
    {
        MultiUseActivatePrefab.SetActive(false);
        MultiUseActivatePrefab.transform.parent = null;
    }
    /// <summary>
    /// Returns a point just in front of the slot, or the origin for an index outside the slot list.
    /// </summary>
    private Vector3 GetSlotPosition(int NewSlotIndex)
    {
        if (0 <= NewSlotIndex && NewSlotIndex < InventorySlots.Count)
        {
            return InventorySlots[NewSlotIndex].transform.position - Vector3.forward;
        }
        return Vector3.zero;
    }
    
    //Remove a Scene Item from asset from scene... based off Inventory
	public void RemoveSceneItem(Inventory_Items_t id)
    {
       	// Finds every ScreenToInventory under the level with the given id, lets it clean up
       	// through KillSceneItem, then destroys its object.
       	var InventoryItems = Level.instance.GetComponentsInChildren<ScreenToInventory>();
        foreach (ScreenToInventory Item in InventoryItems)
        {
            if (Item.Inventory == id)
            {
                Item.KillSceneItem();
                
            	Destroy(Item.gameObject);
            }
		}
    }
    
    /// <summary>
    /// Only the first held item with the id is changed. A remaining count keeps the item and saves;
    /// a count of zero or less fades it out and starts the removal coroutine.
    /// </summary>
    public void RemoveFromInventory(Inventory_Items_t id, int numToRemove = 1, bool animate = true)
    {
       	var i = 0;
        foreach (InventoryItem item in this.Inventory)
        {
            if (item.Item == id)
            {
            	item.Count -= numToRemove;
            	if(item.Count > 0){
                    item.transform.localPosition = -Vector3.forward;
                    CurrentGameData.instance.NotifyInventoryChanged(item.Item);//Force Save
		        }else{
		        	Utils.FadeColor(item.gameObject, Color.clear, 1);
		        	StartCoroutine(RemoveFromInventoryRoutine(id, animate));
		        }
		        break;
		    }
		    i++;
		}
	}
	
    /// <summary>
    /// Takes the item out of Inventory and saves, then removes the slot at the same index so
    /// Inventory and InventorySlots stay aligned. With animate set the item is moved far off to the
    /// right and the row scrolls back one slot, not below zero.
    /// </summary>
    public IEnumerator RemoveFromInventoryRoutine(Inventory_Items_t id, bool animate = true)
    {
        var item = this.FindInInventory(id);
       	var InventoryIndex = this.Inventory.IndexOf(item);
        this.Inventory.Remove(item);
        CurrentGameData.instance.NotifyInventoryChanged(item.Item);//Force Save
        
        if (animate){
            item.transform.position = Vector3.right * 4000;
        }
        RemoveSlot(InventoryIndex);

        //Trigger OnRemove Event
        if (OnRemove != null){
            OnRemove(item);
        }
        
        if (animate){
            SlotIndex = Mathf.Clamp(SlotIndex - 1, 0, SlotIndex - 1);
            ScrollSlotsTo(SlotIndex);
        }
        
        yield break;
    }

    /// <summary>
    /// Reparents the item to the new slot while keeping its local offset, so it sits in the same
    /// relative spot; a null item changes nothing.
    /// </summary>
    public void ChangeSlot(InventoryItem item, InventorySlot NewSlot)
    {
        var pos = Vector3.zero;
        if (item != null)
        {
            pos = item.transform.localPosition;
            item.transform.parent = NewSlot.transform;
            item.transform.localPosition = pos;
        }
    }

		/// <summary>
		/// Widths above 1600 use six times DragOffset and above 800 three times, e.g. a 50-unit
		/// offset becomes 300 at 1920 wide.
		/// </summary>
		public Vector2 GetOffset(){
		var DragOffsetMod = DragOffset;
		if(Screen.width > 1600){
			DragOffsetMod *= 6;
		}else if(Screen.width > 800){
			DragOffsetMod *= 3;
		}
		return DragOffsetMod;
	}
    
    
	/// <summary>
	/// Static shortcut that does nothing when no controller exists.
	/// </summary>
	public static void Show(){
		if(instance != null){
			instance.ShowInventory();
		}
	}

	public void ShowInventory(bool force = false){
        // Toggles only from hidden, so calling it while already shown does nothing.
        if (!VisibleInventory)
        {
			ShowHideInventory();
        }
    }

	public static void Hide(){
		if(instance != null){
			instance.HideInventory();
		}
	}
	
	public void HideInventory(bool force = false){
        // Toggles only from shown, so calling it while already hidden does nothing.
        if (VisibleInventory)
        {
			ShowHideInventory();
        }
    }
    
    //Manual card move
    public void ShowHideInventory(){
    	// Kills any running tween on the container first so the new show or hide is not
    	// overridden.
    	Go.killAllTweensWithTarget(InventoryContainer.transform);
    	VisibleInventory = !VisibleInventory;
		if(VisibleInventory){
			InventoryContainer.Show(true, true);
		}else{
			InventoryContainer.Hide(true, true);
		}
    }
    
    
    
    //Control Functions
    public void LoadTitleScreen()
    {
        Application.LoadLevel("Main_Menu");
    }
}
