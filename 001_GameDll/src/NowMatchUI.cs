/*
 * Drives the match-entry screen for a match mode. Init binds the buttons and collects two groups
 * of widgets. UpdateUI shows one group or the other depending on whether the local player's match
 * deck has any cards, and refreshes the win streak, ten-win ratio, remaining losses, reward chest,
 * queue state and fee display. UpdateEntryNode shows the entry panel only while the player is not
 * enrolled. The button handlers write single-opcode packets through the client connection.
 * OnMatchRequestResult is the point where the queued state is switched on after a request. Init
 * must run before any refresh, because UpdateUIByStatus uses the start and cancel buttons that
 * Init looks up.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using GamePlugin;

namespace GameDll
{
    public class NowMatchUI : UiBase
    {
        private Transform m_Btn_Start;
        private Transform m_Btn_Cancel;
        /// <summary>
        /// Chooses which deck GetNowMatchDeck returns and is passed on to DeckUI when editing the
        /// deck.
        /// </summary>
        public ESceneType m_SceneType = ESceneType.NowMatch;

        //方便控制UI显隐
        public ArrayList m_Transforms_NotEnroll = new ArrayList();
        public ArrayList m_Transforms_HasEnroll = new ArrayList();

        MatchAnimation m_MatchAnim = new MatchAnimation();

        public NowMatchUI()
        {
        }

        /// <summary>
        /// Returns null when no UI is registered under the NowMatch tag or when the registered one
        /// is not a NowMatchUI, because of the as cast.
        /// </summary>
        public static NowMatchUI GetInstance()
        {
            NowMatchUI ret = UiMgr.GetInstance().GetUiByTag(EUiTag.NowMatch) as NowMatchUI;
            return ret;
        }

        /// <summary>
        /// The tag and style are ignored, and a bare instance is returned.
        /// </summary>
        public static NowMatchUI Create(EUiTag tag, UiOpenOptionAndStyle style)
        {
            NowMatchUI ret = new NowMatchUI();
            return ret;
        }

        /// <summary>
        /// Hides the base GetObject with new, so only calls through a NowMatchUI reference get this
        /// version. It returns the "RectMask/Root" child when present, otherwise the root object,
        /// and null when the base object is null.
        /// </summary>
        public new GameObject GetObject()
        {
            GameObject obj = base.GetObject();
            if (obj == null)
            {
                return null;
            }
            Transform node = obj.transform.FindChild("RectMask/Root");
            if (node == null)
            {
                return obj;
            }
            else
            {
                return node.gameObject;
            }
        }

        public override void Init()
        {
            // All later lookups in Init are relative to this node, which may be the inner Root
            // rather than the UI root.
            GameObject obj = GetObject();
            m_MatchAnim.SetObject(obj);

            UiUtil.BtnAddOnClickListener(obj.transform, "Btn_Back", OnBack);
            UiUtil.BtnAddOnClickListener(obj.transform.FindChild("EntryNode"), "Btn_Close", OnBack);
            UiUtil.BtnAddOnClickListener(obj.transform.FindChild("EntryNode"), "Btn_Entry", OnEntry);

            m_Transforms_NotEnroll.Add(obj.transform.FindChild("Image_RewardBaoxiang"));
            m_Transforms_HasEnroll.Add(obj.transform.FindChild("Image_CurReward"));
            m_Transforms_HasEnroll.Add(obj.transform.FindChild("Btn_EditDeck"));
            m_Transforms_HasEnroll.Add(obj.transform.FindChild("Btn_Start"));
            m_Transforms_HasEnroll.Add(obj.transform.FindChild("Btn_Giveup"));
            m_Transforms_HasEnroll.Add(obj.transform.FindChild("PlayCount"));

            UiUtil.BtnAddOnClickListener(obj.transform, "Btn_EditDeck", OnEditDeck);
            UiUtil.BtnAddOnClickListener(obj.transform, "Btn_Start", OnStart);
            UiUtil.BtnAddOnClickListener(obj.transform, "Btn_Giveup", OnGiveup);
            UiUtil.BtnAddOnClickListener(obj.transform, "Btn_Cancel", OnCancel);
            UiUtil.BtnAddOnClickListener(obj.transform, "Btn_Help", OnHelp);
            UiUtil.BtnAddOnClickListener(obj.transform, "EntryNode/Btn_Help", OnHelp);
            Transform baoxiangNode = obj.transform.FindChild("Image_CurReward/Bg_baoxiang");
            // Pressing the chest shows the reward preview. Releasing it hides the preview and
            // sends a reward request, so every press-and-release sends one packet.
            EventTriggerListener.Get(baoxiangNode.gameObject).onDown = delegate (GameObject a) {
                ShowRewardPreview(baoxiangNode);
            };
            EventTriggerListener.Get(baoxiangNode.gameObject).onUp = delegate (GameObject a) {
                HideRewardPreview(baoxiangNode);
                OnClick_GetReward();
            };

            // These two lookups must come before UpdateUI below, because UpdateUIByStatus
            // dereferences both buttons.
            m_Btn_Start = obj.transform.FindChild("Btn_Start");
            m_Btn_Cancel = obj.transform.FindChild("Btn_Cancel");
            obj.transform.FindChild("Btn_Giveup").gameObject.SetActive(Application.isEditor);

            UiUtil.SetText(obj.transform.FindChild("EntryNode/Fee_Money"), "Text_Num", "X" + ValueConfigs.GetInstance().m_NowMatchEntryFee);

            // The entry panel starts hidden. UpdateEntryNode decides later whether to show it.
            GetObject().transform.FindChild("EntryNode").gameObject.SetActive(false);
            // false selects the first-open path, which defers the chest reveal and the entry panel
            // to m_juanzhouOpenedCallBack.
            UpdateUI(false);

            // 发送领取首次奖励的宝箱
            if (!Player.GetLocalPlayer().HasFlag((uint)EPlayerFlag.HasGetFreeNowTicket))
            {
                // Sent on each Init while the player still lacks the free-ticket flag. Setting the
                // flag is not done here.
                ClientConnection connection = NetFramework.GetInstance().GetClientConnection();
                connection.BeginWritePacket((ushort)EDataSyncPacket.GetFreeNowTicket);
                connection.EndPacket();
            }
        }

        public void ShowRewardPreview(Transform baoxiangNode)
        {
            // The preview list is chosen by the player's current win count, so it changes as wins
            // accumulate.
            List<MultiItemData> rewardList = ValueConfigs.GetInstance().GetNowMatchRewardByWinCount(Player.GetLocalPlayer().m_NowWinCount);
            UiUtil.ShowPackagePreview(baoxiangNode, rewardList, true, true);
        }

        public void HideRewardPreview(Transform baoxiangNode)
        {
            UiUtil.HidenPackagePreview();
        }

        /// <summary>
        /// Returns null for any scene type other than NowMatch and Now8Match.
        /// </summary>
        public NowMatchDeck GetNowMatchDeck()
        {
            if (m_SceneType == ESceneType.NowMatch)
            {
                return Player.m_LocalPlayer.m_NowMatchDeck;
            }
            else if (m_SceneType == ESceneType.Now8Match)
            {
                return Player.m_LocalPlayer.m_Now8MatchDeck;
            }
            else
            {
                return null;
            }
        }

        public void UpdateMoney()
        {
            UiUtil.UpdateMoneyNumAll(GetObject().transform.FindChild("EntryNode"));
            // Owning at least one ticket switches the fee display to tickets. Each ticket widget
            // and its money counterpart are always set opposite to each other.
            bool isHaveTicket = Player.GetLocalPlayer().m_Bag.GetItemCount((ushort)EItemId.NowTicket) > 0;
            GetObject().transform.FindChild("EntryNode/TicketNum").gameObject.SetActive(isHaveTicket);
            GetObject().transform.FindChild("EntryNode/MoneyNum").gameObject.SetActive(!isHaveTicket);
            GetObject().transform.FindChild("EntryNode/Fee_Ticket").gameObject.SetActive(isHaveTicket);
            GetObject().transform.FindChild("EntryNode/Fee_Money").gameObject.SetActive(!isHaveTicket);
        }

        public void UpdateUI(bool isNotInit = true)
        {
            GameObject obj = GetObject();
            // The player counts as enrolled as soon as the selected deck's card map holds any
            // entry.
            bool hasEntry = GetNowMatchDeck().m_CardMap.Count > 0;

            for (int i = 0; i < m_Transforms_NotEnroll.Count; i++)
            {
                if (m_Transforms_NotEnroll[i] != null)
                {
                    ((Transform)m_Transforms_NotEnroll[i]).gameObject.SetActive(!hasEntry);
                }
            }
            for (int i = 0; i < m_Transforms_HasEnroll.Count; i++)
            {
                if (m_Transforms_HasEnroll[i] != null)
                {
                    ((Transform)m_Transforms_HasEnroll[i]).gameObject.SetActive(hasEntry);
                }
            }

            MatchInfo info = Player.m_LocalPlayer.m_MatchInfos[(int)EMatchType.Now];
            //战绩
            string word = info.m_WinStreakCount + "连胜";
            UiUtil.SetText(obj.transform.Find("Image_ZhanjiBg"), "Text_Zhanji", word);

            //十胜率
            word = info.GetTenWinCount() + "/" + info.GetTotalTenWinCount() + "";
            // With no counted games the text is "0" instead of "0/0". Otherwise it reads
            // won/total, for example 3/5.
            if (info.GetTotalTenWinCount() == 0)
            {
                word = "0";
            }
            UiUtil.SetText(obj.transform.Find("Image_JifenBg"), "Text_Jifen", word);

            //失败次数
            int count = ValueConfigs.GetInstance().m_NowMatchMaxLoseCount - Player.m_LocalPlayer.m_NowLoseCount;
            for (int i = ValueConfigs.GetInstance().m_NowMatchMaxLoseCount; i >= 1; i--)
            {
                bool active = count >= i;
                obj.transform.FindChild("PlayCount").FindChild("Count" + i).gameObject.SetActive(active);
            }

            //宝箱条
            word = Player.m_LocalPlayer.m_NowWinCount + "";
            UiUtil.SetText(obj.transform.Find("Image_CurReward"), "Text", word);
            
            UpdateUIByStatus(Player.GetLocalPlayer().HasStatus(EPlayerStatus.NowQueue));

            UpdateMoney();

            // 关闭UI不重刷界面
            if (isNotInit)
            {
                UpdateEntryNode();
            }
            else
            {
                Transform baoxiangNode = GetObject().transform.FindChild("Image_CurReward/Bg_baoxiang/baoxiang");
                baoxiangNode.gameObject.SetActive(false);
                UiUtil.SafeActiveObject(GetObject().transform.FindChild("bg_duizhan"), false);
                UiUtil.SafeActiveObject(GetObject().transform.FindChild("bg_duizhan1"), false);
                m_juanzhouOpenedCallBack = delegate () {
                    baoxiangNode.gameObject.SetActive(true);
                    foreach (Material item in baoxiangNode.Find("bottom").GetComponent<MeshRenderer>().materials)
                    {
                        item.color = new Color(1, 1, 1, 0);
                        item.DOFade(1, 0.3f);
                    }
                    foreach (Material item in baoxiangNode.Find("top").GetComponent<MeshRenderer>().materials)
                    {
                        item.color = new Color(1, 1, 1, 0);
                        item.DOFade(1, 0.3f);
                    }
                    UpdateEntryNode();

                    UpdateUIByStatus(Player.GetLocalPlayer().HasStatus(EPlayerStatus.NowQueue));
                };
            }

            // An invalid deck only grays the start button. The click still reaches OnStart, which
            // repeats the check through m_IsValid.
            UiUtil.SetImageGrayStyle(obj.transform.Find("Btn_Start").gameObject, !GetNowMatchDeck().m_Deck.IsValid());

            // The chest's can-open effect shows once losses reach the loss cap or wins reach the
            // win cap.
            bool needPlayer = Player.m_LocalPlayer.m_NowLoseCount >= ValueConfigs.GetInstance().m_NowMatchMaxLoseCount || Player.m_LocalPlayer.m_NowWinCount >= ValueConfigs.GetInstance().m_NowMatchMaxWinCount;
            obj.transform.Find("Image_CurReward/Bg_baoxiang/baoxiang/CanOpenEffect").gameObject.SetActive(needPlayer);
        }

        public void UpdateEntryNode()
        {
            //先更新ui（可能报名）
            if (GetNowMatchDeck().m_CardMap.Count > 0 || PopUIMgr.GetInstance().HasUIByName("NowMacthRewardUI"))
            {
                GetObject().transform.FindChild("EntryNode").gameObject.SetActive(false);
                return;
            }
            GetObject().transform.FindChild("EntryNode").gameObject.SetActive(true);
        }

        public void UpdateUIByStatus(bool isQueue)
        {
            // Start and cancel are always in opposite states. Both sides of the match animation
            // are refreshed on every call, and the finder node is always hidden here.
            m_Btn_Start.gameObject.SetActive(!isQueue);
            m_Btn_Cancel.gameObject.SetActive(isQueue);
            m_MatchAnim.SetPlayInfor(GetObject().transform.FindChild("MatchNode/Left"), Player.GetLocalPlayer());
            m_MatchAnim.InitRandomPlayerInfor(GetObject().transform.FindChild("MatchNode/Right"));
            GetObject().transform.FindChild("MatchNode/Finder").gameObject.SetActive(false);
            if (isQueue)
            {
                m_MatchAnim.StartMatching();
            }
            else
            {
                m_MatchAnim.StopMatching();
            }
            UiUtil.SafeActiveObject(GetObject().transform.FindChild("bg_duizhan"), isQueue);
            UiUtil.SafeActiveObject(GetObject().transform.FindChild("bg_duizhan1"), !isQueue);
            bool isCanStart = true;
            DateTime dateTime = DateTime.Now;
            // The local time is encoded as HHMM, so 14:05 becomes 1405. The bounds are inclusive:
            // with an end of 2200, 22:00 is allowed and 22:01 grays the button.
            int curTime = dateTime.Hour * 100 + dateTime.Minute;
            if (curTime < ValueConfigs.GetInstance().m_NowMatchBeginTime ||
                curTime > ValueConfigs.GetInstance().m_NowMatchEndTime)
            {
                isCanStart = false;
            }
            // Outside the time window the button is only grayed, and it still receives clicks.
            UiUtil.SetImageGrayStyle(m_Btn_Start.gameObject, !isCanStart);
        }

        public void OnBack()
        {
            // Stops the match animation before navigating back, then hides the entry panel, chest
            // and backgrounds so the next open starts hidden.
            ShowMactchAnimation(false);
            GetObject().transform.Find("EntryNode").gameObject.SetActive(false);
            MainClickbtn.OnBack(EUiTag.NowMatch);
            GetObject().transform.FindChild("Image_CurReward/Bg_baoxiang/baoxiang").gameObject.SetActive(false);
            UiUtil.SafeActiveObject(GetObject().transform.FindChild("bg_duizhan"), false);
            UiUtil.SafeActiveObject(GetObject().transform.FindChild("bg_duizhan1"), false);
        }

        public void OnOpenDeck()
        {
            DeckUI.CreateArg arg = new DeckUI.CreateArg(m_SceneType);
            arg.m_ShowLibraryInfo = true;
            UiMgr.GetInstance().OpenUi(EUiTag.Deck, UiOpenOptionAndStyle.OPEN_FULL_SCENE_WITH_ARG(arg, ELayerTag.UnTaged), null, null);
        }

        /// <summary>
        /// Sends an entry request with no payload. This handler changes nothing on screen.
        /// </summary>
        public void OnEntry()
        {
            ClientConnection connection = NetFramework.GetInstance().GetClientConnection();
            connection.BeginWritePacket((ushort)EMatchPacket.C2W_NowMatchEntry);
            connection.EndPacket();
        }

        /// <summary>
        /// The argument is ignored, and the deck editor opens without the library info flag that
        /// OnOpenDeck sets.
        /// </summary>
        public void OnEditDeckWithArg(object arg)
        {
            UiMgr.GetInstance().OpenUi(EUiTag.Deck, UiOpenOptionAndStyle.OPEN_FULL_SCENE_WITH_ARG(new DeckUI.CreateArg(m_SceneType), ELayerTag.UnTaged), null, null);
        }

        private void OnEditDeck()
        {
            OnEditDeckWithArg(null);
        }

        /// <summary>
        /// Rejects an invalid deck with a tip. If the player is queued in the ladder mode, it asks
        /// for confirmation, and confirming calls OnStartConfirm. Otherwise it sends the request at
        /// once.
        /// </summary>
        public void OnStart()
        {
            if (!GetNowMatchDeck().m_Deck.m_IsValid)
            {
                MessageBox.ShowUpTipString("牌组无效，请重新编辑");
                return;
            }

            if (Player.GetLocalPlayer().HasStatus(EPlayerStatus.LadderQueue))
            {
                MessageBox.Show(new MessageBoxArg("OpTip", "操作确认", @"需要先放弃其他玩法的匹配,才能匹配仙魔道场.是否继续匹配仙魔道场?", "确定", OnStartConfirm, "取消"));
                return;
            }
            OnStartConfirm(null);
        }

        public void OnStartConfirm(object arg)
        {
            ClientConnection connection = NetFramework.GetInstance().GetClientConnection();
            connection.BeginWritePacket((ushort)EMatchPacket.C2W_NowMatchRequest);
            connection.EndPacket();
        }

        /// <summary>
        /// The match animation stops as soon as the dialog opens, whether or not the give-up is
        /// confirmed.
        /// </summary>
        public void OnGiveup()
        {
            MessageBox.Show(new MessageBoxArg("操作确认", "是否放弃剩余机会?", "确定", OnGiveupConfirm, "取消"));
            ShowMactchAnimation(false);
        }

        private void OnGiveupConfirm(object arg)
        {
            ClientConnection connection = NetFramework.GetInstance().GetClientConnection();
            connection.BeginWritePacket((ushort)EMatchPacket.C2W_NowMatchGiveup);
            connection.EndPacket();
        }

        /// <summary>
        /// The UI switches back to the idle state right after sending, without waiting for a server
        /// reply.
        /// </summary>
        public void OnCancel()
        {
            ClientConnection connection = NetFramework.GetInstance().GetClientConnection();
            connection.BeginWritePacket((ushort)EMatchPacket.C2W_NowMatchCancel);
            connection.EndPacket();
            UpdateUIByStatus(false);
            ShowMactchAnimation(false);
        }

        private void OnClick_GetReward()
        {
            ClientConnection connection = NetFramework.GetInstance().GetClientConnection();
            connection.BeginWritePacket((ushort)EMatchPacket.NowMatchGetReward);
            connection.EndPacket();
        }

        public void OnHelp()
        {
            UiMgr.GetInstance().OpenUi(EUiTag.Help, UiOpenOptionAndStyle.OPEN_FULL_SCENE_WITH_ARG(EHelpOpenTag.EOpenXianMo, ELayerTag.UnTaged));
        }

        /// <summary>
        /// Only result 1 counts as success and enters the queued state with the animation. Any
        /// other value restores the idle buttons and shows errInfo.
        /// </summary>
        public void OnMatchRequestResult(int result, string errInfo)
        {
            if (result == 1)
            {
                UpdateUIByStatus(true);
                ShowMactchAnimation(true);
                return;
            }
            UpdateUIByStatus(false);
            MessageBox.ShowNormalTip(Util.GetString("Prompt"), errInfo);
        }

        private void ShowMactchAnimation(bool show)
        {
            // Showing enables the animator. Hiding disables it and then plays the
            // "NowMatchUI_Cancel" state. A missing Animator makes both steps no-ops.
            Animator baseAnimatior = GetObject().GetComponent<Animator>();
            if (baseAnimatior != null)
            {
                baseAnimatior.enabled = show;
            }
            if (!show && baseAnimatior != null)
            {
                baseAnimatior.Play("NowMatchUI_Cancel");
            }
        }

        private void ShowMatchResult(uint headIconId, string name)
        {
            ShowMactchAnimation(false);
        }

        /// <summary>
        /// After the base call, showing this UI also activates the hall scene object when one
        /// exists. Hiding leaves the hall object untouched.
        /// </summary>
        public override void SetActive(bool active)
        {
            base.SetActive(active);
            GameObject obj = HallScene.GetInstance().GetObject();
            if (active && obj != null)
            {
                obj.SetActive(true);
            }
        }
    }
}
