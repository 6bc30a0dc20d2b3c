/*
 * Shows a deck advice popup whose two texts come from the AdviseData passed in as the create
 * argument. It has a close button, a help button that opens the Help UI on its deck page, and a
 * toggle for not showing this advice again. On close with the toggle checked, the advice's setting
 * bit is ORed into the local player's settings and the whole value is sent to the server. Either
 * way the popup queue then moves on to its next popup.
 */
using UnityEngine;
using GamePlugin;
using UnityEngine.UI;

namespace GameDll
{
    public class DeckAdviseUI : UiBase
    {

        /// <summary>
        /// Init reads this object's fields, so the window must be opened with an AdviseData as its
        /// create argument; for any other type the `as` cast in Create leaves it null.
        /// </summary>
        public AdviseData m_AdviseData;

        public class AdviseData
        {
            public string m_Advise;
            public string m_Reason;
            /// <summary>
            /// Bit mask that OnCloseTip ORs into m_Setting2; for example 0x4 sets only that bit and
            /// leaves the bits already set alone.
            /// </summary>
            public uint m_SettingValue;
        }


        public DeckAdviseUI() { }

        public static DeckAdviseUI Create(EUiTag tag, UiOpenOptionAndStyle style)
        {
            DeckAdviseUI deckAdvise = new DeckAdviseUI();
            deckAdvise.m_AdviseData = style.m_CreateArg as AdviseData;
            return deckAdvise;
        }

        /// <summary>
        /// Lookups such as "Btn_Close" are made relative to the "Root" child when it exists,
        /// otherwise relative to the whole object; returns null before the object exists. Declared
        /// without override, so code holding a UiBase reference gets the base version.
        /// </summary>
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
            Transform trans = GetObject().transform;
            UiUtil.BtnAddOnClickListener(trans, "Btn_Close", OnClose);
            UiUtil.BtnAddOnClickListener(trans, "Button_MoreHelp", OnHelp);
            UiUtil.SetText(trans, "Text_Advise", m_AdviseData.m_Advise);
            UiUtil.SetText(trans, "Text_Reason", m_AdviseData.m_Reason);
        }

        public void OnClose()
        {
            // The toggle is read only at close time. ShowNextPopUI is called whether or not it is
            // checked.
            if (GetObject().transform.FindChild("Toggle_CloseTip").GetComponent<Toggle>().isOn)
            {
                this.OnCloseTip();
            }
            PopUIMgr.GetInstance().ShowNextPopUI();
        }

        public void OnHelp()
        {
            UiMgr.GetInstance().OpenUi(EUiTag.Help, UiOpenOptionAndStyle.OPEN_FULL_SCENE_WITH_ARG(EHelpOpenTag.EOpenDeck, ELayerTag.UnTaged));
        }

        public void OnCloseTip()
        {
            // The OR keeps bits from earlier opt-outs, and the packet carries the full mask rather
            // than only the new bit.
            Player.GetLocalPlayer().m_Setting2 |= m_AdviseData.m_SettingValue;
            ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
            Packet packet = conn.BeginWritePacket(0x030A);
            packet.Write(Player.GetLocalPlayer().m_Setting2);
            conn.EndPacket();
        }
    }
}
