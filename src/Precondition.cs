using UnityEngine;

/// <summary>
/// One condition of a ConditionHelper group: an inventory count, a state and a reflected method.
/// A part left at its default (NONE, empty method) is not checked.
/// </summary>
[System.Serializable]
public class Precondition
{
	[System.Serializable]
	public class InventoryPart
	{
		public Inventory_Items_t Inventory;
		public int InventoryCount;
		public Actions_t StringAction;
	}

	[System.Serializable]
	public class StatePart
	{
		public States_t State;
		public Actions_t StringAction;
	}

	public InventoryPart Inventory = new InventoryPart();
	public StatePart State = new StatePart();
	public MethodReflects Reflection = new MethodReflects(null, string.Empty);
}
