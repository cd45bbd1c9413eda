// Part of the stand-in for the Unity engine: Input, fed by the host (EngineHost.SetMouse/MouseButton/Key).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        internal static Vector3 s_mousePosition;
        internal static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> s_up = new HashSet<KeyCode>();
        internal static readonly List<KeyValuePair<KeyCode, bool>> s_pending = new List<KeyValuePair<KeyCode, bool>>();

        internal static string s_inputString = "";

        public static Vector3 mousePosition { get { return s_mousePosition; } }

        // the characters typed this frame (from the keys the host pressed)
        public static string inputString { get { return s_inputString; } }

        public static bool GetMouseButton(int button) { return s_held.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return s_down.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return s_up.Contains(KeyCode.Mouse0 + button); }

        public static bool GetKey(KeyCode key) { return s_held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_up.Contains(key); }

        public static bool anyKeyDown { get { return s_down.Count > 0; } }

        // no touch screen here
        public static int touchCount { get { return 0; } }
        public static Touch[] touches { get { return new Touch[0]; } }
        public static Touch GetTouch(int index) { throw new System.ArgumentException("Index out of bounds."); }

        // at the start of a frame: the presses and releases the host made since the last frame become this frame's edges
        internal static void BeginFrame()
        {
            s_down.Clear();
            s_up.Clear();
            s_inputString = "";
            foreach (KeyValuePair<KeyCode, bool> e in s_pending)
            {
                if (e.Value) { if (s_held.Add(e.Key)) { s_down.Add(e.Key); s_inputString += CharOf(e.Key); } }
                else if (s_held.Remove(e.Key)) s_up.Add(e.Key);
            }
            s_pending.Clear();
        }

        static string CharOf(KeyCode k)
        {
            bool shift = s_held.Contains(KeyCode.LeftShift) || s_held.Contains(KeyCode.RightShift);
            // Shift affects only the letters here, and keys not listed give no character. In
            // Unity, inputString comes from the operating system's text input under the active
            // keyboard layout, so shifted digits and other keys also produce characters.
            if (k >= KeyCode.A && k <= KeyCode.Z) return ((char)((shift ? 'A' : 'a') + (k - KeyCode.A))).ToString();
            if (k >= KeyCode.Alpha0 && k <= KeyCode.Alpha9) return ((char)('0' + (k - KeyCode.Alpha0))).ToString();
            if (k == KeyCode.Space) return " ";
            if (k == KeyCode.Backspace) return "\b";
            if (k == KeyCode.Return) return "\n";
            return "";
        }

        internal static void Reset()
        {
            s_inputString = "";
            s_mousePosition = Vector3.zero;
            s_held.Clear(); s_down.Clear(); s_up.Clear(); s_pending.Clear();
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>
    /// Only a subset of Unity's KeyCode members is declared here; the ones listed carry the same
    /// numeric values as in Unity.
    /// </summary>
    public enum KeyCode
    {
        None = 0,
        Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2,
    }
}
