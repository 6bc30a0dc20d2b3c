/*
 * Limits numbered 0 to 9 with no gaps; Max is 10, so each limit indexes from 0 to Max - 1.
 */
namespace GameDll
{
    public enum EYuXuGongLimit
    {
        NotUseGold = 0,
        NotUseWood = 1,
        NotUseWater = 2,
        NotUseFire = 3,
        NotUseEarth = 4,
        NotUseMagic4LvlDown = 5,
        NotUseMagic3LvlUp = 6,
        NotUseCreature3LvlDown = 7,
        NotUseCreature4LvlUp = 8,
        NotUseWeapon = 9,
        Max = 10
    }
}
