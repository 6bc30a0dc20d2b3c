namespace GameDll
{
	/// <summary>
	/// Each colour is one bit, so Gold plus Fire is 9.
	/// </summary>
	public enum ECardColor
	{
		None,
		Gold,
		Wood,
		Water = 4,
		Fire = 8,
		Earth = 16,
		Other = 32
	}
}
