/*
 * Drives the client's startup and per-frame loop from one scene object. Awake creates the shared
 * Common record file and sets Instance. Start reads the channel id from the main camera's
 * DataComponent, picks Chinese or English, queues the configuration tables for loading from one
 * bundle, and creates the scene roots and camera settings. Update pumps the network, destroys
 * whatever is parked under the recycle root, drives window flashing and the idle stand-up timer,
 * and ticks UI, scene and player objects. Static members hold scene objects and flags shared with
 * other classes, and several helpers reach native code by SendMessage to the main camera.
 */
using GamePlugin;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Security.Cryptography;
using LitJson;

namespace GameDll
{
public partial class MainMonoBehaviour : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; static entry points such as LuaGetUrlContent do nothing while it is null.
    /// </summary>
    public static MainMonoBehaviour Instance;
    /// <summary>
    /// Every child parented here is destroyed on the next Update, so it works as a deferred-destroy
    /// bin. Only Start assigns it, and Update reads it without a null check.
    /// </summary>
    public static GameObject s_RecycleObj;
    public static Transform s_TempSaveCardParent;
    public static GameObject s_MainCamera;
    public static Camera s_MainCam;
    public static GameObject s_MainBgSky;
    public static bool s_IsFocus = false;
    /// <summary>
    /// Window flashing state: while s_IsFlashingWindow is true, Update re-sends FlashWindowEx each
    /// time s_FlashTick reaches 0.6 seconds. It stops as soon as a key is held or the mouse leaves
    /// s_LastMousePosition.
    /// </summary>
    public static bool s_IsFlashingWindow = false;
    public static float s_FlashTick = 0;
    public static Vector3 s_LastMousePosition;
    /// <summary>
    /// Start creates this root inactive, so anything parented under it stays hidden.
    /// </summary>
    public static Transform s_MsgChcheParent;
    /// <summary>
    /// Created in Awake; FixScreenResolution reads it, so that method must not run before Awake.
    /// </summary>
    public static RecordFile s_CommonSaveFile;
    /// <summary>
    /// Seconds spent idle. Update sends a stand-up status once it reaches 300 and resets it to zero
    /// whenever there is no player or the player is busy.
    /// </summary>
    public static float s_DownButtonTime = 0;

    /// <summary>
    /// Describes one table to read from a bundle. m_Path is the bundle and m_Name the asset inside
    /// it; an empty name hands the callback a null object. m_Finished is set just before m_CallBack
    /// runs.
    /// </summary>
    public class WWWDataConfig
    {
        public string m_Path = "";
        public string m_Name = "";
        public bool m_Finished = false;
        public WWWLoadCallBack m_CallBack = null;
        /// <summary>
        /// When true, LoadWwwData leaves the bundle loaded after the callback;
        /// OnLoadInitConfigsFinished and LoadAllWwwPack do not read it.
        /// </summary>
        public bool m_IsKeep = false;
        public object m_Arg = null;
        public WWWDataConfig(string path,string name,WWWLoadCallBack callback)
        {
            m_Path = path;
            m_Name = name;
            m_CallBack = callback;
            m_Arg = null;
        }

        public WWWDataConfig(string path, string name, WWWLoadCallBack callback, bool isKeep)
        {
            m_Path = path;
            m_Name = name;
            m_CallBack = callback;
            m_Arg = null;
            m_IsKeep = isKeep;
        }
    }

    /// <summary>
    /// Receives the opened bundle, the named asset (null when the name is empty or Unity finds no
    /// such asset) and the config that asked for it.
    /// </summary>
    public delegate void WWWLoadCallBack(AssetBundle bundle, UnityEngine.Object obj, WWWDataConfig config);
    public string m_ConfigPath = "dataconfig/alldataconfig"; //读取配置文件

    public static uint s_CodeVersion = 0;    //初始化脚本的版本
    public static uint s_ClientVersion = 0;  //资源版本
    public static string s_ChannelName = ""; //渠道

    public static bool s_isCN = true; //语言版本  默认中文

    /// <summary>
    /// Holds the lowercased, trimmed entries appended by AddToFilter; GetFiltedString and
    /// HasFilterString scan them in list order.
    /// </summary>
    public static List<string> s_FilterList = new List<string>();

