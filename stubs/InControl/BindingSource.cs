// Stand-in for InControl (InControl), written for this game's calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace InControl
{
    /// <summary>One input an action is bound to: a key combination, a mouse control or a pad control.</summary>
    public abstract class BindingSource
    {
        public abstract BindingSourceType BindingSourceType { get; }

        /// <summary>The binding's current value (0 when not pressed) read from the engine's input or the device.</summary>
        internal abstract float GetValue(InputDevice device);

        internal abstract bool SameAs(BindingSource other);
    }

    /// <summary>Up to a few keys that must all be held.</summary>
    public struct KeyCombo
    {
        private readonly Key[] keys;

        public KeyCombo(params Key[] keys)
        {
            // Any number of keys is accepted and copied; InControl's own KeyCombo holds at most
            // eight keys and throws when given more.
            this.keys = keys == null ? new Key[0] : (Key[])keys.Clone();
        }

        public int IncludeCount
        {
            get { return keys == null ? 0 : keys.Length; }
        }

        public Key Get(int index)
        {
            if (index < 0 || index >= IncludeCount)
            {
                throw new IndexOutOfRangeException("Index " + index + " is out of the range 0.." + IncludeCount);
            }
            return keys[index];
        }

        public bool IsPressed
        {
            get
            {
                if (IncludeCount == 0)
                {
                    return false;
                }
                foreach (Key k in keys)
                {
                    if (!KeyMap.IsHeld(k))
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public override string ToString()
        {
            return keys == null ? string.Empty : string.Join(" + ", keys);
        }

        internal bool SameKeys(KeyCombo other)
        {
            if (IncludeCount != other.IncludeCount)
            {
                return false;
            }
            for (int i = 0; i < IncludeCount; i++)
            {
                if (keys[i] != other.keys[i])
                {
                    return false;
                }
            }
            return true;
        }
    }

    public class KeyBindingSource : BindingSource
    {
        public KeyBindingSource(params Key[] keys)
        {
            Control = new KeyCombo(keys);
        }

        public KeyCombo Control { get; private set; }

        public override BindingSourceType BindingSourceType
        {
            get { return BindingSourceType.KeyBindingSource; }
        }

        internal override float GetValue(InputDevice device)
        {
            return Control.IsPressed ? 1f : 0f;
        }

        internal override bool SameAs(BindingSource other)
        {
            KeyBindingSource k = other as KeyBindingSource;
            return k != null && k.Control.SameKeys(Control);
        }
    }

    public class MouseBindingSource : BindingSource
    {
        public MouseBindingSource(Mouse mouseControl)
        {
            Control = mouseControl;
        }

        public Mouse Control { get; private set; }

        public override BindingSourceType BindingSourceType
        {
            get { return BindingSourceType.MouseBindingSource; }
        }

        /// <summary>Buttons give 0 or 1; movement directions give the size of the mouse axis that way.</summary>
        internal override float GetValue(InputDevice device)
        {
            switch (Control)
            {
                case Mouse.LeftButton: return Input.GetMouseButton(0) ? 1f : 0f;
                case Mouse.RightButton: return Input.GetMouseButton(1) ? 1f : 0f;
                case Mouse.MiddleButton: return Input.GetMouseButton(2) ? 1f : 0f;
                case Mouse.Button4: return Input.GetMouseButton(3) ? 1f : 0f;
                case Mouse.Button5: return Input.GetMouseButton(4) ? 1f : 0f;
                case Mouse.Button6: return Input.GetMouseButton(5) ? 1f : 0f;
                case Mouse.Button7: return Input.GetMouseButton(6) ? 1f : 0f;
                // Movement and scroll give the raw axis value unscaled; InControl's
                // MouseBindingSource multiplies these axes by its ScaleX, ScaleY and ScaleZ
                // settings.
                case Mouse.NegativeX: return Math.Max(0f, -Input.GetAxisRaw("Mouse X"));
                case Mouse.PositiveX: return Math.Max(0f, Input.GetAxisRaw("Mouse X"));
                case Mouse.NegativeY: return Math.Max(0f, -Input.GetAxisRaw("Mouse Y"));
                case Mouse.PositiveY: return Math.Max(0f, Input.GetAxisRaw("Mouse Y"));
                case Mouse.NegativeScrollWheel: return Math.Max(0f, -Input.GetAxisRaw("Mouse ScrollWheel"));
                case Mouse.PositiveScrollWheel: return Math.Max(0f, Input.GetAxisRaw("Mouse ScrollWheel"));
                default: return 0f;
            }
        }

        internal override bool SameAs(BindingSource other)
        {
            MouseBindingSource m = other as MouseBindingSource;
            return m != null && m.Control == Control;
        }
    }

    public class DeviceBindingSource : BindingSource
    {
        public DeviceBindingSource(InputControlType control)
        {
            Control = control;
        }

        public InputControlType Control { get; private set; }

        public override BindingSourceType BindingSourceType
        {
            get { return BindingSourceType.DeviceBindingSource; }
        }

        internal override float GetValue(InputDevice device)
        {
            return device == null ? 0f : device.GetControl(Control).Value;
        }

        internal override bool SameAs(BindingSource other)
        {
            DeviceBindingSource d = other as DeviceBindingSource;
            return d != null && d.Control == Control;
        }
    }

    /// <summary>Reads InControl keys from the engine's keyboard (Key to UnityEngine.KeyCode).</summary>
    internal static class KeyMap
    {
        private static Dictionary<Key, KeyCode[]> map;

        public static bool IsHeld(Key key)
        {
            KeyCode[] codes;
            if (!Map.TryGetValue(key, out codes))
            {
                return false;
            }
            foreach (KeyCode code in codes)
            {
                if (Input.GetKey(code))
                {
                    return true;
                }
            }
            return false;
        }

        public static bool AnyHeld()
        {
            foreach (Key key in Map.Keys)
            {
                if (IsHeld(key))
                {
                    return true;
                }
            }
            return false;
        }

        private static Dictionary<Key, KeyCode[]> Map
        {
            get
            {
                if (map == null)
                {
                    map = Build();
                }
                return map;
            }
        }

        private static Dictionary<Key, KeyCode[]> Build()
        {
            Dictionary<Key, KeyCode[]> m = new Dictionary<Key, KeyCode[]>();
            foreach (Key key in Enum.GetValues(typeof(Key)))
            {
                if (key == Key.None)
                {
                    continue;
                }
                string name = key.ToString();
                string[] names;
                switch (key)
                {
                    case Key.Shift: names = new[] { "LeftShift", "RightShift" }; break;
                    case Key.Alt: names = new[] { "LeftAlt", "RightAlt" }; break;
                    case Key.Control: names = new[] { "LeftControl", "RightControl" }; break;
                    case Key.Command: names = new[] { "LeftCommand", "RightCommand" }; break;
                    case Key.PadDivide: names = new[] { "KeypadDivide" }; break;
                    case Key.PadMultiply: names = new[] { "KeypadMultiply" }; break;
                    case Key.PadMinus: names = new[] { "KeypadMinus" }; break;
                    case Key.PadPlus: names = new[] { "KeypadPlus" }; break;
                    case Key.PadEnter: names = new[] { "KeypadEnter" }; break;
                    case Key.PadPeriod: names = new[] { "KeypadPeriod" }; break;
                    default:
                        if (name.StartsWith("Key", StringComparison.Ordinal) && name.Length == 4)
                        {
                            names = new[] { "Alpha" + name.Substring(3) };
                        }
                        else if (name.StartsWith("Pad", StringComparison.Ordinal) && name.Length == 4)
                        {
                            names = new[] { "Keypad" + name.Substring(3) };
                        }
                        else
                        {
                            names = new[] { name };
                        }
                        break;
                }
                List<KeyCode> codes = new List<KeyCode>();
                foreach (string n in names)
                {
                    KeyCode code;
                    if (Enum.TryParse(n, out code))
                    {
                        codes.Add(code);
                    }
                }
                m[key] = codes.ToArray();
            }
            return m;
        }
    }
}
