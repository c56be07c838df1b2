/*
 * Boss enemy built on DungeonEnemy. It reloads whenever the current terrain raises OnLoad, and
 * sets full HP from the quest-level formula. UpdatePhase advances Phase when all minions are dead,
 * when a countdown expires, or when enough accepted hits land; CanBossBeHit counts those hits.
 * PlayIntro drops the boss in from above and seeds the countdown. Die plays the directionless
 * death clip with camera shake, repeated sounds and a particle effect timed to the clip length.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DungeonBoss : DungeonEnemy {
	[HideInInspector] public CSVToDictionary BossInfo;
	[HideInInspector] public float HPPercentCache = 1;
	[HideInInspector] public int HitCount = 0;
	[HideInInspector] public float TimeRemaining = 0;
	[HideInInspector] public bool Invincible = false;
	[HideInInspector] public GameObject PhaseEffectObject;
	[HideInInspector] public List<DungeonEnemy> Minions = new List<DungeonEnemy>();

	/// <summary>
	/// HP-fraction thresholds, listed from high to low, that GetTierIndex compares against.
	/// </summary>
	public float[] HealthTiers = new float[] {1, 0.75f, 0.5f, 0.25f};
	[HideInInspector] public int Phase = 0;

	public GameObject[] EffectsPerPhase;
	public DungeonSound[] SFXPerPhase;
	public GameObject DeathEffect;
	public DungeonSound SFXDeath;

	protected Vector3 BossStartPosition;
	public float SFXTimeBetweenMin = 0.2f;
	public float SFXTimeBetweenMax = 0.4f;

	protected Color InvincibleColor = new Color(1, 0.75f, 0.75f, 1);
	protected bool IntroDrop = true;
	
	/// <summary>
	/// Uses the same formula as Load, so 300 HP left of 1200 reads 0.25.
	/// </summary>
	public float HPPercent {
		get {
			return HP / FormulaController.BossHealth(QuestLoader.QuestLevel);
		}
	}
	
	public int Tier {
		get {
			return GetTierIndex();
		}
	}

	/// <summary>
	/// Requires the current terrain to be a DBTerrainBoss.
	/// </summary>
	[HideInInspector]
	public string BossSeq {
		get {
			return (DBTerrain.CurrentTerrain as DBTerrainBoss).BossSeq;
		}
	}

	/// <summary>
	/// BossStartPosition is captured here, before PlayIntro moves the boss, so the drop lands back
	/// on it.
	/// </summary>
	void Start() {
		if (DBTerrain.CurrentTerrain != null) {
			DBTerrain.CurrentTerrain.OnLoad += OnLoad;
		}
		BossStartPosition = transform.position;
	}

	void OnDisable() {
		if (DBTerrain.CurrentTerrain != null) {
			DBTerrain.CurrentTerrain.OnLoad -= OnLoad;
		}
	}

	void OnLoad() {
		Load(null);
	}

	public override void Load(DungeonRoom Room) {
		base.Load(Room);
		BossInfo = DBGameGlobal.GetGlobal("Boss Behavior").GetComponent<CSVToDictionary>();
		BaseSprite = GetComponent<tk2dBaseSprite>();
		HP = FormulaController.BossHealth(QuestLoader.QuestLevel);
	}

	/// <summary>
	/// A rejected hit while Invincible is not counted. Each accepted hit counts toward ReqHitCount
	/// in UpdatePhase.
	/// </summary>
	public bool CanBossBeHit() {
		if (Invincible) {
			return false;
		}
		HitCount += 1;
		return true;
	}

	/// <summary>
	/// Reads Time.deltaTime, so it is meant to be called once per frame. The three checks are
	/// independent, and more than one can switch phase in a single call.
	/// </summary>
	public void UpdatePhase (int PhaseToChange, int ReqHitCount = 0, bool TimeCheck = true, bool MinionCheck = false) {
		// remove dead minions
		if (MinionCheck) {
			for (int i = 0; i < Minions.Count; i++) {
				if (Minions[i].Dead) {
					// Stepping i back keeps the element that slides into the removed slot from
					// being skipped.
					Minions.RemoveAt(i);
					i--;
				}
			}
			if (Minions.Count == 0) {
				SwitchPhase(PhaseToChange);
			}
		}

		// phase change timer
		if (TimeCheck) {
			if (TimeRemaining > 0) {
				TimeRemaining -= Time.deltaTime;
			}
			// Only a value below zero triggers a switch. For example, 0.02 left with a frame of
			// 0.033 becomes -0.013 and switches; exactly zero never triggers.
			if (TimeRemaining < 0) {
				SwitchPhase(PhaseToChange);
			}
		}

		// hit requirements
		if (ReqHitCount > 0 && HitCount >= ReqHitCount) {
			HitCount = 0;
			SwitchPhase(PhaseToChange);
		}
	}

	/// <summary>
	/// Resetting HitCount makes the new phase count hits from zero.
	/// </summary>
	public virtual void SwitchPhase(int NewPhase) {
		Phase = NewPhase;
		HitCount = 0;
	}

	public virtual void PlayIntro() {
		if (IntroDrop) {
			PlayAnimation("Idle");

			if (BaseAnimate != null) {
				tk2dSpriteAnimationClip IntroClip = BaseAnimate.GetClipByName("Intro_0");
				if (IntroClip != null) {
					StartCoroutine(PlayClipWithDelay("Intro", 0.5f));
					// The countdown covers the 0.5s drop plus the clip. If there is no clip, it
					// falls back to 1 second.
					TimeRemaining = Utils.GetFrameDuration(IntroClip) + 0.5f;
				}
			}
			if (TimeRemaining == 0) {
				TimeRemaining = 1;
			}
			// Starts 20 units up, and the relative -20 tween over 0.5s lands exactly on
			// BossStartPosition. The shake invoked at 0.5s coincides with the landing.
			transform.position = BossStartPosition + (Vector3.up * 20);
			Go.to(transform, 0.5f, new GoTweenConfig().position(Vector3.up * -20, true).setEaseType(GoEaseType.CubicIn));
		} else {
			tk2dSpriteAnimationClip IntroClip = BaseAnimate.GetClipByName("Intro_0");
			if (IntroClip != null) {
				PlayAnimation(IntroClip);
				TimeRemaining = Utils.GetFrameDuration(IntroClip);
			}
		}
		Invoke("ShakeCamera", 0.5f);
	}

	public override void Die(bool LoadedDeath = false){
		base.Die(LoadedDeath);

		float FrameDuration = 0;
		// Zero forces the Dead_0 clip regardless of facing.
		IntDirection = 0;
		PlayAnimation("Dead");
		if (BaseAnimate != null && BaseAnimate.CurrentClip != null) {
			// An int frame count over float fps gives seconds: 12 frames at 8 fps is 1.5s.
			FrameDuration = BaseAnimate.CurrentClip.frames.Length / BaseAnimate.CurrentClip.fps;
		}

		ShakeCamera(2);
		StartCoroutine(PlayDeathSounds());

		if (DeathEffect != null) {
			GameObject Explode = Instantiate(DeathEffect) as GameObject;
			Explode.transform.parent = transform;
			Explode.transform.position = transform.position;
			Explode.transform.rotation = DeathEffect.transform.rotation;
			// Emission stops 0.5s before the death clip ends, and the effect is destroyed when it
			// ends.
			DismantleParticles(Explode, FrameDuration, 0.5f);
		}
	}

	/// <summary>
	/// The first frame drives the timer below zero, so a sound plays at once. More follow at random
	/// gaps between the min and max across the death clip's length, or 1s without a clip, and a
	/// final one plays after.
	/// </summary>
	public IEnumerator PlayDeathSounds() {
		tk2dSpriteAnimationClip DeathClip = BaseAnimate.GetClipByName("Dead_0");

		float TimeLeft = DeathClip == null ? 1f : DeathClip.frames.Length / DeathClip.fps;
		float TimeBeforeNextClip = 0;
		while (TimeLeft > 0) {
			if (TimeBeforeNextClip >= 0) {
				TimeBeforeNextClip -= Time.deltaTime;
			}
			if (TimeBeforeNextClip < 0) {
				SFXDeath.Play();
				TimeBeforeNextClip += Random.Range(SFXTimeBetweenMin, SFXTimeBetweenMax);
			}
			TimeLeft -= Time.deltaTime;
			yield return new WaitForSeconds(0);
		}
		SFXDeath.Play();
	}

	/// <summary>
	/// A zero-argument overload gives Invoke a target by name.
	/// </summary>
	public void ShakeCamera() {
		ShakeCamera(2);
	}

	public void ShakeCamera(float Duration = 2, Vector3 Direction = default(Vector3)) {
		// A zero vector, whether passed or defaulted, becomes a downward shake.
		if (Direction == default(Vector3)) {
			Direction = -Vector3.up;
		}
		MainCharacter.instance.FollowCamera.Shake(Duration, 2, Direction);
	}

	/// <summary>
	/// Keeps the last tier whose threshold is at least HPPercent. With the default tiers, 0.6 gives
	/// 1 and 0.2 gives 3, while above 1 none match and it returns -1.
	/// </summary>
	int GetTierIndex() {
		int Index = -1;
		for (int i = 0; i < HealthTiers.Length; i++) {
			if(HealthTiers[i] >= HPPercent) {
				Index = i;
			}
		}
		return Index;
	}
}
