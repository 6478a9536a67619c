// Stand-in for UnityEngine.Input and KeyCode: no device; EngineHost.Press(name) makes that button or key report
// down/held during the next frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2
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
        public static bool GetKeyDown(KeyCode key) { return Now(key.ToString()); }
        public static bool GetKey(KeyCode key) { return Now(key.ToString()); }
        public static bool GetKeyDown(string name) { return Now(name); }
        public static bool GetKey(string name) { return Now(name); }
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
