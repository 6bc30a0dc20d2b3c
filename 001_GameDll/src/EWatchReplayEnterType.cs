namespace GameDll
{
    /// <summary>
    /// Leading field of a watch request: EWRET_WatchBattle enters a running battle by its scene id
    /// and a fighter index (the Test "watch" command; WatchList.OnWatch writes the same 1).
    /// FriendsMrg.WatchRequest leads with 0 when it asks by a player's id.
    /// </summary>
    public enum EWatchReplayEnterType
    {
        EWRET_WatchBattle = 1,
    }
}
