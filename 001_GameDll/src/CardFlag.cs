/*
 * Card flag read from XML: the Type attribute sets the flag and child elements become its
 * arguments; with no Type the flag is None and children are not read.
 */
using System;
using System.Xml;

namespace GameDll
{
    public class CardFlag : CardArgs
    {
        public ECardFlag m_CardFlag;

        public bool ReadCardFlagFromXml(XmlElement node)
        {
            if (node.HasAttribute("Type"))
            {
                m_CardFlag = (ECardFlag)(int.Parse(node.GetAttribute("Type")));
                if (!base.ReadCardArgsFromXml(node, null))
                {
                    LogUtil.LogError("ReadCardFlagFromXml ReadCardArgs Error");
                    return false;
                }
            }
            else
            {
                m_CardFlag = ECardFlag.None;
            }
            return true;
        }
    }
}
