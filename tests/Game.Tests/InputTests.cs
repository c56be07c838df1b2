/*
 * Tests that drive the gesture system, camera rigs, draggers, buttons, panels and widgets through
 * a simulated engine, one frame at a time. InputHost builds each scene: it registers the DBGlobal
 * prefab for gestures, adds orthographic cameras, box colliders and unlit materials, and turns
 * pointer and touch positions into frames. InputProbe is the listener that components call by
 * method name. It records the events and calls it receives so that each test can check their exact
 * order. Many tests destroy an object and build it again under the same GUID to check that its
 * saved state comes back.
 */
using System.Collections.Generic;
using UnityEngine;
using static InputHost;
using Xunit;
using I = Inventory_Items_t;

/// <summary>
/// Listener whose handlers are named in the string fields and reflection targets the tests set. The
/// handlers Dropped and Refused also change the drag parameters they receive, so the tests can
/// check that a dragger acts on what its listener decides.
/// </summary>
public class InputProbe : MonoBehaviour
{
	/// <summary>
	/// Events delivered to this object's OnInput, kept in arrival order so the tests can compare
	/// sequences of event types.
	/// </summary>
	public List<FGEvent> Got = new List<FGEvent>();
	/// <summary>
	/// Mixed log: Report adds floats and the other handlers add fixed strings, so a single list
	/// shows both the values and the order of calls.
	/// </summary>
	public List<object> Args = new List<object>();
	/// <summary>
	/// Last parameters passed to Dropped; the dragger tests expect it to stay null after a missed
	/// drop.
	/// </summary>
	public DraggingParams Drop;

	void OnInput(FGEvent e) { Got.Add(e); }
	void Report(float v) { Args.Add(v); }
	/// <summary>
	/// Setting lockedAfterDrop here is what later makes the dragger report Locked, and the lock is
	/// expected to survive a rebuild under the same GUID.
	/// </summary>
	void Dropped(DraggingParams p) { Drop = p; p.lockedAfterDrop = true; }
	/// <summary>
	/// Refusing the drop and setting a drop-back point sends the dragger to (-1, 1, 0) instead of
	/// its start.
	/// </summary>
	void Refused(DraggingParams p) { p.bSucceedDrop = false; p.dragObject.GetComponent<Dragger>().SetDropBackLocation(new Vector3(-1f, 1f, 0f)); }
	void Missed() { Args.Add("miss"); }
	void Act() { Args.Add("act"); }
	void Hint() { Args.Add("hint"); }
	void Won() { Args.Add("won"); }
}

/// <summary>The DBGlobal prefab's input part, built as its maker would, and input delivered through the engine.</summary>
static class InputHost
{
	/// <summary>
	/// Returns the gesture system once the DBGlobal object has been built and registered under the
	/// path "Prefabs/DBGlobal". The registration comes before FGSystem.instance is read.
	/// </summary>
	public static FGSystem Gestures()
	{
		GameObject go = Host.BuildDBGlobal();
		// UseManaged is switched off before the prefab is registered, so the system is created
		// with this setting already in place.
		go.GetComponent<DBGlobal>()._Settings.UseManaged = false;
		Engine.RegisterPrefab("Prefabs/DBGlobal", go);
		return FGSystem.instance;
	}

	/// <summary>Gestures, an orthographic camera 10 units behind the origin (76.8 px a unit) and a listener.</summary>
	public static InputProbe Scene()
	{
		// Order matters: the gesture system first, then the camera, then SetupCameras so the new
		// camera is in FGSystem.cameras. The listener has no collider, so it only gets calls that
		// components reflect to it.
		Gestures();
		Cam();
		FGSystem.SetupCameras();
		return new GameObject("Listener").AddComponent<InputProbe>();
	}

	/// <summary>
	/// Builds a camera tagged MainCamera at z = -10 that looks along +z toward objects at z = 0.
	/// The gesture test expects SetupCameras to list cameras with the higher depth first, which is
	/// why depth can be passed in.
	/// </summary>
	public static Camera Cam(string name = "Main", float depth = 0f)
	{
		GameObject go = new GameObject(name);
		go.tag = "MainCamera";
		go.transform.position = new Vector3(0f, 0f, -10f);
		Camera c = go.AddComponent<Camera>();
		c.orthographic = true;
		c.depth = depth;
		return c;
	}

	/// <summary>
	/// The collider is size by size on screen and 1 unit deep, so a ray from a camera behind the
	/// origin hits it.
	/// </summary>
	public static GameObject Box(string name, Vector3 pos, float size = 1f)
	{
		GameObject go = new GameObject(name);
		go.transform.position = pos;
		go.AddComponent<BoxCollider>().size = new Vector3(size, size, 1f);
		return go;
	}

	/// <summary>
	/// Adds a MeshRenderer with a new Unlit material and returns that shared material, so callers
	/// can set its colour or texture before a component reads it.
	/// </summary>
	public static Material Mat(GameObject go)
	{
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit"));
		return go.renderer.sharedMaterial;
	}

	/// <summary>
	/// Compares by distance with a 0.01 tolerance and prints both vectors on failure.
	/// </summary>
	public static void Near(Vector3 expected, Vector3 actual)
	{
		Assert.True((expected - actual).magnitude < 0.01f, expected + " != " + actual);
	}

	/// <summary>
	/// Converts world units to pixels about the screen centre (512, 384) at 76.8 px a unit, which
	/// matches the camera from Scene. For example, Px(-2, 2) gives (358.4, 537.6).
	/// </summary>
	public static Vector2 Px(float x, float y) { return new Vector2(512f + x * 76.8f, 384f + y * 76.8f); }

	/// <summary>
	/// Each call takes exactly one frame: it sets the pointer position and the state of button 0,
	/// then steps the engine.
	/// </summary>
	public static void Press(Vector2 p, bool down = true)
	{
		Engine.SetMousePosition(p);
		Engine.SetMouseButton(0, down);
		Engine.Step();
	}

	/// <summary>
	/// A tap is two frames at the same point, one with the button down and one with it up.
	/// </summary>
	public static void Tap(Vector2 p)
	{
		Press(p);
		Press(p, false);
	}

	/// <summary>
	/// Holds the button for steps + 1 frames at evenly spaced points that include both ends, then
	/// releases at the end point. With steps = 4 from 0 to 2 units the pointer visits 0, 0.5, 1,
	/// 1.5 and 2. With steps = 1 it jumps straight from start to end, which is how the swipe and
	/// short-drag cases are made.
	/// </summary>
	public static void Drag(Vector2 from, Vector2 to, int steps = 4)
	{
		for (int i = 0; i <= steps; i++)
			Press(from + (to - from) * ((float)i / steps));
		Press(to, false);
	}

