/*
 * Drives one chat input bar. Init binds the child buttons under the given root and must run after
 * m_Channel is set, because the channel picks the title, the send cooldown and whether deck
 * sharing is shown. Text goes through OnSendTextMsg, which applies the cooldown, length rules, a
 * test-command hook and world-channel limits before handing it to ChatBox. Voice input only
 * toggles ChatBox's recording flag and a cancel flag that OnSendVoiceMsg reads later. The face
 * panel belongs to ChatBox and is moved under this bar when opened.
 */
using System;
using System.Collections.Generic;
using GamePlugin;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


namespace GameDll
{
    public class ChatInputOpter
    {
        public EChatChannel m_Channel;

        public Transform m_Root;

        public Transform m_VoiceBtn;
        public Transform m_VoiceTip;
        public Text m_VoiceTipText;

        /// <summary>
        /// Time.time of the last completed text send; IsInCD measures from it.
        /// </summary>
        private float m_SendTimer;
        /// <summary>
        /// Seconds between text sends; Init resets it to 3, or 5 for the world and all channels.
        /// </summary>
        private float m_SendCD = 3;

        public InputField m_InputField;
        /// <summary>
        /// Set when a voice press ends outside the button; OnSendVoiceMsg then drops the recording.
        /// </summary>
        private bool m_CancelSendVoice;
        private float m_VoiceCounter;

        public void Init(Transform root)
        {
            m_Root = root;

            m_VoiceBtn = root.FindChild("RecondBtn");
            m_VoiceTip = m_VoiceBtn.FindChild("MicTip");
            m_VoiceTipText = m_VoiceTip.FindChild("Text").GetComponent<Text>();
            EventTriggerListener.Get(m_VoiceBtn.gameObject).onDown = OnVoiceBtnDown;
            EventTriggerListener.Get(m_VoiceBtn.gameObject).onUp = OnVoiceBtnUp;

            UiUtil.BtnAddOnClickListener(m_Root, "SendBtn", OnSendTextMsg);
            UiUtil.BtnAddOnClickListener(m_Root, "FaceBtn", OnOpenFace);
            UiUtil.BtnAddOnClickListener(m_Root, "InputTypeBtn", OnInputType);
            UiUtil.BtnAddOnClickListener(m_Root, "DeckBtn", OnOpenDecks);

            m_InputField = m_Root.FindChild("InputField").GetComponent<InputField>();

            Transform title_channel = m_Root.Find("Channel");

            m_SendCD = 3.0f;

            // Deck sharing is shown by default and hidden only for the battle channel.
            m_Root.Find("DeckBtn").gameObject.SetActive(true);
            if (m_Channel == EChatChannel.EChatChannel_All || m_Channel == EChatChannel.EChatChannel_World)
            {
                UiUtil.SetText(title_channel, null, "【世界】");
                m_SendCD = 5.0f;
            }
            else if (m_Channel == EChatChannel.EChatChannel_Battle)
            {
                UiUtil.SetText(title_channel, null, "【战局】");
                m_Root.Find("DeckBtn").gameObject.SetActive(false);
            }

            m_VoiceBtn.FindChild("MicTip").gameObject.SetActive(false);
            m_VoiceBtn.gameObject.SetActive(true);

            // Init always ends in keyboard input mode; OnInputType hides the voice button that was
            // just enabled above.
            OnInputType();
			if (!Util.IsMobilePlatform())
			{
				m_InputField.ActivateInputField();
			}
        }

        private void SetCD()
        {
            m_SendTimer = Time.time;
        }

        private bool IsInCD()
        {
            // Example: on the world channel (5 s) a send at time 10 blocks another until time 15;
            // a blocked attempt shows a tip and does not restart the timer.
            if (Time.time - m_SendTimer < m_SendCD)
            {
                MessageBox.ShowUpTipString("过于频繁,请稍事休息",true,0);
                return true;
            }
            return false;
        }