    /// <summary>
    /// Returns false for an empty or single-space channel name and for the listed channels. Any
    /// other value returns true, including null, because null equals none of the compared strings.
    /// </summary>
    public static bool IsTpActChannel()
    {
        if (MainMonoBehaviour.s_ChannelName == "" || MainMonoBehaviour.s_ChannelName == " " ||
            MainMonoBehaviour.s_ChannelName == "zd" || MainMonoBehaviour.s_ChannelName == "zdzd" ||
            MainMonoBehaviour.s_ChannelName == "taptap" || MainMonoBehaviour.s_ChannelName == "steam" ||
            MainMonoBehaviour.s_ChannelName == "dongshiyun" || MainMonoBehaviour.s_ChannelName == "dongshiyund")
        {
            LogUtil.Log("IsTpActChannel  False ");
            return false;
        }
        LogUtil.Log("IsTpActChannel  True ");
        return true;

    }

    /// <summary>
    /// Only the oppo and 360 channels quit through the channel SDK; OnQuitGame and the Android
    /// Escape handler both branch on this.
    /// </summary>
    public static bool NeedUseTpQuitCmd()
    {
        if ((MainMonoBehaviour.s_ChannelName == "oppo")
            || (MainMonoBehaviour.s_ChannelName == "360"))
        {
            LogUtil.Log("IsTpActChannel  True ");
            return true;
        }

        LogUtil.Log("IsTpActChannel  False ");
        return false;
    }


    /// <summary>
    /// Static entry that runs GetUrlContent as a coroutine on the live Instance, so a request made
    /// before Awake is silently dropped.
    /// </summary>
    public static void LuaGetUrlContent(string url,string callback)
    {
        if (MainMonoBehaviour.Instance != null)
        {
            MainMonoBehaviour.Instance.StartCoroutine(MainMonoBehaviour.Instance.GetUrlContent(url, callback));
        }
    }

    /// <summary>
    /// On success, sends JSON holding the callback name under fun and the page text under arg to
    /// the main camera's OnCallLuaFunWithArg handler. For example, callback onNews and body ok give
    /// {"fun":"onNews","arg":"ok"}. On any error nothing is sent, so the named callback never runs.
    /// </summary>
    IEnumerator GetUrlContent(string url,string callback)
    {
        Debug.Log("====== GetUrlContent url=" + url);
        using (WWW www = new WWW(url))
        {
            yield return www;
            if (www.isDone && string.IsNullOrEmpty(www.error))
            {
                string content = www.text;
                JsonData jsonData = new JsonData();
                jsonData["fun"] = (JsonData)callback;
                jsonData["arg"] = (JsonData)content;
                MainMonoBehaviour.s_MainCamera.SendMessage("OnCallLuaFunWithArg", JsonMapper.ToJson(jsonData));
            }
        }
    }


    
    /// <summary>
    /// Finds the main camera if it is not cached yet, then returns the string array stored under
    /// CMDS in its DataComponent, or null when there is no component.
    /// </summary>
    public string[] GetCmdLineArgs()
    {
        string[] cmdline = null;
        if (MainMonoBehaviour.s_MainCamera == null)
        {
            MainMonoBehaviour.s_MainCamera = GameObject.Find("Main Camera");
        }
        DataComponent datas = MainMonoBehaviour.s_MainCamera.GetComponent<GamePlugin.DataComponent>();
        if (datas != null)
        {
            cmdline = (string[])datas.GetObject("CMDS");
        }

        return cmdline;
    }
    /// <summary>
    /// Runs before Start, so the Common record file and Instance exist before other code reads
    /// them.
    /// </summary>
    void Awake()
    {
        s_CommonSaveFile = new RecordFile("Common");

        Instance = this;
        LogUtil.Init();

        LogUtil.Log("Performance GuideMgr.Init");

        Application.stackTraceLogType = StackTraceLogType.ScriptOnly;
        // -1 is Unity's SleepTimeout.NeverSleep, which keeps the device screen on.
        Screen.sleepTimeout = -1;
        LogUtil.Log("Performance MMMMMMMMMAin Awakeddddd");
    }

