/*
 * Plain pair of a fighter option and a control type.
 */
namespace GameDll
{
    public class FighterControl 
    {
        public EFighterOption m_FighterOption;
        public EControlType  m_ControlOption;
    }
}
