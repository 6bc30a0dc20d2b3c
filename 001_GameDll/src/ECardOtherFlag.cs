/*
 * Card flags whose members after None are single bits, running from SpecialAttack at 1 to
 * NotCollect at 65536.
 */
namespace GameDll
{
	public enum ECardOtherFlag
	{
		None,
		SpecialAttack,
		SpecialBetween,
		OppentNoAttack = 4,
		PlayerCantUse = 8,
		InputFirst = 16,
		CantUseInNowMatch = 32,
		CantUseInLadderMatch = 64,
		OneSameCard = 128,
		Xiyou = 256,
		DisCard = 512,
		DrawCard = 1024,
		AddPowerCard = 2048,
		NoSpecialBetween = 4096,
		CommemorateCard = 8192,
		CantBuild = 16384,
		OnlyShowInNowDeck = 32768,
		NotCollect = 65536
	}
}