    /// <summary>
    /// Packs width, height and a windowed flag into a Vector3 (z is 1 when windowed, 0 when
    /// fullscreen) and hands it to the main camera's FixScreenResolution handler.
    /// </summary>
    public static void FixScreenResolution()
    {
        Vector3 resolution = new Vector3(0, 0, 0);
        // A stored value of 0 means fullscreen; any other number means windowed.
        bool fullScreen = s_CommonSaveFile.GetInt("Screenmanager Is Fullscreen mode") == 0;
        int width = s_CommonSaveFile.GetInt("Screenmanager Resolution Width");
        int height = s_CommonSaveFile.GetInt("Screenmanager Resolution Height");

        // When either saved size is 0, the first entry of Util.GetScreenResolutions is used and
        // saved. For example, a first entry of 1920x1080 stores and applies 1920 by 1080. That
        // list must hold at least one entry.
        if(width == 0 || height == 0)
        {
            List<Vector2> resolutions = Util.GetScreenResolutions();
            width = (int)resolutions[0].x;
            height = (int)resolutions[0].y;
            s_CommonSaveFile.SetInt("Screenmanager Resolution Width", width, false);
            s_CommonSaveFile.SetInt("Screenmanager Resolution Height", height, true);
        }

        resolution.x = width;
        resolution.y = height;
        if(fullScreen == false)
        {
            resolution.z = 1;
        }
        else
        {
            resolution.z = 0;
        }
        
        LogUtil.Log(">>>>>>>>>> FixScreenResolution  " + resolution.x + "  " + resolution.y + "   " + resolution.z);
        // Without a main camera the resolution is still computed and saved, but it is not applied.
        if (MainMonoBehaviour.s_MainCamera != null)
        {
            MainMonoBehaviour.s_MainCamera.SendMessage("FixScreenResolution", resolution);
        }
    }

    /// <summary>
    /// Toggles only the Camera on the MainBgSky/bgcamera object, and does nothing when that object
    /// is absent.
    /// </summary>
    public static void SetMainCameraEnable(bool enable)
    {
        GameObject BgSkyCamera = GameObject.Find("MainBgSky/bgcamera");
        if (BgSkyCamera != null)
        {
            BgSkyCamera.GetComponent<Camera>().enabled = enable;
        }
    }

    /// <summary>
    /// Prefers Camera.main and falls back to the Camera on s_MainCamera; returns null when neither
    /// exists.
    /// </summary>
    public static Camera GetMainCamera()
    {
        if(Camera.main != null)
        {
            return Camera.main;
        }
        if(MainMonoBehaviour.s_MainCamera != null)
        {
            return s_MainCamera.GetComponent<Camera>();
        }
        return null;
    }

