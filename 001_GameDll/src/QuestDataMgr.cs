/*
 * Loads the static quest table and the activity reward tables from one XML text, and serves
 * lookups by quest id. QuestDataMgr is a lazily created singleton. Init parses the DailyQuests,
 * ActivityQuests and Day7Quests sections into QuestData rows in one shared map, then the three
 * reward sections into tables keyed by threshold value. PlayerQuestData and Quest resolve ids
 * through GetQuestData, so Init must run before quest packets are parsed, or their rows come back
 * null.
 */
using System.Collections.Generic;
using System.Xml;
using System.Collections;
using System;
using UnityEngine;

namespace GameDll
{
    //成就条件表
    public class QuestData
    {
        public ushort m_QuestId;
        public EQuestType m_QuestType;
        public ushort m_PlayerLevel;
        public ushort m_NpcId;
        public ushort m_Total;
        public string m_QuestName;
        public string m_IconName;
        public string m_Content;
        public string m_Desc; //描述
        public uint m_Money;
        public List<MultiItemData> m_Rewards;
        public ESceneType m_SceneType;
        public EMatchType m_MatchType;
        public ushort m_ShowTab;
        public ushort m_day;
        /// <summary>
        /// These defaults hold for attributes that LoadFromXml treats as optional. m_MatchType gets
        /// no default here, so it stays at the enum's zero value when MatchType is absent.
        /// </summary>
        public QuestData()
        {
            m_QuestId = 0;
            m_Total = 1;
            m_NpcId = 0;
            m_QuestType = EQuestType.None;
            m_PlayerLevel = 0;
            m_Rewards = new List<MultiItemData>();
            m_SceneType = ESceneType.None;
            m_ShowTab = 0;
            m_day = 0;
        }

        /// <summary>
        /// Fills the row from one quest element. Id, Type and Total are required, and a missing or
        /// non-numeric value makes Parse throw. Name, Content, Desc and IconName are copied as they
        /// are. Rewards are appended from every Reward child in document order, then from the first
        /// RandomReward child only.
        /// </summary>
        public virtual bool LoadFromXml(XmlElement node)
        {
            m_QuestId = ushort.Parse(node.GetAttribute("Id"));
            // Type is parsed as an int and cast, so any integer is accepted, including values that
            // EQuestType does not name.
            m_QuestType = (EQuestType)int.Parse(node.GetAttribute("Type"));
            if (node.HasAttribute("PlayerLevel"))
            {
                m_PlayerLevel = ushort.Parse(node.GetAttribute("PlayerLevel"));
            }
            m_Total = ushort.Parse(node.GetAttribute("Total"));
            if (node.HasAttribute("NpcId"))
            {
                m_NpcId = ushort.Parse(node.GetAttribute("NpcId"));
            }
            m_QuestName = node.GetAttribute("Name");
            m_Content = node.GetAttribute("Content");
            m_Desc = node.GetAttribute("Desc");
            m_IconName = node.GetAttribute("IconName");
            if (node.HasAttribute("SceneType"))
            {
                m_SceneType = (ESceneType)ushort.Parse(node.GetAttribute("SceneType"));
            }
            if (node.HasAttribute("MatchType"))
            {
                m_MatchType = (EMatchType)ushort.Parse(node.GetAttribute("MatchType"));
            }
            if (node.HasAttribute("ShowTab"))
            {
                m_ShowTab = ushort.Parse(node.GetAttribute("ShowTab"));
            }
            foreach (XmlElement np in node.SelectNodes("Reward"))
            {
                MultiItemData data = new MultiItemData();
                data.LoadFromXml(np);
                m_Rewards.Add(data);
            }

            XmlNode randomItemNode = node.SelectSingleNode("RandomReward");
            if (null != randomItemNode)
            {
                MultiItemData data = new MultiItemData();
                data.LoadFromXml((XmlElement)randomItemNode);
                m_Rewards.Add(data);
            }
            // m_Money copies the count of the first reward: the first Reward child if there is
            // one, otherwise the RandomReward. With no rewards it stays 0.
            if (m_Rewards.Count > 0)
            {
                m_Money = m_Rewards[0].m_ItemCount;
            }
            return true;
        }
    }

