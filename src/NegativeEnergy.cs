/*
 * Damages what a spell object touches. Load reads stats for SpellName and SpellTier from the
 * MagicData table, starts the effect sequence or particles, adds a kinematic rigidbody if none
 * exists, and sets the ignore lists. Trigger contact goes through HandleCollision, which hits
 * actors or destructible clutter, plays hit or miss effects and then ignores the target for
 * AreaDamageRepeat seconds. AreaDamageRepeat 0 means a single hit followed by Die; above 0, Update
 * also counts down SpellDuration and ends the spell when it runs out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NegativeEnergy : MonoBehaviour
{
    public GameObject OnHit;
    public GameObject OnMiss;
    public OnVoidDelegate OnDestroy;
    public bool RotateObjectToMovement;
    public bool RotateParticleToMovement;
    public StatusEffectType StatusEffect;
    public float StatusEffectPercentage;
    [HideInInspector]
    public List<Collider> IgnoreObjects = new List<Collider>();
    [HideInInspector]
    public List<string> IgnoreColliderTagList = new List<string>();
    [HideInInspector]
    public string SpellName = string.Empty;
    [HideInInspector]
    public int SpellTier = 1;
    [HideInInspector]
    public float BaseDamage = 1;
    [HideInInspector]
    public float Damage = 1;
    [HideInInspector]
    public float SpellDuration = 5f;
    [HideInInspector]
    public float DOT;
    [HideInInspector]
    public float DOTDuration;
    [HideInInspector]
    public float AreaDamageRepeat;
    [HideInInspector]
    public bool KnockBack;
    [HideInInspector]
    public CSVToDictionarySubclassed MagicInfo;
    [HideInInspector]
    public bool Loaded;
    public bool FadeInAndOut;
    public ParticleSystem _Particles;
    public EffectSequence _EffectSeq;
    protected bool _EffectSeqLooked = false;
    Vector3 _Direction = Vector3.zero;
    List<Collider> ObjectsInCollider = new List<Collider>();
    Vector3 PrevPos = Vector3.zero;
    bool Extinguished = false;
    bool OnTriggerEnterEnabled = true;
    Quaternion CurrentObjectRotation;
    float CurrentParticleAngle;
    bool AnglesSet = false;
    bool OnTriggerExitEnabled = false;
    float SpellTimer = 0;

    public Vector3 Direction
    {
        get
        {
            return _Direction;
        }
        set
        {
            _Direction = value;
            SetAngles();
            if (RotateParticleToMovement)
                Particles.startRotation = ((Utils.GetAngleFromVector(Direction) + CurrentParticleAngle) / 360f) * (Mathf.PI * 2);
            if (RotateObjectToMovement)
            {
                // Only the y angle follows movement, offset by the original y; the original x and
                // z are kept.
                Vector3 NewEuler = Quaternion.AngleAxis(Utils.GetAngleFromVector(Direction) + CurrentObjectRotation.eulerAngles.y, Vector3.up).eulerAngles;
                NewEuler.x = CurrentObjectRotation.eulerAngles.x;
                NewEuler.z = CurrentObjectRotation.eulerAngles.z;
                transform.eulerAngles = NewEuler;
            }
        }
    }

    public ParticleSystem Particles
    {
        get
        {
            if (_Particles == null)
            {
                // Falls back to the ParticleSystem on this object when none was assigned.
                _Particles = particleSystem;
            }
            return _Particles;
        }
        set { _Particles = value; }
    }

    public EffectSequence EffectSeq
    {
        get
        {
            // The flag caches the search even when it finds nothing, so the component lookups run
            // at most once.
            if (!_EffectSeqLooked)
            {
                if (_EffectSeq == null)
                {
                    _EffectSeq = GetComponent<EffectSequence>();
                }
                if (_EffectSeq == null)
                {
                    _EffectSeq = GetComponentInChildren<EffectSequence>();
                }
                _EffectSeqLooked = true;
            }

            return _EffectSeq;
        }
        set { _EffectSeq = value; }
    }

    void Start()
    {
        // Without a QuestLoader the spell stays unloaded unless Load is called elsewhere, and
        // HandleCollision ignores every contact.
        if (!QuestLoader.Exists)
        {
            return;
        }
        if (!Loaded)
        {
            Load();
        }
    }

    public void Load()
    {
        MagicInfo = (DBGameGlobal.GetGlobal("MagicData") as CSVToDictionarySubclassed);
        BaseDamage = MagicInfo.GetDataAsFloat(SpellName, SpellTier, "Base Damage");
        DOT = MagicInfo.GetDataAsFloat(SpellName, SpellTier, "DOT");
        DOTDuration = MagicInfo.GetDataAsFloat(SpellName, SpellTier, "DOT Duration");
        SpellDuration = MagicInfo.GetDataAsFloat(SpellName, SpellTier, "Spell Duration");
        // Knock-back is on only for the exact text "yes".
        KnockBack = MagicInfo.GetData(SpellName, SpellTier, "Knock-Back") == "yes";
        StatusEffect = StatusEffects.GetFromString(MagicInfo.GetData(SpellName, SpellTier, "Status Effect"));
        StatusEffectPercentage = MagicInfo.GetDataAsFloat(SpellName, SpellTier, "Status Chance");

        if (EffectSeq != null && !EffectSeq.IsPlaying)
        {
            EffectSeq.StartSequence();
        }
        else if (Particles != null)
        {
            Particles.Stop();
            Particles.Play();
        }

        // Adds a kinematic, gravity-free rigidbody when missing, since Unity only sends trigger
        // messages when one of the two colliders has a rigidbody.
        if (rigidbody == null)
        {
            gameObject.AddComponent<Rigidbody>();
            rigidbody.useGravity = false;
            rigidbody.isKinematic = true;
        }

        // Walls within 1 unit at load are ignored, so a spell spawned against a wall is not
        // stopped at once.
        Collider[] Hits = Physics.OverlapSphere(transform.position, 1f);
        for (int i = 0; i < Hits.Length; i++)
        {
            if (Hits[i].tag == "Wall")
            {
                IgnoreObjects.Add(Hits[i]);
            }
        }

        // Clearing the list drops tags added before Load.
        IgnoreColliderTagList.Clear();
        IgnoreColliderTagList.Add("Pickup");
        IgnoreColliderTagList.Add("Spell");
        IgnoreColliderTagList.Add("ImpliedEnviroment");
        IgnoreColliderTagList.Add("MovingEnviroment");
        // Damage takes BaseDamage only on the first load; if Loaded was already true, the preset
        // Damage is kept.
        if (!Loaded)
        {
            Loaded = true;
            Damage = BaseDamage;
        }
        if (FadeInAndOut)
        {
            // The strobe ends 0.15 s before SpellDuration; a SpellDuration of 5 gives 4.85 s.
            StartCoroutine(StrobeEffect(SpellDuration - 0.15f));
        }
    }

    void Update()
    {
        if (AreaDamageRepeat > 0 && !Extinguished)
        {
            SpellDuration -= Time.deltaTime;
            if (SpellDuration <= 0)
            {
                PlayOnMiss(transform.position);
                Die();
            }
        }

        SpellTimer -= Time.deltaTime;
        if (SpellTimer < 0)
        {
            // Adding AreaDamageRepeat instead of resetting keeps the overshoot: with 1, a timer at
            // -0.02 becomes 0.98. With 0 the timer stays negative, so the loop runs every frame.
            SpellTimer += AreaDamageRepeat; for (int i = 0; i < ObjectsInCollider.Count; i++)
            {
                if (ObjectsInCollider[i] != null)
                {
                    HandleCollision(ObjectsInCollider[i], Damage);
                }
                else
                {
                    // Destroyed colliders compare equal to null and are removed; i-- revisits the
                    // slot the next entry shifted into.
                    ObjectsInCollider.RemoveAt(i);
                    i--;
                }
            }
        }
    }

    void SetAngles()
    {
        if (!AnglesSet)
        {
            AnglesSet = true;
            // startRotation is in radians; this stores it in degrees, so π becomes 180.
            CurrentParticleAngle = Particles != null ? ((Particles.startRotation / Mathf.PI) / 2) * 360 : 0;
            CurrentObjectRotation = transform.rotation;
        }
    }

    void HandleCollision(Collider other, float Damage)
    {
        if (!Loaded)
            return;

        // Rounds up, so 3.2 damage becomes 4.
        Damage = Mathf.Ceil(Damage);

        if (!IgnoreObjects.Contains(other) && !Extinguished && !IgnoreColliderTagList.Contains(other.tag))
        {
            DungeonActor DActor = other.gameObject.GetComponent<DungeonActor>();
            DungeonClutter DClutter = other.gameObject.GetComponent<DungeonClutter>();
            if (DActor != null)
            {
                // Knock-back sends Direction, otherwise a zero vector; the status effect lands
                // when a 0-1 roll is under StatusEffectPercentage, about 25% of the time at 0.25.
                DActor.Hit(null, Damage, KnockBack ? Direction : Vector3.zero, false);
                PlayOnHit(other.transform.position);
                if (Random.Range(0f, 1f) < StatusEffectPercentage)
                {
                    StatusEffects.AddStatusEffect(DActor, StatusEffect, 5f, 0.5f);
                }
            }
            else if (DClutter != null && DClutter.Destructable)
            {
                DClutter.Hit();
                PlayOnHit(other.transform.position);
            }
            else if (AreaDamageRepeat == 0 || other.tag != "Wall" && other.tag != "Pickup")
            {
                PlayOnMiss(transform.position);
            }

            // OnTriggerStay fires every physics step, so the temporary ignore limits repeat hits:
            // with AreaDamageRepeat 1, a target is hit at most once a second while it stays
            // inside.
            StartCoroutine(HandleIgnore(other));
            if (AreaDamageRepeat == 0)
            {
                Die();
            }
        }
    }

    IEnumerator HandleIgnore(Collider collider)
    {
        IgnoreObjects.Add(collider);
        yield return new WaitForSeconds(AreaDamageRepeat);
        IgnoreObjects.Remove(collider);
    }

    void Die()
    {
        // Extinguished blocks further hits and the duration countdown; destruction waits 5 s,
        // leaving time for particles already emitted.
        Extinguished = true;
        collider.enabled = false;
        if (EffectSeq != null)
        {
            EffectSeq.Stop();
        }
        ParticleSystem[] Systems = GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < Systems.Length; i++)
        {
            Systems[i].enableEmission = false;
            Systems[i].Stop();
        }
        Destroy(gameObject, 5f);
    }

    void PlayOnHit(Vector3 Pos)
    {
        if (OnHit != null)
        {
            // OnHit is replaced by its spawned copy, which is placed under the current terrain and
            // destroyed after 5 s; OnDestroy is invoked on every hit or miss effect, not from Die.
            OnHit = Instantiate(OnHit) as GameObject;
            OnHit.transform.parent = DBTerrain.CurrentTerrain.transform;
            OnHit.transform.position = Pos;
            Destroy(OnHit, 5f);
        }
        if (OnDestroy != null)
        {
            OnDestroy();
        }
    }

    void PlayOnMiss(Vector3 Pos)
    {
        if (OnMiss != null)
        {
            OnMiss = Instantiate(OnMiss) as GameObject;
            OnMiss.transform.parent = DBTerrain.CurrentTerrain.transform;
            OnMiss.transform.position = Pos;
            Destroy(OnMiss, 5f);
        }
        if (OnDestroy != null)
        {
            OnDestroy();
        }
    }

    void OnTriggerStay(Collider Other)
    {
        HandleCollision(Other, Damage);
    }

    IEnumerator StrobeEffect(float duration)
    {
        tk2dBaseSprite Sprite = GetComponent<tk2dBaseSprite>();
        if (Sprite != null)
        {
            float OriginalOpacity = Sprite.color.a;
            Sprite.color = new Color(Sprite.color.r, Sprite.color.g, Sprite.color.b, 0f);
            float ChippingBlock = 1;
            // Splits the duration into up to six random shares of 0.05 to 0.2, plus any remainder,
            // so the shares sum to 1: 0.15, 0.2, 0.1, 0.2, 0.15, 0.1 leaves 0.1 for a seventh
            // step.
            List<float> Values = new List<float>();
            for (int i = 0; i < 6 && ChippingBlock > 0; i++)
            {
                float Value = Mathf.Min(Random.Range(0.05f, 0.2f), ChippingBlock);
                Values.Add(Value);
                ChippingBlock -= Value;
            }
            if (ChippingBlock > 0)
            {
                Values.Add(ChippingBlock);
            }

            for (int i = 0; i < Values.Count; i++)
            {
                // Each step starts a fade to 25-90% of the original alpha, from an initial alpha
                // of 0, and waits for it to finish before the next.
                FadeTo(OriginalOpacity * Random.Range(0.25f, 0.9f), duration * Values[i]);
                yield return new WaitForSeconds(duration * Values[i]);
            }
        }
    }

    void FadeTo(float opacity, float duration)
    {
        tk2dBaseSprite Sprite = GetComponent<tk2dBaseSprite>();
        if (Sprite != null)
        {
            Color NewColor = Sprite.color;
            NewColor.a = opacity;
            Go.to(Sprite, duration, new GoTweenConfig().colorProp("color", NewColor));
        }
    }
}
