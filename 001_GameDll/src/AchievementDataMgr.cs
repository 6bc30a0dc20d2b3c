/*
 * Builds a table of achievement definitions from an XML string and looks them up by achievement
 * type. Init walks three levels of elements. Each root child becomes an AchievementData, each of
 * its children becomes an AchievementCondition, and each grandchild becomes a MultiItemData
 * reward. Each finished definition is stored in the shared Hashtable under its type. A single
 * instance is created lazily by GetInstance, and Init must run before GetAchievementData can find
 * anything.
 */
using System;
using System.Xml;
using System.Collections;

namespace GameDll
{
    public class AchievementDataMgr
    {
        /// <summary>
        /// Created on the first GetInstance call and reused afterwards.
        /// </summary>
        private static AchievementDataMgr s_Instance;

        public AchievementDataMgr()
        {

        }

        public static AchievementDataMgr GetInstance()
        {
            if (s_Instance == null)
            {
                s_Instance = new AchievementDataMgr();
            }

            return s_Instance;
        }

        /// <summary>
        /// Parse failures from LoadXml or the numeric Parse calls are not caught here, so they
        /// reach the caller. Entries added before the failure stay in the table. When parsing
        /// finishes, the method returns true.
        /// </summary>
        public bool Init(string contex)
        {
            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            xmlDoc.LoadXml(contex);
            System.Xml.XmlElement root = xmlDoc.DocumentElement;
            // The loop bound is 1, so the body runs exactly once.
            for (int i = 0; i < 1; ++i)
            {
                foreach (System.Xml.XmlNode elementNode in root.ChildNodes)
                {
                    // Comments, whitespace and text nodes give null from the cast and are skipped.
                    System.Xml.XmlElement element = elementNode as System.Xml.XmlElement;
                    if (element != null)
                    {
                        AchievementData achievementData = new AchievementData();
                        // Any integer is cast to the enum, even one that matches no named member.
                        achievementData.m_Type = (EAchievementType)int.Parse(element.GetAttribute("Type"));
                        achievementData.m_Desc = element.GetAttribute("Desc");
                        achievementData.m_FType = UInt16.Parse(element.GetAttribute("FType"));
                        // IsHide is optional and stays 0 when absent.
                        if (element.HasAttribute("IsHide"))
                        {
                            achievementData.m_IsHide = UInt16.Parse(element.GetAttribute("IsHide"));
                        }

                        foreach (System.Xml.XmlNode conditionNode in elementNode.ChildNodes)
                        {
                            System.Xml.XmlElement conditionElement = conditionNode as System.Xml.XmlElement;
                            if (conditionElement != null)
                            {
                                AchievementCondition achievementCondition = new AchievementCondition();
                                achievementCondition.m_Value = UInt32.Parse(conditionElement.GetAttribute("Value"));
                                achievementCondition.m_Name = conditionElement.GetAttribute("Name");

                                foreach (System.Xml.XmlNode subElementNode in conditionNode.ChildNodes)
                                {
                                    System.Xml.XmlElement subElement = subElementNode as System.Xml.XmlElement;
                                    if (subElement != null)
                                    {
                                        MultiItemData subMultiItem = new MultiItemData();
                                        subMultiItem.LoadFromXml(subElement);
                                        achievementCondition.m_AchievementRewardList.Add(subMultiItem);
                                    }
                                }

                                achievementData.m_AchievementConditionList.Add(achievementCondition);
                            }
                        }

                        // Hashtable.Add throws on a key already present, so two elements with the
                        // same Type, or a second Init over the same data, raise an
                        // ArgumentException.
                        m_AchievementDataList.Add(achievementData.m_Type, achievementData);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns null for a type Init never loaded. The key is the boxed enum, so it matches only
        /// entries stored with that same enum type.
        /// </summary>
        public AchievementData GetAchievementData(EAchievementType type)
        {
            if (!m_AchievementDataList.ContainsKey(type))
                return null;

            return (AchievementData)m_AchievementDataList[type];
        }

        public Hashtable m_AchievementDataList = new Hashtable();
    }
}
