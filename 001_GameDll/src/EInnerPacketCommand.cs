/*
 * Inner packet commands with explicit ids 1 to 4, independent of declaration order.
 */
namespace GameDll{
    public enum EInnerPacketCommand
    {
        EInnerPacketCommand_Ping = 1,
        EInnerPacketCommand_Pong = 2,

        EInnerPacketCommand_ChangeParser = 3,
        EInnerPacketCommand_SecurityInit = 4,
    };
}
