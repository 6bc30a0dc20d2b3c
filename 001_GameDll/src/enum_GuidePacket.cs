/*
 * Holds guide packet ids from Begin (1488) to Max (1535), guide step codes and help-open tags.
 * Guide packets count up by one from 1488. Guide steps carry explicit hex values in two runs, 0x01
 * to 0x41 and 0xC8 to 0xEF. Help-open tags count from 0 to 7.
 */
namespace GameDll{

// the enum for consts values
public enum EGuidePacket
{
    /// <summary>
    /// GuideTip is 1489 and OnTestFinishAll is 1494, and Max at 1535 leaves 1495 to 1534 for new
    /// guide packets.
    /// </summary>
    Begin = 1488,

    GuideTip,//PACK_GUIDE_TIP = 1489, 
    GuideClickTip,//PACK_GUIDE_CLICK_TIP = 1490, 
    CommonGuide,//PACK_GUIDE_COMMON_GUIDE  = 1491,
    OnFinishGuide,//PACKET_GUIDE_FINISH_GUIDE  = 1492,
    OnFinishGuideRsp,//PACKET_GUIDE_FINISH_GUIDE_RESP  = 1493,
    OnTestFinishAll,//PACKET_GUIDE_ON_TEST_FINISH_ALL  = 1494,
    Max = 1535,
};
/// <summary>
/// Each step's value is written out, so reordering members keeps every value; a repeated value
/// would make two names equal.
/// </summary>
public enum EGuideType
{
    None = 0,
    UseHandCard = 0x0001,
    UseHandCardTip = 0x0002,
    OperateMana = 0x0003,
    OperateManaTip = 0x0004,
    NpcSkill = 0x0005,
    SelectSolot = 0x0006,
    FinishTurn = 0x0007,
    AutoAttack = 0x0008,
    AttackPlayer = 0x0009,
    NoAttack = 0x000A,
    WinGame = 0x000B,
    LoseGame = 0x000C,
    /// <summary>
    /// 0x0000D has one extra zero but is still 13, one past LoseGame (12).
    /// </summary>
    ManaOk = 0x0000D,
    UseSkill = 0x000E,
    PlayerSkill = 0x000F,
    FirstAttack = 0x0010,
    InstantMagic = 0x0011,
    UseInstantMagic = 0x0012,
    CouldUseCard = 0x0013,
    ShowUtilTips = 0x0014,
    ShowPropTips = 0x0015,
    ShowTarget = 0x0016,
    AutoFullMana = 0x0017,
    DragToManaTip = 0x0018,	//将卡拖动到符石上显示的提示
    CouldXiulian = 0x0019,
    AwardCard = 0x001A,
    PlayerManaAdd = 0x001B,
    NpcManaAdd = 0x001C,
    ShowCardsTips = 0x001D,
    ShowTalks = 0x001E,
    SeeGraveyard = 0x001F,
    GroupMagicCard = 0x0020,
    MagicCard = 0x0021,		//从手置放一张魔法卡
    ShowBeginTalk = 0x0022,
    SeeHandCards = 0x0023,
    TellUseCardType = 0x0024,	//介绍出牌规则，10点魔羽，符石之类
    RecommendGuide = 0x0025,		//显示下一步引导
    SeeCard = 0x0026,
    Shuxing = 0x0027,
    ShowMana = 0x0028,
    UseOneCard = 0x0029,
    RecommendOne = 0x002A,
    UseDamageSill = 0x002B,
    TellUseOne = 0x002C,
    UseMagicCard = 0x002D,		//手放一张攻击魔法
    UseTwoCard = 0x002E,
    SeeNpcCard = 0x002F,
    SeeMagicCard = 0x0030, //见魔法卡
    SeeCardsTips = 0x0031,
    ChangeSlot = 0x0032,		//放在6号符石上
    SeeChat = 0x0033,			//聊天框
    ShowKeyWord = 0x0034,		//弹出单词解释
    SeeNpcEquip = 0x0035,
    /// <summary>
    /// 0x036 is 54, one past SeeNpcEquip (0x35, 53), despite the shorter hex.
    /// </summary>
    ChangeSlotTip = 0x036,//显示6号符石提示
    OnlyNoXiulian = 0x0037,//只能不修炼， 单条文本提示 7.13
    EndSkillTip = 0x0038,//结束技能提示 7.10
    StackCardTip = 0x0039,//博弈卡引导
    UseStackCardOk = 0x003A,//使用该卡
    OperateManaFirst = 0x003B,
    UseSkillSed = 0x003C,//使用技能
    UseMagicCardSed = 0x003D,//放一张魔法卡
    GroupMagicCardSed = 0x003E,//放两张魔法卡
    UseSkillThird = 0x003F,
    ShowTalk_NPC = 0x0040,
    /// <summary>
    /// ShowTalk_Tip, 0x41 (65), ends the first run; no step takes 66 to 199.
    /// </summary>
    ShowTalk_Tip = 0x0041,