    /// <summary>
    /// Order matters: the channel and language are settled before the config list is built, because
    /// s_isCN selects the Chinese or English table names.
    /// </summary>
    void Start()
    {
        LogUtil.Log(" MMMMMMMMMAin Started");
        MainMonoBehaviour.s_MainCamera = GameObject.Find("Main Camera");
        DataComponent datas = MainMonoBehaviour.s_MainCamera.GetComponent<GamePlugin.DataComponent>();
        if (datas != null)
        {
            MainMonoBehaviour.s_ChannelName = (string)datas.GetObject("CHANNELID");
        }

        LogUtil.Log(">>>>>>CCCCCCChannel Name : " + MainMonoBehaviour.s_ChannelName);

        // A non-zero ForceEnglish preference overrides the Steam language check.
        if (PlayerPrefs.GetInt("ForceEnglish", 0) != 0)
        {
            // debug myself
            MainMonoBehaviour.s_isCN = false;
        }
        else
        {
            string languageCode = UiUtil.GetSteamLanguageCode();
            // An empty code, schinese or tchinese keeps Chinese; any other Steam language switches
            // to English.
            if (languageCode != "" && languageCode != "schinese" && languageCode != "tchinese")
                MainMonoBehaviour.s_isCN = false;
            LogUtil.Log(" languageCode :" + languageCode);
        }
        
        // Each entry's callback parses one table and then calls CheckLoadFinished, which goes on
        // only once every entry in this list is marked finished.
        m_LoadAllCompleted = false;
        m_InitConfigList = new List<WWWDataConfig>();
        m_InitConfigList.Add(new WWWDataConfig(m_ConfigPath, "version", OnLoadVersion));
        m_InitConfigList.Add(new WWWDataConfig(m_ConfigPath, "config", OnLoadConfig));
        m_InitConfigList.Add(new WWWDataConfig(m_ConfigPath, MainMonoBehaviour.s_isCN ? "strcn" : "stren", OnLoadStrings));
        m_InitConfigList.Add(new WWWDataConfig(m_ConfigPath, s_isCN ? "keywords" :  "Keywords_En", OnLoadKeywords));
        // card1 to card4 share OnLoadCardData, so CardDataMgr.Init runs once per card file.
        m_InitConfigList.Add(new WWWDataConfig(m_ConfigPath, s_isCN ? "card1" : "card1_en" , OnLoadCardData));
        m_InitConfigList.Add(new WWWDataConfig(m_ConfigPath, s_isCN ? "card2" : "card2_en", OnLoadCardData));
        m_InitConfigList.Add(new WWWDataConfig(m_ConfigPath, s_isCN ? "card3" : "card3_en", OnLoadCardData));
        m_InitConfigList.Add(new WWWDataConfig(m_ConfigPath, s_isCN ? "card4" : "card4_en", OnLoadCardData));
        m_InitConfigList.Add(new WWWDataConfig(m_ConfigPath, "cardbacks", OnLoadCardBacksData));
        m_InitConfigList.Add(new WWWDataConfig(m_ConfigPath, "cardotherflag", OnLoadOtherFlag));

        m_InitConfigList.Add(new WWWDataConfig(m_ConfigPath, "scenes", OnLoadSceneData));
        m_InitConfigList.Add(new WWWDataConfig(m_ConfigPath, "recommenddecks", OnLoadPracticeDeck));
        m_InitConfigList.Add(new WWWDataConfig(m_ConfigPath, "penglaigivecards", OnLoadPenglaiGiveCards));
        
        m_InitConfigList.Add(new WWWDataConfig(m_ConfigPath, "uvdata", OnLoadUvData));
        m_InitConfigList.Add(new WWWDataConfig(m_ConfigPath, "item", OnLoadItemData));
        m_InitConfigList.Add(new WWWDataConfig(m_ConfigPath, "achievement", OnLoadAchievementData));
        m_InitConfigList.Add(new WWWDataConfig(m_ConfigPath, "quest", OnLoadQuestData));
        m_InitConfigList.Add(new WWWDataConfig(m_ConfigPath, "head", OnLoadHeadIconIDData));
        m_InitConfigList.Add(new WWWDataConfig(m_ConfigPath, "shopconfig", OnLoadShopData));
        m_InitConfigList.Add(new WWWDataConfig(m_ConfigPath, "heroopen", OnLoadHeroOpenData));
        m_InitConfigList.Add(new WWWDataConfig(m_ConfigPath, "skillicon", OnLoadSkillIconData));
        m_InitConfigList.Add(new WWWDataConfig(m_ConfigPath, "help", OnLoadHelpData));
        m_InitConfigList.Add(new WWWDataConfig(m_ConfigPath, "stringfilter", OnLoadFilter));
        m_InitConfigList.Add(new WWWDataConfig(m_ConfigPath, "guideconfig",OnLoadGuide));
        m_InitConfigList.Add(new WWWDataConfig(m_ConfigPath, "valueconfig", OnLoadValueConfigs));
        m_InitConfigList.Add(new WWWDataConfig(m_ConfigPath, "signgift", OnLoadSignGift));
        m_InitConfigList.Add(new WWWDataConfig(m_ConfigPath, "clientvalueconfig", OnLoadClientValueConfig));
        m_InitConfigList.Add(new WWWDataConfig(m_ConfigPath, "effectconfig", OnLoadEffectConfig));
        /*---- Caution!! If you add new config, make sure that your config name is unique ----*/


        m_debugLoadTime = Time.realtimeSinceStartup;
        // Loads the whole bundle once; OnLoadInitConfigsFinished then walks m_InitConfigList in
        // insertion order.
        Instance.WWWLoadDataConfigList(m_InitConfigList);
        LogUtil.Log("Performance ConfigLoading Start");

        // Creates the root that Update empties every frame.
        if (GameObject.Find("AutoRecycleOjbsRoot") == null)
        {
            s_RecycleObj = new GameObject();
            s_RecycleObj.name = "AutoRecycleOjbsRoot";
        }

        if (GameObject.Find("CardTempNodes") == null)
        {
            GameObject go = new GameObject();
            go.name = "CardsSaveRoot";
            s_TempSaveCardParent = go.transform;
        }

        if (GameObject.Find("MsgChcheParent") == null)
        {
            GameObject go = new GameObject();
            go.name = "MsgChcheParent";
            go.SetActive(false);
            s_MsgChcheParent = go.transform;
        }

        // Sets a fixed 10-degree field of view with clip planes from MainCameraDistance; the near
        // plane sits one unit closer than NearEst.
        Camera cam = MainMonoBehaviour.s_MainCamera.GetComponent<Camera>();
        cam.farClipPlane = MainCameraDistance.FarEst;
        cam.nearClipPlane = MainCameraDistance.NearEst - 1;
        cam.fieldOfView = 10;
        s_MainCam = cam;

        s_MainBgSky = GameObject.Find("MainBgSky");

        TpSdk.TDM.ReportEvent("STEP", "InitStart");

        string[] cmdline = GetCmdLineArgs();
        if (cmdline != null)
        {
            foreach (string str in cmdline)
            {
                LogUtil.Log("cmdLine=" + str);
            }
        }
    }

