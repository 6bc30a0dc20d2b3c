/*
 * None is 0, Flash is set to 1 and Full follows as 2.
 */
namespace GameDll
{
	public enum ECardIdFlag
	{
		None,
		Flash = 1,
		Full
	}
}
