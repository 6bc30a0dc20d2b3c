/*
 * Runs the launcher's startup and self-update as a state machine that Update drives once per
 * frame. Start reads command-line flags, and coroutines load a background bundle, then the
 * launcher UI bundle, then a local and a remote JSON config. Three stages follow in order:
 * LauncherUpdate, Launcher and AssetsBundles. Each stage compares the server's files.ini with the
 * local one and downloads changed files one at a time, checking each by MD5. Error states wait for
 * m_ResetTime and then retry, switching between the CDN URL and the CDN IP. The chain ends by
 * starting an external updater and quitting, or by loading the game assembly from a bundle by
 * reflection.
 */
using GamePlugin;
using LitJson;
using UnityEngine;
using DG.Tweening;
using System.Collections;
using UnityEngine.Events;
using System;
using System.Reflection;
using System.IO;
using Random = UnityEngine.Random;
using SysProcess = System.Diagnostics.Process;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

namespace Launcher
{
    /// <summary>
    /// All update progress lives in instance fields shared by Update and the coroutines. Coroutines
    /// mostly move the flow forward by calling SetState, and the next Update frame acts on the new
    /// state, so state changes take effect one frame later.
    /// </summary>
    public class LauncherMain : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Start, so it is null until this component's Start has run.
        /// </summary>
        public static LauncherMain s_Instance;
        
        /// <summary>
        /// Sent as the "ver" query parameter of the remote config request built in loadConfig.
        /// </summary>
        public static int S_LAUNCHER_VER = 192; //启动器版本号, 看 LauncherConfig.json的定义

        /// <summary>
        /// Base used instead of m_CdnUrl while USE_CDN_IP is set. It is filled only when the remote
        /// config has a "cdnIp" key and otherwise stays empty.
        /// </summary>
        public string m_CdnIp = string.Empty;
        /// <summary>
        /// Base for files.ini and patch URLs, replaced by the remote config's "cdn" value or set by
        /// -cdnurl. The sub-directory name is appended directly, so the value must already end with
        /// a path separator.
        /// </summary>
        public string m_CdnUrl = string.Empty;
        /// <summary>
        /// Chooses the RegetHttp download path over the WWW coroutine path in SwitchToInLoading,
        /// LoadFiles, InLoading, VerifySavedFile and CheckUpdateState. Start also shortens the
        /// stall timeout when it is set.
        /// </summary>
        private bool USE_REGETHTTP = false;
        /// <summary>
        /// Current RegetHttp transfer. Update polls its m_Progress and m_HasComplete.
        /// </summary>
        private RegetHttp m_CurRegetHttp = null;
        
        /// <summary>
        /// Set by -skipupdate, or after repeated config failures. It makes InitUpdate jump straight
        /// to ReflectionDll without fetching any config.
        /// </summary>
        public bool SKIP_UPDATA = false;
        /// <summary>
        /// Set by -skiplauncherupdate or -cdnurl. It makes loadConfig skip both config reads and go
        /// straight to CheckGameVersion. It also forces CheckUpdateState into the file compare even
        /// when the version numbers match.
        /// </summary>
        public bool m_SkipLauncherUpdate = false;
        /// <summary>
        /// Flipped on each error retry, so consecutive attempts alternate between the DNS URL and
        /// the IP address. Set back to false after a successful config or after the skip-on-failure
        /// cases.
        /// </summary>
        public bool USE_CDN_IP = false;
        /// <summary>
        /// Remote config parsed in loadConfig. It is static, so the last successful parse stays
        /// readable after this component is gone.
        /// </summary>
        public static JsonData m_ConfigData;
        /// <summary>
        /// Seconds with no progress change tolerated before a download restarts. It is static, so
        /// Start's change to 30 applies to the whole process.
        /// </summary>
        private static float TIMEOUT_CHECKER = 120.0f;
        /// <summary>
        /// Built from the server files.ini of the current stage. It is set to null at the start of
        /// each Check state.
        /// </summary>
        private FileMgr serverFileMgr;
        /// <summary>
        /// Built from the saved local files.ini of the current stage. It tracks which files still
        /// need downloading and is flushed to disk after each change.
        /// </summary>
        private FileMgr localFileMgr;
        private FileMgr packFileMgr;
        /// <summary>
        /// Name of the current stage: "LauncherUpdate", "Launcher" or "AssetsBundles". It forms
        /// both URLs and local save paths, and decides the next state after LoadPatchOK or a verify
        /// failure.
        /// </summary>
        string m_SubDirName = string.Empty;
        /// <summary>
        /// Counts down by one for each one-second check in which download progress did not change.
        /// </summary>
        float m_LoadingTimeOut = TIMEOUT_CHECKER;
        /// <summary>
        /// Last sampled progress. Starting at -1 makes the first sample always count as a change.
        /// </summary>
        float m_PreProgress = -1.0f;
        /// <summary>
        /// While true, and outside the editor, Update calls AutoFitMobileScreenResolution every
        /// frame. FixScreenResolution clears it for two seconds.
        /// </summary>
        bool m_WinAutoSetWinSize = true;
        //安装器
        RectTransform m_Tip;
        /// <summary>
        /// These handles are bound by child name in InitLoadingUi. SetTip, SetTitle, SetError and
        /// the progress setters dereference them, so those setters must not run before
        /// InitLoadingUi.
        /// </summary>
        Transform m_Title;
        Transform m_Text_Error;
        Transform m_Slider_Cur;
        Transform m_Slider_Total;
        Transform m_Text_CurProgress;
        Transform m_Text_TotalProgress;
        /// <summary>
        /// Popup asking whether to download over mobile data. Its Alert, Alert2, Keepon and Cancel
        /// children are cached in the four fields below.
        /// </summary>
        Transform m_NetWorkAlert;
        Transform m_QuitAlert;
        Transform m_ForceQuitAlert;
        Transform m_AlertText1;
        Transform m_AlertText2;
        Transform m_AlertKeepOn;
        Transform m_AlertCancel;
        /// <summary>
        /// Found by name in Start. FullCameraActive switches it on for a single frame.
        /// </summary>
        GameObject m_FullCarema = null;
        /// <summary>
        /// Start sets RefreshBgCamera before the first Update, so this initial value is not what
        /// the first frame sees.
        /// </summary>
        LoadState state = LoadState.CheckLauncherUpdateVersion;
        /// <summary>
        /// File counts from FileMgrCompare. m_CurPatchCount rises once per verified file.
        /// </summary>
        int m_TotalPatchCount;
        int m_CurPatchCount;
        /// <summary>
        /// Byte totals for the total progress bar. m_PreBytes is the sum of completed files,
        /// m_CurBytes adds the current file's partial share, and m_CurPatchSize is the current
        /// file's size from the server index.
        /// </summary>
        int m_TotalBytes;
        int m_CurBytes;
        int m_PreBytes;
        int m_CurPatchSize;
        /// <summary>
        /// Absolute Time.realtimeSinceStartup at which an error state retries. Zero means no retry
        /// is pending, which keeps a retry from firing twice.
        /// </summary>
        float m_ResetTime;
        /// <summary>
        /// Looked up under MainCanvas in Start. CheckUpdateState and ReflectionDll write to it, so
        /// the Version child must exist.
        /// </summary>
        UnityEngine.UI.Text m_VersionText;
        /// <summary>
        /// GameObject that receives the game assembly's MainMonoBehaviour component. It comes from
        /// the scene if found, otherwise loadDllScript creates it.
        /// </summary>
        public static GameObject s_MainMonoBhvObj = null;
        /// <summary>
        /// Time.time at Start. InitUpdate uses it to keep the first screen up for at least three
        /// seconds.
        /// </summary>
        float m_Timer;
        private int m_GetServerIniFailCounter = 0; //获取ServerIni文件失败的次数, 使用DNS或者IP,请求ServerIni文件时各自加1, 超过3次就不请求获取ServerIni文件而直接跳过更新
        /// <summary>
        /// The launcherui instance whose children InitLoadingUi binds. DestroyLoadingUi hides it.
        /// </summary>
        private GameObject m_LauncherUi;

        /// <summary>
        /// True when the chosen config base URL contains "alpha".
        /// </summary>
        public static bool s_EnvIsTest = false;
        /// <summary>
        /// From the remote config's "and" key. The force-quit button opens this URL.
        /// </summary>
        public static string m_ApkUrl;
        public static string m_IosUrl;

        /// <summary>
        /// Wraps the event as {"evt":..., "val":...} JSON and sends it as "onReportEvent" to this
        /// GameObject. A component on the same object must handle it, because SendMessage's default
        /// options log an error when nothing receives the message.
        /// </summary>
        public void ReportEvent(string evtId, string val)
        {
            JsonData json = new JsonData();
            json["evt"] = evtId;
            json["val"] = val;
            SendMessage("onReportEvent",JsonMapper.ToJson(json));
        }

