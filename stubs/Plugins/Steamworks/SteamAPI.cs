// Stand-in for Steamworks.NET: the Steam API calls the callers make. A running client with one made-up user: its
// id, an auth session ticket and the app id are made up (the game server's stand-in does not check them); the
// other calls answer false or an empty string (no images, no language, no stats request).
using System;

namespace Steamworks
{
    public static partial class SteamUser
    {
        /// <summary>
        /// The made-up user's id.
        /// </summary>
        public static CSteamID GetSteamID()
        {
            return new CSteamID(76500000000000001UL);
        }

        /// <summary>
        /// A made-up ticket of eight bytes (01 02 … 08) written into pTicket; pcbTicket is its length.
        /// </summary>
        public static HAuthTicket GetAuthSessionTicket(byte[] pTicket, int cbMaxTicket, out uint pcbTicket)
        {
            byte[] ticket = { 1, 2, 3, 4, 5, 6, 7, 8 };
            ticket.CopyTo(pTicket, 0);
            pcbTicket = (uint)ticket.Length;
            return new HAuthTicket { m_HAuthTicket = 1 };
        }
    }

    public static partial class SteamUtils
    {
        /// <summary>
        /// A made-up app id.
        /// </summary>
        public static AppId_t GetAppID()
        {
            return new AppId_t { m_AppId = 100000 };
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
