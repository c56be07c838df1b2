/*
 * Base spell behaviour: a cast takes a start position, loads its cost and duration from the global
 * "MagicData" table by spell name and tier, sets up every NegativeEnergy child with the damage to
 * deal and the caster's tag to ignore, optionally shakes the camera, plays the cast sound and
 * records itself in CurrentCast. Subclasses override the positioned Cast to spawn copies and run
 * BaseCast on them. DestroyObj and Update later fade and deactivate whatever CurrentCast holds.
 */
using UnityEngine;
using System.Collections;
public class SpellCastGeneric : MonoBehaviour {
    [HideInInspector]
    public CSVToDictionarySubclassed MagicInfo;
    [HideInInspector]
    public SpellCastGeneric CurrentCast;
    [HideInInspector]
    public float AreaDamageRepeat;		// If greater than 0, deals repeated damage at this time interval.
    public string SpellName = string.Empty;
    public int Tier = 1;
    [HideInInspector]
    public float MagicCost = 1f;
    [HideInInspector]
    public float MagicLife = -1f;
    [HideInInspector]
    public float DamageToSelf;		// Damage self should take on cast.
    public DungeonSound SFXOnCast;
    private float TimeToDestroy = -1f;
    public virtual void Cast(GameObject Caster, Vector3 Direction, float Damage)
    {
        BaseCast(Caster, Direction, Damage);
    }
    protected void BaseCast(GameObject Caster, Vector3 Direction, float Damage)
    {
        // Uses the collider's bounds centre when there is one, so spells start from the body's
        // middle rather than the transform pivot; the call goes through the virtual overload so
        // subclass spawning applies.
        Vector3 Position = Caster.collider != null ? Caster.collider.bounds.center : Caster.transform.position;
        Cast(Caster, Direction, Position, Damage);
    }
    public virtual void Cast(GameObject Caster, Vector3 Direction, Vector3 Position, float Damage)
    {
        BaseCast(Caster, Direction, Position, Damage);
    }
    protected void BaseCast(GameObject Caster, Vector3 Direction, Vector3 Position, float Damage)
    {
        bool CasterIsPlayer = Caster == MainCharacter.instance.gameObject;
        bool CasterIsTrap = Caster.GetComponent<DungeonTrap>() != null;

        MagicInfo = DBGameGlobal.GetGlobal("MagicData") as CSVToDictionarySubclassed;
        MagicCost = MagicInfo.GetDataAsFloat(SpellName, Tier, "Magic Cost");
        // The default of -1 means unset, so only then is the table's duration used; a value set
        // beforehand is kept.
        if (MagicLife < 0f)
        {
            MagicLife = MagicInfo.GetDataAsFloat(SpellName, Tier, "Spell Duration");
        }

        NegativeEnergy[] Energy = GetComponentsInChildren<NegativeEnergy>(true);
        for (int i = 0; i < Energy.Length; i++)
        {
            Energy[i].SpellName = SpellName;
            Energy[i].SpellTier = Tier;
            Energy[i].Load();
            Energy[i].IgnoreColliderTagList.Add(Caster.tag);
            // For traps, use trap-specific attack damage formula.
            if (CasterIsTrap)
            {
                // Example: BaseDamage 2, Damage 10 and level 3 give 2 * 10 + 3 = 23.
                Energy[i].Damage = (Energy[i].BaseDamage * Damage) + MainCharacter.CurrentLevel;
            }
            else
            {
                Energy[i].Damage = Damage;
            }
            Energy[i].AreaDamageRepeat = AreaDamageRepeat;
        }
        // Camera Shake.
        if (MagicInfo.GetDataAsFloat(SpellName, Tier, "Camera Shake") > 0f)
        {
            Vector3 Pan = new Vector3(Random.Range(-1, 1), Random.Range(-1, 1), 0).normalized;
            MainCharacter.instance.FollowCamera.Shake(0.5f, MagicInfo.GetDataAsFloat(SpellName, Tier, "Camera Shake") * 1.5f, Pan);
        }
        SFXOnCast.Play();
        CurrentCast = this;
    }
    public IEnumerator DestroyObj(GameObject Obj, float time)
    {
        yield return new WaitForSeconds(time);
        ParticleSystem[] Particles = CurrentCast.GetComponentsInChildren<ParticleSystem>(true);
        for (int i = 0; i < Particles.Length; i++)
        {
            Particles[i].enableEmission = false;
        }
        tk2dBaseSprite[] Sprites = CurrentCast.GetComponentsInChildren<tk2dBaseSprite>(false);
        for (int i = 0; i < Sprites.Length; i++)
        {
            Go.to(Sprites[i], 1.0f, new GoTweenConfig().colorProp("color", Color.clear, false));
        }

        if (Particles.Length > 0)
        {
            // The countdown starts only when particles exist; CurrentCast's Update then
            // deactivates it about a second later, after emission has stopped and the sprites have
            // faded.
            CurrentCast.TimeToDestroy = 1f;
        }
    }
    private void Update()
    {
        if (TimeToDestroy > 0)
        {
            TimeToDestroy -= Time.deltaTime;
            if (TimeToDestroy < 0)
            {
                CurrentCast.gameObject.SetActive(false);
            }
        }
    }
}
