// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
namespace UnityEngine
{
    /// <summary>Realtime global illumination. Nothing is lit; requests are counted.</summary>
    public sealed class DynamicGI
    {
        /// <summary>How many environment updates were asked for (not Unity API).</summary>
        internal static int environmentUpdates;

        public static void UpdateEnvironment()
        {
            environmentUpdates++;
        }
    }
}
