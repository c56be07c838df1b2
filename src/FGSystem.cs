/*
 * Turns recognizer callbacks into static C# events and "OnInput" messages to the selected objects.
 * Each handler raises its typed static event first, then calls one of two OnInput overloads. These
 * wrap the input in an FGEvent, raise OnInputEvent, and SendMessage it to the selected GameObject.
 * The single live instance is kept in DBGlobal.fgSystem: it is registered in OnEnable and cleared
 * in OnDisable. The raycast camera list lives on rayCaster, and SetupCameras rebuilds it whenever
 * a level loads.
 */
using UnityEngine;

[AddComponentMenu("GestureWorks/FGSystem")]
[RequireComponent (typeof(TapRecognizer))]
[RequireComponent (typeof(DragRecognizer))]
[RequireComponent (typeof(PinchRecognizer))]
[RequireComponent (typeof(SwipeRecognizer))]
[RequireComponent (typeof(LongPressRecognizer))]
[RequireComponent (typeof(TwistRecognizer))]


public class FGSystem : MonoBehaviour
{
	// Events
	
	public delegate void FGEventEvent(FGEvent message);

	/// <summary>
	/// Every forwarded input reaches OnInputEvent as an FGEvent before it is sent to the selected
	/// object. Gesture inputs arrive only if they pass OnInput's state filter.
	/// </summary>
	public static event FGEventEvent OnInputEvent;

	// Static access to singleton instance
	public static FGSystem instance {	get { return DBGlobal.fgSystem; }}
	
	// Array of cameras the system can raycast into.
	public static Camera[] cameras {
		get {
			// Reading or writing needs an FGSystem to have been enabled, because instance is read
			// from DBGlobal.fgSystem.
			return instance.rayCaster.Cameras;
		}
		set {
			instance.rayCaster.Cameras = value;
		}
	}
	
	public static Camera UICamera { 
	    // After SetupCameras this is the camera with the highest depth. It falls back to
	    // Camera.main when the list is empty.
	    get { return cameras.Length > 0 ? cameras [0] : Camera.main; }
	}
	
	// Adds camera to the cam list on the rayCaster, position, if specified, identifies where in the array to save the camera, if not specified, the camera is just added to the list.
	public static void AddCamera (Camera camera, int position = -1)
	{
		// The array is copied into a list and a new array is assigned back, so the rayCaster's
		// array is replaced rather than edited.
		System.Collections.Generic.List<Camera> list = new System.Collections.Generic.List<Camera> (instance.rayCaster.Cameras);
		if (position < 0) {
			list.Add (camera);
		} else {
			// List.Insert throws ArgumentOutOfRangeException when position is greater than the
			// current camera count.
			list.Insert (position, camera);
		}
		cameras = list.ToArray ();
	}
	
	public static void SetupCameras ()
	{
		System.Collections.Generic.List<Camera> allCams = new System.Collections.Generic.List<Camera> (Camera.allCameras);
		// Higher depth sorts first, and null entries go last. For example, depths 1, -1 and 0 come
		// out as 1, 0, -1.
		allCams.Sort (CameraSort);
		cameras = allCams.ToArray ();
	}
	
	private static int CameraSort (Camera a, Camera b)
	{
		// A null a adds 1, placing it after b. A null b subtracts 1. When both are null the result
		// is 0. For two cameras, the one with the greater depth returns -1 and sorts first.
		int result = 0;
		if (a == null) {
			result++;
		}
		if (b == null) {
			result--;
		}
		if (a != null && b != null) {
			result += a.depth > b.depth ? -1 : 1;	
		}
		return result;
	}
	
	// Recognizers
	public ScreenRaycaster rayCaster;
	public TapRecognizer tapRecognizer;
	public TapRecognizer doubleTapRecognizer;
	public DragRecognizer dragRecognizer;
	public PinchRecognizer pinchRecognizer;
	public SwipeRecognizer swipeRecognizer;
	public LongPressRecognizer longPressRecognizer;
	public TwistRecognizer twistRecognizer;
	public FingerDownDetector fingerDownDetector;
	public FingerUpDetector fingerUpDetector;
	
	// Events
	
	public delegate void FGTapEvent (TapGesture gesture);

	public static event FGTapEvent OnTapEvent;

	public static event FGTapEvent OnDoubleTapEvent;

	public delegate void FGDragEvent (DragGesture gesture);

