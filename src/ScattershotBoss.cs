/*
 * Runs a boss that loops through six phases: intro, a vulnerable window that may launch secondary
 * spells, a radial volley, a move to a random terrain location, a vulnerable rest, and a short
 * invulnerable pause. OnUpdate advances the phases through the base class and fires volleys only
 * in phase 2. Each volley sends SpellCasts[Tier] shots around a full circle. Its start angle turns
 * with Time.time at RotationRate[Tier] degrees per second, so successive volleys sweep around the
 * boss.
 */
using UnityEngine;
using System.Collections;

public class ScattershotBoss : DungeonBoss
{
	public string[] PhaseNames = new string[] {"Intro", "Attack", "Move", "Charge"};
	public float[] AttackTime = new float[] {6, 8};
	public float[] IterationTime = new float[] {0.6f, 0.3f};
	public SpellCastGeneric BossSpell;
	public SpellCastGeneric[] SecondarySpells;
	public Transform[] BossLocations;
	public float ChargeTime = 2.0f;
	public int[] RotationRate = new int[] {360, 720};
	public float MoveSpeed = 15.0f;
	public int[] SpellCasts =	new int[] {4, 8};
	/// <summary>
	/// Counts down between volleys, and IterationTime[Tier] is added after each one.
	/// </summary>
	private float CurrentIterationTime=0;
	private SpellCastGeneric CurrentCast;
	
	public override void Load (DungeonRoom Room)
	{
		base.Load (Room);
		SwitchPhase(0);
		PushDampen=0.0f;
		
		//Set up location stuff fo um
		DBTerrainBoss Terr = DBTerrain.CurrentTerrain as DBTerrainBoss;
		BossLocations = Terr.WorkingPositions;
	}
	
	public override void OnUpdate ()
	{
		switch(Phase)
		{
		case 0:
			UpdatePhase (1, 0, true, false);
			break;
		case 1:
			UpdatePhase (2, 0, true, false);
			break;
		case 2:
			UpdatePhase (3, 0, true, false);
			break;
		case 3:
			UpdatePhase (4, 0, true, false);
			break;
		case 4:
			UpdatePhase(5, 0, true, false);
			break;
		case 5:
			UpdatePhase(1, 0, true, false);
			break;
		}
		
		//Act on attacking behavior
		if(Phase == 2)
		{
			if(CurrentIterationTime <= 0)
			{
				PlayAnimation("Attack");
				for(int i=0; i<SpellCasts[Tier]; i++)
				{
					// The spacing uses integer division: 8 shots are 45 degrees apart, while 7
					// shots are 51 apart. At Time.time 0.5 and rate 360 the pattern starts at 180
					// degrees.
					Vector3 dir = Quaternion.AngleAxis((360/SpellCasts[Tier])*i + Time.time *RotationRate[Tier], Vector3.forward) * Vector3.right;
					BossSpell.Cast(gameObject, dir, MidPoint, FormulaController.BossAttackDamage(QuestLoader.QuestLevel));
				}
				CurrentIterationTime+=IterationTime[Tier];
			}
			else
			{
				CurrentIterationTime-=Time.deltaTime;
			}
		}
	}
	
	/// <summary>
	/// Makes four casts 0.4 s apart, each a random secondary spell aimed at the player. The casts
	/// start 3 units out from the boss at 0, 90, 180 and 270 degrees from the player's direction.
	/// Each spell object is active only during its cast.
	/// </summary>
	IEnumerator CastSecondaryRoutine()
	{
		for(int i=0; i<4; i++)
		{
			Vector3 Direction = MainCharacter.instance.MidPoint-MidPoint;
			Vector3 Offset = Quaternion.AngleAxis(i*90, Vector3.forward)*Direction.normalized*3.0f;
			int SpellIndex = Random.Range(0, SecondarySpells.Length);
			SecondarySpells[SpellIndex].gameObject.SetActive(true);
			SecondarySpells[SpellIndex].Cast(gameObject, Direction, MidPoint+Offset, 0);
			SecondarySpells[SpellIndex].gameObject.SetActive(false);
			yield return new WaitForSeconds(0.4f);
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
			break;
		case 1:
			Invincible = false;
			FadeToColor(Color.white, 0.25f);
			if(SecondarySpells!=null && SecondarySpells.Length > 0)
			{
				StartCoroutine(CastSecondaryRoutine());
				// Gives the 1.2 s of casts time to finish inside this phase.
				TimeRemaining = 2.5f;
			}
			break;
		case 2:
			TimeRemaining = AttackTime[Tier];
			break;
		case 3:
			int PosIndex = Random.Range(0, BossLocations.Length);
			Vector3 DeltaPos = BossLocations[PosIndex].position-transform.position;
			// When the chosen location is where the boss already stands, no tween, animation or
			// timer is set here.
			if(DeltaPos.magnitude>0)
			{
				IntDirection = GetIntDirectionFromVector(DeltaPos);
				PlayAnimation("Run");
				Go.to(transform, DeltaPos.magnitude/MoveSpeed, new GoTweenConfig().position(BossLocations[PosIndex].position).setEaseType(GoEaseType.Linear));
				TimeRemaining = DeltaPos.magnitude/MoveSpeed;
			}
			break;
		case 4:
			Invincible = false;
			FadeToColor(Color.white, 0.25f);
			IntDirection = 0;
			PlayAnimation("Idle");
			TimeRemaining = ChargeTime;
			break;
		case 5:
			Invincible = true;
			FadeToColor(InvincibleColor, 0.25f);
			PlayAnimation("Idle");
			TimeRemaining = 1.5f;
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
		// The achievement depends on whether this boss has secondary spells.
		if(SecondarySpells!=null && SecondarySpells.Length>0)
			AchievementScript.AddAchievement("its_0011_WeaverOrb");
		else
			AchievementScript.AddAchievement("its_0010_WeaverBoss");
	}
}