	/// <summary>Two fingers about the screen centre, from one gap and angle to another.</summary>
	public static void TwoFingers(float gap0, float gap1, float deg0 = 0f, float deg1 = 0f)
	{
		// Touch 0 sits at c - d and touch 1 at c + d, so the distance between them is the full
		// lerped gap. TwoFingers(100, 300) steps the gap through 100, 150, 200, 250 and 300 over
		// five frames.
		Vector2 c = new Vector2(512f, 384f);
		for (int i = 0; i <= 4; i++)
		{
			float a = Mathf.Lerp(deg0, deg1, i / 4f) * Mathf.Deg2Rad;
			Vector2 d = new Vector2(Mathf.Cos(a), Mathf.Sin(a)) * Mathf.Lerp(gap0, gap1, i / 4f) / 2f;
			// The first frame begins both touches and every later frame moves them.
			TouchPhase ph = i == 0 ? TouchPhase.Began : TouchPhase.Moved;
			Engine.SetTouches(new Touch(0, c - d, ph), new Touch(1, c + d, ph));
			Engine.Step();
		}
		// Both touches end at the centre rather than at their last positions. The frame after that
		// has no touches at all, so no touch carries over into the next gesture.
		Engine.SetTouches(new Touch(0, c, TouchPhase.Ended), new Touch(1, c, TouchPhase.Ended));
		Engine.Step();
		Engine.SetTouches();
		Engine.Step();
	}
}

public class InputTests
{
	/// <summary>
	/// xUnit creates a new instance for each test, so Boot.Fresh() resets the shared state before
	/// every test.
	/// </summary>
	public InputTests()
	{
		Boot.Fresh();
	}

	[Fact]
	public void GesturesReachStaticEventsAndTheTouchedObject()
	{
		Gestures();
		Camera back = Cam("Back", 0f), ui = Cam("UI", 5f);
		FGSystem.SetupCameras();
		// The UI camera, at depth 5, comes before the back camera, at depth 0.
		Assert.Equal(new[] { ui, back }, FGSystem.cameras);

		// The probe sits on a box at the origin, so it is the object under Px(0, 0) and gets the
		// per-object events.
		InputProbe probe = Box("Target", Vector3.zero).AddComponent<InputProbe>();
		List<string> seen = new List<string>();
		FGSystem.OnTapEvent += g => seen.Add("tap");
		FGSystem.OnDoubleTapEvent += g => seen.Add("double");
		FGSystem.OnDragBeginEvent += g => seen.Add("begin");
		FGSystem.OnDragEvent += g => seen.Add("drag");
		FGSystem.OnDragEndEvent += g => seen.Add("end");
		FGSystem.OnPinchEvent += g => seen.Add("pinch");
		FGSystem.OnSwipeEvent += g => seen.Add("swipe" + g.Direction);
		FGSystem.OnLongPressEvent += g => seen.Add("long");
		FGSystem.OnTwistEvent += g => seen.Add("twist");
		FGSystem.OnPressEvent += e => seen.Add("press");
		FGSystem.OnReleaseEvent += e => seen.Add("release");

		Tap(Px(0, 0));
		// For a single tap the expected static order is press, then tap, then release. The same
		// three types reach the object, and the tap's Selection is the box.
		Assert.Equal(new[] { "press", "tap", "release" }, seen);
		Assert.Equal(new[] { FGEvent.Type.OnPress, FGEvent.Type.OnTap, FGEvent.Type.OnRelease }, probe.Got.ConvertAll(e => e.type));
		Assert.Same(probe.gameObject, probe.Got[1].Selection);
		// A second tap straight after the first must produce a double tap on the object.
		Tap(Px(0, 0));
		Assert.Contains(probe.Got, e => e.type == FGEvent.Type.OnDoubleTap);

		seen.Clear();
		// A second of idle frames keeps the drag from being read together with the earlier taps.
		Engine.Run(1f);
		Drag(Px(0, 0), Px(2, 0));
		// Five held frames and a release must give one begin, three drags and one end. Other
		// events recorded in between are filtered out.
		Assert.Equal(new[] { "begin", "drag", "drag", "drag", "end" }, seen.FindAll(s => s == "begin" || s == "drag" || s == "end"));
		Assert.Contains(probe.Got, e => e.type == FGEvent.Type.OnDragEnd);
		seen.Clear();
		// A move of 6 units (460.8 px) in a single frame must count as a swipe to the right.
		Drag(Px(-3, 0), Px(3, 0), 1);
		Assert.Contains("swipeRight", seen);
		Press(Px(0, 0));
		// Holding still for 1.2 s before release must raise a long press.
		Engine.Run(1.2f);
		Press(Px(0, 0), false);
		Assert.Contains("long", seen);

		seen.Clear();
		// Widening the gap at a fixed angle is a pinch with no twist. Keeping a 200 px gap while
		// turning 0 to 60 degrees must give a twist above 50 degrees.
		TwoFingers(100f, 300f);
		Assert.Contains("pinch", seen);
		Assert.DoesNotContain("twist", seen);
		TwoFingers(200f, 200f, 0f, 60f);
		Assert.True(probe.Got.FindLast(e => e.type == FGEvent.Type.OnTwist).Rotation > 50f);

		// With enable off, a tap must reach the object not at all. Turning it back on restores
		// delivery.
		FGSystem.enable = false;
		probe.Got.Clear();
		Engine.Run(1f);
		Tap(Px(0, 0));
		Assert.Empty(probe.Got);
		FGSystem.enable = true;
		Engine.Run(1f);
		Tap(Px(0, 0));
		Assert.Contains(probe.Got, e => e.type == FGEvent.Type.OnTap);
	}

	/// <summary>
	/// The camera is kept inactive while CameraControls is added, so minZoomAmount and smoothSpeed
	/// are set before the component is enabled. With smoothSpeed at 0, the tests expect moves and
	/// zooms to land in one frame.
	/// </summary>
	static CameraControls Controls(float minZoom)
	{
		Gestures();
		Camera cam = Cam();
		cam.gameObject.SetActive(false);
		CameraControls cc = cam.gameObject.AddComponent<CameraControls>();
		cc.minZoomAmount = minZoom;
		cc.smoothSpeed = 0f;
		cam.gameObject.SetActive(true);
		FGSystem.SetupCameras();
		Engine.Step();
		return cc;
	}

