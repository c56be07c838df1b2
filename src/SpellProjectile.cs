/*
 * Projectile spell: Cast spawns a copy under the current terrain, runs the base setup on it, reads
 * its speed from the table and gives it a direction with random inaccuracy. The copy's FixedUpdate
 * moves its kinematic rigidbody along that direction and, once Update has found an opposing target
 * within TargetFindingRadius, steers toward it. When its NegativeEnergy raises OnDestroy, the
 * projectile marks itself extinguished and stops moving.
 */
using UnityEngine;

public class SpellProjectile : SpellCastGeneric {
    [HideInInspector]
    public Vector3 Direction = Vector3.zero;
    [HideInInspector]
    public Vector3 OrigDirection;
    public float InitInaccuracyAngle;
    public float TurningVelocity = 15;
    public float TargetFindingRadius;
    [HideInInspector]
    public GameObject Caster;
    [HideInInspector]
    public GameObject Target;
    [HideInInspector]
    public float ProjectileSpeed;
    [HideInInspector]
    public bool Casted;
    [HideInInspector]
    public bool Extinguished;
    [HideInInspector]
    public NegativeEnergy Energy;
    private LayerMask Mask;

    public override void Cast(GameObject Caster, Vector3 Direction, Vector3 Position, float Damage)
    {
        // Create spell.
        SpellProjectile OwnedSpell = Instantiate(this, Position, transform.rotation) as SpellProjectile;
        CurrentCast = OwnedSpell;
        CurrentCast.transform.parent = DBTerrain.CurrentTerrain.transform;

        // BaseCast runs on the copy, so its own NegativeEnergy children are configured and its
        // CurrentCast points at itself.
        OwnedSpell.BaseCast(Caster, Direction, Position, Damage);

        OwnedSpell.ProjectileSpeed = OwnedSpell.MagicInfo.GetDataAsFloat(SpellName, Tier, "Projectile Speed");
        OwnedSpell.Direction = Direction;

        // Magnitude is 50 to 100 percent of InitInaccuracyAngle with a random sign; 10 gives
        // between 5 and 10 degrees either way around the Z axis.
        float Angle = InitInaccuracyAngle * Random.Range(0.5f, 1.0f) * (Random.Range(0.0f, 1.0f) < 0.5 ? -1 : 1);

        OwnedSpell.Direction = Quaternion.AngleAxis(Angle, Vector3.forward) * Direction;
        if (OwnedSpell.Direction == Vector3.zero)
        {
            // Rotating a zero vector stays zero, so a downward default keeps the projectile
            // moving.
            OwnedSpell.Direction = -Vector3.up;
        }

        // Let it rock.
        OwnedSpell.Casted = true;
        OwnedSpell.Extinguished = false;

        OwnedSpell.SetUpRigidbody();
        // Runs after the final Direction is set so the energy receives the deviated heading.
        OwnedSpell.SetUpEnergy();
        if (OwnedSpell.Energy != null)
        {
            OwnedSpell.Energy.OnDestroy += new OnVoidDelegate(OwnedSpell.OnDestroy);
        }
        OwnedSpell.Caster = Caster;
        OwnedSpell.OrigDirection = Direction;
        OwnedSpell.Mask = LayerMask.NameToLayer(Caster == MainCharacter.instance.gameObject ? "Enemy" : "Player");
    }

    // Homing radius detection.
    private void Update()
    {
        if (TargetFindingRadius > 0f && Target == null)
        {
            Collider[] TargetColliders = Physics.OverlapSphere(rigidbody.position, TargetFindingRadius);
            // Look through all the cached colliders since its likely there are multiple target objects.
            for (int i = 0; i < TargetColliders.Length; i += 1)
            {
                // Only enemy or player tags count, and not the caster's own; with no break, the
                // last match in the array wins.
                if (TargetColliders[i].tag == "Enemy" || TargetColliders[i].tag == "Player")
                {
                    if (TargetColliders[i].tag != Caster.tag)
                    {
                        Target = TargetColliders[i].gameObject;
                    }
                }
            }
        }

    }
    private void FixedUpdate()
    {
        if (Target != null)
        {
            // Acquire relative direction.
            Vector3 Point = (Target.transform.position - transform.position).normalized;
            // Homing only turns when the target is within 75 degrees of the current heading and 90
            // of the original, so targets behind are ignored; the default TurningVelocity of 15
            // blends 15 percent toward the target each physics step.
            if (Vector3.Angle(Direction, Point) < 75f && Vector3.Angle(OrigDirection, Point) < 90f)
            {
                Direction = Vector3.Lerp(Direction, Point, TurningVelocity * 0.01f).normalized;
            }
        }

        if (Casted && !Extinguished && Direction != Vector3.zero && ProjectileSpeed != 0f)
        {
            // Moves ProjectileSpeed * 0.025 units per physics step, e.g. speed 10 gives 0.25; the
            // uncast prefab has Casted false and never moves.
            rigidbody.MovePosition(transform.position + Direction.normalized * ProjectileSpeed * 0.025f);
        }
    }
    private void SetUpRigidbody()
    {
        if (rigidbody == null)
        {
            gameObject.AddComponent<Rigidbody>();
        }

        rigidbody.isKinematic = true;
        rigidbody.useGravity = false;
    }
    private void SetUpEnergy()
    {
        Energy = GetComponent<NegativeEnergy>();
        if (Energy == null)
        {
            Energy = GetComponentInChildren<NegativeEnergy>();
        }
        if (Energy != null)
        {
            Energy.Direction = Direction;
        }
    }
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, TargetFindingRadius);
        Gizmos.DrawLine(transform.position, transform.position + Quaternion.AngleAxis(-InitInaccuracyAngle, Vector3.forward) * Vector3.up * TargetFindingRadius);
        Gizmos.DrawLine(transform.position, transform.position + Quaternion.AngleAxis(InitInaccuracyAngle, Vector3.forward) * Vector3.up * TargetFindingRadius);
        Gizmos.color = Color.white;
    }
    /// <summary>
    /// Serves both as Unity's destroy message and as the handler for the energy's OnDestroy event.
    /// </summary>
    private void OnDestroy()
    {
        // Extinguish everything before destroying.
        Extinguished = true;
        if (Energy != null)
        {
            Energy.OnDestroy -= new OnVoidDelegate(OnDestroy);
        }
    }
}
