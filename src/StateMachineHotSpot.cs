/*
 * Drives a clickable, item-accepting hotspot through an ordered list of EZSimpleState steps,
 * saving progress per chapter under keys prefixed with objGUID. A click completes the active step
 * when its game state holds, otherwise runs its precondition; dropping a wanted item in enough
 * count completes the step and removes items. Steps flagged Any can finish out of order. With no
 * states, input and drops fall back to the base hotspot.
 */
using System;
using UnityEngine;

public class StateMachineHotSpot : HotSpotInvDrop
{
    /// <summary>
    /// Prefix of every save key for this hotspot; cleared in Awake when there are no states, which
    /// skips loading saved progress.
    /// </summary>
    public string objGUID = Guid.NewGuid().ToString();

    public int StateIndex = 0;
    public EZSimpleState[] States = new EZSimpleState[1];

    void Awake()
    {
        if (States.Length == 0)
        {
            objGUID = string.Empty;
        }
        if (objGUID.Length > 0)
        {
            StateIndex = GameSave.GetChapterInt(objGUID, 0);

            for (int i = 0; i < States.Length; i++)
            {
                // Each state learns its own position so ExecuteDone can be called with it after a
                // state is found by search.
                States[i].StateIndex = i;
                States[i].Done = this.ReadStateDone(i);
            }
        }
    }

    public void WriteStateDone(int i)
    {
        // Key is prefix, then state_done, then the index: prefix abc and step 2 give
        // abcstate_done2, and 1 means finished.
        GameSave.SetChapterInt(objGUID + "state_done" + i, 1);
    }

    private bool ReadStateDone(int i)
    {
        return (GameSave.GetChapterInt(objGUID + "state_done" + i, 0) == 1);
    }

    protected override void EnableDisable(bool bEnable)
    {
        base.EnableDisable(bEnable);

        if (States.Length == 0)
        {
            return;
        }
        BoxCollider main_collider = (BoxCollider)gameObject.GetComponent(typeof(BoxCollider));
        if (main_collider != null && bEnable == false)
        {
            main_collider.enabled = false;
            // Collider state is saved as 0 or 1 under prefix plus enabled; without a BoxCollider
            // nothing is changed or saved.
            GameSave.SetChapterInt(objGUID + "enabled", 0);
        }
        else if (main_collider != null)
        {
            main_collider.enabled = true;
            GameSave.SetChapterInt(objGUID + "enabled", 1);
        }
    }

    /// <summary>
    /// The current step wins if unfinished and wanting the item; otherwise the first unfinished Any
    /// step that wants it, or null.
    /// </summary>
    private EZSimpleState GetActiveInventory(Inventory_Items_t item)
    {
        if (States.Length > StateIndex)
        {
            if (States[StateIndex].Done == false)
            {
                if (States[StateIndex].WantsInventory(item))
                {
                    return States[StateIndex];
                }
            }
        }
        foreach (EZSimpleState state in States)
        {
            if ((state.Done == false) && (state.Any == true))
            {
                if (state.WantsInventory(item))
                {
                    return state;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// An unfinished current step is returned whether or not its state holds, so a click can run
    /// its precondition; Any steps are returned only when already satisfied.
    /// </summary>
    private EZSimpleState GetActiveState()
    {
        if (States.Length > StateIndex)
        {
            if (States[StateIndex].Done == false)
            {
                return States[StateIndex];
            }
        }
        foreach (EZSimpleState state in States)
        {
            if ((state.Done == false) && (state.Any == true))
            {
                if (state.SuccessState)
                {
                    return state;
                }
            }
        }
        return null;
    }
  
    public void ExecuteDone(int _stateIdx)
    {
        if (States.Length > _stateIdx)
        {
            States[_stateIdx].Done = true;
            WriteStateDone(_stateIdx);
            // With three steps where Any step 1 finished first, completing step 0 moves StateIndex
            // to 2; after the last step it equals States.Length.
            if (_stateIdx == StateIndex)
            {
                // Advances past the next states already finished out of order.
                while (StateIndex < States.Length && States[StateIndex].Done)
                {
                    StateIndex = StateIndex + 1;
                }
                GameSave.SetChapterInt(objGUID, StateIndex);
            }
            // Runs after progress is saved, for in-order and out-of-order completion alike.
            States[_stateIdx].Postcondition.RunAction(gameObject);
        }
    }

    public override bool HitTestWantsInventory(Inventory_Items_t item)
    {
        if (States.Length == 0)
            return base.HitTestWantsInventory(item);
        else
        {
            EZSimpleState state = GetActiveInventory(item);
            return (state != null);
        }
    }

    public override bool OnDropInventoryItem(Inventory_Items_t item)
    {
        if (States.Length == 0)
            return base.OnDropInventoryItem(item);
        else
        {
            EZSimpleState state = GetActiveInventory(item);
            if (state != null)
            {
                int count = InventoryController.instance.FindInInventory(item).Count;
                // InventoryCount 0 passes even with none held but still removes one item;
                // InventoryCount 3 with 2 held returns false and changes nothing.
                if (state.InventoryCount <= count)
                {
                    int actual_count = state.InventoryCount;
                    this.ExecuteDone(state.StateIndex);
                    if (actual_count == 0)
                        actual_count = 1;
                    InventoryController.instance.RemoveFromInventory(item, actual_count, true);
                    return true;
                }
            }
        }
        return false;
    }
  
    public override void OnInput(FGEvent message)
    {
        if (States.Length == 0)
        {
            base.OnInput(message);
        }
        else if (message.type == activateType || (activateType == FGEvent.Type.OnDrag && message.type == FGEvent.Type.OnTap))
        {
            if (InitialClickAction(message))
            {
                EZSimpleState state = GetActiveState();
                // Once StateIndex is past the last step no click runs anything, even if an Any
                // step would qualify.
                if (state != null && StateIndex < States.Length)
                {
                  if (state.SuccessState)
                  {
                    this.ExecuteDone(state.StateIndex);
                    Debug.Log("ExecuteDone");
                  }
                  else
                  {
                    Debug.Log("ClickState: Run Precondition");
                    state.Precondition.RunAction(gameObject);
                  }
                }
            }
        }
    }
}
