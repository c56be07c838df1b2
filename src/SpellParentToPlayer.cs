/*
 * Area spell that, after the base cast, parents the spawned instance to the caster so it moves
 * along, and can turn it to match the caster's facing each frame.
 */
using UnityEngine;

public class SpellParentToPlayer : SpellAreaOfEffect {
    public bool RotateWithPlayer;
    protected Vector3 OrigPosition;
    protected Quaternion OrigRot;
    protected DungeonActor Caster;
    public override void Cast(GameObject Caster, Vector3 Direction, Vector3 Position, float Damage)
    {
        base.Cast(Caster, Direction, Position, Damage);

        // Relies on base.Cast leaving CurrentCast on the spawned instance.
        SpellParentToPlayer OwnedSpell = CurrentCast as SpellParentToPlayer;
        OwnedSpell.Caster = Caster.GetComponent<DungeonActor>();
        OwnedSpell.transform.parent = Caster.transform;
        OwnedSpell.OrigPosition = CurrentCast.transform.position;
        OwnedSpell.OrigRot = CurrentCast.transform.rotation;
    }
    private void Update()
    {
        if (RotateWithPlayer && Caster != null)
        {
            Vector3 Angle = Quaternion.AngleAxis(Utils.GetAngleFromVector(Caster.CurrentDirection), -Vector3.forward).eulerAngles;
            // Only the Z angle follows the facing; X and Y keep the cast-time rotation.
            Angle.x = OrigRot.eulerAngles.x;
            Angle.y = OrigRot.eulerAngles.y;
            transform.eulerAngles = Angle;
        }
    }
}
