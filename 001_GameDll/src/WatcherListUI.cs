/*
 * Builds and runs a paged list of the spectators of a match, together with the local player's
 * spectator settings. Init loads the spectators into m_WatcherList and sorts them with
 * SortWatcher. It takes them from the scene, or, in the editor with no scene, makes five sample
 * entries. It then wires the toggles and buttons, and InitPage builds the visible cells from
 * m_PageIndex and m_PageSize. OnAddWatcher and OnRemoveWatcher keep the list and the panel in step
 * as spectators come and go, while UpdateUI only refreshes the hand buttons of cells already
 * shown. Setting changes rewrite bits of the local player's m_Setting and send them over the
 * client connection, and FightSceneInfo reads one match summary from a packet in a fixed field
 * order.
 */
using GamePlugin;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace GameDll
{
    /// <summary>
    /// Page state and m_WatcherList are shared by every paging method. Init must run before any of
    /// them, because it finds the panel, page text and cell template they use.
    /// </summary>
    public class WatcherListUI : UiBase
    {
        //页数
        public int m_PageIndex = 0;

        //页面数量
        public int m_PageSize = 8;

        /// <summary>
        /// Holds every known spectator, in sort order. The panel shows one page-sized window of it,
        /// and each cell keeps its Watcher in a DataComponent.
        /// </summary>
        public List<Watcher> m_WatcherList = new List<Watcher>();

        /// <summary>
        /// Seat of the local client. It is compared with each watcher's m_WatchFighterIndex to
        /// choose the side label, the sort order and whether the hand buttons work.
        /// </summary>
        public ushort m_LocalFighterIndex = 0;

        /// <summary>
        /// True when the local client is itself spectating. In that case the setting toggles are
        /// hidden and every hand button is disabled.
        /// </summary>
        public bool m_IsWatchMode = false;
        /// <summary>
        /// Setting bits of the watched player, passed in as Create's argument. They are read only
        /// in watch mode, to pick the tip text.
        /// </summary>
        public uint m_WatchTargetSettingValue = 0;

        private Transform m_Panel_Watchers = null;
        public Transform m_Text_PageInfo = null;
        private Transform m_CellTemp = null;

        /// <summary>
        /// Indexed like openFlags in Init: 0 opens to all, 1 opens to friends, 2 does not open
        /// automatically.
        /// </summary>
        private Toggle[] m_OpenHandSettings = new Toggle[3];

        private Toggle m_WatcherChatSetting = null;

        /// <summary>
        /// Hides the base GetObject, so every lookup in this class starts at a child named Root
        /// when it exists, and otherwise at the base object. Returns null when the base has no
        /// object.
        /// </summary>
        public new GameObject GetObject()
        {
            GameObject obj = base.GetObject();
            if (obj == null)
                return null;

            Transform root = obj.transform.FindChild("Root"); //处理双缓冲机制
            if (root != null)
            {
                return root.gameObject;
            }
            else
            {
                return obj;
            }
        }

        public static WatcherListUI GetInstance()
        {
            // The as cast yields null if the UI registered under this tag is not a WatcherListUI.
            return UiMgr.GetInstance().GetUiByTag(EUiTag.WatcherList) as WatcherListUI;
        }

        public static WatcherListUI Create(EUiTag tag, UiOpenOptionAndStyle style)
        {
            // A null create argument gives 0, so no tip text is chosen in watch mode. Any other
            // argument must be a boxed uint, or the unboxing cast throws.
            return new WatcherListUI() { m_WatchTargetSettingValue = style.m_CreateArg != null ? (uint)style.m_CreateArg : 0 };
        }

        public override void Init()
        {
            GameObject Root = GetObject();

            UiUtil.BtnAddOnClickListener(Root.transform, "Button_Close", OnBack);
            UiUtil.BtnAddOnClickListener(Root.transform, "Button_PrevPage", OnClickPrevPage);
            UiUtil.BtnAddOnClickListener(Root.transform, "Button_NextPage", OnClickNextPage);

            m_Panel_Watchers = Root.transform.FindChild("Panel_Watchers");
            m_Text_PageInfo = Root.transform.FindChild("Text_PageInfo");

            m_CellTemp = Root.transform.FindChild("Cell_Temp");
            // The template stays hidden; CreateNewCell activates each clone it makes.
            m_CellTemp.gameObject.SetActive(false);

            m_OpenHandSettings[0] = Root.transform.FindChild("Panel_Setting/Toggle_OpenForAll").GetComponent<Toggle>();
            m_OpenHandSettings[1] = Root.transform.FindChild("Panel_Setting/Toggle_OpenForFriend").GetComponent<Toggle>();
            m_OpenHandSettings[2] = Root.transform.FindChild("Panel_Setting/Toggle_NotAutoOpen").GetComponent<Toggle>();

            m_WatcherChatSetting = Root.transform.FindChild("Toggle_AutoPopWatcherChat").GetComponent<Toggle>();

            Scene scene = Scene.Get();
            // Without a scene the client is treated as a player, and m_LocalFighterIndex keeps 0.
            m_IsWatchMode = scene != null ? scene.m_IsWatchMode : false;
            if (scene != null)
                m_LocalFighterIndex = scene.m_LocalFighterIndex;
            uint Setting = Player.GetLocalPlayer().m_Setting;
            // One bit per toggle index. Checks run in the order all, friends, not open, and the
            // first set bit wins.
            uint[] openFlags = new uint[]
            {
                1<<10,
                1<<9,
                1<<16,
            }; //0-for all,1-for friend, 2-not open

            if (!m_IsWatchMode)
            {
                Root.transform.FindChild("Panel_Setting/Text_SettingTip").gameObject.SetActive(false);

                for (int i = 0; i < 3; i++)
                {
                    // Only the first matching flag turns a toggle on; if none is set, all three
                    // stay off.
                    if ((Setting & openFlags[i]) > 0)
                    {
                        m_OpenHandSettings[i].isOn = true;
                        break;
                    }
                }
                for (int i = 0; i < 3; i++)
                {
                    // Copied so each lambda captures its own index rather than the shared loop
                    // variable, which would read 3 by the time any toggle fires.
                    int tabIndex = i;
                    // Clearing first keeps a second Init from stacking handlers.
                    m_OpenHandSettings[i].onValueChanged.RemoveAllListeners();
                    m_OpenHandSettings[i].onValueChanged.AddListener((bool isChecked) =>
                    {
                        // Only the check event is forwarded, so turning a toggle off sends
                        // nothing.
                        if (isChecked)
                        {
                            OnOpenHandSettingClick(tabIndex, isChecked);
                        }
                    }
                    );
                }
            }
            else
            {
                // In watch mode the toggles are hidden, and a read-only tip shows the watched
                // player's choice instead.
                for (int i = 0; i < 3; i++)
                {
                    m_OpenHandSettings[i].gameObject.SetActive(false);
                }
                Root.transform.FindChild("Panel_Setting/Text_SettingTip").gameObject.SetActive(true);
                string[] Strs = new string[]
                {
                    "自动为所有\n观众开放手牌",
                    "自动为好友\n开放手牌",
                    "不自动开放\n手牌",
                };
                for (int i = 0; i < 3; i++)
                {
                    // Uses the same first-match order as above. If no bit is set, the tip keeps
                    // whatever text it already had.
                    if ((m_WatchTargetSettingValue & openFlags[i]) > 0)
                    {
                        Root.transform.FindChild("Panel_Setting/Text_SettingTip").GetComponent<Text>().text=Strs[i];
                        break;
                    }
                }
            }
            // Bit 18 is the bit OnWatcherChatSettingClick writes. The listener is attached after
            // this assignment, so it does not react to the initial state.
            m_WatcherChatSetting.isOn = ((Setting & (1 << 18)) != 0);
            m_WatcherChatSetting.onValueChanged.RemoveAllListeners();
            m_WatcherChatSetting.onValueChanged.AddListener(OnWatcherChatSettingClick);

            if (scene != null)
            {
                // Merges both seats' spectator lists into one, so scene.m_Watchers must hold at
                // least two lists.
                for (int j = 0; j < 2; j++)
                {
                    for (int i = 0; i < scene.m_Watchers[j].Count; i++)
                    {
                        m_WatcherList.Add(scene.m_Watchers[j][i]);
                    }
                }
                // The list is sorted only here; watchers added later by OnAddWatcher are appended
                // at the end.
                m_WatcherList.Sort(SortWatcher);
            }
            else if(Application.isEditor)
            {
                // Editor-only sample data lets the layout be checked without a match. Seats
                // alternate with i%2 and every hand is marked open.
                for (int i = 0; i < 5; i++)
                {
                    Watcher watcher = new Watcher();
                    watcher.m_HeadIcon=(uint)(i+1);
                    watcher.m_LadderLvl=(ushort)i;
                    watcher.m_LadderStar=(ushort)i;
                    watcher.m_PlayerId=(ulong)(i+1);
                    watcher.m_PlayerName="test"+i;
                    watcher.m_Sex=(ushort)(i%2);
                    watcher.m_WatchFighterIndex=(ushort)(i%2);
                    watcher.m_WatchOpenHandFlag=1;
                    m_WatcherList.Add(watcher);
                }
            }
            InitPage();
        }

        /// <summary>
        /// Comparison for List.Sort. In watch mode the local player goes last; then friends come
        /// before others, then watchers of the local seat before those of the other seat. Ties
        /// return 0, and List.Sort is not stable, so tied watchers may swap. For example, a friend
        /// watching the other seat sorts ahead of a stranger watching the local seat, because
        /// friendship is checked first.
        /// </summary>
        public int SortWatcher(Watcher a, Watcher b)
        {
            if(m_IsWatchMode)
            {
                if (a.m_PlayerId == Player.GetLocalPlayer().m_EntityId)
                {
                    return 1;
                }
                if (b.m_PlayerId == Player.GetLocalPlayer().m_EntityId)
                {
                    return -1;
                }
            }
            bool aIsFriend = FriendsMrg.GetInstance().IsFriend(a.m_PlayerId, true, true);
            bool bIsFriend = FriendsMrg.GetInstance().IsFriend(b.m_PlayerId, true, true);
            if (aIsFriend && !bIsFriend)
            {
                return -1;
            }
            if (!aIsFriend && bIsFriend)
            {
                return 1;
            }
            if (a.m_WatchFighterIndex == m_LocalFighterIndex && b.m_WatchFighterIndex != m_LocalFighterIndex)
            {
                return -1;
            }
            if (a.m_WatchFighterIndex != m_LocalFighterIndex && b.m_WatchFighterIndex == m_LocalFighterIndex)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Rebuilds the hand-opening bits from the current toggle states, stores the result on the
        /// local player, and sends it in two packets, C2W_Setting and UpdateSetting.
        /// </summary>
        void OnOpenHandSettingClick(int index, bool isChecked)
        {
            if (!isChecked)
                return;
            SoundPlayMgr.GetInstance().PlayEffect("ClickBox");
            uint Setting = Player.GetLocalPlayer().m_Setting;
            uint[] openFlags = new uint[]
            {
                1<<10,
                1<<9,
                1<<16,
            }; //0-for all,1-for friend, 2-not open

            // Masks the setting with a fixed constant before the toggle flags are ORed in. If more
            // than one toggle reads on, each of their flags is set.
            Setting &= (UInt32)(4294900223);
            for (int i = 0; i < 3; i++)
            {
                if (m_OpenHandSettings[i].isOn)
                {
                    Setting |= openFlags[i];
                }
            }
            ClientConnection ServerCon = NetFramework.GetInstance().GetClientConnection();
            Packet request = ServerCon.BeginWritePacket((UInt16)EDataSyncPacket.C2W_Setting);
            request.Write(Setting);
            ServerCon.EndPacket();

            // The local copy is updated between the two sends, and both packets carry the same
            // value.
            Player.GetLocalPlayer().m_Setting = Setting;

            ClientConnection ServerCon2 = NetFramework.GetInstance().GetClientConnection();
            Packet request2 = ServerCon2.BeginWritePacket((UInt16)EScenePacket.UpdateSetting);
            request2.Write(Setting);
            ServerCon2.EndPacket();
        }

        void OnWatcherChatSettingClick(bool isChecked)
        {
            SoundPlayMgr.GetInstance().PlayEffect("ClickBox");
            uint Setting = Player.GetLocalPlayer().m_Setting;

            // Clears bit 18, then sets it again only when checked, leaving all other bits as they
            // were. Unlike the hand setting, only the C2W_Setting packet is sent.
            Setting &=~(UInt32)(1 << 18);
            if (isChecked)
                Setting |= ((UInt32)1 << 18);
            ClientConnection ServerCon = NetFramework.GetInstance().GetClientConnection();
            Packet request = ServerCon.BeginWritePacket((UInt16)EDataSyncPacket.C2W_Setting);
            request.Write(Setting);
            ServerCon.EndPacket();

            Player.GetLocalPlayer().m_Setting = Setting;
        }

        /// <summary>
        /// Clones the hidden template and fills it from one watcher. The caller must parent the
        /// clone; InitPage does so with worldPositionStays false, so the zeroed local position and
        /// unit scale set here hold.
        /// </summary>
        public Transform CreateNewCell(Watcher watcher)
        {
            Transform cell = UnityEngine.Object.Instantiate(m_CellTemp);
            cell.gameObject.SetActive(true);
            // UpdateUI, OnRemoveWatcher, OnView and OnOpenHand read this Watcher back. The last
            // two reach the cell as the parent of the clicked icon or button, so those must be
            // direct children of the cell.
            cell.gameObject.AddComponent<DataComponent>().SetObject(watcher);
            cell.localPosition = new Vector3(0f, 0f, 0f);
            cell.localScale = new Vector3(1, 1, 1);

            HeadImageMgr.SetPlayerIcon(cell.FindChild("playerIcon"), watcher.m_HeadIcon, watcher.m_Sex);
            cell.FindChild("Text_Name").GetComponent<Text>().text = watcher.m_PlayerName;
            Text whoTxt = cell.FindChild("Text_Who").GetComponent<Text>();
            // Watchers of the local seat get a green label, all others a red one.
            if (watcher.m_WatchFighterIndex == m_LocalFighterIndex)
            {
                whoTxt.text = "我方";
                whoTxt.color = Color.green;
            }
            else
            {
                whoTxt.text = "对手";
                whoTxt.color = Color.red;
            }
            HeadImageMgr.Instance().SetXianJieIcon(cell.FindChild("Image_Lvl"), watcher.m_LadderLvl, watcher.m_LadderStar);
            // Only a playing client can switch hands, and only for watchers of its own seat. Both
            // buttons share OnOpenHand, which flips the current flag.
            if (watcher.m_WatchFighterIndex == m_LocalFighterIndex && !m_IsWatchMode)
            {
                UiUtil.BtnAddOnClickListenerParameter(cell, "Button_OpenHand", OnOpenHand);
                UiUtil.BtnAddOnClickListenerParameter(cell, "Button_CloseHand", OnOpenHand);
            }
            else
            {
                cell.FindChild("Button_OpenHand").GetComponent<Button>().interactable = false;
                cell.FindChild("Button_CloseHand").GetComponent<Button>().interactable = false;
            }
            if (watcher.m_WatchOpenHandFlag == 1)//为对方打开了手牌
            {
                cell.FindChild("Button_OpenHand").gameObject.SetActive(false);
                cell.FindChild("Button_CloseHand").gameObject.SetActive(true);
            }
            else
            {
                cell.FindChild("Button_OpenHand").gameObject.SetActive(true);
                cell.FindChild("Button_CloseHand").gameObject.SetActive(false);
            }
            // Clicking the portrait requests that player's details through OnView.
            EventTriggerListener.Get(cell.FindChild("playerIcon").gameObject).onClick = OnView;
            return cell;
        }

        /// <summary>
        /// Re-reads the flag of each Watcher on screen and swaps the two hand buttons. Cells are
        /// not rebuilt, so names, sides and order stay as they were, and only flag changes made on
        /// the stored Watcher objects show up.
        /// </summary>
        public void UpdateUI()
        {
            for (int i = 0; i < m_Panel_Watchers.childCount; i++)
            {
                Transform cell = m_Panel_Watchers.GetChild(i);
                if (cell != null)
                {
                    Watcher watcher = (Watcher)cell.GetComponent<DataComponent>().GetObject();
                    if (watcher.m_WatchOpenHandFlag == 1)//为对方打开了手牌
                    {
                        cell.FindChild("Button_OpenHand").gameObject.SetActive(false);
                        cell.FindChild("Button_CloseHand").gameObject.SetActive(true);
                    }
                    else
                    {
                        cell.FindChild("Button_OpenHand").gameObject.SetActive(true);
                        cell.FindChild("Button_CloseHand").gameObject.SetActive(false);
                    }
                }
            }
        }

        //添加观众
        public void OnAddWatcher(Watcher watcher)
        {
            //检查是否已经存在,存在则不重复操作
            for (int i = 0; i < m_WatcherList.Count; i++)
            {
                if (m_WatcherList[i].m_PlayerId == watcher.m_PlayerId)
                {
                    return;
                }
            }

            m_WatcherList.Add(watcher);
            // While the panel shows less than a full page, the page is rebuilt so the new watcher
            // can appear. A full page only refreshes the page count; for example, with 8 shown at
            // 8 per page, a ninth watcher just raises the count to 2 pages.
            if (m_Panel_Watchers.childCount < m_PageSize)
            {
                InitPage();
            }
            else {
                UpdatePageInfo();
            }
        }

        //移除观众
        public void OnRemoveWatcher(UInt64 watcherId)
        {
            // Removes only the first entry with this id; an unknown id leaves the list unchanged.
            for (int i = 0; i < m_WatcherList.Count; i++)
            {
                if (m_WatcherList[i].m_PlayerId == watcherId)
                {
                    m_WatcherList.RemoveAt(i);
                    break;
                }
            }

            // Destroys the matching cell only if it is on the current page; the other cells keep
            // their places.
            for (int i = 0; i < m_Panel_Watchers.childCount; i++)
            {
                Transform cell = m_Panel_Watchers.GetChild(i);

                if (cell != null && ((Watcher)cell.GetComponent<DataComponent>().GetObject()).m_PlayerId == watcherId)
                {
                    Util.SafeDestroyObject(cell.gameObject);
                    break;
                }
            }

            //按页更新
            int pages = (int)Math.Ceiling((float)m_WatcherList.Count / (float)m_PageSize);
            // Example: 9 watchers at 8 per page give 2 pages. After one removal there is 1 page,
            // so index 1 falls back to 0. With no watchers, pages is 0 and the index also becomes
            // 0.
            if (m_PageIndex >= pages)
            {
                m_PageIndex = 0;
            }

            // The page is rebuilt only when the panel reads empty; otherwise just the counter and
            // arrows are updated.
            if (m_Panel_Watchers.childCount == 0)
            {
                InitPage();
            }
            else
            {
                UpdatePageInfo();
            }
        }

        public void OnView(GameObject obj)
        { 
            // obj must be the portrait, whose parent is the cell holding the Watcher. The request
            // carries the trace operation code followed by that player's id.
            ulong entityId = ((Watcher)obj.transform.parent.GetComponent<DataComponent>().GetObject()).m_PlayerId;
            ClientConnection ServerCon = NetFramework.GetInstance().GetClientConnection();
            Packet req = ServerCon.BeginWritePacket((UInt16)ESocialPacket.PlayerDetailInfo);
            req.Write((UInt16)WatchPlayerOper.WatchOperSet2Trace);
            req.Write(entityId);
            ServerCon.EndPacket();
        }

        public void OnBack()
        {
            UiMgr.GetInstance().CloseUi(EUiTag.WatcherList);
        }

        public void OnClickPrevPage()
        {
            // Nothing happens on the first page.
            if (m_PageIndex > 0)
            {
                m_PageIndex--;
                InitPage();
            }
        }
        public void OnClickNextPage()
        {
            // Stops at the last page. With an empty list pages is 0, so nothing happens.
            int pages = (int)Math.Ceiling((float)m_WatcherList.Count / (float)m_PageSize);
            if (m_PageIndex < pages - 1)
            {
                m_PageIndex++;
                InitPage();
            }
        }

        public void UpdatePageInfo()
        {
            // Shows current/total, for example index 1 of 3 pages reads 2/3, and an empty list
            // reads 0/0. The arrows appear only with more than one page, and each is grayed at the
            // end it cannot move past.
            int pages = (int)Math.Ceiling((float)m_WatcherList.Count / (float)m_PageSize);
            if (pages == 0)
                m_Text_PageInfo.GetComponent<Text>().text = "0/0";
            else
                m_Text_PageInfo.GetComponent<Text>().text = (m_PageIndex + 1).ToString() + "/" + pages;
            if (pages > 1)
            {
                //箭头状态.
                GetObject().transform.FindChild("Button_PrevPage").gameObject.SetActive(true);
                GetObject().transform.FindChild("Button_NextPage").gameObject.SetActive(true);
                UiUtil.SetImageGrayStyle(GetObject().transform.FindChild("Button_PrevPage").gameObject, !(m_PageIndex > 0), true);
                UiUtil.SetImageGrayStyle(GetObject().transform.FindChild("Button_NextPage").gameObject, !(m_PageIndex < pages - 1), true);
            }
            else
            {
                GetObject().transform.FindChild("Button_PrevPage").gameObject.SetActive(false);
                GetObject().transform.FindChild("Button_NextPage").gameObject.SetActive(false);
            }
        }

        public void InitPage()
        {
            // Clears the panel, then builds cells from index m_PageIndex*m_PageSize until the page
            // or the list ends. For example, page index 2 with 17 watchers at 8 per page shows
            // only index 16.
            UpdatePageInfo();
            Util.SafeDestroyObjectChildren(m_Panel_Watchers);
            int beginIndex = m_PageIndex * m_PageSize;
            for (int i = beginIndex; i < beginIndex + m_PageSize && i < m_WatcherList.Count; i++)
            {
                Transform cell = CreateNewCell(m_WatcherList[i]);
                cell.SetParent(m_Panel_Watchers, false);
            }
        }

        public void OnOpenHand(GameObject obj)
        {
            // obj is the clicked hand button, whose parent is the cell.
            Watcher watcher = (Watcher)obj.transform.parent.GetComponent<DataComponent>().GetObject();
            ClientConnection ServerCon = NetFramework.GetInstance().GetClientConnection();
            Packet req = ServerCon.BeginWritePacket((UInt16)EScenePacket.OpenHandToWatcher);
            req.Write(watcher.m_PlayerId);
            // (flag+1)%2 turns 1 into 0 and 0 into 1, so the request asks for the opposite of the
            // current state. This method does not change the Watcher or the buttons itself.
            req.Write((UInt16)((watcher.m_WatchOpenHandFlag + 1) % 2));
            ServerCon.EndPacket();
        }
    }
    /// <summary>
    /// Plain data for one fighter, filled field by field by FightSceneInfo.ParseStream.
    /// </summary>
    public class FighterInfo
    {
        public UInt64 m_PlayerId = 0;
        public string m_PlayerName;
        public uint m_HeadIcon = 0;
        public ushort m_Sex = 0;
        public ushort m_LadderLvl = 0;
        public ushort m_LadderStar = 0;
        public uint m_WinCount = 0;
        public uint m_WinStreakCount = 0;
        public short m_MatchScore = 0;//比赛积分
        public ushort m_DeckHeroId = 0;//牌组英雄Id
        public ushort m_DeckColor = 0;//牌组颜色
        public uint m_Setting = 0;
    }
    /// <summary>
    /// Summary of one match. The constructor creates the two FighterInfo slots that ParseStream
    /// fills in place.
    /// </summary>
    class FightSceneInfo
    {
        public FighterInfo[] m_FighterInfos;
        /// <summary>
        /// Stays -1 until a packet is parsed.
        /// </summary>
        public short m_FirstFighterIndex = -1;
        public UInt64 m_FightSceneId = 0;
        public ESceneType m_SceneType = ESceneType.None;
        public ESceneState m_SceneState = ESceneState.None;
        public UInt32 m_StartTime = 0;
        public UInt32 m_WatcherNum = 0;//观众人数
        public UInt32 m_MatchId = 0;
        public UInt16 m_RoundIndex = 0;
        public UInt16 m_DeskIndex = 0;
        public FightSceneInfo()
        {
            m_FightSceneId = 0;
            m_SceneType = ESceneType.None;
            m_SceneState = ESceneState.None;
            m_StartTime = 0;
            m_WatcherNum = 0;
            m_FighterInfos = new FighterInfo[2];
            for (int i = 0; i < 2; i++)
            {
                m_FighterInfos[i] = new FighterInfo();
            }
        }
        /// <summary>
        /// Reads fields in the exact order and width they appear in the packet, so reordering a
        /// read or changing its type shifts every later field. m_FightSceneId is not read here and
        /// keeps its current value.
        /// </summary>
        public void ParseStream(Packet packet)
        {
            m_SceneType = (ESceneType)packet.ReadUInt16();
            m_SceneState = (ESceneState)packet.ReadUInt16();
            m_StartTime = packet.ReadUint();
            m_FirstFighterIndex = packet.ReadInt16();
            m_WatcherNum = packet.ReadUint();
            m_MatchId = packet.ReadUint();
            m_RoundIndex = packet.ReadUInt16();
            m_DeskIndex = packet.ReadUInt16();
            for (int i = 0; i < 2; i++)
            {
                m_FighterInfos[i].m_PlayerId = packet.ReadUint64();
                m_FighterInfos[i].m_PlayerName = packet.ReadString();
                m_FighterInfos[i].m_HeadIcon = packet.ReadUint();
                m_FighterInfos[i].m_Sex = packet.ReadUInt16();
                m_FighterInfos[i].m_LadderLvl = packet.ReadUInt16();
                m_FighterInfos[i].m_LadderStar = packet.ReadUInt16();
                m_FighterInfos[i].m_WinCount = packet.ReadUint();
                m_FighterInfos[i].m_WinStreakCount = packet.ReadUint();
                m_FighterInfos[i].m_MatchScore = packet.ReadInt16();
                m_FighterInfos[i].m_DeckHeroId = packet.ReadUInt16();
                m_FighterInfos[i].m_DeckColor = packet.ReadUInt16();
                m_FighterInfos[i].m_Setting = packet.ReadUint();
            }
        }
    }

    /// <summary>
    /// Operation codes, written as UInt16 ahead of the player id in OnView's detail request.
    /// </summary>
    public enum WatchPlayerOper
    {
        WatchOperSet2Trace = 1,
    }
}
