// Stand-in for the Unity engine: ParticleSystem and ParticleEmitter (emission timing only; no particles are drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class ParticleSystem : Component
    {
        public float duration = 5f;
        public bool loop = true;
        public bool enableEmission = true;
        public float startLifetime = 5f;
        public float startRotation;

        [System.NonSerialized] bool m_Playing;
        [System.NonSerialized] float m_PlayTime, m_AliveUntil = float.NegativeInfinity;

        // Particles are emitted for the duration (forever when looping) and each lives startLifetime.
        float EmissionEnd { get { return loop ? float.PositiveInfinity : m_PlayTime + duration; } }

        public bool isPlaying { get { return m_Playing && Time.time < EmissionEnd + startLifetime; } }

        List<ParticleSystem> Systems(bool withChildren)
        {
            List<ParticleSystem> list = new List<ParticleSystem>();
            if (withChildren)
            {
                list.AddRange(GetComponentsInChildren<ParticleSystem>());
            }
            if (!list.Contains(this))
            {
                list.Add(this);
            }
            return list;
        }

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem s in Systems(withChildren))
            {
                if (!s.isPlaying)
                {
                    s.m_Playing = true;
                    s.m_PlayTime = Time.time;
                }
            }
        }

        public void Stop(bool withChildren = true)
        {
            foreach (ParticleSystem s in Systems(withChildren))
            {
                if (s.m_Playing)
                {
                    // Stop keeps each system alive for startLifetime past its last emission
                    // whether or not enableEmission is on. Unity emits no particles while emission
                    // is off, so such a system dies as soon as it is stopped.
                    s.m_AliveUntil = Mathf.Min(Time.time, s.EmissionEnd) + s.startLifetime;
                    s.m_Playing = false;
                }
            }
        }

        public void Clear(bool withChildren = true)
        {
            foreach (ParticleSystem s in Systems(withChildren))
            {
                s.m_AliveUntil = Time.time;
            }
        }

        public bool IsAlive(bool withChildren = true)
        {
            foreach (ParticleSystem s in Systems(withChildren))
            {
                if (s.isPlaying || Time.time < s.m_AliveUntil)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public partial class ParticleEmitter : Component
    {
    }
}
