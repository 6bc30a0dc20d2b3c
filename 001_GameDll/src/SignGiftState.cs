/*
 * Loads gift package tables from an XML string into one lazily created SignGiftData instance.
 * LoadConfig walks the root's children. It fills m_mapGiftPackages from "GiftPackages", and it
 * fills m_mapFirstRoundGiftPackages and the icon names in m_mapFirstRoundPackagesIcon from
 * "FirstRoundGiftPackages". Both package maps are keyed by each package's "value" attribute. The
 * three-slot arrays built in the constructor are not touched by LoadConfig.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;
using GamePlugin;

namespace GameDll
{
    /// <summary>
    /// One item entry of a package, read from the ItemId, SubId, probability and Count attributes.
    /// </summary>
    public class SGiftData
    {
        public EItemId m_ItemId;
        public ushort m_SubId;
        public int m_probability;
        public int m_ItemCount;
    }

    public class SignGiftData
    {
        public int[] m_HeroProbability = new int[3];
        public int[][] m_RandomCardProbability;
        public List<SGiftData>[] m_SignGifts;
        //<packageType, gifts>
        public Dictionary<int, List<SGiftData>> m_mapGiftPackages;
        public Dictionary<int, List<SGiftData>> m_mapFirstRoundGiftPackages;
        public Dictionary<int, string> m_mapFirstRoundPackagesIcon;
        /// <summary>
        /// Created on the first GetInstance call and returned on every later one.
        /// </summary>
        static private SignGiftData m_Instance = null;

        private SignGiftData()
        {
            m_RandomCardProbability = new int[3][];
            m_RandomCardProbability[0] = new int[3];
            m_RandomCardProbability[1] = new int[3];
            m_RandomCardProbability[2] = new int[3];
            m_SignGifts = new List<SGiftData>[3];
            m_SignGifts[0] = new List<SGiftData>();
            m_SignGifts[1] = new List<SGiftData>();
            m_SignGifts[2] = new List<SGiftData>();
            m_mapGiftPackages = new Dictionary<int, List<SGiftData>>();
            m_mapFirstRoundGiftPackages = new Dictionary<int, List<SGiftData>>();
            m_mapFirstRoundPackagesIcon = new Dictionary<int, string>();
        }
        static public SignGiftData GetInstance()
        {
            if (m_Instance == null)
            {
                m_Instance = new SignGiftData();
            }
            return m_Instance;
        }

        /// <summary>
        /// Clears both package maps but not the icon map, so icons from an earlier load stay unless
        /// overwritten. A missing or non-numeric attribute makes int.Parse throw. That exception,
        /// or malformed XML, is a SystemException, so it is logged and stops the walk, and packages
        /// read before it stay in the maps. The method returns true in every case.
        /// </summary>
        public bool LoadConfig(string contex)
        {
            m_mapGiftPackages.Clear();
            m_mapFirstRoundGiftPackages.Clear();
            try
            {
                XmlDocument doc = new XmlDocument();
                // A null resolver keeps the XML loader from fetching any external resource such as
                // a DTD.
                doc.XmlResolver = null;
                doc.LoadXml(contex);
                var rootNode = doc.DocumentElement;
                foreach (XmlNode childE in rootNode)
                {
                    // Non-element children such as comments or text are skipped by the as cast.
                    XmlElement child = childE as XmlElement;
                    if (child != null)
                    {
                        if (child.Name == "GiftPackages")
                        {
                            foreach (XmlNode giftNode in child)
                            {
                                XmlElement gift = giftNode as XmlElement;
                                if (gift != null && gift.Name == "GiftPackage")
                                {
                                    int packageType = int.Parse(gift.GetAttribute("value"));
                                    // A second GiftPackage with the same value replaces the
                                    // earlier list rather than adding to it.
                                    m_mapGiftPackages[packageType] = new List<SGiftData>();
                                    foreach (XmlElement item in gift.SelectNodes("*"))
                                    {
                                        SGiftData giftData = new SGiftData();
                                        giftData.m_ItemId = (EItemId)int.Parse(item.GetAttribute("ItemId"));
                                        // The parsed int is cast to ushort; in the default
                                        // unchecked context only the low 16 bits are kept, e.g.
                                        // 65537 becomes 1.
                                        giftData.m_SubId = (ushort)int.Parse(item.GetAttribute("SubId"));
                                        giftData.m_ItemCount = int.Parse(item.GetAttribute("Count"));
                                        giftData.m_probability = int.Parse(item.GetAttribute("probability"));
                                        m_mapGiftPackages[packageType].Add(giftData);
                                    }
                                }
                            }
                        }
                        else if (child.Name == "FirstRoundGiftPackages")
                        {
                            // SelectNodes("*") yields only element children, so the cast to
                            // XmlElement holds here.
                            foreach (XmlElement gift in child.SelectNodes("*"))
                            {
                                if (gift.Name == "GiftPackage")
                                {
                                    int packageType = int.Parse(gift.GetAttribute("value"));
                                    m_mapFirstRoundGiftPackages[packageType] = new List<SGiftData>();
                                    foreach (XmlElement item in gift.SelectNodes("*"))
                                    {
                                        SGiftData giftData = new SGiftData();
                                        giftData.m_ItemId = (EItemId)int.Parse(item.GetAttribute("ItemId"));
                                        giftData.m_SubId = (ushort)int.Parse(item.GetAttribute("SubId"));
                                        giftData.m_ItemCount = int.Parse(item.GetAttribute("Count"));
                                        giftData.m_probability = int.Parse(item.GetAttribute("probability"));
                                        m_mapFirstRoundGiftPackages[packageType].Add(giftData);

                                        // 配置中包图标优先，否则用道具图标
                                        if (!m_mapFirstRoundPackagesIcon.ContainsKey(packageType))
                                        {
                                            // Only the first item of a package sets the default
                                            // icon, e.g. a first item with ItemId 5 gives
                                            // "Item_5"; a package with no items gets no default.
                                            m_mapFirstRoundPackagesIcon[packageType] = "Item_" + (int)giftData.m_ItemId;
                                        }
                                    }
                                    // Checked after the items so a boxIcon attribute overwrites
                                    // the item-based default.
                                    if (gift.HasAttribute("boxIcon"))
                                    {
                                        m_mapFirstRoundPackagesIcon[packageType] = gift.GetAttribute("boxIcon");
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (System.SystemException e)
            {
                Debug.LogError("加载签到配置失败! " + e.Message);
            }
            return true;
        }
    }
}
