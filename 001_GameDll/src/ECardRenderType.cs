/*
 * Card render kinds numbered 0 to 5, with Max following as 6.
 */
namespace GameDll
{
	public enum ECardRenderType
	{
		Hero,
		Creature,
		Dummy,
		Weapon,
		Magic,
		SkillData,
		Max
	}
}
