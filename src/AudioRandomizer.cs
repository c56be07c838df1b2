/*
 * On Awake, picks a random clip from AudioFiles and sets it, looping, on this object's
 * AudioSource; an empty array leaves the source unchanged.
 */
using UnityEngine;

public class AudioRandomizer : MonoBehaviour {

    public AudioClip[] AudioFiles;

	// Use this for initialization
	void Awake () {
        if (AudioFiles.Length != 0)
        {
            Random.seed = (int)(Random.value * 1250);
            int AudioIndex = Random.Range(0,AudioFiles.Length);

            GetComponent<AudioSource>().clip = AudioFiles[AudioIndex];
            GetComponent<AudioSource>().loop = true;
        }
	}
}
