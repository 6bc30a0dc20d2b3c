/*
 * Loads a predefined deck entry from an XML node: the deck goes through Deck.LoadFromXml, is
 * marked valid, and optional attributes then fill the level, demo, test, description, purchase and
 * id fields.
 */
using System;
using System.Xml;

namespace GameDll
{
    public class DeckInfo
    {
        public Deck m_Deck = new Deck();   //牌组
        //等级
        public int m_Id;
        public int m_Level;
        public int m_DemoLevelId;
        public int m_DemoDeckId;
        public int m_TestLevelId;
        public int m_TestDeckId;
        public string m_Desc = "";   //任务描述，后续功能可配置
        public string m_Desc2 = "";	//对齐扩展用 
        public int m_IsBuy = 0;

        public bool LoadFromXml(XmlElement deckNode)
        {
            if (!m_Deck.LoadFromXml(deckNode))
            {
                return false;
            }
            // Configured decks count as valid without running CheckData.
            m_Deck.m_IsValid = true;//系统牌组是合法的
            // Every attribute is optional and an absent one keeps the field's initial 0 or empty
            // string; a present non-integer value makes Int32.Parse throw, leaving later fields
            // unset.
            if (deckNode.HasAttribute("Level"))
            {
                m_Level = Int32.Parse(deckNode.GetAttribute("Level"));
            }
            if (deckNode.HasAttribute("DemoLevelId"))
            {
                m_DemoLevelId = Int32.Parse(deckNode.GetAttribute("DemoLevelId"));
            }
            if (deckNode.HasAttribute("DemoDeckId"))
            {
                m_DemoDeckId = Int32.Parse(deckNode.GetAttribute("DemoDeckId"));
            }
            if (deckNode.HasAttribute("TestLevelId"))
            {
                m_TestLevelId = Int32.Parse(deckNode.GetAttribute("TestLevelId"));
            }
            if (deckNode.HasAttribute("TestDeckId"))
            {
                m_TestDeckId = Int32.Parse(deckNode.GetAttribute("TestDeckId"));
            }
            if (deckNode.HasAttribute("Desc"))
            {
                m_Desc = deckNode.GetAttribute("Desc");
            }
            if (deckNode.HasAttribute("Desc2"))
            {
                m_Desc2 = deckNode.GetAttribute("Desc2");
            }
            if (deckNode.HasAttribute("IsBuy"))
            {
                m_IsBuy = Int32.Parse(deckNode.GetAttribute("IsBuy"));
            }
            if (deckNode.HasAttribute("Id"))
            {
                m_Id = Int32.Parse(deckNode.GetAttribute("Id"));
            }


            return true;
        }
    };
}
