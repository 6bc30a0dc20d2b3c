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

        [Fact]
        public void AnAddedCardIsSavedAndTheWorldKeepsIt()
        {
            OpenCollection();
            OpenDeck(0);
            Assert.Equal("10", TextAt(Deck + "/Panel_Deck/Button_Stat/Text"));

            Search("金甲");
            Click(Book + "/BigCardScrollViewCt/Viewport/Content/0/cell_tempcard(Clone)/Panel_MouseEvent");
            Click(Book + "/Panel_AddRemove/Button_Add");
            Assert.Contains("金甲战戟", DeckCards());
            Assert.Equal("11", TextAt(Deck + "/Panel_Deck/Button_Stat/Text"));
            Click(Deck + "/Panel_Deck/Button_Save");

            BinaryReader body = Body(RunUntilSent(2562));
            Assert.Equal(0, body.ReadUInt16());
            Assert.Equal(0, body.ReadUInt16());
            Assert.Equal("Gold", ReadString(body));
            Assert.Equal(1, body.ReadUInt16());
            Dictionary<int, int> main = ReadCards(body);
            Assert.Equal(1, main[1004]);
            Assert.Equal(3, main[1001]);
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
                List<object> fields = new List<object> { (ushort)0, (ushort)0, (ushort)3, (ushort)2, (ushort)0, "Bad", (ushort)1, (ushort)bad[0], (ushort)((bad.Length - 1) / 2), (ushort)0 };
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
        /// What the deck screen refuses itself: a third colour for a level-2 hero (the box ColorLimitBox), and a deck
        /// saved short of the hero's minimum (the tip, and the deck goes out not valid); Button_Empty clears after its
        /// confirm.
        /// </summary>
        [Fact]
        public void TheDeckScreenRefusesAThirdColourAndWarnsOfTooFewCards()
        {
            OpenCollection();
            OpenDeck(0);

            Search("藤蔓");
            Click(Book + "/BigCardScrollViewCt/Viewport/Content/0/cell_tempcard(Clone)/Panel_MouseEvent");
            Click(Book + "/Panel_AddRemove/Button_Add");
            ClickInBox("【金锋将军】只能使用2种五行的卡牌", "Button_OK");
            Assert.DoesNotContain("藤蔓守卫", DeckCards());

            Click(Deck + "/Panel_Deck/Button_Empty");
            ClickInBox("确定要清空牌组吗?", "Button_OK");
            Assert.Empty(DeckCards());
            Search("金甲");
            Click(Book + "/BigCardScrollViewCt/Viewport/Content/0/cell_tempcard(Clone)/Panel_MouseEvent");
            Click(Book + "/Panel_AddRemove/Button_Add");
            Click(Deck + "/Panel_Deck/Button_Save");

            Assert.NotNull(Box("卡牌数量不足。\n需要包含10~40张卡牌"));
            BinaryReader body = Body(RunUntilSent(2562));
            body.ReadBytes(4);
            ReadString(body);
            body.ReadUInt16();
            Assert.Equal(new Dictionary<int, int> { { 1004, 1 } }, ReadCards(body));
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
            Transform list = GameObject.Find(DeckCardList).transform;
            for (int i = 0; i < list.childCount; i++)
                names.Add(list.GetChild(i).Find("Text_Name").GetComponent<Text>().text);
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

        /// <summary>The main cards of a deck as SaveDeck writes them: the main and reserve counts, then (id, count) pairs.</summary>
        static Dictionary<int, int> ReadCards(BinaryReader body)
        {
            int main = body.ReadUInt16();
            body.ReadUInt16();
            Dictionary<int, int> cards = new Dictionary<int, int>();
            for (int i = 0; i < main; i++)
                cards[body.ReadUInt16()] = body.ReadUInt16();
            return cards;
        }
    }
}
