// Stand-in for the Unity engine UI (UnityEngine.UI), written for this game's calls.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Base of the UI controls: keeps whether it is interactable and can become the selected object.</summary>
    public class Selectable : UIBehaviour
    {
        private bool m_Interactable = true;

        /// <summary>Whether the control takes input; turning it off drops it from the selection.</summary>
        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                m_Interactable = value;
                EventSystem system = EventSystem.current;
                if (!value && system != null && system.currentSelectedGameObject == gameObject)
                {
                    system.SetSelectedGameObject(null);
                }
            }
        }

        /// <summary>Makes this control the current event system's selected object.</summary>
        public virtual void Select()
        {
            EventSystem system = EventSystem.current;
            if (system == null || system.alreadySelecting)
            {
                return;
            }
            system.SetSelectedGameObject(gameObject);
        }
    }
}
