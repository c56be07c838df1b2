using UnityEngine;

/// <summary>
/// Dragger - an inventory item that is dragged to do something. if dropped somewhere and has a CheckOnDrag/etc it will succeed in performing task
/// </summary>
public class Dragger : FGInherit
{
	public bool Persist = false;
	/// <summary>
	/// A new GUID comes from each fresh instance unless the serialized value overrides it, and
	/// persisted positions are keyed by it.
	/// </summary>
	public string objGUID = System.Guid.NewGuid().ToString();
	public Vector3 ReturningLocation = Vector3.zero;
	public bool DropBackOnFail = true;
	public GoEaseType DropBackEaseType = GoEaseType.CubicOut;

	public bool CheckOnDrag = false;
	public ActionOnHelper ActionsOnStartDrag;
	
	public GameObject[] HotSpots;
	public GameObject ReturningHotSpot;
	public GameObject NotifyObj;
	public string MethodName;
	public string MissDropMethod;
	public States_t StateChangeOnDrop;
	public ActionOnHelper ActionOnDrop;

	public Inventory_Items_t Inventory = Inventory_Items_t.NONE;
	public bool FindScreenInvObjects = false;

	public AudioClip PickupSound;
    const int OnDropTweenID = 1004;

	public bool FixedZ = true;
	public bool FadeColorsOnDragOver = true;

	public bool Locked = false;

	private SceneInventoryHotSpot[] siHotSpots = null;

	public BoxCollider DraggerBounds;

	public bool UseOffset = true;
	public bool glint = false;

	

	[HideInInspector] 
	public bool m_bDragging = false;

	[HideInInspector] 
	public float ReturnTime = 1.0f;
	
	[HideInInspector] 
	public GameObject m_lastHit;

	/// <summary>
	/// The original position and local position of the dragger before being dragged
	/// </summary>
	[HideInInspector]
	public Vector3 OriginalPosition;

	[HideInInspector]
	public Vector3 OriginalLocalPosition;


	void Start() {
		if(Persist == true) {
			// Restoring must happen before the original positions are captured, so a saved
			// position becomes the spot it returns to.
			transform.localPosition = GameSave.ReadVector3(objGUID, transform.localPosition);
			Locked = GameSave.GetChapterInt(objGUID + "lock", (Locked == true) ? 1 : 0) != 0;
		}

		OriginalPosition = transform.position;
		OriginalLocalPosition = transform.localPosition;

		// The fade tweens need a _Color property; without one, fading is turned off for this
		// instance.
		FadeColorsOnDragOver = (renderer != null && renderer.material != null && renderer.material.HasProperty("_Color")) ? FadeColorsOnDragOver : false;
	}
	public void OnDrag(DragGesture gesture)
	{
		if (gesture.Phase == ContinuousGesturePhase.Started)
		{
			StartDrag();
		}
		else if (gesture.Phase == ContinuousGesturePhase.Ended)
		{
			MouseUp();
		}
		else if (gesture.Phase == ContinuousGesturePhase.Updated)
		{
			MouseMoved(gesture);
		}
	}
	public virtual void StartDrag() {
		
		if(Locked == true) { return; }
		if (!m_bDragging)
		{
			// Stops any return tween still running so it does not fight the new drag.
			CancelReturn();
			
			m_lastHit = null;
			OriginalPosition = gameObject.transform.position;
			OriginalLocalPosition = transform.localPosition;

			siHotSpots = null;
			if(FindScreenInvObjects) {
				GameObject Scene = Level.instance.gameObject;
				siHotSpots = Scene.GetComponentsInChildren<SceneInventoryHotSpot>();
			}

			m_bDragging = true;
			DBGameGlobal.SetGlobal("CurrentDragger", this);
			
			if(PickupSound != null) {
				GlobalAudioListener.PlayOnce(PickupSound, AudioChannels.SFX);
			}

			ActionsOnStartDrag.RunAction(gameObject);
		}
	}

