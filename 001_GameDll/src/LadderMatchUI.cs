/*
 * Drives the ladder matchmaking screen. Init finds the tab toggles, buttons and deck selector
 * under the UI root, wires their handlers and sets up the reward panel from the local player's win
 * count. Tab changes, queue status and match-request results all lead into UpdateUI or
 * UpdateUIByStatus. Those swap the Start and Cancel buttons, lock or unlock the deck panel, and
 * start or stop the MatchAnimation that shows both portraits. OnDeckClick stores an integer state
 * on Btn_Start's DataComponent, and OnStart reads it before sending the queue request. Init must
 * run before the other handlers, because they use the transforms it caches.
 */
using UnityEngine;
using System.Text;
using UnityEngine.UI;
using GamePlugin;

namespace GameDll
{
	/// <summary>
	/// Ladder match screen registered with UiMgr under EUiTag.LadderMatch; the static helpers look
	/// it up through UiMgr each time rather than holding a reference.
	/// </summary>
	public class LadderMatchUI:UiBase
	{
        public int m_TabIndex;

        /// <summary>
        /// Filled in Init from Panel_Tabs/Toggle1 and Toggle2. IsCurrentTabInQueue checks tab 0
        /// against LadderQueue and the other tab against LadderQueueNoRank.
        /// </summary>
        private Toggle[] m_TabButtons = new Toggle[2];

        /// <summary>
        /// Holds a single selector, and most code addresses element 0 directly, so the array length
        /// must stay at least one.
        /// </summary>
        public DeckSelectControl[] m_DeckSelectControls = new DeckSelectControl[1];

        /// <summary>
        /// Its root is assigned in Init, so UpdateUI and the status methods must not run before
        /// Init.
        /// </summary>
        private MatchAnimation m_MatchAnim = new MatchAnimation();//包含两个玩家头像及动画

        /// <summary>
        /// Creates the selector objects up front so that Init can assign their click callback and
        /// initialise them.
        /// </summary>
        public LadderMatchUI()
		{
            for (int i = 0; i < m_DeckSelectControls.Length; i++)
            {
                m_DeckSelectControls[i] = new DeckSelectControl();
            }
		}


		/// <summary>
		/// Returns null when no UI is registered for the tag or it is not a LadderMatchUI, since
		/// the as cast yields null on a type mismatch.
		/// </summary>
		public static LadderMatchUI GetInstance()
		{
			return UiMgr.GetInstance().GetUiByTag(EUiTag.LadderMatch) as LadderMatchUI;
		}



		public static LadderMatchUI Create(EUiTag tag, UiOpenOptionAndStyle style)
		{
			LadderMatchUI ret = new LadderMatchUI();
			return ret;
		}
		
		/// <summary>
		/// Hides the base GetObject. It returns the RectMask/Root child when present, the whole UI
		/// root when that child is missing, and null when the UI has no object yet. Every path
		/// lookup in this class is relative to the returned object.
		/// </summary>
		public new GameObject GetObject()
		{
			GameObject uiRoot = base.GetObject();
			if (uiRoot == null)
				return null;
			Transform root = uiRoot.transform.FindChild("RectMask/Root");
			if (root == null)
				return uiRoot;
			return root.gameObject;
		}

