/*
 * Lets the player move cards between a match deck's main list and its reserve list, then sends the
 * net moves to the server. Init builds two working lists (index 0 main, 1 reserve) from the deck
 * plus any pending exchanges. It renders one cell per card from a per-list template and starts a
 * countdown that updates once per second. Selecting a cell reveals its transfer button, and a
 * transfer takes one copy out of one list and adds it to the other, updating the cells and the
 * green or red totals. OnSave checks the totals, compares the main list with the deck's base main
 * cards and writes both directions into one packet.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using GamePlugin;

namespace GameDll
{
    public class ExchangeReserveUI : UiBase
    {
        /// <summary>
        /// Index 0 is the main list and 1 the reserve list; every two-slot array here and every
        /// index parameter below uses this pairing.
        /// </summary>
        public Transform[] m_Scrolls = new Transform[2];
        public Transform[] m_Cell_TempCards = new Transform[2];
        /// <summary>
        /// Hidden swatches whose sprites are copied onto cells by card color index, so a color
        /// index must fall within 0 to 4.
        /// </summary>
        public Transform[] m_Image_Colors = new Transform[5];
        public Transform[] m_Image_LevelBgColors = new Transform[5];
        /// <summary>
        /// Working copies of both lists. Each list is kept sorted, and its order matches the child
        /// order of the scroll's content node, which the in-place count updates rely on.
        /// </summary>
        public List<CardWithNum>[] m_CardWithNums = new List<CardWithNum>[2];
        public Transform m_Text_CountTime;
        public Transform m_Panel_Preview;
        /// <summary>
        /// Card waiting out the 0.2 second preview delay; a new request replaces it, so only the
        /// latest one is shown.
        /// </summary>
        public CardData m_DelayPreviewCard = null;
        private System.Collections.IEnumerator m_DelayPreviewCardCoroutine = null;

        /// <summary>
        /// Deck being edited. m_Deck holds the base lists, and m_ExchangeCards holds pending moves:
        /// slot 0 is taken out of main and slot 1 out of reserve, as InitCardWithNums reads them.
        /// </summary>
        public NowMatchDeck m_NowMatchDeck;
        public bool m_IsModify = false; // 是否有更改
        
        /// <summary>
        /// Card object behind the current preview, destroyed before a new preview replaces it.
        /// </summary>
        Card m_PreCard = null;

        /// <summary>
        /// Allocates both lists up front so InitCardWithNums can clear them without null checks.
        /// </summary>
        public ExchangeReserveUI()
        {
            for (int index = 0; index < m_CardWithNums.Length; ++index)
            {
                m_CardWithNums[index] = new List<CardWithNum>();
            }
        }

        /// <summary>
        /// Expects style.m_CreateArg to carry the NowMatchDeck; the as cast leaves the field null
        /// for any other type, and Init reads it straight away.
        /// </summary>
        public static ExchangeReserveUI Create(EUiTag tag, UiOpenOptionAndStyle style)
        {
            var mi = new ExchangeReserveUI();

            var nowMatchDeck = style.m_CreateArg as NowMatchDeck;
            mi.m_NowMatchDeck = nowMatchDeck;

            return mi;
        }

        /// <summary>
        /// Returns the Root child when it exists, else the base object. Because this hides rather
        /// than overrides, calls through a UiBase reference get the outer object, as
        /// OnClick_CardInDeck does with base.GetObject().
        /// </summary>
        public new GameObject GetObject()
        {
            var obj = base.GetObject();
            if (obj == null)
                return null;

            var root = obj.transform.FindChild("Root");
            if (root == null)
                return obj;

            return root.gameObject;
        }

        public override void Init()
        {
            GameObject objRoot = GetObject();
            // Coroutine host used by the preview delay in ReadyShowPreviewCard and
            // HidePreviewCard.
            objRoot.AddComponent<MyMonoBehaviour>();

            m_Scrolls[0] = objRoot.transform.FindChild("Scroll_Main");
            m_Scrolls[1] = objRoot.transform.FindChild("Scroll_Reserve");
            m_Cell_TempCards[0] = objRoot.transform.FindChild("Cell_TempCard_Main");
            m_Cell_TempCards[1] = objRoot.transform.FindChild("Cell_TempCard_Reserve");
            // Swatches are looked up before any cell is built because CreateNewCardCell copies
            // sprites from them.
            for (int i = 0; i < 5; ++i)
            {
                m_Image_Colors[i] = objRoot.transform.FindChild("Panel_CardBg/Image_Color_" + (i + 1));
                m_Image_LevelBgColors[i] = objRoot.transform.FindChild("Panel_LevelBg/Image_Color_" + (i + 1));
            }
            m_Text_CountTime = objRoot.transform.FindChild("Text_CountTime");
            m_Panel_Preview = objRoot.transform.FindChild("Panel_Preview");

            UiUtil.BtnAddOnClickListener(objRoot.transform, "Button_Save", OnSave);

            // The lists must be filled before InitCardList renders them and computes the totals.
            InitCardWithNums();

            for (int i = 0; i < m_CardWithNums.Length; ++i)
            {
                InitCardList(i);
            }
            
            // Shows the allowed main-list range, for example (30-40), from the hero card and the
            // scene type.
            ushort minCount, maxCount;
            CardData heroCardData = CardDataMgr.GetInstance().GetCardData(m_NowMatchDeck.m_Deck.m_HeroCardId);
            minCount = Deck.GetMinDeckCount(heroCardData, m_NowMatchDeck.m_SceneType);
            maxCount = Deck.GetMaxDeckCount(heroCardData, m_NowMatchDeck.m_SceneType);
            if (heroCardData != null)
            {
                objRoot.transform.FindChild("Text_MainLimit").GetComponent<Text>().text = "(" + minCount + "-" + maxCount + ")";
            }
            
            // Keeps running for the life of the screen and refreshes the countdown text each
            // second.
            Util.StartCoroutineEx(GetObject(), RefreshCountTime());
        }

        /// <summary>
        /// Builds each list as the base deck cards plus pending moves into that list, minus pending
        /// moves out of it. Example for main: base {A:2, B:1}, slot 1 holds {C:1} and slot 0 holds
        /// {B:1}, so the result is {A:2, C:1}, with B dropped once its count reaches zero.
        /// </summary>
        private void InitCardWithNums()
        {
            for (int i = 0; i < m_CardWithNums.Length; ++i)
            {
                m_CardWithNums[i].Clear();

                var cdCount = (i == 0 ? m_NowMatchDeck.m_Deck.m_MainCards : m_NowMatchDeck.m_Deck.m_ReserveCards);
                // Copying into a new table keeps the adjustments below from writing into the
                // deck's own table.
                Hashtable cards = new Hashtable();

                foreach (ushort cardId in cdCount.Keys)
                {
                    cards[cardId] = cdCount[cardId];
                }

                // Moves into list i come from the other list's slot, and moves out of it come from
                // slot i.
                Hashtable cardsInAdd = m_NowMatchDeck.m_ExchangeCards[(i + 1) % 2];
                Hashtable cardsInRemove = m_NowMatchDeck.m_ExchangeCards[i];
                
                foreach (ushort cardId in cardsInAdd.Keys)
                {
                    if (cards.ContainsKey(cardId))
                    {
                        cards[cardId] = (ushort)(((ushort)cards[cardId]) + ((ushort)cardsInAdd[cardId]));
                    }
                    else
                    {
                        cards.Add(cardId, (ushort)cardsInAdd[cardId]);
                    }
                }
                // Ids that are not in the list are ignored.
                foreach (ushort cardId in cardsInRemove.Keys)
                {
                    if (cards.ContainsKey(cardId))
                    {
                        cards[cardId] = (ushort)(((ushort)cards[cardId]) - ((ushort)cardsInRemove[cardId]));
                        if ((ushort)cards[cardId] <= 0)
                        {
                            cards.Remove(cardId);
                        }
                    }
                }

                foreach (ushort cardId in cards.Keys)
                {
                    var cardWithNum = new CardWithNum(CardDataMgr.GetInstance().GetCardData(cardId), (ushort)cards[cardId]);
                    m_CardWithNums[i].Add(cardWithNum);
                }

                // Sorted so that the cell order and the later index-based lookups stay consistent.
                DeckUI.SortCardsInDeck(m_CardWithNums[i]);
            }
        }
        
        /// <summary>
        /// Destroys and recreates every cell of one list in list order, then resizes the scroll
        /// content and refreshes the totals. Any selection highlight is lost, since new cells start
        /// unselected.
        /// </summary>
        public void InitCardList(int index)
        {
            Transform node = m_Scrolls[index].FindChild("Viewport/Content");
            Util.SafeDestroyObjectChildren(node);

            for (int i = 0; i < m_CardWithNums[index].Count; ++i)
            {
                CreateNewCardCell(m_CardWithNums[index][i], index).SetParent(node, false);
            }
            
            Util.UpdateContentSize(m_Scrolls[index], node, true, false);
            UpdateStatNum();
        }
        
        /// <summary>
        /// Clones the list's template cell and fills it from one entry. The DataComponent stores
        /// the entry so the transfer button handler and GetCardCellInDeck can map a cell back to
        /// its card; the mouse event component sends clicks to OnClick_CardInDeck with this list
        /// index.
        /// </summary>
        public Transform CreateNewCardCell(CardWithNum cardWithNum, int index)
        {
            Transform newObj = GameObject.Instantiate<Transform>(m_Cell_TempCards[index]);
            newObj.gameObject.SetActive(true);
            newObj.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

            newObj.FindChild("Text_Name").GetComponent<Text>().text = cardWithNum.m_CardData.GetName();
            newObj.FindChild("Text_Level").GetComponent<Text>().text = cardWithNum.m_CardData.GetLevel().m_Value.ToString();
            newObj.FindChild("Text_Num").GetComponent<Text>().text = cardWithNum.m_Num.ToString();
            newObj.FindChild("Image_Selected").gameObject.SetActive(false);
            // Main cells carry the to-reserve button and reserve cells the to-main button, hidden
            // until the cell is selected.
            newObj.FindChild(index == 0 ? "Button_ToReserve" : "Button_ToMain").gameObject.SetActive(false);
            UiUtil.BtnAddOnClickListenerParameter(newObj, index == 0 ? "Button_ToReserve" : "Button_ToMain", OnClickExchangeButton);
            
            newObj.gameObject.AddComponent<DataComponent>().SetObject(cardWithNum);
            var cardMouseEvent = newObj.gameObject.AddComponent<CardInExchangeReserveMouseEvent>();
            cardMouseEvent.m_Index = index;
            cardMouseEvent.m_ExchangeReserveUI = this;
            cardMouseEvent.m_Data = cardWithNum.m_CardData;
            cardMouseEvent.m_OnClick = OnClick_CardInDeck;
            
            // The same color index picks the slot in both swatch arrays, one for the background
            // and one for the level badge.
            Sprite sprite = m_Image_Colors[cardWithNum.m_CardData.GetColorIndex()].GetComponent<Image>().sprite;
            newObj.FindChild("Image_Bg").GetComponent<Image>().sprite = sprite;

            Sprite sprite_LevelColor = m_Image_LevelBgColors[cardWithNum.m_CardData.GetColorIndex()].GetComponent<Image>().sprite;
            newObj.FindChild("Image_Level").GetComponent<Image>().sprite = sprite_LevelColor;

            return newObj;
        }
        
        /// <summary>
        /// The button is a direct child of the cell, whose DataComponent holds the entry. The
        /// source list comes from the button name: to-reserve means the card sits in main (0). A
        /// copy is added to the other list only if removing one succeeded, so the combined total
        /// stays the same.
        /// </summary>
        void OnClickExchangeButton(GameObject btnObj)
        {
            var cardWithNum = btnObj.transform.parent.GetComponent<DataComponent>().GetObject() as CardWithNum;
            if (cardWithNum == null)
                return;
            
            var index = (btnObj.name == "Button_ToReserve" ? 0 : 1);
            if (OnRemoveCardFromDeck(index, cardWithNum.m_CardData))
            {
                OnAddCardToDeck((index + 1) % 2, cardWithNum.m_CardData);

                m_IsModify = true;
            }
        }

        /// <summary>
        /// Adds one copy. An existing entry is raised in place, using i as the child index because
        /// children follow list order. A new entry is appended, the list re-sorted and every cell
        /// rebuilt, because the sort decides where the new card goes.
        /// </summary>
        public void OnAddCardToDeck(int index, CardData addCardData)
        {
            Transform node = m_Scrolls[index].FindChild("Viewport/Content");

            for (int i = 0; i < m_CardWithNums[index].Count; ++i)
            {
                if (m_CardWithNums[index][i].m_CardData == addCardData)
                {
                    m_CardWithNums[index][i].m_Num += 1;

                    Transform cell = node.GetChild(i);
                    if (cell != null)
                        cell.FindChild("Text_Num").GetComponent<Text>().text = m_CardWithNums[index][i].m_Num.ToString();
                    
                    UpdateStatNum();
                    return;
                }
            }

            m_CardWithNums[index].Add(new CardWithNum(addCardData, 1));
            DeckUI.SortCardsInDeck(m_CardWithNums[index]);
            InitCardList(index);

            UpdateStatNum();
        }

        /// <summary>
        /// Removes one copy and returns whether an entry with a positive count was found. When a
        /// count drops to zero, the cell is destroyed and the entry removed; above zero only the
        /// count text changes. Returns false when the card is absent, so the caller adds nothing to
        /// the other list.
        /// </summary>
        public bool OnRemoveCardFromDeck(int index, CardData removeCardData)
        {
            Transform node = m_Scrolls[index].FindChild("Viewport/Content");

            for (int i = 0; i < m_CardWithNums[index].Count; ++i)
            {
                if (m_CardWithNums[index][i].m_CardData == removeCardData && 
                    m_CardWithNums[index][i].m_Num > 0)
                {
                    m_CardWithNums[index][i].m_Num -= 1;

                    Transform cell = node.GetChild(i);
                    if (cell != null)
                    {
                        if (m_CardWithNums[index][i].m_Num > 0)
                        {
                            cell.FindChild("Text_Num").GetComponent<Text>().text = m_CardWithNums[index][i].m_Num.ToString();
                        }
                        else
                        {
                            Util.SafeDestroyObject(cell.gameObject);
                            m_CardWithNums[index].RemoveAt(i);
                        }
                    }
                    
                    UpdateStatNum();
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Selects the clicked card's cell. Selection is cleared instead when the cell is inactive
        /// or when the pointer check against that list's scroll area fails.
        /// </summary>
        void OnClick_CardInDeck(int index, CardData cardData)
        {
            Transform cellOrNull = GetCardCellInDeck(index, cardData);
            if (cellOrNull == null) return;

            if (!cellOrNull.gameObject.activeInHierarchy)
            {
                LogUtil.LogFormat("****************cell Is Not Active");
                SetSelectedCardCellInDeck(index, null);
                return;
            }

            Canvas rootCanvas = base.GetObject().GetComponent<Canvas>();
            if (!UiUtil.PointIsInRectTransform(base.GetObject(), m_Scrolls[index]))
            {
                SetSelectedCardCellInDeck(index, null);
                return;
            }

            SetSelectedCardCellInDeck(index, cellOrNull);
        }
        
        /// <summary>
        /// Searches the rendered cells for the same CardData reference and returns null when no
        /// cell holds that card.
        /// </summary>
        public Transform GetCardCellInDeck(int index, CardData cardData)
        {
            Transform node = m_Scrolls[index].FindChild("Viewport/Content");
            for (int i = 0; i < node.childCount; ++i)
            {
                Transform nodeChild = node.GetChild(i);
                if (((CardWithNum)nodeChild.GetComponent<DataComponent>().GetObject()).m_CardData == cardData)
                {
                    return nodeChild;
                }
            }

            return null;
        }
        
        /// <summary>
        /// Highlights and shows the transfer button only on selectedCell in this list and clears
        /// every cell of the other list, so at most one cell is selected across both lists. Passing
        /// null clears both.
        /// </summary>
        public void SetSelectedCardCellInDeck(int index, Transform selectedCell)
        {
            Transform node = m_Scrolls[index].FindChild("Viewport/Content");
            for (int i = 0; i < node.childCount; ++i)
            {
                Transform nodeChild = node.GetChild(i);
                nodeChild.FindChild("Image_Selected").gameObject.SetActive(nodeChild == selectedCell);
                nodeChild.FindChild(index == 0 ? "Button_ToReserve" : "Button_ToMain").gameObject.SetActive(nodeChild == selectedCell);
            }
            
            // Switch to the other list.
            index = (index + 1) % 2;
            node = m_Scrolls[index].FindChild("Viewport/Content");
            for (int i = 0; i < node.childCount; ++i)
            {
                Transform nodeChild = node.GetChild(i);
                nodeChild.FindChild("Image_Selected").gameObject.SetActive(false);
                nodeChild.FindChild(index == 0 ? "Button_ToReserve" : "Button_ToMain").gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Sums the copies in each list and colors each total. Main is green within the hero's
        /// range, so 29 against a range of 30 to 40 shows red; reserve is green from 0 to
        /// Deck.MAX_RESERVE_CARD_COUNT.
        /// </summary>
        public void UpdateStatNum()
        {
            int num = 0;
            foreach (var cdn in m_CardWithNums[0])
            {
                num += cdn.m_Num;
            }

            ushort minCount, maxCount;
            CardData heroCardData = CardDataMgr.GetInstance().GetCardData(m_NowMatchDeck.m_Deck.m_HeroCardId);
            minCount = Deck.GetMinDeckCount(heroCardData, m_NowMatchDeck.m_SceneType);
            maxCount = Deck.GetMaxDeckCount(heroCardData, m_NowMatchDeck.m_SceneType);
            
            var text_statNum = GetObject().transform.FindChild("Text_MainNum").GetComponent<Text>();
            text_statNum.text = num.ToString();
            if (num >= minCount && num <= maxCount)
            {
                text_statNum.color = Color.green;
            }
            else
            {
                text_statNum.color = Color.red;
            }
            
            num = 0;
            foreach (var cdn in m_CardWithNums[1])
            {
                num += cdn.m_Num;
            }
            text_statNum = GetObject().transform.FindChild("Text_ReserveNum").GetComponent<Text>();
            text_statNum.text = num.ToString();
            if (num >= 0 && num <= Deck.MAX_RESERVE_CARD_COUNT)
            {
                text_statNum.color = Color.green;
            }
            else
            {
                text_statNum.color = Color.red;
            }
        }
        
        /// <summary>
        /// Polls once per second. With no match room the text is hidden and the coroutine ends; a
        /// missing player number, desk info or desk index hides it but polling goes on. During
        /// ReserveDecking it shows the remaining whole seconds as mm:ss: 125.7 seconds left gives
        /// 125, shown as 02:05, and a zero or passed end time shows 00:00.
        /// </summary>
        IEnumerator RefreshCountTime()
        {
            while (true)
            {
                yield return new WaitForSeconds(1.0f);

                bool showCountTime = false;
                MatchRoom matchRoom = Player.GetLocalPlayer().m_MatchRoom;
                if (null == matchRoom)
                {
                    m_Text_CountTime.gameObject.SetActive(showCountTime);
                    break;
                }

                int playerNo = matchRoom.GetPlayerNo(Player.GetLocalPlayer().m_EntityId);
                if (playerNo < 0)
                {
                    m_Text_CountTime.gameObject.SetActive(showCountTime);
                    continue;
                }

                DeskPlayerInfo mySelf = matchRoom.m_Players[playerNo];
                DeskInfo deskInfo = mySelf.m_DeskInfo;
                if (deskInfo == null)
                {
                    m_Text_CountTime.gameObject.SetActive(showCountTime);
                    continue;
                }

                int playerIndex = deskInfo.GetPlayerIndexOfDeskByPlayerNo(mySelf.m_PlayerNo);
                if (playerIndex < 0)
                {
                    m_Text_CountTime.gameObject.SetActive(showCountTime);
                    continue;
                }
                if (deskInfo.m_Status == EDeskStatus.ReserveDecking)
                {
                    // Compared against realtimeSinceStartup, so m_DeckEndTime must be on that same
                    // clock.
                    float currentTime = UnityEngine.Time.realtimeSinceStartup;
                    int countDown = 0;
                    if (deskInfo.m_DeckEndTime > 0.0f && currentTime <= deskInfo.m_DeckEndTime)
                    {
                        countDown = (int)(deskInfo.m_DeckEndTime - currentTime);
                    }
                    showCountTime = true;
                    string strCountTime = string.Format("{0:D2}:{1:D2}", (countDown / 60), (countDown % 60));
                    m_Text_CountTime.gameObject.GetComponent<Text>().text = strCountTime;
                }
                m_Text_CountTime.gameObject.SetActive(showCountTime);
            }
        }

        /// <summary>
        /// Closes the screen when nothing has changed. Otherwise it checks the totals again,
        /// because transfers are never blocked by the colored counts, and then sends the net change
        /// of the main list.
        /// </summary>
        public void OnSave()
        {
            if (!m_IsModify)
            {
                UiMgr.GetInstance().CloseUi(EUiTag.ExchangeReserve);
                return;
            }

            var numArr = new int[2];
            for (int i = 0; i < numArr.Length; ++i)
            {
                numArr[i] = 0;
                foreach (var cdn in m_CardWithNums[i])
                {
                    numArr[i] += cdn.m_Num;
                }
            }

            // 二次判定
            {
                ushort minCount, maxCount;
                CardData heroCardData = CardDataMgr.GetInstance().GetCardData(m_NowMatchDeck.m_Deck.m_HeroCardId);
                minCount = Deck.GetMinDeckCount(heroCardData, m_NowMatchDeck.m_SceneType);
                maxCount = Deck.GetMaxDeckCount(heroCardData, m_NowMatchDeck.m_SceneType);
                // Each failed check shows a tip and returns without sending, so m_IsModify stays
                // set.
                if (numArr[0] < minCount)
                {
                    MessageBox.ShowNormalTip(
                        Util.GetString("Prompt"),
                        "主牌数量低于职业限制",
                        "__MessageBoxNormalTip__");
                    return;
                }
                if (numArr[0] > maxCount)
                {
                    MessageBox.ShowNormalTip(
                        Util.GetString("Prompt"),
                        "主牌数量高于职业限制",
                        "__MessageBoxNormalTip__");
                    return;
                }

                if (numArr[1] > Deck.MAX_RESERVE_CARD_COUNT)
                {
                    MessageBox.ShowNormalTip(
                        Util.GetString("Prompt"),
                        "备牌数量不能超过10张",
                        "__MessageBoxNormalTip__");
                    return;
                }
            }

            // Compares against m_Deck's base main cards, so the sent lists cover every move
            // relative to the base deck, including those already in m_ExchangeCards. Example: base
            // {A:2, B:1} and new main {A:3} give changeDeckMap A:1 (reserve to main) and
            // exchangeCards B:1 (main to reserve).
            var newDeck = m_NowMatchDeck.m_Deck;
            var oldMainCards = newDeck.m_MainCards;
            var newMainCards = m_CardWithNums[0];

            var changeDeckMap = new Hashtable();
            var exchangeCards = new Hashtable();

            var dictNewMainCards = new Hashtable();
            foreach (var cardWithNum in newMainCards)
            {
                var cardId = cardWithNum.m_CardData.GetId();
                dictNewMainCards[cardId] = (ushort)cardWithNum.m_Num;
            }
            foreach (ushort id in dictNewMainCards.Keys)
            {
                ushort numInNew = (ushort)dictNewMainCards[id];
                ushort numInOld = 0;
                if (oldMainCards.ContainsKey(id))
                    numInOld = (ushort)oldMainCards[id];

                if (numInNew > numInOld)
                {
                    ushort changeNum = (ushort)(numInNew - numInOld);
                    changeDeckMap.Add(id, changeNum);
                    
                    LogUtil.Log("备牌->主牌: " + CardDataMgr.GetInstance().GetCardData(id).GetName() + "*" + changeNum);
                }
            }

            foreach (ushort id in oldMainCards.Keys)
            {
                ushort numInOld = (ushort)oldMainCards[id];
                ushort numInNew = 0;
                if (dictNewMainCards.ContainsKey(id))
                    numInNew = (ushort)dictNewMainCards[id];

                if (numInOld > numInNew)
                {
                    ushort changeNum = (ushort)(numInOld - numInNew);
                    exchangeCards.Add(id, changeNum);
                    
                    LogUtil.Log("主牌->备牌: " + CardDataMgr.GetInstance().GetCardData(id).GetName() + "*" + changeNum);
                }
            }

            // Packet layout: the scene type as uint, then main-to-reserve followed by
            // reserve-to-main, each written as a ushort count and then ushort id and ushort number
            // pairs.
            var connection = NetFramework.GetInstance().GetClientConnection();
            var data = connection.BeginWritePacket(2574);
            data.Write((uint)m_NowMatchDeck.m_SceneType);
            for (int i = 0; i < 2; ++i)
            {
                var exchangeCdns = (i == 0 ? exchangeCards : changeDeckMap);
                data.Write((ushort)exchangeCdns.Count);
                foreach (ushort exchangeCardId in exchangeCdns.Keys)
                {
                    data.Write(exchangeCardId);
                    data.Write((ushort)exchangeCdns[exchangeCardId]);
                }
            }
            // When EndPacket returns false the method returns early, so the changes stay marked as
            // unsaved.
            if (!connection.EndPacket())
                return;

            m_IsModify = false;
        }
        
        /// <summary>
        /// Restarts the 0.2 second delay so only the last card requested within that window is
        /// previewed. Setting m_DelayPreviewCard after StartCoroutine still works because the
        /// coroutine reads it only after the wait.
        /// </summary>
        public void ReadyShowPreviewCard(CardData cardData)
        {
            var myMonoBehaviour = GetObject().GetComponent<MyMonoBehaviour>();
            if (m_DelayPreviewCardCoroutine != null)
            {
                myMonoBehaviour.StopCoroutine(m_DelayPreviewCardCoroutine);
            }
            m_DelayPreviewCardCoroutine = DelayShowPreviewCard();
            myMonoBehaviour.StartCoroutine(m_DelayPreviewCardCoroutine);
            m_DelayPreviewCard = cardData;
        }
        /// <summary>
        /// Clears its own handle at the end so a later request does not try to stop a finished
        /// coroutine.
        /// </summary>
        IEnumerator DelayShowPreviewCard()
        {
            yield return new WaitForSeconds(0.2f);

            if (m_DelayPreviewCard != null)
            {
                ShowPreviewCard(m_DelayPreviewCard, false);
                m_DelayPreviewCard = null;
            }

            m_DelayPreviewCardCoroutine = null;
        }
        
        /// <summary>
        /// Clears the card holder and destroys the previous Card, then builds a render for the new
        /// one with touch disabled. The panel's DataComponent, added only the first time, records
        /// which CardData is shown.
        /// </summary>
        public void ShowPreviewCard(CardData cardData, bool isLeft)
        {
            Util.SafeDestroyObjectChildren(m_Panel_Preview.FindChild("card"));
            if (m_PreCard != null)
            {
                m_PreCard.Destory();
            }
            m_PreCard = new Card();
            m_PreCard.m_CardData = cardData;

            GameObject handCardObj = CardRenderCreator.GetRenderInstance(m_PreCard, m_Panel_Preview.FindChild("card"),false, true);

            handCardObj.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            handCardObj.SetActive(true);
            CardRender cardRender = new CardRender(m_PreCard, handCardObj);
            cardRender.SetTouchEventType(ECardTouchType.None);
            cardRender.SetPreviewCard(true, true);
            cardRender.SetAllCardInfo();

            m_PreCard.m_RenderObject = cardRender;

            m_Panel_Preview.gameObject.SetActive(true);

            var dataComp = m_Panel_Preview.GetComponent<DataComponent>();
            if (dataComp == null)
            {
                dataComp = m_Panel_Preview.gameObject.AddComponent<DataComponent>();
            }
            dataComp.SetObject(cardData);
        }
        
        /// <summary>
        /// Hides the panel and cancels any pending delayed preview so it cannot appear after
        /// hiding.
        /// </summary>
        public void HidePreviewCard()
        {
            m_Panel_Preview.gameObject.SetActive(false);
            Util.SafeDestroyObjectChildren(m_Panel_Preview.FindChild("card"));

            m_DelayPreviewCard = null;
            var myMonoBehaviour = GetObject().GetComponent<MyMonoBehaviour>();
            if (m_DelayPreviewCardCoroutine != null)
            {
                myMonoBehaviour.StopCoroutine(m_DelayPreviewCardCoroutine);
            }
            m_DelayPreviewCardCoroutine = null;
        }
    }
}
