/*
 * Setting identifiers: Resolution through FullScreen are plain values 1 to 5, all below the lowest
 * flag bit 0x10, so they never overlap the flags.
 */
namespace GameDll
{
    public enum ESettingType
    {
        Resolution = 1,
        Graphics = 2,
        SoundEft = 3,
        SoundBg = 4,
        FullScreen = 5,
        /// <summary>
        /// From Dubbing onward each value is a single bit and can be OR-ed into a mask; bits
        /// 0x100000 and 0x400000 are unassigned.
        /// </summary>
        Dubbing = 0x10,
        AllowAddFreind = 0x20,
        AllowFreindBattle = 0x40,
        AllowFreindWatch = 0x80,
        AllowAllWatch = 0x100,
        OpenCardFreind = 0x200,
        OpenCardAll = 0x400,
        NoFlashCardSkip = 0x800,
        PlayBattleVoice = 0x1000,
        HiddenResponseTimesBtn = 0x2000,
        ShowKeyWordsDescp = 0x4000,
        ForbidWatch = 0x8000,
        OpenCardNone = 0x10000,
        OperationWithDrag = 0x20000,
        PopWatcherChat = 0x40000,
        PveUseFastMode = 0x80000,
        AllowDeckHelp = 0x200000,
        ChatRedTip = 0x800000,
        ChatPopTip = 0x1000000
    }
}
