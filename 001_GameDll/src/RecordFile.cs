/*
 * Stores one JSON object of key/value pairs in a single-line file under the writable SaveData
 * folder. The constructor splits the given name into a subfolder and a file name, then loads the
 * file. Setters change m_Content in memory and, unless told not to, write the whole object back.
 * Getters return an empty string, 0 or null when a key is missing or its value doesn't parse.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using System;
using LitJson;

namespace GameDll
{
    public class RecordFile
    {
        public string m_Name;
        public JsonData m_Content;
        public string m_Path;

        private FileInfo m_FileInfor;

        /// <summary>
        /// For "a/b/c.json" the folder is SaveData/a/b and the file is c.json. A name without a
        /// slash, or with only a leading one, stays whole.
        /// </summary>
        public RecordFile(string name)
        {
            string dir = "";
            string nameOnly = name;

            int lastSlash = name.LastIndexOf("/");
            if (lastSlash > 0)
            {
                dir = "/" + name.Substring(0, lastSlash);
                nameOnly = name.Substring(lastSlash + 1);
            }

            m_Name = nameOnly;


            m_Path = Util.GetWritePath("SaveData" + dir);

            LogUtil.Log("Load Path " + m_Path);
            Load();
        }

        /// <summary>
        /// Only the first line is read, which matches Save writing the JSON on one line. A missing
        /// file or any read or parse error leaves an empty object and returns false.
        /// </summary>
        public bool Load()
        {
            string content = "{}";
            string filePath = m_Path + "/" + m_Name;

            // Save writes through this FileInfo, so Load must run first; the constructor ensures
            // it does.
            m_FileInfor = new FileInfo(filePath);

            if (!m_FileInfor.Exists)
            {
                m_Content = JsonMapper.ToObject(content);
                return false;
            }

            try
            {
                StreamReader sr = File.OpenText(filePath);
                content = sr.ReadLine();
                sr.Close();
                sr.Dispose();
                m_Content = JsonMapper.ToObject(content);
            }
            catch (Exception)
            {
                content = "{}";
                m_Content = JsonMapper.ToObject(content);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Creates the folder if needed and overwrites the file with the whole object. Errors are
        /// caught and logged, and nothing is returned.
        /// </summary>
        public void Save()
        {
            try
            {
                string content = JsonMapper.ToJson(m_Content);
                DirectoryInfo dirInfo = new DirectoryInfo(m_Path);
                if (!dirInfo.Exists)
                {
                    dirInfo.Create();
                }

                string filePath = m_Path + "/" + m_Name;
                StreamWriter sw;
                if (!m_FileInfor.Exists)
                {
                    sw = m_FileInfor.CreateText();
                }
                else
                {
                    sw = m_FileInfor.CreateText();
                }

                sw.WriteLine(content);
                sw.Close();
                sw.Dispose();
            }
            catch (Exception err)
            {
                LogUtil.Log("SSaving Error " + err.Message);
            }
        }   

        /// <summary>
        /// Pass save=false to batch several changes, then call Save once at the end.
        /// </summary>
        public void SetInt(string key, int val, bool save=true)
        {
            m_Content[key] = val;
            if(save)
                Save();
        }

        public bool HasKey(string key)
        {
            return m_Content.Keys.Contains(key);
        }

        public void SetFloat(string key, float val, bool save=true)
        {
            // LitJson's JsonData holds doubles, not floats, so the value is widened before it is
            // stored.
            m_Content[key] = (double)val;
            if(save)
                Save();
        }

        public void SetString(string key, string val, bool save = true)
        {
            m_Content[key] = val;
            if(save)
                Save();
        }

        public void SetData(string key, JsonData val, bool save=true)
        {
            m_Content[key] = val;
            if(save)
                Save();
        }

        public string GetString(string key)
        {
            if (!m_Content.Keys.Contains(key))
            {
                return "";
            }
            return m_Content[key].ToString();
        }

        /// <summary>
        /// Parses the stored text. A missing key gives "" and so 0, and so does a stored value such
        /// as 1.5.
        /// </summary>
        public int GetInt(string key)
        {
            string value = GetString(key);
            int res = 0;
            try
            {
                res = int.Parse(value);
            }
            catch (Exception)
            {
                res = 0;
            }
            return res;
        }

        public float GetFloat(string key)
        {
            string value = GetString(key);
            float res = 0;
            try
            {
                res = float.Parse(value);
            }
            catch (Exception)
            {
                res = 0;
            }
            return res;
        }

        /// <summary>
        /// Returns the stored JsonData itself, or null for a missing key.
        /// </summary>
        public JsonData GetData(string key)
        {
            if (!m_Content.Keys.Contains(key))
            {
                return null;
            }
            return m_Content[key];
        }
    }
}