	public static event FGDragEvent OnDragBeginEvent;

	public static event FGDragEvent OnDragEvent;

	public static event FGDragEvent OnDragEndEvent;

	public delegate void FGPinchEvent (PinchGesture gesture);

	public static event FGPinchEvent OnPinchBeginEvent;

	public static event FGPinchEvent OnPinchEvent;

	public static event FGPinchEvent OnPinchEndEvent;

	public delegate void FGSwipeEvent (SwipeGesture gesture);

	public static event FGSwipeEvent OnSwipeBeginEvent;

	public static event FGSwipeEvent OnSwipeEvent;

	public static event FGSwipeEvent OnSwipeEndEvent;
	
	public delegate void FGLongPressEvent (LongPressGesture gesture);

	public static event FGLongPressEvent OnLongPressEvent;
	
	public delegate void FGTwistEvent (TwistGesture gesture);

	public static event FGTwistEvent OnTwistEvent;
	
	public delegate void FGOnPress (FingerDownEvent e);

	public static event FGOnPress OnPressEvent;

	public delegate void FGOnRelease (FingerUpEvent e);

	public static event FGOnRelease OnReleaseEvent;
	
	// Misc
	private static int _enableCount = 0;
	/// <summary>
	/// This setter only ever stores 0 or 1 in _enableCount, so enable is true exactly when it is 0.
	/// The rayCaster is toggled only when the value actually changes, so setting the same value
	/// twice does nothing.
	/// </summary>
	public static bool enable { 
		get {
			return _enableCount == 0;
		} 
		set {
			bool was = enable;
			_enableCount = value ? 0 : 1;
			if (was == true && enable == false) {
				instance.rayCaster.enabled = false;
			} else if (was == false && enable == true) {
				instance.rayCaster.enabled = true;
			}
		}
	}
	
	void OnEnable ()
	{
		// Singleton check
		if (instance != null && instance != this) {
			// A second FGSystem destroys its whole GameObject, including the recognizers required
			// on it.
			DestroyImmediate (gameObject);
		} else {
			DBGlobal.fgSystem = this;
		}
	}
	

	void OnDisable ()
	{
		// Clearing only when this is the registered instance means a destroyed duplicate's
		// OnDisable leaves the live instance in place.
		if (instance == this) {
			DBGlobal.fgSystem = null;
		}
	}
	
	
	void OnLevelWasLoaded (int level)
	{
		// Rebuilds the camera list so that the cameras of the newly loaded scene replace the old
		// ones.
		SetupCameras ();
	}
	
	// Message Send Functions
	
	void OnTap (TapGesture gesture)
	{
		// Typed events fire before OnInput, so their listeners get the gesture even when OnInput's
		// state filter later drops it.
		if (OnTapEvent != null) {
			OnTapEvent (gesture);
		}
		OnInput (gesture, FGEvent.Type.OnTap);
	}
	
	void OnDoubleTap (TapGesture gesture)
	{
		if (OnDoubleTapEvent != null) {
			OnDoubleTapEvent (gesture);
		}
		OnInput (gesture, FGEvent.Type.OnDoubleTap);
	}
	
	void OnDrag (DragGesture gesture)
	{
		// Started maps to OnDragBegin, Ended to OnDragEnd and Updated to OnDrag. Any other phase
		// sends nothing.
		if (gesture.Phase == ContinuousGesturePhase.Started) {
			if (OnDragBeginEvent != null) {
				OnDragBeginEvent (gesture);
			}
			OnInput (gesture, FGEvent.Type.OnDragBegin);
		} else if (gesture.Phase == ContinuousGesturePhase.Ended) {
			if (OnDragEndEvent != null) {
				OnDragEndEvent (gesture);
			}
			OnInput (gesture, FGEvent.Type.OnDragEnd);
		} else if (gesture.Phase == ContinuousGesturePhase.Updated) {
			if (OnDragEvent != null) {
				OnDragEvent (gesture);
			}
			OnInput (gesture, FGEvent.Type.OnDrag);
		}
	}

