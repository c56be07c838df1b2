using UnityEngine;

/// <summary>
/// A sound effect slot on a dungeon piece: one of its clips, picked at random, played once on the
/// SFX channel.
/// </summary>
[System.Serializable]
public class DungeonSound
{
    public AudioClip[] Clips = new AudioClip[0];
    public float Delay = 0f;

    public void Play()
    {
        if (Clips.Length == 0 || !GlobalAudioListener.Exists)
        {
            return;
        }
        GlobalAudioListener.PlayOnce(Clips[Random.Range(0, Clips.Length)], AudioChannels.SFX, Delay);
    }
}
