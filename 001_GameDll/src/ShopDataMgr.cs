/*
 * Parses one XML shop configuration string into a shared instance that holds one public list per
 * shop category, plus a dictionary from Yuanbao amounts to Money amounts. LoadShopData handles the
 * categories in a fixed order, and each one follows the same steps: clear its collection, then
 * refill it from every element carrying that category's tag anywhere under the root. Most flat
 * categories share ReadItemShopData, complete decks use ReadDeckShopData, weekly entries nest
 * LongzhuShop under Week, and daily offers pass item parsing to MultiItemData.LoadFromXml. A
 * single catch around the whole load returns false on the first parse error, which can leave one
 * collection partly filled and the later ones unchanged.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace GameDll
{
    /// <summary>
    /// One priced entry of a flat shop category, filled by ReadItemShopData; m_SubItemId stays 0
    /// when the element has no SubId attribute.
    /// </summary>
    public class ItemShopData
    {
        public ushort m_ShopId;
        public ushort m_ItemId;
        public ushort m_SubItemId;
        public ushort m_ItemCount;
        public ushort m_MoneyType;
        public uint m_MoneyValue;

        public ItemShopData()
        {
            m_ShopId = 0;
            m_ItemId = 0;
            m_SubItemId = 0;
            m_ItemCount = 0;
            m_MoneyType = 0;
            m_MoneyValue = 0;
        }
    }

    /// <summary>
    /// One complete-deck offer; m_Name stays null until ReadDeckShopData sets it, and m_Price holds
    /// a tenth of the MoneyValue attribute rather than the attribute itself.
    /// </summary>
    public class DeckShopData
    {
        public ushort m_PayItemId;
        public ushort m_DeckId;
        public ushort m_Price;
        public string m_Name;

        public DeckShopData()
        {
            m_PayItemId = 0;
            m_DeckId = 0;
            m_Price = 0;
        }
    }

    public class HeadShopData
    {
        public ushort m_Id;
        public ushort m_MoneyType;
        public uint m_MoneyValue;
        public bool m_IsNew;
        public ushort m_Pos;
        public HeadShopData()
        {
            m_Id = 0;
            m_MoneyType = 0;
            m_MoneyValue = 0;
            m_IsNew = false;
        }
    }

    /// <summary>
    /// One card bundle: m_Id comes from the PayItemId attribute and m_CardList holds the Id of each
    /// nested Card element in document order.
    /// </summary>
    public class ComboBagData
    {
        public ushort m_Id;
        public string m_Name;
        public uint m_MoneyValue;
        public List<ushort> m_CardList;
        public ComboBagData()
        {
            m_Id = 0;
            m_MoneyValue = 0;
            m_Name = "";
            m_CardList = new List<ushort>();
        }
    }


    /// <summary>
    /// The LongzhuShop entries of one Week element; its index in m_LongzhuShopData matches the
    /// order of the Week elements in the document.
    /// </summary>
    public class LongzhuData
    {
        public List<ItemShopData> m_ItemShopDataList;
        public LongzhuData()
        {
            m_ItemShopDataList = new List<ItemShopData>();
        }
    }

    /// <summary>
    /// One daily offer with its current price (MoneyValue), its former price (OldMoneyValue) and
    /// its items, each parsed by MultiItemData.LoadFromXml.
    /// </summary>
    public class DaySmallPayData
    {
        public ushort m_Id;
        public string m_Name;
        public uint m_MoneyValue;
        public uint m_OldMoneyValue;
        public List<MultiItemData> m_ItemList;
        public DaySmallPayData()
        {
            m_Id = 0;
            m_MoneyValue = 0;
            m_OldMoneyValue = 0;
            m_Name = "";
            m_ItemList = new List<MultiItemData>();
        }
    }

    public class ShopDataMgr
    {
        public List<ItemShopData> m_DeckMap = new List<ItemShopData>();                          // 牌组 
        public List<ItemShopData> m_BuTianDeckMap = new List<ItemShopData>();                    // 牌组 
        public List<HeadShopData> m_HeadMap = new List<HeadShopData>();                          // 头像 

        public List<ComboBagData> m_ComboBagDataMap = new List<ComboBagData>();                  // 卡牌礼包

        public List<ItemShopData> m_SingleColorPackMap = new List<ItemShopData>();               //单色卡包

        public List<ItemShopData> m_LingshiMap = new List<ItemShopData>();                       //灵石商店

        public List<ItemShopData> m_ShopCardMap = new List<ItemShopData>();                     // 卡牌商城 

        public List<ItemShopData> m_NewPlayerShop = new List<ItemShopData>();                    // 新手商城 

        public List<DeckShopData> m_DeckShopData = new List<DeckShopData>();                     // 牌组商城 

        public List<LongzhuData> m_LongzhuShopData = new List<LongzhuData>();                    // 龙主周商店

        public List<DaySmallPayData> m_DaySmallPayData = new List<DaySmallPayData>();           //每日小额付费商店

        public List<ItemShopData> m_RandomShopMap = new List<ItemShopData>();                    //随机商店 

        /// <summary>
        /// Key is the Yuanbao attribute and value is the Money attribute; when a Yuanbao amount
        /// appears twice, the last Money read wins.
        /// </summary>
        public Dictionary<uint, uint> m_MoneyShopMap = new Dictionary<uint, uint>();      // 银两商店 

        static ShopDataMgr instance = null;
        /// <summary>
        /// Creates the shared instance on the first call and returns that same object afterwards;
        /// loaded data lives on it between calls to Init.
        /// </summary>
        public static ShopDataMgr GetInstance()
        {
            if (instance == null)
            {
                instance = new ShopDataMgr();
            }
            return instance;
        }

        /// <summary>
        /// Returns LoadShopData's result, and on failure also logs the full XML text that was
        /// passed in.
        /// </summary>
        public bool Init(string text)
        {
            if (!LoadShopData(text))
            {
                LogUtil.LogError("LoadShopData Error " + text);
                return false;
            }

            return true;
        }

        /// <summary>
        /// ShopId, ItemId, ItemCount, MoneyType and MoneyValue are required. A missing attribute
        /// gives an empty string, and ushort.Parse then throws, as it does for any value above
        /// 65535. The exception reaches the catch in LoadShopData. All values are parsed before any
        /// field is written, so a throw leaves the target object unchanged.
        /// </summary>
        public void ReadItemShopData(ref ItemShopData itemShopMap, XmlElement itemNode)
        {
            ushort shopId = ushort.Parse(itemNode.GetAttribute("ShopId"));
            ushort itemId = ushort.Parse(itemNode.GetAttribute("ItemId"));
            ushort subItemId = 0;
            if (itemNode.HasAttribute("SubId"))
            {
                subItemId = ushort.Parse(itemNode.GetAttribute("SubId"));
            }
            ushort itemCount = ushort.Parse(itemNode.GetAttribute("ItemCount"));
            ushort moneyType = ushort.Parse(itemNode.GetAttribute("MoneyType"));
            uint moneyValue = uint.Parse(itemNode.GetAttribute("MoneyValue"));
            

            itemShopMap.m_ShopId = shopId;
            itemShopMap.m_ItemId = itemId;
            itemShopMap.m_SubItemId = subItemId;
            itemShopMap.m_ItemCount = itemCount;
            itemShopMap.m_MoneyType = moneyType;
            itemShopMap.m_MoneyValue = moneyValue;
        }

        /// <summary>
        /// PayItemId, DeckId and MoneyValue are required; Name may be absent, and
        /// XmlElement.GetAttribute then returns an empty string.
        /// </summary>
        public void ReadDeckShopData(ref DeckShopData deckShopMap, XmlElement itemNode)
        {
            ushort shopId = ushort.Parse(itemNode.GetAttribute("PayItemId"));
            ushort itemId = ushort.Parse(itemNode.GetAttribute("DeckId"));
            uint moneyValue = uint.Parse(itemNode.GetAttribute("MoneyValue"));

            deckShopMap.m_Name = itemNode.GetAttribute("Name");

            deckShopMap.m_PayItemId = shopId;
            deckShopMap.m_DeckId = itemId;
            // Integer division followed by a cast that keeps the low 16 bits: 648 gives 64, while
            // 700000 gives 70000, which is stored as 4464.
            deckShopMap.m_Price = (ushort)(moneyValue / 10);
        }

        /// <summary>
        /// Returns true only when every category parses. Because each collection is cleared right
        /// before it is refilled, a failure partway leaves the earlier categories newly loaded, the
        /// failing one partly filled, and the later ones holding their previous data.
        /// </summary>
        public bool LoadShopData(string text)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(text);
                XmlElement root = xmlDoc.DocumentElement;
                // GetElementsByTagName searches all descendants of the root, not only its direct
                // children, and returns matches in document order, so that order becomes the list
                // order.
                XmlNodeList nodeList = root.GetElementsByTagName("DeckShop");
                this.m_DeckMap.Clear();
                foreach (XmlElement itemNode in nodeList)
                {
                    ItemShopData deckObj = new ItemShopData();
                    ReadItemShopData(ref deckObj, itemNode);
                    this.m_DeckMap.Add(deckObj);
                }

                nodeList = root.GetElementsByTagName("DeckBuTianShop");
                this.m_BuTianDeckMap.Clear();
                foreach (XmlElement itemNode in nodeList)
                {
                    ItemShopData deckObj = new ItemShopData();
                    ReadItemShopData(ref deckObj, itemNode);
                    this.m_BuTianDeckMap.Add(deckObj);
                }

                nodeList = root.GetElementsByTagName("SingleColor");
                this.m_SingleColorPackMap.Clear();
                foreach (XmlElement itemNode in nodeList)
                {
                    ItemShopData deckObj = new ItemShopData();
                    ReadItemShopData(ref deckObj, itemNode);
                    this.m_SingleColorPackMap.Add(deckObj);
                }

                nodeList = root.GetElementsByTagName("LingshiShop");
                this.m_LingshiMap.Clear();
                foreach (XmlElement itemNode in nodeList)
                {
                    ItemShopData deckObj = new ItemShopData();
                    ReadItemShopData(ref deckObj, itemNode);
                    this.m_LingshiMap.Add(deckObj);
                }

                nodeList = root.GetElementsByTagName("CardShop");
                this.m_ShopCardMap.Clear();
                foreach (XmlElement itemNode in nodeList)
                {
                    ItemShopData deckObj = new ItemShopData();
                    ReadItemShopData(ref deckObj, itemNode);
                    this.m_ShopCardMap.Add(deckObj);
                }

                nodeList = root.GetElementsByTagName("NewPlayerShop");
                this.m_NewPlayerShop.Clear();
                foreach (XmlElement itemNode in nodeList)
                {
                    ItemShopData deckObj = new ItemShopData();
                    ReadItemShopData(ref deckObj, itemNode);
                    this.m_NewPlayerShop.Add(deckObj);
                }

                // The currency exchange map is cleared first too, so a repeated load keeps no key
                // that no longer appears.
                nodeList = root.GetElementsByTagName("MoneyShop");
                m_MoneyShopMap.Clear();
                foreach (XmlElement itemNode in nodeList)
                {
                    uint yuanbao = uint.Parse(itemNode.GetAttribute("Yuanbao"));
                    uint money = uint.Parse(itemNode.GetAttribute("Money"));
                    // The indexer overwrites a repeated key, whereas Dictionary.Add would throw
                    // and abort the whole load.
                    m_MoneyShopMap[yuanbao] = money;
                }

                // Head, combo bag, weekly and daily offers are also cleared first, so loading
                // twice replaces their entries.
                nodeList = root.GetElementsByTagName("HeadShop");
                m_HeadMap.Clear();
                foreach (XmlElement itemNode in nodeList)
                {
                    ushort headId = ushort.Parse(itemNode.GetAttribute("HeadId"));
                    ushort moneyType = ushort.Parse(itemNode.GetAttribute("MoneyType"));
                    uint moneyValue = uint.Parse(itemNode.GetAttribute("MoneyValue"));
                    ushort pos = ushort.Parse(itemNode.GetAttribute("Pos"));
                    int id = 0;
                    // IsNew is optional: TryParse leaves id at 0 when the attribute is missing or
                    // not numeric, so only a value that parses to 1 marks the head as new.
                    int.TryParse(itemNode.GetAttribute("IsNew"), out id);
                    HeadShopData deckObj = new HeadShopData();

                    deckObj.m_Id = headId;
                    deckObj.m_MoneyType = moneyType;
                    deckObj.m_MoneyValue = moneyValue;
                    deckObj.m_IsNew = (id == 1 ? true : false);
                    deckObj.m_Pos = pos;
                    m_HeadMap.Add(deckObj);
                }

                nodeList = root.GetElementsByTagName("ComboBag");
                m_ComboBagDataMap.Clear();
                foreach (XmlElement itemNode in nodeList)
                {
                    ComboBagData deckObj = new ComboBagData();
                    deckObj.m_Id = ushort.Parse(itemNode.GetAttribute("PayItemId"));
                    deckObj.m_Name = itemNode.GetAttribute("Name");
                    deckObj.m_MoneyValue = uint.Parse(itemNode.GetAttribute("MoneyValue"));
                    // This search covers only the descendants of the current ComboBag, so each
                    // bundle collects just its own Card elements.
                    foreach (XmlElement itemNode2 in itemNode.GetElementsByTagName("Card"))
                    {
                        ushort cardId = ushort.Parse(itemNode2.GetAttribute("Id"));
                        deckObj.m_CardList.Add(cardId);
                    }
                    m_ComboBagDataMap.Add(deckObj);
                }

                nodeList = root.GetElementsByTagName("CompleteDeckShop");
                this.m_DeckShopData.Clear();
                foreach (XmlElement itemNode in nodeList)
                {
                    DeckShopData deckObj = new DeckShopData();
                    ReadDeckShopData(ref deckObj, itemNode);
                    this.m_DeckShopData.Add(deckObj);
                }

                m_LongzhuShopData.Clear();
                // A Week element with no LongzhuShop children still adds an empty LongzhuData,
                // which keeps the list indexes in step with the Week order.
                foreach (XmlElement itemNode in root.GetElementsByTagName("Week"))
                {
                    LongzhuData longzhuData = new LongzhuData();
                    foreach (XmlElement itemNode2 in itemNode.GetElementsByTagName("LongzhuShop"))
                    {
                        ItemShopData itemData = new ItemShopData();
                        ReadItemShopData(ref itemData, itemNode2);
                        longzhuData.m_ItemShopDataList.Add(itemData);
                    }
                    m_LongzhuShopData.Add(longzhuData);
                }

                m_DaySmallPayData.Clear();
                foreach (XmlElement itemNode in root.GetElementsByTagName("SmallPayShop"))
                {
                    DaySmallPayData dayData = new DaySmallPayData();
                    dayData.m_Id = ushort.Parse(itemNode.GetAttribute("PayItemId"));
                    dayData.m_Name = itemNode.GetAttribute("Name");
                    dayData.m_MoneyValue = uint.Parse(itemNode.GetAttribute("MoneyValue"));
                    // Unlike IsNew, OldMoneyValue is required here; a missing attribute throws and
                    // ends the load.
                    dayData.m_OldMoneyValue = uint.Parse(itemNode.GetAttribute("OldMoneyValue"));
                    foreach (XmlElement itemNode2 in itemNode.GetElementsByTagName("Item"))
                    {
                        MultiItemData itemShopData = new MultiItemData();
                        itemShopData.LoadFromXml(itemNode2);
                        dayData.m_ItemList.Add(itemShopData);
                    }
                    m_DaySmallPayData.Add(dayData);
                }

                // Random shop entries are parsed last, so any earlier failure leaves this list
                // with its previous contents.
                nodeList = root.GetElementsByTagName("RandShop");
                this.m_RandomShopMap.Clear();
                foreach (XmlElement itemNode in nodeList)
                {
                    ItemShopData deckObj = new ItemShopData();
                    ReadItemShopData(ref deckObj, itemNode);
                    this.m_RandomShopMap.Add(deckObj);
                }



            }
            catch (Exception error)
            {
                // The exception details are not logged; the caller only sees the false result.
                LogUtil.Log("ShopDataMgr LoadShopData fail ");
                return false;
            }

            return true;
        }
    }
}
