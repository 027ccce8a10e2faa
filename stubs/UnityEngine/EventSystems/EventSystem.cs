// Stand-in for the Unity engine UI events (UnityEngine.EventSystems), written for this game's calls.
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Keeps the selected UI object and the navigation switch. The last enabled event system is current.
    /// There is no pointer device, so no pointer is ever over a UI object.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        private static EventSystem s_Current;

        private GameObject m_CurrentSelected;

        public static EventSystem current
        {
            get { return s_Current; }
            set { s_Current = value; }
        }

        public bool sendNavigationEvents { get; set; } = true;

        public GameObject currentSelectedGameObject
        {
            get { return m_CurrentSelected; }
        }

        /// <summary>True while a selection change is being made.</summary>
        public bool alreadySelecting { get; private set; }

        public void SetSelectedGameObject(GameObject selected)
        {
            if (alreadySelecting)
            {
                return;
            }
            alreadySelecting = true;
            m_CurrentSelected = selected;
            alreadySelecting = false;
        }

        public bool IsPointerOverGameObject()
        {
            return false;
        }

        protected virtual void OnEnable()
        {
            s_Current = this;
        }

        protected virtual void OnDisable()
        {
            if (s_Current == this)
            {
                s_Current = null;
            }
        }
    }
}
