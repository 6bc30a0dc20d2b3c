using System;
using System.IO;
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

            WaitForShown("角色名含有敏感字");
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

        /// <summary>Register (NewReg): RegRequest 259 with the account and its password md5; RegResult 260 names it, so it is saved, and the saved account logs in (257) and stays saved.</summary>
        [Fact]
        public void ARegisteredAccountIsSavedAndLogsIn()
        {
            ClickOnTheLoginScreen("newRegBtn");
            Type(LoginUi + "/NewReg/zhanghao", "tester77");
            Type(LoginUi + "/NewReg/mima", "pass7788");
            Click(LoginUi + "/NewReg/registBtn");

            // md5 of "tester77_pass7788"
            AssertSent(259, "tester77", "d65ae720db5e240fcc9692f2c54d9a2d");
            AssertSent(257, "tester77", "d65ae720db5e240fcc9692f2c54d9a2d");
            Assert.True(RunUntilActive(Hall));
            Assert.Contains("\"ACC_NAME\":\"tester77\"", SavedAccount());
        }

        /// <summary>Guest (Btn_Guest): GuestRegRequest 261; the guest account of GuestRegResult 262 logs in (257) and the hall opens.</summary>
        [Fact]
        public void AGuestAccountIsMadeAndLogsIn()
        {
            ClickOnTheLoginScreen("Btn_Guest");

            Assert.NotNull(RunUntilSent(261));
            AssertSent(257, "youke10004", "c145c578f1ca5f1acf90cbca8c118b2a");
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
            Type(LoginUi + "/Panel_FindAccount/Input_Mobile", "13912345678");
            Click(LoginUi + "/Panel_FindAccount/Btn_OK");
            AssertSent(264, "13912345678");

            Assert.True(RunUntilActive(LoginUi + "/Panel_VerifySms/Btn_OK"));
            Type(LoginUi + "/Panel_VerifySms/Input_Sms", "654321");
            Click(LoginUi + "/Panel_VerifySms/Btn_OK");
            byte[] verify = RunUntilSent(266).Body;
            Assert.Equal(10001UL, BitConverter.ToUInt64(verify, 0));
            Assert.Contains("654321", Encoding.UTF8.GetString(verify));

            Assert.True(RunUntilActive(LoginUi + "/Panel_ResetPwd/Btn_OK"));
            Assert.Equal("player1", TextAt(LoginUi + "/Panel_ResetPwd/Text_UserName"));
            Type(LoginUi + "/Panel_ResetPwd/Input_NewPwd", "reset55");
            Click(LoginUi + "/Panel_ResetPwd/Btn_OK");
            // md5 of "player1_reset55"
            AssertSent(267, "standin-sms-verify", "474fe3a4dc241783e1e95bd7fcd6f14d");
            AssertSent(257, "474fe3a4dc241783e1e95bd7fcd6f14d");
            Assert.True(RunUntilActive(Hall));
            Assert.Contains("\"ACC_PWD\":\"474fe3a4dc241783e1e95bd7fcd6f14d\"", SavedAccount());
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
                WaitForShown(message);
            }
            Type(LoginUi + "/NewReg/zhanghao", "newbie1");
            Type(LoginUi + "/NewReg/Input_RealName", "林远山");
            Type(LoginUi + "/NewReg/Input_IdCard", "110101199003070000");
            Click(LoginUi + "/NewReg/registBtn");
            WaitForShown("身份证号码错误:效验失败");

            Click(LoginUi + "/NewReg/closeBtn");
            Click(LoginPanel + "/Btn_FindAccount");
            Type(LoginUi + "/Panel_FindAccount/Input_Mobile", "1380000000");
            Click(LoginUi + "/Panel_FindAccount/Btn_OK");
            WaitForShown("手机号长度必须是11位");
            Engine.Run(10);
            Assert.Null(m_Server.WaitForPacket(259, 0));
            Assert.Null(m_Server.WaitForPacket(264, 0));
        }

        const string LoginUi = "logincanvas(Clone)/LoginUi";
        const string Settings = "settingui(Clone)/Root";
        const string Profile = "personage(Clone)/Root";
        const string Dialog = "accountsafeinput(Clone)/Root";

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

                AssertSent(268, "76500000000000001", "0102030405060708");
                Assert.True(RunUntilActive(Hall));

                OpenSettingsTab("AccountSafe");
                Click(Settings + "/PlAccountSafe/SteamUser/Btn_Bind");
                Type(Settings + "/Panel_ResetPwd/Input_NewPwd", "steampw1");
                Type(Settings + "/Panel_ResetPwd/Input_NewPwd2", "steampw2");
                Click(Settings + "/Panel_ResetPwd/Btn_OK");
                WaitForShown("两次输入的密码不一致");
                Assert.Null(m_Server.WaitForPacket(803, 0));

                Type(Settings + "/Panel_ResetPwd/Input_NewPwd2", "steampw1");
                Click(Settings + "/Panel_ResetPwd/Btn_OK");
                // md5 of "steam@76500000000000001_steampw1", the account of the login's answer
                AssertSent(803, "a928971cbd0243afa75d4b90f466e9ca");
                WaitForShown("密码已设置,可用账号和密码登录");
            }
            finally
            {
                Launcher.ChannelConfig.CHANNEL_ID = string.Empty;
            }
        }

        /// <summary>Rename (Panel_Personage/Btn_Rename, free the first time): C2W_ChangeName 801 with the typed name; 802 carries it back and it is shown.</summary>
        [Fact]
        public void RenamingTheRoleShowsTheNewName()
        {
            EnterHall();
            OpenProfile();
            Click(Profile + "/Panel_Personage/Btn_Rename");
            Assert.Equal("0", TextAt(Profile + "/Panel_Personage/Rename_Tips/Tips2"));
            Type(Profile + "/Panel_Personage/Rename_Tips/InputField", "晨星");
            Click(Profile + "/Panel_Personage/Rename_Tips/Btn_Sure");

            AssertSent(801, "晨星");
            WaitForText(Profile + "/Panel_Personage/Name", "晨星");
            Assert.Contains("改名成功,你的新名字是晨星", Texts());
        }

        /// <summary>The second rename costs valueconfig's base plus one step (0 + 50 yuanbao), which the role lacks: the buy tip, no request.</summary>
        [Fact]
        public void ASecondRenameThatCostsMoreYuanbaoThanTheRoleHasIsRefused()
        {
            EnterHall();
            OpenProfile();
            Click(Profile + "/Panel_Personage/Btn_Rename");
            Type(Profile + "/Panel_Personage/Rename_Tips/InputField", "飞云");
            Click(Profile + "/Panel_Personage/Rename_Tips/Btn_Sure");
            WaitForText(Profile + "/Panel_Personage/Name", "飞云");

            Click(Profile + "/Panel_Personage/Btn_Rename");
            Assert.Equal("50", TextAt(Profile + "/Panel_Personage/Rename_Tips/Tips2"));
            Type(Profile + "/Panel_Personage/Rename_Tips/InputField", "流云");
            Click(Profile + "/Panel_Personage/Rename_Tips/Btn_Sure");
            WaitForShown("元宝不足,是否购买元宝?");
            Assert.Single(m_Server.ReceivedPackets().FindAll(p => p.Command == 801));
        }

        /// <summary>Avatar (playerIcon/headbg → ChangeHead): the heads of EItem_Init 1793, the worn one ticked; Button_gh wears the selected one (1807 → 1808), the first head and then the second.</summary>
        [Fact]
        public void ChangingTheAvatarWearsTheSelectedHead()
        {
            EnterHall();
            OpenProfile();
            Click(Profile + "/Panel_Personage/playerIcon/headbg");

            // The owned heads in reverse (101, 1), the first selected; head 1 is worn.
            Transform page = GameObject.Find(Profile + "/ChangeHead/ScrollPanel/GridContent").transform.GetChild(0);
            Assert.True(page.GetChild(0).Find("xz_kuang").gameObject.activeSelf);
            Assert.False(page.GetChild(0).Find("gou").gameObject.activeSelf);
            Assert.True(page.GetChild(1).Find("gou").gameObject.activeSelf);
            Click(Profile + "/ChangeHead/Button_gh");

            Assert.Equal((ushort)101, BitConverter.ToUInt16(RunUntilSent(1807).Body, 0));
            Assert.True(EngineHost.RunUntil(() => page.GetChild(0).Find("gou").gameObject.activeSelf, 30));
            Assert.False(page.GetChild(1).Find("gou").gameObject.activeSelf);
            Assert.Contains("头像已更换", Texts());

            Assert.True(HostPointer.Click(page.GetChild(1).Find("headbg").gameObject));
            Click(Profile + "/ChangeHead/Button_gh");
            Assert.True(EngineHost.RunUntil(() => page.GetChild(1).Find("gou").gameObject.activeSelf, 30));
            Assert.Equal((ushort)1, BitConverter.ToUInt16(RunUntilSent(1807).Body, 0));
            Assert.False(page.GetChild(0).Find("gou").gameObject.activeSelf);
        }

        /// <summary>Card backs (Toggle_cardback): cardbacks.xml's backs, only the owned one (2589 at login) with a use button; using it (2590 → 2591) marks it in use.</summary>
        [Fact]
        public void UsingAnOwnedCardBackMarksItInUse()
        {
            EnterHall();
            OpenProfile();
            Click(Profile + "/Toggle_Group/Toggle_cardback");

            Transform backs = null;
            Assert.True(EngineHost.RunUntil(() => (backs = GameObject.Find(Profile + "/Panel_cardBcak/ScrollPanel/content")?.transform) != null
                && backs.childCount == 2 && backs.GetChild(1).Find("cardback").childCount == 1, 60));
            Assert.Equal("默认卡背", backs.GetChild(0).Find("nameBg/name").GetComponent<Text>().text);
            Assert.True(backs.GetChild(0).Find("btnChange").gameObject.activeSelf);
            Assert.False(backs.GetChild(1).Find("btnChange").gameObject.activeSelf);
            Assert.True(HostPointer.Click(backs.GetChild(0).Find("btnChange").gameObject));

            Assert.Equal((ushort)1, BitConverter.ToUInt16(RunUntilSent(2590).Body, 0));
            WaitForShown("卡背已更换");
            backs = GameObject.Find(Profile + "/Panel_cardBcak/ScrollPanel/content").transform;
            Assert.True(EngineHost.RunUntil(() => backs.GetChild(0).Find("useImage") != null && backs.GetChild(0).Find("useImage").gameObject.activeSelf, 30));

            // The tab row is one group: a click on the personal tab turns the card backs' off and opens its panel.
            Click(Profile + "/Toggle_Group/Toggle_geren");
            Assert.True(RunUntilActive(Profile + "/Panel_Personage/Btn_Rename", 30));
            Assert.False(GameObject.Find(Profile + "/Toggle_Group/Toggle_cardback").GetComponent<Toggle>().isOn);
        }

        /// <summary>
        /// Achievements (Toggle_chengjiu → 3330 with the role's id): 3329's values against achievement.xml's stages;
        /// the point rewards (Bag_Btn) the role's 20 points reach are claimed (3331 → 3333), the others show progress.
        /// </summary>
        [Fact]
        public void AchievementsShowTheirStagesAndAReachedPointRewardIsClaimed()
        {
            EnterHall();
            OpenProfile();
            Click(Profile + "/Toggle_Group/Toggle_chengjiu");

            Assert.Equal(20001UL, BitConverter.ToUInt64(RunUntilSent(3330).Body, 0));
            Transform cells = GameObject.Find(Profile + "/Panel_Allchengjiu/ScrollPanel/content").transform;
            Assert.True(EngineHost.RunUntil(() => cells.childCount == 2, 30));
            // 5 login days: the first stage (3) reached, the next (7) in progress; one pack purchase of 3: done.
            Assert.Equal("5/7", cells.GetChild(0).Find("Progress").GetComponent<Text>().text);
            Assert.Equal("连续登录7天", cells.GetChild(0).Find("CellTitle").GetComponent<Text>().text);
            Assert.False(cells.GetChild(1).Find("Progress").gameObject.activeSelf);
            Assert.True(cells.GetChild(1).Find("Finish_Reward").gameObject.activeSelf);

            Click(Profile + "/Panel_Allchengjiu/Bag_Btn");
            Transform rewards = GameObject.Find(Profile + "/Panel_Allchengjiu/Panel_JubaoBag/ScrollPanel/content").transform;
            Assert.Equal("20/100", rewards.GetChild(1).Find("Progress").GetComponent<Text>().text);
            Assert.False(rewards.GetChild(1).Find("Get").gameObject.activeSelf);
            Assert.True(HostPointer.Click(rewards.GetChild(0).Find("Get").gameObject));

            Assert.Equal((ushort)1, BitConverter.ToUInt16(RunUntilSent(3331).Body, 0));
            Assert.True(rewards.GetChild(0).Find("Get_Reward").gameObject.activeSelf);
            Assert.False(rewards.GetChild(0).Find("Get").gameObject.activeSelf);
        }

        /// <summary>
        /// Account security, mobile: BindMobile 783 asks a code for the typed mobile, 784 binds it with the code and
        /// 783's answer shows it bound; unbinding asks a code for the bound mobile (785) and 786 with the code, 785's
        /// answer shows it unbound.
        /// </summary>
        [Fact]
        public void AMobileIsBoundAndUnboundWithSmsCodes()
        {
            EnterHall();
            OpenSettingsTab("AccountSafe");
            Assert.Equal("未绑定", TextAt(Settings + "/PlAccountSafe/Txt_BindMobileStatus"));
            OpenAccountDialog("Btn_BindMobile");
            Type(Dialog + "/Input_UserName", "13912345678");
            Click(Dialog + "/Btn_RequestVerifyCode");
            AssertSent(783, "13912345678");
            Type(Dialog + "/Input_Pwd", "123456");
            Click(Dialog + "/Btn_OK");

            AssertSent(784, "13912345678", "123456");
            WaitForText(Settings + "/PlAccountSafe/Txt_BindMobileStatus", "已绑定");
            Assert.Contains("已绑定手机13912345678", Texts());
            // Its reward is still to claim (flag 512): the button claims (788), then unbinds.
            Assert.Equal("领取", TextAt(Settings + "/PlAccountSafe/Btn_BindMobile/Text"));
            Click(Settings + "/PlAccountSafe/Btn_BindMobile");
            WaitForText(Settings + "/PlAccountSafe/Btn_BindMobile/Text", "解绑");

            OpenAccountDialog("Btn_BindMobile");
            Click(Dialog + "/Btn_RequestVerifyCode");
            AssertSent(785, "13912345678");
            Type(Dialog + "/Input_Pwd", "654321");
            Click(Dialog + "/Btn_OK");
            AssertSent(786, "654321");
            WaitForText(Settings + "/PlAccountSafe/Txt_BindMobileStatus", "未绑定");
        }

        /// <summary>
        /// Account security, rewards: the registered account's (787) and the real-name data's (791, flag 8192 of
        /// PlayerData) are claimed; the flags of UpdatePlayerFlag 780 turn each button into its claimed tip.
        /// </summary>
        [Fact]
        public void TheAccountAndRealNameRewardsAreClaimed()
        {
            EnterHall();
            OpenSettingsTab("AccountSafe");
            Assert.Equal("领取", TextAt(Settings + "/PlAccountSafe/Btn_GuestToReg/Text"));
            Assert.Equal("已绑定", TextAt(Settings + "/PlAccountSafe/Panel_RealName/Txt_BindStatus"));
            Assert.Equal("领取", TextAt(Settings + "/PlAccountSafe/Panel_RealName/Btn_Bind/Text"));
            Click(Settings + "/PlAccountSafe/Btn_GuestToReg");
            Assert.NotNull(RunUntilSent(787));
            Assert.True(EngineHost.RunUntil(() => GameObject.Find(Settings + "/PlAccountSafe/Btn_GuestToReg") == null, 30));
            Assert.NotNull(GameObject.Find(Settings + "/PlAccountSafe/Txt_GuestToRegRewardTip"));

            Click(Settings + "/PlAccountSafe/Panel_RealName/Btn_Bind");
            Assert.NotNull(RunUntilSent(791));
            Assert.True(RunUntilActive(Settings + "/PlAccountSafe/Panel_RealName/Txt_RewardTip", 30));
            Assert.Null(GameObject.Find(Settings + "/PlAccountSafe/Panel_RealName/Btn_Bind"));
        }

        /// <summary>A guest account (youke…) registers from Settings: GuestToReg 782 with the account and its md5; 782's answer saves it and shows it bound, also after the next start.</summary>
        [Fact]
        public void AGuestAccountBecomesARegisteredOne()
        {
            StartServer("guest.json");
            StartProgram();
            LogInAs("youke10004", "guest1234");
            Assert.True(RunUntilActive(Hall));
            OpenSettingsTab("AccountSafe");
            Assert.Equal("未绑定", TextAt(Settings + "/PlAccountSafe/Txt_GuestToRegStatus"));
            OpenAccountDialog("Btn_GuestToReg");
            Type(Dialog + "/Input_UserName", "roamer7");
            Type(Dialog + "/Input_Pwd", "newpass7");
            Click(Dialog + "/Btn_OK");

            // md5 of "roamer7_newpass7"
            AssertSent(782, "roamer7", "7f75d4be242d7a2deaf5e68359bec38d");
            WaitForText(Settings + "/PlAccountSafe/Txt_GuestToRegStatus", "已绑定");
            Assert.Contains("已升级为正式账号roamer7", Texts());
            Assert.Contains("\"ACC_NAME\":\"roamer7\"", SavedAccount());
            Assert.Contains("\"ACC_PWD\":\"7f75d4be242d7a2deaf5e68359bec38d\"", SavedAccount());

            // The next start logs in as roamer7, and the world keeps it: still bound.
            m_Server.DropClients();
            StartProgram();
            Assert.True(RunUntilActive(Hall));
            Assert.Contains("\"ACC_NAME\":\"roamer7\"", SavedAccount());
            OpenSettingsTab("AccountSafe");
            WaitForText(Settings + "/PlAccountSafe/Txt_GuestToRegStatus", "已绑定");
        }

        /// <summary>The server of login.json, the program started, and a click on the login panel's button.</summary>
        void ClickOnTheLoginScreen(string button)
        {
            StartServer("login.json");
            StartProgram();
            Assert.True(RunUntilActive(LoginPanel + "/" + button));
            Click(LoginPanel + "/" + button);
        }

        /// <summary>The account saved in the host folder (BundleDB/SaveData/Common), as the client writes it.</summary>
        string SavedAccount()
        {
            return File.ReadAllText(Path.Combine(m_Host.Folder, "BundleDB", "SaveData", "Common"));
        }

        /// <summary>The hall's settings opened on the tab (Titles/…).</summary>
        static void OpenSettingsTab(string tab)
        {
            Click(Hall + "/Down/setting");
            Assert.True(RunUntilActive(Settings + "/Titles/" + tab));
            Click(Settings + "/Titles/" + tab);
        }

        static void OpenProfile()
        {
            Click(Hall + "/playerInfo/Image");
            Assert.True(RunUntilActive(Profile + "/Panel_Personage/Btn_Rename"));
        }

        /// <summary>Runs frames until the client has sent the command; its body carries each of the texts.</summary>
        void AssertSent(int command, params string[] texts)
        {
            string body = BodyText(RunUntilSent(command));
            foreach (string text in texts)
                Assert.Contains(text, body);
        }

        /// <summary>Opens the account dialog (ui/accountsafeinput) by the security tab's button.</summary>
        static void OpenAccountDialog(string button)
        {
            Click(Settings + "/PlAccountSafe/" + button);
            Assert.True(RunUntilActive(Dialog + "/Btn_OK"));
        }

        static void WaitForText(string path, string text)
        {
            Assert.True(EngineHost.RunUntil(() => TextAt(path) == text, 60), path + " never showed " + text);
        }

        /// <summary>Runs frames until an active Text in the scene shows the text (a message box, a tip).</summary>
        static void WaitForShown(string text)
        {
            Assert.True(EngineHost.RunUntil(() => Texts().Contains(text), 30), text + " never shown");
        }

        static void Type(string path, string text)
        {
            Assert.True(HostPointer.Type(GameObject.Find(path), text), "no input field at " + path);
        }
    }
}
