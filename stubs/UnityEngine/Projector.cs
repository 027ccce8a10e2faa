// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
namespace UnityEngine
{
    /// <summary>Projects a material onto what lies in front of it; the settings are kept, nothing is drawn.
    /// Unlike a renderer, `material` is the projector's one material (no per-projector copy).</summary>
    public sealed class Projector : Behaviour
    {
        public Material material { get; set; }

        public float aspectRatio { get; set; } = 1f;

        public float orthographicSize { get; set; } = 10f;
    }
}
