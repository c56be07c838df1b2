using UnityEngine;
using System;

/// <summary>
/// Shows one of several image copies at this object's position; the index -1 means nothing is
/// shown.
/// </summary>
public class MultiStateToggle : MonoBehaviour {

	public bool Persist = false;
	public int ImageIndex0Based = -1;
	
	public GameObject[] theImageList;

	public ActionOnHelper ActionOnToggle; 

	public string objGUID = Guid.NewGuid().ToString();
	
	private Vector3[] localPositions;
	
	private int bDestroyed = 0;
    
	public int TogglePosition
	{
		get { return this.ImageIndex0Based;}
	}
	
	// Use this for initialization
	void Start () {
		// Persist sets up the saved states and such
		if (Persist)
		{
			// The saved index is keyed by objGUID within the current chapter, and the field's
			// value is the default when nothing is saved.
			ImageIndex0Based = GameSave.GetChapterInt(objGUID, ImageIndex0Based);
			bDestroyed = GameSave.GetChapterInt(objGUID+"destroyed", 0);
		}
		// Each listed image is replaced by a clone under the same parent, so moving an image never
		// moves the original asset.
		for(int ii = 0; ii < theImageList.Length; ++ii)
		{
			var original = theImageList[ii];
			theImageList[ii] = (GameObject)Instantiate(original);
			theImageList[ii].transform.parent = original.transform.parent ;
			theImageList[ii].transform.localPosition = original.transform.localPosition;
		}
		
		// record and set all starting positions and such
		localPositions = new Vector3[theImageList.Length];
		// Home positions are recorded after cloning, and Toggle uses them to park an image again
		// when it is switched off.
		for(int ii = 0; ii < theImageList.Length; ++ii)
		{
			localPositions[ii] = theImageList[ii].transform.localPosition;
		}
		if (ImageIndex0Based != -1)
		{
			ShowIt ();
		}
	}
	
	public void DisableToggle()
	{
		// Toggle it Off! The shown image goes home and, with Persist, the -1 index is saved.
		Toggle(-1);
		bDestroyed = 1;
		if(Persist)
			GameSave.SetChapterInt(objGUID+"destroyed", bDestroyed);

	}
	public void Toggle(int imageIndex)
	{
		if (theImageList == null) return;
		
		if (imageIndex != ImageIndex0Based)
		{
			// The previous image goes back to its recorded home position before the index changes.
			if (ImageIndex0Based != -1)
			{
				// turn the old one off
				theImageList[ImageIndex0Based].transform.localPosition =  localPositions[ImageIndex0Based];
			}
			ImageIndex0Based = imageIndex;
			if (Persist == true)
			{
				GameSave.SetChapterInt(objGUID, imageIndex);
			}

			
			// Toggling to -1 hides the current image without showing a new one or running
			// ActionOnToggle.
			if (ImageIndex0Based != -1)
			{
				ShowIt ();
			
				// we are not clicking to empty so do the toggle action!
				if (ActionOnToggle != null)
				{
					ActionOnToggle.RunAction(gameObject);
				}
			}
			
			
		}
	}
	public void ToggleNext()
	{
		var index = ImageIndex0Based;
		// Cycles through the images, e.g. with 3 images: 0 -> 1 -> 2 -> 0. Starting from -1, the
		// next index is 0.
		if (ImageIndex0Based+1 == theImageList.Length)
		{
			index = 0;
		}
		else
		{
			index++;
		}
		Toggle(index);
	}
	void ShowIt()
	{
		var image = theImageList[ImageIndex0Based];
		
		var newPos = gameObject.transform.position;
		// Keeps the image's own depth, so only x and y follow this object.
		newPos.z = image.transform.position.z;            
		image.transform.position = newPos;		
	}
	
	
}
