/*
 * After waiting delay seconds, shakes the transform's rotation for half a second scaled by
 * punchFactor; OnComplete runs as soon as the shake starts.
 */
using UnityEngine;
using System.Collections;

public class WidgetPunch : Widget
{
	#region Editor Instance Variables
	public float punchFactor = 1;
	public float delay = 0f;
	#endregion

	public override void Begin()
	{
		base.Begin();
		StartCoroutine( StartMovementRoutine() );
	}

	public IEnumerator StartMovementRoutine()
	{
		yield return new WaitForSeconds( delay );

		Go.to( transform, 0.5f, new GoTweenConfig().shake( Vector3.one * punchFactor, GoShakeType.Eulers,1,true ) );
		OnComplete();
	}
}
