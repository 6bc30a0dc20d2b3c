/*
 * Drives a leaderboard screen with one tab per ERankType category. Each tab can page through
 * several seasons, and each season's rows arrive a page at a time. Init wires the tabs and
 * buttons, then sends a season-list request. The reply fills the per-category SeasonList entries,
 * picks the newest season and asks for its first page. Rank-list replies are stored into the
 * matching SeasonData and drawn only if they still match the current tab and selected season.
 * m_TabIndex and m_SelectedSeasonDate are shared by every handler and together decide which
 * SeasonData the paging and season buttons act on.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using GamePlugin;


namespace GameDll
{
    public class RankList : UiBase
	{
        NetFramework m_NetFramework = null;
        ClientConnection m_WorldConn = null;

        /// <summary>
        /// Season key shared by all tabs; InitSeasonInfo and InitPage read it as year * 100 + month
        /// (for example 123405 shows year 1234, month 5), and 0 means no season is known yet, so
        /// the labels show "?".
        /// </summary>
        private uint m_SelectedSeasonDate = 0;

        /// <summary>
        /// Indexed by the ERankType value; the constructor guarantees slot i holds the list whose
        /// m_RankType is (ERankType)i.
        /// </summary>
        private SeasonList[] m_SeasonLists = new SeasonList[(int)ERankType.CountOfRankList];//赛季数据

        private int m_TabIndex = 0;//标签索引
        /// <summary>
        /// Toggle i is the child "Panel_Tabs/Toggle(i+1)" and stands for ERankType i, so the tab
        /// index doubles as an index into m_SeasonLists.
        /// </summary>
        private Toggle[] m_TabButtons = new Toggle[(int)ERankType.CountOfRankList];

        /// <summary>
        /// Row template that CreateNewCell clones for every displayed rank entry.
        /// </summary>
        private Transform m_CellInfoBase = null;

        private Transform m_Panel_RankList = null; //排行数据显示
        private Transform m_Button_NextSeason = null;
        private Transform m_Button_PrevSeason = null;
        private Transform m_Button_NextPage = null;
        private Transform m_Button_PrevPage = null;
        private Transform m_Text_PageInfo = null;//页码
        private Transform m_Text_SelfRankNo = null;//我的排名
        private Transform m_Text_SelfData2 = null;//额外信息

        public RankList()
        {
            // Creates one SeasonList per category before any packet can arrive, so the packet
            // handlers can index m_SeasonLists without null checks.
            for (uint i = 0; i < (uint)ERankType.CountOfRankList; ++i)
            {
                m_SeasonLists[i] = new SeasonList();
                m_SeasonLists[i].m_RankType = (ERankType)i;
            }

            m_NetFramework = NetFramework.GetInstance();
            m_WorldConn = m_NetFramework.GetClientConnection();
            // The packet handlers are registered here, at construction, rather than in Init.
            Register();
        }

        /// <summary>
        /// Hides rather than overrides the base method, so only calls made through a RankList
        /// reference get the "Root" child; if "Root" is absent it falls back to the base object.
        /// </summary>
        public new GameObject GetObject()
        {
            GameObject obj = base.GetObject();
            if(obj == null) return null;
            
            Transform trans = obj.transform.FindChild("Root");
            if (trans == null) return obj;
            return trans.gameObject;
        }

        /// <summary>
        /// Both parameters are ignored; every call builds a fresh instance, which also registers
        /// its own packet handlers.
        /// </summary>
        static public RankList Create(EUiTag tag, UiOpenOptionAndStyle style)
        {
            RankList ui = new RankList();
            return ui;
        }

        public void Register()
        {
            NetFramework NetFramework = NetFramework.GetInstance();
          
            // Both handlers are bound to this instance, so replies for either packet type are
            // routed into this object's season data.
            NetFramework.RegisterPacket((int)EDataSyncPacket.W2C_SeasonRankListResult, new ClientConnection.PacketEventHandler(this.OnPacket_SeasonRankListResult));
            NetFramework.RegisterPacket((int)EDataSyncPacket.W2C_RankListResult, new ClientConnection.PacketEventHandler(this.OnPacket_RankListResult));

        }

        public override void Init()
        {
            GameObject obj = GetObject();

            for (int i = 0; i < m_TabButtons.Length; ++i)
            {
                m_TabButtons[i] = obj.transform.FindChild("Panel_Tabs/Toggle" + (i + 1)).gameObject.GetComponent<Toggle>();
            }

            //初始化标签索引
            int index = Util.GetSaveIndex("RankListType");
            if (index < 0 || index >= m_TabButtons.Length)
            {
                index = 0;
            }
            m_TabIndex = index;
            for (int i = 0; i < m_TabButtons.Length; ++i)
            {
                m_TabButtons[i].isOn = (i == m_TabIndex);
            }

            for (int i = 0; i < m_TabButtons.Length; ++i)
            {
                // Copies the loop variable because a C# for loop shares one variable across
                // iterations; without the copy every listener would see the final value of i.
                int tabIndex = i;
                // Clears earlier listeners so that running Init again does not stack duplicate
                // handlers on the same toggle.
                m_TabButtons[i].onValueChanged.RemoveAllListeners();
                m_TabButtons[i].onValueChanged.AddListener((isChecked) =>
                {
                    if(isChecked)
                        OnTabClick(tabIndex, isChecked);
                    // The toggle text is refreshed on both on and off changes, while tab switching
                    // runs only for the toggle that became checked.
                    UiUtil.ToggleTextUpdate(m_TabButtons[tabIndex]);
                });

                UiUtil.ToggleTextUpdate(m_TabButtons[tabIndex]);
            }

            m_Button_NextSeason = obj.transform.FindChild("Button_NextSeason");
            // The season and page buttons stay hidden until InitSeasonInfo or InitPage decides,
            // from the loaded data, whether they apply.
            m_Button_NextSeason.gameObject.SetActive(false);
            UiUtil.BtnAddOnClickListener(m_Button_NextSeason.gameObject, OnClick_NextSeason);

            m_Button_PrevSeason = obj.transform.FindChild("Button_PrevSeason");
            m_Button_PrevSeason.gameObject.SetActive(false);
            UiUtil.BtnAddOnClickListener(m_Button_PrevSeason.gameObject, OnClick_PrevSeason);

            m_Button_NextPage = obj.transform.FindChild("Button_NextPage");
            m_Button_NextPage.gameObject.SetActive(false);
            UiUtil.BtnAddOnClickListener(m_Button_NextPage.gameObject, OnClick_NextPage);

            m_Button_PrevPage = obj.transform.FindChild("Button_PrevPage");
            m_Button_PrevPage.gameObject.SetActive(false);
            UiUtil.BtnAddOnClickListener(m_Button_PrevPage.gameObject, OnClick_PrevPage);

            UiUtil.BtnAddOnClickListener(obj.transform, "Button_Back", OnBack);
            EventTriggerListener listener = EventTriggerListener.Get(GetObject().transform.Find("Button_Back").gameObject);
            // A press-down on the back button plays an animation, while the click listener above
            // closes the screen.
            listener.onDown = OnCloseDown;

            m_CellInfoBase = obj.transform.FindChild("CellInfo");

            m_Panel_RankList = obj.transform.FindChild("Panel_RankList");

            m_Text_PageInfo = obj.transform.FindChild("Text_PageInfo");

            m_Text_SelfRankNo = obj.transform.FindChild("Text_SelfRankNo");
            m_Text_SelfData2 = obj.transform.FindChild("Text_SelfData2");
            m_Text_SelfRankNo.gameObject.SetActive(false);
            m_Text_SelfData2.gameObject.SetActive(false);

            m_Text_PageInfo.GetComponent<Text>().text = "0 / 0";
            // Runs before any data arrives, so with a zero season date it shows "?" placeholders
            // and keeps the season buttons hidden.
            InitSeasonInfo();

            // The reply comes back through OnPacket_SeasonRankListResult, which then requests the
            // first rank page.
            OnRequstSeasonList();

            if (!m_NoOpenAnim)
            {
                UiUtil.SetChildrenFadeIn(GetObject());
            }
        }

        //请求赛季排名列表
        public void OnRequstSeasonList()
        {
            Packet packet = m_WorldConn.BeginWritePacket((int)EDataSyncPacket.C2W_RequestSeasonRankList);
            m_WorldConn.EndPacket();
        }

        //请求排行列表
        public void OnRequstRankList(uint rankType, uint seasonDate, uint beginIndex)
        {
            // Wire layout is a 16-bit category, a 32-bit season date and a 16-bit start row index,
            // in that order.
            Packet packet = m_WorldConn.BeginWritePacket((int)EDataSyncPacket.C2W_RequestRankList);
            packet.Write((ushort)rankType);
            packet.Write(seasonDate);
            packet.Write((ushort)beginIndex);
            m_WorldConn.EndPacket();
        }

        //赛季排名列表返回
        public void OnPacket_SeasonRankListResult(Packet packet)
        {
            //最新赛季日期
            m_SelectedSeasonDate = packet.ReadUint();
            ushort rankCount = packet.ReadUInt16();
            LogUtil.Log("OnPacket_SeasonRankListResult m_SelectedSeasonDate=" + m_SelectedSeasonDate + " rankCount=" + rankCount);
            for (int i = 0; i < rankCount; ++i)
            {
                // The i-th category block fills m_SeasonLists[i], so the server must send the
                // categories in ERankType order. A rankCount above ERankType.CountOfRankList would run past
                // the end of the array.
                SeasonList seasonList = m_SeasonLists[i];
                seasonList.m_SelfRankNo = packet.ReadInt();
                ushort seasonCount = packet.ReadUInt16();
                for (int j = 0; j < seasonCount; ++j)
                {
                    uint seasonDate = packet.ReadUint();
                    // Seasons already known are kept as they are, so any pages cached for them
                    // survive a repeated season-list reply.
                    SeasonData data = seasonList.GetData(seasonDate);
                    if (data == null)
                    {
                        data = new SeasonData();
                        data.m_RankType = (ERankType)i;
                        data.m_SeasonDate = seasonDate;
                        data.m_IsHistoryData = seasonDate < m_SelectedSeasonDate;
                        seasonList.AddData(data);
                    }
                }
                // Sorts season dates ascending, so index 0 is the oldest season and the last entry
                // is the newest; the prev/next season buttons and the tab fallback rely on this
                // order.
                seasonList.m_SeasonDateList.Sort((a, b) => { if (a == b) { return 0; } else if (a > b) { return 1; } return -1; });
            }
            InitSeasonInfo();

            UpdateSelfInfo();

            //请求第一页数据
            SeasonList seasonList1 = m_SeasonLists[m_TabIndex];
            SeasonData seasonData = seasonList1.GetData(m_SelectedSeasonDate);
            if (seasonData == null)
            {
                return;
            }
            // Asks for the page at m_PageIndex of the newest season in the current tab; if that
            // tab has no entry for the newest date, nothing is requested.
            OnRequstRankList((uint)seasonList1.m_RankType, seasonData.m_SeasonDate, (uint)(seasonData.m_PageIndex * seasonData.m_PageSize));
        }

        //排行列表返回
        public void OnPacket_RankListResult(Packet packet)
        {
            ushort type = packet.ReadUInt16();
            uint seasonDate = packet.ReadUint();
            // The type sent back by the server indexes the category array directly, so it must be
            // below ERankType.CountOfRankList. A reply for a season this client never listed is dropped.
            SeasonData seasonData = m_SeasonLists[type].GetData(seasonDate);
            if (seasonData == null)
            {
                return;
            }
            //解析赛季数据
            seasonData.ParseStream(packet);
            // A reply for a tab or season the user has already left is cached but not drawn, so a
            // late reply cannot replace the current view.
            if (m_TabIndex == type && m_SelectedSeasonDate == seasonDate)
            {
                InitPage(seasonData, seasonData.m_PageIndex);
            }
        }

        /// <summary>
        /// Also called from the toggle listener; the isChecked check repeats the listener's filter
        /// so a direct call with false does nothing.
        /// </summary>
        public void OnTabClick(int index, bool isChecked)
        {
            if (!isChecked)
            {
                return;
            }
            SoundPlayMgr.GetInstance().PlayEffect("ClickBox", ESoundPlayChannel.None);

            m_TabIndex = index;
            Util.SetSaveIndex("RankListType", m_TabIndex);

            // The selected season is shared across tabs, so the new tab may have no entry for it.
            SeasonData seasonData = m_SeasonLists[m_TabIndex].GetData(m_SelectedSeasonDate);
            //没有数据
            if (seasonData == null)
            {
                //没数据情况
                if (m_SeasonLists[m_TabIndex].m_SeasonDateList.Count == 0)
                {
                    Util.SafeDestroyObjectChildren(m_Panel_RankList);
                    return;
                }
                else
                {
                    // Falls back to the last, newest date in the sorted list. For example, dates
                    // [A, B, C] select C and make it the shared selected season.
                    seasonData = m_SeasonLists[m_TabIndex].GetData(m_SeasonLists[m_TabIndex].m_SeasonDateList[m_SeasonLists[m_TabIndex].m_SeasonDateList.Count - 1]);
                    if (seasonData == null)
                    {
                        Util.SafeDestroyObjectChildren(m_Panel_RankList);
                        return;
                    }
                    m_SelectedSeasonDate = m_SeasonLists[m_TabIndex].m_SeasonDateList[m_SeasonLists[m_TabIndex].m_SeasonDateList.Count - 1];
                }
            }
            InitSeasonInfo();

            UpdateSelfInfo();

            //初始化页
            seasonData.m_PageIndex = 0;
            if (seasonData.HasData(seasonData.m_PageIndex))
            {
                InitPage(seasonData, seasonData.m_PageIndex);
            }
            else
            {
                OnRequstRankList((uint)seasonData.m_RankType, seasonData.m_SeasonDate, (uint)(seasonData.m_PageIndex * seasonData.m_PageSize));
            }
        }

        public void InitSeasonInfo()
        {
            Text text_Year = GetObject().transform.FindChild("Text_Year").GetComponent<Text>();
            Text text_Month = GetObject().transform.FindChild("Text_Month").GetComponent<Text>();

            if (m_SelectedSeasonDate > 0)
            {
                uint year = m_SelectedSeasonDate / 100;
                uint month = m_SelectedSeasonDate % 100;
                text_Year.text = year + "年";
                text_Month.text = month + "月";

                // IndexOf returns -1 when the selected date is not in this tab's list, and both
                // buttons are then hidden. For example, with three dates and index 2, Prev is
                // shown and Next is hidden.
                int sessionIndex = m_SeasonLists[m_TabIndex].m_SeasonDateList.IndexOf(m_SelectedSeasonDate);

                m_Button_PrevSeason.gameObject.SetActive(sessionIndex > 0);
                m_Button_NextSeason.gameObject.SetActive(sessionIndex >= 0 && sessionIndex < m_SeasonLists[m_TabIndex].m_SeasonDateList.Count - 1);
            }
            else
            {
                text_Year.text = "?";
                text_Month.text = "?";
                m_Button_PrevSeason.gameObject.SetActive(false);
                m_Button_NextSeason.gameObject.SetActive(false);
            }
        }

        public void OnClick_PrevSeason()
        {
            int sessionIndex = m_SeasonLists[m_TabIndex].m_SeasonDateList.IndexOf(m_SelectedSeasonDate);

            if (sessionIndex > 0)
            {
                // Moves to the next older season, since the list is sorted ascending.
                m_SelectedSeasonDate = m_SeasonLists[m_TabIndex].m_SeasonDateList[sessionIndex - 1];
                SeasonData seasonData = m_SeasonLists[m_TabIndex].GetData(m_SelectedSeasonDate);
                // A season not yet loaded is requested from row 0 and drawn when
                // OnPacket_RankListResult sees it matches; a loaded one is redrawn from its first
                // page without a request.
                if (!seasonData.m_IsInit)
                {
                    OnRequstRankList((uint)seasonData.m_RankType, seasonData.m_SeasonDate, 0);
                }
                else
                {
                    seasonData.m_PageIndex = 0;
                    InitPage(seasonData, seasonData.m_PageIndex);
                }
                // Called after m_SelectedSeasonDate changes so the year/month labels and button
                // visibility follow the new position.
                InitSeasonInfo();
            }
        }

        public void OnClick_NextSeason()
        {
            int sessionIndex = m_SeasonLists[m_TabIndex].m_SeasonDateList.IndexOf(m_SelectedSeasonDate);

            // The bound mirrors InitSeasonInfo's Next visibility check, so the click does nothing
            // on the newest season or when the date is not in the list.
            if (sessionIndex >= 0 && sessionIndex < m_SeasonLists[m_TabIndex].m_SeasonDateList.Count - 1)
            {
                m_SelectedSeasonDate = m_SeasonLists[m_TabIndex].m_SeasonDateList[sessionIndex + 1];
                SeasonData seasonData = m_SeasonLists[m_TabIndex].GetData(m_SelectedSeasonDate);
                if (!seasonData.m_IsInit)
                {
                    OnRequstRankList((uint)seasonData.m_RankType, seasonData.m_SeasonDate, 0);
                }
                else
                {
                    seasonData.m_PageIndex = 0;
                    InitPage(seasonData, seasonData.m_PageIndex);
                }
                InitSeasonInfo();
            }
        }

        /// <summary>
        /// Labels come from seasonData.m_SeasonDate rather than m_SelectedSeasonDate, so they
        /// always match the rows being drawn.
        /// </summary>
        public void InitPage(SeasonData seasonData, int pageIndex)
        {
            Text text_Year = GetObject().transform.FindChild("Text_Year").GetComponent<Text>();
            Text text_Month = GetObject().transform.FindChild("Text_Month").GetComponent<Text>();
            uint year = seasonData.m_SeasonDate / 100;
            uint month = seasonData.m_SeasonDate % 100;
            text_Year.text = year + "年";
            text_Month.text = month + "月";

            // Clears the previous page's rows before cloning new ones, so rows never pile up
            // across redraws.
            Util.SafeDestroyObjectChildren(m_Panel_RankList);

            // Rows are addressed by absolute index. For example, page 2 with page size 10 covers
            // rows 20 to 29, and missing rows are skipped, so a short last page shows fewer cells.
            int beginIndex = pageIndex * seasonData.m_PageSize;
            for (int i = 0; i < seasonData.m_PageSize; ++i)
            {
                int index = beginIndex + i;
                RankData rd = seasonData.GetData((ushort)index);
                if (rd != null)
                {
                    Transform trans = CreateNewCell(rd, seasonData.m_RankType);
                    trans.SetParent(m_Panel_RankList);
                    trans.localScale = Vector3.one;
                    trans.localPosition = new Vector3(trans.localPosition.x, trans.localPosition.y, 0);
                    trans.eulerAngles = Vector3.zero;
                }
            }

            // With one page or none the pager is hidden entirely instead of showing arrows that
            // lead nowhere.
            if (seasonData.m_PageCount <= 1)
            {
                m_Text_PageInfo.GetComponent<Text>().text = "0/0";
                m_Text_PageInfo.gameObject.SetActive(false);
                m_Button_PrevPage.gameObject.SetActive(false);
                m_Button_NextPage.gameObject.SetActive(false);
            }
            else
            {
                // Shows a 1-based page number. For example, pageIndex 0 of 3 pages reads "1/3",
                // with Prev grayed and Next active.
                m_Text_PageInfo.GetComponent<Text>().text = (pageIndex + 1).ToString() + "/" + seasonData.m_PageCount;
                UiUtil.SetImageGrayStyle(m_Button_PrevPage.gameObject, pageIndex <= 0);
                UiUtil.SetImageGrayStyle(m_Button_NextPage.gameObject, pageIndex >= seasonData.m_PageCount - 1);

                m_Text_PageInfo.gameObject.SetActive(true);
                m_Button_PrevPage.gameObject.SetActive(true);
                m_Button_NextPage.gameObject.SetActive(true);
            }

            UiUtil.SetChildrenFadeIn(m_Panel_RankList.gameObject, 0.3f);
        }

        //上一页
        public void OnClick_PrevPage()
        {
            SeasonData seasonData = m_SeasonLists[m_TabIndex].GetData(m_SelectedSeasonDate);
            //已经是第一页
            if (seasonData.m_PageIndex <= 0)
            {
                return;
            }
            // Earlier pages were already fetched on the way forward, so stepping back redraws from
            // cache without a request.
            --seasonData.m_PageIndex;
            
            InitPage(seasonData, seasonData.m_PageIndex);
        }

        //下一页
        public void OnClick_NextPage()
        {
            SeasonData seasonData = m_SeasonLists[m_TabIndex].GetData(m_SelectedSeasonDate);

            //已经是最后一页
            if (seasonData.m_PageIndex + 1 >= seasonData.m_PageCount)
            {
                return;
            }
            // The index advances before any request, so when the reply arrives
            // OnPacket_RankListResult draws exactly this page.
            ++seasonData.m_PageIndex;

            if (seasonData.HasData(seasonData.m_PageIndex))
            {
                InitPage(seasonData, seasonData.m_PageIndex);
            }
            else
            {
                OnRequstRankList((uint)seasonData.m_RankType, seasonData.m_SeasonDate, (uint)(seasonData.m_PageIndex * seasonData.m_PageSize));
            }
        }

        public Transform CreateNewCell(RankData rankData, ERankType rankType)
        {
            // The caller is responsible for parenting and resetting the transform of the clone.
            Transform newData = GameObject.Instantiate(m_CellInfoBase);
            newData.gameObject.SetActive(true);
            // Stores the row's RankData on the cell root; OnView reads it back from the button's
            // parent.
            newData.gameObject.AddComponent<DataComponent>().SetObject(rankData);
            Text text_No = newData.FindChild("Text_No").GetComponent<Text>();
            Text text_Name = newData.FindChild("Text_Name").GetComponent<Text>();
            Text text_Data1 = newData.FindChild("Text_Data1").GetComponent<Text>();
            Text text_Data2 = newData.FindChild("Text_Data2").GetComponent<Text>();

            // m_RankNo is 0-based, so rank 0 is shown as "1".
            text_No.text = (1 + rankData.m_RankNo).ToString();

            text_Name.text = rankData.m_PlayerName;

            UiUtil.ShowPlayerName(newData.FindChild("Text_Name"), rankData.m_PlayerName, (int)rankData.m_BlueLevel);

            if (rankType == ERankType.Ladder)
            {
                // Ladder rows replace the plain number with a level widget, which is then shifted
                // by half its size.
                RectTransform rect = Util.SetPlayerLadderLvlShow(text_Data1.transform, rankData.m_LadderLvl, (int)rankData.m_Data1, false, rankData.m_Data1);
                rect.localPosition = new Vector3(-rect.sizeDelta.x / 2, rect.sizeDelta.y / 2, 0);
            }
            else
            {
                text_Data1.text = rankData.m_Data1.ToString();
            }

            text_Data2.text = rankData.m_Data2.ToString();

            HeadImageMgr.SetPlayerIcon(newData.FindChild("playerIcon"), rankData.m_HeadIcon, rankData.m_Sex, false, rankData.m_IsOnline);

            // Ranks 0, 1 and 2 turn on Image1 to Image3, and every lower rank shares Image4.
            newData.FindChild("Panel_Bgs/Image" + ((rankData.m_RankNo < 3) ? (rankData.m_RankNo + 1) : 4)).gameObject.SetActive(true);

            // OnView reaches the data through transform.parent, so Button_Bg must stay a direct
            // child of the cell root.
            UiUtil.BtnAddOnClickListenerParameter(newData, "Button_Bg", OnView);
            return newData;
        }

        void UpdateSelfInfo()
        {
            int rankNo = m_SeasonLists[m_TabIndex].m_SelfRankNo;
            // A rank of 0 or below is shown as "not on the list"; any value of 1 or more is shown
            // as is.
            string str = (rankNo >= 1) ? ("我的排名:第" + rankNo + "名") : "我的排名:未上榜";
            m_Text_SelfRankNo.gameObject.SetActive(true);
            m_Text_SelfRankNo.GetComponent<Text>().text = str;

            str = "";
            // Each category reads the longest win streak from its matching match type and relabels
            // the Data1 column header; tabs of any other category leave the extra line empty and
            // keep the old header.
            if (m_TabIndex == (int)ERankType.Ladder)
            {
                str = "最长连胜:" + Player.GetLocalPlayer().m_MatchInfos[(int)EMatchType.Ladder].m_MaxWinStreakCount + "连胜";
                this.GetObject().transform.FindChild("Head_Data1/Text").GetComponent<Text>().text = "当前实力";
            }
            else if (m_TabIndex == (int)ERankType.Now)
            {
                str = "最长连胜:" + Player.GetLocalPlayer().m_MatchInfos[(int)EMatchType.Now].m_MaxWinStreakCount + "连胜";
                this.GetObject().transform.FindChild("Head_Data1/Text").GetComponent<Text>().text = "十胜次数";
            }
            else if (m_TabIndex == (int)ERankType.Now8)
            {
                str = "最长连胜:" + Player.GetLocalPlayer().m_MatchInfos[(int)EMatchType.Now8].m_MaxWinStreakCount + "连胜";
                this.GetObject().transform.FindChild("Head_Data1/Text").GetComponent<Text>().text = "夺冠次数";
            }
            m_Text_SelfData2.gameObject.SetActive(true);
            m_Text_SelfData2.GetComponent<Text>().text = str;
        }

        public void OnBack()
        {
            UiMgr.GetInstance().CloseUi(EUiTag.RankList);
        }

        public void OnView(GameObject obj)
        {
            RankData rankData = (RankData)obj.transform.parent.GetComponent<DataComponent>().GetObject();
            ClientConnection worldConn = NetFramework.GetInstance().GetClientConnection();
            Packet packet = worldConn.BeginWritePacket((int)ESocialPacket.PlayerDetailInfo);
            // The request carries a 16-bit value of 1 followed by the player id taken from the
            // clicked row.
            packet.Write((ushort)1);
            packet.Write(rankData.m_PlayerId);
            worldConn.EndPacket();
            LogUtil.Log("OnView " + rankData.m_PlayerName);
        }

        public void OnCloseDown(GameObject obj)
        {
            // Only plays the sway animation on press; closing is left to the click handler OnBack.
            GetObject().transform.Find("Back_zhuanshi").GetComponent<Animation>().Play("Sway");
        }
    }
}
