/*
 * Holds one achievement-point reward that ValueConfigs.Init fills from each AchievementRewards
 * child element.
 */
using System;
using System.Collections.Generic;

namespace GameDll
{
    /// <summary>
    /// 成就奖励数据
    /// </summary>
    public class AchievementPointRewardData
    {
        public UInt16 m_Id = 0;
        public UInt32 m_Value = 0;
        public string m_Name;
        public string m_Desc;
        public List<MultiItemData> m_achievementRewardList = new List<MultiItemData>();
    }
}
