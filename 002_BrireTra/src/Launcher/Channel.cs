/*
 * Steam adaptor kept as one component on its own GameObject. Init creates it only for the "steam"
 * channel, and Awake claims the static instance or destroys a duplicate. Once Steam is
 * initialized, OnEnable registers Steam callbacks, copies user ID, app ID, session ticket and
 * language into a DataComponent, and requests current stats. The stats callbacks check the game
 * ID, then log or set a validity flag, while the microtransaction callback forwards its result as
 * JSON to a Lua function through the "Main Camera" object.
 */
using Steamworks;
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using LitJson;
using GamePlugin;
namespace Launcher
{
    public class Channel : MonoBehaviour
    {
        /// <summary>
        /// Set from the app ID in OnEnable; the stats and achievement callbacks compare against it
        /// to skip events for other games.
        /// </summary>
        private CGameID m_GameID;

        private bool m_bRequestedStats;
        /// <summary>
        /// Set true when Steam delivers this game's stats with an OK result, and reset to false on
        /// each OnEnable.
        /// </summary>
        private bool m_bStatsValid;

        protected Callback<UserStatsReceived_t> m_UserStatsReceived;
        protected Callback<UserStatsStored_t> m_UserStatsStored;
        protected Callback<UserAchievementStored_t> m_UserAchievementStored;
        protected Callback<MicroTxnAuthorizationResponse_t> m_MicroTxnAuthorizationResponse;

        // static instance of channel sdk adaptor
        private static Channel s_instance;

        /// <summary>
        /// Adding the component runs its Awake, which stores the static instance, so a second Init
        /// call creates nothing new.
        /// </summary>
        public static void Init()
        {
            if (s_instance == null && ChannelConfig.CHANNEL_ID == "steam")
            {
                new GameObject("Channel").AddComponent<Channel>();
            }
        }

        /// <summary>
        /// Writes SDKUserID, AppID, UserSession and LanguageCode into a DataComponent on the
        /// channel's GameObject, adding one if absent; returns with nothing written when no
        /// instance exists or Steam is not initialized.
        /// </summary>
        public static void GetChannelInfo()
        {
            if (s_instance == null)
            {
                return;
            }
           
            if (!SteamManager.Initialized)
            {
                return;
            }

            DataComponent data = s_instance.gameObject.GetComponent<DataComponent>();
            if (data == null)
            {
                data = s_instance.gameObject.AddComponent<DataComponent>();
            }

            data.AddObject("SDKUserID",SteamUser.GetSteamID().ToString());
            data.AddObject("AppID", SteamUtils.GetAppID().ToString());

            // Steam fills at most 1024 bytes and reports the real length in pcbTicket; the resize
            // drops the unused tail before encoding.
            byte[] m_sessionTicket = new byte[1024];

            uint pcbTicket = 0;
            HAuthTicket m_AuthTicketHandle = SteamUser.GetAuthSessionTicket(m_sessionTicket, m_sessionTicket.Length, out pcbTicket);
            Array.Resize(ref m_sessionTicket, (int)pcbTicket);           

            //使用系统数据类型  
            System.Text.StringBuilder tickStr = new System.Text.StringBuilder();
            // Each byte becomes two lowercase hex digits, e.g. 10 gives "0a", so a 240-byte ticket
            // yields 480 characters.
            foreach (byte bit in m_sessionTicket)
            {
                //以十六进制的形式赋值bit字节流  
                tickStr.AppendFormat("{0:x2}", bit);
            }
            data.AddObject("UserSession", tickStr.ToString());

            string sLanguageCode = SteamApps.GetCurrentGameLanguage();

            // The game language read above is overwritten here, so LanguageCode carries the Steam
            // client UI language.
            sLanguageCode = SteamUtils.GetSteamUILanguage();

            data.AddObject("LanguageCode", sLanguageCode.ToString());

            Debug.LogError(" ========= Steam GetCurrentGameLanguage= "+SteamApps.GetCurrentGameLanguage());

            Debug.LogError(" ========= Steam GetSteamUILanguage= " + SteamUtils.GetSteamUILanguage());
        }

        /// <summary>
        /// The first component to wake claims the static instance; any later one destroys its whole
        /// GameObject and returns.
        /// </summary>
        private void Awake()
        {
            if (s_instance != null)
            {
                GameObject.Destroy(gameObject);
                return;
            }
            else
            {
                s_instance = this;
            }

            if (!SteamManager.Initialized) { return; }
        }

        /// <summary>
        /// Runs on every enable, so each re-enable registers the callbacks, collects channel info
        /// and requests stats again. Callbacks are created before RequestCurrentStats so its result
        /// has a handler, and s_instance is set before GetChannelInfo, which returns early without
        /// it.
        /// </summary>
        private void OnEnable()
        {
            if (s_instance == null)
            {
                s_instance = this;
            }      

            if (!SteamManager.Initialized) { return; }

            m_GameID = new CGameID(SteamUtils.GetAppID());

            m_UserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
            m_UserStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
            m_UserAchievementStored = Callback<UserAchievementStored_t>.Create(OnAchievementStored);
            m_MicroTxnAuthorizationResponse = Callback<MicroTxnAuthorizationResponse_t>.Create(OnMicroTxnAuthorizationResponse);
            
            m_bRequestedStats = false;
            m_bStatsValid = false;

            // 获取游戏平台信息接口
            GetChannelInfo();

            bool bSuccess = SteamUserStats.RequestCurrentStats();
        }

