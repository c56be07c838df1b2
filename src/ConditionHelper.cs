/*
 * Evaluates four groups of preconditions against inventory items, game states and reflected
 * boolean methods. CheckConditions runs RequiredALL, RequiredANY, NotALL and NotANY in that order
 * through the private array checker, which calls CheckCondition on each entry; the negated groups
 * pass only when their ALL or ANY result is false. Only the required groups pass the failing
 * precondition back to the caller, and ShowString can turn it into a message. CaresAbout and
 * CountInventory scan the arrays so callers can tell whether a state or item change matters here.
 */
using System.Reflection;
using UnityEngine;

[System.Serializable]
public class ConditionHelper
{
	public Precondition[] RequiredALL;

	public Precondition[] RequiredANY;

	public Precondition[] NotALL;

	public Precondition[] NotANY;

	/// <summary>
	/// True if any precondition in any of the four groups names the state; all four arrays must be
	/// non-null here, unlike in CheckConditions.
	/// </summary>
	public bool CaresAbout(States_t item)
	{
		int i = 0;
		for (; i < RequiredALL.Length; i++)
		{
			if (RequiredALL[i].State.State == item)
			{
				return true;
			}
		}
		i = 0;
		for (; i < RequiredANY.Length; i++)
		{
			if (RequiredANY[i].State.State == item)
			{
				return true;
			}
		}
		i = 0;
		for (; i < NotALL.Length; i++)
		{
			if (NotALL[i].State.State == item)
			{
				return true;
			}
		}
		i = 0;
		for (; i < NotANY.Length; i++)
		{
			if (NotANY[i].State.State == item)
			{
				return true;
			}
		}
		return false;
	}

