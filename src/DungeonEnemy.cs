/*
 * Drives one dungeon enemy from spawn to death. Load reads its stats from the shared behaviour
 * table, keyed by enemy name and subclass, scales health and damage by quest level, and restores a
 * death saved earlier. After that, OnUpdate runs each frame: it counts down the cooldown, and
 * HandleSteering picks a movement vector from the player, nearby enemies or a random stroll, then
 * starts AttackRoutine when a target is inside InAttackRange. AttackRoutine winds up, then casts a
 * spell through CastSpell or strikes the player and clutter directly. Incoming damage goes through
 * Hit and HitRoutine, which roll to hit and may call Die. ControlEnabled, AttackEnabled and
 * CurrentCooldown are the flags the update loop and these coroutines use to hold each other off.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class DungeonEnemy : DungeonActor, DungeonPiece
{
	public string EnemyName;
	[HideInInspector] public int Level = 1;
	/// <summary>
	/// Chosen in Load only while still empty, so a value set earlier, such as by
	/// ForceEnemySubclass, survives loading.
	/// </summary>
	[HideInInspector] public string EnemySubclass = string.Empty;
	
	private CSVToDictionarySubclassed EnemyInfo;
	
	/// <summary>
	/// When positive, this replaces the animation-based wind-up time in AttackRoutine.
	/// </summary>
	public float FreezeTimeBeforeAttack = -1;
	public DestructableSettings DestructSettings;
	public DungeonSound SFXOnHit;
	public DungeonSound SFXOnHitMiss;
	public DungeonSound SFXOnAttack;
	public DungeonSound SFXOnDie;
	/// <summary>
	/// All qualifiers default to Medium and are overridden only when the table row names one.
	/// </summary>
	private EnemyQualifier Type = EnemyQualifier.Medium;
	private EnemyQualifier DamageQualifier = EnemyQualifier.Medium;
	private float DamageQuality;
	private EnemyQualifier DefenseQualifier = EnemyQualifier.Medium;
	private float DefenseQuality;
	private EnemyQualifier HealthQualifier = EnemyQualifier.Medium;
	private float HealthQuality;
	protected string RunTowards;
	protected string RunAwayFrom;
	
	protected float Magika;
	private Vector3 StrollDirection;

	/// <summary>
	/// Used by FindNearbyEnemy so that only walls and other enemies can block the view between
	/// enemies.
	/// </summary>
	LayerMask WallEnemyMask;
	/// <summary>
	/// Every layer except Spell, Clutter and Enemy, so only walls and similar geometry block the
	/// view of the player.
	/// </summary>
	LayerMask LineOfSightMask;
	
	protected float WeaponDamage = 2;
	
	// Spell Objects
	protected float MagikaRefillRate;

	protected string SpellName;
	protected SpellCastGeneric SpellPrefab;
	protected float SpellCost;
	protected float DamagetoSelf;
	
	protected string ChargeAnimation;
	protected float ChargeMoveSpeed;
	
	/// <summary>
	/// True once Load has found a spell prefab; it switches the attack from a melee hit to
	/// CastSpell and stops melee swings at clutter.
	/// </summary>
	private bool SpellCaster
	{
		get
		{
			return SpellPrefab != null;
		}
	}
	
	
	/// <summary>
	/// The four axis directions a strolling enemy can wander in; indexed 0 to 3 by
	/// ChangeStrollDirection.
	/// </summary>
	private static Vector3[] StrollDirections = new Vector3[]
	{
		Vector3.up,
		-Vector3.up,
		Vector3.right,
		-Vector3.right,	
	};
	
	
	/// <summary>
	/// Indexed by the clamped quest-level minus hero-level gap plus 2, so index 0 is the hero two
	/// or more levels above and index 4 is two or more below.
	/// </summary>
	protected int[] HitChances = new int[]{ 100, 98, 94, 82, 60 };
	private int EXPGiven;
	
	public OnVoidDelegate OnDie;
	
	// Loaded Variables for .dun files - DO NOT USE THESE
	public DungeonRoom Room;
	[HideInInspector] public int PosX;
	[HideInInspector] public int PosY;
	public float Percentage = 1.0f;
	/// <summary>
	/// Built in Load as quest ID, round and a random number joined by dashes; it keys the saved
	/// death flag and the quest's list of live enemies.
	/// </summary>
	[HideInInspector] public string ObjectID = string.Empty;
	[HideInInspector] public float RunningPercentage;
	[HideInInspector] public bool Loaded;
	
	private void Start()
	{
		// Loads itself with no room only when no terrain builder is active; otherwise loading is
		// left to whoever calls Load with a room.
		if(DBTerrain.CurrentBuilder == null)
		{
			this.Load(null);
		}
	}
	
	public virtual void Load(DungeonRoom Room)
	{
		// Without a quest loaded nothing is set up and Loaded stays false, so Update never calls
		// OnUpdate.
		if(!QuestLoader.Exists)
		{
			return;
		}
		this.Loaded = true;
		this.Room = Room;
		
		// Create a Unique ID for this enemy
		this.ObjectID = QuestLoader.CurrentQuestID.ToString();
		this.ObjectID = this.ObjectID + "-" + QuestLoader.CurrentQuest.CurrentRound;
		this.ObjectID = this.ObjectID + "-" + UnityEngine.Random.Range(0, int.MaxValue).ToString();
		
		// The collider gets its own copy of the mesh so that changes to it do not touch the asset
		// other enemies share.
		MeshCollider MyMesh = GetComponent<MeshCollider>();
		if(MyMesh != null)
		{
			Mesh UniqueMesh = Instantiate(MyMesh.sharedMesh) as Mesh;
			MyMesh.sharedMesh = null;
			MyMesh.sharedMesh = UniqueMesh;
		}
		
		if(BaseSprite == null)
		{
			BaseSprite = GetComponent<tk2dBaseSprite>();
		}
		if(BaseSprite != null)
		{
			BaseSprite.SortingOrder = -1200;
		}
		
		
		// The integer Random.Range excludes its upper bound, so this adds -1, 0 or 1; at quest
		// level 1 that gives 0, 1 or 2, and the clamp turns 0 into 1.
		Level = Mathf.Max(1, (QuestLoader.QuestLevel + UnityEngine.Random.Range(-1, 1 + 1)));
		
		EnemyInfo = DBGameGlobal.GetGlobal("EnemyBehaviours").GetComponent<CSVToDictionarySubclassed>();
		
		
		
		BaseAnimate = GetComponentInChildren<tk2dSpriteAnimator>();
		// This reassigns BaseSprite even if the earlier lookup found it, and the colour read next
		// comes from this sprite.
		BaseSprite = GetComponent<tk2dSprite>();
		OriginalColor = BaseSprite.color;
		
		WallEnemyMask = 1 << LayerMask.NameToLayer("Wall") | 1 << LayerMask.NameToLayer("Enemy");
		LineOfSightMask = ~(1 << LayerMask.NameToLayer("Spell") | 1 << LayerMask.NameToLayer("Clutter") | 1 << LayerMask.NameToLayer("Enemy"));
		
		if(this.GetComponent<DungeonBoss>() != null)
		{
			EXPGiven = Mathf.FloorToInt(FormulaController.GetDistributionData("Boss Exp"));
		}
		else
		{
			// Bosses get a flat experience reward from the distribution data, and other enemies
			// get one scaled by their own level.
			EXPGiven = FormulaController.MonsterExperenceSameLevel(this.Level);
		}	
		
		// Up to 8 Different Directions if Has Run_45 Animation
		if(BaseAnimate != null && BaseAnimate.GetClipByName("Run_45") != null)
		{
			MovementAngles = 8;
		}
		
		// An unnamed enemy falls back to the Axe rows of the table.
		if(EnemyName == string.Empty)
		{
			EnemyName = "Axe";
		}
		
		// If there is a shadow, animate it
		if(Shadow != null)
		{
			Go.to(Shadow.transform, 0.5f, new GoTweenConfig().scale(Vector3.one * 0.6f, true).setIterations(-1, GoLoopType.PingPong));
		}
		
		ChangeStrollDirection();
		
		// Tries the subclasses in shuffled order and keeps the first one whose First Level Seen is
		// at or below the quest level; if none qualifies, the loop ends on the last shuffled key.
		if(EnemySubclass == string.Empty)
		{
			List<string> Keys = Utils.ShuffleList(EnemyInfo.GetSubclassesFromKey(EnemyName));
			for(int i = 0; i < Keys.Count; i++)
			{
				EnemySubclass = Keys[i];
				if(EnemyInfo.GetDataAsInt(EnemyName, EnemySubclass, "First Level Seen") <= QuestLoader.QuestLevel)
				{
					break;
				}
			}
		}
		
		// The override is three 0–255 channels joined by dashes, so "255-128-0" becomes roughly
		// (1, 0.5, 0) with full alpha.
		string Colour = EnemyInfo.GetData(EnemyName, EnemySubclass, "Color Override");
		if(Colour != string.Empty)
		{
			string[] Split = Colour.Split(new char[]{'-'});

			OriginalColor = new Color(float.Parse(Split[0])/255.0f, float.Parse(Split[1])/255.0f, float.Parse(Split[2])/255.0f, 1); // Hex could be used instead of this
			BaseSprite.color = OriginalColor;
		}
		
		string DamageQ = EnemyInfo.GetData(EnemyName, EnemySubclass, "Damage Qualifier");
		if(DamageQ != string.Empty)
		{
			DamageQualifier = (EnemyQualifier)Enum.Parse(typeof(EnemyQualifier), DamageQ);
		}
		DamageQuality = EnemyInfo.GetDataAsFloat(EnemyName, EnemySubclass, "Damage Modifier");
		
		DefenseQuality = EnemyInfo.GetDataAsFloat(EnemyName, EnemySubclass, "Defense Modifier");
		
		string HealthQ = EnemyInfo.GetData(EnemyName, EnemySubclass, "Health Qualifier");
		if(HealthQ != string.Empty)
		{
			HealthQualifier = (EnemyQualifier)Enum.Parse(typeof(EnemyQualifier), HealthQ);
		}
		HealthQuality = EnemyInfo.GetDataAsFloat(EnemyName, EnemySubclass, "Health Modifier");
		
		this.RunSpeed = EnemyInfo.GetDataAsFloat(EnemyName, EnemySubclass, "Run Speed");
		this.WeaponRange = EnemyInfo.GetDataAsFloat(EnemyName, EnemySubclass, "Weapon Range");
		this.SightRange = EnemyInfo.GetDataAsFloat(EnemyName, EnemySubclass, "Sight Range");
		this.AttackCooldown = EnemyInfo.GetDataAsFloat(EnemyName, EnemySubclass, "Attack Cooldown");
		// A random first delay of 0.5 to 1.5 seconds, which OnUpdate counts down before this enemy
		// may steer or attack.
		this.CurrentCooldown = UnityEngine.Random.Range(0.5f, 1.5f);
		this.RunTowards = EnemyInfo.GetData(EnemyName, EnemySubclass, "Run Towards");
		this.RunAwayFrom = EnemyInfo.GetData(EnemyName, EnemySubclass, "Run Away From");
		
		this.AttackPush = EnemyInfo.GetDataAsFloat(EnemyName, EnemySubclass, "Attack Push");
		this.PushDampen = EnemyInfo.GetDataAsFloat(EnemyName, EnemySubclass, "Push Dampen");
		
		// Spell Items
		Magika = EnemyInfo.GetDataAsFloat(EnemyName, EnemySubclass, "Magika");
		MagikaRefillRate = EnemyInfo.GetDataAsFloat(EnemyName, EnemySubclass, "Magika Refill Rate");
		SpellName = EnemyInfo.GetData(EnemyName, EnemySubclass, "Spell Name");
		SpellCost = EnemyInfo.GetDataAsFloat(EnemyName, EnemySubclass, "Spell Cost");
		DamagetoSelf = EnemyInfo.GetDataAsFloat(EnemyName, EnemySubclass, "Damage to Self");
		
		ChargeAnimation = EnemyInfo.GetData(EnemyName, EnemySubclass, "Charge Animation");
		ChargeMoveSpeed = EnemyInfo.GetDataAsFloat(EnemyName, EnemySubclass, "Charge Move Speed");
		
		// Picks the small, medium or large health curve for this level, then scales it by one plus
		// the modifier; a base of 40 with modifier 0.25 gives 50.
		this.HP = Mathf.Floor(Qualify(HealthQualifier, 
		                              FormulaController.EnemyHealthSmall(Level), 
		                              FormulaController.EnemyHealthMedium(Level), 
		                              FormulaController.EnemyHealthLarge(Level)) 
		                      * (1.0f + HealthQuality)
		                     ); // Plus Health Quality
		
		this.WeaponDamage = Mathf.FloorToInt(Qualify(DamageQualifier, 
		                                      FormulaController.EnemyAttackDamageSmallEnemy(Level), 
		                                      FormulaController.EnemyAttackDamageMediumEnemy(Level), 
		                                      FormulaController.EnemyAttackDamageLargeEnemy(Level)
			                                  ) * (1.0f + DamageQuality));  // Plus Damage Quality
		
		int Material = FormulaController.GetMaterialID(QuestLoader.QuestLevel);
		
		if(SpellName != string.Empty)
		{
			// Tries the path of a spell item built for the next material tier first, then falls
			// back to a prefab named after the spell in the Enemy folder.
			SpellItem SpellData = new SpellItem(SpellName, Material +1 ); // Generate Spell Reference
			
			// If i wanted more spells, i'd need to have a dictionary hooked up to an xml
			SpellPrefab = Resources.Load("Prefabs/Spells/" + SpellData.Folder + "/" + SpellData.BaseName, typeof(SpellCastGeneric)) as SpellCastGeneric;
			if(SpellPrefab == null)
			{
				SpellPrefab = Resources.Load("Prefabs/Spells/Enemy/" + SpellName, typeof(SpellCastGeneric)) as SpellCastGeneric;
			}
		}
		
		// Rolls for a drop; the pickup is created now, parented and hidden, and Die reveals it
		// where the enemy fell.
		if(UnityEngine.Random.Range(0.0f, 1.0f) < DestructSettings.GlobalPercentage)
		{
			DestructSettings.ItemLeftBehind = DestructSettings.GetItem(false);
			
			if(DestructSettings.ItemLeftBehind != null)
			{
				DestructSettings.ItemLeftBehind = Instantiate(DestructSettings.ItemLeftBehind) as InGamePickup;
				DestructSettings.ItemLeftBehind.transform.parent = transform;
				DestructSettings.ItemLeftBehind.gameObject.SetActive(false);
			}		
		}
		
		if(OnDieParticle != null)
		{
			// Replaces the prefab reference with a child instance, cleared so it does not play
			// until Die starts it.
			OnDieParticle = Instantiate(OnDieParticle, transform.position, transform.rotation) as GameObject;
			OnDieParticle.transform.parent = transform;
			OnDieParticle.particleSystem.Clear();
		}
		
		// An enemy whose death was saved under this same ID is removed at once without rewards;
		// otherwise its ID is registered once as a live enemy of the quest.
		if(GameSave.GetChapterBool(ObjectID + "Die", false))
		{
			Die(true);
		}
		else
		{
			if(!QuestLoader.instance.EnemyIDs.Contains(ObjectID))
			{
				QuestLoader.instance.EnemyIDs.Add(ObjectID);
			}
		}
	}
	
	private void Update()
	{
		if(Loaded)
		{
			OnUpdate();
		}
	}
	
	/// <summary>
	/// Any collision reverses the stroll direction, so wandering enemies bounce off walls and each
	/// other.
	/// </summary>
	private void OnCollisionEnter(Collision collision)
	{
		StrollDirection *= -1;
	}
	
	public virtual void OnUpdate()
	{
		if(!QuestLoader.Exists)
		{
			return;
		}
		
		UpdateSorting();

		if(ControlEnabled)
		{
			// While control is on and the cooldown is still running, the frame ends here, so the
			// enemy neither steers nor animates until the cooldown expires.
			if(CurrentCooldown > 0)
			{
				CurrentCooldown -= Time.deltaTime;
				if(CurrentCooldown <= 0)
				{
					AttackEnabled = true;
				}
				else
				{
					return;
				}
			}
		}
		
		// This also enables attacks when the cooldown has already run out but attacks are still
		// off, such as after an attack ends.
		if(CurrentCooldown < 0 && AttackEnabled == false)
		{
			AttackEnabled = true;
		}
		
		if(ControlEnabled)
		{
			HandleSteering();
			
			// HandleSteering may start AttackRoutine, which switches control off before its first
			// yield, so this second check keeps Idle or Run from overriding the attack animation.
			if(ControlEnabled)
			{
				if(rigidbody.isKinematic || rigidbody.velocity.magnitude == 0)
				{
					PlayAnimation("Idle");
				}
				else
				{
					IntDirection = GetIntDirectionFromVector(Direction.normalized);
					PlayAnimation("Run");
				}
			}
		}
		else
		{
			// Make sure you can't mess with the enemies while they are being attacked
			if(!rigidbody.isKinematic)
			{
				// Knockback from HitRoutine decays by this factor each frame; with 0.9, about a
				// third of the push is left after ten frames.
				rigidbody.velocity *= PushDampen;
			}
		}
		
		if(Shadow != null)
		{
			Shadow.SortingOrder = BaseSprite.SortingOrder - 100;
		}
		
	}
	
	/// <summary>
	/// Sums steering contributions into Direction, sets the velocity from it, and attacks when a
	/// detected target is within reach.
	/// </summary>
	private void HandleSteering()
	{
		float Distance = 0;
		Direction = Vector3.zero;
		
		bool PlayerInSightRange = PlayerInRange() && !MainCharacter.instance.Dead;
		bool DetectedTarget = false;
		
		if(PlayerInSightRange)
		{
			if(RunTowards == "Player" || RunAwayFrom == "Player")
			{
				Vector3 NewDirection = (MainCharacter.instance.MidPoint - this.MidPoint);
				Distance = NewDirection.magnitude;
				NewDirection = NewDirection.normalized;
				
				bool HitPlayer = false;
				// Only a first hit tagged Player counts as a clear view; a wall in between, or no
				// hit at all, leaves the player undetected.
				if(Physics.Raycast(this.MidPoint, NewDirection, out HitRefCache, Distance, (int)LineOfSightMask))
				{
					HitPlayer = (HitRefCache.collider.tag == "Player");
				}
				
				if(HitPlayer)
				{
					// How far the player is beyond weapon reach. Chasers always close in. Others
					// close in above -0.15, back off below -0.65 and hold still in between. With
					// range 3, a distance of 2.5 gives -0.5 and the enemy holds still; 2 gives -1
					// and it backs off.
					float WeaponRelation = Vector3.Distance(transform.position, MainCharacter.instance.MidPoint) - WeaponRange;
					
					if(RunTowards == "Player" || WeaponRelation > -0.15f)
					{
						Direction += NewDirection;
					}
					else if(WeaponRelation < -0.65f)
					{
						Direction -= NewDirection;
					}
					else
					{
						Direction = Vector3.zero;
					}
					DetectedTarget = true;
				}
			}
		}
		
		if(PlayerInSightRange)
		{
			// Reacting to other enemies is also gated on the player being within sight range.
			if(RunTowards == "Enemy" || RunAwayFrom == "Enemy")
			{
				DungeonEnemy NearbyEnemy = FindNearbyEnemy();

				if(NearbyEnemy != null)
				{
					Vector3 NewDirection = (NearbyEnemy.MidPoint - this.MidPoint).normalized;
					// The result is added to any move toward the player, and the sum is not
					// normalised, so the speed can exceed RunSpeed.
					Direction += (RunTowards == "Enemy") ? NewDirection : -NewDirection;
					DetectedTarget = true;
				}
			}
		}	
		
		if(!DetectedTarget)
		{
			// Without a target the enemy drifts at 40% speed along its stroll axis.
			Direction += StrollDirection.normalized * 0.4f;
		}
		
		if(!rigidbody.isKinematic)
		{
			rigidbody.velocity = Direction * RunSpeed;
		}
		
		if(DetectedTarget && ControlEnabled == true && AttackEnabled == true)
		{
			bool TargetInRange = false;

			Collider[] ObjectsInRange = InAttackRange();

			if(ObjectsInRange != null)
			{
				for(int i = 0; i < ObjectsInRange.Length; i++)
				{
					// Clutter counts as a target only for melee enemies, because casters never
					// strike clutter.
					if(ObjectsInRange[i].tag == "Player" || (ObjectsInRange[i].tag == "Clutter" && !SpellCaster))
					{
						TargetInRange = true;
					}
				}
			}

			
			if(TargetInRange)
			{
				if(!rigidbody.isKinematic)
				{
					rigidbody.velocity = Vector3.zero;
				}
				Attack();
			}
		}
	}
	
	public void Attack()
	{
		if(AttackEnabled)
		{
			StartCoroutine(AttackRoutine());
		}
	}
	
	/// <summary>
	/// Sequence: lock control and attacks, play the attack clip while turning toward the player,
	/// then hit whatever is still in range and hand control back.
	/// </summary>
	public IEnumerator AttackRoutine()
	{
		if(AttackEnabled == false)
		{
			yield break;
		}
		
		ControlEnabled = false;
		AttackEnabled = false;
		
		SFXOnAttack.Play();
		
		float FrameDuration = 0;
		if(BaseAnimate != null)
		{
			int NewIntDirection = -1;
			PlayAnimation("Attack");
			
			// Clip length in seconds times the speed modifier, halved for melee; 12 frames at 12
			// fps with modifier 1 gives 0.5 seconds of wind-up.
			FrameDuration = ((BaseAnimate.CurrentClip.frames.Length / BaseAnimate.CurrentClip.fps) * MoveSpeedModifier) * (SpellCaster ? 1.0f : (1.0f / 2.0f));
			if(FreezeTimeBeforeAttack > 0)
			{
				FrameDuration = FreezeTimeBeforeAttack;
			}
			while(FrameDuration > 0)
			{
				if(Dead)
				{
					yield break;
				}
				
				// A hit during the wind-up sets a cooldown in HitRoutine, which cancels this
				// attack; HitRoutine then restores control.
				if(CurrentCooldown > 0)
				{
					yield break;
				}
				
				// Find Direction Vector!
				Direction = (MainCharacter.instance.MidPoint - this.MidPoint).normalized;
				
				NewIntDirection = GetIntDirectionFromVector(Direction.normalized);
				
				if(NewIntDirection != IntDirection)
				{
					IntDirection = NewIntDirection;
					float CurrentClipTime = BaseAnimate.ClipTimeSeconds;
					// Restarting the directional clip at the current clip time lets the enemy turn
					// without the attack animation starting over.
					BaseAnimate.Play(GetAnimationUsingDirection("Attack", -1), CurrentClipTime, -1);
				}
				
				yield return new WaitForSeconds(0);
				FrameDuration = FrameDuration - Time.deltaTime;
			}
		}
		
		if(Dead)
		{
			yield break;
		}
		
		// Damage is applied only to what is still inside the sphere after the wind-up, so a player
		// who stepped away takes nothing.
		Collider[] WithinAttackRange = InAttackRange();
		
		if(WithinAttackRange != null)
		{
			for(int i = 0; i < WithinAttackRange.Length; i++)
			{
				if(WithinAttackRange[i] == MainCharacter.instance.collider)
				{
					if(SpellCaster)
					{
						// Waits for the whole cast, including any charge animation, before control
						// is restored below.
						yield return StartCoroutine(CastSpell());
						FrameDuration = 0;
					}
					else
					{                   
						MainCharacter.instance.Hit(this, (WeaponDamage * DamageModifier), default(Vector3), false);
					}
				}
				else if(WithinAttackRange[i].GetComponent<DungeonClutter>() != null)
				{
					if(!SpellCaster)
					{
						WithinAttackRange[i].GetComponent<DungeonClutter>().Hit();
					}
				}
			}
		}
				
		yield return new WaitForSeconds(FrameDuration * 0.5f);
		ControlEnabled = true;
	}

	public IEnumerator CastSpell()
	{
		// An optional charge clip plays in full before the spell leaves.
		if(ChargeAnimation != string.Empty && BaseAnimate != null)
		{
			BaseAnimate.Play(ChargeAnimation);
			yield return new WaitForSeconds( ( (float)BaseAnimate.CurrentClip.frames.Length / BaseAnimate.CurrentClip.fps ) * MoveSpeedModifier);
		}
		
		Vector3 PlayerVector = (MainCharacter.instance.MidPoint - MidPoint).normalized;
		
		SpellPrefab.Cast(this.gameObject, PlayerVector, WeaponDamage * DamageModifier);

		if(DamagetoSelf > 0)
		{
			// Self-damage is a fraction of current HP, floored; 40 HP at 0.25 costs 10. It goes
			// through Hit, so it is also subject to the hit roll.
			this.Hit(this, Mathf.Floor(this.HP * DamagetoSelf), new Vector3(), false);
		}

		yield break;
	}
	
	public override void Hit(DungeonActor Attacker, float Damage, Vector3 Direction = new Vector3(), bool Crit = false)
	{	
		if(Dead)
		{
			return;
		}
		
		DungeonBoss Boss = GetComponent<DungeonBoss>();
		
		// Non-boss enemies can always be hit, while bosses are hit only when they allow it and
		// otherwise show a miss.
		if(Boss == null || Boss.CanBossBeHit())
		{
			StartCoroutine(HitRoutine(Attacker, Damage, Direction, Crit));
		}
		else
		{
			if(Boss != null)
			{
				CreateText(TextOnDamage, "Miss");
				SFXOnHitMiss.Play();
			}
		}
	}

	public virtual IEnumerator HitRoutine(DungeonActor Attacker, float Damage, Vector3 Direction, bool Crit)
	{
		// Roll to hit; the chance falls as the quest level rises above the hero's.
		int HitChance = Mathf.Clamp((QuestLoader.QuestLevel - MainCharacter.CurrentLevel),-2,2) + 2;
		HitChance = Mathf.FloorToInt(HitChances[HitChance] * SpeedModifier);
		
		// The roll is an integer from 0 to 99, so a chance of 100 always hits, and a chance of 60
		// hits on rolls 0 to 60.
		if(HitChance < UnityEngine.Random.Range(0, 100))
		{
			CreateText(TextOnDamage, "Miss");
			SFXOnHitMiss.Play();
			yield break;
		}
		
		// Health drops by the damage divided by the defence modifier, while the floating text
		// shows the undivided damage.
		HP -= Damage / DefenseModifier;
		
		SFXOnHit.Play();
		
		CreateText(TextOnDamage, Damage + (Crit ? " CRIT!" : string.Empty));
		
		// Die is called here, and the remainder of this routine still runs afterwards.
		if(HP <= 0)
		{
			Die();
		}
		
		// Keeps a cooldown of at least 0.2 seconds, which also cancels any wind-up in progress in
		// AttackRoutine.
		CurrentCooldown = Mathf.Max(CurrentCooldown, 0.2f); // At least 0.2 seconds
		ControlEnabled = false;
		
		FlashColor(Color.red);
		
		if(Direction != Vector3.zero && !rigidbody.isKinematic && PushDampen > 0)
		{
			// Knockback points away from the player regardless of the direction value, which only
			// decides whether a push happens.
			Vector3 NewVelocity = (this.MidPoint - MainCharacter.instance.MidPoint).normalized;
			rigidbody.velocity = NewVelocity * MainCharacter.instance.RecoilSettings.Push;
		}
		
		if(OnHitParticle != null)
		{
			OnHitParticle.Play();
		}
		
		yield return new WaitForSeconds(0.25f);
		ControlEnabled = true;
	}
	
	/// <summary>
	/// LoadedDeath marks an enemy restored as already dead: it is saved and removed from its room,
	/// but gives no sound, rewards or effects and is destroyed almost at once.
	/// </summary>
	public virtual void Die(bool LoadedDeath = false)
	{
		if(!Dead)
		{
			ControlEnabled = false;
			Dead = true;
			
			if(Room != null)
			{
				Room.RemoveEnemy(this);
			}
			
			// Save Dead Status for Future Use
			GameSave.SetChapterBool(ObjectID + "Die", true);
			
			if(!LoadedDeath)
			{
				SFXOnDie.Play();
				
				if(QuestLoader.instance.EnemyIDs.Contains(ObjectID))
				{
					QuestLoader.instance.EnemyIDs.Remove(ObjectID);
				}
				
				if(Shadow != null)
				{
					Destroy(Shadow.gameObject, 0.1f);
				}
				
				if(OnHitParticle != null)
				{
					Destroy(OnHitParticle.gameObject, 0.1f);
				}
				
				float DeathAnimationDuration = 0;
				if(this.BaseAnimate != null)
				{
					if(BaseAnimate.GetClipByName("Dead_90") != null)
					{
						BaseAnimate.Play("Dead_90");
						// The single death clip is mirrored by the parity of the sorting order to
						// vary which way the body falls.
						FlipXCoord((BaseSprite.SortingOrder %2 == 0));
					}
					DeathAnimationDuration = ((float)BaseAnimate.CurrentClip.frames.Length / BaseAnimate.CurrentClip.fps) * MoveSpeedModifier;
					Invoke("DropSorting", DeathAnimationDuration);
				}
				
				if(this.OnDieParticle != null)
				{
					this.OnDieParticle.particleSystem.Play();
					// The fade is delayed so that it ends with the death clip; a 1.2 second clip
					// starts a 0.7 second fade at 0.5, and the object is destroyed at 2.2 seconds.
					Go.to(this.BaseSprite, 0.7f, new GoTweenConfig().setDelay(DeathAnimationDuration > 0.7f ? DeathAnimationDuration - 0.7f : 0).colorProp("color", Color.clear));
					Destroy(this.gameObject, DeathAnimationDuration + 1.0f);
				}
				
				
				if(this.DestructSettings.ItemLeftBehind != null)
				{
					InGamePickup Pickup = DestructSettings.ItemLeftBehind;
					
					Pickup.gameObject.SetActive(true);
					// The hidden pickup is moved out from under the enemy onto the terrain, so it
					// outlives the enemy's destruction.
					Pickup.transform.parent = DBTerrain.CurrentTerrain.transform;
					Pickup.transform.position = this.transform.position;
				}	
				
				MainCharacter.Exp += EXPGiven;
				QuestLoader.instance.EXPGained += EXPGiven;
				if(MainCharacter.Exp >= FormulaController.ExperiencetoLevelUp)
				{
					MainCharacter.instance.LevelUp();
				}
				
				IncreaseKillCount();
				
				if(OnDie != null)
				{
					OnDie();
				}
				
				this.enabled = false;
			}
		}
		
		if(LoadedDeath)
		{
			Destroy(gameObject, 0.01f);
		}
	}

	private void IncreaseKillCount()
	{
		// Counts kills per enemy name in the global save; the equality test awards each
		// achievement only on the kill that reaches 50.
		int NewKillCount = (GameSave.GetGlobalInt(EnemyName+"_KillCount", 0)+1);
		GameSave.SetGlobalInt(EnemyName+"_KillCount", NewKillCount);
		if(NewKillCount == 50)
		{
			if(EnemyName == "Axe")
			{
				AchievementScript.AddAchievement("its_0012_50Axes");
			}
			if(EnemyName == "Weaver")
			{
				AchievementScript.AddAchievement("its_0014_50Weavers");
			}
			if(EnemyName == "Bomber")
			{
				AchievementScript.AddAchievement("its_0016_50Bombers");
			}
			if(EnemyName == "Cannon")
			{
				AchievementScript.AddAchievement("its_0015_50Cannons");
			}
			if(EnemyName == "Shade")
			{
				AchievementScript.AddAchievement("its_0018_50shades");
			}
			if(EnemyName == "Spike")
			{
				AchievementScript.AddAchievement("its_0017_50Spikes");
			}
			if(EnemyName == "Sword")
			{
				AchievementScript.AddAchievement("its_0013_50Swords");
			}
		}
	}
	
	/// <summary>
	/// Sets the subclass only if the table lists it for this enemy name. It loads the table itself,
	/// because it may run before Load.
	/// </summary>
	public void ForceEnemySubclass(string NewSubclass)
	{
		if(EnemyInfo == null)
		{
			EnemyInfo = DBGameGlobal.GetGlobal("EnemyBehaviours").GetComponent<CSVToDictionarySubclassed>();
		}
		
		List<string> AllNames = EnemyInfo.GetSubclassesFromKey(EnemyName);
		
		if(AllNames.Contains(NewSubclass))
		{
			EnemySubclass = NewSubclass;
		}
	}
	
	public void ChangeStrollDirection()
	{
		StrollDirection = StrollDirections[UnityEngine.Random.Range(0, 4)];
	}
	
	/// <summary>
	/// Returns the closest living enemy in the same room, other than this one, that has a clear
	/// line of sight; returns null with no room or no candidate.
	/// </summary>
	public DungeonEnemy FindNearbyEnemy()
	{
		float Distance = float.PositiveInfinity;
		DungeonEnemy Enemy = null;
		
		if(Room != null)
		{
			for(int i = 0; i < Room.Enemies.Count; i++)
			{
				if(Room.Enemies[i].Dead || Room.Enemies[i] == this)
				{
					continue;
				}
				
				Vector3 NewDirection = (Room.Enemies[i].MidPoint - this.MidPoint);

				float NewDistance = NewDirection.magnitude;
				NewDirection = NewDirection.normalized;
				bool InLineOfSight = true;
				
				if(Physics.Raycast(this.MidPoint, NewDirection, out HitRefCache, NewDistance, (int)WallEnemyMask))
				{
					// The ray stops at walls and enemies, so the candidate counts as visible only
					// if it is the first thing hit, or if the ray hits nothing.
					InLineOfSight = (HitRefCache.collider == Room.Enemies[i].collider);
				}
				
				if(InLineOfSight && NewDistance < Distance)
				{
					Enemy = Room.Enemies[i];
					Distance = NewDistance;
				}
			}
		}
		
		return Enemy;
		
	}
	
	public bool PlayerInRange()
	{
		// Range is a plain distance between midpoints with a strict less-than, so walls do not
		// matter here.
		float Distance = (MainCharacter.instance.MidPoint - MidPoint).magnitude;
		
		if(Distance < SightRange)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	
	/// <summary>
	/// Returns null while the enemy has no movement direction. Otherwise it returns every collider
	/// within half the body size plus weapon reach; an even IntDirection uses the height, so a
	/// height of 2 and range 1.5 give a radius of 2.5.
	/// </summary>
	public Collider[] InAttackRange()
	{
		if(Direction != Vector3.zero)
		{
			float Distance = this.IntDirection%2 == 0 ? collider.bounds.size.y * 0.5f + WeaponRange : collider.bounds.size.x * 0.5f + WeaponRange;
			return Physics.OverlapSphere(MidPoint, Distance);
		}
		return null;
	}

	/// <summary>
	/// Any qualifier other than Small or Medium selects the Large value.
	/// </summary>
	private float Qualify(EnemyQualifier Qualifier, float Small, float Medium, float Large)
	{
		if(Qualifier == EnemyQualifier.Small)
		{
			return Small;
		}
		else if(Qualifier == EnemyQualifier.Medium)
		{
			return Medium;
		}
		else
		{
			return Large;
		}
	}

	/// <summary>
	/// The grid-size members report the enemy as a single cell with unit offsets.
	/// </summary>
	public int GetSizeOffsetX()
	{
		return 1;
	}
	
	public int GetSizeOffsetY()
	{
		return 1;
	}
	
	public int GetSizeOffsetZ()
	{
		return 1;
	}
	
	public int GetSizeX()
	{
		return 1;
	}
	
	public int GetSizeY()
	{
		return 1;
	}

	/// <summary>
	/// These properties expose the load fields one to one.
	/// </summary>
	public int PosXProp { get{return this.PosX;} set{this.PosX = value;} }
	public int PosYProp { get{return this.PosY;} set{this.PosY = value;} }
	public float PercentageProp { get{return this.Percentage;} set{this.Percentage = value;} }
	public float RunningPercentageProp { get{return this.RunningPercentage;} set{this.RunningPercentage = value;} }
	public bool LoadedProp{ get{return this.Loaded;} set{this.Loaded = value;} }
	public DungeonRoom RoomProp{ get{return this.Room;} set{this.Room = value;} }
	public string ObjectIDProp{ get{return this.ObjectID;} set{this.ObjectID = value;} }

	public enum EnemyQualifier{Small, Medium, Large};
}
