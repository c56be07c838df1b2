using UnityEngine;

public class UIScaleToOrtho : MonoBehaviour 
{
	public float TargetOrtho = 384.0f;
	private float CacheOrtho;
	
	Vector3 OrigScale = Vector3.one;
	
	void Start () 
	{	
		OnCameraReset();
	}
	
	void Awake()
	{
		// The scale at wake is the base. Each camera reset multiplies that base, not the
		// current scale, so repeated resets and re-enables do not compound.
		OrigScale = transform.localScale;
	}
	
	void OnEnable()
	{
		if( DBGameGlobal.Exists )
		{
			GlobalSceneController.OnSceneLoadEvent += OnSceneLoad;
		}
	}
	
	void OnDisable()
	{
		if( DBGameGlobal.Exists )
		{
			GlobalSceneController.OnSceneLoadEvent -= OnSceneLoad;

			if( CameraControls.instance != null )
			{
				CameraControls.instance.OnCameraOrthoReset -= OnCameraReset;
			}
		}
	}
	
	void OnSceneLoad()
	{
		if( CameraControls.instance != null )
		{
			// Subscribes on scene load, once the scene's CameraControls exists, then applies the
			// current ortho size at once.
			CameraControls.instance.OnCameraOrthoReset += OnCameraReset;
			OnCameraReset();
		}
	}
	
	void OnCameraReset()
	{		
		Camera MainCam = CameraControls.main;
		
		if( MainCam == null )
		{
			MainCam = Camera.main;
		}
		
		if( MainCam != null )
		{
			float CameraOrtho = MainCam.orthographicSize;
			// For example, ortho 480 with TargetOrtho 384 gives 1.25 times the original scale.
			float ScaleMult = CameraOrtho / TargetOrtho;

			Debug.Log( ScaleMult +" : "+ transform.localScale +" / "+ OrigScale +" + "+ MainCam.orthographicSize );
			
			transform.localScale = OrigScale * ScaleMult;
		}
	}
}
