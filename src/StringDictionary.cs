using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The game's texts, read once from Resources/StringDictionary (rows "Strings_t,Actions_t,text") and
/// Resources/ItemNames (rows "Inventory_Items_t,name"). Ids are enum names or numbers, the text is the
/// rest of the row, commas included; rows starting with '#' are comments. A missing text is empty.
/// </summary>
public class StringDictionary
{
	static Dictionary<string, string> strings;
	static Dictionary<string, string> itemNames;

	public static string GetString(Strings_t str, Actions_t action)
	{
		if (strings == null)
			strings = Read("StringDictionary", typeof(Strings_t), typeof(Actions_t));
		return Lookup(strings, (int)str + "," + (int)action);
	}

	public static string GetItemName(Inventory_Items_t item)
	{
		if (itemNames == null)
			itemNames = Read("ItemNames", typeof(Inventory_Items_t));
		return Lookup(itemNames, ((int)item).ToString());
	}

	static string Lookup(Dictionary<string, string> table, string key)
	{
		string text;
		return table.TryGetValue(key, out text) ? text : string.Empty;
	}

	static Dictionary<string, string> Read(string file, params System.Type[] ids)
	{
		Dictionary<string, string> table = new Dictionary<string, string>();
		TextAsset asset = Resources.Load(file, typeof(TextAsset)) as TextAsset;
		if (asset == null)
			return table;

		foreach (string line in asset.text.Split('\n'))
		{
			string[] fields = line.TrimEnd('\r').Split(new char[] { ',' }, ids.Length + 1);
			if (line.StartsWith("#") || fields.Length <= ids.Length)
				continue;
			string key = string.Empty;
			for (int i = 0; i < ids.Length; i++)
				key += (i > 0 ? "," : string.Empty) + System.Convert.ToInt32(System.Enum.Parse(ids[i], fields[i].Trim()));
			table[key] = fields[ids.Length];
		}
		return table;
	}
}
