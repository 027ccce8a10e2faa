// Stand-in for the Unity engine UI (UnityEngine.UI), written for this game's calls.
namespace UnityEngine.UI
{
    /// <summary>A UI element showing a texture as it is.</summary>
    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }

        public override Texture mainTexture
        {
            get { return texture; }
        }
    }
}
