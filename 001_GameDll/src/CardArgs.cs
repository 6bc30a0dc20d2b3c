/*
 * Holds a positional list of typed arguments read from XML, with a parallel array of option-type
 * codes at the same indices. ReadCardArgsFromXml fills both by handing each child element to
 * CardDataMgr.ReadArg, and the typed getters then read back one slot each. Each getter returns a
 * neutral value instead of throwing when the arrays are missing, the index is out of range or the
 * slot holds another type, so callers test the result. Subclasses such as Number and CardFlag
 * reuse it for their nested arguments.
 */
using System;
using System.Xml;

namespace GameDll
{
    public class CardArgs
    {
        /// <summary>
        /// Index i here and in m_OptionTypes describe the same argument; both are allocated
        /// together with the same length.
        /// </summary>
        public object[] m_Args;
        public short[] m_OptionTypes;

        public int GetArgCount()
        {
            if (m_Args == null) return 0;
            return m_Args.Length;
        }

        /// <summary>
        /// Returns a boxed int 0, not null, when there are no args or the index is out of range, so
        /// a miss looks like a stored integer zero.
        /// </summary>
        public System.Object GetArg(int argIndex)
        {
            if (m_Args == null) return 0;
            if (argIndex < 0 || argIndex >= m_Args.Length) return 0;
            return m_Args[argIndex];
        }

        /// <summary>
        /// The stored short is cast to EOptionType; a missing array or bad index gives None.
        /// </summary>
        public EOptionType GetOptionType(int argIndex)
        {
            if (m_OptionTypes == null) return EOptionType.None;
            if (argIndex >= 0 && argIndex < m_OptionTypes.Length)
            {
                return (EOptionType)m_OptionTypes[argIndex];
            }
            return EOptionType.None;
        }

        /// <summary>
        /// Each typed getter below follows this pattern: null for a missing array, bad index, null
        /// slot or wrong runtime type, otherwise the slot cast to the requested type.
        /// </summary>
        public CardOption GetCardOption(int argIndex)
        {
            if (m_Args == null) return null;
            if (argIndex >= 0 && argIndex < m_Args.Length &&
                m_Args[argIndex] != null &&
                m_Args[argIndex] is CardOption)
            {
                return (CardOption)m_Args[argIndex];
            }
            return null;
        }

        /// <summary>
        /// Because the test uses is, a slot holding a CompareValue is also returned here.
        /// </summary>
        public Number GetNumber(int argIndex)
        {
            if (m_Args == null) return null;
            if (argIndex >= 0 && argIndex < m_Args.Length &&
                m_Args[argIndex] != null &&
                m_Args[argIndex] is Number)
            {
                return (Number)m_Args[argIndex];
            }
            return null;
        }

        public CompareValue GetCompareValue(int argIndex)
        {
            if (m_Args == null) return null;
            if (argIndex >= 0 && argIndex < m_Args.Length &&
                m_Args[argIndex] != null &&
                m_Args[argIndex] is CompareValue)
            {
                return (CompareValue)m_Args[argIndex];
            }
            return null;
        }

        public FighterControl GetFighterControl(int argIndex)
        {
            if (m_Args == null) return null;
            if (argIndex >= 0 && argIndex < m_Args.Length &&
                m_Args[argIndex] != null &&
                m_Args[argIndex] is FighterControl)
            {
                return (FighterControl)m_Args[argIndex];
            }
            return null;

        }

        public FighterCardZone GetFighterCardZone(int argIndex)
        {
            if (m_Args == null) return null;
            if (argIndex >= 0 && argIndex < m_Args.Length &&
                m_Args[argIndex] != null &&
                m_Args[argIndex] is FighterCardZone)
            {
                return (FighterCardZone)m_Args[argIndex];
            }
            return null;
        }


        public SpecialAbility GetSpecialAbility(int argIndex)
        {
            if (m_Args == null) return null;
            if (argIndex >= 0 && argIndex < m_Args.Length &&
                m_Args[argIndex] != null &&
                m_Args[argIndex] is SpecialAbility)
            {
                return (SpecialAbility)m_Args[argIndex];
            }
            return null;
        }

        public SlotOption GetSlotOption(int argIndex)
        {
            if (m_Args == null) return null;
            if (argIndex >= 0 && argIndex < m_Args.Length &&
                m_Args[argIndex] != null &&
                m_Args[argIndex] is SlotOption)
            {
                return (SlotOption)m_Args[argIndex];
            }
            return null;
        }

        public TriggerSkillData GetTriggerSkillData(int argIndex)
        {
            if (m_Args == null) return null;
            if (argIndex >= 0 && argIndex < m_Args.Length &&
                m_Args[argIndex] != null &&
                m_Args[argIndex] is TriggerSkillData)
            {
                return (TriggerSkillData)m_Args[argIndex];
            }
            return null;
        }

        public CardFlag GetCardFlag(int argIndex)
        {
            if (m_Args == null) return null;
            if (argIndex >= 0 && argIndex < m_Args.Length &&
                m_Args[argIndex] != null &&
                m_Args[argIndex] is CardFlag)
            {
                return (CardFlag)m_Args[argIndex];
            }
            return null;
        }

        /// <summary>
        /// Unlike the other getters, a bad index, null slot or non-string slot yields an empty
        /// string; only a missing array yields null.
        /// </summary>
        public string GetString(int argIndex)
        {
            if (m_Args == null) return null;
            if (argIndex >= 0 && argIndex < m_Args.Length &&
                m_Args[argIndex] != null &&
                m_Args[argIndex] is string)
            {
                return (string)m_Args[argIndex];
            }
            return "";
        }

        /// <summary>
        /// Makes two passes over the child elements: the first counts those not named Condition or
        /// ignoreNodeName, the second allocates both arrays to that count and reads the same
        /// elements in the same order, so each slot lines up. Non-element children such as text or
        /// comments are skipped in both passes.
        /// </summary>
        public bool ReadCardArgsFromXml(XmlElement node, string ignoreNodeName)
        {
            int count = 0;
            for (int i = 0; i < node.ChildNodes.Count; ++i)
            {
                if (node.ChildNodes[i] is XmlElement)
                {
                    XmlElement arg_node = (XmlElement)node.ChildNodes[i];

                    if (arg_node.Name == "Condition")
                    {
                        continue;
                    }

                    if (ignoreNodeName != null && arg_node.Name == ignoreNodeName)
                    {
                        continue;
                    }

                    ++count;
                }
            }

            // With no qualifying children the arrays are left unchanged, null on a new object, and
            // the call still succeeds.
            if (count > 0)
            {
                m_Args = new System.Object[count];
                m_OptionTypes = new short[count];

                int index = 0;

                for (int i = 0; i < node.ChildNodes.Count; ++i)
                {
                    if (node.ChildNodes[i] is XmlElement)
                    {
                        XmlElement arg_node = (XmlElement)node.ChildNodes[i];

                        if (arg_node.Name == "Condition")
                        {
                            continue;
                        }

                        if (ignoreNodeName != null && arg_node.Name == ignoreNodeName)
                        {
                            continue;
                        }

                        // The first failed read logs and returns false, leaving the later slots
                        // null.
                        if (!CardDataMgr.ReadArg(ref m_Args[index], ref m_OptionTypes[index], arg_node))
                        {
                            LogUtil.LogError("ReadCardArgs Error Arg");
                            return false;
                        }
                        ++index;
                    }
                }
            }

            return true;
        }
    }
}
