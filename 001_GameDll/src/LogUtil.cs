/*
 * Static logging helpers that pass each message straight to Unity's Debug console at the matching
 * level. Init does nothing, and GetLogFileName only builds a writable path for a fixed file name;
 * no method here writes to that file.
 */
using UnityEngine;

namespace GameDll
{
    class  LogUtil
    {
        public static string GetLogFileName()
        {
            return Util.GetWritePath("bx_demo.log");
        }

        public static void Log(string s)
        {
            Debug.Log(s);
        }

        public static void Init()
        {
        }

        public static void LogError(string s)
        {
            Debug.LogError(s);
        }

        public static void LogFormat(string s, params object[] args)
        {
            Debug.LogFormat(s, args);
        }

        public static void LogErrorFormat(string s, params object[] args)
        {
            Debug.LogErrorFormat(s, args);
        }

        public static void LogWarning(string s)
        {
            Debug.LogWarning(s);
        }

        public static void LogWarningFormat(string s, params object[] args)
        {
            Debug.LogWarningFormat(s, args);
        }
    }
}
