/*
 * Drives the weekly ladder screen. Init binds the buttons, the three tabs and the reward chest,
 * picks the starting tab from the local player's ladder state, draws the screen through UpdateUI
 * and then sends message 2104. UpdateUI rereads the local player's WeekLadder and MatchInfos on
 * each call and sets button visibility, the state text, the stats, the top-ten score list and the
 * queue list for the current m_TabIndex, which tab clicks change. Entry opens deck selection,
 * while cancel, give-up, replays and the reward chest each send a message with no body. The static
 * s_QueuePlayerInfos list is shared by every instance and outlives the screen.
 */
using System;
using System.Collections.Generic;
using System.Text;
using GamePlugin;
using UnityEngine;
using UnityEngine.UI;

namespace GameDll
{
	public class WeekLadderUI : UiBase
	{
		Transform m_Btn_Entry;
		Transform m_Btn_Cancel;
		Transform m_Panel_ScoreRank;
		Transform m_TempCell_Rank;
		Transform m_Text_State;
		/// <summary>
		/// One toggle per tab: index 0 goes with qualifier data, 1 with weekend data and 2 with
		/// monthend data, matching m_TabIndex.
		/// </summary>
		Toggle[] m_TabButtons = new Toggle[3];
		/// <summary>
		/// The selected tab is also used in arithmetic: UpdateUI treats ladder states strictly
		/// between m_TabIndex*10 and (m_TabIndex+1)*10 as belonging to it, and OnEntry adds it to
		/// 21 to get the scene type.
		/// </summary>
		int m_TabIndex = 0;

        /// <summary>
        /// Static, so its entries survive closing and reopening the screen. In this class it is
        /// only cleared (on cancel confirm) and joined into the queue text.
        /// </summary>
        public static List<String> s_QueuePlayerInfos = new List<string>();

		public WeekLadderUI()
		{
		}

		public static WeekLadderUI GetInstance()
		{
			return UiMgr.GetInstance().GetUiByTag(EUiTag.WeekLadder) as WeekLadderUI;
		}

		public static WeekLadderUI Create(EUiTag tag, UiOpenOptionAndStyle style)
		{
			return new WeekLadderUI();
		}

		/// <summary>
		/// Hides the base GetObject. It returns the "Root" child when there is one, else the base
		/// object, or null when the base has none. Every lookup in this class goes through it, so
		/// child paths are relative to Root.
		/// </summary>
		public GameObject GetObject()
		{
			GameObject obj = base.GetObject();
			if (obj == null)
			{
				return null;
			}
			Transform tmp = obj.transform.FindChild("Root");
			if (tmp == null)
			{
				return obj;
			}
			return tmp.gameObject;
		}

