/*
 * CardArgs extended with slot selection fields: slot option, fighter, relation and count.
 */
namespace GameDll
{
    public class SlotOption : CardArgs
    {
        public ESlotOption m_SlotOption;
        public EFighterOption m_FighterOption;
        public ESlotRelationOption m_SlotRelationOption;
        public int m_SlotCount;
    }
}
