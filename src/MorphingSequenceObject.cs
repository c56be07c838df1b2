/*
 * Gives a sequence pickup the same timed alpha flip: Update waits a random interval and then runs
 * ChangeTextures. That coroutine moves the material colour toward an alpha of one minus the
 * current value and finishes on that value. OnEnable resets the timer so the first change begins
 * straight away.
 */
using UnityEngine;
using System.Collections;

public class MorphingSequenceObject : SequencePickupObject {

    public FadeType m_currentFade;

    private float m_timeUntilChange;
    public float m_lowerRange = 1;
    public float m_upperRange = 8;
    public float m_fadeTime = 1;

    void Awake() {
        this.renderer.material.color = Color.white;
    }

    void Update() {
        m_timeUntilChange -= Time.deltaTime;

        if (m_timeUntilChange < 0) {
            // The overshoot is kept: with the timer at -0.1, a roll of 5 and m_fadeTime 1, the
            // next change comes 6.1 seconds later.
            m_timeUntilChange = Mathf.Abs(m_timeUntilChange) + Random.Range(m_lowerRange, m_upperRange) + m_fadeTime;
            StartCoroutine(ChangeTextures());
        }
    }

    void OnEnable() {
        m_timeUntilChange = 0;
    }

    public IEnumerator ChangeTextures() {
        Color startFade = this.renderer.material.color;
        Color endFade = this.renderer.material.color;
        // Alternates the alpha: after 0 comes 1, then 0 again.
        endFade.a = 1 - endFade.a;

        float currentTime = 0.0f;

        while (currentTime < 1) {
            switch (m_currentFade) {
                case FadeType.CrossFade:
                    this.renderer.material.color = Color.Lerp(startFade, endFade, currentTime);
                    break;
                default:
                    break;
            }

            // A larger m_fadeTime shortens the blend, which lasts about 1/m_fadeTime seconds.
            currentTime += Time.deltaTime * m_fadeTime;
            yield return new WaitForSeconds(0.0f);
        }

        // Sets the exact target, because the loop ends before the lerp factor reaches 1.
        this.renderer.material.color = endFade;
    }

    public enum FadeType
    {
        CrossFade,
        NoTransition,
    }
}
