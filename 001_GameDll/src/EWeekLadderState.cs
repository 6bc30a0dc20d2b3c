/*
 * Each stage has Entry, Playing and Finish at consecutive values: Qualifier at 1 to 3, Weekend at
 * 11 to 13, Monthend at 21 to 23.
 */
namespace GameDll
{
    public enum EWeekLadderState
    {
        None,
        QualifierEntry = 1,
        QualifierPlaying,
        QualifierFinish,
        WeekendEntry = 11,
        WeekendPlaying,
        WeekendFinish,
        MonthendEntry = 0x15,
        MonthendPlaying,
        MonthendFinish
    }
}
