/*
 * None is 0 and UpTipString 1, so default(ETipStyle) is None.
 */
namespace GameDll
{
    public enum ETipStyle
    {
        None,
        UpTipString
    }
}
