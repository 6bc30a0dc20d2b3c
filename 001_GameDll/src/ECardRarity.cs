/*
 * Rarity values with None at 0 and Copper, Silver and Gold at 1 to 3.
 */
namespace GameDll
{
	public enum ECardRarity
	{
		None,
		Copper,
		Silver,
		Gold
	}
}
