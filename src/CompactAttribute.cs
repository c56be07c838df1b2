/*
 * Declares a marker property attribute that holds no data.
 */
using UnityEngine;

public class CompactAttribute : PropertyAttribute
{
	public CompactAttribute()
	{
	}
}
