/*
 * Fades one object's material from its current color to the same RGB at zero alpha. When the fade
 * completes, it can deactivate the object, destroy it, or both. Objects with a ParticleEmitter or
 * without a _Color property get no fader. For those, Update returns true at once and neither the
 * disable step nor the destroy step runs.
 */
using UnityEngine;

public class FadeOut
{
	private FadeHelper	m_fE;
	private GameObject	m_gameObj;
	private bool			m_bDisableGOOnFinish;
	private bool			m_bDestroyGOOnFinish;

	public FadeOut( GameObject go, float dur, bool bDisableGOOnFinish, bool bDestroyGOOnFinish = false, FadeHelper.FadeCallback callback = null, int appData = -1 )
	{
		m_bDisableGOOnFinish = bDisableGOOnFinish;
		m_bDestroyGOOnFinish = bDestroyGOOnFinish;
		m_gameObj = go;

		if( go.GetComponent<ParticleEmitter>() == null && go.renderer.material.HasProperty("_Color"))
		{
			Color origColor = go.renderer.material.color;
			Color changeColor = new Color( origColor.r, origColor.g, origColor.b, 0.0f );

			m_fE = new FadeHelper( go.renderer, origColor, changeColor, callback, appData );
			m_fE.StartFade( dur, false );
		}
	}
	
	public bool Update()
	{
		if( m_fE == null )
		{
			return true;
		}

		if( m_fE.Update() )
		{
			if( m_bDisableGOOnFinish )
			{
				m_gameObj.SetActive( false );
			}

			if( m_bDestroyGOOnFinish )
			{
				// Runs after the disable step, so setting both flags deactivates the object and
				// then destroys it.
				GameObject.Destroy( m_gameObj );
			}

			return true;
		}
		return false;
	}
}
