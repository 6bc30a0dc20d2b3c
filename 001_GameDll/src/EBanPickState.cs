namespace GameDll
{
	public enum EBanPickState
	{
		/// <summary>
		/// The values are implicit, from None 0 to WaitStart 3.
		/// </summary>
		None,
		Ban,
		Pick,
		WaitStart
	}
}
