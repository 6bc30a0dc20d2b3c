namespace GameDll
{
    /// <summary>
    /// Bit flags of OperatorMgr.GetHandCardUseStatus: 1 the card can go to the mana zone, 2 it can
    /// be played, 3 both; Locked is returned on its own, and 0 means not usable or no card.
    /// </summary>
    public enum E_HandCardUseStatus
    {
        Xiulian = 1,
        DirectActive = 2,
        Locked = 4,
    }
}
