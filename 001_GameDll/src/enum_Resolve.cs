namespace GameDll
{
    // 博弈状态
    public enum EResolveType
    {
        None,

        Attack,		// 攻击
        Stack,		// 堆栈结算
        Trigger,	// 触发
        Active,		// 发动
        TriggerMagic, //触发法宝
        TriggerSpecialAbility,

        /// <summary>
        /// Redeal states start at 11 and client presentation states at 100.
        /// </summary>
        Redeal = 11,	// 重新发牌A
        Redeal2,	// 重新发牌B

        Watch = 100,	 // 观战
        ReConnect,	// 重连
        HeroEntry,  // 主角入场
        dealHand = 103, //发牌阶段
        SingleDealHand, //发单张牌
        ShowBigSkillEffect,	 //播放技能光效
    };

    // 卡片操作类型
    public enum ECardZoneType
    {
        None				= 0x0000,			// 无效的区域

        DrawZone			= 0x0001,			// 牌堆
        DiscardZone			= 0x0002,			// 弃牌区
        LoseZone			= 0x0004,			// 放逐区
        HandZone			= 0x0008,			// 手牌区
        HandExtraZone		= 0x0010,			// 手牌区的额外项
        SellZone			= 0x0020,			// 出卖区
        StackZone			= 0x0040,			// 博弈区
        SlotZone			= 0x0080,			// 符石格子
        /// <summary>
        /// FollowZone is 0x400, placed after LibraryAndInvestZone (0x100) and AllZone (0x200) in
        /// value although listed before them.
        /// </summary>
        FollowZone          = 0x0400,           // 手牌区和出卖区，用于ModSpecialAbilityCardZone状态

        LibraryAndInvestZone= 0x0100,			// 卡组和卡牌投影
        AllZone				= 0x0200,           // 卡组+弃牌区+放逐区+手牌+出卖区+博弈区     EFighterCardZone.AllExile = 2,

        All					= 0xFFFF,			// 所有区域
    };
}
