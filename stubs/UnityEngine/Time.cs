// Stand-in for the Unity engine: Time (a fixed-step clock advanced by Engine.Step), Debug and Application.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float step)
        {
            frameCount++;
            // realtimeSinceStartup advances by the same fixed step as time, not by wall-clock time
            // as in Unity, so the two stay equal from each Reset on.
            realtimeSinceStartup += step;
            deltaTime = step;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = deltaTime = realtimeSinceStartup = 0f;
            frameCount = 0;
        }
    }

    enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }
    public enum StackTraceLogType { ScriptOnly = 1 }

    public static class Debug
    {
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception); }

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            string prefix = type == LogType.Log ? "" : "[" + type + "] ";
            lock (typeof(Debug))
            {
                Console.Out.WriteLine(prefix + text);
                Console.Out.Flush();
            }
        }
    }

    public enum RuntimePlatform
    {
        WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11
    }
    public enum NetworkReachability { ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static partial class Application
    {
        /// <summary>HostFolder/Game_Data, as a Unity player's data folder beside its executable.</summary>
        public static string dataPath { get { return Engine.HostFolder + "/Game_Data"; } }
        public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }
        /// <summary>
        /// Unlike Unity's per-user folder, this one sits under Engine.HostFolder and is created on
        /// each access.
        /// </summary>
        public static string persistentDataPath { get { return Folder("persistent"); } }

        static string Folder(string name)
        {
            string path = Engine.HostFolder + "/" + name;
            Directory.CreateDirectory(path);
            return path;
        }

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;
        public static bool isEditor { get { return false; } }
        /// <summary>
        /// A fixed local-network answer; Unity reports the device's actual connection, including
        /// none.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static StackTraceLogType stackTraceLogType { get; set; }

        /// <summary>No browser here: the URL is logged.</summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }

        public static void Quit() { Engine.Quit(); }
        public static void CancelQuit() { }
    }
}
