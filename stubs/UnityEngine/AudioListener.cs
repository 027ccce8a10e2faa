// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
namespace UnityEngine
{
    /// <summary>The ear of the scene: the global volume and pause are kept; nothing is heard.</summary>
    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;

        public static bool pause { get; set; }
    }
}
