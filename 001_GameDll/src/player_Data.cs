namespace GameDll{
 public enum EReconnectState
{
	None = 0,
	Connecting,//正在重连
	Delay,//在游戏服中的延时状态
	No,
}

// the enum for consts values
public enum EMoneyType
{
	None,

	Money,			// 银币
	YuanBao,		// 元宝
	Lingshi,		// 灵石
	Longzhu,		// 龙珠
	AchievementPoint,	//成就点数

    /// <summary>
    /// Matches EItemId.NowTicket (101); the currency values 1 to 5 also match EItemId.
    /// </summary>
    NowTicket = 101,	//武道会门票
}

public enum ENumberRoundingType
{
	None,

	/// <summary>
	/// Both None and Floor are 0, so an unset value rounds down.
	/// </summary>
	Floor = 0,	// 向下
	Ceil,		// 向上
	FourFive,	// 四舍五入
}

public enum EPlayerFlag
{
    StudentReward = 0x0001,//徒弟毕业奖励
    GraduatedStudentReward = 0x0002,
    TodayStudentReward = 0x0004,//今日登录徒弟奖励
    TodayTeacherReward = 0x0008,
    SaveGuideSkill = 0x0010,
    SaveGuideGraveyard = 0x0020,
    SaveGuideSeeChat = 0x0040,
    PayLevelReward = 0x0080,
    HasGetGuestToRegReward = 0x0100,
    HasGetBindMobileReward = 0x0200,
    HasFirstPay = 0x0400,
    GetFirstPayReward = 0x0800,
    FirstWinTraining = 0x1000,
    HasRealNameData = 0x2000,
    NoFangChenMi = 0x4000,
    /// <summary>
    /// Bits double up to 0x2000000; each flag must stay a single bit.
    /// </summary>
    HasGetRealNameReward = 0x08000,
    HasFreeBuyPack = 0x10000,//达成条件，可以点击购买赠送的卡包
    PayNewPlayerBag = 0x20000,//支付过新手卡包
    HasGetNewPlayerLadderReward = 0x40000,//PLAYER_FLAG_NEWPLAYER_LADDER_REWARD
    HasGetFreeNowTicket = 0x80000,//PLAYER_FLAG_HAS_GET_FREE_NOW_TICKET
    GuoqingPay = 0x100000,//国庆活动buff标记 1000
    BuyDeck = 0x200000,//PLAYER_FLAG_EVER_BUY_DECK
    RestPayDouble = 0x400000,//PLAYER_FLAG_CAN_RESPTPAY_DOUBLE
    HasOrderSecondGearNo = 0x800000,//bought the second payment tier (HallScene)
    HasGetChengZhangJiJing = 0x1000000,//took the growth fund (HallScene)
    Glod = 0x2000000,//every hero can be opened (HeroOpen)
}
}
