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
    /// From the launcher's scene to the login screen, in-process over this build's folder as the host folder: the
    /// build packs the game's data and the game assembly into BundleDB here (build/Bundles.targets).
    /// </summary>
    [Collection("Engine")]
    public class StartTests : IDisposable
    {
        readonly string m_SavedHostFolder = Engine.HostFolder;

        public StartTests()
        {
            Engine.Reset();
            Engine.RealTime = false;
            Engine.HostFolder = AppContext.BaseDirectory.TrimEnd('/', '\\');
            // As the host does: the game assembly, loaded from the bundle's bytes, finds its own references here.
            AssemblyLoadContext.Default.Resolving += ResolveBesideHost;
        }

        public void Dispose()
        {
            AssemblyLoadContext.Default.Resolving -= ResolveBesideHost;
            Engine.Reset();
            Engine.HostFolder = m_SavedHostFolder;
        }

        static Assembly ResolveBesideHost(AssemblyLoadContext context, AssemblyName name)
        {
            string path = Path.Combine(Engine.HostFolder, name.Name + ".dll");
            return File.Exists(path) ? context.LoadFromAssemblyPath(path) : null;
        }

        [Fact]
        public void SkipUpdateLoadsTheTablesAndOpensTheLoginScreen()
        {
            typeof(Program).GetMethod("BuildLauncherScene", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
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
