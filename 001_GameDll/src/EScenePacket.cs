/*
 * Message codes for scene traffic, kept in one block from Begin at 1024 (0x400) to Max at 1279
 * (0x4FF). Every named message lies between them, from 0x401 to 0x4c3. Many requests are followed
 * by their reply at the next value, such as VerifyRequest 0x401 and VerifyResult 0x402, or
 * SearchCard 0x439 and SearchCardResult 0x43a. Some replies were placed later in the run instead:
 * RedealResult is 0x452 for RedealRequest at 0x40c, and DiscardMoreHandResult is 0x453 for
 * DiscardMoreHand at 0x441.
 */
namespace GameDll
{
    public enum EScenePacket
    {
        /// <summary>
        /// Begin equals 0x400, so VerifyRequest at 0x401 is Begin + 1.
        /// </summary>
        Begin = 1024,
        VerifyRequest = 0x401,
        VerifyResult = 0x402,
        ReconnectRequest = 0x403,
        ReconnectResult = 0x404,
        WatchVerifyRequest = 0x405,
        WatchVerifyResult = 0x406,
        InitSceneData = 0x407,
        InitLibraryAndHero = 0x408,
        WhoSetFirstFighter = 0x409,
        SetFirstFighter = 0x40a,
        DealHandCardFinish = 0x40b,
        RedealRequest = 0x40c,
        Result = 0x40d,
        ActionStep = 0x40e,
        AttackStep = 0x40f,
        PriorityChange = 0x410,
        EndActionSelf = 0x411,
        EndActionSelfResult = 0x412,
        EndActionOpponent = 0x413,
        EndStackOpponent = 0x414,
        PutHandCardToManaZone = 0x415,
        PutHandCardToManaResult = 0x416,
        UseHandCard = 0x417,
        UseHandCardResult = 0x418,
        UseActiveSkill = 0x419,
        UseActiveSkillResult = 0x41a,
        BeginResolve = 0x41b,
        EndResolve = 0x41c,
        MoveCard = 0x41d,
        ManaAdd = 0x41e,
        ManaUpdate = 0x41f,
        ManaDec = 0x420,
        XiuweiAdd = 0x421,
        XiuweiUpdate = 0x422,
        XiuweiDec = 0x423,
        CreatureAttackCreature = 0x424,
        CreatureAttackHero = 0x425,
        CreatureAttackEnd = 0x426,
        PowerAdd = 0x427,
        PowerUpdate = 0x428,
        PowerDec = 0x429,
        AddGetValue = 0x42a,
        UpdateGetValue = 0x42b,
        RemoveGetValue = 0x42c,
        AddSpecialAbility = 0x42d,
        UpdateSpecialAbility = 0x42e,
        RemoveSpecialAbility = 0x42f,
        AddGetSkill = 0x430,
        /// <summary>
        /// Written in decimal unlike its neighbours; 1073 is 0x431, so AddGetSkill 0x430,
        /// RemoveGetSkill and UpdateGetSkill 0x432 stay contiguous.
        /// </summary>
        RemoveGetSkill = 1073,
        UpdateGetSkill = 0x432,
        SetPendingSkillArgs = 0x433,
        SetPendingSkillArgsOK = 0x434,
        FightTip = 0x435,
        CreatureDecLife = 0x436,
        CreatureAddLife = 0x437,
        CreatureSetLife = 0x438,
        SearchCard = 0x439,
        SearchCardResult = 0x43a,
        SortCard = 0x43b,
        SortCardResult = 0x43c,
        SeeCard = 0x43d,
        SeeCardResult = 0x43e,
        SwapSlot = 0x43f,
        AllCreatureMoveRight = 0x440,
        DiscardMoreHand = 0x441,
        ConfirmTriggerMagic = 0x442,
        UpdateSndType = 0x443,
        UpdateCardFlag = 0x444,
        Giveup = 0x445,
        WatchRequest = 0x446,
        DataSyncInitBegin = 0x447,
        DataSyncEnd = 0x448,
        DataSyncSceneInitData = 0x449,
        CardZoneInitData = 0x44a,
        FighterInfo = 0x44b,
        HeroEquipData = 0x44c,
        CountingChange = 0x44d,
        LoadSceneOK = 0x44e,
        StartCounting = 0x44f,
        EndResponse = 0x450,
        EndResponseResult = 0x451,
        RedealResult = 0x452,
        DiscardMoreHandResult = 0x453,
        ConfirmTriggerMagicResult = 0x454,
        LibraryDealInfo = 0x455,
        AttackAnimFinish = 0x456,
        LoadStatus = 0x457,
        FighterDisconnectInfo = 0x458,
        WatcherList = 0x459,
        AddWatcher = 0x45a,
        RemoveWatcher = 0x45b,
        OpenHandToWatcher = 0x45c,
        UpdateSetting = 0x45d,
        WatcherOpenHandResult = 0x45e,
        WatchExit = 0x45f,
        SelectMode = 0x460,
        SceneChat = 0x461,
        InitLibraryAndHeroFinish = 0x462,
        /// <summary>
        /// The codes jump here from 0x462 to 0x4c0, so 0x463 to 0x4bf are unassigned; these last
        /// four codes are still below Max.
        /// </summary>
        OnGetHandCard = 0x4c0,
        OnTestShowCardResult = 0x4c1,
        OnTestWin = 0x4c2,
        OpenNpcHand = 0x4c3,
        /// <summary>
        /// 1279 is 0x4FF, the top of the 256-value block that starts at Begin; a new code placed
        /// after 0x4c3 stays inside the block only while it is below this value.
        /// </summary>
        Max = 1279
    }
}
