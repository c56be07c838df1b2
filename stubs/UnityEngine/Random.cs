// Stand-in for the Unity engine: Random (a seeded xorshift generator; the same seed replays the same sequence).
using System;

namespace UnityEngine
{
    public static partial class Random
    {
        static int s_Seed;
        static uint s_X, s_Y, s_Z, s_W;

        static Random()
        {
            HostReset();
        }

        internal static void HostReset()
        {
            // The generator restarts from seed 0 at type load and on each reset, so every run
            // replays the same numbers. Unity starts from a different seed at each launch.
            seed = 0;
        }

        public static int seed
        {
            get { return s_Seed; }
            set
            {
                s_Seed = value;
                s_X = (uint)value;
                s_Y = s_X * 1812433253u + 1u;
                s_Z = s_Y * 1812433253u + 1u;
                s_W = s_Z * 1812433253u + 1u;
            }
        }

        static uint Next()
        {
            uint t = s_X ^ (s_X << 11);
            s_X = s_Y;
            s_Y = s_Z;
            s_Z = s_W;
            s_W = s_W ^ (s_W >> 19) ^ t ^ (t >> 8);
            return s_W;
        }

        // 0..1, both ends included.
        public static float value { get { return (Next() >> 8) / 16777215f; } }

        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        // max is excluded; with max < min the result lies in (max, min].
        public static int Range(int min, int max)
        {
            if (min == max)
            {
                return min;
            }
            long span = Math.Abs((long)max - min);
            long step = Next() % span;
            return (int)(max > min ? min + step : min - step);
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = value * 2.0 * Math.PI, radius = Math.Sqrt(value);
                return new Vector2((float)(Math.Cos(angle) * radius), (float)(Math.Sin(angle) * radius));
            }
        }
    }
}
