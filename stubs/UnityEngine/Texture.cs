// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
namespace UnityEngine
{
    /// <summary>Base of every texture: size and sampling settings as set.</summary>
    public class Texture : Object
    {
        protected int texWidth;
        protected int texHeight;

        public int width
        {
            get { return texWidth; }
        }

        public int height
        {
            get { return texHeight; }
        }

        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1,
        Mirror = 2,
        MirrorOnce = 3
    }

    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        RGB565 = 7,
        DXT1 = 10,
        DXT5 = 12,
        BGRA32 = 14
    }
}
