/*
 * Base for scene effects that run after being started: Start calls Begin when autoStart is set,
 * Begin sets running, OnComplete clears it, and subclasses override Begin to launch tweens.
 * Position and rotation properties go through the rigidbody when one exists, so tweens move
 * physics objects with MovePosition and MoveRotation.
 */
using UnityEngine;

public class Widget : MonoBehaviour
{
	#region Editor Instance Variables
	public bool autoStart = true;
	#endregion
	#region Private Variables
	[HideInInspector]public bool running = false;
	#endregion

	public Vector3 transformRotation
	{
		get
		{
			if( rigidbody != null )
				return rigidbody.rotation.eulerAngles;
			return transform.eulerAngles;
		}
		set
		{
			if( rigidbody != null )
				rigidbody.MoveRotation( Quaternion.Euler( value ) );
			else transform.eulerAngles = value;
		}
	}

	public Vector3 transformPosition
	{
		get
		{
			if( rigidbody != null )
				return rigidbody.position;
			return transform.position;
		}
		set
		{
			if( rigidbody != null )
				rigidbody.MovePosition( value );
			else transform.position = value;
		}
	}

	void Start()
	{
		if( autoStart )
			Begin();
	}

	public virtual void Begin()
	{
		running = true;
	}

	public virtual void OnComplete(AbstractGoTween theAbstractTween = null )
	{
		running = false;
	}
}
