/*
 * Runs a boss that charges in straight lines, first sideways past the player and afterwards toward
 * them. OnUpdate advances a phase number through the base class's UpdatePhase. During the charge
 * phase it ramps the velocity up from rest along Trajectory and pauses briefly after each impact.
 * OnCollisionEnter resets the ramp on player and wall hits, and on wall hits it also re-aims.
 * SwitchPhase sets each phase's invincibility, colour, rigidbody constraints and timer, then
 * spawns that phase's effect and sound. While charging, a drop spell fires more often the faster
 * the boss moves.
 */
using UnityEngine;

public class RamJamBossChase : DungeonBoss
{
	public string[] Phases = new string[] {"Intro", "Charge", "Dizzy"};
	public float[] Speed;
	public int[] CollisionsToDizzy;
	public float DizzyTime = 5.0f;
	public float BounceDuration = 0.5f; //Time before another ram can be found
	public float AttackCooldownTime = 0.75f;
	public float DropSpellIteration = 1.0f; //How often a drop spell can be striked
	public SpellCastGeneric DropSpell;
	
	/// <summary>
	/// Only the direction matters, because every use normalizes it.
	/// </summary>
	private Vector3 Trajectory = Vector3.zero;
	private float BounceTime=0.0f;
	/// <summary>
	/// Fraction of Speed[Tier], from 0 to 1, applied to the velocity and to the run animation rate.
	/// </summary>
	private float RampSpeed=0.0f;
	/// <summary>
	/// Cooldown after striking the player. A strike only registers when this is exactly 0, which
	/// the Mathf.Max clamp guarantees it reaches.
	/// </summary>
	private float CurrentAttackTime=0.0f;
	private float CurrentDropSpellIteration=0.0f;
	/// <summary>
	/// Limits the re-aim at the end of a bounce pause to once. Wall hits clear it and player hits
	/// do not, so after a player hit the boss may resume its old course.
	/// </summary>
	private bool Looked = false;
	
	public override void Load (DungeonRoom Room)
	{
		base.Load (Room);
		AttackPush=50.0f;
		IntroDrop = false;
		SwitchPhase(0);
	}
	
	public override void OnUpdate ()
	{
		switch(Phase)
		{
		case 0:
			UpdatePhase (1, 0, true, false);
			break;
		case 1: //Charge
			UpdatePhase (2, CollisionsToDizzy[Tier], true, false);
			
			if(BounceTime>0.0f)
			{
				BounceTime-=Time.deltaTime;
				rigidbody.velocity = Vector3.zero;
				// Re-aiming here, rather than at the wall, uses where the player stands once the
				// pause ends.
				if(BounceTime <= 0 && !Looked)
				{
					Trajectory = (MainCharacter.instance.MidPoint-MidPoint).normalized;
					Looked = true;
				}
			}
			else
			{
				// Climbs 2 per second and is capped at 1. At 60 fps each frame adds about 0.033,
				// so full speed comes 0.5 s after an impact.
				RampSpeed = Mathf.Min(RampSpeed + Time.deltaTime*2f, 1.0f);
				rigidbody.velocity = Trajectory.normalized * Speed[Tier] * RampSpeed;
				IntDirection=base.GetIntDirectionFromVector(Trajectory.normalized);
				
				tk2dSpriteAnimationClip clip = GetAnimationUsingDirection("Run");
				// The run clip's playback rate scales with RampSpeed, so the animation speeds up
				// along with the boss.
				if (clip != null )
					PlayAnimation(clip, clip.fps * RampSpeed);
				else
					PlayAnimation("Idle");
			}
			//Drop spell code
			if(CurrentAttackTime>0.0f)
			{
				CurrentAttackTime=Mathf.Max(0.0f, CurrentAttackTime-Time.deltaTime);
			}
			if(DropSpell!=null)
			{
				// Drains at deltaTime × RampSpeed × Speed[Tier]/25. At full ramp and speed 25 it
				// casts once per DropSpellIteration seconds, at speed 50 twice as often, and while
				// stopped it never casts.
				CurrentDropSpellIteration-=Time.deltaTime*RampSpeed*(Speed[Tier]/25.0f);
				if(CurrentDropSpellIteration<=0)
				{
					// Adding, not assigning, keeps any overshoot so the spacing doesn't drift.
					CurrentDropSpellIteration+=DropSpellIteration;
					DropSpell.Cast(gameObject, Direction, transform.position+Vector3.forward*0.5f, FormulaController.EnemyAttackDamageSmallEnemy(QuestLoader.QuestLevel));
				}
			}
			break;
		case 2: //Dizzy
			UpdatePhase (3, 5, true, false);
			break;
		case 3:
			UpdatePhase (1,1, true, false);
			break;
		}
	}
	
	void OnCollisionEnter(Collision Collide)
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
				// 180 degrees is a head-on hit. Anything over 90 means the boss is moving into the
				// wall rather than away from it.
				float angle = Vector3.Angle(Trajectory, Collide.contacts[0].normal);
				if(angle > 90)
				{
					Trajectory = (MainCharacter.instance.MidPoint-MidPoint).normalized;
					RampSpeed = 0.0f;
					MainCharacter.instance.FollowCamera.Shake(0.5f, 1f, Vector3.right);
					HitCount++;
					BounceTime = BounceDuration;
					SFXOnHitMiss.Play();
					Looked = false;
				}
				
			}
		}
		
	}
	
	public override void Die (bool LoadedDeath)
	{
		base.Die (LoadedDeath);
		AchievementScript.AddAchievement("its_0006_beatrambomb");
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
			// Crossing with Vector3.forward turns the offset to the player by 90 degrees in the XY
			// plane, so the first charge runs perpendicular to the player.
			Trajectory = Vector3.Cross(MainCharacter.instance.MidPoint-MidPoint, Vector3.forward).normalized;
			rigidbody.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ; 
			TimeRemaining = 30;
			if(audio != null)
				audio.Play();
			break;
		case 2:
			Invincible = false;
			if(audio != null)
				audio.Stop();
			FadeToColor(Color.white, 0.25f);
			Trajectory = Vector3.zero;
			// Walks back to the start over a quarter of the dizzy time, with the rigidbody's
			// position frozen.
			Go.to(transform, DizzyTime * 0.25f, new GoTweenConfig().position(BossStartPosition, false).setEaseType(GoEaseType.SineInOut));
			rigidbody.constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ; 
			IntDirection = 0;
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
}
