/*
 * Card flag values with explicit numbers; some are single bits while others, such as 3, 17, 201,
 * 204 and 214, are not, and unassigned members count up from the previous one.
 */
using System.Runtime.CompilerServices;

namespace GameDll
{
	public enum ECardFlag
	{
		None,
		IsToken = 2,
		IgnoreCard = 3,
		IgnoreCasterCard = 4,
		CanBeTarget = 8,
		OppositeHasCreature = 16,
		IgnoreOppositeCreature = 17,
		IgnoreTopCard = 32,
		OppositeEmpty = 64,
		WithWeapons = 128,
		TurnCountEqual = 201,
		TurnCountGreaterEqual = 204,
		AbsGreaterEqual = 214,
		TurnCountZero = 256,
		IgnoreTarget1 = 512,
		DiffColorWithCasterCard = 4096,
		IgnoreTriggerSkill = 8192,
		Between = 16384,
		NoInput = 32768,
		Top2Card = 65536,
		FullLife = 131072,
		TargetCardIsSelf = 262144,
		/// <summary>
		/// Takes 262145, one past TargetCardIsSelf.
		/// </summary>
		TargetCardIsCreature,
		HasActiveSkill = 1048576,
		/// <summary>
		/// CanAttacked through HasUseSkill count up from 1048577 to 1048598, following
		/// HasActiveSkill at 1048576.
		/// </summary>
		CanAttacked,
		CanMagiced,
		CanAttack,
		HasNotValid,
		CanAttackIncludePowerZero,
		CanAttackPlayer,
		ValidAttack,
		FatalAttackToHero,
		FatalAttackToCreatrue,
		NotBeKilledByOpponent,
		CanNotAttackPlayer,
		OpponentDiffElement,
		AddCreatureLifeFirst,
		AddCreatureLifeNormal,
		ReboundValid,
		AttackBackValid,
		OwnerIsOpponent,
		CanGiveFastAttck,
		HaveCreatureEquipment,
		AOEAttackValid,
		PowerOddOrEven,
		HasUseSkill,
		/// <summary>
		/// Set to 2000001, apart from the run above.
		/// </summary>
		HasEntryTriggerSkill = 2000001
	}
}
