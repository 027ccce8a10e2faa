// Stand-in for the Unity engine UI (UnityEngine), written for this game's calls.
namespace UnityEngine
{
    /// <summary>Lets a component veto UI hits at a screen point.</summary>
    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }
}
