namespace GameDll
{
	public enum ECameraBoxUI
	{
		/// <summary>
		/// None is 0 and Home is 1.
		/// </summary>
		None,
		Home
	}
}