        /// <summary>
        /// Runs before Start, so the channel is settled before Channel.Init and before Start logs
        /// and stores CHANNEL_ID.
        /// </summary>
        void Awake()
        {
            //检查是否需要设置渠道为steam
            string[] args = null; //命令行
            args = Environment.GetCommandLineArgs();
            foreach (string str in args)
            {
                if (str == "steam")
                {
                    // A "steam" argument only fills in an empty channel, so a channel set
                    // elsewhere takes precedence.
                    if(ChannelConfig.CHANNEL_ID == string.Empty){
                        ChannelConfig.CHANNEL_ID = "steam";
                    }
                }
            }

            /////提前到最开始调用
            Channel.Init();
        }

        // Use this for initialization
        void Start()
        {
            // Publishes the instance before anything else in Start can need it.
            s_Instance = this;
            m_FullCarema = GameObject.Find("fullCamera");
            
            //获取
            string[] args = null; //命令行
            args = Environment.GetCommandLineArgs();
            // args[0] is the executable path, so the flags are scanned only when at least one real
            // argument is present.
            if (args.Length > 1)
            {
                for (int index = 0; index < args.Length; index++)
                {
                    if (args[index] == "-skipupdate")
                    {
                        SKIP_UPDATA = true;
                        Debug.Log("-skipupdate");
                    }
                    else if (args[index] == "-skiplauncherupdate")
                    {
                        m_SkipLauncherUpdate = true;
                        Debug.Log("-skiplauncherupdate");
                    }
                    else if (args[index] == "-cdnurl")
                    {
                        // -cdnurl is honoured only when a value follows it. It also sets
                        // m_SkipLauncherUpdate, so loadConfig never overwrites the given URL with
                        // the remote "cdn" value.
                        if (index + 1 < args.Length)
                        {
                            m_SkipLauncherUpdate = true;
                            m_CdnUrl = args[index + 1];
                            Debug.Log("-cdnurl " + m_CdnUrl);
                        }
                    }
                }
            }
            Debug.Log("cmd=" + Environment.CommandLine);
            Debug.Log("CHANNEL_ID=" + ChannelConfig.CHANNEL_ID);

            // Reuses an existing DataComponent or adds one. It then stores the raw arguments under
            // "CMDS" and the channel under "CHANNELID" on this GameObject.
            DataComponent component = gameObject.GetComponent<DataComponent>();
            if (component == null)
            {
                component = gameObject.AddComponent<DataComponent>();
            }
            if (args != null)
            {
                component.AddObject("CMDS", args);
            }
            component.AddObject("CHANNELID", ChannelConfig.CHANNEL_ID);

            // -1 is SleepTimeout.NeverSleep, which keeps the screen awake while downloads run.
            Screen.sleepTimeout = -1;

            // Stalls on the RegetHttp path time out after 30 seconds instead of the default 120.
            if (USE_REGETHTTP)
            {
                TIMEOUT_CHECKER = 30.0f;
            }

            m_Timer = Time.time;
            Debug.Log("Application persistentDataPath Path>>> " + Application.persistentDataPath);
            Debug.Log("Application dataPath >>> " + Application.dataPath + " Time " + m_Timer);

            // First step of the chain: RefreshBgCamera, then RefreshLauncherUi, then
            // InitLoadingUi, then InitUpdate.
            SetState(LoadState.RefreshBgCamera);
            {//把版本号加到UI上
                //获取d5场景中主UI
                var canvasObj = UnityEngine.GameObject.Find("MainCanvas");
                // Without MainCanvas, m_VersionText stays null, and the later version writes in
                // CheckUpdateState and ReflectionDll would throw.
                if (canvasObj != null)
                {
                    //获取版本号控件
                    Transform versionObj = canvasObj.transform.FindChild("Version");
                    m_VersionText = versionObj.GetComponent<UnityEngine.UI.Text>();
                }
            }
            SetLoadingUiShow(false);
        }
        
        /// <summary>
        /// Uses a CanvasGroup so one alpha fades the whole subtree, adding the group if missing.
        /// Alpha is forced to 1 first, so a fade that is already running restarts from fully
        /// visible.
        /// </summary>
        public static void SetChildrenFadeOut(GameObject obj, float time = 0.3f)
        {
            if (obj != null)
            {
                CanvasGroup group = obj.GetComponent<CanvasGroup>();
                if (group == null)
                {
                    group = obj.AddComponent<CanvasGroup>();
                }
                group.alpha = 1;
                group.DOFade(0, time);
            }
        }
        
        /// <summary>
        /// Mirror of SetChildrenFadeOut. Alpha is forced to 0 and then tweened to 1 over time
        /// seconds.
        /// </summary>
        public static void SetChildrenFadeIn(GameObject obj,float time = 0.3f)
        {
            if (obj != null)
            {
                CanvasGroup group = obj.GetComponent<CanvasGroup>();
                if (group == null)
                {
                    group = obj.AddComponent<CanvasGroup>();
                }
                group.alpha = 0;
                group.DOFade(1, time);
            }
        }

        /// <summary>
        /// Shows exactly one random child of logos and fades it in, then repeats every five seconds
        /// until state becomes Finished. Random.Range with int arguments excludes the upper bound,
        /// so the index lies in [0, childCount). With no children nothing is shown, but the loop
        /// still reschedules.
        /// </summary>
        public void ShowRandomLogo(Transform logos)
        {
            if (logos == null)
                return;
            int index = Random.Range(0,logos.childCount);
            for (int i = 0; i < logos.childCount; ++i)
            {
                var child = logos.GetChild(i);
                bool showLogo = i == index;
                child.gameObject.SetActive(showLogo);
                if(showLogo)
                    SetChildrenFadeIn(child.gameObject);
            }
            // The DOTween delayed call keeps running on its own, independent of this component's
            // coroutines and of StopAllCoroutines.
            DOVirtual.DelayedCall(5, delegate()
            {
                if (state != LoadState.Finished)
                    ShowRandomLogo(logos);
            });
        }

        /// <summary>
        /// Loads the locally saved "bgloading" bundle from the AssetsBundles save path and puts its
        /// first prefab under MainBgSky/bg. Success, exception and load error all continue to
        /// RefreshLauncherUi. On a first install with no saved bundle, only the background is lost.
        /// </summary>
        IEnumerator RefreshBgCamera()
        {
            string filePath = FileMgr.GetLocalSavePath("AssetsBundles") + "/bgloading";
            string file = GetLocalFileHost() + filePath;
            Debug.Log("LLLLLLLLLLLLLoad Loading BgCameraFrom Path  " + file);
            using (WWW www = new WWW(file))
            {
                yield return www;
                if (www.isDone && string.IsNullOrEmpty(www.error))
                {
                    try
                    {
                        AssetBundle bundle = www.assetBundle;
                        // The first asset is taken to be the prefab. Any other type makes the cast
                        // null, Instantiate throws, and the catch below still moves on.
                        UnityEngine.Object[] data = bundle.LoadAllAssets();
                        GameObject bglooading = Instantiate(data[0] as GameObject);
                        bglooading.SetActive(true);
                        bglooading.name = "BgLoading";
                        // Unload(false) frees the bundle but keeps the instantiated object alive.
                        bundle.Unload(false);
                        GameObject bg_sky = GameObject.Find("MainBgSky");
                        bg_sky.SetActive(true);
                        var bg =bg_sky.transform.FindChild("bg").transform;
                        // Removes any earlier BgLoading child so repeated loads do not stack
                        // backgrounds.
                        var subbg = bg.FindChild("BgLoading");
                        if (subbg != null)
                            Destroy(subbg.gameObject);
                        bglooading.transform.SetParent(bg, false);
                        bglooading.transform.localPosition = new Vector3(0, 0, 0);
                        SetState(LoadState.RefreshLauncherUi);
                        ShowRandomLogo(bglooading.transform.Find("Logos"));
                    }
                    catch (Exception e)
                    {
                        Debug.Log(e.ToString());
                        SetState(LoadState.RefreshLauncherUi);
                    }
                }
                else
                {
                    SetState(LoadState.RefreshLauncherUi);
                }
            }
        }

        void SetLoadingUiShow(bool show)
        {
        }

        /// <summary>
        /// Replaces the scene's launcherui with the copy from the saved "launcherui" bundle. On any
        /// failure it falls back to the object already in the scene, and every path ends in
        /// InitLoadingUi.
        /// </summary>
        IEnumerator ReLoadLoadingUi()
        {
            string filePath = FileMgr.GetLocalSavePath("AssetsBundles") + "/launcherui";
            string file = GetLocalFileHost() + filePath;
            using (WWW www = new WWW(file))
            {
                yield return www;
                if (www.isDone && string.IsNullOrEmpty(www.error))
                {
                    try
                    {
                        AssetBundle bundle = www.assetBundle;
                        UnityEngine.Object[] data = bundle.LoadAllAssets();
                        m_LauncherUi = GameObject.Find("launcherui");
                        if (m_LauncherUi != null)
                        {
                            // Destroy takes effect at the end of the frame. The new instance is
                            // assigned right after, so later lookups go through m_LauncherUi
                            // rather than by name.
                            Destroy(m_LauncherUi);
                        }
                        GameObject go = Instantiate(data[0] as GameObject);
                        go.SetActive(true);
                        SetLoadingUiShow(false);
                        go.name = "launcherui";
                        m_LauncherUi = go;
                        bundle.Unload(false);
                        // InitLoadingUi runs 0.1 s later, after the frame in which the old
                        // instance was destroyed.
                        DOVirtual.DelayedCall(0.1f, delegate()
                        {
                            InitLoadingUi();
                        });
                    }
                    catch (Exception e)
                    {
                        Debug.Log(e.ToString());
                        InitLoadingUi();
                    }
                }
                else
                {
                    InitLoadingUi();
                }
            }
        }

