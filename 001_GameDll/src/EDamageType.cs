/*
 * Damage bits are Attack 1, Magic 2 and Deliver 4; AttackDeliver (5) and MagicDeliver (6) combine
 * Deliver with each of the other two.
 */
namespace GameDll
{
	public enum EDamageType
	{
		None,
		Attack,
		Magic,
		Deliver = 4,
		AttackDeliver = 5,
		MagicDeliver = 6
	}
}
