/*
 * Describes an active skill: a SkillData tagged Active in its constructor, with optional
 * activation conditions and a use-limit setting that starts at 1.
 */
namespace GameDll
{
    public class ActiveSkillData : SkillData
    {
        public ActiveSkillData()
        {
            this.m_SkillType = ESkillType.Active;
        }

        /// <summary>
        /// Reports zero when no condition array was assigned, so loops over the conditions need no
        /// null check.
        /// </summary>
        public int m_ActiveConditionCount
        {
            get
            {
                if (m_ActiveConditions == null)
                {
                    return 0;
                }

                return m_ActiveConditions.Length;
            }
        }
        public Condition[] m_ActiveConditions;

        public int m_UseSkillLimitType = 1;
    }
}
