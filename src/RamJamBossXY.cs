/*
 * Runs a ram boss that moves only along the X or Y axis. FormatTrajectory scales Trajectory's x
 * and y by XRamp and YRamp, and ChangeAngle tweens those between 0 and 1, so a turn blends from
 * one axis to the other. While charging, the boss switches axis whenever it lines up within 2
 * units of the player, up to TurnsBeforeFullCharge[Tier] turns. After that it holds its course
 * until a wall reverses it and resets the count. OnCollisionStay handles player strikes and wall
 * reversals. SwitchPhase configures each phase and then spawns its effect and sound.
 */
using UnityEngine;

public class RamJamBossXY : DungeonBoss
{
	public string[] Phases = new string[] {"Intro", "Charge", "Dizzy"};
	public float[] Speed;
	public float DizzyTime = 5.0f;
	public int[] CollisionsToDizzy;
	public float BounceDuration = 0.5f; //Time before another ram can be found
	public float AttackCooldownTime = 0.75f;
	public float DropSpellIteration = 1.0f; //How often a drop spell can be striked
	public int[] TurnsBeforeFullCharge; //the amount of turns it takes to set the rams attack loose
	public SpellCastGeneric DropSpell;
	
	/// <summary>
	/// True while travelling along X.
	/// </summary>
	private bool X = true; //Holds the current X/Y status
	private float _XRamp=1.0f;
	/// <summary>
	/// ChangeAngle tweens this property by its name string, so renaming it stops turns from
	/// blending.
	/// </summary>
	public float XRamp
	{
		get {return _XRamp;}
		set {_XRamp=value;}
	}
	private float _YRamp=0.0f;
	public float YRamp
	{
		get {return _YRamp;}
		set {_YRamp=value;}
	}
	private Vector3 FormatTrajectory
	{
		// With Trajectory (3,4,0) and both ramps at 0.5 this gives (1.5,2,0). With X false and the
		// tween done it gives (0,4,0), which is pure Y motion once normalized.
		get { Vector3 V = Trajectory; V.x *= XRamp; V.y *= YRamp; return V;}
	}
	
	private Vector3 Trajectory = Vector3.zero;
	private float BounceTime=0.0f;
	private float RampSpeed=0.0f;
	private int TurnCount = 0;
	private float CurrentAttackTime=0.0f;
	private float CurrentDropSpellIteration=0.0f;
	
	public override void Load (DungeonRoom Room)
	{
		base.Load (Room);
		AttackPush=50.0f;
		IntroDrop = false;
		SwitchPhase(0);
	}
	
	private void ChangeAngle(bool NewX)
	{
		X = NewX;
		// The turn takes 10/Speed[Tier] seconds, for example 0.5 s at speed 20.
		Go.to(this, 10.0f/Speed[Tier],new GoTweenConfig().setEaseType(GoEaseType.Linear).floatProp("XRamp", X?1.0f:0.0f).floatProp("YRamp", X?0.0f:1.0f));
	}
	
	public override void OnUpdate ()
	{
		switch(Phase)
		{
		case 0:
			UpdatePhase (1, 0, true, false);
			break;
		case 1: //Charge
			// Trajectory is set to the raw offset to the player. The ramps then fade out the old
			// axis component, so the boss converges on the player's row or column.
			if(TurnCount<TurnsBeforeFullCharge[Tier])
			{
				//Position us mostly centered for the attack
				if(X && Mathf.Abs((MidPoint-MainCharacter.instance.MidPoint).x)<2.0f)
				{
					ChangeAngle(false);
					Trajectory = (MainCharacter.instance.MidPoint-MidPoint);
					TurnCount++;
				}
				if(!X && Mathf.Abs((MidPoint-MainCharacter.instance.MidPoint).y)<2.0f)
				{
					ChangeAngle(true);
					Trajectory = (MainCharacter.instance.MidPoint-MidPoint);
					TurnCount++;
				}
			}
			if(BounceTime>0.0f)
			{
				BounceTime-=Time.deltaTime;
				rigidbody.velocity = Vector3.zero;
			}
			else
			{
				RampSpeed = Mathf.Min(RampSpeed + Time.deltaTime*2f, 1.0f);
				// Velocity follows the ramp-weighted direction, so a turn curves instead of
				// snapping.
				rigidbody.velocity = FormatTrajectory.normalized * Speed[Tier] *RampSpeed;
				IntDirection=base.GetIntDirectionFromVector(FormatTrajectory.normalized);
				PlayAnimation ("Run");
			}
			//Drop spell code
			if(CurrentAttackTime>0.0f)
			{
				CurrentAttackTime=Mathf.Max(0.0f, CurrentAttackTime-Time.deltaTime);
			}
			if(DropSpell!=null)
			{
				// This timer drains in real time, so a cast comes every DropSpellIteration seconds
				// even during a bounce pause. The spell object is active only for the cast.
				CurrentDropSpellIteration-=Time.deltaTime;
				if(CurrentDropSpellIteration<=0)
				{
					CurrentDropSpellIteration+=DropSpellIteration;
					DropSpell.gameObject.SetActive (true);
					DropSpell.Cast(this.gameObject, Direction, transform.position+Vector3.forward*0.5f, FormulaController.EnemyAttackDamageSmallEnemy(QuestLoader.QuestLevel));
					DropSpell.gameObject.SetActive(false);
				}
			}
			UpdatePhase (2, CollisionsToDizzy[Tier], false, false);
			break;
		case 2: //Dizzy
			UpdatePhase (3, 5, true, false);
			break;
		case 3:
			UpdatePhase (1,1, true, false);
			break;
		}
	}
	
