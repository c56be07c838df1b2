using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A table whose rows are keyed by the first column and a subclass in the second (a name, or a
/// tier number): several rows share a base key.
/// </summary>
public class CSVToDictionarySubclassed : CSVToDictionary
{
	protected override string RowKey(ArrayList fields)
	{
		return ((string)fields[0]).Trim() + "|" + (fields.Count > 1 ? ((string)fields[1]).Trim() : string.Empty);
	}

	public string GetData(string key, string sub, string column)
	{
		return GetData(key + "|" + sub, column);
	}

	public string GetData(string key, int sub, string column)
	{
		return GetData(key, sub.ToString(), column);
	}

	public int GetDataAsInt(string key, string sub, string column)
	{
		return GetDataAsInt(key + "|" + sub, column);
	}

	public int GetDataAsInt(string key, int sub, string column)
	{
		return GetDataAsInt(key, sub.ToString(), column);
	}

	public float GetDataAsFloat(string key, string sub, string column)
	{
		return GetDataAsFloat(key + "|" + sub, column);
	}

	public float GetDataAsFloat(string key, int sub, string column)
	{
		return GetDataAsFloat(key, sub.ToString(), column);
	}

	/// <summary>The subclasses of a base key, in row order.</summary>
	public List<string> GetSubclassesFromKey(string key)
	{
		List<string> subs = new List<string>();
		foreach (string k in Keys)
		{
			if (k.StartsWith(key + "|"))
				subs.Add(k.Substring(key.Length + 1));
		}
		return subs;
	}

	/// <summary>A new list of the base keys, each once, in row order.</summary>
	public List<string> DistinctBaseKeys
	{
		get
		{
			List<string> bases = new List<string>();
			foreach (string k in Keys)
			{
				string b = k.Substring(0, k.IndexOf('|'));
				if (!bases.Contains(b))
					bases.Add(b);
			}
			return bases;
		}
	}
}
