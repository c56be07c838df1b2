/*
 * Pans and zooms an orthographic camera from FGSystem drag and pinch gestures, and keeps its view
 * inside a box-shaped play area. A drag that begins on empty space is stored in dragGesture.
 * Update moves the target point idealPos by that drag, clamps it with ConstrainToMoveArea and
 * eases the camera toward it. ZoomAmount sets orthographicSize to maxOrthoSize minus the zoom, and
 * ResetOrthographicSize, called from Start, computes maxOrthoSize and the bounds collider. The
 * disabled state persists under the chapter key camera_disabled.
 */
using UnityEngine;

[RequireComponent (typeof(Camera))]
public class CameraControls : MonoBehaviour
{
	public float sensitivity = 1f;
	public float smoothSpeed = 10f;
	public float zoomSpeed = 1f;
	public float maxZoomAmount = 120f;
	public float minZoomAmount = 0f;

	public bool autoSetup = true;
	
	[HideInInspector]
	public bool DisableControl = false;
	
	[HideInInspector]
	public float NormalizedOrthoSize = 1f;
		
	public Vector2 playArea2D = new Vector3 (1024f, 768f);
	public BoxCollider playArea3D = null;
	public float playAreaPadding = 0f;

	public bool DisableXScrolling;
	
	private Vector3 originalPos;
	private Transform cachedTransform;
	private Vector3 idealPos;
	private DragGesture dragGesture;
	private float zoomAmount;
	private float maxOrthoSize;
	public OnVoidDelegate OnCameraOrthoReset;
	
	public static CameraControls instance
	{
		get
		{
			return DBGameGlobal.cameraControls;
		}
	}
	
	public static Camera main
	{
		get
		{
			if ( DBGlobal.Exists && (FGSystem.cameras[0] != null ))
			{
				// Index 1 when more than one camera exists, otherwise index 0.
				return FGSystem.cameras.Length > 1 ? FGSystem.cameras[1] : FGSystem.cameras[0];
			}
			
			return Camera.main;
		}
	}
	
	public static Camera uiCamera
	{
		get
		{
			if ( DBGlobal.Exists && (FGSystem.cameras[0] != null ))
			{
				return FGSystem.cameras[0];
			}
			
			// Fallback picks the camera with the highest depth, and the first one wins ties; with
			// no cameras the index stays -1 and the lookup throws.
			int camIndex = -1;
			for (int i=0; i<Camera.allCameras.Length; i++)
			{
				if ((camIndex < 0) || (Camera.allCameras[i].depth > Camera.allCameras[camIndex].depth))
				{
					camIndex = i;
				}
			}
			return Camera.allCameras[camIndex];
		}
	}
	
	public static Camera popupCamera
	{
	 	get
		{
			return FGSystem.cameras.Length > 2 ? FGSystem.cameras[2] : FGSystem.cameras[0];
		}
	}
	
	private bool currentlyDimming;

 	public float ZoomAmount
	{
		get
		{
			return zoomAmount;
		}
		set
		{
			// Example: maxOrthoSize 288 and limits 0 to 120, so a value of 150 clamps to 120 and
			// gives size 168; the 0.1 floor keeps the size positive.
			zoomAmount = Mathf.Clamp(value, minZoomAmount, maxZoomAmount);
			NormalizedOrthoSize = ZoomPercent;
			camera.orthographicSize = Mathf.Max(maxOrthoSize - zoomAmount,0.1f);
		}
	}
	
	public float ZoomPercent
	{
		get
		{
			return (ZoomAmount-minZoomAmount) / (maxZoomAmount-minZoomAmount);
		}
	}
	
	void Awake()
	{
		if(!DBGlobal.Exists)
			DBGlobal.LoadDBGlobal();
		
		// The static instance property reads this registration, and OnDestroy clears it only while
		// it still points here.
		DBGameGlobal.cameraControls = this;
		cachedTransform = transform;
		originalPos = cachedTransform.position;
	}

	// Use this for initialization
	void Start()
	{
		if ((GameSave.GetChapterInt("camera_disabled", 0 )) == 1 )
		{
			DisableControl = true;
		}
		ResetOrthographicSize();
		// Captured after the reset has moved the camera back to originalPos, so Update does not
		// ease it somewhere else.
		idealPos = cachedTransform.position;
	}

