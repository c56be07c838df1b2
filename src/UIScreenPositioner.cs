/*
 * Places an object at a screen edge or at the center of a camera view, keeping its distance from
 * the camera. Process picks the camera, in Awake or in Start depending on onawake, and then runs
 * MoveTo when autostart is on. MoveTo runs again on each ortho reset when ListenForOnReset is set.
 * MoveTo converts a screen point to world space and either moves the object or updates its
 * ShowHide shown position.
 */
using UnityEngine;

public class UIScreenPositioner : MonoBehaviour 
{
	public Camera targetCamera;
	
	public bool onawake;
	public bool ListenForOnReset;
	public bool XY = false;
	
	public HorizontalAnchor horizontalAnchor = HorizontalAnchor.None;
	public VerticalAnchor verticalAnchor = VerticalAnchor.None;
	public bool autostart = true;
	// Use this for initialization

	void Awake()
	{
		if(onawake)
		Process();
	}
	void Start () 
	{			
		if(!onawake)
		Process();
		
		if( ListenForOnReset && (CameraControls.instance != null) )
		{
			CameraControls.instance.OnCameraOrthoReset += MoveTo;	
		}
	}
	
	void OnDestroy()
	{
		if( ListenForOnReset && (CameraControls.instance != null) )
		{
			CameraControls.instance.OnCameraOrthoReset -= MoveTo;	
		}
	}
	
	void Process()
	{
		if(targetCamera == null)
		{
			// Without an assigned camera, CameraControls.main is used and CameraControls.Reset is
			// called before any position is computed.
			targetCamera = CameraControls.main;
			
			if(CameraControls.instance != null)
			{
				CameraControls.instance.Reset();
			}
		}
		
		if(targetCamera == null)
		{
			// The last fallback is the first camera Unity lists.
			targetCamera = Camera.allCameras[0];
		}
		
		if(autostart)
		{
			MoveTo();
		}
	}
	
	public void MoveTo()
	{
		Vector3 targetPosition = transform.position;
		
		// Starts at the top-right corner (screen width, height), and z is the current distance to
		// the camera, used as the depth for ScreenToWorldPoint.
		Vector3 screenPosition = new Vector3(
			Screen.width, 
			Screen.height, 
			Vector3.Distance(transform.position, targetCamera.transform.position)
		);

		// An axis with no matching anchor keeps the corner value: Middle with None on a 1024x768
		// screen gives (512, 768), the top center.
		if(horizontalAnchor == HorizontalAnchor.Middle)
		{
			screenPosition.x *= .5f;
		}

		if(verticalAnchor == VerticalAnchor.Middle)
		{
			screenPosition.y *= .5f;
		}

		if(horizontalAnchor == HorizontalAnchor.Left)
		{
			screenPosition.x = 0;
		}
		
		if(verticalAnchor == VerticalAnchor.Bottom)
		{
			screenPosition.y = 0;
		}
	
		targetPosition = targetCamera.ScreenToWorldPoint( screenPosition );

		// By default the world z is kept; in XY mode the original y is kept instead.
		if(XY == false)
		{
			targetPosition.z = transform.position.z;
		}
		else
		{
			targetPosition.y = transform.position.y;
		}
		
		ShowHide showHide = GetComponent<ShowHide>();
		
		if(showHide != null)
		{
			// An object with ShowHide gets its shown position updated instead of being moved. If
			// visible, its show is run to the end at once so it jumps to the new spot.
			showHide.ShowPos = showHide.usesLocalCoords && transform.parent != null ? transform.parent.InverseTransformPoint(targetPosition) : targetPosition;
			
			if( showHide.visible )
			{
				showHide.RunThreads( 1 );
			}
		}
		else
		{
			transform.position = targetPosition;
		}
	}
}
