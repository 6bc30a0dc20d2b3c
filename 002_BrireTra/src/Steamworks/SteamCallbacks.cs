/*
 * Declares payload structs for Steam API callbacks. Each one has a k_iCallback constant, which it
 * passes to its CallbackIdentity attribute. Each uses a sequential layout with explicit packing,
 * so marshaling places the fields in declared order at the given alignment. The structs hold only
 * data and have no methods.
 */
using System.Runtime.InteropServices;

namespace Steamworks
{
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    [CallbackIdentity(k_iCallback)]
    public struct AddUGCDependencyResult_t
    {
        public const int k_iCallback = 3412;
        public EResult m_eResult;
        public PublishedFileId_t m_nPublishedFileId;
        public PublishedFileId_t m_nChildPublishedFileId;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    [CallbackIdentity(k_iCallback)]
    public struct AppProofOfPurchaseKeyResponse_t
    {
        public const int k_iCallback = 1021;
        public EResult m_eResult;
        public uint m_nAppID;
        public uint m_cchKeyLength;
        /// <summary>
        /// ByValTStr with SizeConst 240 marshals the key as a fixed inline buffer of 240 characters
        /// rather than as a pointer; the length sits separately in m_cchKeyLength.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 240)]
        public string m_rgchKey;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    [CallbackIdentity(k_iCallback)]
    public struct AssociateWithClanResult_t
    {
        public const int k_iCallback = 210;
        public EResult m_eResult;
    }

    /// <summary>
    /// Packed at 4 bytes, unlike the 8 used by every other struct here.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    [CallbackIdentity(k_iCallback)]
    public struct AvatarImageLoaded_t
    {
        public const int k_iCallback = 334;
        public CSteamID m_steamID;
        public int m_iImage;
        public int m_iWide;
        public int m_iTall;
    }

    /// <summary>
    /// It has no fields, so Size = 1 gives it an explicit one-byte layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8, Size = 1)]
    [CallbackIdentity(k_iCallback)]
    public struct BroadcastUploadStart_t
    {
        public const int k_iCallback = 4604;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    [CallbackIdentity(k_iCallback)]
    public struct BroadcastUploadStop_t
    {
        public const int k_iCallback = 4605;
        public EBroadcastUploadResult m_eResult;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    [CallbackIdentity(k_iCallback)]
    public struct CheckFileSignature_t
    {
        public const int k_iCallback = 705;
        public ECheckFileSignature m_eCheckFileSignature;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    [CallbackIdentity(k_iCallback)]
    public struct ClanOfficerListResponse_t
    {
        public const int k_iCallback = 335;
        public CSteamID m_steamIDClan;
        public int m_cOfficers;
        /// <summary>
        /// A byte rather than a bool: a bool field marshals as four bytes by default, and a byte
        /// marshals as one.
        /// </summary>
        public byte m_bSuccess;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    [CallbackIdentity(k_iCallback)]
    public struct ClientGameServerDeny_t
    {
        public const int k_iCallback = 113;
        public uint m_uAppID;
        public uint m_unGameServerIP;
        public ushort m_usGameServerPort;
        public ushort m_bSecure;
        public uint m_uReason;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    [CallbackIdentity(k_iCallback)]
    public struct ComputeNewPlayerCompatibilityResult_t
    {
        public const int k_iCallback = 211;
        public EResult m_eResult;
        public int m_cPlayersThatDontLikeCandidate;
        public int m_cPlayersThatCandidateDoesntLike;
        public int m_cClanPlayersThatDontLikeCandidate;
        public CSteamID m_SteamIDCandidate;
    }
}