	public void Enable()
	{
		DisableControl = false;
		GameSave.SetChapterInt("camera_disabled", 0 );
		if( animation != null )
		{
			animation.Stop();
		}
		ResetOrthographicSize();
	}

	public void Reset()
	{
		//Reset the perspective
		ResetOrthographicSize();
	}
	
	public bool IsEnabled()
	{
		// Control is also off while ShowHide.CurrentVignette is set.
		return !DisableControl && (ShowHide.CurrentVignette == null);
	}

	public void Disable()
	{
		ResetOrthographicSize();
		GameSave.SetChapterInt("camera_disabled", 1 );
		DisableControl = true;
	}
	
	public void DisableWithoutReset()
	{
		Disable();
	}
	

	void OnDestroy()
	{
		if (DBGameGlobal.cameraControls == this)
			DBGameGlobal.cameraControls = null;
	}
	
	
	public static bool IsMobile()
	{
		return true;
	}
		
	void OnEnable()
	{
		FGSystem.OnDragBeginEvent += OnDragBegin;
		FGSystem.OnDragEvent += OnDrag;
		FGSystem.OnDragEndEvent += OnDragEnd;
		FGSystem.OnPinchEvent += OnPinch;
	}
	
	void OnDisable()
	{
		FGSystem.OnDragBeginEvent -= OnDragBegin;
		FGSystem.OnDragEvent -= OnDrag;
		FGSystem.OnDragEndEvent -= OnDragEnd;
		FGSystem.OnPinchEvent -= OnPinch;
	}
	
	private void OnDragBegin( DragGesture gesture )
	{
		if( IsEnabled() == false ) return;
		
		// Drags that start on a Dragger or UIWidget are left to that object. OnDrag only refreshes
		// a gesture accepted here, so those drags never pan the camera.
		Dragger dragger = ((gesture.Selection != null) ? gesture.Selection.GetComponent<Dragger>() : null);
		if( dragger != null ) return;
		
		UIWidget widget = ((gesture.Selection != null) ? gesture.Selection.GetComponent<UIWidget>() : null);
		if( widget != null ) return;
			
		dragGesture = gesture;
	}
					
	private void OnDrag( DragGesture gesture )
	{
		if( dragGesture != null ) 
		{				
			dragGesture = gesture;
		}
	}
	
	private void OnDragEnd( DragGesture gesture )
	{
		//Just for safety sake, reset it on endign the drag
		dragGesture = null;
	}
	
	private void OnPinch( PinchGesture gesture )
	{		
		if( IsEnabled() == false ) return;
		
		ZoomAmount += zoomSpeed * gesture.Delta;
	}
	
	// Update is called once per frame
	void Update()
	{
		if( IsEnabled() )
		{
			if( dragGesture != null )
			{
				if( dragGesture.DeltaMove.SqrMagnitude() > 0f )
				{
					Vector2 deltaMove = (sensitivity * dragGesture.DeltaMove);				
					Vector3 idealDirection =  ( deltaMove.x * cachedTransform.right ) + ( deltaMove.y * cachedTransform.up );
	
					// Subtracting moves the view against the finger so the scene follows it; for
					// example, DeltaMove (10,0) with sensitivity 1 moves idealPos 10 units along
					// -right.
					idealPos -= ( idealDirection );
					idealPos.z = cachedTransform.position.z;
				}
			}
			else
			{
				// Reapplies zoom from NormalizedOrthoSize, so outside writes to it take effect;
				// with limits 0 and 120, a value of 0.5 gives ZoomAmount 60.
				ZoomAmount = (maxZoomAmount - minZoomAmount) * NormalizedOrthoSize + minZoomAmount;
			}
			
			idealPos = ConstrainToMoveArea( idealPos );
			 float dTime = Time.deltaTime;
			 // Time.deltaTime is 0 while time is paused, which breaks the lerp
			 if (Time.timeScale == 0 )
			 {
			 	// With the default smoothSpeed of 10 this makes the lerp factor 1, so a paused
			 	// camera jumps straight to idealPos.
			 	dTime = 0.1f;
			 }
			if( smoothSpeed > 0f )
			{
				cachedTransform.position = Vector3.Lerp( cachedTransform.position, idealPos, dTime * smoothSpeed);
			}
			else
			{
				cachedTransform.position = idealPos;
			}
		}
		else
		{
			ZoomAmount = (maxZoomAmount - minZoomAmount) * NormalizedOrthoSize + minZoomAmount;
		}
	}
	
