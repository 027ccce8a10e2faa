// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
using UnityEngine.Rendering;

namespace UnityEngine
{
    /// <summary>The scene's lighting and fog settings, kept as set.</summary>
    public sealed class RenderSettings : Object
    {
        public static AmbientMode ambientMode { get; set; } = AmbientMode.Skybox;

        public static Color ambientLight { get; set; } = new Color(0.212f, 0.227f, 0.259f, 1f);

        public static float ambientIntensity { get; set; } = 1f;

        public static DefaultReflectionMode defaultReflectionMode { get; set; } = DefaultReflectionMode.Skybox;

        public static float reflectionIntensity { get; set; } = 1f;

        public static int reflectionBounces { get; set; } = 1;

        public static Material skybox { get; set; }
    }
}
