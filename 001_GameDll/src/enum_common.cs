/*
 * Shared codes for error ids, item sources, how a match ended and fighter options. Error ids and
 * fighter options are split into bands by explicit values. Each band counts up by one from its
 * first member, so moving a member within a band renumbers the members after it.
 */
namespace GameDll
{
    // the enum for consts values
    public enum EErrorId
    {
        None,

        OK,
        SqlError,
        PlayerDataError,

        /// <summary>
        /// PlayerIdTimeout starts a band at 11, after PlayerDataError (3).
        /// </summary>
        PlayerIdTimeout = 11,
        VerifyTimeout,

        /// <summary>
        /// This band starts at 101 and GMRightError ends it at 132, leaving 133 to 160 free before
        /// the YuXu band.
        /// </summary>
        NoGameServer = 101,
        NoPlayer1,
        NoPlayer2,
        DeckNotValid,
        CreateSceneError,
        NoScene,
        FighterIndexError,
        OldSceneNotFinish,
        SceneIsOver,
        CreateFighterError,
        CreateNpcError,
        SceneStateError,
        WorldServerError,
        PlayerIdError,
        VerifyCodeError,
        FighterLoadingError,
        CreateReplaySceneError,
        LoadReplayDataError,
        ReplayVersionError,
        FighterIsPlaying,
        ReplaySqlError,
        NoWorldPlayer,
        NoRestartSceneType,
        SceneVerifyCodeError,
        FighterIsNull,
        SceneNotStart,
        FighterExist,
        CreateWatcherError,
        NpcAutoDeckError,
        PlayerDupDeckError,
        GMUserCantLoginGame,//密码：100检查的非GM账号登录GM状态的游戏
        GMRightError,//密码：100 玩家没有GM权限

        /// <summary>
        /// YuXu errors run from 161 (this member) to 171 (YuXuNotUseWeapon).
        /// </summary>
        YuXuLimitDeckError = 161,//卡组限制
        YuXuNotUseGold,
        YuXuNotUseWood,
        YuXuNotUseWater,
        YuXuNotUseFire,
        YuXuNotUseEarth,
        YuXuNotUseMagic4LvlDown,
        YuXuNotUseMagic3LvlUp,
        YuXuNotUseCreature3LvlDown,
        YuXuNotUseCreature4LvlUp,
        YuXuNotUseWeapon,
    }

    public enum EItemSource
    {
        None = 0,
        JiGuanjun = 1,//机关军获得
        Buy = 2,//购买获得
        Origin = 3,
        Given = 4,//赠送获得
    };

    /// <summary>
    /// Counts up from None (0) to ForceClose (8).
    /// </summary>
    public enum EResultType
    {
        None,
        Life,
        Skill,
        Library,
        Giveup,
        Timeout,
        Disconnect,
        Test,
        ForceClose,
    };

    // 对局选项枚举
    public enum EFighterOption
    {
        None,
        Caster,					//填空对象
        CasterOpponent,			//填空牌的对方
        All,					//所有fighter

        CasterCardOwner,		//和Caster一个阵营，都表示使用卡牌方
        CasterCardControler,	//和CasterCardOwner一个阵营，都表示使用卡牌方
        /// <summary>
        /// Target is pinned at 10, so the two CurrentSkillEffect members after it are 11 and 12.
        /// </summary>
        Target = 10,			//目标对象,自由技能使用该类型

        CurrentSkillEffectTargetOwner,			//使用该子技能方
        CurrentSkillEffectTargetController,		//和CurrentSkillEffectTargetOwner一个阵营，都表示使用该子技能方

        TriggerCardOwner = 40,	//触发牌方     和 SlotOption.TriggerSlotOwner 搭配
        TriggerCardControler,	//和TriggerCardOwner一个阵营，都表示触发牌方    和 SlotOption.TriggerSlotControler 搭配

        TriggerCardControlerOpponent,//触发牌方的对方 和 SlotOption.TriggerSlotControlerOpponent 搭配

        TriggerControler = 51,//触发牌的控制方
        TriggerControlerOpponent,//和TriggerControler一个阵营，都表示触发者的对方

        TargetFighter1 = 61,
        TargetFighter2,

        TargetCard1Controler = 101,		//从选项1的卡片结果中获得的fighter
        TargetCard2Controler = 102,		//从选项2的卡片结果中获得的fighter
        TargetCard3Controler = 103,		//从选项3的卡片结果中获得的fighter

        TargetCard1Owner = 201,			//从选项1的卡片结果中获得的fighter
        TargetCard2Owner = 202,			//从选项2的卡片结果中获得的fighter
        TargetCard3Owner = 203,			//从选项3的卡片结果中获得的fighter

        /// <summary>
        /// RecordFighter1 is 1201, a band above TargetCard3Owner (203).
        /// </summary>
        RecordFighter1 = 1201,

        MoveCardControler = 1301,
        MoveCardOwner = 1302,

        SlotControler = 1401,

        /// <summary>
        /// Max follows SlotControler (1401) and so is 1402, above every other member.
        /// </summary>
        Max,
    };
}
