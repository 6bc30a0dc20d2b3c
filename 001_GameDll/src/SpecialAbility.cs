/*
 * A special ability on a card: its type, optional conditions, arguments from CardArgs and an
 * optional display text.
 */
namespace GameDll
{
    public class SpecialAbility : CardArgs
    {
        public int m_ConditionCount
        {
            get
            {
                if (m_Conditions == null) return 0;
                return m_Conditions.Length;
            }
        }

        /// <summary>
        /// CardData.HasSpecialAbility matches abilities by this type.
        /// </summary>
        public ESpecialAbilityType m_SpecialAbilityType;
        public Condition[] m_Conditions;
        /// <summary>
        /// Defaults to empty, the value GetText treats as unset.
        /// </summary>
        public string m_Text = "";

        /// <summary>
        /// A non-empty text wins; a null m_Text also differs from "" and is returned as null.
        /// Otherwise a fixed Chinese label is chosen by ability type, and types without a label
        /// return m_Text, which is empty at that point.
        /// </summary>
        public string GetText()
        {
            if (m_Text != "")
            {
                return m_Text;
            }

            switch (m_SpecialAbilityType)
            {
                case ESpecialAbilityType.Sleep:
                    return "沉睡";
                case ESpecialAbilityType.CanAttackFirstTurn:
                    return "速攻";
                case ESpecialAbilityType.Silence:
                    return "封印";
                case ESpecialAbilityType.CantAttack:
                    return "不能攻击";
                case ESpecialAbilityType.CantUseSkill:
                    return "不能使用技能";
                case ESpecialAbilityType.CantAttackFirstTurn:
                    return "进场第一回合不能攻击";
                case ESpecialAbilityType.DirectAttackPlayer:
                    return "直接攻击对手";
                case ESpecialAbilityType.GetNextTurn:
                    return "下一回合仍是自己的回合";
                case ESpecialAbilityType.CanToOpponentSlot:
                    return "可以进入对方的空卡槽";
                case ESpecialAbilityType.XiuLianNoLimit:
                    return "无限炼化";

                case ESpecialAbilityType.AttackDamageBack:
                    return "反弹";
                case ESpecialAbilityType.AttackBack:
                    return "反击";
                case ESpecialAbilityType.AttackPowerDamage:
                    return "透骨";
                case ESpecialAbilityType.AttackAddLife:
                    return "吸血";
            }


            return m_Text;
        }
    }
}
