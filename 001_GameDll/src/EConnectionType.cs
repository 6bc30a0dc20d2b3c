/*
 * Connection type enumeration with a single member, Gate, set to 1.
 */
namespace GameDll
{
	public enum EConnectionType
	{
		Gate = 1
	}
}
