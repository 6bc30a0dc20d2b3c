/*
 * Common packet identifiers running from ECommonPacket_Begin at 15 through 25, where each request
 * is followed by its result at the next value.
 */
namespace GameDll
{
	public enum ECommonPacket
	{
		ECommonPacket_Begin = 15,
		/// <summary>
		/// The numbered packets start at 16, one past ECommonPacket_Begin.
		/// </summary>
		ECommonPacket_ClientVerifyRequest = 16,
		ECommonPacket_ClientVerifyResult = 17,
		ECommonPacket_CreatePlayerRequest = 18,
		ECommonPacket_CreatePlayerResult = 19,
		ECommonPacket_ClientReconnectRequest = 20,
		ECommonPacket_ClientReconnectResult = 21,
		ECommonPacket_ClientExitGame = 22,
		ECommonPacket_SendPacketFailed = 23,
		ECommonPacket_Broadcast = 24,
		ECommonPacket_AnotherClientLogin = 25
	}
}
