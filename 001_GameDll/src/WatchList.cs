/*
 * Shows a tabbed list of matches the player can spectate, one tab per match type, filled from
 * world-server replies. The constructor registers two packet handlers. Init binds the UI, restores
 * the last tab, starts the refresh-button and clock coroutines, and sends the first list request.
 * Each request carries the tab's serial id and the scene ids it already holds; the reply rebuilds
 * that tab's shown list and merges it into a per-tab history list holding the same objects.
 * UpdateList turns the shown list into cells whose DataComponents carry the scene and player ids
 * later read by the timer, watch and view handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using GamePlugin;
using System;
namespace GameDll
{
    public class WatchList : UiBase
    {
        private NetFramework m_NetFramework;
        private ClientConnection m_WorldConn;

        private Transform m_View;
        private Transform m_CellInfoBase;
        private Button m_Btn_Refresh;
        /// <summary>
        /// Sizes every per-tab array; an index means the same tab in all of them, following the
        /// mapping in GetIndexByMatchType.
        /// </summary>
        private static int TAB_COUNT = 4;
        // 0代表天梯，1代表业余，2代表乡野(第三版ui设计改成了8连)，3代表周赛
        private Toggle[] m_TabButtons = new Toggle[TAB_COUNT];
        /// <summary>
        /// Scenes from the latest reply for each tab, and the source of the cells UpdateList
        /// builds; each reply clears its tab's list before refilling it.
        /// </summary>
        private List<FightSceneInfo>[] m_SceneInfos = new List<FightSceneInfo>[TAB_COUNT];
        /// <summary>
        /// Every scene seen for a tab since its serial id last changed; these ids are sent back
        /// with each request, and entries merged from a reply are the same objects as the shown
        /// ones.
        /// </summary>
        private List<FightSceneInfo>[] m_AllSceneInfos = new List<FightSceneInfo>[TAB_COUNT];
        /// <summary>
        /// Set from the reply's open flag and only read to decide whether an empty tab shows the
        /// not-open panel.
        /// </summary>
        private bool[] m_IsOpenScenes = new bool[TAB_COUNT];
        /// <summary>
        /// Last serial id received per tab; 0 until a reply with a nonzero serial arrives, and
        /// OnTabClick only requests a list for a tab still at 0.
        /// </summary>
        private uint[] m_UpdateSerialIds = new uint[TAB_COUNT];

        /// <summary>
        /// Tab whose list is shown and requested; Init may replace it with the saved index.
        /// </summary>
        private int m_TabIndex = 0;

        public WatchList()
        {
            // Every tab gets empty lists up front, so UpdateList and the request code can read any
            // tab before its first reply.
            for (int i = 0; i < m_SceneInfos.Length; ++i)
            {
                m_SceneInfos[i] = new List<FightSceneInfo>();
                m_AllSceneInfos[i] = new List<FightSceneInfo>();
                m_UpdateSerialIds[i] = 0;
            }

            // Cached for OnRequstWatchRoomList; the other senders fetch the connection again each
            // time.
            m_NetFramework = NetFramework.GetInstance();
            m_WorldConn = m_NetFramework.GetClientConnection();
            // Handlers are registered here, before Init binds the UI, so each instance registers
            // its own pair.
            this.Register();
        }

        public GameObject GetObject()
        {
            // Prefers the child named Root when present, so every lookup in Init and UpdateList is
            // relative to that child rather than the outer object.
            GameObject obj = base.GetObject();
            if (obj == null)
                return null;

            Transform t = obj.transform.FindChild("Root");
            if (t == null)
                return obj;
            else
                return t.gameObject;
        }

        public static WatchList Create(EUiTag tag, UiOpenOptionAndStyle style)
        {
            // Tag and style are ignored; every call builds a fresh instance, which registers its
            // packet handlers again.
            return new WatchList();
        }

        public void Register()
        {
            NetFramework framework = NetFramework.GetInstance();
            framework.RegisterPacket((ushort)EMatchPacket.W2C_WatchRoomList, new ClientConnection.PacketEventHandler(OnPacket_WatchRoomList));
            framework.RegisterPacket((ushort)EMatchPacket.QuerySceneStatus, new ClientConnection.PacketEventHandler(OnPacket_QuerySceneStatus));
        }

        private int GetIndexByMatchType(EMatchType matchType)
        {
            // Any other match type falls back to 0, so such a reply would be stored under the
            // ladder tab.
            if (matchType == EMatchType.Ladder) return 0;
            if (matchType == EMatchType.Now) return 1;
            if (matchType == EMatchType.Now8) return 2;
            if (matchType == EMatchType.WeekQualifier) return 3;

            return 0;
        }

        private EMatchType GetMatchTypeByIndex()
        {
            // An index outside 0..3 maps to PVE, which has no tab here.
            if (m_TabIndex == 0) return EMatchType.Ladder;
            if (m_TabIndex == 1) return EMatchType.Now;
            if (m_TabIndex == 2) return EMatchType.Now8;
            if (m_TabIndex == 3) return EMatchType.WeekQualifier;

            return EMatchType.PVE;
        }

        public override void Init()
        {
            GameObject obj = this.GetObject();
            obj.AddComponent<MyMonoBehaviour>();

            // 记录一些公共的UI便于操作
            m_View = obj.transform.FindChild("RoomList/Viewport");
            // CellInfo is kept only as a template; CreateNewCell clones it for every row.
            m_CellInfoBase = obj.transform.FindChild("CellInfo");
            m_Btn_Refresh = obj.transform.FindChild("Button_Refresh").GetComponent<Button>();

            m_TabButtons[0] = obj.transform.FindChild("Panel_Tabs/Toggle_Ladder").gameObject.GetComponent<Toggle>();
            m_TabButtons[1] = obj.transform.FindChild("Panel_Tabs/Toggle_Now").gameObject.GetComponent<Toggle>();
            m_TabButtons[2] = obj.transform.FindChild("Panel_Tabs/Toggle_Now8").gameObject.GetComponent<Toggle>();
            m_TabButtons[3] = obj.transform.FindChild("Panel_Tabs/Toggle_Week").gameObject.GetComponent<Toggle>();

            // 读取上次选中的页面
            int index = Util.GetSaveIndex("WatchList");
            // A saved index outside 0..3 leaves m_TabIndex at 0 and the toggles as the prefab set
            // them.
            if (index >= 0 && index < m_TabButtons.Length)
            {
                m_TabIndex = index;
                for (int i = 0; i < m_TabButtons.Length; ++i)
                {
                    if (i == m_TabIndex)
                        m_TabButtons[i].isOn = true;
                    else
                        m_TabButtons[i].isOn = false;
                }
            }

            for (int i = 0; i < m_TabButtons.Length; ++i)
            {
                // The loop variable is shared across iterations of a C# for loop, so the closure
                // needs this per-iteration copy to report its own tab.
                int tabIndex = i;
                // Clearing first keeps a repeated Init from stacking a second handler on each
                // toggle.
                m_TabButtons[i].onValueChanged.RemoveAllListeners();
                m_TabButtons[i].onValueChanged.AddListener(delegate(bool isChecked) 
                {
                    // Turning a toggle off also fires this handler; only turning one on switches
                    // tabs, but the label style is refreshed for both states.
                    if (isChecked)
                    {
                        OnTabClick(tabIndex, isChecked);
                    }                    
                    UiUtil.ToggleTextUpdate(m_TabButtons[tabIndex], null, true);
                });
                // Brings every label in line with the isOn values set above before any click
                // happens.
                UiUtil.ToggleTextUpdate(m_TabButtons[tabIndex], null, true);
            }

            
            UiUtil.BtnAddOnClickListener(obj.transform, "OnBackBtn", OnBack, true, true);
            EventTriggerListener.Get(obj.transform.Find("OnBackBtn").gameObject).onDown = OnCloseDown;
            UiUtil.BtnAddOnClickListener(obj.transform, "Button_Refresh", OnRefresh, true, true);
            // The refresh button starts grayed and RefreshButtonTime ungrays it five seconds
            // later.
            UiUtil.SetImageGrayStyle(m_Btn_Refresh.gameObject, true, true);

            Util.StartCoroutineEx(GetObject(), RefreshButtonTime());

            // Runs for the object's lifetime, ticking the clocks of shown cells once a second.
            Util.StartCoroutineEx(GetObject(), UpdateCountTime());
            
            // 读取数据
            OnRequstWatchRoomList();

            //入场动画
            if (!m_NoOpenAnim) UiUtil.SetChildrenFadeIn(GetObject(), 0.4f);
            obj.transform.FindChild("RoomList/NotOpen/Txt").GetComponent<Text>().text = Util.GetString("MatchNotOpen");
        }

        private Transform CreateNewCell(FightSceneInfo fightSceneInfo)
        {
            // Each row is a clone of the template cell and is activated because the template
            // itself may be inactive.
            Transform trans = (GameObject.Instantiate(m_CellInfoBase) as Transform);
            trans.gameObject.SetActive(true);
            // The scene object is attached so UpdateCountTime and OnWatch can read it back from
            // the cell.
            trans.gameObject.AddComponent<DataComponent>().SetObject(fightSceneInfo);

            // m_StartTime is a count of seconds split into minutes and seconds, e.g. 135 gives 2
            // and 15 for the TimeStr format.
            uint time = fightSceneInfo.m_StartTime;
            uint min = time / 60;
            uint sec = time % 60;

            string strTime = Util.GetString("TimeStr");
            trans.FindChild("timeTxt").GetComponent<Text>().text = string.Format(strTime, min, sec);

            trans.FindChild("Text_MatchScore").gameObject.SetActive(false);

            // Remembers which fighter sits in panel 1, so the score line below lists that
            // fighter's score first.
            int first = 0;
            for (int i = 0; i < (int)ERoomPlayerIndex.Room_Player_Total; ++i)
            {
                int playerIndex = (int)i;
                // With a first-fighter index of 1 the order rotates: if the total is 2, panel 1
                // shows fighter 1 and panel 2 shows fighter 0.
                if (fightSceneInfo.m_FirstFighterIndex == 1) 
                    playerIndex = (i + 1) % (int)ERoomPlayerIndex.Room_Player_Total;
                // 一定要让玩家0排在上面
                if (i == 0)
                    first = playerIndex;
                Transform panel = trans.FindChild("player" + (i + 1));
                // The panel carries the fighter's player id, which OnView and OnWatch read back
                // through the clicked object's parent.
                panel.gameObject.AddComponent<DataComponent>().SetObject(fightSceneInfo.m_FighterInfos[playerIndex].m_PlayerId);

                panel.FindChild("NameTxt").GetComponent<Text>().text = fightSceneInfo.m_FighterInfos[playerIndex].m_PlayerName;
                Transform head_icon = panel.FindChild("playerIcon");
                HeadImageMgr.SetPlayerIcon(head_icon, fightSceneInfo.m_FighterInfos[playerIndex].m_HeadIcon, fightSceneInfo.m_FighterInfos[playerIndex].m_Sex, false, true, false);
                HeadImageMgr.Instance().SetXianJieIcon(panel.FindChild("Image_Lvl"), fightSceneInfo.m_FighterInfos[playerIndex].m_LadderLvl, fightSceneInfo.m_FighterInfos[playerIndex].m_LadderStar, true);
                EventTriggerListener.Get(head_icon.gameObject).onClick = OnView;
                
                UiUtil.BtnAddOnClickListenerParameter(panel, "Button_Watch", OnWatch, true, true);
                // A setting of 0 is watchable, then the bits are checked in order and the last
                // matching rule wins: bit 16 blocks, bit 10 allows, bit 9 allows friends. With
                // bits 16 and 10 both set the button stays active; the result only grays the
                // button.
                bool isCanWatch = fightSceneInfo.m_FighterInfos[playerIndex].m_Setting == 0;
                // 不让旁观
                if ((fightSceneInfo.m_FighterInfos[playerIndex].m_Setting & (1 << 16)) > 0)
                {
                    isCanWatch = false;
                }                
                // 允许旁观
                if ((fightSceneInfo.m_FighterInfos[playerIndex].m_Setting & (1 << 10)) > 0)
                {
                    isCanWatch = true;
                }
                // 允许好友旁观
                if ((fightSceneInfo.m_FighterInfos[playerIndex].m_Setting & (1 << 9)) > 0 && FriendsMrg.GetInstance().IsFriend(fightSceneInfo.m_FighterInfos[playerIndex].m_PlayerId, true, true))
                {
                    isCanWatch = true;
                }

                UiUtil.SetImageGrayStyle(panel.FindChild("Button_Watch").gameObject, !isCanWatch, false);

                panel.FindChild("winTxt").gameObject.SetActive(false);
                panel.FindChild("winStreakTxt").gameObject.SetActive(false);
                // Ladder scenes show the streak only, Now scenes show wins and streak, and every
                // other type keeps both hidden.
                if (fightSceneInfo.m_SceneType == ESceneType.LadderMatch)
                {
                    panel.FindChild("winStreakTxt").gameObject.SetActive(true);
                    panel.FindChild("winStreakTxt").GetComponent<Text>().text = fightSceneInfo.m_FighterInfos[playerIndex].m_WinStreakCount + "连胜";
                }
                else if (fightSceneInfo.m_SceneType == ESceneType.NowMatch)
                {
                    panel.FindChild("winTxt").gameObject.SetActive(true);
                    panel.FindChild("winStreakTxt").gameObject.SetActive(true);
                    panel.FindChild("winTxt").GetComponent<Text>().text = fightSceneInfo.m_FighterInfos[playerIndex].m_WinCount + "胜";
                    panel.FindChild("winStreakTxt").GetComponent<Text>().text = fightSceneInfo.m_FighterInfos[playerIndex].m_WinStreakCount + "连胜";
                }


                //拍档显示
                UiUtil.SetHeroIcon(panel.FindChild("Image_Hero"), fightSceneInfo.m_FighterInfos[playerIndex].m_DeckHeroId);
                UiUtil.SetColorIcon(panel.FindChild("Panel_Colors"), fightSceneInfo.m_FighterInfos[playerIndex].m_DeckColor);
            }

            // For these types the line reads panel-1 fighter's score, the one-based round, then
            // the other fighter's score; with first 1, scores 2 and 1 for fighters 1 and 0, and
            // round index 0, it shows "2 第1轮 1".
            if (fightSceneInfo.m_SceneType == ESceneType.Now8Match || fightSceneInfo.m_SceneType == ESceneType.WeekWeekend || fightSceneInfo.m_SceneType == ESceneType.WeekMonthend)
            {
                int playerIndex = first;
                trans.FindChild("Text_MatchScore").gameObject.SetActive(true);
                // 分比 第x场 分比
                trans.FindChild("Text_MatchScore").GetComponent<Text>().text = string.Format("{0} 第{1}轮 {2}", fightSceneInfo.m_FighterInfos[playerIndex].m_MatchScore, fightSceneInfo.m_RoundIndex + 1, fightSceneInfo.m_FighterInfos[(playerIndex + 1) % 2].m_MatchScore);
            }

            return trans;
        }


        public void OnTabClick(int index, bool isChecked)
        {
            // Unchecks are ignored so that switching tabs runs this once, for the tab turned on.
            if (!isChecked)
                return;
            SoundPlayMgr.GetInstance().PlayEffect("ClickBox", ESoundPlayChannel.None);

            m_TabIndex = index;
            // Saved under the same key Init reads, so the next open starts on this tab.
            Util.SetSaveIndex("WatchList", m_TabIndex);
            // The cached list is shown at once; a request is only sent for a tab that has never
            // had a nonzero serial.
            UpdateList();

            if (m_UpdateSerialIds[m_TabIndex] == 0)
            {
                OnRequstWatchRoomList();
            }
        }

        private void UpdateList()
        {
            // Every call rebuilds all rows from scratch; no cell is reused between calls.
            Util.SafeDestroyObjectChildren(m_View);

            List<FightSceneInfo> sceneInfos = m_SceneInfos[m_TabIndex];
            for (int i = 0; i < sceneInfos.Count; ++i)
            {
                Transform tmp = this.CreateNewCell(sceneInfos[i]);
                tmp.SetParent(m_View, false);
            }

            //显示正在开发中
            if (sceneInfos.Count == 0 && !m_IsOpenScenes[m_TabIndex])
            {
                GetObject().transform.FindChild("RoomList/NotOpen").gameObject.SetActive(true);
                return;
            }
            GetObject().transform.FindChild("RoomList/NotOpen").gameObject.SetActive(false);
        }


        public void OnRequstWatchRoomList()
        {
            // Everything in the request is taken from the currently selected tab.
            ushort matchType = (ushort)GetMatchTypeByIndex();
            ushort allCount = (ushort)m_AllSceneInfos[m_TabIndex].Count;
            Packet packet = m_WorldConn.BeginWritePacket((ushort)EMatchPacket.C2W_WatchRoomList);
            // Sends the last serial id for this tab, 0 before any reply.
            packet.Write(m_UpdateSerialIds[m_TabIndex]);
            packet.Write(matchType);
            //  3 + 8 * n               ArrayOf     本地场景信息
            packet.Write(allCount);
            // The ids come from the history list, not from the shown list, so scenes from earlier
            // replies under the same serial are included.
            for (int i = 0; i < m_AllSceneInfos[m_TabIndex].Count; ++i)
            {
                packet.Write(m_AllSceneInfos[m_TabIndex][i].m_FightSceneId);
            }
            
            m_WorldConn.EndPacket();
        }

        public void OnPacket_WatchRoomList(Packet packet)
        {
            // Reply header: serial id, match type, entry count and open flag, followed by count
            // entries of a 64-bit scene id and the data ParseStream reads.
            uint serialId = packet.ReadUint();
            EMatchType matchType = (EMatchType)packet.ReadUInt16();
            ushort count = packet.ReadUInt16();
            ushort isOpenScene = packet.ReadUInt16();
            int matchIndex = GetIndexByMatchType(matchType);
            // Any value other than 1 counts as not open.
            if (isOpenScene == 1)
            {
                m_IsOpenScenes[matchIndex] = true;
            }
            else {
                m_IsOpenScenes[matchIndex] = false;
            }
            // The shown list keeps only this reply's scenes; the history list survives unless the
            // serial changes.
            m_SceneInfos[matchIndex].Clear();

            // A new serial discards the tab's history; an unchanged serial keeps it and merges
            // this reply into it.
            if (m_UpdateSerialIds[matchIndex] != serialId)
            {
                m_UpdateSerialIds[matchIndex] = serialId;
                m_AllSceneInfos[matchIndex].Clear();
            }
            for (ushort i = 0; i < count; ++i)
            {
                FightSceneInfo info = new FightSceneInfo();
                info.m_FightSceneId = packet.ReadUint64();
                // ParseStream advances the packet's read position, so each entry must be parsed
                // exactly once; skipping or repeating it would misread every later entry.
                // isParseStream tracks that, and isContinue marks that a match was found.
                bool isParseStream = false;
                bool isContinue = false;
                for (int j = 0; j < m_SceneInfos[matchIndex].Count; ++j)
                {
                    // The shown list was just cleared, so a match here only happens when an id
                    // repeats within this packet; that existing object is parsed again and reused.
                    if (m_SceneInfos[matchIndex][j].m_FightSceneId == info.m_FightSceneId)
                    {
                        m_SceneInfos[matchIndex][j].ParseStream(packet);
                        info = m_SceneInfos[matchIndex][j];
                        isParseStream = true;
                        isContinue = true;
                        break;
                    }
                }

                if (isContinue == false)
                {
                    if (isParseStream == false)
                    {
                        info.ParseStream(packet);
                        isParseStream = true;
                    }
                    m_SceneInfos[matchIndex].Add(info);
                }
                isContinue = false;
                // The history list is only refreshed from the stream when neither visible-list
                // branch already read it. Since the visible list was cleared above, the new info
                // is always parsed before this loop, so this branch only checks membership and
                // points the history entry at the shown object.
                for (int j = 0; j < m_AllSceneInfos[matchIndex].Count; ++j)
                {
                    if (m_AllSceneInfos[matchIndex][j].m_FightSceneId == info.m_FightSceneId)
                    {
                        if (isParseStream == false)
                        {
                            m_AllSceneInfos[matchIndex][j].ParseStream(packet);
                            isParseStream = true;
                        }
                        // The history slot now points at the shown object, so later changes from
                        // status packets or the clock reach both lists.
                        m_AllSceneInfos[matchIndex][j] = info;
                        isContinue = true;
                        break;
                    }
                }
                if (isContinue == false)
                {
                    if (isParseStream == false)
                    {
                        info.ParseStream(packet);
                        isParseStream = true;
                    }
                    m_AllSceneInfos[matchIndex].Add(info);
                }
                // Reads fighter 0's name from every entry, so ParseStream is expected to fill
                // m_FighterInfos.
                LogUtil.Log("info.m_FightSceneId=" + info.m_FightSceneId + " Fighter0=" + info.m_FighterInfos[0].m_PlayerName);
            }
            LogUtil.Log("OnPacket_WatchRoomList matchType=" + matchType.ToString() + " size=" + count);
            
            // The current tab is redrawn even when the reply belonged to another tab; that tab's
            // stored data is still updated for later.
            this.UpdateList();
        }

        public void OnPacket_QuerySceneStatus(Packet packet)
        {
            // The packet holds a scene id and state, then a countdown that is read only when a
            // matching entry is found.
            ulong fightSceneId = packet.ReadUint64();
            ESceneState sceneStatus = (ESceneState)packet.ReadUInt16();
            for (int j = 0; j < 3; ++j)
            {
            // Each searched tab updates at most one entry, the first with this id, because of the
            // break below.
            for (int i = 0; i < m_AllSceneInfos[j].Count; ++i)
            {
                if (m_AllSceneInfos[j][i].m_FightSceneId == fightSceneId)
                {
                    // History entries are the same objects the cells hold, so UpdateCountTime
                    // picks up the new state and time without a redraw.
                    m_AllSceneInfos[j][i].m_SceneState = sceneStatus;
                    //3 Binary DWORD 倒计时
                    m_AllSceneInfos[j][i].m_StartTime = packet.ReadUint();
                    break;
                }
            }
            }
        }

        public void OnBack()
        {
            // Closing goes through UiMgr by this screen's tag rather than destroying the object
            // here.
            UiMgr.GetInstance().CloseUi(EUiTag.WatchList);
        }

        public void OnRefresh()
        {
            // Each press sends a request and starts another five-second ungray timer.
            OnRequstWatchRoomList();
            Util.StartCoroutineEx(GetObject(), RefreshButtonTime());
            UiUtil.SetImageGrayStyle(m_Btn_Refresh.gameObject, true, true);
        }

        private IEnumerator RefreshButtonTime()
        {
            yield return new WaitForSeconds(5f);
            // Passing false removes the gray style set by Init or OnRefresh.
            UiUtil.SetImageGrayStyle(m_Btn_Refresh.gameObject, false, true);
        }

        private IEnumerator UpdateCountTime()
        {
            while (true)
            {
                yield return new WaitForSeconds(1.0f);
                // Every child of the view is expected to carry the DataComponent attached in
                // CreateNewCell.
                for (int i = 0; i < m_View.childCount; ++i)
                {
                    Transform trans = m_View.GetChild(i);
                    FightSceneInfo info = (FightSceneInfo)trans.GetComponent<DataComponent>().GetObject();
                    // The timer only advances for scenes in the battle states, from
                    // Deal up to but not including ShowResult. It counts up locally
                    // by one per second until a status packet overwrites it.
                    if (info.m_SceneState >= ESceneState.Deal && info.m_SceneState < ESceneState.ShowResult)
                    {
                        Text timeText = trans.FindChild("timeTxt").GetComponent<Text>();
                        // Counts up locally from the last received value, e.g. 59 becomes 60 and
                        // shows as 1 and 0.
                        info.m_StartTime++;
                        uint time = info.m_StartTime;
                        uint min = time / 60;
                        uint sec = time % 60;

                        string strTime = Util.GetString("TimeStr");
                        timeText.text = string.Format(strTime, min, sec);
                    }
                }
            }            
        }

        /// <summary>
        /// Every 10 seconds, asks for the status of each shown scene that has not yet reached
        /// End.
        /// </summary>
        private IEnumerator RefreshSceneStatus()
        {
            while (true)
            {
                yield return new WaitForSeconds(10f);
                // Each row needing a status check gets its own query packet.
                for (int i = 0; i < m_View.childCount; ++i)
                {
                    Transform trans = m_View.GetChild(i);
                    FightSceneInfo info = (FightSceneInfo)trans.GetComponent<DataComponent>().GetObject();
                    // > 客户端轮训最后一场
                    if (info.m_SceneState < ESceneState.End)
                    {
                        // Replies arrive through OnPacket_QuerySceneStatus, which was registered
                        // in the constructor.
                        ClientConnection wc = NetFramework.GetInstance().GetClientConnection();
                        Packet w_packet = wc.BeginWritePacket((ushort)EMatchPacket.QuerySceneStatus);
                        w_packet.Write(info.m_FightSceneId);
                        wc.EndPacket();
                    }
                }
            }            
        }

        public void OnView(GameObject obj)
        {
            // obj is the head icon; its parent panel holds the player id set in CreateNewCell, and
            // that id is what this packet sends.
            ulong fightSceneId = (ulong)obj.transform.parent.GetComponent<DataComponent>().GetObject();

            ClientConnection wc = NetFramework.GetInstance().GetClientConnection();
            Packet packet = wc.BeginWritePacket((ushort)ESocialPacket.PlayerDetailInfo);
            packet.Write((ushort)1);
            packet.Write(fightSceneId);
            
            wc.EndPacket();
        }

        public void OnWatch(GameObject obj)
        {
            // obj is the Watch button: its parent panel holds the player id and the cell above
            // that holds the scene.
            FightSceneInfo info = (FightSceneInfo)obj.transform.parent.parent.GetComponent<DataComponent>().GetObject();
            ulong playerId = (ulong)obj.transform.parent.GetComponent<DataComponent>().GetObject();
            int playerIndex = -1;
            // The index is the fighter's position in m_FighterInfos, not the panel number, so the
            // rotation in CreateNewCell does not change what is sent.
            for (int i = 0; i < (int)ERoomPlayerIndex.Room_Player_Total; ++i)
            {
                if (info.m_FighterInfos[i].m_PlayerId == playerId)
                {
                    playerIndex = i;
                    break;
                }
            }
            // If no fighter has this id, no request is sent.
            if (playerIndex < 0) return;

            ClientConnection wc = NetFramework.GetInstance().GetClientConnection();
            Packet packet = wc.BeginWritePacket((ushort)EMatchPacket.C2W_WatchRequest);
            packet.Write((UInt32)1);
            packet.Write(info.m_FightSceneId);
            packet.Write((ushort)playerIndex);
            wc.EndPacket();
        }

        public void OnCloseDown(GameObject obj)
        {
            // Plays the Sway clip on the Back_zhuanshi child when the back button is pressed down,
            // before its click closes the screen.
            GetObject().transform.Find("Back_zhuanshi").GetComponent<Animation>().Play("Sway");
        }
    }
}
