/*
 * Numbers the data-sync packet ids that fall between Begin (768) and Max (1023). Only Begin and
 * Max carry explicit values, and every other member takes the previous value plus one. So
 * W2C_PlayerLvlUpdate is 769 and W2C_SteamUserPwd, the last, is 804.
 */
namespace GameDll{

// the enum for consts values
public enum EDataSyncPacket
{
    Begin = 768,

    W2C_PlayerLvlUpdate,	//PACK_DATA_PLAYER_LVL_UPDATE	
    C2W_Setting,
    C2W_RequestSeasonRankList, 	//PACK_DATA_REQUEST_SEASON_RANK_LIST
    W2C_SeasonRankListResult,	//PACK_DATA_SEASON_RANK_LIST_RESULT
    C2W_RequestRankList,		//PACK_DATA_REQUEST_RANK_LIST
    W2C_RankListResult,		//PACK_DATA_RANK_LIST_RESULT
    SeasonLadderLevelRewardTip,//PACK_DATA_SEASON_LADDER_LEVEL_REWARD_TIP
    SeasonLadderLevelReward,	//7天活动：天梯升级获取奖励，天数控制
    InviteReward,				//邀请码奖励
    SetSetting2,
    CommonRewardTip,//PACK_DATA_COMMON_REWARD_TIP  = 779,
    UpdatePlayerFlag,//PACKET_DATA_UPDATE_PLAYER_FLAG  = 780,

    AccountInfo,//	PACKET_DATA_ACCOUNT_INFO = 781,
    GuestToReg,		//PACK_DATA_BIND_GUEST_TO_REG 
    BindMobile,//	PACK_DATA_BIND_MOBILE = 783,
    BindMobileVerifyCode,//	PACK_DATA_BIND_VERIFY_CODE = 784,
    UnbindMobile,//	PACK_DATA_UNBIND_MOBILE = 785,
    UnbindMobileVerifyCode,//	PACK_DATA_UNBIND_VERIFY_CODE = 786,
    GuestToRegReward,		//PACK_DATA_GUEST_TO_REG_REWARD	
    BindMobileReward,//PACKET_DATA_BIND_MOBILE_REWARD = 788,
    RealNameData,//PACKET_DATA_REAL_NAME_DATA = 789,
    BindRealName,//PACKET_DATA_BIND_REAL_NAME = 790,
    BindRealNameReward,//PACKET_DATA_BIND_REAL_NAME_REWARD = 791,
    NewPlayerActionLog, 

    /// <summary>
    /// Values here depend only on position. W2C_OnceBuyItem is 793 because 24 members sit between
    /// it and Begin, so inserting or removing a member above shifts this id and every later one.
    /// </summary>
    W2C_OnceBuyItem,//PACK_DATA_ONCE_BUY_ITEM	
    TodayTeacherStudentReward,			//PACK_DATA_GET_TEACHER_STUDENT_WEEKLY_REWARD

    UpdateSocialData,
    W2C_WatchRewardInfo,//PACKET_DATA_W2C_WATCH_REWARD_INFO = 796,	datasync
    C2W_GetWatchReward,//PACKET_DATA_C2W_GET_WATCH_REWARD = 797,
    GetFreeNowTicket,//PACKET_DATA_GET_FREE_NOW_TICKET = 798,
    W2C_BuyCompleteDeck,//PACKET_DATA_W2C_BUY_COMPLETE_DECK = 799,
    W2C_BuyNewPlayerBag,//PACKET_DATA_W2C_BUY_NEWPLAYERBAG = 800,
    C2W_ChangeName,//PACKET_DATA_C2W_CHANGE_NAME
    W2C_ChangeName,

    C2W_SteamUserPwd,
    W2C_SteamUserPwd,
    /// <summary>
    /// Pinned at 1023, so up to 218 more members (805 to 1022) fit after W2C_SteamUserPwd.
    /// </summary>
    Max = 1023,
};
}
