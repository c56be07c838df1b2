/*
 * Plays and stops the attached particle system; with Persist, a chapter save flag named from
 * Utils.GetNameGUID plus "HasStarted" records the state, so Start replays it.
 */
using UnityEngine;

public class ParticleControl : MonoBehaviour
{
    private ParticleSystem theSystem;
    public bool Persist;

    void Start()
    {
        // Start must run before StartParticles or StopParticles, which use the cached system.
        theSystem = GetComponent<ParticleSystem>();
        if (Persist && GameSave.GetChapterBool(Utils.GetNameGUID(gameObject) + "HasStarted", false))
        {
            StartParticles();
        }
    }

    public void StartParticles()
    {
        theSystem.Play();
        if (Persist)
            GameSave.SetChapterBool(Utils.GetNameGUID(gameObject) + "HasStarted", true);
    }

    public void StopParticles()
    {
        theSystem.Stop();
        if (Persist)
            GameSave.SetChapterBool(Utils.GetNameGUID(gameObject) + "HasStarted", false);
    }
}
