// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
namespace UnityEngine
{
    /// <summary>The current quality settings, kept as set.</summary>
    public sealed class QualitySettings : Object
    {
        public static int vSyncCount { get; set; } = 1;

        public static float shadowDistance { get; set; } = 150f;
    }
}
