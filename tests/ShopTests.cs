using System;
using System.Collections.Generic;
using GameServer;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The shop, soft currency, card packs and the bag, against the world of login.json.</summary>
    public class ShopTests : GameTests
    {
        const string Mall = "mall(Clone)/Root";
        const string OpenDeck = "opendeckui2(Clone)/Root";
        const string Bag = "personage(Clone)/Root/Panel_Bag";

        /// <summary>The hall, then the shop on its card pack tab (its open asks for the longzhu week: 1818).</summary>
        void OpenShop()
        {
            EnterHall();
            Click(Hall + "/shop");
            Assert.NotNull(RunUntilSent(1818));
            Assert.True(RunUntilActive(Mall + "/Panel_pack/Button_BuyBag2"));
        }

        /// <summary>The hall, then the profile screen on its bag tab.</summary>
        void OpenBag()
        {
            EnterHall();
            Click(Hall + "/playerInfo/Image");
            Assert.True(RunUntilActive("personage(Clone)/Root/Toggle_Group/Toggle_bag"));
            Click("personage(Clone)/Root/Toggle_Group/Toggle_bag");
            Assert.True(RunUntilActive(Bag + "/ItemDetail/Btn_Use"));
        }

        /// <summary>Clicks each card of an opened pack face up.</summary>
        static void FlipTheFiveCards()
        {
            for (int i = 1; i <= 5; i++)
            {
                // A card takes clicks once it has flown to its place (its collider on: ShowIdleMove).
                Assert.True(RunUntilActive(OpenDeck + "/CardPos/pos" + i + "/node/card/rigidcoll", 60));
                Click(OpenDeck + "/CardPos/pos" + i + "/node/card");
            }
        }

        static bool ShowsText(string path, string text)
        {
            GameObject go = GameObject.Find(path);
            return go != null && go.GetComponent<UnityEngine.UI.Text>().text == text;
        }

        [Fact]
        public void BuyingFivePacksSendsTheShopIdAndShowsTheNewCountAndMoney()
        {
            OpenShop();
            Assert.Equal("30", TextAt(Mall + "/packInfo/PackCount/Count"));
            Assert.Equal("450", TextAt(Mall + "/Panel_pack/Button_BuyBag3/Text"));

            Click(Mall + "/Panel_pack/Button_BuyBag3");

            // EItem_ShopBuy 1801: the shop id as u16 (shop 3: five packs for 450 money).
            Assert.Equal(new byte[] { 3, 0 }, RunUntilSent(1801).Body);
            Assert.True(EngineHost.RunUntil(() => ShowsText(Mall + "/packInfo/PackCount/Count", "35"), 120));
            Assert.Equal("550", TextAt(Mall + "/Panel_Money/MoneyNum/Text_Num"));
        }

        /// <summary>The price checks the shop makes itself: nothing goes out, a tip offers the purchase instead.</summary>
        [Fact]
        public void TooLittleMoneyYuanbaoOrLongzhuIsRefusedOnTheSpot()
        {
            OpenShop();

            Click(Mall + "/Panel_pack/Button_BuyBag5");    // 1600 money, the player has 1000
            Assert.True(RunUntilActive("AllTipsCanvas/root/BuyMoneyTip"));
            Click(Mall + "/Panel_pack/Button_BuyBag4");    // 80 yuanbao, the player has none
            Assert.True(RunUntilActive("AllTipsCanvas/root/BuyYuanBaoTip"));
            Click(Mall + "/BtnGroup/Toggle_longzhushop");
            Click(Mall + "/Panel_longzhushop/headObj/head1/Button_Buy");    // 30 longzhu, the player has none
            Assert.True(EngineHost.RunUntil(() => Texts().Contains("龙珠不足"), 30));

            Assert.Null(m_Server.WaitForPacket(1801, 0));
            // The money tip's OK opens the soft-currency purchase.
            Click("AllTipsCanvas/root/BuyMoneyTip/Button_OK");
            Assert.True(RunUntilActive("buymoney(Clone)/Root/scroll/GridContent/cell(Clone)/Button_Duihuan"));
        }

        /// <summary>The head chosen (the first cell, 102, which the login doesn't own) is bought and worn at once: 1806 names it, ChangeHead 1807 follows, and its cell shows it worn and owned.</summary>
        [Fact]
        public void ABoughtHeadIsWorn()
        {
            OpenShop();
            Click(Mall + "/BtnGroup/Toggle_touxiang");
            string first = Mall + "/Panel_touxiang/ScrollPanel/GridContent/tempPage(Clone)/0";
            string second = Mall + "/Panel_touxiang/ScrollPanel/GridContent/tempPage(Clone)/1";
            Assert.True(RunUntilActive(first + "/isnew"));
            Click(first + "/kuang");
            Assert.True(RunUntilActive(first + "/xz_kuang"));
            Assert.Null(GameObject.Find(first + "/gou"));

            Click(Mall + "/Panel_touxiang/gm");

            Assert.Equal(new byte[] { 102, 0 }, RunUntilSent(1805).Body);
            Assert.True(EngineHost.RunUntil(() => Texts().Contains("购买成功"), 30));
            Assert.Equal(new byte[] { 102, 0 }, RunUntilSent(1807).Body);
            Assert.True(RunUntilActive(first + "/gou", 60));
            Assert.True(RunUntilActive(first + "/hasMark"));
            Assert.Null(GameObject.Find(second + "/gou"));
        }

        [Fact]
        public void ExchangingYuanbaoForMoneyShowsTheNewBalance()
        {
            OpenShop();
            Click(Mall + "/Panel_pack/Button_Buy");
            Assert.True(RunUntilActive("buymoney(Clone)/Root/scroll/GridContent/cell(Clone)/Button_Duihuan"));
            // The second amount cell: 50 yuanbao for 5500 money.
            Transform second = GameObject.Find("buymoney(Clone)/Root/scroll/GridContent").transform.GetChild(1);
            Assert.Equal("50", second.Find("yuanbao").GetComponent<UnityEngine.UI.Text>().text);
            Assert.Equal("5500", second.Find("money").GetComponent<UnityEngine.UI.Text>().text);

            Assert.True(UnityEngine.EventSystems.HostPointer.Click(second.Find("Button_Duihuan").gameObject));

            // EItem_BuyMoney 1804: the yuanbao to spend as u32; the login's 1000 and the cell's 5500.
            Assert.Equal(50u, BitConverter.ToUInt32(RunUntilSent(1804).Body, 0));
            Assert.True(EngineHost.RunUntil(() => ShowsText("buymoney(Clone)/Root/Panel_Money/MoneyNum/Text_Num", "6500"), 60));
            Click("buymoney(Clone)/Root/close");
            Assert.True(EngineHost.RunUntil(() => ShowsText(Mall + "/Panel_Money/MoneyNum/Text_Num", "6500"), 30));
        }

        [Fact]
        public void OpeningAPackLaysFiveCardsThatFlipIntoTheCollection()
        {
            OpenShop();
            Click(Mall + "/packInfo/Button_OpenDeck");
            Assert.True(RunUntilActive(OpenDeck + "/Btn_OpenOne"));
            Assert.Equal("持有:30包", TextAt(OpenDeck + "/Text_LeftNum"));

            Click(OpenDeck + "/Btn_OpenOne");

            // OpenCardPacket 1797: item id, pack count, start index, packs in the run.
            byte[] body = RunUntilSent(1797).Body;
            Assert.Equal(new ushort[] { 10001, 1 }, new[] { BitConverter.ToUInt16(body, 0), BitConverter.ToUInt16(body, 2) });
            Assert.Equal(new[] { 0, 1 }, new[] { BitConverter.ToInt32(body, 4), BitConverter.ToInt32(body, 8) });
            Assert.True(RunUntilActive(OpenDeck + "/CardPos/pos1/node/card", 120));
            Assert.Null(GameObject.Find(OpenDeck + "/Btn_OK"));
            FlipTheFiveCards();
            // Every card is face up: OK returns to the open buttons, Back to the shop.
            Assert.True(RunUntilActive(OpenDeck + "/Btn_OK", 60));
            // The screen takes input again once OK's punch has played (0.5 s delay, 0.4 s).
            Engine.Run(30);
            Click(OpenDeck + "/Btn_OK");
            Assert.True(RunUntilActive(OpenDeck + "/Btn_Back", 60));
            Assert.Equal("持有:29包", TextAt(OpenDeck + "/Text_LeftNum"));
            Click(OpenDeck + "/Btn_Back");
            Assert.True(RunUntilActive(Mall + "/packInfo/Button_OpenDeck"));
        }

        /// <summary>Open All (shown from 30 packs) asks for the packs ten at a time, one request a second.</summary>
        [Fact]
        public void OpenAllAsksForThirtyPacksInThreeBatches()
        {
            OpenShop();
            Click(Mall + "/packInfo/Button_OpenDeck");
            Assert.True(RunUntilActive(OpenDeck + "/Btn_OpenAll"));

            Click(OpenDeck + "/Btn_OpenAll");

            Assert.True(EngineHost.RunUntil(() => m_Server.ReceivedPackets().FindAll(p => p.Command == 1797).Count == 3, 150));
            List<ReceivedPacket> requests = m_Server.ReceivedPackets().FindAll(p => p.Command == 1797);
            for (int i = 0; i < 3; i++)
            {
                Assert.Equal(10, BitConverter.ToUInt16(requests[i].Body, 2));
                Assert.Equal(i * 10, BitConverter.ToInt32(requests[i].Body, 4));
                Assert.Equal(30, BitConverter.ToInt32(requests[i].Body, 8));
            }
        }

        [Fact]
        public void ABoxInTheBagSendsItsIdAndShowsItsReward()
        {
            OpenBag();
            string box = Bag + "/scroll/GridContent/2/item";
            Assert.Equal("1", TextAt(box + "/num"));
            Click(box + "/icon");
            Assert.Equal("宝箱", TextAt(Bag + "/ItemDetail/title"));

            Click(Bag + "/ItemDetail/Btn_Use");

            // C2W_OpenRandomBox 1820: the box's item id as u16.
            Assert.Equal(39001, BitConverter.ToUInt16(RunUntilSent(1820).Body, 0));
            // CommonRewardTip 779 shows the reward; the item update 1794 takes the box out of the grid.
            Assert.True(RunUntilActive("commonrewards(Clone)/Root/AwardNode/Icon/Text"));
            Assert.Equal("x100", TextAt("commonrewards(Clone)/Root/AwardNode/Icon/Text"));
            Assert.Equal("灵石", TextAt("commonrewards(Clone)/Root/AwardNode/CardNameText"));
            Assert.Null(GameObject.Find(box));
            Assert.Equal("100", TextAt(Bag + "/Panel_Money/LingshiNum/Text_Num"));
        }

        /// <summary>Use on a pack opens the pack screen of its kind: the single-colour packs count apart and open as 10003, wood cards.</summary>
        [Fact]
        public void PacksInTheBagOpenThePackScreenOfTheirKind()
        {
            OpenBag();
            Click(Bag + "/scroll/GridContent/1/item/icon");
            Assert.Equal("卡包", TextAt(Bag + "/ItemDetail/title"));
            Click(Bag + "/ItemDetail/Btn_Use");
            Assert.True(RunUntilActive(OpenDeck + "/Text_LeftNum"));
            Assert.Equal("持有:30包", TextAt(OpenDeck + "/Text_LeftNum"));
            Click(OpenDeck + "/Btn_Back");

            Click(Bag + "/scroll/GridContent/0/item/icon");
            Assert.Equal("单系卡包", TextAt(Bag + "/ItemDetail/title"));
            Click(Bag + "/ItemDetail/Btn_Use");
            Assert.True(EngineHost.RunUntil(() => ShowsText(OpenDeck + "/Text_LeftNum", "持有:2包"), 60));
            Click(OpenDeck + "/Btn_OpenOne");
            Assert.Equal(10003, BitConverter.ToUInt16(RunUntilSent(1797).Body, 0));
            // The world opens that wood pack: one left, five cards of its colour laid out.
            Assert.True(EngineHost.RunUntil(() => ShowsText(OpenDeck + "/Text_LeftNum", "持有:1包"), 120));
            FlipTheFiveCards();
            Assert.True(RunUntilActive(OpenDeck + "/Btn_OK", 60));
            List<string> names = new List<string>();
            foreach (UnityEngine.UI.Text text in GameObject.Find(OpenDeck + "/CardPos").GetComponentsInChildren<UnityEngine.UI.Text>())
                if (text.name == "name_Text")
                    names.Add(text.text);
            Assert.Equal(5, names.Count);
            Assert.All(names, name => Assert.Contains(name, new[] { "青木树精", "藤蔓守卫" }));
        }

        /// <summary>W2C_BuyNewPlayerBag 800 comes after a payment, which no request of the client's makes: the test sends it.</summary>
        [Fact]
        public void TheNewcomerChestOpensAndItsBackgroundClosesIt()
        {
            EnterHall();
            Assert.NotNull(RunUntilSent(516));

            m_Server.Send(800, (ushort)3);

            string opening = "BaoxiangOpening(Clone)/Root/node/Bg_baoxiang_Opening";
            Assert.True(RunUntilActive(opening + "/baoxiang/UI_fafangjianli01/Image/Text"));
            Assert.Equal("X3", TextAt(opening + "/baoxiang/UI_fafangjianli01/Image/Text"));
            // bgBtn closes it once the two seconds of the opening have passed.
            Engine.Run(70);
            Click(opening + "/bgBtn");
            Assert.True(EngineHost.RunUntil(() => GameObject.Find("BaoxiangOpening(Clone)") == null, 30));
        }
    }
}