	public Vector3 ConstrainToPanningPlane( Vector3 p )
	{
		// Dropping the local z projects p onto the plane through the camera that is perpendicular
		// to its forward axis.
		Vector3 local = cachedTransform.InverseTransformPoint( p );
        local.z = 0f;
        return cachedTransform.TransformPoint( local );
	}
	
	public void TeleportTo ( Vector3 worldPos ) 
	{
		cachedTransform.position = idealPos = ConstrainToPanningPlane(worldPos);
	}
	
	public void FlyTo( Vector3 worldPos )
	{
		idealPos = ConstrainToPanningPlane( worldPos );
		idealPos.z = cachedTransform.position.z;
	}
	
	public Vector3 ConstrainToMoveArea( Vector3 p )
	{
		if( (bool)playArea3D )
		{
			Vector3 min = playArea3D.bounds.min;
			Vector3 max = playArea3D.bounds.max;
			
			float height = camera.orthographicSize;
			float width = camera.aspect * height;
			
			// Keeps the whole view inside the collider bounds, where width is the half-width,
			// aspect times orthographicSize. Example: bounds x from -512 to 512, size 288 and
			// aspect 16:9 give width 512, so x is held at 0.
			p.x = Mathf.Clamp(p.x, min.x + width, max.x - width);
			p.y = Mathf.Clamp(p.y, min.y + height, max.y - height);
			p.z = cachedTransform.position.z;
		}
		return p;
	}
	
	public void DimCamera()
	{
		PopupCameraControls.FadeIn(0.4f);
	}
	
	public void UndimCamera()
	{
		// Skipped while currentlyDimming is true; both directions take 0.4 seconds through
		// PopupCameraControls.
		if (!currentlyDimming)
			PopupCameraControls.FadeOut(0.4f);
	}
	
	void ResetOrthographicSize()
	{
		if( autoSetup )
		{
			if( DisableXScrolling && !IsMobile() )
			{
				playArea2D = new Vector2(1024f, 768f);
			}
			
			if( playArea3D == null )
			{
				GameObject camInfoGO = GameObject.Find("CameraBounds");
				if ( camInfoGO == null )
					camInfoGO = new GameObject("CameraBounds");
		
				camInfoGO.transform.position = Vector3.zero;
				camInfoGO.transform.parent = transform.parent;
		
				// Reuses or creates the CameraBounds object and its BoxCollider when none is
				// assigned.
				playArea3D = camInfoGO.GetComponent<BoxCollider>();
				if( playArea3D == null )
				{
					playArea3D = camInfoGO.AddComponent<BoxCollider>();
				}
			}
			
			// Places the box 500 units along world z and scales it to playArea2D, so a newly added
			// collider of unit size spans the play area in world units.
			playArea3D.transform.position = Vector3.forward * 500f;
			playArea3D.transform.localScale = new Vector3( playArea2D.x, playArea2D.y, 1f );

			float height = (playArea2D.y / 2f) + playAreaPadding;
			// A screen wider than the play area fits the width instead. Example: 1024x768 with
			// padding 0 gives 384, but aspect 16:9 exceeds 1.333, so height becomes 1024/1.778/2 =
			// 288.
			if( camera.aspect > playArea2D.x/playArea2D.y )
			{
				height = playArea2D.x / camera.aspect * 0.5f;
			}			

			transform.position = originalPos;
			maxOrthoSize = height;
			ZoomAmount = minZoomAmount;
			
			// Listeners run after every reset, once maxOrthoSize and the zoom are final.
			if (OnCameraOrthoReset != null)
				OnCameraOrthoReset();
		}
	}
}
