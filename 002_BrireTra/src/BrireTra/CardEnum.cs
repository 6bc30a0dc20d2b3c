/*
 * Declares the integer codes shared by card data and skill logic: card flags, targeting options
 * for slots, cards and fighters, card types, zones, colours, triggers, skill effects and number
 * sources. Several enums give their members powers of two so that values can be combined with
 * bitwise OR, and a few also define combined members. The rest are plain codes grouped into
 * numeric bands. Options that name the same thing in different enums keep the same number: Caster
 * at 1, Target at 10, Slot1 to Slot6 at 31 to 36, record entries at 1201 and trigger entries at
 * 1002. None of the types has behaviour.
 */
namespace BrireTra
{
    /// <summary>
    /// IsToken through WithWeapons and TurnCountZero through HasActiveSkill are single bits.
    /// TurnCountEqual 201, TurnCountGreaterEqual 204 and AbsGreaterEqual 214 end in the numbers of
    /// ECompareType.Equal, ECompareType.GreaterEqual and ESlotRelationOption.UnsignedGreaterEqual.
    /// These three and HasEntryTriggerSkill 2000001 are not single bits. For example, 201 is 128 +
    /// 64 + 8 + 1, so a flag set holding it also tests true for WithWeapons, OppositeEmpty and
    /// CanBeTarget under a bitwise AND.
    /// </summary>
    public enum ECardFlag
    {
        None = 0,
        IsToken = 2,                                // is token .使用无记名的牌。
        IgnoreCasterCard = 4,                 // can not target to self .不能以自己为目标
        CanBeTarget = 8,                    //所指定的卡牌，能够被指向到。
        OppositeHasCreature = 16,
        IgnoreTopCard = 32,       //忽略塔顶的牌。
        OppositeEmpty = 64,     //在对面的牌是空槽？
        WithWeapons= 128,         //装备有武器的
        TurnCountEqual = 201,     //回合数等于此牌。
        TurnCountGreaterEqual = 204,  //回合数大于或者等于此牌。
        AbsGreaterEqual = 214,     //绝对值大于或者等于此牌.
        TurnCountZero = 256,       //回合数为0 xiuw能力,回合数宣言一级
        IgnoreTarget1 = 512,           //忽略第1个目标 死亡领域
        DiffColorWithCasterCard = 4096,  //和施法牌不同的类型（用在五笔）
        IgnoreTriggerSkill = 8192,       //忽略有触发技能的（麟）
        Between = 16384,                //EFighterOption.Caster  //target
        NoInput = 32768,                //牌不会在INPUT阶段打出来。使用技能的时候，能减少一定的牌.比如减少有INPUT技能的牌
        Top2Card = 65536,               //使用最上面的2(n)张牌
        FullLife= 131072,				//满血
		TargetCardIsSelf = 262144, 		//第几个目标要是自己才能发动
		HasActiveSkill = 1048576, 					//拥有主动技能的牌
        HasEntryTriggerSkill = 2000001, 				//拥有进场触发的牌

    }