        /// <summary>
        /// Only deactivates the UI. The object and the cached handles remain.
        /// </summary>
        private void DestroyLoadingUi()
        {
            if (m_LauncherUi != null)
            {
                m_LauncherUi.SetActive(false);
            }
        }

        /// <summary>
        /// Binds every UI handle by child name and wires the popup buttons, then resets progress
        /// and calls InitUpdate. The Loading children are required. NetWorkAlert, QuitAlert and
        /// ForceQuitAlert are optional, but each one that exists must contain its buttons.
        /// </summary>
        private void InitLoadingUi()
        {
            // Covers the fallback paths where the bundle did not load and the scene's own
            // launcherui is used.
            if (m_LauncherUi == null)
            {
                m_LauncherUi = GameObject.Find("launcherui");
            }
            SetLoadingUiShow(true);
            Transform loadingObj = m_LauncherUi.transform.FindChild("Loading");
            m_Tip = (RectTransform)loadingObj.FindChild("TipStr");
            m_Title = loadingObj.FindChild("Text");
            m_Text_Error = loadingObj.FindChild("Text_Error");
            m_Slider_Cur = loadingObj.FindChild("Slider_Cur");
            m_Slider_Total = loadingObj.FindChild("Slider_Total");
            m_Text_CurProgress = loadingObj.FindChild("Text_CurProgress");
            m_Text_TotalProgress = loadingObj.FindChild("Text_TotalProgress");
            m_NetWorkAlert = m_LauncherUi.transform.FindChild("NetWorkAlert");
            if (m_NetWorkAlert != null)
            {
                m_AlertText1 = m_NetWorkAlert.FindChild("Alert");
                m_AlertText2 = m_NetWorkAlert.FindChild("Alert2");
                m_AlertKeepOn = m_NetWorkAlert.FindChild("Keepon");
                m_AlertCancel = m_NetWorkAlert.FindChild("Cancel");
                {
                    UnityEngine.UI.Button button = m_AlertKeepOn.GetComponent<UnityEngine.UI.Button>();
                    if (button != null)
                    {
                        // RemoveAllListeners clears only listeners added from code, not ones set
                        // in the inspector, so a repeated bind does not stack handlers.
                        button.onClick.RemoveAllListeners();
                        button.onClick.AddListener(delegate()
                        {
                            m_NetWorkAlert.gameObject.SetActive(false);
                            // Continue: hides the popup and calls BeginToLoadPath(false), which
                            // skips the mobile-data question and moves to LoadFiles.
                            BeginToLoadPath(false);
                        });
                    }
                }
                {
                    UnityEngine.UI.Button button = m_AlertCancel.GetComponent<UnityEngine.UI.Button>();
                    if (button != null)
                    {
                        button.onClick.RemoveAllListeners();
                        button.onClick.AddListener(delegate()
                        {
                            // Cancel does not close the popup. DropLoadPath switches to the second
                            // text and hides both buttons, so the update does not proceed from
                            // this popup.
                            DropLoadPath();
                        });
                    }
                }
                m_NetWorkAlert.gameObject.SetActive(false);
            }

            m_QuitAlert = m_LauncherUi.transform.FindChild("QuitAlert");
            if (m_QuitAlert != null)
            {
                Transform quit = m_QuitAlert.FindChild("Quit");
                Transform cancel = m_QuitAlert.FindChild("Cancel");

                {
                    UnityEngine.UI.Button button = quit.GetComponent<UnityEngine.UI.Button>();
                    if (button != null)
                    {
                        button.onClick.RemoveAllListeners();
                        // Confirming quits the application.
                        button.onClick.AddListener(delegate()
                        {
                            Application.Quit();
                        });
                    }
                }
                {
                    UnityEngine.UI.Button button = cancel.GetComponent<UnityEngine.UI.Button>();
                    if (button != null)
                    {
                        button.onClick.RemoveAllListeners();
                        // Cancel only hides the popup. Update shows it again on the next Escape
                        // press.
                        button.onClick.AddListener(delegate()
                        {
                            m_QuitAlert.gameObject.SetActive(false);
                        });
                    }
                }
                m_QuitAlert.gameObject.SetActive(false);
            }

            m_ForceQuitAlert = m_LauncherUi.transform.FindChild("ForceQuitAlert");
            if (m_ForceQuitAlert != null)
            {
                Transform quit = m_ForceQuitAlert.FindChild("Quit");
                {
                    UnityEngine.UI.Button button = quit.GetComponent<UnityEngine.UI.Button>();
                    if (button != null)
                    {
                        button.onClick.RemoveAllListeners();
                        button.onClick.AddListener(delegate()
                        {
                            // Opens the APK URL and quits one second later rather than in the same
                            // frame as OpenURL.
                            string Url = m_ApkUrl;
                            Debug.Log("OOOpen Url= " + Url);
                            Application.OpenURL(Url);
                            DOVirtual.DelayedCall(1, delegate()
                            {
                                Application.Quit();
                            });
                        });
                    }
                }
                m_ForceQuitAlert.gameObject.SetActive(false);
            }
            // At startup m_PreBytes and m_CurPatchSize are 0, so this sets both bars to zero
            // progress and, with m_TotalBytes 0, the total slider to full.
            UpdateProgress(0);
            InitUpdate();

        }

        /// <summary>
        /// The wait is three seconds minus the time since Start, clamped at zero. For example, if
        /// the UI is ready 1.2 s after Start, the callback waits 1.8 s; a retry long after startup
        /// runs at once. The callback then either skips to ReflectionDll or starts loadConfig.
        /// </summary>
        void InitUpdate()
        {
            Debug.Log("CCCTimee >>> " + Time.time);
            float delay = 3.0f - (Time.time - m_Timer);
            if (delay < 0)
            {
                delay = 0.0f;
            }
            DOVirtual.DelayedCall(delay, delegate()
            {
                var warningObj = GameObject.Find("TopInterfaceCanvas/Warning");
                if(warningObj != null){
                    Destroy(warningObj);
                }
                ReportEvent("STEP", "Launch");
                // Idle stops Update from re-running an error case. When called from
                // LoadConfigError, m_ResetTime is already 0, so that case cannot fire again during
                // the wait anyway.
                SetState(LoadState.Idle);
                SetTitle("检测配置");
                SetError(string.Empty);
                if (SKIP_UPDATA)
                {
                    SetTip("跳过更新");
                    SetState(LoadState.ReflectionDll);
                }
                else
                {
                    StartCoroutine(loadConfig());
                }
            });

        }

        /// <summary>
        /// These setters require InitLoadingUi to have bound their handles.
        /// </summary>
        void SetTip(string str)
        {
            m_Tip.GetComponent<UnityEngine.UI.Text>().text = str;
        }

        void SetTitle(string str)
        {
            m_Title.GetComponent<UnityEngine.UI.Text>().text = str;
        }

        /// <summary>
        /// An empty string clears the error label. Any other text is also logged as an error.
        /// </summary>
        void SetError(string str)
        {
            m_Text_Error.GetComponent<UnityEngine.UI.Text>().text = str;
            if (str.Length > 0)
            {
                Debug.LogError(str);
            }
        }

        /// <summary>
        /// Takes 0..1. The label truncates, so 0.999 shows "99%".
        /// </summary>
        void SetCurProgress(float progress)
        {
            m_Slider_Cur.GetComponent<UnityEngine.UI.Slider>().value = progress;
            m_Text_CurProgress.GetComponent<UnityEngine.UI.Text>().text = ((int)(progress * 100)).ToString() + "%";
        }
        /// <summary>
        /// The ratio is current bytes over total bytes. For example, 3,000,000 of 12,000,000 gives
        /// 0.25 and a label of "25%". When the total is zero or reached, only the slider is set to
        /// full and the label keeps its last text.
        /// </summary>
        void SetTotalProgress()
        {
            if (m_TotalBytes == 0 || m_CurBytes >= m_TotalBytes)
            {
                m_Slider_Total.GetComponent<UnityEngine.UI.Slider>().value = 1.0f;
            }
            else
            {
                float progress = (float)m_CurBytes / (float)m_TotalBytes;
                m_Text_TotalProgress.GetComponent<UnityEngine.UI.Text>().text = "读取中" + ((int)(progress * 100)).ToString() + "%";
                m_Slider_Total.GetComponent<UnityEngine.UI.Slider>().value = progress;
            }
        }