	[Fact]
	public void CameraControlsPansZoomsFliesAndSavesItsDisabledState()
	{
		CameraControls cc = Controls(20f);
		Camera cam = cc.camera;
		// With a minimum zoom of 20 the expected starting size is 364. The later rebuild with 0
		// expects 384.
		Assert.Equal(364f, cam.orthographicSize, 2);

		// Zoom is kept between frames, with a minimum above zero too.
		TwoFingers(100f, 150f);
		float pinched = cam.orthographicSize;
		Assert.True(pinched < 364f);
		Engine.Run(0.5f);
		Assert.Equal(pinched, cam.orthographicSize, 2);
		TwoFingers(100f, 400f);
		Assert.Equal(264f, cam.orthographicSize, 1);

		// At 1 px a unit a drag moves the view against the finger, inside the bounds.
		Engine.Run(1f);
		Drag(new Vector2(500, 384), new Vector2(564, 384));
		// A 64 px drag to the right moves the camera 64 units to the left.
		Assert.Equal(-64f, cam.transform.position.x, 1);
		Drag(new Vector2(500, 384), new Vector2(900, 384));
		// At size 264 the view's half-width is 264 × 4/3 = 352, so a long drag stops the camera at
		// -512 + 352 = -160, which keeps the left edge at -512.
		Assert.Equal(-512f + 264f * 4f / 3f, cam.transform.position.x, 1);
		// A drag that starts on a dragger is its own.
		Box("Held", new Vector3(0f, 200f, 0f), 50f).AddComponent<Dragger>().DropBackOnFail = false;
		Vector3 before = cam.transform.position;
		// The press lands on the Held dragger's collider, so the camera must not move.
		Drag(new Vector2(512, 584), new Vector2(600, 584));
		Near(before, cam.transform.position);

		cc.FlyTo(new Vector3(50f, 40f, 30f));
		Engine.Step();
		// FlyTo keeps the camera's z of -10 whatever z it is given. With no smoothing it arrives
		// in one frame.
		Near(new Vector3(50f, 40f, -10f), cam.transform.position);
		cc.smoothSpeed = 10f;
		// TeleportTo moves the camera at once even with smoothing turned on.
		cc.TeleportTo(new Vector3(-20f, 10f, 5f));
		Near(new Vector3(-20f, 10f, -10f), cam.transform.position);
		cc.Reset();
		Assert.Equal(364f, cam.orthographicSize, 2);

		// The camera is disabled before it is destroyed. The rebuilt one must start disabled and
		// ignore a pinch, leaving the size at 384.
		cc.Disable();
		Object.Destroy(cc.gameObject);
		Engine.Step();
		CameraControls again = Controls(0f);
		Assert.False(again.IsEnabled());
		TwoFingers(100f, 200f);
		Assert.Equal(384f, again.camera.orthographicSize, 2);
	}

	[Fact]
	public void PopupCameraDimsAndUndims()
	{
		Gestures();
		Camera main = Cam();
		// Untagging the UI camera leaves Main as the only MainCamera.
		Cam("UI", 5f).tag = "Untagged";
		GameObject go = new GameObject("Popup");
		// The popup object stays inactive until its planes and materials are assigned.
		go.SetActive(false);
		Camera popupCam = go.AddComponent<Camera>();
		PopupCameraControls popup = go.AddComponent<PopupCameraControls>();
		popup.renderPlanePopup = new GameObject("PopupPlane");
		popup.renderPlaneBlur = new GameObject("BlurPlane");
		popup.renderMaterialPopup = Mat(popup.renderPlanePopup);
		popup.renderMaterialBlur = Mat(popup.renderPlaneBlur);
		go.SetActive(true);
		FGSystem.SetupCameras();
		Engine.Step();
		// The popup camera must start switched off.
		Assert.False(popupCam.enabled);

		// Dimming must turn gesture input off and the popup camera on. After 0.6 s, input returns,
		// the popup plane is hidden, the blur is fully opaque and the blur plane sits one unit in
		// front of the main camera.
		new GameObject("Cam").AddComponent<CameraControls>().DimCamera();
		Engine.Step();
		Assert.False(FGSystem.enable);
		Assert.True(popupCam.enabled);
		Engine.Run(0.6f);
		Assert.True(FGSystem.enable);
		Assert.False(popup.renderPlanePopup.activeSelf);
		Assert.Equal(1f, popup.renderPlaneBlur.renderer.material.color.a, 2);
		Near(main.transform.position + Vector3.forward, popup.renderPlaneBlur.transform.position);

		// A 0.4 s fade-out, given 0.6 s, switches the popup camera off and hides the blur plane
		// without turning input off again.
		PopupCameraControls.FadeOut(0.4f);
		Engine.Run(0.6f);
		Assert.True(FGSystem.enable);
		Assert.False(popupCam.enabled);
		Assert.False(popup.renderPlaneBlur.activeSelf);
	}

	[Fact]
	public void LegacyCameraPansZoomsAndKeepsItsDisabledState()
	{
		// Run 0 checks panning and zooming and then disables the controls. Run 1 builds a new rig
		// and expects the disabled state to carry over, so the same drag leaves x at 0.
		for (int run = 0; run < 2; run++)
		{
			Gestures();
			Camera cam = Cam();
			LegacyCameraControls legacy = cam.gameObject.AddComponent<LegacyCameraControls>();
			FGSystem.SetupCameras();
			Engine.Step();
			Assert.Equal(375f, cam.orthographicSize, 2);
			Drag(new Vector2(500, 384), new Vector2(560, 384));
			if (run == 1)
			{
				Assert.Equal(0f, cam.transform.position.x);
				break;
			}
			// A range is used here because the drag can carry on after release. A 60 px drag to
			// the right must move the camera left by 40 to 95 units.
			Assert.InRange(cam.transform.position.x, -95f, -40f);
			Assert.Equal(0f, cam.transform.position.y, 2);

			// One frame of scroll input shrinks the size from 375 to 355. The axis is reset to 0
			// so the following frames do not keep zooming.
			Engine.SetAxis("Mouse ScrollWheel", 5f);
			Engine.Step();
			Engine.SetAxis("Mouse ScrollWheel", 0f);
			Assert.Equal(355f, cam.orthographicSize, 2);
			// Closing the fingers from 300 to 100 px must bring the size into the 100 to 250
			// range.
			TwoFingers(300f, 100f);
			Assert.InRange(cam.orthographicSize, 100f, 250f);
			legacy.Disable();
			Object.Destroy(cam.gameObject);
			Engine.Step();
		}
	}

	[Fact]
	public void LegacyCameraShortDragGetsNoMomentumFromTheDragBefore()
	{
		Gestures();
		Camera cam = Cam();
		cam.gameObject.AddComponent<LegacyCameraControls>();
		FGSystem.SetupCameras();
		Engine.Step();
		Drag(new Vector2(500, 384), new Vector2(560, 384));
		// After three seconds to settle, a 10 px move to the left in one frame must move the
		// camera right by no more than 20 units. A larger move would show momentum left over from
		// the first drag.
		Engine.Run(3f);
		float x = cam.transform.position.x;
		Drag(new Vector2(300, 384), new Vector2(290, 384), 1);
		Engine.Run(3f);
		Assert.InRange(cam.transform.position.x - x, 0f, 20f);
	}

	[Fact]
	public void ThirdPersonCameraOrbitsZoomsAndFollows()
	{
		Gestures();
		Camera cam = Cam();
		// The camera must be a perspective camera, because the test checks fieldOfView.
		cam.orthographic = false;
		Transform target = new GameObject("Hero").transform;
		target.position = new Vector3(0f, 0f, 20f);
		cam.gameObject.AddComponent<TPCameraControls>().target = target;
		FGSystem.SetupCameras();
		Engine.Run(3f);
		// The rest position is offset (2, 3, -6) from the target, whose length is sqrt(4 + 9 + 36)
		// = 7. That is why the orbit below must keep a distance of exactly 7.
		Vector3 rest = new Vector3(2f, 3f, 14f);
		Near(rest, cam.transform.position);

		for (int i = 0; i <= 4; i++)
			Press(new Vector2(400 + 50 * i, 384));
		Vector3 orbit = cam.transform.position;
		Assert.True((orbit - rest).magnitude > 1f);
		Assert.Equal(7f, (orbit - target.position).magnitude, 2);
		// Releasing the button ends the orbit; the position given does not matter.
		Press(Vector2.zero, false);
		TwoFingers(100f, 400f);
		// Spreading two fingers must widen the field of view to between 90 and 115 degrees.
		Assert.InRange(cam.fieldOfView, 90f, 115f);

		Engine.Run(3f);
		// Given three seconds, the camera must return to rest and face the target exactly.
		Near(rest, cam.transform.position);
		Assert.Equal(1f, Vector3.Dot(cam.transform.forward, (target.position - rest).normalized), 3);
	}