    /// <summary>
    /// Plain codes, not bits. Values near 1 pick a slot relative to the caster, 31 to 36 pick a
    /// fixed slot, and Top, Bottom and Random from 10001 may each resolve to several slots, as
    /// their comments say.
    /// </summary>
    public enum ESlotOption
    {
        None = 0,
        Caster = 1, // 使用此卡片的角色
        CasterOpposite = 2,  // 对面的那个位置。如果它是空的，就使用此卡自身。
        AllEmpty = 3,    // 指定的是所有的空。可能多。
        Target = 10,
        /// <summary>
        /// Slot n is 30 + n here and in ECardOption, so Slot1 is 31 and Slot6 is 36.
        /// </summary>
        Slot1 = 31,
        Slot2 = 32,
        Slot3 = 33,
        Slot4 = 34,
        Slot5 = 35,
        Slot6 = 36,
        EmptySlotHasOpposite1 = 51,
        CurrentSkillEffectTarget = 101,
        /// <summary>
        /// 1002 matches ECardOption.TriggerCard and ENumberType.TriggerValue, and Record at 1201
        /// matches the record members of the other option enums.
        /// </summary>
        TriggerSlot = 1002,            //触发的卡牌的slot
        TriggerCardSlot = 1011,        //现在触发的卡牌（要和操作卡牌混一起了）
        Record = 1201,          //移除堕入罪渊的记录
        Top = 10001,            //可能多个，到达某个座位的卡。
        Bottom = 10002,            //可能多个，到达某个座位的卡。
        Random = 10003,        //可能多个，到达某个座位的卡。
    }
    /// <summary>
    /// Plain codes for which card is read or acted on, banded by source: caster-relative near 1,
    /// skill-effect cards in the 10s and 20s, slots in the 30s, library and stack in the 50s and
    /// 60s, and chosen targets from 101.
    /// </summary>
    public enum ECardOption
    {
        None = 0,
        Caster = 1, // 使用此卡片的角色。
        CasterOpposite = 2, // 和此卡片相对的卡片。
        All = 3,    // 指定一回合结束了，所有同时前后左右的牌。
        CasterHero = 4, // 使用此卡片的玩家角色。
        /// <summary>
        /// No explicit value, so it is CasterHero + 1, which is 5.
        /// </summary>
        CasterOpponentHero, // 使用此卡片的对手的痛楚机。
        Target = 10,
        CurrentSkillEffectTarget = 11, // 在效果里的目标。
        CurrentSkillEffectOpposite = 12, // 在效果里的目标对面的牌。
        LastSkillEffectCard = 21,   // 技能刚刚动作后对象卡片。
        LastSkillEffectCardOpposite = 22,   // 上次技能效果影响的卡片对面。
        Slot1 = 31,
        Slot2 = 32,
        Slot3 = 33,
        Slot4 = 34,
        Slot5 = 35,
        Slot6 = 36,
        LibraryTop = 51,        //牌堆最上面的牌（一张）
        LibraryTopCards = 52,        //牌堆最上面的牌（多张）
        StackTop = 61,
        StackTopLast = 62,
        /// <summary>
        /// TargetCardN is 100 + N, the same numbers as EFighterOption.TargetCard1Controler to
        /// TargetCard3Controler.
        /// </summary>
        TargetCard1 = 101,   //目标1的牌（deadfield）
        TargetCard2 = 102,   //目标2的牌（deadfield）
        TargetCard3 = 103,   //目标3的牌（deadfield）
        TargetCard1sTarget = 111,
        TargetCard1sTargetOpposite = 121, //Dual
        EquipTarget = 201,      //刀剑乱入 1345 
        Equips = 211,           //所装备的武器组
        IsValidCardTarget = 301,               //是否可以指定目标
        IsValidCardTargetOpposite = 302,               //是否可以指定的目标，并且对方也有牌
        TriggerCard = 1002,
        RecordCard1 = 1201,    //记录的第一个卡片，
        LastCreateTokenCard = 1301, //最后创造的token的卡片
        DiscardCard1 = 1401,   //弃牌1中的牌。(目前只能获取一张牌）

