/*
 * Start lifts the stone FallHeight above its placed spot, and Update lowers it back over
 * FallDuration, after which Impact hits a nearby hero and then removes the stone or makes it
 * solid.
 */
using UnityEngine;

/// <summary>
/// A boulder that drops from above onto its spot over FallDuration, hurts the hero it lands on, and
/// then breaks or stays as an obstacle until OnDestruct.
/// </summary>
public class FallingStone : MonoBehaviour
{
    public float FallDuration = 1f;
    public float FallHeight = 20f;
    public float ImpactRadius = 1f;
    public bool DestroyOnImpact = true;
    public GameObject ImpactEffect;

    Vector3 Target;
    float TimeFalling;
    bool Landed;

    void Start()
    {
        Target = transform.position;
        transform.position = Target + Vector3.up * FallHeight;
        if (collider != null)
        {
            // The collider stays off during the fall, so the stone blocks nothing until it lands.
            collider.enabled = false;
        }
    }

    void Update()
    {
        if (Landed)
        {
            return;
        }
        TimeFalling += Time.deltaTime;
        // The fall is linear in time: with FallHeight 20 and FallDuration 1, after 0.5 seconds the
        // stone is 10 units above its spot.
        transform.position = Vector3.Lerp(Target + Vector3.up * FallHeight, Target, Mathf.Clamp01(TimeFalling / FallDuration));
        if (TimeFalling >= FallDuration)
        {
            Impact();
        }
    }

    void Impact()
    {
        Landed = true;
        if (ImpactEffect != null)
        {
            GameObject Effect = Instantiate(ImpactEffect, Target, ImpactEffect.transform.rotation) as GameObject;
            Destroy(Effect, 5f);
        }
        MainCharacter Hero = MainCharacter.instance;
        if (Hero != null && !Hero.Dead && (Hero.MidPoint - Target).magnitude < ImpactRadius)
        {
            // The hit has no attacker, so MainCharacter.Hit skips its knockback; the damage is the
            // boss figure for the quest level.
            Hero.Hit(null, FormulaController.BossAttackDamage(QuestLoader.QuestLevel), Hero.MidPoint - Target);
        }
        if (DestroyOnImpact)
        {
            OnDestruct();
        }
        else if (collider != null)
        {
            collider.enabled = true;
        }
    }

    public void OnDestruct()
    {
        Destroy(gameObject);
    }
}
