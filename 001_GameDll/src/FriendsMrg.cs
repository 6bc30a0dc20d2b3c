/*
 * Keeps the client-side social state for the local account. It holds one map of every known
 * relation keyed by player id, where state bits tell friends, strangers, requests and teacher or
 * student links apart, plus a recommendation list and a set of blocked ids. RegisterSocial binds
 * the server packet handlers. These parse packets into Friend objects, merge them through
 * AddFriendData, mirror updates onto the local player's teacher and student records, and refresh
 * FriendsScene, mostly behind a null or active-panel check. Getter methods build sorted, filtered
 * views of the map for the UI. Send methods write request packets, and some of them also change
 * local state.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace GameDll
{
public class FriendsMrg
{
    /// <summary>
    /// Single shared instance, created on the first GetInstance call and never replaced afterwards.
    /// </summary>
    private static FriendsMrg s_Instance = null;
    public Player m_Player = null;
    /// <summary>
    /// Friends UI, assigned from outside this class; most handlers test it for null, and
    /// IsFriendListUIActive also requires its main panel to be active.
    /// </summary>
    public FriendsScene m_FriendsScene = null;

    /// <summary>
    /// Every known relation, keyed by ulong player id with Friend values; the role of an entry
    /// (friend, temporary stranger, request, teacher or student link) lives in its state bits, so
    /// each player has a single entry.
    /// </summary>
    public Hashtable m_FriendMap = null;
    /// <summary>
    /// Recommended players as Friend objects, kept unique by id through AddRecommendList and
    /// replaced wholesale by each recommendation packet.
    /// </summary>
    public ArrayList m_RecommList = null;
    /// <summary>
    /// Ids of blocked players, filled from the friend list packet and changed locally when the
    /// player blocks or unblocks someone.
    /// </summary>
    public HashSet<ulong> m_ShieldList = null;

	/// <summary>
	/// The cap applies separately to each of the two groups GetTemporaryList joins, so that list
	/// holds at most 40 entries.
	/// </summary>
	public static int MAX_TEM_SUM = 20; // 最大临时列表Temporary人数

    public FriendsMrg() 
    {
        m_FriendMap = new Hashtable();

        m_ShieldList = new HashSet<ulong>();
        m_RecommList = new ArrayList();
    }

    public static FriendsMrg GetInstance()
    {
        if (null == s_Instance)
        {
            s_Instance = new FriendsMrg();
        }
        return s_Instance;
    }

    /// <summary>
    /// Binds each incoming social packet id to its handler in this class, then lets the chat box
    /// register its own packets.
    /// </summary>
    public void RegisterSocial()
    {
        NetFramework.GetInstance().RegisterPacket((ushort)ESocialPacket.FriendListData, new ClientConnection.PacketEventHandler(OnPacket_FriendListData));
        NetFramework.GetInstance().RegisterPacket((ushort)ESocialPacket.FriendInfoUpdate, new ClientConnection.PacketEventHandler(OnPacket_FriendInfoUpdate));
        NetFramework.GetInstance().RegisterPacket((ushort)ESocialPacket.RequestFriendInfo, new ClientConnection.PacketEventHandler(OnPacket_RequestFriendInfo));
        NetFramework.GetInstance().RegisterPacket((ushort)ESocialPacket.AddFriendOK, new ClientConnection.PacketEventHandler(OnPacket_AddFriendOK));
        NetFramework.GetInstance().RegisterPacket((ushort)ESocialPacket.FriendEntryGame, new ClientConnection.PacketEventHandler(OnPacket_FriendEntryGame));
        NetFramework.GetInstance().RegisterPacket((ushort)ESocialPacket.FriendLeaveGame, new ClientConnection.PacketEventHandler(OnPacket_FriendLeaveGame));
        NetFramework.GetInstance().RegisterPacket((ushort)ESocialPacket.FriendStatusUpdate, new ClientConnection.PacketEventHandler(OnPacket_FriendStatusUpdate));
        NetFramework.GetInstance().RegisterPacket((ushort)ESocialPacket.W2C_DelFriend, new ClientConnection.PacketEventHandler(OnPacket_DelFriend));
        NetFramework.GetInstance().RegisterPacket((ushort)ESocialPacket.W2C_SendRecommendData, new ClientConnection.PacketEventHandler(OnPacket_RecommendInfo));
        /* 聊天 */
        ChatBox.GetInstance().Register();
    }

    // 当改变账号时，清空上个账号的数据
    public void ClearData()
    {
        m_FriendMap.Clear();
        m_ShieldList.Clear();
        m_RecommList.Clear();

        // The scene may not exist yet; its cached views are cleared only when it does.
        if (m_FriendsScene != null)
        {
            m_FriendsScene.ClearAll();
        }

        // 清聊天信息
        ChatBox.GetInstance().ClearData();
    }

    // ==================================网络包处理 start=====================================================
    public void OnPacket_FriendListData(Packet packet)
    {
        // The full list replaces the map. The packet holds a u16 count, then per entry a u64 id
        // and a friend stream, then a u16 block count and that many u64 ids.
        m_FriendMap.Clear();

        ushort count = packet.ReadUInt16();
        ushort i;
        for (i = 0; i < count; ++i)
        {
            Friend FriendData = new Friend();
            FriendData.m_Id = packet.ReadUint64();
            // An id of 0 is not added to the map.
            if (FriendData.m_Id <= 0) { continue; }

            FriendData.ParseFriendStream(packet);
            // Goes through AddFriendData, so two entries with the same id in one packet merge into
            // a single entry.
            AddFriendData(FriendData);
        }

        // 获取黑名单数据
        m_ShieldList.Clear();
        // The block list follows directly after the last friend entry in the same packet.
        count = packet.ReadUInt16();
        for (i = 0; i < count; ++i)
        {
            m_ShieldList.Add(packet.ReadUint64());
        }

        LogUtil.Log("OnPacket_LoadFriend Friend=" + count + " Shield=" + m_ShieldList.Count);
    }

    // 更新好友属性
    public void OnPacket_FriendInfoUpdate(Packet packet)
    {
        ulong entityid = packet.ReadUint64();

        // The offset after the id is saved so the same player payload can be parsed again for each
        // record that mirrors this player: the friend entry, then the teacher or a student.
        int off = packet.GetOffset();
        Friend pFriendData = GetFriendDataById(entityid);
        if (pFriendData != null)
        {
            pFriendData.ParsePlayerInfo(packet);
            // Rewinds so the teacher or student branch below reads the same bytes again.
            packet.SetOffset(off);
        }

        // An id matching the local player's teacher updates the teacher record; otherwise the id
        // is looked up among the students.
        if (entityid == Player.GetLocalPlayer().m_Teacher.m_MyTeacherId)
        {
            Player.GetLocalPlayer().m_Teacher.m_MyTeacherInfo.ParsePlayerInfo(packet);
            packet.SetOffset(off);
            LogUtil.LogFormat("师父信息更新:{0}", Player.GetLocalPlayer().m_Teacher.m_MyTeacherInfo.m_Name);
        }
        else
        {
            StudentInfo pStudentInfo = Player.GetLocalPlayer().m_Teacher.GetStudentInfo(entityid, true);
            if (pStudentInfo != null)
            {
                pStudentInfo.ParsePlayerInfo(packet);
                packet.SetOffset(off);
                LogUtil.LogFormat("徒弟信息更新:{0}", pStudentInfo.m_Name);
            }
        }
    }

    // 返回请求的用户信息
    public void OnPacket_RequestFriendInfo(Packet packet)
    {
        ulong id = packet.ReadUint64();
        Friend pFriendData = GetFriendDataById(id);
        // A reply for an unknown id creates a new entry first, so every requested player ends up
        // in the map.
        if (pFriendData == null)
        {
            pFriendData = new Friend();
            pFriendData.m_Id = id;
            AddFriendData(pFriendData);
        }

        pFriendData.ParseFriendStream(packet);
		// Setting the receive time puts this entry in the temporary list, whose second group takes
		// any entry with a receive time above zero.
		pFriendData.m_ReceiveTime = Util.GetNowTime();
		if (IsFriendListUIActive())
        {
            m_FriendsScene.ReloadSingleCellUi(EFriendUI.Temporary, pFriendData, true, 0);
            m_FriendsScene.ShowTemTip(true);
        }
        // The open-friends button animation runs whenever the scene exists, even when the list
        // panel is hidden.
        if (m_FriendsScene != null)
        {
            m_FriendsScene.SetOpenFriendButtonAnimation(true);
        }
    }

    // 其他玩家进入游戏
    public void OnPacket_FriendEntryGame(Packet packet)
    {
        ulong entityid = packet.ReadUint64();

        // Same save-and-rewind pattern as the info update: the friend, teacher or student record
        // each parse the friend stream from the saved offset.
        int off = packet.GetOffset();
        Friend pFriendData = GetFriendDataById(entityid);
        if (pFriendData != null)
        {
            pFriendData.ParseFriendStream(packet);
            packet.SetOffset(off);

            if (IsFriendListUIActive())
            {
                m_FriendsScene.ReloadUI();
            }

            if (m_FriendsScene != null)
            {
                // The online reminder is pushed only for friends whose entry has the online-remind
                // state bit set.
                if (pFriendData.HasState((int)EFriendState.EFriendOnlineRemoind))
                {
                    m_FriendsScene.PushOnlineRemid(pFriendData.m_Name);
                }
                m_FriendsScene.ReloadFriendOpenBtnCount();
            }
        }

        if (entityid == Player.GetLocalPlayer().m_Teacher.m_MyTeacherId)
        {
            Player.GetLocalPlayer().m_Teacher.m_MyTeacherInfo.ParseFriendStream(packet);
            packet.SetOffset(off);
            LogUtil.LogFormat("师父上线:{0}", Player.GetLocalPlayer().m_Teacher.m_MyTeacherInfo.m_Name);
        }
        else
        {
            StudentInfo pStudentInfo = Player.GetLocalPlayer().m_Teacher.GetStudentInfo(entityid, true);
            if (pStudentInfo != null)
            {
                pStudentInfo.ParseFriendStream(packet);
                packet.SetOffset(off);
                LogUtil.LogFormat("徒弟上线:{0}", pStudentInfo.m_Name);
            }
        }
    }

    // 其他玩家离开游戏
    public void OnPacket_FriendLeaveGame(Packet packet)
    {
        // The leave packet carries only the id; each matching record goes offline through
        // OnLeaveGame without reading more bytes, so no rewind is needed.
        ulong entityid = packet.ReadUint64();

        Friend pFriendData = GetFriendDataById(entityid);
        if (pFriendData != null)
        {
            pFriendData.OnLeaveGame();
            if (IsFriendListUIActive())
            {
                m_FriendsScene.ReloadUI();
            }

            if (m_FriendsScene != null)
            {
                m_FriendsScene.ReloadFriendOpenBtnCount();
            }
        }

        if (entityid == Player.GetLocalPlayer().m_Teacher.m_MyTeacherId)
        {
            TeacherInfo pTeacherInfo = Player.GetLocalPlayer().m_Teacher.m_MyTeacherInfo;
            pTeacherInfo.OnLeaveGame();
            LogUtil.LogFormat("师父下线:{0}", pTeacherInfo.m_Name);
        }
        else
        {
            StudentInfo pStudentInfo = Player.GetLocalPlayer().m_Teacher.GetStudentInfo(entityid, true);
            if (pStudentInfo != null)
            {
                pStudentInfo.OnLeaveGame();
                LogUtil.LogFormat("徒弟下线:{0}", pStudentInfo.m_Name);
            }
        }
    }

    // 添加陌生人
    public void OnPacket_AddFriendOK(Packet packet)
    {
        // Packet order is the name string, the u64 id, then the friend stream.
        string szName = packet.ReadString();
        ulong entityid = packet.ReadUint64();

        Friend pFriendData = GetFriendDataById(entityid);
        if (pFriendData == null)
        {
            pFriendData = new Friend();
            pFriendData.m_Id = entityid;
            AddFriendData(pFriendData);
        }

        pFriendData.ParseFriendStream(packet);
        // Clearing the invite and temporary bits moves the entry out of the request group of the
        // temporary list, and the new receive time keeps it in the recent-contact group.
        pFriendData.RemoveState((uint)(EFriendState.EFriendState_BeInvited | EFriendState.FriendTem));  //删除申请状态
		pFriendData.m_ReceiveTime = Util.GetNowTime();

		if (IsFriendListUIActive())
        {
            // Shows the new friend in the friends list and moves its temporary cell to the index
            // GetNewMessagePosIndex returns, which is the number of entries with a pending invite.
            m_FriendsScene.ReloadSingleCellUi(EFriendUI.Friend, pFriendData, true, 0);
            m_FriendsScene.ReloadSingleCellUi(EFriendUI.Temporary, pFriendData, false, GetNewMessagePosIndex());
        }
        if (m_FriendsScene != null)
        {
            m_FriendsScene.ReloadFriendOpenBtnCount();
        }
		// The stored name, when non-empty, takes precedence over the name sent in the packet for
		// the confirmation tip.
		if (pFriendData.m_Name.Length != 0)
		{
			szName = pFriendData.m_Name;
		}		
		MessageBox.ShowNormalTip(Util.GetString("Friend"), string.Format(Util.GetString("Friend_AddOK"), szName), "__MessageBoxNormalTip__");
	}

    // 好友状态发生改变，通知其他好友
    public void OnPacket_FriendStatusUpdate(Packet packet)
    {
        ulong playerId = packet.ReadUint64();
        // The packet is a u64 player id followed by a u64 status bit set, which replaces the
        // stored status on the friend, teacher or student record.
        ulong status = packet.ReadUint64();

        Friend friendData = GetFriendDataById(playerId);
        if (friendData != null)
        {
            friendData.m_PlayerStatus = status;
            if (IsFriendListUIActive())
            {
                m_FriendsScene.ReloadSingleCellUi(EFriendUI.Temporary, friendData, false, -1);
                m_FriendsScene.ReloadSingleCellUi(EFriendUI.Friend, friendData, true, -1);
            }
        }

        if (playerId == Player.GetLocalPlayer().m_Teacher.m_MyTeacherId)
        {
            TeacherInfo teacherInfo = Player.GetLocalPlayer().m_Teacher.m_MyTeacherInfo;
            teacherInfo.m_PlayerStatus = status;
            // The log text comes from GetFriendStateString, which reports a single flag chosen by
            // priority.
            LogUtil.LogFormat("师父状态更新:{0} 状态:{1}", teacherInfo.m_Name, GetFriendStateString(status));
        }
        else
        {
            StudentInfo studentInfo = Player.GetLocalPlayer().m_Teacher.GetStudentInfo(playerId, true);
            if (studentInfo != null)
            {
                studentInfo.m_PlayerStatus = status;
                LogUtil.LogFormat("徒弟状态更新:{0} 状态:{1}", studentInfo.m_Name, GetFriendStateString(status));
            }
        }
    }

    /// <summary>
    /// Sets the receive time of a known entry, where 0 means the current time; SendAddFriendRequest
    /// passes 0 to stamp the request moment. Unknown ids are ignored.
    /// </summary>
    public void SetFriendInterTime(ulong id, uint receiveTime)
    {
        Friend friend = GetFriendById(id);
        if (friend != null)
        {
            if (receiveTime == 0)
            {
                friend.m_ReceiveTime = Util.GetNowTime();
            }
            else
            {
                friend.m_ReceiveTime = receiveTime;
            }
        }
    }

    /// <summary>
    /// Starts the button animation and the temporary-list tip when the scene exists, and does
    /// nothing otherwise.
    /// </summary>
    public void ShowNewMsgNotify()
    {
        // 新消息提示
        if (m_FriendsScene != null)
        {
			m_FriendsScene.SetOpenFriendButtonAnimation(true);
			m_FriendsScene.ShowTemTip(true);
        }
    }

    // 聊天面板同时接受消息
    public void UpdateMessage(ChatBox.Message message, bool isNew = true)
    {
        // Only messages whose channel id has the 8 bit set are handled here; all others pass
        // through untouched.
        if ((message.channelId & 8) > 0)
        {
            // When isNew is false, neither the animation nor the tip is triggered.
            if (m_FriendsScene != null & isNew == true)
            {
                m_FriendsScene.SetOpenFriendButtonAnimation(true);
            }

            ulong playerId = System.Convert.ToUInt64(message.senderId);
            int playerSex = message.senderSex;

            // A message sent by the local player only stamps the receiver's entry with the send
            // time and returns, so it never creates an entry or reloads the UI.
            if (playerId != Player.GetLocalPlayer().m_EntityId)
            {
                // m_FriendsScene is null-checked here, like the line above.
                if(isNew == true && m_FriendsScene != null) m_FriendsScene.ShowTemTip(true);
            }
            else
            {
                ulong receiveId = System.Convert.ToUInt64(message.receiveId);
                SetFriendInterTime(receiveId, (uint)message.sendTime);
                return;
            }

            Friend friend = GetFriendById(playerId);
            // The first message from an unknown sender creates a temporary stranger entry from the
            // sender fields, carrying the FriendTem state bit.
            if (friend == null)
            {
                friend = new Friend();
                friend.m_Id = playerId;
                friend.m_Name = message.senderName;
                friend.m_Sex = (ushort)playerSex;
                friend.m_Icon = System.Convert.ToUInt32(message.senderIcon);
                friend.AddState((uint)EFriendState.FriendTem);
                AddFriendData(friend);
            }

            // Records the unread flag and stamps the entry with the send time, which places it in
            // the recent-contact group of the temporary list.
            friend.m_IsNewMessage = isNew;
            SetFriendInterTime(playerId, (uint)message.sendTime);
            if (IsFriendListUIActive())
            {
                m_FriendsScene.ReloadUI();
            }
        }
    }

    public void OnPacket_DelFriend(Packet packet)
    {
        // Packet order is the u64 actor id, the u32 reply status, the u64 id of the player whose
        // list changed, then the actor's name.
        ulong otherPlayerId = packet.ReadUint64(); // 进行添加好友/删除好友操作的玩家ID
        uint replyStatus = packet.ReadUint();      // 拒绝状态
        ulong updatePlayerId = packet.ReadUint64();
        string otherName = packet.ReadString();

        Friend friend = GetFriendDataById(otherPlayerId);
        if (friend != null)
        {
            // Only the friend bit is cleared; the entry stays in the map and can still appear in
            // other views such as the temporary list.
            friend.RemoveState((uint)EFriendState.EFriendState_OK);    // 移除好友状态
        }

        // Status 1 shows the refusal tip. Otherwise, a change to the local player's own list
        // reloads the whole scene, and any other case reloads only the friends list.
        if (replyStatus == 1)   // 被拒绝添加好友
        {
            MessageBox.ShowNormalTip(Util.GetString("Friend"), string.Format(Util.GetString("RefuseAddFriend"), otherName), "__MessageBoxNormalTip__");
        }
        else if (updatePlayerId == Player.GetLocalPlayer().m_EntityId)      // 移除全部被选中的玩家后，刷新背景界面
        {
            // The two reload branches below null-check m_FriendsScene, like the line after them.
            if (m_FriendsScene != null) m_FriendsScene.ReloadUI();   // 重置界面状态
        }
        else            // 删除一个好友后刷新好友列表
        {
            if (m_FriendsScene != null) m_FriendsScene.ReloadAppointSview(EFriendUI.Friend);
        }

        if (m_FriendsScene != null)
        {
            m_FriendsScene.ReloadFriendOpenBtnCount();
        }
    }

    public void OnPacket_RecommendInfo(Packet packet)
    {
        // Each packet replaces the whole recommendation list with a u16 count followed by that
        // many recommend streams.
        ushort recommendCount = packet.ReadUInt16();
        m_RecommList.Clear();
        for (int i = 0; i < recommendCount; ++i)
        {
            Friend friend = new Friend();
            friend.ParseRecommendStream(packet);
            AddRecommendList(friend);
        }

        if (IsFriendListUIActive())
        {
            m_FriendsScene.ReloadAppointSview(EFriendUI.Recommend);
        }
    }
    // =========================================end 网络消息处理=============================

    // =========================================start 关系列表处理=============================

    // 添加到list
    public void AddFriendData(Friend newFriend, bool fromTeacher = false)
    {
        // Entries with id 0 are never stored. Unless fromTeacher is set, an existing entry with
        // the same id is kept and updated in place, and the new entry's state is added to it, so
        // objects already held elsewhere stay current. With fromTeacher, the map value is simply
        // replaced.
        if (newFriend.m_Id > 0)
        {
            if (!fromTeacher)
            {
                Friend curFriend = GetFriendDataById(newFriend.m_Id);
                if (curFriend != null)
                {
                    curFriend.UpdateData(newFriend, false);
                    curFriend.AddState(newFriend.m_FriendState);
                    return;
                }
            }

            m_FriendMap[newFriend.m_Id] = newFriend;
        }
    }

    /// <summary>
    /// An entry with the same id is replaced at its current position, which keeps the list order;
    /// any other entry is appended.
    /// </summary>
    public void AddRecommendList(Friend friend)
    {
        bool bIsEntity = true;
        for (int i = 0; i < m_RecommList.Count; ++i)
        {
            if (((Friend)m_RecommList[i]).m_Id == friend.m_Id)
            {
                m_RecommList[i] = friend;
                bIsEntity = false;
                return;
            }
        }

        if (bIsEntity)
        {
            m_RecommList.Add(friend);
        }
    }

    // 判断陌生人关系链
    public bool IsTeacherRelationShip(Friend fe)
    {
        // True when either the student bit or the teacher bit is set.
        return fe.HasState((int)EFriendState.EFriendState_Student) || fe.HasState((int)EFriendState.EFriendState_Teacher);
    }

    /// <summary>
    /// Collects entries with a teacher or student bit into an ArrayList in the Hashtable's
    /// enumeration order, which is not sorted.
    /// </summary>
    public ArrayList GetTeacherList()
    {
        List<Friend> teaList = new List<Friend>();

        foreach (DictionaryEntry de in m_FriendMap)
        {
            Friend fe = (Friend)de.Value;
            if (IsTeacherRelationShip(fe))
            {
                teaList.Add(fe);
            }
        }

        ArrayList friendList = new ArrayList();
        for (int i = 0; i < teaList.Count; ++i)
        {
            friendList.Add(teaList[i]);
        }
        return friendList;
    }

    // 区分在线还是离线
    public ArrayList GetFriendList()
    {
        // One bucket per online state; m_Online indexes the array directly, so its value must be
        // below EFriendOnline.Count.
        List<Friend>[] friendArray = new List<Friend>[(int)(EFriendOnline.Count)];
        for (int i = 0; i < (int)(EFriendOnline.Count); ++i)
        {
            friendArray[i] = new List<Friend>();
        }

        foreach (DictionaryEntry de in m_FriendMap)
        {
            Friend friend = (Friend)de.Value;
            // Only entries with the friend bit are listed; strangers and pending requests are left
            // out.
            if (friend.HasState((int)EFriendState.EFriendState_OK))
            {
                friendArray[(int)(friend.m_Online)].Add(friend);
            }
        }

        // Online friends are ordered by ladder rank, offline friends by most recent logout first.
        friendArray[(int)(EFriendOnline.Online)].Sort(LadderLvlSort);
        friendArray[(int)(EFriendOnline.Offline)].Sort(OutOfflineSort);

        ArrayList friendList = new ArrayList();
        // Walks bucket indices from Online down to Offline, so online friends come first; this
        // relies on Online having the larger value.
        for (int i = (int)(EFriendOnline.Online); i >= (int)(EFriendOnline.Offline); --i)
        {
            for (int j = 0; j < friendArray[i].Count; ++j)
            {
                friendList.Add(friendArray[i][j]);
            }
        }
        return friendList;
    }

    /// <summary>
    /// Higher ladder level sorts first. On equal levels, levels 10 and up put fewer stars first,
    /// while lower levels put more stars first. Example: levels 5 and 7 give 7.CompareTo(5) = 1, so
    /// the level 7 friend goes ahead. Two level 12 friends with 3 and 5 stars give 3.CompareTo(5) =
    /// -1, so 3 stars comes first. A null argument compares as equal.
    /// </summary>
    public static int LadderLvlSort(Friend f1, Friend f2)
    {
        if (f1 == null || f2 == null) { return 0; }
        if (f1.m_LadderLvl == f2.m_LadderLvl)
        {
			if (f1.m_LadderLvl >= 10)
			{
				return f1.m_LadderStar.CompareTo(f2.m_LadderStar);
			}
            return f2.m_LadderStar.CompareTo(f1.m_LadderStar);
        }
        return f2.m_LadderLvl.CompareTo(f1.m_LadderLvl);
    }

    /// <summary>
    /// Latest logout time first; a null argument compares as equal.
    /// </summary>
    public static int OutOfflineSort(Friend f1, Friend f2)
    {
        if (f1 == null || f2 == null) { return 0; }
        return f2.m_LogoutTime.CompareTo(f1.m_LogoutTime);
    }

    /// <summary>
    /// Joins two disjoint groups: pending requests of any kind (invite, student, teacher, fight or
    /// watch apply) first, then every other entry with a receive time above zero. When isSort is
    /// true, each group is sorted newest first, and each is cut to MAX_TEM_SUM. Example: 25
    /// requests and 3 recent chats give 20 + 3 = 23 items.
    /// </summary>
    public ArrayList GetTemporaryList(bool isSort = true)
    {
        List<Friend> temList = new List<Friend>();
        foreach (DictionaryEntry de in m_FriendMap)
        {
            Friend fe = (Friend)de.Value;
            if (fe.HasState((int)EFriendState.EFriendState_BeInvited) ||
                fe.HasState((int)EFriendState.EFriendState_StudentReq) ||
                fe.HasState((int)EFriendState.EFriendState_TeacherReq) ||
                fe.HasState((int)EFriendState.FightingApply) ||
                fe.HasState((int)EFriendState.WatchingApply))
            {
                temList.Add(fe);
            }
        }

        if (isSort)
        {
            temList.Sort(TemporarySort);
        }

        List<Friend> cTeamate = new List<Friend>();
        foreach (DictionaryEntry de in m_FriendMap)
        {
            Friend fe = (Friend)de.Value;
            // The Contains check stops a request that also has a receive time from appearing
            // twice.
            if (fe.m_ReceiveTime > 0 && !temList.Contains(fe))
            {
                cTeamate.Add(fe);
            }
        }

        if (isSort)
        {
            cTeamate.Sort(TemporarySort);
        }

        ArrayList friendList = new ArrayList();
		for (int i = 0; i < temList.Count; ++i)
		{
			if (i >= MAX_TEM_SUM)
			{
				break;
			}
			friendList.Add(temList[i]);
		}
        for (int j = 0; j < cTeamate.Count; ++j)
        {
            if (j >= MAX_TEM_SUM)
            {
                break;
            }
            friendList.Add(cTeamate[j]);
        }

        return friendList;
    }

    /// <summary>
    /// Subtracting the entries without the invite bit from the total leaves the number of pending
    /// invites, counted after the per-group caps. Example: 3 invites and 4 other entries give 7 - 4
    /// = 3. The list is built unsorted because only the counts matter here.
    /// </summary>
    public int GetNewMessagePosIndex()
    {
        ArrayList temLists = GetTemporaryList(false);
        int sum = 0;
        foreach (object temList in temLists)
        {
            if (!((Friend)temList).HasState((int)EFriendState.EFriendState_BeInvited))
            {
                sum++;
            }
        }
        return (temLists.Count - sum);
    }

    /// <summary>
    /// Newest receive time first.
    /// </summary>
    public int TemporarySort(Friend a, Friend b)
    {
        return b.m_ReceiveTime.CompareTo(a.m_ReceiveTime);
    }

    public ArrayList GetRecommendList()
    {
        return m_RecommList;
    }

    public void DelRecommendByName(string name)
    {
        // Removes only the first recommendation whose name matches exactly.
        for (int i = 0; i < m_RecommList.Count; ++i)
        {
            if (((Friend)m_RecommList[i]).m_Name == name)
            {
                m_RecommList.RemoveAt(i);
                break;
            }
        }
    }

    // 通过DBId获取
    public Friend GetFriendDataById(ulong id)
    {
        // Returns null for unknown ids; callers test for this before touching an entry.
        if (m_FriendMap.ContainsKey(id))
        {
            return (Friend)(m_FriendMap[id]);
        }
        return null;
    }

    public void RemoveFriendById(ulong id)
    {
        if (m_FriendMap.ContainsKey(id))
        {
            m_FriendMap.Remove(id);
        }
    }

    // FriendList辅助窗口是否活跃
    public bool IsFriendListUIActive()
    {
        // Each check guards the next dereference; activeInHierarchy is also false when any parent
        // object is inactive, and handlers use the result to skip reloads while the list is
        // hidden.
        if (m_FriendsScene == null)
        {
            return false;
        }

        if (m_FriendsScene.m_FriendMain == null)
        {
            return false;
        }

        if (!m_FriendsScene.m_FriendMain.gameObject.activeInHierarchy)
        {
            return false;
        }
        return true;
    }

    public Friend GetFriendById(ulong id)
    {
        // Alias of GetFriendDataById.
        return GetFriendDataById(id);
    }

    // 通用
    public void ClearRequestState(ulong id, ushort state, int result)
    {
        Friend friend = GetFriendDataById(id);
        if (friend != null)
        {
            // The entry is removed only when the cleared request is its entire state and the
            // result is 0; otherwise just that bit is cleared. Example: a stranger whose state
            // equals the invite bit alone, refused with 0, is removed, while the same invite on an
            // existing friend only loses the invite bit.
            if (friend.m_FriendState == state && result == 0)
            {
                GetInstance().RemoveFriendById(id);
            }
            else
            {
                friend.RemoveState(state);
            }
            m_FriendsScene.ReloadUI();
        }
    }

    /// <summary>
    /// The friend bit always counts; the teacher and student bits count only when the matching flag
    /// is passed. Unknown ids give false.
    /// </summary>
    public bool IsFriend(ulong playerId, bool includeTeacher = false, bool includeStudent = false)
    {
        Friend friend = GetFriendById(playerId);
        if (friend != null && friend.HasState((int)EFriendState.EFriendState_OK))
        {
            return true;
        }
        if (includeTeacher && friend != null && friend.HasState((int)EFriendState.EFriendState_Teacher))
        {
            return true;
        }
        if (includeStudent && friend != null && friend.HasState((int)EFriendState.EFriendState_Student))
        {
            return true;
        }
        return false;
    }

    public bool HasShieldFriendId(ulong id)
    {
        if(m_ShieldList.Contains(id))
        {
            return true;
        }
        return false;
    }

    public static string GetFriendStateString(ulong state)
    {
        // Tests status flags in a fixed priority order and localises a key built from the prefix
        // and the first flag found, so a player both fighting and queued reports the fighting
        // text. With none of the listed flags set, for example status 0, the fixed online text is
        // returned.
        string str = "";

        if ((state & EPlayerStatus.InviteFighting) != 0)
        {
            str = "EPlayerStatus_" + EPlayerStatus.InviteFighting;
        }
        else if ((state & EPlayerStatus.Fighting) != 0)
        {
            str = "EPlayerStatus_" + EPlayerStatus.Fighting;
        }
        else if ((state & EPlayerStatus.WelcomeFighting) != 0)
        {
            str = "EPlayerStatus_" + EPlayerStatus.WelcomeFighting;
        }
        else if ((state & EPlayerStatus.WuXingFighting) != 0)
        {
            str = "EPlayerStatus_" + EPlayerStatus.WuXingFighting;
        }
        else if ((state & EPlayerStatus.ShuiJinFighting) != 0)
        {
            str = "EPlayerStatus_" + EPlayerStatus.ShuiJinFighting;
        }
        else if ((state & EPlayerStatus.TianGongFighting) != 0)
        {
            str = "EPlayerStatus_" + EPlayerStatus.TianGongFighting;
        }
        else if ((state & EPlayerStatus.PengLaiFighting) != 0)
        {
            str = "EPlayerStatus_" + EPlayerStatus.PengLaiFighting;
        }
        else if ((state & EPlayerStatus.UnFinishFighting) != 0)
        {
            str = "EPlayerStatus_" + EPlayerStatus.UnFinishFighting;
        }
        else if ((state & EPlayerStatus.YuxuFighting) != 0)
        {
            str = "EPlayerStatus_" + EPlayerStatus.YuxuFighting;
        }
        else if ((state & EPlayerStatus.LadderFighting) != 0)
        {
            str = "EPlayerStatus_" + EPlayerStatus.LadderFighting;
        }
        else if ((state & EPlayerStatus.NowFighting) != 0)
        {
            str = "EPlayerStatus_" + EPlayerStatus.NowFighting;
        }
        else if ((state & EPlayerStatus.Now8Fighting) != 0)
        {
            str = "EPlayerStatus_" + EPlayerStatus.Now8Fighting;
        }
        else if ((state & EPlayerStatus.Now8Matching) != 0)
        {
            str = "EPlayerStatus_" + EPlayerStatus.Now8Matching;
        }
        else if ((state & EPlayerStatus.WeekLadderFighting) != 0)
        {
            str = "EPlayerStatus_" + EPlayerStatus.WeekLadderFighting;
        }
        else if ((state & EPlayerStatus.WeekLadderMatching) != 0)
        {
            str = "EPlayerStatus_" + EPlayerStatus.WeekLadderMatching;
        }
        else if ((state & EPlayerStatus.NewPlayerLadderFighting) != 0)
        {
            str = "EPlayerStatus_" + EPlayerStatus.NewPlayerLadderFighting;
        }
        else if ((state & EPlayerStatus.NewPlayerLadderMatching) != 0)
        {
            str = "EPlayerStatus_" + EPlayerStatus.NewPlayerLadderMatching;
        }
        else if ((state & EPlayerStatus.LadderPracticeFighting) != 0)
        {
            str = "EPlayerStatus_" + EPlayerStatus.LadderPracticeFighting;
        }
        else if ((state & EPlayerStatus.NowPracticeFighting) != 0)
        {
            str = "EPlayerStatus_" + EPlayerStatus.NowPracticeFighting;
        }
        else if ((state & EPlayerStatus.LadderQueue) != 0)
        {
            str = "EPlayerStatus_" + EPlayerStatus.LadderQueue;
        }
        else if ((state & EPlayerStatus.NowQueue) != 0)
        {
            str = "EPlayerStatus_" + EPlayerStatus.NowQueue;
        }
        else if ((state & EPlayerStatus.Now8Queue) != 0)
        {
            str = "EPlayerStatus_" + EPlayerStatus.Now8Queue;
        }
        else if ((state & EPlayerStatus.NewPlayerLadderQueue) != 0)
        {
            str = "EPlayerStatus_" + EPlayerStatus.NewPlayerLadderQueue;
        }
        else if ((state & EPlayerStatus.Disconnect) != 0)
        {
            str = "EPlayerStatus_" + EPlayerStatus.Disconnect;
        }
        else if ((state & EPlayerStatus.LoadingMap) != 0)
        {
            str = "EPlayerStatus_" + EPlayerStatus.LoadingMap;
        }
        else if ((state & EPlayerStatus.Watching) != 0)
        {
            str = "EPlayerStatus_" + EPlayerStatus.Watching;
        }
        else if ((state & EPlayerStatus.Stooding) != 0)
        {
            str = "EPlayerStatus_" + EPlayerStatus.Stooding;
        }

        if (str != "")
        {
            return Util.GetString(str);
        }

        return "在线";
    }

    public void ChatBoxReloadTem(ulong uid, string name, uint icon)
    {
        // Makes sure a temporary entry exists and clears its unread flag even without a scene.
        // When the scene exists, it is opened on the temporary tab and that cell is reloaded.
        Friend friend = GetFriendById(uid);
        if(friend == null)
        {
            friend = new Friend();
            friend.m_Id = uid;
            friend.m_Icon = icon;
            friend.m_Name = name;
            friend.AddState((uint)EFriendState.FriendTem);
            AddFriendData(friend);
        }
        friend.m_IsNewMessage = false;

        if (m_FriendsScene == null)
        {
            return;
        }

        m_FriendsScene.OnOpen();
        m_FriendsScene.ChangeTemporaryToggle();
        m_FriendsScene.ReloadSingleCellUi(EFriendUI.Temporary, friend, true, 0);
    }

    // 其他玩家对好友发起观战请求
    public void SendInvitationFriendWatchRequest(ulong uid)
    {
        // Each send opens a packet with BeginWritePacket, writes fields in the order the server
        // reads them, and sends it with EndPacket.
        ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
        Packet packet = conn.BeginWritePacket((ushort)EMatchPacket.C2W_InvitationFriendWatchRequest);
        packet.Write(uid);
        conn.EndPacket();
    }

    // 好友
    public void RemoveFriend(ulong playerId)
    {
        ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
        Packet packet = conn.BeginWritePacket((ushort)ESocialPacket.C2W_DelFriend);
        packet.Write(playerId);
        if (conn != null) { conn.EndPacket(); }
    }

    public void AddShieldFriend(PlayerInfo friend)
    {
        if (friend == null)
        {
            return;
        }

        // The local set changes before the packet goes out, so HasShieldFriendId reflects the
        // block immediately.
        m_ShieldList.Add(friend.m_Id);

        ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
        Packet packet = conn.BeginWritePacket((ushort)ESocialPacket.C2W_AddShieldChat);
        packet.Write((ulong)friend.m_Id);
        if (conn != null) { conn.EndPacket(); }
    }

    public void DelShieldFriend(PlayerInfo friend)
    {
        if (friend == null)
        {
            return;
        }

        m_ShieldList.Remove(friend.m_Id);

        ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
        Packet packet = conn.BeginWritePacket((ushort)ESocialPacket.C2W_DelShieldChat);
        packet.Write(friend.m_Id);
        if (conn != null) { conn.EndPacket(); }
    }

    //观战者点击观战按钮后 发送观战请求
    public void WatchRequest(ulong friendid)
    {
        ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
        Packet packet = conn.BeginWritePacket((ushort)EMatchPacket.C2W_WatchRequest);
        // A u32 0 precedes the friend id in the watch request.
        packet.Write((uint)0);
        packet.Write(friendid);
        conn.EndPacket();
    }

    // 对请求添加好友对方发起回复
    public void AgreeInviteFriend(PlayerInfo friend, bool isflag)
    {
        // Accept is sent as 1 and refusal as 0; the same value is the result ClearRequestState
        // uses to decide whether a refused stranger is removed.
        ushort statues = (ushort)(isflag ? 1 : 0);
        ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
        Packet packet = conn.BeginWritePacket((ushort)ESocialPacket.C2W_InviteFriendResult);
        packet.Write(statues);
        packet.Write(friend.m_Name);
        packet.Write(friend.m_Id);
        conn.EndPacket();

        // 当前状态下的请求添加状态,如果服务器同意添加好友则清空列表数据，界面统一刷新，数据同步(DB已经保存更新数据),服务器
        ClearRequestState(friend.m_Id, (ushort)EFriendState.EFriendState_BeInvited, statues);
        // The player also leaves the recommendation list, matched by name.
        DelRecommendByName(friend.m_Name);
        m_FriendsScene.ReloadAppointSview(EFriendUI.Recommend);
    }

    //清除请求 状态
    public void RemoveState(ulong id, EFriendState state)
    {
        Friend friend = GetFriendById(id);
        if (friend != null)
        {
            friend.RemoveState((uint)state);
            FriendsScene.UpDateFriendsCell(friend);
        }
    }

    // 第一步：搜索玩家，当精确查询的时候模糊查询的那边也会有回复
    public void SendSearchPlayer(string searchPlayName)
    {
        if (string.IsNullOrEmpty(searchPlayName))
        {
            return;
        }

        ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
        Packet packet = conn.BeginWritePacket((ushort)ESocialPacket.C2W_SearchPlayer);
        packet.Write(searchPlayName);
        conn.EndPacket();
    }

    // 第二步：添加玩家
    public void SendAddFriendRequest(string addFriendName, ulong addFriendId, bool isTip = true)
    {
        if (string.IsNullOrEmpty(addFriendName))
        {
            return;
        }

        ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
        Packet packet = conn.BeginWritePacket((ushort)ESocialPacket.C2W_InviteFriendByName);
        // Only the id is written; the name serves the tip and the recommendation removal below.
        packet.Write(addFriendId);
        // If sending fails, no tip is shown and local state is left unchanged.
        if (!conn.EndPacket())
        {
            return;
        }

        // Batch sends pass false here and show one combined tip instead.
        if(isTip)
        {
            MessageBox.ShowUpTipString("你向[" + addFriendName + "]发出好友申请", true, 0);
        }

        // 更新好友的当前时间
        SetFriendInterTime(addFriendId, 0);
        // 删除推荐列表中的数据
        DelRecommendByName(addFriendName);
        // 重新创建好友界面 
        m_FriendsScene.ReloadAppointSview(EFriendUI.Recommend);
    }

    // 两个玩家进行匹配战斗回复服务器数据
    public void SendReplyMatch(ushort isAgree, ulong targetPlayerId, ushort applayId = 0, ushort deckIndex = 0)
    {
        ClientConnection conn = NetFramework.GetInstance().GetClientConnection();

        Packet match = conn.BeginWritePacket((ushort)EMatchPacket.C2W_ApplyFriendMatchResult);
        match.Write(isAgree);
        match.Write(targetPlayerId);
        // The apply id and deck index are written only when isAgree is 1 or more, so a refusal
        // packet carries just the answer and the target id.
        if (isAgree >= 1)
        {
            match.Write(applayId);
            match.Write(deckIndex);
        }
        conn.EndPacket();
    }

    // 推荐好友单条目接受
    public void SendRecommend()
    {
        ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
        Packet packet = conn.BeginWritePacket((ushort)ESocialPacket.C2W_RecommendData);
        packet.Write((ushort)1);
        conn.EndPacket();
    }

    // 一键添加
    public void SendAddAllRecommend()
    {
        if (m_RecommList.Count <= 0)
        {
            MessageBox.ShowUpTipString("暂无推荐好友", true, 0);
            return;
        }

        // Named entries are copied out first because SendAddFriendRequest removes each name from
        // m_RecommList, which would shift indices during a loop over that list.
        ArrayList friendContain = new ArrayList();
        for (int i = 0; i < m_RecommList.Count; ++i)
        {
            if (!string.IsNullOrEmpty(((Friend)m_RecommList[i]).m_Name))
            {
                friendContain.Add((Friend)m_RecommList[i]);
            }
        }

        string str = "";
        int height = 0;
        for (int i = 0; i < friendContain.Count; i++)
        {
            string name = ((Friend)friendContain[i]).m_Name;
            SendAddFriendRequest(name, ((Friend)friendContain[i]).m_Id, false);
            str += ("你向 " + name + " 发送好友邀请" + (i == friendContain.Count - 1 ? "" : "\n"));
            // Each line adds 120 to the tip height, so three names give a height of 360.
            height += 120;
        }
        // Sent once, after all the individual requests.
        SendRecommend();

        Transform prefabLink = MessageBox.ShowUpTipString(str, false, height);
        if (prefabLink)
        {
            Transform sText = prefabLink.FindChild("Image/Text");
            if (sText)
            {
                sText.GetComponent<UnityEngine.UI.Text>().alignment = TextAnchor.MiddleLeft;
                RectTransform rect = sText.GetComponent<RectTransform>();
                // Left-aligns the text, shifts it right by a third of its width, then sets the box
                // height to the summed line height.
                rect.anchoredPosition = new Vector2(rect.sizeDelta.x / 3, 0);
                rect.sizeDelta = new Vector2(rect.sizeDelta.x, height);
            }
        }
    }
	// =========================================end 关系列表处理=============================
}
}
