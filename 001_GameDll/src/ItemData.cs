/*
 * Holds static item definitions and item-amount records. ItemDataMgr, a singleton created on first
 * use, parses an XML item table into ItemData entries keyed by ushort id, and GetItemData serves
 * lookups such as Bag's pack counting. MultiItemData pairs an id, a sub id and a count, and can be
 * read from XML attributes one element or one list at a time. ItemDataMgr turns such records into
 * display names and descriptions through localized string keys built from the ids.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace GameDll
{
    public class   ItemData
    {
        public ItemData()
        {
            m_ItemId = 0;
            m_ItemType = EItemType.None;
            m_ItemName = "";
        }

        public ushort m_ItemId;
        public EItemType m_ItemType;
        public string m_ItemName;
    }

    //每一种物品的多个数据
    public class   MultiItemData
    {
        public MultiItemData(ushort itemId, uint itemCount , ushort subId =0)
        {
            m_ItemId = itemId;
            m_SubId = subId;
            m_ItemCount = itemCount;
        }
        public MultiItemData()
        {
            m_ItemId = 0;
            m_SubId = 0;
            m_ItemCount = 0;
        }

        /// <summary>
        /// ItemId is required: a missing, non-numeric or too-large value makes UInt16.Parse throw.
        /// A missing SubId or Count leaves the current value, which is 0 after the parameterless
        /// constructor.
        /// </summary>
        public bool LoadFromXml(System.Xml.XmlElement node)
        {
            m_ItemId = UInt16.Parse(node.GetAttribute("ItemId"));
            if (node.HasAttribute("SubId"))
                m_SubId = UInt16.Parse(node.GetAttribute("SubId"));

            if (node.HasAttribute("Count"))
                m_ItemCount = UInt32.Parse(node.GetAttribute("Count"));
            return true;
        }

        //父节点的name 固定是subNodeName
        // <RandomIncreases>
        //    <RandomItem ItemId="36076" Count="5" Rate="2000"/>
        // </RandomIncreases>
        public static bool LoadItemList(List<MultiItemData> itemList,System.Xml.XmlElement itemsNode,string subNodeName)
        { 
            // Returns false only for a null parent. Otherwise it appends to itemList without
            // clearing it, skipping text, comments and elements with another name.
            if (itemsNode == null)
                return false; 
            foreach (System.Xml.XmlNode itemNode in itemsNode.ChildNodes)
            {
                System.Xml.XmlElement itemElement = itemNode as System.Xml.XmlElement;
                if (itemElement == null || itemElement.Name != subNodeName)
                    continue;
                MultiItemData itemData = new MultiItemData();
                itemData.LoadFromXml(itemElement);
                itemList.Add(itemData);    
            }
            return true;
        }

        public ushort m_ItemId;
        public ushort m_SubId;
        public uint m_ItemCount;
    }

    public class ItemDataMgr
    {
        static ItemDataMgr instance;
        public static ItemDataMgr GetInstance()
        {
            // Created on the first call and reused after that.
            if (instance == null)
                instance = new ItemDataMgr();
            return instance;
        }

        //物品的静态信息
        public System.Collections.Hashtable m_ItemDatas = new System.Collections.Hashtable();

        public bool Init(string text)
        {
            if (!LoadItemData(text))
            {
                LogUtil.LogError("LoadItemData Error " + text);
                return false;
            }

            return true;

        }

        public bool InitPack(System.UInt16 packId, string text)
        {
            return true;
        }

        public  bool LoadItemData(string text)
        {
            try
            {
                System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                // With no resolver, the parser doesn't fetch external DTDs or entities.
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(text);
                System.Xml.XmlElement root = xmlDoc.DocumentElement;
                // Only direct children named Item are read. A repeated Id overwrites the earlier
                // entry.
                foreach (System.Xml.XmlNode node in root)
                {
                    if (node.Name == "Item")
                    {
                        System.Xml.XmlElement childElement = node as System.Xml.XmlElement;
                        ushort ID = UInt16.Parse(childElement.GetAttribute("Id"));
                        string name = childElement.GetAttribute("Name");
                        // Type is parsed as an int and cast, so an undefined number still becomes
                        // an EItemType value.
                        EItemType type = (EItemType)(int.Parse(childElement.GetAttribute("Type")));
                        ItemData sd = new ItemData();
                        sd.m_ItemId = ID;
                        sd.m_ItemType = type;
                        sd.m_ItemName = name;
                        m_ItemDatas[ID] = sd;
                    }
                }
            }
            catch (System.Exception exp)
            {
                // Any parse error stops the loop and is only logged. Items stored before the error
                // stay in the table.
                LogUtil.LogError("ItemDataMgr LoadItemData fail :" + exp.Message);
            }

            return true;
        }

        public ItemData GetItemData(ushort itemId)
        {
            // A missing id gives null from the Hashtable. Keys are boxed ushort, so callers must
            // pass a ushort.
            if (m_ItemDatas[itemId] != null)
            {
                return m_ItemDatas[itemId] as ItemData;
            }
            return null;
        }

        public string GetItemName(MultiItemData itemData,bool isShowCount=false)
        {
            string name = "";
            // Names for 32000 come from card data by m_SubId and stay empty if no card matches.
            // For 36000, 33000 and 37000 the sub id joins the key, so id 36000 with sub 7 looks up
            // ItemName_36000_7. Other ids use ItemName_ plus the id.
            if (itemData.m_ItemId == 32000)
            { 
                CardData cardData = CardDataMgr.GetInstance().GetCardData(itemData.m_SubId);
                if (cardData != null)
                    name = cardData.GetName(); 
            }
            else if (itemData.m_ItemId == 36000 || itemData.m_ItemId == 33000 || itemData.m_ItemId == 37000)
            {
                //只有头像和卡背有特殊的小id
                name = Util.GetString("ItemName_" + itemData.m_ItemId + "_" + itemData.m_SubId);
            }
            else
            {
                name = Util.GetString("ItemName_" + itemData.m_ItemId);
            }
            if (isShowCount)
            {
                // The suffix is " x " plus the count, so a count of 3 gives "name x 3". Item 38000
                // always shows " x 1".
                if (itemData.m_ItemId == 38000)
                {
                    name += " x 1";
                }
                else
                {
                    name += (" x " + itemData.m_ItemCount);
                }
            }

            return name;
        }
        //物品描述
        public string GetItemDesc(MultiItemData itemData)
        { 
            string desc = "";
            // Uses the same keying as GetItemName but has no card case, so 32000 looks up
            // ItemDesc_32000.
            if (itemData.m_ItemId == 36000 || itemData.m_ItemId == 33000 || itemData.m_ItemId == 37000)
            {
                //只有头像和卡背有特殊的小id
                desc = Util.GetString("ItemDesc_" + itemData.m_ItemId + "_" + itemData.m_SubId);
            }
            else
            {
                desc = Util.GetString("ItemDesc_" + itemData.m_ItemId);
            }
           

            return desc;
        }
    }
}
