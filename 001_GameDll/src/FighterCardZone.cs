/*
 * Plain pair of a fighter option and a uint card zone value.
 */
namespace GameDll
{
    public class FighterCardZone
    {
        public EFighterOption m_FighterOption;
        public uint m_CardZone;
    }
}
