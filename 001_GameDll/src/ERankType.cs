/// <summary>
/// Rank types numbered 0 to 4; CountOfRankList and WeekQualifier share the value 3, and Count is 5.
/// </summary>
public enum ERankType
{
	Ladder,
	Now,
	Now8,
	CountOfRankList = 3,
	WeekQualifier = 3,
	WeekWeekend = 4,
	Count = 5
}
