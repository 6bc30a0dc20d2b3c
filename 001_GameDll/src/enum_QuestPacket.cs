namespace GameDll{

// the enum for consts values
public enum EQuestPacket
{
    EQuest_Begin = 3072,

    QuestList,		//PACK_QUEST_QUEST_LIST
    QuestUpdate,	//PACK_QUEST_QUEST_UPDATE
    QuestFinish,	//PACK_QUEST_QUEST_OVER
    GetReward,//PACK_QUEST_GET_REWARD
    AddQuest,//PACK_QUEST_ADD_QUEST  = 3077,
    RemoveQuest,//PACK_QUEST_REMOVE_QUEST  = 3078,
    ChangeDaily,//PACK_QUEST_CHANGE_DAILY  = 3079,
    ChangeDailyOK,//PACK_QUEST_CHANGE_DAILY_OK  = 3080,
    GiveReward,//PACKET_QUEST_GIVE_REWARD  = 3081,
    W2C_UpateActivityValue,
    C2W_GetActivityValueReward,

    Test = 3232,//(3232),

    EQuest_Max = 3327,
};

// the enum for consts values
public enum EQuestType
{
    None = 0,
    FinishGuide = 1,
    WinDupByLevelId = 3,
    WinDupBySceneId = 4,
    Login = 5,//登陆
    Day7Login = 6,//7天登陆
    WinWithHeroWXNum = 11,//你获得了10张与风系英雄同色的卡
    WinWithColor = 12,//你在使用风系英雄和有雷灵兽的面对决1中获胜，风系英雄出4张同色卡牌
    WinWithPVE = 13,//你在适用面对决时有 C个对手，只包含灵兽
    WinWithDiffWuxing = 14,//在使用具有不同五元素卡组的面对决1(真人对战或面对决)中获胜
    WinWithLife = 15,//以XX点生命值结束面对决1中获胜
    WinWithXiuwei = 16,//以XX点修为胜利并在自己回合中结束对局
    WinStreakWithHeroWXNum = 17,//在使用XX英雄的面对决1中取得S连胜，赢得的对局中，该系列XX灵兽牌至少打出了N张；
    WinStreakWithColor = 18,//您在面对决1中赢得S连胜，即使用带有至少C张五元素的牌
    WinWithThreeDiffWuxing = 19,//在面对决1(面对决)中获胜，使用具有至少三种不同五类牌的牌组
    WinWithExInvite = 20,//找 XX 个拥有XX级以上境界的玩家进行面对决 1 并获得胜利
    KillCreatureColor = 21,//使用X英雄的面对决1中，用XX以上的X灵兽X次消灭了对方的灵兽或使对方英雄的生命值减少，且每回合至少1次消灭的次数
    KillCreatureLevel = 22,//面对决中将对手费用为x或更高的灵兽摧毁XX张，且至少1张在回合结束前被摧毁
    UseCard = 23,//使用 X英雄 的面对决1中，用至少XX张 X系灵兽给对方英雄造成XX伤害，且每回合至少造成！！ 伤害
    UseCreatureLevel = 24,//使用足迹 XX 牌打败对手的XXX（灵兽牌或魔法牌），或其他条件不变
    KillCreatureOneTurn = 25,//在X要素系，至少1回合至少3张敌方灵兽牌或者英雄的生命值降低6点或更多
    MaxAtkOneTurn = 26,//使用非火系英雄的在使用卡牌费用至少为X的牌的回合中，造成XX以上的伤害
    Fight = 91,//进行1个面对决
    Win = 101,//获得1面对决胜利
    WinStreak = 102,//获得游戏胜利2场
    GetChest = 103,//完成阵法XX
    FinishDupScene = 111,//通关副本XX
    BuyPack = 201,//购买卡包XX个
    BuyCardFromShop = 202,//清泉除购买灵石XX个
    BreakOrBuildToLingshi = 203,//给卡牌升阶获得灵石XX个
    BuyMonthCard = 205,//购买月卡
    LongGong = 206,//成功进行龙宫招募n次
    LongGongGetCard = 207,//使用龙牌在龙宫进行10次招募
    BuyMonthCard2 = 208,//购买月卡2
    UseMoney = 209,//消耗/支付 银币n
    WatchTime = 210,//观战多长时间n
    ActivityQuestReward = 211,//成就任务活跃度
    UseYuanbao = 212,//使用元宝购买任意物品n
    FriendNum = 213,//有多少个好友
    OneCard = 214,//用一张费用X的牌赢得面对决的胜利
    Level = 215,//段位到达n段
    Apprentice = 216,//成功带出n个徒弟
    UnlockHero = 217,//解锁一个新的英雄
    UnlockDeck = 218,//解锁卡组
    LadderTotalWin = 219,//天梯总共获得n次胜利
    AddFriend = 301,//添加一位好友
    Watch = 302,//观战n次
    Share = 501,//分享战报n次
};
}
