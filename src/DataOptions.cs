/*
 * Holds an event name and the achievement name that RunAction awards when it is non-empty.
 */
using System;

[Serializable]
public class DataOptions
{
	public string FlurryEvent;
	
	public string Achievement = string.Empty;
}