    //任务配置类
    public class QuestDataMgr
    {
        //任务
        static QuestDataMgr s_Instance;
        /// <summary>
        /// Keys are boxed ushort quest ids. A lookup must pass a ushort, because a boxed int with
        /// the same number does not match in a Hashtable.
        /// </summary>
        public Hashtable m_QuestMap = new Hashtable();
        /// <summary>
        /// Counts only the rows actually added from Day7Quests.
        /// </summary>
        public ushort m_7DayQuestCount;

        //活跃度列表
        public Hashtable m_DayActivityRewardList = new Hashtable();
        /// <summary>
        /// Maps a uint threshold Value to its list of MultiItemData rewards, in the same way as the
        /// day table above.
        /// </summary>
        public Hashtable m_WeekActivityRewardList = new Hashtable();
        //七日任务
        public Hashtable m_7DayRewardList = new Hashtable();
        public QuestDataMgr()
        {
        }

        /// <summary>
        /// Creates the instance on first call. Nothing here clears s_Instance, so the loaded tables
        /// stay with it.
        /// </summary>
        public static QuestDataMgr GetInstance()
        {
            if (s_Instance == null)
            {
                s_Instance = new QuestDataMgr();
            }
            return s_Instance;
        }

        /// <summary>
        /// Parses the whole config in one pass. All six sections must exist under the root element,
        /// because each one is dereferenced directly and a missing one throws. Quest ids are unique
        /// across the three quest sections: a later duplicate is logged and skipped, and the first
        /// is kept. m_QuestMap and m_7DayQuestCount are not reset, so a second Init logs every
        /// quest as a duplicate, while the reward tables are cleared and rebuilt.
        /// </summary>
        public bool Init(string contex)
        {
            XmlDocument dox = new XmlDocument();
            // With no resolver, external DTDs or entities referenced by the text are not fetched.
            dox.XmlResolver = null;
            dox.LoadXml(contex);
            XmlElement npc_root = dox.DocumentElement;
            for (int difficult = 0; difficult < 1; difficult++)
            {
                string nodeName = "DailyQuests";
                XmlElement questNode = (XmlElement)npc_root.SelectSingleNode(nodeName);
                foreach (XmlNode questItemNode in questNode.ChildNodes)
                {
                    if (questItemNode is XmlElement)
                    {
                        XmlElement node = questItemNode as XmlElement;
                        QuestData data = new QuestData();
                        if (!data.LoadFromXml(node))
                        {
                            LogUtil.LogError("QuestDataMgr::Init Error Quest Id=" + data.m_QuestId);
                            continue;
                        }
                        else if (GetQuestData(data.m_QuestId) != null)
                        {
                            LogUtil.LogError("QuestDataMgr::Init Error Exist Quest Id=" + data.m_QuestId);
                            continue;
                        }
                        m_QuestMap.Add(data.m_QuestId, data);
                    }
                }
            }
            // Activity quests sit one level deeper, grouped under type elements. Only the element
            // children of each group are read, not the group element itself.
            XmlElement activeQuestNode = (XmlElement)npc_root.SelectSingleNode("ActivityQuests");
            foreach (XmlNode activityTypeNode in activeQuestNode.ChildNodes)
            {
                foreach (XmlNode questItemNode in activityTypeNode.ChildNodes)
                {
                    if (questItemNode is XmlElement)
                    {
                        XmlElement node = questItemNode as XmlElement;
                        QuestData data = new QuestData();
                        if (!data.LoadFromXml(node))
                        {
                            LogUtil.LogError("QuestDataMgr::Init Error Quest Id=" + data.m_QuestId);
                            continue;
                        }
                        else if (GetQuestData(data.m_QuestId) != null)
                        {
                            LogUtil.LogError("QuestDataMgr::Init Error Exist Quest Id=" + data.m_QuestId);
                            continue;
                        }
                        m_QuestMap.Add(data.m_QuestId, data);
                    }
                }
            }

            // Days are numbered from 1 by element order under Day7Quests, whether or not a day node
            // holds any valid quests.
            ushort day = 1;
            XmlElement day7Node = (XmlElement)npc_root.SelectSingleNode("Day7Quests");
            foreach (XmlNode dayNode in day7Node.ChildNodes)
            {
                if (!(dayNode is XmlElement))
                {
                    continue;
                }
                foreach (XmlNode questItemNode in dayNode.ChildNodes)
                {
                    if (questItemNode is XmlElement)
                    {
                        XmlElement node = questItemNode as XmlElement;
                        QuestData data = new QuestData();
                        if (!data.LoadFromXml(node))
                        {
                            LogUtil.LogError("QuestDataMgr::Init Error Quest Id=" + data.m_QuestId);
                            continue;
                        }
                        else if (GetQuestData(data.m_QuestId) != null)
                        {
                            LogUtil.LogError("QuestDataMgr::Init Error Exist Quest Id=" + data.m_QuestId);
                            continue;
                        }
                        // Example: quests under the third element child of Day7Quests get m_day 3.
                        data.m_day = day;
                        m_QuestMap.Add(data.m_QuestId, data);
                        m_7DayQuestCount++;
                    }
                }
                day++;
            }

            //活跃度配置
            m_DayActivityRewardList.Clear();
            XmlElement dayNode3 = (XmlElement)npc_root.SelectSingleNode("DayActivityValueReward");
            foreach (XmlNode rewardNode in dayNode3.SelectNodes("*"))
            {
                // Every element child of a reward section must have a numeric Value. A
                // duplicate Value makes Hashtable.Add throw.
                uint value = uint.Parse(((XmlElement)rewardNode).GetAttribute("Value"));
                List<MultiItemData> rewardList = new List<MultiItemData>();
                // Every element child of a reward entry is read as one MultiItemData, whatever its
                // tag name.
                foreach (XmlNode itemNode in rewardNode.SelectNodes("*"))
                {
                    MultiItemData multiItemData = new MultiItemData();
                    multiItemData.LoadFromXml((XmlElement)itemNode);
                    rewardList.Add(multiItemData);
                }
                m_DayActivityRewardList.Add(value, rewardList);
            }

            m_WeekActivityRewardList.Clear();
            XmlElement dayNode4 = (XmlElement)npc_root.SelectSingleNode("WeekActivityValueReward");
            foreach (XmlNode rewardNode in dayNode4.SelectNodes("*"))
            {
                uint value = uint.Parse(((XmlElement)rewardNode).GetAttribute("Value"));
                List<MultiItemData> rewardList = new List<MultiItemData>();
                foreach (XmlNode itemNode in rewardNode.SelectNodes("*"))
                {
                    MultiItemData multiItemData = new MultiItemData();
                    multiItemData.LoadFromXml((XmlElement)itemNode);
                    rewardList.Add(multiItemData);
                }
                m_WeekActivityRewardList.Add(value, rewardList);
            }

            m_7DayRewardList.Clear();
            XmlElement dayNode5 = (XmlElement)npc_root.SelectSingleNode("Day7QuestValueReward");
            foreach (XmlNode rewardNode in dayNode5.SelectNodes("*"))
            {
                uint value = uint.Parse(((XmlElement)rewardNode).GetAttribute("Value"));
                List<MultiItemData> rewardList = new List<MultiItemData>();
                foreach (XmlNode itemNode in rewardNode.SelectNodes("*"))
                {
                    MultiItemData multiItemData = new MultiItemData();
                    multiItemData.LoadFromXml((XmlElement)itemNode);
                    rewardList.Add(multiItemData);
                }
                m_7DayRewardList.Add(value, rewardList);
            }
            return true;
        }

        /// <summary>
        /// Returns the key of whichever entry the Hashtable enumerates first, or 0 when
        /// Day7QuestValueReward has no entries. With one entry, that is the configured Value.
        /// </summary>
        public uint Get7DayRewardValue()
        {
            foreach (DictionaryEntry de in GetInstance().m_7DayRewardList)
            {
                return (uint)de.Key;
            }
            return 0;
        }

        /// <summary>
        /// Enumerates the same table as Get7DayRewardValue, so while the table is unchanged it
        /// returns the reward list of that same first entry. Returns null when the table is empty.
        /// </summary>
        public List<MultiItemData> Get7DayRewardReward()
        {
            foreach (DictionaryEntry de in GetInstance().m_7DayRewardList)
            {
                return (List<MultiItemData>)de.Value;
            }
            return null;
        }

        /// <summary>
        /// Returns null for any id without a loaded row, and callers treat null as an unknown
        /// quest.
        /// </summary>
        public QuestData GetQuestData(ushort questId)
        {
            if (m_QuestMap.ContainsKey(questId))
            {
                return (QuestData)m_QuestMap[questId];
            }
            return null;
        }
    }
}
