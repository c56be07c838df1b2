/*
 * Runs a boss that cycles through five phases: intro, an invulnerable attack, a walk back to its
 * start, a vulnerable earthquake, and a charge pause. While attacking, it fires fans of BossSpell
 * at a fixed interval and tweens in order between the terrain's working positions. The earthquake
 * phase casts an earthquake spell at each pound location and drops stones at random spawn points.
 * Those stones are tracked in FallenStones so the next earthquake phase can clear them. An
 * earthquake loop plays on a secondary environmental audio channel and fades out in the pause
 * after. Load must run first, since it loads the spell and takes the location arrays from the
 * current terrain.
 */
using UnityEngine;
using System.Collections.Generic;

public class RockSpawnBoss : DungeonBoss
{
	public string[] PhaseNames = new string[] {"Intro", "Attack", "Move", "Charge"};
	public float[] AttackTime = new float[] {6, 8};
	public float[] IterationTime = new float[] {0.6f, 0.3f};
	public SpellCastGeneric BossSpell;
	public Transform[] PoundLocations;
	public Transform[] BossLocations;
	private SpellCastGeneric HittingRocksSpell;
	public float ThrowRocksTime = 5.0f;
	public FallingStone[] RockSpawn;
	public float ChargeTime = 2.0f;
	public Transform[] RockSpawnLocations;
	public float MoveSpeed = 15.0f;
	public int[] SpellCasts =	new int[] {4, 8};
	/// <summary>
	/// Counts down between volleys. When it reaches 0 or below, a volley fires and
	/// IterationTime[Tier] is added.
	/// </summary>
	private float CurrentIterationTime=0;
	/// <summary>
	/// Time left on the current movement tween. The next leg starts when this reaches zero.
	/// </summary>
	private float MoveTime = 0;
	/// <summary>
	/// Index into BossLocations of the next target, wrapping to 0 after the last.
	/// </summary>
	private int MoveInc=0;
	public bool AimShotsAtPlayer;
	
	public float ThrowIterationTimeMin = 0.4f;
	public float ThrowIterationTimeMax = 0.6f;
	private float ThrowTime = 0.0f;
	
	public AudioClip EarthquakeSound;
	
	private List<FallingStone> FallenStones = new List<FallingStone>();
	
	public override void Load (DungeonRoom Room)
	{
		base.Load (Room);
		// Loaded by resource path. It is used only by CastEarthquakes.
		HittingRocksSpell = Resources.Load ("Prefabs/Spells/Tier 1/Earthquake", typeof(SpellCastGeneric)) as SpellCastGeneric;
		SwitchPhase(0);
		PushDampen=0.0f;
		
		//Set up location stuff fo um
		DBTerrainBoss Terr = DBTerrain.CurrentTerrain as DBTerrainBoss;
		// Replaces any inspector values with the current terrain's positions, which requires that
		// terrain to be a DBTerrainBoss.
		BossLocations = Terr.WorkingPositions;
		RockSpawnLocations = Terr.SpawnPositions;
	}
	
