/*
 * Runs an entry screen where the local player joins or leaves a match queue, checks a champion
 * reward, and sees how many players are queued. Init binds the buttons under the prefab's Root
 * child and caches the entry and cancel transforms that UpdateUI and UpdateUIByStatus toggle, so
 * those methods need Init to have run first. Join, cancel, reward and queue-count requests go out
 * as packets through the client connection. The entry result handler redraws the buttons from the
 * local player's statuses. The static s_QueuePlayerNum is only read here, to fill the queue-count
 * label, while a coroutine re-requests queue data every five seconds.
 */
namespace GameDll
{
    using GamePlugin;
    using System.Collections;
    using UnityEngine;
    using UnityEngine.UI;

    public class NewPlayerLadderMatchEntryUI : UiBase
    {
        /// <summary>
        /// Both button transforms stay null until Init finds them, so UpdateUIByStatus throws a
        /// null reference if it is called before Init.
        /// </summary>
        private Transform m_Btn_Entry;
        private Transform m_Btn_Cancel;
        /// <summary>
        /// Cast to uint and written as the only payload of the queue-info request packet.
        /// </summary>
        public ESceneType m_SceneType = ESceneType.NewPlayerLadder;
        /// <summary>
        /// Static, so every instance shows the same count; a value of zero blanks the count label
        /// instead of showing "0".
        /// </summary>
        public static int s_QueuePlayerNum;

        public NewPlayerLadderMatchEntryUI()
        {
        }

        /// <summary>
        /// Polls forever in five-second steps, waiting before the first send. Each round it looks
        /// up the screen by tag instead of using this instance, so the loop ends on its own once no
        /// initialised screen is registered under that tag.
        /// </summary>
        private System.Collections.IEnumerator AutoSendQueuePlayerInfosRequest()
        {
            while (true)
            {
                yield return new WaitForSeconds(5f);
                NewPlayerLadderMatchEntryUI ui = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.NewPlayerLadderMatch) as NewPlayerLadderMatchEntryUI;
                if (ui == null)
                {
                    break;
                }
                ui.SendQueuePlayerInfosRequest();
            }
        }

        /// <summary>
        /// Factory that ignores both tag and style; the scene type keeps its field default.
        /// </summary>
        public static NewPlayerLadderMatchEntryUI Create(EUiTag tag, UiOpenOptionAndStyle style)
        {
            return new NewPlayerLadderMatchEntryUI();
        }

        public static NewPlayerLadderMatchEntryUI GetInstance()
        {
            return (UiMgr.GetInstance().GetUiByTag(EUiTag.NewPlayerLadderMatch) as NewPlayerLadderMatchEntryUI);
        }

        /// <summary>
        /// Returns the child named Root when present, otherwise the base object, and null when the
        /// base object is null. Because this method hides the base one rather than overriding it,
        /// code calling through a UiBase reference gets the base object, not Root.
        /// </summary>
        public GameObject GetObject()
        {
            GameObject obj2 = base.GetObject();
            if (obj2 != null)
            {
                Transform root = obj2.transform.FindChild("Root");
                return ((root == null) ? obj2 : root.gameObject);
            }
            return null;
        }

