/*
 * Applies a saved volume, keyed by VolumeName with a default of 1.0, to every AudioSource on this
 * object; AudioSlide sets a temporary level that Read later replaces with the saved one.
 */
using UnityEngine;

public class VolumeReader : MonoBehaviour {

    public string VolumeName;
    public AudioSource[] audios;
    public float Volume = 1.0f;

    void Awake()
    {
        audios = GetComponents<AudioSource>();
        Read();
    }

    public void Read()
    {
        Volume = GameSave.GetFloat(VolumeName,1.0f);

        foreach(AudioSource audioIt in audios)
        {
            if(audioIt != null)
            {
                audioIt.volume = GameSave.GetFloat(VolumeName,1.0f);
            }
        }
    }

    public void AudioSlide(float AudioVal)
    {
        Volume = AudioVal;

        foreach(AudioSource audioIt in audios)
        {
            if(audioIt != null)
            {
                audioIt.volume = AudioVal;
            }
        }
    }
}