        /// <summary>
        /// One above the largest member, DiscardCard1 at 1401; EFighterOption.Max is the same 1402.
        /// </summary>
        Max = 1402
    }
    /// <summary>
    /// Plain codes for which player is chosen. Caster, CasterOpponent and All take 1 to 3,
    /// trigger-related players take the 40s and 50s, and chosen targets take 61 and up.
    /// </summary>
    public enum EFighterOption
    {
        None = 0,
        Caster = 1, // 使用此卡片的玩家。如果是负责AI，那就是AI自己。
        CasterOpponent = 2, // 对手。 
        All = 3,    // 两个玩家。
        CasterCardOwner = 4,    // 打出技能牌的使用者（卡牌的拥有者），和技能施放者不一样的时候有用
        CasterCardControler = 5, //技能的controler
        Target = 10,            //目标1的player
        CurrentSkillEffectTargetOwner = 11, // 卡片效果的目标角色。
        CurrentSkillEffectTargetController = 12, //卡片效果的目标角色
        TriggerCardOwner = 40,            //触发该卡牌的owner
        TriggerCardControler = 41,
        TriggerCardControlerOpponent = 42,
        TriggerControler = 51,            //触发该技能的角色
        TriggerControlerOpponent = 52,  //触发技能的对手
        TargetFighter1 = 61,            //指定的第1个目标角色
        TargetFighter2 = 62,            //指定的第2个目标角色
        /// <summary>
        /// The controller entry for target card N is 100 + N and the owner entry is 200 + N,
        /// pairing with ECardOption.TargetCardN at 100 + N.
        /// </summary>
        TargetCard1Controler = 101,    //目标1的牌的主人的对手（deadfield）
        TargetCard2Controler = 102,    //目标2的牌的的主人的对手（deadfield）
        TargetCard3Controler = 103,    //目标3的牌的的主人的对手（deadfield）
        TargetCard1Owner = 201,        //目标1的牌 （charm man）
        TargetCard2Owner = 202,        //目标2的牌 （charm man）
        TargetCard3Owner = 203,        //目标3的牌 （charm man）
        RecordFighter1 = 1201,        //记录的第一个角色，
        MoveCardControler = 1301,
        MoveCardOwner = 1302,
        SlotControler = 1401,   //slot对应的controler（目前根据slot来,只有fighter比较特殊）

        Max = 1402,

    }

    /// <summary>
    /// Single bits from 1 to 32, so one value can hold a set of types.
    /// </summary>
    public enum ECardType
    {
        None = 0,
        Creature = 1,           //卡片
        Magic = 2,              //魔法
        InstantMagic = 4,       //瞬法
        CreatureWeapon = 8,     //兵器
        HeroWeapon = 16,        //武道
        Hero = 32,              //角色
        /// <summary>
        /// The group members are unions: AllCreature = 1 | 32 = 33, AllMagic = 2 | 4 = 6, AllWeapon
        /// = 8 | 16 = 24. So type &amp; AllMagic is non-zero for Magic and InstantMagic only.
        /// </summary>
        AllCreature = Creature | Hero,
        AllMagic = Magic | InstantMagic,
        AllWeapon = CreatureWeapon | HeroWeapon,
    }

    /// <summary>
    /// Single bits, so one value can hold several zones.
    /// </summary>
    public enum ECardZone
    {
        None = 0,
        Library = 1,       //牌库
        Hand = 1 << 1,    //手牌
        Mana = 1 << 2,    //灵气区
        Battle = 1 << 3,    //战斗区
        Graveyard = 1 << 4,    //墓地（死亡）
        Stack = 1 << 5,    //堆栈（技能使用过程）
        /// <summary>
        /// No member uses 1 &lt;&lt; 6 (64), so Pending is 128 and OutGame is 256.
        /// </summary>
        Pending = 1 << 7,    //准备移动到的区域
        OutGame = 1 << 8,    //不在游戏内
    }

    /// <summary>
    /// Single bits from Gold 1 to Other 32, so one value can hold several colours.
    /// </summary>
    public enum ECardColor
    {
        None = 0,
        Gold = 1,       //金
        Wood = 1 << 1,    //木
        Water = 1 << 2,    //水
        Fire = 1 << 3,// 火
        Earth = 1 << 4,// 土
        Other = 1 << 5,// 包括无色和多色，表示这张牌的属性不确定。
    }

    /// <summary>
    /// Plain ordered codes 1 to 3, not bits.
    /// </summary>
    public enum ECardRarity
    {
        None = 0,
        Copper = 1,
        Silver = 2,
        Gold = 3,
    }

