using UnityEngine;

/// <summary>
/// Exists only in cheat mode. The check runs on every enable.
/// </summary>
public class CheatItem : ScreenToInventory
{
	void OnEnable()
	{
		//destroy the cheat item if we can't use cheat
		if( DBGlobal.CheatMode == false )
		{
			Destroy( gameObject );
		}
	}
}
