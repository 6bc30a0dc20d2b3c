/*
 * Trigger skill definition: a SkillData tagged Trigger in its constructor, with its own trigger
 * conditions, counted as zero when null.
 */
namespace GameDll
{
    public class TriggerSkillData : SkillData
    {
        public TriggerSkillData()
        {
            this.m_SkillType = ESkillType.Trigger;
        }

        public int m_TriggerConditionCount
        {
            get
            {
                if (m_TriggerConditions == null) return 0;
                return m_TriggerConditions.Length;
            }
        }
        public Condition[] m_TriggerConditions;

    }
}