    //唐门，家族，门派，种族，阵营
    public enum ESndType
    {
        /// <summary>
        /// Bands run by hundreds, one per heading: 1 to 3, 102 to 104, 202, 301 to 302, 401, 601,
        /// 701 and 801. SameAsTarget1 and SameAsRecord1, from 10001, stand for another card's
        /// value, as their comments say.
        /// </summary>
        None = 0,
        //-------------仙
        SanXian = 1,
        TianXian = 2,
        YaoXian = 3,
        //-------------神
        ShenGuan = 102,
        LeiShen = 103,
        ShengJiang = 104,
        //--------------佛
        Fo = 202,
        //--------------人
        YiRen = 301,
        YiLing = 302,
        //-------------妖
        YaoGuai = 401,
        //------------鬼
        GuiLi = 601,
        //------------兽
        ShenShou = 701,
        //------------
        ShuiZu = 801,           //水族

        SameAsTarget1 = 10001,  //第一个目标的SND
        SameAsRecord1 = 10011,  //和第一个记录的SND
    }

    /// <summary>
    /// Plain codes, not bits, set in bands of tens or hundreds for each group of abilities, so each
    /// value names a single ability.
    /// </summary>
    public enum ESpecialAbilityType
    {
        None = 0,
        Sleep = 1,                  //沉睡
        CanAttackFirstTurn = 2,     //可以被召唤下来攻击
        Craze = 3,                  //激狂
        Bash = 4,                   //突袭
        MoreAttack = 5,             //多发  
        DoubleAttack = 6,           //多段
        Silence = 7,                //沉默
        ReduceDamage = 11,          //减少伤害
        IncreaseDamage = 12,        //添加伤害
        ReduceDamagePercent = 13,   //减少百分比的伤害
        IncreaseDamagePercent = 14, //添加伤害的百分比
        NoDamage = 15,              //免疫伤害
        ReduceAddLifePercent = 23,  //减少生命回复回复百分比

        ExtraActiveSkillCount = 31, //额外的主动技能个数

        CantAttack = 51,            //不能攻击
        CantUseSkill = 52,          //不能使用技能
        CantAttackFirstTurn = 53,   //不能在第一回合攻击

        ProtectDamage = 71,         //保护伤害（炎帝）

        CantBeTarget = 81,          //不能被指定（西门吹雪）

        CantUseCardInOpponentTurn = 91,     //对方回合不能使用牌(五脏）

        AoeAttack = 101,            //对我方的全部攻击
        DirectAttackPlayer = 111,   //可以直接攻击Player

        ChangeMoveZone = 201,       //改变被增益魔法的效果（飘零花院），效果是可以强制移动到一些相应的位置
        PreventMoveZone = 202,      //禁止移动到某个位置（MonsterMask）

        GetNextTurn = 301,          //使用者可以获得额外动作的回合(卢侯爷)

        AttackKillChangeMoveZone = 401,         //钢水（破坏者）

        CanToOpponentSlot = 501,            //可以放对方的兵区

        XiuLianNoLimit = 601,       //对手的修练没有限制

        CreatureCountLimit = 701,   //兵场最大限制数

        KeepHandCount = 801,        //保持手牌的数量。

        OnlyOneColorOneTurn = 901,  //一回合只能使用一个颜色的牌(人魔玩家)

        AttackDamageBack = 1001,    //攻击的时候，返还攻击力的伤害到自己身上
        AttackBack=1002,            //攻击的时候，（返还攻击力）给自己添加奶

        AttackPowerDamage = 1003,   //攻击的时候，（额外的给其他角色带来攻击力的伤害）
        AttackAddLife = 1004,       //攻击的时候，（额外的给目标脚色添加生命）
    }

