/*
 * Friend is 0, so default(EWatchType) is Friend; Command is 3.
 */
namespace GameDll
{
    public enum EWatchType
    {
        Friend,
        WatchList,
        Replay,
        Command
    }
}
