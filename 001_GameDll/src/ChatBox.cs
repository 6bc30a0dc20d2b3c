/*
 * Keeps the game's chat panel as a lazily created singleton, from incoming packets to rendered
 * rows and speech bubbles. Packet handlers build Message objects, and AddMessage files every one
 * into m_MessageAll and then either m_MsgsSys or the per-conversation lists in m_MsgsPersonMap.
 * Only the messages of the selected channel are rendered, as ChatLable rows cached in m_MsgLabPool
 * by message uid and laid out by WeChatLayout. Opening and closing only flip m_ActiveBox;
 * UpdateStatus then plays the slide animation, toggles the speaker and refreshes the channel.
 * Outgoing text, voice and deck shares are written as packets chosen by channel. Most members rely
 * on Init having resolved the UI transforms and created the voice and player maps.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using GamePlugin;
using RalriVel.USpeak.Core;
using LitJson;
using DG.Tweening;

namespace GameDll {

    public class ChatBox : UiBase {
        /// <summary>
        /// One chat entry built from a packet, from JSON or by AddSystemMsg. msgType holds a
        /// MessageType value; for Deck messages voiceKey carries the deck author's id rather than a
        /// voice key, and CreateMsgLab parses it back with ulong.Parse.
        /// </summary>
        public class Message
        {
            public int m_Uid;
            public int channelId;
            public string senderId = "0";
            public string senderName = "";
            public int senderIcon;
            public int senderSex = 1;
            public int sendTime;

            public int msgType;                  // Text: 0 Sound: 1 Deck: 2
            public string msg = "";
            public string voiceKey = "";
            public string voiceTime = "0";
            public string receiveName = "";
            public string receiveId = "0";

            /// <summary>
            /// Increments the shared static counter before reading it, so the first Message gets
            /// uid 1 and each later one the next value; CreateMsgLab keys its row cache by this
            /// uid.
            /// </summary>
            public Message()
            {
                s_Uid++;
                m_Uid = s_Uid;
            }

            /// <summary>
            /// Looks the voiceKey up in the singleton's m_VoiceMap; a null or empty key, or a key
            /// with no stored entry, yields null instead of throwing.
            /// </summary>
            public VoiceMsg GetVoiceMsg()
            {
                if (voiceKey == null) { return null; }
                if (voiceKey.Length < 1) { return null; }
                if (ChatBox.GetInstance().m_VoiceMap.ContainsKey(voiceKey))
                {
                    return (VoiceMsg)(ChatBox.GetInstance().m_VoiceMap[voiceKey]);
                }
                return null;
            }

            /// <summary>
            /// Every listed key must exist in the JSON object and the numeric ones must parse as
            /// int, or this throws; voiceTime is read only when voiceKey is present. Going through
            /// new Message() gives a reloaded message a fresh uid rather than reusing any stored
            /// one.
            /// </summary>
            public static explicit operator Message(JsonData v)
            {
                Message msg = new Message();
                msg.channelId = int.Parse( v["channelId"].ToString());
                msg.senderId = v["senderId"].ToString();
                msg.senderName = v["senderName"].ToString();
                msg.senderIcon = int.Parse( v["senderIcon"].ToString());
                msg.senderSex = int.Parse( v["senderSex"].ToString());
                msg.sendTime = int.Parse( v["sendTime"].ToString());
                msg.msgType = int.Parse( v["msgType"].ToString());
                msg.msg = v["msg"].ToString();
                msg.receiveName = v["receiveName"].ToString();
                msg.receiveId = v["receiveId"].ToString();
                if (v.Keys.Contains("voiceKey"))
                {
                    msg.voiceKey = v["voiceKey"].ToString();
                    msg.voiceTime = v["voiceTime"].ToString();
                }
                return msg;
            }
        }

        /// <summary>
        /// The numeric order must match msgType on the wire: 0 text, 1 sound, 2 deck, 3 local
        /// sound. Local-sound messages are written with type 3 by OnSendLocalVoiceMsg and, when
        /// received, are voiced and bubbled but never stored.
        /// </summary>
        public enum MessageType
        {
            Text,
            Sound,
            Deck,
            LocalSound,
        }
        /// <summary>
        /// Set by GetInstance on first use; all static helpers and nested types reach the panel
        /// through it.
        /// </summary>
        public static ChatBox m_instance;
        /// <summary>
        /// Caps how many rows UpdateMsgLable and UpdatePersonMsgLable render; older messages beyond
        /// it are dropped from the rendered list.
        /// </summary>
        public static int MAX_MSG_LABELS = 100;
        /// <summary>
        /// While false, EnableSpeaker and PlayVoice return without touching the speech components,
        /// so recording and playback stay off.
        /// </summary>
        public static bool ENABLE_VOICE_CHAT = false;//开启即时语音
        public static string TAG = "ChatUi";

        /// <summary>
        /// Shared counter behind Message.m_Uid; it only ever increments.
        /// </summary>
        public static int s_Uid = 0;

        //是否是战斗界面
        public bool m_isInBattle = false;

        private Transform m_BigViewRoot;
        private Transform m_PlayerInfoViewRoot;
        private Transform m_PresonViewRoot;
        // face panel root
        public Transform m_FacePanelRoot;
        Transform m_TalkBoxBase;
        Transform m_VoiceBoxBase;

        // 输入控制
        public ChatInputOpter m_ChatInput = null;

        //玩家名 -> playerInfo
        private System.Collections.Hashtable m_PlayerInfoMap;
        /// <summary>
        /// Empty when no private conversation is open; OpenPersonView sets it, ClosePersonView
        /// clears it, and AddMessage compares it with sender and receiver names to decide whether
        /// to redraw the person view.
        /// </summary>
        public string m_curChatPerson;  // 私信 ：对方的名字
        /// <summary>
        /// Target id written into Person-channel packets by the send methods; reset to 0 together
        /// with the name.
        /// </summary>
        public ulong  m_curChatPersonID = 0;  // 新增 私信 ：对方的ID
        //字体
        Font m_MsgFont;
        private string m_FontName = "Arial";
        private int m_FontSize = 36;

        public Transform m_PreviewCardTrans;

        //系统消息
        private uint m_MaxCount = 30;
        /// <summary>
        /// Every message passed to AddMessage lands in m_MessageAll; non-person ones also go to
        /// m_MsgsSys, and person ones go to m_MsgsPersonMap keyed by the other party's id string
        /// from GetChatIdByMsgData.
        /// </summary>
        public List<Message> m_MsgsSys = new List<Message>();
        public Hashtable m_MsgsPersonMap = new Hashtable();
        public List<Message> m_MessageAll = new List<Message>();

        /// <summary>
        /// Parallel to m_ChanelsGroup: toggle "ChannelGroup/" + m_ChanelStrs[i] selects
        /// m_ChanelsGroup[i], so Init and UpdateChannelTitles need both arrays in the same order
        /// and length.
        /// </summary>
        String[] m_ChanelStrs = { "All", "world", "BtChat", "Sys", "BtRecord" };
        EChatChannel[] m_ChanelsGroup = { 
            EChatChannel.EChatChannel_All,
            EChatChannel.EChatChannel_World, 
            EChatChannel.EChatChannel_Battle, 
            EChatChannel.EChatChannel_System, 
            EChatChannel.EChatChannel_BattleRecord };
        /// <summary>
        /// Selected tab; Person is never stored here by the toggles, and BattleRecord switches
        /// rendering to the operator record rows.
        /// </summary>
        public EChatChannel m_ShowChannel = EChatChannel.EChatChannel_All;

        private WeChatLayout m_Layout;
        public WeChatLayout m_PersionLayout;

        /// <summary>
        /// Panel that slides in and out, while m_ChatBtn is the collapsed button shown when the
        /// panel is closed.
        /// </summary>
        private Transform m_ChatBox = null;
        private Transform m_ChatBtn = null;
        // 不采用真实打开方式，是为了滑动效果的播放方便
        public bool m_ActiveBox = false;
        /// <summary>
        /// Read by EnterHomeView to decide whether the panel reopens; UpdateStatus resets it to 0
        /// when closing over the hall.
        /// </summary>
        int m_OpenState = 0;

        // voice recond 
        public bool m_isRecond = false;
        /// <summary>
        /// Voice key to VoiceMsg; received voice uses the MD5 of its bytes as key, and
        /// ChatLable.Clear removes the keys of the rows it destroys.
        /// </summary>
        public Hashtable m_VoiceMap;

        public bool m_isPersonRecond = false;
        // display obj
        public List<ChatLable> m_OperatorRecordLableList = new List<ChatLable>();

        /// <summary>
        /// Message uid to ChatLable; a cached row is reused only while its message box object still
        /// exists.
        /// </summary>
        Hashtable m_MsgLabPool = new Hashtable();

        private Transform m_GameLogo = null;

        private Animation m_PrePlayAnim = null;
        /// <summary>
        /// Switches to the Battle tab when a game scene exists, advances an active SeeChat guide to
        /// step 1, then opens the panel and tells the Lua side through a JSON call with fun
        /// "ChatBox_OnOpenBox".
        /// </summary>
        public void OnOpenChatBox()
        {
            m_isInBattle = GameScene.Get() != null;
            if (m_isInBattle){
                m_ShowChannel = EChatChannel.EChatChannel_Battle;
            }
            if ((GuideMgr.GetInstance().m_CurGuide != null) && (GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.SeeChat) && (GuideMgr.GetInstance().m_CurGuide.m_Data != null)){
                GuideMgr.GetInstance().ClearGuideObjects();
                GuideMgr.GetInstance().m_CurGuide.m_Data.m_Index = 1;
            }
            m_ActiveBox = true;
            UpdateStatus();
            JsonData arg = new JsonData();
            arg["fun"] = "ChatBox_OnOpenBox";
            arg["arg"] = "" + 0;
            MainMonoBehaviour.s_MainCamera.SendMessage("OnCallLuaFunWithArg", JsonMapper.ToJson(arg));
            OnActiveGameLogo(false);
           
        }
        /// <summary>
        /// Flags UiMgr before closing; OnPacket_ChatDeckInfo clears the same flag when a deck popup
        /// opens.
        /// </summary>
        public void OnClickClose()
        {
            UiMgr.s_SpecialProcessChat = true;
            OnCloseBox();
        }
        /// <summary>
        /// Return key behaviour: with the panel open, non-empty input is sent and empty input
        /// closes the panel; with no input controller nothing happens; with the panel closed it
        /// opens.
        /// </summary>
        public void OnEventPressReturn()
        {
            if (IsOpend()){
                if (GetInstance().m_ChatInput != null){
                    if (GetInstance().m_ChatInput.m_InputField.text.Length > 0){
                        GetInstance().m_ChatInput.OnPressedReturn();
                    }
                    else{
                        OnCloseBox();
                    }
                }
            }
            else{
                OnOpenChatBox();
            }
        }

        /// <summary>
        /// The GameObject parameter lets this serve as the onUp handler of the background mask.
        /// Moves the guide to step 2, collapses the panel, releases the input field, parks cached
        /// rows in the recycle object and notifies Lua with "ChatBox_OnCloseBox".
        /// </summary>
        public void OnCloseBox(GameObject obj = null)
        {
            if (GuideMgr.GetInstance() != null){
                if ((GuideMgr.GetInstance().m_CurGuide != null) && (GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.SeeChat) && (GuideMgr.GetInstance().m_CurGuide.m_Data != null)){
                    GuideMgr.GetInstance().ClearGuideObjects();
                    GuideMgr.GetInstance().m_CurGuide.m_Data.m_Index = 2;
                }
            }
            m_ActiveBox = false;
            UpdateStatus();
            if(m_ChatInput != null)
            {
                m_ChatInput.DeActiveInputField();
            }
            ClearMsgLabPool();
            JsonData arg = new JsonData();
            arg["fun"] = "ChatBox_OnCloseBox";
            arg["arg"] = "" + 0;
            MainMonoBehaviour.s_MainCamera.SendMessage("OnCallLuaFunWithArg", JsonMapper.ToJson(arg));
        }

        /// <summary>
        /// The three speech components are added together the first time, keyed only on whether a
        /// USpeaker exists. Recording flags are cleared on every call so a half-finished recording
        /// does not block PlayVoice.
        /// </summary>
        public void EnableSpeaker(bool enable)
        {
            if (ENABLE_VOICE_CHAT)
            {
                GameObject talk = GetObject();

                USpeaker speaker = talk.GetComponent<USpeaker>();
                LocalUSpeak playback = talk.GetComponent<LocalUSpeak>();
                DefaultTalkController controller = talk.GetComponent<DefaultTalkController>();

                if (speaker == null)
                {
                    playback = talk.AddComponent<LocalUSpeak>();
                    speaker = talk.AddComponent<USpeaker>();
                    controller = talk.AddComponent<DefaultTalkController>();
                }

                // parameters set here or on the Inspector View in Unity 3D
                speaker.DebugPlayback = true;
                speaker.SendingMode = SendBehavior.RecordThenSend;

                m_isRecond = false;
                m_isPersonRecond = false;
                speaker.enabled = enable;
                playback.enabled = enable;
                controller.enabled = enable;
            }

        }

        public void OnActiveGameLogo(bool active)
        {
            if(m_GameLogo != null)
            {
                m_GameLogo.gameObject.SetActive(active);
            }
        }

        /// <summary>
        /// One-time setup after the prefab object exists. Child names such as "Chat", "chatBtn",
        /// "PersonView" and "FacePanel" must exist in the prefab, since the lookups are used
        /// without null checks.
        /// </summary>
        public override void Init()
        {
            GameObject ui = GetObject();
            UiMgr.GetInstance().AddToMainCanvas(ui);

            FriendsScene.GetInstance().Init(ui.transform);   

            m_GameLogo = ui.transform.FindChild("gamelogo");
            m_ChatBox = ui.transform.FindChild("Chat");

            m_ChatBtn = ui.transform.FindChild("chatBtn");

            m_BigViewRoot = m_ChatBox.FindChild("BigView");
            m_PlayerInfoViewRoot = m_ChatBox.FindChild("PlayerInfoView");
            m_PresonViewRoot = ui.transform.FindChild("PersonView");

            m_FacePanelRoot = ui.transform.FindChild("FacePanel");
            m_FacePanelRoot.gameObject.SetActive(false);

            m_VoiceBoxBase = ui.transform.FindChild("VoiceBase");

            m_ChatBox.gameObject.SetActive(true);

            OnActiveGameLogo(false);

            UiUtil.BtnAddOnClickListener(m_ChatBtn.gameObject, OnOpenChatBox);

            // On Windows builds the chat and friends buttons and their "point" badges shrink to
            // 70% of their size, so a 100x100 button becomes 70x70.
            if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
            {
                RectTransform r = m_ChatBtn.GetComponent<RectTransform>();
                if (r != null)
                {
                    r.sizeDelta = r.sizeDelta * 0.7f;

                    RectTransform rr = r.Find("point").GetComponent<RectTransform>();
                    rr.sizeDelta = rr.sizeDelta * 0.7f;
                }

                RectTransform r2 = ui.transform.FindChild("friendsBtn").GetComponent<RectTransform>();
                if (r2 != null)
                {
                    r2.sizeDelta = r2.sizeDelta * 0.7f;

                    RectTransform rr2 = r2.Find("point").GetComponent<RectTransform>();
                    rr2.sizeDelta = rr2.sizeDelta * 0.7f;
                }
            }

            //当面视图
            for (int i = 0; i < m_ChanelStrs.Length; i++)
            {
                GameObject go = m_BigViewRoot.FindChild("ChannelGroup/"+m_ChanelStrs[i]).gameObject;
                Toggle toggle = go.GetComponent<Toggle>();
                toggle.onValueChanged.RemoveAllListeners();
                // Copies the loop variable so each toggle's lambda captures its own index instead
                // of the final value of i.
                int index = i;
                // A toggle turning on plays the click sound and switches channel; turning off only
                // restyles the label text.
                toggle.onValueChanged.AddListener((bool isChecked) => {
                    if (isChecked)
                    {
                        SoundPlayMgr.GetInstance().PlayEffect("ClickBox", ESoundPlayChannel.None);
                        OnClickChannel( m_ChanelsGroup[index] );
                    }

                    UiUtil.ToggleTextUpdate(toggle, null, true);
                } );
                UiUtil.ToggleTextUpdate(toggle, null, false);
            }

            // Releasing a press on the dimmed background closes the panel just like the close
            // button.
            EventTriggerListener.Get(m_BigViewRoot.FindChild("bgmask").gameObject).onUp = OnCloseBox;
            UiUtil.BtnAddOnClickListener(m_BigViewRoot, "Close", OnClickClose);

            UiUtil.BtnAddOnClickListener(m_PlayerInfoViewRoot, "CloseBtn", OnClosePlayerInfo);
            UiUtil.BtnAddOnClickListener(m_PlayerInfoViewRoot, "AddFriendBtn", OnAddFriendBtn);
            UiUtil.BtnAddOnClickListener(m_PlayerInfoViewRoot, "OpenPersonBtn", OnOpenPerson);

            UiUtil.BtnAddOnClickListener(m_PresonViewRoot, "AddFriendBtn", OnAddFriendBtn);
            UiUtil.BtnAddOnClickListener(m_PresonViewRoot, "CloseBtn", ClosePersonView);
            UiUtil.BtnAddOnClickListener(m_PresonViewRoot, "Image", ClosePersonView);

            m_BigViewRoot.gameObject.SetActive(true);
            m_OpenState = 0;

            m_PlayerInfoViewRoot.gameObject.SetActive(false);
            m_PresonViewRoot.gameObject.SetActive(false);

            // Both maps are created here, so voice and person-view code must not run before Init.
            this.m_PlayerInfoMap = new Hashtable();
            this.m_VoiceMap = new Hashtable();

            m_ActiveBox = false;
            m_isRecond = false;

            // Layouts are added as components at runtime; m_Layout renders channel messages and
            // m_PersionLayout the private conversation.
            m_Layout = m_BigViewRoot.FindChild("AllContents/Viewport/Content").gameObject.AddComponent<WeChatLayout>();
            m_PreviewCardTrans = m_BigViewRoot.FindChild("ChatCanvasPreViewCard");
            m_MsgFont = CompLabel.CreateFont(m_FontName, m_FontSize);

            m_PersionLayout = m_PresonViewRoot.FindChild("AllContents/Viewport/Content").gameObject.AddComponent<WeChatLayout>();
            m_TalkBoxBase = ui.transform.FindChild("TalkBox");
            // m_ShowChannel already equals the argument here, so this call only hides the
            // world-message badge and returns early without rendering.
            OnClickChannel(m_ShowChannel, false);

            if (m_isInBattle == true)
            {
                EnterBattleView();
            }
            else
            {
                ExitBattleView();
            }

            // Collapses the panel state, then hides the whole social UI until ActiveChatUi(true)
            // is called.
            UpdateStatus();
            ActiveChatUi(false);

            // test
            Transform testPanel = m_ChatBox.FindChild("RealTimeTest");
            // Optional panel; when present its three buttons are bound to TpSdk test handlers.
            if (testPanel != null)
            {
                TpSdk.testPanel = testPanel;
                UiUtil.BtnAddOnClickListener(testPanel, "Room", TpSdk.TestOnClickRoom);
                UiUtil.BtnAddOnClickListener(testPanel, "Mic", TpSdk.TestOnClickMic);
                UiUtil.BtnAddOnClickListener(testPanel, "Speaker", TpSdk.TestOnClickSpeaker);
            }
        }

        /// <summary>
        /// Returns false before Init, when the person view root is still unset.
        /// </summary>
        public bool IsPresonViewRootActive()
        {
            if (m_PresonViewRoot)
            {
                return m_PresonViewRoot.gameObject.activeInHierarchy;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The card object is reparented under the preview node, so ClosePreviewCard, which
        /// destroys that node's children, destroys it too.
        /// </summary>
        public void ShowPreviewCard(Card cd)
        {
            cd.GetGameObject().SetActive(true);
            m_PreviewCardTrans.gameObject.SetActive(true);
            cd.GetTransform().SetParent(m_PreviewCardTrans, false);
        }

        public void ClosePreviewCard()
        {
            Util.SafeDestroyObjectChildren(m_PreviewCardTrans);
            m_PreviewCardTrans.gameObject.SetActive(false);
        }

        /// <summary>
        /// Binds the chat-message and deck-info handlers to their packet ids; it has to run before
        /// those packets arrive or they have no handler here.
        /// </summary>
        public void Register()
        {
            NetFramework net = NetFramework.GetInstance();
            net.RegisterPacket(2308, OnPacket_ReceiveMsg);
            net.RegisterPacket(2368, OnPacket_ChatDeckInfo);
        }

        /// <summary>
        /// Shows the UI and resets the tab to All; OnOpenChatBox later switches to Battle when a
        /// game scene exists.
        /// </summary>
        public void EnterBattleView()
        {
            ActiveChatUi(true);
            m_isInBattle = true;
            m_ShowChannel = EChatChannel.EChatChannel_All;
            UpdateStatus();
        }

        public void ExitBattleView()
        {
            m_isInBattle = false;
            m_ShowChannel = EChatChannel.EChatChannel_All;
            UpdateStatus();
        }

        /// <summary>
        /// Creates the instance on first call only; the constructor just records the prefab path
        /// and name, so Init still has to be called separately.
        /// </summary>
        public static ChatBox GetInstance()
        {
            if (m_instance == null)
            {
                m_instance = Create();
            }
            return m_instance;
        }
        public List<Message> GetMessageAll()
        {
            return this.m_MessageAll;
        }
        public static ChatBox Create()
        {
            return new ChatBox("ui/socialpanel","socialpanel");
        }

        public ChatBox(string path, string name) : base(path, name)
        {
        }
        /// <summary>
        /// Checks the whole social UI root, not the sliding chat panel; UpdateChannelTitles uses it
        /// to skip work while hidden.
        /// </summary>
        public bool IsChatBoxActived()
        {
            return GetObject().activeInHierarchy;
        }
        //主UI入口
        public static void ActiveChatUi(bool active)
        {
            // Newbies barred from social features get the UI hidden even when asked to show it.
            if( active )
            {
                if( UiUtil.IsForbidenSocialForNewbie())
                {
                    active = false;
                }
            }

            ChatBox ui = ChatBox.GetInstance();
            ui.SetActive(active);
            // Showing the UI always starts with the panel collapsed and the chat button governed
            // by UpdateStatus.
            if (active)
            {
                ui.m_ActiveBox = false;
                ui.UpdateStatus();
            }
        }

        /// <summary>
        /// Used to wipe chat state: destroys every cached row, empties all message lists, clears
        /// operator records, hides the UI and closes any open deck info window. Person
        /// conversations keep their keys but their lists are emptied in place.
        /// </summary>
        public void ClearData()
        {
            foreach (int key in m_MsgLabPool.Keys)
            {
                ChatLable chatLable = (ChatLable)m_MsgLabPool[key];
                if (chatLable != null && chatLable.m_MsgBox != null)
                {
                    Util.SafeDestroyObject(chatLable.m_MsgBox.gameObject);
                }
            }
            m_Layout.Clear(true);
            m_MsgLabPool.Clear();
            m_MessageAll.Clear();
            m_MsgsSys.Clear();
            foreach (string key in m_MsgsPersonMap.Keys)
            {
                List<Message> msgs = (List<Message>)m_MsgsPersonMap[key];
                if (msgs != null)
                {
                    msgs.Clear();
                }
            }
            ClearOperatorRecord();
            ActiveChatUi(false);
            DeckInforUI deckInfor = UiMgr.GetInstance().GetUiByTag(EUiTag.DeckInfor) as DeckInforUI;
            if (deckInfor != null)
            {
                deckInfor.CloseUi();
            }
        }

        /// <summary>
        /// Does nothing before Init has found the chat panel.
        /// </summary>
        private void UpdateStatus()
        {
            if (m_ChatBox == null)
            {
                return;
            }

            // Opening plays the "chat" animation forward, syncs the tab toggles and forces a
            // re-render of the current channel even if it is unchanged.
            if (m_ActiveBox)
            {
                EnableSpeaker(true);
                m_ChatBox.gameObject.SetActive(true);
                m_ChatBtn.gameObject.SetActive(false);

                Util.PlayAnimation(m_ChatBox, "chat", 1.0f, () => { });

                UpdateChannelTitles(); // 更新标签
                OnClickChannel(m_ShowChannel, true);
            }
            else
            {
                EnableSpeaker(false);

                // chat button
                m_ChatBtn.gameObject.SetActive(OpenMgr.IsOpenedSubUI("chatBtn"));

                // Closing plays the animation backwards and deactivates the panel only in the
                // completion callback, so the slide-out stays visible.
                Util.PlayAnimation(m_ChatBox, "chat", -1.0f, () => {
                                m_ChatBox.gameObject.SetActive(false); });
                // Returning over the hall forgets that the panel was open, so EnterHomeView keeps
                // it closed.
                if (UiMgr.GetInstance().GetCurActiveFullUI() == EUiTag.Hall)
				{
					m_OpenState = 0;
				}
            }
        }

        // 显示@符号提示
        private void ActiveNewWorldMsgTips(bool active)
        {
            // Players without the ChatRedTip setting never see the badge, whatever the caller asks
            // for.
            Player localPlayer = Player.GetLocalPlayer();
            if (localPlayer != null)
            {
                if (!localPlayer.HasSetting(EPlayerSetFlag.ChatRedTip))
                {
                    active = false;
                }
            }

            if (m_ChatBtn != null)
            {
                Transform tips = m_ChatBtn.Find("point");
                if (tips != null)
                {
                    tips.gameObject.SetActive(active);
                }
            }
        }
        int testId = 0;
        /// <summary>
        /// Picks the anchor for a speech bubble, filling its local offset, target scale and the
        /// TalkBox template name (dir). Channel 8 with the friend list hidden anchors at the
        /// friends button, channel 2 with the chat button visible at that button, and battle
        /// messages at the local or opponent dialog box or the watcher list; any other case returns
        /// null and no bubble is shown.
        /// </summary>
        public Transform GetBoxMsgTransPos(Message msg,out Vector3 pos,out Vector2 scale,out string dir)
        {
            pos = new Vector3(0,0,0);
            scale = new Vector2(1, 1);
            testId ++;
            dir = "DL";

            // These checks compare channelId by equality, so a message carrying several channel
            // bits matches none of them.
            if (msg.channelId == 8 && !FriendsScene.GetInstance().IsShowFriendMain())
            {
                dir = "DR";
                pos = new Vector3(-50, 0, 0);
                return FriendsScene.GetInstance().m_FriendOPenBtn;
            }

            else if (msg.channelId == 2 && m_ChatBtn.gameObject.activeInHierarchy)
            {
                dir = "DL";
                pos = new Vector3(50, 50, 0);
                return m_ChatBtn;
            }
            else if (msg.channelId == ((uint)EChatChannel.EChatChannel_Battle))
            {
                // Sender ids are compared as strings against the fighters' ids, so the local
                // fighter gets the lower box "DM" and the opponent the upper box "UM".
                Fighter localPlayer = Scene.Get().GetLocalFighter();
                Fighter opponent = Scene.Get().GetOpponentFighter();
                if (msg.senderId == localPlayer.m_PlayerId.ToString())
                {
                    dir = "DM";
                    pos = new Vector3(0, 0, 0);
                    scale = new Vector2(1, 1);
                    return GameScene.Get().m_Canvas.FindChild("DialogBox/down");
                }
                else if (msg.senderId == opponent.m_PlayerId.ToString())
                {
                    dir = "UM";
                    pos = new Vector3(0, 0, 0);
                    scale = new Vector2(1, 1);
                    return GameScene.Get().m_Canvas.FindChild("DialogBox/up");
                }

                else if (Scene.Get() != null && Scene.Get().HasWatcher(msg.senderId) && GameScene.Get() != null)
                {
                    dir = "UL";
                    return GameScene.Get().m_CanvasTop.FindChild("Button_WatcherList");
                }
            }
            return null;
        }

        //------------------------Event----------------

        void OnClickChannel(EChatChannel chanel, bool forceRefresh = false)
        {

            // Opening the battle record tab clears the SeeChat guide markers if that guide is
            // running.
            if (chanel == EChatChannel.EChatChannel_BattleRecord)
            {
                if( GuideMgr.GetInstance().m_CurGuide != null
                    && GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.SeeChat
                    && GuideMgr.GetInstance().m_CurGuide.m_Data != null )
                {
                    GuideMgr.GetInstance().ClearGuideObjects();
                }
            }

            //战绩是刷新数据，其他是显示
            if (chanel == EChatChannel.EChatChannel_World || chanel == EChatChannel.EChatChannel_All)
            {
                // Viewing World or All counts as having read new world messages, so the badge on
                // the chat button is hidden.
                ActiveNewWorldMsgTips(false);//收起@活跃状态
            }
            // Reselecting the shown channel is ignored unless forceRefresh is set, which
            // UpdateStatus does on every open.
            if (this.m_ShowChannel == chanel && !forceRefresh)
            {
                return;
            }

            if (m_Layout != null)
            {
                m_Layout.Clear(false);
            }
            this.m_ShowChannel = chanel;
            // The input controller is rebuilt for the new channel before rendering, so sends go to
            // the right channel.
            OnActiveInputMode();
            // The record tab shows the operator record rows; every other tab re-renders messages
            // from m_MessageAll.
            if (m_ShowChannel == EChatChannel.EChatChannel_BattleRecord)
            {
                RefreshOperateRecord();
            }
            else
            {
                UpdateMsgLable();
            }
            m_Layout.ScrollToBottom();

        }

        /// <summary>
        /// Skips work while the UI is hidden. A channel not in m_ChanelsGroup leaves index at 0, so
        /// the All toggle lights up. Setting isOn fires the toggle listener from Init, which calls
        /// OnClickChannel with the already shown channel and returns early.
        /// </summary>
        public void UpdateChannelTitles()
        {
            if (!IsChatBoxActived())
            {
                return;
            }
            ToggleGroup group = m_BigViewRoot.FindChild("ChannelGroup").GetComponent<ToggleGroup>();
            group.SetAllTogglesOff();
            int index = 0;
            for (int i = 0; i < m_ChanelsGroup.Length; i++)
            {
                if (m_ChanelsGroup[i] == m_ShowChannel)
                {
                    index = i;
                    break;
                }
            }
            Toggle toggle = m_BigViewRoot.FindChild("ChannelGroup/" + m_ChanelStrs[index]).gameObject.GetComponent<Toggle>();
            toggle.isOn = true;
            group.NotifyToggleOn(toggle);
        }

        /// <summary>
        /// 显示 自有之前的消息
        /// </summary>
        /// <param name="msgs"></param>
        public void UpdatePersonMsgLable(List<Message> msgs)
        {
            //判断界面是否打开，未打开后直接返回
            if (!m_PersionLayout.gameObject.activeInHierarchy)
            {
                // Rendering needs the person view visible; messages stay stored and show the next
                // time OpenPersonView renders them.
                return;
            }
            //配置消息
            List<ChatLable> lableList = new List<ChatLable>();
            // Trims the caller's list itself, so stored history is shortened too: 130 messages
            // drop their first 30 and keep the newest 100.
            if (msgs.Count > MAX_MSG_LABELS)
            {
                msgs.RemoveRange(0, msgs.Count - MAX_MSG_LABELS);
            }
            foreach (var current in msgs)
            {
                ChatLable msgLable = CreateMsgLab(current);
                lableList.Add(msgLable);
            }
            m_PersionLayout.RefreshLayout(lableList);
        }

      

        public void UpdateMsgLable(int channel = (int)(EChatChannel.EChatChannel_Battle |
            EChatChannel.EChatChannel_System | EChatChannel.EChatChannel_World | EChatChannel.EChatChannel_Person))
        {
            // Nothing renders while collapsed; AddMessage only lights the badge in that state.
            if (!m_ActiveBox) return;
            if (m_ShowChannel == EChatChannel.EChatChannel_BattleRecord) return;

            List<ChatLable> lableList = new List<ChatLable>();
            //处理消息
            List<EChatChannel> showChannelList = new List<EChatChannel>();
            // All shows Battle, System and World but not Person, so private messages appear only
            // in the person view.
            if (m_ShowChannel == EChatChannel.EChatChannel_All)
            {
                showChannelList.Add(EChatChannel.EChatChannel_Battle);
                showChannelList.Add(EChatChannel.EChatChannel_System);
                showChannelList.Add(EChatChannel.EChatChannel_World);
            }
            if (m_ShowChannel == EChatChannel.EChatChannel_Battle)
            {
                showChannelList.Add(EChatChannel.EChatChannel_Battle);
            }
            if (m_ShowChannel == EChatChannel.EChatChannel_World)
            {
                showChannelList.Add(EChatChannel.EChatChannel_World);
            }
            if (m_ShowChannel == EChatChannel.EChatChannel_System)
            {
                showChannelList.Add(EChatChannel.EChatChannel_System);
            }
            //配置消息
            List<Message> currentShowMessageList = new List<Message>();
            foreach (var msg in m_MessageAll)
            {
                if (msg == null)
                {
                    continue;
                }
                if (IsMessageInChannels(msg, showChannelList))
                {
                    currentShowMessageList.Add(msg);
                }
            }
            // Keeps the newest 100: with 150 matches, the first 50 are removed.
            if (currentShowMessageList.Count > MAX_MSG_LABELS)
            {
                currentShowMessageList.RemoveRange(0, currentShowMessageList.Count - MAX_MSG_LABELS);
            }

            foreach (var msg in currentShowMessageList)
            {
                ChatLable msgLable = CreateMsgLab(msg);
                lableList.Add(msgLable);
            }
            // 底部对齐为 0
            m_Layout.m_StartX = 0;

            m_Layout.RefreshLayout(lableList);
        }

        /// <summary>
        /// Matches by bitwise AND, so a message whose channelId has any bit in common with a listed
        /// channel is shown.
        /// </summary>
        private bool IsMessageInChannels(Message msg, List<EChatChannel> list)
        {
            foreach (EChatChannel ec in list)
            {
                if ((msg.channelId & (long)ec) > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads a voice key and byte count; a count of 0 ends processing. An existing VoiceMsg for
        /// the key is refilled, otherwise a new one is stored, and the clip is played right away.
        /// </summary>
        public void OnPacket_ReceiveVoiceMsg(Packet packet)
        {
            string strKey = packet.ReadString();
            uint strSize = packet.ReadUint();
            if (strSize <= 0)
            {
                return;
            }

            VoiceMsg vMsg = null;
            if (m_VoiceMap.ContainsKey(strKey))
            {
                vMsg = (m_VoiceMap[strKey]) as VoiceMsg;
            }

            if (vMsg == null)
            {
                vMsg = new VoiceMsg();
                vMsg.m_voiceKey = strKey;
                m_VoiceMap[strKey] = vMsg;
            }
            vMsg.m_voiceData = new byte[strSize];
            byte[] voiceData = new byte[strSize];
            packet.ReadByteArray(voiceData, (int)strSize);
            vMsg.m_voiceData = voiceData;

            PlayVoice(vMsg);
        }

        /// <summary>
        /// Rows are named after their message uid, which starts at 1, so every child except the one
        /// named "0" is moved to the recycle object. Children are collected first because
        /// reparenting while indexing would shift the remaining indices.
        /// </summary>
        public static void ClearMsgLabPool()
        {
            List<Transform> caches = new List<Transform>();
            for (int i = 0; i < MainMonoBehaviour.s_MsgChcheParent.childCount; i++)
            {
                Transform child = MainMonoBehaviour.s_MsgChcheParent.GetChild(i);
                if ((child != null) && (child.gameObject.name != "0"))
                {
                    caches.Add(child);
                }
            }
            foreach (Transform child in caches)
            {
                child.SetParent(MainMonoBehaviour.s_RecycleObj.transform);
            }
        }

        /// <summary>
        /// Reuses the cached row for this message uid if its box still exists; a destroyed box
        /// clears the cache slot and a fresh row is built.
        /// </summary>
        public ChatLable CreateMsgLab(Message msg)
        {
            if ((m_MsgLabPool[msg.m_Uid]) != null)
            {
                ChatLable chatLable = (ChatLable)m_MsgLabPool[msg.m_Uid];
                if (chatLable.m_MsgBox != null)
                {
                    return chatLable;
                }
                m_MsgLabPool[msg.m_Uid] = null;
            }

            ChatLable msgLable = new ChatLable(msg.m_Uid);
            m_MsgLabPool[msg.m_Uid] = msgLable;

            msgLable.m_channelID = (uint)msg.channelId;

            string dir = DirectionStr.Left; //是自己就往右边，是对手就往左边，系统消息就中间
            Color nameTextColor = new Color(0f, 0.5647059f, 0.2f);
            Color contentTextColor = MyColor.black;
            Color msgBgColor = Color.white;
            Color titleTextColor = Color.black;
            // senderId must be a decimal number or ulong.Parse throws; the default "0" parses
            // fine.
            ulong sendId = ulong.Parse(msg.senderId);

            String title = "";
            String boldTitle = "";//加粗的系统消息
            // Default width for channel rows; the Person branch replaces it with the person view's
            // width.
            float maxWidth = m_Layout.m_MaxWidth - 20;

            // Channel bits are tested in order System, Battle, World, Person, so only the first
            // matching bit styles the row. System rows get a fixed red title and senderIcon -1,
            // which also skips the avatar click handler below.
            if ((msg.channelId & (int)(EChatChannel.EChatChannel_System)) > 0)
            {
                title += "系统小秘书";
                nameTextColor = MyColor.red;
                msg.senderIcon = -1;
            }
            else if ((msg.channelId & (int)(EChatChannel.EChatChannel_Battle)) > 0)
            {
                // Battle messages from sender ids 1 or 3 are centered without a title, and id 3
                // also colours the text green; other senders get a purple bold prefix and their
                // name.
                if (sendId == 1 || sendId == 3)
                {
                    dir = DirectionStr.Mid;
                    if (sendId == 3)
                    {
                        contentTextColor = MyColor.green2;
                    }
                }
                else
                {
                    title += msg.senderName;
                    boldTitle = "【战局】";

                    titleTextColor = new Color(0.8352941f, 0f, 0.8862745f);
                }
            }
            else if ((msg.channelId & (int)(EChatChannel.EChatChannel_World)) > 0)
            {
                boldTitle = "【世界】";

                titleTextColor = new Color(0f, 0.5921569f, 0.7607843f);

                title += msg.senderName;
            }
            else if ((msg.channelId & (int)(EChatChannel.EChatChannel_Person)) > 0)
            {
                //头型，字体颜色，背景颜色
                if (FriendsMrg.GetInstance().GetFriendById(sendId) == null)
                {
                    title += (msg.senderName + " ");
                    nameTextColor = MyColor.green;
                }
                else
                {
                    title += (msg.senderName ?? "");
                    nameTextColor = MyColor.blue;
                }

                maxWidth = (m_PersionLayout.transform.parent.parent as RectTransform).sizeDelta.x - 50;
            }

            // The local player's messages sit on the right with a green name, whatever channel
            // branch ran above.
            if (sendId == Player.m_LocalPlayer.m_EntityId)
            {
                nameTextColor = MyColor.green;
                dir = DirectionStr.Right;
            }

            msgLable.Init(dir, msg.senderIcon,msg.senderSex,maxWidth);

            //点击角色头像，查看对方的属性
            if(msg.senderIcon >= 0)
            {
                // The Message is attached to the avatar so OnClickIconInChat can read the sender
                // back on click.
                GameObject icon = msgLable.m_Icon.gameObject;
				icon.AddComponent<DataComponent>().SetObject(msg);
                UiUtil.BtnAddOnClickListenerParameter(icon, OnClickIconInChat);
            }

            if(boldTitle.Length > 0)
            {
                msgLable.m_Title.AppendText(boldTitle, titleTextColor, 0.0f);
            }
            
            if(title.Length > 0)
            {
                msgLable.m_Title.AppendText(title, nameTextColor, 0.0f, false, false,
                    new ComplLabelAction(OnClickName), msg);
            }
            msgLable.SetContentBgColor(msgBgColor);
            // Sound rows need a voice key longer than one character; they drop the bubble
            // background and show a voice button instead of text.
            if (msg.msgType == (int)MessageType.Sound)
            {
                if (msg.voiceKey != null && msg.voiceKey.Length > 1)
                {
                    msgLable.DisableContentBg();
                    msgLable.AppendSound(msg.voiceKey, msg.voiceTime, dir);
                }
            }
            else if (msg.msgType == (int)MessageType.Deck)
            {
                // For deck shares msg holds the deck name and voiceKey the author id; the
                // underlined name is made clickable.
                string deckno = msg.voiceKey;
                string deckName = msg.msg;
                int key_start = msgLable.m_Content.AppendText("分享卡组【" + deckName + "】", MyColor.green2, 0.0f, true);
                RectTransform itemTrans = msgLable.m_Content.GetRectTrans(key_start + "");
                if (itemTrans != null)
                {
                    msgLable.m_Content.AddUnderLine(itemTrans, 3.0f, MyColor.blue);

                    msgLable.m_Content.EnableTouchEvent(itemTrans);
                    itemTrans.gameObject.AddComponent<DataComponent>().SetObject(deckno);
                    // Pressing the deck link sends the author id back to the server, whose reply
                    // OnPacket_ChatDeckInfo turns into the deck popup.
                    EventTriggerListener.Get(itemTrans.gameObject).onDown = delegate(GameObject obj)
                    {
                        ulong author = ulong.Parse(msg.voiceKey);
                        ClientConnection proxy = NetFramework.GetInstance().GetClientConnection();
                        Packet p = proxy.BeginWritePacket(2368);
                        p.Write(author);
                        proxy.EndPacket();
                    };
                }
            }
            else if (msg.msg.Length > 0)
            {
                // System text goes through rich text at size 30 in red; other text is appended
                // plainly in the channel's content colour.
                if ((msg.channelId & (int)(EChatChannel.EChatChannel_System)) > 0)
                {
                    msgLable.m_Content.AppendRichText(msg.msg, 30, Color.red);
                }
                else
                {
                    msgLable.m_Content.AppendText(msg.msg, contentTextColor);
                }
            }

            return msgLable;

        }

        /// <summary>
        /// Fields must be read in the server's order: channel, sender id, name, icon, sex, receiver
        /// id and name for Person-bit messages, send time, type, then either deck name and author
        /// id or text, voice length and voice byte count.
        /// </summary>
        public void OnPacket_ReceiveMsg(Packet packet)
        {
            Message msg = new Message();
            msg.channelId = (int)packet.ReadUint();
            msg.senderId = packet.ReadUint64().ToString();
            msg.senderName = packet.ReadString();
            msg.senderIcon = (int)packet.ReadUint();
            msg.senderSex = packet.ReadInt16();

            if ((msg.channelId & (int)EChatChannel.EChatChannel_Person) > 0)
            {
                msg.receiveId = packet.ReadUint64().ToString();
                msg.receiveName= packet.ReadString();
            }

            msg.sendTime = (int)packet.ReadUint();
            msg.msgType = packet.ReadInt16();
            float voiceTime = 0.0f;
            uint voiceSize = 0;
            if (msg.msgType == (int)MessageType.Deck)
            {
                msg.msg = packet.ReadString();
                msg.voiceKey = packet.ReadUint64().ToString();
            }
            else
            {
                msg.msg = packet.ReadString();
                voiceTime = packet.ReadFloat();
                voiceSize = packet.ReadUint();
            }

            Scene gameScene = Scene.Get();
            // In battle, messages from the opponent are dropped when the scene has muted them;
            // this uses channel equality, not the bit test.
            if ((gameScene != null) && (msg.channelId == ((uint)EChatChannel.EChatChannel_Battle)))
            {
                //不看对手的发言
                Fighter opponent = Scene.Get().GetOpponentFighter();
                if (gameScene.m_CloseOppoentMsg  && msg.senderId == opponent.m_PlayerId.ToString()) { return; }
            }
            //屏蔽的人的发言
            if (FriendsMrg.GetInstance().HasShieldFriendId(ulong.Parse(msg.senderId)))
            {
                return;
            }
            // Local sound messages are voiced and bubbled at once and are never stored or run
            // through the word filter.
            if (msg.msgType == (int)MessageType.LocalSound)
            {
            
                SoundPlayMgr.GetInstance().PlayPeiYin(msg.msg, msg.senderId);
                UpdateTalkBoxMsg(msg);
                return;
            }
            else
            { 
	            msg.msg = MainMonoBehaviour.GetFiltedString(msg.msg);// 过滤脏字
            }
           

            // Voice bytes are read only for 0 < size < 102400; the clip is keyed by the MD5 of its
            // bytes, so an identical clip replaces the earlier entry.
            if (voiceSize > 0 && voiceSize < 102400)
            {
                VoiceMsg vMsg = new VoiceMsg();
                vMsg.m_voiceTime = voiceTime;
                byte[] voiceData = new byte[voiceSize];
                packet.ReadByteArray(voiceData, (int)voiceSize);
                vMsg.m_voiceData = voiceData;
                vMsg.m_voiceKey = Util.GetMD5Hash(voiceData);

                if (m_VoiceMap.ContainsKey(vMsg.m_voiceKey))
                {
                    m_VoiceMap.Remove(vMsg.m_voiceKey);
                }
                m_VoiceMap[vMsg.m_voiceKey] = vMsg;

                msg.voiceKey = vMsg.m_voiceKey;
                msg.voiceTime = voiceTime.ToString();
            }

            AddMessage(msg);

        }

        /// <summary>
        /// Replies to the deck-link request; an int other than 1 shows an error tip and stops. On
        /// success the author name and deck are read and shown in a DeckInfor popup parented to
        /// this UI.
        /// </summary>
        public void OnPacket_ChatDeckInfo(Packet packet)
        {
            //返回错误信息
            if (packet.ReadInt() != 1)// 1 为成功
            {
                MessageBox.ShowNormalTip("", "RequestDeckDataError", "__MessageBoxNormalTip__");
                return;
            }

            UiMgr.s_SpecialProcessChat = false;
            string author = packet.ReadString();
            Deck deck = new Deck();
            deck.DeserializeFromPacket(packet);

            //卡组查看
            DeckInforUI.CreateArg ds = new DeckInforUI.CreateArg();
            ds.m_GuildGotoMake = true;
            ds.m_Deck = deck;
            ds.m_Author = author;
            UiOpenOptionAndStyle style = UiOpenOptionAndStyle.CreateStyleWithArg(UiOpenOptionAndStyle.OPEN_POPUP_SCENE, ds);
            style.m_ParentNode = GetInstance().GetObject().transform;
            UiMgr.GetInstance().OpenUi(EUiTag.DeckInfor, style);
        }
        /// <summary>
        /// Shouts work only on the Battle channel inside a battle; they go out with type 3,
        /// matching LocalSound, and an empty target id. Returns true only when a packet was
        /// written.
        /// </summary>
        public bool OnSendLocalVoiceMsg(EChatChannel chanel, string text)
        {
            if (chanel == EChatChannel.EChatChannel_Battle)
            {
                if (m_isInBattle)
                {
                    ClientConnection proxy = NetFramework.GetInstance().GetClientConnection();
                    if (proxy != null)
                    {

                        Packet p = proxy.BeginWritePacket(1121);
                        p.Write((uint)EChatChannel.EChatChannel_Battle);
                        p.Write((ushort)3);//3:喊话
                        p.Write((ulong)0);
                        p.Write(text);
                        proxy.EndPacket();
                        return true;
                    }
                }
                else
                {
                    MessageBox.ShowUpTipString("发送失败:不在战斗房间", true);
                }
               
            }
            return false;
        }
        /// <summary>
        /// World and Person text use one packet id and battle text another; each packet carries
        /// channel, type 0, target id (0, or the open conversation's id for Person) and the text.
        /// Returns false for any other channel or when the battle send is refused.
        /// </summary>
        public bool OnSendTextMsg(EChatChannel chanel, string text)
        {
            if (chanel == EChatChannel.EChatChannel_World)
            {
                ClientConnection proxy = NetFramework.GetInstance().GetClientConnection();
                Packet p = proxy.BeginWritePacket(2307);
                p.Write((uint)EChatChannel.EChatChannel_World);
                p.Write((ushort)0);
                p.Write((ulong)0);
                p.Write(text);
                proxy.EndPacket();
                return true;
            }
            else if (chanel == EChatChannel.EChatChannel_Battle)
            {
                if (m_isInBattle)
                {
                    ClientConnection proxy = NetFramework.GetInstance().GetClientConnection();
                    if (proxy != null)
                    {
                        Packet p = proxy.BeginWritePacket(1121);
                        p.Write((uint)EChatChannel.EChatChannel_Battle);
                        p.Write((ushort)0);
                        p.Write((ulong)0);
                        p.Write(text);
                        proxy.EndPacket();
                        return true;
                    }
                }
                else
                {
                    MessageBox.ShowUpTipString("发送失败:不在战斗房间", true);
                }
               
            }
            else if (chanel == EChatChannel.EChatChannel_Person)
            {
                // 私信 界面修改
                ClientConnection proxy = NetFramework.GetInstance().GetClientConnection();
                Packet p = proxy.BeginWritePacket(2307);
                p.Write((uint)EChatChannel.EChatChannel_Person);
                p.Write((ushort)0);
                p.Write(m_curChatPersonID);
                p.Write(text);
                proxy.EndPacket();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Compressed clips over 30690 bytes are rejected with a tip. Each voice packet carries
        /// channel, type 1, target id, duration and the bytes, using the same packet ids as text.
        /// </summary>
        public bool OnSendVoiceMsg(EChatChannel chanel, byte[] Msg,float time)
        {
            if (Msg.Length > 30690)
            {
                MessageBox.ShowNormalTip("错误警告", "录入信息超长", "__MessageBoxNormalTip__");
                return false;
            }
            if (chanel == EChatChannel.EChatChannel_Battle)
            {
                if (m_isInBattle)
                {
                    ClientConnection proxy = NetFramework.GetInstance().GetClientConnection();
                    if (proxy != null)
                    {
                        Packet p = proxy.BeginWritePacket(1121);
                        p.Write((uint)EChatChannel.EChatChannel_Battle);
                        p.Write((ushort)1);
                        p.Write((ulong)0);
                        p.Write(time);
                        p.Write(Msg);
                        proxy.EndPacket();
                        return true;
                    }       
                }
	        }
            else if (chanel == EChatChannel.EChatChannel_Person)
            {
                       // 私信 界面修改
                if (this.m_curChatPerson == Player.m_LocalPlayer.m_EntityName)
                {
                    m_curChatPerson = "";
                    m_curChatPersonID = 0;
                    return false;
                }
                ClientConnection proxy = NetFramework.GetInstance().GetClientConnection();
                Packet p = proxy.BeginWritePacket(2307);
                p.Write((uint)EChatChannel.EChatChannel_Person);
                p.Write((ushort)1);
                p.Write(m_curChatPersonID);
                p.Write(time);
                p.Write(Msg);
                proxy.EndPacket();
                return true;
            }
            else if (chanel == EChatChannel.EChatChannel_World)
            {
                ClientConnection proxy = NetFramework.GetInstance().GetClientConnection();
                Packet p = proxy.BeginWritePacket(2307);
                p.Write((uint)EChatChannel.EChatChannel_World);
                p.Write((ushort)1);
                p.Write((ulong)0);
                p.Write(time);
                p.Write(Msg);
                proxy.EndPacket();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Deck shares use type 2 with the deck serialized after the target id; Battle and System
        /// refuse them, and so does a Person conversation with oneself.
        /// </summary>
        public bool OnSendDeckMsg(EChatChannel chanel, Deck deck)
        {
            if ((chanel == EChatChannel.EChatChannel_Battle) || (chanel == EChatChannel.EChatChannel_System))
            {
                return false;
            }
            else if (chanel == EChatChannel.EChatChannel_Person)
            {
                // 私信 界面修改
                if (this.m_curChatPerson == Player.m_LocalPlayer.m_EntityName)
                {
                    m_curChatPerson = "";
                    m_curChatPersonID = 0;
                    return false;
                }
                ClientConnection proxy = NetFramework.GetInstance().GetClientConnection();
                Packet p = proxy.BeginWritePacket(2307);
                p.Write((uint)EChatChannel.EChatChannel_Person);
                p.Write((ushort)2);
                p.Write(m_curChatPersonID);
                deck.SerializeToPacket(p);
                proxy.EndPacket();
                return true;
            }
            else if (chanel == EChatChannel.EChatChannel_World)
            {
                ClientConnection proxy = NetFramework.GetInstance().GetClientConnection();
                Packet p = proxy.BeginWritePacket(2307);
                p.Write((uint)EChatChannel.EChatChannel_World);
                p.Write((ushort)2);
                p.Write((ulong)0);
                deck.SerializeToPacket(p);
                proxy.EndPacket();
                return true;
            }
            return false;
        }
        //--------------------Person View-----------------
        public void OnAddFriendBtn()
        {
            // Both the player info view and the person view use this button; it targets whoever is
            // in m_curChatPerson and m_curChatPersonID.
            FriendsMrg.GetInstance().SendAddFriendRequest(m_curChatPerson, m_curChatPersonID, true);
        }

        //input 相关
        public void OnActiveInputMode()
        {
            // Builds a fresh input controller for the shown tab: All and World send to World, and
            // Battle sends only inside a battle. Tabs with no matching branch, such as System or
            // the record tab, hide the input table.
            GameObject go = m_BigViewRoot.FindChild("InputTable").gameObject;
            if (m_ShowChannel == EChatChannel.EChatChannel_World || m_ShowChannel == EChatChannel.EChatChannel_All)
            {
                m_ChatInput = new ChatInputOpter();
                m_ChatInput.m_Channel = EChatChannel.EChatChannel_World;
                m_ChatInput.Init(go.transform);
                go.SetActive(true);
            }
            else if ((this.m_isInBattle == true) && (this.m_ShowChannel == EChatChannel.EChatChannel_Battle))
            {
                m_ChatInput = new ChatInputOpter();
                m_ChatInput.m_Channel = EChatChannel.EChatChannel_Battle;
                m_ChatInput.Init(go.transform);
                go.SetActive(true);
            }
            else if (this.m_ShowChannel == EChatChannel.EChatChannel_All && Test.s_OpenCheat)
            {
                m_ChatInput = new ChatInputOpter();
                m_ChatInput.m_Channel = EChatChannel.EChatChannel_All;
                m_ChatInput.Init(go.transform);
                go.SetActive(true);
            }
            else
            {
                go.SetActive(false);
            }
        }

        public void ClearOperatorRecord()
        {
            // ChatLable.Clear destroys each row and removes its voice keys from m_VoiceMap.
            foreach (ChatLable recordLab in m_OperatorRecordLableList)
            {
                recordLab.Clear();
            }
            m_OperatorRecordLableList.Clear();
        }

        public void RefreshOperateRecord()
        {
            // Renders only while the record tab is shown, using an 80 start offset instead of 0.
            if (m_ShowChannel == EChatChannel.EChatChannel_BattleRecord)
            {
                m_Layout.m_StartX = 80;
                m_Layout.RefreshLayout(m_OperatorRecordLableList);
            }

        }

        public void OnClickIconInChat(GameObject obj)
        {
            // Reads the Message attached in CreateMsgLab and requests that player's info with a
            // ushort 1 followed by the player id.
            Message player =obj.GetComponent<DataComponent>().GetObject() as Message;
            String name = player.senderId + " Icon " + player.senderIcon;
            LogUtil.Log("<<<<<<ToDO>>>>> Clicked Player " + name);
            ulong palyerid = ulong.Parse(player.senderId);
            ClientConnection proxy = NetFramework.GetInstance().GetClientConnection();
            Packet packet = proxy.BeginWritePacket(2310);
            packet.Write((ushort)1);
            packet.Write(palyerid);
            proxy.EndPacket();
        }

        public void OnClickName(object sname)
        {
        }
        public void OnClosePlayerInfo()
        {
            m_PlayerInfoViewRoot.gameObject.SetActive(false);
        }

        public void OnOpenPerson()
        {
            // Reopens the conversation that the info view belonged to, passing ELinkUI_ChatBox so
            // the temporary friend entry is not reloaded.
            m_PlayerInfoViewRoot.gameObject.SetActive(false);
            OpenPersonView(this.m_curChatPerson,this.m_curChatPersonID, 1, ELinkUI.ELinkUI_ChatBox);
        }

        public void OpenPersonView(String playerName,ulong playerID, uint icon, ELinkUI elink)
        {
			// Ignores the local player, empty names, and the same player when the view is already
			// visible.
			if (playerName == Player.m_LocalPlayer.m_EntityName)
            {
                return;
            }
            if (playerName.Length <= 0)
            {
                return;
            }
            // 如果打开的是同一个玩家，则不刷新
            if (this.m_curChatPerson == playerName)
            {
                bool active = m_PresonViewRoot.gameObject.activeInHierarchy;
                if (active) return;
            }
           
            // A new Person input controller replaces the channel one while the conversation is
            // open.
            m_ChatInput = new ChatInputOpter();
            m_ChatInput.m_Channel = EChatChannel.EChatChannel_Person;
            m_ChatInput.Init(m_PresonViewRoot.FindChild("InputTable"));
            EnableSpeaker(true);

            //更新消息记录
            if (!m_PlayerInfoMap.ContainsKey(playerName))
            {
                m_PlayerInfoMap[playerName] = new MsgPlayerInfo();
            }

            // 如果不是来自 聊天框 可以刷新头像
            if (elink != ELinkUI.ELinkUI_ChatBox)
            {
                FriendsMrg.GetInstance().ChatBoxReloadTem(playerID, playerName, icon);
            }

           
            // With the friend list visible the view sits at x -400 without its backdrop image;
            // otherwise at x -250 with the image.
            if (GetObject().transform.FindChild("FriendMain").gameObject.activeInHierarchy)
            {
                //角色信息 去掉，Image不激活
                m_PresonViewRoot.FindChild("Image").gameObject.SetActive(false);
    
                Vector2 oldPos = m_PresonViewRoot.GetComponent<RectTransform>().anchoredPosition;
                m_PresonViewRoot.GetComponent<RectTransform>().anchoredPosition = new Vector2(-400, oldPos.y);
            }
            else
            {
                m_PresonViewRoot.FindChild("Image").gameObject.SetActive(true);

                Vector2 oldPos = m_PresonViewRoot.GetComponent<RectTransform>().anchoredPosition;
                m_PresonViewRoot.GetComponent<RectTransform>().anchoredPosition = new Vector2(-250, oldPos.y);
            }

            //更新状态
            m_curChatPerson = playerName;
            m_curChatPersonID = playerID;

            Friend f = FriendsMrg.GetInstance().GetFriendById(playerID);
            MsgPlayerInfo player = (MsgPlayerInfo)m_PlayerInfoMap[playerName];
            m_PresonViewRoot.gameObject.SetActive(true);
            // The name gets an offline suffix whenever IsEnabledSenndBtn refuses sending.
            m_PresonViewRoot.FindChild("NameLable").GetComponent<Text>().text = IsEnabledSenndBtn(f) ? playerName : (playerName+" (离线)") ;
            player.m_noReadCount = 0;
            if (f != null)
            {
                // Friends in state 8 get the shield and add-friend buttons hidden.
                if (f.HasState(8))
                {
                    m_PresonViewRoot.FindChild("ShieldBtn").gameObject.SetActive(false);
                    m_PresonViewRoot.FindChild("AddFriendBtn").gameObject.SetActive(false);
                }

            }
            if (f != null)
            {
                f.m_IsNewMessage = false;
                FriendsScene.GetInstance().ReloadSingleCellUi(EFriendUI.Temporary, f, false);
            }

            SetPersonViewSendMessageUiState(IsEnabledSenndBtn(f));

            //加载消息记录
            while (player.m_MsgList.Count > m_MaxCount)
            {
                player.m_MsgList.RemoveAt(0);
            }
            // Stored messages are keyed by the other party's id string, the same key
            // GetChatIdByMsgData produces.
            if (m_MsgsPersonMap.Contains(playerID.ToString()))
            {
                this.UpdatePersonMsgLable((List<Message>)m_MsgsPersonMap[playerID.ToString()]);
            }
            m_PersionLayout.ScrollToBottom();
        }

        /// <summary>
        /// Disabled controls are tinted black and enabled ones white; each control is optional and
        /// silently skipped when missing.
        /// </summary>
        public void SetPersonViewSendMessageUiState(bool isEnable)
        {
            if (m_PresonViewRoot == null)
            {
                return;
            }
            Color color = new Color(1f, 1f, 1f);
            if (!isEnable)
            {
                color = new Color(0.0f, 0.0f, 0.0f);
            }
            Transform inputTable = m_PresonViewRoot.FindChild("InputTable");
            if (inputTable == null)
            {
                return;
            }
            Transform child = inputTable.FindChild("InputField");
            if ((bool)child)
            {
                InputField input = child.GetComponent<InputField>();
                if ((bool)input)
                {
                    input.interactable = isEnable;
                }
            }
            child = inputTable.FindChild("SendBtn");
            if ((bool)child)
            {
                child.GetComponent<Image>().color = color;
                child.GetComponent<Button>().enabled = isEnable;
            }
            child = inputTable.FindChild("FaceBtn");
            if ((bool)child)
            {
                child.GetComponent<Image>().color = color;
                child.GetComponent<Button>().enabled = isEnable;
            }
            child = inputTable.FindChild("InputTypeBtn");
            if ((bool)child)
            {
                for (int i = 0; i < child.childCount; i++)
                {
                    Transform btnChild = child.GetChild(i);
                    if ((bool)btnChild)
                    {
                        btnChild.GetComponent<Image>().color = color;
                    }
                }
                child.GetComponent<Button>().enabled = isEnable;
            }
        }

        /// <summary>
        /// Only a friend in state 8 who is offline blocks sending; null or any other friend allows
        /// it.
        /// </summary>
        public bool IsEnabledSenndBtn(Friend friend)
        {
            if (friend != null)
            {
                if (friend.HasState(8))
                {
                    if (friend.m_Online == 0)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public void ClosePersonView()
        {
            // Clears the rendered rows and the conversation identity, so the next OpenPersonView
            // reloads from stored messages.
            EnableSpeaker(false);
            m_PersionLayout.Clear(true);
            m_PresonViewRoot.gameObject.SetActive(false);
            m_curChatPerson = "";
            m_curChatPersonID = 0;
        }

        /// <summary>
        /// Counts as open when the person view is visible or the chat panel is open; false before
        /// Init.
        /// </summary>
        public bool IsOpend()
        {
            if (m_PresonViewRoot == null)
                return false;
            if (m_PresonViewRoot.gameObject.activeInHierarchy == true)
                return true;
            return m_ActiveBox;
        }
        public void EnterHomeView()
        {
            
            // A zero open state keeps the panel closed; otherwise the panel reopens with the big
            // view shown.
            if (m_OpenState == 0)
            {
                m_ActiveBox = false;
            }
            else
            {
                m_ActiveBox = true;
                m_BigViewRoot.gameObject.SetActive(true);
            }
            UpdateStatus();
        }

        //--------------表情相关--
        public GameObject GetFaceObject(String faceId)
        {

            // Clones the face template named faceId under FaceList; the caller owns the clone, and
            // an unknown id returns null.
            Transform imgDefault = m_FacePanelRoot.FindChild("FaceList/" + faceId);
            if (imgDefault == null)
            {
                return null;
            }
            GameObject go = GameObject.Instantiate(imgDefault.gameObject);
            go.name = faceId;
            go.SetActive(true);
            return go;
        }

        /// <summary>
        /// Builds a voice bubble whose width grows with duration. time must parse as a float; clips
        /// up to one second show 1, longer ones round to nearest, so "2.6" gives 3, the label 3''
        /// and an image 30 units wider. Right-side bubbles swap order and mirror the image.
        /// </summary>
        public GameObject GetVoiceBtn(string key, string time, string posType)
        {
            GameObject go = GameObject.Instantiate(m_VoiceBoxBase.gameObject);
            go.SetActive(true);

            uint voiceLength = 1;
            float timeLength = float.Parse(time);
            if (timeLength > 1.0f)
            {
                voiceLength = (uint)(timeLength + 0.5f);
            }

            RectTransform image = go.transform.FindChild("Image") as RectTransform;
            float w = image.sizeDelta.x;
            w += voiceLength * 10;
            image.sizeDelta = new Vector2(w, image.sizeDelta.y);

            RectTransform text = go.transform.FindChild("Text") as RectTransform;
            text.GetComponent<Text>().text = voiceLength.ToString() + "''";

            float startX = 10;
            image.localPosition = new Vector3(startX, 0, 0);
            text.localPosition = new Vector3(startX * 2 + w, -3, 0);

            if (posType == DirectionStr.Right)
            {
                text.localPosition = new Vector3(startX, -3, 0);
                image.localPosition = new Vector3(startX * 2 + w + 40, 0, 0);
                image.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
            }

            RectTransform sizeT = go.transform as RectTransform;
            sizeT.sizeDelta = new Vector2(startX * 2 + w + 60, 56);

            // Links the button to its VoiceMsg so PlayVoice can animate it; unknown keys just
            // return the unlinked button.
            VoiceMsg vmsg = (VoiceMsg)m_VoiceMap[key];
            if (go != null && vmsg != null)
            {
                vmsg.m_VoiceBtn = go.transform;
            }
            return go;
        }

        /// <summary>
        /// Plays only keys present in m_VoiceMap with non-empty data; other cases log a warning.
        /// </summary>
        public void OnPlayVoice(String key)
        {
            if (m_VoiceMap.ContainsKey(key))
            {
                VoiceMsg msg = (VoiceMsg)m_VoiceMap[key];
                if (msg.m_voiceData != null && msg.m_voiceData.Length > 0)
                {
                    PlayVoice(msg);
                }
                else
                {
                    LogUtil.LogWarning(" Play Voice Has No Data -> " + key);
                }
            }
            else
            {
                LogUtil.LogWarning(" Play Voice Has No Such Key " + key);
            }
        }
        public void PlayVoice(VoiceMsg voiceMsg)
        {
            if (ENABLE_VOICE_CHAT == false)
            {
                return;
            }
            // Stops the previous clip's wave animation before anything else, even when this call
            // then returns because recording is active.
            if (m_PrePlayAnim != null)
            {
                m_PrePlayAnim.Play("waveend");
            }
            if (m_isRecond)
            {
                return;
            }

            //////////////////////////////////////////////
            byte[] userData = Util.SevenUnzip( voiceMsg.m_voiceData );
            USpeaker speaker = GetObject().GetComponent<USpeaker>();
            //////////////////////////////////////////////
            speaker.ReceiveAudio(userData);

            // The wave animation runs for the clip's duration, after which a delayed call plays
            // "waveend".
            if (voiceMsg.m_voiceTime > 0.0f && voiceMsg.m_VoiceBtn != null)
            {
                Animation anim = voiceMsg.m_VoiceBtn.GetComponent<Animation>();
                if (anim != null)
                {
                    anim.Play("wave");
                    m_PrePlayAnim = anim;
                    Util.DelayCall(voiceMsg.m_voiceTime, voiceMsg.m_VoiceBtn.gameObject, () =>
                    {
                        anim.Play("waveend");
                    });
                }
            }
        }

        /// <summary>
        /// The system type becomes the sender id, which CreateMsgLab checks for 1 and 3 on battle
        /// messages.
        /// </summary>
        public void AddSystemMsg(uint channel, uint systemType, String msg)
        {
            Message newMessageData = new Message();
            newMessageData.channelId = (int)channel;
            newMessageData.msg = msg;
            newMessageData.senderId = systemType.ToString();
            AddMessage(newMessageData);
        }
        /// <summary>
        /// isNew false is used for replayed history: it skips saving the conversation and showing a
        /// bubble.
        /// </summary>
        public void AddMessage(Message msgData, bool isNew = true)
        {
            int channel = (int)msgData.channelId;
            m_MessageAll.Add(msgData);
            if ((channel & (int)(EChatChannel.EChatChannel_Person)) > 0)
            {
                FriendsMrg.GetInstance().UpdateMessage(msgData, isNew);
                String chatID = GetChatIdByMsgData(msgData);
                List<Message> msgs = (List<Message>)m_MsgsPersonMap[chatID];
                // A first message in a conversation creates its list and saves the conversation
                // map before the message is added.
                if (msgs == null)
                {
                    msgs = new List<Message>();
                    m_MsgsPersonMap[chatID] = msgs;
                    Player.GetLocalPlayer().SaveLocalPersionMsgList(m_MsgsPersonMap);
                }
                msgs.Add(msgData);
                if (isNew)
                {
                    Player.GetLocalPlayer().SaveLocalMsgs(msgs, chatID);
                }
                // Redraws the person view only when the open conversation matches the sender or
                // receiver name.
                if (m_curChatPerson == msgData.senderName|| m_curChatPerson==msgData.receiveName)
                {
                    this.UpdatePersonMsgLable(msgs);
                }
            }
            else
            {
                m_MsgsSys.Add(msgData);
            }
           
            // With the panel open the current tab re-renders; when collapsed, only a World-bit
            // message lights the badge.
            if (m_ActiveBox)
            {
                UpdateMsgLable(channel);
            }
            else if ((channel & (int)(EChatChannel.EChatChannel_World)) > 0)
            {
                ActiveNewWorldMsgTips(true);
            }

            if (isNew)
            {
                UpdateTalkBoxMsg(msgData);
            }

        }


        /// <summary>
        /// Returns the other party's id: if local player 100 receives from 200, receiveId "100"
        /// matches and senderId "200" is used; if 100 sends to 200, receiveId "200" is kept, so
        /// both sides share the key "200".
        /// </summary>
        public string GetChatIdByMsgData(Message msgData)
        {
            String chatID = msgData.receiveId;
            if (chatID == Player.GetLocalPlayer().m_EntityId.ToString())
            {
                chatID = msgData.senderId;
            }
            return chatID;
        }
        /// <summary>
        /// Shows a speech bubble. Battle bubbles need a battle, hide watchers unless
        /// PopWatcherChat is set, and skip empty shouts. Other channels need the ChatPopTip
        /// setting.
        /// </summary>
        private void UpdateTalkBoxMsg(Message msgData)
        {
            // Battle bubbles use channel equality and appear only during a battle; watchers are
            // muted unless PopWatcherChat is set.
            if (msgData.channelId == ((uint)EChatChannel.EChatChannel_Battle))
            {
                if (!m_isInBattle)
                {
                    return;
                }
                if( Player.GetLocalPlayer() != null &&
                    (Player.GetLocalPlayer().m_Setting & (uint)EPlayerSetFlag.PopWatcherChat) == 0 )
                {
                    if (Scene.Get() != null && Scene.Get().HasWatcher(msgData.senderId) )
                    {
                        return;
                    }
                }
                if (msgData.msgType == ((int)MessageType.LocalSound)
                    && !Util.HasString( msgData.msg))
                {
                    return;
                }
            }
            else
            {
                if( !Player.GetLocalPlayer().HasSetting(EPlayerSetFlag.ChatPopTip))
                {
                    return;
                }
            }

            //气泡
            Vector3 pos;
            Vector2 size;
            string dirname;
            Transform trans = GetBoxMsgTransPos(msgData, out pos, out size, out dirname);
            if (trans != null)
            {
                // One QueueShow per anchor lines up bubbles so they show in turn rather than
                // overlap.
                QueueShow showSelf = trans.gameObject.GetComponent<QueueShow>();
                if (showSelf == null)
                {
                    showSelf = trans.gameObject.AddComponent<QueueShow>();
                }

                // The bubble template under TalkBox is chosen by the dir name returned from
                // GetBoxMsgTransPos.
                Transform obj = GameObject.Instantiate(m_TalkBoxBase.FindChild(dirname));
                obj.gameObject.SetActive(true);
                MsgBoxAdapter dyLabel = obj.gameObject.AddComponent<MsgBoxAdapter>();
                dyLabel.m_Border = new Vector4(60, 30, 60, 30);

                String pname = "【" + msgData.senderName + "】";
                if (GameScene.Get() != null)
                {
                    Transform selfTrans = GameScene.Get().m_Canvas.FindChild("DialogBox/down");
                    Transform opponentTrans = GameScene.Get().m_Canvas.FindChild("DialogBox/up");
                    // Bubbles in the fighters' own dialog boxes drop the name prefix and use a
                    // larger border.
                    if (trans == selfTrans || trans == opponentTrans)
                    {
                        pname = "";
                        dyLabel.m_Border = new Vector4(80, 112, 80, 112);
                    }
                }

                String text = pname + msgData.msg;
                if (msgData.msgType == (int)ChatBox.MessageType.LocalSound)
                {
                    text = Util.GetString(msgData.msg);
                }
                else if (msgData.msgType == (int)ChatBox.MessageType.Deck)
                {
                    text = "[" + msgData.senderName + "]分享了卡组【" + msgData.msg + "】";
                }
                else if (msgData.voiceKey.Length > 1)
                {
                    text = pname + "(语音消息)";
                }
                dyLabel.SetString(text, MyColor.brown, 400);
                // Texts longer than 15 characters stay 5.5 seconds instead of 3.5.
                float time = 3.5f;
                if (text.Length > 15)
                {
                    time = 5.5f;
                }

                obj.transform.localPosition = pos;
				// The bubble starts at zero scale and tweens to the anchor's scale over 0.3
				// seconds.
				obj.transform.localScale = new Vector3(0,0,0);
                obj.transform.DOScaleX(size.x,0.3f);
                obj.transform.DOScaleY(size.y,0.3f);
                showSelf.AddTrans(obj, time);//传入变化
            }
        }

    }
}
