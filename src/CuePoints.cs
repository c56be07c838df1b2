using UnityEngine;
using System.Xml.Serialization;

/// <summary>
/// Same XML layout as Subtitles, loaded the same way.
/// </summary>
[XmlRoot("CuePointsCollection")]
public class CuePoints
{
    [XmlArray("CuePoints")]
	[XmlArrayItem("Subtitle")]
    public Subtitle[] Subtitle;

    public static CuePoints Load(string path)
    {
        return XMLSerialization.deserializeObjectFromFile(path, typeof(CuePoints)) as CuePoints;
    }
}
