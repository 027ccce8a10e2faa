// Stand-in for the Unity engine UI events (UnityEngine.EventSystems), written for this game's calls.
namespace UnityEngine.EventSystems
{
    /// <summary>Data passed with a UI event.</summary>
    public class BaseEventData
    {
    }
}
