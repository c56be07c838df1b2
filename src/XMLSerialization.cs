using System;
using System.IO;
using System.Xml.Serialization;

/// <summary>
/// Reads an object of the given type from an XML file; null when the file is missing or unreadable.
/// </summary>
public class XMLSerialization
{
	public static object deserializeObjectFromFile(string path, Type type)
	{
		if (!File.Exists(path))
			return null;
		try
		{
			using (FileStream stream = File.OpenRead(path))
			{
				return new XmlSerializer(type).Deserialize(stream);
			}
		}
		catch (InvalidOperationException)
		{
			return null;
		}
	}
}
