/*
 * On Start, moves each configured scene item to its tablet placement when CameraControls.IsMobile
 * is false; on mobile the items keep the positions they have in the scene.
 */
using UnityEngine;

[System.Serializable]
public class TransformObjects
{
	public GameObject SceneItem;
	public Vector3 TabletPosition = Vector3.zero;
	
	public Transform TabletTransform;
	
	public bool UseLocal = true;
	
	public void Position()
	{		
		if( CameraControls.IsMobile() == false )
		{
			// A TabletTransform takes precedence and is copied in world space; otherwise
			// TabletPosition is applied as a local or world position according to UseLocal.
			if( TabletTransform != null )
			{
				SceneItem.transform.position = TabletTransform.position;
			}
			else
			{
				if( UseLocal )
					SceneItem.transform.localPosition = TabletPosition;
				else
					SceneItem.transform.position = TabletPosition;
			}
		}
	}
}

public class PlatformPositioner : MonoBehaviour 
{
	public TransformObjects[] SceneObjects;

	// Use this for initialization
	void Start () 
	{
		for( int i = 0; i < SceneObjects.Length; i++ )
		{
			SceneObjects[i].Position();
		}
	}
}
