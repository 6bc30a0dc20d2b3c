using System;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The account's jobs from the login screen and the hall: the role, the account, the settings, the profile.</summary>
    public class AccountTests : GameTests
    {
        /// <summary>The screen's own check: an empty name sends nothing, a name with a filtered word (stringfilter.txt) is refused with a message.</summary>
        [Fact]
        public void TheCreateRoleScreenRefusesAnEmptyOrFilteredName()
        {
            StartServer("createrole.json");
            StartProgram();
            LogInAs("player2", "secret2");
            // The random name of the loaded name table comes first.
            InputField nameInput = null;
            Assert.True(EngineHost.RunUntil(() => (nameInput = GameObject.Find("createrole(Clone)/InputField")?.GetComponent<InputField>()) != null && nameInput.text != "", 300));

            HostPointer.Type(nameInput.gameObject, "");
            Click("createrole(Clone)/CreateBtn");
            Engine.Run(10);
            HostPointer.Type(nameInput.gameObject, "林badword");
            Click("createrole(Clone)/CreateBtn");

            Assert.True(EngineHost.RunUntil(() => Texts().Contains("角色名含有敏感字"), 30));
            Assert.Null(m_Server.WaitForPacket(18, 0));
        }

        /// <summary>Settings, interaction tab: a flipped toggle goes out with the flags when the panel closes (C2W_Setting 770).</summary>
        [Fact]
        public void SettingsSendTheChangedInteractionFlagsOnClose()
        {
            EnterHall();
            OpenSettingsTab("Jiaohu");
            // The role's settings word (PlayerData 514) is 0: every interaction toggle starts off.
            Click(Settings + "/PlJiaohu/AllowAddFriends");
            Click(Settings + "/Btn_CloseInfo");

            // ESettingType.AllowAddFreind is the bit 0x20.
            Assert.Equal(0x20u, BitConverter.ToUInt32(RunUntilSent(770).Body, 0));
            Assert.Null(GameObject.Find("settingui(Clone)"));
        }

        /// <summary>Log out (PlJichu/Relogin, confirmed): ClientExitGame 22 with the role's id, the login screen, and a new login reaches the hall.</summary>
        [Fact]
        public void LoggingOutReturnsToTheLoginScreenAndLogsInAgain()
        {
            EnterHall();
            OpenSettingsTab("Jichu");
            Click(Settings + "/PlJichu/Relogin");
            ConfirmBox("是否要退回登录界面?");

            Assert.Equal(20001UL, BitConverter.ToUInt64(RunUntilSent(22).Body, 0));
            Assert.True(RunUntilActive(LoginPanel + "/loginBtn"));
            Assert.Null(GameObject.Find(Hall));
            LogInAs("player1", "secret1");
            Assert.True(RunUntilActive(Hall));
            Assert.Equal(2, m_Server.ReceivedPackets().FindAll(p => p.Command == 16).Count);
        }

        /// <summary>Quit (PlJichu/Quitgame, confirmed): ClientExitGame 22, then the program ends.</summary>
        [Fact]
        public void QuittingSendsTheExitAndEndsTheProgram()
        {
            EnterHall();
            OpenSettingsTab("Jichu");
            Click(Settings + "/PlJichu/Quitgame");
            ConfirmBox("是否要退出游戏?");

            Assert.NotNull(RunUntilSent(22));
            // A second later (SettingUI.QuitNextSecond): Application.Quit.
            Assert.True(EngineHost.RunUntil(() => Engine.QuitRequested, 100));
        }

        /// <summary>Register (NewReg): RegRequest 259 with the account and its password md5; RegResult 260 saves it and the saved account logs in (257).</summary>
        [Fact]
        public void ARegisteredAccountIsSavedAndLogsIn()
        {
            ClickOnTheLoginScreen("newRegBtn");
            Type(LoginUi + "/NewReg/zhanghao", "newbie1");
            Type(LoginUi + "/NewReg/mima", "newpass1");
            Click(LoginUi + "/NewReg/registBtn");

            // md5 of "newbie1_newpass1"
            string request = BodyText(RunUntilSent(259));
            Assert.Contains("newbie1", request);
            Assert.Contains("42098c6e8cca6ce25fc41db5a91a6c9e", request);
            string login = BodyText(RunUntilSent(257));
            Assert.Contains("newbie1", login);
            Assert.Contains("42098c6e8cca6ce25fc41db5a91a6c9e", login);
            Assert.True(RunUntilActive(Hall));
        }

        /// <summary>Guest (Btn_Guest): GuestRegRequest 261; the guest account of GuestRegResult 262 logs in (257) and the hall opens.</summary>
        [Fact]
        public void AGuestAccountIsMadeAndLogsIn()
        {
            ClickOnTheLoginScreen("Btn_Guest");

            Assert.NotNull(RunUntilSent(261));
            string login = BodyText(RunUntilSent(257));
            Assert.Contains("youke10004", login);
            Assert.Contains("c145c578f1ca5f1acf90cbca8c118b2a", login);
            Assert.True(RunUntilActive(Hall));
        }

        /// <summary>
        /// Recover by SMS: the mobile (264), the SMS code with the user id of 265 (266), the new password for the
        /// account 266 names (267); ResetPwd 267 saves the account and it logs in with the new password's md5.
        /// </summary>
        [Fact]
        public void AnAccountRecoveredBySmsLogsInWithTheNewPassword()
        {
            ClickOnTheLoginScreen("Btn_FindAccount");
            Type(LoginUi + "/Panel_FindAccount/Input_Mobile", "13800000000");
            Click(LoginUi + "/Panel_FindAccount/Btn_OK");
            Assert.Contains("13800000000", BodyText(RunUntilSent(264)));

            Assert.True(RunUntilActive(LoginUi + "/Panel_VerifySms/Btn_OK"));
            Type(LoginUi + "/Panel_VerifySms/Input_Sms", "123456");
            Click(LoginUi + "/Panel_VerifySms/Btn_OK");
            byte[] verify = RunUntilSent(266).Body;
            Assert.Equal(10001UL, BitConverter.ToUInt64(verify, 0));
            Assert.Contains("123456", Encoding.UTF8.GetString(verify));

            Assert.True(RunUntilActive(LoginUi + "/Panel_ResetPwd/Btn_OK"));
            Assert.Equal("player1", TextAt(LoginUi + "/Panel_ResetPwd/Text_UserName"));
            Type(LoginUi + "/Panel_ResetPwd/Input_NewPwd", "newpass1");
            Click(LoginUi + "/Panel_ResetPwd/Btn_OK");
            string reset = BodyText(RunUntilSent(267));
            Assert.Contains("standin-sms-verify", reset);
            // md5 of "player1_newpass1"
            Assert.Contains("8ae0c0ce87e434d9b5818d173768fce9", reset);
            Assert.Contains("8ae0c0ce87e434d9b5818d173768fce9", BodyText(RunUntilSent(257)));
            Assert.True(RunUntilActive(Hall));
        }

        /// <summary>The login screen's own checks refuse an all-digit or youke account name, an ID card whose check digit is wrong and a mobile that is not 11 digits; nothing is sent.</summary>
        [Fact]
        public void TheLoginScreenRefusesBadAccountsAndMobiles()
        {
            ClickOnTheLoginScreen("newRegBtn");
            Type(LoginUi + "/NewReg/mima", "newpass1");
            foreach (var (account, message) in new[] { ("12345678", "账号不能为纯数字"), ("youke123", "账号名不能以youke开头") })
            {
                Type(LoginUi + "/NewReg/zhanghao", account);
                Click(LoginUi + "/NewReg/registBtn");
                Assert.True(EngineHost.RunUntil(() => Texts().Contains(message), 30), message);
            }
            Type(LoginUi + "/NewReg/zhanghao", "newbie1");
            Type(LoginUi + "/NewReg/Input_RealName", "林远山");
            Type(LoginUi + "/NewReg/Input_IdCard", "110101199003070000");
            Click(LoginUi + "/NewReg/registBtn");
            Assert.True(EngineHost.RunUntil(() => Texts().Contains("身份证号码错误:效验失败"), 30));

            Click(LoginUi + "/NewReg/closeBtn");
            Click(LoginPanel + "/Btn_FindAccount");
            Type(LoginUi + "/Panel_FindAccount/Input_Mobile", "1380000000");
            Click(LoginUi + "/Panel_FindAccount/Btn_OK");
            Assert.True(EngineHost.RunUntil(() => Texts().Contains("手机号长度必须是11位"), 30));
            Engine.Run(10);
            Assert.Null(m_Server.WaitForPacket(259, 0));
            Assert.Null(m_Server.WaitForPacket(264, 0));
        }

        const string LoginUi = "logincanvas(Clone)/LoginUi";
        const string Settings = "settingui(Clone)/Root";

        /// <summary>
        /// Steam (the steam switch): the login panel shows only Btn_Steam, which sends ThirdLogin 268 with the Steam
        /// stand-in's user and ticket; the hall opens. In Settings the Steam user sets a password: two that differ are
        /// refused by the panel itself, equal ones go out as the account's md5 (803) and 804 is shown.
        /// </summary>
        [Fact]
        public void ASteamUserLogsInWithTheTicketAndSetsAPassword()
        {
            // What the steam switch sets, before the launcher's Awake reads the command line.
            Launcher.ChannelConfig.CHANNEL_ID = "steam";
            try
            {
                StartServer("login.json");
                StartProgram();
                Assert.True(RunUntilActive(LoginPanel + "/Btn_Steam"));
                Assert.Null(GameObject.Find(LoginPanel + "/loginBtn"));
                Assert.Null(GameObject.Find(LoginPanel + "/Btn_Guest"));
                Click(LoginPanel + "/Btn_Steam");

                string login = BodyText(RunUntilSent(268));
                Assert.Contains("76500000000000001", login);
                Assert.Contains("0102030405060708", login);
                Assert.True(RunUntilActive(Hall));

                OpenSettingsTab("AccountSafe");
                Click(Settings + "/PlAccountSafe/SteamUser/Btn_Bind");
                Type(Settings + "/Panel_ResetPwd/Input_NewPwd", "steampw1");
                Type(Settings + "/Panel_ResetPwd/Input_NewPwd2", "steampw2");
                Click(Settings + "/Panel_ResetPwd/Btn_OK");
                Assert.True(EngineHost.RunUntil(() => Texts().Contains("两次输入的密码不一致"), 30));
                Assert.Null(m_Server.WaitForPacket(803, 0));

                Type(Settings + "/Panel_ResetPwd/Input_NewPwd2", "steampw1");
                Click(Settings + "/Panel_ResetPwd/Btn_OK");
                // md5 of "steam@76500000000000001_steampw1", the account of the login's answer
                Assert.Contains("a928971cbd0243afa75d4b90f466e9ca", BodyText(RunUntilSent(803)));
                Assert.True(EngineHost.RunUntil(() => Texts().Contains("密码已设置,可用账号和密码登录"), 30));
            }
            finally
            {
                Launcher.ChannelConfig.CHANNEL_ID = string.Empty;
            }
        }

        /// <summary>The server of login.json, the program started, and a click on the login panel's button.</summary>
        void ClickOnTheLoginScreen(string button)
        {
            StartServer("login.json");
            StartProgram();
            Assert.True(RunUntilActive(LoginPanel + "/" + button));
            Click(LoginPanel + "/" + button);
        }

        /// <summary>The hall's settings opened on the tab (Titles/…).</summary>
        static void OpenSettingsTab(string tab)
        {
            Click(Hall + "/Down/setting");
            Assert.True(RunUntilActive(Settings + "/Titles/" + tab));
            Click(Settings + "/Titles/" + tab);
        }

        static void Type(string path, string text)
        {
            Assert.True(HostPointer.Type(GameObject.Find(path), text), "no input field at " + path);
        }

        /// <summary>Clicks OK on the message box that shows the text.</summary>
        static void ConfirmBox(string text)
        {
            Text shown = null;
            Assert.True(EngineHost.RunUntil(() => (shown = Array.Find(GameObject.Find("AllTipsCanvas").GetComponentsInChildren<Text>(), t => t.text == text)) != null, 30));
            Assert.True(HostPointer.Click(shown.transform.parent.Find("Button_OK").gameObject));
        }
    }
}
