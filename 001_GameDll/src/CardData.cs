/*
 * Definition data for one card: id, set, type, rarity, color, stats, text and its skill and
 * special-ability arrays, most exposed through plain getters. Skills are grouped by kind, and
 * trigger and active skills also have attach arrays; GetSkillData turns a numeric index, whose
 * range selects the array, into a skill. Static helpers pack flag bits into the ten-thousands part
 * of a ushort card id. m_OtherFlag holds bits tested by CanPlayerUse, IsXiyouCard and
 * IsCommemorateCard.
 */
using System;

namespace GameDll
{
    public class CardData
    {
        public ushort m_Id;
        public ushort m_SetNo;
        public ECardType m_Type;
        /// <summary>
        /// Starts at 1, which GetRarityEum maps to Copper.
        /// </summary>
        public ushort m_Rarity = 1;
        public ECardColor m_Color;
        /// <summary>
        /// This and the other count properties report zero for a null array, so loops over them
        /// need no null check.
        /// </summary>
        public int m_SpecialAbilityCount
        {
            get
            {
                if (m_SpecialAbilitys != null)
                {
                    return m_SpecialAbilitys.Length;
                }
                return 0;
            }
        }
        public uint m_Flag;
        public ushort m_SndType;
        public string m_Name;
        public string m_Rule;
        public uint m_OtherFlag;
        /// <summary>
        /// Level, power and life start as empty Number objects, so their getters return non-null on
        /// a new card.
        /// </summary>
        public Number m_Level = new Number();

        public ushort m_XiulianLvl;
        public ushort m_UseLvl;
        public Number m_Power = new Number();
        public Number m_Life = new Number();
        public SpecialAbility[] m_SpecialAbilitys;
        public int m_ActiveSkillCount
        {
            get
            {
                if (m_ActiveSkills != null)
                {
                    return m_ActiveSkills.Length;
                }
                return 0;
            }
        }
        public int m_PassiveSkillCount
        {
            get
            {
                if (m_PassiveSkills != null)
                {
                    return m_PassiveSkills.Length;
                }
                return 0;
            }
        }
        public int m_MagicSkillCount
        {
            get
            {
                if (m_MagicSkills != null)
                {
                    return m_MagicSkills.Length;
                }
                return 0;
            }
        }
        public int m_TriggerSkillCount
        {
            get
            {
                if (m_TriggerSkills != null)
                {
                    return m_TriggerSkills.Length;
                }
                return 0;
            }
        }
        public TriggerSkillData[] m_TriggerSkills;
        public ActiveSkillData[] m_ActiveSkills;
        public SkillData[] m_PassiveSkills;
        public MagicSkillData[] m_MagicSkills;

        public string m_TexturePath = "";
        public string m_Desc = "";
        public string m_SoundTitle = "";

        public ushort m_IconCardId;

        public ushort m_MinDeckCount;
        public ushort m_MaxDeckCount;

        public ushort m_NowDeckWeight;
        public ushort m_LadderDeckWeight;

        public ushort m_FromLevelId;

        public string m_FromDesc = "";

        public ushort m_PiecesNum;

        public ushort GetId()
        {
            return m_Id;
        }

        public ushort GetSetNo()
        {
            return m_SetNo;
        }

        public ECardType GetType()
        {
            return m_Type;
        }
        public ushort GetRarity()
        {
            return m_Rarity;
        }

        /// <summary>
        /// 0 and 1 map to Copper, 2 to Silver, and any value from 3 up to Gold.
        /// </summary>
        public ECardRarity GetRarityEum()
        {
            if (m_Rarity <= 1)
            {
                return ECardRarity.Copper;
            }

            if (m_Rarity == 2)
            {
                return ECardRarity.Silver;
            }

            if (m_Rarity >= 3)
            {
                return ECardRarity.Gold;
            }
            return ECardRarity.None;
        }

        public ECardColor GetColor()
        {
            return m_Color;
        }

        public uint GetFlag()
        {
            return m_Flag;
        }

        public string GetName()
        {
            return m_Name;
        }
        public string GetRule()
        {
            return m_Rule;
        }

        /// <summary>
        /// Strips both the two-character sequence backslash-n and real newline characters; a null
        /// m_Rule throws.
        /// </summary>
        public string GetRuleNoFormat()
        {
            string returnString = m_Rule.Replace("\\n", "");
            returnString = returnString.Replace("\n", "");
            return returnString;
        }

        /// <summary>
        /// Drops the flag part: 31234 % 10000 gives 1234.
        /// </summary>
        public static ushort GetBaseCardId(ushort cardId)
        {
            return (ushort)(cardId % (10000));
        }

        public static ushort GetFashCardId(ushort cardId)
        {
            return AddCardIdFlag(cardId, ECardIdFlag.Flash);
        }

