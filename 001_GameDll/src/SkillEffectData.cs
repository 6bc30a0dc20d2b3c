/*
 * One effect of a skill: its effect type, arguments inherited from CardArgs, optional conditions,
 * and a link to the owning SkillData.
 */
namespace GameDll
{
    public class SkillEffectData : CardArgs
    {
        public ESkillEffect m_SkillEffectType;
        public int m_ConditionCount
        {
            get
            {
                if (m_Conditions == null) return 0;
                return m_Conditions.Length;
            }
        }
        public Condition[] m_Conditions;

        public SkillData m_SkillData;

        /// <summary>
        /// Finds this object by reference among its skill's effects; returns -1 without an owner or
        /// when absent.
        /// </summary>
        public int GetSkillEffectIndex()
        {
            if (m_SkillData == null)
            {
                return -1;
            }

            for (int i = 0; i < m_SkillData.m_SkillEffectCount; ++i)
            {
                if (m_SkillData.m_SkillEffects[i] == this)
                {
                    return i;
                }
            }
            return -1;
        }

    }
}
