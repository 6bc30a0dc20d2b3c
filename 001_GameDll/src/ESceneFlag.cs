/*
 * Scene flags, each a distinct bit from 0x01 to 0x20, so they combine by bitwise or.
 */
namespace GameDll
{
    // 场景状态
    public enum ESceneFlag
    {
        None				= 0x0000,

        AIPlayer			= 0x0001,
        FirstTraining		= 0x0002,
        NoRankMode			= 0x0004,	//不统计总局数和连胜
        NpcPlayer			= 0x0008,	//刺客模式使用
        CustomRoom       = 0x0010,//自定义房间
        LastLaddaModeRank	= 0x0020,
    };
}