	/// <summary>
	/// Configures a dragger while it is inactive, then activates it. The GUID lets a rebuilt key
	/// pick up the saved state. The method names match the listener's Dropped and Missed handlers.
	/// With no spots passed, HotSpots is an empty array.
	/// </summary>
	static Dragger Key(string guid, InputProbe notify, params GameObject[] spots)
	{
		GameObject go = Box("Key", Vector3.zero);
		go.SetActive(false);
		Dragger d = go.AddComponent<Dragger>();
		d.objGUID = guid;
		d.Persist = d.CheckOnDrag = true;
		d.HotSpots = spots;
		d.NotifyObj = notify.gameObject;
		d.MethodName = "Dropped";
		d.MissDropMethod = "Missed";
		go.SetActive(true);
		return d;
	}

	[Fact]
	public void DraggerDropsOnItsHotspotOrReturnsAndSavesItsPlace()
	{
		InputProbe probe = Scene();
		GameObject spot = Box("Lock", new Vector3(3f, 0f, 0f));
		Dragger key = Key("key-1", probe, spot);
		Engine.Step();

		// A miss goes back over the return time and tells the listener.
		Drag(Px(0, 0), Px(-2, 2));
		Assert.Equal(-2f, key.transform.position.x, 1);
		Assert.Equal(new object[] { "miss" }, probe.Args);
		Engine.Run(1.2f);
		Assert.Equal(0f, key.transform.position.x, 2);
		Assert.Null(probe.Drop);

		Drag(Px(0, 0), Px(3, 0));
		// Dropping on the Lock at x = 3 passes the spot to Dropped. Dropped locks the key, and the
		// shared CurrentDragger global is cleared again.
		Assert.Same(spot, probe.Drop.droppedOn);
		Assert.True(key.Locked);
		Assert.Null(DBGameGlobal.GetGlobal("CurrentDragger"));
		// A locked key dragged away must end back at 3.
		Drag(Px(3, 0), Px(0, 0));
		Engine.Run(1.2f);
		Assert.Equal(3f, key.transform.position.x, 1);

		Object.Destroy(key.gameObject);
		Engine.Step();
		// The rebuilt key has the same GUID and starts at x = 0, but it must come back at x = 3
		// and locked, and still refuse to move.
		Dragger again = Key("key-1", probe, spot);
		Engine.Step();
		Assert.Equal(3f, again.transform.position.x, 1);
		// The lock the listener set is saved with it.
		Assert.True(again.Locked);
		Drag(Px(3, 0), Px(0, 0));
		Engine.Run(1.2f);
		Assert.Equal(3f, again.transform.position.x, 1);
	}

	[Fact]
	public void RefusedDropReturnsToTheSpotTheListenerSets()
	{
		InputProbe probe = Scene();
		GameObject spot = Box("Lock", new Vector3(3f, 0f, 0f));
		Dragger key = Key("key-4", probe, spot);
		key.MethodName = "Refused";
		// The key is parented to a shelf at x = 1, so it starts at world x = 1. The final check is
		// in world space, so the listener's drop-back point is reached as a world position despite
		// the offset parent.
		key.transform.parent = new GameObject("Shelf").transform;
		key.transform.parent.position = new Vector3(1f, 0f, 0f);
		Engine.Step();

		Drag(Px(1, 0), Px(3, 0));
		Engine.Run(1.2f);
		Near(new Vector3(-1f, 1f, 0f), key.transform.position);
	}

	[Fact]
	public void SnappingSpotHoldsAValidDraggerAndRunsItsAction()
	{
		InputProbe probe = Scene();
		GameObject slot = Box("Slot", new Vector3(3f, 1f, 1f));
		// The slot is inactive while its drop action is set. It sits at z = 1 while the keys sit
		// at z = 0.
		slot.SetActive(false);
		SnappingHotSpot snap = slot.AddComponent<SnappingHotSpot>();
		snap.ActionOnDrop.reflectTo = probe;
		snap.ActionOnDrop.methodName = "Act";
		slot.SetActive(true);
		// Neither key has hotspots. Only key is added to ValidDraggers, and other starts at (-3,
		// -2).
		Dragger key = Key("key-2", probe), other = Key("key-3", probe);
		other.transform.position = new Vector3(-3f, -2f, 0f);
		snap.ValidDraggers.Add(key);
		Engine.Step();

		// The dragger that is not listed must not be held and must return to x = -3.
		Drag(Px(-3, -2), Px(3.2f, 1.1f));
		Engine.Run(1.2f);
		Assert.Null(snap.CurrentDragger);
		Assert.Equal(-3f, other.transform.position.x, 2);

		// The valid key snaps to the slot's x and y but keeps its own z of 0. Across both drops
		// the log must hold one miss and then the slot's action.
		Drag(Px(0, 0), Px(3.2f, 1.1f));
		Engine.Run(1.2f);
		Assert.Same(key, snap.CurrentDragger);
		Near(new Vector3(3f, 1f, 0f), key.transform.position);
		Assert.Equal(new object[] { "miss", "act" }, probe.Args);

		// Dragging the held key off the slot releases it, and the key returns to its start at x =
		// 0.
		Drag(Px(3, 1), Px(-1, -1));
		Engine.Run(1.2f);
		Assert.Null(snap.CurrentDragger);
		Assert.Equal(0f, key.transform.position.x, 2);
	}

	[Fact]
	public void MagnifierPansItsBackgroundAndLeverTurnsAboutItsPivot()
	{
		Scene();
		GameObject glass = Box("Glass", Vector3.zero);
		glass.SetActive(false);
		MagnifyDragger mag = glass.AddComponent<MagnifyDragger>();
		mag.background = new GameObject("Background");
		// DropBackOnFail is off on both draggers, so neither returns after release and their final
		// poses can be checked.
		mag.DropBackOnFail = false;
		glass.SetActive(true);
		GameObject arm = Box("Lever", new Vector3(0f, -3f, 0f));
		arm.transform.localScale = new Vector3(4f, 0.5f, 1f);
		PivottedDragger lever = arm.AddComponent<PivottedDragger>();
		// The lever is 4 units wide after scaling, and its pivot offset is -2 in x.
		lever.m_pivotOffset = new Vector3(-2f, 0f, 0f);
		lever.DropBackOnFail = false;
		Engine.Step();

		Drag(Px(0, 0), Px(1, 1));
		// Moving the glass by (1, 1) must move its background by (-2, -2), opposite and doubled.
		Near(new Vector3(1f, 1f, 0f), glass.transform.position);
		Near(new Vector3(-2f, -2f, 0f), mag.background.transform.position);
		// Pushing up near the right end of the lever must turn it between 1 and 30 degrees about
		// z.
		Drag(Px(1.8f, -3.2f), Px(1.8f, -2.8f), 8);
		Assert.InRange(arm.transform.eulerAngles.z, 1f, 30f);
	}