        /// <summary>
        /// Platform folder inserted into every remote path; it always returns "/windows".
        /// </summary>
        string GetPlatformStr()
        {
            string str = "/windows";
            return str;
        }
        /// <summary>
        /// Seconds until the next stall check in InLoading. It is reset to 1.0 after each check.
        /// </summary>
        float m_LoadingProgressCheckTimer = 0.0f;
        /// <summary>
        /// File held back while a closed RegetHttp transfer finishes. WaitingDownLoadThread uses it
        /// to start the next download.
        /// </summary>
        string m_WtSubPath;
        string m_WtFname;
        float m_MobileScreenFitTime = 0.0f;

        /// <summary>
        /// Two reads. LauncherConfig.json from streaming assets gives the base URL, CDN_URL or
        /// CDN_IP depending on USE_CDN_IP. The channel, platform and launcher version are then
        /// appended, and the remote JSON is fetched. Success moves to CheckLauncherUpdateVersion;
        /// any error sets LoadConfigError with a five-second retry.
        /// </summary>
        IEnumerator loadConfig()
        {
            if (m_SkipLauncherUpdate == true)
            {
                SetTip("Cmd Skip LauncherUpdate Version");
                SetState(LoadState.CheckGameVersion);
            }
            else
            {
                var url = string.Empty;
                string file = FileMgr.GetStreamingAssetsPath("LauncherConfig.json");
                Debug.Log("====== Local Location Config " + file);
                using (WWW lcwww = new WWW(file))
                {
                    yield return lcwww;
                    if (lcwww.isDone && string.IsNullOrEmpty(lcwww.error))
                    {
                        try
                        {
                            var configstr = lcwww.text;
                            JsonData lcJsonData = JsonMapper.ToObject(configstr);
                            if (!USE_CDN_IP)
                            {
                                url = lcJsonData["CDN_URL"].ToString();
                            }
                            else
                            {
                                url = lcJsonData["CDN_IP"].ToString();
                            }
                            // s_EnvIsTest follows the base URL chosen on this attempt, so it can
                            // differ between the DNS and IP attempts.
                            s_EnvIsTest = url.Contains("alpha"); 

                            // The channel id is appended directly to the configured value, so that
                            // value must end ready to take it as a query value. plat is the
                            // RuntimePlatform enum as an integer; for example, WindowsPlayer is 2.
                            url += ChannelConfig.CHANNEL_ID + "&plat=" + (int)Application.platform +
                                   "&ver=" + S_LAUNCHER_VER;
                        }
                        catch (Exception)
                        {
                            SetErrorState(LoadState.LoadConfigError, 5.0f);
                            SetError("Read Config00 Error:" + (lcwww.error != null ? lcwww.error : string.Empty));
                        }
                    }
                    else
                    {
                        SetErrorState(LoadState.LoadConfigError, 5.0f);
                        SetError("Read Config11 Error:" + (lcwww.error != null ? lcwww.error : string.Empty));
                    }
                }
                Debug.Log("====== GetUrlContent url=" + url);
                using (WWW www = new WWW(url))
                {
                    yield return www;
                    if (www.isDone && string.IsNullOrEmpty(www.error))
                    {
                        try
                        {
                            string str = www.text;
                            m_ConfigData = JsonMapper.ToObject(str);
                            // "cdn" and "and" are required. LitJson throws for a missing key, and
                            // the catch below turns that into LoadConfigError.
                            m_CdnUrl = m_ConfigData["cdn"].ToString();
                            m_ApkUrl = m_ConfigData["and"].ToString();
                            // "ios" and "cdnIp" are optional. When absent, the earlier values are
                            // kept.
                            if (m_ConfigData.Keys.Contains("ios"))
                            {
                                m_IosUrl = m_ConfigData["ios"].ToString();
                            }
                            if (m_ConfigData.Keys.Contains("cdnIp"))
                            {
                                m_CdnIp = m_ConfigData["cdnIp"].ToString();
                            }
                            var evt = "loadConfigOkDNS";
                            if (USE_CDN_IP)
                            {
                                evt = "loadConfigOkIP";
                            }
                            ReportEvent("STEP", evt);
                            // Success resets the retry state: later requests go back to the DNS
                            // URL, and the failure count starts over.
                            USE_CDN_IP = false;
                            m_GetServerIniFailCounter = 0;
                            SetState(LoadState.CheckLauncherUpdateVersion);
                        }
                        catch (Exception)
                        {
                            SetErrorState(LoadState.LoadConfigError, 5.0f);
                            SetError("Read Config22 Error:" + (www.error != null ? www.error : string.Empty));
                        }
                    }
                    else
                    {

                        SetErrorState(LoadState.LoadConfigError, 5.0f);
                        SetError("Read Config33 Error:" + (www.error != null ? www.error : string.Empty));
                    }
                }
            }
        }

        /// <summary>
        /// Hides both buttons and shows both texts, leaving the popup open with no action.
        /// </summary>
        public void DropLoadPath()
        {
            m_AlertText2.gameObject.SetActive(true);
            m_AlertText1.gameObject.SetActive(true);
            m_AlertKeepOn.gameObject.SetActive(false);
            m_AlertCancel.gameObject.SetActive(false);
        }
        /// <summary>
        /// Asks only when needAsk is true, the device is on carrier data and the popup exists. The
        /// size uses integer division by 1000; for example, 2,500,999 bytes shows "2500KB".
        /// Otherwise it goes straight to LoadFiles. VerifySavedFile calls this with the default
        /// false, so the question appears only when a stage begins.
        /// </summary>
        public void BeginToLoadPath(bool needAsk = false)
        {
            if (needAsk && Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork && m_NetWorkAlert != null)
            {
                m_NetWorkAlert.gameObject.SetActive(true);
                m_AlertText2.gameObject.SetActive(false);
                m_AlertText1.gameObject.SetActive(true);
                m_AlertKeepOn.gameObject.SetActive(true);
                m_AlertCancel.gameObject.SetActive(true);
                UnityEngine.UI.Text text = m_AlertText1.GetComponent<UnityEngine.UI.Text>();
                text.text = "当前为流量模式，是否要下载补丁？补丁大小:" + m_TotalBytes / 1000 + "KB";
            }
            else
            {
                SetState(LoadState.LoadFiles);
            }
        }

