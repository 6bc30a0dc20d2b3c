/*
 * Click directions numbered 0 to 2 in declaration order.
 */
namespace GameDll
{
	public enum EClickDirection
	{
		EClickInit,
		EClickLeft,
		EClickRigit
	}
}
