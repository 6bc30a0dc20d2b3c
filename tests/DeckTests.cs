using System.Collections.Generic;
using System.IO;
using System.Text;
using GameServer;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The card collection and the decks (the hall's kazu button, DeckUI), against login.json's world: the collection
    /// (OwnCards 2572), heroes 1 and 2 bought, deck 0 "Gold" (hero 1), deck 1 "Fire" (hero 2) and deck 2 empty.
    /// </summary>
    public class DeckTests : GameTests
    {
        const string Deck = "deckui(Clone)/Root";
        const string Book = Deck + "/Panel_CardBook";
        const string Filter = Book + "/Panel_CardFilter";
        const string DeckList = Deck + "/Panel_DeckList/Scroll_DeckList/Viewport/Content";
        const string DeckCardList = Deck + "/Panel_Deck/Scroll_Deck/Viewport/Content";
        const string Build = Deck + "/Panel_Preview/Panel_Build";
        const string Tips = "AllTipsCanvas/root";

        [Fact]
        public void TheCollectionPagesAndFilters()
        {
            OpenCollection();

            // Twelve cards, eight a page.
            Assert.Equal("1/2", TextAt(Book + "/Text_PageInfo"));
            Assert.Equal(8, PageCards(0).Count);
            Click(Book + "/Button_NextPage");
            Assert.True(EngineHost.RunUntil(() => PageCards(1).Count == 4, 30));
            Assert.Equal("2/2", TextAt(Book + "/Text_PageInfo"));
            Assert.Equal(new[] { "金甲战戟", "冰灵", "烈焰骑士", "炎龙" }, PageCards(1));

            // Gold off: the four gold cards go, one page is left.
            Click(Filter + "/Panel_Base/Toggle_Color_1");
            Assert.True(EngineHost.RunUntil(() => PageCards(0).Count == 8, 30));
            Assert.Equal("1/1", TextAt(Book + "/Text_PageInfo"));
            Assert.DoesNotContain("铁甲卫士", PageCards(0));

            Search("火");
            Assert.Equal(new[] { "火狐", "火球术" }, PageCards(0));

            // With the advanced filter open: no text, cards not owned (Dropdown_Own: 2), then only those of cost 3.
            Click(Filter + "/Button_Adv");
            HostPointer.Type(GameObject.Find(Filter + "/Panel_Adv/InputField_String"), "");
            GameObject.Find(Filter + "/Panel_Adv/Dropdown_Own").GetComponent<Dropdown>().value = 2;
            Assert.True(EngineHost.RunUntil(() => PageCards(0).Count == 2, 30));
            Assert.Equal(new[] { "冰灵", "炎龙" }, PageCards(0));
            Click(Filter + "/Panel_Adv/Panel_Levels/Toggle_Level_3");
            Assert.True(EngineHost.RunUntil(() => PageCards(0).Count == 1, 30));
            Assert.Equal("冰灵", PageCards(0)[0]);
        }

        /// <summary>A card added to deck 1 and the deck saved (SaveDeck 2562); the world answers with the deck as saved, which the deck opened again shows.</summary>
        [Fact]
        public void AnAddedCardIsSavedAndTheWorldKeepsIt()
        {
            OpenCollection();
            OpenDeck(1);
            Assert.Equal("10", TextAt(Deck + "/Panel_Deck/Button_Stat/Text"));

            AddCard("金甲");
            Assert.Contains("金甲战戟", DeckCards());
            Assert.Equal("11", TextAt(Deck + "/Panel_Deck/Button_Stat/Text"));
            Click(Deck + "/Panel_Deck/Button_Save");

            SavedDeck saved = ReadDeck(Body(RunUntilSent(2562)));
            Assert.Equal(1, saved.m_Index);
            Assert.Equal("Fire", saved.m_Name);
            Assert.Equal(2, saved.m_Hero);
            Assert.Equal(1, saved.m_Cards[1004]);
            Assert.Equal(3, saved.m_Cards[2001]);
            Assert.True(EngineHost.RunUntil(() => Texts().Contains("牌组已保存"), 60));
            Click(Deck + "/Button_Back");
            Assert.True(EngineHost.RunUntil(() => DeckCell(1) != null, 30));
            OpenDeck(1);
            Assert.Contains("金甲战戟", DeckCards());
        }

        /// <summary>
        /// A card of the deck's own list, clicked inside its scroll, shows Panel_AddRemoveInDeck; its Button_Remove takes
        /// the only 火狐 out, and the saved deck (SaveDeck 2562) lacks it.
        /// </summary>
        [Fact]
        public void ARemovedCardIsLeftOutOfTheSavedDeck()
        {
            OpenCollection();
            OpenDeck(0);
            AddCard("金甲");
            Transform list = GameObject.Find(DeckCardList).transform;
            Assert.True(HostPointer.Click(list.GetChild(DeckCards().IndexOf("火狐")).gameObject));
            Assert.True(RunUntilActive(Deck + "/Panel_Deck/Panel_AddRemoveInDeck/Button_Remove", 30));
            Click(Deck + "/Panel_Deck/Panel_AddRemoveInDeck/Button_Remove");
            Assert.True(EngineHost.RunUntil(() => !DeckCards().Contains("火狐"), 30));
            Assert.Equal("10", TextAt(Deck + "/Panel_Deck/Button_Stat/Text"));
            Click(Deck + "/Panel_Deck/Button_Save");

            SavedDeck saved = ReadDeck(Body(RunUntilSent(2562)));
            Assert.Equal(new Dictionary<int, int> { { 1001, 3 }, { 1002, 3 }, { 1003, 3 }, { 1004, 1 } }, saved.m_Cards);
            Assert.True(EngineHost.RunUntil(() => Texts().Contains("牌组已保存"), 60));
        }

        /// <summary>
        /// The hero screen (Button_Hero): hero 3 is not bought, heroopen.xml opens it at level 1 for 500 money, so its
        /// cell offers the unlock (EHeroOpen_Unlock 2818); the world's UnlockSucess 2819 lands while the screen is
        /// open and the cell can then be chosen. OK takes the hero and the name typed for the deck.
        /// </summary>
        [Fact]
        public void AHeroIsUnlockedAndChosenWithTheDeckName()
        {
            OpenCollection();
            OpenDeck(1);
            Click(Deck + "/Panel_Hero/Button_Hero");
            const string Heroes = "HeroSelectUi(Clone)/Root";
            Assert.True(RunUntilActive(Heroes + "/Scroll_Hero/GridContent/3/unclock"));
            Assert.Equal("x500", TextAt(Heroes + "/Scroll_Hero/GridContent/3/unclock/Money"));

            Click(Heroes + "/Scroll_Hero/GridContent/3/unclock");
            Assert.Equal(new byte[] { 3, 0 }, RunUntilSent(2818).Body);
            Assert.True(RunUntilActive(Heroes + "/Scroll_Hero/GridContent/3/selectBtn"));
            Assert.Null(GameObject.Find(Heroes + "/Scroll_Hero/GridContent/3/unclock"));

            Click(Heroes + "/Scroll_Hero/GridContent/3/selectBtn");
            HostPointer.Type(GameObject.Find(Heroes + "/InputField_DeckName"), "Woods");
            Click(Heroes + "/Button_OK");
            Assert.True(RunUntilActive(Deck + "/Panel_Hero"));
            Assert.Equal("青木真人", TextAt(Deck + "/Panel_Hero/Text_HeroName"));
            Assert.Equal("Woods", TextAt(Deck + "/Panel_Hero/Button_Hero/Text"));
        }

        /// <summary>
        /// Deck.CheckData on a deck the world sends (DeckData 2561, flagged valid): too few cards, four copies, three
        /// colours for a level-2 hero, no hero, and a card not owned (dropped, which leaves too few). The client tells
        /// the world each one is not valid (SetDeckIsValid 2563: index, 0), and the deck list marks the deck.
        /// </summary>
        [Fact]
        public void DecksThatBreakTheRulesAreMarkedNotValid()
        {
            EnterHall();
            int[][] badDecks =
            {
                new[] { 1, 1001, 3, 1002, 3, 1003, 3 },
                new[] { 1, 3002, 4, 1001, 3, 1002, 3 },
                new[] { 1, 1001, 3, 1002, 3, 2001, 3, 3001, 1 },
                new[] { 0, 1001, 3, 1002, 3, 1003, 3, 2001, 1 },
                new[] { 1, 1001, 3, 1002, 3, 1003, 3, 2004, 1 },
            };
            foreach (int[] bad in badDecks)
            {
                List<object> fields = new List<object> { (ushort)0, (ushort)0, (ushort)5, (ushort)2, (ushort)0, "Bad", (ushort)1, (ushort)bad[0], (ushort)((bad.Length - 1) / 2), (ushort)0 };
                for (int i = 1; i < bad.Length; i++)
                    fields.Add((ushort)bad[i]);
                int before = m_Server.ReceivedPackets().FindAll(p => p.Command == 2563).Count;
                Assert.True(m_Server.Send(2561, fields.ToArray()));
                Assert.True(EngineHost.RunUntil(() => m_Server.ReceivedPackets().FindAll(p => p.Command == 2563).Count > before, 60));
                Assert.Equal(new byte[] { 2, 0, 0, 0 }, RunUntilSent(2563).Body);
            }

            Click(Hall + "/Down/kazu");
            Assert.True(EngineHost.RunUntil(() => DeckCell(2) != null && DeckCell(2).Find("Image_X") != null, 60));
            Assert.Equal("Bad", DeckCell(2).Find("Button_Name/Text").GetComponent<Text>().text);
            Assert.True(DeckCell(2).Find("Image_X").gameObject.activeSelf);
            Assert.False(DeckCell(0).Find("Image_X").gameObject.activeSelf);
        }

        /// <summary>
        /// A newcomer's saved deck that is more than 80% creatures brings advice (DeckAdviseUI); ticking Toggle_CloseTip
        /// before closing turns that advice off for good: the setting word goes to the world (778) with its bit 2.
        /// </summary>
        [Fact]
        public void AdviceOnASavedDeckCanBeTurnedOff()
        {
            OpenCollection();
            OpenDeck(1);
            AddCard("金刃");
            Click(Deck + "/Panel_Deck/Button_Save");
            Assert.NotNull(RunUntilSent(2562));
            Assert.True(RunUntilActive("deckadvise(Clone)/Root/Btn_Close"));
            Assert.Equal("生灵牌最好只占60%~80%", TextAt("deckadvise(Clone)/Root/Text_Advise"));

            Click("deckadvise(Clone)/Root/Toggle_CloseTip");
            Click("deckadvise(Clone)/Root/Btn_Close");
            Assert.Equal(new byte[] { 2, 0, 0, 0 }, RunUntilSent(778).Body);
        }

        /// <summary>
        /// What the deck screen refuses itself: a third colour for a level-2 hero (the box ColorLimitBox), and a deck
        /// saved short of the hero's minimum (the tip, and the deck goes out not valid); Button_Empty clears after its
        /// confirm.
        /// </summary>
        [Fact]
        public void TheDeckScreenRefusesAThirdColourAndWarnsOfTooFewCards()
        {
            OpenCollection();
            OpenDeck(0);

            AddCard("藤蔓");
            ClickInBox("【金锋将军】只能使用2种五行的卡牌", "Button_OK");
            Assert.DoesNotContain("藤蔓守卫", DeckCards());

            Click(Deck + "/Panel_Deck/Button_Empty");
            ClickInBox("确定要清空牌组吗?", "Button_OK");
            Assert.Empty(DeckCards());
            AddCard("金甲");
            Click(Deck + "/Panel_Deck/Button_Save");

            Assert.NotNull(Box("卡牌数量不足。\n需要包含10~40张卡牌"));
            Assert.Equal(new Dictionary<int, int> { { 1004, 1 } }, ReadDeck(Body(RunUntilSent(2562))).m_Cards);
        }

        /// <summary>
        /// The local autosave (AutoSaveDeckToLocalFile, every 3 seconds while an edit is unsaved) writes the edited
        /// deck under SaveData/TmpDeckData; after the program ends without saving, the next start opens the deck with
        /// the edit, since the file's modify count matches the world's.
        /// </summary>
        [Fact]
        public void AnUnsavedEditComesBackAfterARestart()
        {
            OpenCollection();
            OpenDeck(0);
            AddCard("金甲");
            string saved = Path.Combine(m_Host.Folder, "BundleDB", "SaveData", "TmpDeckData", "20001", "0.tmp");
            Assert.True(EngineHost.RunUntil(() => File.Exists(saved), 150));

            m_Server.DropClients();
            StartProgram();
            Assert.True(RunUntilActive(Hall));
            Click(Hall + "/Down/kazu");
            Assert.True(EngineHost.RunUntil(() => DeckCell(0) != null, 150));
            OpenDeck(0);
            Assert.Contains("金甲战戟", DeckCards());
            Assert.Equal("11", TextAt(Deck + "/Panel_Deck/Button_Stat/Text"));
        }

        /// <summary>
        /// Auto-build (Button_Capacity, AutoDeckSelectColorUI): wood and fire are ticked first (colour indices 1 and 3),
        /// and the player owns 41 cards of them; AutoDeck takes up to three of each and hero 1672 (fire is among the
        /// colours), and the deck is saved at once.
        /// </summary>
        [Fact]
        public void AutoBuildMakesADeckOfTheTickedColours()
        {
            OpenCollection();
            OpenDeck(0);
            Click(Deck + "/Panel_Deck/Button_Capacity");
            const string Colours = "autodeckselectcolor(Clone)/Root";
            Assert.True(RunUntilActive(Colours + "/Button_Start"));
            Assert.Equal("33", TextAt(Colours + "/Color2/Image_2/Text_Num"));
            Assert.True(GameObject.Find(Colours + "/Color2/Toggle_Select").GetComponent<Toggle>().isOn);
            Assert.True(GameObject.Find(Colours + "/Color4/Toggle_Select").GetComponent<Toggle>().isOn);
            Click(Colours + "/Button_Start");

            SavedDeck saved = ReadDeck(Body(RunUntilSent(2562)));
            Assert.Equal(0, saved.m_Index);
            Assert.Equal("智能.木火", saved.m_Name);
            Assert.Equal(1672, saved.m_Hero);
            Assert.Equal(new Dictionary<int, int> { { 3001, 1 }, { 3002, 3 }, { 2001, 3 }, { 2002, 2 }, { 2003, 2 } }, saved.m_Cards);
            Assert.True(EngineHost.RunUntil(() => TextAt(Deck + "/Panel_Hero/Text_HeroName") == "烈阳真君", 30));
            Assert.Contains("藤蔓守卫", DeckCards());
            Assert.DoesNotContain("铁甲卫士", DeckCards());
        }

        /// <summary>
        /// The empty deck opens the choice of DeckRecommendTypeUI; its Btn_Recommend lists recommenddecks.xml's decks,
        /// Btn_View shows one (ViewRecommendDeck) and Btn_SaveDeck saves it into the empty deck.
        /// </summary>
        [Fact]
        public void ARecommendedDeckIsSavedIntoTheEmptyDeck()
        {
            OpenCollection();
            Assert.True(HostPointer.Click(DeckCell(2).Find("Button_Name").gameObject));
            Assert.True(RunUntilActive("deckrecommendtype(Clone)/Root/Btn_Recommend"));
            Click("deckrecommendtype(Clone)/Root/Btn_Recommend");
            const string Cell = "recommenddecks(Clone)/Root/ScrollDecks/Viewport/Content/TmpCell(Clone)";
            Assert.True(RunUntilActive(Cell + "/Btn_View"));
            Assert.Equal("金木入门", TextAt(Cell + "/Text_Name"));
            Assert.Equal("制作卡牌还要:0灵石", TextAt(Cell + "/Text_Fee"));

            Click(Cell + "/Btn_View");
            Assert.True(EngineHost.RunUntil(() => PageCards(0).Count == 4, 60));
            Assert.Equal("金木入门", TextAt(Deck + "/Panel_Hero/Button_Hero/Text"));
            Click(Deck + "/Panel_PracticeInfo/Btn_SaveDeck");

            SavedDeck saved = ReadDeck(Body(RunUntilSent(2562)));
            Assert.Equal(2, saved.m_Index);
            Assert.Equal("金木入门", saved.m_Name);
            Assert.Equal(1, saved.m_Hero);
            Assert.Equal(new Dictionary<int, int> { { 1001, 3 }, { 1002, 3 }, { 1003, 3 }, { 3001, 1 } }, saved.m_Cards);
            Assert.True(EngineHost.RunUntil(() => Texts().Contains("牌组已保存"), 60));
        }

        /// <summary>
        /// The world leaves one 1001 and one flash 1001 (11001, table 2): the recommended deck lacks 8 cards, and its
        /// 智能补满牌组 fails for too few; the empty slot stays free, and a second try still lacks 8, the owned counts as
        /// they were.
        /// </summary>
        [Fact]
        public void AutoFillingARecommendedDeckLeavesTheOwnedCardsAlone()
        {
            OpenCollection();
            Assert.True(m_Server.Send(2572, (ushort)2, (ushort)1, (ushort)1001, (ushort)1, (ushort)1, (ushort)11001, (ushort)1, (ushort)0, (ushort)0, (ushort)0, 0, 0, (ushort)0, (ushort)0, (ushort)0));
            Assert.True(HostPointer.Click(DeckCell(2).Find("Button_Name").gameObject));
            Assert.True(RunUntilActive("deckrecommendtype(Clone)/Root/Btn_Recommend"));
            Click("deckrecommendtype(Clone)/Root/Btn_Recommend");
            Assert.True(RunUntilActive("recommenddecks(Clone)/Root/ScrollDecks/Viewport/Content/TmpCell(Clone)/Btn_View"));
            Click("recommenddecks(Clone)/Root/ScrollDecks/Viewport/Content/TmpCell(Clone)/Btn_View");
            Assert.True(EngineHost.RunUntil(() => PageCards(0).Count == 4, 60));
            const string Lacking = "你可以保存残缺的牌组,缺少的牌手动去补满.也可以由系统智能补满(新手推荐)";
            Click(Deck + "/Panel_PracticeInfo/Btn_SaveDeck");
            Assert.Equal("缺少8张卡牌", Box(Lacking).Find("title").GetComponent<Text>().text);
            Assert.True(HostPointer.Click(Box(Lacking).Find("Button_Cancel").gameObject));
            Assert.NotNull(Box("保存失败，卡牌不足"));
            Click(Deck + "/Panel_PracticeInfo/Btn_SaveDeck");
            Assert.Equal("缺少8张卡牌", Box(Lacking).Find("title").GetComponent<Text>().text);
        }

        /// <summary>
        /// A card's preview (Panel_Build): the fourth 1004 is disenchanted for 100 lingshi (Break Set1 Tian), which pays for
        /// crafting it again (Build Set1 Tian); then one 3002 of 33 gives 5 (Break Set3 Di). The counts and the lingshi
        /// shown follow the world's answers, each naming the card chosen.
        /// </summary>
        [Fact]
        public void DisenchantingACardPaysForCraftingAnother()
        {
            OpenCollection();
            BreakOneFromPreview("金甲", "4张", "+100");
            // The source line: the set, colour and quality of card 1004, and where set 1 comes from.
            Assert.Equal("降龙系列·金系·史诗", TextAt(Build + "/CardFromTips/Name"));
            Assert.Equal("开启卡包获得,也可用灵石合成", TextAt(Build + "/CardFromTips/Text"));
            Assert.Equal(new byte[] { 0xEC, 3, 0, 0, 4, 0, 1, 0 }, RunUntilSent(2577).Body);
            Assert.True(EngineHost.RunUntil(() => TextAt(Build + "/LingshiNum/Text_Num") == "100", 150));
            Assert.Equal("3张", TextAt(Build + "/createNormalCard/Text_AllNum"));
            Assert.Null(GameObject.Find(Build + "/createNormalCard/break/Button_BreakNormal"));
            // The preview takes no clicks until its disenchant animation has shown the card again.
            Assert.True(RunUntilActive(Deck + "/Panel_Preview/card/AllCard", 60));

            Click(Build + "/createNormalCard/Button_BuildNormal");
            Assert.Equal(new byte[] { 0xEC, 3, 0, 0, 0, 0 }, RunUntilSent(2576).Body);
            Assert.True(EngineHost.RunUntil(() => TextAt(Build + "/createNormalCard/Text_AllNum") == "4张", 60));
            Assert.Equal("0", TextAt(Build + "/LingshiNum/Text_Num"));
            Assert.Equal("4", TextAt(Book + "/BigCardScrollViewCt/Viewport/Content/0/cell_tempcard(Clone)/Image_Total2/Text_Total"));
            // Likewise after the crafting animation.
            Assert.True(RunUntilActive(Deck + "/Panel_Preview/card/AllCard", 90));

            Click(Deck + "/Panel_Preview/Button_Close");
            BreakOneFromPreview("藤蔓", "33张", "+5");
            Assert.Equal("残征系列·木系·精良", TextAt(Build + "/CardFromTips/Name"));
            Assert.Equal("集齐该卡牌的碎片合成", TextAt(Build + "/CardFromTips/Text"));
            Assert.True(EngineHost.RunUntil(() => m_Server.ReceivedPackets().FindAll(p => p.Command == 2577).Count == 2, 150));
            Assert.Equal(new byte[] { 0xBA, 0x0B, 0, 0, 33, 0, 1, 0 }, RunUntilSent(2577).Body);
            Assert.True(EngineHost.RunUntil(() => TextAt(Build + "/LingshiNum/Text_Num") == "5", 150));
            Assert.Equal("32张", TextAt(Build + "/createNormalCard/Text_AllNum"));
        }

        /// <summary>Searches a card, opens its preview, checks the count owned and the lingshi a copy gives, and disenchants one.</summary>
        static void BreakOneFromPreview(string search, string count, string fee)
        {
            Search(search);
            ClickFirstCard();
            Assert.True(RunUntilActive(Build + "/createNormalCard/break/Button_BreakNormal"));
            Assert.Equal(count, TextAt(Build + "/createNormalCard/Text_AllNum"));
            Assert.Equal(fee, TextAt(Build + "/createNormalCard/break/Text_NormalBreakFee"));
            Click(Build + "/createNormalCard/break/Button_BreakNormal");
        }

        [Fact]
        public void CraftingWithoutEnoughLingshiIsRefused()
        {
            OpenCollection();
            Search("炎龙");
            ClickFirstCard();
            Assert.True(RunUntilActive(Build + "/createNormalCard/Button_BuildNormal"));
            Click(Build + "/createNormalCard/Button_BuildNormal");
            Assert.True(EngineHost.RunUntil(() => Texts().Contains("灵石不足"), 30));
            Assert.Null(m_Server.ReceivedPackets().Find(p => p.Command == 2576));
        }

        /// <summary>Btn_Break: the batch disenchant panel sums what lies beyond three copies, per rarity; Btn_StartBreak asks the world (BatchBreakCard 2578).</summary>
        [Fact]
        public void BatchDisenchantTakesTheCopiesBeyondThree()
        {
            OpenCollection();
            Click(Deck + "/Panel_DeckList/Btn_Break");
            const string Panel = Deck + "/Panel_BatchBreak";
            Assert.True(RunUntilActive(Panel + "/Btn_StartBreak"));
            Assert.Equal("30", TextAt(Panel + "/Panel_Rarity_2"));
            Assert.Equal("1", TextAt(Panel + "/Panel_Rarity_3"));
            Assert.Equal("+250", TextAt(Panel + "/Lingshi_Total/Text_Num"));

            Click(Panel + "/Btn_StartBreak");
            // Only-full-flash off, colours and types all on (31), rarities 3, 2 and 1 on.
            Assert.Equal(new byte[] { 0, 0, 31, 0, 0, 0, 31, 0, 0, 0, 1, 0, 1, 0, 1, 0 }, RunUntilSent(2578).Body);
            Assert.True(EngineHost.RunUntil(() => Texts().Contains("获得灵石:250颗"), 60));
            Assert.True(EngineHost.RunUntil(() => TextAt(Panel + "/Lingshi_Total/Text_Num") == "+0", 90));
            Assert.Equal("250", TextAt(Panel + "/LingshiNum/Text_Num"));
        }

        /// <summary>
        /// The locked cell after the decks opens UnlockDeckUI; the sixth deck costs nothing (valueconfig.xml Decks),
        /// so Button_Unlock1 asks the world (UnlockDeck 2564), which adds an empty deck. The seventh costs 50 yuanbao,
        /// which the player lacks: the screen offers to buy some instead and asks nothing.
        /// </summary>
        [Fact]
        public void ADeckSlotIsUnlockedWhileTheNextIsTooDear()
        {
            OpenCollection();
            Assert.Equal("尚未解锁", DeckCell(5).Find("Button_Name/Text").GetComponent<Text>().text);
            Assert.True(HostPointer.Click(DeckCell(5).Find("Button_Name").gameObject));
            Assert.True(RunUntilActive("unlockdeck(Clone)/Root/Button_Unlock1"));
            Assert.Equal("是否用0元宝,解锁下一个空牌组?", TextAt("unlockdeck(Clone)/Root/Text_Tip"));
            Click("unlockdeck(Clone)/Root/Button_Unlock1");
            Assert.Equal(new byte[] { 5, 0, 1, 0 }, RunUntilSent(2564).Body);
            Assert.True(EngineHost.RunUntil(() => Texts().Contains("获得一个空牌组"), 60));
            Assert.Equal(7, GameObject.Find(DeckList).transform.childCount);
            Assert.Equal("<空牌组>", DeckCell(5).Find("Button_Name/Text").GetComponent<Text>().text);
            Assert.Equal("4/6", TextAt(Deck + "/Panel_DeckList/Text_DeckCount"));

            Assert.True(HostPointer.Click(DeckCell(6).Find("Button_Name").gameObject));
            Assert.True(RunUntilActive("unlockdeck(Clone)/Root/Button_Unlock1"));
            Assert.Equal("是否用50元宝,解锁下一个空牌组?", TextAt("unlockdeck(Clone)/Root/Text_Tip"));
            Click("unlockdeck(Clone)/Root/Button_Unlock1");
            Assert.NotNull(Box("元宝不足,是否购买元宝?"));
            Assert.Single(m_Server.ReceivedPackets().FindAll(p => p.Command == 2564));
        }

        /// <summary>Button_Stat, then Button_PlayWithNpc: PlayWithTestNpc 2052 (32, the deck); the world's match start 2050 brings the client's VerifyRequest 1025.</summary>
        [Fact]
        public void ADeckIsTriedAgainstAnNpc()
        {
            OpenCollection();
            OpenDeck(1);
            Click(Deck + "/Panel_Deck/Button_Stat");
            Assert.True(RunUntilActive(Deck + "/Panel_StatInfo/Panel_Function/Button_PlayWithNpc"));
            Click(Deck + "/Panel_StatInfo/Panel_Function/Button_PlayWithNpc");
            Assert.Equal(new byte[] { 32, 0, 0, 0, 1, 0 }, RunUntilSent(2052).Body);
            ReceivedPacket verify = RunUntilSent(1025);
            Assert.NotNull(verify);
            Assert.Contains("npc-scene-verify", BodyText(verify));
        }

        /// <summary>
        /// A friend asks for help (DeckAssistRequest 2580, pushed by the world): the box's 同意 answers 2582, the world
        /// sends the friend's deck and cards (2583) and the deck screen opens in DeckAssist mode on them; the save goes
        /// out as DeckAssistSaveDeck 2584 for the friend, and Button_Finish ends the help (2585).
        /// </summary>
        [Fact]
        public void HelpingAFriendEditsAndSavesTheirDeck()
        {
            EnterHall();
            Assert.True(m_Server.Send(2580, (ulong)20002, "Mulan", (uint)1, (ushort)0, ""));
            ClickInBox("<color=#ff3600ff>Mulan</color>:\n请帮忙组一套牌", "Button_OK");
            BinaryReader answer = Body(RunUntilSent(2582));
            Assert.Equal(20002UL, answer.ReadUInt64());
            Assert.Equal(1, answer.ReadUInt16());

            Assert.True(EngineHost.RunUntil(() => GameObject.Find(Deck + "/Panel_Hero/Text_PlayerName") != null && DeckCards().Count > 0, 150));
            Assert.Equal("为Mulan组牌", TextAt(Deck + "/Panel_Hero/Text_PlayerName"));
            Assert.Equal(new List<string> { "铁甲卫士", "金光术", "金刃剑客", "青木树精" }, DeckCards());
            AddCard("藤蔓");
            Click(Deck + "/Panel_Deck/Button_Save");
            BinaryReader body = Body(RunUntilSent(2584));
            Assert.Equal(20002UL, body.ReadUInt64());
            SavedDeck saved = ReadDeck(body);
            Assert.Equal(0, saved.m_Index);
            Assert.Equal("Wood", saved.m_Name);
            Assert.Equal(1, saved.m_Cards[3002]);

            Click(Deck + "/Button_Finish");
            Assert.NotNull(RunUntilSent(2585));
            Assert.True(EngineHost.RunUntil(() => Texts().Contains("协助组牌完成"), 60));
            Assert.Null(GameObject.Find(Deck));
        }

        /// <summary>
        /// Asking a friend for help: a friend's details (Rival's), Btn_DeckRequest, then deckassistselectdeck on the first
        /// deck; its OK sends DeckAssistRequest 2580, which the world answers as sent (2581) and agreed (2582).
        /// </summary>
        [Fact]
        public void AFriendIsAskedToHelpWithADeck()
        {
            EnterHall();
            OpenAFriendsDetail();
            Click(Detail + "/FriendBtns/Btn_DeckRequest");
            const string Ask = "deckassistselectdeck(Clone)/Root";
            Assert.True(RunUntilActive(Ask + "/Button_OK"));
            Assert.Equal("请Rival协助你组牌", TextAt(Ask + "/Text_Tip"));
            Assert.Equal("Gold", TextAt(Ask + "/StartPanel/DeckdBg/Button/DeckHead/Panel/Text"));
            Click(Ask + "/Button_OK");

            BinaryReader request = Body(RunUntilSent(2580));
            Assert.Equal(30001UL, request.ReadUInt64());
            Assert.Equal(0, request.ReadUInt16());
            Assert.Equal("", ReadString(request));
            Assert.True(EngineHost.RunUntil(() => Texts().Contains("[Rival]同意协助你组牌"), 60));
            Assert.Contains("已发出协助组牌请求,等待对方回应", Texts());
            Assert.Null(GameObject.Find(Ask));
        }

        /// <summary>
        /// The 8-player room (login.json's desk swaps reserve cards) offers Button_Reserve instead of the deck editing; it
        /// opens exchangereserve on the sealed deck. A reserve card clicked inside its scroll shows Button_ToMain, which
        /// moves a copy into the main deck; Button_Save sends ExchangeReserve 2574, and the world's answer closes the screen,
        /// which then opens on the exchanged decks (a Save with nothing moved just closes it).
        /// </summary>
        [Fact]
        public void AReserveCardIsExchangedIntoTheSealedMainDeck()
        {
            EnterHall();
            ModeTests.ApplyForTheSealedEvent();
            const string Room = "matchinglist(Clone)/Root";
            Assert.True(RunUntilActive(Room + "/Button_Reserve", 60));
            Assert.Null(GameObject.Find(Room + "/Button_EditDeck"));
            Click(Room + "/Button_Reserve");

            const string Exchange = "exchangereserve(Clone)/Root";
            const string Reserve = Exchange + "/Scroll_Reserve/Viewport/Content/Cell_TempCard_Reserve(Clone)";
            Assert.True(RunUntilActive(Exchange + "/Button_Save"));
            Assert.Equal("40", TextAt(Exchange + "/Text_MainNum"));
            Assert.Equal("(40-80)", TextAt(Exchange + "/Text_MainLimit"));
            Assert.Equal("2", TextAt(Exchange + "/Text_ReserveNum"));
            Assert.Equal("铁甲卫士", TextAt(Reserve + "/Text_Name"));
            Click(Reserve);
            Assert.True(RunUntilActive(Reserve + "/Button_ToMain", 30));
            Click(Reserve + "/Button_ToMain");
            Assert.Equal("41", TextAt(Exchange + "/Text_MainNum"));
            Assert.Equal("1", TextAt(Exchange + "/Text_ReserveNum"));
            Click(Exchange + "/Button_Save");

            // Scene type 12 (Now8Match), none left the main deck, one 1001 (0x3E9) left the reserve.
            Assert.Equal(new byte[] { 12, 0, 0, 0, 0, 0, 1, 0, 0xE9, 3, 1, 0 }, RunUntilSent(2574).Body);
            Assert.True(EngineHost.RunUntil(() => Texts().Contains("更换备牌成功"), 60));
            Assert.Null(GameObject.Find(Exchange));
            Click(Room + "/Button_Reserve");
            Assert.True(RunUntilActive(Exchange + "/Button_Save"));
            Assert.Equal("41", TextAt(Exchange + "/Text_MainNum"));
            Assert.Equal("1", TextAt(Reserve + "/Text_Num"));
            Assert.Equal("1", TextAt(Exchange + "/Scroll_Main/Viewport/Content/Cell_TempCard_Main(Clone)/Text_Num"));
            Click(Exchange + "/Button_Save");
            Assert.True(EngineHost.RunUntil(() => GameObject.Find(Exchange) == null, 30));
            Assert.Single(m_Server.ReceivedPackets().FindAll(p => p.Command == 2574));
        }

        /// <summary>Button_Stat's panel: Button_DeckInfor shows the deck's statistics (DeckInforUI); the sort toggles order the deck's cards.</summary>
        [Fact]
        public void TheStatPanelShowsDeckInfoAndSortsTheDeck()
        {
            OpenCollection();
            OpenDeck(0);
            Click(Deck + "/Panel_Deck/Button_Stat");
            Assert.True(RunUntilActive(Deck + "/Panel_StatInfo/Panel_Function/Button_DeckInfor"));
            Click(Deck + "/Panel_StatInfo/Panel_Function/Button_DeckInfor");
            const string Info = "deckinfor(Clone)/Root";
            Assert.True(RunUntilActive(Info + "/numbs/zk"));
            Assert.Equal("总卡数：10", TextAt(Info + "/numbs/zk"));
            Assert.Equal("生灵：7", TextAt(Info + "/numbs/sl"));
            Assert.Equal("法术：3", TextAt(Info + "/numbs/fs"));
            Assert.Equal("金锋将军", TextAt(Info + "/Button_Hero/heroName"));
            Assert.Equal("Tester", TextAt(Info + "/zz"));
            Click(Info + "/Btn_Back");

            Assert.Equal(new List<string> { "铁甲卫士", "金光术", "火狐", "金刃剑客" }, DeckCards());
            Click(Deck + "/Panel_StatInfo/Panel_Sort/Toggle_2");
            Assert.Equal(new List<string> { "铁甲卫士", "金光术", "金刃剑客", "火狐" }, DeckCards());
        }

        /// <summary>The collection screen open (the hall's kazu button) with its first page built.</summary>
        void OpenCollection()
        {
            EnterHall();
            Click(Hall + "/Down/kazu");
            Assert.True(EngineHost.RunUntil(() => GameObject.Find(Book) != null && PageCards(0).Count > 0, 150));
        }

        /// <summary>Opens the deck of the deck list's cell (cells share one name, so by index) and waits for its cards.</summary>
        void OpenDeck(int index)
        {
            Assert.True(HostPointer.Click(DeckCell(index).Find("Button_Name").gameObject));
            Assert.True(EngineHost.RunUntil(() => GameObject.Find(DeckCardList) != null && DeckCards().Count > 0 && GameObject.Find(Deck + "/Panel_Hero/Button_Hero") != null, 90));
        }

        /// <summary>Finds a card by its name in the collection and adds it to the open deck (Panel_AddRemove/Button_Add).</summary>
        static void AddCard(string name)
        {
            Search(name);
            ClickFirstCard();
            Click(Book + "/Panel_AddRemove/Button_Add");
        }

        /// <summary>Clicks the first card of the collection's page (cells share one name, so only the first has a path).</summary>
        static void ClickFirstCard()
        {
            Click(Book + "/BigCardScrollViewCt/Viewport/Content/0/cell_tempcard(Clone)/Panel_MouseEvent");
        }

        static Transform DeckCell(int index)
        {
            GameObject list = GameObject.Find(DeckList);
            return list == null || list.transform.childCount <= index ? null : list.transform.GetChild(index);
        }

        /// <summary>Types into the advanced filter's text field: Button_Adv opens it, its Button_Close shuts it (cards take no clicks while it is open).</summary>
        static void Search(string text)
        {
            Click(Filter + "/Button_Adv");
            HostPointer.Type(GameObject.Find(Filter + "/Panel_Adv/InputField_String"), text);
            Click(Filter + "/Panel_Adv/Button_Close");
            Assert.True(EngineHost.RunUntil(() => GameObject.Find(Book + "/BigCardScrollViewCt/Viewport/Content/0") != null, 30));
        }

        /// <summary>The names of the cards on a page of the collection, in order.</summary>
        static List<string> PageCards(int page)
        {
            List<string> names = new List<string>();
            GameObject panel = GameObject.Find(Book + "/BigCardScrollViewCt/Viewport/Content/" + page);
            if (panel != null)
                foreach (Text text in panel.GetComponentsInChildren<Text>())
                    if (text.name == "name_Text")
                        names.Add(text.text);
            return names;
        }

        /// <summary>The names of the cards in the open deck, in order.</summary>
        static List<string> DeckCards()
        {
            List<string> names = new List<string>();
            GameObject list = GameObject.Find(DeckCardList);
            for (int i = 0; list != null && i < list.transform.childCount; i++)
                names.Add(list.transform.GetChild(i).Find("Text_Name").GetComponent<Text>().text);
            return names;
        }

        /// <summary>The message box (under AllTipsCanvas) whose text is the given one, once it shows; null if none does.</summary>
        static Transform Box(string text)
        {
            Transform found = null;
            EngineHost.RunUntil(() =>
            {
                GameObject root = GameObject.Find(Tips);
                for (int i = 0; root != null && i < root.transform.childCount && found == null; i++)
                {
                    Transform box = root.transform.GetChild(i);
                    Transform boxText = box.Find("text");
                    if (box.gameObject.activeInHierarchy && boxText != null && boxText.GetComponent<Text>().text == text)
                        found = box;
                }
                return found != null;
            }, 60);
            return found;
        }

        static void ClickInBox(string text, string button)
        {
            Transform box = Box(text);
            Assert.NotNull(box);
            Assert.True(HostPointer.Click(box.Find(button).gameObject));
        }

        static BinaryReader Body(ReceivedPacket packet)
        {
            Assert.NotNull(packet);
            return new BinaryReader(new MemoryStream(packet.Body));
        }

        /// <summary>A string as Packet.Write puts it: a u32 byte count and the UTF-8 bytes.</summary>
        static string ReadString(BinaryReader body)
        {
            return Encoding.UTF8.GetString(body.ReadBytes((int)body.ReadUInt32()));
        }

        class SavedDeck
        {
            public int m_Index;
            public string m_Name;
            public int m_Hero;
            public Dictionary<int, int> m_Cards = new Dictionary<int, int>();
        }

        /// <summary>A deck as DeckUI.SendSaveDeck writes it: index, modify count, name, hero, the main and reserve counts, then the main cards' (id, count) pairs.</summary>
        static SavedDeck ReadDeck(BinaryReader body)
        {
            SavedDeck deck = new SavedDeck { m_Index = body.ReadUInt16() };
            body.ReadUInt16();
            deck.m_Name = ReadString(body);
            deck.m_Hero = body.ReadUInt16();
            int main = body.ReadUInt16();
            body.ReadUInt16();
            for (int i = 0; i < main; i++)
                deck.m_Cards[body.ReadUInt16()] = body.ReadUInt16();
            return deck;
        }
    }
}
