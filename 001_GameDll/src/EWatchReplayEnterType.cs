namespace GameDll
{
    /// <summary>
    /// Leading field of a watch request: EWRET_WatchBattle enters a running battle by its scene id
    /// (the Test "watch" command). FriendsMrg.WatchRequest leads with 0 when it asks by a friend's
    /// id, so WatchBattle takes 1.
    /// </summary>
    public enum EWatchReplayEnterType
    {
        EWRET_WatchBattle = 1,
    }
}
