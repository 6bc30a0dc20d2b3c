/*
 * Base for a screen built from an asset. InitInner reuses or creates the Asset through AssetMgr.
 * When loading ends, OnLoadFinished instantiates the named prefab inactive, binds its canvas to
 * the main camera, and applies the stored distance and sort order. After a short delayed call the
 * object gets its wanted active state, the subclass Init runs, m_InitCallBack fires and m_IsInited
 * is set; script-side hooks are told before and after through SendMessage on the main camera.
 * DestroyObject marks the view so a load that ends later creates nothing, and frees assets that
 * are not cached.
 */
using System;
using GamePlugin;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using LitJson;

namespace GameDll
{
    public class UiBase
    {
        public EUiTag m_UiTag = EUiTag.None;
        public UiMgr.UiProp m_Prop = null;
        GameObject m_Obj = null;
        /// <summary>
        /// Set by DestroyObject and cleared by InitInner. OnLoadFinished checks it so a closed view
        /// does not instantiate its prefab.
        /// </summary>
        bool m_NeedDestroy = false;
        /// <summary>
        /// Wanted active state. InitInner sets it to true, SetActive updates it, and the delayed
        /// step applies it to m_Obj.
        /// </summary>
        public bool m_Actived = false;
        bool m_IsInited = false;
        public bool m_NoOpenAnim = false;
        public int m_OpenArg = 0;
        Asset m_Asset = null;
        public Canvas m_MainCameraCanvas = null;
        /// <summary>
        /// Distance and order are stored by SetDistanceFromCam so OnLoadFinished can apply them
        /// again once the canvas exists.
        /// </summary>
        private float m_pDistanceCam;
        private int m_OrderLayer = 0;
        /// <summary>
        /// Set in the delayed step, except for Pve, LadderMatch, NowMatch and UnFinishDup, which
        /// leave it false there.
        /// </summary>
        public bool m_IsOpenFinished = false;
        public CallBackFun m_InitCallBack = null;
        public CallBackFun m_juanzhouOpenedCallBack = null;
        public UiOpenOptionAndStyle m_OptionAndStyle = null;

        /// <summary>
        /// Starts loading at once from only a path and a name, with no option style.
        /// </summary>
        public UiBase(string path,string file)
        {
            UiMgr.UiProp prop = new UiMgr.UiProp();
            prop.m_AstPath = path;
            prop.m_AstName = file;
            InitInner(prop,null);
        }

        /// <summary>
        /// Leaves loading to a later InitInner call.
        /// </summary>
        public UiBase()
        {
        }

        /// <summary>
        /// Resets state and starts the load. An asset already known to AssetMgr is reused: if it is
        /// loaded, OnLoadFinished runs inside this call; if not, a callback is queued. Otherwise a
        /// new Asset is registered, given the callback, and loaded.
        /// </summary>
        public void InitInner(UiMgr.UiProp prop,UiOpenOptionAndStyle style)
        {
            openTime = Time.realtimeSinceStartup;
            openTime_start = openTime;

            m_Prop = prop;
            m_UiTag = prop.m_Tag;
            m_OptionAndStyle = style;
            m_NeedDestroy = false;
            m_Actived = true;
            var asset = AssetMgr.Instance().GetAsset(m_Prop.m_AstPath, m_Prop.m_AstName);
            if (asset != null)
            {
                // Records that the asset already existed; it is used only to tag the timing log.
                hasLoad = true;
                m_Asset = asset;
                if (asset.m_HasLoaded)
                {
                    OnLoadFinished(asset, asset.m_PackName);
                }
                else
                {
                    asset.AddLoadedCallBackFun(OnLoadFinished2);
                }
            }
            else
            {
                asset = new Asset(m_Prop.m_AstPath, m_Prop.m_AstName, m_Prop.m_AstCacheType);
                AssetMgr.Instance().AddToAssetMap(asset);
                asset.AddLoadedCallBackFun(OnLoadFinished2);
                m_Asset = asset;
                asset.StartLoad();
            }
        }