        public override void Init()
        {
            GameObject obj2 = this.GetObject();
            // The close button gets two handlers: a click closes the screen and a pointer-down
            // plays the sway animation in OnCloseDown.
            UiUtil.BtnAddOnClickListener(obj2.transform, "Button_Close", new OnClickHandler(this.OnBack), true, true);
            EventTriggerListener.Get(this.GetObject().transform.Find("Button_Close").gameObject).onDown = new OnClickHandlerParameter(this.OnCloseDown);
            UiUtil.BtnAddOnClickListener(obj2.transform, "Button_Entry", new OnClickHandler(this.OnEntry), true, true);
            UiUtil.BtnAddOnClickListener(obj2.transform, "Button_Cancel", new OnClickHandler(this.OnCancel), true, true);
            UiUtil.BtnAddOnClickListener(obj2.transform, "Button_Help", new OnClickHandler(this.OnClick_Help), true, true);
            this.m_Btn_Entry = obj2.transform.Find("Button_Entry");
            this.m_Btn_Cancel = obj2.transform.Find("Button_Cancel");
            // Must come after the two Find calls above, because UpdateUIByStatus toggles the
            // cached transforms.
            this.UpdateUI();
            if (!this.m_NoOpenAnim)
            {
                UiUtil.SetChildrenFadeIn(obj2, 0.4f);
            }
            // Shows the last stored count right away, because the first poll only fires after five
            // seconds.
            this.UpdateQueuePlayerInfos();
            Util.StartCoroutineEx(null, this.AutoSendQueuePlayerInfosRequest());
            this.AutoSendQueuePlayerInfosRequest();
            // The reward is considered only while the local player lacks flag 0x40000. If the
            // champion count in match slot 9 meets the configured count, the claim packet goes out
            // at once. Failing that, reaching the configured ladder level shows a one-button
            // dialog whose button sends the same packet through OnGetReward.
            if (!Player.GetLocalPlayer().HasFlag(0x40000))
            {
                if (Player.GetLocalPlayer().m_MatchInfos[9].GetTotalChampionCount() >= ValueConfigs.GetInstance().m_NewPlayerMatchChampionCount)
                {
                    ClientConnection clientConnection = NetFramework.GetInstance().GetClientConnection();
                    clientConnection.BeginWritePacket(0x849);
                    clientConnection.EndPacket();
                }
                else if (Player.GetLocalPlayer().GetMaxLadderLvl() >= ValueConfigs.GetInstance().m_NewPlayerMatchLadderLvlLimit)
                {
                    MessageBox.Show(new MessageBoxArg("", Util.GetString("NewPlayerLadderRewardTip"), "直接领取", new UnityActionParameter(this.OnGetReward), "", null));
                }
            }
        }

        public void OnBack()
        {
            UiMgr.GetInstance().CloseUi(this.m_UiTag);
        }

        /// <summary>
        /// Cancelling takes two steps: this only opens a confirmation dialog, and the packet is
        /// sent by OnCancelConfirm.
        /// </summary>
        public void OnCancel()
        {
            MessageBox.Show(new MessageBoxArg("OpTip", "操作确认", "是否取消本次报名?", "确定", new UnityActionParameter(this.OnCancelConfirm), "取消", null));
        }

        /// <summary>
        /// The buttons reset to the idle layout only when EndPacket returns true. A false result
        /// leaves the screen unchanged until the server's status arrives.
        /// </summary>
        public void OnCancelConfirm(object arg)
        {
            ClientConnection clientConnection = NetFramework.GetInstance().GetClientConnection();
            clientConnection.BeginWritePacket(0x845);
            if (clientConnection.EndPacket())
            {
                this.UpdateUIByStatus(false, false);
                this.UpdateQueuePlayerInfos();
            }
        }

        public void OnClick_Help()
        {
            UiMgr.GetInstance().OpenUi(EUiTag.Help, UiOpenOptionAndStyle.OPEN_FULL_SCENE_WITH_ARG(EHelpOpenTag.ENewPlayerLadder, ELayerTag.UnTaged), null, null);
        }

        public void OnCloseDown(GameObject obj)
        {
            this.GetObject().transform.Find("Back_zhuanshi").GetComponent<Animation>().Play("Sway");
        }

        public void OnEditDeck()
        {
        }

        /// <summary>
        /// Checks run in a fixed order: enough money for the fee, then at least one valid deck,
        /// then whether the player holds the other queue statuses. In that last case a confirmation
        /// dialog routes to OnEntryConfirm; otherwise it is called directly.
        /// </summary>
        public void OnEntry()
        {
            if (Player.GetLocalPlayer().m_Money < ValueConfigs.GetInstance().m_NewPlayerMatchEntryFee)
            {
                BuyTipUI.ShowBuyMoneyTip();
            }
            else if (Player.GetLocalPlayer().m_Decks.GetAValidDeck() == null)
            {
                MessageBox.ShowUpTipString("至少需要一个有效牌组", true, 0);
            }
            else if (Player.GetLocalPlayer().HasStatus(EPlayerStatus.NowQueue | EPlayerStatus.LadderQueue))
            {
                MessageBox.Show(new MessageBoxArg("OpTip", "操作确认", "需要先放弃其他玩法的匹配,才能匹配新手赛.是否继续匹配新手赛?", "确定", new UnityActionParameter(this.OnEntryConfirm), "取消", null));
            }
            else
            {
                this.OnEntryConfirm(null);
            }
        }

