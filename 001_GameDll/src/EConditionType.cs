/*
 * Condition kinds: the first nine take 0 to 8 in order, NumberEqual to NumberLessEqual take 11 to
 * 16, and CardIsCard is 301.
 */
namespace GameDll
{
	public enum EConditionType
	{
		None,
		InBattleZone,
		WhoseTurn,
		OppositeCard,
		OppositeEmpty,
		PlayCard,
		IsNeedMana,
		IsNeedLife,
		IsNeedDiscardCard,
		NumberEqual = 11,
		NumberNotEqual,
		NumberGreater,
		NumberGreaterEqual,
		NumberLess,
		NumberLessEqual,
		CardIsCard = 301
	}
}
