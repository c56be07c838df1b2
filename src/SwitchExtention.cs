/*
 * Suffix swap for one sprite; FromExtension may list comma-separated suffixes.
 */
using System;

[Serializable]
public class SwitchExtention
{
	public tk2dBaseSprite Sprite;

	public string FromExtension = string.Empty;

	public string ToExtension = string.Empty;
}
