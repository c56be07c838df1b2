/*
 * Moves the object through a chain of marker transforms. After delay, StartMovementRoutine copies
 * the markers' world positions into path, adding a closing point for EasePerLength and repeated
 * end points when straightLines is off. EasePerSegment tweens to one path point per step, each
 * step lasting the cycle time divided by the segment count; EasePerLength runs one spline tween
 * over the whole path. OnComplete follows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class WidgetTraveler : Widget
{
	#region Editor Instance Variables
	public enum TravelSegmentType { EasePerLength, EasePerSegment }
	public Transform[] pointsOfTravel;
	public float iterationsPerMinute = 60;
	public TravelSegmentType travelSegmentType = TravelSegmentType.EasePerSegment;
	public int numberOfMovements = -1;
	public GoLoopType loopType;
	public GoEaseType movementType;
	public float delay = 0f;
	public bool straightLines = true;
	#endregion
	#region Private Variables
	private int numberOfSegments { get { return pointsOfTravel.Length - 1; } }
	/// <summary>
	/// Example: 4 markers and 30 iterations per minute give 3 segments over a 2 s cycle, about
	/// 0.667 s each.
	/// </summary>
	private float lengthOfSegment { get { return ( 60.0f / iterationsPerMinute ) / numberOfSegments; } }
	private int currentSegment = 0;
	public List<Vector3> path;
	#endregion

	public override void Begin()
	{
		base.Begin();

		StartCoroutine( StartMovementRoutine() );
	}

	public IEnumerator StartMovementRoutine()
	{
		yield return new WaitForSeconds( delay );

		path = new List<Vector3>();
		for( int i = 0; i < pointsOfTravel.Length; i++ ) 
			path.Add( pointsOfTravel[i].position );
		// The closing point returns the path to its start, so one pass ends where it began.
		if( travelSegmentType == TravelSegmentType.EasePerLength )
			path.Add( path[0] );
		if( !straightLines )
		{
			// The first and last points are repeated before a curved spline is built from the
			// path.
			path.Insert( 0, path[0] );
			path.Add( path[path.Count - 1] );
		}

		transform.position = path[0];
		if( travelSegmentType == TravelSegmentType.EasePerSegment )
		{
			if( numberOfMovements >= 0 )
			{
				// A finite run takes numberOfMovements times numberOfSegments steps, one per
				// segment length.
				for( int i = 0; i < numberOfMovements * numberOfSegments; i++ )
				{
					Invoke( "TravelSegment", 0 );
					yield return new WaitForSeconds( lengthOfSegment );
				}
			}
			else
			{
				// An endless run takes its first step now and then repeats every segment length,
				// and the routine reaches OnComplete right after scheduling that.
				TravelSegment();
				InvokeRepeating( "TravelSegment", lengthOfSegment, lengthOfSegment );
			}
		}
		else
		{
			GoSpline spline = new GoSpline( path, straightLines );
			yield return StartCoroutine( Go.to( this, 60.0f / iterationsPerMinute, new GoTweenConfig().vector3PathProp( "transformPosition", spline ).setEaseType( movementType ).setIterations( numberOfMovements, loopType ).setUpdateType(GoUpdateType.FixedUpdate) ).waitForCompletion() );
		}
		OnComplete();
	}

	private void TravelSegment()
	{
		int index = 0;
		// Chooses the next path index from currentSegment. With 4 path points,
		// RestartFromBeginning at currentSegment 3 gives Repeat(4, 4) = 0, and PingPong gives
		// PingPong(4, 3) = 2; any other loop type targets index 0.
		if( loopType == GoLoopType.PingPong ) 
			index = (int) Mathf.PingPong( currentSegment + 1, path.Count - 1 );
		else if( loopType == GoLoopType.RestartFromBeginning ) 
			index = (int) Mathf.Repeat( currentSegment + 1, path.Count );
		Go.to( this, lengthOfSegment,
		      new GoTweenConfig().vector3Prop( "transformPosition", path[index] ).setEaseType( movementType ).setUpdateType(GoUpdateType.FixedUpdate) );
		currentSegment++;
	}
}
