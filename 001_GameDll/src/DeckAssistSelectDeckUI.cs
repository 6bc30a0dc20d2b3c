/*
 * Lets the local player pick one of their decks, add a message and send both to the server
 * together with a target player's id. Create copies the target's id and name out of CreateArg.
 * Init wires the buttons, puts the target's name into the tip text, and sets up a
 * DeckSelectControl in ladder-match mode. That control's panel is shown by OpenDeckSelect and
 * hidden by CloseDeckSelect. The selected deck's hero head is redrawn on init, on each deck click
 * and again on OK.
 */
using UnityEngine;
using UnityEngine.UI;
using GamePlugin;


namespace GameDll
{
    public class DeckAssistSelectDeckUI : UiBase
    {
        public class CreateArg
        {
            public ulong m_TargetPlayerId;
            public string m_TargetPlayerName = "";

            public CreateArg(ulong playerId, string playerName)
            {
                m_TargetPlayerId = playerId;
                m_TargetPlayerName = playerName;
            }
        }

        public ulong m_TargetPlayerId;
        public string m_TargetPlayerName = "";
        public DeckSelectControl m_DeckSelectControl = new DeckSelectControl();

        /// <summary>
        /// Returns null when this UI is not open or the tag maps to a different type.
        /// </summary>
        public static DeckAssistSelectDeckUI GetInstance()
        {
            DeckAssistSelectDeckUI ui = UiMgr.GetInstance().GetUiByTag(EUiTag.DeckAssistSelectDeck) as DeckAssistSelectDeckUI;
            return ui;
        }

        public static DeckAssistSelectDeckUI Create(EUiTag tag, UiOpenOptionAndStyle style)
        {
            DeckAssistSelectDeckUI ui = new DeckAssistSelectDeckUI();
            // Direct cast: a create argument of another type throws InvalidCastException here, and
            // a null one throws on the next line.
            CreateArg arg = (CreateArg)style.m_CreateArg;
            ui.m_TargetPlayerId = arg.m_TargetPlayerId;
            ui.m_TargetPlayerName = arg.m_TargetPlayerName;
            return ui;
        }

        public GameObject GetObject()
        {
            GameObject obj = base.GetObject();
            if (obj == null)
            {
                return null;
            }

            Transform root = obj.transform.FindChild("Root");
            if (root == null)
            {
                return obj;
            }
            return root.gameObject;
        }

        public override void Init()
        {
            GameObject obj = GetObject();
            UiUtil.BtnAddOnClickListener(obj.transform, "Button_OK", this.OnClick_OK);
            UiUtil.BtnAddOnClickListener(obj.transform, "Button_Cancel", this.OnClick_Cancel);

            Text tip = obj.transform.FindChild("Text_Tip").GetComponent<Text>();
            tip.text = Util.GetString("DeckAssistUITip", m_TargetPlayerName);

            // The callback is set before the control's Init. The control's own deck-group button
            // is hidden, so the panel opens only through StartPanel's button.
            m_DeckSelectControl.m_OnDeckClick = this.OnDeckClick;
            m_DeckSelectControl.Init(obj.transform.FindChild("deckSelect"), ESceneType.LadderMatch);
            m_DeckSelectControl.m_Button_Decks.gameObject.SetActive(false);

            UiUtil.BtnAddOnClickListener(obj.transform.FindChild("StartPanel/DeckdBg"), "Button", OpenDeckSelect);
            UiUtil.BtnAddOnClickListener(obj.transform.FindChild("deckSelect"), "Btn_OK", CloseDeckSelect);
            // Children fade in over 0.4 s unless the opener set m_NoOpenAnim.
            if (m_NoOpenAnim == false)
            {
                UiUtil.SetChildrenFadeIn(obj, 0.4f);
            }

            Transform deckHead = obj.transform.FindChild("StartPanel/DeckdBg/Button/DeckHead/Panel");
            DeckSelectControl.ShowDeckHeroHead(m_DeckSelectControl.GetSelectedDeck(), deckHead);
        }

        public void OpenDeckSelect()
        {
            GetObject().transform.FindChild("deckSelect").gameObject.SetActive(true);
            m_DeckSelectControl.ShowDeckGroup(false);
        }

        public void CloseDeckSelect()
        {
            GetObject().transform.FindChild("deckSelect").gameObject.SetActive(false);
        }

        public void OnDeckClick(Deck deck)
        {
            // A null deck leaves the shown head unchanged and is only logged.
            if (deck != null)
            {
                Transform deckHead = GetObject().transform.FindChild("StartPanel/DeckdBg/Button/DeckHead/Panel");
                DeckSelectControl.ShowDeckHeroHead(deck, deckHead);
            }

            Debug.Log("OnDeckClick deckIndex=" + (deck != null ? deck.m_DeckIndex.ToString() : "null"));
        }

        public void OnClick_Cancel()
        {
            UiMgr.GetInstance().CloseUi(EUiTag.DeckAssistSelectDeck);
        }

        public void OnClick_OK()
        {
            int deckIndex = m_DeckSelectControl.GetSelectedDeckIndex();
            // A negative index means nothing is selected. A tip is shown, the window stays open
            // and no packet is sent.
            if (deckIndex < 0)
            {
                MessageBox.ShowUpTipString("你还未选择牌组");
                return;
            }

            Transform deckHead = GetObject().transform.FindChild("StartPanel/DeckdBg/Button/DeckHead/Panel");
            DeckSelectControl.ShowDeckHeroHead(m_DeckSelectControl.GetSelectedDeck(), deckHead);

            string strMsgToSend = GetObject().transform.FindChild("InputField_Msg").GetComponent<InputField>().text;

            ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
            Packet sendPacket = conn.BeginWritePacket(0x0a14);
            // Field order in the packet is the target id (ulong), then the deck index as 16 bits,
            // then the message text.
            sendPacket.Write(m_TargetPlayerId);
            sendPacket.Write((ushort)deckIndex);
            sendPacket.Write(strMsgToSend);
            // The window closes only when EndPacket returns true; otherwise it stays open so the
            // player can press OK again.
            if (conn.EndPacket() == true)
            {
                UiMgr.GetInstance().CloseUi(EUiTag.DeckAssistSelectDeck);
            }
        }
    }
}
