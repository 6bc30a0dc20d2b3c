namespace GameDll
{
    /// <summary>
    /// Player slots of a fight room; Room_Player_Total is the count of fighters in a watched fight
    /// (FightSceneInfo.m_FighterInfos holds two).
    /// </summary>
    public enum ERoomPlayerIndex
    {
        Room_Player_Total = 2,
    }
}