        /// <summary>
        /// Re-checks money because the confirmation dialog can stay open while the balance changes.
        /// The deck at the player's default index is preferred; if that index yields null, any
        /// valid deck is used instead. Its index is the only payload of the join packet.
        /// </summary>
        public void OnEntryConfirm(object arg)
        {
            if (Player.GetLocalPlayer().m_Money < ValueConfigs.GetInstance().m_NewPlayerMatchEntryFee)
            {
                BuyTipUI.ShowBuyMoneyTip();
            }
            else
            {
                Deck deckByIndex = Player.GetLocalPlayer().m_Decks.GetDeckByIndex(Player.GetLocalPlayer().m_Decks.m_DefaultNewPlayerLadderDeckIndex);
                if (deckByIndex == null)
                {
                    deckByIndex = Player.GetLocalPlayer().m_Decks.GetAValidDeck();
                }
                if (deckByIndex == null)
                {
                    MessageBox.ShowUpTipString("至少需要一个有效牌组", true, 0);
                }
                else
                {
                    ClientConnection clientConnection = NetFramework.GetInstance().GetClientConnection();
                    clientConnection.BeginWritePacket(0x843).Write(deckByIndex.m_DeckIndex);
                    clientConnection.EndPacket();
                }
            }
        }

        /// <summary>
        /// Sends the same claim packet that Init sends automatically when the champion threshold is
        /// met.
        /// </summary>
        private void OnGetReward(object arg)
        {
            ClientConnection clientConnection = NetFramework.GetInstance().GetClientConnection();
            clientConnection.BeginWritePacket(0x849);
            clientConnection.EndPacket();
        }

        /// <summary>
        /// Both branches redraw from the player's current queue and matching statuses, so the
        /// buttons follow the server state either way. A non-1 result also shows the localized text
        /// looked up by errInfo.
        /// </summary>
        public void OnNewPlayerEntryResult(int result, string errInfo)
        {
            if (result == 1)
            {
                this.UpdateUIByStatus(Player.GetLocalPlayer().HasStatus(EPlayerStatus.NewPlayerLadderQueue), Player.GetLocalPlayer().HasStatus(EPlayerStatus.NewPlayerLadderMatching));
            }
            else
            {
                this.UpdateUIByStatus(Player.GetLocalPlayer().HasStatus(EPlayerStatus.NewPlayerLadderQueue), Player.GetLocalPlayer().HasStatus(EPlayerStatus.NewPlayerLadderMatching));
                MessageBox.ShowNormalTip("错误", Util.GetString(errInfo), "__MessageBoxNormalTip__");
            }
        }

        private void SendQueuePlayerInfosRequest()
        {
            ClientConnection clientConnection = NetFramework.GetInstance().GetClientConnection();
            clientConnection.BeginWritePacket(0x835).Write((uint) this.m_SceneType);
            clientConnection.EndPacket();
        }

        public void UpdateQueuePlayerInfos()
        {
            // For example, a count of 12 shows "当前报名人数:12", while 0 shows an empty label.
            this.GetObject().transform.FindChild("Text_QueuePlayerNum").GetComponent<Text>().text = (s_QueuePlayerNum == 0) ? "" : ("当前报名人数:" + s_QueuePlayerNum.ToString());
        }

        public void UpdateUI()
        {
            GameObject gameObject = this.GetObject();
            bool isQueue = Player.GetLocalPlayer().HasStatus(EPlayerStatus.NewPlayerLadderQueue);
            bool isMatching = Player.GetLocalPlayer().HasStatus(EPlayerStatus.NewPlayerLadderMatching);
            this.UpdateUIByStatus(isQueue, isMatching);
            // Uses slot 9, the same match info that Init tests for the champion reward.
            MatchInfo info = Player.GetLocalPlayer().m_MatchInfos[9];
            UiUtil.SetText(gameObject.transform, "Text_EntryCount", "夺冠总次数:" + info.GetTotalChampionCount());
            UiUtil.UpdateMoneyNum(this.GetObject().transform, EMoneyType.Money);
        }

        /// <summary>
        /// The states map as follows. Idle shows entry and hides cancel, with the fee label shown
        /// only for a fee above 0. Queued shows cancel only. Matching without queued hides both
        /// buttons. Any busy state hides the fee label.
        /// </summary>
        public void UpdateUIByStatus(bool isQueue, bool isMatching)
        {
            this.m_Btn_Entry.gameObject.SetActive(!isQueue && !isMatching);
            this.m_Btn_Cancel.gameObject.SetActive(isQueue);
            if (isQueue || isMatching)
            {
                this.GetObject().transform.FindChild("Text_EntryFee").gameObject.SetActive(false);
            }
            else
            {
                this.GetObject().transform.FindChild("Text_EntryFee").gameObject.SetActive(ValueConfigs.GetInstance().m_NewPlayerMatchEntryFee > 0);
            }
        }
    }
}
