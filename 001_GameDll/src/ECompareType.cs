/*
 * Comparison kinds, Equal through LessEqual, numbered 1 to 6 after None.
 */
namespace GameDll
{
	public enum ECompareType
	{
		None,
		Equal,
		NotEqual,
		Greater,
		GreaterEqual,
		Less,
		LessEqual
	}
}
