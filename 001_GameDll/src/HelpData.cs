/*
 * Parses help entries from JSON text into a tree of Help objects kept by a lazily created
 * singleton manager. Init passes the text to LoadHelpJsonData, which walks the top-level "Helps"
 * array and hands each element to LoadFromJson. LoadFromJson fills a Help's scalar fields through
 * ReadAttribute, then recurses into any "Group" array, so nested entries become child Help
 * objects. Loaded entries accumulate in m_HelpData, so a second load appends to the list rather
 * than replacing it.
 */
using System;
using System.Collections;
using LitJson;

namespace GameDll
{
    class Help
    {
        public UInt16 m_Id;
        public string m_Name;
        public JsonData m_Content;
        public int m_Pic;
        /// <summary>
        /// Child Help objects built from this entry's "Group" array; created empty in the
        /// constructor so it is never null, even for entries without a group.
        /// </summary>
        public ArrayList m_Group;

        public Help()
        {
            m_Group = new ArrayList();
        }

        public void ReadAttribute(JsonData jsonData)
        {
            if (jsonData == null)
                return;

            // Each key falls back to a default when absent: 0 for Id and Pic, an empty string for
            // Name, null for Content; numbers are parsed from the value's string form.
            m_Id = jsonData.Keys.Contains("Id") ? Convert.ToUInt16(jsonData["Id"].ToString()) : (UInt16)0;
            m_Name = jsonData.Keys.Contains("Name") ? jsonData["Name"].ToString() : "";
            // Content is kept as raw JsonData, so its shape is left to whoever reads it.
            m_Content = jsonData.Keys.Contains("Content") ? jsonData["Content"] : null;
            m_Pic = jsonData.Keys.Contains("Pic") ? Convert.ToUInt16(jsonData["Pic"].ToString()) : 0;

        }
    }

    class HelpDataMrg
    {
        public ArrayList m_HelpData;
        public static HelpDataMrg m_HelpMrg;

        public static HelpDataMrg GetInstance()
        {
            if (m_HelpMrg == null)
            {
                m_HelpMrg = new HelpDataMrg();
            }
            return m_HelpMrg;
        }

        HelpDataMrg()
        {
            m_HelpData = new ArrayList();
        }

        public bool Init(string text)
        {
            if (!LoadHelpJsonData(text))
            {
                LogUtil.LogError("LoadCardData Error " + text);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Recursive: each element of a "Group" array becomes a child Help, to any nesting depth.
        /// </summary>
        public Help LoadFromJson(JsonData jsonData)
        {
            Help i = new Help();
            i.ReadAttribute(jsonData);

            //处理Help里面的子成员
            if (jsonData.Keys.Contains("Group"))
            {
                foreach (JsonData helptemp in (IEnumerable)jsonData["Group"])
                {
                    i.m_Group.Add(LoadFromJson(helptemp));
                }
            }
            return i;
        }

        public bool LoadHelpJsonData(string text)
        {
            JsonData jsoninit = JsonMapper.ToObject(text);
            foreach (JsonData i in (IEnumerable)jsoninit["Helps"])
            {
                m_HelpData.Add(LoadFromJson(i));
            }
            return true;
        }
    }
}