        public void FaceInit()
        {
            Transform face_root2 = m_Root.FindChild("FaceBtn"); ;
            //表情面板
            ChatBox.GetInstance().m_FacePanelRoot.SetParent(face_root2, false);
            ChatBox.GetInstance().m_FacePanelRoot.localPosition = new Vector3(0, 0, 0);
            ChatBox.GetInstance().m_FacePanelRoot.localScale = new Vector3(1, 1, 1);
            EventTriggerListener.Get(ChatBox.GetInstance().m_FacePanelRoot.FindChild("closeBg").gameObject).
                onClick += OnCloseFacePanel;
            Transform face_panel = ChatBox.GetInstance().m_FacePanelRoot.FindChild("FaceList");
            // Every child of FaceList becomes a face button routed to OnClickSelectFace.
            for (int i = 0; i < face_panel.childCount; i++)
            {
                Transform tran = face_panel.GetChild(i);
                if (tran != null)
                {
                    EventTriggerListener.Get(tran.gameObject).onClick = OnClickSelectFace;
                }
            }

            ChatBox.GetInstance().m_FacePanelRoot.gameObject.SetActive(false);
        }

        private void OnSendTextMsg()
        {
            // The cooldown is checked before any other rule, and only a completed send restarts
            // it.
            if (IsInCD())
            {
                return;
            }
            if (m_InputField.text.Length <= 0)
            {   //文字不能为空
                return;
            }

            // The all channel needs at least two characters.
            if (m_Channel == EChatChannel.EChatChannel_All && m_InputField.text.Length <= 1)
            {
                return;
            }

            // Text starting with @ goes to Test.OnTest without the @; when that returns true
            // nothing is sent.
            if (m_InputField.text.StartsWith("@") && Test.OnTest(m_InputField.text.Substring(1)))
            {
                return;
            }

            string text_send = m_InputField.text;
            if (m_Channel == EChatChannel.EChatChannel_World)
            {
                // World chat is refused below player level 10.
                if (Player.GetLocalPlayer().m_Level <10)
                {
                    MessageBox.ShowUpTipString(Util.GetString("WorldChatLvForbid"), true, 0);
                    return;
                }

                // 防止连续发送相同内容 （用来刷屏的管理方法）
                List<string> list = Player.GetLocalPlayer().m_WorldChatList;
                int nCount = 0;
                // Counts the newest world messages equal to this text, walking back from the end
                // and stopping at the first different one. Example: history ending hi, hi, hi
                // refuses another hi; history ending hi, yo, hi allows it because the count stops
                // at 1.
                for (int i = list.Count - 1; i >= 0; i--)
                {
                    string s = list[i];
                    if (text_send == s)
                    {
                        nCount++;
                        if (nCount >= 3)
                        {
                            MessageBox.ShowUpTipString("不能连续发送相同内容", true, 0);
                            return;
                        }
                    }
                    else
                    {
                        nCount = 0;
                        break;
                    }
                }
                // Only accepted world messages are recorded, before the send itself.
                Player.GetLocalPlayer().m_WorldChatList.Add(text_send);
            }

            ChatBox.GetInstance().OnSendTextMsg(m_Channel, text_send);
            m_InputField.text = "";
            SetCD();
			if (!Util.IsMobilePlatform())
				{
					m_InputField.ActivateInputField();
				}
        }

        public void DeActiveInputField()
        {
            if (m_InputField != null)
            {
                m_InputField.DeactivateInputField();
            }
        }

        public void OnVoiceBtnDown(GameObject obj)
        {
            m_VoiceTip.gameObject.SetActive(true);
            m_VoiceTipText.text = "滑出按钮，取消发送";

            // After 5 seconds, if the tip is still shown, its text warns that recording is about
            // to end; the delayed call is tied to the tip object.
            Util.DelayCall(5.0f, m_VoiceTip.gameObject, () =>
                {
                    if (m_VoiceTip.gameObject.activeInHierarchy)
                    {
                        m_VoiceTipText.text = "录音即将结束";
                    }
                });
            // A new press clears any earlier cancel and marks ChatBox as recording.
            m_CancelSendVoice = false;
            m_VoiceCounter = Time.time;
            ChatBox.GetInstance().m_isRecond = true;
        }

        public void OnVoiceBtnUp(GameObject obj)
        {
            m_VoiceBtn.FindChild("MicTip").gameObject.SetActive(false);
            // When UiUtil.PointIsInRectTransform reports the pointer outside the button, the
            // recording is marked cancelled; the recording flag is cleared either way.
            if (!UiUtil.PointIsInRectTransform(UiMgr.GetInstance().m_MainCanvas.gameObject, obj.transform))
            {
                m_CancelSendVoice = true;
            }
            ChatBox.GetInstance().m_isRecond = false;
        }