	public override void OnUpdate ()
	{
		UpdateSorting ();
		switch(Phase)
		{
		case 0:
			UpdatePhase (1, 0, true, false);
			break;
		case 1:
			if(CurrentIterationTime <= 0)
			{
				PlayAnimation("Attack");
				for(int i=0; i<SpellCasts[Tier]; i++)
				{
					Vector3 dir = (AimShotsAtPlayer)?(MainCharacter.instance.MidPoint-transform.position).normalized:-Vector3.up;
					if(SpellCasts[Tier]!=1)
						dir = Quaternion.AngleAxis(-35.0f+((float)i/(SpellCasts[Tier]-1))*70,Vector3.forward) * dir;
					BossSpell.Cast(gameObject, dir, MidPoint, FormulaController.BossAttackDamage(QuestLoader.QuestLevel));
					SFXOnAttack.Play();
				}
				// Adding keeps leftover time, so volleys don't drift.
				CurrentIterationTime+=IterationTime[Tier];
			}
			else
			{
				CurrentIterationTime-=Time.deltaTime;
			}
			MoveTime-=Time.deltaTime;
			
			if(MoveTime<=0)
			{
				Vector3 Vect = BossLocations[MoveInc].position-transform.position;
				// When already at the target it advances the index and returns, which skips the
				// rest of this frame, including UpdatePhase.
				if(Vect.magnitude==0)
				{
					MoveInc = (MoveInc+1)%BossLocations.Length;
					return;
				}
				// Tween ID 1025 lets the move phase kill this leg before walking home.
				Go.to(transform, Vect.magnitude/MoveSpeed, new GoTweenConfig().setId(1025).position(BossLocations[MoveInc].position).setEaseType(GoEaseType.Linear));
				MoveTime = Vect.magnitude/MoveSpeed;
				MoveInc = (MoveInc+1)%BossLocations.Length;
			}
			IntDirection = GetIntDirectionFromVector(MainCharacter.instance.MidPoint-transform.position);
			PlayAnimation("Run");
			
			UpdatePhase (2, 0, true, false);
			break;
		case 2:
			UpdatePhase(3, 0, true, false);
			GlobalAudioListener.Clear(new AudioChannels[]{AudioChannels.EnviromentalSecond});
			break;
		case 3:
			// Starts the earthquake loop only when the channel is idle, so it isn't restarted
			// every frame.
			if(EarthquakeSound!=null && !GlobalAudioListener.secondaryEnviromentObject.isPlaying)
			{
				GlobalAudioListener.ChangeVolume(0.5f, new AudioChannels[]{AudioChannels.EnviromentalSecond});
				GlobalAudioListener.FadeIn(1, new AudioChannels[]{AudioChannels.EnviromentalSecond});
				GlobalAudioListener.Play(EarthquakeSound, AudioChannels.EnviromentalSecond, true);
			}
			ThrowTime-=Time.deltaTime;
			if(ThrowTime<=0)
			{
				ThrowARock();
				// Each stone comes a random 0.4 to 0.6 s (by default) after the last, and the
				// leftover carries over.
				ThrowTime+=Random.Range(ThrowIterationTimeMin, ThrowIterationTimeMax);
			}
			UpdatePhase(4, 0, true, false);
			break;
		case 4:
			if(GlobalAudioListener.secondaryEnviromentObject.isPlaying)
			{
				GlobalAudioListener.FadeOut(0, new AudioChannels[]{AudioChannels.EnviromentalSecond});
			}
			UpdatePhase(1, 0, true, false);
			break;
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
			Invincible = true;
			FadeToColor(InvincibleColor, 0.25f);
			// The collider is off while the boss attacks and comes back on in the earthquake
			// phase.
			collider.enabled = false;
			TimeRemaining = AttackTime[Tier];
			MoveTime = 0;
			PlayAnimation("Run");
			break;
		case 2:
			Vector3 Vect = BossStartPosition-transform.position;
			Utils.KillAllTweensWithID(1025, transform);
			Go.to(transform, Vect.magnitude/MoveSpeed, new GoTweenConfig().position(BossStartPosition, false).setEaseType(GoEaseType.Linear));
			// Matching the tween length, for example 30 units at speed 15 gives 2 s, so the phase
			// ends on arrival.
			TimeRemaining = Vect.magnitude/MoveSpeed;
			IntDirection = GetIntDirectionFromVector(Vect);
			PlayAnimation("Run");
			break;
		case 3:
			Invincible = false;
			FadeToColor(Color.white, 0.25f);
			collider.enabled = true;
			MoveInc = 0;
			IntDirection = 0;
			PlayAnimation("Attack");
			TimeRemaining = ThrowRocksTime;
			// Invoked by name 0.3 s in, so renaming CastEarthquakes breaks it.
			Invoke("CastEarthquakes", 0.3f);
			ShakeCamera(TimeRemaining, Vector3.right);
			// Stones from the previous earthquake phase go before new ones fall.
			ClearRocks();
			break;
		case 4:
			TimeRemaining = ChargeTime;
			PlayAnimation("Idle");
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
	
	private void CastEarthquakes()
	{
		for(int i=0; i<PoundLocations.Length; i++)
		{
			HittingRocksSpell.Cast(gameObject, Vector3.zero, PoundLocations[i].position, 0);
		}
	}
	
	private void ThrowARock()
	{
		int RockIndex=Random.Range(0, RockSpawn.Length);
		int LocationIndex=Random.Range(0, RockSpawnLocations.Length);
		Vector3 Location = RockSpawnLocations[LocationIndex].position;
		FallingStone R =  Instantiate (RockSpawn[RockIndex]) as FallingStone;
		// Varies each stone's fall by ±25%.
		R.FallDuration*=Random.Range(0.75f, 1.25f);
		R.transform.parent = DBTerrain.CurrentTerrain.transform;
		R.transform.position=Location;
		// Since the list is cleared each phase, the 3rd, 6th, 9th stone and so on (count 2, 5, 8)
		// stay after impact. The rest are destroyed when they land.
		R.DestroyOnImpact = !(FallenStones.Count%3 == 2);
		FallenStones.Add(R);
	}
	
	private void ClearRocks()
	{
		for(int i=0; i<FallenStones.Count; i++)
		{
			// Skips stones that have already been destroyed.
			if(FallenStones[i]!=null && FallenStones[i].gameObject!=null)
				FallenStones[i].OnDestruct();
		}
		FallenStones.Clear();
	}
	
	public override void Die (bool LoadedDeath)
	{
		base.Die (LoadedDeath);
		if(AimShotsAtPlayer)
			AchievementScript.AddAchievement("its_0008_BoulderBoss01");
		else
			AchievementScript.AddAchievement("its_0009_BoulderBoss02");
	}
}
