// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
using System.Collections.Generic;

namespace UnityEngine
{
    // Keys and mouse buttons are fed by the host or a test through SetKey and SetMouseButton; they are taken over
    // at the start of each frame, so GetKeyDown/GetKeyUp answer true for exactly the frame after the change.
    public static class Input
    {
        static readonly HashSet<KeyCode> fedKeys = new HashSet<KeyCode>();
        static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static HashSet<KeyCode> lastKeys = new HashSet<KeyCode>();

        // ---- feed (not Unity API) ----

        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed)
            {
                fedKeys.Add(key);
            }
            else
            {
                fedKeys.Remove(key);
            }
        }

        public static void SetMouseButton(int button, bool pressed)
        {
            SetKey(KeyCode.Mouse0 + button, pressed);
        }

        public static Vector3 mousePosition { get; set; }

        internal static void BeginFrame()
        {
            lastKeys = keys;
            keys = new HashSet<KeyCode>(fedKeys);
        }

        internal static void ResetState()
        {
            fedKeys.Clear();
            keys = new HashSet<KeyCode>();
            lastKeys = new HashSet<KeyCode>();
            mousePosition = default(Vector3);
        }

        // ---- Unity API ----

        public static bool GetKey(KeyCode key)
        {
            return keys.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keys.Contains(key) && !lastKeys.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return !keys.Contains(key) && lastKeys.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return GetKey(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return GetKeyDown(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return GetKeyUp(KeyCode.Mouse0 + button);
        }

        /// <summary>Only keys are fed here: every axis rests at 0.</summary>
        public static float GetAxis(string axisName)
        {
            return 0f;
        }

        public static float GetAxisRaw(string axisName)
        {
            return GetAxis(axisName);
        }
    }
}
