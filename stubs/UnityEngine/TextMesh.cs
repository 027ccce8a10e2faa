// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
namespace UnityEngine
{
    /// <summary>3D text: what is set is kept, nothing is drawn.</summary>
    public sealed class TextMesh : Component
    {
        public string text { get; set; } = string.Empty;

        public int fontSize { get; set; }
    }
}
