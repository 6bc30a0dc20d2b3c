/*
 * Shows a read-only popup for one deck: its hero, author, card counts by type, and the sorted main
 * cards laid out in pages of 24. Create stores the CreateArg, which Init requires to be set and to
 * carry a deck. Init builds the header and the card pages, and wires the buttons.
 * CreateNewCardCell clones the hidden card template and, in guild mode, adds to the owned and
 * required totals that Init shows after the loop. CloseUi also destroys the view when it was
 * embedded under a parent node.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using GamePlugin;
using UnityEngine.EventSystems;

namespace GameDll
{
    public class DeckInforUI : UiBase
    {
        /// <summary>
        /// Set only by Create, from the open style's create argument, and read throughout Init and
        /// CreateNewCardCell.
        /// </summary>
        private CreateArg m_CreateArg;
        public Transform m_Root;
        public GameObject m_BtnOK;
        public class CreateArg
        {
            public string m_Author = "";
            public DeckSelectControl.OnDeckClickEventHandler m_OnDeckSelect;
            public Deck m_Deck;
            /// <summary>
            /// 是否是联盟前往制作
            /// </summary>
            public bool m_GuildGotoMake;
        }

        /// <summary>
        /// Sum of required copies over every card cell built in guild mode; stays 0 otherwise.
        /// </summary>
        int m_TotalNum = 0;
        /// <summary>
        /// Sum of owned copies, each capped at that card's required count, so it never exceeds
        /// m_TotalNum.
        /// </summary>
        int m_OwnNum = 0;

        public static DeckInforUI Create(EUiTag tag, UiOpenOptionAndStyle style)
        {

            DeckInforUI ui = new DeckInforUI();
            // A direct cast, so a create argument of another type throws here; a null argument
            // passes and only fails once Init reads its deck.
            ui.m_CreateArg = (CreateArg)style.m_CreateArg;
            return ui;
        }

        public static DeckInforUI GetInstance()
        {
            DeckInforUI instance = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.DeckInfor) as DeckInforUI;
            return instance;
        }

        /// <summary>
        /// Returns the "Root" child when the prefab has one, the whole object when it does not, and
        /// null before the object exists.
        /// </summary>
        public GameObject GetObject()
        {
            GameObject gameObject = base.GetObject();
            if (gameObject == null) return null;
            Transform node = gameObject.transform.FindChild("Root");
            if (node == null) return gameObject;
            return node.gameObject;
        }

        Deck m_Deck = null;
        /// <summary>
        /// 英雄卡初始化
        /// </summary>
        /// <param name="heroBtn"></param>
        /// <param name="deck"></param>
        public static void InitDeckHead(Transform heroBtn,Deck deck)
        {
            // The hero card may be missing; the code below then uses id 0 for the icon lookup and
            // an empty hero name.
            CardData heroCard = CardDataMgr.GetInstance().GetCardData(deck.m_HeroCardId);
            string text = deck.m_DeckName;

            heroBtn.FindChild("Text").GetComponent<Text>().text = text;
            ushort skillIconId = SkillIconDataMgr.GetInstance().GetIconId(heroCard == null ? (ushort)0 : heroCard.GetId());
            // The icon id becomes the texture name inside "ui/skillicon", e.g. id 12 gives
            // "skill12".
            string container = "skill" + skillIconId;
            TextureMgs.GetInstance().LoadTexture("ui/skillicon", container, heroBtn.FindChild("head/Image").GetComponent<RawImage>());

            UiUtil.SetText(heroBtn, "heroName", heroCard == null ? "" : heroCard.m_Name);
        }



        public override void Init()
        {
            m_Root = GetObject().transform;
            // When opened inside another panel, the view is reset and reparented with
            // worldPositionStays false, so it takes the parent's local space.
            if (m_OptionAndStyle.m_ParentNode != null)
            {
                m_Root.localPosition = new Vector3(0, 0, 0);
                m_Root.localScale = new Vector3(1, 1, 1);
                m_Root.SetParent(m_OptionAndStyle.m_ParentNode, false);
            }


            m_Deck = m_CreateArg.m_Deck;

            InitDeckHead(m_Root.Find("Button_Hero"), m_Deck);
            UiUtil.BtnAddOnClickListener(m_Root, "Btn_Back", OnClickClose);
            UiUtil.BtnAddOnClickListener(m_Root, "Btn_GotoMake", () =>
            {
                // Battle state is checked again on click, since the gray style set below only
                // reflects the state when Init ran.
                if (ChatBox.GetInstance().m_isInBattle)
                {
                    MessageBox.ShowUpTipString("战斗中无法开启该操作");
                    return;
                }

                UiBase ui = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Deck);
                DeckUI deckUI = ui as DeckUI;
                if (deckUI != null)
                {
                    // An already-open Deck UI is closed first, so the reopen below starts from a
                    // fresh create argument.
                    UiMgr.GetInstance().CloseUi(EUiTag.Deck);
                }

                // This popup and the chat box are closed before the Deck UI opens in its
                // recommend-deck view for this deck.
                CloseUi();
                ChatBox.GetInstance().OnClickClose();

                DeckUI.CreateArg arg = new DeckUI.CreateArg(ESceneType.None);
                arg.m_SubUIType = DeckUI.ESubUIType.ViewRecommendDeck;
                arg.m_Deck = m_Deck;
                arg.m_CloseDeckWhenBack = true;
                arg.m_RecomCardFromChat = true;
                UiOpenOptionAndStyle style = UiOpenOptionAndStyle.NewPopupScene();
                style.m_CreateArg = arg;
                UiMgr.GetInstance().OpenUi(EUiTag.Deck, style);
            });

            // The make button and the owned-count panel are shown only in guild mode.
            m_Root.Find("Btn_GotoMake").gameObject.SetActive(m_CreateArg.m_GuildGotoMake);
            m_Root.Find("HasGet").gameObject.SetActive(m_CreateArg.m_GuildGotoMake);
            UiUtil.SetImageGrayStyle(m_Root.Find("Btn_GotoMake").gameObject, ChatBox.GetInstance().m_isInBattle);
            UiUtil.SetText(m_Root, "zz", m_CreateArg.m_Author);

            UiUtil.SetText(m_Root, "numbs/sl", "生灵：" + m_Deck.GetCardCountByCardType(33u));
            UiUtil.SetText(m_Root, "numbs/fs", "法术：" + m_Deck.GetCardCountByCardType(6u));
            UiUtil.SetText(m_Root, "numbs/zb", "装备：" + m_Deck.GetCardCountByCardType(24u));
            UiUtil.SetText(m_Root, "numbs/tk", "天卡数：" + m_Deck.GetCardCountByRarity(ECardRarity.Gold));
            UiUtil.SetText(m_Root, "numbs/zk",  "总卡数：" + m_Deck.GetMainCardCount());

            Transform pageContentNode = m_Root.Find("PageContent");
            Transform cellTempCardNode = m_Root.Find("Cell_TempCard");
       
            Transform scrollNode = m_Root.Find("Cards/scroll");
            Transform gridContentNode = scrollNode.FindChild("GridContent");
        
            // Old pages are cleared so a repeated Init does not stack pages.
            Util.SafeDestroyObjectChildren(gridContentNode);
            // Pages are counted from distinct card ids, not from copies: 50 ids give ceil(50/24) =
            // 3 pages.
            int pageNum = (int)Math.Ceiling(m_Deck.m_MainCards.Keys.Count * 1.0 / 24);
            Transform[] pageNodes = new Transform[pageNum];
            for (int i = 0; i < pageNum; i++)
            {
                Transform pageNode = UnityEngine.Object.Instantiate(pageContentNode);
                pageNode.gameObject.SetActive(true);
                pageNode.localPosition = new Vector3(0, 0, 0);
                pageNode.localScale = new Vector3(1, 1, 1);
                pageNode.SetParent(gridContentNode, false);
                pageNodes[i] = pageNode;
            }
            int allCardNum = 0;

            // Reset before building cells, because CreateNewCardCell adds to these totals.
            m_TotalNum = 0;
            m_OwnNum = 0;

            List<CardWithNum> cards = new List<CardWithNum>();
            foreach (ushort cardId in m_Deck.m_MainCards.Keys)
            {
                CardWithNum t = new CardWithNum(CardDataMgr.GetInstance().GetCardData(cardId), (ushort)(m_Deck.m_MainCards[cardId]));
                cards.Add(t);
            }
            // Sorted before placing, so page order follows the deck sort used in the Deck UI.
            DeckUI.SortCardsInDeck(cards);

            foreach (CardWithNum cwn in cards)
            {
                ushort count = (ushort)cwn.m_Num;
                CardData card = cwn.m_CardData;
                // Integer division places cards 0 to 23 on page 0 and card 24 on page 1.
                int pageIndex = allCardNum / 24;

                // Cards with no data are skipped without advancing allCardNum, so later cards
                // close the gap.
                if (card != null)
                {
                    Transform newCardCell = CreateNewCardCell(card, count);
                    newCardCell.SetParent(pageNodes[pageIndex], false);
                    allCardNum++;
                }
            }

            Util.UpdateContentSize(scrollNode, gridContentNode, false, true);

            // The paging component is added only if the scroll node lacks one, so it is reused
            // across inits.
            PageScrollView pageScrollView = scrollNode.gameObject.GetComponent<PageScrollView>();
            if (pageScrollView == null)
            {
                pageScrollView = scrollNode.gameObject.AddComponent<PageScrollView>();
            }
            Transform preBtn = m_Root.FindChild("Cards/Button_Left");
            Transform nextBtn = m_Root.FindChild("Cards/Button_Right");
            Transform tips = m_Root.FindChild("Cards/Tips");
            // Button and page setup is deferred by 0.01 seconds on the root object instead of
            // running at once.
            Util.DelayCall(0.01f, m_Root.gameObject, () =>
            {
                pageScrollView.InitBtnAndTipNode(preBtn, nextBtn, tips);
                pageScrollView.GotoPage(0);
            });

            // Read after the loop, once every cell has added to the totals.
            var hasGetNumText = m_Root.FindChild("HasGet/HasGetNum").GetComponent<Text>();
            hasGetNumText.text = m_OwnNum + "/" + m_TotalNum;
            bool isEnough = m_OwnNum >= m_TotalNum;
            hasGetNumText.color = isEnough ? Color.green : Color.red;
        }

        public void OnClickClose()
        {
            CloseUi();
        }

        public void CloseUi()
        {
            UiMgr.GetInstance().CloseUi(m_UiTag);

            // An embedded view is not removed with the closed UI here, so its root is destroyed
            // explicitly.
            if (m_OptionAndStyle.m_ParentNode != null)
            {
                Util.SafeDestroyObject(m_Root.gameObject);
            }
            UiMgr.s_SpecialProcessChat = true;
        }



        /// <summary>
        /// Returns an unparented, active copy of the card template; the caller sets its parent.
        /// </summary>
        public Transform CreateNewCardCell(CardData cardData, int count)
        {
            Transform node = UnityEngine.Object.Instantiate(m_Root.FindChild("Cell_TempCard"));
            node.gameObject.SetActive(true);
            node.localPosition = new Vector3(0, 0, 0);
            node.localScale = new Vector3(1, 1, 1);

            node.FindChild("Text_Name").GetComponent<Text>().text = cardData.GetName();
            node.FindChild("Text_Level").GetComponent<Text>().text = cardData.GetLevel().m_Value.ToString();
            Text textNum = node.FindChild("Text_Num").GetComponent<Text>();
            // Guild mode shows owned/required in green or red and adds to the totals; otherwise
            // the count shows only when above 1.
            if (m_CreateArg.m_GuildGotoMake)
            {
                int ownNum = Player.GetLocalPlayer().m_OwnCards.GetCardCount(cardData.GetId(), EOwnCardType.All);
                int targetNum = count;
                textNum.text = ownNum + "/" + targetNum;
                bool isEnough = ownNum >= targetNum;
                textNum.color = isEnough ? Color.green : Color.red;
                m_TotalNum += targetNum;
                // Capping at the target stops surplus copies from inflating the sum: owning 5 of 2
                // adds 2, while owning 1 of 3 adds 1 against 3.
                if (isEnough)
                {
                    ownNum = targetNum;
                }
                m_OwnNum += ownNum;
            }
            else
            {
                textNum.text = count.ToString();
                textNum.gameObject.SetActive(count > 1);
                node.FindChild("Image_Num").gameObject.SetActive(count > 1);
            }

            node.FindChild("Image_Selected").gameObject.SetActive(false);

            // Colour index is zero-based while the sprite nodes start at 1: index 0 reads
            // Image_Color_1, and its gold variant Image_Color_1_gold.
            string colorPath = "Panel_CardBg/Image_Color_" + (cardData.GetColorIndex() + 1);
            Sprite cardColorSprite = m_Root.FindChild(colorPath).GetComponent<Image>().sprite;
            node.FindChild("Image_Bg").GetComponent<Image>().sprite = cardColorSprite;

            colorPath += "_gold";
            cardColorSprite = m_Root.FindChild(colorPath).GetComponent<Image>().sprite;
            node.FindChild("Image_Bg2").GetComponent<Image>().sprite = cardColorSprite;

            // With change_type at 0, the plain background is shown and the gold one hidden.
            int change_type = 0;
            node.FindChild("Image_Bg").gameObject.SetActive(change_type <= 0);
            node.FindChild("Image_Bg2").gameObject.SetActive(change_type > 0);

            string levelColorPath = "Panel_LevelBg/Image_Color_" + (cardData.GetColorIndex() + 1);
            Sprite cardLevelSprite = m_Root.FindChild(levelColorPath).GetComponent<Image>().sprite;
            node.FindChild("Image_Level").GetComponent<Image>().sprite = cardLevelSprite;

            return node;
        }


    }
}
