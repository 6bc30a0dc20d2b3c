/*
 * Runs the entry screen for a timed eight-player match. The screen shows join, cancel,
 * return-to-room and last-record buttons, lifetime placing counts, the rank 1–3 rewards and the
 * daily opening window. Init wires the buttons and caches their transforms before calling
 * UpdateUI, which lays out everything from the local player's statuses, match slot 4 and value
 * configs. Requests go out as packets: join, cancel, queue info, and match detail when a record
 * lacks room data. The static queue count and info list are shared by all instances and read or
 * cleared here. A coroutine re-requests queue info every five seconds while the screen stays
 * initialised under its tag.
 */
namespace GameDll
{
    using GamePlugin;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class Now8MatchEntryUI : UiBase
    {
        /// <summary>
        /// All four transforms stay null until Init; UpdateUI and UpdateUIByStatus dereference
        /// them.
        /// </summary>
        private Transform m_Btn_Cancel;
        private Transform m_Btn_Entry;
        private Transform m_Btn_MatchRecord;
        private Transform m_Btn_OpenNow8MatchUI;
        public ESceneType m_SceneType = ESceneType.Now8Match;
        /// <summary>
        /// Static and shared; this class only clears it, in OnCancelConfirm.
        /// </summary>
        public static List<string> s_QueuePlayerInfos = new List<string>();
        public static int s_QueuePlayerNum;

        public Now8MatchEntryUI()
        {
        }

        /// <summary>
        /// Waits five seconds before each request and resolves the screen by tag every round, so
        /// polling stops once no initialised screen is registered under that tag.
        /// </summary>
        private System.Collections.IEnumerator AutoSendQueuePlayerInfosRequest()
        {
            while (true)
            {
                yield return new WaitForSeconds(5f);
                Now8MatchEntryUI ui = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Now8MatchEntry) as Now8MatchEntryUI;
                if (ui == null)
                {
                    break;
                }
                ui.SendQueuePlayerInfosRequest();
            }
        }

        public static Now8MatchEntryUI Create(EUiTag tag, UiOpenOptionAndStyle style)
        {
            return new Now8MatchEntryUI();
        }

        public static Now8MatchEntryUI GetInstance()
        {
            return (UiMgr.GetInstance().GetUiByTag(EUiTag.Now8MatchEntry) as Now8MatchEntryUI);
        }

        public GameObject GetObject()
        {
            GameObject baseObject = base.GetObject();
            if (baseObject != null)
            {
                Transform root = baseObject.transform.FindChild("Root");
                return ((root == null) ? baseObject : root.gameObject);
            }
            return null;
        }

        public override void Init()
        {
            GameObject uiObject = this.GetObject();
            // Besides closing the screen, the back button plays the sway animation on
            // pointer-down.
            UiUtil.BtnAddOnClickListener(uiObject.transform, "Button_Fanhui", new OnClickHandler(this.OnBack), true, true);
            EventTriggerListener.Get(this.GetObject().transform.Find("Button_Fanhui").gameObject).onDown = new OnClickHandlerParameter(this.OnCloseDown);
            UiUtil.BtnAddOnClickListener(uiObject.transform, "Button_Apply", new OnClickHandler(this.OnEntry), true, true);
            UiUtil.BtnAddOnClickListener(uiObject.transform, "Button_Cancel", new OnClickHandler(this.OnCancel), true, true);
            UiUtil.BtnAddOnClickListener(uiObject.transform, "Button_BackToMatch", new OnClickHandler(this.OnOpenNow8MatchUI), true, true);
            UiUtil.BtnAddOnClickListener(uiObject.transform, "Button_MacthRecord", new OnClickHandler(this.OnClick_MacthRecord), true, true);
            UiUtil.BtnAddOnClickListener(uiObject.transform, "Button_Help", new OnClickHandler(this.OnClick_Help), true, true);
            this.m_Btn_Entry = uiObject.transform.Find("Button_Apply");
            this.m_Btn_Cancel = uiObject.transform.Find("Button_Cancel");
            this.m_Btn_OpenNow8MatchUI = uiObject.transform.Find("Button_BackToMatch");
            this.m_Btn_MatchRecord = uiObject.transform.Find("Button_MacthRecord");
            // Must follow the four Find calls above, since UpdateUI and UpdateUIByStatus toggle
            // those transforms.
            this.UpdateUI();
            if (!this.m_NoOpenAnim)
            {
                UiUtil.SetChildrenFadeIn(uiObject, 0.4f);
            }
            // Passing false refreshes only the label; no chat message is posted on open.
            this.UpdateQueuePlayerInfos(false);
            Util.StartCoroutineEx(null, this.AutoSendQueuePlayerInfosRequest());
            this.AutoSendQueuePlayerInfosRequest();
        }

