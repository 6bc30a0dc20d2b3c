/*
 * Touch contexts None, Battle, CardGroup and ChooseTable, numbered 0 to 3.
 */
namespace GameDll
{
	public enum ECardTouchType
	{
		None,
		Battle,
		CardGroup,
		ChooseTable
	}
}
