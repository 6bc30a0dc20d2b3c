/*
 * Each Unsigned variant is its signed counterpart plus 10: Equal 1 becomes 11, GreaterEqual 4
 * becomes 14, LessEqual 6 becomes 16.
 */
namespace GameDll
{
    public enum ESlotRelationOption
    {
        None = 0,
        Equal = 1,
        GreaterEqual = 4,
        LessEqual = 6,
        UnsignedEqual = 0xb,
        UnsignedGreaterEqual = 14,
        UnsignedLessEqual = 0x10,
        Face = 0x11,
        Opposite = 0x15
    }
}