    /// <summary>
    /// Its signature fits UnityActionParameter, so it can serve as the confirm action of the quit
    /// message box. For non-SDK channels, packet 22 carrying the local player's entity id is sent
    /// before Application.Quit, but only when a local player exists.
    /// </summary>
    public static void OnQuitGame(object arg)
    {
        if (NeedUseTpQuitCmd())
        {
            TpSdk.Channel.OnCmdQuit();
        }
        else
        {
            if (Player.GetLocalPlayer() != null)
            {
                ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
                Packet buff = conn.BeginWritePacket(22);
                buff.Write(Player.GetLocalPlayer().m_EntityId);
                conn.EndPacket();
            }

            Application.Quit();
        }
    }


    /// <summary>
    /// Per-frame driver: network first, then cleanup, input, idle timing, and the OnUpdate of each
    /// live subsystem.
    /// </summary>
    void Update()
    {
        NetFramework net = NetFramework.GetInstance();
        net.Update();

        // Walks the children from the last index down to 0 and destroys each one.
        for (int i = s_RecycleObj.transform.childCount - 1; i >= 0; --i)
        {
            Transform cgo = s_RecycleObj.transform.GetChild(i);
            
            if (cgo != null)
            {
                GameObject.DestroyObject(cgo.gameObject);
            }
        }

        if (s_IsFlashingWindow)
        {
            if (Input.anyKey)
            {
                s_IsFlashingWindow = false;
            }
            else
            {

                // Any mouse movement since BeginFlashWindow ends the flashing.
                if (s_LastMousePosition != Input.mousePosition)
                {
                    s_IsFlashingWindow = false;
                }
                else
                {
                    s_FlashTick += Time.deltaTime;
                    // Every 0.6 seconds without input re-triggers FlashWindowEx and restarts the
                    // count.
                    if (s_FlashTick >= 0.6f)
                    {
                        if(s_MainCamera != null)
                        {
                            s_MainCamera.SendMessage("FlashWindowEx");
                        }
                        s_FlashTick = 0;
                    }
                }
            }

        }

        // Enter goes to the chat box; F3 is checked only in frames where Enter was not released.
        if (Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter))
        {
            if (ChatBox.GetInstance() != null)
            {
                ChatBox.GetInstance().OnEventPressReturn();
            }
        }
        else if (Input.GetKeyUp(KeyCode.F3))
        {
            GameDll.Test.EnableCheck();
        }

        Player player = Player.GetLocalPlayer();

        // Counts idle time only while the player is not fighting, loading a map or matchmaking.
        // After 300 seconds of such time the timer resets, and a stand-up status of 1 is sent
        // unless the player is already Stooding.
        if (player != null && !player.HasStatus(EPlayerStatus.AllFighting | EPlayerStatus.LoadingMap | EPlayerStatus.AllPiPei))
        {
            s_DownButtonTime += Time.deltaTime;
            if (s_DownButtonTime >= 5*60)
            {
                s_DownButtonTime = 0;
                if (!player.HasStatus(EPlayerStatus.Stooding))
                {
                    player.SendStoodStatus(1); //前端判断起立
                }
            }
            // A left click while Stooding sends status 0.
            if (Input.GetMouseButtonDown(0) && player.HasStatus(EPlayerStatus.Stooding))
            {
                player.SendStoodStatus(0);
            }
        }
        else
        {
            s_DownButtonTime = 0f;
        }