        /// <summary>
        /// A positive distance may be replaced by tag, then stored and applied. Example: OpenDeck
        /// turns 500 into 4000 with order -1, and CommonRewardUI forces 800 with order 101. Zero or
        /// less keeps the old distance but still sets the order. Before a canvas exists, only the
        /// fields change.
        /// </summary>
        public void SetDistanceFromCam(float dis, int orderlayer)
        {
            m_OrderLayer = orderlayer;
            if (dis > 0)
            {
                if (m_UiTag == EUiTag.CommonRewardUI)
                {
                    dis = 800f;
                    m_OrderLayer = 101;
                }
                else if (m_UiTag == EUiTag.LevelUp)
                {
                    dis = 800f;
                }
                else if (m_UiTag == EUiTag.OpenDeck)
                {
                    dis = 4000f;
                    m_OrderLayer = -1;
                }else if(m_UiTag == EUiTag.MaxLadderLevel || m_UiTag == EUiTag.SeasonRewardView)
                {
                    m_OrderLayer = 4;
                }else if(m_UiTag == EUiTag.BaoxiangOpening)
                {
                    dis = 4000f;
                    m_OrderLayer = 5;
                }
                m_pDistanceCam = dis;

                if (m_MainCameraCanvas != null)
                {
                    m_MainCameraCanvas.planeDistance = m_pDistanceCam;
                }
            }
            if (m_MainCameraCanvas != null)
            {
                m_MainCameraCanvas.sortingOrder = m_OrderLayer;
            }
        }

        string openTimeString = "";
        float openTime, openTime_start;
        private bool hasLoad = false;
        /// <summary>
        /// Adapter that matches the Asset callback, whose asset argument is typed object.
        /// </summary>
        public void OnLoadFinished2(object ast, string packName)
        {
            OnLoadFinished((Asset)ast, packName);
        }

        public void OnLoadFinished(Asset ast,string packName)
        {
            if(ast == null){
                return;
            }

            if(!m_NeedDestroy)
            {
                var tipStr = "";
                if (hasLoad)
                {
                    tipStr = "(读取已缓存资源)";
                }
                // Timing log for each phase (load, instantiate, activate, init), collected into
                // LoadTest's debug text.
                openTimeString = " UiBase " + m_Prop.m_AstPath + " \t Load:" + (Time.realtimeSinceStartup - openTime).ToString("F3")+tipStr;
                openTime = Time.realtimeSinceStartup;
                var obj = ast.GetObjectByName(m_Prop.m_AstName);
                if(obj == null)
                {
                    LogUtil.LogError("OnLoadFinished Error UITag=" + m_UiTag.ToString() + " m_Prop.m_AstPath=" + m_Prop.m_AstPath + " m_Prop.m_AstName=" + m_Prop.m_AstName);
                    return;
                }
                var go = obj as GameObject;
                if (go == null)
                {
                    LogUtil.LogError("OnLoadFinished ErrorAssertObject UITag=" + m_UiTag.ToString() + " m_Prop.m_AstPath=" + m_Prop.m_AstPath + " m_Prop.m_AstName=" + m_Prop.m_AstName);
                    return;
                }
                m_Obj = GameObject.Instantiate(go);
                // Kept inactive until the delayed step, which applies m_Actived.
                m_Obj.SetActive(false);

                SetCanvesCamera(m_Obj, false);
                // Applies distance and order saved before the canvas existed.
                SetDistanceFromCam(m_pDistanceCam, m_OrderLayer);
                Util.ScreenAdapter(m_Obj);
                openTimeString += "\t Instan:" + (Time.realtimeSinceStartup - openTime).ToString("F3");
                openTime = Time.realtimeSinceStartup;
                // Activation and Init run after a 0.001 s Util.DelayCall. The closure checks m_Obj
                // again because DestroyObject may clear it in the meantime.
                Util.DelayCall(0.001f, null, () =>
                {
                    openTimeString += "\t Active:" + (Time.realtimeSinceStartup - openTime).ToString("F3");
                    openTime = Time.realtimeSinceStartup;
                    if (m_Obj == null)
                    {
                        LogUtil.Log(" UiBase.OnLoadFinished delayCall m_Obj==null. " + m_Prop.m_AstPath);
                        return;
                    }
                    TpSdk.TDM.ReportEvent("OpenUi", m_UiTag.ToString());

                    JsonData jd = new JsonData();
                    jd["fun"] = "OnBaseUiLoaded";
                    jd["arg"] = (int)m_UiTag+"";
                    MainMonoBehaviour.s_MainCamera.SendMessage("OnCallLuaFunWithArg", JsonMapper.ToJson(jd));

                    // Applies the state set before or during loading, so SetActive(false) called
                    // earlier is respected.
                    m_Obj.SetActive(m_Actived);
                    Init();
                    m_InitCallBack?.Invoke();
                    m_IsInited = true;
                    MainMonoBehaviour.s_MainCamera.SendMessage("AutoFitMobileScreenResolution");
                    if(m_UiTag != EUiTag.Pve &&
                        m_UiTag != EUiTag.LadderMatch && 
                        m_UiTag != EUiTag.NowMatch && 
                        m_UiTag != EUiTag.UnFinishDup)
                    {
                        m_IsOpenFinished = true;
                    }
                    openTimeString += "\t Inited:" + (Time.realtimeSinceStartup - openTime).ToString("F3");
                    openTimeString += "\t  =="+(Time.realtimeSinceStartup - openTime_start).ToString("F3");
                    LoadTest.AddDebugText("\n"+openTimeString);
                    if (!Util.IsMobilePlatform())
                    {
                        if (m_Obj == null)
                        {
                            Debug.LogError("m_Obj == null m_UiTag="+m_UiTag.ToString());
                        }
                        // On non-mobile platforms, the camera canvas is switched to world space
                        // after init.
                        SetCanvesCamera(m_Obj,true);
                    }
                    JsonData jd2 = new JsonData();
                    jd2["fun"] = "OnBaseUiInited";
                    jd2["arg"] = (int)m_UiTag+"";
                    MainMonoBehaviour.s_MainCamera.SendMessage("OnCallLuaFunWithArg", JsonMapper.ToJson(jd2));
                });
            }

            // The scene/loading asset is unloaded with false even when the view was already
            // destroyed and nothing was instantiated.
            if(m_Prop.m_AstPath.CompareTo("scene/loading") == 0){
                ast.Unload(false);
            }
        }

