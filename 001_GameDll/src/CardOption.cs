/*
 * Plain holder for card option fields: fighter, control, zone, type, color, id, flags, compare
 * values for level, power and life, slot, sound types, special abilities and a count. Only the
 * counts and HasFlag read them here.
 */
namespace GameDll
{
    public class CardOption
    {
        public ECardOption m_CardOption;
        public EFighterOption m_FighterOption;
        public uint m_ControlOption;
        public uint m_CardZone;
        public uint m_CardType;
        public uint m_CardColor;

        public ushort m_CardId;
        public CardFlag[] m_CardFlags;
        public CompareValue m_LevelCompare;
        public CompareValue m_PowerCompare;
        public CompareValue m_LifeCompare;
        public SlotOption m_SlotOption;
        public ushort[] m_SndTypes;
        public ESpecialAbilityType[] m_SpecialAbilitys;
        public Number m_CardCount;

        /// <summary>
        /// Zero for a null array, as with m_CardFlagCount.
        /// </summary>
        public int m_SndTypeCount
        {
            get
            {
                if (m_SndTypes != null)
                {
                    return m_SndTypes.Length;
                }
                return 0;
            }
        }

        public int m_CardFlagCount
        {
            get
            {
                if (m_CardFlags != null)
                {
                    return m_CardFlags.Length;
                }
                return 0;
            }
        }
        /// <summary>
        /// True if any listed flag entry has this type; entries must be non-null.
        /// </summary>
        public bool HasFlag(ECardFlag cardFlag)
        {
            if (m_CardFlags == null)
            {
                return false;
            }

            for (int i = 0; i < m_CardFlags.Length; ++i)
            {
                if (m_CardFlags[i].m_CardFlag == cardFlag)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
