// Stand-in for the Unity engine's screen (UnityEngine.Screen): the window mode and a resolution request, which the
// fixed 1280x720 window of Screen.cs takes as its mode only (nothing is drawn).
namespace UnityEngine
{
    public static partial class Screen
    {
        public static bool fullScreen { get; set; }

        public static void SetResolution(int width, int height, bool fullscreen) { fullScreen = fullscreen; }
    }
}
