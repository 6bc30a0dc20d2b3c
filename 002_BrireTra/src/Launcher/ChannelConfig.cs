using UnityEngine;
namespace Launcher
{
    /// <summary>
    /// CHANNEL_ID starts empty, so it must be set to "steam" before Channel.Init for the Steam
    /// adaptor to be created.
    /// </summary>
    public class ChannelConfig
    {
        // channel id
        public static string CHANNEL_ID = System.String.Empty;

        // game product name
        public static string PRODUCT_NAME = "五行师";

        // game company name
        public static string COMPANY_NAME ="示例工作室";

        // bundle package identification
        public static string BUNDLE_ID = System.String.Empty;

        // bundle package version
        public static string BUNDLE_VERSION = System.String.Empty;

        // the version of IncAssets
        public static int VERSION_ASSETS = 1200;
    }
}
