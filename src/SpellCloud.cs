/*
 * Spawns a copy of itself at the cast position, and that copy repeatedly casts SpellToCast for
 * Duration seconds at Iteration-second intervals, each at a random point within Radius, optionally
 * following the caster's movement and facing, before destroying itself.
 */
using UnityEngine;
using System.Collections;

public class SpellCloud : SpellCastGeneric {
    public SpellCastGeneric SpellToCast;
    public float Radius;
    public float Duration;
    public float Iteration;
    public float Delay;
    public bool StaticDirection = true;
    public bool ParentToCaster;
    private Vector3 OriginalCasterPosition = Vector3.zero;

    public override void Cast(GameObject Caster, Vector3 Direction, Vector3 Position, float Damage)
    {
        // Create cloud spell under caster.
        SpellCloud OwnedSpell = Instantiate(this, Position, transform.rotation) as SpellCloud;

        // The coroutine runs on the copy so the prefab stays untouched; this override does not
        // call BaseCast, so table data is only loaded by each spawned cast.
        OwnedSpell.StartCoroutine(OwnedSpell.CastRoutine(Caster, Direction, Position, Damage));
    }
    public IEnumerator CastRoutine(GameObject Caster, Vector3 Direction, Vector3 Position, float Damage)
    {
        // Wait for beginning delay, if any.
        if (Delay > 0)
        {
            yield return new WaitForSeconds(Delay);
        }
        // Assign cast.
        CurrentCast = SpellToCast;
        CurrentCast.gameObject.SetActive(false);
        OriginalCasterPosition = Caster.transform.position;

        // Attach to player quickly to its direction.
        DungeonActor Actor = StaticDirection ? null : Caster.GetComponent<DungeonActor>();

        // Spell counter.
        float CurrentDuration = Duration;
        // Starting at zero makes the first cast happen on the first pass. Example: Duration 2 and
        // Iteration 0.5 cast about every half second, about five times in all, depending on frame
        // times.
        float CurrentIteration = 0;

        while (CurrentDuration >= 0)
        {
            // If iteration has hit, create projectile.
            if (CurrentIteration <= 0)
            {
                // Apply offset to position based on cloud size.
                Vector3 Offset = Vector3.zero;
                Vector2 UnitCircle = Random.insideUnitCircle;
                if (Radius > 0)
                {
                    Offset += new Vector3(UnitCircle.x * Radius, UnitCircle.y * Radius, 0);
                }
                if (ParentToCaster)
                {
                    // Adds how far the caster has moved since the routine began, so the cloud
                    // tracks the caster.
                    Offset += (Caster.transform.position - OriginalCasterPosition);
                }
                if (Actor != null)
                {
                    Direction = Actor.CurrentDirection;
                }

                // Activate the spell, cast, and then deactivate.

                CurrentCast.gameObject.SetActive(true);
                CurrentCast.Cast(Caster, Direction, Position + Offset, Damage);
                // SpellToCast is the shared referenced object, kept inactive between casts and
                // enabled only for the Cast call.
                CurrentCast.gameObject.SetActive(false);

                // Increment.
                CurrentIteration += Iteration;
            }
            CurrentDuration -= Time.deltaTime;
            CurrentIteration -= Time.deltaTime;
            // Yields one frame per pass; both counters fall by that frame's deltaTime.
            yield return new WaitForSeconds(0);
        }

        Destroy(gameObject, 0.1f);
    }
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.magenta;
        Gizmos.DrawWireSphere(transform.position, Radius);
        Gizmos.color = Color.white;
    }
}
