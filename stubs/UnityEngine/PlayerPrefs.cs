// Stand-in for the Unity engine's PlayerPrefs: kept in playerprefs.json under Application.persistentDataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static partial class PlayerPrefs
    {
        // name -> [kind ("int" or "string"), value as invariant text]
        static Dictionary<string, string[]> s_Values;

        static PlayerPrefs() { Engine.ResetHooks += () => { lock (typeof(PlayerPrefs)) s_Values = null; }; }

        static string FilePath { get { return Application.persistentDataPath + "/playerprefs.json"; } }

        static Dictionary<string, string[]> Values
        {
            get
            {
                if (s_Values == null)
                {
                    s_Values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string[]>();
                }
                return s_Values;
            }
        }

        static void Set(string key, string kind, string value)
        {
            // Set and DeleteKey write the whole file at once; Unity keeps changes in memory and
            // writes them on Save or when the application quits.
            lock (typeof(PlayerPrefs)) { Values[key] = new[] { kind, value }; Save(); }
        }
        static string Get(string key, string kind)
        {
            lock (typeof(PlayerPrefs)) return Values.TryGetValue(key, out string[] v) && v[0] == kind ? v[1] : null;
        }

        public static void SetInt(string key, int value) { Set(key, "int", value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, "string", value ?? string.Empty); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            string v = Get(key, "int");
            return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
        }
        public static string GetString(string key) { return GetString(key, string.Empty); }
        public static string GetString(string key, string defaultValue) { return Get(key, "string") ?? defaultValue; }
        public static bool HasKey(string key) { lock (typeof(PlayerPrefs)) return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (typeof(PlayerPrefs)) { Values.Remove(key); Save(); } }

        public static void Save()
        {
            lock (typeof(PlayerPrefs)) File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }
}
