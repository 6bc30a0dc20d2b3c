using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using GamePlugin;
using GameServer;
using Start;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Logging in, from the launcher's scene to the hall, in-process against the game server's stand-in
    /// (stubs/GameServer) on a free port of 127.0.0.1, which the client reaches through its -ip switch. Each test
    /// has a host folder of its own, so saved accounts of other runs play no part.
    /// </summary>
    [Collection("Engine")]
    public class LoginTests : IDisposable
    {
        const string LoginPanel = "logincanvas(Clone)/LoginUi/Login";
        const string Hall = "hall(Clone)/MainUiCanvas";
        readonly EngineHost m_Host = new EngineHost("BundleDB");
        Server m_Server;

        public void Dispose()
        {
            m_Host.Dispose();
            if (m_Server != null)
                m_Server.Stop();
        }

        /// <summary>The stand-in server on a free port, answering from a scenario of tests/Scenarios (or its own login.json).</summary>
        void StartServer(string scenario)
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
        void StartProgram()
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

        static bool RunUntilActive(string path, int frames = 300)
        {
            return EngineHost.RunUntil(() => GameObject.Find(path) != null, frames);
        }

        void LogInAs(string account, string password)
        {
            Assert.True(RunUntilActive(LoginPanel + "/loginBtn"));
            HostPointer.Type(GameObject.Find(LoginPanel + "/zhanghao"), account);
            HostPointer.Type(GameObject.Find(LoginPanel + "/mima"), password);
            HostPointer.Click(GameObject.Find(LoginPanel + "/loginBtn"));
        }

        static string TextAt(string path)
        {
            return GameObject.Find(path).GetComponent<Text>().text;
        }

        /// <summary>Every active Text in the scene.</summary>
        static List<string> Texts()
        {
            List<string> texts = new List<string>();
            foreach (GameObject root in Engine.RootObjects())
                foreach (Text text in root.GetComponentsInChildren<Text>())
                    texts.Add(text.text);
            return texts;
        }

        static string BodyText(ReceivedPacket packet)
        {
            return Encoding.UTF8.GetString(packet.Body);
        }

        [Fact]
        public void TypedAccountAndPasswordReachTheHall()
        {
            StartServer("login.json");
            StartProgram();
            LogInAs("player1", "secret1");

            Assert.True(RunUntilActive(Hall));
            // The money of the role data the server sent (PlayerData 514).
            Assert.Equal("1000", TextAt(Hall + "/Panel_Money/MoneyNum/Text_Num"));
            string request = BodyText(m_Server.WaitForPacket(257, 0));
            Assert.Contains("player1", request);
            // The password goes out as md5("player1_secret1") (LoginSceneUI.GeneratePasswordMd5).
            Assert.Contains("f2324c8ba442a0d02a06feb2dfaf6195", request);
            Assert.NotNull(m_Server.WaitForPacket(16, 0));
        }

        /// <summary>
        /// Creating the role (CreateBtn, then CreatePlayerRequest 18 and the hall) is held back: the screen picks a
        /// portrait among its toggles (Toggles/1…6, CreateRoleScene.RandomInit walks them with GetChild), which the
        /// blank placeholder prefab of ui/createrole does not have, so no portrait is chosen and OnCreatePlayer stops
        /// on it.
        /// </summary>
        [Fact]
        public void AnAccountWithoutARoleGetsTheCreateRoleScreen()
        {
            StartServer("createrole.json");
            StartProgram();
            LogInAs("player2", "secret2");

            Assert.True(RunUntilActive("createrole(Clone)/CreateBtn"));
            Assert.Null(GameObject.Find(Hall));
        }

        [Fact]
        public void TheNextStartLogsInWithTheSavedAccount()
        {
            StartServer("login.json");
            StartProgram();
            LogInAs("player1", "secret1");
            Assert.True(RunUntilActive(Hall));

            m_Server.DropClients();
            StartProgram();
            // No typing: the saved account goes out by itself and the hall opens.
            Assert.True(RunUntilActive(Hall));
            List<ReceivedPacket> requests = m_Server.ReceivedPackets().FindAll(p => p.Command == 257);
            Assert.Equal(2, requests.Count);
            Assert.Contains("player1", BodyText(requests[1]));
            Assert.Contains("f2324c8ba442a0d02a06feb2dfaf6195", BodyText(requests[1]));
        }

        [Fact]
        public void AWrongPasswordShowsTheTextOfTheResultCode()
        {
            StartServer("wrongpassword.json");
            StartProgram();
            LogInAs("player1", "wrong99");

            // LoginResult 4, EUserErrorType.UserNameOrPwdError, shows the string table's EUserErrorType_4.
            Assert.True(EngineHost.RunUntil(() => Texts().Contains("账号或密码错误"), 300));
            Assert.Null(GameObject.Find(Hall));
        }

        [Fact]
        public void AnEmptyAccountIsRefusedBeforeAnythingIsSent()
        {
            StartServer("login.json");
            StartProgram();
            LogInAs("", "secret1");

            Assert.True(EngineHost.RunUntil(() => Texts().Contains("账号名和密码不能为空"), 30));
            Engine.Run(30);
            Assert.Null(m_Server.WaitForPacket(257, 0));
        }

        [Fact]
        public void ADroppedConnectionReconnectsAndResumes()
        {
            StartServer("login.json");
            StartProgram();
            LogInAs("player1", "secret1");
            Assert.True(RunUntilActive(Hall));

            m_Server.DropClients();
            // The client connects again and asks to resume its session (20: entity id, verify code); 21 answers.
            Assert.True(EngineHost.RunUntil(() => m_Server.WaitForPacket(20, 0) != null, 300));
            Assert.True(EngineHost.RunUntil(() => Texts().Contains("重连成功"), 30));
            string request = BodyText(m_Server.WaitForPacket(20, 0));
            Assert.Equal(20001UL, BitConverter.ToUInt64(m_Server.WaitForPacket(20, 0).Body, 0));
            Assert.Contains("standin-verify-code", request);
            Assert.NotNull(GameObject.Find(Hall));
        }

        [Fact]
        public void AnotherClientsLoginShowsItsMessage()
        {
            StartServer("login.json");
            StartProgram();
            LogInAs("player1", "secret1");
            Assert.True(RunUntilActive(Hall));

            // AnotherClientLogin (25) carries the other device's address; an empty one adds nothing to the text.
            m_Server.Send(25, "");
            Assert.True(EngineHost.RunUntil(() => Texts().Contains("已断线,其他设备正在登录"), 60));
        }
    }
}