        public void OnOpenFace()
        {
            Transform facePanel = m_Root.FindChild("FaceBtn").FindChild("FacePanel");
            // With no FacePanel under FaceBtn yet, FaceInit moves the panel there and the lookup
            // repeats; after that each call toggles its visibility.
            if (facePanel == null)
            {
                FaceInit();
                facePanel = m_Root.FindChild("FaceBtn").FindChild("FacePanel");
            }
            if (facePanel.gameObject.activeSelf)
            {
                facePanel.gameObject.SetActive(false);
                return;
            }

            facePanel.gameObject.SetActive(true);
        }

        public void OnOpenDecks()
        {
            UiMgr.s_SpecialProcessChat = false;
            //! 暂时开放share功能
            DeckSelectUI.CreateArg arg = new DeckSelectUI.CreateArg();
            // The deck picker opens as a popup under the chat box in share mode and reports the
            // chosen deck to OnDeckShare.
            arg.m_OnDeckSelect = OnDeckShare;
            arg.m_IsForShare = true;
            UiOpenOptionAndStyle options = (UiOpenOptionAndStyle)UiOpenOptionAndStyle.CreateStyleWithArg(UiOpenOptionAndStyle.OPEN_POPUP_SCENE, arg);
            options.m_ParentNode = ChatBox.GetInstance().GetObject().transform;
            UiMgr.GetInstance().OpenUi(EUiTag.DeckSelect, options);
        }

        public void OnDeckShare(Deck deck)
        {
            if (deck != null)
            {
                LogUtil.Log("<TODO> DeckMsg Server Porting :  Share Deck");

                bool isHeroOpen = Player.GetLocalPlayer().m_HeroOpen.IsHeroUnlockOrOpen(deck.m_HeroCardId);

                // Only a valid deck whose hero is unlocked or open is shared; a null deck is
                // ignored silently.
                if (!deck.m_IsValid || !isHeroOpen)
                {
                    MessageBox.ShowUpTipString("请选择有效卡组",true,0);
                    return;
                }

                ChatBox.GetInstance().OnSendDeckMsg(m_Channel, deck);
            }
        }

        public void OnClickSelectFace(GameObject obj)
        {
            string txt = obj.name;
            // The face id is the object name minus its first four characters; a name of abcd12
            // appends /12 to the input text.
            string face_id = txt.Substring(4, txt.Length - 4);
            m_InputField.text = m_InputField.text + "/" + face_id;
            OnCloseFacePanel(null);
        }

        public void OnCloseFacePanel(GameObject obj)
        {
            ChatBox.GetInstance().m_FacePanelRoot.gameObject.SetActive(false);
        }

        public void OnInputType()
        {
            // Hides both mode icons and the voice button, then shows the face, send and input
            // controls and the keyboard icon, so this always lands in keyboard mode.
            Transform switch_jianpan = m_Root.FindChild("InputTypeBtn/jianpan");//键盘
            Transform switch_yuyin = m_Root.FindChild("InputTypeBtn/yuyin");//语音

            switch_jianpan.gameObject.SetActive(false);
            switch_yuyin.gameObject.SetActive(false);

            m_VoiceBtn.gameObject.SetActive(false);

            m_Root.FindChild("FaceBtn").gameObject.SetActive(true);
            m_Root.FindChild("SendBtn").gameObject.SetActive(true);
            m_InputField.gameObject.SetActive(true);

            switch_jianpan.gameObject.SetActive(true);
        }

        public void OnPressedReturn()
        {
            // Return only sends when this bar is active in the hierarchy.
            if (m_Root.gameObject.activeInHierarchy)
            {
                OnSendTextMsg();
            }
        }

        public void OnSendVoiceMsg(byte[] zip7Data, float time)
        {
            if (m_CancelSendVoice)
            {
                LogUtil.LogWarning("  USER  Send Voice Canceled>>>>>>>>> ");
                return;
            }

            ChatBox.GetInstance().OnSendVoiceMsg(m_Channel, zip7Data, time);
        }
    }
}
