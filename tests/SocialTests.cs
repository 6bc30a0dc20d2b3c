using System;
using System.IO;
using System.Linq;
using System.Text;
using GameServer;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The hall's social side against the world of login.json: rankings and the player detail, friends, chat, master and
    /// apprentice, quests, help, system notices and the "@" console typed into the chat.
    /// </summary>
    public class SocialTests : GameTests
    {
        const string Social = "MainCanvas/socialpanel(Clone)";
        const string Friends = Social + "/FriendMain";
        const string ChatInput = Social + "/Chat/BigView/InputTable";
        const string ChatLines = Social + "/Chat/BigView/AllContents/Viewport/Content";
        const string Person = Social + "/PersonView";
        const string Teacher = "teacherui(Clone)/Root";
        const string TeacherSelf = Teacher + "/Panels/Myself/Teacher";
        const string Quests = "quest(Clone)/Root/Panel_Daily";

        [Fact]
        public void ARankingRowOpensThePlayerDetail()
        {
            EnterHall();
            Click(Hall + "/Down/rankBtn");

            // The season list (772) names the season whose first page is asked for: ladder, 202405, from row 0.
            byte[] page = RunUntilSent(773).Body;
            Assert.Equal(0, BitConverter.ToUInt16(page, 0));
            Assert.Equal(202405u, BitConverter.ToUInt32(page, 2));
            Assert.Equal(0, BitConverter.ToUInt16(page, 6));
            string rows = "ranklist(Clone)/Root/Panel_RankList";
            Assert.True(RunUntilActive(rows + "/CellInfo(Clone)/Text_Name"));
            Assert.Equal("Rival", TextAt(rows + "/CellInfo(Clone)/Text_Name"));
            Assert.Equal("我的排名:第12名", TextAt("ranklist(Clone)/Root/Text_SelfRankNo"));

            // The second row, Mentor's: the detail is his own.
            Assert.True(HostPointer.Click(GameObject.Find(rows).transform.GetChild(1).Find("Button_Bg").gameObject));
            byte[] request = RunUntilSent(2310).Body;
            Assert.Equal(1, BitConverter.ToUInt16(request, 0));
            Assert.Equal(30002ul, BitConverter.ToUInt64(request, 2));
            Assert.True(RunUntilActive(Detail + "/Text_Name"));
            Assert.Equal("Mentor", TextAt(Detail + "/Text_Name"));
            Assert.Equal("40", TextAt(Detail + "/Text_Lvl"));
        }

        /// <summary>The second tab shows the real-time ranking the world sent with the first page, under its own heading.</summary>
        [Fact]
        public void ARankingTabShowsItsOwnList()
        {
            EnterHall();
            Click(Hall + "/Down/rankBtn");
            Assert.True(RunUntilActive("ranklist(Clone)/Root/Panel_RankList/CellInfo(Clone)"));

            Click("ranklist(Clone)/Root/Panel_Tabs/Toggle2");
            EngineHost.RunUntil(() => TextAt("ranklist(Clone)/Root/Panel_RankList/CellInfo(Clone)/Text_Name") == "Mentor", 30);
            Assert.Equal("Mentor", TextAt("ranklist(Clone)/Root/Panel_RankList/CellInfo(Clone)/Text_Name"));
            Assert.Equal("十胜次数", TextAt("ranklist(Clone)/Root/Head_Data1/Text"));
            Assert.Equal("我的排名:未上榜", TextAt("ranklist(Clone)/Root/Text_SelfRankNo"));
        }

        [Fact]
        public void AFriendRequestIsAcceptedAndTheFriendRemoved()
        {
            OpenRivalsRequest();
            Click(Detail + "/FriendBtns/addFriend/Btn_Yes");

            byte[] answer = RunUntilSent(2321).Body;
            Assert.Equal(1, BitConverter.ToUInt16(answer, 0));
            Assert.Equal("Rival", Encoding.UTF8.GetString(answer, 6, 5));
            Assert.Equal(30001ul, BitConverter.ToUInt64(answer, 11));
            Click(Friends + "/Navigation_bar/Friendbtn");
            Assert.True(RunUntilActive(Friends + "/Fm_obj/ScView/content/30001"));
            Assert.Equal("好友: 2/3", TextAt(Friends + "/Fm_obj/title"));

            // Removing asks first; the world's answer (2319) takes Rival off the list.
            Click(Friends + "/Fm_obj/ScView/content/30001/lookbtn");
            Assert.True(RunUntilActive(Detail + "/FriendBtns/Btn_Del"));
            Click(Detail + "/FriendBtns/Btn_Del");
            Assert.Null(m_Server.ReceivedPackets().Find(p => p.Command == 2322));
            Assert.True(RunUntilActive("AllTipsCanvas/root/OpTip/Button_OK"));
            Assert.Equal("确定要删除好友[Rival]吗", TextAt("AllTipsCanvas/root/OpTip/text"));
            Click("AllTipsCanvas/root/OpTip/Button_OK");
            Assert.Equal(30001ul, BitConverter.ToUInt64(RunUntilSent(2322).Body, 0));
            Assert.True(EngineHost.RunUntil(() => GameObject.Find(Friends + "/Fm_obj/ScView/content/30001") == null, 100));
            Assert.Equal("好友: 1/2", TextAt(Friends + "/Fm_obj/title"));
        }

        [Fact]
        public void ASearchedPlayerIsAddedAsAFriend()
        {
            EnterHall();
            OpenFriends();
            // A name the world does not know: no answer, no detail.
            HostPointer.Type(GameObject.Find(Friends + "/Input_search"), "Nobody");
            Assert.Contains("Nobody", BodyText(RunUntilSent(2325)));
            Assert.False(RunUntilActive(Detail, 30));
            HostPointer.Type(GameObject.Find(Friends + "/Input_search"), "Mentor");

            Assert.True(RunUntilActive(Detail + "/FriendBtns/Btn_Add"));
            Assert.Contains("Mentor", BodyText(RunUntilSent(2325)));
            Assert.Equal("Mentor", TextAt(Detail + "/Text_Name"));
            Click(Detail + "/FriendBtns/Btn_Add");
            Assert.Equal(30002ul, BitConverter.ToUInt64(RunUntilSent(2326).Body, 0));
            Assert.True(RunUntilActive("AllTipsCanvas/root/__MessageBoxNormalTip__"));
            Assert.Equal("[Mentor]已成为你的好友", TextAt("AllTipsCanvas/root/__MessageBoxNormalTip__/text"));
            Click(Friends + "/Navigation_bar/Friendbtn");
            Assert.True(RunUntilActive(Friends + "/Fm_obj/ScView/content/30002"));
            Assert.Null(GameObject.Find(Friends + "/Fm_obj/ScView/content/30006"));
        }

        /// <summary>Rival's request refused (2321 with 0): it leaves the recent list and nobody is added.</summary>
        [Fact]
        public void ARefusedFriendRequestAddsNoFriend()
        {
            string request = OpenRivalsRequest();
            Click(Detail + "/FriendBtns/addFriend/Btn_No");

            byte[] answer = RunUntilSent(2321).Body;
            Assert.Equal(0, BitConverter.ToUInt16(answer, 0));
            Assert.Equal(30001ul, BitConverter.ToUInt64(answer, 11));
            Assert.False(RunUntilActive("AllTipsCanvas/root/__MessageBoxNormalTip__", 60));
            Assert.Null(GameObject.Find(request));
            Click(Friends + "/Navigation_bar/Friendbtn");
            Assert.True(RunUntilActive(Friends + "/Fm_obj/ScView/content/30004"));
            Assert.Null(GameObject.Find(Friends + "/Fm_obj/ScView/content/30001"));
            Assert.Equal("好友: 1/2", TextAt(Friends + "/Fm_obj/title"));
        }

        /// <summary>
        /// A friend entering the game (2315) is shown online and, with the remind state, announced; one leaving (2316)
        /// drops to offline.
        /// </summary>
        [Fact]
        public void FriendsComingAndGoingChangeTheList()
        {
            EnterHall();
            OpenFriends();
            Click(Friends + "/Navigation_bar/Friendbtn");
            Assert.True(RunUntilActive(Friends + "/Fm_obj/ScView/content/30004"));
            Assert.Equal("好友: 1/2", TextAt(Friends + "/Fm_obj/title"));

            m_Server.Send(2315, 30004ul, (ushort)24, 1700000000u, (ushort)1,
                "Sage", (ushort)1, 5u, (ushort)30, (ushort)1, (ushort)7, (ushort)0, (ushort)8, 0ul, 0u, 1700000000u, 12u, "");
            Assert.True(EngineHost.RunUntil(() => TextAt(Friends + "/Fm_obj/title") == "好友: 2/2", 100));
            Assert.Equal("在线", TextAt(Friends + "/Fm_obj/ScView/content/30004/state"));
            Assert.True(EngineHost.RunUntil(() => Texts().Contains("Sage\n上线了"), 30));

            m_Server.Send(2316, 30003ul);
            Assert.True(EngineHost.RunUntil(() => TextAt(Friends + "/Fm_obj/title") == "好友: 1/2", 100));
        }

        [Fact]
        public void APrivateLineToAFriendGetsTheAnswer()
        {
            EnterHall();
            OpenFriends();
            Click(Friends + "/Navigation_bar/Friendbtn");
            // The friend's cell opens the person view (its layout is added while the view is inactive).
            Assert.True(RunUntilActive(Friends + "/Fm_obj/ScView/content/30003/touch"));
            Click(Friends + "/Fm_obj/ScView/content/30003/touch");
            Assert.True(RunUntilActive(Person + "/InputTable/InputField"));
            Assert.Equal("Ally", TextAt(Person + "/NameLable"));
            HostPointer.Type(GameObject.Find(Person + "/InputTable/InputField"), "see you at eight");
            Click(Person + "/InputTable/SendBtn");

            byte[] line = RunUntilSent(2307).Body;
            Assert.Equal(8u, BitConverter.ToUInt32(line, 0));
            Assert.Equal(0, BitConverter.ToUInt16(line, 4));
            Assert.Equal(30003ul, BitConverter.ToUInt64(line, 6));
            Assert.Contains("see you at eight", Encoding.UTF8.GetString(line));
            Assert.True(EngineHost.RunUntil(() => TextsUnder(Person + "/AllContents/Viewport/Content").Contains("AllyGot it, see you there!"), 100));

            // A '/' that starts no face code is shown as it is.
            m_Server.Send(2308, 8u, 30003ul, "Ally", 4u, (ushort)0, 20001ul, "Tester", 1700000200u, (ushort)0, "8/9 or 9/", 0f, 0u);
            Assert.True(EngineHost.RunUntil(() => TextsUnder(Person + "/AllContents/Viewport/Content").Contains("Ally8/9 or 9/"), 100));
        }

        /// <summary>World chat needs level 10: the level-1 player gets the tip and nothing goes out.</summary>
        [Fact]
        public void WorldChatBelowLevelTenIsRefused()
        {
            EnterHall();
            OpenChat();
            TypeInChat("hello world");
            AssertRefusedByLevel();
        }

        [Fact]
        public void ASharedDeckInChatOpensItsView()
        {
            EnterHall();
            OpenChat();
            // The world's lines after login: Rival's ladder call and his shared deck, whose name is the link.
            Assert.Contains("RivalAnyone up for a ladder match?", TextsUnder(ChatLines));
            GameObject link = GameObject.Find(ChatLines).GetComponentsInChildren<Text>().First(t => t.text.StartsWith("分享卡组【")).gameObject;
            Click(PathOf(link));

            Assert.Equal(30001ul, BitConverter.ToUInt64(RunUntilSent(2368).Body, 0));
            Assert.True(RunUntilActive(Social + "/Root/zz"));
            Assert.Equal("Rival", TextAt(Social + "/Root/zz"));
            Assert.Equal("Rival's Rush", TextAt(Social + "/Root/Button_Hero/Text"));
            Assert.Equal("总卡数：9", TextAt(Social + "/Root/numbs/zk"));
        }

        [Fact]
        public void ADeckIsSharedFromTheChat()
        {
            EnterHall();
            GiveDeck();
            OpenChat();
            Click(ChatInput + "/DeckBtn");
            Assert.True(RunUntilActive(Social + "/Root/deckSelect/Btn_Send"));
            Assert.Equal("Gold Rush", TextAt(Social + "/Root/deckSelect/Panel_0/0/Panel/Text"));
            Click(Social + "/Root/deckSelect/Btn_Send");

            // World channel, subtype 2 (a deck), no receiver, then the deck: name, hero, cards.
            byte[] share = RunUntilSent(2307).Body;
            Assert.Equal(2u, BitConverter.ToUInt32(share, 0));
            Assert.Equal(2, BitConverter.ToUInt16(share, 4));
            Assert.Equal(0ul, BitConverter.ToUInt64(share, 6));
            Assert.Equal("Gold Rush", Encoding.UTF8.GetString(share, 18, 9));
            Assert.Equal(1, BitConverter.ToUInt16(share, 27));
            Assert.Equal(4, BitConverter.ToUInt16(share, 29));
            Assert.Null(GameObject.Find(Social + "/Root/deckSelect"));
        }

        [Fact]
        public void ATeacherTakesThePlayerAndThePlayerLeaves()
        {
            EnterHall();
            ClockAtLeast(10);
            Click(Hall + "/Down/Btn_Teacher");
            // No teacher yet (TeacherData 2335): the screen asks for recommended teachers.
            Assert.Equal(new byte[] { 0, 0 }, RunUntilSent(2328).Body);
            ChooseRecommended("CellTeacher(Clone)", "Mentor", "Ladder lessons every evening.", 2329, 30002ul);

            string student = Teacher + "/Panels/Myself/Student";
            Assert.True(RunUntilActive(student + "/master/CellTeacher(Clone)/Text_Name"));
            Assert.Equal("Mentor", TextAt(student + "/master/CellTeacher(Clone)/Text_Name"));
            Assert.Equal("(3/100)", TextAt(student + "/status/ct1"));
            Click(student + "/today/get");
            Assert.Equal(0u, BitConverter.ToUInt32(RunUntilSent(794).Body, 0));
            Assert.True(RunUntilActive(student + "/today/hasget"));

            Click(student + "/Leave");
            RunUntilSent(2353);
            Assert.True(EngineHost.RunUntil(() => Texts().Any(t => t.StartsWith("确定脱离师门吗？手续费：无")), 100));
            ClickDialog("Button_OK");
            RunUntilSent(2343);
            Assert.True(EngineHost.RunUntil(() => Texts().Contains("你已经成功脱离师门"), 100));
            Assert.True(RunUntilActive(Teacher + "/Panel_Tabs/RecommendTeacher"));
        }

        /// <summary>A student at the graduation level with 100 wins (graduate.json) graduates and becomes a teacher.</summary>
        [Fact]
        public void AStudentGraduatesAndBecomesATeacher()
        {
            EnterHallAs("graduate.json", "player7", "secret7");
            Click(Hall + "/Down/Btn_Teacher");
            Assert.True(RunUntilActive(Teacher + "/Panels/Myself/GraduateTip"));
            Assert.Equal("(100/100)", TextAt(Teacher + "/Panels/Myself/Student/status/ct1"));
            Click(Teacher + "/Panels/Myself/GraduateTip");

            Assert.Empty(RunUntilSent(2340).Body);
            Assert.True(RunUntilActive(Teacher + "/Panels/Myself/Teacher/status/ct1"));
            Assert.Equal("0/10", TextAt(Teacher + "/Panels/Myself/Teacher/status/ct1"));
            Assert.NotNull(GameObject.Find(Teacher + "/Panel_Tabs/RecommendStudent"));
            Assert.Null(GameObject.Find(Teacher + "/Panels/Myself/Student"));
        }

        [Fact]
        public void ATeacherTakesARecommendedStudent()
        {
            EnterHallAs("teacher.json", "player6", "secret6");
            ClockAtLeast(10);
            Click(Hall + "/Down/Btn_Teacher");
            Assert.True(RunUntilActive(TeacherSelf + "/status/ct1"));
            Assert.Equal("1/10", TextAt(TeacherSelf + "/status/ct1"));
            Assert.Equal("3", TextAt(TeacherSelf + "/status/ct2"));

            Click(Teacher + "/Panel_Tabs/RecommendStudent");
            Assert.Equal(new byte[] { 0, 0 }, RunUntilSent(2359).Body);
            ChooseRecommended("CellStudent(Clone)", "Novice", "8场", 2354, 30015ul);

            // Novice agrees (2355): off the list, and the student count grows.
            Assert.True(EngineHost.RunUntil(() => GameObject.Find(Teacher + "/Panels/RecommendList/Players/Viewport/CellStudent(Clone)") == null, 100));
            Click(Teacher + "/Btn_Close");
            Click(Hall + "/Down/Btn_Teacher");
            Assert.True(EngineHost.RunUntil(() => GameObject.Find(TeacherSelf + "/status/ct1") != null && TextAt(TeacherSelf + "/status/ct1") == "2/10", 100));
        }

        /// <summary>
        /// A student's request (2329 after login) waits in the friends' recent list; the teacher's yes answers it with
        /// ApprenticeResponse 2330 and the request leaves the list, the world's AddStudent (2339) makes Seeker a student.
        /// </summary>
        [Fact]
        public void ATeacherAcceptsAStudentsRequest()
        {
            EnterHallAs("teacher.json", "player6", "secret6");
            OpenFriends();
            Click(Friends + "/Navigation_bar/Tembtn");
            string request = Friends + "/Tm_obj/ScView/content/30014";
            Assert.True(RunUntilActive(request + "/touch"));
            Assert.Equal("请求收徒", TextAt(request + "/state"));
            Click(request + "/touch");
            Assert.True(RunUntilActive(Detail + "/TeachBtns/Request/Btn_Yes"));
            Assert.Equal("请求拜你为师", TextAt(Detail + "/TeachBtns/Request/Title"));
            Click(Detail + "/TeachBtns/Request/Btn_Yes");

            byte[] answer = RunUntilSent(2330).Body;
            Assert.Equal(30014ul, BitConverter.ToUInt64(answer, 0));
            Assert.Equal(1, BitConverter.ToUInt16(answer, 8));
            Assert.Null(m_Server.ReceivedPackets().Find(p => p.Command == 2355));
            Assert.True(EngineHost.RunUntil(() => GameObject.Find(request) == null, 100));
            Click(Friends + "/Navigation_bar/Teacherbtn");
            Assert.True(RunUntilActive(Friends + "/Teacher_obj/ScView/content/30014/teacher/student_img2"));
        }

        /// <summary>The teacher kicks his only student (fee 2000); without a student, the day's teaching reward is refused.</summary>
        [Fact]
        public void AKickedStudentLeavesTheTeacherWithoutTheDaysReward()
        {
            EnterHallAs("teacher.json", "player6", "secret6");
            OpenFriends();
            Click(Friends + "/Navigation_bar/Teacherbtn");
            string student = Friends + "/Teacher_obj/ScView/content/30010";
            Assert.True(RunUntilActive(student + "/lookbtn"));
            Click(student + "/lookbtn");
            Assert.True(RunUntilActive(Detail + "/TeachBtns/Options/Kick"));
            Assert.Equal("(12/100)", TextAt(Detail + "/TeachBtns/Options/Kick/wincount"));
            Click(Detail + "/TeachBtns/Options/Kick");

            byte[] select = RunUntilSent(2358).Body;
            Assert.Equal(30010ul, BitConverter.ToUInt64(select, 0));
            Assert.Equal("Pupil", Encoding.UTF8.GetString(select, 12, 5));
            Assert.True(EngineHost.RunUntil(() => Texts().Contains("确定将[Pupil]逐出师门吗？手续费：需要支付2000仙币"), 100));
            ClickDialog("Button_OK");
            Assert.Equal(30010ul, BitConverter.ToUInt64(RunUntilSent(2346).Body, 0));
            Assert.True(EngineHost.RunUntil(() => GameObject.Find(student) == null, 100));

            Click(Hall + "/Down/Btn_Teacher");
            Assert.True(RunUntilActive(TeacherSelf + "/today/get"));
            Assert.Equal("0/10", TextAt(TeacherSelf + "/status/ct1"));
            Click(TeacherSelf + "/today/get");
            Assert.True(EngineHost.RunUntil(() => Texts().Contains("收徒后才能领取教学奖励"), 30));
            Assert.Null(m_Server.ReceivedPackets().Find(p => p.Command == 794));
        }

        [Fact]
        public void TheTeacherEditsHisDeclaration()
        {
            EnterHallAs("teacher.json", "player6", "secret6");
            Click(Hall + "/Down/Btn_Teacher");
            string notice = TeacherSelf + "/Notice/InputField";
            Assert.True(RunUntilActive(notice));
            Assert.Equal("Ladder lessons on weekends.", GameObject.Find(notice).GetComponent<InputField>().text);
            Click(TeacherSelf + "/Notice/Edit");
            HostPointer.Type(GameObject.Find(notice), "Puzzles on Sundays.");

            // Both lines go out together: the declaration, then the online time.
            byte[] declare = RunUntilSent(2352).Body;
            Assert.Equal("Puzzles on Sundays.", Encoding.UTF8.GetString(declare, 4, 19));
            Assert.Equal("Weekends 10:00-12:00", Encoding.UTF8.GetString(declare, 27, 20));
        }

        /// <summary>
        /// Three graduated students and two packs given (795 after login) leave a pack and the keepsake to take; the world
        /// answers a claim as all taken (780, 795).
        /// </summary>
        [Fact]
        public void TheTeacherTakesTheAwardPack()
        {
            EnterHallAs("teacher.json", "player6", "secret6");
            Click(Hall + "/Down/Btn_Teacher");
            Assert.True(RunUntilActive(TeacherSelf + "/award/point"));
            Click(TeacherSelf + "/award");
            string award = TeacherSelf + "/PanelAward";
            Assert.True(RunUntilActive(award + "/Reward/CanGet"));
            Assert.Equal("X1", TextAt(award + "/count"));
            Assert.Equal("(3/3)", TextAt(award + "/awdprogress"));
            Assert.Equal("(0/3)", TextAt(award + "/jinianprogress"));
            Click(award + "/lingqu");

            Assert.Equal(2u, BitConverter.ToUInt32(RunUntilSent(794).Body, 0));
            Assert.True(EngineHost.RunUntil(() => TextAt(award + "/count") == "X0", 100));
            Assert.Equal("(1/3)", TextAt(award + "/jinianprogress"));
            Assert.Null(GameObject.Find(award + "/Reward/CanGet"));
            Assert.NotNull(GameObject.Find(TeacherSelf + "/today/hasget"));
        }

        [Fact]
        public void HelpShowsTheTopicsOfHelpJson()
        {
            EnterHall();
            Click(Hall + "/Down/Btn_Teacher");
            Assert.True(RunUntilActive(Teacher + "/Help"));
            Click(Teacher + "/Help");

            // Opened from the teacher screen: its topic (Id 6) is chosen, with its first page.
            Assert.True(RunUntilActive("help(Clone)/Root/Content_View/content/1/Label"));
            Assert.True(GameObject.Find("help(Clone)/Root/NavigationLeft/6").GetComponent<Toggle>().isOn);
            Assert.Equal("如何拜师", TextAt("help(Clone)/Root/Content_View/content/1/Label"));
            Assert.Equal("拜师", TextAt("help(Clone)/Root/NavigationTop/0/Background/Text"));

            Click("help(Clone)/Root/NavigationLeft/0");
            Assert.Equal("回合流程", TextAt("help(Clone)/Root/Content_View/content/1/Label"));
            Assert.Equal("每回合先抽一张牌，再出牌，最后攻击。", TextAt("help(Clone)/Root/Content_View/content/1/Content"));
            Assert.NotNull(GameObject.Find("help(Clone)/Root/NavigationTop/1"));
        }

        [Fact]
        public void ADoneQuestIsClaimed()
        {
            EnterHall();
            Click(Hall + "/Down/task");
            string cells = Quests + "/Scroll View/Viewport/Content";
            Assert.True(RunUntilActive(cells + "/102/Btn_Get"));
            Assert.Equal("1/3", TextAt(cells + "/101/Text_Progress"));
            Assert.Equal("40", TextAt(Quests + "/DayObj/CurDayValue"));
            Click(cells + "/102/Btn_Get");

            Assert.Equal(102, BitConverter.ToUInt16(RunUntilSent(3076).Body, 0));
            Assert.True(RunUntilActive("questaward(Clone)/Root/Center/Conent"));
            Assert.Equal("进行1场对决", TextAt("questaward(Clone)/Root/Center/Conent"));
            Assert.Equal("50", TextAt("questaward(Clone)/Root/Center/Money"));
            Assert.Null(GameObject.Find(cells + "/102"));
            Assert.True(EngineHost.RunUntil(() => TextAt(cells + "/101/Text_Progress") == "2/3", 100));

            // 40 points reach the first activity reward (30).
            Click(Quests + "/DayObj/RewardObj1/BtnGet");
            byte[] reward = RunUntilSent(3083).Body;
            Assert.Equal(0, BitConverter.ToUInt16(reward, 0));
            Assert.Equal(30u, BitConverter.ToUInt32(reward, 2));
        }

        /// <summary>A quest the world adds shows (one unknown to quest.xml is turned away), a removed one goes.</summary>
        [Fact]
        public void QuestsTheWorldAddsAndRemovesChangeTheList()
        {
            EnterHall();
            Click(Hall + "/Down/task");
            string cells = Quests + "/Scroll View/Viewport/Content";
            Assert.True(RunUntilActive(cells + "/103"));

            m_Server.Send(3077, (ushort)999, (ushort)0);
            m_Server.Send(3077, (ushort)104, (ushort)1);
            Assert.True(RunUntilActive(cells + "/104/Text_Name"));
            Assert.Equal("旁观者清", TextAt(cells + "/104/Text_Name"));
            Assert.Equal("1/2", TextAt(cells + "/104/Text_Progress"));
            Assert.Null(GameObject.Find(cells + "/999"));

            m_Server.Send(3078, (ushort)103);
            Assert.True(EngineHost.RunUntil(() => GameObject.Find(cells + "/103") == null, 100));
            Assert.Equal(3, GameObject.Find(cells).transform.childCount);
        }

        [Fact]
        public void ASystemNoticeScrollsAndGoesIntoChat()
        {
            EnterHall();

            Assert.True(EngineHost.RunUntil(() => TextsUnder("AllTipsCanvas/SystemNotice").Contains("欢迎Tester来到五行之境！"), 100));
            OpenChat();
            Assert.Contains("系统小秘书欢迎Tester来到五行之境！", TextsUnder(ChatLines));

            // A plain tip (ENoticeType.Notice_Tips) scrolls and stays out of the chat.
            m_Server.Send(2365, "SysNoticeWelcome", (ushort)1, "Visitor", (ushort)5, (ushort)1, (ushort)1);
            Assert.True(EngineHost.RunUntil(() => TextsUnder("AllTipsCanvas/SystemNotice").Contains("欢迎Visitor"), 1000));
            Assert.DoesNotContain("Visitor", TextsUnder(ChatLines));
        }

        [Fact]
        public void TheAtConsoleRunsThePlayerCommands()
        {
            EnterHall();
            OpenChat();
            float volume = AudioListener.volume;

            TypeInChat("@mute");
            Assert.Equal(volume == 0 ? 1 : 0, AudioListener.volume);
            TypeInChat("@forceenglish 1");
            Assert.Equal(1, PlayerPrefs.GetInt("ForceEnglish"));
            TypeInChat("@shownode " + Social + "/friendsBtn 0");
            Assert.Null(GameObject.Find(Social + "/friendsBtn"));

            // An editor-only command falls through to world chat, which the level refuses.
            TypeInChat("@wel");
            AssertRefusedByLevel();

            // Last, as the world's answer takes the player from the hall to the match watched.
            TypeInChat("@watch 123");
            byte[] watch = RunUntilSent(2063).Body;
            Assert.Equal(123ul, BitConverter.ToUInt64(watch, 4));
        }

        /// <summary>"@replay ID PAGE" asks for the replay (2078), whose answer takes the player to it.</summary>
        [Fact]
        public void TheAtConsoleAsksForAReplay()
        {
            EnterHall();
            OpenChat();
            TypeInChat("@replay 456 1");
            byte[] replay = RunUntilSent(2078).Body;
            Assert.Equal(456ul, BitConverter.ToUInt64(replay, 0));
            Assert.Equal(1, BitConverter.ToUInt16(replay, 8));
        }

        [Fact]
        public void ADeckIsExportedAndImportedIntoAnotherSlot()
        {
            EnterHall();
            GiveDeck();
            OpenChat();

            // The file goes where the code puts it: the host's BundleDB, its folders joined with "\".
            TypeInChat("@exportdeck 1");
            string file = m_Host.Folder + "/Game_Data/../BundleDB/ExportDecks" + "\\" + "20001" + "\\" + "1.deck";
            Assert.True(EngineHost.RunUntil(() => File.Exists(file), 30));
            Assert.StartsWith("Gold Rush\n1 金锋将军\n", File.ReadAllText(file));

            TypeInChat("@importdeck 2 " + file);
            byte[] save = RunUntilSent(2562).Body;
            // Deck index and modify count, then the name, hero and main-card count, as DeckUI.SendSaveDeck writes them.
            Assert.Equal(1, BitConverter.ToUInt16(save, 0));
            Assert.Equal("Gold Rush", Encoding.UTF8.GetString(save, 8, 9));
            Assert.Equal(1, BitConverter.ToUInt16(save, 17));
            Assert.Equal(4, BitConverter.ToUInt16(save, 19));
            // The world's answer is read back as the deck: the tip, and the chat's deck list shows it in slot 2.
            Assert.True(EngineHost.RunUntil(() => Texts().Contains("牌组已保存"), 60));
            Click(ChatInput + "/DeckBtn");
            Assert.True(RunUntilActive(Social + "/Root/deckSelect/Btn_Send"));
            Assert.Equal("Gold Rush", TextAt(Social + "/Root/deckSelect/Panel_0/1/Panel/Text"));
        }

        /// <summary>The hall, the friends screen and Rival's request (2313 after login, on the recent tab) opened in his detail; the request's cell.</summary>
        string OpenRivalsRequest()
        {
            EnterHall();
            OpenFriends();
            string request = Friends + "/Tm_obj/ScView/content/30001";
            Assert.True(RunUntilActive(request + "/touch"));
            Assert.Equal("请求加你为好友", TextAt(request + "/state"));
            Click(request + "/touch");
            Assert.True(RunUntilActive(Detail + "/FriendBtns/addFriend/Btn_No"));
            return request;
        }

        void OpenFriends()
        {
            Assert.True(RunUntilActive(Social + "/friendsBtn"));
            Click(Social + "/friendsBtn");
            Assert.True(RunUntilActive(Friends + "/Navigation_bar/Friendbtn"));
        }

        void OpenChat()
        {
            ClockAtLeast(5);
            Assert.True(RunUntilActive(Social + "/chatBtn"));
            Click(Social + "/chatBtn");
            Assert.True(RunUntilActive(ChatInput + "/SendBtn"));
        }

        /// <summary>
        /// Runs frames without waiting them out until the game's clock reads the given seconds. A player meets the hall
        /// after the login screen's many seconds, the tests within five, and the chat's send pause (5 s) and the teacher
        /// list's request pause (10 s) count from the game's start. The connection's timeout (30 s) is far.
        /// </summary>
        /// <summary>Picks the recommended player's cell (name and words shown), confirms, and checks the request sent for that player's id.</summary>
        void ChooseRecommended(string cellName, string name, string desc, int request, ulong id)
        {
            string cell = Teacher + "/Panels/RecommendList/Players/Viewport/" + cellName;
            Assert.True(RunUntilActive(cell + "/Button"));
            Assert.Equal(name, TextAt(cell + "/Text_Name"));
            Assert.Equal(desc, TextAt(cell + "/Text_Desc"));
            Click(cell + "/Button");
            ClickDialog("Button_OK");
            Assert.Equal(id, BitConverter.ToUInt64(RunUntilSent(request).Body, 0));
        }

        static void ClockAtLeast(float seconds)
        {
            Engine.RealTime = false;
            EngineHost.RunUntil(() => Time.time >= seconds, 1000);
            Engine.RealTime = true;
        }

        /// <summary>Types a line into the chat's input and sends it.</summary>
        static void TypeInChat(string line)
        {
            HostPointer.Type(GameObject.Find(ChatInput + "/InputField"), line);
            Click(ChatInput + "/SendBtn");
            Engine.Step();
        }

        void AssertRefusedByLevel()
        {
            Assert.True(EngineHost.RunUntil(() => Texts().Contains("10级后才能在世界频道发言"), 30));
            Assert.Null(m_Server.ReceivedPackets().Find(p => p.Command == 2307));
        }

        /// <summary>
        /// The world of the deck screens (their own job) gives the player cards and a valid deck in slot 1 of 2:
        /// OwnCards 2572 and DeckData 2561.
        /// </summary>
        void GiveDeck()
        {
            m_Server.Send(2572, (ushort)1, (ushort)4, (ushort)3001, (ushort)4, (ushort)1001, (ushort)4, (ushort)1002, (ushort)4,
                (ushort)1003, (ushort)4, (ushort)0, (ushort)0, (ushort)0, 0, 0, (ushort)0, (ushort)0, (ushort)0);
            m_Server.Send(2561, (ushort)0, (ushort)0, (ushort)2, (ushort)0, (ushort)0, "Gold Rush", (ushort)1, (ushort)1,
                (ushort)4, (ushort)0, (ushort)3001, (ushort)1, (ushort)1001, (ushort)3, (ushort)1002, (ushort)3, (ushort)1003, (ushort)3);
            m_Server.Send(2561, (ushort)0, (ushort)0, (ushort)2, (ushort)1, (ushort)0, "", (ushort)0, (ushort)0, (ushort)0, (ushort)0);
            Engine.Step();
        }

        /// <summary>Clicks a button of the message box on screen.</summary>
        static void ClickDialog(string button)
        {
            GameObject found = null;
            Assert.True(EngineHost.RunUntil(() =>
            {
                Transform root = GameObject.Find("AllTipsCanvas/root").transform;
                for (int i = 0; i < root.childCount; i++)
                {
                    Transform box = root.GetChild(i);
                    Transform child = box.Find(button);
                    if (box.gameObject.activeInHierarchy && child != null)
                        found = child.gameObject;
                }
                return found != null;
            }, 100));
            Assert.True(HostPointer.Click(found));
        }

        /// <summary>The active Texts under the path, joined.</summary>
        static string TextsUnder(string path)
        {
            GameObject root = GameObject.Find(path);
            return root == null ? "" : string.Concat(root.GetComponentsInChildren<Text>().Select(t => t.text));
        }

        static string PathOf(GameObject go)
        {
            string path = go.name;
            for (Transform t = go.transform.parent; t != null; t = t.parent)
                path = t.name + "/" + path;
            return path;
        }
    }
}
