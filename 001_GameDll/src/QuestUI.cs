/*
 * Drives the quest window's daily panel: it builds one cell per quest of the local player from a
 * hidden template, keeps those cells in sync as quests are added, updated, removed or swapped, and
 * shows the daily activity bar with its reward slots. Cells are named after their quest id, and
 * every cell button handler recovers its quest by parsing that name back, so renaming a cell is
 * how a swap redirects later clicks. Init must run first because it caches the panel, content and
 * template transforms that the other instance methods use. Reward claims are sent as packets and
 * marked claimed locally at once; swaps are sent by SendChangeDaily and drawn only when
 * OnChangeDailyOK is called.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GamePlugin; 
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

namespace GameDll
{
    public class QuestUI : UiBase
    {
        /// <summary>
        /// Daily panel root, cached by Init; ShowPanelDaily activates it and the activity widgets
        /// are looked up under it.
        /// </summary>
        Transform m_Panel_Daily = null;

        /// <summary>
        /// Parent of the quest cells; each child is a cell whose name is its quest id.
        /// </summary>
        Transform m_Content_Daily = null;

        /// <summary>
        /// Template cloned for each quest cell; Init deactivates it so only the clones appear in
        /// the list.
        /// </summary>
        Transform m_Temp_Cell = null;

    	/// <summary>
    	/// Declared with new rather than override, so only calls through a QuestUI reference get
    	/// the "Root" child; a UiBase-typed call still returns the outer object. Falls back to the
    	/// outer object when there is no Root child, and returns null when the base has no object.
    	/// </summary>
    	public new GameObject GetObject()
    	{
            GameObject uiobj = base.GetObject();
            if (uiobj == null)
            {
                return null;
            }

            Transform root = uiobj.transform.FindChild("Root");
            if (root == null)
            {
                return uiobj;
            }

            return root.gameObject;
    	}

        /// <summary>
        /// Ignores both arguments and returns a fresh instance that still needs Init.
        /// </summary>
        public static QuestUI Create(EUiTag tag, UiOpenOptionAndStyle style)
        {
            return new QuestUI();
        }

		/// <summary>
		/// The cast throws if the Quest tag is registered to a different UiBase type.
		/// </summary>
		public static QuestUI Get() 
		{
            return (QuestUI)UiMgr.GetInstance().GetUiByTag(EUiTag.Quest);
		}

        public static Transform GetAcceptForm()
        {
            return null;
        }
        /// <summary>
        /// Returns the back button of the open window, or null when the window or its object is
        /// missing; GetChangeForm and GetTargetForm follow the same pattern with other paths.
        /// </summary>
        public static Transform GetCloseForm()
        {
            if (Get() != null && (Get().GetObject() != null))
            {
                return Get().GetObject().transform.FindChild("Panel_Quest/Btn_Back");
            }
            return null;
        }
        public static Transform GetChangeForm()
        {
            if (Get() != null && (Get().GetObject() != null))
            {
                return Get().GetObject().transform.FindChild("Panel_Quest/Btn_DailyHui");
            }
            return null;
        }
        public static Transform GetTargetForm()
        {
            if (Get() != null && (Get().GetObject() != null))
            {
                return Get().GetObject().transform.FindChild("GuideNode/Target");
            }
            return null;
        }

        /// <summary>
        /// The panel, content and template must be cached before ShowPanelDaily below builds cells
        /// from them.
        /// </summary>
        public override void Init()
        {
			GameObject obj = GetObject ();
            m_Panel_Daily = obj.transform.FindChild("Panel_Daily");
            m_Content_Daily = m_Panel_Daily.FindChild("Scroll View/Viewport/Content");
            m_Temp_Cell = obj.transform.FindChild("Temp_Cell");
            // The template stays inactive; InitDailyCell activates each clone instead.
            m_Temp_Cell.gameObject.SetActive(false);
            UiUtil.BtnAddOnClickListener(obj.transform, "Panel_Quest/Btn_Back", OnBack);
            // Press-down on the back button plays the sway animation through OnCloseDown,
            // separately from the click that closes the window.
            EventTriggerListener.Get(GetObject().transform.Find("Panel_Quest/Btn_Back").gameObject).onDown = OnCloseDown;
            UiUtil.BtnAddOnClickListener(obj.transform, "Panel_Quest/Btn_DailyHui", NoOpenDailyQuest);

            // Both tab toggles are switched off and disabled, so the user cannot switch them.
            Toggle toggleZhuxian = obj.transform.FindChild("Panel_Quest/Btn_Main").gameObject.GetComponent<Toggle>();
            toggleZhuxian.isOn = false;
            toggleZhuxian.enabled = false;
            GameObject obj3 = obj.transform.FindChild("Panel_Quest/Btn_Daily").gameObject;
            Toggle toggleDaily = obj3.GetComponent<Toggle>();
            toggleDaily.isOn = false;
            toggleDaily.enabled = false;
            Transform titleTrans = obj.transform.FindChild("Panel_Quest/Image/Text");
            // Clearing first keeps a repeated Init from stacking a second listener on the same
            // toggle.
            toggleDaily.onValueChanged.RemoveAllListeners();
            toggleDaily.onValueChanged.AddListener(
                (isChecked) =>
                    {
                        if (isChecked)
                        {
                            OnClickDailyQuest();
                            UiUtil.ToggleTextUpdate(toggleDaily, titleTrans, true);
                        }
                        else
                        {
                            UiUtil.ToggleTextUpdate(toggleDaily, null, true);
                        }
                    }
            );
            UiUtil.ToggleTextUpdate(toggleDaily, null, false);



            // The daily list is built here directly, whatever state the toggle is in.
            ShowPanelDaily();
            UiUtil.ToggleTextUpdate(toggleDaily, titleTrans, false);
            // Both daily tab buttons are hidden, so the window opens straight on the daily list.
            obj.transform.Find("Panel_Quest/Btn_Daily").gameObject.SetActive(false);
            obj.transform.Find("Panel_Quest/Btn_DailyHui").gameObject.SetActive(false);


            // Fades the children in over 0.4 seconds (2.0 × 0.2) unless the window was opened with
            // animation suppressed.
            if (m_NoOpenAnim == false)
            {
                UiUtil.SetChildrenFadeIn(GetObject(), 2.0f * 0.2f);
			}

            // Wires RewardObj1 to RewardObj5; OnGetActivityReward maps slot N to activity key N ×
            // 30, so these five slots claim keys 30 to 150.
            for (int i = 0; i < 5; ++i)
            {
                UiUtil.BtnAddOnClickListenerParameter(m_Panel_Daily, "DayObj/RewardObj" + (i + 1) + "/BtnGet", OnGetActivityReward);
            }
        }

        public void OnClickDailyQuest()
        {
			Toggle toggleDaily = GetObject ().transform.FindChild ("Panel_Quest/Btn_Daily").gameObject.GetComponent<Toggle> ();
			Toggle toggleZhuxian = GetObject ().transform.FindChild ("Panel_Quest/Btn_Main").gameObject.GetComponent<Toggle> ();
            SoundPlayMgr.GetInstance().PlayEffect("ClickBox");
            // Rebuilds the whole list, then disables the toggle again so it cannot be clicked back
            // off.
            ShowPanelDaily();
            toggleDaily.enabled = false;
        }

        public void OnBack()
        {
            UiMgr.GetInstance().CloseUi(EUiTag.Quest);
        }

        public void OnGetRewards()
        {
            Player.GetLocalPlayer().m_Quest.OnGetRewards();
        }

        public void NoOpenDailyQuest()
        {
            MessageBox.ShowUpTipString(Util.GetString("NoOpenDailyQuest"), true);
        }


		/// <summary>
		/// Orders the daily list: done quests first, closed quests last, everything else in
		/// between; equal states and any other pair of states fall back to ascending quest id.
		/// Example: DONE id 9 against NONE id 3 returns -1, so 9 comes first; two NONE quests 9 and
		/// 3 compare by id, so 3 comes first.
		/// </summary>
		public static int Compare(PlayerQuestData x, PlayerQuestData y)
		{
			if (x.m_State != y.m_State)
			{
			    if (x.m_State == PlayerQuestData.STATE_DONE)
			    {
					return -1;
			    }
                else if (y.m_State == PlayerQuestData.STATE_DONE)
			    {
				    return 1;
			    }
                if (x.m_State == PlayerQuestData.STATE_CLOSED)
                {
                    return 1;
                }
                else if (y.m_State == PlayerQuestData.STATE_CLOSED)
                {
                    return -1;
                }
			}
			return x.m_QuestId.CompareTo(y.m_QuestId);
		}

        public void ShowPanelDaily()
        {
            LogUtil.Log("ShowPanelDaily DailyQuestCount=" + Player.GetLocalPlayer().m_Quest.m_Quests.Count);
            m_Panel_Daily.gameObject.SetActive(true);
            // Old cells are destroyed before rebuilding so a rerun does not duplicate them; Sort
            // reorders the player's quest list in place, so every other reader of m_Quests sees
            // the new order too.
            Util.SafeDestroyObjectChildren(m_Content_Daily);
	        Player.GetLocalPlayer().m_Quest.m_Quests.Sort(Compare);
            for (int i = 0; i < Player.GetLocalPlayer().m_Quest.m_Quests.Count; ++i)
            {
                PlayerQuestData questData = Player.GetLocalPlayer().m_Quest.m_Quests[i];
                InitDailyCell(questData, m_Content_Daily);
            }

            // The activity bar is refreshed after the cells, so a full rebuild also redraws the
            // reward slots.
            UpdateActivityValue();

            Util.SetSaveIndex("QuestIndex", 1);
        }

        public void OnShowDayActivityValueReward(GameObject obj)
        {
            // The slot's Text label holds its threshold key, written by UpdateActivityValue, and
            // that number is used directly as the key into the day reward table; Convert.ToUInt32
            // throws if the label is not numeric.
            uint value = System.Convert.ToUInt32(obj.transform.parent.FindChild("Text").GetComponent<Text>().text);
            UiUtil.ShowPackagePreview(obj.transform, (List<MultiItemData>)QuestDataMgr.GetInstance().m_DayActivityRewardList[value]);
        }

        public void OnShowWeekActivityValueReward(GameObject obj)
        {
            // Only the last character of the button name is read, so a name ending in 3 reads the
            // label GetValue3; suffixes of two digits are not told apart.
            string name = obj.name;
            string num = name.Substring(name.Length - 1, 1);
            uint value = System.Convert.ToUInt32(obj.transform.parent.FindChild("GetValue" + num).GetComponent<Text>().text);
            UiUtil.ShowPackagePreview(obj.transform, (List<MultiItemData>)QuestDataMgr.GetInstance().m_WeekActivityRewardList[value]);
        }

        /// <summary>
        /// Release handler paired with the press-down preview; obj is not used.
        /// </summary>
        public void OnCloseActivityValueReward(GameObject obj)
        {
            UiUtil.HidenPackagePreview();
        }

        public void UpdateActivityValue()
        {
            UiUtil.SetText(m_Panel_Daily, "DayObj/CurDayValue", Player.GetLocalPlayer().m_Quest.m_DayActivityValue.ToString());
            // The slider gets the day value divided by 150, so a value of 75 gives 0.5.
            m_Panel_Daily.FindChild("DayObj/Slider_Progress").GetComponent<Slider>().value = (float)Player.GetLocalPlayer().m_Quest.m_DayActivityValue / 150.0f;

            uint index = 1;
            List<uint> listKey = new List<uint>();
            // Hashtable order is unspecified, so the keys are copied and sorted: keys 90, 30, 60
            // become 30, 60, 90 on RewardObj1, RewardObj2, RewardObj3, and each key needs a
            // matching RewardObjN child.
            foreach (DictionaryEntry item in QuestDataMgr.GetInstance().m_DayActivityRewardList)
            {
                listKey.Add((uint)(item.Key));
            }
            listKey.Sort();

            for (int i = 0; i < listKey.Count; ++i )
            {
                uint key = listKey[i];
                Transform obj = m_Panel_Daily.FindChild("DayObj/RewardObj" + index);
                UiUtil.SetText(obj, "Text", key.ToString());
                // Reached slot: the Image cover is hidden and stops taking raycasts; the claim
                // button shows while the key is unclaimed and is made non-interactable once
                // claimed.
                if (Player.GetLocalPlayer().m_Quest.m_DayActivityValue >= key)
                {
                    obj.FindChild("Image").gameObject.SetActive(false);
                    obj.FindChild("Image").GetComponent<Image>().raycastTarget = false;
                    if (Player.GetLocalPlayer().m_Quest.m_DayActivityRewardGet.Contains(key) == false)
                    {
                        obj.FindChild("CanGet").gameObject.SetActive(true);
                        obj.FindChild("BtnGet").gameObject.SetActive(true);
                    }
                    else
                    {
                        obj.FindChild("CanGet").gameObject.SetActive(false);
                        obj.FindChild("BtnGet").GetComponent<Button>().interactable = false;
                    }
                }
                else
                {
                    // Unreached slot: the Image cover takes input and shows the reward preview on
                    // press and hides it on release.
                    obj.FindChild("Image").gameObject.SetActive(true);
                    obj.FindChild("CanGet").gameObject.SetActive(false);
                    obj.FindChild("BtnGet").gameObject.SetActive(false);
                    obj.FindChild("Image").GetComponent<Image>().raycastTarget = true;
                    EventTriggerListener.Get(obj.FindChild("Image").gameObject).onDown = OnShowDayActivityValueReward;
                    EventTriggerListener.Get(obj.FindChild("Image").gameObject).onUp = OnCloseActivityValueReward;
                }

                index++;
            }                                
        }

        public void OnGetActivityReward(GameObject obj)
        {
            string name = obj.transform.parent.name;
            // The slot number is the last character of the parent name times 30: RewardObj3 gives
            // 90. Nothing is sent unless that key exists in the day reward table.
            uint value = System.Convert.ToUInt32(name.Substring(name.Length - 1, 1)) * 30u;
            if (QuestDataMgr.GetInstance().m_DayActivityRewardList.ContainsKey(value))
            {
                ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
                Packet packet = conn.BeginWritePacket((int)EQuestPacket.C2W_GetActivityValueReward);
                // The leading ushort is 0 here and 1 in the weekly variant below.
                packet.Write((ushort)0);
                packet.Write(value);
                conn.EndPacket();
                // Recorded as claimed at once, so a later UpdateActivityValue keeps the button
                // non-interactable.
                Player.GetLocalPlayer().m_Quest.m_DayActivityRewardGet.Add(value);
                obj.GetComponent<Button>().interactable = false;
                obj.transform.parent.FindChild("CanGet").gameObject.SetActive(false);
            }              
        }

        public void OnGetWeekActivityReward(GameObject obj)
        {
            string name = obj.name;
            // The last digit N of the button name selects the Nth smallest weekly key: with keys
            // 100, 200, 300 a name ending in 2 claims 200, and an N past the key count returns
            // without sending.
            string num = name.Substring(name.Length - 1, 1);
            List<uint> listKey = new List<uint>();
            foreach (DictionaryEntry item in QuestDataMgr.GetInstance().m_WeekActivityRewardList)
            {
                listKey.Add((uint)(item.Key));
            }

            int index = System.Convert.ToInt32(num) - 1;
            if (index >= listKey.Count)
            {
                return;
            }

            // Sorting can wait until after the bound check, which needs only the count.
            listKey.Sort();
            if (QuestDataMgr.GetInstance().m_WeekActivityRewardList.ContainsKey(listKey[index]))
            {
                ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
                Packet packet = conn.BeginWritePacket((int)EQuestPacket.C2W_GetActivityValueReward);
                packet.Write((ushort)1);
                packet.Write(listKey[index]);
                conn.EndPacket();
                Player.GetLocalPlayer().m_Quest.m_WeekActivityRewardGet.Add(listKey[index]);
                obj.GetComponent<Button>().interactable = false;
                obj.transform.parent.FindChild("CanGet" + num).gameObject.SetActive(false);
            }          
        }

		/// <summary>
		/// Shows Btn_Change on every cell unless the player's last swap date equals today's date
		/// value, in which case all of them are hidden.
		/// </summary>
		public void UpdateChangeButton()
		{
		    uint dateInt = Util.GetDateIntNow();
		    for (int i = 0; i < m_Content_Daily.childCount; ++i)
            {
                Transform cellObj = m_Content_Daily.GetChild(i);
                if (dateInt != Player.GetLocalPlayer().m_Quest.m_LastChangeDailyDateInt)
		        {
                    cellObj.FindChild("Btn_Change").gameObject.SetActive(true);
                }
                else
                {
                    cellObj.FindChild("Btn_Change").gameObject.SetActive(false);
                }
            }
        }


        void InitDailyCell(PlayerQuestData questData, Transform parent)
        {
            //create cell
            Transform cell = GameObject.Instantiate<Transform>(m_Temp_Cell);
            cell.gameObject.SetActive(true);
            // The quest id as name is how the goto, get, update, remove and swap paths find this
            // cell again.
            cell.name = questData.m_QuestId.ToString();
            cell.SetParent(parent);
            // Zero-duration tweens reset local scale to 1, local z to 0 and rotation to zero right
            // after reparenting, since SetParent keeps the world transform and would otherwise
            // leave the clone with parent-relative values.
            cell.DOScale(1.0f, 0.0f);
            cell.DOLocalMoveZ(0.0f, 0.0f);
            cell.DOLocalRotate(new Vector3(0.0f, 0.0f, 0.0f), 0.0f);
            UpdateDailyCell(cell, questData);
		}

        /// <summary>
        /// Redraws one cell; it runs for new cells, for updates and for swaps, so each visible
        /// widget is set again from questData.
        /// </summary>
        void UpdateDailyCell(Transform cell, PlayerQuestData questData)
        {
		    int curValue = questData.m_Cur;
		    // The displayed progress is clamped: m_Cur 7 with a total of 5 shows 5/5.
		    if (curValue > questData.m_QuestData.m_Total)
		    {
			    curValue = questData.m_QuestData.m_Total;
		    }

            //初始化cell
            string content = "";
            // For both month-card quest types the formatted end date is appended to the content
            // while the card's end time is still after now; otherwise nothing is appended.
            if (questData.m_QuestData.m_QuestType == EQuestType.BuyMonthCard)
            {
                uint now = Util.GetNowTime();
                if (Player.GetLocalPlayer().m_Quest.m_MonthCardEndDate > now)
                {
                    DateTime t = Util.GetTime(Player.GetLocalPlayer().m_Quest.m_MonthCardEndDate.ToString());
                    content = string.Format(Util.GetString("MonthCardEndDate"), t.Year, t.Month, t.Day);
                }
            }

            if (questData.m_QuestData.m_QuestType == EQuestType.BuyMonthCard2)
            {
                uint now = Util.GetNowTime();
                if (Player.GetLocalPlayer().m_Quest.m_MonthCard2EndDate > now)
                {
                    DateTime t = Util.GetTime(Player.GetLocalPlayer().m_Quest.m_MonthCard2EndDate.ToString());
                    content = string.Format(Util.GetString("MonthCardEndDate"), t.Year, t.Month, t.Day);
                }
            }

            UiUtil.SetText(cell, "Text_Content", questData.m_QuestData.m_Content + content);
            UiUtil.SetText(cell, "Text_Name", questData.m_QuestData.m_QuestName);
            // The ingot widgets are hidden once before the loop and shown again if any reward is
            // item 2.
            cell.FindChild("Image3").gameObject.SetActive(false);
            cell.FindChild("Text_Yuanbao").gameObject.SetActive(false);
            // Each matching reward id writes its own label; if two rewards share an id, the later
            // one wins.
            for (int i = 0; i < questData.m_QuestData.m_Rewards.Count; ++i)
            {

                if (questData.m_QuestData.m_Rewards[i].m_ItemId == 34000)
                {
                    UiUtil.SetText(cell, "Text_Exp", "X" + questData.m_QuestData.m_Rewards[i].m_ItemCount.ToString());
                }
                else if (questData.m_QuestData.m_Rewards[i].m_ItemId == 35000)
                {
                    UiUtil.SetText(cell, "Text_ActivityValue", "X" + questData.m_QuestData.m_Rewards[i].m_ItemCount.ToString());
                }
                else if (questData.m_QuestData.m_Rewards[i].m_ItemId == 2)
                {
                    cell.FindChild("Image3").gameObject.SetActive(true);
                    cell.FindChild("Text_Yuanbao").gameObject.SetActive(true);
                    UiUtil.SetText(cell, "Text_Yuanbao", "X" + questData.m_QuestData.m_Rewards[i].m_ItemCount.ToString());
                }
            }
            
            // 4. icon
            TextureMgs.GetInstance().LoadTexture("commonui", questData.m_QuestData.m_IconName, cell.FindChild("questIcon").GetComponent<Image>());

            // NONE shows the goto button only when QuestGoto returns true (called here without the
            // trailing true the click handlers pass); DONE shows the claim button; CLOSED hides
            // goto, progress and claim and shows the Get marker.
            if (questData.m_State == PlayerQuestData.STATE_NONE)
            {
                // 5. goto
                if (UiUtil.QuestGoto(questData.m_QuestData.m_SceneType, questData.m_QuestData.m_MatchType, questData.m_QuestData.m_QuestType) == false)
                {
                    cell.FindChild("Btn_Goto").gameObject.SetActive(false);
                }
                else
                {
                    cell.FindChild("Btn_Goto").gameObject.SetActive(true);
                }

                cell.FindChild("Btn_Get").gameObject.SetActive(false);
            }
            else if (questData.m_State == PlayerQuestData.STATE_DONE)
            {
                cell.FindChild("Btn_Goto").gameObject.SetActive(false);
                cell.FindChild("Btn_Get").gameObject.SetActive(true);
                UiUtil.SetText(cell, "Btn_Get/Text", "领取");
            }
            else if (questData.m_State == PlayerQuestData.STATE_CLOSED)
            {
                cell.FindChild("Btn_Goto").gameObject.SetActive(false);
                cell.FindChild("Text_Progress").gameObject.SetActive(false);
                cell.FindChild("Btn_Get").gameObject.SetActive(false);
                cell.FindChild("Get").gameObject.SetActive(true);
            }

            // Listeners are attached on every redraw of the cell, including updates and swaps.
            UiUtil.BtnAddOnClickListenerParameter(cell, "Btn_Get", OnClickDailyGetBtn);
            UiUtil.BtnAddOnClickListenerParameter(cell, "Btn_Goto", OnClickDailyGotoBtn);          
            UiUtil.SetText(cell, "Text_Progress", curValue + "/" + questData.m_QuestData.m_Total);
        }

        void OnClickDailyGotoBtn(GameObject btnObj)
        {
		    // The quest is recovered from the parent cell's name; ushort.Parse throws if that name
		    // is not numeric, and an unknown id returns silently.
		    string name = btnObj.transform.parent.name;
		    ushort questId = ushort.Parse(name);
		    PlayerQuestData questData = Player.GetLocalPlayer().m_Quest.GetQuestById(questId);
		    if (questData == null)
		    {
			    return;
		    }
            // The window is closed before navigating to the quest's target.
            UiMgr.GetInstance().CloseUi(EUiTag.Quest);
            UiUtil.QuestGoto(questData.m_QuestData.m_SceneType, questData.m_QuestData.m_MatchType, questData.m_QuestData.m_QuestType, true);
        }

        void OnClickDailyGetBtn(GameObject btnObj)
        {
		    string name = btnObj.transform.parent.name;
		    ushort questId = ushort.Parse(name);
		    PlayerQuestData questData = Player.GetLocalPlayer().m_Quest.GetQuestById(questId);
		    if (questData == null)
		    {
			    return;
		    }

		    // A NONE quest behaves like the goto button.
		    if (questData.m_State == PlayerQuestData.STATE_NONE)
		    {
                UiMgr.GetInstance().CloseUi(EUiTag.Quest);
                UiUtil.QuestGoto(questData.m_QuestData.m_SceneType, questData.m_QuestData.m_MatchType, questData.m_QuestData.m_QuestType, true);
            }
		    else if (questData.m_State == PlayerQuestData.STATE_DONE)
		    {
			    // Claims the reward, marks the quest CLOSED locally, then ShowPanelDaily rebuilds
			    // and resorts the list so the claimed quest moves among the closed ones at the
			    // end.
			    ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
			    Packet packet = conn.BeginWritePacket((int)EQuestPacket.GetReward);
                packet.Write(questId);
			    conn.EndPacket();
			    Player.GetLocalPlayer().m_Quest.GetQuestById(questId).m_State = PlayerQuestData.STATE_CLOSED;
                btnObj.transform.parent.FindChild("Get").gameObject.SetActive(true);
                btnObj.transform.parent.FindChild("Text_Progress").gameObject.SetActive(false);
                btnObj.SetActive(false);
                ShowPanelDaily();
            }
        }

        void OnChangeDaily(GameObject go)
        {
            Transform btnParentTrans = go.transform.parent;
            string name = btnParentTrans.name;
            ushort questId = ushort.Parse(name);
            // Only sends the request; the replacement cell is drawn when OnChangeDailyOK is
            // called.
            SendChangeDaily(questId);
        }

        public void SendChangeDaily(ushort questId)
        {
            ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
            Packet packet = conn.BeginWritePacket((int)EQuestPacket.ChangeDaily);
            packet.Write(questId);
            conn.EndPacket();
        }


        public void OnAddQuest(PlayerQuestData questData)
        {
            // The new cell is appended at the end without resorting; order is restored at the next
            // ShowPanelDaily.
            InitDailyCell(questData, m_Content_Daily);
        }

		public void OnUpdateQuest(PlayerQuestData questData)
		{
            for (int i = 0; i < m_Content_Daily.childCount; ++i)
            {
                Transform cell = m_Content_Daily.GetChild(i);
		        ushort cellId;
		        // TryParse skips children whose names are not numbers; only the first matching
		        // cell is redrawn.
		        if (ushort.TryParse(cell.name, out cellId) && cellId == questData.m_QuestId)
		        {
			        UpdateDailyCell(cell, questData);
			        break;
                }
            }
		}
        public void OnRemoveQuest(ushort questId)
		{
            //判断是不是日常任务, 主线任务不需要从界面上删掉
            if (QuestDataMgr.GetInstance().GetQuestData(questId) != null)
            {
                for (int i = 0; i < m_Content_Daily.childCount; ++i)
                {
                    Transform cell = m_Content_Daily.GetChild(i);
                    ushort cellId;
                    if (ushort.TryParse(cell.name, out cellId) && cellId == questId)
                    {
                        // Only the first cell with this id is destroyed.
                        GameObject.DestroyObject(cell.gameObject);
                        break;
                    }
                }
            }
        }

        public void OnChangeDailyOK(ushort questId, PlayerQuestData newQuestData)
        {
            for (int i = 0; i < m_Content_Daily.childCount; ++i)
            {
                Transform cell = m_Content_Daily.GetChild(i);
                ushort cellId;
                if (ushort.TryParse(cell.name, out cellId) && cellId == questId)
                {
                    // Renamed first so that later clicks on this cell resolve to the new quest.
                    cell.name = newQuestData.m_QuestId.ToString();
                    // Layout is turned off so that adding the clone below does not reflow the
                    // other cells.
                    cell.parent.GetComponent<GridLayoutGroup>().enabled = false;

                    GameObject oldObj = GameObject.Instantiate<GameObject>(cell.gameObject, cell.parent);
                    // The clone, still showing the old quest, fades out over 0.3 seconds (2.0 ×
                    // 0.15), the same span as the delay below.
                    UiUtil.SetChildrenFadeOut(oldObj, 2.0f * 0.15f);

                    // The real cell is redrawn with the new quest but kept hidden until the old
                    // copy has faded.
                    UpdateDailyCell(cell, newQuestData);
                    cell.gameObject.SetActive(false);
                        
                    // After 0.3 seconds the real cell reappears, layout is turned back on, the
                    // cell fades in and the clone is deleted.
                    Util.DelayCall(2.0f * 0.15f, GetObject(),
                        () =>
                        {
                            cell.gameObject.SetActive(true);
                            cell.parent.GetComponent<GridLayoutGroup>().enabled = true;
                            UiUtil.SetChildrenFadeIn(cell.gameObject, 2.0f * 0.15f);
                            UiUtil.SafeDeleteObject(oldObj);
                        }
                    );
                    break;
                }
            }

            // Runs whether or not a matching cell was found, so every swap button reflects today's
            // swap date.
            UpdateChangeButton();
        }


        /// <summary>
        /// Plays the "Sway" clip when the back button is pressed down.
        /// </summary>
        public void OnCloseDown(GameObject obj)
        {
            GetObject().transform.Find("Panel_Quest/Back_zhuanshi").GetComponent<Animation>().Play("Sway");
        }
    }
}
