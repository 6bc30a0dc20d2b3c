/*
 * A Number extended with a comparison type; CardArgs.GetNumber also returns it.
 */
namespace GameDll
{
    public class CompareValue : Number
    {
        public ECompareType m_CompareType;
    }
}
