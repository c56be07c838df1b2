/*
 * Deserializes a subtitle list from an XML file whose CuePointsCollection root holds Subtitle
 * items inside a CuePoints element.
 */
using UnityEngine;
using System.Xml.Serialization;


[XmlRoot("CuePointsCollection")]
public class Subtitles
{
	[XmlArray("CuePoints")]
	[XmlArrayItem("Subtitle")]
	public Subtitle[] Subtitle;

	public static Subtitles Load( string path )
	{
		return XMLSerialization.deserializeObjectFromFile( path, typeof( Subtitles ) ) as Subtitles;
    }
}
