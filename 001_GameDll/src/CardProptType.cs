/*
 * Enumeration of four card values, Hp, Xiuwei, Mana and AtkPower, numbered 0 to 3.
 */
namespace GameDll
{
	public enum CardProptType
	{
		Hp,
		Xiuwei,
		Mana,
		AtkPower
	}
}
