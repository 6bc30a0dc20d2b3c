/*
 * Base skill definition shared by trigger, active, passive and magic skills: conditions, effects,
 * text and a link back to the owning card. ReadSkillDataFromXml fills conditions and effects from
 * a skill node, linking each effect back to this skill and any trigger skill granted by an effect
 * back to this card and skill. GetSkillIndex does the reverse of CardData.GetSkillData for the
 * base and attach arrays, producing an index that lookup accepts.
 */
using System;
using System.Xml;

namespace GameDll
{
    public class SkillData
    {
        public ESkillType m_SkillType;
        public int m_SkillEffectCount
        {
            get
            {
                if (m_SkillEffects == null) return 0;
                return m_SkillEffects.Length;
            }
        }
        public SkillEffectData[] m_SkillEffects;

        public int m_ConditionCount
        {
            get
            {
                if (m_Conditions == null) return 0;
                return m_Conditions.Length;
            }
        }
        public Condition[] m_Conditions;

        public string m_Text = "";

        /// <summary>
        /// GetSkillIndex dereferences it, so it must be set before that call.
        /// </summary>
        public CardData m_CardData;
        /// <summary>
        /// Set on a trigger skill granted by another skill's effect, pointing at that skill.
        /// </summary>
        public SkillData m_FromSkillData;

        public string m_SkillName = "";
        public string m_ShowCardName;

        /// <summary>
        /// Finds this object by reference in the card's arrays for its own type: a base array gives
        /// its position, an attach array gives 10 plus the position, matching the ranges
        /// GetSkillData decodes. Magic and Passive skills are searched only in their base arrays,
        /// and -1 means not found.
        /// </summary>
        public int GetSkillIndex()
        {
            if (m_SkillType == ESkillType.Trigger)
            {
                {
                    for (int i = 0; i < m_CardData.m_TriggerSkillCount; ++i)
                    {
                        if (m_CardData.m_TriggerSkills[i] == this)
                        {
                            return i;
                        }
                    }
                }
                {
                    for (int i = 0; i < m_CardData.m_AttachTriggerSkillCount; ++i)
                    {
                        if (m_CardData.m_AttachTriggerSkills[i] == this)
                        {
                            // Attach position 2 gives 12, which GetSkillData reduces back to slot
                            // 2 with % 10.
                            return 10 + i;
                        }
                    }
                }
            }
            else if (m_SkillType == ESkillType.Magic)
            {
                for (int i = 0; i < m_CardData.m_MagicSkillCount; ++i)
                {
                    if (m_CardData.m_MagicSkills[i] == this)
                    {
                        return i;
                    }
                }
            }
            else if (m_SkillType == ESkillType.Active)
            {
                {
                    for (int i = 0; i < m_CardData.m_ActiveSkillCount; ++i)
                    {
                        if (m_CardData.m_ActiveSkills[i] == this)
                        {
                            return i;
                        }
                    }
                }
                {
                    for (int i = 0; i < m_CardData.m_AttachActiveSkillCount; ++i)
                    {
                        if (m_CardData.m_AttachActiveSkills[i] == this)
                        {
                            return 10 + i;
                        }
                    }
                }
            }
            else if (m_SkillType == ESkillType.Passive)
            {
                for (int i = 0; i < m_CardData.m_PassiveSkillCount; ++i)
                {
                    if (m_CardData.m_PassiveSkills[i] == this)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        public bool ReadSkillDataFromXml(XmlElement skillNode)
        {
            if (skillNode.HasAttribute("Text"))
            {
                m_Text = skillNode.GetAttribute("Text");
            }

            if (skillNode.HasAttribute("ShowCardName"))
            {
                this.m_ShowCardName = skillNode.GetAttribute("ShowCardName");
            }

            int index = 0;


            {
                index = 0;
                // Conditions are read first; a failure stops the load before any effect is built.
                if (!CardDataMgr.ReadSkillConditions("Condition", ref m_Conditions, ref index, skillNode))
                {
                    return false;
                }
            }

            // Counts Effect children first so the array can be sized exactly, then reads them in
            // document order; other children are skipped.
            int effectNodeCount = 0;
            for (int i = 0; i < skillNode.ChildNodes.Count; ++i)
            {
                if (skillNode.ChildNodes[i].Name == "Effect")
                {
                    ++effectNodeCount;
                }
            }

            if (effectNodeCount > 0)
            {
                m_SkillEffects = new SkillEffectData[effectNodeCount];

                int effectIndex = 0;
                for (int i = 0; i < skillNode.ChildNodes.Count; ++i)
                {
                    if (skillNode.ChildNodes[i].Name != "Effect")
                    {
                        continue;
                    }

                    // The cast requires a node named Effect to be an element.
                    XmlElement effectNode = (XmlElement)(skillNode.ChildNodes[i]);

                    m_SkillEffects[effectIndex] = new SkillEffectData();
                    // SkillEffectData.GetSkillEffectIndex relies on this back-link.
                    m_SkillEffects[effectIndex].m_SkillData = this;
                    // The card is passed by ref, so the reader can reassign this skill's
                    // m_CardData field.
                    if (!CardDataMgr.ReadSkillEffect(ref m_CardData, m_SkillType, ref m_SkillEffects[effectIndex],
                        effectNode))
                    {
                        // A failed effect aborts the load; earlier effects stay in the array and
                        // later slots stay null.
                        LogUtil.LogError("ErrorSkillEffectData CardId=" + m_CardData.m_Id + " Index=" + effectIndex);
                        return false;
                    }

                    if (m_SkillEffects[effectIndex].m_SkillEffectType == ESkillEffect.GetTriggerSkill)
                    {
                        // Argument 1 of a GetTriggerSkill effect holds the granted trigger skill;
                        // it is linked to this card and to this skill as its source.
                        TriggerSkillData tsd = m_SkillEffects[effectIndex].GetTriggerSkillData(1);
                        if (tsd != null)
                        {
                            tsd.m_CardData = m_CardData;
                            tsd.m_FromSkillData = this;
                        }
                    }

                    ++effectIndex;
                }
            }
            return true;
        }
    }
}
