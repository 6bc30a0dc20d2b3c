/*
 * Single-bit values 1 to 8, so value sources combine as a mask.
 */
namespace GameDll
{
    public enum EValueFromType
    {
        None = 0,
        Self = 1,
        WeaponAttach = 2,
        SkillEffect = 4,
        Copy = 8
    }
}
