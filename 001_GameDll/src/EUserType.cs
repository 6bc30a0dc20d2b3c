/*
 * Reg is 0, Guest 1, Third 2; default(EUserType) is Reg.
 */
namespace GameDll
{
    public enum EUserType
    {
        Reg,
        Guest,
        Third
    }
}
