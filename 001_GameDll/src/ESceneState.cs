/*
 * Scene phases numbered 0 to 9 in declaration order, None through End.
 */
namespace GameDll
{
    public enum ESceneState
    {
        None,
        WaitPlayerData,
        Loading,
        InitDupBattle,
        Deal,
        Action,
        Attack,
        ShowResult,
        WaitRestart,
        End
    }
}
