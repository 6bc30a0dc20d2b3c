namespace GameDll
{
    /// <summary>
    /// Client-side Friend state bits (Friend.AddState). InOtherUi marks a player whose detail view
    /// was opened from another screen (the teacher list); it takes bit 15, the one bit of
    /// m_FriendState that neither EFriendState nor the server's low byte uses.
    /// </summary>
    public enum EPlayerState
    {
        InOtherUi = 1 << 15,
    }
}
