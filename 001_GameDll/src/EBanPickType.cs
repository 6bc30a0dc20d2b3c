namespace GameDll
{
	public enum EBanPickType
	{
		/// <summary>
		/// The values are implicit: Submit3Ban1Pick1 is 1 and Submit4Ban1Pick1 is 2.
		/// </summary>
		None,
		Submit3Ban1Pick1,
		Submit4Ban1Pick1
	}
}
