// Part of the stand-in for the Unity engine: Screen (window size and mode, set by the game or the host).
namespace UnityEngine
{
    public static class Screen
    {
        internal static int s_width = 1280, s_height = 720;
        internal static bool s_fullScreen;
        internal static bool s_showCursor = true;
        internal static Resolution s_current = new Resolution { width = 1920, height = 1080 };

        public static int width { get { return s_width; } }
        public static int height { get { return s_height; } }
        public static bool fullScreen { get { return s_fullScreen; } set { s_fullScreen = value; } }
        public static bool showCursor { get { return s_showCursor; } set { s_showCursor = value; } }

        // the desktop's mode
        public static Resolution currentResolution { get { return s_current; } }

        public static Resolution[] resolutions
        {
            get
            {
                // A fixed list of three modes, unlike Unity, which lists the modes the monitor
                // supports.
                return new Resolution[] {
                    new Resolution { width = 1024, height = 768 },
                    new Resolution { width = 1280, height = 720 },
                    new Resolution { width = 1920, height = 1080 } };
            }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // The new size applies at once; Unity switches only when the current frame has ended.
            s_width = width;
            s_height = height;
            s_fullScreen = fullscreen;
        }

        internal static void Reset()
        {
            s_width = 1280; s_height = 720;
            s_fullScreen = false;
            s_showCursor = true;
            s_current = new Resolution { width = 1920, height = 1080 };
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }
}