        public void OnBack()
        {
            UiMgr.GetInstance().CloseUi(EUiTag.Now8MatchEntry);
        }

        public void OnCancel()
        {
            MessageBox.Show(new MessageBoxArg("OpTip", "操作确认", "是否取消本次报名?", "确定", new UnityActionParameter(this.OnCancelConfirm), "取消", null));
        }

        /// <summary>
        /// The cancel packet is sent, and the screen then resets to idle and empties the shared
        /// queue list without checking EndPacket's result.
        /// </summary>
        public void OnCancelConfirm(object arg)
        {
            ClientConnection clientConnection = NetFramework.GetInstance().GetClientConnection();
            clientConnection.BeginWritePacket(0x825);
            clientConnection.EndPacket();
            this.UpdateUIByStatus(false, false);
            s_QueuePlayerInfos.Clear();
            this.UpdateQueuePlayerInfos(false);
        }

        public void OnClick_Help()
        {
            UiMgr.GetInstance().OpenUi(EUiTag.Help, UiOpenOptionAndStyle.OPEN_FULL_SCENE_WITH_ARG(EHelpOpenTag.EOpenXianKai, ELayerTag.UnTaged), null, null);
        }

        /// <summary>
        /// An empty list for today shows a "no data" tip. Otherwise the newest entry, the last in
        /// the list, is opened in the record view. When that entry carries no room data, a request
        /// with its match id follows, so the view opens first and is filled later.
        /// </summary>
        public void OnClick_MacthRecord()
        {
            MatchRecord record = Player.GetLocalPlayer().m_MatchRecord;
            if (record.m_TodayNow8Matchs.Count == 0)
            {
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), "暂无数据", "__MessageBoxNormalTip__");
            }
            else
            {
                uint matchId = record.m_TodayNow8Matchs[record.m_TodayNow8Matchs.Count - 1].m_MatchId;
                MatchRoom match = record.m_TodayNow8Matchs[record.m_TodayNow8Matchs.Count - 1].m_Match;
                MatchRoomUI.OpenUI(UiOpenOptionAndStyle.OPEN_FULL_SCENE_L1, MatchRoomUI.ESubUIType.MatchRecord, matchId, match);
                if (match == null)
                {
                    ClientConnection clientConnection = NetFramework.GetInstance().GetClientConnection();
                    clientConnection.BeginWritePacket(0x833).Write(matchId);
                    clientConnection.EndPacket();
                }
            }
        }

        public void OnCloseDown(GameObject obj)
        {
            this.GetObject().transform.Find("Back_zhuanshi").GetComponent<Animation>().Play("Sway");
        }

        /// <summary>
        /// Opens the deck editor, created with this screen's scene type.
        /// </summary>
        public void OnEditDeck()
        {
            UiMgr.GetInstance().OpenUi(EUiTag.Deck, UiOpenOptionAndStyle.OPEN_FULL_SCENE_WITH_ARG(new DeckUI.CreateArg(this.m_SceneType), ELayerTag.UnTaged), null, null);
        }

        /// <summary>
        /// Only the fee is checked here; OnEntryConfirm repeats the same check before sending.
        /// </summary>
        public void OnEntry()
        {
            if (Player.GetLocalPlayer().m_Money < ValueConfigs.GetInstance().m_Now8MatchEntryFee)
            {
                BuyTipUI.ShowBuyMoneyTip();
            }
            else
            {
                this.OnEntryConfirm(null);
            }
        }

        /// <summary>
        /// The join packet carries no payload: unlike deck-based entry, no deck index is written.
        /// </summary>
        public void OnEntryConfirm(object arg)
        {
            if (Player.GetLocalPlayer().m_Money < ValueConfigs.GetInstance().m_Now8MatchEntryFee)
            {
                BuyTipUI.ShowBuyMoneyTip();
            }
            else
            {
                ClientConnection clientConnection = NetFramework.GetInstance().GetClientConnection();
                clientConnection.BeginWritePacket(0x823);
                clientConnection.EndPacket();
            }
        }

        /// <summary>
        /// Returns the local player's deck for this mode, read through the static local-player
        /// field instead of GetLocalPlayer.
        /// </summary>
        public NowMatchDeck GetNowMatchDeck()
        {
            return Player.m_LocalPlayer.m_Now8MatchDeck;
        }

        /// <summary>
        /// Both outcomes redraw the buttons from the player's queue and matching statuses. A result
        /// other than 1 also shows the localized errInfo text.
        /// </summary>
        public void OnNow8MatchEntryResult(int result, string errInfo)
        {
            if (result == 1)
            {
                this.UpdateUIByStatus(Player.GetLocalPlayer().HasStatus(EPlayerStatus.Now8Queue), Player.GetLocalPlayer().HasStatus(EPlayerStatus.Now8Matching));
            }
            else
            {
                this.UpdateUIByStatus(Player.GetLocalPlayer().HasStatus(EPlayerStatus.Now8Queue), Player.GetLocalPlayer().HasStatus(EPlayerStatus.Now8Matching));
                MessageBox.ShowNormalTip("错误", Util.GetString(errInfo), "__MessageBoxNormalTip__");
            }
        }

        /// <summary>
        /// Does nothing when the player has no current room; otherwise opens the room view for that
        /// room's match id.
        /// </summary>
        public void OnOpenNow8MatchUI()
        {
            if (Player.GetLocalPlayer().m_MatchRoom != null)
            {
                MatchRoomUI.OpenUI(UiOpenOptionAndStyle.OPEN_FULL_SCENE_L1, MatchRoomUI.ESubUIType.MatchRoom, Player.GetLocalPlayer().m_MatchRoom.m_MatchId, Player.GetLocalPlayer().m_MatchRoom);
            }
        }

        private void SendQueuePlayerInfosRequest()
        {
            ClientConnection clientConnection = NetFramework.GetInstance().GetClientConnection();
            clientConnection.BeginWritePacket(0x835).Write((uint) this.m_SceneType);
            clientConnection.EndPacket();
        }

        /// <summary>
        /// With isBroadcast true the current count is also posted to the chat box as a system
        /// message. With a count of 0 the label is blank but the chat message still goes out.
        /// </summary>
        public void UpdateQueuePlayerInfos(bool isBroadcast)
        {
            this.GetObject().transform.FindChild("Text_QueuePlayerNum").GetComponent<Text>().text = (s_QueuePlayerNum == 0) ? "" : ("当前报名人数:" + s_QueuePlayerNum.ToString());
            if (isBroadcast)
            {
                ChatBox.GetInstance().AddSystemMsg(1, 0, Util.GetString("Now8MatchQueuePlayerInfo", new object[] { s_QueuePlayerNum }));
            }
        }

        public void UpdateUI()
        {
            GameObject gameObject = this.GetObject();
            bool isQueue = Player.GetLocalPlayer().HasStatus(EPlayerStatus.Now8Queue);
            bool isMatching = Player.GetLocalPlayer().HasStatus(EPlayerStatus.Now8Matching);
            this.UpdateUIByStatus(isQueue, isMatching);
            // The record button shows only when today's list has at least one match, which keeps
            // OnClick_MacthRecord's empty branch out of normal reach.
            this.m_Btn_MatchRecord.gameObject.SetActive(Player.GetLocalPlayer().m_MatchRecord.m_TodayNow8Matchs.Count > 0);
            MatchInfo info = Player.GetLocalPlayer().m_MatchInfos[4];
            gameObject.transform.FindChild("Text_EntryCount").GetComponent<Text>().text = "参赛总次数:" + info.GetTotalEntryCount().ToString();
            gameObject.transform.FindChild("Icon_ChampionCount/Text").GetComponent<Text>().text = info.GetTotalChampionCount().ToString();
            gameObject.transform.FindChild("Icon_SecondCount/Text").GetComponent<Text>().text = info.GetTotalSecondCount().ToString();
            gameObject.transform.FindChild("Icon_ThirdCount/Text").GetComponent<Text>().text = info.GetTotalThirdCount().ToString();
            UiUtil.UpdateMoneyNum(this.GetObject().transform, EMoneyType.Money);
            UiUtil.SetText(gameObject.transform, "Text_EntryFee", ValueConfigs.GetInstance().m_Now8MatchEntryFee.ToString());
            // Ranks 1 to 3 index the award table directly. Each rank's image shows the first item
            // of its list, so rank i must have a list in m_Now8MatchAward. An empty list hides
            // that rank's image.
            for (int i = 1; i <= 3; i++)
            {
                List<MultiItemData> awardItems = ValueConfigs.GetInstance().m_Now8MatchAward[i];
                if (awardItems.Count > 0)
                {
                    UiUtil.SetItemIcon(gameObject.transform.FindChild("Rewards/Image" + i), awardItems[0], gameObject.transform.FindChild("Rewards/Image" + i + "/ItemCount"), true, true);
                }
                else
                {
                    gameObject.transform.FindChild("Rewards/Image" + i).gameObject.SetActive(false);
                }
            }
            // Begin and end times are stored as hour*100+minute. For example, 1930 splits into 19
            // and 30 for the text.
            UiUtil.SetText(gameObject.transform, "Text_OpenTime", Util.GetString("OpenTime", new object[] { ValueConfigs.GetInstance().m_Now8MatchBeginTime / 100, ValueConfigs.GetInstance().m_Now8MatchBeginTime % 100, ValueConfigs.GetInstance().m_Now8MatchEndTime / 100, ValueConfigs.GetInstance().m_Now8MatchEndTime % 100 }));
            bool isOpenTime = true;
            DateTime now = DateTime.Now;
            // The same encoding applies to the clock: 14:05 gives 1405, and both ends count as
            // open, so 1930 through 2200 inclusive. The window cannot cross midnight: with a begin
            // of 2200 and an end of 0200, every minute counts as closed.
            int currentHourMinute = (now.Hour * 100) + now.Minute;
            if ((currentHourMinute < ValueConfigs.GetInstance().m_Now8MatchBeginTime) || (currentHourMinute > ValueConfigs.GetInstance().m_Now8MatchEndTime))
            {
                isOpenTime = false;
            }
            // Only the button's look changes here; OnEntry and OnEntryConfirm do not test the time
            // window.
            UiUtil.SetImageGrayStyle(this.m_Btn_Entry.gameObject, !isOpenTime, false);
        }

        /// <summary>
        /// Idle shows the entry button and the fee label when the fee is above 0. Queued shows
        /// cancel. Matching shows the return-to-room button. Any busy state swaps the fee label for
        /// the "entered" label.
        /// </summary>
        public void UpdateUIByStatus(bool isQueue, bool isMatching)
        {
            this.m_Btn_Entry.gameObject.SetActive(!isQueue && !isMatching);
            this.m_Btn_Cancel.gameObject.SetActive(isQueue);
            this.m_Btn_OpenNow8MatchUI.gameObject.SetActive(isMatching);
            if (isQueue || isMatching)
            {
                this.GetObject().transform.FindChild("Text_EntryFee").gameObject.SetActive(false);
                this.GetObject().transform.FindChild("Text_Entryed").gameObject.SetActive(true);
            }
            else
            {
                this.GetObject().transform.FindChild("Text_EntryFee").gameObject.SetActive(ValueConfigs.GetInstance().m_Now8MatchEntryFee > 0);
                this.GetObject().transform.FindChild("Text_Entryed").gameObject.SetActive(false);
            }
        }
    }
}
