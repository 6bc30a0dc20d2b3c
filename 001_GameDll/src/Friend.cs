
/*
 * Holds one friend-list entry: a 16-bit flag word of relationship states, plus timestamps and
 * message flags, layered on the inherited player data. Entries are filled from packets, either as
 * friend records or as recommendations, and refreshed later from another PlayerInfo. Flag bits 8
 * (friend), 512 (teacher), 1024 (student) and 2048 (recommended) are tested and set through the
 * shared mask helpers.
 */
namespace GameDll
{
    public class Friend : PlayerInfo
    {
        public ushort m_FriendState;
        public uint m_OpTime;
        public uint m_sendTime;
        public bool m_IsNewMessage;
        public uint m_ReceiveTime;
        public bool m_IsStudent;
        public bool m_IsTeacher;
        public EFriendState GetFriendState()
        {
            return (EFriendState)this.m_FriendState;
        }
        /// <summary>
        /// Replaces only the low byte and keeps the high byte, so the teacher, student and
        /// recommended bits survive a server update. For example, 0x1208 with an incoming 0x0005
        /// becomes 0x1205.
        /// </summary>
        public void SetStateLow8(ushort state)
        {
            this.m_FriendState &= 0xff00;
            this.m_FriendState |= (ushort)(state & 0xff);
        }
        /// <summary>
        /// Returns true if any bit of the mask is set, not only when all of them are.
        /// </summary>
        public bool HasState(ushort state)
        {
            return (state & this.m_FriendState) != 0;
        }
        /// <summary>
        /// The result is cast to ushort, so any mask bits above 16 are dropped.
        /// </summary>
        public void AddState(uint state)
        {
            ushort friendState = this.m_FriendState;
            uint flag = friendState | state;
            if (friendState != flag)
            {
                this.m_FriendState = (ushort)flag;
            }
        }
        public void RemoveState(uint state)
        {
            ushort friendState = this.m_FriendState;
            uint flag = friendState & ~state;
            if (friendState != flag)
            {
                this.m_FriendState = (ushort)flag;
            }
        }
        public bool IsFriend()
        {
            return this.HasState(8);
        }
        public bool IsTeacher()
        {
            return this.HasState(512);
        }
        public bool IsStudent()
        {
            return this.HasState(1024);
        }
        /// <summary>
        /// The reads must follow the packet's field order. Player info follows only when the flag
        /// equals 1; any other value means the inherited data is left unchanged.
        /// </summary>
        public void ParseFriendStream(Packet packet)
        {
            ushort state = packet.ReadUInt16();
            this.SetStateLow8(state);
            this.m_OpTime = packet.ReadUint();
            ushort hasInfo;
            hasInfo = packet.ReadUInt16();
            if (hasInfo == 1)
            {
                this.ParsePlayerInfo(packet);
            }
        }
        /// <summary>
        /// Marks the entry with bit 2048 before reading the player info.
        /// </summary>
        public void ParseRecommendStream(Packet packet)
        {
            this.m_Id = packet.ReadUint64();
            this.AddState(2048);
            this.ParsePlayerInfo(packet);
        }
        /// <summary>
        /// The id is never copied. The longer profile fields are copied only when detail is true.
        /// </summary>
        public void UpdateData(PlayerInfo pd, bool detail = false)
        {
            this.m_Name = pd.m_Name;
            this.m_Sex = pd.m_Sex;
            this.m_Icon = pd.m_Icon;
            this.m_Lv = pd.m_Lv;
            this.m_Online = pd.m_Online;
            this.m_LadderLvl = pd.m_LadderLvl;
            this.m_LadderStar = pd.m_LadderStar;
            this.m_TeacherName = pd.m_TeacherName;
            if (detail)
            {
                this.m_MaxLadderLvl = pd.m_MaxLadderLvl;
                this.m_PlayerStatus = pd.m_PlayerStatus;
                this.m_LogoutTime = pd.m_LogoutTime;
                this.m_PlayerSetting = pd.m_PlayerSetting;
                this.m_CreateTime = pd.m_CreateTime;
                this.m_LoginDayCount = pd.m_LoginDayCount;
                this.m_TotalLadderWinCount = pd.m_TotalLadderWinCount;
                this.m_TotalNowWinCount = pd.m_TotalNowWinCount;
                this.m_TotalNow8WinCount = pd.m_TotalNow8WinCount;
                this.m_Achievement = pd.m_Achievement;
            }
        }

        public void OnLeaveGame()
        {
            this.m_Online = 0;
            this.m_PlayerStatus = 0;
            this.m_LogoutTime = Util.GetNowTime();
        }

    }
}