	static void Clickable(GameObject go, InputProbe probe)
	{
		// Reuses a HotSpot if the object already has one, and points its click action at the
		// probe's Act.
		HotSpot spot = go.GetComponent<HotSpot>() ?? go.AddComponent<HotSpot>();
		spot.ActionsOnClick.reflectTo = probe;
		spot.ActionsOnClick.methodName = "Act";
	}

	[Fact]
	public void ButtonsSwapTheirArtAndActOnTap()
	{
		InputProbe probe = Scene();
		// The pressed art starts at (0, 50, 1). The unpressed art is a child of the button and
		// keeps its world position of the origin.
		GameObject b = Box("Play", new Vector3(-2f, 0f, 0f)), down = new GameObject("PlayDown"), up = new GameObject("PlayUp");
		down.transform.position = new Vector3(0f, 50f, 1f);
		up.transform.parent = b.transform;
		Button button = b.AddComponent<Button>();
		button.Pressed = down;
		button.Unpressed = up;
		Clickable(b, probe);

		Press(Px(-2, 0));
		// While the button is held, the pressed art moves onto the button at z = 1 and the
		// unpressed art is moved to (-40, -40, 0). On release both go back to where they started,
		// and the click action runs once.
		Near(new Vector3(-2f, 0f, 1f), down.transform.position);
		Near(new Vector3(-40f, -40f, 0f), up.transform.position);
		Press(Px(-2, 0), false);
		Near(new Vector3(0f, 50f, 1f), down.transform.position);
		Near(Vector3.zero, up.transform.position);
		Assert.Equal(new object[] { "act" }, probe.Args);

		GameObject t = Box("Options", new Vector3(2f, 0f, 0f));
		// The textured button is set up while inactive, with a renderer whose material shows
		// plain.
		t.SetActive(false);
		Texture2D plain = new Texture2D(1, 1), pressed = new Texture2D(1, 1);
		Mat(t).mainTexture = plain;
		t.AddComponent<TexturedButton>().Pressed = pressed;
		Clickable(t, probe);
		t.SetActive(true);
		// A tap shows the pressed art for a moment; a button hidden and shown again still does.
		for (int i = 0; i < 2; i++)
		{
			Engine.Run(0.5f);
			Tap(Px(2, 0));
			Assert.True(pressed == t.renderer.sharedMaterial.mainTexture, "tap " + i);
			Engine.Run(0.3f);
			Assert.Same(plain, t.renderer.sharedMaterial.mainTexture);
			t.SetActive(false);
			t.SetActive(true);
		}
		// The three calls are the Play button's click plus one for each of the two taps.
		Assert.Equal(3, probe.Args.Count);
	}

	[Fact]
	public void SliderHandleFollowsTheDragAndReportsItsValue()
	{
		InputProbe probe = Scene();
		GameObject handle = Box("Handle", Vector3.zero);
		UIWidgetSlider slider = handle.AddComponent<UIWidgetSlider>();
		// The end markers sit at z = 5 with tiny colliders, so the pointer hits the handle rather
		// than the markers.
		slider.zeroPosition = Box("Zero", new Vector3(-2f, -3f, 5f), 0.01f).transform;
		slider.onePosition = Box("One", new Vector3(2f, -3f, 5f), 0.01f).transform;
		slider.minValue = 10f;
		slider.maxValue = 20f;
		slider.defaultValue = 15f;
		slider.messages.Add(new MethodReflects(probe, "Report"));
		Engine.Step();
		// The default of 15 is halfway between 10 and 20, so the handle starts halfway along the
		// track, at (0, -3), at its own z of 0. Report receives 15.
		Near(new Vector3(0f, -3f, 0f), handle.transform.position);
		Assert.Equal(15f, (float)probe.Args[0], 2);

		Drag(Px(0, -3), Px(1, -2.8f), 8);
		// The pointer ends at y = -2.8, but the handle stays on the track at x = 1. That is (1 -
		// (-2)) / 4 = 0.75 of the way, giving 10 + 0.75 × 10 = 17.5.
		Near(new Vector3(1f, -3f, 0f), handle.transform.position);
		Assert.Equal(17.5f, (float)probe.Args[probe.Args.Count - 1], 2);
	}

	/// <summary>
	/// Builds the panel inactive with an opaque white material and hands it to ShowHide with a
	/// fixed GUID, so a rebuilt panel finds its saved state. Show, Hide and FirstShow log act, miss
	/// and hint.
	/// </summary>
	static ShowHide Panel(InputProbe probe, ShowHideRevealType reveal)
	{
		GameObject go = new GameObject("Panel");
		go.SetActive(false);
		Mat(go).color = Color.white;
		ShowHide sh = go.AddComponent<ShowHide>();
		sh.objGUID = "panel";
		sh.persist = sh.Vignette = true;
		sh.HidePos = new Vector3(0f, -5f, 0f);
		sh.showProperties = new ShowHideProperties(0.5f, reveal);
		sh.ActionsOnShow.reflectTo = sh.ActionsOnHide.reflectTo = sh.ActionsOnFirstShow.reflectTo = probe;
		sh.ActionsOnShow.methodName = "Act";
		sh.ActionsOnHide.methodName = "Missed";
		sh.ActionsOnFirstShow.methodName = "Hint";
		go.SetActive(true);
		Engine.Step();
		return sh;
	}

	[Fact]
	public void ShowHideRevealsHidesRunsItsActionsAndKeepsItsState()
	{
		InputProbe probe = Scene();
		ShowHide sh = Panel(probe, ShowHideRevealType.FadeSlide);
		Near(sh.HidePos, sh.transform.position);
		// A new panel must start at HidePos and fully transparent.
		Assert.Equal(0f, sh.renderer.material.color.a);

		sh.Show();
		Engine.Run(0.25f);
		// A quarter of a second into a 0.5 s reveal, the panel must be partway both in position
		// and in alpha.
		Assert.InRange(sh.transform.position.y, -4.9f, -0.1f);
		Assert.InRange(sh.renderer.material.color.a, 0.1f, 0.9f);
		Engine.Run(0.4f);
		Near(Vector3.zero, sh.transform.position);
		Assert.Equal(1f, sh.renderer.material.color.a);
		// Once fully shown, the panel is the current vignette. Hiding it clears that.
		Assert.Same(sh, ShowHide.CurrentVignette);
		sh.Toggle();
		Engine.Run(0.6f);
		Near(sh.HidePos, sh.transform.position);
		Assert.Null(ShowHide.CurrentVignette);
		sh.Toggle();
		Engine.Run(0.6f);
		// The first show logs act and then hint. The hide logs miss. The second show logs only
		// act.
		Assert.Equal(new object[] { "act", "hint", "miss", "act" }, probe.Args);

		Object.Destroy(sh.gameObject);
		Engine.Step();
		// The rebuilt panel must come back visible. With the Shrink reveal, hiding ends at a scale
		// of zero.
		ShowHide again = Panel(probe, ShowHideRevealType.Shrink);
		Assert.True(again.visible);
		again.Hide();
		Engine.Run(0.6f);
		Near(Vector3.zero, again.transform.localScale);
	}