		/// <summary>
		/// The chosen tab is switched on before this call attaches its listeners, so the initial
		/// selection does not reach OnTabClick. UpdateUI is then run once explicitly further down.
		/// </summary>
		public override void Init()
		{
			GameObject obj = GetObject();

			UiUtil.BtnAddOnClickListener(obj.transform, "Button_Back", OnBack);
			EventTriggerListener.Get(obj.transform.Find("Button_Back").gameObject).onDown = OnCloseDown;
			
			UiUtil.BtnAddOnClickListener(obj.transform, "Button_Entry", OnEntry);
			UiUtil.BtnAddOnClickListener(obj.transform, "Button_Cancel", OnCancel);
			UiUtil.BtnAddOnClickListener(obj.transform, "Button_Help", OnHelp);
			UiUtil.BtnAddOnClickListener(obj.transform, "Button_Replays", OnReplays);
			m_Btn_Entry = obj.transform.FindChild("Button_Entry");
			m_Btn_Cancel = obj.transform.FindChild("Button_Cancel");
			m_Panel_ScoreRank = obj.transform.FindChild("Panel_ScoreRank");
			m_TempCell_Rank = obj.transform.FindChild("CellTemp_Rank");
			m_Text_State = obj.transform.FindChild("Text_State");
			m_TabButtons[0] = obj.transform.FindChild("Panel_Tabs/Toggle1").gameObject.GetComponent<Toggle>();
			m_TabButtons[1] = obj.transform.FindChild("Panel_Tabs/Toggle2").gameObject.GetComponent<Toggle>();
			m_TabButtons[2] = obj.transform.FindChild("Panel_Tabs/Toggle3").gameObject.GetComponent<Toggle>();

			WeekLadder weekLadder = Player.GetLocalPlayer().m_WeekLadder;
			// Ladder state bands choose the opening tab: up to 3 opens tab 0, 4–13 opens tab 1 and
			// 14–23 opens tab 2. For example, state 12 opens tab 1. Above 23 the field keeps its
			// current value.
			if ((int)weekLadder.m_WeekLadderState <= 3)
			{
				m_TabIndex = 0;
			}
			else if ((int)weekLadder.m_WeekLadderState <= 13)
			{
				m_TabIndex = 1;
			}
			else if ((int)weekLadder.m_WeekLadderState <= 23)
			{
				m_TabIndex = 2;
			}
			m_TabButtons[m_TabIndex].isOn = true;

			for (int i = 0; i < m_TabButtons.Length; ++i)
			{
				// Copy of i so each lambda captures its own index. Capturing i directly would give
				// every handler the final value 3, past the end of the array.
				int tabIndex = i;
				// Clears old handlers so that running Init again does not stack duplicate
				// listeners.
				m_TabButtons[i].onValueChanged.RemoveAllListeners();
				m_TabButtons[i].onValueChanged.AddListener(
					delegate(bool isChecked)
					{
						if (isChecked)
						{
							OnTabClick(tabIndex, isChecked);
						}
						// Runs for both on and off, so the tab being deselected also gets its text
						// updated.
						UiUtil.ToggleTextUpdate(m_TabButtons[tabIndex], null, true);
					});
				UiUtil.ToggleTextUpdate(m_TabButtons[i], null, true);
			}

			var baoxiangNode = obj.transform.FindChild("Image_CurReward/Bg_baoxiang");
			// Pressing the chest shows the reward preview. Releasing it hides the preview and
			// requests the reward, so every tap sends message 2108.
			EventTriggerListener.Get(baoxiangNode.gameObject).onDown = (GameObject a)=>
			{
				this.ShowRewardPreview(baoxiangNode);
			};
			EventTriggerListener.Get(baoxiangNode.gameObject).onUp = (GameObject a)=>
			{
				this.HideRewardPreview(baoxiangNode);
				OnClick_GetReward();
			};

			UpdateUI();

			// Sent after the first UpdateUI, so the screen first shows the locally held ladder
			// data.
			ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
			Packet packet = conn.BeginWritePacket(2104);
			packet.Write((ushort)3);
			packet.Write((uint)0);
			packet.Write((ushort)0);
			conn.EndPacket();

			if (!m_NoOpenAnim)
			{
				UiUtil.SetChildrenFadeIn(obj, 0.4f);
			}

			// If the player has a ban/pick room in the Ban or Pick phase, the ban-pick screen is
			// opened with that room as its argument.
			BanPickRoom room = Player.GetLocalPlayer().m_BanPickRoom;
			if (room != null && room.m_RoomId > 0)
			{
				if (room.m_State == EBanPickState.Ban || room.m_State == EBanPickState.Pick)
				{
					UiOpenOptionAndStyle option = UiOpenOptionAndStyle.CreateStyleWithArg(UiOpenOptionAndStyle.OPEN_FULL_SCENE_L1, room);
					UiMgr.GetInstance().OpenUi(EUiTag.BanPick, option);
				}
			}
		}

