namespace GameDll{

// the enum for consts values
public enum EMatchPacket
{
    /// <summary>
    /// Match ids start at 2048; the explicit 2057 agrees with the implicit count, so later members
    /// still reach 2100 and beyond.
    /// </summary>
    Begin = 2048,
    FightError,//PACK_MATCH_FIGHT_ERROR  = 2049,
    W2C_MatchResult,//PACK_MATCH_MATCH_RESULT  = 2050,
    FighterLoadingError,
    PlayWithTestNpc, //测试控制中心客户端使用，调试匹配

    C2W_LadderMatchRequest, //PACK_MATCH_LADDER_REQUEST = 2053,
    C2W_LadderMatchCancel, //PACK_MATCH_LADDER_CANCEL = 2054,
    W2C_MatchRequestResult, //PACK_MATCH_REQUEST_RESULT = 2055,
    W2C_MatchCancelResult,//PACK_MATCH_CANCEL_RESULT = 2056,

    /// <summary>
    /// The explicit value equals the one the implicit count would give; altering anything above it
    /// breaks that agreement.
    /// </summary>
    C2W_FastLadderMatchRequest = 2057,//快速匹配
    C2W_FastLadderMatchCancel,

    C2W_FriendMatchRequest,//PACK_MATCH_FRIEND_REQUEST = 2059,
    W2C_ApplyFriendMatch,//PACK_MATCH_APPLY_FRIEND = 2060,
    C2W_ApplyFriendMatchResult,//PACK_MATCH_APPLY_FRIEND_RESULT = 2061,
    W2C_FriendMatchResult,//PACK_MATCH_FRIEND_RESULT = 2062,
    C2W_WatchRequest,//PACK_MATCH_WATCH_REQUEST = 2063,
    W2C_WatchResult,//PACK_MATCH_WATCH_RESULT = 2064,

    //邀请好友观战 2015/3/3
    C2W_InvitationFriendWatchRequest, //PACK_MATCH_INVITATION_FRIEND_WATCH_REQUEST=2065,
    W2C_ApplyTargetWatch,//PACK_MATCH_APPLY_TARGET_WATCH=2066,
    C2W_ApplyTargetWatchResult,//PACK_MATCH_APPLY_TARGET_WATCH_RESULT=2067,
    W2C_InvitationFriendWatchResult,//PACK_MATCH_INVITATION_FRIEND_WATCH_RESULT=2068,

    C2W_NowMatchRequest, //PACK_MATCH_NOW_REQUEST = 2069,
    C2W_NowMatchCancel, //PACK_MATCH_NOW_CANCEL = 2070,
    C2W_NowMatchPlayWithNpc, //PACK_MATCH_NOW_PLAY_NPC = 2071,
    C2W_NowMatchFriendRequest,//PACK_MATCH_NOW_FRIEND_REQUEST
    C2W_NowMatchFriendRequestMsg,
    NowMatchGetReward,//PACK_NOW_MATCH_GET_REWARD
    W2C_MatchInfo,			//PACK_W2C_MATCH_INFO
    W2C_NowMatchWinLoseCount,
    W2C_LadderLvlInfo,

    C2W_WatchReplayRequest,//PACK_MATCH_WATCH_REPLAY_REQUEST = 2078,	//观看历史录像
    W2C_WatchReplayResult,//PACK_MATCH_WATCH_REPLAY_RESULT = 2079,
    C2W_WatchRoomList,//PACK_MATCH_WATCH_ROOM_LIST  = 2080,
    W2C_WatchRoomList,//PACK_MATCH_W2C_WATCH_ROOM_LIST  = 2081,
    QuerySceneStatus,

    //周赛
    Now8MatchEntryRequest, 		//PACK_MATCH_NOW8_ENTRY_REQUEST = 2083,
    Now8MatchEntryResult, 			//PACK_MATCH_NOW8_ENTRY_RESULT = 2084,
    Now8MatchEntryCancel, 		//PACK_MATCH_NOW8_ENTRY_CANCEL = 2085,
    Now8MatchEntryCancelResult, //PACK_MATCH_NOW8_ENTRY_CANCEL_RESULT = 2086,
    /// <summary>
    /// The trailing notes pin 2087 to 2095; inserting above them shifts the whole room sequence.
    /// </summary>
    MatchDeckReady,			//PACK_MATCH_DECK_READY = 2087,	参赛者准备好卡组，双方准备好后会向其自身再发送表示成功
    MatchDeckCancelReady,	//PACK_MATCH_DECK_CANCEL_READY = 2088,//取消准备，只能发送成功后才能取消
    MatchRoomStart,			//PACK_MATCH_ROOM_START = 2089,	参赛者加入连接池后再发，表示开始比赛
    MatchRoomGiveup,		//PACK_MATCH_ROOM_GIVEUP = 2090,	放弃当前场次的比赛，等被放弃的另一方的认输才赛完
    MatchRoomData,			//PACK_MATCH_ROOM_DATA = 2091,	发送自己的房间及比分数据，房间的比赛完成就发送
    MatchRoomDeskData,		//PACK_MATCH_ROOM_DESK_DATA = 2092,	发送桌子比赛数据，桌子的比赛完成就发送
    MatchRoomToNextDesk,	//PACK_MATCH_ROOM_TO_NEXT_DESK = 2093,	房间的一个桌子的比赛完成后发送，相当于开始环节
    MatchRoomFinish,		//PACK_MATCH_ROOM_FINISH = 2094,		表示结束
    MatchRoomToNextDeskMsg,	//PACK_MATCH_ROOM_TO_NEXT_DESK_MSG = 2095,
    W2C_FightResult,//PACK_MATCH_FIGHT_RESULT = 2096,//战斗结束通知

