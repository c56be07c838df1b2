/*
 * Drag-driven slider whose handle stays on the segment between two marker transforms and reports
 * its position as a value between minValue and maxValue. Start measures the bounding box of the
 * two markers, picks the axis with the larger extent, places the handle at defaultValue and
 * broadcasts. A drag moves the handle to the hit point, Align optionally snaps it, projects it
 * onto the marker line and clamps it, and SendMessages maps the handle's axis coordinate back into
 * the value range for each registered target. SetValue maps the other way, so it relies on the box
 * and axis fields that Start computes first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Controls a slider that moves between two positions and broadcasts its value to listeners.
/// </summary>
/// 
public class UIWidgetSlider : UIWidget
{
	/// <summary>
	/// SnapTo makes Align round the handle to snapIncrementsOptional evenly spaced stops;
	/// Continuous leaves it wherever the drag put it.
	/// </summary>
	[Serializable] public enum FGSliderSlideType { Continuous, SnapTo }

	public float currentValue
	{
		get { return _currentValue; }
		// Setting the property moves the handle; reading it returns the last value given to
		// SetValue, since drags do not update _currentValue.
		set { SetValue( value ); }
	}

	public Transform zeroPosition;
	public Transform onePosition;
	public FGSliderSlideType sliderType = FGSliderSlideType.Continuous;
	public List<MethodReflects> messages = new List<MethodReflects>();
	public int snapIncrementsOptional = 10;
	public float minValue = 0;
	public float maxValue = 1f;
	public float defaultValue = 1f;
	public List<MethodReflects> onDragBeginMessages = new List<MethodReflects>();
	public List<MethodReflects> onDragEndMessages = new List<MethodReflects>();
	float _currentValue = 1f;
	/// <summary>
	/// True when the markers lie farther apart in x than in y; it selects the axis used for value
	/// mapping, snapping and the projection line.
	/// </summary>
	bool xBasedSlider = true;

	float minX;
	float minY;
	float maxX;
	float maxY;

	void Start()
	{
		minX = Mathf.Min( zeroPosition.position.x, onePosition.position.x );
		minY = Mathf.Min( zeroPosition.position.y, onePosition.position.y );
		maxX = Mathf.Max( zeroPosition.position.x, onePosition.position.x );
		maxY = Mathf.Max( zeroPosition.position.y, onePosition.position.y );
		// Example: markers at (0,0) and (4,1) give an x extent of 4 against a y extent of 1, so
		// the slider works along x; equal extents choose y.
		xBasedSlider = Mathf.Abs( maxX - minX ) > Mathf.Abs( maxY - minY );

		currentValue = defaultValue;
		Align();
		SendMessages();
	}

	public void OnDrag( DragGesture gesture )
	{
		// raycast to see where this was, align to either the x or y axis depending on rotation, and broadcast messages if that position has changed
		Calculate( gesture );
	}

	private void Calculate( DragGesture gesture = null )
	{
		var oldPosition = transform.position;
		// The handle jumps to the world hit point of the drag, keeping its own depth, before Align
		// pulls it back onto the track.
		var nextPosition = gesture.Hit.point;
		nextPosition.z = transform.position.z;
		transform.position = nextPosition;

		Align();

		// Moves past a clamped end send nothing; the begin and end of a drag always send.
		if( oldPosition != transform.position || gesture.Phase != ContinuousGesturePhase.Updated )
			SendMessages( gesture );
	}

	public void SetValue( float newValue )
	{
		_currentValue = newValue;
		var nextPosition = transform.position;
		if( xBasedSlider )
		{
			// Example: minX 0, maxX 4, minValue 0, maxValue 10 and newValue 5 give x = 0 + 4 * 0.5
			// = 2. minValue always maps to the smaller coordinate, whichever marker is
			// zeroPosition, and values outside the range are clamped by Align.
			nextPosition.x = minX + Mathf.Abs( maxX - minX ) * ( ( newValue - minValue ) / Mathf.Abs( minValue - maxValue ) );
		}
		else
		{
			nextPosition.y = minY + Mathf.Abs( maxY - minY ) * ( ( newValue - minValue ) / Mathf.Abs( minValue - maxValue ) );
		}
		transform.position = nextPosition;
		Align();
	}

	private void SendMessages( DragGesture gesture = null )
	{
		var axisMin = xBasedSlider ? minX : minY;
		var axisMax = xBasedSlider ? maxX : maxY;
		var axisPosition = xBasedSlider ? transform.position.x : transform.position.y;
		// The handle at the smaller coordinate reports 0, at the larger reports 1, as SetValue places it.
		var value = ( axisPosition - axisMin ) / ( axisMax - axisMin );


		var diff = Mathf.Abs( minValue - maxValue );

		// value is between 0 and 1.0, so we need to transform that over the range
		value = minValue + ( value * diff );

		// Each target receives the mapped value through Unity's SendMessage; null entries and
		// entries without a target are skipped in this list.
		if( messages.Count > 0 )
		{
			foreach( var reflect in messages )
			{
				if( reflect != null && reflect.reflectTo != null )
				{
					reflect.reflectTo.SendMessage( reflect.methodName, value );
				}
			}
		}

		// The Started and Ended phases additionally notify the begin and end lists with the same
		// value, after the regular messages.
		if( gesture != null && gesture.Phase == ContinuousGesturePhase.Started )
		{
			foreach( var reflect in onDragBeginMessages )
			{
				reflect.reflectTo.SendMessage( reflect.methodName, value );
			}
		}

		if( gesture != null && gesture.Phase == ContinuousGesturePhase.Ended )
		{
			foreach( var reflect in onDragEndMessages )
			{
				reflect.reflectTo.SendMessage( reflect.methodName, value );
			}
		}

	}

	private void Align()
	{
		var result = transform.position;

		// For snap-to sliders only
		if( sliderType == FGSliderSlideType.SnapTo )
		{
			float val = -1;
			var posVal = xBasedSlider ? result.x - minX : result.y - minY;
			var sliderBasedWidth = xBasedSlider ? maxX - minX : maxY - minY;
			// Example: width 4, 10 increments and posVal 1.3 give Round(3.25) = 3 stops of 0.4, so
			// 1.2, which then gets the axis minimum added and is clamped into the box.
			val = Mathf.Round( (posVal / sliderBasedWidth ) * snapIncrementsOptional ) * (sliderBasedWidth / snapIncrementsOptional );
			val += xBasedSlider ? minX : minY;
			val = Mathf.Clamp( val, xBasedSlider ? minX : minY, xBasedSlider ? maxX : maxY );
			if( xBasedSlider )
			{
				result.x = val;
			}
			else
			{
				result.y = val;
			}
		}

		if( xBasedSlider )
		{
			// A vertical line through the handle's x is intersected with the infinite line through
			// the two markers, giving the track point at that x; the two points only need to be
			// distinct, and the clamp below keeps the result within the markers' box.
			result = IntersectPoint(
				new Vector2( result.x, minY - 1000f ),
				new Vector2( result.x, maxY + 1000f ),
				new Vector2( zeroPosition.position.x, zeroPosition.position.y ),
				new Vector2( onePosition.position.x, onePosition.position.y ) );
		}
		else
		{
			result = IntersectPoint(
				new Vector2( minX - 1000f, result.y ),
				new Vector2( maxX + 1000f, result.y ),
				new Vector2( zeroPosition.position.x, zeroPosition.position.y ),
				new Vector2( onePosition.position.x, onePosition.position.y ) );

		}


		result.x = Mathf.Clamp( result.x, minX, maxX );
		result.y = Mathf.Clamp( result.y, minY, maxY );

		// IntersectPoint yields a Vector2, so converting it back sets z to zero; the handle's own
		// depth is restored here.
		result.z = transform.position.z;
		transform.position = result;

	}

	/// <summary>
	/// Intersection of the infinite lines p1-p2 and p3-p4 by the determinant formula; parallel or
	/// coincident lines give a zero denominator and return the origin.
	/// </summary>
	Vector2 IntersectPoint( Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4 )
	{
		var x1 = p1.x;
		var x2 = p2.x;
		var x3 = p3.x;
		var x4 = p4.x;
		var y1 = p1.y;
		var y2 = p2.y;
		var y3 = p3.y;
		var y4 = p4.y;

		float denominator = ( x1 - x2 ) * ( y3 - y4 ) - ( y1 - y2 ) * ( x3 - x4 );
		if( denominator == 0 )
			return Vector3.zero;
		else
		{
			var x = x1 * y2 - y1 * x2;
			var y = x3 * y4 - y3 * x4;
			return new Vector2( ( x * ( x3 - x4 ) - ( x1 - x2 ) * y ) / denominator, ( x * ( y3 - y4 ) - ( y1 - y2 ) * y ) / denominator );

		}
	}
}
