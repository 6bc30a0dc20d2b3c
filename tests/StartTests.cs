using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using Start;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// From the launcher's scene to the login screen, in-process, over a host folder of the test's own that holds the
    /// bundles the build packed beside this test (build/Bundles.targets: the game's data and the game assembly), so
    /// that saved settings of earlier runs play no part.
    /// </summary>
    [Collection("Engine")]
    public class StartTests : IDisposable
    {
        static readonly string s_BuildFolder = AppContext.BaseDirectory.TrimEnd('/', '\\');
        readonly string m_HostFolder = Path.Combine(Path.GetTempPath(), "starttests-" + Guid.NewGuid().ToString("N"));
        readonly string m_SavedHostFolder = Engine.HostFolder;

        public StartTests()
        {
            Engine.Reset();
            Engine.RealTime = false;
            Engine.HostFolder = m_HostFolder;
            string bundles = Path.Combine(s_BuildFolder, "BundleDB");
            foreach (string file in Directory.GetFiles(bundles, "*", SearchOption.AllDirectories))
            {
                string copy = m_HostFolder + "/BundleDB/" + file.Substring(bundles.Length + 1);
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            // As the host does: the game assembly, loaded from the bundle's bytes, finds its own references beside it.
            AssemblyLoadContext.Default.Resolving += ResolveBesideBuild;
        }

        public void Dispose()
        {
            AssemblyLoadContext.Default.Resolving -= ResolveBesideBuild;
            Engine.Reset();
            Engine.HostFolder = m_SavedHostFolder;
            Directory.Delete(m_HostFolder, true);
        }

        static Assembly ResolveBesideBuild(AssemblyLoadContext context, AssemblyName name)
        {
            string path = Path.Combine(s_BuildFolder, name.Name + ".dll");
            return File.Exists(path) ? context.LoadFromAssemblyPath(path) : null;
        }

        [Fact]
        public void SkipUpdateLoadsTheTablesAndOpensTheLoginScreen()
        {
            Program.BuildLauncherScene();
            // What -skipupdate sets, before the launcher's Start reads the command line.
            GameObject.Find("Main Camera").GetComponent<Launcher.LauncherMain>().SKIP_UPDATA = true;

            // The login screen opens only once every table has loaded (CheckLoadFinished, then the auto-login).
            Assert.True(Engine.RunUntil(() => GameObject.Find("logincanvas(Clone)/LoginUi/Login/loginBtn") != null, 600));

            MonoBehaviour main = Array.Find(GameObject.Find("MainMonoBehaviour").GetComponents<MonoBehaviour>(),
                c => c.GetType().FullName == "GameDll.MainMonoBehaviour");
            Type cardDataMgr = main.GetType().Assembly.GetType("GameDll.CardDataMgr");
            object cards = cardDataMgr.GetMethod("GetInstance").Invoke(null, null);
            object card = cardDataMgr.GetMethod("GetCardData").Invoke(cards, new object[] { (ushort)1001 });
            Assert.Equal("铁甲卫士", card.GetType().GetField("m_Name").GetValue(card));
        }
    }
}
