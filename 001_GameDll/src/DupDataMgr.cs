/*
 * A lazily created singleton parses scene and level XML into DupData objects and answers lookups
 * by scene and level id. LoadSceneData walks each group element under the root, builds one DupData
 * per Scene child keyed by its ushort id, and sorts scene or level ids into side lists by the
 * group element's name. Init wraps the load and logs any failure. InitFromLevelId needs the load
 * done and card data available, and copies level ids onto the cards dropped by levels of
 * unfinished scenes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace GameDll
{
    public class DupDataMgr
    {
        static DupDataMgr instance;
        /// <summary>
        /// Keys are boxed ushort scene ids, so lookups must pass a ushort; a boxed int of the same
        /// number does not match.
        /// </summary>
        public Hashtable m_DupDatas = new Hashtable(); //Scene 数据
        public List<ushort> m_WelcomeVec = new List<ushort>();
        public List<ushort> m_WelcomeVec2 = new List<ushort>();
        public List<ushort> m_FirstPve = new List<ushort>();
        public List<ushort> m_SecondPve = new List<ushort>();
        public List<ushort> m_PenglaiVec = new List<ushort>();
        /// <summary>
        /// Ids of the scenes in the UnFinishScene group, read by InitFromLevelId.
        /// </summary>
        public List<ushort> m_UnFinishSceneVec = new List<ushort>();
        public List<LevelData> m_YuXuGongVec = new List<LevelData>();
        /// <summary>
        /// Both tables are keyed by the boxed int position of a Scene within the TianGongScene
        /// group, holding that position's level id list and its scene id.
        /// </summary>
        public Hashtable m_TianGongDatas = new Hashtable();
        public Hashtable m_TianGongSceneIds = new Hashtable();
        public DupDataMgr()
        {

        }
        public static DupDataMgr GetInstance()
        {
            if (instance == null)
            {
                instance = new DupDataMgr();
            }
            return instance;
        }
        /// <summary>
        /// On a parse failure this logs the raw text and returns false; data loaded before the
        /// failure stays in the tables.
        /// </summary>
        public bool Init(string text)
        {
            if (!LoadSceneData(text))
            {
                LogUtil.LogError("LoadDupScenesData Error " + text);
                return false;
            }
            return true;
        }
        public DupData GetDupData(ushort sceneId)
        {
            return m_DupDatas[sceneId] as DupData;
        }

        /// <summary>
        /// Returns the hard id of the first level with this id, or 0 when none matches; dupData
        /// must not be null.
        /// </summary>
        public ushort GetHardId(DupData dupData, ushort levelId)
        {
            for (int i = 0; i < dupData.m_DupList.Count; ++i)
            {
                if (dupData.m_DupList[i].m_LevelId == levelId)
                {
                    return dupData.m_DupList[i].m_HardId;
                }
            }

            return 0;
        }

        public List<ushort> GetWelcomeList()
        {
            return m_WelcomeVec;
        }

        /// <summary>
        /// Ids above the ushort range are rejected, and the rest are cast to ushort because the
        /// keys are boxed ushorts. For example, 70000 returns null, while 12 looks up (ushort)12.
        /// An unknown scene or level also returns null.
        /// </summary>
        public LevelData GetLevelData(uint sceneId, uint levelId)
        {
            if (sceneId > ushort.MaxValue)
            {
                return null;
            }
            ushort sceneKey = (ushort)sceneId;
            if (m_DupDatas[sceneKey] == null)
            {
                return null;
            }
            return ((DupData)m_DupDatas[sceneKey]).m_DupList.Find((cd) => { return cd.m_LevelId == levelId; });
        }

        /// <summary>
        /// Searches every scene in Hashtable order, which is unspecified, so a level id present in
        /// two scenes may resolve to either one.
        /// </summary>
        public LevelData GetLevelData(ushort levelId)
        {
            foreach (ushort sceneId in m_DupDatas.Keys)
            {
                DupData dupData = GetDupData(sceneId);
                for (int i = 0; i < dupData.m_DupList.Count; i++)
                {
                    if (dupData.m_DupList[i].m_LevelId == levelId)
                    {
                        return dupData.m_DupList[i];
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Expects root, then group elements, then Scene, then Level, then AwardItem, NpcTalk or
        /// PlayerTalk. Loading twice replaces scene entries but appends to the side lists again.
        /// </summary>
        public bool LoadSceneData(string text)
        {
            try
            {
                XmlDocument xml = new XmlDocument();
                // With no resolver, external DTDs and entities are not fetched during parsing.
                xml.XmlResolver = null;
                xml.LoadXml(text);
                XmlElement root = xml.DocumentElement;
                for (int j = 0; j < root.ChildNodes.Count; ++j)
                {
                    // Position of the current Scene inside this group, reset for each group; it
                    // picks the welcome list and the TianGong table slot.
                    int tmpIndex = 0;
                    XmlElement node;
                    // The foreach also yields comment and text nodes, which the name check skips.
                    foreach (XmlNode xmlNode in root.ChildNodes[j])
                    {
                        if (xmlNode.Name != "Scene")
                        {
                            continue;
                        }
                        node = (XmlElement)xmlNode;
                        // Scene Id has no HasAttribute check, so a value that UInt16.Parse rejects
                        // throws and ends the whole load in the catch below.
                        ushort sceneId = UInt16.Parse(node.GetAttribute("Id"));
                        string sceneMsg = "";
                        if (node.HasAttribute("Msg"))
                            sceneMsg = node.GetAttribute("Msg");
                        string sceneName = "";
                        if (node.HasAttribute("Name"))
                            sceneName = node.GetAttribute("Name");

                        string awardTip1 = "";
                        if (node.HasAttribute("AwardTip1"))
                            awardTip1 = node.GetAttribute("AwardTip1");

                        string awardTip2 = "";
                        if (node.HasAttribute("AwardTip2"))
                            awardTip2 = node.GetAttribute("AwardTip2");

                        ushort awardHero = 0;
                        if (node.HasAttribute("AwardHero"))
                            awardHero = UInt16.Parse(node.GetAttribute("AwardHero"));

                        string sceneBuff = "";
                        if (node.HasAttribute("SceneBuff"))
                            sceneBuff = node.GetAttribute("SceneBuff");

                        ushort openLvl = 0;
                        if (node.HasAttribute("OpenLvl"))
                            openLvl = UInt16.Parse(node.GetAttribute("OpenLvl"));

                        // The level id list for this position is created here so that the Level
                        // loop below can append to it.
                        if (root.ChildNodes[j].Name == "TianGongScene")
                        {
                            List<ushort> upIds = new List<ushort>();
                            m_TianGongDatas[tmpIndex] = upIds;

                            m_TianGongSceneIds[tmpIndex] = sceneId;
                        }

                        DupData dupData = new DupData();
                        dupData.m_SceneId = sceneId;
                        dupData.m_SceneMsg = sceneMsg;
                        dupData.m_SceneName = sceneName;
                        dupData.m_AwardTip1 = awardTip1;
                        dupData.m_AwardTip2 = awardTip2;
                        dupData.m_AwardHero = awardHero;
                        dupData.m_SceneBuff = sceneBuff;
                        dupData.m_OpenLvl = openLvl;
                        for (int i = 0; i < node.ChildNodes.Count; ++i)
                        {
                            if (node.ChildNodes[i].Name != "Level")
                            {
                                continue;
                            }
                            LevelData levelData = new LevelData();
                            XmlElement subNode = (XmlElement)node.ChildNodes[i];
                            // Level Id and Icon are parsed without a check and are therefore
                            // required. The level reads lowercase msg while Scene reads Msg, and
                            // XML names are case-sensitive.
                            ushort levelId = UInt16.Parse(subNode.GetAttribute("Id"));


                            ushort hardId = 0;
                            if (subNode.HasAttribute("HardId"))
                                hardId = UInt16.Parse(subNode.GetAttribute("HardId"));
                            ushort icon = UInt16.Parse(subNode.GetAttribute("Icon"));
                            string msg = subNode.GetAttribute("msg");
                            string name = subNode.GetAttribute("Name");

                            if (subNode.HasAttribute("awardMsg"))
                                levelData.m_AwardMsg = subNode.GetAttribute("awardMsg");
                            if (subNode.HasAttribute("SkillId"))
                                levelData.m_SkillId = UInt16.Parse(subNode.GetAttribute("SkillId"));

                            if (subNode.HasAttribute("NpcName"))
                            {
                                string npcName = subNode.GetAttribute("NpcName");
                                levelData.m_NpcName = npcName;
                            }

                            if (subNode.HasAttribute("ShowTip"))
                            {
                                string showTips = subNode.GetAttribute("ShowTip");
                                levelData.m_ShowTips = showTips;
                            }

                            if (subNode.HasAttribute("PicId"))
                                levelData.m_PicId = UInt16.Parse(subNode.GetAttribute("PicId"));

                            levelData.m_LevelId = levelId;
                            levelData.m_HardId = hardId;
                            levelData.m_LevelName = name;
                            levelData.m_Icon = icon;
                            levelData.m_ShowMsg = msg;
                            for (int j2 = 0; j2 < subNode.ChildNodes.Count; ++j2)
                            {
                                if (subNode.ChildNodes[j2].Name == "AwardItem")
                                {
                                    MultiItemData itemData = new MultiItemData();
                                    XmlElement node2 = (XmlElement)subNode.ChildNodes[j2];
                                    ushort itemId = 0;
                                    if (node2.HasAttribute("ItemId"))
                                        itemId = UInt16.Parse(node2.GetAttribute("ItemId"));
                                    itemData.m_ItemId = itemId;

                                    ushort subId = 0;
                                    if (node2.HasAttribute("SubId"))
                                        subId = UInt16.Parse(node2.GetAttribute("SubId"));
                                    itemData.m_SubId = subId;

                                    uint num = 0;
                                    if (node2.HasAttribute("Count"))
                                        num = UInt32.Parse(node2.GetAttribute("Count"));

                                    // An item id of 32000 with a positive Chance is stored as
                                    // 32001. For example, ItemId 32000 with Chance 5 becomes
                                    // 32001, while Chance 0 keeps 32000; other ids are unchanged.
                                    if (node2.HasAttribute("Chance") && UInt32.Parse(node2.GetAttribute("Chance")) > 0 && itemData.m_ItemId == 32000)
                                        itemData.m_ItemId = 32001;
                                    itemData.m_ItemCount = num;
                                    levelData.m_DropItem.Add(itemData);
                                }
                                else if (subNode.ChildNodes[j2].Name == "NpcTalk")
                                {
                                    CardTalkData cardTalkData = new CardTalkData();
                                    XmlElement playCardNode = (XmlElement)subNode.ChildNodes[j2];
                                    cardTalkData.m_CardId = UInt16.Parse(playCardNode.GetAttribute("Id"));
                                    if (playCardNode.HasAttribute("msg"))
                                        cardTalkData.m_Msg = playCardNode.GetAttribute("msg");
                                    if (playCardNode.HasAttribute("delay"))
                                        cardTalkData.m_DelayTime = Single.Parse(playCardNode.GetAttribute("delay"), CultureInfo.InvariantCulture);
                                    levelData.m_NpcCardTalkDatas.Add(cardTalkData);
                                }
                                else if (subNode.ChildNodes[j2].Name == "PlayerTalk")
                                {
                                    CardTalkData cardTalkData = new CardTalkData();
                                    XmlElement playCardNode = (XmlElement)subNode.ChildNodes[j2];
                                    cardTalkData.m_CardId = UInt16.Parse(playCardNode.GetAttribute("Id"));
                                    if (playCardNode.HasAttribute("msg"))
                                        cardTalkData.m_Msg = playCardNode.GetAttribute("msg");
                                    if (playCardNode.HasAttribute("delay"))
                                        cardTalkData.m_DelayTime = Single.Parse(playCardNode.GetAttribute("delay"), CultureInfo.InvariantCulture);
                                    levelData.m_PlayerCardTalkDatas.Add(cardTalkData);
                                }
                            }
                            // Each level is stored in its scene, and the group name may also place
                            // it in one side list. YuXuGongScene keeps the LevelData, PenglaiScene
                            // ids go to m_FirstPve, WuXingScene ids go to m_SecondPve, and
                            // TianGongScene ids go to that position's list.
                            dupData.m_DupList.Add(levelData);

                            if (root.ChildNodes[j].Name == "YuXuGongScene")
                                m_YuXuGongVec.Add(levelData);

                            // In the WelecomeScene group, the first Scene's levels go to
                            // m_WelcomeVec and the second's to m_WelcomeVec2; later Scenes in that
                            // group feed neither list.
                            if (root.ChildNodes[j].Name == "WelecomeScene")
                            {
                                if (tmpIndex == 0)
                                {
                                    m_WelcomeVec.Add(levelId);
                                }
                                else if (tmpIndex == 1)
                                {
                                    m_WelcomeVec2.Add(levelId);
                                }
                            }
                            else if (root.ChildNodes[j].Name == "PenglaiScene")
                                m_FirstPve.Add(levelId);
                            else if (root.ChildNodes[j].Name == "WuXingScene")
                                m_SecondPve.Add(levelId);
                            else if (root.ChildNodes[j].Name == "TianGongScene")
                            {
                                List<ushort> upIds = m_TianGongDatas[tmpIndex] as List<ushort>;
                                upIds.Add(levelId);
                            }
                        }
                        // A repeated scene id replaces the earlier DupData, while ids already
                        // added to side lists stay.
                        m_DupDatas[sceneId] = dupData;
                        if (root.ChildNodes[j].Name == "UnFinishScene")
                        {
                            m_UnFinishSceneVec.Add(sceneId);
                        }
                        // Every Scene element in the group advances the position, including one
                        // with no levels.
                        tmpIndex++;
                    }
                }

            }
            catch (Exception)
            {
                // Any exception in the load, such as a rejected number or a failed cast, ends here
                // and makes the method return false.
                LogUtil.Log("FmDupDataMgr LoadSceneData fail,error:");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Call after LoadSceneData, because m_UnFinishSceneVec is filled there. Only item id 32000
        /// is considered, not 32001, and cards that CardDataMgr cannot find are skipped. If several
        /// levels drop the same card, the level visited last wins.
        /// </summary>
        public void InitFromLevelId()
        {
            foreach (ushort sceneId in m_UnFinishSceneVec)
            {
                DupData dupData = GetDupData(sceneId);
                foreach (LevelData levelData in dupData.m_DupList)
                {
                    foreach (MultiItemData itemData in levelData.m_DropItem)
                    {
                        if (itemData.m_ItemId == 32000)
                        {
                            CardData tempCardData = CardDataMgr.GetInstance().GetCardData(itemData.m_SubId);
                            if (tempCardData != null)
                                tempCardData.m_FromLevelId = levelData.m_LevelId;
                        }
                    }
                }
            }
        }
    }
}
