// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }

        public int height { get; set; }

        public override string ToString()
        {
            return width + " x " + height;
        }
    }

    // A desktop screen that keeps the resolution set on it.
    public static class Screen
    {
        static int screenWidth = 1920;
        static int screenHeight = 1080;

        internal static void ResetState()
        {
            screenWidth = 1920;
            screenHeight = 1080;
            fullScreen = true;
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
        }

        public static int width
        {
            get { return screenWidth; }
        }

        public static int height
        {
            get { return screenHeight; }
        }

        public static bool fullScreen { get; set; } = true;

        public static Resolution[] resolutions
        {
            get
            {
                // A fixed list of four modes, whatever the machine; Unity lists the display's
                // supported modes.
                int[,] sizes = { { 1280, 720 }, { 1366, 768 }, { 1600, 900 }, { 1920, 1080 } };
                Resolution[] list = new Resolution[sizes.GetLength(0)];
                for (int i = 0; i < list.Length; i++)
                {
                    list[i] = new Resolution { width = sizes[i, 0], height = sizes[i, 1] };
                }
                return list;
            }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // The new size shows at once; Unity applies a resolution change after the current
            // frame ends.
            screenWidth = width;
            screenHeight = height;
            fullScreen = fullscreen;
        }

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            // The refresh rate is ignored here.
            SetResolution(width, height, fullscreen);
        }
    }

    public enum CursorLockMode
    {
        None = 0,
        Locked = 1,
        Confined = 2
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;

        public static CursorLockMode lockState { get; set; }
    }
}
