/*
 * Casts a lasting area spell: a copy of this component is created at Position with
 * AreaDamageRepeat set to 1 and cast through BaseCast. The copy is parented under the current
 * terrain and destroyed after MagicLife by a coroutine run on the copy.
 */
using UnityEngine;

public class SpellAreaOfEffect : SpellCastGeneric
{
    public bool ScaleUp = false;
    public override void Cast(GameObject Caster, Vector3 Direction, Vector3 Position, float Damage)
    {
        SpellAreaOfEffect OwnedSpell = Instantiate(this, Position, transform.rotation) as SpellAreaOfEffect;
        OwnedSpell.AreaDamageRepeat = 1;
        OwnedSpell.BaseCast(Caster, Direction, Position, Damage);
        CurrentCast = OwnedSpell;
        CurrentCast.transform.parent = DBTerrain.CurrentTerrain.transform;
        CurrentCast.StartCoroutine(CurrentCast.DestroyObj(CurrentCast.gameObject, CurrentCast.MagicLife));
        if (ScaleUp)
        {
            SphereCollider Col = CurrentCast.GetComponentInChildren<SphereCollider>();
            if (Col != null)
            {
                Go.from(Col, 0.25f, new GoTweenConfig().floatProp("radius", 0.001f));
            }
        }
    }
}
