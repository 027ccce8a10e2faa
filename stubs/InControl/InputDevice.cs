// Stand-in for InControl (InControl), written for this game's calls.
using System.Collections.Generic;

namespace InControl
{
    /// <summary>
    /// A plain pad: it has every control, whose values the host or a test sets, and it records
    /// the last vibration asked of it. InputDevice.Null stands for "no device".
    /// </summary>
    public class InputDevice
    {
        public static readonly InputDevice Null = new InputDevice("None", false, true);

        private readonly Dictionary<InputControlType, InputControl> controls = new Dictionary<InputControlType, InputControl>();
        private readonly bool isNull;

        public InputDevice(string name) : this(name, true, false)
        {
        }

        public InputDevice(string name, bool isKnown) : this(name, isKnown, false)
        {
        }

        private InputDevice(string name, bool isKnown, bool isNull)
        {
            Name = name;
            Meta = name;
            IsKnown = isKnown;
            this.isNull = isNull;
        }

        public string Name { get; protected set; }
        public string Meta { get; protected set; }

        /// <summary>True for a device with a known layout (a profile), false for an unknown one.</summary>
        public bool IsKnown { get; protected set; }

        /// <summary>The left and right motor intensities of the last Vibrate call.</summary>
        public float LeftMotorVibration { get; private set; }
        public float RightMotorVibration { get; private set; }

        public InputControl GetControl(InputControlType controlType)
        {
            if (isNull || controlType == InputControlType.None)
            {
                return InputControl.Null;
            }
            InputControl control;
            if (!controls.TryGetValue(controlType, out control))
            {
                control = new InputControl(controlType);
                controls[controlType] = control;
            }
            return control;
        }

        public void Vibrate(float intensity)
        {
            Vibrate(intensity, intensity);
        }

        public void Vibrate(float leftMotor, float rightMotor)
        {
            if (isNull)
            {
                return;
            }
            LeftMotorVibration = leftMotor;
            RightMotorVibration = rightMotor;
        }

        /// <summary>Commits every control's pending value; true when a control went pressed.</summary>
        internal bool Commit()
        {
            bool pressed = false;
            foreach (InputControl control in controls.Values)
            {
                if (control.Commit() && control.Value != 0f)
                {
                    pressed = true;
                }
            }
            return pressed;
        }
    }

    /// <summary>A device read through Unity's joystick input; here a plain device with a name.</summary>
    public class UnityInputDevice : InputDevice
    {
        public UnityInputDevice(string name) : base(name)
        {
        }

        public UnityInputDevice(string name, bool isKnown) : base(name, isKnown)
        {
        }
    }
}
