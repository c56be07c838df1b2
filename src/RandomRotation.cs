/*
 * Shakes the rotation about the z axis by a random amount between minRotation and maxRotation, for
 * a random time. The shake applies to listed children, or to this object when the list is empty.
 * StartSpasmo repeats itself through Invoke after the shake time plus a random delay between
 * minDelay and maxDelay. TriggerSpasmo performs one shake without scheduling another.
 */
using UnityEngine;


public class RandomRotation : MonoBehaviour
{
	public float		maxRotation = 1.0f;
	public float		minRotation;
	public float		minTime = 0.1f;
	public float		maxTime = 0.5f;
	public float		minDelay;
	public float		maxDelay = 1.0f;
	public GameObject[]	Children;
	public bool			m_ActiveOnStart;

	void Start()
	{
		if ( m_ActiveOnStart == true )
		{
			StartSpasmo();
		}
	}
	
	private void StartSpasmo()
	{
		float newRot = Random.Range(minRotation, maxRotation);
		float newTime = Random.Range(minTime, maxTime);
		float delay = Random.Range(minDelay, maxDelay);
		
		if ( Children.Length > 0 )
		{
			foreach( GameObject go in Children )
			{
				Go.to(go.transform, newTime, new GoTweenConfig().shake(Vector3.forward * newRot, GoShakeType.Eulers));		
			}
		}
		else
		{	
			Go.to(transform, newTime, new GoTweenConfig().shake(Vector3.forward * newRot, GoShakeType.Eulers));		
		}
		// Example: a 0.3 second shake with a 0.6 second delay starts the next shake 0.9 seconds
		// later. With a non-negative delay, one shake ends before the next begins.
		Invoke("StartSpasmo", newTime + delay);
	}
	
	private void TriggerSpasmo()
	{
		float newRot = Random.Range(minRotation, maxRotation);
		float newTime = Random.Range(minTime, maxTime);
		
		if ( Children.Length > 0 )
		{
			foreach( GameObject go in Children )
			{
				Go.to(go.transform, newTime, new GoTweenConfig().shake( Vector3.forward * newRot, GoShakeType.Eulers));		
			}
		}
		else
		{	
			Go.to(transform, newTime, new GoTweenConfig().shake( Vector3.forward * newRot, GoShakeType.Eulers));		
		}
	}
}
