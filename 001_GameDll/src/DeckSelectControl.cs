/*
 * Drives a paged deck picker that lists either the local player's own decks or the tryout decks
 * from CardDataMgr, chosen by a per-scene saved flag. Init finds the child widgets under the given
 * root, wires the buttons and the two group toggles, and builds the first page. InitMySelfDecks or
 * InitExperienceDecks then fill the shared DeckPanelInfo (selected index, page, page count, max
 * index) before InitPage rebuilds the visible cells from the hidden template. A click on a cell
 * toggle goes through OnDeckClick and SetCellSelected, which persist the choice and call the
 * external m_OnDeckClick listener. OnLeft and OnRight move between pages and slide the new cells
 * in. The action buttons read the stored selection and hand off to UI screens or send messages to
 * the main camera.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using System.Collections.Generic;


namespace GameDll
{
    /// <summary>
    /// Not a MonoBehaviour: its state lives in the fields below and in the saved indexes written
    /// through Util, so Init must run before any other member that touches m_Root or the panels.
    /// </summary>
    public class DeckSelectControl
    {
        /// <summary>
        /// Signature of the external listener; it receives the Deck object, not its index.
        /// </summary>
        public delegate void OnDeckClickEventHandler(Deck deck);
        public Transform m_Root;
        /// <summary>
        /// Container whose children are the cloned deck cells; each clone is named with its deck
        /// index so cells can be found and parsed back by name.
        /// </summary>
        private Transform m_Panel_Decks = null;
        public Transform m_Button_Decks = null;
        /// <summary>
        /// Template for each cell; it is hidden in Init so only its clones appear.
        /// </summary>
        private Transform m_DeckTemp = null;

        /// <summary>
        /// Paging and selection state shared by every method here; both deck modes reuse it, so
        /// switching mode overwrites it.
        /// </summary>
        private DeckPanelInfo m_DeckPanelInfos = null;
        public int m_DefaultDeckIndex = 0;
        public ESceneType m_SceneType = ESceneType.LadderMatch;
        public EClickDirection m_ClickDirection;

        public Color m_SelectColor = new Color(0.36f, 1f, 0.36f); //卡牌选中的顶光颜色
        public Vector2 m_SelectEffectSize = new Vector2(200, 200); //顶光的size

        /// <summary>
        /// True when the tryout list is shown; GetDeck, UpdateCell, InitDeck and the action
        /// handlers branch on it, and GetDefautDeckIndex also rewrites it from the saved flag.
        /// </summary>
        public bool m_isExperienceDecks = false;


        //外部监听卡牌点击响应
        public OnDeckClickEventHandler m_OnDeckClick = null;

        /// <summary>
        /// Only allocates the paging state; no widget is touched until Init.
        /// </summary>
        public DeckSelectControl()
        {
            m_DeckPanelInfos = new DeckPanelInfo();
        }

        /// <summary>
        /// The scene type must be set before reading the saved mode flag, since that flag's key
        /// ends with the scene type's name.
        /// </summary>
        public void Init(Transform panelDecks, ESceneType sceneType)
        {
            m_Root = panelDecks;
            m_Panel_Decks = m_Root.FindChild("Panel_0");
            m_Button_Decks = m_Root.FindChild("Edit_Deck");
            m_DeckTemp = m_Root.FindChild("DeckTemp");

            // The template stays hidden; InitDeck activates each clone it makes from it.
            m_DeckTemp.gameObject.SetActive(false);

            m_SceneType = sceneType;
            //主英雄头像
            Transform heroHeadTransform = m_DeckTemp.Find("Panel/Toggle/HeadMask/HeroHead");
            if (heroHeadTransform)
            {
                // Gives the template's head image a starting icon with hero id 0 so clones do not
                // show an unset image before SetDeckHeroHead runs.
                UiUtil.SetHeroIcon(heroHeadTransform, 0);
            }

            UiUtil.BtnAddOnClickListener(m_Root, "Edit_Deck", OnEditDeck);
            // Check_Deck, Buy_Deck and Show_Example are optional in the prefab, so listeners are
            // attached only when the child exists.
            if (m_Root.FindChild("Check_Deck") != null)
            {
                UiUtil.BtnAddOnClickListener(m_Root, "Check_Deck", OnCheckDeck);
            }
            UiUtil.BtnAddOnClickListener(m_Root, "Button_Left", OnLeft);
            UiUtil.BtnAddOnClickListener(m_Root, "Button_Right", OnRight);
            if (m_Root.FindChild("Buy_Deck") != null)
            {
                UiUtil.BtnAddOnClickListener(m_Root, "Buy_Deck", OnBuyDeck);
            }
            if (m_Root.FindChild("Show_Example") != null)
            {
                UiUtil.BtnAddOnClickListener(m_Root, "Show_Example", OnShowExample);
            }

            // Restores the last chosen mode for this scene: a saved value of 1 means the tryout
            // list, any other value means the player's own decks.
            m_isExperienceDecks = (Util.GetSaveIndex("ExperienceDecks_" + m_SceneType.ToString()) == 1) ? true : false;

            SetDeckPanelActive(true);
            if (m_isExperienceDecks)
            {
                InitExperienceDecks();
            }
            else
            {
                InitMySelfDecks();
            }
            UpdatePageButton(); //左右按钮

            //我的驯兽库 免费试用 控件
            for (int i = 0; i < 2; ++i)
            {
                GameObject toggleObj = m_Root.Find("deckGroup/Btn_Toggle" + (i + 1)).gameObject;
                if (toggleObj != null)
                {
                    Toggle toggleVar = toggleObj.GetComponent<Toggle>();
                    toggleVar.onValueChanged.RemoveAllListeners();
                    // Copies the loop variable so each lambda keeps its own index rather than the
                    // final value of i.
                    int tempId = i;
                    toggleVar.onValueChanged.AddListener((isChecked) =>
                    {
                        // Only the toggle turning on reacts; the one turning off would otherwise
                        // rebuild the list a second time.
                        if (isChecked)
                        {
                            OnDeckGroupClick(tempId);
                        }
                    });
                    // The listener is already attached, so when this assignment turns a toggle on
                    // it fires and reruns the matching Init...Decks call.
                    if (m_isExperienceDecks)
                    {
                        toggleVar.isOn = (i == 1) ? true : false;
                    }
                    else
                    {
                        toggleVar.isOn = (i == 0) ? true : false;
                    }
                }
            }

        }
        /// <summary>
        /// Switches the list to own decks for 0 and to tryout decks for any other value, then
        /// updates the optional new-player text.
        /// </summary>
        public void OnDeckGroupClick(int index)
        {
            if (index == 0)
            {
                InitMySelfDecks();
            }
            else
            {
                InitExperienceDecks();
            }

            if (m_Root.transform.FindChild("NewPlayerTxt") != null)
            {
                // The text is shown only on the tryout tab for a player whose highest ladder level
                // is still 0; for example level 0 with index 1 shows it, and level 2 with index 1
                // hides it.
                if (Player.GetLocalPlayer().GetMaxLadderLvl() > 0 || index == 0)
                {
                    m_Root.transform.FindChild("NewPlayerTxt").gameObject.SetActive(false);
                }
                else
                {
                    m_Root.transform.FindChild("NewPlayerTxt").gameObject.SetActive(true);
                }
            }
        }
        //掌管牌库/驯兽库的全部逻辑
        public void InitDecks()
        {
            if (m_isExperienceDecks)
            {
                InitExperienceDecks();
            }
            else
            {
                InitMySelfDecks();
            }
        }
        /// <summary>
        /// Switches to the tryout list; the saved flag is written first because GetDefautDeckIndex
        /// reads that flag to pick its key and resets m_isExperienceDecks from it.
        /// </summary>
        public void InitExperienceDecks()
        {
            m_isExperienceDecks = true;
            Util.SetSaveIndex("ExperienceDecks_" + m_SceneType.ToString(), 1);
            m_DeckPanelInfos.m_SelectedIndex = GetDefautDeckIndex();
            m_Root.FindChild("Edit_Deck").gameObject.SetActive(false);
            m_Root.FindChild("Check_Deck").gameObject.SetActive(true);
            // Page count rounds up; for example 10 tryout decks with a page size of 4 gives
            // Ceiling(2.5) = 3 pages, and an empty list gives 0 pages.
            m_DeckPanelInfos.m_PageCount = (int)Math.Ceiling((float)CardDataMgr.GetInstance().m_TryoutDecks.Count / m_DeckPanelInfos.m_PageSize);
            if (m_DeckPanelInfos.m_SelectedIndex >= 0)
            {
                // Opens on the page holding the saved selection; with a page size of 4, index 5
                // lands on page 1.
                m_DeckPanelInfos.m_PageIndex = m_DeckPanelInfos.m_SelectedIndex / m_DeckPanelInfos.m_PageSize;
            }
            else
            {
                m_DeckPanelInfos.m_PageIndex = 0;
            }
            m_DeckPanelInfos.m_MaxIndex = CardDataMgr.GetInstance().m_TryoutDecks.Count;
            // EClickInit makes InitPage rebuild at once, without the fade delay or slide.
            m_ClickDirection = EClickDirection.EClickInit;
            // Sends the OnCallLuaFun message with argument NewPlayerBagPayInfo to the main camera
            // each time the tryout list is opened.
            MainMonoBehaviour.s_MainCamera.SendMessage("OnCallLuaFun", "NewPlayerBagPayInfo");
            InitPage();
            UpdatePageButton(); //左右按钮
            
        }
        /// <summary>
        /// Switches to the player's own decks; it mirrors InitExperienceDecks but also hides
        /// Buy_Deck and Show_Example, which only the tryout selection shows.
        /// </summary>
        public void InitMySelfDecks()
        {
            m_isExperienceDecks = false;
            Util.SetSaveIndex("ExperienceDecks_" + m_SceneType.ToString(), 0);
            m_Root.FindChild("Edit_Deck").gameObject.SetActive(true);
            m_Root.FindChild("Check_Deck").gameObject.SetActive(false);
            if (m_Root.FindChild("Buy_Deck") != null)
            {
                m_Root.FindChild("Buy_Deck").gameObject.SetActive(false);
            }
            if (m_Root.FindChild("Show_Example") != null)
            {
                m_Root.FindChild("Show_Example").gameObject.SetActive(false);
            }
            // Read after the flag is saved as 0, so the index comes from the own-deck key for this
            // scene.
            m_DeckPanelInfos.m_SelectedIndex = GetDefautDeckIndex();
            // Same round-up paging as the tryout list, based on the player's own deck count.
            m_DeckPanelInfos.m_PageCount = (int)Math.Ceiling((float)Player.m_LocalPlayer.m_Decks.GetDeckCount() / m_DeckPanelInfos.m_PageSize);
            if (m_DeckPanelInfos.m_SelectedIndex >= 0)
            {
                m_DeckPanelInfos.m_PageIndex = m_DeckPanelInfos.m_SelectedIndex / m_DeckPanelInfos.m_PageSize;
            }
            else
            {
                m_DeckPanelInfos.m_PageIndex = 0;
            }
            m_DeckPanelInfos.m_MaxIndex = Player.m_LocalPlayer.m_Decks.GetDeckCount();
            m_ClickDirection = EClickDirection.EClickInit;
            InitPage();
            UpdatePageButton(); //左右按钮

        }
        /// <summary>
        /// Shows or hides the cell container and the Edit_Deck button together.
        /// </summary>
        private void SetDeckPanelActive(bool isActive)
        {
            m_Panel_Decks.gameObject.SetActive(isActive);
            m_Button_Decks.gameObject.SetActive(isActive);
        }
        /// <summary>
        /// Refreshes names, icons and warning markers of the cells on the current page in place,
        /// without rebuilding them.
        /// </summary>
        public void UpdateCustomDeckName()
        {
            // Current page range, clamped to the list size; with a page size of 4, page 2 and 10
            // decks gives start 8 and end 10.
            int start = m_DeckPanelInfos.m_PageIndex * m_DeckPanelInfos.m_PageSize;
            int end = start + m_DeckPanelInfos.m_PageSize;
            if (end > m_DeckPanelInfos.m_MaxIndex)
            {
                end = m_DeckPanelInfos.m_MaxIndex;
            }
            for (int index = start; index < end; ++index)
            {
                Deck deck = GetDeck(index);
                if (deck != null)
                {
                    // Takes the child at the deck's offset within the page, so it relies on the
                    // cells being children of the panel in index order, as InitPage creates them.
                    Transform cell = m_Panel_Decks.GetChild(index - start);
                    if (cell != null)
                    {
                        UpdateCell(cell, deck);
                    }
                }
            }
        }
        /// <summary>
        /// Finds the cell by the deck index used as its name; nothing happens when that deck is not
        /// on the current page.
        /// </summary>
        public void UpdateDeckName(int deckIndex, Deck deck)
        {
            Transform trans = GetDeckTransform(deckIndex);
            if (trans == null)
            {
                return;
            }
            Transform cell = trans.FindChild("Panel");
            UpdateCell(cell, deck);
        }
        /// <summary>
        /// Expects the inner Panel of a cell, which holds Text, Toggle and the optional Image_X.
        /// </summary>
        public void UpdateCell(Transform cell, Deck deck)
        {
            cell.Find("Text").gameObject.GetComponent<Text>().text = deck.GetShowDeckName();

            //更新英雄icon
            SetDeckHeroHead(cell, deck);

            Transform btnX = cell.FindChild("Image_X");
            if (btnX != null)
            {
                bool isUnlock = true;
                // Tryout decks count as unlocked; only own decks are checked against the player's
                // unlocked or open heroes.
                if (!m_isExperienceDecks)
                {
                    isUnlock = Player.GetLocalPlayer().m_HeroOpen.IsHeroUnlockOrOpen(deck.m_HeroCardId);
                }
                // The X marker appears for a deck that is invalid or whose hero is locked, but
                // never for an empty deck.
                btnX.gameObject.SetActive((!deck.IsValid() || !isUnlock) && !deck.IsEmptyDeck());
            }
        }
        /// <summary>
        /// Rebuilds the current page: the old cells fade out, then new cells are cloned for every
        /// deck index on the page.
        /// </summary>
        private void InitPage()
        {
            //原页卡片逻辑
            float fFadeOut = 0.2f;
            // On first build there is no fade, so the rebuild below runs in the same frame.
            if (m_ClickDirection == EClickDirection.EClickInit)
            {
                fFadeOut = 0f;
            }
            for (int index = 0; index < m_Panel_Decks.childCount; index++)
            {
                Transform panelInfoCell = m_Panel_Decks.GetChild(index).FindChild("Panel");
                if (panelInfoCell != null)
                {
                    // Starts the fade on each existing cell's inner panel; with a zero duration
                    // the children are destroyed right after.
                    UiUtil.SetChildrenFadeOut(panelInfoCell.gameObject, fFadeOut);
                }
            }

            if (fFadeOut <= 0f)  //淡出效果，点一下左右可能会出现滑动
            {
                Util.SafeDestroyObjectChildren(m_Panel_Decks);
                // Page range clamped to m_MaxIndex; for example page 1 with a page size of 4 and 6
                // decks builds indexes 4 and 5 only.
                int start = m_DeckPanelInfos.m_PageIndex * m_DeckPanelInfos.m_PageSize;
                int end = start + m_DeckPanelInfos.m_PageSize;
                if (end > m_DeckPanelInfos.m_MaxIndex)
                {
                    end = m_DeckPanelInfos.m_MaxIndex;
                }
                for (int index = start; index < end; ++index)
                {
                    Deck deck = GetDeck(index);
                    if (deck != null)
                    {
                        Transform cell = InitDeck(deck, index, m_DeckTemp, m_Panel_Decks);
                    }
                }
            }
            else
            {
                // After a page turn, the rebuild waits out the 0.2 fade, scheduled on the root
                // object of the UI.
                Util.DelayCall(fFadeOut, m_Root.transform.root.gameObject, () =>
                {
                    Util.SafeDestroyObjectChildren(m_Panel_Decks);
                    int start = m_DeckPanelInfos.m_PageIndex * m_DeckPanelInfos.m_PageSize;
                    int end = start + m_DeckPanelInfos.m_PageSize;
                    if (end > m_DeckPanelInfos.m_MaxIndex)
                    {
                        end = m_DeckPanelInfos.m_MaxIndex;
                    }
                    for (int index = start; index < end; ++index)
                    {
                        Deck deck = GetDeck(index);
                        if (deck != null)
                        {
                            Transform cell = InitDeck(deck, index, m_DeckTemp, m_Panel_Decks);
                            if (cell)
                            {
                                Transform infoPanel = cell.FindChild("Panel");
                                if (infoPanel)
                                {
                                    // InitDeck placed each new panel one container width to the
                                    // right or left, depending on the click direction, and this
                                    // tweens it back to x = 0 over 0.5 so the page slides in.
                                    infoPanel.GetComponent<RectTransform>().DOAnchorPosX(0, 0.5f);
                                }
                            }
                        }
                    }
                });

            }

        }
        /// <summary>
        /// Resolves an index in the current mode: the tryout list entry's Deck, or the player's
        /// deck by index; it can return null for an own deck that does not exist.
        /// </summary>
        public Deck GetDeck(int deckIndex)
        {
            Deck deck = null;
            if (m_isExperienceDecks)
            {
                // Direct list indexing, so the index must be below the tryout deck count.
                deck = CardDataMgr.GetInstance().m_TryoutDecks[deckIndex].m_Deck;
            }
            else
            {
                deck = Player.m_LocalPlayer.m_Decks.GetDeckByIndex(deckIndex);
            }
            return deck;
        }

        /// <summary>
        /// Clones the template under the container, names it with the deck index, fills name, icon
        /// and warning marker, sets its selected state and wires its toggle; it returns null for a
        /// null deck or a template without a Panel child.
        /// </summary>
        public Transform InitDeck(Deck deck, int deckIndex, Transform deckTemp, Transform contentTranform)
        {
            if (deck == null)
            {
                return null;
            }

            Transform deckTrans = GameObject.Instantiate(deckTemp);
            deckTrans.gameObject.SetActive(true);
            // The name is what OnDeckClick parses and what GetDeckTransform, SetCellSelected and
            // SetDecksShowIcon compare against.
            deckTrans.name = deckIndex.ToString();
            deckTrans.SetParent(contentTranform, false);

            Transform panelInfoTrans = deckTrans.FindChild("Panel");
            if (panelInfoTrans == null)
            {
                return null;
            }

            RectTransform rectTransDeckPanel = panelInfoTrans.GetComponent<RectTransform>();
            RectTransform rectTransSelectView = contentTranform.GetComponent<RectTransform>();
            // In ShuijinGongScene the panel always starts at x = 0, so there is no slide there;
            // otherwise a left or right click offsets it by the container width, and EClickInit
            // keeps the template's position.
            if (m_SceneType == ESceneType.ShuijinGongScene)
            {
                rectTransDeckPanel.anchoredPosition3D = new Vector3(0, 0, 0);
            }
            else if (m_ClickDirection == EClickDirection.EClickRigit)
            {
                rectTransDeckPanel.anchoredPosition3D = new Vector3(rectTransSelectView.sizeDelta.x, 0, 0);
            }
            else if (m_ClickDirection == EClickDirection.EClickLeft)
            {
                rectTransDeckPanel.anchoredPosition3D = new Vector3(-rectTransSelectView.sizeDelta.x, 0, 0);
            }
            panelInfoTrans.FindChild("Text").gameObject.GetComponent<Text>().text = deck.GetShowDeckName();

            //更新英雄icon
            SetDeckHeroHead(panelInfoTrans, deck);

            Transform btnX = panelInfoTrans.FindChild("Image_X");
            if (btnX != null)
            {
                bool isUnlock = true;
                if (!m_isExperienceDecks)
                {
                    isUnlock = Player.GetLocalPlayer().m_HeroOpen.IsHeroUnlockOrOpen(deck.m_HeroCardId);
                }
                btnX.gameObject.SetActive((!deck.IsValid() || !isUnlock) && !deck.IsEmptyDeck());
            }

            GameObject toggleObj = panelInfoTrans.FindChild("Toggle").gameObject;
            Toggle toggleVar = toggleObj.GetComponent<Toggle>();
            // Only the cell whose index equals the stored selection starts on and gets the
            // selection glow in m_SelectColor and m_SelectEffectSize.
            if (m_DeckPanelInfos.m_SelectedIndex == deckIndex)
            {
                toggleVar.isOn = true;
                ParticleSystemMgr.SetSelecedEffect(toggleObj.transform, true, m_SelectColor, m_SelectEffectSize); //设置选中
                // For a selected tryout deck, Show_Example is shown and Buy_Deck depends on
                // whether the player already owns the complete deck; the same logic is repeated in
                // SetCellSelected.
                if (m_isExperienceDecks)
                {
                    if (m_Root.FindChild("Show_Example") != null)
                    {
                        m_Root.FindChild("Show_Example").gameObject.SetActive(true);
                    }

                    if (Player.GetLocalPlayer().HasCompleteDeck(deck) == false)
                    {
                        if (m_Root.FindChild("Buy_Deck") != null)
                        {
                            m_Root.FindChild("Buy_Deck").gameObject.SetActive(true);
                        }
                        List<DeckShopData> deckShopData = ShopDataMgr.GetInstance().m_DeckShopData;
                        for (int i = 0; i < deckShopData.Count; i++)
                        {
                            // When the tryout deck's id is present in the shop deck list, the
                            // Buy_Deck label is replaced with the BtnBuy string.
                            if (deckShopData[i].m_DeckId == CardDataMgr.GetInstance().m_TryoutDecks[deckIndex].m_Id)
                            {
                                m_Root.Find("Buy_Deck/Text").GetComponent<Text>().text = Util.GetString("BtnBuy");
                                break;
                            }
                        }
                    }
                    else
                    {
                        if (m_Root.FindChild("Buy_Deck") != null)
                        {
                            m_Root.FindChild("Buy_Deck").gameObject.SetActive(false);
                        }
                    }
                    // Time since the player was created is taken modulo 518400, and Buy_Deck is
                    // hidden when the remainder exceeds 259200; for example an elapsed value of
                    // 300000 hides it, while 100000 leaves it as set above.
                    if (((Util.GetNowTime() - Player.GetLocalPlayer().m_CreateTime)) % 518400 > 3600 * 72)
                    {
                        if (m_Root.FindChild("Buy_Deck") != null)
                        {
                            m_Root.FindChild("Buy_Deck").gameObject.SetActive(false);
                        }
                    }
                } 
            }
            else
            {
                toggleVar.isOn = false;
                ParticleSystemMgr.SetSelecedEffect(toggleObj.transform, false, m_SelectColor, m_SelectEffectSize); //设置选中
            }
            // Building the selected cell reports its deck to the external listener, so a rebuild
            // that contains the selection announces it again.
            if (toggleVar.isOn)
            {
                if (m_OnDeckClick != null)
                {
                    m_OnDeckClick(deck);
                }
            }

            //屏蔽Toggle.isOn=true的时候回调OnDeckClick
            toggleVar.onValueChanged.RemoveAllListeners();
            // The selected toggle is disabled so it cannot be clicked off; only other cells stay
            // clickable.
            toggleVar.enabled = !toggleVar.isOn;
            // Each click plays the ClickBox sound before OnDeckClick runs, for both checked and
            // unchecked changes.
            toggleVar.onValueChanged.AddListener((isChecked) => {
                SoundPlayMgr.GetInstance().PlayEffect("ClickBox", ESoundPlayChannel.None);
                OnDeckClick(toggleObj, isChecked);
            });
            return deckTrans;
        }


        //获取指定deck索引对应的panel
        private Transform GetDeckTransform(int deckIndex)
        {
            Transform trans = m_Root.FindChild("Panel_0").FindChild(deckIndex.ToString());
            return trans;
        }
        /// <summary>
        /// Fills the hero text and head image inside a cell; ShowDeckHeroHead repeats this for
        /// cells not built by this class.
        /// </summary>
        public void SetDeckHeroHead(Transform cell, Deck deck)
        {
            if (cell == null || deck == null)
            {
                return;
            }

            CardData cardData = CardDataMgr.GetInstance().GetCardData(deck.m_HeroCardId);

            Transform DeckNameText = cell.Find("Toggle/HeroText");
            if (DeckNameText)
            {
                DeckNameText.gameObject.SetActive(true);
                // With known hero card data the text is shown and cleared; without card data it is
                // hidden.
                if (cardData != null)
                {
                    DeckNameText.gameObject.GetComponent<Text>().text = "";
                }
                else
                {
                    DeckNameText.gameObject.SetActive(false);
                }
            }
            Transform heroHeadTransform = cell.Find("Toggle/HeadMask/HeroHead");
            if (heroHeadTransform)
            {
                heroHeadTransform.gameObject.SetActive(true);
                if (cardData != null)
                {
                    // A positive deck icon overrides the hero portrait, for example m_DeckIcon 3
                    // loads Icon_Colors/icon_3; with no card data the head is activated but its
                    // image is left unchanged.
                    if (deck.m_DeckIcon > 0)
                    {
                        HeadImageMgr.Instance().SetImage(heroHeadTransform.GetComponent<RawImage>(), "Icon_Colors/icon_" + deck.m_DeckIcon);
                    }
                    else
                    {
                         UiUtil.SetHeroIcon(heroHeadTransform, cardData.GetId());                   
                    }
                }
            }
        }
        /// <summary>
        /// The deck index comes from the toggle's grandparent, the clone that InitDeck named with
        /// the index (clone, then Panel, then Toggle).
        /// </summary>
        public void OnDeckClick(GameObject obj, bool isChecked)
        {
            int deckIndex = int.Parse(obj.transform.parent.parent.name);
            // Unchecking only logs; selection changes happen when a toggle turns on.
            if (isChecked)
            {
                SetCellSelected(deckIndex);
                if (m_OnDeckClick != null)
                {
                    Deck deck = null;
                    if (m_isExperienceDecks)
                    {
                        deck = CardDataMgr.GetInstance().m_TryoutDecks[deckIndex].m_Deck;
                    }
                    else
                    {
                        deck = GetDeck(deckIndex);
                    }
                    if (deck != null)
                    {
                        m_OnDeckClick(deck);
                    }
                }
            }
            LogUtil.Log("OnCellClick deckIndex=" + deckIndex + " isChecked=" + isChecked);
        }

        //设置选中
        public void SetCellSelected(int deckIndex)
        {
            Transform panel = m_Root.FindChild("Panel_0");
            for (int i = 0; i < panel.childCount; ++i)
            {
                Transform cell = panel.GetChild(i);
                GameObject toggleObj = cell.Find("Panel/Toggle").gameObject;
                Toggle toggleVar = toggleObj.GetComponent<Toggle>();
                if (cell.name != deckIndex.ToString())
                {
                    ParticleSystemMgr.SetSelecedEffect(toggleObj.transform, false, m_SelectColor, m_SelectEffectSize); //设置选中
                    // Turning a toggle off fires its listener with false, which only reaches the
                    // log line in OnDeckClick.
                    if (toggleVar.isOn)
                    {
                        toggleVar.isOn = false;
                    }
                }
                else
                {
                    ParticleSystemMgr.SetSelecedEffect(toggleObj.transform, true, m_SelectColor, m_SelectEffectSize); //设置选中
                    // Same Show_Example and Buy_Deck handling as InitDeck for a selected tryout
                    // deck, including the shop label and the time-based hiding.
                    if (m_isExperienceDecks)
                    {
                        if (m_Root.FindChild("Show_Example") != null)
                        {
                            m_Root.FindChild("Show_Example").gameObject.SetActive(true);
                        }
                        if (Player.GetLocalPlayer().HasCompleteDeck(CardDataMgr.GetInstance().m_TryoutDecks[deckIndex].m_Deck) == false)
                        {
                            if (m_Root.FindChild("Buy_Deck") != null)
                            {
                                m_Root.FindChild("Buy_Deck").gameObject.SetActive(true);
                            }
                            List<DeckShopData> deckShopData = ShopDataMgr.GetInstance().m_DeckShopData;
                            for (int i2 = 0; i2 < deckShopData.Count; i2++)
                            {
                                if (deckShopData[i2].m_DeckId == CardDataMgr.GetInstance().m_TryoutDecks[deckIndex].m_Id)
                                {
                                    m_Root.Find("Buy_Deck/Text").GetComponent<Text>().text = Util.GetString("BtnBuy");
                                    break;
                                }
                            }
                        }
                        else
                        {
                            if (m_Root.FindChild("Buy_Deck") != null)
                            {
                                m_Root.FindChild("Buy_Deck").gameObject.SetActive(false);
                            }
                        }
                        if (((Util.GetNowTime() - Player.GetLocalPlayer().m_CreateTime)) % 518400 > 3600 * 72)
                        {
                            if (m_Root.FindChild("Buy_Deck") != null)
                            {
                                m_Root.FindChild("Buy_Deck").gameObject.SetActive(false);
                            }
                        }
                    }
                }
                // Disables whichever toggle is now on, so the selected cell cannot be unchecked by
                // clicking it again.
                toggleVar.enabled = !toggleVar.isOn;
            }

            m_DeckPanelInfos.m_SelectedIndex = deckIndex;
            SetDefautDeckIndex(deckIndex);
        }
        /// <summary>
        /// Returns null when no index is stored; the index is taken modulo 1000 before lookup, so
        /// 1003 resolves to deck 3.
        /// </summary>
        public Deck GetSelectedDeck()
        {
            int deckIndex = GetSelectedDeckIndex();
            Deck deck = null;
            if (deckIndex >= 0)
            {
                deck = GetDeck(deckIndex % 1000);
            }
            return deck;
        }

        public int GetSelectedDeckIndex()
        {
            return m_DeckPanelInfos.m_SelectedIndex;
        }

        /// <summary>
        /// In gray mode every head except the selected cell's is tinted black; otherwise all heads
        /// go back to white.
        /// </summary>
        public void SetDecksShowIcon(bool isGray)
        {
            Transform panel = m_Root.FindChild("Panel_0");
            for (int i = 0; i < panel.childCount; ++i)
            {
                Transform cell = panel.GetChild(i);
                RawImage headImage = cell.Find("Panel/Toggle/HeadMask/HeroHead").gameObject.GetComponent<RawImage>();
                if (isGray && cell.name != m_DeckPanelInfos.m_SelectedIndex.ToString())
                {
                    headImage.color = new Color(0, 0, 0,1);
                }
                else
                {
                    headImage.color = new Color(1f, 1f, 1f, 1);
                }
            }
        }

        /// <summary>
        /// Sets every cell toggle and both page Buttons to the same enabled state, including the
        /// selected toggle that InitDeck and SetCellSelected leave disabled.
        /// </summary>
        public void SetDecksPanelEnable(bool isEnable)
        {
            Transform panel = m_Root.FindChild("Panel_0");
            for (int i = 0; i < panel.childCount; ++i)
            {
                Transform cell = panel.GetChild(i);
                GameObject toggleObj = cell.Find("Panel/Toggle").gameObject;
                toggleObj.GetComponent<Toggle>().enabled = isEnable;
            }
            for (int i = 0; i < 2; ++i)
            {
                Button tempBtn = m_Root.FindChild((i == 0) ? "Button_Left" : "Button_Right").gameObject.GetComponent<Button>();
                tempBtn.enabled = isEnable;
            }
        }

        /// <summary>
        /// Acts only in tryout mode: sends a JSON object with fun ActivityGetCommonInfo and arg 27
        /// to the main camera's OnCallLuaFunWithArg message.
        /// </summary>
        public void OnBuyDeck()
        {
            int deckIndex = GetSelectedDeckIndex();
            if (m_isExperienceDecks)
            {
                LitJson.JsonData newJsonData = new LitJson.JsonData();
                newJsonData["fun"] = "ActivityGetCommonInfo";
                newJsonData["arg"] = "27";
                MainMonoBehaviour.s_MainCamera.SendMessage("OnCallLuaFunWithArg", LitJson.JsonMapper.ToJson(newJsonData));
            }
        }
        
        /// <summary>
        /// Acts only in tryout mode: when the selected tryout deck's id matches a shop deck entry,
        /// it sends OnShowExample with that id and hides this whole control; with no match nothing
        /// happens.
        /// </summary>
        public void OnShowExample()
        {
            int deckIndex = GetSelectedDeckIndex();
            if (m_isExperienceDecks)
            {
                for (int i = 0; i < ShopDataMgr.GetInstance().m_DeckShopData.Count; i++)
                {
                    if (ShopDataMgr.GetInstance().m_DeckShopData[i].m_DeckId == CardDataMgr.GetInstance().m_TryoutDecks[deckIndex].m_Id)
                    {
                        LitJson.JsonData newJsonData = new LitJson.JsonData();
                        newJsonData["fun"] = "OnShowExample";
                        newJsonData["arg"] = "" + CardDataMgr.GetInstance().m_TryoutDecks[deckIndex].m_Id;
                        MainMonoBehaviour.s_MainCamera.SendMessage("OnCallLuaFunWithArg", LitJson.JsonMapper.ToJson(newJsonData));
                        m_Root.gameObject.SetActive(false);
                        break;
                    }
                }
            } 
        }

        /// <summary>
        /// Opens the deck screen in CheckDeck mode with the selected tryout entry, using
        /// ESceneType.None for the screen.
        /// </summary>
        public void OnCheckDeck()
        {
            int deckIndex = GetSelectedDeckIndex();
            if (deckIndex >= 0)
            {
                DeckInfo deckInfo = CardDataMgr.GetInstance().m_TryoutDecks[deckIndex];
                if (deckInfo == null)
                {
                    MessageBox.ShowUpTipString(Util.GetString("PleaseSelectDeck"));
                    return;
                }

                DeckUI.CreateArg arg = new DeckUI.CreateArg(ESceneType.None);
                arg.m_SubUIType = DeckUI.ESubUIType.CheckDeck;
                arg.m_Deck = deckInfo.m_Deck;
                arg.m_DeckInfo = deckInfo;

                UiMgr.GetInstance().OpenUi(EUiTag.Deck, UiOpenOptionAndStyle.OPEN_FULL_SCENE_WITH_ARG(arg));
            }
        }

        /// <summary>
        /// Opens the deck editor for the selected deck; a missing deck shows the PleaseSelectDeck
        /// tip instead.
        /// </summary>
        public void OnEditDeck()
        {
            int deckIndex = GetSelectedDeckIndex();
            if (deckIndex >= 0)
            {
                Deck deck = GetDeck(deckIndex);
                if (deck == null)
                {
                    MessageBox.ShowUpTipString(Util.GetString("PleaseSelectDeck"));
                    return;
                }

                //去掉上一个场景的累赘UI
                DeckSelectUI deckSelectUI = DeckSelectUI.GetInstance();
                if (deckSelectUI != null)
                {
                    deckSelectUI.CloseUi();
                }

                PlayerInfoUI playerInfoUI = PlayerInfoUI.GetInstance();
                if (playerInfoUI != null)
                {
                    playerInfoUI.OnClose();
                }
                ESceneType sceneType = this.m_SceneType;
                // These scenes open the editor with ESceneType.None; every other scene passes its
                // own type through.
                if (this.m_SceneType == ESceneType.TrainingScene
                        || this.m_SceneType == ESceneType.WuXingScene
                        || this.m_SceneType == ESceneType.TianGongScene
                        || this.m_SceneType == ESceneType.PenglaiScene
                        || this.m_SceneType == ESceneType.YuXuGongScene)
                {
                    sceneType = ESceneType.None;
                }
                UiMgr.GetInstance().OpenUi(EUiTag.Deck, UiOpenOptionAndStyle.OPEN_FULL_SCENE_WITH_ARG(new DeckUI.CreateArg(sceneType, deck)));
            }
        }


        /// <summary>
        /// Moves one page back only when not on the first page; the button styling is refreshed
        /// either way.
        /// </summary>
        public void OnLeft()
        {
            if (m_DeckPanelInfos.m_PageIndex > 0)
            {
                m_DeckPanelInfos.m_PageIndex--;
                m_ClickDirection = EClickDirection.EClickLeft;
                InitPage();
            }
            UpdatePageButton();
        }

        public void OnRight()
        {
            // Moves forward only while another page exists; with 3 pages and page index 2 the
            // click changes nothing.
            if (m_DeckPanelInfos.m_PageIndex + 1 < m_DeckPanelInfos.m_PageCount)
            {
                m_DeckPanelInfos.m_PageIndex++;
                m_ClickDirection = EClickDirection.EClickRigit;
                InitPage();
            }
            UpdatePageButton();
        }
        /// <summary>
        /// With one page or none both arrows are hidden; otherwise both show, and an arrow is
        /// grayed at its end, for example left at page 0.
        /// </summary>
        public void UpdatePageButton()
        {
            if (m_DeckPanelInfos.m_PageCount <= 1)
            {
                m_Root.FindChild("Button_Left").gameObject.SetActive(false);
                m_Root.FindChild("Button_Right").gameObject.SetActive(false);
            }
            else
            {
                UiUtil.SetImageGrayStyle(m_Root.FindChild("Button_Left").gameObject, m_DeckPanelInfos.m_PageIndex <= 0);
                UiUtil.SetImageGrayStyle(m_Root.FindChild("Button_Right").gameObject, m_DeckPanelInfos.m_PageIndex >= m_DeckPanelInfos.m_PageCount - 1);
                m_Root.FindChild("Button_Left").gameObject.SetActive(true);
                m_Root.FindChild("Button_Right").gameObject.SetActive(true);
            }
        }
        /// <summary>
        /// Showing the group restores the saved mode for this scene; hiding it always forces the
        /// player's own decks.
        /// </summary>
        public void ShowDeckGroup(bool isShow)
        {
            m_Root.FindChild("deckGroup").gameObject.SetActive(isShow);
            if (isShow)
            {
                if (Util.GetSaveIndex("ExperienceDecks_" + m_SceneType.ToString()) == 1)
                {
                    OnDeckGroupClick(1);
                }
                else
                {
                    OnDeckGroupClick(0);
                }
            }
            else
            {
                OnDeckGroupClick(0);
            }
        }
        /// <summary>
        /// Reads the saved selection for the current mode and, as a side effect, sets
        /// m_isExperienceDecks from the saved flag.
        /// </summary>
        public int GetDefautDeckIndex()
        {
            string stringCache;
            if (Util.GetSaveIndex("ExperienceDecks_" + m_SceneType.ToString()) == 1)
            {
                m_isExperienceDecks = true;
                // The tryout key uses the scene type shifted by 10000 and formatted through
                // ESceneType, so it differs from the own-deck key below.
                stringCache = "DeckIndexExperience_" + (ESceneType)((int)(m_SceneType + 10000));
            }
            else
            {
                m_isExperienceDecks = false;
                stringCache = "DeckIndex_" + m_SceneType.ToString();
            }

            int index = Util.GetSaveIndex(stringCache);
            // A negative or unset saved value becomes 0.
            if (index < 0)
            {
                index = 0;
            }

            // Only tryout indexes are checked against the list size; an own-deck index at or past
            // the deck count is returned as is, and GetDeck then yields null for it.
            if (m_isExperienceDecks && index >= CardDataMgr.GetInstance().m_TryoutDecks.Count)
            {
                index = 0;
            }

            return index;
        }
        /// <summary>
        /// Writes both the mode flag and the index under the same keys GetDefautDeckIndex reads, so
        /// the next Init restores this choice.
        /// </summary>
        public void SetDefautDeckIndex(int deckIndex)
        {
            string stringCache;
            if (m_isExperienceDecks)
            {
                Util.SetSaveIndex("ExperienceDecks_" + m_SceneType.ToString(), 1);
                stringCache = "DeckIndexExperience_" + (ESceneType)((int)(m_SceneType + 10000));
            }
            else
            {
                Util.SetSaveIndex("ExperienceDecks_" + m_SceneType.ToString(), 0);
                stringCache = "DeckIndex_" + m_SceneType.ToString();
            }
            Util.SetSaveIndex(stringCache, deckIndex);
        }

        /// <summary>
        /// Static variant that fills a name, warning marker and hero head in a cell not built by
        /// this class; it returns early on a null deck.
        /// </summary>
        public static void ShowDeckHeroHead(Deck deck, Transform headCell)
        {
            if (deck == null)
            {
                return;
            }
            headCell.FindChild("Text").gameObject.GetComponent<Text>().text = deck.GetShowDeckName();

            Transform btnX = headCell.FindChild("Image_X");
            if (btnX != null)
            {
                bool isUnlock = true;
                // Only a deck found in the local player's own list, compared with ==, is checked
                // for a locked hero; any other deck counts as unlocked.
                foreach (Deck item in Player.GetLocalPlayer().m_Decks.m_Decks)
                {
                    if (item == deck)
                    {
                        isUnlock = Player.GetLocalPlayer().m_HeroOpen.IsHeroUnlockOrOpen(deck.m_HeroCardId);
                        break;
                    }
                }
                // Same marker rule as UpdateCell: shown for an invalid or locked deck, but never
                // for an empty one.
                btnX.gameObject.SetActive((!deck.IsValid() || !isUnlock) && !deck.IsEmptyDeck());
            }

            //--------------设置英雄头像------------------------------
            CardData cardData = CardDataMgr.GetInstance().GetCardData(deck.m_HeroCardId);

            // Same text and head handling as SetDeckHeroHead, including the positive m_DeckIcon
            // override.
            Transform DeckNameText = headCell.Find("Toggle/HeroText");
            if (DeckNameText)
            {
                DeckNameText.gameObject.SetActive(true);
                if (cardData != null)
                {
                    DeckNameText.gameObject.GetComponent<Text>().text = "";
                }
                else
                {
                    DeckNameText.gameObject.SetActive(false);
                }
            }
            Transform heroHeadTransform = headCell.Find("Toggle/HeadMask/HeroHead");
            if (heroHeadTransform)
            {
                heroHeadTransform.gameObject.SetActive(true);
                if (cardData != null)
                {
                    if (deck.m_DeckIcon > 0)
                    {
                        HeadImageMgr.Instance().SetImage(heroHeadTransform.GetComponent<RawImage>(), "Icon_Colors/icon_" + deck.m_DeckIcon);
                    }
                    else
                    {
                        UiUtil.SetHeroIcon(heroHeadTransform, cardData.GetId());
                    }
                }
            }
        }
    } 
} 
