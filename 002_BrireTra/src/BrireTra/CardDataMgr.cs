/*
 * Holds the in-memory model of card definitions and the XML readers that fill it. CardDataMgr is
 * one shared object, created on first use, whose LoadCardData parses a document and stores the
 * basic attributes of each Card element in a table keyed by id; lookups strip ids to their base,
 * so flagged ids reach their base card. Skills, effects, conditions and arguments are read
 * recursively: ReadCardArgsFromXml walks an element's children and passes each one to
 * CardDataMgr.ReadArg, which picks a type by element name and may recurse through the Number,
 * CardFlag, SlotOption, SpecialAbility or TriggerSkillData readers. Arrays are sized in one pass
 * over the children and filled in a second. Readers return false on an unknown argument name,
 * while malformed numbers throw from Parse. Skill records keep references back to their card and
 * parent skill, and encoded skill indices let GetSkillData find attached and nested skills again.
 */
using GamePlugin;
using System.Collections;
using System.Globalization;
using System.Xml;
using UnityEngine;

namespace BrireTra
{
    /// <summary>
    /// Base for anything that carries an ordered list of parsed arguments. m_Args and m_OptionTypes
    /// are created together by ReadCardArgsFromXml with the same length, so index i in one
    /// describes index i in the other. Both are null until a read finds at least one argument
    /// child.
    /// </summary>
    public class CardArgs
    {
        /// <summary>
        /// Each slot holds a boxed int, a string or one of the option objects built by
        /// CardDataMgr.ReadArg. The typed getters below pick a slot by index and check its runtime
        /// type.
        /// </summary>
        public object[] m_Args;
        /// <summary>
        /// EOptionType values stored as shorts, one per m_Args slot, recording which element name
        /// produced that argument.
        /// </summary>
        public short[] m_OptionTypes;

        public CardArgs()
        { }

        public int GetArgCount()
        {
            if (m_Args == null)
                return 0;
            return m_Args.Length;
        }

        public object GetArg(int argIndex)
        {
            // With no arguments, or with an index out of range, the result is a boxed int 0 rather
            // than null. A caller therefore cannot tell a missing argument from a stored 0.
            if (m_Args == null)
                return 0;

            if (argIndex < 0 || argIndex >= m_Args.Length)
                return 0;

            return m_Args[argIndex];
        }

        public EOptionType GetOptionType(int argIndex)
        {
            // Returns None both for a missing index and when nothing was read, which is also the
            // value ReadArg stores for an unknown element name.
            if(m_OptionTypes == null)
                return EOptionType.None;

            if (argIndex >= 0 && argIndex < m_OptionTypes.Length)
                return (EOptionType)m_OptionTypes[argIndex];

            return EOptionType.None;
        }

        public CardOption GetCardOption(int argIndex)
        {
            if (m_Args == null)
                return null;

            // The is-check also rejects null. A slot holding another type, such as a Number where
            // a CardOption is asked for, yields null rather than throwing.
            if (argIndex >= 0 && argIndex < m_Args.Length && m_Args[argIndex] != null && m_Args[argIndex] is CardOption)
                return m_Args[argIndex] as CardOption;

            return null;
        }

        public Number GetNumber(int argIndex)
        {
            if (m_Args == null)
                return null;

            // A CompareValue slot also passes this test, since CompareValue derives from Number.
            if (argIndex >= 0 && argIndex < m_Args.Length && m_Args[argIndex] != null && m_Args[argIndex] is Number)
                return m_Args[argIndex] as Number;

            return null;
        }

        public CompareValue GetCompareValue(int argIndex)
        {
            if (m_Args == null)
                return null;

            // Only a slot built from a CompareValue element matches; a plain Number slot gives
            // null here.
            if (argIndex >= 0 && argIndex < m_Args.Length && m_Args[argIndex] != null && m_Args[argIndex] is CompareValue)
                return m_Args[argIndex] as CompareValue;

            return null;
        }

        public FighterControl GetFighterControl(int argIndex)
        {
            if (m_Args == null)
                return null;

            if (argIndex >= 0 && argIndex < m_Args.Length && m_Args[argIndex] != null && m_Args[argIndex] is FighterControl)
                return m_Args[argIndex] as FighterControl;

            return null;
        }

        public FighterCardZone GetFighterCardZone(int argIndex)
        {
            if (m_Args == null)
                return null;

            if (argIndex >= 0 && argIndex < m_Args.Length && m_Args[argIndex] != null && m_Args[argIndex] is FighterCardZone)
                return m_Args[argIndex] as FighterCardZone;

            return null;
        }

        public SpecialAbility GetSpecialAbility(int argIndex)
        {
            if (m_Args == null)
                return null;

            if (argIndex >= 0 && argIndex < m_Args.Length && m_Args[argIndex] != null && m_Args[argIndex] is SpecialAbility)
                return m_Args[argIndex] as SpecialAbility;

            return null;
        }

        public SlotOption GetSlotOption(int argIndex)
        {
            if (m_Args == null)
                return null;

            if (argIndex >= 0 && argIndex < m_Args.Length && m_Args[argIndex] != null && m_Args[argIndex] is SlotOption)
                return m_Args[argIndex] as SlotOption;

            return null;
        }

        /// <summary>
        /// A TriggerSkill argument element produces this type. ReadSkillDataFromXml and
        /// GetSkillData fetch it from argument 1 of a GetTriggerSkill effect.
        /// </summary>
        public TriggerSkillData GetTriggerSkillData(int argIndex)
        {
            if (m_Args == null)
                return null;

            if (argIndex >= 0 && argIndex < m_Args.Length && m_Args[argIndex] != null && m_Args[argIndex] is TriggerSkillData)
                return m_Args[argIndex] as TriggerSkillData;

            return null;
        }

        public CardFlag GetCardFlag(int argIndex)
        {
            if (m_Args == null)
                return null;

            if (argIndex >= 0 && argIndex < m_Args.Length && m_Args[argIndex] != null && m_Args[argIndex] is CardFlag)
                return m_Args[argIndex] as CardFlag;

            return null;
        }

        public string GetString(int argIndex)
        {
            // Unlike the other getters, this gives null only when no arguments exist at all. A bad
            // index or a slot that is not a string gives string.Empty.
            if (m_Args == null)
                return null;

            if (argIndex >= 0 && argIndex < m_Args.Length && m_Args[argIndex] != null && m_Args[argIndex] is string)
                return (string)m_Args[argIndex];
            return string.Empty;
        }