    /// <summary>
    /// Plain codes banded by event kind: turn and card flow below 50, movement at 50 and 51, combat
    /// from 101, life changes at 202 and 203, then targeting at 301, self discard at 401 and skill
    /// use at 501.
    /// </summary>
    public enum ETriggerType
    {
        None = 0,
        BeginTurn = 1,      //开始
        EndAction = 2,      //stage3的结束
        EndTurn = 4,      //结束
        Tomana = 5,   //进入灵气区
        UseCard = 6,    //使用牌
        PlayerBeAttacked = 7,    //角色被攻击
        TomanaSelf = 8,     //用这个技能自己进入灵气区
        Discard = 9,        //弃牌
        Draw = 10,//抽牌

        Move = 50,         //位置改变   [slot], [zone]  之后swap
        BeforeLeaveBattle = 51,         //离开战区前
        Attack = 101,      //攻击        [slot],[target state],[attack target]
        BeDamage = 103,      //受到伤害  只有离开战场之后触发才有用。
        BeforeBeDamage = 104,      //受到伤害之前    结算攻击的之后
        AttackDamage = 105,      //攻击后造成伤害  ai-extra?   //extra
        KillCreatureByDamage = 106, //战场的卡死亡后 //刀剑的,
        KillCreature = 107,         //战场的卡死亡后（充能）//大死灵, 被删除了，目前使用194的触发技能KillCard

        FighterGetLife = 202,      //fighter加生命
        FighterLoseLife = 203,      //fighter减生命

        BeTarget = 301,       //被指定  //后，//遇水成冰
        DiscardSelf = 401,     //弃牌  //chaos闪
        UseSkill = 501,        //使用技能后 //星降逐月
    }

    /// <summary>
    /// Banded by what the effect changes, with add, dec and set kept in that order: AddMana 11,
    /// DecMana 12, SetMana 13. Xiuwei follows the same order at 21 to 23, life at 1051 to 1053, and
    /// power at 1071 and 1072.
    /// </summary>
    public enum ESkillEffect
    {
        None = 0,

        AddMana = 11,
        DecMana = 12,
        SetMana = 13,

        AddXiuwei = 21,
        DecXiuwei = 22,
        SetXiuwei = 23,

        Draw = 31,

        SearchCard = 41,
        SortCard = 45,
        SeeCard = 46,       //看选择的对象的手牌

        Shuffle = 51,

        RecordRandomCard = 61,

        Win = 111,
        AllCreatureMoveRight = 121, //所有生物向右移动

        SelectCard = 1000,  //需要选择卡牌

        MoveCard = 1001,    //配合ESlotOption的使用。要求移动到哪个slot提供支持。ESlotOption.FromNone
        KillCreature = 1002,   //直接杀死鼠标停留的生物，不会触发任何技能
        CreatureAddLife = 1051,
        CreatureDecLife = 1052,
        CreatureSetLife = 1053,
        GetSpecialAbility = 1061,
        LostSpecialAbility = 1062,
        GetTriggerSkill = 1063,

        RemoveSpecialAbility = 1064,

        AddPower = 1071,
        DecPower = 1072,

        SetSndType = 1081,

        CreateToken = 1101,
        ChangeToToken = 1102,  //原卡消失

        EquipToken = 1103,     //装备token生物(ESlotOption) Dual
        ResetUseSkillCount = 1111,

        RecordCardNumber = 1201,        //记录数值

        Attack = 1301,

        SwapSlot = 1401,

        RemoveToBattleTrigger = 1501,  //移除进场触发的技能_zhaoyubai

        ChangeTargetCard = 1502,    //将目标1，变为自己

        CopyActiveSkill = 1601,     //复制主动技能(纵龙夺概)

        /// <summary>
        /// 2001 to 2015 are target-picking effects, and several say in their comments that their
        /// value is an ESlotOption.
        /// </summary>
        TargetBewteen = 2001,   //中立效果配合CardFlag.Between使用
        TargetFirstAttack = 2002,   //第一攻击力,效果为ESlotOption
        MaxAttack = 2003,   //最高攻击力,效果为ESlotOption
        SmallAttack = 2004, //最低攻击力,效果为ESlotOption
        MaxLvl = 2005,   //最高级。
        SmallLvl = 2006,   //最低级。
        MaxLife=2007,       //最多体力
        SmallLife=2008,       //最少体力
        LeftSlot=2009,       //左侧牌（正面）
        RightSlot=2010,       //右侧牌
        OnChange=2011,       //改为效果，效果为ESlotOption
        MaxOppent=2012,       //自身与对方的牌比较＼
        MaxSelf=2013,       //自身与己方的牌比较
        NoAttak=2014,       //没有攻击。效果为ESlotOption
        EquipTarget=2015,       //装备的目标效果为ESlotOption

    }

