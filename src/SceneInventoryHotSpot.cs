/*
 * A scene slot that holds one inventory item as a spawned copy (Swatch), which the player can drag
 * out or tap back into the inventory. The item id is saved as a chapter int under objGUID, with 0
 * for empty, and Start reloads it along with a saved Disabled flag. LoadInvItem builds the Swatch
 * with a Dragger that calls OnDraggerDrop or OnDraggerMissDrop here. InitialClickAction starts
 * drags or tap-backs according to siType, and bDragging blocks a second drag until a Dragger
 * callback clears it.
 */
using System;
using UnityEngine;
 
public class SceneInventoryHotSpot : HotSpotInvDrop {
   public const int INV_OFFSET = 1000;
   /// <summary>
   /// Dragger drags on any event and TapBackToInventory returns the item on a click.
   /// TapBackAndDragger does both but needs a run of quick drag events first, and None leaves input
   /// to HotSpot.
   /// </summary>
   public enum TYPE
   {
		None = 0,
        Dragger = 1,
		TapBackToInventory = 2,
		TapBackAndDragger = 3
	}
	
	public TYPE siType = TYPE.Dragger; // New don't reset
	public string objGUID = System.Guid.NewGuid().ToString(); // New don't reset even if the developer changes it
	public ScreenInventoryProxy[] Displays;
    public GameObject Swatch;
    public GameObject SwatchDisplayObject;
    public Inventory_Items_t CurrentItem = Inventory_Items_t.NONE;
    int nDragEvents = 0;
	float lastDragTime = 0.0f;
	bool bDragging = false;
	public bool Disabled = false;
	public bool bOffsetHide = false;

	void Start(){
        Initialize();
	}

    protected void Initialize() {
        //load inventory
        int savedItem = GameSave.GetChapterInt(objGUID, 0);
        // Ids are stored as ints, so 0 means nothing was held; any other value rebuilds the
        // Swatch.
        if (savedItem != 0)
            LoadInvItem((Inventory_Items_t)savedItem);

        // The inspector Disabled value is the default until Disable saves 1 for the chapter.
        int disabled = GameSave.GetChapterInt(objGUID + "disabled", Disabled ? 1 : 0);
        if (disabled != 0)
            Disabled = true;
        else
            Disabled = false;
    }
	
	public void Disable()
	{
       	Disabled = true;
      	GameSave.SetChapterInt(objGUID + "disabled", 1);			
	}
	
    public bool ShowingInventory {
		// False while dragging, so the slot counts as empty while its item is in hand.
		get { return CurrentItem != Inventory_Items_t.NONE && !bDragging; }
    }

    public GameObject DisplayObject
    {
         get { return SwatchDisplayObject; }   
    }
 
    public Inventory_Items_t CurrentInventory {
		get { return CurrentItem; }
    }

    public virtual void MouseForwarding(FGEvent message) {
        InitialClickAction(message);
    }

    public override bool InitialClickAction(FGEvent message) {
		// A None or Disabled slot, or a touch that Utils.GoodTouch rejects, skips all slot
		// handling.
		if (siType == TYPE.None || Disabled )
		{
			return base.InitialClickAction(message);
		}

        if (!Utils.GoodTouch(message)) {
            return base.InitialClickAction(message);
        }
 
        if (Swatch != null) {
			bool bUseDragger = false;
			bool bTapBack = false;
			// Counts drag events that come less than 0.25 s apart; a click or a slower drag resets
			// the count to 0. Example: quick drags give 0, 1, 2, 3, so TapBackAndDragger starts
			// dragging on the fourth (count 3 > 2).
			if (message.type == FGEvent.Type.OnDrag && lastDragTime + 0.25f > Time.time)
			{
				++nDragEvents;			
			}
			else
			{
				nDragEvents = 0;	
			}
			
			if (siType == TYPE.Dragger)
                bUseDragger = true;
			else if (siType == TYPE.TapBackToInventory && message.type == FGEvent.Type.OnClick)
				bTapBack = true;
			else if (siType == TYPE.TapBackAndDragger && message.type == FGEvent.Type.OnDrag && nDragEvents > 2)
                bUseDragger = true;
			else if (siType == TYPE.TapBackAndDragger && message.type == FGEvent.Type.OnClick)
                bTapBack = true;

            if (message.type == FGEvent.Type.OnDrag)
            {
				lastDragTime = Time.time;
            }
            
            if (bUseDragger) {
                Dragger d = Swatch.GetComponent<Dragger>();
                // A drag under way is not restarted; bDragging stays set until the Dragger reports
                // a drop or a miss.
                if (d != null && !bDragging)
				{
					bDragging = true;
					ShowObject(Swatch); 
                    d.StartDrag();
				}
            }
			else if(bTapBack && Swatch != null && !bDragging)
			{
				PutBackToInventory();
                GameSave.SetChapterInt(objGUID, 0);
                Swatch = null;
			}
        }
 
        // Always returns the base result, so HotSpot.OnInput goes on to its conditions and
        // actions.
        return base.InitialClickAction(message);
   }
	
	public override bool OnDropInventoryItem(Inventory_Items_t item){
		var prec = FindValidInventoryItem(item);
        if	(prec.validInventory != null) {
			// Any item already held goes back to the inventory before LoadInvItem loads and saves
			// the new one. One unit of the dropped item is then removed from the inventory.
			PutBackToInventory();
			LoadInvItem(item);
			if(prec.validInventory.InvDropAction != null){
				prec.validInventory.InvDropAction.RunAction(gameObject);
			}
            InventoryController.instance.RemoveFromInventory(item,1,true);
			return true;
	   	}
	 	else
        {
            Debug.Log("Death by 1000 swords");
            return false;
        }
    }
    protected virtual void AfterLoadInvItem() { }
    protected virtual void AfterClearInvItem() { }

