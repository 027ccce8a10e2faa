// Stand-in for the Unity engine UI events (UnityEngine.EventSystems), written for this game's calls.
namespace UnityEngine.EventSystems
{
    /// <summary>Data passed with a UI event.</summary>
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
            currentInputModuleSystem = eventSystem;
        }

        /// <summary>The event system that raised the event.</summary>
        public EventSystem currentInputModuleSystem { get; private set; }

        public GameObject selectedObject
        {
            get { return currentInputModuleSystem != null ? currentInputModuleSystem.currentSelectedGameObject : null; }
        }
    }
}