	public bool CaresAbout(Inventory_Items_t item)
	{
		int i = 0;
		for (; i < RequiredALL.Length; i++)
		{
			if (RequiredALL[i].Inventory.Inventory == item)
			{
				return true;
			}
		}
		i = 0;
		for (; i < RequiredANY.Length; i++)
		{
			if (RequiredANY[i].Inventory.Inventory == item)
			{
				return true;
			}
		}
		i = 0;
		for (; i < NotALL.Length; i++)
		{
			if (NotALL[i].Inventory.Inventory == item)
			{
				return true;
			}
		}
		i = 0;
		for (; i < NotANY.Length; i++)
		{
			if (NotANY[i].Inventory.Inventory == item)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the count required by the first RequiredALL entry for the item, or 0 when there is
	/// none; the other groups are ignored.
	/// </summary>
	public int CountInventory(Inventory_Items_t item)
	{
		if (RequiredALL != null)
		{
			for (int i = 0; i < RequiredALL.Length; i++)
			{
				if (RequiredALL[i].Inventory.Inventory == item)
				{
					return RequiredALL[i].Inventory.InventoryCount;
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// Every part that is set must hold: item, state and reflected method. With no
	/// InventoryController the item test is skipped. Example: InventoryCount 3 with two copies held
	/// fails, while a count of 0 or 1 needs just one copy.
	/// </summary>
	private bool CheckCondition(Precondition cond)
	{
		if (cond.Inventory.Inventory != Inventory_Items_t.NONE && InventoryController.instance != null)
		{
			if (!InventoryController.instance.HasInventoryItem(cond.Inventory.Inventory) || (cond.Inventory.InventoryCount > 1 && InventoryController.instance.FindInInventory(cond.Inventory.Inventory).Count < cond.Inventory.InventoryCount))
			{
				return false;
			}
		}
		if (cond.State.State != States_t.NONE && !CurrentGameData.instance.HasState(cond.State.State))
		{
			return false;
		}
		// Every component on reflectTo that declares the public method is called, and any result
		// not equal to true fails the precondition.
		if (cond.Reflection.methodName != string.Empty && cond.Reflection.reflectTo != null)
		{
			Component[] components = cond.Reflection.reflectTo.GetComponents<Component>();
			bool foundMethod = false;
			for (int i = 0; i < components.Length; i++)
			{
				MethodInfo method = components[i].GetType().GetMethod(cond.Reflection.methodName);
				if (method == null)
				{
					continue;
				}
				foundMethod = true;
				object[] parameters = null;
				// The single argument string is parsed by parseType, and an unparseable value
				// throws; empty arguments call the method with no parameters.
				if (cond.Reflection.arguments != string.Empty)
				{
					if (cond.Reflection.parseType == MethodReflects.ParseType.Bool)
					{
						parameters = new object[1] { bool.Parse(cond.Reflection.arguments) };
					}
					else if (cond.Reflection.parseType == MethodReflects.ParseType.Float)
					{
						parameters = new object[1] { float.Parse(cond.Reflection.arguments) };
					}
					else if (cond.Reflection.parseType == MethodReflects.ParseType.Int)
					{
						parameters = new object[1] { int.Parse(cond.Reflection.arguments) };
					}
					else
					{
						parameters = new object[1] { cond.Reflection.arguments };
					}
				}
				if (!method.Invoke(cond.Reflection.reflectTo.GetComponent(components[i].GetType()), parameters).Equals(true))
				{
					return false;
				}
			}
			// A method found on no component only logs an error, and the precondition still
			// passes.
			if (!foundMethod)
			{
				Debug.LogError("Method Name \"" + cond.Reflection.methodName + "\" doesn't exist for object " + cond.Reflection.reflectTo);
			}
		}
		return true;
	}

	/// <summary>
	/// With bAll true, passes only if every entry passes and records the first failure. With bAll
	/// false, passes on the first success and records the last entry when all fail. A null array
	/// passes; the public caller skips empty arrays.
	/// </summary>
	private bool CheckConditions(Precondition[] cond, bool bAll, ref Precondition failPrec)
	{
		if (cond == null)
		{
			return true;
		}
		if (bAll)
		{
			for (int i = 0; i < cond.Length; i++)
			{
				if (!CheckCondition(cond[i]))
				{
					failPrec = cond[i];
					return false;
				}
			}
			return true;
		}
		for (int j = 0; j < cond.Length; j++)
		{
			if (CheckCondition(cond[j]))
			{
				return true;
			}
		}
		failPrec = cond[cond.Length - 1];
		return false;
	}

	public bool CheckConditions()
	{
		// A throwaway precondition receives the failure, for callers that don't need it.
		Precondition failingPrecondition = new Precondition();
		return CheckConditions(ref failingPrecondition);
	}

	/// <summary>
	/// Groups are checked in order and the first failing group stops the check.
	/// </summary>
	public bool CheckConditions(ref Precondition failingPrecondition)
	{
		bool passed = true;
		// The negated groups write into this local, so a failing NOT group leaves
		// failingPrecondition unchanged.
		Precondition notPrecondition = null;
		if (passed && RequiredALL != null && RequiredALL.Length > 0)
		{
			passed = CheckConditions(RequiredALL, true, ref failingPrecondition);
		}
		if (passed && RequiredANY != null && RequiredANY.Length > 0)
		{
			passed = CheckConditions(RequiredANY, false, ref failingPrecondition);
		}
		if (passed && NotALL != null && NotALL.Length > 0)
		{
			// NotALL fails only when all its entries hold; with entries A and B, holding only A
			// still passes.
			passed = !CheckConditions(NotALL, true, ref notPrecondition);
		}
		if (passed && NotANY != null && NotANY.Length > 0)
		{
			// NotANY fails as soon as any one of its entries holds.
			passed = !CheckConditions(NotANY, false, ref notPrecondition);
		}
		return passed;
	}

	/// <summary>
	/// Uses the first string action that is set, checking inventory, then state, then reflection;
	/// shows nothing when none is set or prec is null.
	/// </summary>
	public void ShowString(Precondition prec, Strings_t String)
	{
		string text = string.Empty;
		if (prec == null)
		{
			return;
		}
		if (prec.Inventory.StringAction != Actions_t.NONE)
		{
			text = StringDictionary.GetString(String, prec.Inventory.StringAction);
		}
		else if (prec.State.StringAction != Actions_t.NONE)
		{
			text = StringDictionary.GetString(String, prec.State.StringAction);
		}
		else if (prec.Reflection.StringAction != Actions_t.NONE)
		{
			text = StringDictionary.GetString(String, prec.Reflection.StringAction);
		}
		if (text != string.Empty)
		{
			UIHeadsUpText.instance.ShowText(text);
		}
	}
}
