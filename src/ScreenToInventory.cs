using UnityEngine;

/// <summary>
/// A scene object that is picked up into the inventory when clicked and PickupWhen passes.
/// </summary>
public class ScreenToInventory : HotSpot {
   public Inventory_Items_t Inventory;
   public GameObject InventoryObject;
   public GameObject ProxyDragObj;
   public ConditionHelper PickupWhen;
   public string objGUID = System.Guid.NewGuid().ToString(); // New don't reset even if the developer changes it
   public ActionOnHelper PickUpAction;
   public int NumberOfItems = 1;
   public bool Animate = true;
   public bool IgnoreHints = false;

  void Awake()	{
        // Without the inventory controller or the database this object is left as it is.
        if(InventoryController.instance == null || !DBGlobal.Exists)
          return;
        
        SetupInventoryItem();

        // Stored globally rather than per chapter, so a picked-up item stays gone everywhere.
        bool bPickedUp = GameSave.GetGlobalBool(objGUID + " Showing",false);
		
        if(bPickedUp)
        {
          gameObject.SetActive(false);	
        }

        if(DBGlobal.CheatMode && GetComponent<tk2dSprite>() != null) {
            GetComponent<tk2dSprite>().color = Color.green;
        }
    }

    private void SetupInventoryItem() {
        InventoryItem item = InventoryController.instance.FindInventoryItem(this.Inventory);
        // Comparing the GameObject with null also catches an assigned reference whose object has
        // been destroyed.
        if ((InventoryObject == null) || (InventoryObject.gameObject == null)) {
            InventoryObject = Instantiate(item.gameObject, item.transform.position, item.transform.rotation) as GameObject;
        }

        if (InventoryObject == null) {
            Debug.Log("ScreenToInventory::Start - Please set InventoryObject in the Inspector" + gameObject.name);
        }
        else {
            InventoryObject.transform.parent = transform;
        }

        InventoryObject.renderer.enabled = false;
    }
	
	// Can also drag item from scene screen to inventory slot
    public bool CheckConditions() {
		bool canPickup = false;
		Precondition prec = null;
		if(PickupWhen.CheckConditions(ref prec)){
			canPickup = true;
		}
		// The failing condition's message is shown, as HotSpot shows it.
		if(prec != null){
			PickupWhen.ShowString(prec,AssociatedString);
		}
		return canPickup;
    }

	
    public virtual void AnimateToInventory() {
		// InternalEnable makes sure a single item is picked up only once, even if clicked
		// repeatedly.
		if(InventoryController.instance != null && this.collider.enabled && InternalEnable) {
            if ((animation != null) && (animation.isPlaying)) {
                animation.Stop();
            }

            // Moved to the level root so that destroying or animating the parent doesn't affect
            // the pickup.
            transform.parent = Level.instance.transform;

			PickUpAction.RunAction(gameObject);

			Invoke("KillSceneItem", Time.deltaTime);    // Don't destroy till end of this update but make sure it happens on the next update

            // Ensure that the inventory item is set up - can arrive here before Awake is sometimes
            SetupInventoryItem();

			InventoryController.instance.PlayPickupSound();

            // Starts offset by 2000 in x so it stays hidden until the inventory controller moves
            // it.
            InventoryObject.transform.position = gameObject.transform.position - new Vector3(2000,0,0);
            InventoryObject.renderer.enabled = true;	

	       // Send it to inventory Controller
			InventoryController.instance.SendItemToInventory(
              InventoryObject, gameObject);
			enableInput = false;
			InternalEnable = false;
       }
    }
 
    bool InternalEnable = true;
    public void KillSceneItem()
	{
		GameSave.SetGlobalBool(objGUID + " Showing", true);
        collider.enabled = false;
    }
 
    public override bool InitialClickAction(FGEvent message) {
        if (enableInput && CheckConditions()) {
            AnimateToInventory();
        }
        return base.InitialClickAction(message);
    }
}
