/*
 * TurnEnd is 1, OpponentTurnEnd 0x7d0 (2000), Forever 0x2710 (10000).
 */
namespace GameDll
{
    public enum ETime
    {
        None,
        TurnEnd = 1,
        OpponentTurnEnd = 0x7d0,
        Forever = 0x2710
    }
}