        /// <summary>
        /// Builds m_Args from the element children of node in two passes. The first pass counts the
        /// qualifying children to size both arrays, and the second fills them in the same order.
        /// Condition children are left out because ReadSkillConditions reads them separately, and
        /// ignoreNodeName lets a caller drop one more element name.
        /// </summary>
        public bool ReadCardArgsFromXml(XmlElement node,string ignoreNodeName = null)
        {
            int nN = 0;
            for (int nI = 0; nI < node.ChildNodes.Count; ++nI)
            {
                // Text, comment and whitespace nodes are not XmlElement, so they are never counted
                // and take no slot.
                if (node.ChildNodes[nI] is XmlElement)
                {
                    XmlElement childNode = (XmlElement)node.ChildNodes[nI];
                    if (childNode.Name == "Condition")
                        continue;

                    if (null != ignoreNodeName)
                    {
                        if (childNode.Name == ignoreNodeName)
                            continue;
                    }

                    ++nN;
                }
            }

            // With no qualifying child, the arrays are not replaced and the method still returns
            // true. On a new object they remain null.
            if (nN > 0)
            {
                // For the children Condition, Card and Number this gives nN = 2. Slot 0 becomes a
                // CardOption with option type Card, and slot 1 becomes a Number with option type
                // Number.
                m_Args = new object[nN];
                m_OptionTypes = new short[nN];

                int nArg = 0;
                for (int nI = 0; nI < node.ChildNodes.Count; ++nI)
                {
                    if (node.ChildNodes[nI] is XmlElement)
                    {
                        XmlElement childNode = (XmlElement)node.ChildNodes[nI];
                        // This filter must match the counting loop exactly, or nArg would run past
                        // the end of the arrays or leave trailing slots empty.
                        if (childNode.Name == "Condition")
                            continue;
                        if (null != ignoreNodeName)
                        {
                            if (childNode.Name == ignoreNodeName)
                                continue;
                        }

                        // ReadArg writes straight into the array slots by reference. When it
                        // returns false, the slots filled before it keep their values.
                        if (!CardDataMgr.ReadArg(ref m_Args[nArg], ref m_OptionTypes[nArg], childNode))
                        {
                            Debug.LogError("ReadCardArgs Error Arg");
                            return false;
                        }

                        ++nArg;
                    }
                }
            }

            return true;
        }
    }

    /// <summary>
    /// A numeric value read from attributes: Value, M, A1, A2 and R are plain attribute fields.
    /// When a Type attribute is given, the number also takes its child elements as arguments
    /// through the inherited CardArgs reader.
    /// </summary>
    public class Number : CardArgs
    {
        public ENumberType m_NumberType;
        public int m_Value;              //如果是值，直接取值
        public float m_Addition1;        //A1
        public float m_Multiply;         //M
        public float m_Addition2;        //A2
        public ushort m_NumberRoundingType; //R

        public Number()
        { }

