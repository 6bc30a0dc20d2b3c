/*
 * Card selector values grouped by explicit starting numbers; the members after each start count up
 * by one.
 */
namespace GameDll
{
	public enum ECardOption
	{
		None,
		Caster,
		CasterOpposite,
		All,
		CasterHero,
		CasterOpponentHero,
		Target = 10,
		CurrentSkillEffectTarget,
		CurrentSkillEffectOpposite,
		LastSkillEffectCard = 21,
		LastSkillEffectCardOpposite,
		/// <summary>
		/// Slot1 to Slot6 take 31 to 36.
		/// </summary>
		Slot1 = 31,
		Slot2,
		Slot3,
		Slot4,
		Slot5,
		Slot6,
		LibraryTop = 51,
		LibraryTopCards,
		StackTop = 61,
		StackTopLast,
		TargetCard1 = 101,
		TargetCard2,
		TargetCard3,
		TargetCard1sTarget = 111,
		TargetCard1sTargetOpposite = 121,
		EquipTarget = 201,
		Equips = 211,
		IsValidCardTarget = 301,
		IsValidCardTargetOpposite,
		TriggerCard = 1002,
		RecordCard1 = 1201,
		LastCreateTokenCard = 1301,
		DiscardCard1 = 1401,
		RandomOneCard = 2001,
		AllRandomSort,
		/// <summary>
		/// Max follows AllRandomSort at 2002, giving 2003.
		/// </summary>
		Max
	}
}
