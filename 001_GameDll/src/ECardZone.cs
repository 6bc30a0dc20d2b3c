/*
 * Card zones as single-bit values, from Library at 1 to TokenGraveyard at 512.
 */
namespace GameDll
{
	public enum ECardZone
	{
		None,
		Library,
		Hand,
		Mana = 4,
		Battle = 8,
		Graveyard = 16,
		Stack = 32,
		Pending = 128,
		OutGame = 256,
		TokenGraveyard = 512
	}
}
