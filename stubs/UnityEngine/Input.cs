// Stand-in for the Unity engine's input (UnityEngine.Input and KeyCode): no device; the host's hand holds keys.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Tab = 9, Return = 13, Escape = 27, Space = 32, A = 97, C = 99, D = 100, T = 116, KeypadEnter = 271,
        F1 = 282, F2 = 283, F3 = 284, Mouse0 = 323, Mouse1 = 324
    }

    /// <summary>
    /// No keyboard or mouse here. A key is down only when the host holds it with HoldKey (a stand-in API, not
    /// Unity's): GetKeyDown answers true in the next frame, GetKeyUp in the frame after. Mouse buttons
    /// are the keys KeyCode.Mouse0.. (Mouse0 + button); the host's pointer holds one over frames with HoldMouse.
    /// </summary>
    public static partial class Input
    {
        static readonly HashSet<KeyCode> s_Requested = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_MouseHeld = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_Up = new HashSet<KeyCode>();

        static Input()
        {
            Engine.BeforeUpdate += OnFrame;
            Engine.ResetHooks += () =>
            {
                lock (s_Requested) { s_Requested.Clear(); s_MouseHeld.Clear(); }
                s_Held = new HashSet<KeyCode>(); s_Down = new HashSet<KeyCode>(); s_Up = new HashSet<KeyCode>();
                mousePosition = Vector3.zero;
            };
        }

        /// <summary>Stand-in API for the host: holds a key for the next frame.</summary>
        public static void HoldKey(KeyCode key) { lock (s_Requested) s_Requested.Add(key); }

        /// <summary>Stand-in API for the host's pointer: holds a mouse button from the next frame on, until released.</summary>
        public static void HoldMouse(int button, bool held)
        {
            lock (s_Requested) { if (held) s_MouseHeld.Add(KeyCode.Mouse0 + button); else s_MouseHeld.Remove(KeyCode.Mouse0 + button); }
        }

        /// <summary>Stand-in API for the host: a key by its KeyCode name (any case); None when unknown.</summary>
        public static KeyCode ParseKey(string name)
        {
            return Enum.TryParse(name, true, out KeyCode key) && Enum.IsDefined(typeof(KeyCode), key) ? key : KeyCode.None;
        }

        static void OnFrame()
        {
            HashSet<KeyCode> now;
            lock (s_Requested) { now = new HashSet<KeyCode>(s_Requested); now.UnionWith(s_MouseHeld); s_Requested.Clear(); }
            var down = new HashSet<KeyCode>(now); down.ExceptWith(s_Held);
            var up = new HashSet<KeyCode>(s_Held); up.ExceptWith(now);
            s_Held = now; s_Down = down; s_Up = up;
        }

        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }
        public static bool GetMouseButton(int button) { return s_Held.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
        public static bool anyKey { get { return s_Held.Count > 0; } }

        /// <summary>The pointer's screen position; the host may set it (the setter is stand-in API).</summary>
        public static Vector3 mousePosition { get; set; }
    }
}
