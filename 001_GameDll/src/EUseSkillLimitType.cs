/*
 * Single-bit values 1 to 16, so limits combine as a mask.
 */
namespace GameDll
{
    public enum EUseSkillLimitType
    {
        None = 0,
        OneTurn = 1,
        Continue = 2,
        OneRound = 4,
        NextTurn = 8,
        Menu = 16
    }
}
