// Stand-in for the Unity engine: Animation and AnimationClip (which clip plays and until when; nothing moves).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Default = 0,
        /// <summary>
        /// Unity's WrapMode also names this value Clamp; the stub has no Clamp member.
        /// </summary>
        Once = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8
    }

    public partial class AnimationClip : Object
    {
        // The engine derives the length from the clip's curves; here the host that builds the clip sets it.
        public float length;
        public WrapMode wrapMode;
    }

    public partial class Animation : Behaviour
    {
        public AnimationClip clip;
        public WrapMode wrapMode;
        [SerializeField] List<string> m_Names = new List<string>();
        [SerializeField] List<AnimationClip> m_Clips = new List<AnimationClip>();
        [System.NonSerialized] AnimationClip m_Current;
        [System.NonSerialized] float m_Start;

        public void AddClip(AnimationClip clip, string newName)
        {
            int i = m_Names.IndexOf(newName);
            if (i >= 0)
            {
                m_Clips[i] = clip;
                return;
            }
            m_Names.Add(newName);
            m_Clips.Add(clip);
        }

        public bool isPlaying
        {
            get
            {
                if (m_Current == null)
                {
                    return false;
                }
                WrapMode mode = m_Current.wrapMode != WrapMode.Default ? m_Current.wrapMode : wrapMode;
                return mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever || Time.time < m_Start + m_Current.length;
            }
        }

        public bool Play()
        {
            return Begin(clip);
        }

        public bool Play(string animation)
        {
            int i = m_Names.IndexOf(animation);
            AnimationClip found = i >= 0 ? m_Clips[i] : clip != null && clip.name == animation ? clip : null;
            if (found == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
            }
            return Begin(found);
        }

        bool Begin(AnimationClip c)
        {
            if (c == null)
            {
                return false;
            }
            m_Current = c;
            m_Start = Time.time;
            return true;
        }

        public void Stop()
        {
            m_Current = null;
        }
    }
}
