/*
 * Lets a dragged object be dropped onto this spot. Every instance listens to the global drag
 * events; on drop it takes the dragger stored under the global CurrentDragger key, checks it
 * against ValidDraggers (empty accepts any) and a hit on its own collider, then either snaps it
 * here or only sets its return time, and runs ActionOnDrop. While holding a dragger it ignores
 * other drops, and the first drag event of a later gesture on that dragger releases it.
 */
using UnityEngine;
using System.Collections.Generic;

public class SnappingHotSpot : HotSpot
{
    public ActionOnHelper ActionOnDrop = new ActionOnHelper();
    public bool ReturnToOrigPosOnFail = false;
    public bool RunActionAndReturn = false;
    public float ReturnTime = 0f;
    public Dragger CurrentDragger = null;
    public List<Dragger> ValidDraggers = new List<Dragger>();
    public Vector3 OriginalPosition = Vector3.zero;
    /// <summary>
    /// Makes OnDrag's release check run once per gesture; OnDrop resets it.
    /// </summary>
    protected bool OnDragCheck = false;

    void OnEnable()
    {
        FGSystem.OnDragEvent += OnDrag;
        FGSystem.OnDragEndEvent += OnDrop;
    }

    void OnDisable()
    {
        FGSystem.OnDragEvent -= OnDrag;
        FGSystem.OnDragEndEvent -= OnDrop;
    }

    public virtual void OnDrag(DragGesture gesture)
    {
        if (OnDragCheck == false)
        {
            OnDragCheck = true;
        
            Dragger dragger = DBGameGlobal.GetGlobal("CurrentDragger") as Dragger;
            if(CurrentDragger != null && dragger == CurrentDragger)
            {
                // Restores the original local position saved when the dragger snapped here.
                CurrentDragger.OriginalLocalPosition = OriginalPosition;
                CurrentDragger = null;
            }
        }
    }

    public virtual void OnDrop(DragGesture gesture)
    {
        OnDragCheck = false;
      
        if(CurrentDragger != null)
        {
            return;
        }
      
        Dragger dragger = DBGameGlobal.GetGlobal("CurrentDragger") as Dragger;
        if (dragger != null)
        {
            bool validDragger = (ValidDraggers.Count == 0);

            if (validDragger == false)
            {
                validDragger = ValidDraggers.Contains(dragger);
            }

            if (validDragger == true)
            {
                GameObject hitObject = Utils.GetSelectionFromOffset(gesture.Position, CameraControls.main, this.collider);
                if (hitObject != null)
                {
                    if (RunActionAndReturn == true)
                    {
                        // The dragger is not held or moved; only its ReturnTime is set, and
                        // CancelReturn is not called.
                        dragger.ReturnTime = ReturnTime;
                    }
                    else
                    {
                        CurrentDragger = dragger;
                        CurrentDragger.CancelReturn();

                        // Snaps to this spot's x and y while keeping the dragger's own z.
                        Vector3 pos = transform.position;
                        pos.z = CurrentDragger.transform.position.z;
                        CurrentDragger.transform.position = pos;

                        // Saved so OnDrag can restore it when the dragger is picked up again.
                        OriginalPosition = CurrentDragger.OriginalLocalPosition;
                        CurrentDragger.OriginalLocalPosition = OriginalPosition;
                    }
                    ActionOnDrop.RunAction(gameObject, null);
                }
            }
        }
    }
}