        /// <summary>
        /// Logs every transition as "old -&gt; new".
        /// </summary>
        public void SetState(LoadState newState)
        {
            Debug.Log("state: " + state.ToString() + " -> " + newState.ToString());
            state = newState;
        }
        /// <summary>
        /// Stores the retry moment on the unscaled clock. For example, at realtime 42.0 with
        /// resetTime 5 the matching Update case acts once realtime reaches 47.0.
        /// </summary>
        public void SetErrorState(LoadState newErrorState, float resetTime)
        {
            Debug.Log("state: " + state.ToString() + " -> " + newErrorState.ToString());
            state = newErrorState;
            m_ResetTime = resetTime + Time.realtimeSinceStartup;
        }
        /// <summary>
        /// WWW of the current LoadAssetAndSave. InLoading reads its progress, and LoadFiles sets it
        /// to null after stopping coroutines.
        /// </summary>
        WWW m_CurWWW = null;
        /// <summary>
        /// Prepares InLoading for one file: resets the stall counters, sets the byte baseline to
        /// the completed bytes, and shows the path with its size. It then starts either a RegetHttp
        /// transfer or the LoadAssetAndSave coroutine against the CDN URL or the IP.
        /// </summary>
        void SwitchToInLoading(string subPath, string fname)
        {
            m_LoadingProgressCheckTimer = 1.0f;
            SetState(LoadState.InLoading);
            SetError(string.Empty);
            m_LoadingTimeOut = TIMEOUT_CHECKER;
            m_PreProgress = -1.0f;
            m_CurBytes = m_PreBytes;
            SetCurProgress(0.0f);
            SetTotalProgress();
            SetTip(m_SubDirName + subPath + fname + "(" + GetSizeString(m_CurPatchSize) + ")");
            var cdnUrl = m_CdnUrl;
            if (USE_CDN_IP)
            {
                cdnUrl = m_CdnIp;
            }
            if (USE_REGETHTTP)
            {
                // When SetFileDownLoadSign returns true the local index is flushed. Otherwise the
                // file's RegetHttp temp file is deleted before the transfer starts.
                if (localFileMgr.SetFileDownLoadSign(subPath, fname, serverFileMgr))
                {
                    localFileMgr.FlushConfig(FileMgr.GetLocalSavePathOfFilesIni(m_SubDirName));
                }
                else
                {
                    DeleteDownLoadTempFile(subPath, fname);
                }
                string FurlTest = cdnUrl + m_SubDirName + GetPlatformStr() + subPath + fname;
                // Only spaces are escaped; other characters in the path are sent as they are.
                FurlTest = FurlTest.Replace(" ", "%20");
                Debug.Log("Open URL:  " + FurlTest);
                int flength = serverFileMgr.GetFileSizeFromConfig(subPath, fname);
                m_CurRegetHttp = new RegetHttp(subPath, fname, flength);
                m_CurRegetHttp.Download(FurlTest, FileMgr.GetLocalSavePath(m_SubDirName), fname);
            }
            else
            {
                StartCoroutine(LoadAssetAndSave(cdnUrl + m_SubDirName + GetPlatformStr(), subPath, fname));
            }
        }
        /// <summary>
        /// Total bytes are the completed bytes plus this file's share. For example, m_PreBytes
        /// 400,000 plus 0.5 × a 200,000-byte file gives 500,000.
        /// </summary>
        public void UpdateProgress(float progress)
        {
            m_CurBytes = m_PreBytes + (int)(progress * m_CurPatchSize);
            SetCurProgress(progress);
            SetTotalProgress();
        }
        void Update()
        {
            // Runs every frame outside the editor while auto-fit is on, so a FullCameraActive
            // coroutine starts each frame.
            if (!Application.isEditor && m_WinAutoSetWinSize)
            {
                AutoFitMobileScreenResolution();
            }
            if (m_QuitAlert != null)
            {
                // Escape shows the quit popup. A second Escape while it is shown calls
                // Application.CancelQuit.
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    if (m_QuitAlert.gameObject.activeInHierarchy)
                    {
                        Application.CancelQuit();
                    }
                    else
                    {
                        m_QuitAlert.gameObject.SetActive(true);
                    }
                }
            }
            switch (state)
            {
                // The three Check states differ only in title and stage name. Each one sets Idle
                // before starting loadServerFileMgr, so the coroutine starts once. Each also
                // clears both file managers, so stale managers from the previous stage are not
                // reused.
                case LoadState.CheckLauncherUpdateVersion:
                    SetTitle("检测更新器版本");
                    SetTip(string.Empty);
                    SetError(string.Empty);
                    SetState(LoadState.Idle);
                    serverFileMgr = null;
                    localFileMgr = null;
                    m_SubDirName = "LauncherUpdate";
                    StartCoroutine(loadServerFileMgr());
                    break;
                case LoadState.CheckLauncherSelfVersion:
                    SetTitle("检测客户端版本");
                    SetTip(string.Empty);
                    SetError(string.Empty);
                    SetState(LoadState.Idle);
                    serverFileMgr = null;
                    localFileMgr = null;
                    m_SubDirName = "Launcher";
                    StartCoroutine(loadServerFileMgr());
                    break;
                case LoadState.CheckGameVersion:
                    SetTitle("检测游戏版本");
                    SetTip(string.Empty);
                    SetError(string.Empty);
                    SetState(LoadState.Idle);
                    serverFileMgr = null;
                    localFileMgr = null;
                    m_SubDirName = "AssetsBundles";
                    StartCoroutine(loadServerFileMgr());
                    break;
                // After Close, the next file starts only once the old transfer reports completion.
                case LoadState.WaitingDownLoadThread:
                    if (USE_REGETHTTP && m_CurRegetHttp != null && m_CurRegetHttp.m_HasComplete)
                    {
                        m_CurRegetHttp = null;
                        SwitchToInLoading(m_WtSubPath, m_WtFname);
                    }
                    break;
                // Asks the local index for the next file that still needs downloading. A null name
                // means the stage is complete. StopAllCoroutines ends any running
                // LoadAssetAndSave, and also every other coroutine on this component, including
                // pending DelayCall callbacks.
                case LoadState.LoadFiles:
                    m_CurPatchSize = 0;
                    string disk_subPath;
                    string disk_fname = localFileMgr.GetUpdateFilePath(out disk_subPath);
                    if (disk_fname != null)
                    {
                        m_CurPatchSize = serverFileMgr.GetFileSizeFromConfig(disk_subPath, disk_fname);
                    }
                    StopAllCoroutines();
                    m_CurWWW = null;
                    if (disk_fname == null)
                    {
                        // Stage complete: the server version is written into the local index and
                        // saved, and the counters jump to their totals so the total bar shows
                        // full.
                        localFileMgr.SetVerNum(serverFileMgr.GetVerNum());
                        localFileMgr.FlushConfig(FileMgr.GetLocalSavePathOfFilesIni(m_SubDirName));
                        SetError(string.Empty);
                        SetState(LoadState.LoadPatchOK);
                        ReportEvent("STEP", "DownPatchEnd");

                        m_CurPatchCount = m_TotalPatchCount;
                        m_CurBytes = m_TotalBytes;
                        m_PreBytes = m_TotalBytes;
                        SetTotalProgress();
                        SetTip("下载完成");
                    }
                    else if (USE_REGETHTTP)
                    {
                        if (m_CurRegetHttp != null)
                        {
                            m_CurRegetHttp.Close();
                            SetState(LoadState.WaitingDownLoadThread);
                            m_WtSubPath = disk_subPath;
                            m_WtFname = disk_fname;
                        }
                        else
                        {
                            SwitchToInLoading(disk_subPath, disk_fname);
                        }
                    }
                    else
                    {
                        SwitchToInLoading(disk_subPath, disk_fname);
                    }
                    break;
                // Once a second the current progress is compared with the last sample. An
                // unchanged sample subtracts the just-reset 1.0, so 120 unchanged checks (30 on
                // the RegetHttp path) trigger a restart. The restart goes through
                // BeginToLoadPath(false) to LoadFiles, which repeats the same file because it is
                // not yet marked done.
                case LoadState.InLoading:
                    m_LoadingProgressCheckTimer -= Time.deltaTime;
                    if (m_LoadingProgressCheckTimer < 0.0f)
                    {
                        m_LoadingProgressCheckTimer = 1.0f;
                        if (USE_REGETHTTP)
                        {
                            if (m_CurRegetHttp != null)
                            {
                                if (m_PreProgress == m_CurRegetHttp.m_Progress)
                                {
                                    m_LoadingTimeOut -= m_LoadingProgressCheckTimer;
                                }
                                else
                                {
                                    // RegetHttp progress is treated as a percentage and scaled to
                                    // the 0..1 range that UpdateProgress expects.
                                    UpdateProgress(m_CurRegetHttp.m_Progress / 100);
                                    m_LoadingTimeOut = TIMEOUT_CHECKER;
                                }
                                m_PreProgress = m_CurRegetHttp.m_Progress;

                                if (m_CurRegetHttp.m_HasComplete)
                                {
                                    UpdateProgress(m_CurRegetHttp.m_Progress / 100);
                                    // Completion is handled in the same check, so verification
                                    // runs at most one second after the transfer ends.
                                    VerifySavedFile(m_CurRegetHttp.m_SubPath, m_CurRegetHttp.m_Fname, m_CurRegetHttp.m_Length, m_CurRegetHttp.m_Url);
                                }
                            }
                            else
                            {
                                m_LoadingTimeOut -= m_LoadingProgressCheckTimer;
                            }
                            if (m_LoadingTimeOut <= 0)
                            {
                                SetTip("下载超时");
                                BeginToLoadPath(false);
                            }
                        }
                        else
                        {
                            if (m_CurWWW != null)
                            {
                                if (m_PreProgress == m_CurWWW.progress)
                                {
                                    m_LoadingTimeOut -= m_LoadingProgressCheckTimer;
                                }
                                else
                                {
                                    UpdateProgress(m_CurWWW.progress);
                                    m_LoadingTimeOut = TIMEOUT_CHECKER;
                                }
                                m_PreProgress = m_CurWWW.progress;
                            }
                            else
                            {
                                m_LoadingTimeOut -= m_LoadingProgressCheckTimer;
                            }
                            if (m_LoadingTimeOut <= 0)
                            {
                                SetTip("下载超时");
                                BeginToLoadPath(false);
                            }
                        }
                    }
                    break;
                // Removes local files that are no longer listed and saves the server version. The
                // next state depends on the stage: LauncherUpdate goes to Finished, which starts
                // the updater; Launcher goes to StartLauncherUpdate; AssetsBundles goes to
                // ReflectionDll.
                case LoadState.LoadPatchOK:
                    SetTitle("更新完成");
                    SetError(string.Empty);
                    FileMgr.FileMgrDelUnUsedForLocal(localFileMgr, serverFileMgr, m_SubDirName);
                    localFileMgr.SetVerNum(serverFileMgr.GetVerNum());
                    localFileMgr.FlushConfig(FileMgr.GetLocalSavePathOfFilesIni(m_SubDirName));

                    ReportEvent("STEP", "UpdatePatchEnd");

                    // m_SubDirName still names the stage here, because only CheckUpdateState's
                    // early branches clear it.
                    if (m_SubDirName == "LauncherUpdate")
                    {
                        SetState(LoadState.Finished);
                    }
                    else if (m_SubDirName == "Launcher")
                    {
                        SetState(LoadState.StartLauncherUpdate);
                    }
                    else
                    {
                        SetState(LoadState.ReflectionDll);
                    }
                    break;
                // Each one-shot state sets Idle right after starting its coroutine, so the next
                // frame does not start it again.
                case LoadState.RefreshBgCamera:
                    ReportEvent("STEP", "Warning");
                    StartCoroutine(RefreshBgCamera());
                    SetState(LoadState.Idle);
                    break;
                case LoadState.RefreshLauncherUi:
                    StartCoroutine(ReLoadLoadingUi());
                    SetState(LoadState.Idle);
                    break;
                // Final step. It writes the version label, hides the launcher UI, finds the host
                // object, starts loadDllScript and moves to Finished while the load is still
                // running.
                case LoadState.ReflectionDll:
                    if (SKIP_UPDATA)
                    {
                        m_VersionText.text = "SkipCheck";
                    }
                    // When set, localFileMgr's version overwrites the "SkipCheck" text. When
                    // SKIP_UPDATA was set before any stage ran, it is still null and the text
                    // stays.
                    if (localFileMgr != null)
                    {
                        m_VersionText.text = "V" + localFileMgr.GetVerNum();

                    }
                    DestroyLoadingUi();
                    {
                        var mainMonoObj = GameObject.Find("MainMonoBehaviour");
                        if(mainMonoObj != null){
                            Transform mainObj = mainMonoObj.transform.FindChild("main");
                            if (mainObj != null)
                            {
                                s_MainMonoBhvObj = mainObj.gameObject;
                            }
                        }
                    }
                    StartCoroutine(loadDllScript());
                    ReportEvent("STEP", "LoadGameDll");
                    SetState(LoadState.Finished);
                    break;
                // Acts only in the Launcher stage. It starts LauncherUpdate.exe with the same
                // command line and quits. Exit is set first, so this runs once. The argument
                // string begins with args[0] and joins values with spaces without quoting, so an
                // argument containing spaces arrives split.
                case LoadState.StartLauncherUpdate:
                    if (m_SubDirName == "Launcher")
                    {
                        SetState(LoadState.Exit);
                        SetTitle("启动更新器");
                        SetTip(string.Empty);
                        string procArgs = string.Empty;
                        string[] args = null; //命令行
                        args = System.Environment.GetCommandLineArgs();
                        if (args.Length > 1)
                        {
                            for (int index = 0; index < args.Length; index++)
                            {
                                procArgs += args[index] + " ";
                            }
                        }

                        // The updater path is relative to the data folder and uses its own folder
                        // as the working directory.
                        SysProcess.Start(new ProcessStartInfo()
                        {
                            FileName = Application.dataPath + "/../LauncherUpdate/windows/LauncherUpdate.exe",
                            Arguments = procArgs,
                            WorkingDirectory = Application.dataPath + "/../LauncherUpdate/windows"
                        });

                        Application.Quit();
                    }
                    break;
                // Only the LauncherUpdate stage starts the updater here. For the other stages
                // Finished is the end state, and each later frame does nothing.
                case LoadState.Finished:
                    if (m_SubDirName == "LauncherUpdate")
                    {
                        SetState(LoadState.Exit);
                        SetTitle("启动更新器");
                        SetTip(string.Empty);
                        string procArgs = string.Empty;
                        string[] args = null; //命令行
                        args = System.Environment.GetCommandLineArgs();
                        if (args.Length > 1)
                        {
                            for (int index = 0; index < args.Length; index++)
                            {
                                procArgs += args[index] + " ";
                            }
                        }

                        SysProcess.Start(new ProcessStartInfo()
                        {
                            FileName = Application.dataPath + "/../LauncherUpdate/windows/LauncherUpdate.exe",
                            Arguments = procArgs,
                            WorkingDirectory = Application.dataPath + "/../LauncherUpdate/windows"
                        });
                        
                        Application.Quit();
                    }

                    break;
                // After the wait, this retry flips between DNS and IP and counts the failure. Once
                // the limit is passed it sets SKIP_UPDATA, so InitUpdate goes straight to
                // ReflectionDll.
                case LoadState.LoadConfigError:
                    if (m_ResetTime > 0 && Time.realtimeSinceStartup >= m_ResetTime)
                    {
                        Debug.Log("ResetAfterError state=" + state.ToString());
                        m_ResetTime = 0;
                        USE_CDN_IP = !USE_CDN_IP;
                        // The post-increment compares the old value. After a reset, values 0 to 3
                        // retry, and the fifth consecutive failure (old value 4) takes the skip
                        // branch.
                        if (m_GetServerIniFailCounter++ > 3)
                        {
                            SKIP_UPDATA = true;
                            SetTip("检查资源更新失败,跳过更新!");
                            ReportEvent("STEP", "NetErrorSkipUpdate");
                        }
                        InitUpdate();
                        ReportEvent("STEP", "LoadConfigError");
                    }
                    break;
                // Same limit as above, but the skip goes directly to ReflectionDll. Otherwise the
                // same stage restarts. m_SubDirName is cleared because each Check state sets it
                // again.
                case LoadState.LoadServerFilesIniError:
                    if (m_ResetTime > 0 && Time.realtimeSinceStartup >= m_ResetTime)
                    {
                        Debug.Log("ResetAfterError state=" + state.ToString());
                        m_ResetTime = 0;
                        USE_CDN_IP = !USE_CDN_IP;
                        if (m_GetServerIniFailCounter++ > 3)
                        {
                            USE_CDN_IP = false;
                            SetState(LoadState.ReflectionDll);
                            ReportEvent("STEP", "NetErrorSkipUpdate2");
                        }
                        else
                        {
                            if (m_SubDirName == "LauncherUpdate")
                            {
                                m_SubDirName = string.Empty;
                                SetState(LoadState.CheckLauncherUpdateVersion);
                            }
                            else if (m_SubDirName == "Launcher")
                            {
                                m_SubDirName = string.Empty;
                                SetState(LoadState.CheckLauncherSelfVersion);
                            }
                            else
                            {
                                m_SubDirName = string.Empty;
                                SetState(LoadState.CheckGameVersion);
                            }
                            ReportEvent("STEP", "ReCheckGameVersion");
                        }
                    }
                    break;
                // A failed download or save restarts from InitUpdate, including the config fetch,
                // and always uses the DNS URL. This case does not increment the failure counter.
                case LoadState.LoadPatchError:
                    if (m_ResetTime > 0 && Time.realtimeSinceStartup >= m_ResetTime)
                    {
                        m_ResetTime = 0;
                        USE_CDN_IP = false;
                        InitUpdate();
                        ReportEvent("STEP", "LoadPatchError3");
                    }
                    break;
            }
        }

        /// <summary>
        /// Fetches the current stage's server files.ini, then the saved local one through a file
        /// URL, and calls CheckUpdateState. Each half runs only while state is below Idle_Max. An
        /// error state set on the way skips the rest, which relies on the error states sorting
        /// after Idle_Max in LoadState.
        /// </summary>
        IEnumerator loadServerFileMgr()
        {
            string file = m_CdnUrl + m_SubDirName + GetPlatformStr() + "/files.ini";
            if (USE_CDN_IP)
            {
                file = m_CdnIp + m_SubDirName + GetPlatformStr() + "/files.ini";
            }
            Debug.Log("====== Server files.ini url=" + file);
            using (WWW www = new WWW(file))
            {
                yield return www;
                if (www.isDone && string.IsNullOrEmpty(www.error))
                {
                    string str = www.text;
                    // An empty response sets the error state. The Idle_Max check below then stops
                    // parsing and skips the local read.
                    if (str == null || str == string.Empty)
                    {
                        SetErrorState(LoadState.LoadServerFilesIniError, 5.0f);
                        SetError("LoadServerFilesIniError");
                    }
                    if (state < LoadState.Idle_Max)
                    {
                        serverFileMgr = new FileMgr();
                        // Parse failure is treated the same as a failed download.
                        if (!serverFileMgr.InitWithString(str))
                        {
                            SetErrorState(LoadState.LoadServerFilesIniError, 5.0f);
                            SetError("LoadServerFilesIniError");
                            ReportEvent("STEP", "GetServerFileConfigJsonError");
                        }else{
                            var evt = "loadServerFileMgrDNS";
                            if (USE_CDN_IP)
                            {
                                evt = "loadServerFileMgrIP";
                            }
                            ReportEvent("STEP", evt);
                            // A good server index clears the failure count shared with the config
                            // retries.
                            m_GetServerIniFailCounter = 0;

                            Debug.Log("======GetServer File Infor Finished m_SubDirName=" + m_SubDirName);
                        }
                    }
                }
                else
                {
                    SetErrorState(LoadState.LoadServerFilesIniError, 5.0f);
                    SetError("LoadServerFilesIniError:" + (www.error != null ? www.error : string.Empty));
                }
            }
            if (state < LoadState.Idle_Max)
            {
                string pathFirst = FileMgr.GetLocalSavePathOfFilesIni(m_SubDirName);
                string localfile = GetLocalFileHost() + pathFirst;
                Debug.Log("====== Local files.ini path First =" + localfile);
                Debug.Log("====== Local files.ini path=" + localfile);

                using (WWW lcwww = new WWW(localfile))
                {
                    yield return lcwww;
                    if (lcwww.isDone && string.IsNullOrEmpty(lcwww.error))
                    {
                        string str = lcwww.text;
                        localFileMgr = new FileMgr();
                        localFileMgr.InitWithString(str);
                    }
                    else
                    {
                        // A missing or unreadable local index becomes an empty FileMgr. The stage
                        // then compares against nothing instead of stopping.
                        localFileMgr = new FileMgr();
                        localFileMgr.InitWithString(string.Empty);
                        SetError("LoadLocalFilesIni Error:" + (lcwww.error != null ? lcwww.error : string.Empty));
                    }
                }
                CheckUpdateState();
            }
        }

        /// <summary>
        /// Decides between moving to the next stage and patching. A stage counts as current only
        /// when launcher update is not skipped, local version ≥ server version, and the server
        /// version is above zero. For example, local 57 and server 57 moves on, while local 56, or
        /// a server of 0, runs FileMgrCompare. When patches exist, LauncherUpdate and AssetsBundles
        /// download them. Launcher instead starts the external updater.
        /// </summary>
        public void CheckUpdateState()
        {
            // This event is reported on every call, for each stage.
            ReportEvent("STEP", "NoApkUpdate");
            int server_version = serverFileMgr.GetVerNum();
            int local_version = localFileMgr.GetVerNum();
            m_VersionText.text =  "S(" + server_version + ") -> C(" + local_version + ")"; 
            Debug.Log("======>>>> Local File Version" + local_version + "  Server File Version  " + server_version);
            if (m_SkipLauncherUpdate == false && local_version >= server_version && server_version > 0)
            {
                if (m_SubDirName == "LauncherUpdate")
                {
                    m_SubDirName = string.Empty;
                    SetState(LoadState.CheckLauncherSelfVersion);
                    SetTip("更新器已是最新版本");
                }
                else if (m_SubDirName == "Launcher")
                {
                    m_SubDirName = string.Empty;
                    SetState(LoadState.CheckGameVersion);
                    SetTip("客户端已是最新版本");
                }
                else
                {
                    m_SubDirName = string.Empty;
                    SetState(LoadState.ReflectionDll);
                    SetTip("游戏已是最新版本");
                    ReportEvent("STEP", "NoPatch");
                }
            }
            else
            {
                // Returns the number of files to fetch and writes their byte total into
                // m_TotalBytes. Both counters restart at zero for this stage.
                m_TotalPatchCount = FileMgr.FileMgrCompare(localFileMgr, serverFileMgr, ref m_TotalBytes);
                Debug.Log("m_TotalPatchCount=" + m_TotalPatchCount + " m_TotalBytes=" + m_TotalBytes);
                m_CurPatchCount = 0;
                m_CurBytes = 0;

                bool havePatch = localFileMgr.IsNeedDownloadPatch();
                // On the RegetHttp path, outdated local files are deleted before downloading
                // starts.
                if(havePatch && USE_REGETHTTP){
                    localFileMgr.DeleteNeedUpdateLocalFiles(FileMgr.GetLocalSavePath(m_SubDirName));
                }

                if (m_SubDirName == "LauncherUpdate")
                {
                    if (havePatch)
                    {
                        BeginToLoadPath(true);
                        SetTitle("更新资源");
                        SetTip(string.Empty);
                    }
                    else
                    {
                        Debug.Log("LauncherUpdate Not Find A New Version, Skip!");
                        // With nothing to download, stale local files are still removed and the
                        // index saved before moving to the next stage.
                        FileMgr.FileMgrDelUnUsedForLocal(localFileMgr, serverFileMgr, m_SubDirName);
                        localFileMgr.FlushConfig(FileMgr.GetLocalSavePathOfFilesIni(m_SubDirName));
                        m_SubDirName = string.Empty;
                        SetState(LoadState.CheckLauncherSelfVersion);
                        SetTip("更新器已是最新版本");
                    }
                }
                else if (m_SubDirName == "Launcher")
                {
                    if (havePatch)
                    {
                        SetState(LoadState.StartLauncherUpdate);
                        SetTitle("启动更新器");
                        SetTip(string.Empty);
                    }
                    else
                    {
                        Debug.Log("Launcher Not Find A New Version, Skip!");
                        FileMgr.FileMgrDelUnUsedForLocal(localFileMgr, serverFileMgr, m_SubDirName);
                        localFileMgr.FlushConfig(FileMgr.GetLocalSavePathOfFilesIni(m_SubDirName));
                        m_SubDirName = string.Empty;
                        SetState(LoadState.CheckGameVersion);
                        SetTip("客户端已是最新版本");
                    }
                }
                else
                {
                    if (havePatch)
                    {
                        BeginToLoadPath(true);
                        SetTitle("更新资源");
                        SetTip(string.Empty);
                        ReportEvent("STEP", "UpdatePatch");
                    }
                    else
                    {
                        ReportEvent("STEP", "NoPatch");
                        Debug.Log("GameData Not Find New Version, Skip!");
                        FileMgr.FileMgrDelUnUsedForLocal(localFileMgr, serverFileMgr, m_SubDirName);
                        localFileMgr.FlushConfig(FileMgr.GetLocalSavePathOfFilesIni(m_SubDirName));
                        m_SubDirName = string.Empty;
                        SetState(LoadState.ReflectionDll);
                        SetTip("游戏已是最新版本");
                    }
                }
                Debug.Log("====== Local File Infor Finished m_SubDirName=" + m_SubDirName);

                
            }
        }

        /// <summary>
        /// Prefix that turns an absolute local path into a URL WWW can open.
        /// </summary>
        public static string GetLocalFileHost()
        {
            string dlocalMachine = "file:///";
            return dlocalMachine;
        }

        /// <summary>
        /// URL of the locally saved "gamedll" bundle in the AssetsBundles folder.
        /// </summary>
        private string GetDllPath()
        {
            string filePath = FileMgr.GetLocalSavePath("AssetsBundles") + "/gamedll";
            string file = GetLocalFileHost() + filePath;
            return file;
        }

        /// <summary>
        /// Reads the "gamedll" TextAsset from the saved bundle, loads its bytes as an assembly, and
        /// adds GameDll.MainMonoBehaviour to the host object. It then sends "StartLoadLua" to this
        /// GameObject. A missing LocalRandom type is only logged. A missing MainMonoBehaviour makes
        /// AddComponent throw, and the catch reports the failure.
        /// </summary>
        IEnumerator loadDllScript()
        {
            string file = GetDllPath();
            Debug.Log("LLLLLLLLLLLLLoad DLL From Path  " + file);
            using (WWW www = new WWW(file))
            {
                yield return www;
                if (www.isDone && string.IsNullOrEmpty(www.error))
                {
                    try
                    {
                        AssetBundle bundle = www.assetBundle;
                        TextAsset asset = bundle.LoadAsset("gamedll") as TextAsset;
                        // Loads the assembly from memory into the current domain.
                        Assembly reflection = Assembly.Load(asset.bytes);
                        Type type1 = reflection.GetType("GameDll.LocalRandom");
                        if (type1 == null)
                        {
                            Debug.Log("LLLLLLLLLLLLLoad DLL Class LocalRandom Fail ");
                        }
                        Type type2 = reflection.GetType("GameDll.MainMonoBehaviour");
                        if (type2 == null)
                        {
                            Debug.Log("LLLLLLLLLLLLLoad DLL Class MainMonoBehaviour Fail ");
                        }
                        // Creates a bare host when ReflectionDll found no MainMonoBehaviour/main
                        // in the scene.
                        if (s_MainMonoBhvObj == null)
                        {
                            s_MainMonoBhvObj = new GameObject();
                        }
                        s_MainMonoBhvObj.SetActive(true);
                        s_MainMonoBhvObj.name = "MainMonoBehaviour";
                        s_MainMonoBhvObj.AddComponent(type2);
                        SendMessage("StartLoadLua");
                    }
                    catch (Exception ex)
                    {
                        SetError("Reflection gamedll Failed : " + ex.Message);
                    }
                }
                else
                {
                    SetError("Load gamedll Failed:" + (www.error != null ? www.error : string.Empty));
                }
            }
        }
        /// <summary>
        /// The temp file name is the save path plus subPath, fname and RegetHttp.EXTENNAME.
        /// </summary>
        public void DeleteDownLoadTempFile(string subPath, string fname)
        {
            string saveFileName = FileMgr.GetLocalSavePath(m_SubDirName) + subPath;
            if (File.Exists(saveFileName + fname + RegetHttp.EXTENNAME))
            {
                File.Delete(saveFileName + fname + RegetHttp.EXTENNAME);
            }
        }
        /// <summary>
        /// Compares the saved file's MD5 with the server's "SI" value; the size appears only in the
        /// failure message. A file with no server entry counts as failed. On success the file is
        /// marked done and the index saved, so an interrupted run resumes at the next file. On
        /// failure the stage restarts its check.
        /// </summary>
        public void VerifySavedFile(string subPath, string fname, int length, string furl)
        {
            bool actionOK = false;
            JsonData fileInfor = serverFileMgr.GetFile(subPath, fname);

            string status = " Local Check Ok !!";
            string key = FileMgr.GetLocalSavePath(m_SubDirName) + subPath + fname;
            if (fileInfor != null)
            {
                string str = FileMgr.GetMD5HashFromFile(key);
                long size = FileMgr.GetFileSize(FileMgr.GetLocalSavePath(m_SubDirName) + subPath + fname);
                if (str == fileInfor["SI"].ToString())
                {
                    actionOK = true;
                }
                else
                {
                    status = furl + "ServerSize: " + fileInfor["SZ"].ToString() + "  ServerSign " + fileInfor["SI"].ToString() + " \nLocalSize: " + size + "  LocalSign " + str;
                }
            }

            if (actionOK)
            {
                localFileMgr.SetFileState(subPath, fname, FileMgr.FileState.None);
                localFileMgr.UpdateFileInfor(subPath, fname, serverFileMgr);
                localFileMgr.FlushConfig(FileMgr.GetLocalSavePathOfFilesIni(m_SubDirName));
                m_CurPatchCount++;
                // Adds the downloaded byte count rather than the server's size, so the total bar
                // follows bytes actually received.
                m_PreBytes += length;
                m_CurBytes = m_PreBytes;
                Debug.Log("Loaded File " + subPath + fname);
                BeginToLoadPath();
            }
            else
            {
                // On the RegetHttp path, the temp file is removed whenever the final file exists,
                // so the next attempt starts fresh.
                if (USE_REGETHTTP)
                {
                    if (File.Exists(key))
                    {
                        DeleteDownLoadTempFile(subPath, fname);
                    }
                }
                SetTip(status);
                // A LauncherUpdate failure rechecks that stage. Any other stage goes to
                // CheckGameVersion.
                if (m_SubDirName == "LauncherUpdate")
                {
                    SetState(LoadState.CheckLauncherUpdateVersion);
                }
                else
                {
                    SetState(LoadState.CheckGameVersion);
                }
                SetError("File Sign Error : " + subPath + fname);
                Debug.LogError("<<<<>>>> Loaded File Fail Sign Error " + subPath + fname);
            }
        }
        /// <summary>
        /// Downloads one file by WWW and saves it under the stage's save path. AssetsBundles files
        /// use SaveToLocalFile and the other stages use SaveToLocalFileEx. It then verifies the
        /// file. A save or verify exception retries after three seconds, and a failed download
        /// after five.
        /// </summary>
        IEnumerator LoadAssetAndSave(string url, string subPath, string fname)
        {
            string Furl = url + subPath + fname;
            Furl = Furl.Replace(" ", "%20");
            Debug.Log("Open URL:  " + Furl);
            using (WWW w = new WWW(Furl))
            {
                // Published so InLoading can sample progress while this coroutine waits.
                m_CurWWW = w;
                yield return w;
                if (w.isDone && string.IsNullOrEmpty(w.error))
                {
                    UpdateProgress(1);
                    int length = 0;
                    bool isSavedOk = false;
                    try
                    {
                        var bytes = w.bytes;
                        length = bytes.Length;
                        if (m_SubDirName == "AssetsBundles")
                        {
                            FileMgr.SaveToLocalFile(FileMgr.GetLocalSavePath(m_SubDirName), subPath, fname, bytes, length);
                        }
                        else
                        {
                            FileMgr.SaveToLocalFileEx(FileMgr.GetLocalSavePath(m_SubDirName), subPath, fname, bytes, length);
                        }
                        isSavedOk = true;
                    }
                    catch (Exception e)
                    {
                        SetErrorState(LoadState.LoadPatchError, 3.0f);
                        SetError("SaveFile Error : " + subPath + fname + " Exp=" + e.ToString());
                        Debug.LogError("<<<<>>>> Saveing  File  Error " + subPath + fname + "  " + e.ToString());
                    }
                    // Waits 0.01 s between the save and the verify, so the MD5 check runs in a
                    // later frame.
                    yield return new WaitForSeconds(0.01f);
                    try
                    {
                        if (isSavedOk)
                        {
                            VerifySavedFile(subPath, fname, length, Furl);
                        }
                    }
                    catch (Exception e)
                    {
                        SetErrorState(LoadState.LoadPatchError, 3.0f);
                        SetError("VerifySavedFile Error : " + subPath + fname + " Exp=" + e.ToString());
                        Debug.LogError("<<<<>>>> VerifySavedFile  File  Error " + subPath + fname + "  " + e.ToString());
                    }
                }
                else
                {
                    Debug.Log("<<<< OPEN　FAILED >>>> Loaded File " + subPath + fname);
                    SetError("Download " + subPath + fname + " Error:" + (w.error != null ? w.error : string.Empty));
                    SetErrorState(LoadState.LoadPatchError, 5.0f);
                }
                w.Dispose();
            }
        }
        /// <summary>
        /// Joins path and name with "//".
        /// </summary>
        void DeleteFile(string path, string name)
        {
            File.Delete(path + "//" + name);
        }
        /// <summary>
        /// Does nothing in the editor.
        /// </summary>
        public void FlashWindowEx()
        {
            if (Application.isEditor)
            {
                return;
            }
            PlatformUtil.FlashWindowEx();
        }
        /// <summary>
        /// Called every frame from Update while auto-fit is on, and each call starts a new
        /// FullCameraActive.
        /// </summary>
        public void AutoFitMobileScreenResolution()
        {
            PlatformUtil.AutoFitMobileScreenResolution();
            StartCoroutine(FullCameraActive());
        }
        /// <summary>
        /// Enables fullCamera, waits one frame (yielding false waits like yielding null), then
        /// disables it.
        /// </summary>
        IEnumerator FullCameraActive()
        {
            GameObject camera = m_FullCarema;
            if (camera != null)
            {
                camera.SetActive(true);
            }
            yield return false;
            if (camera != null)
            {
                camera.SetActive(false);
            }
        }
        /// <summary>
        /// vo must be a boxed Vector3, because the cast runs before the editor check. Auto-fit is
        /// paused for two seconds through DelayCall. If LoadFiles calls StopAllCoroutines within
        /// that window, the callback is cancelled and m_WinAutoSetWinSize stays false.
        /// </summary>
        public void FixScreenResolution(object vo)
        {
            Vector3 v = (Vector3)vo;
            Debug.Log("FixScreenResolution Set "+v.x +" X " + v.y +" " +v.z);
            if (Application.isEditor)
            {
                return;
            }
            m_WinAutoSetWinSize = false;
            PlatformUtil.FixScreenResolution(vo);
            DelayCall(2.0f, delegate()
            {
                m_WinAutoSetWinSize = true;
            });
        }

        /// <summary>
        /// Runs call after delayTime through a coroutine on this component, so StopAllCoroutines
        /// also cancels it.
        /// </summary>
        public void DelayCall(float delayTime, UnityEngine.Events.UnityAction call)
        {
            StartCoroutine(DelayCoroutine(delayTime, call));
        }

        /// <summary>
        /// Delays of 2 ms or less wait one frame instead of using WaitForSeconds.
        /// </summary>
        IEnumerator DelayCoroutine(float delayTime, UnityEngine.Events.UnityAction call)
        {
            if (delayTime <= 0.002f)
            {
                yield return 0;
            }
            else
            {
                yield return new WaitForSeconds(delayTime);
            }
            call.Invoke();
        }

        /// <summary>
        /// Integer division for kilobytes, one decimal for megabytes. For example, 512 gives
        /// "512B", 1536 gives "1K", and 1,572,864 gives "1.5M".
        /// </summary>
        string GetSizeString(int bytes)
        {
            if (bytes < 1024)
            {
                return bytes + "B";
            }
            else if (bytes < 1024 * 1024)
            {
                return (bytes / 1024) + "K";
            }
            else
            {
                return ((float)bytes / ((float)1024 * 1024)).ToString("f1") + "M";
            }
        }

        /// <summary>
        /// Downloads url with spaces escaped and only logs the byte length or the error; nothing is
        /// saved.
        /// </summary>
        IEnumerator TestDownloadFile(string url)
        {
            string Furl = url;
            Furl = Furl.Replace(" ", "%20");
            Debug.Log("TestDownloadFile Open URL:  " + Furl);
            using (WWW w = new WWW(Furl))
            {
                yield return w;
                if (w.isDone && string.IsNullOrEmpty(w.error))
                {
                    try
                    {
                        var bytes = w.bytes;
                        int length = bytes.Length;
                        Debug.Log("TestDownloadFile OK length=" + length);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("TestDownloadFile Exp=" + e.Message);
                    }
                }
                else
                {
                    Debug.LogError("TestDownloadFile Error:" + (w.error != null ? w.error : string.Empty));
                }
                w.Dispose();
            }
        }

        /// <summary>
        /// Forwards to Channel.GetChannelInfo.
        /// </summary>
        public void ResetChannelInfo()
        {
            Channel.GetChannelInfo();
        }
    }
}