    MatchRecordData,//PACK_MATCH_MATCH_RECORD_DATA = 2097,	//比赛记录数据
    AddMatchRecord,//PACK_MATCH_ADD_RECORD = 2098, 增加历届比赛记录
    RequestMatchData,//PACK_MATCH_REQUEST_DATA = 2099, Query历届冠军对战/冠军卡组数据
    MatchDataResult,//PACK_MATCH_DATA_RESULT = 2100,	Query卡组/对战数据返回

    QueuePlayerInfos,//服务器发送匹配相关的信息
    WeekLadder_Data,///数据更新
    WeekLadderMatch_Info,//总信息
    WeekLadderMatch_ScoreRank,
    WeekLadderMatch_Entry,
    WeekLadderMatch_CancelEntry,
    WeekLadderMatch_Giveup,
    WeekLadderMatchGetReward,
    WeekLadderMatchReplays,

    StartBan,
    Ban,
    Pick,
    BanPickRoomState,
    BanPickFinish,

    NewPlayerMatchEntryRequest,//PACKET_MATCH_NEWPLAYER_ENTRY_REQUEST = 2115,
    NewPlayerMatchEntryResult,//PACKET_MATCH_NEWPLAYER_ENTRY_RESULT = 2116,
    NewPlayerMatchEntryCancel,//PACKET_MATCH_NEWPLAYER_ENTRY_CANCEL = 2117,
    NewPlayerMatchEntryCancelResult,//PACKET_MATCH_NEWPLAYER_ENTRY_CANCEL_RESULT = 2118,
    NewPlayerMatchChangeDeck,//PACKET_MATCH_NEWPLAYER_CHANGE_DECK = 2119,
    NewPlayerMatchChampion,//PACKET_MATCH_NEWPLAYER_CHAMPION = 2120,
    NewPlayerMatchGetReward,//PACKET_MATCH_NEWPLAYER_GET_REWARD = 2121,

    CustomRoomData,//PACKET_MATCH_CUSTOMROOM_DATA = 2122,
    CustomRoomCreate,//PACKET_MATCH_CUSTOMROOM_CREATE = 2123,
    CustomRoomModify,//PACKET_MATCH_CUSTOMROOM_MODIFY = 2124,
    CustomRoomJoin,//PACKET_MATCH_CUSTOMROOM_JOIN = 2125,
    CustomRoomLeave,//PACKET_MATCH_CUSTOMROOM_LEAVE = 2126,
    CustomRoomSubmitDeck,//PACKET_MATCH_CUSTOMROOM_SUBMITDECK = 2127,
    CustomRoomStart,//PACKET_MATCH_CUSTOMROOM_START = 2128,
    CustomRoomInvite,//PACKET_MATCH_CUSTOMROOM_INVITE = 2129,
    C2W_NowMatchEntry,
    C2W_NowMatchGiveup,
    WeekLadder_GetIn,

    /// <summary>
    /// TestCommand is pinned at 2287, below Max at 2303, so ordinary additions cannot move it.
    /// </summary>
    TestCommand = 2287,//2287  //PACKET_MATCH_TEST_COMMAND  = 2287,	//测试专门的
    Max = 2303,
};
public enum EMatchType
{
    PVE = 0,
    Ladder,
    Invite,
    Now,
    Now8,	//周赛4进2赛制
    WeekQualifier,//周赛资格赛
    WeekWeekend,//周赛周战赛
    WeekMonthend,//周赛月度赛
    Other,//其他特殊方法赋予 对局结果不统计
    NewPlayerLadder,//新手段位赛

    /// <summary>
    /// Count is 10, the number of real match types; LadderAndNow and PVP come after it as values
    /// above it and are not indexed types.
    /// </summary>
    Count,
    LadderAndNow = 120,
    PVP = 130,
}
}
