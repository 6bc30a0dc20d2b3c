namespace GameDll{

// the enum for consts values
public enum EPlayerSetFlag
{
    Dubbing = 0x00010,//自动配音
    AllowAddFreind = 0x00020,//允许添加好友
    AllowFreindBattle = 0x00040,//允许好友切磋
    AllowFreindWatch = 0x00080,//允许好友观战
    AllowAllWatch = 0x00100,//允许所有玩家观战
    OpenCardFreind = 0x00200,//允许好友查看卡组
    OpenCardAll = 0x00400,//允许所有玩家查看卡组
    NoFlashCardSkip = 0x00800,//屏蔽闪现动画
    PlayBattleVoice = 0x01000,//播放战斗音效
    HiddenResponseTimesBtn = 0x02000,//隐藏回应次数按钮
    ShowKeyWordsDescp = 0x04000,//显示界面中关键字说明

    ForbidWatch = 0x08000,//屏蔽所有人观战
    /// <summary>
    /// 0x010000 continues doubling from 0x08000; each flag owns a single bit.
    /// </summary>
    OpenCardNone = 0x010000,//屏蔽所有人查看卡组
    OperationWithDrag = 0x020000,//对战操作方式为拖动
    PopWatcherChat = 0x040000,//显示观众聊天

    PveUseFastMode = 0x080000,//PVE快速模式

    InRecommendTeacher = 0x100000,//屏蔽推荐教师

    AllowDeckHelp = 0x0200000,//布阵助手开启

    HiddenTeacherName = 0x0400000, //隐藏师徒关系
    ChatRedTip = 0x0800000,//隐藏聊天红点提示
    /// <summary>
    /// 0x1000000 is bit 24, still inside a signed 32-bit int.
    /// </summary>
    ChatPopTip = 0x1000000,//屏蔽聊天弹窗提示
};

//setting2的设置标记
public enum EPlayerSetting2
{
    DeckAdviseMaxCardCountOff = 0x01,
    DeckAdviseMaxCreatureOff = 0x02,
    DeckAdviseMinCreatureOff = 0x04,
    DeckRecommendOff = 0x08,//推荐卡组
}

// the enum for consts values
public enum EPlayerConst
{
    /// <summary>
    /// Highest ladder rank, 10 per its note.
    /// </summary>
    MAX_LADDER_LEVEL = 10,//最大段位数
}
}
