/*
 * Drives a paged screen where the player ticks a fixed number of their own decks, each with a
 * different deck colour, and submits them to the server. Create must run before Init, because Init
 * writes the required count into the tip text. Selections live in m_SelectedDeckIndexs and survive
 * paging, because each page rebuilds its cells from that set. Toggle events go through
 * OnDeckClick, which enforces the count and colour rules. OnSave sends the chosen indexes either
 * to a custom room or to the week-ladder entry, depending on the creation arguments.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using DG.Tweening;
using System.Linq;
using System;
using UnityEngine.Events;

namespace GameDll
{

    public class MultiDeckSelectUI : UiBase
    {
        public class CreateArg
        {
            public ESceneType m_SceneType;
            public EBanPickType m_BpType;
            public bool m_IsCustomRoom;
            public uint m_RoomId;
            public CreateArg(ESceneType sceneType, EBanPickType bpType)
            {
                m_SceneType = sceneType;
                m_BpType = bpType;
            }
        }

        //公用UI
        private DeckPanelInfo m_DeckPanelInfo = new DeckPanelInfo();
        private Transform m_Panel_Decks;
        private Transform m_TempCell;
        public MultiDeckSelectUI.CreateArg m_CreateArg;
        /// <summary>
        /// Stays 1 unless Create sees one of the two ban-pick types that raise it to 3 or 4.
        /// </summary>
        public int m_DeckCountLimit = 1;

        //私有变量
        private HashSet<ushort> m_SelectedDeckIndexs = new HashSet<ushort>();

        public static MultiDeckSelectUI GetInstance()
        {
            return UiMgr.GetInstance().GetUiByTag(EUiTag.MultiDeckSelect) as MultiDeckSelectUI;
        }

        /// <summary>
        /// style.m_CreateArg must be a MultiDeckSelectUI.CreateArg, otherwise the cast throws.
        /// </summary>
        public static MultiDeckSelectUI Create(EUiTag tag, UiOpenOptionAndStyle style)
        {
            MultiDeckSelectUI deckSelectUi = new MultiDeckSelectUI();
            deckSelectUi.m_CreateArg = (MultiDeckSelectUI.CreateArg)style.m_CreateArg;
            if (deckSelectUi.m_CreateArg.m_BpType == EBanPickType.Submit3Ban1Pick1)
            {
                deckSelectUi.m_DeckCountLimit = 3;
            }
            else if (deckSelectUi.m_CreateArg.m_BpType == EBanPickType.Submit4Ban1Pick1)
            {
                deckSelectUi.m_DeckCountLimit = 4;
            }
            return deckSelectUi;
        }

        /// <summary>
        /// Declared with new rather than override, so only calls made through a MultiDeckSelectUI
        /// reference get the "Root" child; calls through a UiBase reference get the base object.
        /// </summary>
        public new GameObject GetObject()
        {
            var obj = base.GetObject();
            if (obj == null)
            {
                return null;
            }
            var root = obj.transform.FindChild("Root");
            if (root == null)
            {
                return obj;
            }
            return root.gameObject;
        }

        public override void Init()
        {
            var mUiGameObject = GetObject();
            m_Panel_Decks = mUiGameObject.transform.FindChild("Panel_Decks");
            m_TempCell = mUiGameObject.transform.FindChild("CellTemp");
            UiUtil.BtnAddOnClickListener(mUiGameObject.transform, "Button_Back", OnBack);
            UiUtil.BtnAddOnClickListener(mUiGameObject.transform, "Button_Save", OnSave);
            UiUtil.BtnAddOnClickListener(mUiGameObject.transform, "Button_Left", OnLeft);
            UiUtil.BtnAddOnClickListener(mUiGameObject.transform, "Button_Right", OnRight);
            mUiGameObject.transform.FindChild("Text_Tip").GetComponent<Text>().text = "请选" + m_DeckCountLimit + "套五行不同的牌组:";
            // Rounds up so a partial last page counts; for example, with a page size of 6, 13
            // decks give ceil(13 / 6) = 3 pages, and zero decks give 0 pages.
            m_DeckPanelInfo.m_PageCount = (int)Math.Ceiling(((float)Player.m_LocalPlayer.m_Decks.GetDeckCount()) / m_DeckPanelInfo.m_PageSize);
            m_DeckPanelInfo.m_SelectedIndex = 0;
            m_DeckPanelInfo.m_PageIndex = 0;

            InitPage();
            UpdatePageButton();
            UpdateSelectedDeckNames();
            if (!m_NoOpenAnim)
            {
                UiUtil.SetChildrenFadeIn(mUiGameObject, 0.4f);
            }
        }

        private void InitPage()
        {
            Util.SafeDestroyObjectChildren(m_Panel_Decks);
            // Page p shows deck indexes p*size through p*size + size - 1; indexes with no deck
            // produce no cell, so the last page can be short.
            int index = m_DeckPanelInfo.m_PageIndex * m_DeckPanelInfo.m_PageSize;
            for (int i = index; i < index + m_DeckPanelInfo.m_PageSize; i++)
            {
                var deck = Player.m_LocalPlayer.m_Decks.GetDeckByIndex(i);
                if (deck != null)
                {
                    var go = CreateNewCell(deck);
                    go.SetParent(m_Panel_Decks, false);
                }
            }
        }

        /// <summary>
        /// The page is rebuilt only when it actually changes, but the button styling is always
        /// refreshed.
        /// </summary>
        public void OnLeft()
        {
            if (m_DeckPanelInfo.m_PageIndex > 0)
            {
                m_DeckPanelInfo.m_PageIndex--;
                InitPage();
            }
            UpdatePageButton();
        }

        public void OnRight()
        {
            if (m_DeckPanelInfo.m_PageIndex + 1 < m_DeckPanelInfo.m_PageCount)
            {
                m_DeckPanelInfo.m_PageIndex++;
                InitPage();
            }
            UpdatePageButton();
        }

        public void UpdatePageButton()
        {
            UiUtil.SetImageGrayStyle(GetObject().transform.FindChild("Button_Left").gameObject, m_DeckPanelInfo.m_PageIndex <= 0, true);
            // With zero pages, 0 >= -1 holds, so the right button is greyed just as the left one
            // is.
            UiUtil.SetImageGrayStyle(GetObject().transform.FindChild("Button_Right").gameObject, m_DeckPanelInfo.m_PageIndex >= m_DeckPanelInfo.m_PageCount - 1, true);
        }

        public Transform CreateNewCell(Deck deck)
        {
            var cell = UnityEngine.Object.Instantiate(m_TempCell);
            cell.gameObject.SetActive(true);
            cell.localPosition = new Vector3(0, 0, 0);
            // The cell is named after the deck index so that OnDeckClick can find its toggle by
            // the path "index/Toggle".
            cell.name = deck.m_DeckIndex.ToString();
            var card = CardDataMgr.GetInstance().GetCardData(deck.m_HeroCardId);
            cell.FindChild("Text_DeckName").GetComponent<Text>().text = deck.GetShowDeckName();
            var textHeroName = cell.FindChild("Text_HeroName").GetComponent<Text>();
            textHeroName.gameObject.SetActive(card != null);
            textHeroName.text = card != null ? card.GetName() : "";
            UiUtil.SetHeroIcon(cell.FindChild("HeadMask/HeroHead"), (ushort)(card != null ? card.GetId() : 0));
            UiUtil.SetColorIcon(cell.FindChild("Panel_Colors"), deck.GetDeckColor());
            var toggle = cell.FindChild("Toggle").GetComponent<Toggle>();
            // Listeners are cleared and isOn is restored before the new listener is added, so
            // re-ticking a saved selection does not call OnDeckClick again.
            toggle.onValueChanged.RemoveAllListeners();
            if (m_SelectedDeckIndexs.Contains(deck.m_DeckIndex))
            {
                toggle.isOn = true;
            }
            if (deck.IsValid())
            {
                // Copied into a local so that each closure keeps its own deck index.
                ushort tmpDeckIndex = deck.m_DeckIndex;
                toggle.onValueChanged.AddListener((bool isChecked) =>
                {
                    OnDeckClick(tmpDeckIndex, isChecked);
                });
            }
            else
            {
                // Turning off the Toggle component leaves decks that fail IsValid unselectable.
                toggle.enabled = false;
            }
            return cell;
        }

        /// <summary>
        /// A tick is accepted only when fewer than m_DeckCountLimit decks are chosen, the deck
        /// exists, and no chosen deck has the same colour.
        /// </summary>
        public void OnDeckClick(ushort deckIndex, bool isChecked)
        {
            if (isChecked)
            {
                SoundPlayMgr.GetInstance().PlayEffect("ClickBox");
                if (!m_SelectedDeckIndexs.Contains(deckIndex))
                {
                    bool isCanSelect = true;
                    // Checked before the colour test, so a full selection reports the count
                    // message even for a deck whose colour is a duplicate.
                    if (m_SelectedDeckIndexs.Count >= m_DeckCountLimit)
                    {
                        isCanSelect = false;
                        MessageBox.ShowUpTipString("无法选择,已满" + m_DeckCountLimit + "套");
                    }
                    else
                    {
                        var selectedDeck = Player.GetLocalPlayer().m_Decks.GetDeckByIndex(deckIndex);
                        if (selectedDeck == null)
                        {
                            isCanSelect = false;
                        }
                        else
                        {
                            foreach (var selectedIndex in m_SelectedDeckIndexs)
                            {
                                var tmpDeck = Player.GetLocalPlayer().m_Decks.GetDeckByIndex(selectedIndex);
                                if (tmpDeck.GetDeckColor() == selectedDeck.GetDeckColor())
                                {
                                    isCanSelect = false;
                                    MessageBox.ShowUpTipString("选择失败,五行重复");
                                    break;
                                }
                            }
                        }
                    }
                    if (!isCanSelect)
                    {
                        //无法选择时，恢复自身状态
                        m_Panel_Decks.FindChild(deckIndex.ToString() + "/Toggle").GetComponent<Toggle>().isOn = false;
                        return;
                    }
                    m_SelectedDeckIndexs.Add(deckIndex);
                    UpdateSelectedDeckNames();
                }
            }
            else if (m_SelectedDeckIndexs.Contains(deckIndex))
            {
                m_SelectedDeckIndexs.Remove(deckIndex);
                UpdateSelectedDeckNames();
            }
        }

        private void UpdateSelectedDeckNames()
        {
            string names = "";
            // HashSet iteration order decides the order in which the names appear; the names are
            // joined with single spaces.
            foreach (var selectedIndex in m_SelectedDeckIndexs)
            {
                var tmpDeck = Player.GetLocalPlayer().m_Decks.GetDeckByIndex(selectedIndex);
                if (names != "")
                {
                    names += " ";
                }
                names += tmpDeck.GetShowDeckName();
            }
            GetObject().transform.FindChild("Text_SelectedDeckNames").GetComponent<Text>().text = names;
        }

        public void OnBack()
        {
            UiMgr.GetInstance().CloseUi(m_UiTag);
        }

        public void OnSave()
        {
            // Saving requires exactly the limit: fewer or more both show the tip and send nothing.
            if (m_SelectedDeckIndexs.Count != m_DeckCountLimit)
            {
                MessageBox.ShowUpTipString("请选" + m_DeckCountLimit + "套五行不同的牌组");
                return;
            }

            var deckIndexs = Decks.CreateDeckIndexs(m_SelectedDeckIndexs);
            if (m_CreateArg.m_IsCustomRoom)
            {
                var connection = NetFramework.GetInstance().GetClientConnection();
                var packet = connection.BeginWritePacket((ushort)EMatchPacket.CustomRoomSubmitDeck);
                // The custom-room packet carries the room id before the deck indexes.
                packet.Write(m_CreateArg.m_RoomId);
                packet.Write(deckIndexs);
                // The custom-room screen closes only when the packet is sent; the week-ladder path
                // leaves the screen open.
                if (connection.EndPacket())
                {
                    UiMgr.GetInstance().CloseUi(m_UiTag);
                }
            }
            else if (m_CreateArg.m_SceneType >= ESceneType.WeekQualifier && m_CreateArg.m_SceneType <= ESceneType.WeekMonthend)
            {
                var connection = NetFramework.GetInstance().GetClientConnection();
                var packet = connection.BeginWritePacket((ushort)EMatchPacket.WeekLadderMatch_Entry);
                packet.Write(deckIndexs);
                connection.EndPacket();
            }
        }
    }
}
