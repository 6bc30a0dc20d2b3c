/*
 * Runs the duel-invite panel for both sides of a challenge: the player who sends it and the player
 * who receives it. RegisterWorld hooks packet 2060, which builds a receiver-side CreateArg from
 * the sender's friend record and opens the panel as a popup, and packet 2062, which shows a tip
 * when a challenge is refused. Create stores the CreateArg, and Init then wires the buttons and
 * calls UpdateUI, which switches titles and buttons on m_IsInviter. OK sends 2059 (challenge) or
 * 2061 (accept) with deck indexes taken from DeckSelectControl. Ignore replies through FriendsMrg.
 * Both then close through OnClick_Cancel.
 */
using System;
using GamePlugin;
using UnityEngine;
using UnityEngine.UI;

namespace GameDll
{
    public class PKInviteUI : UiBase
    {
        /// <summary>
        /// Set in Init from GetObject, so it is the "Root" child when one exists and the whole UI
        /// object otherwise; every FindChild path below is relative to it.
        /// </summary>
        public Transform m_Root;

        /// <summary>
        /// OnUpdateGroupDeck refreshes decks only while this transform is set and active;
        /// GetPkTransform hands it out.
        /// </summary>
        public Transform m_PKSelectTran;
        
        /// <summary>
        /// Found in Init before UpdateUI runs; OnClickDeckCell does nothing while it is still null,
        /// so deck clicks before Init are ignored.
        /// </summary>
        public GameObject m_BtnOK;

        /// <summary>
        /// Bound to the "deckSelect" child in UpdateUI; OnClick_OK reads the chosen deck index from
        /// it.
        /// </summary>
        public DeckSelectControl m_DeckSelectControl = new DeckSelectControl();

        /// <summary>
        /// Assigned by Create before Init; UpdateUI and every click handler dereference it, so
        /// opening the panel without a CreateArg fails at Init.
        /// </summary>
        private CreateArg m_CreateArg;

        public class CreateArg
        {
            public PlayerInfo m_PlayerDetail;
            
            /// <summary>
            /// Defaults to the sending side; the 2060 handler sets it false for a received
            /// challenge.
            /// </summary>
            public bool m_IsInviter = true;

            /// <summary>
            /// Only filled for a received challenge, and sent back unchanged in the 2061 accept
            /// packet.
            /// </summary>
            public ushort m_InviterDeckIndex;

            public CreateArg(PlayerInfo playerInfo)
            {
                m_PlayerDetail = playerInfo;
            }
        }

        public enum EApplyState
        {
            EApplay_None,
            EApplay_Active,     //主动
            EApplay_Passive,    //被邀请
        }
        
        /// <summary>
        /// Must run before packets 2060 and 2062 can arrive; the handlers are static, so they work
        /// whether or not a panel instance exists, and 2060 creates one.
        /// </summary>
        public static  void RegisterWorld()
        {
            NetFramework.GetInstance().RegisterPacket(2060, S_OnPacketReceiveApplayMatch);
            NetFramework.GetInstance().RegisterPacket(2062, S_OnPacket_MatchRsult);
        }
        
        /// <summary>
        /// The cast throws if m_CreateArg holds some other type; a null argument passes the cast
        /// and only fails later in Init.
        /// </summary>
        public static PKInviteUI Create(EUiTag tag, UiOpenOptionAndStyle style)
        {
            CreateArg arg = (CreateArg)style.m_CreateArg;
            PKInviteUI result = new PKInviteUI();
            result.m_CreateArg = arg;
            return result;
        }

        public static PKInviteUI GetInstance()
        {
            // The as-cast yields null when the panel is not initialised or the tag maps to another
            // UI type.
            PKInviteUI ui = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.PKInvite) as PKInviteUI;
            return ui;
        }

        /// <summary>
        /// Declared without override, so a call made through a UiBase reference reaches the base
        /// version, not this Root lookup; returns null when the base object is missing.
        /// </summary>
        public GameObject GetObject()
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
            m_Root = GetObject().transform;
            
            // When attached under a parent node, the local transform is reset and
            // worldPositionStays is false, so the panel sits at the parent's origin at unit scale.
            if (m_OptionAndStyle.m_ParentNode != null)
            {
                m_Root.localPosition = new Vector3(0f, 0f, 0f);
                m_Root.localScale = new Vector3(1f, 1f, 1f);
                m_Root.SetParent(m_OptionAndStyle.m_ParentNode, false);
            }
            