    public void HideObject( GameObject go)
    {
		// Moving the object up by INV_OFFSET hides it, and bOffsetHide records this so ShowObject
		// can undo it.
		Vector3 newPos = go.transform.position;
		newPos.y+=INV_OFFSET;
  		go.transform.position = newPos;

		bOffsetHide = true;
	}
 
	public void ShowObject( GameObject go)
    {
        Vector3 newpos = go.transform.position;
		if(bOffsetHide)
		{
			newpos.y-=INV_OFFSET;
		}
		bOffsetHide = false;
		go.renderer.enabled = true;
 		go.renderer.material.color = new Color(0.5f,0.5f,0.5f,1.0f);
        go.transform.position = newpos; 
    }

    public void LoadInvItem(Inventory_Items_t id) {
        // Saved before any check, so the id is kept even when no Swatch can be built because the
        // controller or prefab is missing.
        GameSave.SetChapterInt(objGUID, (int)id);
        if(InventoryController.instance == null){
            return;
        }
        if(InventoryController.instance.FindInventoryItem(id) == null)
        {
            return;
        }

       var item = Instantiate(InventoryController.instance.FindInventoryItem(id)) as InventoryItem;
        Swatch = item.gameObject;
        bOffsetHide = false;
       // The Dragger reports a drop or a miss by method name to this slot's GameObject.
       var dragger = Swatch.AddComponent<Dragger>();
       	dragger.FindScreenInvObjects = true;
       dragger.MethodName = "OnDraggerDrop";
		dragger.MissDropMethod = "OnDraggerMissDrop";
		dragger.NotifyObj = gameObject;
		GameObject displayObj = null;
		
        if(Displays != null)
		{
			foreach(var disp in Displays){
				if(disp.Inventory == id)
				{
					displayObj = disp.SceneGameObject;
				}
			}
		}

        Vector3 newpos = transform.position - Vector3.forward;
		Swatch.transform.position = newpos;
        Swatch.transform.parent = transform;      
        // With a display object, the display stands in for the Swatch, which is hidden by offset
        // but kept for dragging.
        if(displayObj != null)
		{
		    SwatchDisplayObject = Instantiate(displayObj) as GameObject;
		    SwatchDisplayObject.transform.position = newpos;
            SwatchDisplayObject.transform.parent = transform;      
            HideObject(Swatch);
        }
		else
            ShowObject(Swatch);
 
        CurrentItem = id;
        AfterLoadInvItem();
    }
   
    void PutBackToInventory() {
        if(Swatch != null) {
			var invItem = Swatch.GetComponent<InventoryItem>();
			if(invItem != null) {
				// A fresh copy from the prefab starts at the slot while the Swatch moves 2000
				// units along negative x, and both go to SendItemToInventory.
				var newItem = Instantiate(InventoryController.instance.FindInventoryItem((int)invItem.Item)) as InventoryItem;
				newItem.transform.position = transform.position;
				Swatch.transform.position = transform.position - Vector3.right*2000;
  
                if (newItem != null)
					InventoryController.instance.SendItemToInventory(Swatch,newItem.gameObject);
				
                if (SwatchDisplayObject != null)
                    DestroyObject(SwatchDisplayObject); 
                // Slot state is cleared but not saved; callers save the empty or new value.
                Swatch = null;
				SwatchDisplayObject = null;
                CurrentItem = Inventory_Items_t.NONE;
                AfterClearInvItem();
			}
        }
    }
 
    public void DitchCurrentObject() {
	   	// Destroys the held item without returning it to the inventory, leaving the saved slot
	   	// value alone and skipping AfterClearInvItem.
	   	if(Swatch != null)
        {
            Debug.Log("DESTROY!!!");
            DestroyObject(Swatch);
            Debug.Log("DESTROY!!!");

            if (SwatchDisplayObject != null)
                DestroyObject(SwatchDisplayObject);
            Swatch = null;
            SwatchDisplayObject = null;
            CurrentItem = Inventory_Items_t.NONE;
        }
    }

    public Inventory_Items_t InventoryItem
    {
        get{
            return CurrentItem;
        }
    }
 
    /// <summary>
    /// Dropped onto another slot that wants the item: this slot is emptied and saved empty before
    /// the target takes the item. A slot that does not want it fails the drop, so the item returns.
    /// </summary>
    public	void OnDraggerDrop(DraggingParams parms){
	    InventoryItem item = parms.dragObject.GetComponent<InventoryItem>();
        SceneInventoryHotSpot si = parms.droppedOn.GetComponent<SceneInventoryHotSpot>();
        // If the dragged object has no InventoryItem or the target is not a slot, neither branch
        // runs and only bDragging is reset.
        if(item != null && si != null && !si.HitTestWantsInventory(item.Item)) {
            parms.bSucceedDrop = false;
        }
        else if(item != null && si != null) {
			  Debug.Log(gameObject.name  + " OnDraggerDrop " + item.Item);

            Debug.Log("DESTROY!!!");

            // Only the display object is destroyed; the Swatch reference is just dropped.
            if (SwatchDisplayObject != null)
                DestroyObject(SwatchDisplayObject);
            Swatch = null;
            SwatchDisplayObject = null;
            CurrentItem = Inventory_Items_t.NONE;
            GameSave.SetChapterInt(objGUID, (int)Inventory_Items_t.NONE);
          	si.OnDropInventoryItem(item.Item);
        }
		bDragging = false;
    }
	public	void OnDraggerMissDrop(){
		bDragging = false;
	}
}

[Serializable]
public class ScreenInventoryProxy{
	public GameObject SceneGameObject;
	public Inventory_Items_t Inventory;
}