    /// <summary>
    /// Single bits 1 and 2, so both can be set at once.
    /// </summary>
    public enum ESkillFlag
    {
        None = 0,
        NotTriggerSelfToBattle = 1,  //自己进场阶段不发动技能
        NotTriggerSelfLeaveBattle = 1 << 1, //自己离开场上不发动技能
    }

    /// <summary>
    /// Single bits 1 to 16, so one skill value can combine several kinds.
    /// </summary>
    public enum ESkillType
    {
        None = 0,
        Passive = 1,         //被动
        Trigger = 1 << 1,         //触发
        Active = 1 << 2,         //主动
        Magic = 1 << 3,         //出牌
        SpecialAbility = 1 << 4,         //特殊技能 
    }

    /// <summary>
    /// Plain codes 1, 2000 and 10000, not bits.
    /// </summary>
    public enum ETime
    {
        None = 0,
        TurnEnd = 1,        //回合结束有效
        OpponentTurnEnd = 2000,        //对方回合结束有效
        Forever = 10000,    //永久有效
    }

    /// <summary>
    /// Single bits 1 to 8, so several limits can be combined in one value.
    /// </summary>
    public enum EUseSkillLimitType
    {
        None = 0,
        OneTurn = 1,        //一回合一次
        Continue = 2,       //继续发动，如果多个均连续发动，那么最后一个不能发动
        OneRound = 4,       //每一轮一次
        NextTurn = 8        //下一个回合（给custom缸内甲藻）
    }

    public enum EValueFromType
    {
        None = 0,
        Self = 1,
        WeaponAttach = 2,
        SkillEffect = 4,
        /// <summary>
        /// 1 &lt;&lt; 3 is 8, continuing Self 1, WeaponAttach 2 and SkillEffect 4 as single bits.
        /// </summary>
        Copy = 1 << 3,
    }

    public enum EControlType
    {
        None = 0,
        Control = 1,  //现在的控制权是谁的
        Own = 2,      //牌是谁的
    }

    public enum ECardIdFlag
    {
        None = 0,
        Flash = 1,
        Full = 2,
    }

    /// <summary>
    /// Single bits 2, 4 and 8, with no member at 1.
    /// </summary>
    public enum ECardSpecialFlag
    {
        None = 0,
        Token = 2,
        TriggerMagicHasTrigger = 4,
        HasUseSkill = 8,
    }

    /// <summary>
    /// Internal, so only this assembly can use it. Text at 0 is the default, and there is no None
    /// member.
    /// </summary>
    internal enum ECompLabelType
    {
        Text = 0,
        Image = 1,
        Button = 2,
        Sound = 3,
        Video = 4,
        Space = 5,
    }

    public enum EDamageType
    {
        None = 0,
        Attack = 1,
        Magic = 2,
        Deliver = 4,
        /// <summary>
        /// Combined members: AttackDeliver is Attack | Deliver = 1 | 4 = 5, and MagicDeliver is
        /// Magic | Deliver = 2 | 4 = 6.
        /// </summary>
        AttackDeliver = 5,
        MagicDeliver = 6,
    }

    public enum EDataUpdateType
    {
        None = 0,
        SkillEffect = 1,
        Xiulian = 2,
        UseCard = 3,
        UseSkill = 4,
        OnTurnBegin = 5,
        OnTurnEnd = 6,
        PassiveSkill = 7,
        WeaponAttach = 8,
        TriggerSpecialAbility = 9,
        DupStart = 10,
        TriggerMagic = 11,
    }

