/*
 * Declares a property attribute carrying one string, ButtonText, empty by default.
 */
using UnityEngine;

public class SetVectorAttribute : PropertyAttribute
{
	public string ButtonText = string.Empty;
}
