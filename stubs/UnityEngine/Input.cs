// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
using System.Collections.Generic;

namespace UnityEngine
{
    // Fed by the host or a test through the Set* methods; the values are taken over at the start of each frame,
    // so GetKeyDown/GetKeyUp answer true for exactly the frame after the change.
    public static class Input
    {
        static readonly HashSet<KeyCode> fedKeys = new HashSet<KeyCode>();
        static readonly HashSet<string> fedButtons = new HashSet<string>();
        static readonly Dictionary<string, float> fedAxes = new Dictionary<string, float>();
        static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static HashSet<KeyCode> lastKeys = new HashSet<KeyCode>();
        static HashSet<string> buttons = new HashSet<string>();
        static HashSet<string> lastButtons = new HashSet<string>();
        static Dictionary<string, float> axes = new Dictionary<string, float>();
        static string fedInputString = "";
        static string frameInputString = "";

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

        public static Vector3 mousePosition { get; set; }

        internal static void BeginFrame()
        {
            lastKeys = keys;
            keys = new HashSet<KeyCode>(fedKeys);
            lastButtons = buttons;
            buttons = new HashSet<string>(fedButtons);
            axes = new Dictionary<string, float>(fedAxes);
            frameInputString = fedInputString;
            fedInputString = "";
        }

        internal static void ResetState()
        {
            fedKeys.Clear();
            fedButtons.Clear();
            fedAxes.Clear();
            keys = new HashSet<KeyCode>();
            lastKeys = new HashSet<KeyCode>();
            buttons = new HashSet<string>();
            lastButtons = new HashSet<string>();
            axes = new Dictionary<string, float>();
            fedInputString = "";
            frameInputString = "";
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

        public static float GetAxis(string axisName)
        {
            float v;
            return axes.TryGetValue(axisName, out v) ? v : 0f;
        }

        public static float GetAxisRaw(string axisName)
        {
            return GetAxis(axisName);
        }
    }
}
