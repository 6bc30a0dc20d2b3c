// Stand-in for the Unity engine's screen (UnityEngine.Screen and Resolution): a fixed 1280x720 window, nothing drawn.
namespace UnityEngine
{
    public partial struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static partial class Screen
    {
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static int sleepTimeout { get; set; }
        public static bool fullScreen { get; set; }
        public static Resolution[] resolutions
        {
            get { return new[] { new Resolution { width = 1280, height = 720 }, new Resolution { width = 1920, height = 1080 } }; }
        }

        /// <summary>The window stays 1280x720: only the mode is kept.</summary>
        public static void SetResolution(int width, int height, bool fullscreen) { fullScreen = fullscreen; }
    }
}
