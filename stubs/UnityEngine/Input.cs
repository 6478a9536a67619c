// Stand-in for UnityEngine.Input and KeyCode: no device; EngineHost.Press(name) makes that button or key report
// down/held during the next frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Return, Escape, B, E, I, R, T, UpArrow, DownArrow, RightArrow, LeftArrow, End, F1
    }

    public static class Input
    {
        internal static HashSet<string> s_next = Set(), s_now = Set();
        static HashSet<string> Set() { return new HashSet<string>(StringComparer.OrdinalIgnoreCase); }
        internal static void NextFrame() { s_now = s_next; s_next = Set(); }
        internal static void Clear() { s_next = Set(); s_now = Set(); }
        static bool Now(string n) { return s_now.Contains(n); }

        public static bool GetButtonDown(string buttonName) { return Now(buttonName); }
        public static bool GetButton(string buttonName) { return Now(buttonName); }
        /// <summary>
        /// GetKeyDown and GetKey give the same answer here, unlike Unity, where GetKeyDown is true
        /// only in the frame the key went down.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) { return Now(key.ToString()); }
        public static bool GetKey(KeyCode key) { return Now(key.ToString()); }
        public static bool GetMouseButtonDown(int button) { return Now("Mouse" + button); }
        public static float GetAxisRaw(string axisName)
        {
            if (axisName == "Horizontal") return (Now("Dright") || Now("RightArrow") ? 1f : 0f) - (Now("Dleft") || Now("LeftArrow") ? 1f : 0f);
            if (axisName == "Vertical") return (Now("Dup") || Now("UpArrow") ? 1f : 0f) - (Now("Ddown") || Now("DownArrow") ? 1f : 0f);
            return 0f;
        }
        public static int touchCount { get { return 0; } }
    }
}
