/*
 * Tints the renderer material of each active hidden object red and of every ScreenToInventory in
 * the scene green, so their clickable objects stand out.
 */
using UnityEngine;

public class CheatUtil : MonoBehaviour {

	public static Color hiddenObjectColor = Color.red;
	public static Color sceneItemColor = Color.green;
	
	public static void ShowColliders()
	{
		ScreenToInventory[] sceneItems = FindObjectsOfType(typeof(ScreenToInventory)) as ScreenToInventory[];
		
		// With no HiddenObjectGame instance the hidden-object pass is skipped, but scene items are
		// still tinted.
		if( HiddenObjectGame.instance != null )
		{
			for ( int i = 0; i < HiddenObjectGame.instance.HiddenObjects.Count; i++ )
			{
				if( HiddenObjectGame.instance.HiddenObjects[i].Active == true )
				{		
					HiddenObjectGame.instance.HiddenObjects[i].renderer.material.color = hiddenObjectColor;
				}
			}
		}
		
		for( int i = 0; i < sceneItems.Length; i++ )
		{			
			sceneItems[i].renderer.material.color = sceneItemColor;
		}
	}

}
