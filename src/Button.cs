using System;
using UnityEngine;

/// <summary>
/// Swaps pressed and unpressed art on touch and can switch the art to locale copies found by name
/// prefix.
/// </summary>
public class Button : MonoBehaviour
{
    #region Inspector

	public GameObject Pressed;
	public GameObject Unpressed;

	// Keep dynamic for use when language changes.
	public Vector3 OffscreenPos;

	public bool bTracking;	// true if we're pressed.

	public HotSpot theHotSpot;

	private bool pendingEndTrack;
	private float endTrackTime;
	#endregion
    #region Main Methods

    private void Awake()
    {
        if(theHotSpot == null)
            theHotSpot = GetComponent<HotSpot>();
    }

	void OnDisable()
	{
	}

	/// <summary>
	/// Enables Appropriate button art for the specified locale.
	/// </summary>
	void LoadPrefixButtons(string strPrefix)
	{
		if (Pressed != null)
		{
			// Locale art is looked up as prefix plus the current art's name. If it is missing, the
			// current art stays and a log line is written.
			string strArtObjectName = strPrefix + Pressed.name;
			GameObject localeArtObject = GameObject.Find(strArtObjectName);
			if (localeArtObject == null)
			{
				Debug.Log("Can't find locale Button " + strArtObjectName);
			}
			else
			{
				Vector3 pos = Pressed.transform.position;
				// Pressed gets 0.11 and unpressed 0.1 off z, so the pressed art ends 0.01 lower in
				// z than the unpressed art.
				pos.z -= .11f;
				localeArtObject.transform.position = pos;
			
				// The old pressed art is hidden, but the old unpressed art is left as it is.
				Pressed.renderer.enabled = false;
				Pressed = localeArtObject;
			}
		}
				
		if (Unpressed != null)
		{
			Debug.Log("Unpressed " + Unpressed.name);
			string strArtObjectName = strPrefix + Unpressed.name;
			GameObject localeArtObject = GameObject.Find(strArtObjectName);
			if (localeArtObject == null)
			{
				Debug.Log("Can't find locale button " + strArtObjectName);
			}
			else
			{
				Vector3 pos = Unpressed.transform.position;
				pos.z -= .1f;
				localeArtObject.transform.position = pos;
			
				Unpressed = localeArtObject;
			}
		}
		else
		{
			// With no Unpressed set, this object's own name is looked up and the found art becomes
			// Unpressed.
			string strArtObjectName = strPrefix + this.gameObject.name;
			GameObject localeArtObject = GameObject.Find(strArtObjectName);
			if (localeArtObject == null)
			{
				Debug.Log("Can't find locale button " + strArtObjectName);
			}
			else
			{
				Vector3 pos = this.gameObject.transform.position;
				pos.z -= .1f;
				localeArtObject.transform.position = pos;
			
				Unpressed = localeArtObject;
			}
		}

	}//end LoadPrefixButtons()

	void Update()
	{
		if (pendingEndTrack && Time.time > endTrackTime)
		{
			pendingEndTrack = false;
			PressedToUnpressed();
		}
	}

	public void OnInput(FGEvent message)
	{
		if (message.type == FGEvent.Type.OnPress)
		{
			if( !bTracking )
			{
				UnpressedToPressed();
			}
			
		}
		else if (message.type == FGEvent.Type.OnTap)	// Sometimes we don't get an OnPress for quick taps.
		{
			// A tap presses now and queues the release for Update 0.2 s later, since an OnRelease
			// may not follow.
			if( !bTracking )
			{
				UnpressedToPressed();
			}
			
			// Hacked code to get around not releasing button art.
			pendingEndTrack = true;
			endTrackTime = Time.time + .2f;	// End this activity in 200ms.
		}
		else if (message.type == FGEvent.Type.OnRelease)
		{
			if( bTracking )
			{
				PressedToUnpressed();
			}
		}
    }
    #endregion
    #region Virtual Methods

	// Gets a chance to override the tap action.
	public virtual bool TapOverride()
	{
		return false;	// Default is not overridden;
	}

	public virtual void PressOverride()
	{
		
	}

	private void UnpressedToPressed()
	{
		if(!bTracking)
		{
			// Runs before bTracking is set.
			PressOverride ();
			
			bTracking = true;

			// We still need to do this, even in 3D, since we use 2D textures even in 3D game levels.
			if( Pressed != null )
			{
				// Saves the pressed art's resting spot for PressedToUnpressed. The art takes the
				// button's x and y and keeps its own z.
				OffscreenPos = Pressed.transform.position;
				Vector3 onScreenPos = transform.position;
				onScreenPos.z = Pressed.transform.position.z;
				Pressed.transform.position = onScreenPos;
				
				if(Unpressed != null)
				{
					// Moved in local space and moved back by +40 on release. bTracking keeps these
					// moves paired.
					Unpressed.transform.Translate(-40f, -40f, 0);
				}
				
			}
		}
	}

	protected void PressedToUnpressed()
	{
		if(bTracking)
		{
			// Needed even in 3D as well.
			bTracking = false;
				
			if( Pressed != null )
			{
				Pressed.transform.position = OffscreenPos;

				if(Unpressed != null)
				{
					Unpressed.transform.Translate(40f, 40f, 0);
				}
			}
			
		}
		
	}
    #endregion

}
