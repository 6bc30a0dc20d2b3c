/*
 * Each value is one bit, so flags combine with OR.
 */
namespace GameDll
{
    public enum ESkillFlag
    {
        None = 0,
        NotTriggerSelfToBattle = 1,
        NotTriggerSelfLeaveBattle = 2,
        ReturnHand = 4,
        OnlyCopy = 8
    }
}
