/*
 * One cue entry; delay parses Time with float.Parse on each read, so a non-numeric Time throws
 * there.
 */
using UnityEngine;

public class Subtitle
{
	public float delay
	{
		get
		{
			return float.Parse ( Time );
		}
	}
	public string Time;
	public string Speaker;
	public string Text;
}
