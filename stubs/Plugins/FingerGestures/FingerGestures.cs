// Stand-in for FingerGestures' FingerGestures class (Finger, FingerList, SwipeDirection), with the per-recognizer finger sampling.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static in this stub and needs no scene object; in the library FingerGestures is a MonoBehaviour
/// singleton, reached through FingerGestures.Instance.
/// </summary>
public static class FingerGestures
{
    public enum SwipeDirection
    {
        None,
        Right,
        Left,
        Up,
        Down
    }

    public class Finger
    {
        public int Index;
        public bool IsDown;
        public bool WasDown;
        public Vector2 Position;
        public Vector2 PreviousPosition;
        public Vector2 StartPosition;
        public Vector2 DeltaPosition;
        public float StarTime;

        public bool Down { get { return IsDown && !WasDown; } }
        public bool Up { get { return !IsDown && WasDown; } }
        public float TimeHeldDown { get { return Time.time - StarTime; } }
    }

    public class FingerList : List<Finger>
    {
        public Finger GetOldest()
        {
            Finger oldest = null;
            foreach (Finger f in this)
            {
                if (oldest == null || f.StarTime < oldest.StarTime)
                {
                    oldest = f;
                }
            }
            return oldest;
        }

        public Vector2 GetAveragePosition()
        {
            Vector2 sum = new Vector2(0f, 0f);
            foreach (Finger f in this)
            {
                sum += f.Position;
            }
            return Count > 0 ? sum / Count : sum;
        }
    }

    // Reads the engine's touches, or the left mouse button as finger 0 when no finger touches, once per Sample.
    public class Tracker
    {
        public readonly FingerList All = new FingerList();
        public readonly FingerList Touching = new FingerList();
        bool mouseDriven;

        /// <summary>
        /// Each recognizer calls this from its own Update in this stub, keeping separate finger
        /// state; the library updates fingers once per frame in its FingerGestures component.
        /// </summary>
        public void Sample()
        {
            foreach (Finger f in All)
            {
                f.WasDown = f.IsDown;
                f.PreviousPosition = f.Position;
                f.IsDown = false;
            }
            int n = Input.touchCount;
            if (n > 0)
            {
                mouseDriven = false;
                for (int i = 0; i < n; i++)
                {
                    Touch t = Input.GetTouch(i);
                    Apply(t.fingerId, t.position, t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled);
                }
            }
            else if (Input.GetMouseButton(0) || mouseDriven)
            {
                Vector3 m = Input.mousePosition;
                mouseDriven = Input.GetMouseButton(0);
                Apply(0, new Vector2(m.x, m.y), mouseDriven);
            }
            Touching.Clear();
            foreach (Finger f in All)
            {
                f.DeltaPosition = f.Position - f.PreviousPosition;
                if (f.IsDown)
                {
                    Touching.Add(f);
                }
            }
        }

        void Apply(int index, Vector2 pos, bool held)
        {
            Finger f = All.Find(x => x.Index == index);
            if (f == null)
            {
                f = new Finger { Index = index, Position = pos, PreviousPosition = pos };
                All.Add(f);
            }
            if (held && !f.WasDown)
            {
                f.StartPosition = pos;
                f.PreviousPosition = pos;
                f.StarTime = Time.time;
            }
            f.Position = pos;
            f.IsDown = held;
        }

        // The only finger touching, when it went down this frame; otherwise null.
        public Finger SingleNewFinger()
        {
            return Touching.Count == 1 && Touching[0].Down ? Touching[0] : null;
        }
    }
}
