/*
 * Condition kinds and comparison kinds. NumberEqual to NumberLessEqual, 11 to 16, are
 * ECompareType's Equal to LessEqual, 1 to 6, plus 10, in the same order.
 */
namespace BrireTra
{
    public enum EConditionType
    {
        None = 0,
        InBattleZone = 1,
        WhoseTurn = 2,
        OppositeCard = 3,
        OppositeEmpty = 4,
        NumberEqual = 11,
        NumberNotEqual = 12,
        NumberGreater = 13,
        NumberGreaterEqual = 14,
        NumberLess = 15,
        NumberLessEqual = 16,
        CardIsCard = 301,
    }

    public enum ECompareType
    {
        None = 0,
        Equal = 1,
        NotEqual = 2,
        Greater = 3,
        GreaterEqual = 4,
        Less = 5,
        LessEqual = 6,
    }
}
