/*
 * Begin is 512 (0x200), messages 513 to 516 follow, and Max is 767 (0x2FF).
 */
namespace GameDll
{
    public enum EWorldLoginPacket
    {
        Begin = 512,
        PlayerListData,
        PlayerData,
        PlayerDataOK,
        FinishedGetAllData,
        Max = 767
    }
}
