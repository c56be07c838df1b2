/*
 * Rotates the object around a pivot so that it follows the angle the pointer makes around that
 * pivot. Each move turns the object by the angle between the last and the current pivot-to-pointer
 * directions. MouseUp clears the stored direction so the next drag starts without a jump.
 */
using UnityEngine;

public class PivottedDragger : Dragger
{
	public Transform m_pivotObj = null;
	public Vector3 m_pivot = Vector3.zero;
	public Vector3 m_pivotOffset = Vector3.zero;
	public Vector3 m_pointerOffset = Vector3.zero;
	
	public Vector3 m_dirToMouse = Vector3.zero;
	
	public override void MouseMoved(DragGesture gesture)
	{
		// The pivot is the pivot object's position when one is set, otherwise this object's
		// position plus m_pivotOffset. It is flattened onto this object's z so the rotation stays
		// in that plane.
		m_pivot = m_pivotObj == null ? transform.position + m_pivotOffset : m_pivotObj.position;
		m_pivot.z = transform.position.z;
		Vector3 pointerPos = (gesture.Hit.point);
		pointerPos.z = m_pivot.z;
		
		// A zero direction marks the first move after MouseUp or at start. Seeding it with the
		// current direction makes the first rotation angle zero.
		if (m_dirToMouse == Vector3.zero)
		{
			m_dirToMouse = (m_pivot - pointerPos).normalized;
		}
		
		var dirToMouse = (m_pivot - pointerPos).normalized;
		
		// The cross product gives the axis and Vector3.Angle the unsigned angle. Swapping the two
		// directions flips the axis, so rotation follows the pointer either way.
		transform.RotateAround(m_pivot, -Vector3.Cross(dirToMouse, m_dirToMouse).normalized, Vector3.Angle(dirToMouse, m_dirToMouse));
		
		m_dirToMouse = dirToMouse;
	}
	
	public override void MouseUp()
	{
		m_pivot = Vector3.zero;
		m_dirToMouse = Vector3.zero;
		
		base.MouseUp();
	}
}