    /// <summary>
    /// Help steps begin at 0xC8, which is 200; HelpTipUse is 201 and TrigerUseStackMagicCard is
    /// 205.
    /// </summary>
    HelpTipMana = 0xC8,
    HelpTipUse = 0xC9,   //卡组介绍，选择符石后，你可用此卡，此卡，此卡
    HelpNoMana = 0xCA,   //没有符石，如何使用
    HelpNoUseSkill = 0xCB,
    TrigerUseCreatureWeapon = 0xCC,
    TrigerUseStackMagicCard = 0xCD,

    /// <summary>
    /// Steps that only the guide tip packet names (Guide.cs); they follow the help tips from 0xCE.
    /// </summary>
    DelayInput = 0xCE,
    CHOOSE_CARD = 0xCF,
    SELECT_TEST_ITEM = 0xD0,
    SELECT_TEST_TARGET = 0xD1,
    RequestCardSlot = 0xD2,
    SUMMON_BATTLE_CARD = 0xD3,
    EQUIP_MAGIC_CARD = 0xD4,
    CONTROL_MAGIC_CARD = 0xD5,
    RequestSpecialCardTarget = 0xD6,
    CHOOSE_SUMMON_SLOT = 0xD7,
    RequestHeChengTarget = 0xD8,
    RequestJieHuoTarget = 0xD9,
    RequestEquipTarget = 0xDA,
    EQUIP_SKILL_CARD = 0xDB,
    SUMMON_CARD = 0xDC,
    EQUIP_MATER_CARD = 0xDD,
    CONTROL_MATER_CARD = 0xDE,
    HangMuShenJi = 0xDF,
    DingBaoTa = 0xE0,
    ZhanYi = 0xE1,
    QiMenBaGua = 0xE2,
    RequestMaterCardForMagic = 0xE3,
    TEST_CARD = 0xE4,
    RequestShanBiTargetFiveTurn = 0xE5,
    SUBMIT_MATER_CARD_FIVE = 0xE6,
    MARK_CARD = 0xE7,
    MARK_TARGET = 0xE8,
    EndTurn = 0xE9,
    BALCOLLY_TALK = 0xEA,
    MersrcInstantKillCard = 0xEB,
    AcquireCost = 0xEC,
    FirstAcquireCost = 0xED,
    DupCardQuickSummon = 0xEE,
    /// <summary>
    /// TranToOppTurn, 0xEF (239), is the highest guide step.
    /// </summary>
    TranToOppTurn = 0xEF,
}
/// <summary>
/// Tags are consecutive from 0 to 7 with no gaps.
/// </summary>
public enum EHelpOpenTag
{
    EOpenBase = 0,
    EOpenDeck = 1,
    EOpenXianMo = 2,//6W开启仙魔对决
    EOpenFenShen = 3,//通天塔13开启分身术
    EOpenXianKai = 4,//20W仙戒系统开启
    EOpenGouZhu = 5,//勾注系统开始
    ETeacher = 6,//激活师徒
    ENewPlayerLadder = 7,//激活新手段位赛
};
}
