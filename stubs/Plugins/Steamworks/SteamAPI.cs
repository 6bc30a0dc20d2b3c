// Stand-in for Steamworks.NET: the Steam API calls the callers make. There is no Steam client here, so every
// call answers as Steam does when it is not running: false, an invalid id or handle, an empty string.
using System;

namespace Steamworks
{
    public static partial class SteamUser
    {
        public static CSteamID GetSteamID()
        {
            return CSteamID.Nil;
        }

        /// <summary>
        /// No ticket is issued: pTicket is left as it is and pcbTicket is 0.
        /// </summary>
        public static HAuthTicket GetAuthSessionTicket(byte[] pTicket, int cbMaxTicket, out uint pcbTicket)
        {
            pcbTicket = 0;
            return HAuthTicket.Invalid;
        }
    }

    public static partial class SteamUtils
    {
        public static AppId_t GetAppID()
        {
            return AppId_t.Invalid;
        }

        public static bool GetImageSize(int iImage, out uint pnWidth, out uint pnHeight)
        {
            pnWidth = 0;
            pnHeight = 0;
            return false;
        }

        public static bool GetImageRGBA(int iImage, byte[] pubDest, int nDestBufferSize)
        {
            return false;
        }

        public static string GetSteamUILanguage()
        {
            return string.Empty;
        }
    }

    public static partial class SteamApps
    {
        public static string GetCurrentGameLanguage()
        {
            return string.Empty;
        }
    }

    public static partial class SteamUserStats
    {
        /// <summary>
        /// The request is not sent, so no UserStatsReceived_t follows.
        /// </summary>
        public static bool RequestCurrentStats()
        {
            return false;
        }
    }
}
