/*
 * Holds four enums: ESndType codes, ESocialPacket message codes in a block starting at 0x900, and
 * two sort-key enums with identical members. None of them refers to another, so each can be
 * changed on its own.
 */
namespace GameDll
{
    /// <summary>
    /// Codes group by hundreds: 1 to 3, 0x66 to 0x68 (102 to 104), 0xca (202), 0x12d and 0x12e
    /// (301, 302), then single values at 401, 601, 701 and 801.
    /// </summary>
    public enum ESndType
    {
        None = 0,
        SanXian = 1,
        TianXian = 2,
        YaoXian = 3,
        ShenGuan = 0x66,
        LeiShen = 0x67,
        ShengJiang = 0x68,
        Fo = 0xca,
        YiRen = 0x12d,
        YiLing = 0x12e,
        YaoGuai = 0x191,
        GuiLi = 0x259,
        ShenShou = 0x2bd,
        ShuiZu = 0x321,
        /// <summary>
        /// SameAsTarget1 is 0x2711 (10001) and SameAsRecord1 is 0x271b (10011), far above every
        /// plain type code.
        /// </summary>
        SameAsTarget1 = 0x2711,
        SameAsRecord1 = 0x271b
    }

    /// <summary>
    /// Begin is 2304 (0x900). Codes through FriendLeaveGame (2316) are written in decimal, and
    /// FriendStatusUpdate at 0x90d continues the same run as 2317.
    /// </summary>
    public enum ESocialPacket
    {
        Begin = 2304,
        Tip = 2305,
        TipString = 2306,
        C2W_ChatCltSend = 2307,
        W2C_ChatSvrSend = 2308,
        W2C_UpdatePlayerStatus = 2309,
        PlayerDetailInfo = 2310,
        FriendListData = 2311,
        FriendInfoUpdate = 2312,
        RequestFriendInfo = 2313,
        AddFriendOK = 2314,
        FriendEntryGame = 2315,
        FriendLeaveGame = 2316,
        FriendStatusUpdate = 0x90d,
        W2C_SendRecommendData = 0x90e,
        W2C_DelFriend = 0x90f,
        C2W_RecommendData = 0x910,
        C2W_InviteFriendResult = 0x911,
        C2W_DelFriend = 0x912,
        C2W_AddShieldChat = 0x913,
        C2W_DelShieldChat = 0x914,
        C2W_SearchPlayer = 0x915,
        C2W_InviteFriendByName = 0x916,
        C2W_PlayerStatusUpdate = 0x917,
        RecommendTeacherList = 0x918,
        ApprenticeRequest = 0x919,
        ApprenticeResponse = 0x91a,
        GraduateStatusUpdate = 0x91b,
        Dummy2 = 0x91c,
        Dummy3 = 0x91d,
        Dummy4 = 0x91e,
        TeacherData = 0x91f,
        TeacherInfo = 0x920,
        StudentInfo = 0x921,
        FinishStudentInfo = 0x922,
        AddStudent = 0x923,
        GraduateRequest = 0x924,
        GraduateResult = 0x925,
        AddGraduateStudent = 0x926,
        LeaveTeacherRequest = 0x927,
        LeaveTeacherResult = 0x928,
        LeaveStudent = 0x929,
        KickStudentRequest = 0x92a,
        KickStudentResult = 0x92b,
        BeKickedByTeacher = 0x92c,
        LadderWinCountUpdate = 0x92d,
        TeacherInvitePlayCount = 0x92e,
        TeacherWatchCount = 0x92f,
        TeacherDeclare = 0x930,
        LeaveTeacherSelect = 0x931,
        ApprenticeStudentRequest = 0x932,
        ApprenticeStudentResponse = 0x933,
        OnlineRemind = 0x934,
        AddTeacher = 0x935,
        KickStudentSelect = 0x936,
        RecommendStudentList = 0x937,
        InviteeInfoList = 0x938,
        InviteeEntryGame = 0x939,
        InviteeAdd = 0x93a,
        InviteeInfoUpdate = 0x93b,
        InviteeGetReward = 0x93c,
        SystemNotice = 0x93d,
        C2S_GetSocialMail = 0x93e,
        SystemBroadcast = 0x93f,
        RequestChatDeckInfo = 0x940,
        /// <summary>
        /// CLIENT_PACKET_END is 0x9af (2479) and WorldServerBegin is 0x9cf (2511), leaving a gap
        /// between them; the mail codes count up from WorldServerBegin, so W2C_AddMail is
        /// WorldServerBegin + 1.
        /// </summary>
        CLIENT_PACKET_END = 0x9af,
        WorldServerBegin = 0x9cf,
        W2C_AddMail = 0x9d0,
        W2C_DeleteMail = 0x9d1,
        C2W_DeleteMail = 0x9d2,
        C2W_ReadMail = 0x9d3,
        C2W_GetAttachment = 0x9d4
    }

    /// <summary>
    /// ESortCardData and ESortType list the same five members at the same values 0 to 4, so a cast
    /// between them keeps the member name.
    /// </summary>
    public enum ESortCardData
    {
        None,
        CardLvl,
        CardColor,
        CardType,
        CardRarity
    }

    public enum ESortType
    {
        None,
        CardLvl,
        CardColor,
        CardType,
        CardRarity
    }
}
