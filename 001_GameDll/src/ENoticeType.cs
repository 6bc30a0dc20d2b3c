namespace GameDll
{
    /// <summary>
    /// Notice type of the world system notice packet (SystemNotice.OnPacket_SystemNotice): Tips
    /// shows an on-screen tip and a chat line, Chat only the chat line, TipsWithChat only the tip.
    /// </summary>
    public enum ENoticeType
    {
        Notice_Tips = 1,
        Notice_Chat = 2,
        Notice_TipsWithChat = 3,
    }
}
