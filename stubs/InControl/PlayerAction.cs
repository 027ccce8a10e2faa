// Stand-in for InControl (InControl), written for this game's calls.
using System.Collections.Generic;

namespace InControl
{
    /// <summary>
    /// A named action bound to keys, mouse controls and pad controls. Once per input tick (once a
    /// frame) it takes the strongest value among its bindings; WasPressed/WasReleased hold for the
    /// tick in which the action went pressed/released.
    /// </summary>
    public class PlayerAction
    {
        private readonly List<BindingSource> defaultBindings = new List<BindingSource>();
        private readonly List<BindingSource> bindings = new List<BindingSource>();
        private float value;
        private float lastValue;
        private BindingSourceType lastInputType = BindingSourceType.None;

        public PlayerAction(string name, PlayerActionSet owner)
        {
            Name = name;
            Owner = owner;
            if (owner != null)
            {
                owner.AddPlayerAction(this);
            }
        }

        public string Name { get; private set; }
        public PlayerActionSet Owner { get; private set; }

        public void AddDefaultBinding(params Key[] keys)
        {
            AddDefaultBinding(new KeyBindingSource(keys));
        }

        public void AddDefaultBinding(Mouse control)
        {
            AddDefaultBinding(new MouseBindingSource(control));
        }

        public void AddDefaultBinding(InputControlType control)
        {
            AddDefaultBinding(new DeviceBindingSource(control));
        }

        /// <summary>Adds the binding as a default and as a current binding, unless it is already there.</summary>
        public void AddDefaultBinding(BindingSource binding)
        {
            if (binding == null || Contains(defaultBindings, binding))
            {
                return;
            }
            defaultBindings.Add(binding);
            if (!Contains(bindings, binding))
            {
                bindings.Add(binding);
            }
        }

        private static bool Contains(List<BindingSource> list, BindingSource binding)
        {
            foreach (BindingSource b in list)
            {
                if (b.SameAs(binding))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>The first current binding of that kind, or null.</summary>
        public BindingSource GetFirstBindingOfType(BindingSourceType bindingSourceType)
        {
            foreach (BindingSource b in bindings)
            {
                if (b.BindingSourceType == bindingSourceType)
                {
                    return b;
                }
            }
            return null;
        }

        public float Value
        {
            get
            {
                InputManager.UpdateIfNeeded();
                return value;
            }
        }

        public bool IsPressed
        {
            get { return Value != 0f; }
        }

        public bool WasPressed
        {
            get { return Value != 0f && lastValue == 0f; }
        }

        public bool WasReleased
        {
            get { return Value == 0f && lastValue != 0f; }
        }

        /// <summary>The kind of binding that last gave this action its value.</summary>
        public BindingSourceType LastInputType
        {
            get
            {
                InputManager.UpdateIfNeeded();
                return lastInputType;
            }
        }

        /// <summary>Reads every binding (pad bindings from the given device); true when the value changed to non-zero.</summary>
        internal bool Update(InputDevice device)
        {
            lastValue = value;
            float best = 0f;
            BindingSourceType bestType = BindingSourceType.None;
            foreach (BindingSource b in bindings)
            {
                float v = b.GetValue(device);
                if (System.Math.Abs(v) > System.Math.Abs(best))
                {
                    best = v;
                    bestType = b.BindingSourceType;
                }
            }
            value = best;
            if (value != 0f)
            {
                lastInputType = bestType;
            }
            return value != 0f && value != lastValue;
        }

        public static implicit operator bool(PlayerAction action)
        {
            return action != null && action.IsPressed;
        }
    }
}