        public static bool IsFlashCard(ushort cardId)
        {
            return HasCardIdFlag(cardId,ECardIdFlag.Flash);
        }

        /// <summary>
        /// The part above 10000 acts as a bit set: for 21234 and a flag whose value is 1, 2 | 1 is
        /// 3 and the result is 31234. Adding a flag already present leaves the id unchanged, and
        /// results above 65535 wrap in the ushort cast.
        /// </summary>
        public static ushort AddCardIdFlag(ushort cardId, ECardIdFlag cardIdFlag)
        {
            ushort id = (ushort)(cardId / 10000);
            ushort flag = (ushort)((ushort)(id) | (ushort)(cardIdFlag));
            return (ushort)(cardId % (10000) + flag * (ushort)(10000));

        }
        /// <summary>
        /// True when any bit of cardIdFlag is set in the ten-thousands part; ids below 10000 carry
        /// no flags.
        /// </summary>
        public static bool HasCardIdFlag(ushort cardId, ECardIdFlag cardIdFlag)
        {
            ushort id = (ushort)(cardId / 10000);
            return ((ushort)(id & (ushort)(cardIdFlag)) > 0);
        }

        /// <summary>
        /// Usable unless the PlayerCantUse bit is set.
        /// </summary>
        public bool CanPlayerUse()
        {
            return (m_OtherFlag & (uint)(ECardOtherFlag.PlayerCantUse)) == 0;
        }
        public bool IsXiyouCard()
        {
            return HasOtherFlag((uint)(ECardOtherFlag.Xiyou));
        }
        public bool IsCommemorateCard()
        {
            return HasOtherFlag((uint)(ECardOtherFlag.CommemorateCard));
        }
        /// <summary>
        /// Cards flagged Xiyou or CommemorateCard cannot be built.
        /// </summary>
        public bool CanBuildCard()
        {
            if (IsXiyouCard() || IsCommemorateCard()) return false;
            return true;
        }
        /// <summary>
        /// True if any bit of checkFlag is set, so a mask of several flags matches on any one of
        /// them.
        /// </summary>
        public bool HasOtherFlag(uint checkFlag)
        {
            return (m_OtherFlag & checkFlag) != 0;
        }
        public void AddOtherFlag(ECardOtherFlag checkFlag)
        {
            m_OtherFlag |= (uint)checkFlag;
        }
        public Number GetLevel()
        {
            return m_Level;
        }

        public Number GetPower()
        {
            return m_Power;
        }

        public Number GetLife()
        {
            return m_Life;
        }

        /// <summary>
        /// The index range chooses the array. For Trigger, 0 to 9 index m_TriggerSkills, 10 to 99
        /// index m_AttachTriggerSkills by the last digit, and 100 and up encode a path to a trigger
        /// skill held inside another skill's effect. For Active, 0 to 9 index m_ActiveSkills and
        /// any larger value indexes m_AttachActiveSkills by its last digit. Magic and Passive use
        /// the index directly. Any out-of-range index gives null.
        /// </summary>
        public SkillData GetSkillData(ESkillType skillType, int skillIndex)
        {
            if (skillType == ESkillType.Trigger)
            {
                if (skillIndex < 10)
                {
                    if (skillIndex >= 0 && skillIndex < m_TriggerSkillCount)
                    {
                        return m_TriggerSkills[skillIndex];
                    }
                }
                else if (skillIndex < 100)
                {
                    // For 12 the attach slot is 2; because of % 10, 19 and 29 both reach slot 9.
                    skillIndex %= 10;
                    if (skillIndex >= 0 && skillIndex < m_AttachTriggerSkillCount)
                    {
                        return m_AttachTriggerSkills[skillIndex];
                    }
                }
                else
                {
                    // Splits the digits: 20305 gives skill type value 2, skill index 3 and effect
                    // index 5, and the recursive call looks up that type and skill. The tens digit
                    // is not used, and the thousands digit becomes part of the skill index.
                    int baseCardId = skillIndex / 10000;
                    int baseSkillIndex = skillIndex % 10000 / 100;
                    int baseEffectIndex = skillIndex % 10;
                    SkillData sd = GetSkillData((ESkillType)baseCardId, baseSkillIndex);
                    if (sd != null)
                    {
                        if (baseEffectIndex >= 0 && baseEffectIndex < sd.m_SkillEffectCount)
                        {
                            SkillEffectData sed = sd.m_SkillEffects[baseEffectIndex];
                            // Only a GetTriggerSkill effect yields a skill, read from its argument
                            // 1 as TriggerSkillData; otherwise the result is null.
                            if (sed.m_SkillEffectType == ESkillEffect.GetTriggerSkill)
                            {
                                return sed.GetTriggerSkillData(1);
                            }
                        }
                    }
                }
            }
            else if (skillType == ESkillType.Magic)
            {
                if (skillIndex >= 0 && skillIndex < m_MagicSkillCount)
                {
                    return m_MagicSkills[skillIndex];
                }
            }
            else if (skillType == ESkillType.Active)
            {
                if (skillIndex < 10)
                {
                    if (skillIndex >= 0 && skillIndex < m_ActiveSkillCount)
                    {
                        return m_ActiveSkills[skillIndex];
                    }
                }
                else
                {
                    // Any Active index of 10 or more lands here, so 10, 20 and 110 all mean attach
                    // slot 0.
                    skillIndex %= 10;
                    if (skillIndex >= 0 && skillIndex < m_AttachActiveSkillCount)
                    {
                        return m_AttachActiveSkills[skillIndex];
                    }
                }
            }
            else if (skillType == ESkillType.Passive)
            {
                if (skillIndex >= 0 && skillIndex < m_PassiveSkillCount)
                {
                    return m_PassiveSkills[skillIndex];
                }
            }
            return null;
        }