	public void CancelReturn() {

		Utils.KillAllTweensWithID(OnDropTweenID, transform);
		m_bDragging = false;
		
		if(DBGameGlobal.GetGlobal("CurrentDragger") == this) {
			DBGameGlobal.SetGlobal("CurrentDragger", null);
		}
	}

	public virtual void MouseMoved(DragGesture gesture) {
		
		if (!m_bDragging)
			return;
		
		if(gesture.DeltaMove.sqrMagnitude == 0) { return; }
		
		// The same global offset as GetSelectionFromOffset, so the object sits away from the
		// finger.
		Vector3 screenPoint = new Vector3(gesture.Position.x, gesture.Position.y) + DBGameGlobal.DraggerOffset; 
		Ray r = CameraControls.main.ScreenPointToRay(screenPoint);
		
		// we need to find the depth to where the user wants to move the object
		// here we find the distance between the camera and the world position
		// of the object we wish to drag around
		// we calculate the depth and then apply that to a new point as a world
		// coordinate not a screen coordinate
		// by taking the ray relative to the camera and converting it into 
		// world units we find the position - clever me
		float depth = Vector3.Distance(CameraControls.main.transform.position, transform.position);
		Vector3 worldPoint = r.origin + r.direction * depth;
		
		// this part checks if we have a good hit target under our point
		// this is calculated in screen space as the hits are generated from
		// the screen and not the world
		// we check the collider hit under the mouse PLUS the collider we want
		// to return if we miss them both
		GameObject hitThing = HitTest(worldPoint);
		
		if (hitThing != null) {
			
			// The pulse starts only on entering a target, not again on each frame spent over it.
			if (m_lastHit == null && FadeColorsOnDragOver) {
				Go.killAllTweensWithTarget(transform);
				Go.to(transform, 1, new GoTweenConfig().materialColor(Color.clear).setIterations(-1, GoLoopType.PingPong));
			}
			
			m_lastHit = hitThing;
			
		} else {
			if(m_lastHit!=null) {
				
				if(FadeColorsOnDragOver) {
					Go.killAllTweensWithTarget(transform);
					Go.to(transform, 1, new GoTweenConfig().materialColor(Utils.ShaderColor));
				}
				
				m_lastHit = null;
			}
		}
		
		if(CheckOnDrag && m_lastHit != null) {
			if(MethodName != string.Empty) {
				// With CheckOnDrag, NotifyObj gets MethodName on every moved frame while over a
				// target, with no arguments.
				NotifyObj.SendMessage(MethodName);
			}
		}
		
		if(FixedZ) { worldPoint.z = gameObject.transform.position.z; }
		// Clamping runs after the hit test, so targets are tested at the unclamped point.
		if (DraggerBounds != null) { 
			worldPoint = ConstrainMoveArea(worldPoint); 
		}
		
		gameObject.transform.position = worldPoint;
		
	}
	public virtual void MouseUp() {

        //DO NOT STICK ANYTHING IN HERE THAT WILL POPULATE INVENTORY!! YOU MUST USE SET/GET! :(
        if(m_bDragging && ActionOnDrop != null) {
			ActionOnDrop.RunAction(gameObject);
		}

		if(m_bDragging)
		{
			if(FadeColorsOnDragOver) {
				Go.killAllTweensWithTarget(transform);
				Go.to(transform, 1, new GoTweenConfig().materialColor(Utils.ShaderColor));
			}
			
			bool bSucceedDrop = false;

			// dragger made a hit... check if we have checkondrag and notify the object onhit
			if(CheckOnDrag && m_lastHit != null) {
				// A listener that sets nothing counts as accepted, because DragParams decides the
				// result afterwards.
				bSucceedDrop = true; // assume that the drop will be true

				DraggingParams DragParams = new DraggingParams(gameObject, m_lastHit, StateChangeOnDrop);
			
				if(MethodName != string.Empty)
				{
					NotifyObj.SendMessage(MethodName, DragParams);
				}
				bSucceedDrop = DragParams.bSucceedDrop;
				Locked = DragParams.lockedAfterDrop;

				SaveDragger();
			}
			//if the drop was not a success and the user wants to drop back, do the tween
            if(bSucceedDrop == false && DropBackOnFail == true)
            {
                ReturnToLocation();
            }
			else
			{
                SaveDragger();
            }
			
			if(DBGameGlobal.GetGlobal("CurrentDragger") == this) {
				DBGameGlobal.SetGlobal("CurrentDragger", null);
			}
			
			m_bDragging = false;
			siHotSpots = null;
		}
	}

