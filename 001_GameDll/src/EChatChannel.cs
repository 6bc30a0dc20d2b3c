/// <summary>
/// Channel bits; EChatChannel_All is 15, the union of System, World, Battle and Person, and does
/// not include BattleRecord (16).
/// </summary>
public enum EChatChannel
{
	EChatChannel_System = 1,
	EChatChannel_World,
	EChatChannel_Battle = 4,
	EChatChannel_Person = 8,
	EChatChannel_BattleRecord = 16,
	EChatChannel_All = 15
}
