/*
 * Card type bits run from Creature at 1 to Hero at 32; AllCreature (33 = 1|32), AllMagic (6 = 2|4)
 * and AllWeapon (24 = 8|16) are unions of them.
 */
namespace GameDll
{
	public enum ECardType
	{
		None,
		Creature,
		Magic,
		InstantMagic = 4,
		CreatureWeapon = 8,
		HeroWeapon = 16,
		Hero = 32,
		AllCreature = 33,
		AllMagic = 6,
		AllWeapon = 24
	}
}
