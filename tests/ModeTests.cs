using System;
using GameServer;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Entering a match in each mode, from the hall to the client's VerifyRequest 1025, which it sends once the world
    /// has found the match (W2C_MatchResult 2050, whose scene verify code 1025 carries back).
    /// </summary>
    public class ModeTests : GameTests
    {
        const string Scene = "hall(Clone)/scene/";
        const string Pve = "pve(Clone)/RectMask/Root";
        const string Ladder = "laddermatchui(Clone)/RectMask/Root";
        const string Arena = "nowmatchui(Clone)/RectMask/Root";
        const string Room = "matchinglist(Clone)/Root";
        const string BanPick = "banpick(Clone)/Root";
        const string PkInvite = "pkinvite(Clone)/Root";

        /// <summary>Taps the hall's scroll until its screen opens: one in slot 2 or 4 first turns to the front.</summary>
        internal static void OpenScroll(string scroll, string screen)
        {
            for (int i = 0; i < 3 && GameObject.Find(screen) == null; i++)
            {
                Click(Scene + "TouchObj", Scene + scroll);
                // A turn of the carousel takes half a second.
                RunUntilActive(screen, 25);
            }
            Assert.True(RunUntilActive(screen));
        }

        /// <summary>The arena's scroll starts in slot 3, which a tap does not turn; the one in slot 2 turns the carousel a step.</summary>
        static void OpenArena()
        {
            Click(Scene + "TouchObj", Scene + "juanzhou_Next");
            Engine.Run(20);
            OpenScroll("juanzhou_XianMoZhanChang", Arena);
            // The sign-up shows once the scroll has opened.
            Assert.True(RunUntilActive(Arena + "/EntryNode/Btn_Entry"));
        }

        internal static void ApplyForTheSealedEvent()
        {
            Click(Hall + "/SealedDeck");
            Assert.True(RunUntilActive("sealeddeck(Clone)/Root/Button_Apply"));
            Click("sealeddeck(Clone)/Root/Button_Apply");
        }

        void AssertMatchBegins()
        {
            ReceivedPacket verify = RunUntilSent(1025);
            Assert.NotNull(verify);
            Assert.Contains("standin-scene-code", BodyText(verify));
        }

        /// <summary>StartDupScene 1283 of the level with the first deck, then the match.</summary>
        void AssertLevelStarts(int level)
        {
            ReceivedPacket start = RunUntilSent(1283);
            Assert.Equal(level, U16(start, 0));
            Assert.Equal(0, U16(start, 2));
            AssertMatchBegins();
        }

        /// <summary>The ban/pick screen's deck cell of one side ("Self", "Opponent"), in the order of the decks.</summary>
        static Transform Deck(string side, int index)
        {
            return GameObject.Find(BanPick + "/Panel_Decks_" + side).transform.GetChild(index);
        }

        static ushort U16(ReceivedPacket packet, int offset)
        {
            return BitConverter.ToUInt16(packet.Body, offset);
        }

        static bool RunUntilText(string text)
        {
            return EngineHost.RunUntil(() => Texts().Contains(text), 30);
        }

        [Fact]
        public void TheCampaignStartsTheFirstLevelNotPassed()
        {
            EnterHall();
            // The account has played the welcome levels (RecordData 1281), so no guide covers the hall.
            Assert.Null(GameObject.Find("hall(Clone)/GuideCanvas"));
            OpenScroll("juanzhou_RenJiDuiZhan", Pve);

            // Level 10201 is passed, so the list stands on 10202, whose reward is card 2002.
            Assert.True(EngineHost.RunUntil(() => TextAt(Pve + "/StartPanel/RewardBg/Button/Text") == "烈焰骑士", 30));
            Assert.Equal("Gold", TextAt(Pve + "/StartPanel/DeckdBg/Button/DeckHead/Panel/Text"));
            Click(Pve + "/StartPanel/Btn_Start");
            AssertLevelStarts(10202);
        }

        [Fact]
        public void TrainingPlaysTheNpc()
        {
            EnterHall();
            OpenScroll("juanzhou_RenJiDuiZhan", Pve);
            Click(Pve + "/BtnGroup/Btn_Toggle5");
            // The training shows the first-win reward of valueconfig.xml, card 1003.
            Assert.True(EngineHost.RunUntil(() => TextAt(Pve + "/StartPanel/RewardBg/Button/Text") == "金光术", 30));

            Click(Pve + "/StartPanel/Btn_Start");
            ReceivedPacket request = RunUntilSent(2071);
            Assert.Equal(31u, BitConverter.ToUInt32(request.Body, 0));
            Assert.Equal(0, U16(request, 4));
            AssertMatchBegins();
        }

        [Fact]
        public void TheWeeksTrialShowsItsAttemptsAndStartsItsDay()
        {
            EnterHall();
            OpenScroll("juanzhou_RenJiDuiZhan", Pve);
            Click(Pve + "/BtnGroup/Btn_Toggle4");

            // S2C_YuXuInfo 1289: none of the 3 attempts used, day 1 against hero 2, no creatures above level 4.
            Assert.True(EngineHost.RunUntil(() => Texts().Contains("剩余次数:3"), 30));
            Assert.Equal("炎阳法师", TextAt(Pve + "/YuXuGongPanel/Level1/level/name"));
            Assert.Equal("禁用等级高于4的生物", TextAt(Pve + "/YuXuGongPanel/SceneBuff/tempText"));
            Click(Pve + "/StartPanel/Btn_Start");
            AssertLevelStarts(10801);
        }

        [Fact]
        public void TheWeeksTrialBuysItsAttemptsAgainAndShowsItsEnd()
        {
            EnterHall();
            OpenScroll("juanzhou_RenJiDuiZhan", Pve);
            Click(Pve + "/BtnGroup/Btn_Toggle4");
            Assert.True(RunUntilText("剩余次数:3"));

            // S2C_YuXuInfo 1289 once the three attempts are used (no rules or heroes: DupScene adds them to its lists).
            m_Server.Send(1289, (ushort)3, (ushort)0, 86400u, (ushort)0, (ushort)0, (ushort)0, (ushort)0);
            Assert.True(RunUntilText("剩余次数:0"));
            Assert.Equal("20", TextAt(Pve + "/YuXuGongPanel/buy_count/Btn_Buy/Text"));
            // Without the 20 yuanbao the screen offers to buy yuanbao and sends nothing.
            Click(Pve + "/YuXuGongPanel/buy_count/Btn_Buy");
            Assert.True(RunUntilText("元宝不足,是否购买元宝?"));
            Assert.Null(m_Server.WaitForPacket(1290, 0));

            // MoneyUpdate 1810: 100 yuanbao, as a payment would bring them. The purchase (1290) gives three attempts.
            m_Server.Send(1810, (ushort)2, 100u);
            Engine.Run(10);
            Click(Pve + "/YuXuGongPanel/buy_count/Btn_Buy");
            Assert.Empty(RunUntilSent(1290).Body);
            Assert.True(RunUntilText("剩余次数:3"));
            Assert.Null(GameObject.Find(Pve + "/YuXuGongPanel/buy_count"));

            // W2C_YuxuComplete 1291: the week's trial finished, its popup (ui/twelvehonor) counts the weeks.
            m_Server.Send(1291, (ushort)2);
            Assert.True(RunUntilActive("twelvehonor(Clone)/Root/Panel_YuXuGong/Panel_FallCount/Text", 60));
            Assert.Equal("本周试炼已通过2次", TextAt("twelvehonor(Clone)/Root/Panel_YuXuGong/Panel_FallCount/Text"));
        }

        [Fact]
        public void APuzzleStartsItsFirstLevel()
        {
            EnterHall();
            const string Puzzles = "unfinishpve(Clone)/RectMask/Root/ShangguPanel2";
            OpenScroll("juanzhou_Next", Puzzles);

            Assert.True(EngineHost.RunUntil(() => Texts().Contains("残局·续"), 30));
            // The second chapter asks level 10 (scenes.xml): its tab is the locked one.
            Assert.NotNull(GameObject.Find("unfinishpve(Clone)/RectMask/Root/ShangguPanel/ShangguGroup/Btn_Hui2"));
            Click(Puzzles + "/Btn_Start");
            AssertLevelStarts(10711);
        }

        [Fact]
        public void TheLadderQueuesAndFindsAMatch()
        {
            EnterHall();
            OpenScroll("juanzhou_TianTi", Ladder);

            // The second tab (unranked) turns the first off, as the art's ToggleGroup does.
            Click(Ladder + "/Panel_Tabs/Toggle2");
            Click(Ladder + "/Btn_Start");
            ReceivedPacket request = RunUntilSent(2053);
            Assert.Equal(0, U16(request, 0));
            Assert.Equal(1, U16(request, 2));
            // The status 2309 puts the player in that queue: the cancel button replaces the start button.
            Assert.True(RunUntilActive(Ladder + "/Btn_Cancel", 30));
            Assert.Null(GameObject.Find(Ladder + "/Btn_Start"));
            AssertMatchBegins();
        }

        /// <summary>
        /// The ladder screen's Btn_ViewReward shows the season's rewards (valueconfig.xml's SeasonLadderLevelRewards): a
        /// row for each level from 10 at the top down to 0, and the player's icon on the row of this season's best (0).
        /// </summary>
        [Fact]
        public void TheLadderScreenShowsTheSeasonsRewards()
        {
            EnterHall();
            OpenScroll("juanzhou_TianTi", Ladder);
            Click(Ladder + "/Btn_ViewReward");
            const string rows = "seasonrewardview(Clone)/Root/Scroll_Rewards/GridContent";
            Assert.True(RunUntilActive(rows + "/TempRow(Clone)"));
            Transform content = GameObject.Find(rows).transform;
            Assert.Equal(11, content.childCount);
            Assert.Equal("x2000", content.GetChild(0).Find("Panel_Items/TempCell(Clone)/Image/ItemCount").GetComponent<Text>().text);
            Assert.Equal("x100", content.GetChild(10).Find("Panel_Items/TempCell(Clone)/Image/ItemCount").GetComponent<Text>().text);
            Assert.True(content.GetChild(10).Find("PlayerIcon").gameObject.activeSelf);
            Assert.False(content.GetChild(9).Find("PlayerIcon").gameObject.activeSelf);
            Click("seasonrewardview(Clone)/Root/close");
            Assert.True(EngineHost.RunUntil(() => GameObject.Find("seasonrewardview(Clone)") == null, 30));
        }

        /// <summary>
        /// tests/Scenarios/teacher.json: last season's best (7) pops up on the ladder screen with Button_View to claim it:
        /// SeasonLadderLevelReward 776, whose answer shows the reward.
        /// </summary>
        [Fact]
        public void LastSeasonsBestIsClaimedFromTheLadderScreen()
        {
            EnterHallAs("teacher.json", "player6", "secret6");
            OpenScroll("juanzhou_TianTi", Ladder);
            Assert.True(RunUntilActive("maxladderlevel(Clone)/Center/Button_View"));
            Assert.Equal("合体", TextAt("maxladderlevel(Clone)/Center/Text_LadderLevel"));
            Assert.Equal("领取奖励", TextAt("maxladderlevel(Clone)/Center/Button_View/Text"));
            Click("maxladderlevel(Clone)/Center/Button_View");
            Assert.Empty(RunUntilSent(776).Body);
            Assert.True(RunUntilActive("commonrewards(Clone)/Root/AwardNode"));
            Assert.Contains("x1000", Texts());
            Assert.Null(GameObject.Find("maxladderlevel(Clone)"));
        }

        [Fact]
        public void TheLadderRefusesAnInvalidDeckItself()
        {
            EnterHall();
            OpenScroll("juanzhou_TianTi", Ladder);

            // Deck 2 is empty: picking it greys the start, which then only shows a tip.
            Click(Ladder + "/deckSelect1/Panel_0/2/Panel/Toggle");
            Click(Ladder + "/Btn_Start");
            Assert.True(EngineHost.RunUntil(() => Texts().Contains("请选择有效的卡组"), 30));
            Engine.Run(10);
            Assert.Null(m_Server.WaitForPacket(2053, 0));
        }

        [Fact]
        public void TheLadderLeavesItsQueueAndShowsAStarGained()
        {
            EnterHall();
            OpenScroll("juanzhou_TianTi", Ladder);

            // The queue the start (2053) puts the player in, as the screen finds it after a match (W2C_UpdatePlayerStatus 2309).
            m_Server.Send(2309, 16777216UL, (ushort)1, 16777216UL);
            Assert.True(RunUntilActive(Ladder + "/Btn_Cancel", 30));
            Click(Ladder + "/Btn_Cancel");
            Assert.Empty(RunUntilSent(2054).Body);
            // W2C_MatchCancelResult 2056's tip; the status without the queue gives the start back.
            Assert.True(RunUntilText("停止匹配"));
            Assert.True(RunUntilActive(Ladder + "/Btn_Start", 30));

            // W2C_LadderLvlInfo 2077 after a won match: level 0 goes from the world's one star to two, which the
            // LadderChange popup (ui/upgrade) lights; level 0's first tier has two stars.
            m_Server.Send(2077, (ushort)0, (ushort)1, (ushort)0, (ushort)2, (ushort)0, (ushort)0, (ushort)65535);
            Assert.True(RunUntilActive("upgrade(Clone)/Center/Stars/2/light", 30));
            Assert.Null(GameObject.Find("upgrade(Clone)/Center/Stars/3"));

            // Three stars (a full 2077), then a fourth: the second tier's second star. At the intro's end (its
            // animation event) that star goes out until its turn lights it again.
            Click("upgrade(Clone)/bg");
            m_Server.Send(2077, (ushort)1, (ushort)0, (ushort)0, (ushort)3, (ushort)0, (ushort)0, (ushort)65535);
            m_Server.Send(2077, (ushort)0, (ushort)1, (ushort)0, (ushort)4, (ushort)0, (ushort)0, (ushort)65535);
            Assert.True(RunUntilActive("upgrade(Clone)/Center/Stars/2/light", 30));
            GameObject.Find("upgrade(Clone)/Center").SendMessage("OnActionComplete");
            Assert.Null(GameObject.Find("upgrade(Clone)/Center/Stars/2/light"));
            Assert.True(RunUntilActive("upgrade(Clone)/Center/Stars/2/light", 30));
        }

        [Fact]
        public void TheArenaSignsUpThenFindsAMatch()
        {
            EnterHall();
            OpenArena();
            Assert.Null(GameObject.Find(Arena + "/PlayCount"));
            Click(Arena + "/EntryNode/Btn_Entry");
            Assert.NotNull(RunUntilSent(2130));
            // The drafted pool (2566) and deck (2567) make the screen "signed up": the sign-up gives way to the losses left.
            Assert.True(RunUntilActive(Arena + "/PlayCount/Count3", 30));
            Assert.Null(GameObject.Find(Arena + "/EntryNode"));
            Click(Arena + "/Btn_Start");
            Assert.NotNull(RunUntilSent(2069));
            AssertMatchBegins();
        }

        [Fact]
        public void TheArenaLeavesItsQueueClaimsItsChestAndGivesUp()
        {
            EnterHall();
            OpenArena();
            Click(Arena + "/EntryNode/Btn_Entry");
            Assert.True(RunUntilActive(Arena + "/PlayCount/Count3", 60));

            // Queued: W2C_MatchRequestResult 2055 as the start (2069) answers before its match is found.
            m_Server.Send(2055, 1, 11u, "", 0u);
            Assert.True(RunUntilActive(Arena + "/Btn_Cancel", 30));
            Click(Arena + "/Btn_Cancel");
            Assert.NotNull(RunUntilSent(2070));
            Assert.True(RunUntilText("停止匹配"));
            Assert.NotNull(GameObject.Find(Arena + "/Btn_Start"));

            // W2C_NowMatchWinLoseCount 2076 after the run's matches: two wins, one of the three losses.
            m_Server.Send(2076, (ushort)2, (ushort)1, (ushort)0);
            Assert.True(EngineHost.RunUntil(() => GameObject.Find(Arena + "/PlayCount/Count3") == null, 30));
            Assert.NotNull(GameObject.Find(Arena + "/PlayCount/Count2"));
            Assert.Equal("2", TextAt(Arena + "/Image_CurReward/Text"));
            // A tap on the chest claims it (2074): two wins' 200 money.
            Click(Arena + "/Image_CurReward/Bg_baoxiang");
            Assert.NotNull(RunUntilSent(2074));
            Assert.True(RunUntilActive("commonrewards(Clone)/Root/AwardNode/Icon/Text", 30));
            Assert.Equal("x200", TextAt("commonrewards(Clone)/Root/AwardNode/Icon/Text"));
            // Closed, the reward gives the run's counts back: the three losses again.
            Click("commonrewards(Clone)/Root/Bg");
            Assert.True(RunUntilActive(Arena + "/PlayCount/Count3", 30));
            Assert.Equal("0", TextAt(Arena + "/Image_CurReward/Text"));

            // Giving up the run (2131) takes the pool back: the sign-up shows again.
            Click(Arena + "/Btn_Giveup");
            ConfirmBox("是否放弃剩余机会?");
            Assert.NotNull(RunUntilSent(2131));
            Assert.True(RunUntilActive(Arena + "/EntryNode/Btn_Entry", 30));
        }

        [Fact]
        public void TheSealedEventSeatsThePlayerAndStartsWhenReady()
        {
            EnterHall();
            ApplyForTheSealedEvent();
            Assert.NotNull(RunUntilSent(2083));

            // MatchRoomStart 2089 opens the room: the player and the opponent at the first desk.
            Assert.True(RunUntilActive(Room + "/Button_Prepare", 60));
            Assert.Equal("Tester", TextAt(Room + "/Panel/Player1/TempCell_Left(Clone)/name"));
            Assert.Equal("Rival", TextAt(Room + "/Panel/Player2/TempCell_Left(Clone)/name"));
            Click(Room + "/Button_Prepare");
            Assert.NotNull(RunUntilSent(2087));
            AssertMatchBegins();
        }

        [Fact]
        public void TheSealedSignUpIsCancelledFromTheEntry()
        {
            EnterHall();
            ApplyForTheSealedEvent();
            Assert.True(RunUntilActive(Room + "/Button_Fanhui", 60));

            // Back from the room the entry shows the player signed up (Now8Queue) and seated (Now8Matching).
            Click(Room + "/Button_Fanhui");
            Assert.True(RunUntilActive("sealeddeck(Clone)/Root/Button_BackToMatch", 30));
            Click("sealeddeck(Clone)/Root/Button_Cancel");
            ConfirmBox("是否取消本次报名?");
            Assert.Empty(RunUntilSent(2085).Body);
            // The screen turns back itself; opened again, it shows the status 2309 without either: the sign-up.
            Click("sealeddeck(Clone)/Root/Button_Fanhui");
            Assert.True(RunUntilActive(Hall + "/SealedDeck", 60));
            Click(Hall + "/SealedDeck");
            Assert.True(RunUntilActive("sealeddeck(Clone)/Root/Button_Apply"));
            Assert.Null(GameObject.Find("sealeddeck(Clone)/Root/Button_Cancel"));
            Assert.Null(GameObject.Find("sealeddeck(Clone)/Root/Button_BackToMatch"));
        }

        [Fact]
        public void TheSealedRoomTakesTheReadyBackAndIsGivenUp()
        {
            EnterHall();
            ApplyForTheSealedEvent();
            Assert.True(RunUntilActive(Room + "/Button_Prepare", 60));

            // MatchDeckReady 2087: the player's seat ready, as the world sends it before the match it finds.
            m_Server.Send(2087, 501u, (ushort)0, (ushort)0, 2u);
            Assert.True(RunUntilActive(Room + "/Button_Cancel", 30));
            Assert.Equal("准备完毕", TextAt(Room + "/Panel/Player1/TempCell_Left(Clone)/status"));
            Click(Room + "/Button_Cancel");
            Assert.Empty(RunUntilSent(2088).Body);
            Assert.True(RunUntilActive(Room + "/Button_Prepare", 30));
            Assert.Equal("准备中", TextAt(Room + "/Panel/Player1/TempCell_Left(Clone)/status"));

            // Giving up (2090): MatchRoomDeskData 2092 decides the desk against the player.
            Click(Room + "/Button_GiveUp");
            ConfirmBox("是否放弃剩余比赛?");
            Assert.Empty(RunUntilSent(2090).Body);
            Assert.True(EngineHost.RunUntil(() => TextAt(Room + "/Panel/Player1/TempCell_Left(Clone)/status") == "弃权", 30));
            Assert.Null(GameObject.Find(Room + "/Button_GiveUp"));
            Assert.Null(GameObject.Find(Room + "/Button_Prepare"));
        }

        [Fact]
        public void TheBeginnerLadderSignsUpWithTheDefaultDeck()
        {
            EnterHall();
            Click(Hall + "/NewPlayerLadderMatch");
            Assert.True(RunUntilActive("newplayerladdermatch(Clone)/Root/Button_Entry"));
            Click("newplayerladdermatch(Clone)/Root/Button_Entry");
            Assert.Equal(0, U16(RunUntilSent(2115), 0));

            // The room of scene type 24 shows the deck it plays with instead of the deck editing.
            Assert.True(RunUntilActive(Room + "/Button_Prepare", 60));
            Assert.Equal("Gold", TextAt(Room + "/Button_ChangeDeck/DeckHead/Panel/Text"));
            Click(Room + "/Button_Prepare");
            Assert.NotNull(RunUntilSent(2087));
            AssertMatchBegins();
        }

        [Fact]
        public void TheBeginnerLaddersFifthTitleClaimsItsReward()
        {
            EnterHall();
            // As an event ends with the player on top: W2C_MatchInfo 2075 of the beginner ladder (type 9, the fifth title
            // in its second extra score) and NewPlayerMatchChampion 2120, whose popup (ui/twelvehonor) counts the titles.
            m_Server.Send(2075, (ushort)9, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 5u, 0u, 0u, 0u);
            m_Server.Send(2120);
            Assert.True(RunUntilActive("twelvehonor(Clone)/Root/Panel_TotalCount/Text", 60));
            Assert.Equal("新手赛夺冠5次", TextAt("twelvehonor(Clone)/Root/Panel_TotalCount/Text"));
            Click("twelvehonor(Clone)/Root/bg");

            // Five titles are valueconfig.xml's ChampionCount: the screen asks for the reward by itself (2121).
            Click(Hall + "/NewPlayerLadderMatch");
            Assert.True(RunUntilActive("newplayerladdermatch(Clone)/Root/Button_Entry"));
            Assert.Equal("夺冠总次数:5", TextAt("newplayerladdermatch(Clone)/Root/Text_EntryCount"));
            Assert.Empty(RunUntilSent(2121).Body);
            // The reward (CommonRewardTip 779) and the flag taken (780), which hides the hall's entry.
            Assert.True(RunUntilActive("commonrewards(Clone)/Root/AwardNode/Icon/Text", 60));
            Assert.Equal("x500", TextAt("commonrewards(Clone)/Root/AwardNode/Icon/Text"));
            Click("commonrewards(Clone)/Root/Bg");
            Click("newplayerladdermatch(Clone)/Root/Button_Close");
            Assert.True(RunUntilActive(Hall + "/SealedDeck"));
            Assert.Null(GameObject.Find(Hall + "/NewPlayerLadderMatch"));
        }

        [Fact]
        public void TheWeeklyQualifierBansAndPicksBeforeTheMatch()
        {
            EnterHall();
            Click(Hall + "/ConstructDeck");
            Assert.NotNull(RunUntilSent(2132));
            Assert.True(RunUntilActive("weekladder(Clone)/Root/Button_Entry"));
            Click("weekladder(Clone)/Root/Button_Entry");
            const string Select = "multideckselect(Clone)/Root";
            Assert.True(RunUntilActive(Select + "/Button_Save"));

            // Three decks of different colours: gold|fire, gold|wood, gold|water.
            Click(Select + "/Panel_Decks/0/Toggle");
            Click(Select + "/Panel_Decks/3/Toggle");
            Click(Select + "/Panel_Decks/4/Toggle");
            Click(Select + "/Button_Save");
            // The indexes plus one, six bits each.
            Assert.Equal(1u | 4u << 6 | 5u << 12, BitConverter.ToUInt32(RunUntilSent(2105).Body, 0));

            Assert.True(RunUntilActive(BanPick + "/Panel_Decks_Opponent/CellTemp(Clone)/Button_Select", 60));
            Assert.Equal("Rival", TextAt(BanPick + "/Panel_Opponent/Text_PlayerName"));
            // The ban takes the opponent's third deck; the world's answer names it.
            Assert.True(HostPointer.Click(Deck("Opponent", 2).Find("Button_Select").gameObject));
            Click(BanPick + "/Button_Select");
            ReceivedPacket ban = RunUntilSent(2111);
            Assert.Equal(601u, BitConverter.ToUInt32(ban.Body, 0));
            Assert.Equal(2, U16(ban, 4));

            // The opponent banned the player's second deck; the pick takes the third.
            Assert.True(EngineHost.RunUntil(() => Texts().Contains("选择"), 30));
            Assert.Equal("<已封印>", Deck("Opponent", 2).Find("Text_Selected").GetComponent<Text>().text);
            Assert.False(Deck("Opponent", 0).Find("Text_Selected").gameObject.activeSelf);
            Assert.Equal("<已封印>", Deck("Self", 1).Find("Text_Selected").GetComponent<Text>().text);
            Assert.True(HostPointer.Click(Deck("Self", 2).Find("Button_Select").gameObject));
            Assert.Equal("<已选择>", Deck("Self", 2).Find("Text_Selected").GetComponent<Text>().text);
            Click(BanPick + "/Button_Select");
            Assert.Equal(2, U16(RunUntilSent(2112), 4));
            AssertMatchBegins();
            // BanPickFinish 2114 closed the screen.
            Assert.Null(GameObject.Find(BanPick));
        }

        [Fact]
        public void TheWeeklyQualifierWantsThreeDecksOfDifferentColours()
        {
            EnterHall();
            Click(Hall + "/ConstructDeck");
            Assert.True(RunUntilActive("weekladder(Clone)/Root/Button_Entry"));
            Click("weekladder(Clone)/Root/Button_Entry");
            const string Select = "multideckselect(Clone)/Root";
            Assert.True(RunUntilActive(Select + "/Button_Save"));

            // Gold and Fire are both gold|fire: the second is refused and unticked.
            Click(Select + "/Panel_Decks/0/Toggle");
            Click(Select + "/Panel_Decks/1/Toggle");
            Assert.True(EngineHost.RunUntil(() => Texts().Contains("选择失败,五行重复"), 30));
            Assert.Equal("Gold", TextAt(Select + "/Text_SelectedDeckNames"));
            Click(Select + "/Button_Save");
            Assert.True(EngineHost.RunUntil(() => Texts().Contains("请选3套五行不同的牌组"), 30));
            Engine.Run(10);
            Assert.Null(m_Server.WaitForPacket(2105, 0));
        }

        /// <summary>The friends list, a friend's details (Rival, once his request is accepted), Btn_Pk, then pkinvite's Btn_OK: C2W_FriendMatchRequest 2059 with the first deck.</summary>
        [Fact]
        public void AFriendIsChallengedFromTheirDetails()
        {
            EnterHall();
            OpenAFriendsDetail();
            Click(Detail + "/FriendBtns/Btn_Pk");

            Assert.True(RunUntilActive(PkInvite + "/Btn_OK"));
            Assert.Equal("你邀请[Rival]切磋", TextAt(PkInvite + "/Text_Title"));
            Click(PkInvite + "/Btn_OK");
            ReceivedPacket request = RunUntilSent(2059);
            Assert.Equal(30001UL, BitConverter.ToUInt64(request.Body, 0));
            Assert.Equal(0, U16(request, 8));
            AssertMatchBegins();
        }

        [Fact]
        public void AFriendsChallengeIsAcceptedOnlyFromAFriend()
        {
            EnterHall();
            // An invitation (2060: inviter, inviter's deck) from a player not on the friends list opens nothing.
            m_Server.Send(2060, 20002UL, (ushort)1);
            Engine.Run(20);
            Assert.Null(GameObject.Find(PkInvite));

            // FriendListData 2311: Rival as a friend (state 8), with no profile; no one blocked.
            m_Server.Send(2311, (ushort)1, 20002UL, (ushort)8, 0u, (ushort)0, (ushort)0);
            m_Server.Send(2060, 20002UL, (ushort)1);
            Assert.True(RunUntilActive(PkInvite + "/Btn_Ignore", 60));
            Click(PkInvite + "/Btn_OK");
            ReceivedPacket reply = RunUntilSent(2061);
            Assert.Equal(1, U16(reply, 0));
            Assert.Equal(20002UL, BitConverter.ToUInt64(reply.Body, 2));
            Assert.Equal(1, U16(reply, 10));
            Assert.Equal(0, U16(reply, 12));
        }

        [Fact]
        public void ANewAccountsHallGuideStartsTheFirstWelcomeLevel()
        {
            StartServer("newplayer.json");
            StartProgram();
            LogInAs("player3", "secret3");

            // No welcome level played: the guide covers the hall with its first talk (guideconfig.xml).
            Assert.True(RunUntilActive("hall(Clone)/GuideCanvas/ClickPanel"));
            Assert.Contains("欢迎来到仙境，先随我学会出牌。", Texts());
            Assert.Null(GameObject.Find(Scene + "juanzhou_RenJiDuiZhan"));
            Click("hall(Clone)/GuideCanvas/ClickPanel");
            ReceivedPacket start = RunUntilSent(1283);
            Assert.Equal(10101, U16(start, 0));
            Assert.Equal(0, U16(start, 2));
        }
    }
}