		/// <summary>
		/// Each branch matches a ladder phase only when its own tab is shown; any other combination
		/// hides both buttons and the fee text. The player's m_State picks the button: 0 shows
		/// Entry, 1, 11 and 21 show Cancel in the qualifier, weekend and monthend entry phases, and
		/// 2 shows it during qualifier play.
		/// </summary>
		public void UpdateUI()
		{
			GameObject obj = GetObject();

			WeekLadder weekLadder = Player.GetLocalPlayer().m_WeekLadder;
			if (weekLadder.m_WeekLadderState == EWeekLadderState.QualifierEntry && m_TabIndex == 0)
			{
				// The label is set per phase because the same button either cancels entry or gives
				// up play. The monthend branch leaves whatever label was set last.
				m_Btn_Cancel.FindChild("Text").GetComponent<Text>().text = "取消报名";
				m_Btn_Cancel.gameObject.SetActive(weekLadder.m_State == 1u);
				m_Btn_Entry.gameObject.SetActive(weekLadder.m_State == 0u);
				obj.transform.FindChild("Text_EntryFee").gameObject.SetActive(weekLadder.m_State == 0u);
			}
			else if (weekLadder.m_WeekLadderState == EWeekLadderState.QualifierPlaying && m_TabIndex == 0)
			{
				m_Btn_Cancel.FindChild("Text").GetComponent<Text>().text = "放弃比赛";
				m_Btn_Cancel.gameObject.SetActive(weekLadder.m_State == 2u);
				m_Btn_Entry.gameObject.SetActive(false);
				obj.transform.FindChild("Text_EntryFee").gameObject.SetActive(false);
			}
			else if (weekLadder.m_WeekLadderState == EWeekLadderState.WeekendEntry && m_TabIndex == 1)
			{
				m_Btn_Cancel.FindChild("Text").GetComponent<Text>().text = "取消报名";
				m_Btn_Cancel.gameObject.SetActive(weekLadder.m_State == 11u);
				m_Btn_Entry.gameObject.SetActive(weekLadder.m_State == 0u);
				obj.transform.FindChild("Text_EntryFee").gameObject.SetActive(false);
			}
			else if (weekLadder.m_WeekLadderState == EWeekLadderState.WeekendPlaying && m_TabIndex == 1)
			{
				m_Btn_Cancel.gameObject.SetActive(false);
				m_Btn_Entry.gameObject.SetActive(false);
				obj.transform.FindChild("Text_EntryFee").gameObject.SetActive(false);
			}
			else if (weekLadder.m_WeekLadderState == EWeekLadderState.MonthendEntry && m_TabIndex == 2)
			{
				m_Btn_Cancel.gameObject.SetActive(weekLadder.m_State == 21u);
				m_Btn_Entry.gameObject.SetActive(weekLadder.m_State == 0u);
				obj.transform.FindChild("Text_EntryFee").gameObject.SetActive(false);
			}
			else
			{
				m_Btn_Cancel.gameObject.SetActive(false);
				m_Btn_Entry.gameObject.SetActive(false);
				obj.transform.FindChild("Text_EntryFee").gameObject.SetActive(false);
			}

			obj.transform.FindChild("Panel_ScoreRank").gameObject.SetActive(m_TabIndex == 0);
			obj.transform.FindChild("Image_CurReward").gameObject.SetActive(m_TabIndex == 0);
			obj.transform.FindChild("Button_Replays").gameObject.SetActive(m_TabIndex == 1);
			
			int state = 0;
			// Picks the state text key. The last digit is used only when the ladder state lies
			// strictly inside this tab's band. For example, tab 1 with state 12 gives
			// "WeekLadderState_2", while a state belonging to another tab, or exactly 10 or 20,
			// gives "WeekLadderState_0".
			if (weekLadder.m_WeekLadderState > (EWeekLadderState)(m_TabIndex * 10) && weekLadder.m_WeekLadderState < (EWeekLadderState)((m_TabIndex + 1) * 10))
			{
				state = (int)weekLadder.m_WeekLadderState % 10;

				// During qualifier play, three or more sets override the digit with key 3.
				if (weekLadder.m_WeekLadderState == EWeekLadderState.QualifierPlaying &&
				    weekLadder.m_SetCount >= 3)
				{
					state = 3;
				}
			}
			m_Text_State.GetComponent<Text>().text = Util.GetString("WeekLadderState_"+state);

			string strow = "";
			EMatchType type = EMatchType.WeekQualifier;
			if (m_TabIndex == 1)
			{
				type = EMatchType.WeekWeekend;
			}
			else if (m_TabIndex == 2)
			{
				type = EMatchType.WeekMonthend;
			}
			// m_MatchInfos is indexed by the integer value of the match type.
			MatchInfo matchInfo = Player.GetLocalPlayer().m_MatchInfos[(int)type];
			strow = "当前连胜:" + matchInfo.m_WinStreakCount;
			if (type == EMatchType.WeekQualifier)
			{
				strow += "\n预选积分:" + matchInfo.GetScore();
			}
			else if (type == EMatchType.WeekWeekend)
			{
				strow += "\n周赛积分:" + matchInfo.GetScore();
			}
			strow += "\n获胜场次:" + matchInfo.m_TotalWinCount;
			strow += "\n最长连胜:" + matchInfo.m_MaxWinStreakCount;
			if (type == EMatchType.WeekQualifier)
			{
				// Remaining qualifier runs out of three. For example, an m_QualifierCount of 1
				// shows 2.
				strow += "\n本周剩余参赛次数:" + (3 - weekLadder.m_QualifierCount);
			}
			obj.transform.FindChild("Text_Info").GetComponent<Text>().text = strow;

			UpdateScoreRank();

			UpdateQueuePlayerInfos();
		}

