/*
 * Cycles its objects by activating one and deactivating the rest every TimePerEffect seconds, in a
 * coroutine that StartSequence restarts and Stop cancels.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Shows its effect objects one after another, each for its share of the time, until stopped.
/// </summary>
public class EffectSequence : MonoBehaviour
{
    public GameObject[] Effects = new GameObject[0];
    public float TimePerEffect = 0.1f;
    public bool Loop = true;

    public bool IsPlaying;

    public void StartSequence()
    {
        IsPlaying = true;
        // Stops any running cycle, so two never toggle the effects at once.
        StopAllCoroutines();
        StartCoroutine(SequenceRoutine());
    }

    public void Stop()
    {
        IsPlaying = false;
        StopAllCoroutines();
        for (int i = 0; i < Effects.Length; i++)
        {
            Effects[i].SetActive(false);
        }
    }

    IEnumerator SequenceRoutine()
    {
        do
        {
            for (int i = 0; i < Effects.Length; i++)
            {
                for (int j = 0; j < Effects.Length; j++)
                {
                    Effects[j].SetActive(i == j);
                }
                yield return new WaitForSeconds(TimePerEffect);
            }
        }
        while (Loop && Effects.Length > 0);
        IsPlaying = false;
    }
}
