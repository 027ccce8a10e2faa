// Stand-in for the Unity engine UI (UnityEngine.UI), written for this game's calls.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>An on/off switch; raises onValueChanged when isOn changes.</summary>
    public class Toggle : Selectable
    {
        [System.Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private bool m_IsOn;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value)
                {
                    return;
                }
                m_IsOn = value;
                onValueChanged.Invoke(m_IsOn);
            }
        }
    }
}
