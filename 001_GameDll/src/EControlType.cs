/*
 * None, Control and Own take 0, 1 and 2.
 */
namespace GameDll
{
	public enum EControlType
	{
		None,
		Control,
		Own
	}
}
