/*
 * Plain holders that AchievementDataMgr.Init fills from XML: an AchievementData holds its
 * conditions in document order, and each condition holds its threshold value and its reward items.
 * PlayerAchievementData pairs a type with a current value.
 */
using System;
using System.Collections.Generic;
using GameDll;

namespace GameDll
{
    /// <summary>
    /// 玩家成就数据
    /// </summary>
    public class PlayerAchievementData
    {
        public EAchievementType m_Type = EAchievementType.None;
        public UInt32 m_CurVal = 0;
    }
    /// <summary>
    /// 成就达成条件
    /// </summary>
    public class AchievementCondition
    {
        public UInt32 m_Value = 0;
        public string m_Name;
        public List<MultiItemData> m_AchievementRewardList = new List<MultiItemData>();
    }
    /// <summary>
    /// 成就数据
    /// </summary>
    public class AchievementData
    {
        public EAchievementType m_Type = EAchievementType.None;
        public UInt16 m_FType;
        public string m_Desc;
        public UInt16 m_IsHide = 0;
        /// <summary>
        /// Appended in the order the condition elements appear under the achievement element.
        /// </summary>
        public List<AchievementCondition> m_AchievementConditionList = new List<AchievementCondition>();
    }
}
