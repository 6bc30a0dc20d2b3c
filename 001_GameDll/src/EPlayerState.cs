namespace GameDll
{
    /// <summary>
    /// Client-side Friend state bits (Friend.AddState). InOtherUi marks a player whose detail view
    /// was opened from another screen (the teacher list); it takes bit 15, a bit of m_FriendState's
    /// high byte that EFriendState leaves free.
    /// </summary>
    public enum EPlayerState
    {
        InOtherUi = 1 << 15,
    }
}
