using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Lists read from a CSV TextAsset, one per column named in the header row; a column's blank cells
/// are left out. Registers itself under its object's name, where callers find it with GetGlobal.
/// </summary>
public class CSVToCollection : MonoBehaviour
{
	public TextAsset CSVFile;

	Dictionary<string, List<string>> Lists;

	void Awake()
	{
		DBGameGlobal.SetGlobal(name, this);
	}

	void Parse()
	{
		if (Lists != null)
			return;
		Lists = new Dictionary<string, List<string>>();
		string[] lines = CSVFile.text.Replace("\r", string.Empty).Split('\n');
		List<string> columns = new List<string>();
		foreach (object field in CSVParser.ParseLine(lines[0]))
		{
			columns.Add(((string)field).Trim());
			Lists[columns[columns.Count - 1]] = new List<string>();
		}
		for (int i = 1; i < lines.Length; i++)
		{
			ArrayList fields = CSVParser.ParseLine(lines[i]);
			for (int c = 0; c < fields.Count && c < columns.Count; c++)
			{
				string value = ((string)fields[c]).Trim();
				if (value != string.Empty)
					Lists[columns[c]].Add(value);
			}
		}
	}

	/// <summary>The column's values top to bottom; empty for a column the file lacks.</summary>
	public List<string> GetList(string column)
	{
		Parse();
		List<string> list;
		return Lists.TryGetValue(column, out list) ? list : new List<string>();
	}

	/// <summary>One of the column's values, at random; empty when it has none.</summary>
	public string GetRand(string column)
	{
		List<string> list = GetList(column);
		return list.Count == 0 ? string.Empty : list[Random.Range(0, list.Count)];
	}
}
