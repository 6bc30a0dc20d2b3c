/*
 * Loads hero unlock configuration from XML into a lazily created singleton table keyed by ushort
 * hero id, and serves lookups by id or by open type. Each Hero element becomes one HeroOpenData
 * row whose m_OpenType and m_Value define the unlock condition that HeroOpen evaluates, with
 * m_Money as the purchase price.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace GameDll
{
    public class HeroOpenData : IComparable<HeroOpenData>
    {
        public ushort m_HeroId;
        public EHeroOpenType m_OpenType;
        /// <summary>
        /// Threshold whose meaning depends on m_OpenType: a level, achievement points or a dungeon
        /// id.
        /// </summary>
        public uint m_Value;
        public uint m_Money;
        public uint m_Order;
        public string m_GroupDec;
        public HeroOpenData()
        {
            m_HeroId = 0;
            m_OpenType = EHeroOpenType.None;
            m_Value = 0;
            m_Money = 0;
            m_Order = 0;
            m_GroupDec = "";
        }
        /// <summary>
        /// Orders by descending m_Value: returns a positive value when other has the larger
        /// m_Value, a negative value when it has the smaller one, and 0 when they are equal.
        /// </summary>
        public int CompareTo(HeroOpenData other)
        {
            return other.m_Value.CompareTo(m_Value);
        }
    }
    public class HeroOpenDataMgr
    {
        private static HeroOpenDataMgr instance;
        /// <summary>
        /// Keys are boxed ushort ids, so lookups must also pass a ushort; a boxed int with the same
        /// value is a different key.
        /// </summary>
        public Hashtable m_HeroOpenData = new Hashtable();

        public static HeroOpenDataMgr GetInstance()
        {
            if (instance == null)
                instance = new HeroOpenDataMgr();
            return instance;
        }
        /// <summary>
        /// Logs the input text and returns false when parsing fails. Rows read before the failure
        /// stay in the table, because nothing is cleared first.
        /// </summary>
        public bool Init(string text)
        {
            if (!LoadHeroOpenData(text))
            {
                LogUtil.LogError("LoadDupScenesData Error " + text);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Linear scan of all rows; the result follows Hashtable enumeration order, not id order,
        /// and is empty when no row has the type.
        /// </summary>
        public List<HeroOpenData> GetHeroOpenByType(EHeroOpenType type)
        {
            List<HeroOpenData> heroOpenList = new List<HeroOpenData>();
            foreach(HeroOpenData heroOpen in m_HeroOpenData.Values)
            {
                if(heroOpen.m_OpenType == type)
                {
                    heroOpenList.Add(heroOpen);
                }
            }
            return heroOpenList;
        }
        public HeroOpenData GetHeroOpenData(ushort heroId)
        {
            if (m_HeroOpenData[heroId] == null)
            {
                return null;
            }
            return m_HeroOpenData[heroId] as HeroOpenData;
        }
        /// <summary>
        /// Only element children named Hero are read. A missing or non-numeric Id, OpenType, Value
        /// or Money, or a number above 65535, makes ushort.Parse throw, which is caught, logged and
        /// reported as false. Order is optional and defaults to 0, and a repeated Id overwrites the
        /// earlier row through the indexer.
        /// </summary>
        public bool LoadHeroOpenData(string text)
        {
            try
            {
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.LoadXml(text);
                foreach (XmlNode node in xmldoc.DocumentElement.ChildNodes)
                {
                    XmlElement deck = node as XmlElement;
                    if (deck == null)
                        continue;
                    if (deck.Name == "Hero")
                    {
                        ushort id = ushort.Parse(deck.GetAttribute("Id"));
                        ushort type = ushort.Parse(deck.GetAttribute("OpenType"));
                        ushort value = ushort.Parse(deck.GetAttribute("Value"));
                        ushort money = ushort.Parse(deck.GetAttribute("Money"));
                        string groupDec = deck.GetAttribute("GroupDec");
                        ushort order = 0;
                        if(deck.HasAttribute("Order"))
                        {
                            order = ushort.Parse(deck.GetAttribute("Order"));
                        }
                        HeroOpenData heroOpenData = new HeroOpenData();
                        heroOpenData.m_HeroId = id;
                        heroOpenData.m_OpenType = (EHeroOpenType)type;
                        heroOpenData.m_Value = value;
                        heroOpenData.m_Money = money;
                        heroOpenData.m_Order = order;
                        heroOpenData.m_GroupDec = groupDec;
                        m_HeroOpenData[id] = heroOpenData;
                    }
                  
                }
            }
            catch (Exception e)
            {
                LogUtil.Log("HeroOpenDataMgr Load error:" + e.Message);
                return false;
            }
            return true;
        }
    }
}
