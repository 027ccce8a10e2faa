// Stand-in for the Unity engine UI (UnityEngine.UI), written for this game's calls.
namespace UnityEngine.UI
{
    /// <summary>A text entry box: keeps its text and caret; focused while it is the selected object.</summary>
    public class InputField : Selectable
    {
        private string m_Text = string.Empty;

        public string text
        {
            get { return m_Text; }
            set
            {
                m_Text = value ?? string.Empty;
                caretPosition = Mathf.Min(caretPosition, m_Text.Length);
            }
        }

        public int caretPosition { get; set; }

        /// <summary>True while this field is the current event system's selected object and interactable.</summary>
        public bool isFocused
        {
            get
            {
                EventSystems.EventSystem system = EventSystems.EventSystem.current;
                return interactable && system != null && system.currentSelectedGameObject == gameObject;
            }
        }

        /// <summary>Puts the caret after the last character.</summary>
        public void MoveTextEnd(bool shift)
        {
            caretPosition = m_Text.Length;
        }
    }
}
