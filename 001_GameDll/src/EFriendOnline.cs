namespace GameDll
{
    /// <summary>
    /// Friend.m_Online as a bucket index: 0 offline, 1 online.
    /// </summary>
    public enum EFriendOnline
    {
        Offline = 0,
        Online = 1,
        Count,
    }
}
