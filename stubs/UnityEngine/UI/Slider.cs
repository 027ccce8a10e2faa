// Stand-in for the Unity engine UI (UnityEngine.UI), written for this game's calls.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>
    /// A value between minValue and maxValue (whole numbers when wholeNumbers is set); raises onValueChanged
    /// whenever the kept value changes, also when a new limit moves it.
    /// </summary>
    public class Slider : Selectable
    {
        [System.Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float m_MinValue;
        private float m_MaxValue = 1f;
        private bool m_WholeNumbers;
        private float m_Value;

        public SliderEvent onValueChanged = new SliderEvent();

        public float minValue
        {
            get { return m_MinValue; }
            set
            {
                m_MinValue = value;
                Set(m_Value);
            }
        }

        public float maxValue
        {
            get { return m_MaxValue; }
            set
            {
                m_MaxValue = value;
                Set(m_Value);
            }
        }

        public bool wholeNumbers
        {
            get { return m_WholeNumbers; }
            set
            {
                m_WholeNumbers = value;
                Set(m_Value);
            }
        }

        public virtual float value
        {
            get { return m_Value; }
            set { Set(value); }
        }

        private void Set(float input)
        {
            float next = input;
            if (next < m_MinValue)
            {
                next = m_MinValue;
            }
            else if (next > m_MaxValue)
            {
                next = m_MaxValue;
            }
            if (m_WholeNumbers)
            {
                next = Mathf.Round(next);
            }
            if (next == m_Value)
            {
                return;
            }
            m_Value = next;
            onValueChanged.Invoke(next);
        }
    }
}
