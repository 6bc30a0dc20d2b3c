namespace GameDll
{
    /// <summary>
    /// Scene.m_ShowCardType as the deal-finish packet sends it: 0 the opening hand is chosen on
    /// the choose table, 1 cards are dealt one by one, 2 the hand is only viewed, Re_Init the
    /// local hand is put back in place at once.
    /// </summary>
    public enum EShowCardType
    {
        Re_Init = 3,
    }
}
