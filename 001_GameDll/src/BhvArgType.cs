/*
 * Declares BhvArgType, a plain enumeration whose members count up from None at 0 in declaration
 * order, with no explicit values assigned.
 */
namespace GameDll
{
	public enum BhvArgType
	{
		None,
		InitScene,
		MoveCard,
		Atk,
		ProptUpdate,
		InitHero,
		GameStartTips,
		SetFirst,
		DealHandCards,
		DealHandCardsResult,
		ActionStep,
		AttackStep,
		SearchCard,
		SwapSlot,
		AllCreatureMoveRight,
		SortCard,
		SeeCard,
		DiscardCard,
		RefreshCardZone,
		PriorityChange,
		ConfirmTriggerMagic,
		SeeGraveyardCards,
		SetPendingSkill,
		EndSelfAction,
		GameEnd,
		BeginGuide,
		ReSelectCard,
		SeeSelfLibraryCards,
		SelectSkillIndex,
		RefreshZoneVisible,
		ShowManaTrigerCard,
		AtkEnd,
		ShowBigSkillEffect,
		/// <summary>
		/// Last member; with no gaps in the sequence it takes the value 33.
		/// </summary>
		SkillEnterAnim
	}
}
