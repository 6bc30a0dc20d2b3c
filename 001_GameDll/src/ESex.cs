/*
 * Male is 0 and Female 1, so default(ESex) is Male.
 */
namespace GameDll
{
    public enum ESex
    {
        Male,
        Female
    }
}
