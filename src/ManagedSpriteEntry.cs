/*
 * Target sprite for a switch; a negative SpriteID or no Collection skips it.
 */
using System;

[Serializable]
public class ManagedSpriteEntry
{
	public SpriteController Controller;

	public tk2dSpriteCollectionData Collection;

	public int SpriteID = -1;
}
