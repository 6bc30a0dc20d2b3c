using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using GamePlugin;
using GameServer;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The base of the tests that play the game in-process against the game server's stand-in (stubs/GameServer) on a
    /// free port of 127.0.0.1, which the client reaches through its -ip switch. Each test has a host folder of its own,
    /// so saved accounts of other runs play no part.
    /// </summary>
    [Collection("Engine")]
    public abstract class GameTests : IDisposable
    {
        protected const string LoginPanel = "logincanvas(Clone)/LoginUi/Login";
        protected const string Hall = "hall(Clone)/MainUiCanvas";
        protected const string Detail = "MainCanvas/playerdetail(Clone)/Dt_obj";
        protected readonly EngineHost m_Host = new EngineHost("BundleDB");
        protected Server m_Server;

        public void Dispose()
        {
            m_Host.Dispose();
            if (m_Server != null)
                m_Server.Stop();
        }

        /// <summary>The stand-in server on a free port, answering from a scenario of tests/Scenarios (or its own login.json).</summary>
        protected void StartServer(string scenario)
        {
            m_Server = new Server(Scenario.Load(Path.Combine(EngineHost.s_BuildFolder, "Scenarios", scenario)), TextWriter.Null);
            m_Server.Start(0);
        }

        /// <summary>
        /// Starts the program as `start -skipupdate -ip 127.0.0.1:PORT` would, and runs it until the client has
        /// connected to the server. The frames run without waiting until then (no socket yet), in real time after; while
        /// the test waits for the connection, each frame leaves the server's thread a moment to take it, so that a busy
        /// machine cannot run out the frames first.
        /// </summary>
        protected void StartProgram()
        {
            m_Host.Restart();
            Start.Program.BuildLauncherScene();
            GameObject camera = GameObject.Find("Main Camera");
            camera.GetComponent<Launcher.LauncherMain>().SKIP_UPDATA = true;
            Engine.Step();
            // The launcher hands its command line to the game here (LauncherMain.Start: "CMDS").
            camera.GetComponent<DataComponent>().AddObject("CMDS", new[] { "start", "-skipupdate", "-ip", "127.0.0.1:" + m_Server.Port });
            Assert.True(EngineHost.RunUntil(() =>
            {
                if (m_Server.Sessions().Count > 0)
                    return true;
                Thread.Sleep(5);
                return false;
            }, 900));
            Engine.RealTime = true;
        }

        protected void LogInAs(string account, string password)
        {
            Assert.True(RunUntilActive(LoginPanel + "/loginBtn"));
            HostPointer.Type(GameObject.Find(LoginPanel + "/zhanghao"), account);
            HostPointer.Type(GameObject.Find(LoginPanel + "/mima"), password);
            HostPointer.Click(GameObject.Find(LoginPanel + "/loginBtn"));
        }

        /// <summary>The server of login.json, the program started and player1 logged in: the hall is open.</summary>
        protected void EnterHall()
        {
            StartServer("login.json");
            StartProgram();
            LogInAs("player1", "secret1");
            Assert.True(RunUntilActive(Hall));
        }

        /// <summary>The server of a scenario of tests/Scenarios, the program started and its account logged in: the hall is open.</summary>
        protected void EnterHallAs(string scenario, string account, string password)
        {
            StartServer(scenario);
            StartProgram();
            LogInAs(account, password);
            Assert.True(RunUntilActive(Hall));
        }

        /// <summary>
        /// A friend's details, as the friends screen opens them: Rival's request (login.json) accepted, then his cell's
        /// lookbtn in the friends list (PlayerDetailInfo 2310, which the world answers with Rival's details).
        /// </summary>
        protected void OpenAFriendsDetail()
        {
            const string Friends = "MainCanvas/socialpanel(Clone)/FriendMain";
            Assert.True(RunUntilActive("MainCanvas/socialpanel(Clone)/friendsBtn"));
            Click("MainCanvas/socialpanel(Clone)/friendsBtn");
            Assert.True(RunUntilActive(Friends + "/Tm_obj/ScView/content/30001/touch"));
            Click(Friends + "/Tm_obj/ScView/content/30001/touch");
            Assert.True(RunUntilActive(Detail + "/FriendBtns/addFriend/Btn_Yes"));
            Click(Detail + "/FriendBtns/addFriend/Btn_Yes");
            Click(Friends + "/Navigation_bar/Friendbtn");
            Assert.True(RunUntilActive(Friends + "/Fm_obj/ScView/content/30001/lookbtn"));
            Click(Friends + "/Fm_obj/ScView/content/30001/lookbtn");
            Assert.True(RunUntilActive(Detail + "/FriendBtns/Btn_Pk"));
        }

        protected static bool RunUntilActive(string path, int frames = 300)
        {
            return EngineHost.RunUntil(() => GameObject.Find(path) != null, frames);
        }

        /// <summary>Runs frames until the client has sent the command; its newest such packet, or null.</summary>
        protected ReceivedPacket RunUntilSent(int command, int frames = 150)
        {
            ReceivedPacket found = null;
            EngineHost.RunUntil(() => (found = m_Server.ReceivedPackets().FindLast(p => p.Command == command)) != null, frames);
            return found;
        }

        /// <summary>Clicks the active object at the path (failing the test when there is none).</summary>
        protected static void Click(string path, string under = null)
        {
            Assert.True(HostPointer.Click(GameObject.Find(path), under == null ? null : GameObject.Find(under)), "no active object at " + path);
        }

        /// <summary>Clicks OK in the message box that shows the text.</summary>
        protected static void ConfirmBox(string text)
        {
            Text shown = null;
            Assert.True(EngineHost.RunUntil(() => (shown = Array.Find(GameObject.Find("AllTipsCanvas").GetComponentsInChildren<Text>(), t => t.text == text)) != null, 30));
            Assert.True(HostPointer.Click(shown.transform.parent.Find("Button_OK").gameObject));
        }

        protected static string TextAt(string path)
        {
            return GameObject.Find(path).GetComponent<Text>().text;
        }

        /// <summary>Every active Text in the scene.</summary>
        protected static List<string> Texts()
        {
            List<string> texts = new List<string>();
            foreach (GameObject root in Engine.RootObjects())
                foreach (Text text in root.GetComponentsInChildren<Text>())
                    texts.Add(text.text);
            return texts;
        }

        protected static string BodyText(ReceivedPacket packet)
        {
            return Encoding.UTF8.GetString(packet.Body);
        }
    }
}
