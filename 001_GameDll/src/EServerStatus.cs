/*
 * Values 1, 2 and 4 are distinct bits; Tuijian implicitly equals 2.
 */
namespace GameDll
{
    public enum EServerStatus
    {
        EServerStatus_Connected = 1,
        EServerStatus_Tuijian,
        EServerStatus_New = 4
    }
}
