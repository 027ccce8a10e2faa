// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
namespace UnityEngine
{
    public enum Space
    {
        World = 0,
        Self = 1
    }
}