		public void ShowRewardPreview(Transform baoxiangNode)
		{
			//展示奖励物品预览
			List<MultiItemData> data = new List<MultiItemData>();
			MultiItemData moneyData = new MultiItemData((ushort)1, Player.GetLocalPlayer().m_WeekLadder.m_QualifierRewardMoney);
			data.Add(moneyData);
			UiUtil.ShowPackagePreview(baoxiangNode, data);
		}

		public void HideRewardPreview(Transform baoxiangNode)
		{
			//隐藏物品预览
			UiUtil.HidenPackagePreview();
		}

		public void OnHelp()
		{
			UiOpenOptionAndStyle option = UiOpenOptionAndStyle.OPEN_FULL_SCENE_WITH_ARG(EHelpOpenTag.EOpenGouZhu);
			UiMgr.GetInstance().OpenUi(EUiTag.Help, option);
		}

		public void OnReplays()
		{
			ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
			Packet packet = conn.BeginWritePacket(2109);
			conn.EndPacket();
		}

		public void OnTabClick(int index, bool isChecked)
		{
			if (!isChecked)
			{
				return;
			}

			this.m_TabIndex = index;

			UpdateUI();
		}

		public void UpdateScoreRank()
		{
			WeekLadder weekLadder = Player.GetLocalPlayer().m_WeekLadder;
			// Tab 0 shows the qualifier ranking; tabs 1 and 2 both show the weekend ranking.
			SeasonData seasonData = m_TabIndex == 0? weekLadder.m_QualifierScoreRank : weekLadder.m_WeekendScoreRank;

			// Old rows are destroyed first, so each refresh rebuilds the list. When the data is
			// null or not initialised, the panel stays empty.
			Util.SafeDestroyObjectChildren(m_Panel_ScoreRank);
			if (seasonData != null &&
				seasonData.m_IsInit)
			{
				// At most ten rows, for indices 0–9. An index with no RankData is skipped, and the
				// next row takes its place.
				for (ushort i = 0; i < 10; ++i)
				{
					RankData rankData = seasonData.GetData(i) as RankData;
					if (rankData != null)
					{
						// Rows are cloned from the template cell and activated. Parenting with
						// worldPositionStays false keeps the clone's local values relative to the
						// panel.
						Transform tmp = UnityEngine.Object.Instantiate(m_TempCell_Rank);
						tmp.gameObject.SetActive(true);
						tmp.localPosition = new Vector3(0 ,0 , 0);
						tmp.FindChild("Text_PlayerName").GetComponent<Text>().text = rankData.m_PlayerName;
						tmp.FindChild("Text_Score").GetComponent<Text>().text = rankData.m_Data1.ToString();
						tmp.SetParent(m_Panel_ScoreRank ,false);
					}
				}
			}
		}

		public void OnBack()
		{
			UiMgr.GetInstance().CloseUi(EUiTag.WeekLadder);
		}