        /// <summary>
        /// Attributes that are absent keep their field defaults, which are 0 for the plain fields.
        /// Parse throws on malformed text rather than returning false, and float.Parse uses the
        /// invariant culture.
        /// </summary>
        public bool ReadNumberFromXml(XmlElement node)
        {
            if (node.HasAttribute("Value"))
            {
                m_Value = int.Parse(node.GetAttribute("Value"));
            }
            if (node.HasAttribute("M"))
            {
                m_Multiply = float.Parse(node.GetAttribute("M"), CultureInfo.InvariantCulture);
            }
            if (node.HasAttribute("A1"))
            {
                m_Addition1 = float.Parse(node.GetAttribute("A1"), CultureInfo.InvariantCulture);
            }
            if (node.HasAttribute("A2"))
            {
                m_Addition2 = float.Parse(node.GetAttribute("A2"), CultureInfo.InvariantCulture);
            }
            if( node.HasAttribute("R"))
            {
                // R is parsed as a ushort, so a negative value or one above 65535 throws.
                m_NumberRoundingType = ushort.Parse(node.GetAttribute("R"));
            }

            // Without Type, any child elements are ignored and m_Args keeps whatever it held
            // before.
            if (!node.HasAttribute("Type"))
            {
                m_NumberType = ENumberType.None;
            }
            else
            {
                // The cast accepts any integer, whether or not it names an ENumberType member.
                m_NumberType = (ENumberType)int.Parse(node.GetAttribute("Type"));

                // Child arguments are read only for typed numbers. A Condition child is skipped
                // here, as in every ReadCardArgsFromXml call.
                if (!ReadCardArgsFromXml(node))
                {
                    Debug.LogError("ReadNumberOption ReadCardArgs Error");
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// A Number plus a comparison operator. ReadCompareValue reads CompareType first, then the
    /// number's attributes and, when typed, its children.
    /// </summary>
    public class CompareValue : Number
    {
        public ECompareType m_CompareType;
        public CompareValue()
        { }
    }

    /// <summary>
    /// Built by ReadSkillConditions from Condition or TriggerCondition elements. The Type attribute
    /// goes into m_ConditionType, and the element's children become the arguments.
    /// </summary>
    public class Condition : CardArgs
    {
        public int m_ConditionType;
        public Condition() { }
    }

    /// <summary>
    /// An ability attached by a SpecialAbility argument element. ReadSpecialAbility fills the type,
    /// the optional Text, the Condition children and then the remaining children as arguments.
    /// </summary>
    public class SpecialAbility : CardArgs
    {
        public ESpecialAbilityType m_SpecialAbilityType;
        public Condition[] m_Conditions;

        public string m_Text = string.Empty;

        public int m_ConditionCount
        {
            get
            {
                return null == m_Conditions ? 0 : m_Conditions.Length;
            }
        }

        public string GetText()
        {
            // A Text attribute overrides the built-in label. The labels in the switch are used
            // only while m_Text is still empty.
            if (m_Text != string.Empty)
                return m_Text;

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
            // Types without a built-in label fall through here and return m_Text, which is empty
            // on this path.
            return m_Text;
        }
    }

    /// <summary>
    /// One effect of a skill: an effect type, its Condition children, and its other children as
    /// arguments. ReadSkillDataFromXml sets m_SkillData to the owning skill before the effect is
    /// read.
    /// </summary>
    public class SkillEffectData : CardArgs
    {
        public ESkillEffect m_SkillEffectType;

        public Condition[] m_Conditions;

        public SkillData m_SkillData;

        public int m_ConditionCount
        {
            get
            {
                return null == m_Conditions ? 0 : m_Conditions.Length;
            }
        }

        public int GetSkillEffectIndex()
        {
            // Finds this effect's position in the owner's array by reference identity. It returns
            // -1 when no owner is set or when the owner does not hold this object.
            if (null == m_SkillData)
                return -1;
            for (int i = 0; i < m_SkillData.m_SkillEffectCount; ++i)
            {
                if (m_SkillData.m_SkillEffects[i] == this)
                    return i;
            }
            return -1;
        }
    }

        /// <summary>
        /// One skill of a card: optional Text and ShowCardName, its Condition children and an
        /// ordered array read from its Effect children. m_CardData ties the skill to its card.
        /// m_FromSkillData is set when another skill's GetTriggerSkill effect granted this skill.
        /// </summary>
        public class SkillData
    {
        public ESkillType m_SkillType;

        public SkillEffectData[] m_SkillEffects;

        public Condition[] m_Conditions;

        public CardData m_CardData;

        public string m_Text = string.Empty;

        public SkillData m_FromSkillData;

        public string m_SkillName = string.Empty;

        public string m_ShowCardName;

        public int m_SkillEffectCount
        {
            get
            {
                return null == m_SkillEffects ? 0 : m_SkillEffects.Length;
            }
        }

        public int m_ConditionCount
        {
            get
            {
                return null == m_Conditions ? 0 : m_Conditions.Length;
            }
        }

        /// <summary>
        /// Returns the index that GetSkillData accepts for this skill, found by reference
        /// comparison in the card's arrays for its own type. Attached trigger and active skills are
        /// offset by 10, so the third attached trigger skill gives 12, and GetSkillData turns 12
        /// back into m_AttachTriggerSkills[2] with skillIndex % 10. Passive and magic skills have
        /// no attached range, and -1 means no array holds this object.
        /// </summary>
        public int GetSkillIndex()
        {
            // m_CardData must be set before this call, because the loops read its arrays directly.
            if(m_SkillType == ESkillType.Trigger)
            {
                for(int i = 0; i < m_CardData.m_TriggerSkillCount; ++i)
                {
                    if (m_CardData.m_TriggerSkills[i] == this)
                        return i;
                }//AttachTriggerSkill 在10之后
                for (int i = 0; i < m_CardData.m_AttachTriggerSkillCount; ++i)
                {
                    if (m_CardData.m_AttachTriggerSkills[i] == this)
                        return 10 + i;
                }
                    
            }
            else if (m_SkillType == ESkillType.Magic)
            {
                for (int i = 0; i < m_CardData.m_MagicSkillCount; ++i)
                {
                    if (m_CardData.m_MagicSkills[i] == this)
                        return i;
                }
            }
            else if (m_SkillType == ESkillType.Active)
            {
                for (int i = 0; i < m_CardData.m_ActiveSkillCount; ++i)
                {
                    if (m_CardData.m_ActiveSkills[i] == this)
                        return i;
                }
                //AttachActiveSkill在10之后
                for (int i = 0; i < m_CardData.m_AttachActiveSkillCount; ++i)
                {
                    if (m_CardData.m_AttachActiveSkills[i] == this)
                        return 10+i;
                }
            }
            else if(m_SkillType == ESkillType.Passive)
            {
                for (int i = 0; i < m_CardData.m_PassiveSkillCount; ++i)
                {
                    if (m_CardData.m_PassiveSkills[i] == this)
                        return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Reads the skill's own attributes, its Condition children and its Effect children.
        /// Effects are counted in one pass and filled in order in a second. Each new effect gets
        /// its reference back to this skill before ReadSkillEffect runs.
        /// </summary>
        public bool ReadSkillDataFromXml(XmlElement skillNode)
        {
            if(skillNode.HasAttribute("Text"))
            {
                m_Text = skillNode.GetAttribute("Text");
            }

            if(skillNode.HasAttribute("ShowCardName"))
            {
                m_ShowCardName = skillNode.GetAttribute("ShowCardName");
            }
            
            int nN = 0;
            nN = 0;
            // nN only receives the condition count. m_Conditions stays as it was when there are no
            // Condition children.
            if (!CardDataMgr.ReadSkillConditions("Condition", ref m_Conditions, ref nN, skillNode))
                return false;

            int nN1 = 0;
            // Effect children are matched by node name only, so text and comment nodes never
            // count. Any node with that name is cast to XmlElement below.
            for (int nI = 0; nI < skillNode.ChildNodes.Count; ++nI)
            {
                if (skillNode.ChildNodes[nI].Name != "Effect")
                    continue;
                ++nN1;
            }

            if (nN1 > 0)
            {
                m_SkillEffects = new SkillEffectData[nN1];
                int nECount = 0;
                for (int nI = 0; nI < skillNode.ChildNodes.Count; ++nI)
                {
                    if (skillNode.ChildNodes[nI].Name != "Effect")
                        continue;
                    XmlElement childNode = (XmlElement)skillNode.ChildNodes[nI];
                    m_SkillEffects[nECount] = new SkillEffectData();
                    m_SkillEffects[nECount].m_SkillData = this;
                    // The card is passed so that ReadSkillEffect can name its id in an error log.
                    // Each effect's Type, conditions and arguments are read there.
                    if (!CardDataMgr.ReadSkillEffect(ref m_CardData,m_SkillType, ref m_SkillEffects[nECount], childNode))
                    {
                        Debug.LogError("ErrorSkillEffectData CardId=" + m_CardData.m_Id + " Index=" + nECount);
                        return false;
                    }

                    // A GetTriggerSkill effect carries the granted skill in argument 1. ReadArg
                    // created that nested skill with no card, so here it is linked to this skill's
                    // card and to this skill as its source.
                    if(m_SkillEffects[nECount].m_SkillEffectType == ESkillEffect.GetTriggerSkill)
                    {
                        TriggerSkillData triggerSkillData = m_SkillEffects[nECount].GetTriggerSkillData(1);
                        if(null != triggerSkillData)
                        {
                            triggerSkillData.m_CardData = m_CardData;
                            triggerSkillData.m_FromSkillData = this;
                        }
                    }

                    ++nECount;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// A skill whose firing conditions are kept apart from its ordinary ones. ReadArg reads
    /// TriggerCondition children into m_TriggerConditions, then ReadSkillDataFromXml reads the
    /// Condition and Effect children. The constructor fixes the type to Trigger, which makes
    /// GetSkillIndex search the trigger arrays.
    /// </summary>
    public class TriggerSkillData : SkillData
    {
        public Condition[] m_TriggerConditions;

        public TriggerSkillData() { m_SkillType = ESkillType.Trigger; }

        public int m_TriggerConditionCount
        {
            get
            {
                return null == m_TriggerConditions ? 0 : m_TriggerConditions.Length;
            }
        }
    }

    /// <summary>
    /// The constructor fixes the type to Active, so GetSkillIndex searches m_ActiveSkills and then
    /// m_AttachActiveSkills with the offset of 10.
    /// </summary>
    public class ActiveSkillData : SkillData
    {
        public Condition[] m_ActiveConditions;
        public ActiveSkillData() { m_SkillType = ESkillType.Active; }

        public int m_UseSkillLimitType = 1;

        public int m_ActiveConditionCount
        {
            get
            {
                return null == m_ActiveConditions ? 0 : m_ActiveConditions.Length;
            }
        }
    }

    /// <summary>
    /// The constructor fixes the type to Magic, so GetSkillIndex searches only m_MagicSkills and
    /// never adds an attached offset.
    /// </summary>
    public class MagicSkillData : SkillData
    {
        public Condition[] m_ActiveConditions;
        public MagicSkillData() { m_SkillType = ESkillType.Magic; }

        public int m_ActiveConditionCount
        {
            get
            {
                return null == m_ActiveConditions ? 0 : m_ActiveConditions.Length;
            }
        }
    }

    //为0表不设置具体值
    public class CardOption
    {
        /// <summary>
        /// A card filter that ReadCardOption reads from a Card argument element. Type is required;
        /// every other attribute and child is optional and keeps its zero or null default when
        /// absent.
        /// </summary>
        public ECardOption m_CardOption;

        public EFighterOption m_FighterOption;

        public uint m_ControlOption;

        public uint m_CardZone;

        public uint m_CardType;

        public uint m_CardColor;

        public ushort m_CardId;

        public CardFlag[] m_CardFlags;

        /// <summary>
        /// The level, power and life filters are each built only when the matching child element
        /// exists, so null here means that value has no constraint.
        /// </summary>
        public CompareValue m_LevelCompare;

        public CompareValue m_PowerCompare;

        public CompareValue m_LifeCompare;

        public SlotOption m_SlotOption;

        public ushort[] m_SndTypes;

        public ESpecialAbilityType[] m_SpecialAbilitys;

        public Number m_CardCount;

        public int m_SndTypeCount
        {
            get
            {
                return null == m_SndTypes ? 0 : m_SndTypes.Length;
            }
        }

        public int m_CardFlagCount
        {
            get
            {
                return null == m_CardFlags ? 0 : m_CardFlags.Length;
            }
        }

        public CardOption()
        { }

        /// <summary>
        /// A linear scan over the flag filters. It is true on the first entry of the requested type
        /// and false when no flags were read.
        /// </summary>
        public bool HasFlag(ECardFlag cardFlag)
        {
            if (null == m_CardFlags)
                return false;
            for (int nI = 0; nI < m_CardFlags.Length; ++nI)
            {
                if (m_CardFlags[nI].m_CardFlag == cardFlag)
                    return true;
            }
            return false;
        }
    }

    //技能目标
    //为0表不设置具体值
    public class FighterCardZone
    {
        /// <summary>
        /// Pairs a fighter choice with a card zone value. ReadArg takes Fighter as optional and
        /// CardZone as required.
        /// </summary>
        public EFighterOption m_FighterOption;
        public uint m_CardZone;

        public FighterCardZone() { }
    } 

    /// <summary>
    /// Built by ReadArg from a FighterControl element, which must carry both the Fighter and
    /// Control attributes.
    /// </summary>
    public class FighterControl
    {
        public EFighterOption m_FighterOption;
        public EControlType m_ControlOption;
        public FighterControl() { }
    }

    /// <summary>
    /// A slot filter. ReadSlotOption reads Type as required and Fighter, SlotRelationType and
    /// SlotCount as optional, then reads the element's children as arguments.
    /// </summary>
    public class SlotOption : CardArgs
    {
        public ESlotOption m_SlotOption;
        public EFighterOption m_FighterOption;
        public ESlotRelationOption m_SlotRelationOption;
        public int m_SlotCount;

        public SlotOption()
        { }
    }

    /// <summary>
    /// A card flag test, read from a CardFlag child of a Card argument. Like Number, it reads child
    /// arguments only when a Type attribute is present.
    /// </summary>
    public class CardFlag : CardArgs
    {
        public ECardFlag m_CardFlag;
        public CardFlag()
        { }
        public bool ReadCardFlagFromXml(XmlElement node)
        {
            if (!node.HasAttribute("Type"))
            {
                m_CardFlag = ECardFlag.None;
            }
            else
            {
                m_CardFlag = (ECardFlag)int.Parse(node.GetAttribute("Type"));

                if (!ReadCardArgsFromXml(node))
                {
                    Debug.LogError("ReadCardFlagFromXml ReadCardArgs Error");
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Static definition of one card. ReadCardNode fills only the id, set, icon, type, rarity,
    /// color, name and rules; the other fields keep their initial values on that path. Each Count
    /// property reports 0 for a null array, so callers can loop without a null check.
    /// </summary>
    public class CardData
    {
        public ushort m_Id;

        public ushort m_SetNo;

        public ECardType m_Type;

        /// <summary>
        /// The default of 1 maps to Copper in GetRarityEum.
        /// </summary>
        public ushort m_Rarity = 1;

        public ECardColor m_Color;

        public uint m_Flag;

        public ushort m_SndType;

        public string m_Name;

        public string m_Rule;

        /// <summary>
        /// Level, power and life start as empty Number objects. GetLevel and the CardLvl sort key
        /// therefore see a Value of 0 rather than null when nothing sets them.
        /// </summary>
        public Number	m_Level = new Number();

        public Number m_Power = new Number();

        public Number m_Life = new Number();

        public string m_TexturePath = string.Empty;
        public ushort m_NowDeckWeight = 1;

        public uint m_NpcAIFlag;

        public ushort m_XiulianLvl;

        public ushort m_UseLvl;

        // 技能相关数据
        public SpecialAbility[] m_SpecialAbilitys;//特殊技能

        public TriggerSkillData[] m_TriggerSkills;//触发型技能

        public ActiveSkillData[] m_ActiveSkills;//主动型技能

        public SkillData[] m_PassiveSkills;//被动技能

        public MagicSkillData[] m_MagicSkills;//魔法技能

        public ushort m_IconCardId;
        public ushort m_MinDeckCount;
        public ushort m_MaxDeckCount;
        public ushort m_FromLevelId;

        public SpecialAbility[] m_AttachSpecialAbilitys;
        public ActiveSkillData[] m_AttachActiveSkills;
        public TriggerSkillData[] m_AttachTriggerSkills;

        public int m_SpecialAbilityCount
        {
            get
            {
                return null == m_SpecialAbilitys ? 0 : m_SpecialAbilitys.Length;
            }
        }

        public int m_ActiveSkillCount
        {
            get
            {
                return null == m_ActiveSkills ? 0 : m_ActiveSkills.Length;
            }
        }

        public int m_PassiveSkillCount
        {
            get
            {
                return null == m_PassiveSkills ? 0 : m_PassiveSkills.Length;
            }
        }

        public int m_MagicSkillCount
        {
            get
            {
                return null == m_MagicSkills ? 0 : m_MagicSkills.Length;
            }
        }


        public int m_TriggerSkillCount
        {
            get
            {
                return null == m_TriggerSkills ? 0 : m_TriggerSkills.Length; 
            }
        }

        public int m_AttachSpecialAbilityCount
        {
            get
            {
                return null == m_AttachSpecialAbilitys ? 0 : m_AttachSpecialAbilitys.Length;
            }
        }

        public int m_AttachActiveSkillCount
        {
            get
            {
                return null == m_AttachActiveSkills ? 0 : m_AttachActiveSkills.Length;
            }
        }

        public int m_AttachTriggerSkillCount
        {
            get
            {
                return null == m_AttachTriggerSkills ? 0 : m_AttachTriggerSkills.Length; 
            }
        }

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

        public ECardRarity GetRarityEum()
        {
            // Rarity 0 and 1 both count as Copper, and every value from 3 up counts as Gold.
            if (m_Rarity <= 1)
                return ECardRarity.Copper;
            if (m_Rarity == 2)
                return ECardRarity.Silver;
            if (m_Rarity >= 3)
                return ECardRarity.Gold;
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
        public static ushort GetBaseCardId(ushort cardId)
        {
            // Card ids carry flags in their ten-thousands part, and the remainder after dividing
            // by 10000 is the base card. For example, 21234 gives 1234.
            return (ushort)(cardId % 10000);
        }

        public static ushort GetFashCardId(ushort cardId)
        {
            return AddCardIdFlag(cardId, ECardIdFlag.Flash);
        }

        public static bool IsFlashCard(ushort cardId)
        {
            return HasCardIdFlag(cardId, ECardIdFlag.Flash);
        }

        /// <summary>
        /// Takes the ten-thousands part, ORs in the flag value and rebuilds the id. With a flag
        /// value of 2, id 11234 has part 1, and 1 | 2 = 3 gives 31234. The ushort cast wraps any
        /// total above 65535, so a part of 6 fits only with a base id up to 5535.
        /// </summary>
        public static ushort AddCardIdFlag(ushort cardId,ECardIdFlag cardIdFlag)
        {
            int nC = cardId / 10000;
            int nN = nC | (int)cardIdFlag;
            return (ushort)(cardId % 10000 + nN * 10000);
        }

        public static bool HasCardIdFlag(ushort cardId, ECardIdFlag cardIdFlag)
        {
            // True when any bit of the flag is set in the ten-thousands part. For 31234 the part
            // is 3, so a flag value of 2 is found and a flag value of 4 is not.
            int nC = cardId / 10000;
            int nN = nC & (int)cardIdFlag;
            return nN > 0;
        }

        public bool CanPlayerUse()
        {
            // A player may use the card only while the bit of value 8 in m_NpcAIFlag is clear.
            return 0 == (m_NpcAIFlag & 8u);
        }

        public bool HasAIFlag(uint checkFlag)
        {
            // True when any of the given bits is set, not only when all of them are.
            return 0 != (m_NpcAIFlag & checkFlag);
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
        /// Decodes the index scheme produced by GetSkillIndex, plus a longer form for skills nested
        /// in effects. Any index that does not resolve to an existing entry falls through to null.
        /// </summary>
        public SkillData GetSkillData(ESkillType skillType, int skillIndex)
        {
            if(skillType == ESkillType.Trigger)
            {
                // For trigger skills, 0 to 9 address m_TriggerSkills directly, and 10 to 99
                // address m_AttachTriggerSkills by their last digit.
                if(skillIndex < 10)
                {
                    if (skillIndex >= 0 && skillIndex < m_TriggerSkillCount)
                        return m_TriggerSkills[skillIndex];
                } 
                else if (skillIndex < 100)
                {
                    skillIndex %= 10;
                    if (skillIndex >= 0 && skillIndex < m_AttachTriggerSkillCount)
                        return m_AttachTriggerSkills[skillIndex];
                }
                else
                {
                    //attachtrigger上带的triggerskill
                    int nSkillType = skillIndex / 10000;
                    // From 100 up, the index names a trigger skill granted by an effect. The part
                    // above 10000 gives the skill type, the hundreds and thousands the skill
                    // index, and the last digit the effect. For example, 20305 gives type
                    // (ESkillType)2, index 3 and effect 5, and the tens digit is not read.
                    int nSkillIndex = (skillIndex % 10000) / 100;
                    int nSkillEffect = skillIndex % 10;
                    // The recursive call resolves the outer skill with the same rules, so an index
                    // of 10 or more there reaches an attached skill.
                    SkillData skillData = GetSkillData((ESkillType)nSkillType, nSkillIndex);
                    if (null != skillData && nSkillEffect >= 0 && nSkillEffect < skillData.m_SkillEffectCount)
                    {
                        SkillEffectData seData = skillData.m_SkillEffects[nSkillEffect];
                        // Only a GetTriggerSkill effect holds a skill in argument 1. Any other
                        // effect type leads to null.
                        if (seData.m_SkillEffectType == ESkillEffect.GetTriggerSkill)
                        {
                            return seData.GetTriggerSkillData(1);
                        }
                    }
                }
            }
            else if(skillType == ESkillType.Magic)
            {
                // Magic and passive skills take the index directly, with no attached range.
                if (skillIndex >= 0 && skillIndex < m_MagicSkillCount)
                    return m_MagicSkills[skillIndex];
            }
            else if(skillType == ESkillType.Active)
            {
                // Active indices below 10 address m_ActiveSkills. From 10 up, only the last digit
                // is used for m_AttachActiveSkills, so 13 and 23 both read entry 3.
                if(skillIndex < 10)
                {
                    if (skillIndex >= 0 && skillIndex < m_ActiveSkillCount)
                        return m_ActiveSkills[skillIndex];
                }
                else
                {
                    skillIndex %= 10;
                    if (skillIndex >= 0 && skillIndex < m_AttachActiveSkillCount)
                        return m_AttachActiveSkills[skillIndex];
                }
            }
            else if(skillType == ESkillType.Passive)
            {
                if (skillIndex >= 0 && skillIndex < m_PassiveSkillCount)
                    return m_PassiveSkills[skillIndex];
            }

            return null;
        }

        public bool HasSpecialAbility(ESpecialAbilityType specialAbilityType)
        {
            // Only m_SpecialAbilitys is searched, not m_AttachSpecialAbilitys. The result is false
            // when the card has no special abilities.
            if (null == m_SpecialAbilitys)
                return false;
            for(int nI  = 0; nI < m_SpecialAbilitys.Length; ++nI)
            {
                if (m_SpecialAbilitys[nI].m_SpecialAbilityType == specialAbilityType)
                    return true;
            }

            return false;
        }

        public bool IsWeapon()
        {
            return m_Type == ECardType.CreatureWeapon || m_Type == ECardType.HeroWeapon;
        }

        public bool IsHeroWeapon()
        {
            return m_Type == ECardType.HeroWeapon;
        }

        public bool IsMagic()
        {
            return m_Type == ECardType.Magic || m_Type == ECardType.InstantMagic;
        }

        public int GetSortType(ESortCardData es)
        {
            // Gives a sort key for the chosen field. Fields not listed give -1.
            switch(es)
            {
                case ESortCardData.CardLvl:
                    return m_Level.m_Value;
                case ESortCardData.CardColor:
                    return (int)m_Color;
                case ESortCardData.CardType:
                    return (int)m_Type;
                case ESortCardData.CardRarity:
                    return m_Rarity;
                default:
                    return -1;
            }
        }

        public int GetColorIndex()
        {
            // Fixed order Gold, Wood, Water, Fire, Earth as 0 to 4. Any other color gives -1, so a
            // caller that indexes an array with the result must check for it.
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
                default:
                    return -1;
            }
        }

    }

    /// <summary>
    /// The card tables of the tools: the card XML in the format the game reads (a root of Card
    /// elements with ID, SetNo, IconCardId, Type, Rarity, Color, Name and RulesText attributes),
    /// keyed by card id. The tools show no stats or skills, so a card is read without them.
    /// </summary>
    public class CardDataMgr
    {
        private static CardDataMgr instance;
        /// <summary>
        /// Keys are boxed ushort ids. Hashtable compares keys with Equals, so a lookup must use a
        /// ushort, because a boxed int with the same number does not match.
        /// </summary>
        public Hashtable m_CardDataMap = new Hashtable();

        public static CardDataMgr GetInstance()
        {
            // The first call creates the manager, and every later call returns that same object.
            if (instance == null)
            {
                instance = new CardDataMgr();
            }
            return instance;
        }

        /// <summary>
        /// Parses the whole document and adds every Card child of the root. LoadXml throws on
        /// malformed XML, and the Parse calls in ReadCardNode throw on bad numbers; nothing here
        /// catches either. Otherwise the result is true, even when some cards were rejected.
        /// </summary>
        public bool LoadCardData(string contex)
        {
            XmlDocument dom = new XmlDocument();
            // With no resolver, external entities and DTDs referenced by the text are not fetched.
            dom.XmlResolver = null;
            dom.LoadXml(contex);
            // Iterating DocumentElement visits only its direct child nodes. Comments and text
            // carry names like #comment and #text, so they fail the name test below.
            foreach (XmlNode node in dom.DocumentElement)
            {
                // A card that fails is skipped, so one bad entry does not stop the others.
                if (node.Name == "Card")
                {
                    CardData cardData = new CardData();
                    if (ReadCardNode(cardData, (XmlElement)node))
                    {
                        // A second card with the same base id is rejected inside ReadCardNode and
                        // never reaches this line.
                        m_CardDataMap[cardData.m_Id] = cardData;
                    }
                }
            }
            return true;
        }

        private bool ReadCardNode(CardData cardData, XmlElement node)
        {
            // ID is read first because the duplicate check needs it. GetCardData strips the id to
            // its base, so 11234 is rejected when 1234 is already stored.
            cardData.m_Id = ushort.Parse(node.GetAttribute("ID"));
            if (null != GetCardData(cardData.m_Id))
            {
                Debug.LogError("CardDataMgr.LoadCardData Exist CardId : " + cardData.m_Id);
                return false;
            }
            // SetNo, Type, Rarity and Color are required, because a missing attribute makes its
            // Parse throw.
            cardData.m_SetNo = ushort.Parse(node.GetAttribute("SetNo"));
            // The icon defaults to the card itself; an IconCardId of 0 keeps that default.
            cardData.m_IconCardId = cardData.m_Id;
            if (node.HasAttribute("IconCardId") && ushort.Parse(node.GetAttribute("IconCardId")) > 0)
            {
                cardData.m_IconCardId = ushort.Parse(node.GetAttribute("IconCardId"));
            }
            // These casts accept any integer, whether or not it names an enum member.
            cardData.m_Type = (ECardType)int.Parse(node.GetAttribute("Type"));
            cardData.m_Rarity = ushort.Parse(node.GetAttribute("Rarity"));
            cardData.m_Color = (ECardColor)int.Parse(node.GetAttribute("Color"));
            // Name and RulesText are optional here, and a missing one becomes an empty string.
            cardData.m_Name = node.GetAttribute("Name");
            cardData.m_Rule = node.GetAttribute("RulesText");
            return true;
        }

        public CardData GetCardData(ushort cardId)
        {
            // Any flagged id reaches its base card, so 21234 and 1234 return the same object. The
            // result is null when the base id is not loaded.
            return (CardData)m_CardDataMap[CardData.GetBaseCardId(cardId)];
        }

        /// <summary>
        /// Reads every child named conditionName into a new array in document order. conditionCount
        /// is reset and recounted; when no child matches, conditions is left as passed and the
        /// result is true. Each condition needs a Type attribute, and its own children become its
        /// arguments, with nested Condition children skipped.
        /// </summary>
        public static bool ReadSkillConditions(string conditionName, ref Condition[] conditions, ref int conditionCount, XmlElement skillNode)
        {
            conditionCount = 0;
            foreach (XmlNode child in skillNode.ChildNodes)
            {
                if (child.Name == conditionName)
                    ++conditionCount;
            }
            if (conditionCount > 0)
            {
                conditions = new Condition[conditionCount];
                int count = 0;
                foreach (XmlNode child in skillNode.ChildNodes)
                {
                    if (child.Name != conditionName)
                        continue;
                    conditions[count] = new Condition();
                    // Any node carrying the condition name is cast to XmlElement, and a missing
                    // Type makes the parse throw.
                    conditions[count].m_ConditionType = int.Parse(((XmlElement)child).GetAttribute("Type"));
                    if (!conditions[count].ReadCardArgsFromXml((XmlElement)child))
                    {
                        Debug.LogError("ErrorSkillConditionData Index=" + count);
                        return false;
                    }
                    ++count;
                }
            }
            return true;
        }

        /// <summary>
        /// Reads one Effect element into an effect object the caller created: first Type, then the
        /// Condition children, then the remaining children as arguments. The || stops at the first
        /// failing reader, so the arguments are not read when a condition fails.
        /// </summary>
        public static bool ReadSkillEffect(ref CardData cardData, ESkillType skillType, ref SkillEffectData skillEffectData, XmlElement skillEffectNode)
        {
            skillEffectData.m_SkillEffectType = (ESkillEffect)int.Parse(skillEffectNode.GetAttribute("Type"));
            int conditionCount = 0;
            if (!ReadSkillConditions("Condition", ref skillEffectData.m_Conditions, ref conditionCount, skillEffectNode)
                || !skillEffectData.ReadCardArgsFromXml(skillEffectNode))
            {
                Debug.LogError("ReadSkillEffect Error CardId=" + cardData.m_Id);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads one argument element: its name gives the option type, its attributes and children
        /// the value. An unknown name sets None and fails.
        /// </summary>
        public static bool ReadArg(ref object arg, ref short optionType, XmlElement argNode)
        {
            // The element name picks the branch, so names must match exactly, including case.
            switch (argNode.Name)
            {
                case "Fighter":
                case "CardType":
                case "CardColor":
                case "CardZone":
                case "DamageType":
                case "SkillFlag":
                case "Time":
                    // These seven names are parsed back into EOptionType by name, so each must
                    // also be a member name of that enum, or Enum.Parse throws. The required Value
                    // attribute is stored as a boxed int.
                    optionType = (short)(EOptionType)System.Enum.Parse(typeof(EOptionType), argNode.Name);
                    arg = int.Parse(argNode.GetAttribute("Value"));
                    return true;
                case "String":
                    optionType = (short)EOptionType.String;
                    // A missing Value attribute gives an empty string rather than failing.
                    arg = argNode.GetAttribute("Value");
                    return true;
                case "Card":
                    optionType = (short)EOptionType.Card;
                    CardOption card = new CardOption();
                    // The slot receives the new object before it is read, so after a failed read
                    // the partly filled object stays in the argument array.
                    arg = card;
                    return ReadCardOption(card, argNode);
                case "Slot":
                    optionType = (short)EOptionType.Slot;
                    SlotOption slot = new SlotOption();
                    arg = slot;
                    return ReadSlotOption(slot, argNode);
                case "Number":
                    optionType = (short)EOptionType.Number;
                    Number number = new Number();
                    arg = number;
                    // Reads the number's own attributes and, when it has a Type, its children.
                    return number.ReadNumberFromXml(argNode);
                case "CompareValue":
                    optionType = (short)EOptionType.CompareValue;
                    CompareValue compareValue = new CompareValue();
                    arg = compareValue;
                    return ReadCompareValue(compareValue, argNode);
                case "FighterControl":
                    optionType = (short)EOptionType.FighterControl;
                    FighterControl fighterControl = new FighterControl();
                    arg = fighterControl;
                    // Both attributes are required, and a missing one makes int.Parse throw.
                    fighterControl.m_FighterOption = (EFighterOption)int.Parse(argNode.GetAttribute("Fighter"));
                    fighterControl.m_ControlOption = (EControlType)int.Parse(argNode.GetAttribute("Control"));
                    return true;
                case "FighterCardZone":
                    optionType = (short)EOptionType.FighterCardZone;
                    FighterCardZone fighterCardZone = new FighterCardZone();
                    arg = fighterCardZone;
                    // Fighter is optional and keeps its zero value when absent, while CardZone is
                    // required.
                    if (argNode.HasAttribute("Fighter"))
                        fighterCardZone.m_FighterOption = (EFighterOption)int.Parse(argNode.GetAttribute("Fighter"));
                    fighterCardZone.m_CardZone = uint.Parse(argNode.GetAttribute("CardZone"));
                    return true;
                case "SpecialAbility":
                    optionType = (short)EOptionType.SpecialAbility;
                    SpecialAbility specialAbility = new SpecialAbility();
                    arg = specialAbility;
                    return ReadSpecialAbility(specialAbility, argNode);
                case "TriggerSkill":
                    optionType = (short)EOptionType.TriggerSkill;
                    TriggerSkillData triggerSkillData = new TriggerSkillData();
                    arg = triggerSkillData;
                    int triggerCount = 0;
                    // TriggerCondition children are read first into m_TriggerConditions. The same
                    // element is then read as a skill for its Text, ShowCardName, Condition and
                    // Effect children. The && skips the skill read when the trigger conditions
                    // fail.
                    return ReadSkillConditions("TriggerCondition", ref triggerSkillData.m_TriggerConditions, ref triggerCount, argNode)
                        && triggerSkillData.ReadSkillDataFromXml(argNode);
            }
            // Reached only for names that no case handles. The arg slot is left unchanged.
            optionType = (short)EOptionType.None;
            Debug.LogError("ReadArg Error optionType : " + argNode.Name);
            return false;
        }

        private static bool ReadCardOption(CardOption cardOption, XmlElement node)
        {
            // Type is required, and the remaining attributes are optional and stay 0 when absent.
            cardOption.m_CardOption = (ECardOption)int.Parse(node.GetAttribute("Type"));
            if (node.HasAttribute("Fighter"))
                cardOption.m_FighterOption = (EFighterOption)int.Parse(node.GetAttribute("Fighter"));
            if (node.HasAttribute("Control"))
                cardOption.m_ControlOption = uint.Parse(node.GetAttribute("Control"));
            if (node.HasAttribute("CardZone"))
                cardOption.m_CardZone = uint.Parse(node.GetAttribute("CardZone"));
            if (node.HasAttribute("CardType"))
                cardOption.m_CardType = uint.Parse(node.GetAttribute("CardType"));
            if (node.HasAttribute("CardColor"))
                cardOption.m_CardColor = uint.Parse(node.GetAttribute("CardColor"));
            if (node.HasAttribute("CardId"))
                cardOption.m_CardId = ushort.Parse(node.GetAttribute("CardId"));

            // Level, Power, Life, Slot and CardCount use only the first matching child.
            XmlElement element = (XmlElement)node.SelectSingleNode("Level");
            // The filter object is created inside the condition, so the field stays null when the
            // child is missing and holds the partly read object if reading fails.
            if (element != null && !ReadCompareValue(cardOption.m_LevelCompare = new CompareValue(), element))
                return false;
            element = (XmlElement)node.SelectSingleNode("Power");
            if (element != null && !ReadCompareValue(cardOption.m_PowerCompare = new CompareValue(), element))
                return false;
            element = (XmlElement)node.SelectSingleNode("Life");
            if (element != null && !ReadCompareValue(cardOption.m_LifeCompare = new CompareValue(), element))
                return false;
            element = (XmlElement)node.SelectSingleNode("Slot");
            if (element != null && !ReadSlotOption(cardOption.m_SlotOption = new SlotOption(), element))
                return false;
            element = (XmlElement)node.SelectSingleNode("CardCount");
            if (element != null && !(cardOption.m_CardCount = new Number()).ReadNumberFromXml(element))
                return false;

            // CardFlag, SndType and SpecialAbility children are gathered in document order; an
            // array stays unset when no such child exists.
            XmlNodeList cardFlags = node.SelectNodes("CardFlag");
            // Each CardFlag child is read with its own Type and, when typed, its child arguments.
            // The first failure stops the whole card option.
            if (cardFlags.Count > 0)
            {
                cardOption.m_CardFlags = new CardFlag[cardFlags.Count];
                for (int nI = 0; nI < cardFlags.Count; ++nI)
                {
                    cardOption.m_CardFlags[nI] = new CardFlag();
                    if (!cardOption.m_CardFlags[nI].ReadCardFlagFromXml((XmlElement)cardFlags[nI]))
                        return false;
                }
            }
            XmlNodeList sndTypes = node.SelectNodes("SndType");
            if (sndTypes.Count > 0)
            {
                cardOption.m_SndTypes = new ushort[sndTypes.Count];
                for (int nI = 0; nI < sndTypes.Count; ++nI)
                    cardOption.m_SndTypes[nI] = ushort.Parse(((XmlElement)sndTypes[nI]).GetAttribute("Value"));
            }
            XmlNodeList specialAbilitys = node.SelectNodes("SpecialAbility");
            if (specialAbilitys.Count > 0)
            {
                cardOption.m_SpecialAbilitys = new ESpecialAbilityType[specialAbilitys.Count];
                for (int nI = 0; nI < specialAbilitys.Count; ++nI)
                    cardOption.m_SpecialAbilitys[nI] = (ESpecialAbilityType)int.Parse(((XmlElement)specialAbilitys[nI]).GetAttribute("Type"));
            }
            return true;
        }

        private static bool ReadCompareValue(CompareValue compareValue, XmlElement node)
        {
            // CompareType is required and read before the number fields, so a missing one throws
            // before anything else is read.
            compareValue.m_CompareType = (ECompareType)int.Parse(node.GetAttribute("CompareType"));
            return compareValue.ReadNumberFromXml(node);
        }

        private static bool ReadSlotOption(SlotOption slotOption, XmlElement node)
        {
            slotOption.m_SlotOption = (ESlotOption)int.Parse(node.GetAttribute("Type"));
            if (node.HasAttribute("Fighter"))
                slotOption.m_FighterOption = (EFighterOption)int.Parse(node.GetAttribute("Fighter"));
            if (node.HasAttribute("SlotRelationType"))
                slotOption.m_SlotRelationOption = (ESlotRelationOption)int.Parse(node.GetAttribute("SlotRelationType"));
            if (node.HasAttribute("SlotCount"))
                slotOption.m_SlotCount = int.Parse(node.GetAttribute("SlotCount"));
            // The remaining child elements become the slot's arguments through ReadArg, with
            // Condition children skipped.
            return slotOption.ReadCardArgsFromXml(node, "");
        }

        /// <summary>
        /// Condition children are read before the ability's own arguments.
        /// </summary>
        private static bool ReadSpecialAbility(SpecialAbility specialAbility, XmlElement skillNode)
        {
            // Type is required. Text is optional and replaces the built-in label returned by
            // GetText.
            specialAbility.m_SpecialAbilityType = (ESpecialAbilityType)int.Parse(skillNode.GetAttribute("Type"));
            if (skillNode.HasAttribute("Text"))
                specialAbility.m_Text = skillNode.GetAttribute("Text");
            int conditionCount = 0;
            // The && stops after a failed condition read, leaving the ability's arguments unread.
            return ReadSkillConditions("Condition", ref specialAbility.m_Conditions, ref conditionCount, skillNode)
                && specialAbility.ReadCardArgsFromXml(skillNode);
        }
    }
}
