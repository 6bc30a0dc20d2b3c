using System;
using System.Collections.Generic;
using System.Text;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Logging in, from the launcher's scene to the hall.</summary>
    public class LoginTests : GameTests
    {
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

        [Fact]
        public void TheHallFinishesItsSetup()
        {
            EnterHall();

            // HallScene.Init ran to its end: FinishedGetAllData 516 went out and the social panel shows.
            Assert.NotNull(RunUntilSent(516));
            Assert.True(RunUntilActive("MainCanvas/socialpanel(Clone)/chatBtn"));
            Assert.NotNull(GameObject.Find("MainCanvas/socialpanel(Clone)/friendsBtn"));
        }

        /// <summary>
        /// The create-role screen picks a portrait among its toggles (Toggles/1…6) and a name of dataconfig/namedict for
        /// the portrait's sex; CreateBtn sends them (CreatePlayerRequest 18), and the new role's data opens the hall.
        /// </summary>
        [Fact]
        public void AnAccountWithoutARoleGetsTheCreateRoleScreen()
        {
            StartServer("createrole.json");
            StartProgram();
            LogInAs("player2", "secret2");

            Assert.True(RunUntilActive("createrole(Clone)/CreateBtn"));
            Assert.Null(GameObject.Find(Hall));
            InputField nameInput = GameObject.Find("createrole(Clone)/InputField").GetComponent<InputField>();
            Assert.True(EngineHost.RunUntil(() => nameInput.text != "", 100));
            Click("createrole(Clone)/CreateBtn");

            // Name, sex (u16), head id (u32): head.xml's login heads 1…6, the even ones female (sex 1).
            byte[] body = RunUntilSent(18).Body;
            int length = BitConverter.ToInt32(body, 0);
            string name = Encoding.UTF8.GetString(body, 4, length);
            ushort sex = BitConverter.ToUInt16(body, 4 + length);
            uint head = BitConverter.ToUInt32(body, 6 + length);
            Assert.Equal(nameInput.text, name);
            Assert.InRange(head, 1u, 6u);
            Assert.Equal(head % 2 == 0 ? 1 : 0, sex);
            Assert.Contains(name.Substring(1), sex == 0 ? new[] { "远山", "长风" } : new[] { "月华", "雪晴" });
            // CreatePlayerResult 19 OK, then the new role's data: the hall opens, where the new role meets the hall's guide.
            Assert.True(RunUntilActive("hall(Clone)/GuideCanvas/ClickPanel"));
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

            // A drop after a reconnect is reconnected too.
            m_Server.DropClients();
            Assert.True(EngineHost.RunUntil(() => m_Server.ReceivedPackets().FindAll(p => p.Command == 20).Count == 2, 300));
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
