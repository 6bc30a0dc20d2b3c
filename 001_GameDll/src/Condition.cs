/*
 * A CardArgs argument list tagged with an integer condition type.
 */
namespace GameDll
{
    public class Condition : CardArgs
    {
        public int m_ConditionType;
    }
}
