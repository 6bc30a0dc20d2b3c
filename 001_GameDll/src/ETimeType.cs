/*
 * Kinds 0 to 4; Count is 5, one past Reserve.
 */
namespace GameDll
{
    public enum ETimeType
    {
        TotalTime,
        TurnTime,
        OpTime,
        Disconnect,
        Reserve,
        Count
    }
}
