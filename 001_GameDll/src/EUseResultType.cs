/*
 * None is 0 and UseOk 1, the other results run from 2 to 7, and UseNoCardOnGuide jumps to 0x65
 * (101).
 */
namespace GameDll
{
    public enum EUseResultType
    {
        None,
        UseOk,
        CantUseCardInOpponentTurn,
        OnlyOneColor,
        MaxCreatureCount,
        CantEquip,
        CantTarget,
        CantUseCardInGuide = 7,
        UseNoCardOnGuide = 0x65
    }
}
