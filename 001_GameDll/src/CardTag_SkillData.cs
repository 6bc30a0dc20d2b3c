using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace GameDll
{
    /// <summary>
    /// 现在卡牌技能的数据
    /// 
    /// 池子法术牌没有技能	m_SkillIndex = -1_
    /// 牌库技能卡	m_SkillIndex = 可分配技能	 根据标记显示
    /// 战场技能卡	m_SkillIndex = 1or2			直接显示技能名字
    /// 
    /// </summary>
    public class CardTag_SkillData
    {
        public SkillData m_SkillData;
        /// <summary>
        /// Values follow the class summary above: -1 for no skill, otherwise the chosen slot.
        /// </summary>
        public int m_SkillIndex = -1; //0-magic 1-skill1 2-skill2.player选中的技能槽的位置。
    }
}
