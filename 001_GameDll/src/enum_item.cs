/*
 * Item type and item id codes, filters for owned cards, and codes for UI layers, screen corners,
 * loading steps and reward popups. Item ids are explicit and fall in bands, most of them 1000
 * apart from 32000 up.
 */
namespace GameDll
{
public enum EItemType
{
    None = 0,

    /* 通常情况下 packetId = itemId -> size */
	CardPack,		// 卡包
    /*未使用的道具*/
    NotInBag,
};

public enum EItemId
{
    None = 0,
    Money = 1,
    YuanBao = 2,
    Lingshi = 3,
    Longzhu = 4,
    Achievement = 5,
    NowTicket = 101,
    SetNoFourXiyou = 102,

    CardPack10001 = 10001,
    CardPackGold = 10002,
    CardPackWood = 10003,
    CardPackWater = 10004,
    CardPackFire = 10005,
    CardPackEarth = 10006,

    /// <summary>
    /// Random card ids lie between RandomCardBegin and RandomCardEnd; each flash id is its plain id
    /// plus 10000, for example 20011 and 30011.
    /// </summary>
    RandomCardBegin = 20000,
    RandomCard1_1 = 20011,
    RandomCard1_2 = 20012,
    RandomCard1_3 = 20013,
    RandomCard1_1_Flash = 30011,
    RandomCard1_2_Flash = 30012,
    RandomCard1_3_Flash = 30013,
    RandomCardEnd = 31000,

    /// <summary>
    /// From here the kinds sit 1000 apart, from Card at 32000 through OpenedBox at 48000, with
    /// RandomCard0_1 to RandomCard0_3 at 32002 to 32004.
    /// </summary>
    Card = 32000,
    RandomCard = 32001,
    RandomCard0_1 = 32002,
    RandomCard0_2 = 32003,
    RandomCard0_3 = 32004,
    CardPieces = 33000,
    RandomCardPieces = 33001,
    ExpValue = 34000,
    ActivityValue = 35000,
    CardBack = 36000,
    HeadIcon = 37000,
    CardDeck = 38000,
    ItemBoxBegin = 39000,
    ItemBoxEnd = 39999,
    FlashCard = 40000,
    Equipment = 41000,
    UnblockableEquip = 42000,
    Talent = 43000,
    ChatBox = 44000,
    WingShi = 45000,
    PrettyGirl = 46000,
    ActivityAward = 47000,
    OpenedBox = 48000,
    /// <summary>
    /// Star gem items take up the whole 49000 to 49999 range.
    /// </summary>
    StarGemStart = 49000,
    StarGemEnd = 49999,
};

public enum EOwnType
{
    All = 0,
	Own,
    NotOwn,
    IsNew,
    /// <summary>
    /// Count is 4, the number of members above it.
    /// </summary>
    Count,
}

public enum EOwnCardType
{
    Normal = 0,
    Flash,
    All,
    /// <summary>
    /// Count is pinned at 2, the same value as All, so it counts Normal and Flash only.
    /// </summary>
    Count = 2,
}

public enum ELayerTag
{
    SceneBg = 0, //放摄影机的层
    Layer1 = 1,
    UnTaged = 2,
}

public enum EPosUI
{
    EPosUI_TopLeft = 0,
    EPosUI_TopRigth,
    EPosUI_BottomLeft,
    EPosUI_BottomRigth,
    EPosUI_Center,
}

public enum ELoadingStep
{
    None = 0,
    InitBg,
    Idle,
    Free,
    Loading,
    InLoading,
    Ended,
    ChangeBg,
}

public enum ERewardUIStyle
{
    None = 0,
    DupFirstWinReward,
    GM,
    PveRewardShow,
    AddDeck,
    BattleWinReward,
    WinRewardShow,
    ForcePop,
    NomalReward,
    Activity,
}

}
