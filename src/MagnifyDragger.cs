/*
 * Drags an object across the world while moving a background the other way, and flashes the object
 * while the pointer is over a drop target. Each pointer move is turned into a world point with the
 * chosen camera and hit-tested. Only the change between "over a target" and "not over one"
 * restarts a colour tween. The point is then offset and clamped before the object is placed there.
 */
using UnityEngine;

public class MagnifyDragger : Dragger 
{
	#region IGestureReceiver implementation
	/// <summary>
	/// Camera used to turn the screen position into world space; when null, Camera.main is used
	/// instead.
	/// </summary>
	public Camera NewCamera;
	public float DragOffsetY;
	public float DragOffsetX;
	/// <summary>
	/// Clamping applies per axis and only where that axis's min and max differ. For example, min
	/// (0,0) and max (5,0) clamp x into 0..5 and leave y free.
	/// </summary>
	public bool useBounds = false;
	public Vector2 minBounds;//to prevent it from moving too far left
	public Vector2 maxBounds;//to prevent it from moving too far right
	public GameObject background;
	/// <summary>
	/// The background moves by the object's displacement reversed and scaled by this. An object
	/// step of +1 on x moves the background -2 on x at the default 2.0.
	/// </summary>
	public float backgroundSpeed = 2.0f;
	
	public override void MouseMoved(DragGesture gesture)
	{
		if (!m_bDragging) //nothing is draggin'
			return;
	
		if (gesture.DeltaMove.sqrMagnitude == 0)
			return;
		
		var mousePos = (Vector3)gesture.Position;
		if (NewCamera == null)
			mousePos = Camera.main.ScreenToWorldPoint(mousePos);
		else
			mousePos = NewCamera.ScreenToWorldPoint(mousePos);
		// m_lastHit remembers the previous result, so tweens are only restarted when the pointer
		// enters or leaves a target, not on every move.
		var objhit = HitTest(mousePos);
		
		if (objhit != null)
		{
			if (m_lastHit == null)
			{	
				Go.killAllTweensWithTarget(transform);
				var attrColorTo = new GoTweenConfig();
				// Endless ping-pong between the current material colour and clear, giving a
				// pulsing highlight while a target is under the pointer.
				attrColorTo.materialColor(Color.clear, GoMaterialColorType.Color, false);
				attrColorTo.setIterations(-1, GoLoopType.PingPong);
				Go.to(transform, 1f, attrColorTo);			
			}
			m_lastHit = objhit;
		}
		else if (m_lastHit)
		{
			Go.killAllTweensWithTarget(transform);
			var attrColorTo = new GoTweenConfig();
			// A single one-second tween to gray with no looping, replacing the pulse once no
			// target is hit.
			attrColorTo.materialColor(Color.gray, GoMaterialColorType.Color, false);
			Go.to(transform, 1f, attrColorTo);			
			m_lastHit = null;
		}
		if (FixedZ)
			mousePos.z = gameObject.transform.position.z;		
		if (DragOffsetY != 0.0f)
			mousePos.y += DragOffsetY;
		if (DragOffsetX != 0.0f)
			mousePos.x += DragOffsetX;
			
		if (useBounds)
		{
			//clamps x only if the x bounds values differ
			if (minBounds.x != maxBounds.x)
			{
				if (mousePos.x > maxBounds.x)
					mousePos.x = maxBounds.x;
				else if (mousePos.x < minBounds.x)
					mousePos.x = minBounds.x;
			}
			//clamps y only if the y bounds values differ
			if (minBounds.y != maxBounds.y)
			{
				if (mousePos.y > maxBounds.y)
					mousePos.y = maxBounds.y;
				else if (mousePos.y < minBounds.y)
					mousePos.y = minBounds.y;
			}				
		}
		// The displacement is measured against the old position, so this line has to run before
		// the object is moved on the next line.
		background.transform.position += (gameObject.transform.position - mousePos) * backgroundSpeed;
		gameObject.transform.position = mousePos;
	}
	#endregion
}
