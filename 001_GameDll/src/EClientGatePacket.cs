/*
 * Packet id ranges given as begin and end pairs for login, social and game traffic.
 */
namespace GameDll
{
	public enum EClientGatePacket
	{
		ClientToLoginBegin = 256,
		ClientToLoginEnd = 399,
		ClientToSocialBegin = 2304,
		ClientToSocialEnd = 2479,
		ClientToGameBegin = 1024,
		ClientToGameEnd = 1279
	}
}
