/*
 * Tweens an object between its starting look and a target color, local position, rotation and
 * scale, each used only when its active flag is set. Awake records the starting values; Switch
 * exchanges those stored values with the property fields, so after each call the fields hold the
 * other end of the move. BeginRoutine tweens toward the fields, switches, optionally tweens back,
 * and switches again, so the fields end as they began. Toggle makes one move per Begin, with
 * toggled choosing the direction; PingPong goes out and back within switchTime; Loop behaves like
 * Toggle but restarts itself, alternating direction.
 */
using UnityEngine;
using System.Collections;
using System;

// Attempts to tween basic transform properties into the target object.
[System.Serializable]
public class WidgetVector3Property
{
	#region Editor Instance Variables
	public bool active = false;
	public Vector3 vector = Vector3.zero;
	#endregion
}

[System.Serializable]
public class WidgetColorProperty
{
	#region Editor Instance Variables
	public bool active = false;
	public Color color = Color.clear;
	#endregion
}

public class WidgetSwitch : Widget
{
	#region Editor Instance Variables
	public WidgetColorProperty color;
	public WidgetVector3Property localPosition;
	public WidgetVector3Property rotation;
	public WidgetVector3Property scale;
	public enum WidgetSwitchType { Toggle, PingPong, Loop }
	public WidgetSwitchType switchType = WidgetSwitchType.PingPong;
	public float switchTime = 1.0f;
	public bool currentIsStart = true;
	public GoEaseType startEaseType;
	public GoEaseType backEaseType;
	public bool toggled = false;
	#endregion
	#region Private Variables
	private Color _startColor;
	private Vector3 _startPosition;
	private Vector3 _startRotation;
	private Vector3 _startScale;
	private tk2dBaseSprite _baseSprite;
	#endregion

	public void Awake()
	{
		_baseSprite = GetComponent<tk2dBaseSprite>();
		if( _baseSprite != null )
			_startColor = _baseSprite.color;
		else
			_startColor = renderer != null ? renderer.sharedMaterial.color : Color.white;
		
		_startPosition = transform.localPosition;
		_startRotation = transform.eulerAngles;
		_startScale = transform.localScale;

		// Swapping first leaves the recorded starting values in the property fields and the
		// targets in the stored starts; the zero-length tween then applies the fields at once.
		if( !currentIsStart )
		{
			Switch();
			Go.to( transform, 0.0f, GetConfig() );
		}
	}

	public override void Begin()
	{
		base.Begin();
		StartCoroutine( BeginRoutine() );
	}

	public IEnumerator BeginRoutine()
	{
		// Example: PingPong with switchTime 2 spends 1 s out with startEaseType and 1 s back with
		// backEaseType. Toggle and Loop use the full switchTime and run only the one tween that
		// toggled selects.
		if( switchType == WidgetSwitchType.PingPong || !toggled )
			yield return StartCoroutine( Go.to( transform, switchType == WidgetSwitchType.PingPong ? switchTime * 0.5f : switchTime, GetConfig().setEaseType( startEaseType ) ).waitForCompletion() );
		Switch();
		if( switchType == WidgetSwitchType.PingPong || toggled )
			yield return StartCoroutine( Go.to( transform, switchType == WidgetSwitchType.PingPong ? switchTime * 0.5f : switchTime, GetConfig().setEaseType( backEaseType ) ).waitForCompletion() );
		Switch();
		toggled = !toggled;

		if( switchType == WidgetSwitchType.Loop )
			Begin();
		else
			OnComplete();
	}

	public GoTweenConfig GetConfig()
	{
		var result = new GoTweenConfig();

		// Only properties that are active and differ from the current state enter the config, so
		// unchanged ones are not tweened; color compares against the shared material and needs a
		// renderer.
		if( renderer != null && color.active && renderer.sharedMaterial.color != color.color )
			result.materialColor( color.color );
		if( localPosition.active && transform.localPosition != localPosition.vector )
			result.localPosition( localPosition.vector );
		if( rotation.active && transform.eulerAngles != rotation.vector )
			result.eulerAngles( rotation.vector );
		if( scale.active && transform.localScale != scale.vector )
			result.scale( scale.vector );

		return result;
	}

	/// <summary>
	/// Exchanges stored start values with the property fields; two calls restore both, and the
	/// active flags are left untouched.
	/// </summary>
	public void Switch()
	{
		var startColor = _startColor;
		var startPosition = _startPosition;
		var startRotation = _startRotation;
		var startScale = _startScale;
		
		_startColor = color.color;
		_startPosition = localPosition.vector;
		_startRotation = rotation.vector;
		_startScale = scale.vector;
		
		color.color = startColor;
		localPosition.vector = startPosition;
		rotation.vector = startRotation;
		scale.vector = startScale;
	}
}