		public void OnEntry()
		{
			// The scene type is 21 plus the tab, so tab 0 gives 21 and tab 2 gives 23. Weekend and
			// monthend scenes switch the ban-pick type to Submit4Ban1Pick1.
			ESceneType sceneType = (ESceneType)(21 + m_TabIndex);
			EBanPickType banPickType = EBanPickType.Submit3Ban1Pick1;
			if (sceneType == ESceneType.WeekWeekend || sceneType == ESceneType.WeekMonthend)
			{
				banPickType = EBanPickType.Submit4Ban1Pick1;
			}
			var arg = new MultiDeckSelectUI.CreateArg(sceneType, banPickType);
			UiOpenOptionAndStyle option = UiOpenOptionAndStyle.CreateStyleWithArg(UiOpenOptionAndStyle.OPEN_FULL_SCENE_HIDDEN, arg);
			UiMgr.GetInstance().OpenUi(EUiTag.MultiDeckSelect, option);
		}

		/// <summary>
		/// Any entry phase offers to cancel registration whatever the tab, while giving up
		/// qualifier play needs tab 0; other states do nothing. The server message is sent only
		/// from the confirm callbacks.
		/// </summary>
		public void OnCancel()
		{
			WeekLadder weekLadder = Player.GetLocalPlayer().m_WeekLadder;
			if (weekLadder.m_WeekLadderState == EWeekLadderState.QualifierEntry ||
			    weekLadder.m_WeekLadderState == EWeekLadderState.WeekendEntry ||
			    weekLadder.m_WeekLadderState == EWeekLadderState.MonthendEntry)
			{
				MessageBox.Show(new MessageBoxArg("OpTip", "放弃报名", "你确定要放弃报名吗?", "确定", OnCancelConfirm, "取消", null));
			}
			else if (weekLadder.m_WeekLadderState == EWeekLadderState.QualifierPlaying && m_TabIndex == 0)
			{
				MessageBox.Show(new MessageBoxArg("OpTip", "放弃比赛", "你确定要放弃剩余比赛吗?", "确定", OnGiveupConfirm, "取消", null));
			}
		}

		public void OnCancelConfirm(object arg)
		{
			ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
       		Packet packet = conn.BeginWritePacket(2106);
			conn.EndPacket();
            // The queue list is cleared locally right after message 2106 is sent, without waiting
            // for a reply.
            s_QueuePlayerInfos.Clear();
		}

		public void OnGiveupConfirm(object arg)
		{
			ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
			Packet packet = conn.BeginWritePacket(2107);
			conn.EndPacket();
		}

        public void UpdateQueuePlayerInfos()
        {
            WeekLadder weekLadder = Player.GetLocalPlayer().m_WeekLadder;
            // Queueing means m_State 1, 11 or 21, the same values that show the Cancel button in
            // the entry phases.
            bool inQueueingState = (weekLadder.m_State == 1u ||
                weekLadder.m_State == 11u ||
                weekLadder.m_State == 21u);

            var queuePlayerListTran = GetObject().transform.FindChild("Image_QueuePlayers");

            // Hidden when no entries are stored or the player is not queueing, so stored names are
            // not shown outside a queue.
            if (s_QueuePlayerInfos.Count == 0 || !inQueueingState)
            {
                queuePlayerListTran.gameObject.SetActive(false);
                return;
            } 

            queuePlayerListTran.gameObject.SetActive(true);

            Text listText = queuePlayerListTran.FindChild("Text_QueuePlayers").GetComponent<Text>();
            string fullText = "";

            // Entries are joined one per line, with no trailing newline.
            foreach (var info in s_QueuePlayerInfos)
            {
                if (fullText != "")
                {
                    fullText += "\n";
                }

                fullText += info;
            }

            listText.text = fullText;
        }

        public void OnCloseDown(GameObject obj)
		{
			GameObject go = GetObject();

			// Pressing Back plays the Sway animation on Back_zhuanshi; the close itself happens on
			// click, through OnBack.
			go.transform.Find("Back_zhuanshi").GetComponent<Animation>().Play("Sway");
		}

		private void OnClick_GetReward()
		{
			ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
			Packet packet = conn.BeginWritePacket(2108);
			conn.EndPacket();
		}
	}
}