            // FindChild returns null for a missing child, and reading .gameObject from it throws,
            // so the prefab must contain Btn_OK; UpdateUI must come after this line because it
            // reads m_BtnOK.
            m_BtnOK = m_Root.FindChild("Btn_OK").gameObject;
            UiUtil.BtnAddOnClickListener(m_Root, "Btn_OK", OnClick_OK);
            UiUtil.BtnAddOnClickListener(m_Root, "Btn_Cancel", OnClick_Cancel);
            UiUtil.BtnAddOnClickListener(m_Root, "Btn_Ignore", OnClick_Ignore);
            // The deck picture button opens the deck panel, and that panel's own OK button closes
            // it again.
            UiUtil.BtnAddOnClickListener(m_Root.FindChild("StartPanel/DeckdBg"), "Button", OpenDeckSelect);
            UiUtil.BtnAddOnClickListener(m_Root.FindChild("deckSelect"), "Btn_OK", CloseDeckSelect);
            UpdateUI();
            
        }
        
        public void OpenDeckSelect()
        {
            m_Root.FindChild("deckSelect").gameObject.SetActive(true);
            m_DeckSelectControl.ShowDeckGroup(false);
        }

        public void CloseDeckSelect()
        {
            m_Root.FindChild("deckSelect").gameObject.SetActive(false);
        }
        
        private void UpdateUI()
        {
            // The callback is set before Init so it is already in place for any deck click the
            // control reports during or after setup.
            m_DeckSelectControl.m_OnDeckClick = OnClickDeckCell;
            m_DeckSelectControl.Init(m_Root.FindChild("deckSelect"),ESceneType.Invite);
            Text btnText = m_BtnOK.GetComponentInChildren<Text>();
            // Looked up without a null check and used in both branches, so the prefab must have
            // Btn_Ignore.
            Transform m_Btn_Ignore = m_Root.FindChild("Btn_Ignore");
            if (m_CreateArg.m_IsInviter)
            {
                UiUtil.SetText(m_Root, "Text_Title", "你邀请["
                                                 + m_CreateArg.m_PlayerDetail.m_Name + "]切磋");
                btnText.text = "邀请";

                Transform cancelButton = m_Root.FindChild("Btn_Cancel");
                if (cancelButton != null)
                {
                    cancelButton.gameObject.SetActive(true);
                    cancelButton.GetComponentInChildren<Text>().text = "取消";   
                }
                m_Btn_Ignore.gameObject.SetActive(false);
            }
            else
            {
                UiUtil.SetText(m_Root, "Text_Title", "[" 
                                                 + m_CreateArg.m_PlayerDetail.m_Name + "]邀请你切磋");
                btnText.text = "同意";
                Transform cancelButton = m_Root.FindChild("Btn_Cancel");
                if (cancelButton != null)
                {
                    cancelButton.gameObject.SetActive(false);
                }
                
                m_Btn_Ignore.FindChild("Text").GetComponent<Text>().text = "婉拒";
                m_Btn_Ignore.gameObject.SetActive(true);
            }

            // Shows the hero heads of whatever deck the control has selected when the panel opens.
            Transform panel = m_Root.FindChild("StartPanel/DeckdBg/Button/DeckHead/Panel");
            DeckSelectControl.ShowDeckHeroHead(m_DeckSelectControl.GetSelectedDeck(), panel);
        }

        static void S_OnPacketReceiveApplayMatch(Packet packet)
        {
            // The read order (64-bit player id, then 16-bit deck index) must match the packet
            // layout; a sender missing from the friend list drops the challenge with no message.
            UInt64 playerId = packet.ReadUint64();
            ushort deckIndex = packet.ReadUInt16();
            Friend playerDetail = FriendsMrg.GetInstance().GetFriendById(playerId);
            if(playerDetail == null)
                return;
            CreateArg createArg = new CreateArg(playerDetail);
            createArg.m_IsInviter = false;
            createArg.m_InviterDeckIndex = deckIndex;

            UiOpenOptionAndStyle style = UiOpenOptionAndStyle.NewPopupScene();
            style.m_CreateArg = createArg;
            UiMgr.GetInstance().OpenUi(EUiTag.PKInvite, style);
        }

        static void S_OnPacket_MatchRsult(Packet packet)
        {
            // Fields are read in packet order; only result 0 (refused) gives feedback, and any
            // other value is consumed silently.
            uint result = packet.ReadUint();
            ulong id = packet.ReadUint64();
            string name = packet.ReadString();

            if (result == 0)//拒绝
            {
                MessageBox.ShowUpTipString(name + "暂时不方便切磋", true);
            }
        }

        public void OnClick_Cancel()
        {
            // OK and Ignore both end here, so each reply also closes the panel; in attached mode
            // the root object is destroyed after CloseUi.
            UiMgr.GetInstance().CloseUi(m_UiTag);
            if (m_OptionAndStyle.m_ParentNode != null)//打开方法为附加标识，那么就需要附加后的节点处理自我销毁
            {
                Util.SafeDestroyObject(m_Root.gameObject);
            }
        }

        public void OnClickDeckCell(Deck deck)
        {
            if (m_BtnOK == null)
                return;
            // A null or invalid deck darkens the OK button and a valid one brightens it; hero
            // heads are redrawn only for a non-null deck, so a null click keeps the previous
            // heads.
            if (deck == null || !deck.IsValid())
            {
                m_BtnOK.GetComponent<Image>().color = new Color(0, 0, 0, 1);
            }
            else
            {
                m_BtnOK.GetComponent<Image>().color = new Color(255, 255, 255, 1);
            }

            if (deck != null)
            {
                Transform panel = m_Root.FindChild("StartPanel/DeckdBg/Button/DeckHead/Panel");
                DeckSelectControl.ShowDeckHeroHead(deck, panel);
            }

        }

        /// <summary>
        /// Both parameters are ignored; it only refreshes custom deck names.
        /// </summary>
        public void OnUpdateDeck(int deckIndex, Deck deck)
        {
            m_DeckSelectControl.UpdateCustomDeckName(); 
        }

        public void OnUpdateGroupDeck()
        {
            if (m_PKSelectTran && m_PKSelectTran.gameObject && m_PKSelectTran.gameObject.activeSelf == true)
            {
               m_DeckSelectControl.InitDecks();
                m_DeckSelectControl.UpdatePageButton();
            }
        }

        public void SetGameObjectText(GameObject go, string str)
        {
            // Activates the object, removes gray styling, and sets text on the first child Text,
            // if one exists.
            go.SetActive(true);
            UiUtil.SetImageGrayStyle(go, false, false);
            Text text = go.GetComponentInChildren<Text>();
            if(text)
                text.text = str;
        }

        public Transform GetPkTransform()
        {
            return m_PKSelectTran;
        }
        
        
        private void OnClick_OK()
        {
            int deckIndex = m_DeckSelectControl.GetSelectedDeckIndex();
            Deck deck = m_DeckSelectControl.GetDeck(deckIndex);
            // A missing deck returns with no message and the panel stays open; an invalid deck
            // shows a tip and also keeps the panel open.
            if (deck == null)
            {
                return;
            }
            if (!deck.IsValid())
            {
                MessageBox.ShowUpTipString(Util.GetString("Friend_Detail_NoDeck"));
                return;
            }
            if (m_CreateArg.m_IsInviter)
            {
                ClientConnection cc = NetFramework.GetInstance().GetClientConnection();
                // Challenge packet 2059 carries the target's id and the chosen deck index narrowed
                // to ushort; the confirmation tip appears only when EndPacket reports success, but
                // the panel closes either way.
                var sender = cc.BeginWritePacket(2059);
                sender.Write(m_CreateArg.m_PlayerDetail.m_Id);
                sender.Write((ushort)deckIndex);
                if (cc.EndPacket())
                {
                    MessageBox.ShowUpTipString("已向对方发起挑战");    
                }
            }
            else
            {
                ClientConnection cc = NetFramework.GetInstance().GetClientConnection();
                // Accept packet 2061 writes, in order, the reply flag, the inviter id, the
                // inviter's deck index echoed from the 2060 packet, and this player's own deck.
                var sender = cc.BeginWritePacket(2061);
                sender.Write((ushort)1);  //1同意
                sender.Write(m_CreateArg.m_PlayerDetail.m_Id);  //邀请方ID
                sender.Write(m_CreateArg.m_InviterDeckIndex);   //邀请方卡组
                sender.Write((ushort)deckIndex);   //自己卡组
                cc.EndPacket();
            }
            OnClick_Cancel();
        }

        private void OnClick_Ignore()
        {
            // Sends a reply through FriendsMrg with first argument 0 and both deck values 0, tells
            // the player, then closes like Cancel.
            FriendsMrg.GetInstance().SendReplyMatch(0,  m_CreateArg.m_PlayerDetail.m_Id, 0, 0);
            MessageBox.ShowUpTipString("你婉拒了" + m_CreateArg.m_PlayerDetail.m_Name + "的切磋邀请");
            OnClick_Cancel();
        }

       
    }

}