	[Fact]
	public void MoverAndParticlesKeepTheirSavedState()
	{
		Gestures();
		// Run 0 starts the sparks and moves the door from 0 to 4 over 0.5 s. Run 1 rebuilds it
		// with the same GUID and expects the door at 4 with the sparks playing. Because Toggle is
		// set, its Move then goes back to 0.
		for (int run = 0; run < 2; run++)
		{
			GameObject go = new GameObject("Door");
			go.SetActive(false);
			Mover mover = go.AddComponent<Mover>();
			mover.objGUID = "door";
			mover.duration = 0.5f;
			mover.position = new Vector3(4f, 0f, 0f);
			mover.Toggle = true;
			go.AddComponent<ParticleSystem>();
			ParticleControl sparks = go.AddComponent<ParticleControl>();
			sparks.Persist = true;
			go.SetActive(true);
			Engine.Step();
			if (run == 1)
			{
				Assert.Equal(4f, go.transform.localPosition.x, 2);
				Assert.True(go.GetComponent<ParticleSystem>().isPlaying);
			}
			else
				sparks.StartParticles();
			mover.Move();
			Engine.Run(0.25f);
			Assert.Equal(2f, go.transform.localPosition.x, 1);
			Engine.Run(0.3f);
			// The door ends at 4 × (1 - run): 4 on run 0 and 0 on run 1. Both runs pass x = 2
			// halfway.
			Assert.Equal(4f * (1 - run), go.transform.localPosition.x, 2);
			Object.Destroy(go);
			Engine.Step();
		}
	}

	[Fact]
	public void ScreenFitPlacesAndScalesForTheScreen()
	{
		Gestures();
		// A 1920 × 1080 screen has an aspect of about 1.78, above the 1.5 threshold. So the camera
		// takes cameraPos and a size of 6, and the logo takes its listed position.
		Engine.SetScreenSize(1920, 1080);
		Camera cam = Cam();
		FGSystem.SetupCameras();
		GameObject logo = new GameObject("Logo"), button = new GameObject("Button");
		UIAlignment align = cam.gameObject.AddComponent<UIAlignment>();
		align.aspectThreshold = 1.5f;
		align.cameraPos = new Vector3(1f, 2f, -10f);
		align.cameraOrtho = 6f;
		align.elements = new[] { new UIAlignment.UIAlignElement { element = logo, elementPosition = Vector3.one } };
		UIScale scale = cam.gameObject.AddComponent<UIScale>();
		scale.pixelWidthThreshold = 1920f;
		// At a pixel width equal to the 1920 threshold, the listed scale of (2, 2, 1) applies.
		scale.elements = new[] { new UIScale.UIScaleElement { element = button, elementScale = new Vector3(2f, 2f, 1f) } };
		Engine.Step();
		Near(align.cameraPos, cam.transform.position);
		Assert.Equal(6f, cam.orthographicSize);
		Near(Vector3.one, logo.transform.position);
		Near(new Vector3(2f, 2f, 1f), button.transform.localScale);

		GameObject badge = new GameObject("Badge");
		badge.transform.localScale = new Vector3(2f, 2f, 2f);
		badge.AddComponent<UIScaleToOrtho>().TargetOrtho = 3f;
		UIScreenPositioner corner = new GameObject("Corner").AddComponent<UIScreenPositioner>();
		corner.horizontalAnchor = HorizontalAnchor.Left;
		corner.verticalAnchor = VerticalAnchor.Bottom;
		Engine.Step();
		// The camera size of 6 against a target of 3 doubles the badge's scale from 2 to 4.
		Near(new Vector3(4f, 4f, 4f), badge.transform.localScale);
		// Bottom-left of a camera at (1, 2) with size 6 at 16:9: x = 1 - 6 × 16/9, about -9.67,
		// and y = 2 - 6 = -4.
		Near(new Vector3(1f - 6f * 16f / 9f, -4f, 0f), corner.transform.position);

		// A shown tray moves at once; a hidden drawer under an offset parent shows at its anchor.
		ShowHide tray = new GameObject("Tray").AddComponent<ShowHide>();
		// The positioners are added a frame after the panels exist. The shown tray must move
		// straight to the middle bottom at (1, -4). The hidden drawer, under a shelf at (3, 1),
		// must appear at the bottom-left anchor in world space when shown without animation.
		tray.visible = true;
		ShowHide drawer = new GameObject("Drawer").AddComponent<ShowHide>();
		drawer.transform.parent = new GameObject("Shelf").transform;
		drawer.transform.parent.position = new Vector3(3f, 1f, 0f);
		drawer.HidePos = new Vector3(0f, -20f, 0f);
		Engine.Step();
		tray.gameObject.AddComponent<UIScreenPositioner>().horizontalAnchor = HorizontalAnchor.Middle;
		tray.GetComponent<UIScreenPositioner>().verticalAnchor = VerticalAnchor.Bottom;
		drawer.gameObject.AddComponent<UIScreenPositioner>().horizontalAnchor = HorizontalAnchor.Left;
		drawer.GetComponent<UIScreenPositioner>().verticalAnchor = VerticalAnchor.Bottom;
		Engine.Step();
		drawer.Show(false);
		Near(new Vector3(1f, -4f, 0f), tray.transform.position);
		Near(corner.transform.position, drawer.transform.position);
	}

