/*
 * Timed status effect added as a component to an actor: AddStatusEffect configures it and attaches
 * any matching visual prefab, Start applies the effect once, and Update reapplies it every
 * Iteration seconds while counting Duration down by Iteration per tick. When Duration runs out,
 * FinishEffect restores the touched modifiers to 1, or performs the one-off teleport, and the
 * component and its visual are destroyed. GetFromString turns table text into the effect type.
 */
using UnityEngine;

public class StatusEffects : MonoBehaviour {
    public DungeonActor Target;
    public StatusEffectType Type;
    public float Duration = 5f;
    public float Iteration = 1f;
    /// <summary>
    /// Seconds until the next tick; Start leaves it at zero, so the first Update ticks at once.
    /// </summary>
    private float CurrentIteration;
    protected GameObject EffectPrefab;
    void Start()
    {
        CurrentIteration = 0;

        AffectTarget();
    }
    void Update()
    {
        if (CurrentIteration > 0)
        {
            CurrentIteration -= Time.deltaTime;
        }
        if (CurrentIteration <= 0)
        {
            AffectTarget();
            CurrentIteration += Iteration;
            // Duration counts ticks rather than real time. Example: Duration 5 and Iteration 1
            // give the Start application plus five Update ticks, the first immediately and the
            // rest about a second apart.
            Duration -= Iteration;
        }
        if (Duration <= 0)
        {
            // Status has completely ran through. Delete this script.
            FinishEffect();
            // Removes only this component; the visual instance is a separate object and is
            // destroyed next.
            Destroy(this);
            if (EffectPrefab != null)
            {
                Destroy(EffectPrefab.gameObject);
            }
        }
    }
    public static void AddStatusEffect(DungeonActor Target, StatusEffectType Type, float Duration = 5f, float Iteration = 1f)
    {
        StatusEffects NewEffect = Target.gameObject.AddComponent<StatusEffects>();
        NewEffect.Target = Target;
        NewEffect.Type = Type;
        // Teleport gets zero duration and interval so the first Update ends it and FinishEffect
        // moves the target.
        NewEffect.Duration = Type == StatusEffectType.Teleport ? 0f : Duration;
        NewEffect.Iteration = Type == StatusEffectType.Teleport ? 0f : Iteration;

        // Example path: BonusPower loads "Prefabs/Status Effects/Bonus Power"; a missing resource
        // leaves EffectPrefab null.
        Object EffectPrefab = Resources.Load("Prefabs/Status Effects/" + Type.ToString().Replace("Bonus", "Bonus "));
        NewEffect.EffectPrefab = EffectPrefab == null ? null : Instantiate(EffectPrefab) as GameObject;
        if (NewEffect.EffectPrefab != null)
        {
            // Parented at the target's origin so the visual follows it.
            NewEffect.EffectPrefab.transform.parent = Target.transform;
            NewEffect.EffectPrefab.transform.localPosition = Vector3.zero;
        }
    }
    private void AffectTarget()
    {
        // Modifiers are assigned, not multiplied, so repeated ticks don't compound; Teleport and
        // None have no case here.
        switch (Type)
        {
            case StatusEffectType.Fire:
                // Damage is a quarter of the small-enemy attack formula at the quest level,
                // floored: a formula value of 10 gives 2.
                Target.Hit(null, Mathf.Floor(FormulaController.EnemyAttackDamageSmallEnemy(QuestLoader.QuestLevel) * 0.25f), Vector3.zero, false);
                Target.FlashColor(new Color(255f, 0, 0));
                Target.SpeedModifier = 0.65f;
                break;
            case StatusEffectType.Freeze:
                Target.MoveSpeedModifier = 0.1f;
                Target.CritModifier = 0;
                Target.FlashColor(new Color(0, 0, 255f));
                break;
            case StatusEffectType.Rock:
                Target.PowerModifier = 0.75f;
                Target.WisdomModifier = 0.75f;
                Target.FlashColor(new Color(255f, 255f, 0));
                break;
            case StatusEffectType.Acid:
                Target.Hit(null, Mathf.Floor(FormulaController.EnemyAttackDamageSmallEnemy(QuestLoader.QuestLevel) * 0.25f), Vector3.zero, false);
                Target.FlashColor(new Color(0, 225f, 0));
                Target.DefenseModifier = 0.75f;
                break;
            case StatusEffectType.Electric:
                Target.MoveSpeedModifier = 1.15f;
                Target.Hit(null, Mathf.Floor(FormulaController.EnemyAttackDamageSmallEnemy(QuestLoader.QuestLevel) * 0.25f), Vector3.zero, false);
                Target.FlashColor(new Color(255f, 225f, 0));
                break;
            case StatusEffectType.Hyper:
                Target.MoveSpeedModifier = 1.35f;
                break;
            case StatusEffectType.BonusPower:
                Target.PowerModifier = 1.25f;
                break;
            case StatusEffectType.BonusSpeed:
                Target.SpeedModifier = 1.25f;
                break;
            case StatusEffectType.BonusWisdom:
                Target.WisdomModifier = 1.25f;
                break;
            case StatusEffectType.BonusStamina:
                Target.StaminaModifier = 1.25f;
                break;
            case StatusEffectType.BonusCrit:
                Target.CritModifier = 1.25f;
                break;
            case StatusEffectType.BonusDamage:
                Target.DamageModifier = 1.25f;
                break;
            case StatusEffectType.BonusDefense:
                Target.DefenseModifier = 1.25f;
                break;
        }
    }
    private void FinishEffect()
    {
        // Resets each modifier this type changed to 1, overwriting values set by any other effect
        // on the same target.
        switch (Type)
        {
            case StatusEffectType.Fire:
                Target.SpeedModifier = 1;
                break;
            case StatusEffectType.Freeze:
                Target.MoveSpeedModifier = 1;
                Target.CritModifier = 1;
                break;
            case StatusEffectType.Rock:
                Target.PowerModifier = 1;
                Target.WisdomModifier = 1;
                break;
            case StatusEffectType.Acid:
                Target.DefenseModifier = 1;
                break;
            case StatusEffectType.Electric:
                Target.MoveSpeedModifier = 1;
                break;
            case StatusEffectType.Hyper:
                Target.MoveSpeedModifier = 1;
                break;
            case StatusEffectType.BonusPower:
                Target.PowerModifier = 1;
                break;
            case StatusEffectType.BonusSpeed:
                Target.SpeedModifier = 1;
                break;
            case StatusEffectType.BonusWisdom:
                Target.WisdomModifier = 1;
                break;
            case StatusEffectType.BonusStamina:
                Target.StaminaModifier = 1;
                break;
            case StatusEffectType.BonusCrit:
                Target.CritModifier = 1;
                break;
            case StatusEffectType.BonusDamage:
                Target.DamageModifier = 1;
                break;
            case StatusEffectType.BonusDefense:
                Target.DefenseModifier = 1;
                break;
            // Non-timed effects done once here.
            case StatusEffectType.Teleport:
                System.Collections.Generic.List<Vector3> Spots = new System.Collections.Generic.List<Vector3>();
                float Angles = 8f;
                // Tests eight points 45 degrees apart on a radius of 5 around the target in the XY
                // plane, keeping those where a 0.5 sphere touches no collider.
                for (int i = 0; i < Angles; i++)
                {
                    Vector3 Position = transform.position + Quaternion.AngleAxis(i * (360f / Angles), Vector3.forward) * Vector3.up * 5f;
                    if (!Physics.CheckSphere(Position, 0.5f))
                    {
                        Spots.Add(Position);
                    }
                }

                if (Spots.Count > 0)
                {
                    // Random.Range with ints excludes the upper bound, so the index is valid; with
                    // no free spot the target stays put.
                    transform.position = Spots[Random.Range(0, Spots.Count)];
                }
                break;
        }
    }
    public static StatusEffectType GetFromString(string Data)
    {
        // Spaces are stripped so table text like "Bonus Power" parses as BonusPower; empty text
        // gives None, and a name not in the enum makes Enum.Parse throw.
        Data = Data.Replace(" ", string.Empty);
        if (Data != string.Empty)
        {
            return (StatusEffectType)System.Enum.Parse(typeof(StatusEffectType), Data);
        }
        return StatusEffectType.None;
    }
}
