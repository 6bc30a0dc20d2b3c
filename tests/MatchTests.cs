using System;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A match, from the client's VerifyRequest 1025 on: the table, the mulligan, the moves, surrender and the result.
    /// Each test starts the match as the world pushes a match found (W2C_MatchResult 2050); login.json answers the rest.
    /// The last pages the 8-player matches' records.
    /// </summary>
    public class MatchTests : GameTests
    {
        const string Table = "gameTabel(Clone)";
        const string Mulligan = Table + "/ChooseTable/root";
        const string Down = Table + "/TabelCanvas/down";
        const string Hand = Table + "/FighterDown/CZHand";
        const string Ladder = "laddermatchui(Clone)/RectMask/Root";

        /// <summary>The world's W2C_MatchResult 2050 (WorldScene.OnPacket_MatchResult): OK, the scene's address, its verify code, its id, the player's seat, reconnect.</summary>
        void MatchFound()
        {
            m_Server.Send(2050, 1u, 0u, "scene-code", 30001UL, (ushort)0, (ushort)0);
        }

        /// <summary>The hall, a match found, the table loaded and the opening hand dealt: the mulligan's ChooseTable waits.</summary>
        void StartMatch()
        {
            EnterHall();
            MatchFound();
            Assert.True(RunUntilActive(Mulligan + "/rightPanel/TableChooseEnd", 600));
        }

        /// <summary>Card 13 chosen and the mulligan ended (RedealRequest 1036): turn 1 is the player's.</summary>
        void SwapCard13()
        {
            Click(Mulligan + "/CardMaskLayer/PageCtDealHandCards_0/mask/Grid/Panel2/Card13");
            Click(Mulligan + "/rightPanel/TableChooseEnd");
            Assert.True(RunUntilActive(Table + "/FighterDown/CZHand/Card15_0_Hand", 300));
        }

        /// <summary>The host's drag of a hand card onto a table object (a zone or a slot), as a player plays it.</summary>
        static void Drag(string card, string onto)
        {
            Assert.True(HostPointer.Drag(GameObject.Find(Hand + "/" + card), GameObject.Find(Table + "/" + onto)));
        }

        static bool RunUntilText(string path, string text, int frames = 300)
        {
            return EngineHost.RunUntil(() => GameObject.Find(path) != null && TextAt(path) == text, frames);
        }

        [Fact]
        public void AFoundMatchLoadsTheTableAndTheMulliganSwapsTheChosenCard()
        {
            EnterHall();
            MatchFound();

            // VerifyRequest 1025: entity id, verify code, scene id, the scene's verify code, seat, reconnect.
            byte[] verify = RunUntilSent(1025).Body;
            Assert.Equal(20001UL, BitConverter.ToUInt64(verify, 0));
            Assert.Equal(30001UL, BitConverter.ToUInt64(verify, 31));
            Assert.Equal("scene-code", Encoding.UTF8.GetString(verify, 43, 10));
            Assert.Equal(0, BitConverter.ToUInt16(verify, 55));
            // InitSceneData 1031 loads scene/gametabel1; its LoadSceneOK 1102 brings both heroes and the opening hand.
            Assert.True(RunUntilActive(Mulligan + "/rightPanel/TableChooseEnd", 600));
            Assert.Equal("Rival", TextAt(Table + "/TabelCanvas/up/PlayerName"));
            // The hero tip: the hero's level (2) gives the colours allowed, its life the starting life.
            Assert.Equal("可用五行:两种", TextAt(Down + "/HeroTip/Text_wuxing"));
            Assert.Equal("初始寿命:30", TextAt(Down + "/HeroTip/Text_life"));
            Assert.Equal("金光术", TextAt(Mulligan + "/CardMaskLayer/PageCtDealHandCards_0/mask/Grid/Panel2/Card13/cardCanvas/name/name_Text"));

            Click(Mulligan + "/CardMaskLayer/PageCtDealHandCards_0/mask/Grid/Panel2/Card13");
            Assert.Equal("1/2", TextAt(Mulligan + "/rightPanel/layoutGroup/SelectNumText/Text"));
            Click(Mulligan + "/rightPanel/TableChooseEnd");

            // RedealRequest 1036: one card, serial 13. RedealResult 1106 gives card 14 for it; turn 1 draws card 15.
            Assert.Equal("01000D000000", Convert.ToHexString(RunUntilSent(1036).Body));
            Assert.True(RunUntilActive(Table + "/FighterDown/CZHand/Card15_0_Hand", 300));
            Assert.Equal("火狐", TextAt(Table + "/FighterDown/CZHand/Card14_0_Hand/cardCanvas/name/name_Text"));
            Assert.Null(GameObject.Find(Table + "/FighterDown/CZHand/Card13_0_Hand"));
            Assert.Equal("第1回合", TextAt(Table + "/TabelCanvas/Text_TurnCount"));
        }

        [Fact]
        public void TheHeroSkillDrawsAndTheEndedTurnComesBackAfterTheOpponentsAttack()
        {
            StartMatch();
            SwapCard13();

            // UseActiveSkill 1049: the hero (serial 1) and its skill (serial 2); the answer draws card 16.
            Click(Down + "/Line/HeroSkillBtn");
            Assert.Equal("0100000002000000", Convert.ToHexString(RunUntilSent(1049).Body));
            Assert.True(RunUntilActive(Table + "/FighterDown/CZHand/Card16_0_Hand"));

            // EndActionSelf 1041 (GameTabel/turn): the opponent's turn 2 plays Flame Knight, which hits the hero for 3;
            // turn 3 is the player's again and draws card 17.
            Click(Table + "/GameTabel/turn");
            Assert.NotNull(RunUntilSent(1041));
            Assert.True(RunUntilText(Table + "/TabelCanvas/Text_TurnCount", "第3回合", 600));
            Assert.NotNull(GameObject.Find(Table + "/FighterUp/CZBattle/Zone1/Card100000011_1_Battle"));
            Assert.Equal("27", TextAt(Down + "/Line/Life/LifeNum"));
            Assert.True(RunUntilActive(Table + "/FighterDown/CZHand/Card17_0_Hand"));
            // No creature was played, so no attack step hit Rival's hero.
            Assert.Equal("30", TextAt(Table + "/TabelCanvas/up/Line/Life/LifeNum"));
        }

        /// <summary>
        /// The hero skill is once a turn: after UpdateGetSkill counts it used, the button turns gray and a second click
        /// is refused by the client (SetSkillArgs.BeginUseActiveSkill) with nothing sent.
        /// </summary>
        [Fact]
        public void AUsedHeroSkillIsRefusedWithoutAsking()
        {
            StartMatch();
            SwapCard13();
            Click(Down + "/Line/HeroSkillBtn");
            Assert.True(RunUntilActive(Table + "/FighterDown/CZHand/Card16_0_Hand"));
            Assert.True(RunUntilActive(Down + "/Line/HeroSkillBtn/skillgray"));

            Click(Down + "/Line/HeroSkillBtn");
            Engine.Run(30);
            Assert.Single(m_Server.ReceivedPackets().FindAll(p => p.Command == 1049));
        }

        /// <summary>
        /// Hand cards dragged across the table: card 14 onto the mana zone (PutHandCardToManaZone 1045) raises the mana
        /// (the first number of MoveNum) to 2; creature 12 onto the free slot Zone2 (UseHandCard 1047: its serial, slot
        /// 0 * 10 + 1) spends it and the world moves it into that slot. The turn's end (1041) has it hit Rival's hero.
        /// On turn 3 spell 15 dragged onto Rival's Flame Knight (UseHandCard: serial, skill 0, the target) deals it 2.
        /// </summary>
        [Fact]
        public void APlayedCreatureTakesTheChosenSlotAndAttacksAtTheTurnsEnd()
        {
            StartMatch();
            SwapCard13();
            Drag("Card14_0_Hand", "FighterDown/CZMana");
            Assert.Equal("0E000000", Convert.ToHexString(RunUntilSent(1045).Body));
            Assert.True(RunUntilText(Down + "/Line/MoveNum", "2/1"));

            Drag("Card12_0_Hand", "FighterDown/CZBattle/Zone2");
            Assert.Equal("0C00000001000000", Convert.ToHexString(RunUntilSent(1047).Body));
            Assert.True(RunUntilActive(Table + "/FighterDown/CZBattle/Zone2/Card12_0_Battle"));
            Assert.True(RunUntilText(Down + "/Line/MoveNum", "0/1"));

            Click(Table + "/GameTabel/turn");
            Assert.True(RunUntilText(Table + "/TabelCanvas/up/Line/Life/LifeNum", "27", 600));

            const string Knight = "FighterUp/CZBattle/Zone1/Card100000011_1_Battle";
            Assert.True(RunUntilText(Table + "/TabelCanvas/Text_TurnCount", "第3回合", 600));
            Drag("Card15_0_Hand", Knight);
            Assert.True(RunUntilText(Table + "/" + Knight + "/cardCanvas/life/life_Num", "1"));
            Assert.Equal("0F00000000000BE1F505", Convert.ToHexString(RunUntilSent(1047).Body));
        }

        /// <summary>
        /// Creature 12 costs 2 and turn 1 gives 1 mana: dragged onto a free slot it is not used (FightUtil.CanUseHandCard;
        /// only the mana zone takes it), nothing is sent and it goes back to the hand.
        /// </summary>
        [Fact]
        public void ACardThePlayerCannotPayForIsNotUsed()
        {
            StartMatch();
            SwapCard13();
            Drag("Card12_0_Hand", "FighterDown/CZBattle/Zone2");
            Engine.Run(30);
            Assert.Null(m_Server.WaitForPacket(1047, 0));
            Assert.NotNull(GameObject.Find(Hand + "/Card12_0_Hand"));
            Assert.Null(GameObject.Find(Table + "/FighterDown/CZBattle/Zone2/Card12_0_Battle"));
        }

        [Fact]
        public void GivingUpShowsTheResultAndContinueGoesBackToTheHall()
        {
            // The ladder's queue (2053): the world puts the player in the queue (2309) and finds the match.
            EnterHall();
            ModeTests.OpenScroll("juanzhou_TianTi", Ladder);
            Click(Ladder + "/Btn_Start");
            Assert.True(RunUntilActive(Mulligan + "/rightPanel/TableChooseEnd", 600));
            SwapCard13();

            // TabelCanvasTop/Button_Option opens ui/sceneoption; its Button_Giveup sends Giveup 1093 (0: give up).
            Click(Table + "/TabelCanvasTop/Button_Option");
            Assert.True(RunUntilActive("sceneoption(Clone)/Panel_Option/Button_Giveup"));
            Click("sceneoption(Clone)/Panel_Option/Button_Giveup");
            Assert.Equal("0000", Convert.ToHexString(RunUntilSent(1093).Body));

            // Result 1037 (the opponent wins by Giveup) closes the table; ui/result shows FightResult 2096's experience.
            Assert.True(RunUntilActive("result(Clone)/Center/Result/btns/Continue", 300));
            Assert.NotNull(GameObject.Find("result(Clone)/Center/Result/Image_Lose"));
            Assert.Null(GameObject.Find("result(Clone)/Center/Result/Image_Win"));
            Assert.Equal("+10", TextAt("result(Clone)/Center/Result/AddExp"));

            Click("result(Clone)/Center/Result/btns/Continue");
            // No pop-up waits, so the scene goes back to the hall, which reopens the ladder's screen (LadderMatch); the
            // status 2309 after the result has taken the player out of the queue, so it offers Btn_Start again.
            Assert.True(RunUntilActive(Ladder + "/Btn_Start", 300));
            Assert.Null(GameObject.Find(Ladder + "/Btn_Cancel"));
            Assert.NotNull(GameObject.Find("hall(Clone)"));
            Assert.Null(GameObject.Find(Table));
            Assert.Null(GameObject.Find("result(Clone)"));
        }

        /// <summary>
        /// tests/Scenarios/win.json: Rival's hero starts at 3 life. The mulligan kept, Golden Blade (12, haste, 3 power)
        /// played into Zone2 with the turn's 2 mana and the turn ended: its attack takes Rival's life, Result 1037 names
        /// the player the winner and the result shows it with FightResult 2096's experience; Continue, then the level's
        /// popup (W2C_PlayerLvlUpdate 769, level 2), which takes clicks after 1.5 s.
        /// </summary>
        void WinTheMatchAndCloseTheLevelUp()
        {
            Assert.True(RunUntilActive(Mulligan + "/rightPanel/TableChooseEnd", 600));
            Click(Mulligan + "/rightPanel/TableChooseEnd");
            // Turn 1 draws Golden Halberd (13) and gives 2 mana.
            Assert.True(RunUntilActive(Hand + "/Card13_0_Hand", 300));
            Assert.True(RunUntilText(Down + "/Line/MoveNum", "2/0"));
            // The drawn card's move into the hand plays out (half a second would do).
            Engine.Run(30);
            Drag("Card12_0_Hand", "FighterDown/CZBattle/Zone2");
            Assert.True(RunUntilActive(Table + "/FighterDown/CZBattle/Zone2/Card12_0_Battle"));
            Click(Table + "/GameTabel/turn");
            Assert.True(RunUntilActive("result(Clone)/Center/Result/btns/Continue", 600));
            Assert.NotNull(GameObject.Find("result(Clone)/Center/Result/Image_Win"));
            Assert.Equal("+20", TextAt("result(Clone)/Center/Result/AddExp"));

            Click("result(Clone)/Center/Result/btns/Continue");
            Assert.True(RunUntilActive("levelup(Clone)/Center/Level_Text"));
            Assert.Equal("2", TextAt("levelup(Clone)/Center/Level_Text"));
            Assert.True(EngineHost.RunUntil(() => GameObject.Find("levelup(Clone)/bg").GetComponent<UnityEngine.UI.Image>().raycastTarget, 60));
            Click("levelup(Clone)/bg");
        }

        /// <summary>
        /// A ladder win: after the result and the level, the star gained (2077, ui/upgrade) and this season's best raised
        /// to level 1 (ui/maxladderlevel, view only: its Button_View shows the season's rewards with the player on level
        /// 1's row); its close goes back to the hall and the ladder's screen, out of the queue.
        /// </summary>
        [Fact]
        public void ALadderWinShowsTheResultTheLevelTheStarAndTheSeasonsBest()
        {
            EnterHallAs("win.json", "player8", "secret8");
            ModeTests.OpenScroll("juanzhou_TianTi", Ladder);
            Click(Ladder + "/Btn_Start");
            WinTheMatchAndCloseTheLevelUp();

            Assert.True(RunUntilActive("upgrade(Clone)/bg"));
            Assert.Null(GameObject.Find("levelup(Clone)"));
            Click("upgrade(Clone)/bg");
            Assert.True(RunUntilActive("maxladderlevel(Clone)/Center/Text_LadderLevel"));
            Assert.Equal("炼气", TextAt("maxladderlevel(Clone)/Center/Text_LadderLevel"));
            Click("maxladderlevel(Clone)/Center/Button_View");
            const string rows = "seasonrewardview(Clone)/Root/Scroll_Rewards/GridContent";
            Assert.True(RunUntilActive(rows + "/TempRow(Clone)"));
            Assert.True(GameObject.Find(rows).transform.GetChild(9).Find("PlayerIcon").gameObject.activeSelf);
            Assert.False(GameObject.Find(rows).transform.GetChild(10).Find("PlayerIcon").gameObject.activeSelf);
            Click("seasonrewardview(Clone)/Root/close");
            Click("maxladderlevel(Clone)/Center/Button_Close");
            Assert.True(RunUntilActive(Ladder + "/Btn_Start", 300));
            Assert.Null(GameObject.Find(Table));
        }

        /// <summary>
        /// The campaign's level 10201 won the same way: after the result and the level, its card award (DupAward 1284,
        /// ui/dupaward) shows Golden Blade; its close goes back to the hall.
        /// </summary>
        [Fact]
        public void AWonCampaignLevelShowsItsCardAward()
        {
            EnterHallAs("win.json", "player8", "secret8");
            ModeTests.OpenScroll("juanzhou_RenJiDuiZhan", "pve(Clone)/RectMask/Root");
            Click("pve(Clone)/RectMask/Root/StartPanel/Btn_Start");
            Assert.Equal(10201, BitConverter.ToUInt16(RunUntilSent(1283).Body, 0));
            // A first mulligan in the campaign: the guide's talk suggests a swap and takes a tap after a second.
            Assert.True(RunUntilActive("GuideCanvas/GuideTalk2/box/Talk", 600));
            Assert.Equal("不满意的手牌可以点选更换", TextAt("GuideCanvas/GuideTalk2/box/Talk"));
            Engine.Run(30);
            Click("GuideCanvas/GuideTalk2/tempBtn");
            Assert.True(EngineHost.RunUntil(() => GameObject.Find("GuideCanvas/GuideTalk2") == null, 30));
            WinTheMatchAndCloseTheLevelUp();

            Assert.True(RunUntilActive("dupaward(Clone)/Center/temp/card"));
            Assert.Equal("x1", TextAt("dupaward(Clone)/Center/Count"));
            Assert.Contains("金刃剑客", Texts());
            Click("dupaward(Clone)/bg");
            Assert.True(EngineHost.RunUntil(() => GameObject.Find(Table) == null, 300));
        }

        [Fact]
        public void TheWatcherListShowsWhoWatchesAndOpensTheHandToThem()
        {
            EnterHall();
            MatchFound();

            // AddWatcher 1114 comes with the match's opening: Fan watches the player.
            Assert.True(RunUntilActive(Table + "/TabelCanvasTop/Button_WatcherList", 600));
            Assert.Equal("1", TextAt(Table + "/TabelCanvasTop/Button_WatcherList/Text"));
            Click(Table + "/TabelCanvasTop/Button_WatcherList");
            const string cell = "watcherlist(Clone)/Root/Panel_Watchers/Cell_Temp(Clone)";
            Assert.True(RunUntilActive(cell + "/Button_OpenHand"));
            Assert.Equal("Fan", TextAt(cell + "/Text_Name"));

            // OpenHandToWatcher 1116: Fan's id and 1 (open); the answer turns the cell's button into CloseHand.
            Click(cell + "/Button_OpenHand");
            Assert.Equal("244E0000000000000100", Convert.ToHexString(RunUntilSent(1116).Body));
            Assert.True(RunUntilActive(cell + "/Button_CloseHand"));
            Assert.Null(GameObject.Find(cell + "/Button_OpenHand"));

            // Fan's icon asks for his details (2310: 1 and his id); the world's answer opens them.
            Click(cell + "/playerIcon");
            Assert.Equal("0100244E000000000000", Convert.ToHexString(RunUntilSent(2310).Body));
            Assert.True(RunUntilActive(Detail + "/Text_Name"));
            Assert.Equal("Fan", TextAt(Detail + "/Text_Name"));
        }

        [Fact]
        public void WatchingALiveMatchLoadsItsTableAndLeavingSendsWatchExit()
        {
            EnterHall();
            Click(Hall + "/Down/watchRoomBtn");

            // C2W_WatchRoomList 2080 (ladder); W2C_WatchRoomList 2081 lists Rival against Ace.
            const string cell = "watchlist(Clone)/Root/RoomList/Viewport/CellInfo(Clone)";
            Assert.True(RunUntilActive(cell + "/player1/Button_Watch"));
            Assert.Equal("Rival", TextAt(cell + "/player1/NameTxt"));
            Assert.Equal("Ace", TextAt(cell + "/player2/NameTxt"));
            // 95 seconds since it began, counting up while the list is open.
            Assert.Matches("^已进行1分[0-9]+秒$", TextAt(cell + "/timeTxt"));
            Click(cell + "/player1/Button_Watch");

            // C2W_WatchRequest 2063: 1, scene 30002, fighter 0; W2C_WatchResult 2064 gives its verify code for
            // WatchVerifyRequest 1029, and InitSceneData 1031 (watch 1) loads the table.
            Assert.Equal("0100000032750000000000000000", Convert.ToHexString(RunUntilSent(2063).Body));
            byte[] verify = RunUntilSent(1029).Body;
            Assert.Equal(30002UL, BitConverter.ToUInt64(verify, 31));
            Assert.Equal("watch-code", Encoding.UTF8.GetString(verify, 43, 10));
            Assert.True(RunUntilActive(Table + "/TabelCanvasTop/Button_Option", 600));
            Assert.NotNull(RunUntilSent(1102));

            // A watcher's option menu leaves ("退出"): WatchExit 1119, and the hall reopens the watch list.
            Click(Table + "/TabelCanvasTop/Button_Option");
            Assert.True(RunUntilActive("sceneoption(Clone)/Panel_Option/Button_Giveup"));
            Assert.Equal("退出", TextAt("sceneoption(Clone)/Panel_Option/Button_Giveup/Text"));
            Click("sceneoption(Clone)/Panel_Option/Button_Giveup");
            Assert.NotNull(RunUntilSent(1119));
            Assert.Null(m_Server.WaitForPacket(1093, 0));
            Assert.True(RunUntilActive(cell + "/player1/Button_Watch", 300));
            Assert.Null(GameObject.Find(Table));
        }

        [Fact]
        public void AReplayIsWatchedThroughItsOwnRequest()
        {
            EnterHall();
            // The world's WeekLadderMatchReplays 2109, as the week ladder screen's Button_Replays gets it: one replay.
            m_Server.Send(2109, (ushort)1, 22u, 40001UL, (ushort)1,
                20001UL, "Tester", (ushort)1, (ushort)1, 20002UL, "Rival", (ushort)2, (ushort)8);
            const string cell = "replaylist(Clone)/Root/Panel_Replays/Cell_Temp(Clone)";
            Assert.True(RunUntilActive(cell + "/Panel_Player1/Button_Watch"));
            Assert.Equal("Rival(胜)", TextAt(cell + "/Panel_Player2/Text_Name"));
            Click(cell + "/Panel_Player1/Button_Watch");

            // C2W_WatchReplayRequest 2078: replay 40001 from side 0; W2C_WatchReplayResult 2079 is read as a watch
            // result, so the replay's scene is verified as a watched one (1029).
            Assert.Equal("419C0000000000000000", Convert.ToHexString(RunUntilSent(2078).Body));
            Assert.Equal(30002UL, BitConverter.ToUInt64(RunUntilSent(1029).Body, 31));
        }

        /// <summary>
        /// tests/Scenarios/reconnect.json: player1's match is running. After the hall the world sends the match again
        /// (2050, reconnect 1), the scene comes in state Action, and the client asks to reconnect instead of starting.
        /// </summary>
        [Fact]
        public void ReconnectingIntoARunningMatchRestoresItsTable()
        {
            StartServer("reconnect.json");
            StartProgram();
            LogInAs("player1", "secret1");

            Assert.Equal(1, BitConverter.ToUInt16(RunUntilSent(1025, 300).Body, 55));
            // ReconnectRequest 1027: scene 30001, the player, seat 0, both verify codes.
            byte[] reconnect = RunUntilSent(1027, 600).Body;
            Assert.Equal(30001UL, BitConverter.ToUInt64(reconnect, 0));
            Assert.Equal(20001UL, BitConverter.ToUInt64(reconnect, 8));
            Assert.Equal(0, BitConverter.ToUInt16(reconnect, 16));
            Assert.Contains("scene-code", Encoding.UTF8.GetString(reconnect));
            // ReconnectResult 1028, then LoadSceneOK 1102 is answered with the match as it stands.
            Assert.Null(m_Server.WaitForPacket(1036, 0));
            Assert.True(RunUntilText(Table + "/TabelCanvas/Text_TurnCount", "第3回合", 300));
            Assert.Equal("27", TextAt(Down + "/Line/Life/LifeNum"));
            Assert.NotNull(GameObject.Find(Table + "/FighterDown/CZHand/Card17_0_Hand"));
            Assert.NotNull(GameObject.Find(Table + "/FighterUp/CZBattle/Zone1/Card100000011_1_Battle"));
        }

        /// <summary>
        /// The 8-player records: today's match 500 (MatchRecordData 2097 after login) and the room's own 501, added on
        /// signing up (AddMatchRecord 2098). The sealed event's Button_MacthRecord shows the last, the room as it is; the
        /// page before asks for match 500 (RequestMatchData 2099), whose finished desk the world's 2100 fills in.
        /// </summary>
        [Fact]
        public void TodaysEightPlayerMatchesArePagedInTheRecords()
        {
            const string Entry = "sealeddeck(Clone)/Root";
            const string Room = "matchinglist(Clone)/Root";
            const string Seat2 = Room + "/Panel/Player2/TempCell_Left(Clone)";
            EnterHall();
            Click(Hall + "/SealedDeck");
            Assert.True(RunUntilActive(Entry + "/Button_MacthRecord"));
            Click(Entry + "/Button_Apply");
            Assert.True(RunUntilActive(Room + "/Button_Prepare", 60));
            Click(Room + "/Button_Fanhui");
            Assert.True(RunUntilActive(Entry + "/Button_MacthRecord"));
            Click(Entry + "/Button_MacthRecord");

            Assert.True(RunUntilActive(Room + "/Panel_Record/Text_PageInfo"));
            Assert.Equal("2/2", TextAt(Room + "/Panel_Record/Text_PageInfo"));
            Assert.Equal("Rival", TextAt(Seat2 + "/name"));
            Assert.Null(GameObject.Find(Room + "/Button_Prepare"));
            Click(Room + "/Panel_Record/Button_PrevPage");
            Assert.Equal(500u, BitConverter.ToUInt32(RunUntilSent(2099).Body, 0));
            Assert.True(RunUntilText(Seat2 + "/name", "Sage", 60));
            Assert.Equal("2", TextAt(Seat2 + "/Text_Score"));
            Assert.Equal("1", TextAt(Room + "/Panel/Player1/TempCell_Left(Clone)/Text_Score"));
            Assert.Equal("1/2", TextAt(Room + "/Panel_Record/Text_PageInfo"));
        }
    }
}
