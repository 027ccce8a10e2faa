// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
namespace UnityEngine
{
    /// <summary>An offscreen target. It holds the colours a camera with nothing to draw leaves in it
    /// (its clear colour after Camera.Render); ReadPixels reads them from RenderTexture.active.</summary>
    public class RenderTexture : Texture
    {
        internal Color[] pixels;

        public RenderTexture(int width, int height, int depth)
        {
            texWidth = width;
            texHeight = height;
            this.depth = depth;
            name = string.Empty;
        }

        public static RenderTexture active { get; set; }

        public int depth { get; set; }

        public bool Create()
        {
            if (pixels == null)
            {
                pixels = new Color[texWidth * texHeight];
            }
            return true;
        }

        public void Release()
        {
            pixels = null;
        }

        internal void Fill(Color color)
        {
            Create();
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = color;
            }
        }

        internal Color Read(int x, int y)
        {
            if (pixels == null || x < 0 || y < 0 || x >= texWidth || y >= texHeight)
            {
                return new Color(0f, 0f, 0f, 0f);
            }
            return pixels[y * texWidth + x];
        }
    }
}
