namespace GameDll
{
    // 定义选项的类型
    public enum EOptionType
    {
        None,

        Fighter,		// 角色 数值对应 EFighterOption
        Card,			// 卡片 数值对应 ECardOption
        CardType,		// 卡片种类 数值对应 EMajorType
        CardColor,		// 卡片颜色 数值对应 ECardColor
        CardZone,		// 卡片区域 数值对应 EZoneType
        Slot,			// 格子 数值对应 ESlotOption
        Number,			// 数值 数值对应 ENumberType
        CompareValue,	// 比较符号 数值对应 ECompareType
        FighterControl,	// 角色控制者 数值对应 EFighterControl
        FighterCardZone,// 角色卡片区域 数值对应 EFighterCardZone
        SpecialAbility,	// 特殊能力 数值对应 CardSpecialAbility
        DamageType,		// 伤害类型 数值对应 AttackStyle
        /// <summary>
        /// The explicit 14 is the same value the implicit count gives here.
        /// </summary>
        Condition = 14,	// 条件 数值对应 EProcessConditionType
        SkillFlag,		// 技能类型 数值对应 ESkillFlag
        Time,			// 关键时间点 数值对应 ESkillClock
        TriggerSkill,	// 触发技能 数值对应 ETriggerSkillType
        CardFlag,       // 卡片类型
        String,
    }

#if DUPLICATE_DECLARATION // the ECardOption of ECardOption.cs is the one built
    // 卡片操作类型
    public enum ECardOption
    {
        None				= 0x0000,

        CasterCard,			// 触发技能的卡片
        Target,				// 和CasterCard不一样，是Target
        CurrentSkillEffectTarget,
        CurrentSkillEffectCaster,
        CurrentSkillEffectCardOwner,	//当前技能结果对象所在的格子的卡片
        CurrentSkillEffectLinkCard,		//与当前技能结果对象绑定的卡片
        CurrentSkillQueueChoosen,		//技能队列中已选择的卡
        MoveCard,

        /// <summary>
        /// Max is 8, one more than MoveCard (7).
        /// </summary>
        Max					= 0x0008,
    };
#endif

#if DUPLICATE_DECLARATION // the ESlotOption of ESlotOption.cs is the one built
    public enum ESlotOption
    {
        None				= 0x0000,

        MoveCardSlot		= 0x0001,		//移动卡片的格子
        CasterCardSlot,
        TargetSlot,
        SpecificSlot,//指定任意格子
        TargetCardLinkedSlot,//目标卡片连接的格子

        CurrentSkillEffectCardOwnerSlot,//当前技能结果对象所在的格子的卡片
        CurrentSkillEffectTargetSlot,
        CurrentSkillQueueChoosenSlot,

        /// <summary>
        /// Trigger slot options start at 6101 and so sit above Max (0x20); a range check against
        /// Max leaves them out.
        /// </summary>
        TriggerSlotControler = 6101,//TriggerControler = 41,
        TriggerSlotControlerOpponent,//TriggerControlerOpponent = 42,
        TriggerSlotOwner,//TriggerCardOwner = 51,

        Max					= 0x0020,
    };
#endif

    /// <summary>
    /// Explicit group bases; e.g. CardMaxLife is 16 and CardSlotInStack is pinned at 18.
    /// </summary>
    public enum ENumberType
    {
        None = 0x0000,		// 无效数值
        Input = 0x0001,		// 玩家输入的数值

        CardCount,			// 卡片的数量
        DiscardX,			// 玩家选择弃牌的数量
        CardLevel = 11,		// 卡片等级
        CardLife,			// 卡片生命值
        CardPower,			// 卡片攻击力
        CardSlot,			// 卡片符石类型
        CardId,				// 卡片编号

        CardMaxLife,		// 卡片最大生命值
        CardSndType,        //卡片次类型
        CardSlotInStack = 18,//在博弈区占用的格子数

        CardControler = 21,	// 卡片控制方的标记 0：玩家1 1：玩家二
        CardOwner,			// 卡片属主方的标记 0：玩家1 1：玩家二

        MaxCardPower = 33,

        FighterMana = 101,	// 角色的魔法
        FighterXiuwei,		// 角色的修为
        FighterLife,		// 角色的生命值
        DrawCardCount,		// 卡堆中还剩下的卡片数

        TotalHurtCurTurn,	//自己一回合造成的总伤害
        TotalHurtLastTurn,	//对方上回合造成的总伤害

        TotalSlots,//总的消耗符石

        FighterToBattleCreatureCountCurTurn,
        FighterUseCardCountCurTurn,
        FighterUseMagicCountCurTurn,

        /// <summary>
        /// Per its note, only for quantified calculation of the triggering event's value.
        /// </summary>
        TriggerValue = 1002,//触发的值,仅用于量化计算(触发值也是事件临时数值，方便于场）

        RecordNumber = 1201,	// 从数值记录栈里取到的值
        RecordNumberAdd,	//从数值记录栈里取到值相加，
        /// <summary>
        /// Per its note, the value being subtracted has to be negated first.
        /// </summary>
        RecordNumberDec = 1211,	//从数值记录栈里取到值相减，不用减数要取反

        TotalSkillDamage = 1301,//总的技能伤害

        TurnCount = 1401,//游戏中经过的回合数
        RandomLevelCreature = 1501,		// 随机卡组生成中可用的等级的灵兽数量
        RandomLevelCreatureByRecord = 1502,	// 指定玩家的随机生成灵兽的数量…

        ScriptNumber = 1601,	// EventScript中注册的动态数值
    };

    public enum EOperateType
    {
        None,
        UseCard,	//用牌
        UseActiveSkill,	//使用技能
        SetPendingSkillArgs,	//设置自由技能的参数
        OpponentSetPendingSkillArgs,

        DiscardMoreHand,

        OpponentDiscardMoreHand,

        SearchCard,//查看卡组中的卡，选择若干送到手牌
        OpponentSearchCard,//查看卡组中的卡，选择若干送到手牌

        SortCard,//交换卡组里的牌顺序
        OpponentSortCard,//交换卡组里的牌顺序

        SeeCard,//用作查看某张牌的效果
        OpponentSeeCard,//用作查看某张牌的效果

        ConfirmTriggerMagic,
        OpponentConfirmTriggerMagic,
    };

    public enum EGetValueType
    {
        LostSpecialAbility = 0,
        GetPower,
        Count,
    };

}
