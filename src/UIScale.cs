/*
 * On screens no wider than pixelWidthThreshold in camera pixels, applies each element's alternate
 * local position and scale, both to the object and to a ShowHide's shown position.
 */
using UnityEngine;

public class UIScale : MonoBehaviour 
{
	public float pixelWidthThreshold;
	public UIScaleElement[] elements;

	// Use this for initialization
	void Start () 
	{			
		if(camera.pixelWidth <= pixelWidthThreshold)
		{
			foreach(UIScaleElement element in elements)
			{
				element.Scale();
			}
		}
	}
	
	[System.Serializable]
	public class UIScaleElement
	{
		public GameObject element;
		public ShowHide elementSH;
		public Vector3 elementLocalPosition;
		public Vector3 elementScale;
		
		public void Scale()
		{
			if(element != null)
			{
				// A zero vector means "leave unchanged", so a position or scale of exactly zero
				// can never be applied.
				if(elementLocalPosition != Vector3.zero)
				{
					element.transform.localPosition = elementLocalPosition;
				}
				
				if(elementScale != Vector3.zero)
				{
					element.transform.localScale = elementScale;
				}
			}
			
			if(elementSH != null)
			{
				// Sets ShowPos so later shows use the new position, and scales the ShowHide's own
				// transform.
				if(elementLocalPosition != Vector3.zero)
				{
					elementSH.ShowPos = elementLocalPosition;
				}
				
				if(elementScale != Vector3.zero)
				{					
					elementSH.transform.localScale = elementScale;
				}
			}
		}
	}
}
