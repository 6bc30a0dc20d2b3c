// Stand-in for the Unity engine's smaller static classes (Random, SystemInfo, QualitySettings, Caching), the Android
// bridge (no Java here), the inspector attributes and UnityEngine.SceneManagement.
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static partial class Random
    {
        static readonly System.Random s_Random = new System.Random();

        /// <summary>min included, max excluded; min when they are equal; (max, min] when max is below min.</summary>
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            return min < max ? s_Random.Next(min, max) : max + 1 + s_Random.Next(min - max);
        }
        /// <summary>Both ends included.</summary>
        public static float Range(float min, float max) { return min + (max - min) * (float)(s_Random.Next(0, 0x1000001) / (double)0x1000000); }
    }

    public static partial class SystemInfo
    {
        static string s_DeviceId;

        /// <summary>Stable for this machine: a hash of its machine id (or its name when it has none).</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_DeviceId == null)
                {
                    string source = Environment.MachineName;
                    try { if (System.IO.File.Exists("/etc/machine-id")) source = System.IO.File.ReadAllText("/etc/machine-id").Trim(); }
                    catch (System.IO.IOException) { }
                    using (SHA1 sha = SHA1.Create())
                        s_DeviceId = string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(source)).Select(b => b.ToString("x2")));
                }
                return s_DeviceId;
            }
        }
        public static string deviceModel { get { return "PC"; } }
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
        /// <summary>Megabytes of memory the process may use.</summary>
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
        /// <summary>No graphics device: Unity's name for a player run without graphics.</summary>
        public static string graphicsDeviceName { get { return "Null Device"; } }
    }

    /// <summary>Unity's default quality levels; nothing is drawn, so choosing one changes nothing.</summary>
    public static partial class QualitySettings
    {
        public static string[] names { get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { }
    }

    /// <summary>No download cache here: cleaning it always succeeds.</summary>
    public static partial class Caching
    {
        public static bool CleanCache() { return true; }
    }

    /// <summary>No Java virtual machine here: calls do nothing and answer defaults.</summary>
    public partial class AndroidJavaClass : IDisposable
    {
        public AndroidJavaClass(string className) { }
        public void CallStatic(string methodName, params object[] args) { }
        public void Dispose() { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public partial class HideInInspector : Attribute { }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Only its namespace is used (the callers import it); there is one scene, built by the host.</summary>
    public static partial class SceneManager { }
}
