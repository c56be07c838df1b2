using UnityEngine;
using System.Xml.Serialization;

/// <summary>
/// Same XML layout as Subtitles, loaded through Persist instead.
/// </summary>
[XmlRoot("CuePointsCollection")]
public class CuePoints
{
    [XmlArray("CuePoints")]
	[XmlArrayItem("Subtitle")]
    public Subtitle[] Subtitle;

    public static CuePoints Load(string path)
    {
        return Persist.deserializeObjectFromFile(path, typeof(CuePoints)) as CuePoints;
    }
}
