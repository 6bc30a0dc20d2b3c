/*
 * Builds and drives the deck-building screen's card list. It turns a Deck's main and reserve count
 * tables into sorted CardWithNum lists, draws the list for the active tab as cloned cells in a
 * scroll view, and handles selecting, previewing, adding and removing cards from it. The shared
 * state is m_CardWithNums (index 0 main, 1 reserve) together with m_TabIndex. InitDeck fills the
 * lists, and InitDeckControl rebuilds the cells from the list at m_TabIndex; sorting and tab
 * switches both re-run it. Clicking a cell stores its CardData on the in-deck add/remove panel's
 * DataComponent, and the preview, add and remove handlers read it back from there. The file also
 * fills side panels for practice decks, dungeon award heroes and pack-opening results, and a
 * coroutine animates the opening-all label.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using GamePlugin;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GameDll
{
    public partial class DeckUI : UiBase
    {
        public void OnClick_GotoBreakUI()
        {
            // The current sub UI type and deck are kept in the m_PreBatch fields so that leaving
            // batch break can bring them back. m_Deck is cleared before UpdateUI, so the refresh
            // draws the break view with no deck loaded.
            m_PreBatchUIType = m_SubUIType;
            m_PreBatchDeck = m_Deck;
            m_SubUIType = DeckUI.ESubUIType.BatchBreak;
            m_Deck = null;
            UpdateUI();
            HidePreviewCard();
        }

        public void OnClick_UnlockDeck()
        {
            // Passing null to OnClick_EmptySpace dismisses the current selection before the unlock
            // popup opens over this screen.
            OnClick_EmptySpace((GameObject) null);
            UiOpenOptionAndStyle openOption = UiOpenOptionAndStyle.OPEN_POPUP_SCENE;
            UiMgr.GetInstance().OpenUi(EUiTag.UnlockDeck, openOption, (string) null, (string) null);
        }

        /// <summary>
        /// Fills cardWithNums[0] from deck.m_MainCards and cardWithNums[1] from
        /// deck.m_ReserveCards. The array must hold at least two non-null lists, and their old
        /// contents are cleared first. Each table maps a ushort card id to a ushort copy count. Ids
        /// with no CardData are logged and skipped, so a list can end up shorter than its table.
        /// Each list is sorted with the current s_SortType once it is filled.
        /// </summary>
        public static void InitCardWithNumFromDeck(Deck deck, List<CardWithNum>[] cardWithNums)
        {
            for (int listIndex = 0; listIndex < 2; ++listIndex)
            {
                cardWithNums[listIndex].Clear();
                Hashtable cardCountTable = listIndex == 0 ? deck.m_MainCards : deck.m_ReserveCards;
                foreach (ushort key in (IEnumerable) cardCountTable.Keys)
                {
                    CardData cardData = CardDataMgr.GetInstance().GetCardData(key);
                    if (cardData == null)
                    {
                        LogUtil.LogError("InitCardWithNumFromDeck cardData == null cardId=" + (object) key);
                    }
                    else
                    {
                        CardWithNum cardWithNum = new CardWithNum(cardData, (ushort) cardCountTable[(object) key]);
                        cardWithNums[listIndex].Add(cardWithNum);
                    }
                }
                DeckUI.SortCardsInDeck(cardWithNums[listIndex]);
            }
        }

        /// <summary>
        /// Instance wrapper that writes into this UI's own m_CardWithNums, which InitDeckControl
        /// and the add/remove handlers read.
        /// </summary>
        private void InitCardWithNumFromDeck(Deck deck)
        {
            DeckUI.InitCardWithNumFromDeck(deck, this.m_CardWithNums);
        }

        public static void SortCardsInDeck(List<CardWithNum> cardList)
        {
            // Any s_SortType other than CardColor or CardType falls through to the level
            // comparison, so CardLvl is also the fallback.
            if (DeckUI.s_SortType == ESortType.CardColor)
                cardList.Sort(new Comparison<CardWithNum>(DeckUI.SortByCardColor));
            else if (DeckUI.s_SortType == ESortType.CardType)
                cardList.Sort(new Comparison<CardWithNum>(DeckUI.SortByCardType));
            else
                cardList.Sort(new Comparison<CardWithNum>(DeckUI.SortByCardLvl));
        }

        /// <summary>
        /// Runs when a sort toggle on the stat panel turns on. The toggles follow ESortType from
        /// CardLvl, so toggle i stands for sort type i + 1; the choice is saved for the next
        /// opening and both lists are sorted again.
        /// </summary>
        public void OnSortTypeChanged()
        {
            // Every toggle is checked and each one that is on overwrites s_SortType, so the last
            // one wins if several are on. If none is on, the previous sort type is kept.
            for (int i = 0; i < this.m_Toggle_SortType.Length; ++i)
            {
                if (this.m_Toggle_SortType[i].isOn)
                    DeckUI.s_SortType = (ESortType)(i + 1);
            }
            // The value is stored under "DeckSortType" so the next opening can start with the same
            // order.
            Util.SetSaveIndex("DeckSortType", (int)DeckUI.s_SortType);
            for (int i = 0; i < this.m_CardWithNums.Length; ++i)
                DeckUI.SortCardsInDeck(this.m_CardWithNums[i]);
            // false rebuilds the cells in the new order without the slide-in animation.
            this.InitDeckControl(false);
        }

        /// <summary>
        /// The three comparers adapt CardSearch's CardData comparisons to CardWithNum, so
        /// SortCardsInDeck can pass them as Comparison delegates.
        /// </summary>
        public static int SortByCardLvl(CardWithNum a, CardWithNum b)
        {
            return CardSearch.SortByCardLvl(a.m_CardData, b.m_CardData);
        }

        public static int SortByCardColor(CardWithNum a, CardWithNum b)
        {
            return CardSearch.SortByCardColor(a.m_CardData, b.m_CardData);
        }

        public static int SortByCardType(CardWithNum a, CardWithNum b)
        {
            return CardSearch.SortByCardType(a.m_CardData, b.m_CardData);
        }

        /// <summary>
        /// Loads a deck into the editor. A null deck leaves the UI untouched. The order matters:
        /// m_HeroCard and m_DeckName must be set before InitDeckNameAndHeroName reads them, and the
        /// lists must be built before InitDeckControl draws them.
        /// </summary>
        public void InitDeck(Deck deck)
        {
            if (deck == null)
                return;
            this.m_HeroCard = CardDataMgr.GetInstance().GetCardData(deck.m_HeroCardId);
            this.m_DeckName = deck.m_DeckName;
            this.InitDeckNameAndHeroName();
            this.InitCardWithNumFromDeck(deck);
            this.InitDeckControl(true);
            // Only Now8Match goes on past this point. It shifts the list to x = -47 and wires the
            // main and reserve tab toggles.
            if (this.m_SceneType != ESceneType.Now8Match)
                return;
            this.m_Scroll_Deck.localPosition = new Vector3(-47f, this.m_Scroll_Deck.localPosition.y, this.m_Scroll_Deck.localPosition.z);
            for (int index = 0; index < 2; ++index)
            {
                Toggle tabToggle = this.m_Panel_Tabs.FindChild(index == 0 ? "Toggle_Main" : "Toggle_Reserve").GetComponent<Toggle>();
                // Listeners are removed first so that calling InitDeck again does not stack
                // duplicate handlers on the same toggle.
                tabToggle.onValueChanged.RemoveAllListeners();
                // The loop index is copied because a C# for-loop variable is shared by every
                // closure. Without the copy, each handler would see the final value 2.
                int tabIndex = index;
                tabToggle.onValueChanged.AddListener((UnityAction<bool>) (isChecked =>
                {
                    // Only the toggle turning on switches tabs, so the paired toggle's off event
                    // is ignored.
                    if (!isChecked)
                        return;
                    this.OnClickMainReserveTab(tabIndex);
                }));
            }
        }

        /// <summary>
        /// Shows the award hero of the unfinished dungeon picked in the UnFinishDup UI. The method
        /// stops quietly if that UI, the dungeon data or the hero card is missing.
        /// </summary>
        public void InitDupAwardCard()
        {
            UnFinishPveUI unFinishPveUi = UiMgr.GetInstance().GetUiByTag(EUiTag.UnFinishDup) as UnFinishPveUI;
            if (unFinishPveUi == null)
                return;
            // A negative m_unFinishIndex falls back to the first unfinished scene.
            int index = unFinishPveUi.m_unFinishIndex >= 0 ? unFinishPveUi.m_unFinishIndex : 0;
            DupData dupData = DupDataMgr.GetInstance().GetDupData(DupDataMgr.GetInstance().m_UnFinishSceneVec[index]);
            if (dupData == null)
                return;
            CardData cardData = CardDataMgr.GetInstance().GetCardData(dupData.m_AwardHero);
            if (cardData == null)
                return;
            UiUtil.SetHeroIcon(this.m_Panel_DupAwardInfo.Find("DeckTemp/Toggle/HeadMask/HeroHead"), dupData.m_AwardHero);
            UiUtil.SetText(this.m_Panel_DupAwardInfo.Find("DeckTemp/Toggle"), "HeroText", cardData.GetName());
            PlayerInfoUI.SetHeroDescpWithCompleLabel(this.m_Panel_DupAwardInfo.FindChild("Des"), cardData.GetRule(), 40, 360f, 0);
            Transform itemIcon = this.m_Panel_DupAwardInfo.FindChild("ItemIcon");
            Transform itemCount = this.m_Panel_DupAwardInfo.FindChild("ItemCount");
            if ((UnityEngine.Object) itemIcon != (UnityEngine.Object) null && (UnityEngine.Object) itemCount != (UnityEngine.Object) null)
            {
                // The item icon and count start hidden. They are shown only when
                // UiUtil.GetDupAwardCard is empty, the level's first drop has item id 32000, and
                // that drop's sub id does not resolve to a CardData.
                itemCount.gameObject.SetActive(false);
                itemIcon.gameObject.SetActive(false);
                if (UiUtil.GetDupAwardCard().Count <= 0)
                {
                    LevelData levelData = DupDataMgr.GetInstance().GetLevelData(unFinishPveUi.GetShowList()[unFinishPveUi.GetDeckIndex()]);
                    if (levelData != null && levelData.m_DropItem.Count > 0 && ((int) levelData.m_DropItem[0].m_ItemId == 32000 && CardDataMgr.GetInstance().GetCardData(levelData.m_DropItem[0].m_SubId) == null))
                    {
                        itemCount.gameObject.SetActive(true);
                        itemIcon.gameObject.SetActive(true);
                        this.m_CardBookControl.ShowTextPageInfo(false);
                        // The icon sprite is looked up as "Item_" plus the sub id. If no sprite is
                        // found, the image keeps its current sprite, while the count is still
                        // written.
                        Sprite itemSprite = HeadImageMgr.Instance().GetHeadSprite("Item_" + (object) levelData.m_DropItem[0].m_SubId);
                        if ((UnityEngine.Object) itemSprite != (UnityEngine.Object) null)
                            itemIcon.GetComponent<Image>().sprite = itemSprite;
                        itemCount.GetComponent<Text>().text = string.Concat((object) levelData.m_DropItem[0].m_ItemCount);
                        return;
                    }
                }
            }
            else
                LogUtil.LogError("Can't Find ItemIcon or ItemCount");
        }

        /// <summary>
        /// Fills the practice info panel for m_Deck. Only the main cards are counted, summed by
        /// copy count into rarityCounts[m_Rarity - 1]. A rarity of 1 lands in slot 0 and 3 in slot
        /// 2, and any rarity outside 1..3 would fall outside the array.
        /// </summary>
        public void InitPracticeInfo()
        {
            int[] rarityCounts = new int[3];
            foreach (ushort key in (IEnumerable) this.m_Deck.m_MainCards.Keys)
            {
                ushort cardCount = (ushort) this.m_Deck.m_MainCards[(object) key];
                CardData cardData = CardDataMgr.GetInstance().GetCardData(key);
                if (cardData != null)
                    rarityCounts[(int) cardData.m_Rarity - 1] += (int) cardCount;
            }
            UiUtil.SetText(this.m_Panel_PracticeInfo, "Text_Rarity3Count", string.Concat((object) rarityCounts[2]));
            UiUtil.SetText(this.m_Panel_PracticeInfo, "Text_Rarity2Count", string.Concat((object) rarityCounts[1]));
            UiUtil.SetText(this.m_Panel_PracticeInfo, "Text_Rarity1Count", string.Concat((object) rarityCounts[0]));
            this.m_Panel_PracticeInfo.FindChild("Text_Title").gameObject.SetActive(true);
            this.m_Panel_PracticeInfo.FindChild("Desc").gameObject.SetActive(true);
            UiUtil.SetText(this.m_Panel_PracticeInfo, "Text_Title", "查看牌组");
            // The description comes from m_CreateArg.m_DeckInfo and is empty when no deck info was
            // given.
            UiUtil.SetText(this.m_Panel_PracticeInfo, "Desc/Text", this.m_CreateArg.m_DeckInfo != null ? this.m_CreateArg.m_DeckInfo.m_Desc : "");
            // Practice and check modes hide the difficulty, lingshi and try buttons, then recolor
            // the first m_Level star images. Stars missing from the hierarchy are skipped.
            if (this.m_SubUIType == DeckUI.ESubUIType.PracticeDeck || this.m_SubUIType == DeckUI.ESubUIType.CheckDeck)
            {
                this.m_Panel_PracticeInfo.FindChild("Hard").gameObject.SetActive(false);
                this.m_Panel_PracticeInfo.FindChild("LingshiNum").gameObject.SetActive(false);
                this.m_Panel_PracticeInfo.FindChild("Btn_TryDeck").gameObject.SetActive(false);
                if (this.m_CreateArg.m_DeckInfo == null)
                    return;
                for (int index = 0; index < (int) this.m_CreateArg.m_DeckInfo.m_Level; ++index)
                {
                    Transform child = this.m_Panel_PracticeInfo.FindChild("Hard/StarNode/star" + (object) (index + 1));
                    if ((UnityEngine.Object) child != (UnityEngine.Object) null)
                        child.GetComponent<Image>().color = new Color(255f, 255f, 255f, 1f);
                }
            }
            else
            {
                // In every other mode only ViewRecommendDeck goes on. It switches the description
                // to m_Desc2 and shows the lingshi balance with its buy button.
                this.m_Panel_PracticeInfo.FindChild("Hard").gameObject.SetActive(false);
                if (this.m_SubUIType != DeckUI.ESubUIType.ViewRecommendDeck)
                    return;
                UiUtil.SetText(this.m_Panel_PracticeInfo, "Desc/Text", this.m_CreateArg.m_DeckInfo != null ? this.m_CreateArg.m_DeckInfo.m_Desc2 : "");
                Transform child = this.m_Panel_PracticeInfo.FindChild("LingshiNum");
                child.gameObject.SetActive(true);
                UiUtil.UpdateMoneyNum(this.m_Panel_PracticeInfo, EMoneyType.Lingshi);
                UiUtil.RegBuyLingshiBtn(child);
                // A recommended deck opened from chat also hides the try button, the description
                // and bg4.
                if (!this.m_CreateArg.m_RecomCardFromChat)
                    return;
                this.m_Panel_PracticeInfo.FindChild("Btn_TryDeck").gameObject.SetActive(false);
                this.m_Panel_PracticeInfo.FindChild("Desc").gameObject.SetActive(false);
                this.m_Panel_PracticeInfo.FindChild("bg4").gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Fills the pack-opening result panel from OpenDeckUI's static tables. While opening all
        /// is still running, the dots animation is started and its handle is kept, so a later call
        /// can stop it. The inactive-object check only logs; the coroutine is still started.
        /// </summary>
        public void InitOpenCardInfo()
        {
            if (OpenDeckUI.IsOpenAlling())
            {
                if (!this.GetObject().activeInHierarchy)
                    LogUtil.LogError("DeckUI.cs - InitOpenCardInfo GetObject().activeInHierarchy == false ");
                this.m_AnimOpenAllingCoroutine = Util.StartCoroutineEx(this.GetObject(), this.AnimOpenAlling());
            }
            else
            {
                // Once opening all has finished, any running animation is stopped and its label
                // hidden, so stale dots do not stay on screen.
                if (this.m_AnimOpenAllingCoroutine != null)
                {
                    Util.StopCoroutineEx(this.GetObject(), this.m_AnimOpenAllingCoroutine);
                    this.m_AnimOpenAllingCoroutine = (Coroutine) null;
                }
                this.m_Panel_OpenCardInfo.FindChild("Anim_OpenAll").gameObject.SetActive(false);
            }
            this.m_Panel_OpenCardInfo.FindChild("luckyInfo").gameObject.SetActive(false);
            // Both m_OpenCards and m_BreakCards hold two tables each. All four are folded into
            // per-rarity totals, with rarity r counted in slot r - 1, and cards without data are
            // skipped.
            int[] newRarityCounts = new int[3];
            int[] breakRarityCounts = new int[3];
            for (int tableIndex = 0; tableIndex < 2; ++tableIndex)
            {
                foreach (ushort key in (IEnumerable) OpenDeckUI.m_OpenCards[tableIndex].Keys)
                {
                    ushort cardCount = (ushort) OpenDeckUI.m_OpenCards[tableIndex][(object) key];
                    CardData cardData = CardDataMgr.GetInstance().GetCardData(key);
                    if (cardData != null)
                        newRarityCounts[(int) cardData.m_Rarity - 1] += (int) cardCount;
                }
                foreach (ushort key in (IEnumerable) OpenDeckUI.m_BreakCards[tableIndex].Keys)
                {
                    ushort cardCount = (ushort) OpenDeckUI.m_BreakCards[tableIndex][(object) key];
                    CardData cardData = CardDataMgr.GetInstance().GetCardData(key);
                    if (cardData != null)
                        breakRarityCounts[(int) cardData.m_Rarity - 1] += (int) cardCount;
                }
            }
            this.m_Panel_OpenCardInfo.FindChild("Text_OpenDeckCount").GetComponent<Text>().text = "开包数:" + (object) OpenDeckUI.m_OpenPackCount + (object) "个";
            // With m_ShowLishiBreak each rarity line shows both the new and the broken-down counts
            // plus the lingshi total. Otherwise only the new counts are shown and the lingshi text
            // is cleared.
            if (OpenDeckUI.m_ShowLishiBreak)
            {
                this.m_Panel_OpenCardInfo.FindChild("Text_Rarity3Count").GetComponent<Text>().text = "新增:" + (object) newRarityCounts[2] + "张\n分解:" + (object) breakRarityCounts[2] + "张";
                this.m_Panel_OpenCardInfo.FindChild("Text_Rarity2Count").GetComponent<Text>().text = "新增:" + (object) newRarityCounts[1] + "张\n分解:" + (object) breakRarityCounts[1] + "张";
                this.m_Panel_OpenCardInfo.FindChild("Text_Rarity1Count").GetComponent<Text>().text = "新增:" + (object) newRarityCounts[0] + "张\n分解:" + (object) breakRarityCounts[0] + "张";
                this.m_Panel_OpenCardInfo.FindChild("Text_BreakLingshi").GetComponent<Text>().text = "获得" + (object) OpenDeckUI.m_TotalBreakLingshi + "灵石";
            }
            else
            {
                this.m_Panel_OpenCardInfo.FindChild("Text_Rarity3Count").GetComponent<Text>().text = "新增:" + (object) newRarityCounts[2] + (object) "张\n";
                this.m_Panel_OpenCardInfo.FindChild("Text_Rarity2Count").GetComponent<Text>().text = "新增:" + (object) newRarityCounts[1] + (object) "张\n";
                this.m_Panel_OpenCardInfo.FindChild("Text_Rarity1Count").GetComponent<Text>().text = "新增:" + (object) newRarityCounts[0] + (object) "张\n";
                this.m_Panel_OpenCardInfo.FindChild("Text_BreakLingshi").GetComponent<Text>().text = "";
            }
        }

        /// <summary>
        /// Refreshes the opening-all label and the lucky texts every 0.5 s while the UI stays in
        /// ViewOpenCard and opening all is still running. The body runs once even if that check
        /// already fails.
        /// </summary>
        private IEnumerator AnimOpenAlling()
        {
            while (true)
            {
                // The dot count steps every 0.5 s and cycles through 0 to 5. For example, at 1.23
                // s: 12 / 5 = 2, and 2 % 6 = 2 dots; at 3.1 s: 31 / 5 = 6, and 6 % 6 = 0 dots.
                int dotCount = (int) (Time.realtimeSinceStartup * 10f) / 5 % 6;
                string dots = "";
                for (int index = 0; index < dotCount; ++index)
                    dots += ".";
                this.m_Panel_OpenCardInfo.FindChild("Anim_OpenAll").GetComponent<Text>().text = "正在开包" + dots;
                this.m_Panel_OpenCardInfo.FindChild("Anim_OpenAll").gameObject.SetActive(true);
                this.m_Panel_OpenCardInfo.FindChild("luckyInfo/Text1").GetComponent<Text>().text = Util.GetString("XiyouCardDesc1");
                this.m_Panel_OpenCardInfo.FindChild("luckyInfo/Text2").GetComponent<Text>().text = string.Format(Util.GetString("XiyouCardDesc2"), (object) Player.GetLocalPlayer().m_OwnCards.m_CurMaxXiyouCardLucky);
                this.m_Panel_OpenCardInfo.transform.Find("luckyInfo/Text3").GetComponent<Text>().text = Util.GetString("XiyouCardDesc3");
                this.m_Panel_OpenCardInfo.transform.Find("luckyInfo/Text4").GetComponent<Text>().text = Player.GetLocalPlayer().m_OwnCards.m_XiyouCardLucky.ToString();
                if (this.m_SubUIType == DeckUI.ESubUIType.ViewOpenCard && OpenDeckUI.IsOpenAlling())
                    yield return (object) new WaitForSeconds(0.5f);
                else
                    break;
            }
            // After the loop ends, the handle is cleared so InitOpenCardInfo will not stop a
            // finished coroutine, and the lucky info and label are hidden.
            this.m_AnimOpenAllingCoroutine = (Coroutine) null;
            this.m_Panel_OpenCardInfo.FindChild("luckyInfo").gameObject.SetActive(false);
            this.m_Panel_OpenCardInfo.FindChild("Anim_OpenAll").gameObject.SetActive(false);
        }

        /// <summary>
        /// Switches the list between main (0) and reserve (1) and rebuilds it with the slide-in
        /// animation.
        /// </summary>
        private void OnClickMainReserveTab(int tabIndex)
        {
            SoundPlayMgr.GetInstance().PlayEffect("ClickBox", ESoundPlayChannel.None);
            this.m_TabIndex = tabIndex;
            this.InitDeckControl(true);
        }

        /// <summary>
        /// Shows the hero name, or the placeholder text when no hero is chosen. The name animation
        /// runs only in that no-hero case.
        /// </summary>
        public void InitDeckNameAndHeroName()
        {
            this.m_Text_HeroName.GetComponent<Text>().text = this.m_HeroCard == null ? "选择门派" : this.m_HeroCard.GetName();
            Animation heroNameAnimation = this.m_Text_HeroName.GetComponent<Animation>();
            if ((UnityEngine.Object) heroNameAnimation != (UnityEngine.Object) null)
                heroNameAnimation.enabled = this.m_HeroCard == null;
            Text deckNameText = this.m_Button_Hero.FindChild("Text").GetComponent<Text>();
            // The deck name under the hero button is hidden in NowMatch and Now8Match.
            deckNameText.gameObject.SetActive(this.m_SceneType != ESceneType.NowMatch && this.m_SceneType != ESceneType.Now8Match);
            deckNameText.text = this.m_DeckName;
            // With no hero card, id 0 is passed, so the icon lookup still returns an icon id to
            // load.
            ushort iconId = SkillIconDataMgr.GetInstance().GetIconId(this.m_HeroCard != null ? this.m_HeroCard.GetId() : (ushort) 0);
            TextureMgs.GetInstance().LoadTexture("ui/skillicon", "skill" + (object) iconId, this.m_Button_Hero.FindChild("head/Image").GetComponent<RawImage>(), null, null);
            // Image_X marks a hero that is not available. DeckAssist checks the assist unlock
            // state, ViewRecommendDeck always counts as available, and every other mode checks the
            // player's hero-open state. With no hero the mark is hidden.
            if (this.m_HeroCard != null)
            {
                bool active = false;
                if (this.m_SubUIType == DeckUI.ESubUIType.DeckAssist)
                    active = Player.GetLocalPlayer().m_DeckAssist.IsHeroUnlockOrOpen(this.m_HeroCard.GetId());
                else if (this.m_SubUIType == DeckUI.ESubUIType.ViewRecommendDeck)
                    active = true;
                else
                    active = Player.GetLocalPlayer().m_HeroOpen.IsHeroUnlockOrOpen(this.m_HeroCard.GetId());
                UiUtil.SafeActiveObject(this.m_Panel_Hero.Find("Image_X"), !active);
            }
            else
                UiUtil.SafeActiveObject(this.m_Panel_Hero.Find("Image_X"), false);
        }

        /// <summary>
        /// Rebuilds every cell for the list at m_TabIndex. Existing children are destroyed first,
        /// so calling it again never duplicates cells. actoin true plays a slide-in; false redraws
        /// in place.
        /// </summary>
        public void InitDeckControl(bool actoin = true)
        {
            Transform contentTrans = this.m_Scroll_Deck.FindChild("Viewport/Content");
            Util.SafeDestroyObjectChildren(contentTrans);
            GridLayoutGroup gridLayout = contentTrans.gameObject.GetComponent<GridLayoutGroup>();
            RectTransform rectTransform = this.m_Scroll_Deck.gameObject.GetComponent<RectTransform>();
            Transform scrollBg = this.m_Scroll_Deck.FindChild("Bg");
            // The background click handler is added only when absent, so repeated rebuilds do not
            // attach extra components or handlers.
            if ((UnityEngine.Object) scrollBg.GetComponent<DeckScrollPanelBgEvent>() == (UnityEngine.Object) null)
                scrollBg.gameObject.AddComponent<DeckScrollPanelBgEvent>().m_OnClick = new DeckScrollPanelBgEvent.OnClickEventHandler(this.OnClick_DeckScrollEmpty);
            int visibleRowCount = 7;
            gridLayout.spacing = new Vector2(gridLayout.spacing.x, 10f);
            float scrollPosY = 0.0f;
            // The viewport height fits seven rows with 10-unit gaps. With a 60-unit cell, for
            // example, that is 7 * 60 + 6 * 10 = 480.
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, (float) visibleRowCount * gridLayout.cellSize.y + (float) (visibleRowCount - 1) * gridLayout.spacing.y);
            rectTransform.localPosition = new Vector3(rectTransform.localPosition.x, scrollPosY, rectTransform.localPosition.z);
            for (int index = 0; index < this.m_CardWithNums[this.m_TabIndex].Count; ++index)
                this.CreateNewCardCell(this.m_CardWithNums[this.m_TabIndex][index]).SetParent(contentTrans, false);
            // The content size is recalculated after the cells are parented, so the scroll range
            // matches the new cell count.
            Util.UpdateContentSize(this.m_Scroll_Deck, contentTrans, true, false);
            if (actoin)
            {
                // For the animation, the list is hidden and the content is pushed down by its own
                // height. After 0.01 s it is shown again and tweened back to y = 0 over 0.3 s.
                this.m_Scroll_Deck.gameObject.SetActive(false);
                RectTransform contentRect = contentTrans as RectTransform;
                Vector3 localPosition = contentRect.localPosition;
                contentRect.localPosition = new Vector3(localPosition.x, contentRect.sizeDelta.y, localPosition.z);
                Util.DelayCall(0.01f, this.GetObject(), (UnityAction) (() =>
                {
                    this.m_Scroll_Deck.gameObject.SetActive(true);
                    contentRect.DOLocalMoveY(0.0f, 0.3f, false).SetEase<Tweener>(Ease.InOutSine);
                }));
            }
            // UpdateStatNum is called in both branches, so the counts always match the rebuilt
            // list.
            this.UpdateStatNum();
        }

        /// <summary>
        /// Finds a cell by reference equality of its CardData. It relies on every content child
        /// carrying the DataComponent with a CardWithNum that CreateNewCardCell attaches. Returns
        /// the first match, or null.
        /// </summary>
        public Transform GetCardCellInDeck(CardData cardData)
        {
            Transform content = this.m_Scroll_Deck.FindChild("Viewport/Content");
            for (int index = 0; index < content.childCount; ++index)
            {
                Transform cell = content.GetChild(index);
                if (((CardWithNum) cell.GetComponent<DataComponent>().GetObject()).m_CardData == cardData)
                    return cell;
            }
            return (Transform) null;
        }

        /// <summary>
        /// Clones the hidden Cell_TempCard template into an active but unparented cell, so the
        /// caller must parent it. The copy-count badge shows only for two or more copies.
        /// </summary>
        public Transform CreateNewCardCell(CardWithNum cardWithNum)
        {
            Transform cell = UnityEngine.Object.Instantiate<Transform>(this.m_Panel_Deck.FindChild("Cell_TempCard"));
            cell.gameObject.SetActive(true);
            cell.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            cell.FindChild("Text_Name").GetComponent<Text>().text = cardWithNum.m_CardData.GetName();
            cell.FindChild("Text_Level").GetComponent<Text>().text = cardWithNum.m_CardData.GetLevel().m_Value.ToString();
            Text numText = cell.FindChild("Text_Num").GetComponent<Text>();
            numText.text = cardWithNum.m_Num.ToString();
            numText.gameObject.SetActive((int) cardWithNum.m_Num > 1);
            cell.FindChild("Image_Num").gameObject.SetActive((int) cardWithNum.m_Num > 1);
            cell.FindChild("Image_Selected").gameObject.SetActive(false);
            // The DataComponent holding the CardWithNum is what GetCardCellInDeck reads back, and
            // the mouse event sends clicks to OnClick_CardInDeck.
            cell.gameObject.AddComponent<DataComponent>().SetObject((object) cardWithNum);
            CardInDeckMouseEvent inDeckMouseEvent = cell.gameObject.AddComponent<CardInDeckMouseEvent>();
            inDeckMouseEvent.m_DeckUI = this;
            inDeckMouseEvent.m_Data = cardWithNum.m_CardData;
            inDeckMouseEvent.m_OnClick = new CardInDeckMouseEvent.OnClickEventHandler(this.OnClick_CardInDeck);
            // The background sprites are picked by color index + 1. Index 0, for example, uses
            // Image_Color_1 and Image_Color_1_gold from the Panel_CardBg templates.
            string name = "Panel_CardBg/Image_Color_" + (object) (cardWithNum.m_CardData.GetColorIndex() + 1);
            Sprite bgSprite = this.m_Panel_Deck.FindChild(name).GetComponent<Image>().sprite;
            cell.FindChild("Image_Bg").GetComponent<Image>().sprite = bgSprite;
            Sprite goldBgSprite = this.m_Panel_Deck.FindChild(name + "_gold").GetComponent<Image>().sprite;
            cell.FindChild("Image_Bg2").GetComponent<Image>().sprite = goldBgSprite;
            // The gold background replaces the normal one when the player owns at least one Flash
            // copy of the card.
            int ownCardCount = this.GetOwnCardCount(cardWithNum.m_CardData.GetId(), EOwnCardType.Flash);
            cell.FindChild("Image_Bg").gameObject.SetActive(ownCardCount <= 0);
            cell.FindChild("Image_Bg2").gameObject.SetActive(ownCardCount > 0);
            Sprite levelBgSprite = this.m_Panel_Deck.FindChild("Panel_LevelBg/Image_Color_" + (object) (cardWithNum.m_CardData.GetColorIndex() + 1)).GetComponent<Image>().sprite;
            cell.FindChild("Image_Level").GetComponent<Image>().sprite = levelBgSprite;
            return cell;
        }

        /// <summary>
        /// Refreshes one row of the deck list, and only while the list view is shown. The row is
        /// found by the deck's m_DeckIndex as a child position, and an index past the last row is
        /// ignored.
        /// </summary>
        public void OnDeckUpdate(Deck deck)
        {
            if (this.m_SubUIType != DeckUI.ESubUIType.DeckList)
                return;
            Transform content = this.m_Scroll_DeckList.FindChild("Viewport/Content");
            if ((int) deck.m_DeckIndex >= content.childCount)
                return;
            Transform cell = content.GetChild((int) deck.m_DeckIndex);
            if (!((UnityEngine.Object) cell != (UnityEngine.Object) null))
                return;
            this.UpdateDeckListCell(cell, deck);
        }

        private void OnClick_CardInDeck(CardData cardData)
        {
            // Card clicks are ignored while either of these two guide types is active.
            if ((int) GuideMgr.GetInstance().m_CurCommonGuideType == 2048 || (int) GuideMgr.GetInstance().m_CurCommonGuideType == 33554432)
                return;
            // Selection only happens in the editing modes, Deck and DeckAssist.
            if (this.m_SubUIType == DeckUI.ESubUIType.Deck || this.m_SubUIType == DeckUI.ESubUIType.DeckAssist)
            {
                Transform cardCellInDeck = this.GetCardCellInDeck(cardData);
                if ((UnityEngine.Object) cardCellInDeck == (UnityEngine.Object) null)
                    return;
                // If the cell is not visible, or the pointer is outside the scroll rect, the
                // selection is cleared instead of showing buttons for a card that cannot be seen.
                if (!cardCellInDeck.gameObject.activeInHierarchy)
                {
                    LogUtil.LogFormat("****************cell Is Not Active");
                    this.SetSelectedCardCellInDeck((Transform) null);
                }
                else
                {
                    Canvas canvas = this.GetObject().GetComponent<Canvas>();
                    if (!UiUtil.PointIsInRectTransform(this.GetObject(), this.m_Scroll_Deck))
                    {
                        this.SetSelectedCardCellInDeck((Transform) null);
                    }
                    else
                    {
                        // The in-deck add/remove panel is moved to the cell's height, and the
                        // clicked CardData is stored on it for OnClick_Preview, OnClick_AddInDeck
                        // and OnClick_RemoveInDeck to read.
                        this.m_Panel_AddRemoveInDeck.position = new Vector3(this.m_Panel_AddRemoveInDeck.position.x, cardCellInDeck.position.y, this.m_Panel_AddRemoveInDeck.position.z);
                        DataComponent dataComponent = this.m_Panel_AddRemoveInDeck.GetComponent<DataComponent>();
                        if ((UnityEngine.Object) dataComponent == (UnityEngine.Object) null)
                            dataComponent = this.m_Panel_AddRemoveInDeck.gameObject.AddComponent<DataComponent>();
                        dataComponent.SetObject((object) cardData);
                        // Only the in-deck buttons are shown. The card-book add/remove panel is
                        // hidden.
                        this.ShowAddRemoveButton(false, true);
                        this.SetSelectedCardCellInDeck(cardCellInDeck);
                    }
                }
            }
        }

        /// <summary>
        /// Highlights only the given cell, and passing null clears every highlight.
        /// </summary>
        public void SetSelectedCardCellInDeck(Transform selectedCell)
        {
            Transform content = this.m_Scroll_Deck.FindChild("Viewport/Content");
            for (int index = 0; index < content.childCount; ++index)
            {
                Transform cell = content.GetChild(index);
                cell.FindChild("Image_Selected").gameObject.SetActive(cell == selectedCell);
            }
        }

        public void OnClick_Preview()
        {
            // Reads the card stored by OnClick_CardInDeck; nothing happens if no CardData is
            // stored.
            CardData cardData = this.m_Panel_AddRemoveInDeck.GetComponent<DataComponent>().GetObject() as CardData;
            if (cardData == null)
                return;
            this.ShowPreviewCard(cardData, true);
        }

        public void OnClick_AddInDeck()
        {
            CardData cardData = this.m_Panel_AddRemoveInDeck.GetComponent<DataComponent>().GetObject() as CardData;
            // Adding works only in Deck and DeckAssist with a stored card; the change itself is
            // made by DelayAddOrDelCardToDeck.
            if (cardData == null || this.m_SubUIType != DeckUI.ESubUIType.Deck && this.m_SubUIType != DeckUI.ESubUIType.DeckAssist)
                return;
            this.DelayAddOrDelCardToDeck(cardData, true);
        }

        public void OnClick_RemoveInDeck()
        {
            CardData cardData = this.m_Panel_AddRemoveInDeck.GetComponent<DataComponent>().GetObject() as CardData;
            if (cardData == null || this.m_SubUIType != DeckUI.ESubUIType.Deck && this.m_SubUIType != DeckUI.ESubUIType.DeckAssist)
                return;
            // The copy count is read from the current tab's list before the removal is requested.
            // When this is the last copy, or the card is not in the list, the panel is hidden
            // because its cell is about to go.
            bool hasMoreCopies = false;
            for (int index = 0; index < this.m_CardWithNums[this.m_TabIndex].Count; ++index)
            {
                if (this.m_CardWithNums[this.m_TabIndex][index].m_CardData == cardData)
                {
                    hasMoreCopies = (int) this.m_CardWithNums[this.m_TabIndex][index].m_Num > 1;
                    break;
                }
            }
            if (!hasMoreCopies)
                this.m_Panel_AddRemoveInDeck.gameObject.SetActive(false);
            this.DelayAddOrDelCardToDeck(cardData, false);
            this.UpdateStatNum();
        }

        /// <summary>
        /// showLeft controls the card-book add/remove panel and showRight the in-deck panel. The
        /// card-book Add and Remove buttons appear only in Deck and DeckAssist, and each shown
        /// panel has its button state refreshed.
        /// </summary>
        public void ShowAddRemoveButton(bool showLeft, bool showRight)
        {
            this.m_CardBookControl.m_Panel_AddRemove.gameObject.SetActive(showLeft);
            if (showLeft)
            {
                this.m_CardBookControl.m_Panel_AddRemove.FindChild("Button_Add").gameObject.SetActive(this.m_SubUIType == DeckUI.ESubUIType.Deck || this.m_SubUIType == DeckUI.ESubUIType.DeckAssist);
                this.m_CardBookControl.m_Panel_AddRemove.FindChild("Button_Remove").gameObject.SetActive(this.m_SubUIType == DeckUI.ESubUIType.Deck || this.m_SubUIType == DeckUI.ESubUIType.DeckAssist);
                this.UpdateAddRemoveButtonStatus(true);
            }
            this.m_Panel_AddRemoveInDeck.gameObject.SetActive(showRight);
            if (showRight)
                this.UpdateAddRemoveButtonStatus(false);
            // Hiding the in-deck panel also clears the cell highlight, so no cell stays selected
            // without its buttons.
            if (showRight)
                return;
            this.SetSelectedCardCellInDeck((Transform) null);
        }
    }
}