	public void ReturnToLocation() {

		// A ReturnTime of zero snaps back and saves at once; MissDropMethod is only sent on the
		// tweened path.
		if(ReturnTime == 0) {
			transform.localPosition = OriginalLocalPosition;
			AnimationOnComplete(null);
		} else {
			Go.to(transform, ReturnTime, new GoTweenConfig().localPosition(OriginalLocalPosition).setEaseType(DropBackEaseType).setId(OnDropTweenID).onComplete(AnimationOnComplete));
			if(MissDropMethod.Length > 0)
				NotifyObj.SendMessage(MissDropMethod);
		}
	}

	/// <summary>
	/// Sets the drop back location to this vector instead of where it originally was
	/// </summary>
	/// <param name="_OriginalPosition">_ original position.</param>
	public void SetDropBackLocation(Vector3 _OriginalPosition) {
		// ReturnToLocation tweens the local position, so the world spot is taken into local space.
		OriginalPosition = _OriginalPosition;
		OriginalLocalPosition = (transform.parent != null) ? transform.parent.InverseTransformPoint(_OriginalPosition) : _OriginalPosition;
	}

	public bool IsDragging() {
		return m_bDragging;
	}

	//anim is finished
	public void AnimationOnComplete(AbstractGoTween tween) {
		SaveDragger();
	}


	//returns the gameobject we hit
	public GameObject HitTest(Vector3 pos) {
		if (HotSpots!=null){
			for (int a=0;a<HotSpots.Length;a++) {
				if (Utils.BoxCollide(HotSpots[a], ref pos)) {
					return HotSpots[a];
				}
			}
		}
		if(siHotSpots != null) {
			for(int a = 0; a<siHotSpots.Length; a++) {
				if(Utils.BoxCollide(siHotSpots[a].gameObject, ref pos)) {
					if(Inventory == Inventory_Items_t.NONE || siHotSpots[a].HitTestWantsInventory(Inventory)) {
						return siHotSpots[a].gameObject;
					}
				}
			}
		}
		if(CollidedTriggerObject != null) { 
			return CollidedTriggerObject; 
		} 
		return null;
	}



	private GameObject CollidedTriggerObject;
	void OnTriggerEnter(Collider other) {
		// Only the most recent trigger is kept; leaving any other trigger keeps it.
		CollidedTriggerObject = other.gameObject;
	}
	void OnTriggerExit(Collider other) {
		if(other.gameObject == CollidedTriggerObject) {
			CollidedTriggerObject = null;
		}
	}

	private void SaveDragger() {
		if(Persist == true) {
			GameSave.WriteVector3(objGUID, gameObject.transform.localPosition);
            // The lock state is kept in the chapter save and read back in Start.
            GameSave.SetChapterInt(objGUID + "lock", (Locked == true) ? 1 : 0);
		}
	}

	//if we have a drag bounds, clamp when we calculate a new position
	private Vector3 ConstrainMoveArea(Vector3 Pos) {
		Vector3 min = DraggerBounds.bounds.min;
		Vector3 max = DraggerBounds.bounds.max;

		Pos.x = Mathf.Clamp(Pos.x, min.x, max.x);
		Pos.y = Mathf.Clamp(Pos.y, min.y, max.y);
		Pos.z = Mathf.Clamp(Pos.z, min.z, max.z);
		if(FixedZ) {
			Pos.z = transform.position.z;
		}
		return Pos;
	}
}
