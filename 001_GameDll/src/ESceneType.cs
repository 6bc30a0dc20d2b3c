/*
 * Scene kinds grouped by numeric range; every PvE kind lies strictly between PVE_SCENE_BEGIN (100)
 * and PVE_SCENE_END (0x6d, 109), and 0x6a is unassigned.
 */
namespace GameDll
{
    public enum ESceneType
    {
        None,
        Invite,
        LadderMatch,
        NowMatch = 11,
        Now8Match = 12,
        WeekQualifier = 0x15,
        WeekWeekend = 0x16,
        WeekMonthend = 0x17,
        NewPlayerLadder = 0x18,
        TrainingScene = 0x1f,
        /// <summary>
        /// Implicit values follow TrainingScene 0x1f: LadderPractice is 0x20 and NowPractice 0x21.
        /// </summary>
        LadderPractice,
        NowPractice,
        PVE_SCENE_BEGIN = 100,
        WelecomeScene = 0x65,
        PenglaiScene = 0x66,
        WuXingScene = 0x67,
        TianGongScene = 0x68,
        ShuijinGongScene = 0x69,
        UnFinishScene = 0x6b,
        YuXuGongScene = 0x6c,
        PVE_SCENE_END = 0x6d
    }
}
