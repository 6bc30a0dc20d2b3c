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
            Click(Hall + "/Down/setting");
            Assert.True(RunUntilActive(Settings + "/Titles/Jiaohu"));

            Click(Settings + "/Titles/Jiaohu");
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
            Click(Hall + "/Down/setting");
            Assert.True(RunUntilActive(Settings + "/Titles/Jichu"));
            Click(Settings + "/Titles/Jichu");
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
            Click(Hall + "/Down/setting");
            Assert.True(RunUntilActive(Settings + "/Titles/Jichu"));
            Click(Settings + "/Titles/Jichu");
            Click(Settings + "/PlJichu/Quitgame");
            ConfirmBox("是否要退出游戏?");

            Assert.NotNull(RunUntilSent(22));
            // A second later (SettingUI.QuitNextSecond): Application.Quit.
            Assert.True(EngineHost.RunUntil(() => Engine.QuitRequested, 100));
        }

        const string Settings = "settingui(Clone)/Root";

        /// <summary>Clicks OK on the message box that shows the text.</summary>
        static void ConfirmBox(string text)
        {
            Text shown = null;
            Assert.True(EngineHost.RunUntil(() => (shown = Array.Find(GameObject.Find("AllTipsCanvas").GetComponentsInChildren<Text>(), t => t.text == text)) != null, 30));
            Assert.True(HostPointer.Click(shown.transform.parent.Find("Button_OK").gameObject));
        }
    }
}
