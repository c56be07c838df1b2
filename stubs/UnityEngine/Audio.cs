// Stand-in for the Unity engine: AudioSource and AudioClip (playback state kept against Time.time; no sound).
namespace UnityEngine
{
    public partial class AudioClip : Object
    {
        float m_Length;

        public float length { get { return m_Length; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.m_Length = frequency > 0 ? (float)lengthSamples / frequency : 0f;
            return clip;
        }
    }

    public partial class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool playOnAwake = true;

        [System.NonSerialized] AudioClip m_Playing;
        [System.NonSerialized] float m_Start, m_OneShotEnd = float.NegativeInfinity;

        // Playing until the clip's length has passed (forever when looping), or while a one-shot lasts.
        public bool isPlaying
        {
            get
            {
                // Timed against Time.time, so Time.timeScale slows or freezes playback in this
                // stub, while Unity's audio keeps playing in real time.
                bool main = m_Playing != null && (loop || Time.time < m_Start + m_Playing.length);
                return main || Time.time < m_OneShotEnd;
            }
        }

        public void Play()
        {
            m_Playing = clip;
            m_Start = Time.time;
        }

        public void Stop()
        {
            m_Playing = null;
            m_OneShotEnd = float.NegativeInfinity;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip != null)
            {
                m_OneShotEnd = Mathf.Max(m_OneShotEnd, Time.time + clip.length);
            }
        }
    }
}
