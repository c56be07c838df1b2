/*
 * Turns a dungeon piece into a one-shot trap fired when the main character enters or leaves its
 * trigger, per OnStepOn and OnStepOff. Load runs the base setup and removes the trap if a save
 * flag keyed by ObjectID says it already fired. It also creates hidden warning and leftover
 * children. TriggerTrap starts each enabled routine, sets that flag, and disables the collider and
 * renderer. The routines show the warning, wait Delay, then cast or spawn ObjectToMake, with
 * damage taken from FormulaController for the quest level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DungeonTrap : DungeonObject
{
    public bool OnStepOn = true;
    public bool OnStepOff = false;
    public bool PlaceObjectsRandomly = false;
    public bool ShootObjectAtPlayer = false;
    public bool PlaceObjectOnTrap = true;
    public int MinNumber = 1;
    public int MaxNumber = 5;
    public float Delay = 0f;
    public float TimeBeforeLeftOverObject = 1f;
    public GameObject ObjectToMake;
    public GameObject ObjectToWarn;
    GameObject WarnedObject;
    public GameObject LeftOverObject;
    public DungeonSound TriggerSound;

    public int Level
    {
        get
        {
            return QuestLoader.QuestLevel;
        }
    }

    public override void Load(DungeonRoom Room)
    {
        base.Load(Room);
        if (GameSave.GetGlobalBool(ObjectID + "TrapTriggered", false))
        {
            // Destroy takes effect at the end of the frame, so the rest of Load still runs.
            Destroy(gameObject);
        }

        if (ObjectToWarn != null)
        {
            WarnedObject = Instantiate(ObjectToWarn) as GameObject;
            WarnedObject.transform.parent = this.transform;
            WarnedObject.transform.localPosition = Vector3.zero;
            WarnedObject.SetActive(false);
        }

        if (LeftOverObject != null)
        {
            // The field is overwritten with the hidden child copy, which PlaceObjectOnTrapRoutine
            // later shows.
            LeftOverObject = Instantiate(LeftOverObject) as GameObject;
            LeftOverObject.transform.parent = this.transform;
            LeftOverObject.transform.localPosition = Vector3.zero;
            LeftOverObject.SetActive(false);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Only the main character's collider fires the trap; other bodies are ignored.
        if (other.collider == MainCharacter.instance.collider)
        {
            if (OnStepOn)
            {
                TriggerTrap();
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.collider == MainCharacter.instance.collider)
        {
            if (OnStepOff)
            {
                TriggerTrap();
            }
        }
    }

    void TriggerTrap()
    {
        if(PlaceObjectOnTrap)
            StartCoroutine(PlaceObjectOnTrapRoutine());

        if(PlaceObjectsRandomly)
            StartCoroutine(PlaceObjectsRandomlyRoutine());

        // Shooting also needs ObjectToMake to carry a NegativeEnergy, whose instances are
        // configured after each cast.
        if(ShootObjectAtPlayer && ObjectToMake.GetComponent<NegativeEnergy>() != null)
            StartCoroutine(ShootObjectAtPlayerRoutine());

        GameSave.SetGlobalBool(ObjectID + "TrapTriggered", true);
        // Disabling the collider stops further trigger events, so the trap fires once per load.
        collider.enabled = false;
        renderer.enabled = false;
    }

    public IEnumerator PlaceObjectOnTrapRoutine()
    {
        if (!Loaded)
        {
            // This routine is public, so it loads itself with no room when started before Load.
            Load(null);
        }
        if (WarnedObject != null)
            WarnedObject.SetActive(true);
        yield return new WaitForSeconds(Delay);

        SpellCastGeneric Spell = ObjectToMake.GetComponent<SpellCastGeneric>();
        if (Spell != null)
        {
            Spell.Cast(this.gameObject, Vector3.zero, FormulaController.EnemyAttackDamageSmallEnemy(Level));
        }

        // The second wait is Delay minus TimeBeforeLeftOverObject, floored at zero: Delay 3 and
        // TimeBeforeLeftOverObject 1 show the leftover 2 s after the cast; with the default Delay
        // 0 it appears at once.
        yield return new WaitForSeconds(Mathf.Max(Delay - TimeBeforeLeftOverObject, 0f));
        if (LeftOverObject != null)
        {
            LeftOverObject.SetActive(true);
        }
    }

    public IEnumerator PlaceObjectsRandomlyRoutine()
    {
        if (WarnedObject != null)
            WarnedObject.SetActive(true);
        yield return new WaitForSeconds(Delay);
        // ObjectToMake is active only while copying, so the copies start active; Room must be set,
        // as GetRandomPoint is called on it with no null check.
        ObjectToMake.SetActive(true);

        for (int i = 0; i < Random.Range(MinNumber, MaxNumber); i++)
        {
            GameObject Trap = (GameObject)Instantiate(ObjectToMake);
            // Random.Range(0, 2) returns 0 or 1, so the flag passed is a coin flip.
            Vector2 Coords = Room.GetRandomPoint(Random.Range(0, 2) == 1);
            Trap.transform.parent = DBTerrain.CurrentTerrain.transform;
            Trap.transform.position = DBTerrainBuilder.ConvertPointToPosition(Coords);
        }
        ObjectToMake.SetActive(false);
    }

    public IEnumerator ShootObjectAtPlayerRoutine()
    {
        if (WarnedObject != null)
            WarnedObject.SetActive(true);
        yield return new WaitForSeconds(Delay);
        ObjectToMake.SetActive(true);

        List<SpellCastGeneric> Spells = new List<SpellCastGeneric>();
        NegativeEnergy[] Energies = null;
        for (int i = 0; i < Random.Range(MinNumber, MaxNumber); i++)
        {
            SpellCastGeneric Spell = ObjectToMake.GetComponent<SpellCastGeneric>();

            // Each shot starts at a random room border point and heads toward the main character's
            // MidPoint.
            Vector2 Coords = Room.GetRandomBorderPoint();
            Vector3 Position = DBTerrainBuilder.ConvertPointToPosition(Coords);
            Vector3 Direction = (MainCharacter.instance.MidPoint - Position).normalized;
            Spell.Cast(this.gameObject, Direction, Position, FormulaController.EnemyAttackDamageSmallEnemy(Level));
            Energies = Spell.CurrentCast.GetComponentsInChildren<NegativeEnergy>();
            // Colliders near the shot at cast time, other than the main character, go on the
            // ignore list of each energy so it doesn't hit them at spawn.
            List<Collider> Hits = new List<Collider>(Physics.OverlapSphere(Position, 0.5f));
            for (int j = 0; j < Energies.Length; j++)
            {
                Energies[j].IgnoreColliderTagList.Add("Wall");
                for (int c = 0; c < Hits.Count; c++)
                {
                    if (Hits[c].gameObject != MainCharacter.instance.gameObject)
                    {
                        Energies[j].IgnoreObjects.Add(Hits[c]);
                    }
                }
            }
            Spells.Add(Spell);
        }

        ObjectToMake.SetActive(false);
    }
}
