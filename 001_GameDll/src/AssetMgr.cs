/*
 * Keeps a registry of asset bundle packs, each tagged with a cache type that says which UI stage
 * (login, hall, battle, always) keeps it in memory. A stage switch first calls FreeAssetForUi to
 * unload packs the next stage doesn't need, then StartLoadAssetForUi to queue the ones it does.
 * OnUpdate, called repeatedly, starts one pending pack at a time and reports progress. When no
 * unloaded pack remains, OnUpdate calls the end handler. Each Asset loads its bundle either
 * synchronously or through a WWW coroutine, and hands itself to queued callbacks once loading
 * ends, whether it succeeded or failed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GamePlugin;

namespace GameDll{
    /// <summary>
    /// One bundle pack and the objects loaded from it. The manager keys it by m_PackName alone, so
    /// m_FileName only picks an object inside the pack.
    /// </summary>
    public class Asset
    {
        public string m_PackName;
        public string m_FileName;
        /// <summary>
        /// Decides which stage switches unload this pack and, in the async path, whether the bundle
        /// is kept after its assets are read.
        /// </summary>
        public EAssetCacheType m_CacheType;
        public AssetBundle m_Bundle;
        public UnityEngine.Object[] m_Objs;
        public bool m_HasLoaded;
        /// <summary>
        /// Callbacks waiting for this load to end; each runs once and the list is then emptied.
        /// </summary>
        public List<UnityActionParameterInput> m_LoadedCallBackList;
        public object m_ExtenData;
        private float m_debugLoadTime;
        

        public Asset(string pack, string name)
        {
            m_PackName = pack;
            m_FileName = name;
            m_CacheType = EAssetCacheType.None;
        }

        public Asset(string pack, string name, EAssetCacheType ctype)
        {
            m_PackName = pack;
            m_FileName = name;
            m_CacheType = ctype;
        }
        /// <summary>
        /// Returns the pack name only, so two Assets for the same pack but different files share
        /// one key.
        /// </summary>
        public string GetMapKey()
        {
            return AssetMgr.GetMapKey(m_PackName, m_FileName);
        }

        public void AddLoadedCallBackFun(UnityActionParameterInput fun)
        {
            if (m_LoadedCallBackList == null)
            {
                m_LoadedCallBackList = new List<UnityActionParameterInput>();
            }
            m_LoadedCallBackList.Add(fun);
        }

        /// <summary>
        /// Each callback receives ast, which can be null on a failed WWW load, plus this asset's
        /// pack name. Clearing afterwards means a later StartLoad on a loaded asset runs only
        /// callbacks added since.
        /// </summary>
        public void CallCallBackFun(Asset ast)
        {
            if (m_LoadedCallBackList == null)
                return;

            foreach (UnityActionParameterInput fun in m_LoadedCallBackList)
            {
                fun(ast, m_PackName);
            }
            m_LoadedCallBackList.Clear();
        }

        // 开始加载
        public bool StartLoad()
        {
            // Returns true when a load was started and false when the asset was already loaded; in
            // both cases pending callbacks run, either now or when the coroutine ends.
            if (!m_HasLoaded)
            {

                m_debugLoadTime = Time.realtimeSinceStartup;

                string tmpPath = Util.GetDataPath(m_PackName);
                // In the editor, or for files under persistentDataPath, the load goes through a
                // WWW coroutine, so the result arrives on a later frame. Otherwise the bundle is
                // read synchronously from disk.
                if (Application.isEditor || tmpPath.Contains(Application.persistentDataPath))
                {
                    MainMonoBehaviour.Instance.StartCoroutine(loadBundle(tmpPath));
                }
                else
                {
                    // Marked loaded before reading, so a failed read still counts as loaded and
                    // the manager's queue moves on instead of retrying it.
                    m_HasLoaded = true;
                    string pre = Util.GetLocalFileHost();
                    // The local file host prefix is stripped from the path, except on Android, so
                    // LoadFromFile gets a plain file path.
                    if (Application.platform != RuntimePlatform.Android)
                            tmpPath = tmpPath.Remove(0, pre.Length);
                    m_Bundle = AssetBundle.LoadFromFile(tmpPath);
                    if (m_Bundle != null)
                    {
                        LoadTest.AddDebugText("\n       @@@  ---load: " + m_PackName + " ->" + (Time.realtimeSinceStartup - m_debugLoadTime).ToString("F3"));
                        m_debugLoadTime = Time.realtimeSinceStartup;
                        m_Objs = m_Bundle.LoadAllAssets();
                        LoadTest.AddDebugText("\t LoadAllAssets: " + (Time.realtimeSinceStartup - m_debugLoadTime).ToString("F3"));

                    }
                    // Runs even when m_Bundle is null; callbacks then get this asset with m_Objs
                    // still null.
                    CallCallBackFun(this);
                }
                return true;
            }
            else
            {
                CallCallBackFun(this);
                return false;
            }
        }

        public bool StartLoadAsync()
        {
            if (!m_HasLoaded)
            {
                string tmpPath = Util.GetDataPath(m_PackName);
                // Unlike StartLoad, m_HasLoaded stays false until the coroutine succeeds, so a
                // failed async load can be started again.
                MainMonoBehaviour.Instance.StartCoroutine(loadBundleAsync(tmpPath));
                return true;
            }
            else
            {
                CallCallBackFun(this);
                return false;
            }
        }

        // 异步加载进来的资源, 要自己调用 Unload(true) d移除
        IEnumerator loadBundleAsync(string file)
        {

            LogUtil.Log("Asset loadBundleAsync ---- " + file);
            using (WWW www = new WWW(file))
            {
                yield return www;
                if (www.isDone && string.IsNullOrEmpty(www.error))
                {
                    AssetBundle ab = www.assetBundle;
                    AssetBundleRequest goRequest = ab.LoadAllAssetsAsync();
                    yield return goRequest;
                    if (goRequest.isDone && goRequest.allAssets != null)
                    {
                        m_Objs = goRequest.allAssets;
                        // Unload(false) drops the bundle but keeps the already loaded objects in
                        // m_Objs, so packs with cache type None hold only their assets.
                        if (m_CacheType == EAssetCacheType.None)
                            ab.Unload(false);
                        m_HasLoaded = true;
                        m_Bundle = m_CacheType == EAssetCacheType.None ? null : ab;
                        CallCallBackFun(this);
                    }
                    else
                    {
                        // On failure the callbacks still run with this asset, but m_HasLoaded
                        // stays false and m_Objs keeps its previous value.
                        CallCallBackFun(this);
                        LogUtil.LogWarning("loadBundleFromLocal LoadAssetAsync error");
                    }

                }
                else
                {
                    CallCallBackFun(this);
                    LogUtil.LogWarning("loadBundleFromLocal " + file + " Error:" + (www.error != null ? www.error : ""));
                }
            }
        }

        // 非异步加载 会加载在 www.bytes 中， 要自己调用Unload(false) 把 www移除
        IEnumerator loadBundle(string file)
        {
            // A bundle already present means the pack was loaded before, so only the waiting
            // callbacks run.
            if (m_Bundle == null)
            {
                LogUtil.Log("Asset  loadBundle ---- " + file);
                using (WWW www = new WWW(file))
                {
                    yield return www;
                    // Set before the error check, so a failed request also counts as loaded and
                    // won't be retried by the manager.
                    m_HasLoaded = true;
                    if (www.isDone && string.IsNullOrEmpty(www.error))
                    {
                        m_Bundle = www.assetBundle;
                        LoadTest.AddDebugText("\n     WWW   ---load: " + m_PackName + " ->" + (Time.realtimeSinceStartup - m_debugLoadTime).ToString("F3"));

                        m_debugLoadTime = ( Time.realtimeSinceStartup );
                        m_Objs = m_Bundle.LoadAllAssets();
                        LoadTest.AddDebugText("\t LoadAllAssets: " + (Time.realtimeSinceStartup - m_debugLoadTime).ToString("F3"));
                        CallCallBackFun(this);
                        LogUtil.Log("Asset  loadBundle Finished ---- " + file);

                    }
                    else
                    {
                        // On failure callbacks receive null instead of this asset, unlike the
                        // async path.
                        CallCallBackFun(null);
                        LogUtil.LogWarning("loadBundleFromLocal " + file + " Error:" + (www.error != null ? www.error : ""));
                    }
                }
            }
            else
            {
                CallCallBackFun(this);
                LogUtil.Log("Asset  loadBundleFromLocal ---- " + m_PackName +"    HasLoaded");
            }
        }

        // 注意: 如果是非异步的资源,使用完毕请一定调用 释放掉AssetBundle和WWW
        public bool Unload(bool isAll = true)
        {
            // A loaded bundle is released at once; isAll true also destroys objects taken from it,
            // and m_Objs is cleared so lookups return null.
            if (m_Bundle != null && m_HasLoaded)
            {
                m_Bundle.Unload(isAll);
                m_Bundle = null;
                m_HasLoaded = false;
                m_Objs = null;
            }

            // This branch only runs for a bundle that is held while the asset isn't flagged
            // loaded, since the block above already nulls any loaded bundle.
            if (!m_HasLoaded && m_CacheType == EAssetCacheType.None && m_Bundle != null)
            {
                // 这里等一帧,以确保在使用AssetBundle的函数全部执行完成后再,释放AssetBundle
                LogUtil.Log("StartCoroutine UnloadAtNextFrame  frameCount=" + Time.frameCount + " name=" + m_PackName);
                MainMonoBehaviour.Instance.StartCoroutine(UnloadAtNextFrame(this));
                return false;
            }
            return true;
        }

        IEnumerator UnloadAtNextFrame(Asset ast)
        {
            yield return null;
            LogUtil.Log("run UnloadAtNextFrame  frameCount=" + Time.frameCount + " name=" + ast.m_PackName);
            try
            {
                // Release goes ahead when the asset is loaded or nobody is still waiting on it.
                // Any exception is only logged, so a failed release leaves the bundle in place.
                if (ast != null && ( ast.m_HasLoaded || ast.m_LoadedCallBackList.Count == 0))
                {

                    if (ast.m_Bundle != null)
                    {
                        ast.m_Bundle.Unload(true);
                        ast.m_Bundle = null;

                        LogUtil.Log("UnloadAtNextFrame  frameCount=" + Time.frameCount + " name=" + ast.m_PackName);
                    }
                }
                else if (ast != null)
                {
                    LogUtil.Log("ast.m_HasLoaded=" + ast.m_HasLoaded + " ast.m_LoadedCallBackList.Count=" + ast.m_LoadedCallBackList.Count);
                }

            }
            catch (Exception ex)
            {
                LogUtil.LogError("UnloadAtNextFrame Exception :" + ex.Message);
            }
        }


        /// <summary>
        /// Compares names case-insensitively, for example "Hero" matches "hero", and returns the
        /// first match. Returns null when nothing is loaded or no name matches.
        /// </summary>
        public UnityEngine.Object GetObjectByName(string name)
        {
            if (m_Objs == null)
                return null;

            for (int i = 0; i < m_Objs.Length; i++)
            {
                if (m_Objs[i] != null && m_Objs[i].name.ToLower().CompareTo(name.ToLower()) == 0)
                    return m_Objs[i];
            }
            return null;
        }

        public UnityEngine.Object GetObject()
        {
            return GetObjectByName(m_FileName);
        }

        /// <summary>
        /// Same case-insensitive match, but a non-Sprite object with that name, such as a texture,
        /// is skipped.
        /// </summary>
        public Sprite GetSpriteByName(string fileName)
        {
            if (m_Objs == null)
                return null;

            for (int i = 0; i < m_Objs.Length; i++)
            {
                UnityEngine.Object obj = m_Objs[i];
                if (obj != null && obj.name.ToLower().CompareTo(fileName.ToLower()) == 0 && obj as Sprite != null)
                    return obj as Sprite;
            }
            return null;
        }
    }

    /// <summary>
    /// Singleton that owns the pack registry (m_AssetMap) and the current stage's load queue
    /// (m_LoadList).
    /// </summary>
    public class AssetMgr
    {
        private static AssetMgr s_Instance = null;
        private List<Asset> m_AssetMap = new List<Asset>();
        private List<Asset> m_LoadList = new List<Asset>();
        /// <summary>
        /// Set by StartLoadAssetForUi and cleared by OnFinishedLoadList, so it runs once per queued
        /// load.
        /// </summary>
        private OnLoadEndHandler m_LoadEndHandler;
        /// <summary>
        /// Gets (total queued, already loaded) before each pack starts; it is cleared when the
        /// queue ends, so callers must set it again for each stage load.
        /// </summary>
        public OnLoadStepHandler m_LoadStepHandler; 
        /// <summary>
        /// Pack most recently started by OnUpdate; stops a pack still loading through a coroutine
        /// from being started again on every call.
        /// </summary>
        private Asset m_CurLoadAst;

        /// <summary>
        /// Created on first use; Init runs exactly once, here.
        /// </summary>
        public static AssetMgr Instance()
        {
            if (s_Instance == null)
            {
                s_Instance = new AssetMgr();
                s_Instance.Init();
            }
            return s_Instance;
        }

        /// <summary>
        /// Registers the known packs with their cache types; a pack added again replaces the
        /// earlier entry. Loading happens later through the queue.
        /// </summary>
        public void Init()
        {
            AddToAssetMap(new Asset("font", "",  EAssetCacheType.Always));
            AddToAssetMap(new Asset("commonui", "", EAssetCacheType.Always));
            AddToAssetMap(new Asset("commonbgui", "",  EAssetCacheType.Always));
            AddToAssetMap(new Asset("xinshouui", "",  EAssetCacheType.Always));
            AddToAssetMap(new Asset("headui", "",  EAssetCacheType.Always));
            AddToAssetMap(new Asset("uisamples", "",  EAssetCacheType.Always));

            AddToAssetMap(new Asset("ui/headcanvas", "headcanvas",  EAssetCacheType.Always));
            AddToAssetMap(new Asset("ui/guidecanvas", "guidecanvas",  EAssetCacheType.Always));
            AddToAssetMap(new Asset("ui/socialpanel", "socialpanel",  EAssetCacheType.Always));
            AddToAssetMap(new Asset("ui/tipscanvas", "tipscanvas",  EAssetCacheType.Always));
            AddToAssetMap(new Asset("ui/skillicon", "",  EAssetCacheType.Always));
            
            // Particle pack
            AddToAssetMap(new Asset("particle", "",  EAssetCacheType.Always));

            // SoundEffect Pack
            AddToAssetMap(new Asset("soundsefts", "",  EAssetCacheType.Always));

            AddToAssetMap(new Asset("scene/login", "login",  EAssetCacheType.Login));
            AddToAssetMap(new Asset("ui/logincanvas", "logincanvas",  EAssetCacheType.Login));

            AddToAssetMap(new Asset("card/allcard", "AllCard",  EAssetCacheType.HallAndBattle));
            AddToAssetMap(new Asset("ui/playerdetail", "playerdetail",  EAssetCacheType.HallAndBattle));

            // SoundEffect Pack
            if (!SoundPlayMgr.UseDubbingSoundSinglePack)
                AddToAssetMap(new Asset("soundsguide", "",  EAssetCacheType.HallAndBattle));

            AddToAssetMap(new Asset("hallbg", "hallbg", EAssetCacheType.Hall));
            AddToAssetMap(new Asset("scene/hall", "hall",  EAssetCacheType.Hall));
            AddToAssetMap(new Asset("ui/deckui", "deck",  EAssetCacheType.Hall));

            AddToAssetMap(new Asset("scene/tabelui", "", EAssetCacheType.Battle));

            AddToAssetMap(new Asset("card/gold/1000", "1000_Cold",  EAssetCacheType.HallAndBattle));

            // SendMessage calls a method named OnCallLuaFun on the main camera's object with the
            // argument "OnAssetMgrInit", letting scripting react once the registry exists.
            MainMonoBehaviour.s_MainCamera.SendMessage("OnCallLuaFun", "OnAssetMgrInit");
            m_LoadList.Clear();
        }

        public static string GetMapKey(string path, string name)
        {
            // 因为现在 资源都是放在 ab目录下了，然后所有的资源都打成了 并包，而不是之前的每个ab一个包了.
            // 都是加载同一个bab包，然后从这个命中再load对应的资源
            // 所以这里直接采用 pack literial就行，这样一个pack包只会一个，而不会因为文件名不同但是 pack包相同而重复load
            return path;
        }

        /// <summary>
        /// Matches by pack key, so any Asset for the same pack counts as present.
        /// </summary>
        public bool IsExistInAssetMap(Asset ast)
        {
            foreach (Asset itAsset in m_AssetMap)
            {
                if (itAsset.GetMapKey().CompareTo(ast.GetMapKey()) == 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A registered pack with the same key is unloaded and replaced. The break right after
        /// Remove is required, because changing the list and then continuing the foreach would
        /// throw.
        /// </summary>
        public void AddToAssetMap(Asset ast)
        {
            foreach (Asset itAsset in m_AssetMap)
            {
                if (itAsset.GetMapKey().CompareTo(ast.GetMapKey()) == 0)
                {
                    itAsset.Unload(true);
                    m_AssetMap.Remove(itAsset);
                    break;
                }

            }
            m_AssetMap.Add(ast);
        }

        /// <summary>
        /// Removes the entry without unloading it, so the caller keeps ownership of any loaded
        /// bundle; setting None makes later deferred releases apply to it.
        /// </summary>
        public void DelToAssetMap(string pack, string file)
        {
            Asset ast = GetAsset(pack, file);
            if (ast != null)
            {
                ast.m_CacheType = EAssetCacheType.None;
                m_AssetMap.Remove(ast);
            }
        }



        /// <summary>
        /// Plain casts that throw InvalidCastException on a wrong type and pass null through.
        /// </summary>
        public static Asset AsAsset(object obj)
        {
            return (Asset)obj;
        }

        public static TextAsset AsTextAsset(object obj)
        {
            return (TextAsset)obj;
        }

        /// <summary>
        /// The file argument has no effect on the lookup, because the key is the pack alone.
        /// </summary>
        public Asset GetAsset(string pack, string file)
        {
            string key = GetMapKey(pack, file);
            foreach (Asset itAsset in m_AssetMap)
            {
                if (itAsset.GetMapKey().CompareTo(key) == 0)
                {
                    return itAsset;
                }
            }
            return null;
        }

        /// <summary>
        /// The new asset isn't registered and has cache type None; the caller must load it, and
        /// later unload it, directly.
        /// </summary>
        public Asset CreateAsset(string pack, string file)
        {
            return new Asset(pack, file);
        }

        public void FreeAsset(Asset ast)
        {
            m_AssetMap.Remove(ast);
            ast.Unload(true);
        }

        /// <summary>
        /// Unloads but keeps the entries registered, so the same packs can be queued and loaded
        /// again later.
        /// </summary>
        private void FreeAssetByCacheType(EAssetCacheType type)
        {
            foreach (Asset ast in m_AssetMap)
            {
                if (ast.m_CacheType == type)
                {
                    ast.Unload(true);
                }
            }
        }

        /// <summary>
        /// Packs tagged Always are never freed here. Hall and Game keep HallAndBattle, so moving
        /// between hall and battle doesn't reload shared packs. Login and any other tag free it.
        /// </summary>
        public void FreeAssetForUi(EUiTag tag, OnFreeHandler handler)
        {
            if (tag == EUiTag.Login)
            {
                FreeAssetByCacheType(EAssetCacheType.None);
                FreeAssetByCacheType(EAssetCacheType.Battle);
                FreeAssetByCacheType(EAssetCacheType.Hall);
                FreeAssetByCacheType(EAssetCacheType.HallAndBattle);
            }
            else if (tag == EUiTag.Hall)
            {
                FreeAssetByCacheType(EAssetCacheType.None);
                FreeAssetByCacheType(EAssetCacheType.Battle);
                FreeAssetByCacheType(EAssetCacheType.Login);
            }
            else if (tag == EUiTag.Game)
            {
                FreeAssetByCacheType(EAssetCacheType.None);
                FreeAssetByCacheType(EAssetCacheType.Hall);
                FreeAssetByCacheType(EAssetCacheType.Login);
            }
            else
            {
                FreeAssetByCacheType(EAssetCacheType.None);
                FreeAssetByCacheType(EAssetCacheType.Battle);
                FreeAssetByCacheType(EAssetCacheType.Hall);
                FreeAssetByCacheType(EAssetCacheType.HallAndBattle);
            }
            // Clears Unity's download cache, then calls handler synchronously; a null handler
            // throws.
            Caching.CleanCache();
            handler();
        }

        /// <summary>
        /// Only queues packs. Loading happens one pack at a time in later OnUpdate calls, and packs
        /// already loaded stay in the queue but are skipped.
        /// </summary>
        public void StartLoadAssetForUi(EUiTag tag, OnLoadEndHandler endHander)
        {
            m_LoadList.Clear();

            List<EAssetCacheType> listType = new List<EAssetCacheType>();
            if (tag == EUiTag.Login)
            {
                listType.Add(EAssetCacheType.Always);
                listType.Add(EAssetCacheType.Login);
            }
            else if (tag == EUiTag.Hall)
            {
                listType.Add(EAssetCacheType.HallAndBattle);
                listType.Add(EAssetCacheType.Always);
                listType.Add(EAssetCacheType.Hall);
            }
            else if (tag == EUiTag.Game)
            {
                listType.Add(EAssetCacheType.HallAndBattle);
                listType.Add(EAssetCacheType.Always);
                listType.Add(EAssetCacheType.Battle);
            }
            else
            {
                listType.Add(EAssetCacheType.Always);
            }

            foreach (Asset ast in m_AssetMap)
            {
                if (listType.Contains(ast.m_CacheType))
                    m_LoadList.Add(ast);
            }

            m_LoadEndHandler = endHander;
            m_CurLoadAst = null;
            // With nothing to load, the end handler runs right away, inside this call.
            if (m_LoadList.Count == 0)
            {
                OnFinishedLoadList();
            }
        }

        // 获取当前需要加载的对象
        private Asset GetLoadAsset()
        {
            // Returns the first pending pack in registration order, or null when every queued pack
            // is loaded.
            foreach (Asset ast in m_LoadList)
            {
                if (!ast.m_HasLoaded)
                    return ast;
            }
            return null;
        }

        public void OnUpdate()
        {
            // assetBundle 加载
            if (m_LoadList.Count > 0)
            {
                // A pack with m_HasLoaded set is skipped, so a sync load advances on the next call
                // while a coroutine load keeps returning the same pack until it ends.
                Asset ast = GetLoadAsset();
                if (ast == null)
                {
                    OnFinishedLoadList();
                    m_CurLoadAst = null;
                }
                else if(m_CurLoadAst != ast)
                {
                    // The count is taken before the pack starts. With 3 queued and 1 loaded, the
                    // handler gets (3, 1) and then the second pack starts; no (3, 3) call follows,
                    // since finishing goes to the end handler.
                    if (m_LoadStepHandler != null)
                    {
                        int loadedCount = 0;
                        foreach (Asset asset in m_LoadList)
                        {
                            if (asset.m_HasLoaded)
                                ++loadedCount;
                        }
                        m_LoadStepHandler(m_LoadList.Count, loadedCount);
                    }
                    m_CurLoadAst = ast;
                    ast.StartLoad();
                }
            }

            // Texture 加载的 将会在某个Ast加载完毕后自动加载.
            // 这里要注意，如果是一个不在AssetMap里面的资源包的情况下, 是不会被加载到TextureCache中去的，AssetBundle也须要自己手动的Free

            // 从TextureMgr中移除掉不再使用的 Asset
            Hashtable cacheMap = TextureMgs.GetInstance().m_TextureAstMap;
            // Packs to drop are collected first and removed afterwards, because removing keys from
            // the Hashtable while enumerating it would throw.
            List<Asset> tmpAssetList = new List<Asset>();
            foreach (Asset ast in cacheMap.Keys)
            {
                // Only loaded packs with cache type None are candidates. One is dropped when its
                // cached list holds no live GameObject, and Unity's != treats destroyed objects as
                // null.
                if (ast.m_HasLoaded && ast.m_CacheType == EAssetCacheType.None)
                {
                    List<object> tmpList = (List<object>)cacheMap[ast];
                    bool removeFlag = true;
                    foreach (object o in tmpList)
                    {
                        if (o as GameObject != null)
                        {
                            removeFlag = false;
                            break;
                        }
                    }
                    if (removeFlag)
                    {
                        tmpAssetList.Add(ast);
                    }
                }
            }
            foreach (Asset ast in tmpAssetList)
            {
                TextureMgs.GetInstance().RemoveAssetInCache(ast);
                cacheMap.Remove(ast);

            }
        }

        /// <summary>
        /// Also reached directly from StartLoadAssetForUi when nothing matches. It clears both
        /// handlers, so each runs for at most one queued load.
        /// </summary>
        public void OnFinishedLoadList()
        {
            Debug.Log("LLLLLLLLoad list Finished.....");
            if (m_LoadEndHandler != null)
            {
                m_LoadEndHandler();

            }
            m_LoadList.Clear();
            m_LoadEndHandler = null;
            m_LoadStepHandler = null;
        }


    }
}
