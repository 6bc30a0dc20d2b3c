/*
 * Count equals 4, the same value as Four, not a fifth member.
 */
namespace GameDll
{
    public enum ESetNo
    {
        None,
        One,
        Two,
        Three,
        Four,
        Count = 4
    }
}
