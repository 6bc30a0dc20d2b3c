/*
 * None is 0, and Token, TriggerMagicHasTrigger and HasUseSkill are the bits 2, 4 and 8.
 */
namespace GameDll
{
	public enum ECardSpecialFlag
	{
		None,
		Token = 2,
		TriggerMagicHasTrigger = 4,
		HasUseSkill = 8
	}
}
