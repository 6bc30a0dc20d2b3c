/*
 * Codes for deck checks and deck flags, and status steps for deck assist, desks and desk players.
 */
namespace GameDll
{
public enum EDeckErrorType
{
    None,

    OK,//可以新建，再保存

    /*save*/
    NoHero = 2,
    /// <summary>
    /// NoHero's explicit 2 matches its position, so save errors run 2 to 12 and
    /// HeroCantUseInNowMatch is 13.
    /// </summary>
    ErrorHeroId,
    ErrorHeroType,
    MainCardCountMin,
    MainCardCountMax,
    PlayerCantUse,
    CardIdError,
    CardTypeError,
    ColorLimit,
    SameCardCountLimit,
    NotEnoughCard,

    HeroCantUseInNowMatch,
};



public enum EDeckFlag
{
    None = 0,
    HasAutoDeck = 0x0001,
}

public enum EDeckAssistStatus
{
    None,
    Requesting,
    RequestOK,
    Accepted,
    SavedDeck,
}

public enum EDeskStatus
{
        None,

        Decking,		// 正在组卡中
        ReserveDecking,	// 备选组卡
        BanPick,
        Waiting,
        Fighting,
        Finish,
}

public enum EDeskPlayerStatus
{
        None,

        Decking,//组卡状态
        Ready,
        BanPick = 4,
        Giveup = 8,
}
}
