/*
 * Cycles one object's material alpha between its current value and minAlpha. Each time a leg
 * finishes, the same FadeHelper is restarted for the next one. Update returns whether a fade is
 * still running.
 */
using UnityEngine;

public class FadeOutIn
{
	private FadeHelper	m_fader;
	private float			m_outDur;
	private float			m_inDur;
	private bool			m_bLoop;

	public FadeOutIn( GameObject go, float outDuration, float inDuration, float minAlpha )
	{
		m_outDur = outDuration;
		m_inDur = inDuration;
		m_bLoop = true;

		if( go.GetComponent<ParticleEmitter>() == null )
		{
			Color origColor = go.renderer.material.color;
			Color changeColor = new Color( origColor.r, origColor.g, origColor.b, minAlpha );

			m_fader = new FadeHelper( go.renderer, origColor, changeColor, null, -1 );

			// The first leg fades toward minAlpha, but it uses the in duration rather than
			// outDuration.
			m_fader.StartFade( m_inDur, false );
		}
	}

	public void SetLoop( bool bLoop )
	{
		m_bLoop = bLoop;
	}

	public bool Update()
	{
		if( m_fader == null )
		{
			return true;
		}

		if( m_fader.Update() )
		{
			// A fade-out leg follows a finished fade-in only while looping. A fade-in always
			// follows a finished fade-out, so clearing the loop flag stops the cycle after the
			// next fade-in.
			if( m_bLoop && m_fader.IsFadingIn() )
			{
				m_fader.StartFade( m_outDur, false );
			}
			else if( !m_fader.IsFadingIn() )
			{
				m_fader.StartFade( m_inDur, true );
			}
		}

		return m_fader.IsFading();
	}

	public void KillFade()
	{
		if( m_fader != null )
		{
			m_fader.ForceShowHide( true );
		}
	}
}