        // On Android, once TipsCanvas is ready, Escape either quits through the channel or asks
        // for confirmation. The later Escape check in this method also closes the top UI in that
        // same frame.
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
        {
            if (TipsCanvas.s_HasInited == true)
            {
                if (NeedUseTpQuitCmd())
                {
                    MainMonoBehaviour.OnQuitGame(null);
                }
                else
                {
                    MessageBox.Show(new MessageBoxArg("退出游戏？", "警告", "想要关闭游戏？", "确定", new UnityActionParameter(OnQuitGame), "取消", null));
                }
            }
        }
        if (TipsCanvas.s_Instance != null)
        {
            TipsCanvas.Instance().OnUpdate();
        }
        if (FriendsScene.m_instance != null)
        {
            FriendsScene.GetInstance().OnUpdate();
        }
        AssetMgr.Instance().OnUpdate();

        // The loading screen ticks only while it is the active full-screen UI.
        if (UiMgr.GetInstance().GetCurActiveFullUI() == EUiTag.Loading)
        {
            LoadingScene _scene = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Loading) as LoadingScene;
            if (_scene != null)
            {
                _scene.OnUpdate();
            }
        }
        if (SceneMgr.GetInstance().m_GameScene != null)
        {
            SceneMgr.GetInstance().m_GameScene.OnUpdate();
        }
        if (Player.GetLocalPlayer() != null)
        {
            Player.GetLocalPlayer().OnUpdate();
        }

        PveUI pveui = UiMgr.GetInstance().GetUiByTag(EUiTag.Pve) as PveUI;
        if (pveui != null)
        {
            pveui.Update();
        }
        Util.UpdateAnimChecker();

        if (Input.GetKeyDown(KeyCode.F1))
        {
            GameDll.Test.OnTest("win");
        }
        // GetKeyDown is true for a single frame, so one press closes one top UI.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            UiMgr.GetInstance().CloseTopUI();
        }
    }

    /// <summary>
    /// Regaining focus stops window flashing and tells the client connection; losing focus only
    /// clears s_IsFocus.
    /// </summary>
    void OnApplicationFocus(bool focusStatus)
    {
        MainMonoBehaviour.s_IsFocus = focusStatus;
        if (MainMonoBehaviour.s_IsFocus == true)
        {
            MainMonoBehaviour.s_IsFlashingWindow = false;
            ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
            if (conn != null)
            {
                conn.OnApplicationFocus();
            }
        }
    }

    /// <summary>
    /// Flashes once right away, and Update keeps flashing until there is input. The mouse position
    /// saved here is the baseline for spotting movement.
    /// </summary>
    public static void BeginFlashWindow()
    {
        if (s_MainCamera != null)
        {
            MainMonoBehaviour.s_MainCamera.SendMessage("FlashWindowEx");
        }
        s_FlashTick = 0;
        s_IsFlashingWindow = true;
        s_LastMousePosition = Input.mousePosition;
    }

    /// <summary>
    /// These handlers log, then forward share, auth, login and voice-room results to TpSdk; the two
    /// room handlers also show the raw JSON as a tip.
    /// </summary>
    public void OnMessageShareResult(Dictionary<string, string> content)
    {
        LogUtil.Log("OnMessageShareResult>>>>");
        TpSdk.Share.OnShareCallBack(content);
    }

    public void OnMessageShareGetUserInfor(Dictionary<string, string> content)
    {
        LogUtil.Log("OnMessageShareGetUserInfor>>>>");
        TpSdk.Share.OnShareGetUserInfor(content);
    }

    public void OnMessageAuthResult(Dictionary<string, string> content)
    {
        LogUtil.Log("OnMessageShareResult>>>>");
        TpSdk.Share.OnShareAuthCallBack(content);
    }

    public void OnMessageDismissPanel()
    {
        LogUtil.Log("OnMessageDismissPanel>>>>");
    }

    public void OnMessageLoginResult(string json)
    {
        LogUtil.Log("[GameDLL]OnMessageLoginResult>>>>" + json);
        TpSdk.Channel.OnLoginResult(json);
    }

    public void OnJoinRoomComplete(string json)
    {
        LogUtil.Log("OnJoinRoomComplete>>>>" + json);
        MessageBox.ShowUpTipString(json, true, 0);
        TpSdk.GVoice.OnJoinRoomComplete(json);
    }

    public void OnQuitRoomComplete(string json)
    {
        LogUtil.Log("OnQuitRoomComplete>>>>"+json);
        MessageBox.ShowUpTipString(json, true, 0);
        TpSdk.GVoice.OnQuitRoomComplete(json);
    }

    /// <summary>
    /// Both start coroutines on this behaviour, so the work stops if this object is deactivated or
    /// destroyed.
    /// </summary>
    public void StartShootScreen(ShootArg arg)
    {
        StartCoroutine(ShootScreenPNG(arg));
    }

    public void StartLoadImg(LoadImgArg arg)
    {        
        StartCoroutine(LoadExternImgeFile(arg));
    }

    /// <summary>
    /// Loads arg.m_File and puts it on the RawImage, the Image, or both found on m_ImgTrans,
    /// activating that object. A download error leaves the target untouched.
    /// </summary>
    IEnumerator LoadExternImgeFile(LoadImgArg arg)
    {
        Texture t = null;

        WWW www = new WWW(arg.m_File);
        yield return www;

        if (www != null && string.IsNullOrEmpty(www.error))
        {
            t = www.texture;
            if(arg.m_ImgTrans != null && t != null)
            {
                RawImage rimg = arg.m_ImgTrans.GetComponent<RawImage>();
                if (rimg != null)
                {
                    rimg.texture = t;
                    arg.m_ImgTrans.gameObject.SetActive(true);
                }

                UnityEngine.UI.Image img = arg.m_ImgTrans.GetComponent<UnityEngine.UI.Image>();
                if (img != null)
                {
                    Texture2D t2d = t as Texture2D;
                    if(t2d != null)
                    {
                        // The sprite covers the whole texture with a centred pivot.
                        Sprite s = Sprite.Create(t2d, new Rect(0, 0, t2d.width, t2d.height), new Vector2(0.5f, 0.5f));
                        img.sprite = s;
                        arg.m_ImgTrans.gameObject.SetActive(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Waits for the end of the frame so ReadPixels copies the finished frame, clamps the size to
    /// the screen, and writes the region as JPEG bytes to arg.m_File.
    /// </summary>
    IEnumerator ShootScreenPNG(ShootArg arg)
    {
        yield return new WaitForEndOfFrame();

        int startX = (int)arg.m_Rect.x;
        int startY = (int)arg.m_Rect.y;
        int width = (int)arg.m_Rect.width;
        int height = (int)arg.m_Rect.height;
        // Only width and height are clamped, not the start point. For example, a 2000x800 request
        // on a 1920x1080 screen captures 1920x800 from startX, startY.
        if(width > Screen.width)
        {
            width = Screen.width;
        }
        if (height > Screen.height)
        {
            height = Screen.height;
        }
        Debug.Log(string.Format("ScreenShoot111 AS {0} {1} {2} {3}", startX, startY, width, height));
        try
        {
            Texture2D pic = new Texture2D((int)width, (int)height, TextureFormat.RGB24, true);
            pic.ReadPixels(new Rect(startX, startY, width, height), 0, 0);
            pic.Apply();
            byte[] pixels = pic.EncodeToJPG();
            Destroy(pic);
            System.IO.File.WriteAllBytes(arg.m_File, pixels);

            Debug.Log("SSSSSSSSShootScreen Save Png as " + arg.m_File);
        }
        catch (Exception e)
        {
            Debug.LogError("SSSSSSSSShootScreen Save Png ERROR  " + e.Message);
        }
        // The callback runs after one more frame end, whether or not the save succeeded.
        yield return new WaitForEndOfFrame();
        Debug.Log("SSSSSSSSShootScreen END");
        if(arg.m_CallBack != null)
        {
            arg.m_CallBack(arg);
        }
    }
}

}
