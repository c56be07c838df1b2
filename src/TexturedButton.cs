using UnityEngine;

public class TexturedButton : HotSpot
{
	private Texture Default;

	public Texture Pressed;

	public Texture Disabled;

	public bool bTracking;

	public bool bDisabled;

	private bool pendingEndTrack;

	private float endTrackTime;

	public virtual bool TapOverride()
	{
		return false;
	}

	public virtual void PressOverride()
	{
	}

	private void Awake()
	{
		Default = renderer.sharedMaterial.mainTexture;
	}

	private void OnEnable()
	{
		AddInputDelegate(InputDelegate);
	}

	private void OnDisable()
	{
		RemoveInputDelegate(InputDelegate);
	}

	/// <summary>
	/// The release is deferred about 0.2 seconds after a tap, so the pressed texture stays visible
	/// briefly.
	/// </summary>
	private void Update()
	{
		// This is a hack because the menu can navigate without a touch release event
		// First press is handled normally
		// If we get a second click event pending release, keep the pressed state alive for 
		// a brief amount of time so that the new highlight is visible
		if(pendingEndTrack && Time.time > endTrackTime)
		{
			pendingEndTrack = false;
			PressedToUnpressed();
		}
	}

	public void InputDelegate(FGEvent message)
	{
		if (!bDisabled)
		{
			// The bTracking check means a press arriving while already pressed does not call
			// PressOverride again.
			if (message.type == FGEvent.Type.OnPress && !bTracking)
			{
				UnpressedToPressed();
			}
			
			if(message.type == FGEvent.Type.OnTap)
			{
				if( !bTracking )
				{ 
					UnpressedToPressed();
				}
				
				pendingEndTrack = true;
				endTrackTime = Time.time + 0.2f;
			}
			
			// A release or drag end while pressed restores the texture at once; a pending tap
			// timer then finds bTracking false and does nothing.
			if (message.type == FGEvent.Type.OnRelease)
			{
				if (bTracking)
				{
					PressedToUnpressed();
				}
			}
			else if (message.type == FGEvent.Type.OnDragEnd && bTracking)
			{
				PressedToUnpressed();
			}
		}
	}

	private void UnpressedToPressed()
	{
		if (!bTracking)
		{
			PressOverride();
			bTracking = true;
			if (Pressed != null)
			{
				// The texture is swapped on the shared material, so every renderer using that
				// material changes with it.
				renderer.sharedMaterial.mainTexture = Pressed;
			}
		}
	}

	protected void PressedToUnpressed()
	{
		if (bTracking)
		{
			bTracking = false;
			if (Pressed != null)
			{
				renderer.sharedMaterial.mainTexture = Default;
			}
		}
	}

	public void ButtonState(int stateVal)
	{
		// A state of 0 disables the button; any other value re-enables it with the default
		// texture.
		switch (stateVal)
		{
			case 0:
				bDisabled = true;
				renderer.sharedMaterial.mainTexture = Disabled;
				break;
			default:
				bDisabled = false;
				renderer.sharedMaterial.mainTexture = Default;
				break;
		}
	}
}
