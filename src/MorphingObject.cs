/*
 * Periodically flips this object's material alpha between its current value and one minus it.
 * Update counts down a random delay and starts ChangeTextures, which blends the colour over time
 * and then sets the target exactly. OnEnable zeroes the timer so a fade starts on the first frame
 * after enabling.
 */
using UnityEngine;
using System.Collections;

public class MorphingObject : HiddenObjects {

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
            // Overshoot carries into the next wait: a timer of -0.02 with a roll of 3 and
            // m_fadeTime 1 gives 4.02 seconds.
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
        // An alpha of 1 becomes 0, and the next run turns it back to 1.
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

            // m_fadeTime is a rate, so the blend takes about 1/m_fadeTime seconds; a value of 2
            // gives half a second.
            currentTime += Time.deltaTime * m_fadeTime;
            yield return new WaitForSeconds(0.0f);
        }

        // NoTransition skips the blend, so the colour jumps to the target here.
        this.renderer.material.color = endFade;
    }

    public enum FadeType
    {
        CrossFade,
        NoTransition,
    }
}
