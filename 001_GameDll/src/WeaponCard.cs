/*
 * A weapon card remembers the CreatureCard it is equipped to; leaving battle clears that link.
 */
namespace GameDll
{
    public class WeaponCard : Card
    {
        public CreatureCard m_EquipTarget;

        public override WeaponCard ToWeaponCard()
        {
            return this;
        }

        public void OnLeaveBattle()
        {
            m_EquipTarget = null;
        }
    }
}
