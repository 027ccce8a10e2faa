// Stand-in for InControl (InControl), written for this game's calls.
namespace InControl
{
    /// <summary>
    /// One control of a device. A host or test gives it a value with UpdateWithValue; the value
    /// becomes current at the next input tick (once per frame).
    /// </summary>
    public class InputControl
    {
        public static readonly InputControl Null = new InputControl(InputControlType.None, true);

        private readonly bool isNull;
        private float nextValue;
        private float value;
        private float lastValue;

        public InputControl(InputControlType target) : this(target, false)
        {
        }

        private InputControl(InputControlType target, bool isNull)
        {
            Target = target;
            this.isNull = isNull;
        }

        public InputControlType Target { get; private set; }

        public float Value
        {
            get
            {
                InputManager.UpdateIfNeeded();
                return value;
            }
        }

        /// <summary>Sets the control's raw value (0..1 for buttons and stick directions).</summary>
        public void UpdateWithValue(float newValue)
        {
            if (!isNull)
            {
                nextValue = newValue;
            }
        }

        /// <summary>Takes the pending value; true when it changed.</summary>
        internal bool Commit()
        {
            lastValue = value;
            value = nextValue;
            return value != lastValue;
        }
    }
}
