// Stand-in for the Unity engine: Input (every value is set by the host between frames).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class Input
    {
        static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_KeysLastFrame = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_KeysUp = new HashSet<KeyCode>();
        static readonly bool[] s_Buttons = new bool[3];
        static readonly bool[] s_ButtonsLastFrame = new bool[3];
        static readonly bool[] s_ButtonsDown = new bool[3];
        static readonly bool[] s_ButtonsUp = new bool[3];
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        static Touch[] s_Touches = new Touch[0];
        static Touch[] s_PendingTouches;
        static string s_PendingText;

        public static Vector3 mousePosition { get; private set; }
        public static DeviceOrientation deviceOrientation { get; private set; }
        public static string inputString { get; private set; } = "";

        public static bool GetKey(KeyCode key) { return s_Keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_KeysDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_KeysUp.Contains(key); }
        public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }

        public static bool GetMouseButton(int button) { return button >= 0 && button < 3 && s_Buttons[button]; }
        public static bool GetMouseButtonDown(int button) { return button >= 0 && button < 3 && s_ButtonsDown[button]; }
        public static bool GetMouseButtonUp(int button) { return button >= 0 && button < 3 && s_ButtonsUp[button]; }

        public static float GetAxis(string axisName)
        {
            float v;
            // Only values the host set are returned, and any other name gives 0; Unity throws for
            // an axis not set up in its input settings and derives axes such as Horizontal from
            // keys with smoothing, which this stub never does.
            return s_Axes.TryGetValue(axisName, out v) ? v : 0f;
        }

        public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
        public static int touchCount { get { return s_Touches.Length; } }

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= s_Touches.Length)
            {
                throw new ArgumentException("Index out of bounds.");
            }
            return s_Touches[index];
        }

        // The engine's key names: "a", "1", "[1]" (keypad), "up", "escape", "left shift", "page down", ...
        static KeyCode KeyFromName(string name)
        {
            string n = (name ?? "").Trim().ToLowerInvariant();
            KeyCode key;
            if (n.Length == 1 && n[0] >= '0' && n[0] <= '9')
            {
                return KeyCode.Alpha0 + (n[0] - '0');
            }
            if (n.Length == 3 && n[0] == '[' && n[2] == ']' && n[1] >= '0' && n[1] <= '9')
            {
                return KeyCode.Keypad0 + (n[1] - '0');
            }
            switch (n)
            {
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "enter": return KeyCode.KeypadEnter;
            }
            n = n.Replace("ctrl", "control").Replace(" ", "");
            if (Enum.TryParse(n, true, out key) && Enum.IsDefined(typeof(KeyCode), key))
            {
                return key;
            }
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        internal static void HostSetKey(KeyCode key, bool held)
        {
            if (held)
            {
                s_Keys.Add(key);
            }
            else
            {
                s_Keys.Remove(key);
            }
        }

        internal static void HostSetMouseButton(int button, bool held) { s_Buttons[button] = held; }
        internal static void HostSetMousePosition(Vector3 pos) { mousePosition = pos; }
        internal static void HostSetAxis(string name, float value) { s_Axes[name] = value; }
        internal static void HostSetDeviceOrientation(DeviceOrientation o) { deviceOrientation = o; }
        internal static void HostSetKeyboardText(string text) { s_PendingText = text ?? ""; }
        internal static void HostSetTouches(Touch[] touches) { s_PendingTouches = (Touch[])(touches ?? new Touch[0]).Clone(); }

        // Start of a frame: edges against the previous frame, and this frame's touches.
        internal static void HostBeginFrame()
        {
            s_KeysDown.Clear();
            s_KeysUp.Clear();
            foreach (KeyCode k in s_Keys)
            {
                if (!s_KeysLastFrame.Contains(k))
                {
                    s_KeysDown.Add(k);
                }
            }
            foreach (KeyCode k in s_KeysLastFrame)
            {
                if (!s_Keys.Contains(k))
                {
                    s_KeysUp.Add(k);
                }
            }
            s_KeysLastFrame.Clear();
            s_KeysLastFrame.UnionWith(s_Keys);
            for (int i = 0; i < 3; i++)
            {
                s_ButtonsDown[i] = s_Buttons[i] && !s_ButtonsLastFrame[i];
                s_ButtonsUp[i] = !s_Buttons[i] && s_ButtonsLastFrame[i];
                s_ButtonsLastFrame[i] = s_Buttons[i];
            }
            inputString = s_PendingText ?? "";
            s_PendingText = null;
            s_Touches = s_PendingTouches != null ? NewTouches(s_PendingTouches) : HeldTouches();
            s_PendingTouches = null;
        }

        static Touch[] NewTouches(Touch[] given)
        {
            for (int i = 0; i < given.Length; i++)
            {
                foreach (Touch old in s_Touches)
                {
                    if (old.fingerId == given[i].fingerId && given[i].phase != TouchPhase.Began)
                    {
                        given[i].deltaPosition = given[i].position - old.position;
                        given[i].deltaTime = Time.deltaTime;
                    }
                }
            }
            return given;
        }

        // Touches the host did not renew: ended ones lift, the others hold still.
        static Touch[] HeldTouches()
        {
            List<Touch> held = new List<Touch>();
            foreach (Touch t in s_Touches)
            {
                if (t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
                {
                    Touch s = t;
                    s.phase = TouchPhase.Stationary;
                    s.deltaPosition = Vector2.zero;
                    held.Add(s);
                }
            }
            return held.ToArray();
        }

        internal static void HostReset()
        {
            s_Keys.Clear();
            s_KeysLastFrame.Clear();
            s_KeysDown.Clear();
            s_KeysUp.Clear();
            Array.Clear(s_Buttons, 0, 3);
            Array.Clear(s_ButtonsLastFrame, 0, 3);
            Array.Clear(s_ButtonsDown, 0, 3);
            Array.Clear(s_ButtonsUp, 0, 3);
            s_Axes.Clear();
            s_Touches = new Touch[0];
            s_PendingTouches = null;
            s_PendingText = null;
            inputString = "";
            mousePosition = Vector3.zero;
            deviceOrientation = DeviceOrientation.Unknown;
        }
    }
}
