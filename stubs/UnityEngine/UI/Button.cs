// Stand-in for the Unity engine UI (UnityEngine.UI), written for this game's calls.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>A push button; a click is onClick.Invoke().</summary>
    public class Button : Selectable
    {
        [System.Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }
}
