/*
 * Single-bit values 1 to 0x10, so skill types combine as a mask.
 */
namespace GameDll
{
    public enum ESkillType
    {
        None = 0,
        Passive = 1,
        Trigger = 2,
        Active = 4,
        Magic = 8,
        SpecialAbility = 0x10
    }
}
