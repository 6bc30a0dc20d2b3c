/*
 * Loads the client's configuration tables and keeps the word filter. WWWLoadDataConfigList opens
 * the config bundle once through Asset. Its completion handler marks each WWWDataConfig finished,
 * calls its callback with the named asset, and then unloads the bundle. Each OnLoad callback reads
 * the asset as text, hands it to one data manager, and calls CheckLoadFinished, which starts
 * auto-login only after all entries are finished. The WWW coroutines load a bundle from
 * Util.GetDataPath and use the same callback protocol, and AddToFilter fills s_FilterList from the
 * stringfilter table for GetFiltedString and HasFilterString.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using System;
using System.Text;

namespace GameDll
{

public partial class MainMonoBehaviour
{
   
    /// <summary>
    /// Built in Start; CheckLoadFinished treats loading as done only when every entry here has
    /// m_Finished set.
    /// </summary>
    private List<WWWDataConfig> m_InitConfigList;
    /// <summary>
    /// Guards the one-time completion work in CheckLoadFinished.
    /// </summary>
    bool m_LoadAllCompleted;

    /// <summary>
    /// Start time from realtimeSinceStartup, used for the load-duration debug text.
    /// </summary>
    float m_debugLoadTime = 0;

    /// <summary>
    /// obj must be an Asset. Each entry is marked finished before its callback runs, so that
    /// callback's own CheckLoadFinished counts it as done. As a result, only the last entry's call
    /// gets past the check.
    /// </summary>
    public void OnLoadInitConfigsFinished(object obj, string packName)
    {
        Asset asset = (Asset)obj;

        LogUtil.Log(">>>>>>Load InitConfig Finished");
        foreach (var v in  m_InitConfigList)
        {
            v.m_Finished = true;
            if (v.m_CallBack != null)
            {
                if(v.m_Name.Length >= 1)
                {
                    v.m_CallBack(asset.m_Bundle, asset.m_Bundle.LoadAsset(v.m_Name), v);
                }
                else
                {
                    v.m_CallBack(asset.m_Bundle, null, v);
                }

            }
        }

        // Unload(true) also destroys the loaded assets, so callbacks must take what they need
        // before returning, as the text callbacks do with ToString.
        asset.Unload(true);
    }

    /// <summary>
    /// Loads the bundle at m_ConfigPath; the results arrive in OnLoadInitConfigsFinished.
    /// </summary>
    public void WWWLoadDataConfigList(List<WWWDataConfig> list)
    {
        Asset asset2 = new Asset(m_ConfigPath, "");
        asset2.AddLoadedCallBackFun(OnLoadInitConfigsFinished);
        asset2.StartLoad();
        LogUtil.Log(">>>>>>Load InitConfig Started ");
    }

    /// <summary>
    /// Walks m_InitConfigList the same way as OnLoadInitConfigsFinished, but reads the local data
    /// path with WWW and adds a timing line per table. On a download error no entry is marked
    /// finished, so CheckLoadFinished never completes.
    /// </summary>
    IEnumerator LoadAllWwwPack()
    {
        string cfile = Util.GetDataPath(m_ConfigPath);
        LogUtil.Log("====== load Www File " + cfile);
        using (WWW cwww = new WWW(cfile))
        {
                    yield return cwww;
                    if (cwww.isDone && string.IsNullOrEmpty(cwww.error))
                    {
                        foreach (var v in m_InitConfigList)
                        {
                            float ct = Time.realtimeSinceStartup;
                            v.m_Finished = true;
                            if (v.m_CallBack != null)
                            {
                                if (v.m_Name.Length >= 1)
                                {
                                    v.m_CallBack(cwww.assetBundle, cwww.assetBundle.LoadAsset(v.m_Name), v);
                                }
                                else
                                {
                                    v.m_CallBack(cwww.assetBundle, null, v);
                                }

                            }

                            // Logs how long each table's callback took, to three decimals.
                            LoadTest.AddDebugText("\n     --- 读取[" + v.m_Name + "]完成: " + (Time.realtimeSinceStartup - ct).ToString("F3"));
                        }

                        cwww.assetBundle.Unload(true);
                    }
                    else
                    {
                        LogUtil.LogError("LoadWwwData " + cfile + " Error:" + (cwww.error != null ? cwww.error : ""));
                    }
                }
    }

    /// <summary>
    /// Loads one config's bundle and keeps it loaded when m_IsKeep is true. The logged time covers
    /// the callback and the optional unload.
    /// </summary>
    IEnumerator LoadWwwData(WWWDataConfig config)
    {
        
        string cfile = Util.GetDataPath(config.m_Path);
        LogUtil.Log("====== load Www File " + cfile);
        using (WWW cwww = new WWW(cfile))
        {
            yield return cwww;
            if (cwww.isDone && string.IsNullOrEmpty(cwww.error))
            {
                float ct = Time.realtimeSinceStartup;
                config.m_Finished = true;
                if (config.m_CallBack != null)
                {
                    if (config.m_Name.Length >= 1)
                    {
                        config.m_CallBack(cwww.assetBundle, cwww.assetBundle.LoadAsset(config.m_Name), config);
                    }
                    else
                    {
                        config.m_CallBack(cwww.assetBundle, null, config);
                    }
                    
                }
                if(config.m_IsKeep == false)
                {
                    cwww.assetBundle.Unload(true);
                }

                LoadTest.AddDebugText("\n     --- 读取[" + config.m_Name + "]完成: " + (Time.realtimeSinceStartup - ct).ToString("F3"));
            }
            else
            {
                LogUtil.LogError("LoadWwwData " + cfile + " Error:" + (cwww.error != null ? cwww.error : ""));
            }
        }
    }

    /// <summary>
    /// The optional parameters let it match WWWLoadCallBack as well as be called with no arguments.
    /// </summary>
    public void CheckLoadFinished(AssetBundle bundle = null, UnityEngine.Object obj = null, WWWDataConfig aconfig = null)
    {
        foreach(var v in m_InitConfigList)
        {
            if(v.m_Finished == false)
            {
                return;
            }
        }

        // Runs once: hides the version text, initializes settings, starts auto-login and reports
        // InitEnd.
        if (m_LoadAllCompleted == false)
        {
            LogUtil.Log(" MMMMMMMMMAin LoadAllCompleted");

            LoadTest.AddDebugText("\n **** 加载配置完成: " + (Time.realtimeSinceStartup - m_debugLoadTime).ToString("F3") + "\n");

            UiMgr.GetInstance().ShowVersionOnMainCanvas(false);
            m_LoadAllCompleted = true;
            SettingData.Init();
            UiMgr.GetInstance().GotoAutoLogin();

            TpSdk.TDM.ReportEvent("STEP", "InitEnd");
        }
    }

    //版本
    public void OnLoadVersion(AssetBundle bundle, UnityEngine.Object obj, WWWDataConfig config)
    {
        // Each of these callbacks throws NullReferenceException when the asset is missing or not a
        // TextAsset, because the as cast yields null.
        TextAsset txta = obj as TextAsset;
        LogUtil.Log("====== Version " + txta.ToString());

        // uint.Parse throws on anything other than a non-negative integer in uint range.
        MainMonoBehaviour.s_ClientVersion = uint.Parse(txta.ToString().Trim());

        // Example: text 1234 with s_CodeVersion 3 gives 30001234. The sum fits a uint only while
        // s_CodeVersion stays at or below 429. The parsed part stays separate in the low seven
        // digits only while it is below 10,000,000.
        MainMonoBehaviour.s_ClientVersion += MainMonoBehaviour.s_CodeVersion * 10000000;//服务器版本+客户端脚本版本（第7位）//

        CheckLoadFinished();
    }

    public void OnLoadConfig(AssetBundle bundle, UnityEngine.Object obj, WWWDataConfig config)
    {
        TextAsset txta = obj as TextAsset;
        LogUtil.Log("====== Config " + txta.ToString());
        Util.InitConfigs(txta.ToString());
        CheckLoadFinished();
    }

    //帮助
    public void OnLoadHelpData(AssetBundle bundle, UnityEngine.Object obj, WWWDataConfig config)
    {
        TextAsset txta = obj as TextAsset;
        HelpDataMrg.GetInstance().Init(txta.ToString());
        CheckLoadFinished();
    }

    public void OnLoadStrings(AssetBundle bundle, UnityEngine.Object obj, WWWDataConfig config)
    {
        TextAsset txta = obj as TextAsset;
        Util.InitStrings(txta.ToString());
        // Common UI data is loaded right after the strings are in place.
        UiMgr.GetInstance().LoadCommonData();
        CheckLoadFinished();
    }

    public void OnLoadClientValueConfig(AssetBundle bundle, UnityEngine.Object obj, WWWDataConfig config)
    {
        TextAsset txta = obj as TextAsset;
        Util.IntiClientValueConfig(txta.ToString());
        CheckLoadFinished();
    }

    //关键字
    public void OnLoadKeywords(AssetBundle bundle, UnityEngine.Object obj, WWWDataConfig config)
    {
        TextAsset txta = obj as TextAsset;
        Util.InitKeyWords(txta.ToString());
        CheckLoadFinished();
    }

    //卡片数据配置加载
    public void OnLoadCardData(AssetBundle bundle, UnityEngine.Object obj, WWWDataConfig config)
    {
        TextAsset txta = obj as TextAsset;
        // Called once per card file, so CardDataMgr.Init receives card1 through card4 in list
        // order.
        CardDataMgr.GetInstance().Init(txta.ToString());
        CheckLoadFinished();
    }

    public void OnLoadCardBacksData(AssetBundle bundle, UnityEngine.Object obj, WWWDataConfig config)
    {
        TextAsset txta = obj as TextAsset;
        CardDataMgr.GetInstance().LoadCardBacks(txta.ToString());
        CheckLoadFinished();
    }

    //卡片其他旗帜信息
    public void OnLoadOtherFlag(AssetBundle bundle, UnityEngine.Object obj, WWWDataConfig config)
    {
        TextAsset txta = obj as TextAsset;
        CardDataMgr.GetInstance().LoadOtherFlag(txta.ToString());
        CheckLoadFinished();
    }

    //场景数据加载
    public void OnLoadSceneData(AssetBundle bundle, UnityEngine.Object obj, WWWDataConfig config)
    {
        TextAsset txta = obj as TextAsset;
        DupDataMgr.GetInstance().Init(txta.ToString());
        CheckLoadFinished();
    }

    //推荐卡组
    public void OnLoadPracticeDeck(AssetBundle bundle, UnityEngine.Object obj, WWWDataConfig config)
    {
        TextAsset txta = obj as TextAsset;
        CardDataMgr.GetInstance().LoadPracticeDecks(txta.ToString());
        CheckLoadFinished();
    }
    //试用卡组加载
    public void OnLoadTryoutDeck(AssetBundle bundle, UnityEngine.Object obj, WWWDataConfig config)
    {

        TextAsset txta = obj as TextAsset;
        CardDataMgr.GetInstance().LoadTryoutDecks(txta.ToString());
        CheckLoadFinished();
    }

    //蓬莱阁赠送卡
    public void OnLoadPenglaiGiveCards(AssetBundle bundle, UnityEngine.Object obj, WWWDataConfig config)
    {
        TextAsset txta = obj as TextAsset;
        CardDataMgr.GetInstance().LoadPenglaiGiveCards(txta.ToString());
        CheckLoadFinished();
    }

    //配置UV数值
    public void OnLoadUvData(AssetBundle bundle, UnityEngine.Object obj, WWWDataConfig config)
    {
        TextAsset txta = obj as TextAsset;
        TextureMgs.GetInstance().ReadUVData(txta.ToString());

        CheckLoadFinished();
    }

    public void OnLoadHeadIconIDData(AssetBundle bundle, UnityEngine.Object obj, WWWDataConfig config)
    {
        HeadImageMgr.ReadIdData((obj as TextAsset).ToString());
        CheckLoadFinished();
    }

    //Item数据配置
    public void OnLoadItemData(AssetBundle bundle, UnityEngine.Object obj, WWWDataConfig config)
    {

        TextAsset txta = obj as TextAsset;
        ItemDataMgr.GetInstance().Init(txta.ToString());
        CheckLoadFinished();
    }

    public void OnLoadShopData(AssetBundle bundle, UnityEngine.Object obj, WWWDataConfig config)
    {

        TextAsset txta = obj as TextAsset;
        ShopDataMgr.GetInstance().Init(txta.ToString());
        CheckLoadFinished();
    }

    public void OnLoadSkillIconData(AssetBundle bundle, UnityEngine.Object obj, WWWDataConfig config)
    {

        TextAsset txta = obj as TextAsset;
        SkillIconDataMgr.GetInstance().Init(txta.ToString());
        CheckLoadFinished();
    }

    //=========HeroOpen=========
    public void OnLoadHeroOpenData(AssetBundle bundle, UnityEngine.Object obj, WWWDataConfig config)
    {
        TextAsset txta = obj as TextAsset;
        HeroOpenDataMgr.GetInstance().Init(txta.ToString());
        CheckLoadFinished();
    }

    //Quest任务数据配置
    public void OnLoadQuestData(AssetBundle bundle, UnityEngine.Object obj, WWWDataConfig config)
    {
        TextAsset txta = obj as TextAsset;
        QuestDataMgr.GetInstance().Init(txta.ToString());
        CheckLoadFinished();
    }

    //成就数据配置
    public void OnLoadAchievementData(AssetBundle bundle, UnityEngine.Object obj, WWWDataConfig config)
    {
        TextAsset txta = obj as TextAsset;
        AchievementDataMgr.GetInstance().Init(txta.ToString());
        CheckLoadFinished();
    }

    public void OnLoadFilter(AssetBundle bundle, UnityEngine.Object obj, WWWDataConfig config)
    {
        TextAsset txta = obj as TextAsset;
        AddToFilter(txta.ToString());
        CheckLoadFinished();
    }

    //通用Guide数据
    public void OnLoadGuide(AssetBundle bundle, UnityEngine.Object obj, WWWDataConfig config)
    {

        TextAsset txta = obj as TextAsset;
        GuideMgr.LoadCommonGuideData(txta.ToString());
        CheckLoadFinished();
    }

    //数据配置
    public void OnLoadValueConfigs(AssetBundle bundle, UnityEngine.Object obj, WWWDataConfig config)
    {
        TextAsset txta = obj as TextAsset;
        ValueConfigs.GetInstance().Init(txta.ToString());

        CheckLoadFinished();
    }

    public void OnLoadSignGift(AssetBundle bundle, UnityEngine.Object obj, WWWDataConfig config)
    {

        TextAsset txta = obj as TextAsset;
        SignGiftData.GetInstance().LoadConfig(txta.ToString());

        CheckLoadFinished();
    }

    public void OnLoadEffectConfig(AssetBundle bundle, UnityEngine.Object obj, WWWDataConfig config)
    {

        TextAsset txta = obj as TextAsset;
        ParticleSystemMgr.LoadEffectConfig(txta.ToString());
        CheckLoadFinished();
    }

    /// <summary>
    /// Replaces every occurrence of each filter entry with one X per character; for example, entry
    /// bad turns badge into XXXge. Entries are lowercase, and Contains and Replace compare
    /// case-sensitively, so only lowercase occurrences in str are masked.
    /// </summary>
    public static string GetFiltedString(string str)
    {
        string result = str;
        foreach (var v in MainMonoBehaviour.s_FilterList)
        {
            if (result.Contains(v))
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < v.Length; ++i)
                {
                    sb.Append("X");
                }
                result = result.Replace(v, sb.ToString());
            }
        }

        return result;
    }

    /// <summary>
    /// Strips a trailing carriage return from each line, then lowercases and trims it; blank lines
    /// are skipped. Entries are appended, so a second call adds duplicates. An exception partway
    /// through keeps the entries added so far.
    /// </summary>
    void AddToFilter(string text)
    {
        try
        {
            string[] vs = text.Split('\n');
            foreach (var v in vs)
            {
                var s = v;
                if(s.EndsWith("\r"))
                {
                    s = s.Substring(0, s.Length - 1);
                }
                s = s.ToLower().Trim();
                if (s.Length >= 1)
                {
                    MainMonoBehaviour.s_FilterList.Add(s);
                }
            }
            LogUtil.Log("AddToFilter Count=" + MainMonoBehaviour.s_FilterList.Count);
        }
        catch (Exception e)
        {
            LogUtil.LogError("Filter Load fail :" + e.Message);
        }
    }
    /// <summary>
    /// Returns true as soon as any entry occurs in str, and false for an empty filter list.
    /// IndexOf(string) compares culture-sensitively, unlike the Contains check in GetFiltedString.
    /// </summary>
    public static bool HasFilterString(string str)
    {
        foreach (var v in MainMonoBehaviour.s_FilterList)
        {
            if (str.IndexOf(v) >= 0)
            {
                return true;
            }
        }

        return false;
    }
}

}
