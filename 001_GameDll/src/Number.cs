/*
 * A numeric argument read from XML attributes: a base value, two additions, a multiplier and a
 * rounding type, plus a number type. When a Type attribute is present, child elements are read as
 * further arguments through CardArgs; without one the type is None and children are ignored.
 */
using System;
using System.Xml;
using System.Globalization;

namespace GameDll
{
    public class Number : CardArgs
    {
        public ENumberType m_NumberType;
        public int m_Value;
        public float m_Addition1;
        public float m_Multiply;
        public float m_Addition2;
        public ushort m_NumberRoundingType;

        public bool ReadNumberFromXml(XmlElement node)
        {
            if (node.HasAttribute("Value"))
            {
                m_Value = int.Parse(node.GetAttribute("Value"));
            }
            if (node.HasAttribute("M"))
            {
                // Invariant culture makes "1.5" parse the same whatever the device locale.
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
            if (node.HasAttribute("R"))
            {
                // ushort.Parse throws on negative or non-numeric text, as int.Parse above does on
                // non-integers.
                m_NumberRoundingType = ushort.Parse(node.GetAttribute("R"));
            }
            if (node.HasAttribute("Type"))
            {
                m_NumberType = (ENumberType)(int.Parse(node.GetAttribute("Type")));
                if (!base.ReadCardArgsFromXml(node, null))
                {
                    LogUtil.LogError("ReadNumberOption ReadCardArgs Error");
                    return false;
                }
            }
            else
            {
                m_NumberType = ENumberType.None;
            }
            return true;
        }
    }
}
