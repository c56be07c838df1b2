/*
 * Repeatedly tweens material color to mid-grey with a random alpha between minAlpha and maxAlpha,
 * over a random time between minTime and maxTime. The tween targets each listed child, or this
 * object when the list is empty. Objects without a _Color property are skipped. StartFlicker
 * reschedules itself with Invoke after the tween time, so each tween is followed by the next.
 */
using UnityEngine;


public class RandomFlicker : MonoBehaviour
{
	public float maxAlpha = 1.0f;
	public float minAlpha;
	public float minTime = 0.1f;
	public float maxTime = 0.5f;
	
	public bool m_ActiveOnStart;
	
	public GameObject[] Children;
	
	void Start()
	{
		if ( m_ActiveOnStart == true )
		{
			StartFlicker();
		}
	}
	
	private void StartFlicker()
	{
		float newTime = Random.Range(minTime, maxTime);
		float newAlpha = Random.Range(minAlpha, maxAlpha);
		
		if ( Children.Length > 0 )
		{
			foreach( GameObject go in Children )
			{
				if ( go.renderer != null && go.renderer.material.HasProperty("_Color") )
				{
					// RGB is fixed at 0.5 grey; only the alpha is randomized.
					Go.to( go.transform, newTime, new GoTweenConfig().materialColor( new Color(0.5f, 0.5f, 0.5f, newAlpha), GoMaterialColorType.Color ) );
				}
			}
		}
		else
		{
			if ( renderer != null && renderer.material.HasProperty("_Color") )
			{
				Go.to( transform, newTime, new GoTweenConfig().materialColor( new Color(0.5f, 0.5f, 0.5f, newAlpha), GoMaterialColorType.Color ) );
			}
		}		
		
		Invoke("StartFlicker", newTime);	
	}
}
