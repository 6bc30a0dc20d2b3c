// Stand-in for Steamworks.NET: Callback<T> and the callback structs the callers register for, with the fields
// they read (nothing is marshalled). The stand-in's client sends no callback; a handler is only kept.
namespace Steamworks
{
    public sealed partial class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        private DispatchDelegate m_Func;

        public static Callback<T> Create(DispatchDelegate func)
        {
            return new Callback<T>(func);
        }

        private Callback(DispatchDelegate func)
        {
            m_Func = func;
        }
    }

    [CallbackIdentity(k_iCallback)]
    public partial struct UserStatsReceived_t
    {
        public const int k_iCallback = 1101;
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    [CallbackIdentity(k_iCallback)]
    public partial struct UserStatsStored_t
    {
        public const int k_iCallback = 1102;
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    [CallbackIdentity(k_iCallback)]
    public partial struct UserAchievementStored_t
    {
        public const int k_iCallback = 1103;
        public ulong m_nGameID;
        public string m_rgchAchievementName;
        public uint m_nCurProgress;
        public uint m_nMaxProgress;
    }

    [CallbackIdentity(k_iCallback)]
    public partial struct MicroTxnAuthorizationResponse_t
    {
        public const int k_iCallback = 152;
        public ulong m_ulOrderID;
        public byte m_bAuthorized;
    }
}