	[Fact]
	public void WidgetTriggerStartsItsWidgetsWhenThePlayerEnters()
	{
		InputProbe probe = Scene();
		GameObject lamp = new GameObject("Lamp");
		lamp.SetActive(false);
		Mat(lamp);
		WidgetColorChange glow = lamp.AddComponent<WidgetColorChange>();
		glow.endColor = Color.red;
		WidgetRotator spin = lamp.AddComponent<WidgetRotator>();
		// Both widgets are kept from starting on their own, so only the trigger can start them. A
		// rotation of 0.25 on z must end at 90 degrees, a quarter turn.
		spin.autoStart = glow.autoStart = false;
		spin.rotationsAngle = new Vector3(0f, 0f, 0.25f);
		spin.numberOfRotations = glow.numberOfIterations = 1;
		spin.Persist = true;
		lamp.SetActive(true);
		GameObject pad = Box("Pad", Vector3.zero);
		pad.collider.isTrigger = true;
		WidgetTrigger trigger = pad.AddComponent<WidgetTrigger>();
		trigger.onTriggerStay = false;
		trigger.widgetsToTrigger = lamp.GetComponents<Widget>();
		trigger.triggerAction.reflectTo = probe;
		trigger.triggerAction.methodName = "Act";
		GameObject hero = Box("Hero", new Vector3(5f, 0f, 0f));
		// The hero gets a kinematic Rigidbody because Unity reports trigger contacts only when one
		// of the colliders has a Rigidbody.
		hero.AddComponent<Rigidbody>().isKinematic = true;
		DBGameGlobal.SetGlobal("MainPlayer", hero.transform);
		// While the hero is 5 units away, nothing may start.
		Engine.Run(0.5f);
		Assert.False(glow.running);

		hero.transform.position = Vector3.zero;
		// Within 0.05 s of the hero moving onto the pad, both widgets run and the trigger's action
		// is logged.
		Engine.Run(0.05f);
		Assert.True(glow.running && spin.running);
		Assert.Equal("act", probe.Args[0]);
		Engine.Run(1.2f);
		Assert.Equal(Color.red, lamp.renderer.material.color);
		Assert.Equal(90f, lamp.transform.eulerAngles.z, 1);
		Object.Destroy(lamp);
		Engine.Step();
		// A new persistent rotator on a new object must show the saved 90 degrees as soon as it is
		// activated, before any frame runs.
		GameObject turned = new GameObject("Lamp");
		turned.SetActive(false);
		WidgetRotator saved = turned.AddComponent<WidgetRotator>();
		saved.rotationsAngle = spin.rotationsAngle;
		saved.Persist = true;
		saved.autoStart = false;
		turned.SetActive(true);
		Assert.Equal(90f, turned.transform.eulerAngles.z, 1);

		// Started on their own: a switch, a texture scroll and a traveller.
		GameObject sign = new GameObject("Sign");
		sign.SetActive(false);
		Mat(sign);
		WidgetSwitch flip = sign.AddComponent<WidgetSwitch>();
		flip.switchType = WidgetSwitch.WidgetSwitchType.Toggle;
		flip.localPosition.active = true;
		flip.localPosition.vector = new Vector3(0f, 3f, 0f);
		// These widgets keep autoStart at its default, so they are expected to start when
		// activated.
		WidgetTextureMove scroll = sign.AddComponent<WidgetTextureMove>();
		scroll.movementVector = new Vector2(0.5f, 0f);
		scroll.numberOfMovements = 1;
		GameObject bird = new GameObject("Bird");
		bird.SetActive(false);
		WidgetTraveler fly = bird.AddComponent<WidgetTraveler>();
		fly.pointsOfTravel = new[] { Box("P0", Vector3.zero).transform, Box("P1", Vector3.right).transform, Box("P2", Vector3.one).transform };
		fly.numberOfMovements = 1;
		fly.loopType = GoLoopType.RestartFromBeginning;
		sign.SetActive(true);
		bird.SetActive(true);
		Engine.Run(1.2f);
		// The toggle switch moves the sign to local (0, 3, 0). The scroll moves the texture offset
		// by 0.5 once. The traveller ends at its last point, (1, 1, 1).
		Near(new Vector3(0f, 3f, 0f), sign.transform.localPosition);
		Assert.Equal(0.5f, sign.renderer.material.mainTextureOffset.x, 2);
		Near(Vector3.one, bird.transform.position);
		// Starting the switch again toggles the sign back to its start.
		flip.Begin();
		Engine.Run(1.2f);
		Near(Vector3.zero, sign.transform.localPosition);
	}

	[Fact]
	public void FadesAndRotatorRunOverFrames()
	{
		InputProbe probe = Scene();
		GameObject go = new GameObject("Sign");
		Mat(go).color = Color.white;
		// Update returns false while the fade runs and true once it is done. The true argument
		// leads to the object being deactivated at the end.
		FadeOut fadeOut = new FadeOut(go, 0.5f, true);
		Engine.Run(0.25f);
		Assert.False(fadeOut.Update());
		Assert.InRange(go.renderer.material.color.a, 0.3f, 0.7f);
		Engine.Run(0.3f);
		Assert.True(fadeOut.Update());
		Assert.False(go.activeSelf);
		go.SetActive(true);
		FadeIn fadeIn = new FadeIn(go, 0.5f);
		// A new fade-in starts the alpha at 0 and reaches exactly 1 after 0.6 s.
		Assert.Equal(0f, go.renderer.material.color.a, 1);
		Engine.Run(0.6f);
		Assert.True(fadeIn.Update());
		Assert.Equal(1f, go.renderer.material.color.a);

		Rotator dial = go.AddComponent<Rotator>();
		// Four steps over 360 degrees gives 90 degrees a step. Halfway through, the angle must be
		// between 30 and 60, and the after-action runs once at the end.
		dial.NumSteps = 4;
		dial.Final = new Vector3(0f, 0f, 360f);
		dial.duration = 0.5f;
		dial.ActionsAfter.reflectTo = probe;
		dial.ActionsAfter.methodName = "Act";
		Engine.Step();
		dial.Rotate();
		Engine.Run(0.25f);
		Assert.InRange(go.transform.eulerAngles.z, 30f, 60f);
		Engine.Run(0.3f);
		Assert.Equal(90f, go.transform.eulerAngles.z, 1);
		Assert.Equal(new object[] { "act" }, probe.Args);

		GameObject group = new GameObject("Group"), other = new GameObject("Sign2");
		Mat(other).color = Color.white;
		// Both signs go under one group, so the fader must take every child renderer down to alpha
		// 0 and back up to 1. It calls the out and in completion methods in that order.
		go.transform.parent = other.transform.parent = group.transform;
		GroupFader_Depricated fader = group.AddComponent<GroupFader_Depricated>();
		fader.Duration = 0.5f;
		fader.reflectTo = probe;
		fader.FadeOutCompletionMethod = "Missed";
		fader.FadeInCompletionMethod = "Hint";
		fader.FadeOut();
		Engine.Run(0.6f);
		Assert.All(group.GetComponentsInChildren<Renderer>(), r => Assert.Equal(0f, r.material.color.a));
		fader.FadeIn();
		Engine.Run(0.6f);
		Assert.All(group.GetComponentsInChildren<Renderer>(), r => Assert.Equal(1f, r.material.color.a));
		Assert.Equal(new object[] { "act", "miss", "hint" }, probe.Args);
	}

	/// <summary>
	/// The material is made white while the object is inactive, so the component finds it when it
	/// is activated.
	/// </summary>
	static T Lit<T>(string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		Mat(go).color = Color.white;
		T c = go.AddComponent<T>();
		go.SetActive(true);
		return c;
	}

