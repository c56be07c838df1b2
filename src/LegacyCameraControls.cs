/*
 * Pans and zooms an orthographic camera from drag, pinch and scroll-wheel input. The view is kept
 * inside a play area of m_playSize plus m_padding around the starting position. FGSystem drag
 * events update a finger position. While tracking, Update records up to four recent positions.
 * Each frame it applies m_velocity as momentum, and after release it eases that velocity toward
 * zero with friction. Drags that begin on a Dragger or UIWidget are ignored. Enable, Disable and
 * DisableWithoutReset also save a per-chapter camera_disabled flag that Start reads back.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent( typeof( DragRecognizer ) )]
public class LegacyCameraControls : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy; the latest instance to awaken overwrites it.
	/// </summary>
	public static		LegacyCameraControls			instance;
	
	public float			CamMinOrtho = 100.0f;
	public float			CamMaxOrtho = 250.0f;

	float					origCamOrtho;
	
	int 					numTracking = 0;
	Vector3 				lastFingerPosition;
	float					origFingerDist;
	
	private Vector3			DefaultCameraPosition;
	private float			DefaultCameraOrtho;
	
	private float 			CamMinXPos;
	private float 			CamMaxXPos;
	private float 			CamMinYPos;
	private float 			CamMaxYPos;
	
	public float			m_smoothTime = 0.2f;
	
	private float 			m_friction = 3.5f;
	private Vector3 		m_velocity = Vector3.zero;
	
	/// <summary>
	/// Screen positions of the finger over the last four tracked frames at most, oldest first.
	/// </summary>
	private List<Vector3>	m_tracking = new List<Vector3>();
	
	private Vector3			m_newVelocity = Vector3.zero;

	public bool              m_minimax = true;
	public Vector2           m_playSize = new Vector2( 1200.0f, 760.0f ); 
	public float             m_padding = -5.0f;

	public bool 			m_cameraActionPending = false;
	private bool 			currentlyDimming = false;

	public bool				bDisabled = false;
	
	private bool 			currentlyTracking = false;
	int[] 					idTracking = new int[2];

	public static Camera 	main
	{
		// With two or more cameras the second one is the scene camera; with a single camera, all
		// three accessors return that camera.
		get { return FGSystem.cameras.Length > 1 ? FGSystem.cameras[1] : FGSystem.cameras[0]; }
	}
	public static Camera 	uiCamera
	{
		get { return FGSystem.cameras[0]; }
	}
	
	public static Camera 	popupCamera
	{
		get { return FGSystem.cameras.Length > 2 ? FGSystem.cameras[2] : FGSystem.cameras[0]; }
	}

	void Awake()
	{		
		instance = this;
	}
	
	// Use this for initialization
	void Start ()  
	{
		// Captured before any clamping; ClampCamPosition centers its bounds on this position.
		DefaultCameraPosition = camera.transform.localPosition;
		
		if( GameSave.GetChapterInt("camera_disabled", 0) == 1 )
		{
			bDisabled = true;
		}
		
		// Also sets CamMaxOrtho to the fitted size, so zooming out stops at the fit.
		ResetOrthographicSize();
	}
	
	void OnEnable()
	{
		FGSystem.OnDragBeginEvent += OnDragBegin;
        FGSystem.OnDragEvent += OnDragMove;
        FGSystem.OnDragEndEvent += OnDragEnd;
		
		FGSystem.OnPinchEvent += OnPinch;
	}
	
	void OnDisable()
	{
		FGSystem.OnDragBeginEvent -= OnDragBegin;
        FGSystem.OnDragEvent -= OnDragMove;
        FGSystem.OnDragEndEvent -= OnDragEnd;
		
		FGSystem.OnPinchEvent -= OnPinch;
	}
	
	public void Enable()
	{
		ResetOrthographicSize();

		bDisabled = false;
		GameSave.SetChapterInt( "camera_disabled", 0 );
		camera.transform.position = ClampCamPosition( camera.transform.position );
	}
	
	public void Reset()
	{
		// ResetOrthographicSize on the next line sets the size again and moves the camera to
		// DefaultCameraPosition.
		camera.orthographicSize = DefaultCameraOrtho;
		ResetOrthographicSize();
		
		camera.transform.localPosition = DefaultCameraPosition;
		
		numTracking = 0;
		camera.transform.position = ClampCamPosition( camera.transform.position );
	}
	
	public void DisableWithoutReset()
	{
		bDisabled = true;
		ResetOrthographicSize();
		GameSave.SetChapterInt( "camera_disabled", 1 );
	}

	public bool IsEnabled()
	{
		return !bDisabled;
	}
	
	public void Disable()
	{
		Debug.Log( "LegacyCameraControls.Disable" );

		// Reset runs first, so the camera is back at its default position and size before input is
		// blocked.
		Reset();
		GameSave.SetChapterInt( "camera_disabled", 1 );
		bDisabled = true;
	}

	void OnDestroy()
	{
		instance = null;
	}

	public void ClearTracking()
	{
		idTracking[0] = 0;
		idTracking[1] = 0;
		numTracking = 0;
		
		m_tracking.Clear();
	}

    public static bool IsMobile()
    {
        return true;
    }
	
	void OnDragBegin( DragGesture gesture )
	{
		if( bDisabled )
		{
			return;
		}
		
		// A drag that begins on a Dragger or a UIWidget belongs to that object, so the camera does
		// not track it.
		Dragger dragger = gesture.Selection != null ? gesture.Selection.GetComponent<Dragger>() : null;
		if( dragger != null )
		{
			return;
		}
						
		UIWidget widget = gesture.Selection != null ? gesture.Selection.GetComponent<UIWidget>() : null;
		if( widget != null )
		{
			return;
		}
		
		currentlyTracking = true;

		// when the first finger goes down, lets take where he pushed down as his finger position
		lastFingerPosition = (Vector3)gesture.Position;
		m_velocity = Vector3.zero;
		m_tracking.Clear();
	}
	
    void OnDragMove( DragGesture gesture )
    {		
		if( bDisabled || !currentlyTracking )
		{
			return;
		}

		// World-space distance from the current finger point back to the previous one. Moving the
		// camera by it, opposite to the finger, makes the scene follow the finger.
		m_velocity = camera.ScreenToWorldPoint(lastFingerPosition) - camera.ScreenToWorldPoint( (Vector3)(gesture.Position) );
        lastFingerPosition = (Vector3)gesture.Position;
    }
	
	void OnDragEnd( DragGesture gesture )
    {		
		if( bDisabled || !currentlyTracking )
		{
			return;
		}
		
		// The release velocity is replaced only when four samples exist; the weights 0.5, 0.75 and
		// 1.0 favour recent frames. Example: x samples 0, 10, 20, 30 give (-5 - 7.5 - 10) / 3 =
		// -7.5 screen units per frame.
		if( m_tracking.Count == 4 )
		{
			m_newVelocity = (m_tracking[0]-m_tracking[1]) * 0.5f;
               	   m_newVelocity += ((m_tracking[1]-m_tracking[2]) * 0.75f);
               	   m_newVelocity += ((m_tracking[2]-m_tracking[3]) * 1.0f);
               	   m_newVelocity = m_newVelocity / 3.0f ;
               	    
			m_velocity = m_newVelocity ;
		}
		
		currentlyTracking = false;
	}
	
	void OnPinch( PinchGesture gesture )
	{
		if( bDisabled )
		{
			return;
		}
		
		// The pinch delta is added directly to the orthographic size, then clamped to
		// CamMinOrtho..CamMaxOrtho.
		camera.orthographicSize = Mathf.Clamp( camera.orthographicSize + gesture.Delta, CamMinOrtho, CamMaxOrtho );
	}
	
	// Update is called once per frame
	void Update ()  
	{		  
        // Lifting every finger ends tracking even if no drag-end event arrived.
        if( !Utils.IsTouching() )
        {
			currentlyTracking = false;
		}
			
		if( !bDisabled )
		{
			// constantly update for camera momentum
			transform.localPosition = ClampCamPosition( transform.localPosition + m_velocity );
			
			float scroll = Input.GetAxis( "Mouse ScrollWheel" );
			if( Mathf.Abs( scroll ) > Mathf.Epsilon )
			{
				// Example: a scroll of 0.1 shrinks the size by 0.4, zooming in. The position is
				// clamped again because the bounds depend on the size.
				camera.orthographicSize = Mathf.Clamp( camera.orthographicSize - scroll * 4.0f, CamMinOrtho, CamMaxOrtho );
				camera.transform.localPosition = ClampCamPosition( camera.transform.localPosition );
			}
			
			if( currentlyTracking ) // do the tracking and velocity math
			{
				// The drag delta applied above is consumed here, so each OnDragMove delta moves
				// the camera only once.
				m_velocity = Vector3.zero;
				m_tracking.Add( lastFingerPosition );
				
				// Keeps the history at four samples by dropping the oldest one.
				if( m_tracking.Count > 4 )
				{
					m_tracking.RemoveAt( 0 );
				}
			}
			else if ( numTracking == 0 )
			{
				// Example: at 60 frames per second with friction 3.5, each frame keeps about 94%
				// of the velocity.
				m_velocity = Vector3.Lerp( m_velocity, Vector3.zero, Time.deltaTime * m_friction );
			}
		}
	}
	
	private Vector3 ClampCamPosition( Vector3 oldCamPos)
	{
       	// The camera may move until its view edge meets the padded play-area edge. Example: play
       	// height 760, padding -5 and size 200 give y limits of plus or minus (380 - 5 - 200) = 175
       	// around the default position. The horizontal half-width uses Camera.main's aspect times
       	// the size.
       	CamMinYPos = -(m_playSize.y/2.0f + m_padding - camera.orthographicSize);
		CamMaxYPos = (m_playSize.y/2.0f + m_padding - camera.orthographicSize);
		CamMinXPos = -(m_playSize.x/2.0f + m_padding - (Camera.main.aspect*camera.orthographicSize));
		CamMaxXPos = (m_playSize.x/2.0f + m_padding - (Camera.main.aspect*camera.orthographicSize));
		
		CamMinYPos += DefaultCameraPosition.y;
		CamMaxYPos += DefaultCameraPosition.y;
		CamMinXPos += DefaultCameraPosition.x;
		CamMaxXPos += DefaultCameraPosition.x;
		
	    Vector3 newCamPos = oldCamPos;
	    newCamPos.x = Mathf.Clamp( oldCamPos.x, CamMinXPos, CamMaxXPos );
	    newCamPos.y = Mathf.Clamp( oldCamPos.y, CamMinYPos, CamMaxYPos );
	
		Debug.Log ( camera.orthographicSize );
		Debug.Log ( m_playSize );

	    return newCamPos;
	}

    public void DimCamera()
    {
        PopupCameraControls.FadeIn( 0.4f );
    }

    public void UndimCamera()
    {
        if (currentlyDimming == false)
        {
             PopupCameraControls.FadeOut( 0.4f );
        }
    }

    private void ResetOrthographicSize()
	{
        // Chooses the size so the view fits inside the padded play area. Example for 1200 by 760
        // with padding -5: a 16:9 screen is wider than the 1.58 ratio and gets (1190 / 1.78) / 2 =
        // 334.7. A 4:3 screen gets 380 - 5 = 375.
        float playRatio = m_playSize.x / m_playSize.y;
        float newWidth = m_playSize.x + m_padding * 2.0f;
		float fit = newWidth / Camera.main.aspect;
        float newSize = (Camera.main.aspect > playRatio) ? fit / 2.0f : m_playSize.y / 2.0f + m_padding;

        if(m_minimax == false)
        {
            Vector3 newPos = new Vector3( transform.position.x, -(m_playSize.y / 2.0f + m_padding - newSize), transform.position.z );
		    transform.position = newPos;
        }        
	
	    camera.orthographicSize = newSize;
		camera.transform.position = DefaultCameraPosition;
		CameraControls.uiCamera.orthographicSize = newSize;
		
		DefaultCameraOrtho = newSize;
		// Caps zoom-out at the fitted size, so the view never exceeds the play area.
		CamMaxOrtho = DefaultCameraOrtho;
	}
}