        /// <summary>
        /// Only the registered instance clears the static field, so a destroyed duplicate leaves
        /// the live instance in place.
        /// </summary>
        private void OnDestroy()
        {
            if (s_instance != this)
            {
                return;
            }

            s_instance = null;
        }

        /// <summary>
        /// Returns null if Steam reports no size for the handle or fails to copy pixels. The buffer
        /// holds 4 bytes per pixel, e.g. 64×64 needs 16384 bytes, loaded as RGBA32 without mipmaps.
        /// </summary>
        public static Texture2D GetSteamImageAsTexture2D(int iImage)
        {
            Texture2D ret = null;
            uint ImageWidth;
            uint ImageHeight;
            bool bIsValid = SteamUtils.GetImageSize(iImage, out ImageWidth, out ImageHeight);

            if (bIsValid)
            {
                byte[] Image = new byte[ImageWidth * ImageHeight * 4];

                bIsValid = SteamUtils.GetImageRGBA(iImage, Image, (int)(ImageWidth * ImageHeight * 4));

                if (bIsValid)
                {
                    ret = new Texture2D((int)ImageWidth, (int)ImageHeight, TextureFormat.RGBA32, false, true);
                    ret.LoadRawTextureData(Image);
                    ret.Apply();
                }
            }

            return ret;
        }

        //-----------------------------------------------------------------------------
        // Purpose: We have stats data from Steam. It is authoritative, so update
        //			our data with those results now.
        //-----------------------------------------------------------------------------
        private void OnUserStatsReceived(UserStatsReceived_t pCallback)
        {
            if (!SteamManager.Initialized)
            {
                return;
            }

            // we may get callbacks for other games' stats arriving, ignore them
            if ((ulong)m_GameID == pCallback.m_nGameID)
            {

                // Any result other than OK is only logged and leaves m_bStatsValid unchanged.
                if (EResult.k_EResultOK == pCallback.m_eResult)
                {
                    Debug.Log("Received stats and achievements from Steam\n");

                    m_bStatsValid = true;
                }
                else
                {
                    Debug.Log("RequestStats - failed, " + pCallback.m_eResult);
                }
            }
        }

        //-----------------------------------------------------------------------------
        // Purpose: Our stats data was stored!
        //-----------------------------------------------------------------------------
        private void OnUserStatsStored(UserStatsStored_t pCallback)
        {
            // we may get callbacks for other games' stats arriving, ignore them
            if ((ulong)m_GameID == pCallback.m_nGameID)
            {

                if (EResult.k_EResultOK == pCallback.m_eResult)
                {
                    Debug.Log("StoreStats - success");
                }
                else if (EResult.k_EResultInvalidParam == pCallback.m_eResult)
                {
                    // One or more stats we set broke a constraint. They've been reverted,
                    // and we should re-iterate the values now to keep in sync.
                    Debug.Log("StoreStats - some failed to validate");
                    // Fake up a callback here so that we re-load the values.
                    UserStatsReceived_t callback = new UserStatsReceived_t();
                    // The built callback carries OK and this game's ID, so it passes both checks
                    // in OnUserStatsReceived and marks stats valid.
                    callback.m_eResult = EResult.k_EResultOK;
                    callback.m_nGameID = (ulong)m_GameID;
                    OnUserStatsReceived(callback);
                }
                else
                {
                    Debug.Log("StoreStats - failed, " + pCallback.m_eResult);
                }
            }
        }

        //-----------------------------------------------------------------------------
        // Purpose: An achievement was stored
        //-----------------------------------------------------------------------------
        private void OnAchievementStored(UserAchievementStored_t pCallback)
        {
            // we may get callbacks for other games' stats arriving, ignore them
            if ((ulong)m_GameID == pCallback.m_nGameID)
            {
                // Zero max progress means the achievement was unlocked; otherwise the callback
                // reports progress such as (3,10).
                if (0 == pCallback.m_nMaxProgress)
                {
                    Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' unlocked!");
                }
                else
                {
                    Debug.Log("Achievement '" + pCallback.m_rgchAchievementName +
                        "' progress callback, (" + pCallback.m_nCurProgress + "," +
                        pCallback.m_nMaxProgress + ")");
                }
            }
        }

        private void OnMicroTxnAuthorizationResponse(MicroTxnAuthorizationResponse_t pCallback)
        {
            Debug.Log("OnMicroTxnAuthorizationResponse "+ pCallback.m_bAuthorized);
            // Make a call to LUA
            JsonData nJsonData = new JsonData();
            nJsonData["fun"] = "SteamUserAuthorized";
            // Joins three fields with '#': the bool prints as True or False, then the order ID and
            // Steam ID, giving "True#<order id>#<steam id>". Unlike the stats callbacks, this
            // handler does not filter by game ID.
            nJsonData["arg"] = pCallback.m_bAuthorized + "#" + pCallback.m_ulOrderID+"#"+ SteamUser.GetSteamID().ToString();
            // GameObject.Find returns only an active object named exactly "Main Camera"; if none
            // exists, go is null and SendMessage throws.
            GameObject go = GameObject.Find("Main Camera");
            go.SendMessage("OnCallLuaFunWithArg", JsonMapper.ToJson(nJsonData));
        }
    }
}
