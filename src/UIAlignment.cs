/*
 * On screens wider than aspectThreshold, measured by the camera aspect, moves the camera, sets its
 * orthographic size and places each listed element at a fixed world position.
 */
using UnityEngine;

public class UIAlignment : MonoBehaviour 
{
	public float aspectThreshold;
	public Vector3 cameraPos;
	public float cameraOrtho;
	public UIAlignElement[] elements;

	// Use this for initialization
	void Start () 
	{			
		if(camera.aspect > aspectThreshold)
		{
			transform.position = cameraPos;
			camera.orthographicSize = cameraOrtho;
			
			foreach(UIAlignElement element in elements)
			{
				element.Align();
			}
		}
	}
	
	[System.Serializable]
	public class UIAlignElement
	{
		public GameObject element;
		public ShowHide elementSH;
		public Vector3 elementPosition;
		
		public void Align()
		{
			if(element != null)
			{
				element.transform.position = elementPosition;
			}
			
			if(elementSH != null)
			{
				// A ShowHide gets the position as its shown position, so later shows end up there.
				elementSH.ShowPos = elementPosition;
			}
		}
	}
}