        public virtual void Init()
        {
        }

        public bool IsInited()
        {
            return m_IsInited;
        }

        public virtual GameObject GetObject()
        {
            return m_Obj;
        }

        public virtual void ForceClosed()
        {
            LogUtil.Log(" UiBase.ForceClosed Tag=" + m_UiTag);
        }

        /// <summary>
        /// Sets m_NeedDestroy even when no object exists yet, so a pending load ends without
        /// instantiating. Children are set active before the object is destroyed. Assets with cache
        /// type None go back to AssetMgr.
        /// </summary>
        public void DestroyObject()
        {
            if (m_Obj)
            {
                UiUtil.SetChildrenActive(m_Obj, true);
                GameObject.Destroy(m_Obj);
                m_Obj = null;
            }

            m_NeedDestroy = true;

            if (m_Asset != null && m_Asset.m_CacheType == EAssetCacheType.None)
            {
                AssetMgr.Instance().FreeAsset(m_Asset);
            }
        }

        /// <summary>
        /// Works before loading too: only m_Actived changes, and the delayed step applies it later.
        /// </summary>
        public virtual void SetActive(bool active)
        {
            var o = GetObject();
            if (o)
            {
                o.SetActive(active);
            }
            m_Actived = active;
        }

        public delegate void CallBackFun();


        /// <summary>
        /// Before init, a world-space canvas becomes screen-space camera with zero position and
        /// unit scale. It is bound to the object named "Main Camera", its scaler expands from
        /// 1920x1080, and it becomes m_MainCameraCanvas. After init, a screen-space camera canvas
        /// turns into world space.
        /// </summary>
        public void SetCanvesCamera(GameObject obj, bool AfterInited)
        {
            var canvas = obj.GetComponent<Canvas>();
            if (canvas != null)
            {
                if (AfterInited)
                {
                    if (canvas.renderMode == RenderMode.ScreenSpaceCamera)
                    {
                        canvas.renderMode = RenderMode.WorldSpace;
                    }
                }
                else
                {
                    if (canvas.renderMode == RenderMode.WorldSpace)
                    {
                        canvas.renderMode = RenderMode.ScreenSpaceCamera;

                        var rt = canvas.GetComponent<RectTransform>();
                        rt.anchoredPosition = Vector2.zero;
                        rt.localScale = Vector3.one;

                    }
                    // Needs an object named "Main Camera" with a Camera component, since the Find
                    // result is read without a check.
                    canvas.worldCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
                    var CanvasScaler = obj.GetComponent<UnityEngine.UI.CanvasScaler>();
                    if (CanvasScaler != null)
                    {
                        CanvasScaler.screenMatchMode = UnityEngine.UI.CanvasScaler.ScreenMatchMode.Expand;
                        CanvasScaler.referenceResolution = new Vector2(1920f, 1080f);
                    }
                    if (canvas.renderMode == RenderMode.ScreenSpaceCamera)
                    {
                        m_MainCameraCanvas = canvas;
                    }
                }
            }
        }
    }
}