	void OnPinch (PinchGesture gesture)
	{
		// Pinch phases map the same way as drag: Started to begin, Ended to end, Updated to
		// OnPinchMove.
		if (gesture.Phase == ContinuousGesturePhase.Started) {
			if (OnPinchBeginEvent != null) {
				OnPinchBeginEvent (gesture);
			}
			OnInput (gesture, FGEvent.Type.OnPinchBegin);
		} else if (gesture.Phase == ContinuousGesturePhase.Ended) {
			if (OnPinchEndEvent != null) {
				OnPinchEndEvent (gesture);
			}
			OnInput (gesture, FGEvent.Type.OnPinchEnd);
		} else if (gesture.Phase == ContinuousGesturePhase.Updated) {
			if (OnPinchEvent != null) {
				OnPinchEvent (gesture);
			}
			OnInput (gesture, FGEvent.Type.OnPinchMove);
		}
	}
	
	void OnSwipe (SwipeGesture gesture)
	{
		// All three blocks test the same state. A recognized swipe therefore raises begin, end and
		// swipe in that order, with three OnInput calls, and other states raise nothing.
		if (gesture.State == GestureRecognitionState.Recognized) {
				if (OnSwipeBeginEvent != null) {
					OnSwipeBeginEvent (gesture);
				}
			OnInput (gesture, FGEvent.Type.OnSwipeBegin);
		}
		
		if (gesture.State == GestureRecognitionState.Recognized) {
				if (OnSwipeEndEvent != null) {
					OnSwipeEndEvent (gesture);
				}
			OnInput (gesture, FGEvent.Type.OnSwipeEnd);
		}

		if (gesture.State == GestureRecognitionState.Recognized) {
				if (OnSwipeEvent != null) {
					OnSwipeEvent (gesture);
				}
			OnInput (gesture, FGEvent.Type.OnSwipe);
		}

	}
	
	void OnLongPress (LongPressGesture gesture)
	{
		if (OnLongPressEvent != null) {
				OnLongPressEvent (gesture);
		}
			OnInput (gesture, FGEvent.Type.OnLongPress);
	}
	
	void OnTwist (TwistGesture gesture)
	{
		if (OnTwistEvent != null) {
				OnTwistEvent (gesture);
		}
			OnInput (gesture, FGEvent.Type.OnTwist);
	}
	
	void OnFingerDown (FingerDownEvent e)
	{
		if (OnPressEvent != null) {
				OnPressEvent(e);
		}
		
		
		// Finger events skip the gesture state filter and always produce an FGEvent.
		OnInput (e, FGEvent.Type.OnPress);
	}
	
	void OnFingerUp (FingerUpEvent e)
	{
		if (OnReleaseEvent != null) {
				OnReleaseEvent (e);
		}

		OnInput (e, FGEvent.Type.OnRelease);
	}

	void OnInput (Gesture gesture, FGEvent.Type type)
	{
		// Gestures in any state other than Started, InProgress, Recognized or Ended stop here,
		// before an FGEvent is built.
		if (gesture.State != GestureRecognitionState.Started &&
						gesture.State != GestureRecognitionState.InProgress &&
						gesture.State != GestureRecognitionState.Recognized &&
						gesture.State != GestureRecognitionState.Ended)
			return;

		
		FGEvent outEvent = FGEvent.Create (gesture, type);
		
		// System event
		if (OnInputEvent != null) {
				OnInputEvent (outEvent);
		}
		
		// Send directly to start falling through any intermediate colliders/gameobjects
		if (type == FGEvent.Type.OnSwipe || type == FGEvent.Type.OnSwipeBegin) { 
			// For OnSwipe and OnSwipeBegin, the object under the start of the gesture also gets
			// the event when it differs from the current selection. OnSwipeEnd goes only to
			// Selection.
			if (gesture.StartSelection != null && gesture.StartSelection != gesture.Selection) {
				gesture.StartSelection.SendMessage ("OnInput", outEvent, SendMessageOptions.DontRequireReceiver);
			}
		}
		
		if (gesture.Selection != null) {
			// With DontRequireReceiver, a selected object without an OnInput method produces no
			// error.
			gesture.Selection.SendMessage ("OnInput", outEvent, SendMessageOptions.DontRequireReceiver);
		}
		
	}
	
	void OnInput (FingerEvent finger, FGEvent.Type type)
	{
		FGEvent outEvent = FGEvent.Create (finger, type);
		
		// System event
		if (OnInputEvent != null) {
				OnInputEvent (outEvent);
		}
		
		if (finger.Selection != null) {
			finger.Selection.SendMessage ("OnInput", outEvent, SendMessageOptions.DontRequireReceiver);
		}
	}

	
}
