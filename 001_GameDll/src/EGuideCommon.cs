namespace GameDll
{
/// <summary>
/// Each one-time guide owns one bit; Guide_Ex7 is 0x40000000, the highest free bit below an int's
/// sign bit.
/// </summary>
public enum EGuideCommon
{
    ClickTask = 1,//点击任务 任务指引
    FirstBattle = 2,//第一次对局
    FinishQuest = 4,//第一次完成任务
    Open_Firend = 8,//第一次开启好友
    SignOn = 16,//第一次签到
    Forecast = 32,//第一次打开预言
    FinishQuest_Penglai = 64,//第一次到达蓬莱仙岛
    DailyQuest = 128,//第一次接日常任务
    DailyQuest_Finish = 256,//第一次完成日常任务
    Xunxian = 512,//第一次巡仙
    FinishQuest_Wuxing = 1024,//第一次完成五行玄星阵
    AddCard = 2048,//第一次添加卡牌
    PassPractice = 4096,//完成修炼
    ChangeHeroCard = 8192,//第一次更换英雄卡牌
    ExperienceDeck = 16384,//第一次试用卡组
    BuyCard = 32768,//第一次购买卡牌
    OpenDeck = 65536,//第一次购买卡组
    CardRarity = 131072,//第一次购买稀有卡包
    FinishQuest_Nantianmen = 262144,//第一次完成南天门
    Open_Tongtianta = 524288,//第一次开启通天塔
    Open_NowMatch = 1048576,//第一次开启历届冠军赛
    Open_UnFinish = 2097152,//第一次开启还魂丹了
    Open_SeekCimelia = 4194304,//第一次开启寻仙
    Open_WeekLadder = 8388608,//第一次开启周赛

    Guide_Ex1 = 0x1000000,			// 第一次通天塔完毕
    Guide_Ex2 = 0x2000000,			// 推荐布阵
    Guide_Ex3 = 0x4000000,			// 推荐魔法卡
    Guide_Ex4 = 0x8000000,			// 推荐法宝
    Guide_Ex5 = 0x10000000,			// 推荐符咒
    Guide_Ex6 = 0x20000000,			// 推荐灵兽
    Guide_Ex7 = 0x40000000,			// 推荐覆纹卡包
};
}
