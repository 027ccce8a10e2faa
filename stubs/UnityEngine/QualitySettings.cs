// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
namespace UnityEngine
{
    /// <summary>Quality levels by name and the current level's settings, kept as set.</summary>
    public sealed class QualitySettings : Object
    {
        private static int level = 5;

        public static string[] names { get; set; } = new string[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };

        public static int GetQualityLevel()
        {
            return level;
        }

        public static void SetQualityLevel(int index)
        {
            SetQualityLevel(index, true);
        }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            if (index < 0)
            {
                index = 0;
            }
            if (index >= names.Length)
            {
                index = names.Length - 1;
            }
            level = index;
        }

        public static int vSyncCount { get; set; } = 1;

        public static float shadowDistance { get; set; } = 150f;

        public static int antiAliasing { get; set; }
    }
}
