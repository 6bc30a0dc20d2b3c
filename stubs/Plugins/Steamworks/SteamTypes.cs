// Stand-in for Steamworks.NET: the value types, enums and the callback attribute the callers name.
using System;

namespace Steamworks
{
    /// <summary>
    /// Marks a callback struct with its native callback number; the stand-in dispatches nothing, so the
    /// number is not kept.
    /// </summary>
    [AttributeUsage(AttributeTargets.Struct, AllowMultiple = false)]
    public partial class CallbackIdentityAttribute : Attribute
    {
        public CallbackIdentityAttribute(int callbackNum)
        {
        }
    }

    public enum EResult
    {
        k_EResultOK = 1,
        k_EResultInvalidParam = 8,
    }

    public enum EBroadcastUploadResult
    {
    }

    public enum ECheckFileSignature
    {
    }

    public partial struct CSteamID
    {
        private ulong m_SteamID;

        public CSteamID(ulong ulSteamID)
        {
            m_SteamID = ulSteamID;
        }

        public override string ToString()
        {
            return m_SteamID.ToString();
        }
    }

    public partial struct PublishedFileId_t
    {
    }

    public partial struct AppId_t
    {
        internal uint m_AppId;

        public override string ToString()
        {
            return m_AppId.ToString();
        }
    }

    /// <summary>
    /// A game id; for a Steam app it holds the app id in its low 24 bits.
    /// </summary>
    public partial struct CGameID
    {
        public ulong m_GameID;

        public CGameID(AppId_t nAppID)
        {
            m_GameID = (ulong)nAppID.m_AppId & 0xFFFFFFUL;
        }

        public static explicit operator ulong(CGameID that)
        {
            return that.m_GameID;
        }
    }

    public partial struct HAuthTicket
    {
        /// <summary>
        /// The ticket's handle; 0 is no ticket.
        /// </summary>
        internal uint m_HAuthTicket;
    }
}
