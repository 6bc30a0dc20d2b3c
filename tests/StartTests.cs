using System;
using System.IO;
using Start;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>From the launcher's scene to the login screen, in-process over a host folder of the test's own.</summary>
    [Collection("Engine")]
    public class StartTests : IDisposable
    {
        readonly EngineHost m_Host = new EngineHost("BundleDB");

        public void Dispose()
        {
            m_Host.Dispose();
        }

        [Fact]
        public void SkipUpdateLoadsTheTablesAndOpensTheLoginScreen()
        {
            // A bundle missing from the writable BundleDB folder is read from the shipped copy,
            // Game_Data/StreamingAssets/BundleDB; here the login screen's own bundle.
            string shipped = m_Host.Folder + "/Game_Data/StreamingAssets/BundleDB/ui";
            Directory.CreateDirectory(shipped);
            File.Move(m_Host.Folder + "/BundleDB/ui/logincanvas", shipped + "/logincanvas");
            Program.BuildLauncherScene();
            // What -skipupdate sets, before the launcher's Start reads the command line.
            GameObject.Find("Main Camera").GetComponent<Launcher.LauncherMain>().SKIP_UPDATA = true;

            // The login screen opens only once every table has loaded (CheckLoadFinished, then the auto-login).
            Assert.True(EngineHost.RunUntil(() => GameObject.Find("logincanvas(Clone)/LoginUi/Login/loginBtn") != null, 600));

            MonoBehaviour main = Array.Find(GameObject.Find("MainMonoBehaviour").GetComponents<MonoBehaviour>(),
                c => c.GetType().FullName == "GameDll.MainMonoBehaviour");
            Type cardDataMgr = main.GetType().Assembly.GetType("GameDll.CardDataMgr");
            object cards = cardDataMgr.GetMethod("GetInstance").Invoke(null, null);
            object card = cardDataMgr.GetMethod("GetCardData").Invoke(cards, new object[] { (ushort)1001 });
            Assert.Equal("铁甲卫士", card.GetType().GetField("m_Name").GetValue(card));
        }
    }
}
