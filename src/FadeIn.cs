/*
 * Fades one object's material in, from its current RGB at zero alpha to the same RGB at full
 * alpha. Objects with a ParticleEmitter or without a _Color property get no fader. For those,
 * Update reports done at once; otherwise callers poll Update until it returns true.
 */
using UnityEngine;

public class FadeIn
{
	private FadeHelper m_fE;
	
	public FadeIn( GameObject go, float dur, FadeHelper.FadeCallback callback = null, int appData = -1 )
	{
		if( go.GetComponent<ParticleEmitter>() == null && go.renderer.material.HasProperty("_Color"))
		{
			Color changeColor = go.renderer.material.color;
			changeColor.a = 1.0f;
			Color origColor = new Color( changeColor.r, changeColor.g, changeColor.b, 0.0f );

			m_fE = new FadeHelper( go.renderer, changeColor, origColor, callback, appData );
			m_fE.StartFade( dur, true );
		}
	}
	
	public bool Update()
	{
		if( m_fE == null )
		{
			return true;
		}

		return m_fE.Update();
	}
}
