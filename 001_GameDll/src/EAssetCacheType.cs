namespace GameDll
{
	public enum EAssetCacheType
	{
		/// <summary>
		/// None is 0, and the rest count up to Battle 5.
		/// </summary>
		None,
		Always,
		Login,
		HallAndBattle,
		Hall,
		Battle
	}
}
