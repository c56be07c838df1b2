/*
 * Describes one serializable step of a hotspot state machine: the item and count it wants, the
 * game state that satisfies it, its before and after actions, and completion flags.
 */
using System;
using UnityEngine;

[Serializable]
public class EZSimpleState
{
    public Inventory_Items_t Inventory;
    public int InventoryCount;
    public States_t State;
    public ActionOnHelper Precondition;
    public ActionOnHelper Postcondition;
    public bool Any;
    public bool Done;
    public int DefaultAnimation = -1;

    private int index = 0;
    public int StateIndex
    {
        get { return index; }
        set { index = value; }
    }

    /// <summary>
    /// NONE means the step wants no item, so no item matches it.
    /// </summary>
    public bool WantsInventory(Inventory_Items_t Inv)
    {
        return (Inventory != Inventory_Items_t.NONE && Inv == Inventory);
    }

    public bool SuccessState
    {
        get
        {
            // States_t.NONE never succeeds.
            if ((State != States_t.NONE) && CurrentGameData.instance.HasState(State))
                return true;
            return false;
        }
    }
}
