// Stand-in for the Unity engine UI events (UnityEngine.EventSystems), written for this game's calls.
namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
    }
}
