// Stand-in for the Unity engine's input (UnityEngine.Input and KeyCode): no device; the host's hand holds keys.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Delete = 127,
        Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260, Keypad5 = 261, Keypad6 = 262, Keypad7 = 263,
        Keypad8 = 264, Keypad9 = 265, KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269,
        KeypadPlus = 270, KeypadEnter = 271,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325, Mouse3 = 326, Mouse4 = 327, Mouse5 = 328, Mouse6 = 329
    }

    /// <summary>
    /// No keyboard or mouse here. A key is down only when the host holds it with HoldKey (a stand-in API, not
    /// Unity's): GetKeyDown and GetKey answer true in the next frame, GetKeyUp in the frame after. Mouse buttons
    /// are the keys KeyCode.Mouse0.. (Mouse0 + button).
    /// </summary>
    public static partial class Input
    {
        static readonly HashSet<KeyCode> s_Requested = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_Up = new HashSet<KeyCode>();

        static Input()
        {
            Engine.BeforeUpdate += OnFrame;
            Engine.ResetHooks += () =>
            {
                lock (s_Requested) s_Requested.Clear();
                s_Held = new HashSet<KeyCode>(); s_Down = new HashSet<KeyCode>(); s_Up = new HashSet<KeyCode>();
                mousePosition = Vector3.zero;
            };
        }

        /// <summary>Stand-in API for the host: holds a key for the next frame.</summary>
        public static void HoldKey(KeyCode key) { lock (s_Requested) s_Requested.Add(key); }

        /// <summary>Stand-in API for the host: a key by its KeyCode name (any case), or a digit; None when unknown.</summary>
        public static KeyCode ParseKey(string name)
        {
            if (string.IsNullOrEmpty(name)) return KeyCode.None;
            if (name.Length == 1 && char.IsDigit(name[0])) return KeyCode.Alpha0 + (name[0] - '0');
            if (name.Equals("enter", StringComparison.OrdinalIgnoreCase)) return KeyCode.Return;
            return Enum.TryParse(name, true, out KeyCode key) && Enum.IsDefined(typeof(KeyCode), key) ? key : KeyCode.None;
        }

        static void OnFrame()
        {
            HashSet<KeyCode> now;
            lock (s_Requested) { now = new HashSet<KeyCode>(s_Requested); s_Requested.Clear(); }
            var down = new HashSet<KeyCode>(now); down.ExceptWith(s_Held);
            var up = new HashSet<KeyCode>(s_Held); up.ExceptWith(now);
            s_Held = now; s_Down = down; s_Up = up;
        }

        public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
        public static bool anyKey { get { return s_Held.Count > 0; } }

        /// <summary>The pointer's screen position; the host may set it (the setter is stand-in API).</summary>
        public static Vector3 mousePosition { get; set; }
    }
}
