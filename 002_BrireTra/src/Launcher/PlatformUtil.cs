using UnityEngine;

namespace Launcher
{
    /// <summary>
    /// The window helpers LauncherMain calls (the game sends them to "Main Camera" by SendMessage).
    /// </summary>
    public static class PlatformUtil
    {
        // width / height of the resolution last fixed; 0 until the game fixes one
        private static float s_FixedAspect = 0.0f;

        /// <summary>
        /// Flashing the taskbar button needs Windows itself (user32 FlashWindowEx on the player's
        /// window), so nothing is done here.
        /// </summary>
        public static void FlashWindowEx()
        {
        }

        /// <summary>
        /// Keeps a window at the aspect of the resolution last fixed: when the window was dragged to
        /// another shape, its width is set back to fit its height.
        /// </summary>
        public static void AutoFitMobileScreenResolution()
        {
            if (Screen.fullScreen || s_FixedAspect <= 0.0f)
            {
                return;
            }
            int width = Mathf.RoundToInt(Screen.height * s_FixedAspect);
            if (width != Screen.width)
            {
                Screen.SetResolution(width, Screen.height, false);
            }
        }

        /// <summary>
        /// vo is a Vector3: x width, y height, z 1 for a window, 0 for full screen.
        /// </summary>
        public static void FixScreenResolution(object vo)
        {
            Vector3 v = (Vector3)vo;
            int width = (int)v.x;
            int height = (int)v.y;
            s_FixedAspect = (float)width / height;
            Screen.SetResolution(width, height, v.z == 0);
        }
    }
}
