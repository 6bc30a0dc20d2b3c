/*
 * Magic skill definition: a SkillData tagged Magic in its constructor, with separate activation
 * and use condition arrays.
 */
namespace GameDll
{
    public class MagicSkillData : SkillData
    {
        public MagicSkillData()
        {
            this.m_SkillType = ESkillType.Magic;
        }

        /// <summary>
        /// Both counts report zero for a null array, so loops over the conditions need no null
        /// check.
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

        public int m_UseConditionCount
        {
            get
            {
                if (m_UseConditions == null)
                {
                    return 0;
                }

                return m_UseConditions.Length;
            }
        }
        public Condition[] m_UseConditions;
    }
}
