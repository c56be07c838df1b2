using UnityEngine;

/// <summary>
/// Lerps a renderer's colour over time. The caller must keep calling Update until it returns true.
/// colorStart is the shown colour and colorEnd the hidden one.
/// </summary>
public class FadeHelper
{
	public delegate void FadeCallback(int applicationData);
	
	// This class assumes that it controls a renderer who's material has a _Color property.
	Renderer		r;
	Color			colorStart;
	Color			colorEnd;
	float			startTime;
	float			endTime;
	FadeCallback	m_fadeCallback = null;
	int				m_callbackData = -1;

	bool			bFadeIn;

	public FadeHelper(Renderer _r, Color _colorStart, Color _colorEnd, FadeCallback callback = null, int appData=-1)
	{
		m_fadeCallback = callback;
		m_callbackData = appData;
		r = _r;
		
		colorStart = new Color(_colorStart.r, _colorStart.g, _colorStart.b, _colorStart.a);
		colorEnd = new Color(_colorEnd.r, _colorEnd.g, _colorEnd.b, _colorEnd.a);
		startTime = 0.0f;
		endTime = 0.0f;
	}
	
	public bool IsFadingIn()
	{
		return bFadeIn;
	}
	
	public bool IsFading()
	{
		float time = Time.time;
		// True only inside the start-to-end window. After ForceShowHide both are 0, so this is
		// false once game time has passed 0.
		return (time >= startTime && time <= endTime);
	}
	
	/// <summary>
	/// Immediate Show or Hide; used internally or for seting status on first go.
	/// </summary>
	public void ForceShowHide( bool bShow)
	{
		if( r != null)
		{
			r.enabled = bShow;
			r.material.color = colorStart;
		}
		startTime = 0.0f;
		endTime = 0.0f;
	}

	public void StartFade(float duration, bool _bFadeIn)
	{
		// Zero duration applies colorStart at once whatever the direction, and no callback runs.
		if (duration == 0.0f)
		{
			// Immediate show/hide pass along requested state.
			bFadeIn = _bFadeIn;
			ForceShowHide(_bFadeIn);
			return;
		}

		startTime = Time.time;
		endTime = startTime + duration;
		bFadeIn = _bFadeIn;

		// Get the renderer going from our new startTime.
		Update();

		if(_bFadeIn)
		{
			// Immediately show, we want a FadeIn and will need this renderer enabled to work.
			r.enabled = true;
		}	
	}

	// Returns true if we're done fading.
	public bool Update()
	{
		// Our renderer may have been destroyed, can happen with the POP_nonmodal dialog
		if (r == null)
			return true;
		
		bool done = false;	// not done yet.
		float time = Time.time;

		float normalizedTime;
		if(IsFading())
		{
			// Example: start 2, end 4, time 3 give 0.5. A fade-out runs from start to end, a
			// fade-in from end to start.
			normalizedTime = (time - startTime) / (endTime - startTime);
			if(!bFadeIn)
			{
				r.material.SetColor("_Color", Color.Lerp(colorStart, colorEnd, normalizedTime));	// IOS crashing unless using set
			}
			else
			{
				r.material.SetColor("_Color", Color.Lerp(colorEnd, colorStart, normalizedTime));	// IOS crashing unless using set
			}
		}
		else if (time >= endTime)
		{
			if(bFadeIn)
			{
				r.material.color = colorStart;
			}
			else
			{
				r.material.color = colorEnd;
			}

			done = true;
			// Runs on every Update after endTime, not just once.
			if (m_fadeCallback != null)
			{
				m_fadeCallback(m_callbackData);
			}
		}
		return done;
	}
}
