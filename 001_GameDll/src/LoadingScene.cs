/*
 * Runs the loading screen as a step machine: each OnUpdate call acts on m_Step, and asset
 * callbacks move it on. InitBg makes sure the "bgloading" background is installed. Free sets 10%,
 * clears caches and frees assets; Loading loads the assets for m_OpenTag, with progress from 10%
 * to 90%. ChangeBg switches a hall load to the "hallbg" background, and Ended closes this screen,
 * opens the target and resets the state. ReplaceBgCamera installs a background asset for both
 * background steps. m_OpenTag, and m_Scene for a game, must be set before the machine reaches
 * Loading.
 */
using GamePlugin;
using LitJson;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace GameDll
{
    public class SocialUiOpenStatus
    {
        public bool m_ChatOpend;
        public bool m_FriendOpend;
    }

    /// <summary>
    /// Describes a sub-UI to show once the hall opens. This screen reads only m_OpenSubTag and
    /// hands the whole object to HallScene.m_SubUi.
    /// </summary>
    public class OpenSubUIArg
    {
        public EUiTag m_OpenSubTag = EUiTag.None;
        public UiOpenOptionAndStyle m_OptionAndStyle = null;
        public int m_Arg = 0;
        public Dictionary<string, int> m_Datas = null;
        public SocialUiOpenStatus m_SocialUiStatus = null;
    }

    public class LoadingScene : UiBase
    {
        Slider m_Slider = null;
        public EUiTag m_OpenTag = EUiTag.None;
        public OpenSubUIArg m_OpenArg = null;
        /// <summary>
        /// Idle and InLoading wait for a callback; the other steps each do work once and then
        /// change the step.
        /// </summary>
        ELoadingStep m_Step = ELoadingStep.None;

        /// <summary>
        /// Needed only when m_OpenTag is Game: its m_GameSceneId names the table asset, and
        /// GameScene.Create receives it.
        /// </summary>
        public Scene m_Scene = null;

        /// <summary>
        /// Both arguments are ignored; the screen gets its target later through m_OpenTag,
        /// m_OpenArg and m_Scene.
        /// </summary>
        public static LoadingScene Create(EUiTag tag, UiOpenOptionAndStyle style)
        {
            LoadingScene ret = new LoadingScene();
            return ret;
        }

        public LoadingScene()
        {
            m_Step = ELoadingStep.None;
        }

        public override void Init()
        {
            // The screen stays hidden until a loading background is in place; the InitBg step or
            // OnInitBgCameraFinished shows it.
            GetObject().SetActive(false);
            UiMgr.GetInstance().AddToMainCanvas(GetObject());
            // The next OnUpdate starts setting up the background.
            m_Step = ELoadingStep.InitBg;
            // The slider is optional, and SetProgress does nothing without it.
            Transform tmpLoading = GetObject().transform.FindChild("Slider");
            if (tmpLoading != null)
            {
                m_Slider = tmpLoading.GetComponent<Slider>();
            }
            
            //关掉背景音乐
            SoundPlayMgr.GetInstance().StopBgMusic();
        }

        public void SetProgress(float progress)
        {
            if ( m_Slider != null )
            {
                m_Slider.value = progress;
            }
        }
        /// <summary>
        /// Called when the "bgloading" asset has loaded: shows the screen, installs the background
        /// and then moves to Free.
        /// </summary>
        public void OnInitBgCameraFinished(System.Object obj, string packName)
        {
            Asset ast = (Asset)obj;
            GetObject().SetActive(true);
            ReplaceBgCamera(ast, ELoadingStep.Free);
        }
        /// <summary>
        /// Called when "hallbg" has loaded: installs it, and Ended follows.
        /// </summary>
        public void OnChangeBgCameraFinished(System.Object obj, string packName)
        {
            Asset ast = (Asset)obj;
            ReplaceBgCamera(ast, ELoadingStep.Ended);
        }
        /// <summary>
        /// Finds the installed background through the DataComponent that ReplaceBgCamera puts on
        /// the "Root" child under s_MainBgSky/bg. Returns null if there is no Root, no component,
        /// or no Asset in it.
        /// </summary>
        public Asset GetCurrentBgCameraAsset()
        {
            GameObject Point1 = MainMonoBehaviour.s_MainBgSky.transform.FindChild("bg").gameObject;
            Transform camNode = Point1.transform.FindChild("Root");
            if (camNode != null)
            {
                DataComponent dataBind = camNode.GetComponent<DataComponent>();
                if (dataBind != null)
                {
                    Asset prevAst = dataBind.GetObject() as Asset;
                    if(prevAst != null)
                    {
                       return prevAst;
                    }                    
                }
            }
            return null;            
        }
        public void ShowRandomLogo(Transform logos)
        {
            if (logos == null)
            {
                return;
            }
            // The integer Range excludes its upper bound, so one child from 0 to childCount-1
            // stays active. With no children the loop does not run.
            int sel = UnityEngine.Random.Range(0, logos.childCount);
            for (int i = 0; i < logos.childCount; i++)
            {
                Transform tmpLogo = logos.GetChild(i);
                bool activeState = (i == sel);
                tmpLogo.gameObject.SetActive(activeState);
            }
        }
        public void ReplaceBgCamera(Asset ast, ELoadingStep nextStep)
        {
            if (ast != null)
            {
                try
                {
                    Asset preast = GetCurrentBgCameraAsset();

                    // The same asset is already installed: nothing changes, including m_Step.
                    if (ast == preast)
                    {
                        return;
                    }
              
                    Transform parent = MainMonoBehaviour.s_MainBgSky.transform.FindChild("bg").transform;
                    // The old background objects are destroyed now. The new one is built in a
                    // callback 0.01 s later on the bg object, and m_Step stays as the caller left
                    // it until then.
                    Util.SafeDestroyObjectChildren(parent);

                    Util.DelayCall(0.01f, parent.gameObject, delegate()
                    {
                        if (preast != null)
                        {
                            // The previous asset is unloaded only inside the delayed callback,
                            // after its instances were destroyed.
                            preast.Unload(true);
                        }
                        m_Step = nextStep;
                        GameObject resObj = UnityEngine.Object.Instantiate(ast.GetObject() as GameObject) as GameObject;
                        resObj.SetActive(true);

                        // The asset reference stored here, together with the name "Root", is what
                        // GetCurrentBgCameraAsset reads back.
                        DataComponent data = resObj.AddComponent<DataComponent>();
                        data.SetObject(ast);

                        resObj.name = "Root";
                        resObj.transform.SetParent(parent, false);
                        resObj.transform.localPosition = new Vector3(0, 0, 0);
                        ShowRandomLogo(resObj.transform.Find("Logos"));
                    });
                }
                catch (Exception e)
                {
                    // Only errors in the synchronous part are caught here; the delayed callback
                    // runs later, outside this try.
                    LogUtil.Log("ReplaceBgCamera Exception : " + e.Message);
                }
                
            }
        }

        public void OnUpdate()
        {
            switch (m_Step)
            {
                case ELoadingStep.InitBg:
                {                   
                        // Set Idle first, so repeated OnUpdate calls wait while the load runs. A
                        // "BgLoading" child or an installed "bgloading" asset skips the load and
                        // goes straight to Free.
                        m_Step = ELoadingStep.Idle;
                        GameObject Point1 = MainMonoBehaviour.s_MainBgSky.transform.FindChild("bg").gameObject;
                        Transform prevBg = Point1.transform.FindChild("BgLoading");
                        if (prevBg != null)
                        {
                            GetObject().SetActive(true);
                            m_Step = ELoadingStep.Free;
                        }
                        else
                        {
                            Asset prevAst = GetCurrentBgCameraAsset();
                            if (prevAst != null && prevAst.m_PackName.CompareTo("bgloading") == 0)
                            {
                                GetObject().SetActive(true);
                                m_Step = ELoadingStep.Free;
                            }
                            else
                            {
                                Asset ast = new Asset("bgloading", "BgLoading");
                                ast.AddLoadedCallBackFun(OnInitBgCameraFinished);
                                ast.StartLoad();
                            }
                            
                        }
                        
                    return;
                }
                case ELoadingStep.Free:
                {                    
                    // The step is set to Idle before FreeAssetForUi, so an OnFreeEnded callback
                    // that fires at once is not overwritten.
                    SetProgress(0.10f);         
                    m_Step =  ELoadingStep.Idle;
                    TextureMgs.GetInstance().Clear();
                    //在切换场景的Loading界面时，清空卡背缓存
                    CardRenderCreator.CleanCardBackCache();
                    AssetMgr.Instance().FreeAssetForUi(m_OpenTag, OnFreeEnded);
                    ChatBox.GetInstance().OnCloseBox(null);
                    //close highLight
                    if (GuideMgr.GetInstance())
                    {
                        GuideMgr.GetInstance().CloseMaskHighLight();
                        GuideMgr.GetInstance().ClearGuideObjects();
                    }
					UiUtil.HidenPackagePreview();
                    //随机Tips
                    try
                    {
                        // Players at level 10 and above get tips from "LoadTipsSkill", others from
                        // "LoadTipsNew". A random index from 0 to Count-1 picks one; a missing key
                        // or bad config is only logged and leaves the text unchanged.
                        var configData = Util.GetClientValueConfig();
                        var playerData = Player.GetLocalPlayer();
                        if (playerData != null)
                        {
                            string tipsKey = "LoadTipsNew";
                            if (playerData.m_Level >= 10)
                            {
                                tipsKey = "LoadTipsSkill";
                            }
                            JsonData tipsData = configData[tipsKey];
                            int length = tipsData.Count;
                            int index = UnityEngine.Random.Range(0, length);
                            string tipStr = tipsData[index] + "";
                            UiUtil.SetText(GetObject().transform, "Text", tipStr);
                        }
                    }
                    catch(Exception e)
                    {
                        LogUtil.Log("Random Tips Error " + e.Message);
                    }
                    break;
                }
                case ELoadingStep.Loading:
                {
                    // A game load adds the table asset for its scene, with Battle caching, before
                    // loading starts; Ended removes it again. Example: scene id 3 gives pack
                    // "scene/gametabel3" and name "gametabel3".
                    if (m_OpenTag == EUiTag.Game)
                    {
                       AssetMgr.Instance().AddToAssetMap(new Asset("scene/gametabel" + m_Scene.m_GameSceneId, "gametabel" + m_Scene.m_GameSceneId, EAssetCacheType.Battle));
                    }
                    // The start time that OnLoadEnded subtracts for the debug load-time line.
                    m_debugLoadTime = Time.realtimeSinceStartup;
                    LoadTest.AddDebugText("\n\n ===== Loading界面 StartLoadAssetForUi: " + m_OpenTag.ToString());
                    AssetMgr.Instance().StartLoadAssetForUi(m_OpenTag, OnLoadEnded);
                    AssetMgr.Instance().m_LoadStepHandler = OnLoadStep;
                    m_Step = ELoadingStep.InLoading;
                    break;
                }
                case ELoadingStep.Ended:
                {
                      // This screen is closed before the target UI opens.
                      TipsCanvas.Instance();
                      Util.RequestFontTexture();
                      UiMgr.GetInstance().CloseUi(EUiTag.Loading);
                      // AutoLogin opens no UI: it resumes the login flow, resets the state and
                      // skips guide setup and the screen fit.
                      if (m_OpenTag == EUiTag.AutoLogin)
                      {
                          LogUtil.Log(" GoToAutoLogin ....After Loading  ");
                          LoginConnection.GetInstance().GoToAutoLogin();
                          m_OpenTag = EUiTag.None;
                          m_Step = ELoadingStep.None;
                          m_Scene = null;
                          break;
                      }

                      // Guide setup and the player's post-data init run for every target except
                      // AutoLogin.
                      GuideMgr.Init();
                      if (Player.m_LocalPlayer != null)
                      {
                          Player.m_LocalPlayer.InitAfterDataCompleted();
                      }
                      
                      if (m_OpenTag == EUiTag.Game)
                      {
                          SceneMgr.GetInstance().m_GameScene = GameScene.Create(m_Scene);
                          UiMgr.GetInstance().SwitchToGameScene(SceneMgr.GetInstance().m_GameScene);//关闭已有Ui为了不干扰游戏开始的黑动画

                          // The game table asset added in the Loading step is removed from the map
                          // once the game scene exists.
                          AssetMgr.Instance().DelToAssetMap("scene/gametabel" + m_Scene.m_GameSceneId, "gametabel" + m_Scene.m_GameSceneId);
                      }
                      else if (m_OpenTag == EUiTag.Hall)
                      {                          
                            UiMgr.GetInstance().OpenUi(m_OpenTag, UiOpenOptionAndStyle.NEW_FULL_SCENE);
                            if (m_OpenArg != null)
                            {
                                if(m_OpenArg.m_OpenSubTag != EUiTag.None)                           
                                {
                                    HallScene hallScene = UiMgr.GetInstance().GetUiByTag(EUiTag.Hall) as HallScene;
                                    if (hallScene != null)
                                    {
                                        bool showHallUI = false;
                                        // The hall UI is hidden unless this argument is the same
                                        // object as UiMgr's m_WatchModeBackArg.
                                        if (m_OpenArg != UiMgr.GetInstance().m_WatchModeBackArg)
                                        {
                                            hallScene.ShowUI(showHallUI);
                                        }
                                        // Sub-tags from LuaUi1 onward are handed to the Lua
                                        // side instead of the hall. The reset is done here because
                                        // the break skips the shared reset and the screen-fit
                                        // call.
                                        if(m_OpenArg.m_OpenSubTag >= EUiTag.LuaUi1)
                                        {
                                            JsonData jsonData = new JsonData();
                                            jsonData["fun"] = "ActivityGetCommonInfo";
                                            jsonData["arg"] = "14";
                                            MainMonoBehaviour.s_MainCamera.SendMessage("OnCallLuaFunWithArg", JsonMapper.ToJson(jsonData));

                                            m_OpenTag = EUiTag.None;
                                            m_Step = ELoadingStep.None;
                                            m_Scene = null;
                                            break;
                                        }
                                        else
                                        {
                                            // Below LuaUi1, the hall gets the whole argument to
                                            // open the sub-UI itself.
                                            hallScene.m_SubUi = m_OpenArg;
                                        }
                                    }
                                }                           
                            }                     
                      }
                      else
                      {
                          LogUtil.Log("Loading Scene End Open Tag " + m_OpenTag);
                          UiMgr.GetInstance().OpenUi(m_OpenTag, UiOpenOptionAndStyle.NEW_FULL_SCENE);
                      }
                      
                      // Resets the shared state so the next load starts clean; m_OpenArg is left
                      // as it is.
                      m_OpenTag = EUiTag.None;
                      m_Step = ELoadingStep.None;
                      m_Scene = null;
                      // Sent on the main camera after each load that reaches this point.
                      MainMonoBehaviour.s_MainCamera.SendMessage("AutoFitMobileScreenResolution");
                      CardRenderCreator.SetDefualtCardBack();
                break;
                }
                case ELoadingStep.ChangeBg:
                {
                    //close ui
                    GetObject().SetActive(false);

                    m_Step = ELoadingStep.Idle;
                    GameObject Point1 = MainMonoBehaviour.s_MainBgSky.transform.FindChild("bg").gameObject;
                    if (m_OpenTag == EUiTag.Hall)
                    {
                        string packname = "hallbg";
                        string resPath = "hallbg";
                        // A cached "hallbg" is either installed or, if it is already the current
                        // background, goes straight to Ended. Otherwise it is loaded, and
                        // OnChangeBgCameraFinished continues.
                        Asset ast = AssetMgr.Instance().GetAsset(packname, resPath);
                        if (ast == null)
                        {
                            ast = new Asset(packname, resPath);
                            ast.AddLoadedCallBackFun(OnChangeBgCameraFinished);
                            ast.StartLoad();
                        }
                        else
                        {
                            Asset curAst = GetCurrentBgCameraAsset();
                            if (curAst != ast)
                            {
                                ReplaceBgCamera(ast, ELoadingStep.Ended);
                            }
                            else
                            {
                                m_Step = ELoadingStep.Ended;
                            }                                                     
                        }
                    }
                    else
                    {
                        // Other targets keep the current background.
                        m_Step = ELoadingStep.Ended;
                    }
                    break;
                }
                case ELoadingStep.Idle:
                {
                    break;
                }
                case ELoadingStep.InLoading:
                {
                    break;
                }
            }
        }

        public void OnFreeEnded()
        {
            // Called by AssetMgr once the old assets are freed; the next OnUpdate starts loading.
            m_Step = ELoadingStep.Loading;
        }
        
        public void OnLoadEnded()
        {
            LoadTest.AddDebugText("\n =========== Loading界面 加载完成: " + m_OpenTag.ToString() + " -> " + (Time.realtimeSinceStartup - m_debugLoadTime).ToString("F3") + "\n");
            // The load is finished: progress moves to 90% and the background switch follows.
            m_Step = ELoadingStep.ChangeBg;
            SetProgress(0.90f);
        }
        float m_debugLoadTime = 0;
        public void OnLoadStep(int total, int loaded)
        {
            // Maps loaded of total into 10%-90%. 0.8f * loaded is computed as a float first, so
            // there is no integer division. Example: 5 of 20 gives 0.1 + 0.8*5/20 = 0.3. A total
            // of 0 gives a non-finite value rather than an exception.
            float progress = 0.1f + 0.8f * loaded / total;
            SetProgress(progress);
        }
    }
}
