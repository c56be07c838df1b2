using System.Collections;
using System.Text;

/// <summary>
/// Splits one CSV line into its fields. Fields may be quoted; a doubled quote inside quotes is a
/// literal quote, and commas inside quotes stay in the field.
/// </summary>
public class CSVParser
{
	public static ArrayList ParseLine(string line)
	{
		ArrayList fields = new ArrayList();
		StringBuilder field = new StringBuilder();
		bool quoted = false;
		for (int i = 0; i < line.Length; i++)
		{
			char c = line[i];
			if (quoted)
			{
				if (c == '"' && i + 1 < line.Length && line[i + 1] == '"')
				{
					field.Append('"');
					i++;
				}
				else if (c == '"')
					quoted = false;
				else
					field.Append(c);
			}
			else if (c == '"')
				quoted = true;
			else if (c == ',')
			{
				fields.Add(field.ToString());
				field.Length = 0;
			}
			else
				field.Append(c);
		}
		fields.Add(field.ToString());
		return fields;
	}
}
