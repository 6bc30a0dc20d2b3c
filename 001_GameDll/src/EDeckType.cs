namespace GameDll
{
    /// <summary>
    /// Deck type written after the deck index in SaveNowMatchDeck. NowMatch has the value of
    /// ESceneType.NowMatch, the type OnPacket_SaveNowMatchDeck reads back.
    /// </summary>
    public enum EDeckType
    {
        NowMatch = ESceneType.NowMatch,
    }
}