	/// <summary>
	/// Fires on every physics step while contact lasts. The attack cooldown limits repeated player
	/// strikes.
	/// </summary>
	void OnCollisionStay(Collision Collide)
	{
		if(Phase == 1)
		{
			//Colliding with the player
			if(Collide.collider == MainCharacter.instance.collider && CurrentAttackTime == 0)
				{
					MainCharacter.instance.Hit(this, FormulaController.BossAttackDamage(QuestLoader.QuestLevel), new Vector3());
					RampSpeed = 0.0f;
					BounceTime = 0.25f;
					CurrentAttackTime = AttackCooldownTime;
				}
			//Hitting the wall
			if(Collide.collider.tag == "Wall")
			{
				float angle = Vector3.Angle(FormatTrajectory, Collide.contacts[0].normal);
				// Only near head-on contacts reverse the boss, and glancing contacts are ignored.
				// After reversing, the angle drops close to 0, so staying against the wall doesn't
				// reverse it again.
				if(angle > 135f)
				{
					// Reversing keeps the same axis. Clearing TurnCount lets the boss line up with
					// the player again.
					Trajectory *=-1f;
					
					RampSpeed = 0.0f;
					MainCharacter.instance.FollowCamera.Shake(0.5f, 1f, Vector3.right);
					HitCount++;
					BounceTime = BounceDuration;
					TurnCount = 0;
					SFXOnHitMiss.Play ();
				}
				
			}
		}
		
	}
	
	
	
	public override void SwitchPhase (int NewPhase)
	{
		base.SwitchPhase (NewPhase);
		switch(Phase)
		{
		case 0:
			Invincible = true;
			FadeToColor(InvincibleColor, 0.25f);
			PlayIntro();
			rigidbody.constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ; 
			break;
		case 1:
			if(audio != null)
				audio.Play();
			// The cross product with Vector3.forward aims the first charge perpendicular to the
			// line toward the player.
			Trajectory = Vector3.Cross(MainCharacter.instance.MidPoint-MidPoint, Vector3.forward).normalized;
			rigidbody.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ; 
			break;
		case 2:
			Invincible = false;
			if(audio != null)
				audio.Stop();
			FadeToColor(Color.white, 0.25f);
			Trajectory = Vector3.zero;
			rigidbody.constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ; 
			IntDirection = 0;
			MoveSpeedModifier = 1.0f;
			PlayAnimation ("Idle");
            TimeRemaining = DizzyTime;
			break;
		case 3:
			Invincible=true;
			FadeToColor(new Color(1, 0.5f, 0.5f, 1), 0.25f);
			break;
		}
		
		// Display Spam
		if (NewPhase < EffectsPerPhase.Length && EffectsPerPhase[NewPhase] != null) {
			PhaseEffectObject = (GameObject)Instantiate (EffectsPerPhase[NewPhase]);
			PhaseEffectObject.transform.parent = transform;
			PhaseEffectObject.transform.position = transform.position;
			PhaseEffectObject.transform.rotation = EffectsPerPhase[NewPhase].transform.rotation;
			DismantleParticles (PhaseEffectObject, TimeRemaining);
		}
		
		// Play sound
		if (NewPhase < SFXPerPhase.Length && SFXPerPhase[NewPhase] != null)
					SFXPerPhase[NewPhase].Play();
			
	}
	
	public override void Die (bool LoadedDeath)
	{
		base.Die (LoadedDeath);
		AchievementScript.AddAchievement("its_0007_RamBoss");
	}
}
