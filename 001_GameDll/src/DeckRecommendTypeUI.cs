/*
 * Popup that lets the player choose how to build the deck passed in at creation: from recommended
 * decks, with the automatic builder, or by editing it by hand. Each choice closes this popup
 * before opening the next UI, handing on the same deck. A toggle can turn off this prompt for
 * later sessions by setting a bit in the player's settings and sending them to the server, then
 * acting as the manual choice.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using GamePlugin;

namespace GameDll
{
	public class DeckRecommendTypeUI : UiBase 
	{
        public static DeckRecommendTypeUI GetInstance()
        {
            // Looks the popup up with GetUiByTag, not GetInitedUiByTag.
            DeckRecommendTypeUI ui = UiMgr.GetInstance().GetUiByTag(EUiTag.DeckRecommendType) as DeckRecommendTypeUI;
            return ui;
        }

        Deck m_Deck = null;
        public static DeckRecommendTypeUI Create(EUiTag tag, UiOpenOptionAndStyle style)
        {
            DeckRecommendTypeUI ui = new DeckRecommendTypeUI();
            // A safe cast, so a create argument that is not a Deck leaves m_Deck null.
            ui.m_Deck = style.m_CreateArg as Deck;
            return ui;
        }

        public GameObject GetObject()
        {
            GameObject gameObject = base.GetObject();
            if (gameObject == null) return null;
            Transform node = gameObject.transform.FindChild("Root");
            if (node == null) return gameObject;
            return node.gameObject;
        }

        public override void Init()
        {
            Transform root = GetObject().transform;
            UiUtil.BtnAddOnClickListener(root, "Btn_Close", OnClose);
            UiUtil.BtnAddOnClickListener(root, "Btn_Recommend", OnClick_Recommend);
            UiUtil.BtnAddOnClickListener(root, "Btn_AutoDeck", OnClick_AutoDeck);
            UiUtil.BtnAddOnClickListener(root, "Btn_Custom", OnClick_Custom);

            Toggle closeTipToggle = root.FindChild("Toggle_CloseTip").GetComponent<Toggle>();
            // Listeners are cleared first so a repeated Init does not stack handlers; only turning
            // the toggle on triggers OnCloseTip.
            closeTipToggle.onValueChanged.RemoveAllListeners();
            closeTipToggle.onValueChanged.AddListener((bool isChecked) =>
                {
                    if (isChecked)
                    {
                        OnCloseTip();
                    }
                });

            //新手玩家不显示下次不再提醒，强制显示
            if (Player.GetLocalPlayer().IsNewbiePlayer())
            {
                closeTipToggle.gameObject.SetActive(false);
            }
        }

        public void OnClose()
        {
            UiMgr.GetInstance().CloseUi(m_UiTag);
        }

        public void OnCloseTip()
        {
            // Only bit 0x8 is set and the other bits are kept; the whole updated value is sent in
            // a packet with id 778.
            Player.GetLocalPlayer().m_Setting2 |= 0x00000008;
            ClientConnection connection = NetFramework.GetInstance().GetClientConnection();
            Packet packetSender = connection.BeginWritePacket(778);
            packetSender.Write(Player.GetLocalPlayer().m_Setting2);
            connection.EndPacket();

            // Once the prompt is turned off, the popup goes on as if the manual choice was
            // clicked.
            OnClick_Custom();
        }

        public void OnClick_Recommend()
        {
            UiOpenOptionAndStyle styleAndOption = UiOpenOptionAndStyle.NewPopupScene();
            styleAndOption.m_CreateArg = m_Deck;
            OnClose();
            UiMgr.GetInstance().OpenUi(EUiTag.RecommendDecks, styleAndOption);
        }

        public void OnClick_AutoDeck()
        {
            OnClose();
            UiOpenOptionAndStyle styleAndOption = UiOpenOptionAndStyle.NewPopupScene();
            styleAndOption.m_CreateArg = m_Deck;
            UiMgr.GetInstance().OpenUi(EUiTag.AutoDeckSelectColor, styleAndOption);
        }

        public void OnClick_Custom()
        {
            // The deck is taken into a local before closing, and the Deck UI only switches to
            // editing it when that UI is inited and on its deck list.
            Deck deck = m_Deck;
            OnClose();
            DeckUI deckUI = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Deck) as DeckUI;
            if (deckUI != null && deckUI.m_SubUIType == DeckUI.ESubUIType.DeckList)
            {
                deckUI.FadeInSubUI_Deck(deck);
            }
        }
	}

    /// <summary>
    /// Paging state for a panel; page size starts at 5, and the selected index starts at -1,
    /// outside any valid index.
    /// </summary>
    class DeckPanelInfo
    {
        public int m_PageIndex;
        public int m_MaxIndex;
        public int m_PageCount = 1;
        public int m_PageSize = 5;
        public int m_SelectedIndex = -1;
    }
}
