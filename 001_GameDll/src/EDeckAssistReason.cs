namespace GameDll
{
    /// <summary>
    /// Why a pending deck-assist request box is closed: Challenge when a match room starts
    /// (Player.OnPacket_MatchRoomStart).
    /// </summary>
    public enum EDeckAssistReason
    {
        Challenge,
    }
}
