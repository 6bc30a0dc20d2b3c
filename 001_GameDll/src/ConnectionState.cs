/*
 * Connection states numbered 0 to 4 in declaration order, with None as the default zero value.
 */
namespace GameDll
{
	public enum ConnectionState
	{
		None,
		Connecting,
		Connected,
		ConnectFaild,
		Disconnected
	}
}
