/*
 * Keeps one save file's contents in memory as a JSON object, loaded at construction from a
 * SaveData folder under the local save path. Setters change that object and, unless save is false,
 * rewrite the whole file at once. Getters read only from memory, returning an empty string, 0 or
 * null when a key is missing or a value won't parse.
 */
using System;
using System.IO;
using UnityEngine;
using LitJson;

//存档文件
namespace Launcher {
    public class RecordFile {
        public string m_Name = null;
        JsonData m_Content;
        public string m_Path;
        public RecordFile (string name) {
            m_Name = name;
            m_Path = FileMgr.GetLocalSavePath ("AssetsBundles") + "/SaveData";
            // Load runs here so m_Content always holds an object; a missing or unreadable file
            // leaves it empty.
            Load ();
        }

        public bool Load () {
            //装载文件并解析为一个JSON数据
            string sContent = "{}";
            string sDataPath = m_Path + "//" + m_Name;
            FileInfo sFile = new FileInfo (sDataPath);
            if (!sFile.Exists) {
                m_Content = JsonMapper.ToObject (sContent);
                return false;
            }
            //文件流操作，首先创建StreamReader文件读取流对象
            try {
                StreamReader sr = null;
                sr = File.OpenText (sDataPath);
                // Only the first line is read, which holds everything because Save writes the JSON
                // with a single WriteLine.
                sContent = sr.ReadLine ();
                sr.Close ();
                sr.Dispose ();
                m_Content = JsonMapper.ToObject (sContent);
            } catch (Exception) {
                sContent = "{}";
                m_Content = JsonMapper.ToObject (sContent);
                return false;
            }

            return true;
        }

        public void Save () {
            //将数据写到文件里面
            string sContent = JsonMapper.ToJson (m_Content);

            // The folder may not exist before the first save, because nothing else creates it.
            DirectoryInfo dirInfo = new DirectoryInfo (m_Path);
            if (!dirInfo.Exists) {
                dirInfo.Create ();
            }

            StreamWriter writer;
            string sDataPath = m_Path + "/" + m_Name;
            FileInfo file = new FileInfo (sDataPath);
            if (!file.Exists) {
                // CreateText truncates an existing file, so both branches replace the old contents
                // completely.
                writer = file.CreateText ();
            } else {
                writer = file.CreateText ();
            }

            writer.WriteLine (sContent);
            writer.Close ();
            writer.Dispose ();
        }

        public void SetInt (string key, int val, bool save = true) {
            m_Content[key] = val;
            if (save) {
                // Each call rewrites the file; pass false when setting several keys, then call
                // Save once.
                Save ();
            }
        }

        public bool HasKey (string key) {
            return m_Content.Keys.Contains (key);
        }

        public void SetFloat (string key, float val, bool save = true) {
            // Floats are widened to double before they are stored as a JSON number.
            m_Content[key] = (double) val;
            if (save) {
                Save ();
            }
        }

        public void SetString (string key, string val, bool save = true) {
            m_Content[key] = val;
            if (save) {
                Save ();
            }
        }

        public void SetData (string key, JsonData val, bool save = true) {
            m_Content[key] = val;
            if (save) {
                Save ();
            }
        }

        public string GetString (string key) {
            if (!m_Content.Keys.Contains (key)) {
                return string.Empty;
            }

            // Numbers come back as text, e.g. a stored int 5 yields "5".
            return m_Content[key].ToString ();
        }

        public int GetInt (string key) {
            string val = GetString (key);
            int ret = 0;
            try {
                // A missing key gives an empty string, which fails to parse, so the result is 0.
                ret = int.Parse (val);
            } catch (Exception) {
                ret = 0;
            }
            return ret;
        }

        public float GetFloat (string key) {
            string val = GetString (key);
            float ret = 0;
            try {
                ret = float.Parse (val);
            } catch (Exception) {
                ret = 0;
            }

            return ret;
        }

        public JsonData GetData (string key) {
            if (!m_Content.Keys.Contains (key)) {
                return null;
            }

            return m_Content[key];
        }
    }
}
