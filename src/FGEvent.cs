/*
 * Bundles one gesture or finger input into a value for listeners: its kind, the raycast hit, the
 * screen position and the selected object. The two Create overloads fill these shared fields from
 * either a Gesture or a FingerEvent. Only the source field that matches the overload is set; the
 * other keeps its default.
 */
using UnityEngine;

/// <summary>
/// FGEvent
/// 
/// Should be easy to support more gestures by adding something to Type.
/// 
/// </summary>
public struct FGEvent
{
	[System.Serializable]
	public enum Type
	{
		OnTap,
		OnDoubleTap,
		OnDragBegin,
		OnDrag,
		OnDragEnd,
		OnPinchBegin,
		OnPinchMove,
		OnPinchEnd,
		OnRotationBegin,
		OnRotationMove,
		OnRotationEnd,
		OnSwipeBegin,
		OnSwipeEnd,
		OnSwipe,
		OnLongPress,
		OnTwist,
		OnPress,
		OnRelease,
		/// <summary>
		/// OnClick has the same value as OnTap, so either name matches a tap event, and a switch
		/// cannot list both as separate cases.
		/// </summary>
		OnClick = OnTap
	}

	public Type type;
	
	public Gesture gesture;
	public FingerEvent fingerEvent;
	
	public RaycastHit Hit;
	public Vector2 Position;
	public GameObject Selection;
	
	/// <summary>
	/// Rotation is set only for OnTwist events and stays 0 for every other type.
	/// </summary>
	public float Rotation;
	
	public static FGEvent Create (Gesture gesture, Type type)
	{
		FGEvent outEvent;
		outEvent = new FGEvent ();
		outEvent.gesture = gesture;
		outEvent.type = type;
		outEvent.Hit = gesture.Hit;
		// The position comes from whichever finger GetOldest returns among the gesture's fingers.
		outEvent.Position = gesture.Fingers.GetOldest ().Position;
		outEvent.Selection = gesture.Selection;
		
		if (type == Type.OnTwist) {
			// For OnTwist the gesture is read as a TwistGesture, and its TotalRotation is copied.
			outEvent.Rotation = (gesture as TwistGesture).TotalRotation;
		}

		return outEvent;
	}
	
	public static FGEvent Create (FingerEvent fingerEvent, Type type)
	{
		FGEvent outEvent = new FGEvent ();
		outEvent.fingerEvent = fingerEvent;
		outEvent.type = type;
		outEvent.Hit = fingerEvent.Hit;
		outEvent.Position = fingerEvent.Position;
		outEvent.Selection = fingerEvent.Selection;
		return outEvent;
	}
}
