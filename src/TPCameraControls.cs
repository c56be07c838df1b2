/*
 * Orbits a perspective camera around target. Drags rotate it about the world up axis through the
 * target, and pinches change the field of view. While no gesture is active, LateUpdate eases the
 * camera toward a fixed offset from the target.
 */
using UnityEngine;

public class TPCameraControls : MonoBehaviour
{
	private bool userControlled;
	
	// The target we are following
	public Transform target ;


	void OnEnable()
	{
		FGSystem.OnDragEvent += OnDragMove;
		FGSystem.OnPinchEvent += OnPinchMove;
		
		FGSystem.OnDragBeginEvent += delegate(DragGesture gesture) { userControlled = true; };		
		FGSystem.OnDragEndEvent += delegate(DragGesture gesture) { userControlled = false; };
		FGSystem.OnPinchBeginEvent += delegate(PinchGesture gesture) { userControlled = true; };				
		FGSystem.OnPinchEndEvent += delegate(PinchGesture gesture) { userControlled = false; };
		
	}
	
	void OnDisable()
	{
		FGSystem.OnDragEvent -= OnDragMove;
		FGSystem.OnPinchEvent -= OnPinchMove;
	}	

	private void OnDragMove( DragGesture gesture )
	{
		// Half the horizontal drag, in degrees.
		camera.transform.RotateAround( target.position, Vector3.up, gesture.DeltaMove.x/2f);
	}
	
	private void OnPinchMove( PinchGesture gesture )
	{
		// The pinch delta is divided by 6, and the result is held between 30 and 115 degrees.
		camera.fieldOfView = Mathf.Clamp(camera.fieldOfView + (gesture.Delta/6f),30f,115f);
	}
	

	void LateUpdate()
	{
	
		if( !userControlled )
		{			
			// The offset (2,3,-6) is in target space, so it turns with the target; the lerp rate
			// is 3.5 per second.
			Vector3 cameraMove = target.position + target.transform.TransformDirection(new Vector3(2f,3f,-6f));
			Vector3 cameraPos =  Vector3.Lerp( transform.position, cameraMove, Time.deltaTime * 3.5f );
			transform.position = cameraPos;
		}
		
		// Always look at the target
		transform.LookAt(target.position);
	}
}
