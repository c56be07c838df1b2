/*
 * Runs the player's hero. Static properties read and write the saved level, gold, experience, keys
 * and equipped weapon through GameSave, and the single instance handles movement, attacks, spells,
 * damage and doors on the current floor. Awake loads the weapon with ItemFill and takes health and
 * magika from FormulaController. Update then reads keys or a screen drag, ticks the attack
 * cooldown and refills magika, while LateUpdate moves the camera after the hero. Hit, Die, Revive
 * and LevelUp change HP and Magika, and collisions with doors go through TryDoor.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The hero of the dungeon. The statics are the hero's saved figures, read on the world map too;
/// the instance is the figure the player moves (keys, or a drag on the screen), fights and casts
/// with on the current floor.
/// </summary>
public class MainCharacter : DungeonActor
{
    public static MainCharacter instance;

    /// <summary>
    /// Each read goes to the save, so a new save starts at level 1 with no gold, experience or
    /// keys.
    /// </summary>
    public static int CurrentLevel { get { return GameSave.GetGlobalInt("PlayerLevel", 1); } set { GameSave.SetGlobalInt("PlayerLevel", value); } }
    public static int CurrentGold { get { return GameSave.GetGlobalInt("PlayerGold", 0); } set { GameSave.SetGlobalInt("PlayerGold", value); } }
    public static int Exp { get { return GameSave.GetGlobalInt("PlayerExp", 0); } set { GameSave.SetGlobalInt("PlayerExp", value); } }
    public static int Keys { get { return GameSave.GetGlobalInt("PlayerKeys", 0); } set { GameSave.SetGlobalInt("PlayerKeys", value); } }

    /// <summary>
    /// The name of the player profile in use.
    /// </summary>
    public static string PlayerTitle
    {
        get
        {
            List<PlayerData> Players = GameSave.GetPlayers();
            for (int i = 0; i < Players.Count; i++)
            {
                if (Players[i].playerGUID == GameSave.CurrentPlayerGUID)
                {
                    return Players[i].playerName;
                }
            }
            return string.Empty;
        }
    }

    public static WeaponItem PlayerWeapon;

    /// <summary>
    /// Reads the equipped weapon; a new save starts with the initial weapon equipped and owned.
    /// </summary>
    public static void ItemFill()
    {
        int WeaponID = GameSave.GetGlobalInt("CurrentWeapon", -1);
        if (WeaponID == -1)
        {
            PlayerWeapon = WeaponItem.InitialWeapon();
            GameSave.SetGlobalInt("CurrentWeapon", PlayerWeapon.ID);
            // Adds the starting weapon's ID to the saved inventory only if it is missing, so a
            // repeat call does not duplicate it.
            List<int> Items = new List<int>(GameSave.GetGlobalIntArray("PlayerInventoryList", new int[0]));
            if (!Items.Contains(PlayerWeapon.ID))
            {
                Items.Add(PlayerWeapon.ID);
                GameSave.SetGlobalIntArray("PlayerInventoryList", Items.ToArray());
            }
        }
        else
        {
            PlayerWeapon = new WeaponItem(WeaponID);
        }
    }

    [System.Serializable]
    public class CameraFollow
    {
        public Camera Target;
        public float Speed = 5f;

        float ShakeTime;
        float ShakeDuration;
        float ShakeMagnitude;
        Vector3 ShakeDirection;

        public void Shake(float Duration, float Magnitude, Vector3 Direction)
        {
            ShakeTime = ShakeDuration = Duration;
            ShakeMagnitude = Magnitude;
            // A zero direction shakes vertically; any other is normalised, so Magnitude alone sets
            // the size.
            ShakeDirection = Direction == Vector3.zero ? Vector3.up : Direction.normalized;
        }

        public Vector3 ShakeOffset
        {
            get
            {
                // Also guards Duration 0, where the division below would be by zero.
                if (ShakeTime <= 0)
                {
                    return Vector3.zero;
                }
                // Decays linearly and oscillates: with Magnitude 2 and Duration 0.5, at ShakeTime
                // 0.25 the envelope is 2 × 0.5 × 0.1 = 0.1 units.
                return ShakeDirection * ShakeMagnitude * (ShakeTime / ShakeDuration) * Mathf.Sin(ShakeTime * 60f) * 0.1f;
            }
        }

        public void Follow(Vector3 Position)
        {
            ShakeTime -= Time.deltaTime;
            if (Target == null)
            {
                return;
            }
            Position.z = Target.transform.position.z;
            // Depth is kept from the camera, the lerp factor is clamped so a long frame cannot
            // overshoot, and the shake offset is added on top.
            Target.transform.position = Vector3.Lerp(Target.transform.position, Position, Mathf.Clamp01(Time.deltaTime * Speed)) + ShakeOffset;
        }
    }

    [System.Serializable]
    public class Recoil
    {
        public float Push = 15f;
    }

    public CameraFollow FollowCamera;
    public Recoil RecoilSettings;
    public float MoveSpeed = 6f;
    public float AttackReach = 1f;
    public float MagikaRefillRate = 1f;
    public float DragDeadZone = 10f;
    public Transform Joystick;

    public OnVoidDelegate OnOpenChest;
    public OnVoidDelegate OnOpenDoor;
    public OnVoidDelegate OnSpellCast;

    float _Magika = -1;
    Vector3 DragStart;
    bool Dragging;
    float PressTime;

    public float Magika
    {
        get { return _Magika; }
        set { _Magika = value; }
    }

    void Awake()
    {
        instance = this;
        DBGameGlobal.Dictionary["MainPlayer"] = this;
        BaseSprite = GetComponent<tk2dBaseSprite>();
        BaseAnimate = GetComponentInChildren<tk2dSpriteAnimator>();
        if (BaseSprite != null)
        {
            OriginalColor = BaseSprite.color;
        }
        if (BaseAnimate != null && BaseAnimate.GetClipByName("Run_45") != null)
        {
            // An eight-direction run clip switches the sprite to eight movement angles.
            MovementAngles = 8;
        }
        // Must run before the cooldown line, which reads PlayerWeapon. A SwingSpeed of 2 gives a
        // 0.25 second cooldown, and the 0.1 floor caps it at 5 seconds.
        ItemFill();
        RunSpeed = MoveSpeed;
        WeaponRange = AttackReach;
        AttackCooldown = 0.5f / Mathf.Max(PlayerWeapon.SwingSpeed, 0.1f);
        HP = FormulaController.Health;
        Magika = FormulaController.Magika;
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
            DBGameGlobal.Dictionary.Remove("MainPlayer");
        }
    }

    void Update()
    {
        // The cooldown ticks even while dead, and attacking is enabled again once it reaches zero.
        if (CurrentCooldown > 0)
        {
            CurrentCooldown -= Time.deltaTime;
            AttackEnabled = CurrentCooldown <= 0;
        }
        if (Dead)
        {
            return;
        }
        // Refills per second up to the current maximum; at rate 1 and 60 frames a second, that is
        // about 0.017 per frame.
        Magika = Mathf.Min(Magika + MagikaRefillRate * Time.deltaTime, FormulaController.Magika);
        if (BaseSprite != null && collider != null)
        {
            UpdateSorting();
        }
        if (!ControlEnabled)
        {
            // During a stagger, input is ignored and the knockback velocity decays by PushDampen
            // each frame.
            rigidbody.velocity *= PushDampen;
            return;
        }

        Vector3 Move = KeyDirection();
        if (Move == Vector3.zero)
        {
            // Keys take priority, and the drag is read only when no key is held, so a tap while a
            // key is held is not seen as an attack.
            Move = DragDirection();
        }
        rigidbody.velocity = Move * RunSpeed;
        if (Move != Vector3.zero)
        {
            Direction = Move;
            IntDirection = GetIntDirectionFromVector(Move);
            PlayAnimation("Run");
        }
        else
        {
            PlayAnimation("Idle");
        }

        if (Input.GetKeyDown(KeyCode.Space))
        {
            Attack();
        }
        for (int i = 0; i < 3; i++)
        {
            // KeyCode.Alpha1 to Alpha3 are consecutive enum values, so keys 1, 2 and 3 cast slots
            // 0, 1 and 2.
            if (Input.GetKeyDown(KeyCode.Alpha1 + i))
            {
                CastSpell(i);
            }
        }
    }

    void LateUpdate()
    {
        FollowCamera.Follow(transform.position);
    }

    Vector3 KeyDirection()
    {
        Vector3 Move = Vector3.zero;
        if (Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.W)) Move += Vector3.up;
        if (Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.S)) Move -= Vector3.up;
        if (Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D)) Move += Vector3.right;
        if (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A)) Move -= Vector3.right;
        // Opposite keys cancel, and normalising keeps diagonals at the same speed; no key gives
        // the zero vector.
        return Move.normalized;
    }

    /// <summary>
    /// A drag moves the hero away from the joystick's centre: the fixed joystick when the options
    /// set it, otherwise the point the drag began. A short press without a drag is an attack.
    /// </summary>
    Vector3 DragDirection()
    {
        Vector3 Mouse = Input.mousePosition;
        if (Input.GetMouseButtonDown(0))
        {
            // The joystick option defaults to on when unsaved; it is also ignored without a
            // Joystick or a main camera.
            bool Fixed = GameSave.GetInt("JoystickFixedOn", 1) == 1 && Joystick != null && Camera.main != null;
            DragStart = Fixed ? Camera.main.WorldToScreenPoint(Joystick.position) : Mouse;
            Dragging = false;
            PressTime = Time.time;
        }
        if (Input.GetMouseButton(0))
        {
            Vector3 Offset = Mouse - DragStart;
            Offset.z = 0;
            if (Offset.magnitude > DragDeadZone)
            {
                // Once past the dead zone, the press counts as a drag until the next press, so
                // returning to the centre does not turn it into a tap.
                Dragging = true;
                return Offset.normalized;
            }
        }
        else if (Input.GetMouseButtonUp(0) && !Dragging && Time.time - PressTime < 0.3f)
        {
            // A release within 0.3 seconds that never passed the dead zone is a tap, which
            // attacks.
            Attack();
        }
        return Vector3.zero;
    }

    /// <summary>
    /// Swings the equipped weapon at what is in reach ahead: enemies take its damage (doubled on a
    /// critical hit), clutter and chests take a hit.
    /// </summary>
    public void Attack()
    {
        if (!AttackEnabled || Dead)
        {
            return;
        }
        AttackEnabled = false;
        CurrentCooldown = AttackCooldown;
        PlayAnimation("Attack");

        // The sphere sits half the reach ahead of the hero; with AttackReach 1 its centre is 0.5
        // ahead and its radius is 1, so it covers 1.5 ahead and 0.5 behind.
        Collider[] InReach = Physics.OverlapSphere(MidPoint + GetDirectionVector() * WeaponRange * 0.5f, WeaponRange);
        for (int i = 0; i < InReach.Length; i++)
        {
            if (InReach[i] == collider)
            {
                continue;
            }
            DungeonEnemy Enemy = InReach[i].GetComponent<DungeonEnemy>();
            DungeonChest Chest = InReach[i].GetComponent<DungeonChest>();
            DungeonClutter Clutter = InReach[i].GetComponent<DungeonClutter>();
            // Each collider gets one action, checked as enemy, then chest, then clutter.
            if (Enemy != null && !Enemy.Dead)
            {
                // The damage roll spans the weapon's min-to-max ratio of WeaponDamageMax: with 20
                // and percents 0.5 and 1, it is 10 to 20 before DamageModifier, rounded up.
                float Damage = Mathf.Ceil(FormulaController.WeaponDamageMax * Random.Range(PlayerWeapon.MinDamagePercent / PlayerWeapon.MaxDamagePercent, 1f) * DamageModifier);
                // CriticalHitChance is a percent, so 25 with CritModifier 1 crits about a quarter
                // of the time.
                bool Crit = Random.Range(0f, 100f) < FormulaController.CriticalHitChance * CritModifier;
                Enemy.Hit(this, Crit ? Damage * 2 : Damage, GetDirectionVector(), Crit);
            }
            else if (Chest != null && !Chest.Destroyed)
            {
                Chest.Hit();
                if (OnOpenChest != null)
                {
                    OnOpenChest();
                }
            }
            else if (Clutter != null)
            {
                Clutter.Hit();
            }
        }
    }

    /// <summary>
    /// Casts the spell equipped in the slot (CurrentSpell0-2) when there is magika for it.
    /// </summary>
    public bool CastSpell(int Slot)
    {
        int SpellID = GameSave.GetGlobalInt("CurrentSpell" + Slot, -1);
        if (SpellID == -1 || Dead)
        {
            return false;
        }
        SpellItem Spell = new SpellItem(SpellID);
        CSVToDictionarySubclassed MagicInfo = DBGameGlobal.GetGlobal("MagicData") as CSVToDictionarySubclassed;
        float Cost = MagicInfo.GetDataAsFloat(Spell.BaseName, Spell.Tier, "Magic Cost");
        SpellCastGeneric Prefab = Resources.Load("Prefabs/Spells/" + Spell.Folder + "/" + Spell.BaseName, typeof(SpellCastGeneric)) as SpellCastGeneric;
        // A missing prefab or too little magika returns false before any cost is paid.
        if (Prefab == null || Magika < Cost)
        {
            return false;
        }
        Magika -= Cost;
        PlayAnimation("Attack");
        // Cast is called on the loaded prefab asset, with the hero's GameObject and facing.
        Prefab.Cast(gameObject, GetDirectionVector(), Spell.CalculatedDamage * DamageModifier);
        if (OnSpellCast != null)
        {
            OnSpellCast();
        }
        return true;
    }

    public override void Hit(DungeonActor Attacker, float Damage, Vector3 Direction = default(Vector3), bool Crit = false)
    {
        if (Dead)
        {
            return;
        }
        // A dodge ends the hit before any damage or knockback.
        if (Random.Range(0f, 100f) < FormulaController.DodgeChance * SpeedModifier)
        {
            CreateText(TextOnDamage, "Miss");
            return;
        }
        // Damage is divided by DefenseModifier and rounded up: 15 with modifier 2 gives 8.
        Damage = Mathf.Ceil(Damage / DefenseModifier);
        HP -= Damage;
        CreateText(TextOnDamage, Damage.ToString());
        if (BaseSprite != null)
        {
            FlashColor(Color.red);
        }
        if (Attacker != null && Attacker != this)
        {
            Direction = MidPoint - Attacker.MidPoint;
        }
        // Knockback needs an attacker for its AttackPush, so hits with a null attacker only deal
        // damage.
        if (Direction != Vector3.zero && Attacker != null)
        {
            rigidbody.velocity = Direction.normalized * Attacker.AttackPush * 0.1f;
            // Staggering disables control for 0.25 seconds, so Update damps the push instead of
            // overwriting velocity with input.
            StartCoroutine(Stagger());
        }
        if (HP <= 0)
        {
            Die();
        }
    }

    IEnumerator Stagger()
    {
        ControlEnabled = false;
        yield return new WaitForSeconds(0.25f);
        ControlEnabled = true;
    }

    public void Die()
    {
        HP = 0;
        Dead = true;
        rigidbody.velocity = Vector3.zero;
        PlayAnimation("Dead");
        if (QuestLoader.Exists)
        {
            QuestLoader.instance.Deaths++;
        }
        DBController_DeathConfirm Confirm = FindObjectOfType(typeof(DBController_DeathConfirm)) as DBController_DeathConfirm;
        if (Confirm != null)
        {
            Confirm.GetComponent<ShowHide>().Show();
        }
    }

    public void Revive()
    {
        Dead = false;
        ControlEnabled = true;
        HP = FormulaController.Health;
        Magika = FormulaController.Magika;
        PlayAnimation("Idle");
    }

    /// <summary>
    /// A new level gives a skill point and refills health and magika.
    /// </summary>
    public void LevelUp()
    {
        CurrentLevel++;
        // An unsaved skill-point count counts as 3, so the first level-up stores 4.
        GameSave.SetGlobalInt("PlayerSkillPoints", GameSave.GetGlobalInt("PlayerSkillPoints", 3) + 1);
        // Drops FormulaController's kept rows before Health and Magika are read for the new level.
        FormulaController.Reset();
        HP = FormulaController.Health;
        Magika = FormulaController.Magika;
        CreateText(TextOnDamage, "Level Up!");
    }

    public void AddGold(int Amount)
    {
        CurrentGold += Amount;
        if (QuestLoader.Exists)
        {
            QuestLoader.instance.GoldGained += Amount;
        }
    }

    public void AddHealth(int Amount)
    {
        HP = Mathf.Min(HP + Amount, FormulaController.Health);
    }

    public void AddMagika(int Amount)
    {
        Magika = Mathf.Min(Magika + Amount, FormulaController.Magika);
    }

    /// <summary>
    /// Walking into a door opens it when its rule allows: a key door takes a key, a clean-room door
    /// waits for its room's enemies, a switch door is not opened by hand.
    /// </summary>
    void OnCollisionStay(Collision Other)
    {
        // OnCollisionStay repeats while the hero touches a door, so a door that was refused is
        // tried again each physics step.
        TryDoor(Other.collider.GetComponent<DungeonDoor>());
    }

    void OnTriggerEnter(Collider Other)
    {
        TryDoor(Other.GetComponent<DungeonDoor>());
    }

    void TryDoor(DungeonDoor Door)
    {
        // An opened or not yet loaded door is ignored, which also stops repeated opening while
        // touching.
        if (Door == null || Door.Opened || Dead || !Door.Loaded)
        {
            return;
        }
        if (Door.Type == DungeonDoor.DoorType.RequiresSwitch)
        {
            return;
        }
        // A key door needs at least one saved key; the key count is not changed here.
        if (Door.Type == DungeonDoor.DoorType.RequiresKey && Keys <= 0)
        {
            return;
        }
        if (Door.Type == DungeonDoor.DoorType.RequiresCleanRoom && Door.Room != null && Door.Room.Enemies.Count > 0)
        {
            return;
        }
        Door.Open();
        if (OnOpenDoor != null)
        {
            OnOpenDoor();
        }
    }
}
