/*
 * Stores one message call (a target component, a method name and an optional text argument with
 * its parse type) and sends it with SendMessage when Run is called. Create builds a one-entry list
 * of this kind, and Remove drops entries by target. ActionOnHelper runs a list of these in order,
 * and ConditionHelper invokes the same fields by reflection.
 */
using UnityEngine;

[System.Serializable]
public class MethodReflects
{
	public enum ParseType
	{
		String,
		Int,
		Float,
		Bool
	}

	public string methodName = string.Empty;

	public string arguments = string.Empty;

	public MonoBehaviour reflectTo;

	public ParseType parseType;

	/// <summary>
	/// Run never reads this; ConditionHelper.ShowString uses it to choose the text when a
	/// reflection condition fails.
	/// </summary>
	public Actions_t StringAction;

	public MethodReflects(MonoBehaviour reflect, string method, string arg = "", ParseType parse = ParseType.String)
	{
		reflectTo = reflect;
		methodName = method;
		arguments = arg;
		parseType = parse;
	}

	/// <summary>
	/// Non-string arguments are parsed with Parse, which throws on malformed text. An empty
	/// argument sends no parameter at all.
	/// </summary>
	public void Run()
	{
		if (reflectTo != null && methodName != null)
		{
			if (arguments != string.Empty)
			{
				if (parseType == ParseType.String)
				{
					reflectTo.SendMessage(methodName, arguments);
				}
				else if (parseType == ParseType.Int)
				{
					reflectTo.SendMessage(methodName, int.Parse(arguments));
				}
				else if (parseType == ParseType.Float)
				{
					reflectTo.SendMessage(methodName, float.Parse(arguments));
				}
				else if (parseType == ParseType.Bool)
				{
					reflectTo.SendMessage(methodName, bool.Parse(arguments));
				}
			}
			else
			{
				reflectTo.SendMessage(methodName);
			}
		}
	}

	/// <summary>
	/// For example, Create(target, "Open") gives a one-entry list that sends Open with no
	/// parameter, because the argument defaults to empty.
	/// </summary>
	public static System.Collections.Generic.List<MethodReflects> Create(MonoBehaviour reflect, string method, string arg = "")
	{
		System.Collections.Generic.List<MethodReflects> list = new System.Collections.Generic.List<MethodReflects>();
		list.Add(new MethodReflects(reflect, method, arg, ParseType.String));
		return list;
	}

	/// <summary>
	/// Every entry aimed at reflect is removed, duplicates included, and the list is changed in
	/// place.
	/// </summary>
	public static void Remove(ref System.Collections.Generic.List<MethodReflects> list, MonoBehaviour reflect)
	{
		list.RemoveAll(item => item.reflectTo == reflect);
	}
}
