using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A table read from a CSV TextAsset: the header row names the columns, the first column is the
/// row's key. Registers itself under its object's name, where callers find it with GetGlobal.
/// </summary>
public class CSVToDictionary : MonoBehaviour
{
	public TextAsset CSVFile;

	protected List<string> Columns;
	protected List<string> RowKeys = new List<string>();
	protected Dictionary<string, List<string>> Rows = new Dictionary<string, List<string>>();

	void Awake()
	{
		DBGameGlobal.SetGlobal(name, this);
	}

	/// <summary>The keys in row order.</summary>
	public List<string> Keys
	{
		get
		{
			Parse();
			return RowKeys;
		}
	}

	protected virtual string RowKey(ArrayList fields)
	{
		return (string)fields[0];
	}

	protected void Parse()
	{
		if (Columns != null)
			return;
		string[] lines = CSVFile.text.Replace("\r", string.Empty).Split('\n');
		Columns = new List<string>();
		foreach (object field in CSVParser.ParseLine(lines[0]))
			Columns.Add(((string)field).Trim());
		for (int i = 1; i < lines.Length; i++)
		{
			if (lines[i].Trim() == string.Empty)
				continue;
			ArrayList fields = CSVParser.ParseLine(lines[i]);
			List<string> row = new List<string>();
			foreach (object field in fields)
				row.Add(((string)field).Trim());
			string key = RowKey(fields);
			if (!Rows.ContainsKey(key))
				RowKeys.Add(key);
			Rows[key] = row;
		}
	}

	/// <summary>The cell of a row and column; empty when either is missing.</summary>
	public string GetData(string key, string column)
	{
		Parse();
		List<string> row;
		int index = Columns.IndexOf(column);
		if (index < 0 || !Rows.TryGetValue(key, out row) || index >= row.Count)
			return string.Empty;
		return row[index];
	}

	public int GetDataAsInt(string key, string column)
	{
		return Mathf.FloorToInt(GetDataAsFloat(key, column));
	}

	public float GetDataAsFloat(string key, string column)
	{
		float value;
		return float.TryParse(GetData(key, column), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value) ? value : 0f;
	}
}