    public enum EDeckFlag
    {
        None = 0,
        HasAutoDeck = 1,
    }

    /// <summary>
    /// No None member: LostSpecialAbility is 0, so a default-initialised value reads as
    /// LostSpecialAbility.
    /// </summary>
    public enum EGetValueType
    {
        LostSpecialAbility = 0,
        GetPower = 1,
        Count = 2,
    }

    public enum ENumberRoundingType
    {
        None = 0,
        /// <summary>
        /// Floor shares 0 with None, so the two names are the same value and a default value is
        /// Floor as well.
        /// </summary>
        Floor = 0,
        Ceil = 1,
        FourFive = 2,
    }

    /// <summary>
    /// Number sources banded by subject: 1 to 3 for input and counts, 11 to 22 for card properties,
    /// 101 to 110 for fighter totals, then single codes from 1002 to 1601.
    /// </summary>
    public enum ENumberType
    {
        None = 0,
        Input = 1,
        CardCount = 2,
        DiscardX = 3,
        CardLevel = 11,
        CardLife = 12,
        CardPower = 13,
        CardSlot = 14,
        CardId = 15,
        CardMaxLife = 16,
        CardSndType = 17,
        CardSlotInStack = 18,
        CardControler = 21,
        CardOwner = 22,
        FighterMana = 101,
        FighterXiuwei = 102,
        FighterLife = 103,
        DrawCardCount = 104,
        TotalHurtCurTurn = 105,
        TotalHurtLastTurn = 106,
        TotalSlots = 107,
        FighterToBattleCreatureCountCurTurn = 108,
        FighterUseCardCountCurTurn = 109,
        FighterUseMagicCountCurTurn = 110,
        TriggerValue = 1002,
        /// <summary>
        /// EActiveType.RecordNumber copies this value, 1201.
        /// </summary>
        RecordNumber = 1201,
        RecordNumberAdd = 1202,
        RecordNumberDec = 1211,
        TotalSkillDamage = 1301,
        TurnCount = 1401,
        RandomLevelCreature = 1502,
        ScriptNumber = 1601,
    }

    public enum EOptionType
    {
        None = 0,
        Fighter = 1,
        Card = 2,
        CardType = 3,
        CardColor = 4,
        CardZone = 5,
        Slot = 6,
        Number = 7,
        CompareValue = 8,
        FighterControl = 9,
        FighterCardZone = 10,
        SpecialAbility = 11,
        DamageType = 12,
        Condition = 14,
        SkillFlag = 15,
        Time = 16,
        TriggerSkill = 17,
        CardFlag = 18,
        String = 19,
    }

    public enum EResolveType
    {
        None = 0,
        Attack = 1,
        Stack = 2,
        Trigger = 3,
        Active = 4,
        TriggerMagic = 5,
        TriggerSpecialAbility = 6,
        Redeal = 11,
        Redeal2 = 12,
        Watch = 100,
        ReConnect = 101,
        HeroEntry = 102,
        dealHand = 103,
        SingleDealHand = 104,
    }

    public enum ESetNo
    {
        None = 0,
        One = 1,
        Two = 2,
        Three = 3,
        Four = 4,
        /// <summary>
        /// Count equals Four at 4, the number of sets One to Four, so the two names are the same
        /// value.
        /// </summary>
        Count = 4,
    }

    /// <summary>
    /// Equal, GreaterEqual and LessEqual keep ECompareType's 1, 4 and 6. The Unsigned forms add 10
    /// to each, and Opposite is 21.
    /// </summary>
    public enum ESlotRelationOption
    {
        None = 0,
        Equal = 1,
        GreaterEqual = 4,
        LessEqual = 6,
        UnsignedEqual = 11,
        UnsignedGreaterEqual = 14,
        UnsignedLessEqual = 16,
        Opposite = 21,
    }

}
