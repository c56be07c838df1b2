/*
 * Spins the object by rotationsAngle times 360 degrees per cycle, each cycle lasting 60 /
 * rotationsPerMinute seconds (30 gives 2 s), by tweening transformRotation relatively in
 * FixedUpdate. Begin records a chapter save flag keyed by the object's name GUID.
 */
using UnityEngine;

public class WidgetRotator : Widget
{
	#region Editor Instance Variables
	public Vector3 rotationsAngle = Vector3.forward;
	public float rotationsPerMinute = 60;
	public int numberOfRotations = -1;
	public GoLoopType loopType = GoLoopType.RestartFromBeginning;
	public GoEaseType movementType = GoEaseType.Linear;
	public float delay = 0f;
	public bool Persist;
	#endregion

	void Awake()
	{
		// With Persist set and that flag already saved, Awake advances the rotation by one full
		// cycle.
		if(Persist)
			if(GameSave.GetChapterBool( Utils.GetNameGUID(gameObject) + "Rotated" ))
				this.transformRotation += (this.rotationsAngle * 360);
	}

	public override void Begin()
	{
		base.Begin();

		Go.to( this, (60.0f/rotationsPerMinute),  new GoTweenConfig().vector3Prop( "transformRotation", rotationsAngle * 360, true ).setEaseType( movementType ).setIterations( numberOfRotations, loopType ).onComplete( OnComplete ).setDelay( delay ).setUpdateType(GoUpdateType.FixedUpdate) );
		GameSave.SetChapterBool( Utils.GetNameGUID(gameObject) + "Rotated", true);
	}
}