	[Fact]
	public void AmbientEffectsAndThePointerRunOverFrames()
	{
		Scene();
		GameObject glow = new GameObject("Glow");
		Mat(glow).color = Color.white;
		// The pulse's lowest alpha is expected to be its last argument, 0.2.
		FadeOutIn pulse = new FadeOutIn(glow, 0.5f, 0.5f, 0.2f);
		MorphingObject ghost = Lit<MorphingObject>("Ghost");
		MorphingSequenceObject rune = Lit<MorphingSequenceObject>("Rune");
		RandomFlicker candle = Lit<RandomFlicker>("Candle");
		candle.m_ActiveOnStart = true;
		Lightning bolt = Lit<Lightning>("Bolt");
		bolt.looping = true;
		bolt.delayMaxTime = 1f;
		RandomRotation sway = Lit<RandomRotation>("Sway");
		sway.m_ActiveOnStart = true;
		sway.minRotation = 10f;
		sway.maxRotation = 20f;
		GameObject poster = new GameObject("Poster");
		poster.SetActive(false);
		poster.AddComponent<tk2dSprite>().Collection = poster.AddComponent<tk2dSpriteCollectionData>();
		RandomSpriteSwitcher switcher = poster.AddComponent<RandomSpriteSwitcher>();
		switcher.MinTimeUntilSwitch = 0.2f;
		switcher.MaxTimeUntilSwitch = 0.4f;
		switcher.AvailableSprites.Add(new ManagedSpriteEntry { Collection = poster.GetComponent<tk2dSpriteCollectionData>(), SpriteID = 3 });
		poster.SetActive(true);
		WidgetPunch bell = new GameObject("Bell").AddComponent<WidgetPunch>();
		bell.punchFactor = 10f;
		List<int> shown = new List<int>();
		float low = 1f, high = 0f, swing = 0f, ring = 0f;
		// Steps 120 frames and records extremes. The lowest pulse alpha, the highest bolt alpha,
		// the sway's distance from 0 degrees with wraparound (z = 350 counts as 10), the largest
		// bell angle and every sprite id shown.
		for (int i = 0; i < 120; i++)
		{
			Engine.Step();
			pulse.Update();
			low = Mathf.Min(low, glow.renderer.material.color.a);
			high = Mathf.Max(high, bolt.renderer.material.color.a);
			float z = sway.transform.eulerAngles.z;
			swing = Mathf.Max(swing, Mathf.Min(z, 360f - z));
			shown.Add(poster.GetComponent<tk2dSprite>().spriteId);
			ring = Mathf.Max(ring, bell.transform.eulerAngles.magnitude);
		}
		Assert.Equal(0.2f, low, 1);
		Assert.Equal(0f, ghost.renderer.material.color.a, 2);
		Assert.Equal(0f, rune.renderer.material.color.a, 2);
		Assert.NotEqual(Color.white, candle.renderer.material.color);
		Assert.Equal(1f, high, 1);
		Assert.InRange(swing, 1f, 20f);
		// The bell must have swung by more than a degree and be back at rest.
		Assert.True(ring > 1f);
		Near(Vector3.zero, bell.transform.eulerAngles);
		Assert.Contains(3, shown);
		// Sprite 3 must appear, and sprite 0 must appear again at or after its first appearance.
		Assert.Contains(0, shown.GetRange(shown.IndexOf(3), shown.Count - shown.IndexOf(3)));

		VignettePointer pointer = Lit<VignettePointer>("Pointer");
		tk2dSlicedSprite art = pointer.gameObject.AddComponent<tk2dSlicedSprite>();
		art.color = Color.yellow;
		pointer.LockY = false;
		Engine.Step();
		// The pointer jumps to the given point at once. After 0.6 s it keeps the art's yellow
		// colour and has a scale of one. Hiding it disables its renderer and returns it to the
		// origin.
		pointer.ShowAtPoint(new Vector3(2f, 1f, 0f));
		Near(new Vector3(2f, 1f, 0f), pointer.transform.position);
		Engine.Run(0.6f);
		Assert.Equal(Color.yellow, art.color);
		Near(Vector3.one, pointer.transform.localScale);
		pointer.Hide();
		Engine.Run(0.6f);
		Assert.False(pointer.renderer.enabled);
		Near(Vector3.zero, pointer.transform.position);
	}

	[Fact]
	public void RandomSpinEndsOnThePoseOfItsStep()
	{
		GameObject go = new GameObject("Dial");
		go.transform.localEulerAngles = new Vector3(0f, 0f, 30f);
		Rotator dial = go.AddComponent<Rotator>();
		dial.NumSteps = 4;
		// Starting at 30 degrees with a final angle of 390, each of the 4 steps is 90 degrees.
		// Once stopped, the dial must sit at 30 + currentStep × 90.
		dial.Final = new Vector3(0f, 0f, 390f);
		Engine.Step();
		dial.RandomRotate();
		Engine.Run(3.5f);
		Assert.False(dial.IsRotating());
		Assert.Equal(30f + dial.currentStep * 90f, go.transform.localEulerAngles.z, 1);
	}

	[Fact]
	public void DisabledToggleParksItsImageAndStaysOffAfterAReload()
	{
		// Run 0 toggles to image 1, which moves that image to the toggle's position, then disables
		// the toggle, which parks the image at the origin. Run 1 rebuilds under the same GUID and
		// expects position -1 with the image still parked.
		for (int run = 0; run < 2; run++)
		{
			GameObject go = new GameObject("Slot");
			go.SetActive(false);
			go.transform.position = new Vector3(2f, 2f, 0f);
			MultiStateToggle slot = go.AddComponent<MultiStateToggle>();
			slot.Persist = true;
			slot.objGUID = "slot";
			slot.theImageList = new[] { new GameObject("Rune0"), new GameObject("Rune1") };
			go.SetActive(true);
			Engine.Step();
			if (run == 1)
			{
				Assert.Equal(-1, slot.TogglePosition);
				Near(Vector3.zero, slot.theImageList[1].transform.position);
				break;
			}
			slot.Toggle(1);
			Near(new Vector3(2f, 2f, 0f), slot.theImageList[1].transform.position);
			slot.DisableToggle();
			Near(Vector3.zero, slot.theImageList[1].transform.position);
			Object.Destroy(go);
			Engine.Step();
		}
	}

	[Fact]
	public void SpriteControllerSwitchesAnySpriteKindAndRestoresItsCollection()
	{
		tk2dSpriteCollectionData props = new GameObject("Props").AddComponent<tk2dSpriteCollectionData>();
		props.dataGuid = "props";
		GameObject template = new GameObject("SignsData");
		// The template stays inactive and is registered under the "tk2d/tk2d_signs" path.
		template.SetActive(false);
		tk2dSpriteCollectionData signs = template.AddComponent<tk2dSpriteCollectionData>();
		signs.dataGuid = "signs";
		Engine.RegisterPrefab("tk2d/tk2d_signs", template);
		// Run 0 switches the sprite to id 2 of the signs collection. Run 1 builds a fresh sign
		// that starts on props and expects the saved switch to restore the very same signs
		// component and id 2.
		for (int run = 0; run < 2; run++)
		{
			GameObject go = new GameObject("Sign");
			go.SetActive(false);
			go.AddComponent<tk2dSlicedSprite>().Collection = props;
			SpriteController sc = go.AddComponent<SpriteController>();
			sc.objGUID = "sign";
			go.SetActive(true);
			if (run == 0)
				sc.SwitchSprite(signs, 2);
			Assert.Same(signs, sc.GetSprite().Collection);
			Assert.Equal(2, sc.GetSprite().spriteId);
			Object.Destroy(go);
			Engine.Step();
		}
	}
}
