/*
 * Card back entry loaded from XML attributes; each attribute present overwrites its field, missing
 * ones keep their defaults, and loading reports success unless parsing throws.
 */
using System.Xml;

namespace GameDll
{
    public class CardBack
    {
        public ushort m_Id;
        public string m_Name = "";

        public bool LoadFromXml(XmlElement deckNode)
        {
            {
                if (deckNode.HasAttribute("CardBackId"))
                {
                    // int.Parse throws on non-numeric text, and the ushort cast keeps only the low
                    // 16 bits of larger values.
                    m_Id = (ushort)int.Parse(deckNode.GetAttribute("CardBackId"));
                }
                if (deckNode.HasAttribute("Name"))
                {
                    m_Name = deckNode.GetAttribute("Name");
                }
                if (deckNode.HasAttribute("ShowCardBacks"))
                {
                    m_ShowCardBacks = deckNode.GetAttribute("ShowCardBacks");
                }
                if (deckNode.HasAttribute("FromDesc"))
                {
                    m_FromDesc = deckNode.GetAttribute("FromDesc");
                }
            }
            return true;
        }

        public string m_ShowCardBacks = "";
        public string m_FromDesc = "";
    }
}
