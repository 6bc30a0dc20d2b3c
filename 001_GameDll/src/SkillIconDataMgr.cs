/*
 * Maps hero ids to skill icon ids read from XML. Only direct children of the root named SkillIcon
 * are read; both ids are parsed as ushort and stored boxed in a Hashtable, and a later entry for
 * the same hero replaces an earlier one. The table is never cleared, so repeated loads merge their
 * data. LoadSkillIconData logs a parse exception but still returns true, so Init's error branch is
 * not reached by parse errors, and entries read before the failure remain.
 */
using GameDll;
using System;
using System.Collections;
using System.Xml;


namespace GameDll
{
    public class SkillIconDataMgr {

        public Hashtable m_SkillIconDatas = new Hashtable();

        static SkillIconDataMgr instance = null;
        public static SkillIconDataMgr GetInstance()
        {
            if (instance == null)
            {
                instance = new SkillIconDataMgr();
            }
            return instance;
        }

        public bool Init(string text)
        {
            if (!LoadSkillIconData(text))
            {
                LogUtil.LogError("LoadItemData Error " + text);
                return false;
            }
            return true;
        }


        public bool LoadSkillIconData(string text)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(text);
                XmlElement root = xmlDoc.DocumentElement;
                foreach (XmlElement node in root.SelectNodes("*"))
                {
                    if (node.Name == "SkillIcon")
                    {
                        ushort heroId = ushort.Parse(node.GetAttribute("HeroId"));
                        ushort iconId = ushort.Parse(node.GetAttribute("IconId"));
                        m_SkillIconDatas[heroId] = iconId;
                    }
                }
            }
            catch (Exception error)
            {
                LogUtil.LogError("ItemDataMgr LoadItemData fail :" + error.Message);
            }

            return true;
        }

        /// <summary>
        /// Returns 0 for a hero with no entry; otherwise it unboxes the stored ushort icon id.
        /// </summary>
        public ushort GetIconId( ushort heroId)
        {
            if (m_SkillIconDatas.Contains(heroId))
            {
                return (ushort)m_SkillIconDatas[heroId];
            }
            return 0;
        }

    }
}