        /// <summary>
        /// Linear scan by type; array entries must be non-null.
        /// </summary>
        public bool HasSpecialAbility(ESpecialAbilityType specialAbilityType)
        {
            if (m_SpecialAbilitys == null)
            {
                return false;
            }

            for (int i = 0; i < m_SpecialAbilitys.Length; ++i)
            {
                if (m_SpecialAbilitys[i].m_SpecialAbilityType == specialAbilityType)
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsCreature()
        {
            return m_Type == ECardType.Creature;
        }

        public bool IsWeapon()
        {
            return (m_Type == ECardType.CreatureWeapon || m_Type == ECardType.HeroWeapon);
        }

        public bool IsHeroWeapon()
        {
            return (m_Type == ECardType.HeroWeapon);
        }

        public bool IsMagic()
        {
            return (m_Type == ECardType.Magic || m_Type == ECardType.InstantMagic);
        }

        /// <summary>
        /// Returns a numeric sort key for the chosen field, or -1 for a field not listed.
        /// </summary>
        public int GetSortType(ESortCardData es)
        {
            switch (es)
            {
                case ESortCardData.CardLvl:
                    return m_Level.m_Value;
                case ESortCardData.CardColor:
                    return (int)m_Color;
                case ESortCardData.CardType:
                    return (int)m_Type;
                case ESortCardData.CardRarity:
                    return m_Rarity;
            }
            return -1;
        }

        /// <summary>
        /// Maps the five colors to 0 to 4 in a fixed order; any other color gives -1.
        /// </summary>
        public int GetColorIndex()
        {
            switch (m_Color)
            {
                case ECardColor.Gold:
                    return 0;
                case ECardColor.Wood:
                    return 1;
                case ECardColor.Water:
                    return 2;
                case ECardColor.Fire:
                    return 3;
                case ECardColor.Earth:
                    return 4;
            }

            return -1;
        }

        /// <summary>
        /// Returns a fixed label per card type; a Magic card with any trigger skill gets a
        /// different label from one without, and an unlisted type gives an empty string.
        /// </summary>
        public string GetTypeString()
        {
            switch (m_Type)
            {
                case ECardType.Creature:
                    return "生灵";
                case ECardType.Magic:
                    {
                        if (m_TriggerSkillCount > 0)
                        {
                            return "触发法术";
                        }
                        return "法术";
                    }
                case ECardType.InstantMagic:
                    return "连锁法术";
                case ECardType.CreatureWeapon:
                    return "生灵装备";
                case ECardType.HeroWeapon:
                    return "主角装备";
            }

            return "";
        }
    

    /// <summary>
    /// The attach arrays are addressed by GetSkillData and SkillData.GetSkillIndex as 10 plus the
    /// array position.
    /// </summary>
    public int m_AttachSpecialAbilityCount
    {
        get
        {
            if (m_AttachSpecialAbilitys != null)
            {
                return m_AttachSpecialAbilitys.Length;
            }
            return 0;
        }
    }
    public int m_AttachActiveSkillCount
    {
        get
        {
            if (m_AttachActiveSkills != null)
            {
                return m_AttachActiveSkills.Length;
            }
            return 0;
        }
    }
    public int m_AttachTriggerSkillCount
    {
        get
        {
            if (m_AttachTriggerSkills != null)
            {
                return m_AttachTriggerSkills.Length;
            }
            return 0;
        }
    }
    public SpecialAbility[] m_AttachSpecialAbilitys;
    public ActiveSkillData[] m_AttachActiveSkills;
    public TriggerSkillData[] m_AttachTriggerSkills;
    }
}