        //获取自定义的位置
        public static Transform GetCustomForm()
        {
            // These four lookups use GetInitedUiByTag, so they return null until the screen has
            // been initialised, letting callers test for null before pointing at a target.
            LadderMatchUI ui = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.LadderMatch) as LadderMatchUI;
            if (ui != null && ui.GetObject() != null)
            {
                return ui.GetObject().transform.Find("GuideNode/custom");
            }
            return null;
        }
        //获取卡堆的位置
        public static Transform GetStackForm()
        {
            LadderMatchUI ui = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.LadderMatch) as LadderMatchUI;
            if (ui != null && ui.GetObject() != null)
            {
                return ui.GetObject().transform.Find("StackDup");
            }
            return null;
        }
        //获取第一个卡组的位置
        public static Transform GetFirstDeck()
        {
            LadderMatchUI ui = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.LadderMatch) as LadderMatchUI;
            if (ui != null && ui.GetObject() != null)
            {
                return ui.GetObject().transform.Find("GuideNode/firstDeck");
            }
            return null;
        }
        //获取开启比赛的位置
        public static Transform GetStartForm()
        {
            LadderMatchUI ui = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.LadderMatch) as LadderMatchUI;
            if (ui != null && ui.GetObject() != null)
            {
                return ui.GetObject().transform.Find("Btn_Start");
            }
            return null;
        }

        //UI的初始化
        public override void Init()
		{
            GameObject uiRoot = GetObject();
            // The animation shares this root and finds MatchNode beneath it.
            m_MatchAnim.SetObject(uiRoot);
            m_MatchAnim.m_IsLadderShow = true;

            // Negative saved values fall back to tab 0; a saved value of 2 or more leaves no
            // toggle checked, and GetSelectedTabIndex then returns -1.
            int idx = Util.GetSaveIndex("LadderMatchUIDefaultTab");
            if (idx < 0)
            {
                idx = 0;
            }

            for (int i = 0; i < m_TabButtons.Length; ++i)
            {
                m_TabButtons[i] = uiRoot.transform.FindChild("Panel_Tabs/Toggle"+(i+1)).gameObject.GetComponent<Toggle>();
            }
            for (int i = 0; i < m_TabButtons.Length; ++i)
            {
                if (m_TabButtons[i] != null)
                {
                    // Copies i so each lambda captures its own tab number; the for-loop variable
                    // is a single shared variable.
                    int tabIndex = i;
                    // Listeners are cleared before isOn is set and added afterwards, so re-running
                    // Init does not stack handlers and the initial selection does not fire
                    // OnTabClick.
                    m_TabButtons[i].onValueChanged.RemoveAllListeners();
                    m_TabButtons[i].isOn = (i == idx);
                    m_TabButtons[i].onValueChanged.AddListener(
                        (isChecked) =>
                        {
                            // Only a change to checked reaches OnTabClick, so the tab being
                            // unchecked does nothing.
                            if (isChecked)
                            {
                                this.OnTabClick(tabIndex, isChecked);
                            }
                        }
                    );
                }
            }

            UiUtil.BtnAddOnClickListener(uiRoot.transform, "Btn_Back", OnBack);
            UiUtil.BtnAddOnClickListener(uiRoot.transform, "Btn_Start", OnStart);
            UiUtil.BtnAddOnClickListener(uiRoot.transform, "Btn_Cancel", OnCancel);
            
            UiUtil.BtnAddOnClickListener(uiRoot.transform, "Image_Help", OnHelp);
            UiUtil.BtnAddOnClickListener(uiRoot.transform, "StackDup", OnStackDup);
            UiUtil.BtnAddOnClickListener(uiRoot.transform, "Btn_ViewReward", OnViewReward);
            // These cached transforms are used by UpdateUIByStatus, so they must be set before the
            // UpdateUI call below.
            m_Text_Info = uiRoot.transform.Find("Text_Info");
            m_Btn_Start = uiRoot.transform.Find("Btn_Start");
            m_Btn_Cancel = uiRoot.transform.Find("Btn_Cancel");

            for (int i = 0; i < m_DeckSelectControls.Length; ++i)
            {
                m_DeckSelectControls[i].m_OnDeckClick = OnDeckClick;
                m_DeckSelectControls[i].Init(uiRoot.transform.FindChild("deckSelect" + (i + 1)), ESceneType.LadderMatch);
                if (Player.GetLocalPlayer().GetMaxLadderLvl() > 0 && m_DeckSelectControls[i].m_isExperienceDecks)
                {
                    // 玩家大于1级以后去掉体验卡组
                    m_DeckSelectControls[i].InitMySelfDecks();
                }
            }
            //卡组更改
            UiUtil.BtnAddOnClickListener(uiRoot.transform.FindChild("StartPanel/RewardBg"), "Button", OnShowReward);
            // OnShowReward fetches this component back from the same button.
            uiRoot.transform.FindChild("StartPanel/RewardBg/Button").gameObject.AddComponent<DataComponent>();
            // The deckSelect1 panel is opened from the start panel's deck button and closed by its
            // own OK button.
            UiUtil.BtnAddOnClickListener(uiRoot.transform.FindChild("StartPanel/DeckdBg"), "Button", OpenDeckSelect);
            UiUtil.BtnAddOnClickListener(uiRoot.transform.FindChild("deckSelect1"), "Btn_OK", CloseDeckSelect);  
            // Runs only after the cached buttons and deck selector exist, because UpdateUIByStatus
            // touches both.
            UpdateUI();

            // 关闭引导的卡堆和卡堆背景图素材
            UiUtil.SafeActiveObject(GetObject().transform.FindChild("bg_duizhan"), false);
            // This overrides the bg_duizhan state UpdateUI just applied, so both backgrounds stay
            // hidden until the next status update.
            UiUtil.SafeActiveObject(GetObject().transform.FindChild("bg_duizhan1"), false);
            UiUtil.SafeActiveObject(GetObject().transform.FindChild("StartPanel/RewardBg/Button/Image/UI_liwu"), false);

            // Stored callback. If last season's best ladder level is 0 or more, it queues a
            // MaxLadderLevel popup, and a negative value skips it. It then reapplies the
            // queue-dependent layout.
            m_juanzhouOpenedCallBack = () =>
            {
                if (Player.GetLocalPlayer().m_MaxLadderLevelLastSeason >= 0)
                {
                    UiOpenOptionAndStyle style = UiOpenOptionAndStyle.NewPopupScene();
                    style.m_CreateArg = new MaxLadderLevelUI.CreateArg(Player.GetLocalPlayer().m_MaxLadderLevelLastSeason, false);
                    PopUIMgr.GetInstance().AddPopUI(new PopUIArg(EUiTag.MaxLadderLevel, style, null));
                }

                bool isQueue = IsCurrentTabInQueue();
                UpdateUIByStatus(isQueue);

                return;
            };

            // 胜利图片
            if (Player.GetLocalPlayer().m_MatchInfos[1].m_TotalWinCount < ValueConfigs.GetInstance().m_LadderRewardCount * ValueConfigs.GetInstance().m_LadderPreWin)
            {
                // Below the threshold of m_LadderRewardCount times m_LadderPreWin wins, the win
                // picture and a progress counter are shown. For example, with 3 rewards and 10
                // wins each, 24 wins gives 24 / 10 = 2 by integer division, displayed as (2/3).
                GameObject player = GetObject();

                player.transform.FindChild("StartPanel/RewardBg/bg_shengli").gameObject.SetActive(true);
                player.transform.FindChild("StartPanel/RewardBg/bg_jiangli").gameObject.SetActive(false);   // 奖励大背景关闭

                Transform shengLiUI = player.transform.FindChild("StartPanel/RewardBg/Text");
                shengLiUI.gameObject.SetActive(true);
                // The button label shows the name of the first configured reward item.
                string itemName = ItemDataMgr.GetInstance().GetItemName(ValueConfigs.GetInstance().m_Ladder20WinRewardList[0]);
                UiUtil.SetText(player.transform, "StartPanel/RewardBg/Button/Text", itemName);
                shengLiUI.GetComponent<Text>().text = "(" + (Player.GetLocalPlayer().m_MatchInfos[1].m_TotalWinCount / ValueConfigs.GetInstance().m_LadderPreWin) + "/" + ValueConfigs.GetInstance().m_LadderRewardCount.ToString() + ")";
            }
            else
            {
                // At or above the threshold, the counter and win picture are hidden and the large
                // reward background is shown; OnShowReward then opens the season reward view.
                GameObject player = GetObject();

                player.transform.FindChild("StartPanel/RewardBg/Text").gameObject.SetActive(false);
                player.transform.FindChild("StartPanel/RewardBg/bg_shengli").gameObject.SetActive(false);   // 胜利图片不显示
                player.transform.FindChild("StartPanel/RewardBg/bg_jiangli").gameObject.SetActive(true);    // 奖励大背景显示
            }
        }
        //比赛类型界面
        public void OnTabClick(int index, bool isChecked)
        {
            // Direct calls with false return at once, matching the listener's filter.
            if (!isChecked)
                return;

            SoundPlayMgr.GetInstance().PlayEffect("ClickBox", ESoundPlayChannel.None);

            // UpdateUI re-reads which toggle is on, so index is used only for saving.
            UpdateUI();

            // Saved so that Init restores this tab next time.
            Util.SetSaveIndex("LadderMatchUIDefaultTab", index);
        }


        public void OnHelp()
        {
        }

        public void OnStackDup()
        {
        }

        /// <summary>
        /// Below the win threshold, shows the first configured reward in a popup: as a card by sub
        /// id when its item id is 32000, otherwise as an item with its count. An empty list opens
        /// nothing.
        /// </summary>
        public void OnShowReward()
        {
            if (Player.GetLocalPlayer().m_MatchInfos[1].m_TotalWinCount < ValueConfigs.GetInstance().m_LadderRewardCount * ValueConfigs.GetInstance().m_LadderPreWin)//如果没领拇指卡
            {
                if (ValueConfigs.GetInstance().m_Ladder20WinRewardList.Count > 0)
                {
                    DataComponent com = GetObject().transform.FindChild("StartPanel/RewardBg/Button").gameObject.GetComponent<DataComponent>();
                    MultiItemData item = ValueConfigs.GetInstance().m_Ladder20WinRewardList[0];

                    UiOpenOptionAndStyle ops = UiOpenOptionAndStyle.NewPopupScene();
                    CommonRewardUI.CreateArg arg = new CommonRewardUI.CreateArg();
                    arg.m_ShowType = ERewardUIStyle.WinRewardShow;
                    if (item.m_ItemId == 32000)
                    {
                        arg.AddCard(item.m_SubId, false);
                    }
                    else
                    {
                        arg.AddItem(item.m_ItemId, item.m_SubId, item.m_ItemCount);
                    }
                    ops.m_CreateArg = arg;
                    PopUIMgr.GetInstance().AddPopUI(new PopUIArg(EUiTag.CommonRewardUI, ops, null));
                }
            }
            else//领拇指卡
            {
                UiMgr.GetInstance().OpenUi(EUiTag.SeasonRewardView,UiOpenOptionAndStyle.NewPopupScene());
            }
        }
        //卡组弹出

        private Transform m_Text_Info;
        /// <summary>
        /// Both buttons are cached in Init, and UpdateUIByStatus shows exactly one of them.
        /// </summary>
        private Transform m_Btn_Start;
        private Transform m_Btn_Cancel;

        /// <summary>
        /// Shows the experience-deck group only while the max ladder level is 0 or lower. It then
        /// opens deckSelect1 and hides both bg_duizhan backgrounds while the panel is open.
        /// </summary>
        public void OpenDeckSelect()
        {
            Player localplayer = Player.GetLocalPlayer();
            if (localplayer.GetMaxLadderLvl() > 0)
            {
                // 玩家大于1级以后去掉体验卡组
                m_DeckSelectControls[0].ShowDeckGroup(false);
            }
            else
            {
                m_DeckSelectControls[0].ShowDeckGroup(true);
            }
            GetObject().transform.FindChild("deckSelect1").gameObject.SetActive(true);
            UiUtil.SafeActiveObject(GetObject().transform.FindChild("bg_duizhan"),false);
            UiUtil.SafeActiveObject(GetObject().transform.FindChild("bg_duizhan1"),false);
        }

        /// <summary>
        /// Restores the background that matches the queue state, as UpdateUIByStatus does, before
        /// hiding the deck panel.
        /// </summary>
        public void CloseDeckSelect()
        {
            bool isQueue = IsCurrentTabInQueue();
            UiUtil.SafeActiveObject(GetObject().transform.FindChild("bg_duizhan"), isQueue);
            UiUtil.SafeActiveObject(GetObject().transform.FindChild("bg_duizhan1"), !isQueue);
            GetObject().transform.FindChild("deckSelect1").gameObject.SetActive(false);
        }

        /// <summary>
        /// Returns NormalMode whichever tab is selected.
        /// </summary>
        public ELadderType GetCurrentLadderType()
        {
            return ELadderType.NormalMode;
        }

        /// <summary>
        /// Tab 0 counts as queued only with LadderQueue set and LadderQueueNoRank clear; any other
        /// tab counts as queued whenever LadderQueueNoRank is set. For example, a player with both
        /// statuses is queued on tab 1 but not on tab 0.
        /// </summary>
        public bool IsCurrentTabInQueue()
        {
            if (m_TabButtons[0].isOn)
            {
                return Player.GetLocalPlayer().HasStatus(EPlayerStatus.LadderQueue) &&
                    !Player.GetLocalPlayer().HasStatus(EPlayerStatus.LadderQueueNoRank);
            }
            else
                return Player.GetLocalPlayer().HasStatus(EPlayerStatus.LadderQueueNoRank);
        }

        /// <summary>
        /// Returns the first checked toggle's index, or -1 when none is on.
        /// </summary>
        public int GetSelectedTabIndex()
        {
            for (int i = 0; i < m_TabButtons.Length; ++i)
            {
                if (m_TabButtons[i].isOn)
                {
                    return i;
                }
            }
            return -1;
        }


        /// <summary>
        /// Rebuilds the match area. The left portrait shows the local player, the right shows the
        /// placeholder opponent, and then the controls and matching animation follow
        /// IsCurrentTabInQueue.
        /// </summary>
        public void UpdateUI(bool upDatFlag = false)
        {
            GameObject root = GetObject();
            if (!m_TabButtons[0].isOn)
            {
                m_MatchAnim.m_IsLadderShow = false;
            }
            else
            {
                m_MatchAnim.m_IsLadderShow = true;
            }
            // m_IsLadderShow must be set before this call, because SetPlayInfor reads it to decide
            // whether level and stars are drawn; they appear only on tab 0.
            m_MatchAnim.SetPlayInfor(root.transform.FindChild("MatchNode/Left"), Player.m_LocalPlayer, Player.m_LocalPlayer.GetLadderLvl(), Player.m_LocalPlayer.GetLadderStar());
            m_MatchAnim.InitRandomPlayerInfor(root.transform.FindChild("MatchNode/Right"));
            // StartMatching below turns Finder back on when the current tab is queued.
            root.transform.FindChild("MatchNode/Finder").gameObject.SetActive(false);

            // 当前的视图
            bool isQueue = IsCurrentTabInQueue();

            UpdateUIByStatus(isQueue);

            if (isQueue)
            {
                // 开始比赛
                m_MatchAnim.StartMatching();
            }
            else
            {
                // 停止比赛
                m_MatchAnim.StopMatching();
            }
        }

        /// <summary>
        /// When queued, the deck panel is locked and shows icons, Cancel is visible and bg_duizhan
        /// is shown. When not queued, the reverse applies, with Start and bg_duizhan1 visible.
        /// </summary>
        public void UpdateUIByStatus(bool isQueue)
        {
            m_DeckSelectControls[0].SetDecksPanelEnable(!isQueue);
            m_DeckSelectControls[0].SetDecksShowIcon(isQueue);

            m_Btn_Start.gameObject.SetActive(!isQueue);
            m_Btn_Cancel.gameObject.SetActive(isQueue);

            // 是否匹配状态
            UiUtil.SafeActiveObject(GetObject().transform.FindChild("bg_duizhan"), isQueue);
            UiUtil.SafeActiveObject(GetObject().transform.FindChild("bg_duizhan1"), !isQueue);
        }

        /// <summary>
        /// Refreshes the deck's label. If it is the selected deck, OnDeckClick runs again so the
        /// Start button state follows that deck's validity.
        /// </summary>
        public void OnUpdateDeck(int deckIndex, Deck deck)
        {
            m_DeckSelectControls[0].UpdateDeckName(deckIndex, deck);

            if (m_DeckSelectControls[0].GetSelectedDeckIndex() == deck.m_DeckIndex)
            {
                OnDeckClick(deck);
            }

            Transform panelTrans = GetObject().transform.FindChild("StartPanel/DeckdBg/Button/DeckHead/Panel");
            DeckSelectControl.ShowDeckHeroHead(deck, panelTrans);
        }

        /// <summary>
        /// Records the Start button state on its DataComponent for OnStart: 1 for a valid deck, 2
        /// for a null or invalid one.
        /// </summary>
        public void OnDeckClick(Deck deck)
        {
            int state = 1;
            if (deck == null || !deck.IsValid()) //开始按键
            {
                state = 2;
                // 按钮置灰
                GetObject().transform.FindChild("Btn_Start").GetComponent<Image>().color = new Color(0, 0f, 0f, 1f);
            }
            else //有效卡组判断
            {
                // 按钮设置正常
                GetObject().transform.FindChild("Btn_Start").GetComponent<Image>().color = new Color(255, 255f, 255f, 1f);
            }

            // Adds the component on first use so the state can be stored even when the button has
            // none.
            if (GetObject().transform.FindChild("Btn_Start").GetComponent<DataComponent>() == null)
            {
                GetObject().transform.FindChild("Btn_Start").gameObject.AddComponent<DataComponent>();
            }
            GetObject().transform.FindChild("Btn_Start").GetComponent<DataComponent>().SetObject(state);

            // A null deck leaves the hero head panel as it was.
            if (deck != null)
            {
                Transform panelTrans = GetObject().transform.FindChild("StartPanel/DeckdBg/Button/DeckHead/Panel");
                DeckSelectControl.ShowDeckHeroHead(deck, panelTrans);
            }
        }

        public void OnBack()
        {
            // Hands navigation to MainClickbtn, then hides the guide backgrounds and gift effect
            // that Init also turns off.
            MainClickbtn.OnBack(EUiTag.LadderMatch);

            // 关闭引导的卡堆和背景图素材
            UiUtil.SafeActiveObject(GetObject().transform.FindChild("bg_duizhan"), false);
            UiUtil.SafeActiveObject(GetObject().transform.FindChild("bg_duizhan1"), false);
            UiUtil.SafeActiveObject(GetObject().transform.FindChild("StartPanel/RewardBg/Button/Image/UI_liwu"), false);
        }

        public void OnStart()
        {
            // Reads the state OnDeckClick stored. 2 and 3 each show a tip and stop; any other
            // value continues.
            int state = (int)GetObject().transform.FindChild("Btn_Start").GetComponent<DataComponent>().GetObject();
            if (state == 2)
            {
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), "请选择有效的卡组", "__MessageBoxNormalTip__");
                return;
            }
            else if (state == 3)
            {
                // 压哨卡确认
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), Util.GetString("PassWuxing"), "__MessageBoxNormalTip__");
                return;
            }

            // Stops here when nothing is selected, before any confirmation dialog.
            if (m_DeckSelectControls[0].GetSelectedDeckIndex() < 0)
            {
                MessageBox.ShowUpTipString("你还未添加有效牌组");
                return;
            }

            // While NowQueue is set, the request waits for a dialog whose confirm button calls
            // OnStartConfirm; otherwise it is sent at once.
            if (Player.GetLocalPlayer().HasStatus(EPlayerStatus.NowQueue))
            {
                MessageBox.Show(new MessageBoxArg("OpTip", "操作确认", "需要先放弃其他玩法的匹配,才能匹配通天塔.是否继续匹配通天塔?",
                    "确定", OnStartConfirm, "取消"));
                return;
            }
            else
            {
                OnStartConfirm(null);
            }
        }

        public void OnStartConfirm(object arg)
        {
            // Checked again because this method is also reached from the confirmation dialog, not
            // only from OnStart.
            int deckId = m_DeckSelectControls[0].GetSelectedDeckIndex();
            if (deckId < 0)
            {
                MessageBox.ShowUpTipString("你还未添加有效卡组");
                return;
            }
            if(m_DeckSelectControls[0].m_isExperienceDecks)
            {
                // Experience decks are sent with an offset of 10000, so deck 3 of that set goes
                // out as 10003; the offset value is also stored as the default deck index below.
                deckId += 10000;
            }

            ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
            // Packet 2053 carries the deck id and then the selected tab index, each cast to
            // ushort, so a tab index of -1 is written as 65535.
            Packet packet = conn.BeginWritePacket(2053);
            packet.Write((ushort)deckId);
            packet.Write((ushort)GetSelectedTabIndex());
            conn.EndPacket();

            Player.GetLocalPlayer().m_Decks.m_DefaultDeckIndex = deckId;

            GuideMgr.GetInstance().HidenIdleGuideFinger();
        }
        public void OnCancel()
        {
            ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
            // Packet 2054 has no body, and this method does not change the layout.
            conn.BeginWritePacket(2054);
            conn.EndPacket();
        }

        public void OnViewReward()
        {
            UiMgr.GetInstance().OpenUi(EUiTag.SeasonRewardView,UiOpenOptionAndStyle.NewPopupScene());
        }

        /// <summary>
        /// Both outcomes redraw from the player's current queue status; any result other than 1
        /// also shows errInfo in a tip.
        /// </summary>
        public void OnMatchRequestResult(ELadderType ladderType, int result, string errInfo)
        {
            if (result == 1)
            {
                UpdateUIByStatus(IsCurrentTabInQueue());
            }
            else
            {
                UpdateUIByStatus(IsCurrentTabInQueue());
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), errInfo, "__MessageBoxNormalTip__");
            }
        }
        /// <summary>
        /// Showing this screen also activates the hall scene object when it exists; hiding the
        /// screen leaves the hall unchanged.
        /// </summary>
        public override void SetActive(bool active)
        {
            base.SetActive(active);
            GameObject hall = HallScene.GetInstance().GetObject();
            if (active && hall != null)
            {
                hall.SetActive(true);
            }
        }
    }
}
