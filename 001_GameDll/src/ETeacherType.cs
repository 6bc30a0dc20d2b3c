/*
 * Teacher is 0 and Student 1; Count is 2, the number of members listed before it.
 */
namespace GameDll
{
    public enum ETeacherType
    {
        Teacher,
        Student,
        Count
    }
}
