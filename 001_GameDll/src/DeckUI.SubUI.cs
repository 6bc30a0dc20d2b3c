/*
 * Switches the deck screen between its sub-screens and handles moving back, finishing and animated
 * moves between them. UpdateUI branches on m_SubUIType to show the right panels and call the
 * matching Init method. Every navigation method first sets m_SubUIType, and sometimes m_Deck, then
 * calls UpdateUI, so those fields must be set before it runs. Back and finish handlers either
 * return to an earlier sub-screen or close the Deck UI through UiMgr. Clicking a deck-list cell
 * tweens all cells with DOTween and opens the deck editor only when the clicked cell's tween
 * completes.
 */
using DG.Tweening;
using GamePlugin;
using LitJson;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace GameDll
{
    public partial class DeckUI : UiBase
    {
        /// <summary>
        /// Resets the shared filter and share state, then picks a branch by m_SubUIType; each
        /// branch returns after its own Init call. If no branch matches, only these opening resets
        /// and the title update take effect.
        /// </summary>
        public void UpdateUI()
        {
            // Both hide-full search filters start off for every sub-screen; only the Build branch
            // turns them back on.
            m_CardBookControl.m_CardSearch.m_HideTotalFullCards = false;
            m_CardBookControl.m_CardSearch.m_HideFlashFullCards = false;
            // The player name label is hidden by default and shown again only by the DeckAssist
            // branch.
            m_Panel_Hero.FindChild("Text_PlayerName").gameObject.SetActive(false);
            // Hides the share button; the open-card, practice/recommend/check and dup-award
            // branches show it again at the "DLeft" position.
            TpSdk.Share.ActiveShareBtn(false, ShareUI.ShareType.Other, "Center");
            // The title string key comes from the enum name, e.g. ESubUIType.Build gives the key
            // "TS_Deck_Build".
            UiUtil.SetText(m_TitleTrans, null, Util.GetString("TS_Deck_" + m_SubUIType.ToString()));
            if (m_SubUIType == DeckUI.ESubUIType.DeckList)
            {
                m_Panel_DeckList.gameObject.SetActive(true);
                m_Panel_Hero.gameObject.SetActive(false);
                m_Panel_Deck.gameObject.SetActive(false);
                m_Panel_OpenCardInfo.gameObject.SetActive(false);
                m_Panel_PracticeInfo.gameObject.SetActive(false);
                m_Panel_DupAwardInfo.gameObject.SetActive(false);
                m_Panel_Build.gameObject.SetActive(false);
                m_Panel_BatchBreak.gameObject.SetActive(false);
                this.ShowPanelCards(true);
                m_CardBookControl.ShowAdv(true);
                this.InitDeckList();
                return;
            }
            if (m_SubUIType == DeckUI.ESubUIType.Deck)
            {
                this.SetDeckUiVisible();
                this.ShowPanelCards(true);
                m_CardBookControl.ShowAdv(true);
                // Defaults to the in-memory deck; a local file replaces it only when auto-save is
                // supported and the file is current.
                Deck deck = m_Deck;
                if (this.IsSupportAutoSave())
                {
                    // Loads into a new Deck with only the index copied, so the file contents never
                    // overwrite m_Deck directly.
                    Deck localDeck = new Deck();
                    localDeck.m_DeckIndex = m_Deck.m_DeckIndex;
                    if (DeckHelper.LoadDeckDataFromLocalFile(localDeck, m_SceneType))
                    {
                        // The local copy is used only if its modify count matches the in-memory
                        // deck. For example, counts 5 and 5 use the local file; a local 4 against
                        // 5 means the file is stale, so it is deleted and m_Deck is shown.
                        if (localDeck.m_ModifyCount == m_Deck.m_ModifyCount)
                        {
                            deck = localDeck;
                            LogUtil.Log("Use local save deck data");
                        }
                        else
                        {
                            DeckHelper.DeleteLocalDeckData(localDeck, m_SceneType);
                        }
                    }
                }
                // Unlike DeckAssist, this path can pass in the locally saved copy instead of
                // m_Deck.
                this.InitDeck(deck);
                return;
            }
            if (m_SubUIType == DeckUI.ESubUIType.ViewOpenCard)
            {
                TpSdk.Share.ActiveShareBtn(true, ShareUI.ShareType.Other, "DLeft");
                m_Panel_DeckList.gameObject.SetActive(false);
                m_Panel_Hero.gameObject.SetActive(false);
                m_Panel_Deck.gameObject.SetActive(false);
                m_Panel_OpenCardInfo.gameObject.SetActive(true);
                m_Panel_PracticeInfo.gameObject.SetActive(false);
                m_Panel_DupAwardInfo.gameObject.SetActive(false);
                m_Panel_Build.gameObject.SetActive(false);
                m_Panel_BatchBreak.gameObject.SetActive(false);
                this.ShowPanelCards(true);
                m_CardBookControl.ShowAdv(true);
                this.InitOpenCardInfo();
                return;
            }
            if (m_SubUIType == DeckUI.ESubUIType.PracticeDeck || m_SubUIType == DeckUI.ESubUIType.ViewRecommendDeck || m_SubUIType == DeckUI.ESubUIType.CheckDeck)
            {
                // When the deck info carries a positive test level id, the try button's label
                // switches to a different string key.
                if (m_CreateArg != null && m_CreateArg.m_DeckInfo != null && m_CreateArg.m_DeckInfo.m_TestLevelId > 0)
                {
                    m_Panel_PracticeInfo.FindChild("Btn_TryDeck/Text").GetComponent<Text>().text = Util.GetString("DeckTryDeckBtn2");
                }
                TpSdk.Share.ActiveShareBtn(true, ShareUI.ShareType.Other, "DLeft");
                m_Panel_DeckList.gameObject.SetActive(false);
                m_Panel_Hero.gameObject.SetActive(true);
                m_Panel_Deck.gameObject.SetActive(false);
                m_Panel_OpenCardInfo.gameObject.SetActive(false);
                m_Panel_DupAwardInfo.gameObject.SetActive(false);
                m_Panel_PracticeInfo.gameObject.SetActive(true);
                m_Panel_Build.gameObject.SetActive(false);
                m_Panel_BatchBreak.gameObject.SetActive(false);
                this.ShowPanelCards(true);
                // These views hide the card filter panel and show the showCardBg background.
                m_Panel_CardBook.Find("Panel_CardFilter").gameObject.SetActive(false);
                GetObject().transform.Find("showCardBg").gameObject.SetActive(true);
                // Hero card and deck name are filled in from m_Deck before InitDeckNameAndHeroName
                // is called.
                m_HeroCard = CardDataMgr.GetInstance().GetCardData(m_Deck.m_HeroCardId);
                m_DeckName = m_Deck.m_DeckName;
                this.InitDeckNameAndHeroName();
                // The save button is hidden for a buy view or CheckDeck. It is shown for
                // PracticeDeck and ViewRecommendDeck when m_IsBuyView is false.
                if (m_CreateArg.m_IsBuyView || m_SubUIType == DeckUI.ESubUIType.CheckDeck)
                {
                    m_Panel_PracticeInfo.Find("Btn_SaveDeck").gameObject.SetActive(false);
                }
                else
                {
                    m_Panel_PracticeInfo.Find("Btn_SaveDeck").gameObject.SetActive(true);
                }
                this.InitPracticeInfo();
                return;
            }
            // Dup-award view shows only its info panel plus the card pages, with the card filter
            // hidden.
            if (m_SubUIType == DeckUI.ESubUIType.DupAwardCard)
            {
                TpSdk.Share.ActiveShareBtn(true, ShareUI.ShareType.Other, "DLeft");
                m_Panel_DeckList.gameObject.SetActive(false);
                m_Panel_Hero.gameObject.SetActive(false);
                m_Panel_Deck.gameObject.SetActive(false);
                m_Panel_OpenCardInfo.gameObject.SetActive(false);
                m_Panel_PracticeInfo.gameObject.SetActive(false);
                m_Panel_DupAwardInfo.gameObject.SetActive(true);
                m_Panel_Build.gameObject.SetActive(false);
                m_Panel_BatchBreak.gameObject.SetActive(false);
                this.ShowPanelCards(true);
                m_Panel_CardBook.Find("Panel_CardFilter").gameObject.SetActive(false);
                this.InitDupAwardCard();
                return;
            }
            if (m_SubUIType == DeckUI.ESubUIType.Build)
            {
                m_Panel_DeckList.gameObject.SetActive(false);
                m_Panel_Hero.gameObject.SetActive(false);
                m_Panel_Deck.gameObject.SetActive(false);
                m_Panel_OpenCardInfo.gameObject.SetActive(false);
                m_Panel_PracticeInfo.gameObject.SetActive(false);
                m_Panel_DupAwardInfo.gameObject.SetActive(false);
                m_Panel_Build.gameObject.SetActive(true);
                m_Panel_BatchBreak.gameObject.SetActive(false);
                this.ShowPanelCards(true);
                m_CardBookControl.ShowAdv(true);
                // Build hides cards at the flash limit and locks the ownership dropdown to option
                // 0, with its arrow hidden, so the user cannot change it.
                m_CardBookControl.m_CardSearch.m_HideFlashFullCards = true;
                m_CardBookControl.m_Panel_Adv.FindChild("Dropdown_Own").GetComponent<Dropdown>().interactable = false;
                m_CardBookControl.m_Panel_Adv.FindChild("Dropdown_Own").GetComponent<Dropdown>().value = 0;
                m_CardBookControl.m_Panel_Adv.FindChild("Dropdown_Own").FindChild("Arrow").gameObject.SetActive(false);
                // The hide-full toggle is forced on each time Build opens, and the search flag is
                // copied from it so the two always agree.
                Toggle hideFullToggle = m_Panel_Build.FindChild("Toggle_HideFull").GetComponent<Toggle>();
                hideFullToggle.isOn = true;
                m_CardBookControl.m_CardSearch.m_HideTotalFullCards = hideFullToggle.isOn;
                this.InitBuildInfo();
                return;
            }
            if (m_SubUIType == DeckUI.ESubUIType.BatchBreak)
            {
                m_Panel_DeckList.gameObject.SetActive(false);
                m_Panel_Hero.gameObject.SetActive(false);
                m_Panel_Deck.gameObject.SetActive(false);
                m_Panel_OpenCardInfo.gameObject.SetActive(false);
                m_Panel_PracticeInfo.gameObject.SetActive(false);
                m_Panel_DupAwardInfo.gameObject.SetActive(false);
                m_Panel_Build.gameObject.SetActive(false);
                m_Panel_BatchBreak.gameObject.SetActive(true);
                // BatchBreak is the only branch that hides the card pages and the advanced search
                // panel.
                this.ShowPanelCards(false);
                m_CardBookControl.ShowAdv(false);
                this.InitBatchBreakInfo();
                return;
            }
            if (m_SubUIType == DeckUI.ESubUIType.DeckAssist)
            {
                // Deck-assist mode shows chat, swaps Back for Finish, hides the capacity button
                // and puts the target player's name into the player label.
                ChatBox.ActiveChatUi(true);
                m_Panel_DeckList.gameObject.SetActive(false);
                m_Panel_Hero.gameObject.SetActive(true);
                m_Panel_Deck.gameObject.SetActive(true);
                m_Panel_OpenCardInfo.gameObject.SetActive(false);
                m_Panel_PracticeInfo.gameObject.SetActive(false);
                m_Panel_DupAwardInfo.gameObject.SetActive(false);
                m_Panel_Build.gameObject.SetActive(false);
                m_Panel_BatchBreak.gameObject.SetActive(false);
                GetObject().transform.FindChild("Button_Back").gameObject.SetActive(false);
                GetObject().transform.FindChild("Button_Finish").gameObject.SetActive(true);
                m_Panel_Deck.FindChild("Button_Capacity").gameObject.SetActive(false);
                m_Panel_Hero.FindChild("Text_PlayerName").gameObject.SetActive(true);
                m_Panel_Hero.FindChild("Text_PlayerName").GetComponent<Text>().text = Util.GetString("DeckAssistPlayerName", new object[]
                {
                    Player.GetLocalPlayer().m_DeckAssist.m_TargetPlayerName
                });
                this.ShowPanelCards(true);
                m_CardBookControl.ShowAdv(true);
                // Uses m_Deck directly, with no local auto-save lookup.
                this.InitDeck(m_Deck);
            }
        }

        /// <summary>
        /// Toggles the card book's big-card scroll view, page buttons and page text together, so
        /// the pager never shows without its cards.
        /// </summary>
        public void ShowPanelCards(bool isShow)
        {
            m_Panel_CardBook.FindChild("BigCardScrollViewCt").gameObject.SetActive(isShow);
            m_Panel_CardBook.FindChild("Button_PrevPage").gameObject.SetActive(isShow);
            m_Panel_CardBook.FindChild("Button_NextPage").gameObject.SetActive(isShow);
            m_Panel_CardBook.FindChild("Text_PageInfo").gameObject.SetActive(isShow);
        }

        /// <summary>
        /// A prompt appears only in the Deck sub-screen with unsaved changes. Its buttons route to
        /// OnSaveAndBack or OnForceBack, and it cannot be closed by clicking outside. Every other
        /// case goes straight to OnForceBack.
        /// </summary>
        public void OnBack()
        {
            if (m_SubUIType == DeckUI.ESubUIType.Deck && m_IsModify)
            {
                MessageBoxArg arg = new MessageBoxArg("DeckTip", Util.GetString("Prompt"), "尚未保存修改,是否保存?", "保存", new UnityActionParameter(this.OnSaveAndBack), "放弃", new UnityActionParameter(this.OnForceBack))
                {
                    m_IsClickAnywhereToClose = false,
                    m_ShowCloseButton = true
                };
                this.ShowMessageBoxWithTouchBlock(arg);
                return;
            }
            this.OnForceBack(null);
        }

        /// <summary>
        /// Saves first, then runs the normal back logic; OnForceBack clears the modify flag through
        /// SetModify(false).
        /// </summary>
        public void OnSaveAndBack(object arg)
        {
            this.OnSaveDeckWithArg(true);
            this.OnForceBack(null);
        }

        /// <summary>
        /// Clears the modify flag, then either returns to an earlier sub-screen or resets
        /// m_SceneType to None and closes the Deck UI, depending on the current sub-screen.
        /// </summary>
        public void OnForceBack(object arg)
        {
            TpSdk.Share.ActiveShareBtn(false, ShareUI.ShareType.Other, "Center");
            this.SetModify(false);
            // Leaving Build resets the hide-full filters before DoSearch, so full cards appear
            // again when pages are rebuilt for the deck list.
            if (m_SubUIType == DeckUI.ESubUIType.Build)
            {
                m_SubUIType = DeckUI.ESubUIType.DeckList;
                m_CardBookControl.m_CardSearch.m_HideTotalFullCards = false;
                m_CardBookControl.m_CardSearch.m_HideFlashFullCards = false;
                m_CardBookControl.DoSearch();
                m_CardBookControl.InitPages();
                this.UpdateUI();
                m_CardBookControl.UpdateAllCardNum();
                this.OnClick_EmptySpace(null);
                // After refreshing into the deck list, the whole UI still closes unless
                // m_StayInWhenSubUiBack is set.
                if (!m_StayInWhenSubUiBack)
                {
                    m_SceneType = ESceneType.None;
                    UiMgr.GetInstance().CloseUi(EUiTag.Deck);
                    return;
                }
            }
            else if (m_SubUIType == DeckUI.ESubUIType.BatchBreak)
            {
                // Restores the sub-screen and deck saved before batch break; this must happen
                // before UpdateUI, which branches on both.
                m_SubUIType = m_PreBatchUIType;
                m_Deck = m_PreBatchDeck;
                this.UpdateUI();
                m_CardBookControl.DoSearch();
                m_CardBookControl.InitPages();
                m_CardBookControl.UpdateAllCardNum();
                this.OnClick_EmptySpace(null);
                if (!m_StayInWhenSubUiBack)
                {
                    m_SceneType = ESceneType.None;
                    UiMgr.GetInstance().CloseUi(EUiTag.Deck);
                    return;
                }
            }
            else
            {
                if (m_SubUIType == DeckUI.ESubUIType.ViewOpenCard)
                {
                    // While batch pack opening is running, closing is refused with a tip and the
                    // UI stays open.
                    if (OpenDeckUI.IsOpenAlling())
                    {
                        MessageBox.ShowUpTipString("正在批量开包,不能关闭界面", true, 0);
                        return;
                    }
                    m_SceneType = ESceneType.None;
                    UiMgr.GetInstance().CloseUi(EUiTag.Deck);
                    return;
                }
                else if (m_SubUIType == DeckUI.ESubUIType.Deck)
                {
                    // Leaving the editor normally discards the local auto-save file for this deck.
                    if (this.IsSupportAutoSave())
                    {
                        DeckHelper.DeleteLocalDeckData(m_Deck, m_SceneType);
                    }
                    // Only with no scene type does the editor animate back to the deck list.
                    if (m_SceneType == ESceneType.None && m_SubUIType == DeckUI.ESubUIType.Deck)
                    {
                        RectTransform rectTransform = m_Scroll_Deck.FindChild("Viewport/Content") as RectTransform;
                        // Tweens the deck content to a local Y equal to its own height over 0.3 s;
                        // e.g. a content height of 600 moves it to y = 600.
                        rectTransform.DOLocalMoveY(rectTransform.sizeDelta.y, 0.3f, false).SetEase(Ease.InOutSine).OnComplete(delegate
                     {
                         // The switch to DeckList happens in the completion callback, so the
                         // editor stays visible until the tween ends.
                         m_SubUIType = DeckUI.ESubUIType.DeckList;
                         this.UpdateUI();
                         m_CardBookControl.UpdateAllCardNum();
                         this.OnClick_EmptySpace(null);
                     });
                        // Without m_StayInWhenSubUiBack, execution falls through to the close
                        // below while the tween is still running.
                        if (m_StayInWhenSubUiBack)
                        {
                            return;
                        }
                    }
                }
                else if (m_SubUIType == DeckUI.ESubUIType.ViewRecommendDeck && !m_CreateArg.m_CloseDeckWhenBack)
                {
                    m_SubUIType = DeckUI.ESubUIType.DeckList;
                    m_CardBookControl.m_CardSearch.m_HideTotalFullCards = false;
                    m_CardBookControl.m_CardSearch.m_HideFlashFullCards = false;
                    m_CardBookControl.DoSearch();
                    m_CardBookControl.InitPages();
                    this.UpdateUI();
                    m_CardBookControl.UpdateAllCardNum();
                    this.OnClick_EmptySpace(null);
                    this.OnClick_RecommendUI();
                    return;
                }
                // All remaining cases clear the scene type and close the Deck UI.
                m_SceneType = ESceneType.None;
                UiMgr.GetInstance().CloseUi(EUiTag.Deck);
            }
        }

        /// <summary>
        /// Acts only in deck-assist mode. With unsaved changes it asks for confirmation; the second
        /// button has no handler, so it only dismisses the box.
        /// </summary>
        public void OnFinish()
        {
            if (m_SubUIType != DeckUI.ESubUIType.DeckAssist)
            {
                return;
            }
            if (m_IsModify)
            {
                MessageBoxArg arg = new MessageBoxArg("DeckTip", Util.GetString("Prompt"), "尚未保存牌组,确定要离开吗?", "确定", new UnityActionParameter(this.OnForceFinish), "取消", null);
                this.ShowMessageBoxWithTouchBlock(arg);
                return;
            }
            this.OnForceFinish(null);
        }

        /// <summary>
        /// Closes the Deck UI, then sends a packet with id 2585 and no body.
        /// </summary>
        public void OnForceFinish(object arg)
        {
            TpSdk.Share.ActiveShareBtn(false, ShareUI.ShareType.Other, "Center");
            this.SetModify(false);
            UiMgr.GetInstance().CloseUi(EUiTag.Deck);
            ClientConnection clientConnection = NetFramework.GetInstance().GetClientConnection();
            clientConnection.BeginWritePacket(2585);
            clientConnection.EndPacket();
        }

        /// <summary>
        /// Clicks are ignored while the current common guide type is either of these two values.
        /// </summary>
        public void OnClick_ScrollDeck(GameObject obj)
        {
            uint curCommonGuideType = GuideMgr.GetInstance().m_CurCommonGuideType;
            if (curCommonGuideType == 2048u || curCommonGuideType == 33554432u)
            {
                return;
            }
            // Hides the add/remove buttons; the second argument passes whether the in-deck
            // add/remove panel is active right now.
            this.ShowAddRemoveButton(false, m_Panel_AddRemoveInDeck.gameObject.activeInHierarchy);
            this.HidePreviewCard();
        }

        private void OnClick_DeckScrollEmpty()
        {
            uint curCommonGuideType = GuideMgr.GetInstance().m_CurCommonGuideType;
            if (curCommonGuideType == 2048u || curCommonGuideType == 33554432u)
            {
                return;
            }
            this.ShowAddRemoveButton(false, false);
        }

        public void OnClick_EmptySpace(GameObject obj)
        {
            uint curCommonGuideType = GuideMgr.GetInstance().m_CurCommonGuideType;
            if (curCommonGuideType == 2048u || curCommonGuideType == 33554432u)
            {
                return;
            }
            this.ShowAddRemoveButton(false, false);
            this.HidePreviewCard();
        }

        /// <summary>
        /// Rebuilds the list from scratch by destroying old cells and cloning the cell_deckname
        /// template once per deck. Each cell stores its deck index in a DataComponent, which
        /// FadeInSubUI_Deck and DeckCellRun read back later.
        /// </summary>
        public void InitDeckList()
        {
            Transform listContent = m_Scroll_DeckList.FindChild("Viewport/Content");
            Decks decks = Player.m_LocalPlayer.m_Decks;
            Transform original = m_Panel_DeckList.FindChild("cell_deckname");
            Util.SafeDestroyObjectChildren(listContent);
            for (int i = 0; i < decks.m_Decks.Length; i++)
            {
                Deck deck = decks.m_Decks[i];
                Transform deckCell = UnityEngine.Object.Instantiate<Transform>(original);
                deckCell.gameObject.SetActive(true);
                deckCell.SetParent(listContent, false);
                CardData cardData = CardDataMgr.GetInstance().GetCardData(deck.m_HeroCardId);
                UiUtil.SetHeroIcon(deckCell.FindChild("head/Image"), deck.m_HeroCardId);
                deckCell.FindChild("Text_HeroName").GetComponent<Text>().text = ((cardData != null) ? cardData.GetName() : "");
                Button button = deckCell.FindChild("Button_Name").GetComponent<Button>();
                Text nameText = button.transform.FindChild("Text").GetComponent<Text>();
                nameText.text = deck.GetShowDeckName();
                if (deck.IsEmptyDeck())
                {
                    nameText.alignment = TextAnchor.MiddleLeft;
                }
                button.onClick.RemoveAllListeners();
                // Copies the loop variable so each click handler captures its own index rather
                // than a shared one.
                int deckIndex = i;
                deckCell.gameObject.AddComponent<DataComponent>().SetObject(deckIndex);
                UiUtil.BtnAddOnClickListener(button.gameObject, delegate
                {
                    this.OnClickDeckOfDeckList(deckIndex);
                }, true, true);
                // A deck counts as valid only if its hero is unlocked or open, checked against
                // assist data in deck-assist mode, and then only if IsValid also passes.
                bool isDeckValid = true;
                bool isHeroAvailable = false;
                if (m_SubUIType == DeckUI.ESubUIType.DeckAssist)
                {
                    isHeroAvailable = Player.GetLocalPlayer().m_DeckAssist.IsHeroUnlockOrOpen(deck.m_HeroCardId);
                }
                else
                {
                    isHeroAvailable = Player.GetLocalPlayer().m_HeroOpen.IsHeroUnlockOrOpen(deck.m_HeroCardId);
                }
                if (!isHeroAvailable)
                {
                    isDeckValid = false;
                }
                if (isDeckValid)
                {
                    isDeckValid = deck.IsValid();
                }
                // The invalid mark is never shown on empty decks, only on non-empty ones that fail
                // the checks above.
                deckCell.FindChild("Image_X").gameObject.SetActive(!isDeckValid && !deck.IsEmptyDeck());
                // The assist status label appears only on the deck whose index matches an assist
                // request with status RequestOK or higher.
                if (Player.GetLocalPlayer().m_DeckAssist.m_Status >= EDeckAssistStatus.RequestOK && Player.GetLocalPlayer().m_DeckAssist.m_DeckIndex == deck.m_DeckIndex)
                {
                    deckCell.FindChild("Text_DeckAssistStatus").gameObject.SetActive(true);
                }
                else
                {
                    deckCell.FindChild("Text_DeckAssistStatus").gameObject.SetActive(false);
                }
            }
            // Appends a single locked cell when below the configured maximum, whatever the gap.
            // For example, 5 decks and a max of 9 add one locked cell storing index 5, the next
            // free index.
            if (decks.m_Decks.Length < ValueConfigs.GetInstance().m_DecksConfig.m_MaxCount)
            {
                Transform lockedCell = UnityEngine.Object.Instantiate<Transform>(original);
                lockedCell.gameObject.SetActive(true);
                lockedCell.SetParent(listContent, false);
                lockedCell.gameObject.AddComponent<DataComponent>().SetObject(decks.m_Decks.Length);
                UiUtil.SetHeroIcon(lockedCell.FindChild("head/Image"), 0);
                lockedCell.FindChild("Text_HeroName").gameObject.SetActive(false);
                Button lockedNameButton = lockedCell.FindChild("Button_Name").GetComponent<Button>();
                Text lockedNameText = lockedNameButton.transform.FindChild("Text").GetComponent<Text>();
                lockedNameText.text = "尚未解锁";
                lockedNameText.alignment = TextAnchor.MiddleLeft;
                UiUtil.BtnAddOnClickListener(lockedNameButton.gameObject, new OnClickHandler(OnClick_UnlockDeck), true, true);
            }
            // Content size is recomputed once, after all cells, including the locked one, have
            // been added.
            Util.UpdateContentSize(m_Scroll_DeckList, listContent, true, false);
            Text deckCountText = m_Panel_DeckList.FindChild("Text_DeckCount").GetComponent<Text>();
            // Shows non-empty decks over all decks, where non-empty means at least one main card;
            // e.g. 3 filled out of 8 shows "3/8".
            int nonEmptyDeckCount = 0;
            for (int j = 0; j < Player.GetLocalPlayer().m_Decks.GetDeckCount(); j++)
            {
                if (Player.GetLocalPlayer().m_Decks.GetDeckByIndex(j).m_MainCards.Count > 0)
                {
                    nonEmptyDeckCount++;
                }
            }
            deckCountText.text = nonEmptyDeckCount.ToString() + "/" + Player.GetLocalPlayer().m_Decks.GetDeckCount();
        }

        /// <summary>
        /// Refreshes an existing cell in place using the same hero, validity and assist rules as
        /// InitDeckList, without recreating the cell or rebinding its click handler.
        /// </summary>
        public void UpdateDeckListCell(Transform cell, Deck deck)
        {
            CardData cardData = CardDataMgr.GetInstance().GetCardData(deck.m_HeroCardId);
            UiUtil.SetHeroIcon(cell.FindChild("head/Image"), deck.m_HeroCardId);
            cell.FindChild("Text_HeroName").GetComponent<Text>().text = ((cardData != null) ? cardData.GetName() : "");
            Text nameText = cell.FindChild("Button_Name").GetComponent<Button>().transform.FindChild("Text").GetComponent<Text>();
            nameText.text = deck.GetShowDeckName();
            if (deck.IsEmptyDeck())
            {
                nameText.alignment = TextAnchor.MiddleCenter;
            }
            bool isDeckValid = true;
            bool isHeroAvailable = false;
            if (m_SubUIType == DeckUI.ESubUIType.DeckAssist)
            {
                isHeroAvailable = Player.GetLocalPlayer().m_DeckAssist.IsHeroUnlockOrOpen(deck.m_HeroCardId);
            }
            else
            {
                isHeroAvailable = Player.GetLocalPlayer().m_HeroOpen.IsHeroUnlockOrOpen(deck.m_HeroCardId);
            }
            if (!isHeroAvailable)
            {
                isDeckValid = false;
            }
            if (isDeckValid)
            {
                isDeckValid = deck.IsValid();
            }
            cell.FindChild("Image_X").gameObject.SetActive(!isDeckValid && !deck.IsEmptyDeck());
            if (Player.GetLocalPlayer().m_DeckAssist.m_Status >= EDeckAssistStatus.RequestOK && Player.GetLocalPlayer().m_DeckAssist.m_DeckIndex == deck.m_DeckIndex)
            {
                cell.FindChild("Text_DeckAssistStatus").gameObject.SetActive(true);
                return;
            }
            cell.FindChild("Text_DeckAssistStatus").gameObject.SetActive(false);
        }

        /// <summary>
        /// Does nothing outside the deck list.
        /// </summary>
        public void UpdateDeckListStatus()
        {
            if (m_SubUIType != DeckUI.ESubUIType.DeckList)
            {
                return;
            }
            Transform listContent = m_Scroll_DeckList.FindChild("Viewport/Content");
            // Loops up to the smaller of the cell count and deck count, so the extra locked cell
            // is skipped. It relies on child i being deck i, which is the order InitDeckList uses.
            for (int i = 0; i < listContent.childCount && i < Player.GetLocalPlayer().m_Decks.GetDeckCount(); i++)
            {
                Transform cell = listContent.GetChild(i);
                if (Player.GetLocalPlayer().m_DeckAssist.m_Status >= EDeckAssistStatus.RequestOK && Player.GetLocalPlayer().m_DeckAssist.m_DeckIndex == i)
                {
                    cell.FindChild("Text_DeckAssistStatus").gameObject.SetActive(true);
                }
                else
                {
                    cell.FindChild("Text_DeckAssistStatus").gameObject.SetActive(false);
                }
            }
        }
       
        /// <summary>
        /// Shows the hero and deck panels only, and clears old deck card cells so the editor can
        /// fill them afresh.
        /// </summary>
        private void SetDeckUiVisible()
        {
            m_Panel_DeckList.gameObject.SetActive(false);
            m_Panel_Hero.gameObject.SetActive(true);
            m_Panel_Deck.gameObject.SetActive(true);
            m_Panel_OpenCardInfo.gameObject.SetActive(false);
            m_Panel_PracticeInfo.gameObject.SetActive(false);
            m_Panel_DupAwardInfo.gameObject.SetActive(false);
            m_Panel_Build.gameObject.SetActive(false);
            m_Panel_BatchBreak.gameObject.SetActive(false);
            Util.SafeDestroyObjectChildren(m_Scroll_Deck.FindChild("Viewport/Content"));
        }

        /// <summary>
        /// Reparents while keeping world position, so the tween starts from where the cell appeared
        /// in the list. dir 0 marks the clicked cell; every other value just flies the cell away
        /// and destroys it.
        /// </summary>
        public void DeckCellRun(Transform cell, int dir, Transform parent, Vector3 dpos, float time)
        {
            cell.SetParent(parent, true);
            cell.localScale = new Vector3(1f, 1f, 1f);
            if (dir == 0)
            {
                // Switches to the editor layout at once and hides the hero button and name while
                // the clicked cell is in flight.
                this.SetDeckUiVisible();
                m_Button_Hero.gameObject.SetActive(false);
                m_Text_HeroName.gameObject.SetActive(false);
                Util.SafeDestroyObjectChildren(m_Scroll_Deck.FindChild("Viewport/Content"));
                cell.name = "cell";
                cell.DOLocalMove(dpos, time, false).SetEase(Ease.InOutQuad).OnComplete(delegate
                {
                    // On completion the cell's stored index picks the deck to open. The cell is
                    // destroyed only after ChangeToDeckUi has run, and then the hero controls come
                    // back.
                    int deckIndex = (int)cell.GetComponent<DataComponent>().GetObject();
                    this.ChangeToDeckUi(deckIndex);
                    Util.SafeDestroyObject(cell.gameObject);
                    m_Button_Hero.gameObject.SetActive(true);
                    m_Text_HeroName.gameObject.SetActive(true);
                });
                return;
            }
            // Disables the cell's button so a moving cell cannot be clicked again before it is
            // destroyed.
            cell.FindChild("Button_Name").GetComponent<Button>().enabled = false;
            cell.DOLocalMove(dpos, time, false).SetEase(Ease.InOutQuad).OnComplete(delegate
            {
                Util.SafeDestroyObject(cell.gameObject);
            });
        }

        /// <summary>
        /// Sets the type and deck before UpdateUI, so the Deck branch runs, including its local
        /// auto-save check.
        /// </summary>
        public void ChangeToDeckUi(int deckIndex)
        {
            Decks decks = Player.m_LocalPlayer.m_Decks;
            m_SubUIType = DeckUI.ESubUIType.Deck;
            m_Deck = decks.GetDeckByIndex(deckIndex);
            this.UpdateUI();
            m_CardBookControl.UpdateAllCardNum();
            this.HidePreviewCard();
        }

        /// <summary>
        /// Out-of-range indexes are ignored. The locked cell has its own handler,
        /// OnClick_UnlockDeck, and never reaches this method.
        /// </summary>
        public void OnClickDeckOfDeckList(int deckIndex)
        {
            this.OnClick_EmptySpace(null);
            Decks decks = Player.m_LocalPlayer.m_Decks;
            if (deckIndex >= 0 && deckIndex < decks.GetDeckCount())
            {
                Deck clickedDeck = decks.GetDeckByIndex(deckIndex);
                // Clicking the deck that has an active assist request resets the assist state.
                if (Player.GetLocalPlayer().m_DeckAssist.m_Status >= EDeckAssistStatus.RequestOK && Player.GetLocalPlayer().m_DeckAssist.m_DeckIndex == deckIndex)
                {
                    Player.GetLocalPlayer().m_DeckAssist.Reset();
                }
                // If bit 8u of m_Setting2 is clear and the deck is empty, it opens the
                // recommend-type popup with this deck as its argument instead of the editor.
                if ((Player.GetLocalPlayer().m_Setting2 & 8u) == 0u && clickedDeck.IsEmptyDeck())
                {
                    UiOpenOptionAndStyle createScene = UiOpenOptionAndStyle.NewPopupScene();
                    createScene.m_CreateArg = clickedDeck;
                    UiMgr.GetInstance().OpenUi(EUiTag.DeckRecommendType, createScene, null, null);
                    return;
                }
                this.FadeInSubUI_Deck(clickedDeck);
            }
        }

        public void FadeInSubUI_Deck(Deck deck)
        {
            // Copy the children into a list before animating, because DeckCellRun reparents each
            // cell to m_Button_HeroPos. That shrinks listContent.childCount, so indexing the content
            // directly during the loop would skip cells.
            Transform listContent = m_Scroll_DeckList.FindChild("Viewport/Content");
            List<Transform> deckCells = new List<Transform>();
            for (int i = 0; i < listContent.childCount; i++)
            {
                Transform child = listContent.GetChild(i);
                if (!(child == null))
                {
                    deckCells.Add(child);
                }
            }
            foreach (Transform deckCell in deckCells)
            {
                // The locked cell stores an index above every real deck, so it always takes the
                // last branch and flies downward.
                int cellDeckIndex = (int)deckCell.GetComponent<DataComponent>().GetObject();
                if (cellDeckIndex == deck.m_DeckIndex)
                {
                    // The clicked cell moves to the hero position's origin over a fixed 0.5 s.
                    this.DeckCellRun(deckCell, 0, m_Button_HeroPos, new Vector3(0f, 0f, 0f), 0.5f);
                }
                else if (cellDeckIndex < deck.m_DeckIndex)
                {
                    // Cells before the clicked one move to y = -55 at 1200 units per second; e.g.
                    // a cell at y = -295 takes 240 / 1200 = 0.2 s.
                    this.DeckCellRun(deckCell, 1, m_Button_HeroPos, new Vector3(0f, -55f, 0f), Math.Abs(-55f - deckCell.localPosition.y) / 1200f);
                }
                else
                {
                    // Cells after it drop to y = -800 at the same speed; e.g. a cell at y = -400
                    // takes 400 / 1200 ≈ 0.33 s.
                    this.DeckCellRun(deckCell, -1, m_Button_HeroPos, new Vector3(0f, -800f, 0f), Math.Abs(-800f - deckCell.localPosition.y) / 1200f);
                }
            }
        }

        /// <summary>
        /// Build works on no specific deck, so m_Deck is cleared. UpdateUI runs before DoSearch so
        /// the Build filter flags are already set when the search runs.
        /// </summary>
        public void OnClick_GotoBuildUI()
        {
            m_SubUIType = DeckUI.ESubUIType.Build;
            m_Deck = null;
            this.UpdateUI();
            this.HidePreviewCard();
            m_CardBookControl.DoSearch();
            m_CardBookControl.InitPages();
        }

        /// <summary>
        /// Opens the recommend popup, records a saved flag under "Click_DeckUIRecommend" and hides
        /// the button's red point.
        /// </summary>
        public void OnClick_RecommendUI()
        {
            UiOpenOptionAndStyle createScene = UiOpenOptionAndStyle.NewPopupScene();
            UiMgr.GetInstance().OpenUi(EUiTag.RecommendDecks, createScene, null, null);
            Util.SetSaveIndex("Click_DeckUIRecommend", 1);
            m_Panel_DeckList.Find("Btn_Recommend/point").gameObject.SetActive(false);
        }
    }
}
