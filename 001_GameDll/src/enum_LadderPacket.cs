/*
 * Rarity bit flags, with All equal to 7, and ladder types.
 */
namespace GameDll{

public enum ERarityFlag
{
	Rarity1 = 0x0001,
	Rarity2 = 0x0002,
	Rarity3 = 0x0004,

	All = Rarity1 | Rarity2 | Rarity3,
};

public enum ELadderType
{
	NormalMode = 0,
	Count,
};
}
