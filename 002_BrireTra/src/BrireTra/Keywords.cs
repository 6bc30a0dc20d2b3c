/*
 * Loads keyword definitions from DataConfig/Keywords.json into one static dictionary that TextEdit
 * reads through GetKeyWordList. Each top-level JSON property becomes an entry built from that
 * property's priority, key and value fields. The table is then rebuilt in descending priority
 * order. Init must run before any lookup, since the dictionary stays null until then.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using System.Linq;
using System.IO;

namespace BrireTra
{
    /// <summary>
    /// One keyword entry: m_key is the text searched for in card rules, and m_priority sets the
    /// entry's place in the sorted table.
    /// </summary>
    public class KeyWord
    {
        public int m_priority = 0;
        public string m_key = string.Empty;
        public string m_value = string.Empty;
    }

    public class Keywords
    {
        /// <summary>
        /// Static, so every Keywords instance shares this table and a later Init replaces its
        /// contents.
        /// </summary>
        private static Dictionary<string, KeyWord> s_listKeyWords;

        public static Dictionary<string, KeyWord> GetKeyWordList()
        {
            return s_listKeyWords;
        }

        public void Init()
        {
            Load(Application.dataPath + "/DataConfig/Keywords.json");
        }

        private void InitKeyWords(string str)
        {
            if (s_listKeyWords == null)
            {
                s_listKeyWords = new Dictionary<string, KeyWord>();
            }
            // Clearing lets a repeated Init start from an empty table.
            s_listKeyWords.Clear();
            JsonData jsonObj = JsonMapper.ToObject(str);

            foreach (string temp in jsonObj.Keys)
            {
                KeyWord keyData = new KeyWord();
                keyData.m_priority = (int)jsonObj[temp]["priority"];
                keyData.m_key = jsonObj[temp]["key"].ToString();
                keyData.m_value = jsonObj[temp]["value"].ToString();
                s_listKeyWords.Add(temp, keyData);
            }

			// Sort
			s_listKeyWords = (from o in s_listKeyWords orderby o.Value.m_priority descending select o).ToDictionary(o => o.Key, p => p.Value);
        }

        private void Load(string path)
        {
            // Unlike CardDataEditor.Load, this makes no existence check; ReadAllText throws if the
            // file is absent.
            InitKeyWords(File.ReadAllText(path));
        }

    }

}
