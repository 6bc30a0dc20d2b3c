/*
 * Single-bit NPC AI flags from 1 to 128, so any of them can be combined with bitwise OR.
 */
namespace BrireTra{
	public enum ENpcAIFlag
	{
		None = 0,

		SpecialAttack = 1,
		SpecialBetween = 1<<1,
		OppentNoAttack = 1<<2,
		PlayerCantUse = 1<<3,
		InputFirst = 1<<4, 		//先手 //付魔者
		CantUseInNowMatch = 1<<5, 		//乾坤
		CantUseInLadderMatch = 1<<6, 	//天梯
		OneSameCard = 1<<7,
	};
}
