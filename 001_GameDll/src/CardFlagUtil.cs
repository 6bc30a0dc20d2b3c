/*
 * Evaluates lists of card-flag conditions for skills. Init fills a Hashtable that maps each
 * ECardFlag value to a predicate, and CheckCardFlag looks up each flag in turn and requires every
 * registered predicate to pass. All predicates share one signature: the casting fighter, the
 * casting card, the candidate target, the flag itself (for its numbers or options), the skill
 * effect and an untyped stack argument. Init must run on the singleton before checks, because
 * flags with no registered predicate are skipped rather than failed.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using System.Collections;

//检测卡牌标志,用于抽象和扩展是否满足条件处理
namespace GameDll
{
	public class CardFlagUtil
	{
		/// <summary>
		/// Created on the first GetInstance call; every caller then shares this one registry.
		/// </summary>
		static CardFlagUtil instance = null;
        public static CardFlagUtil GetInstance()
        {
            if (instance == null)
            {
                instance = new CardFlagUtil();
            }
            return instance;
        }

		/// <summary>
		/// Keys are ECardFlag values cast to int, and values are CardFlagCallback delegates.
		/// Hashtable returns null for an unknown key, which CheckCardFlag treats as a pass.
		/// </summary>
		Hashtable m_CardFlagCallbacks = new Hashtable();

		/// <summary>
		/// Registers one predicate per supported flag. Hashtable.Add throws ArgumentException on a
		/// duplicate key, so calling Init twice on the same instance fails at the first entry.
		/// </summary>
		public void Init(){
			m_CardFlagCallbacks.Add ((int)ECardFlag.IsToken, new CardFlagCallback(IsToken));
			m_CardFlagCallbacks.Add ((int)ECardFlag.IgnoreCard, new CardFlagCallback(IsIgnoreCard));
			m_CardFlagCallbacks.Add ((int)ECardFlag.IgnoreCasterCard, new CardFlagCallback(IsIgnoreCasterCard));
			m_CardFlagCallbacks.Add ((int)ECardFlag.CanBeTarget, new CardFlagCallback(IsCanBeTarget));
			m_CardFlagCallbacks.Add ((int)ECardFlag.OppositeHasCreature, new CardFlagCallback(IsOppositeHasCreature));
			m_CardFlagCallbacks.Add ((int)ECardFlag.IgnoreOppositeCreature, new CardFlagCallback(IsIgnoreOppositeCreature));
			m_CardFlagCallbacks.Add ((int)ECardFlag.OppositeEmpty, new CardFlagCallback(IsOppositeEmpty));
			m_CardFlagCallbacks.Add ((int)ECardFlag.WithWeapons, new CardFlagCallback(IsWithWeapons));
			m_CardFlagCallbacks.Add ((int)ECardFlag.IgnoreTopCard, new CardFlagCallback(IsIgnoreTopCard));
			m_CardFlagCallbacks.Add ((int)ECardFlag.TurnCountEqual, new CardFlagCallback(IsTurnCountEqual));
			m_CardFlagCallbacks.Add ((int)ECardFlag.TurnCountGreaterEqual, new CardFlagCallback(IsTurnCountGreaterEqual));
			m_CardFlagCallbacks.Add ((int)ECardFlag.AbsGreaterEqual, new CardFlagCallback(IsAbsGreaterEqual));
			m_CardFlagCallbacks.Add ((int)ECardFlag.TurnCountZero, new CardFlagCallback(IsTurnCountZero));
			m_CardFlagCallbacks.Add ((int)ECardFlag.IgnoreTarget1, new CardFlagCallback(IsIgnoreTarget1));
			m_CardFlagCallbacks.Add ((int)ECardFlag.DiffColorWithCasterCard, new CardFlagCallback(IsDiffColorWithCasterCard));
			m_CardFlagCallbacks.Add ((int)ECardFlag.IgnoreTriggerSkill, new CardFlagCallback(IsIgnoreTriggerSkill));
			m_CardFlagCallbacks.Add ((int)ECardFlag.FullLife, new CardFlagCallback(IsFullLife));
			m_CardFlagCallbacks.Add ((int)ECardFlag.TargetCardIsSelf, new CardFlagCallback(IsTargetCardIsSelf));
			m_CardFlagCallbacks.Add ((int)ECardFlag.TargetCardIsCreature, new CardFlagCallback(IsTargetCardIsCreature));
			m_CardFlagCallbacks.Add ((int)ECardFlag.HasActiveSkill, new CardFlagCallback(IsHasActiveSkill));
			m_CardFlagCallbacks.Add ((int)ECardFlag.HasEntryTriggerSkill, new CardFlagCallback(IsHasEntryTriggerSkill));
		}
		//卡牌回调
		public delegate bool CardFlagCallback(Fighter caster, Card casterCard, Card targetCard, CardFlag cardFlag, SkillEffectData skillEffectData, System.Object stackArg);
        // 检测卡牌标志 caster发动技能的玩家 casterCard发动技能的卡牌
        public bool CheckCardFlag(Fighter caster, Card casterCard, Card targetCard, CardFlag[] cardFlags, SkillEffectData skillEffectData, System.Object stackArg)
        {
            // A null flag array means there are no conditions, so the target passes.
            if (cardFlags == null)
            {
                return true;
            }
            // Flags are checked in array order, and the loop stops at the first failing predicate,
            // so later predicates are not run once one fails.
            foreach (CardFlag t in cardFlags)
            {
                CardFlagCallback cb = (CardFlagCallback)m_CardFlagCallbacks[(int)t.m_CardFlag];
                // A flag with no registered predicate, or any flag when Init has not run, is
                // ignored instead of failing the check.
                if (cb != null)
                {
                    if (!cb(caster, casterCard, targetCard, t, skillEffectData, stackArg))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        public bool IsToken(Fighter caster, Card casterCard, Card targetCard, CardFlag cardFlag, SkillEffectData skillEffectData, System.Object stackArg)
        {
			// Token is one bit in m_CardSpecialFlag; other bits set alongside it do not affect the
			// result.
			if ((targetCard.m_CardSpecialFlag & (uint)ECardSpecialFlag.Token) == 0) {
				return false;
			}
            return true;
        }
        public bool IsIgnoreCard(Fighter caster, Card casterCard, Card targetCard, CardFlag cardFlag, SkillEffectData skillEffectData, System.Object stackArg)
        {
            // Option 0 of the flag describes the cards to exclude; a flag without that option
            // fails every target.
            CardOption cardOption = cardFlag.GetCardOption(0);
            if (cardOption == null)
            {
                return false;
            }
            // The match is inverted: a target that satisfies the option is rejected, and every
            // other target passes.
            if (CardUtil.IsValidCard_Inner(caster, casterCard, targetCard, cardOption, skillEffectData, stackArg))
            {
                return false;
            }
            return true;
        }
        public bool IsIgnoreCasterCard(Fighter caster, Card casterCard, Card targetCard, CardFlag cardFlag, SkillEffectData skillEffectData, System.Object stackArg)
        {
            // This is a reference comparison, so only the exact casting card instance is excluded.
            if (targetCard == casterCard)
            {
                return false;
            }
            return true;
        }
		public bool IsCanBeTarget(Fighter caster, Card casterCard, Card targetCard, CardFlag cardFlag, SkillEffectData skillEffectData, System.Object stackArg)
		{
			if (!FightUtil.IsCardCanBeTarget(caster, casterCard, targetCard, skillEffectData))
			{
				return false;
			}
			return true;
		}
		//敌方卡牌存在
		public bool IsOppositeHasCreature(Fighter caster, Card casterCard, Card targetCard, CardFlag cardFlag, SkillEffectData skillEffectData, System.Object stackArg)
		{
			// Only a creature card in the Battle zone with a slot index can qualify. The
			// opponent's battle zone is then probed at the same index, so a creature in slot 2
			// passes when the opponent's slot 2 holds a card.
			CreatureCard creatureCard = targetCard.ToCreatureCard ();
			if (creatureCard == null) {
				return false;
			}
			if (creatureCard.GetCardZone ().GetCardZoneType () != ECardZone.Battle) {
				return false;
			}
			int index = creatureCard.GetCardZone ().GetSlotIndex (creatureCard);
			if (index < 0) {
				return false;
			}
			if (creatureCard.m_Controler.GetOpponent ().m_BattleZone.IsEmptySlot (index)) {
				return false;
			}
			return true;
		}
		//忽略对方攻击对象
		public bool IsIgnoreOppositeCreature(Fighter caster, Card casterCard, Card targetCard, CardFlag cardFlag, SkillEffectData skillEffectData, System.Object stackArg)
		{
			// Unlike most predicates, this reads casterCard rather than targetCard. It finds the
			// card facing the caster's slot in the opponent's battle zone and rejects only that
			// target. If the caster is not a creature in a battle slot, every target fails.
			CreatureCard creatureCard = casterCard.ToCreatureCard ();
			if (creatureCard == null) {
				return false;
			}
			if (creatureCard.m_CardZone.GetCardZoneType () != ECardZone.Battle) {
				return false;
			}
			int index = creatureCard.m_CardZone.GetSlotIndex (creatureCard);
			if (index < 0) {
				return false;
			}
			Card oppositeCard = creatureCard.m_Controler.GetOpponent ().m_BattleZone.GetCardByIndex (index);
			if (targetCard == oppositeCard) {
				return false;
			}
			return true;
		}
		//敌方卡槽为空
		public bool IsOppositeEmpty(Fighter caster, Card casterCard, Card targetCard, CardFlag cardFlag, SkillEffectData skillEffectData, System.Object stackArg)
		{
			// Mirrors IsOppositeHasCreature: it passes only when the opponent's slot at the
			// target's index is empty. Non-creature targets and targets outside the battlefield
			// fail.
			CreatureCard creatureCard = targetCard.ToCreatureCard ();
			if (creatureCard == null) {
				return false;
			}
			if (creatureCard.GetCardZone ().GetCardZoneType () != ECardZone.Battle) {
				return false;
			}
			int index = creatureCard.GetCardZone ().GetSlotIndex (creatureCard);
			if (index < 0) {
				return false;
			}
			if (!creatureCard.m_Controler.GetOpponent ().m_BattleZone.IsEmptySlot(index)) {
				return false;
			}
			return true;
		}
		//装备存在
		public bool IsWithWeapons(Fighter caster, Card casterCard, Card targetCard, CardFlag cardFlag, SkillEffectData skillEffectData, System.Object stackArg)
		{
			// 不需要限制
			return true;
		}
		//非顶层卡牌
		public bool IsIgnoreTopCard(Fighter caster, Card casterCard, Card targetCard, CardFlag cardFlag, SkillEffectData skillEffectData, System.Object stackArg)
		{
			// Asks the target's own zone for its top card; the target fails only when it is that
			// card.
			Card topCard = targetCard.GetCardZone ().GetTopCard ();
			if (targetCard == topCard) {
				return false;
			}
			return true;
		}
		// 回合数为指定值
		public bool IsTurnCountEqual(Fighter caster, Card casterCard, Card targetCard, CardFlag cardFlag, SkillEffectData skillEffectData, System.Object stackArg)
		{
			// The required count comes from number 0 of the flag and is evaluated with caster and
			// casterCard but not targetCard, so it is the same for every target. A missing number
			// fails the check.
			Number number = cardFlag.GetNumber (0);
			if (number == null) {
				return false;
			}
			int requiredTurnCount = NumberUtil.GetInstance ().GetValue (number, caster, casterCard, null, stackArg);
			CreatureCard creatureCard = targetCard.ToCreatureCard ();
			if (creatureCard == null) {
				return false;
			}
			// Only an exact match passes: with a required count of 2, a creature at turn 2 passes,
			// while turns 1 and 3 fail.
			if (creatureCard.m_TurnCount != requiredTurnCount) {
				return false;
			}
			return true;
		}
		// 回合数大于等于指定值
		public bool IsTurnCountGreaterEqual(Fighter caster, Card casterCard, Card targetCard, CardFlag cardFlag, SkillEffectData skillEffectData, System.Object stackArg)
		{
			// Uses the same threshold lookup as IsTurnCountEqual, and non-creature targets fail
			// here too.
			Number number = cardFlag.GetNumber (0);
			if (number == null) {
				return false;
			}
			int requiredTurnCount = NumberUtil.GetInstance ().GetValue (number, caster, casterCard, null, stackArg);
			CreatureCard creatureCard = targetCard.ToCreatureCard ();
			if (creatureCard == null) {
				return false;
			}
			// For example, with requiredTurnCount = 3, creatures with m_TurnCount 3 or more pass and 2 fails.
			if (creatureCard.m_TurnCount < requiredTurnCount) {
				return false;
			}
			return true;
		}
		// 绝对值或差值大于等于指定数值
		public bool IsAbsGreaterEqual(Fighter caster, Card casterCard, Card targetCard, CardFlag cardFlag, SkillEffectData skillEffectData, System.Object stackArg)
		{
			// The three values come from the flag's number slots 0 to 2. Like the turn-count
			// thresholds, they are evaluated without the target card.
			Number number0 = cardFlag.GetNumber (0);
			Number number1 = cardFlag.GetNumber (1);
			Number number2 = cardFlag.GetNumber (2);
			if (number0 == null || number1 == null || number2 == null) {
				return false;
			}
			int firstValue = NumberUtil.GetInstance ().GetValue (number0, caster, casterCard, null, stackArg);
			int secondValue = NumberUtil.GetInstance ().GetValue (number1, caster, casterCard, null, stackArg);
			int threshold = NumberUtil.GetInstance ().GetValue (number2, caster, casterCard, null, stackArg);
			// Passes when |firstValue - secondValue| >= threshold, e.g. 7 and 3 with threshold 4 passes, with
			// threshold 5 fails. If any of the three numbers is missing, the card fails.
			if (Math.Abs(firstValue - secondValue) < threshold) {
				return false;
			}
			return true;
		}
		//出场回合
		public bool IsTurnCountZero(Fighter caster, Card casterCard, Card targetCard, CardFlag cardFlag, SkillEffectData skillEffectData, System.Object stackArg)
		{
			// Passes only when the creature's m_TurnCount is exactly 1; any other value, including
			// 0, fails.
			CreatureCard creatureCard = targetCard.ToCreatureCard ();
			if (creatureCard == null) {
				return false;
			}
			if (creatureCard.m_TurnCount != 1) {
				return false;
			}
			return true;
		}
		//忽略目标卡牌1
		public bool IsIgnoreTarget1(Fighter caster, Card casterCard, Card targetCard, CardFlag cardFlag, SkillEffectData skillEffectData, System.Object stackArg)
		{
			// Applies only when stackArg is an ArgCheckerArgs holding at least one target card. In
			// every other case the target passes.
			if (stackArg != null && stackArg is ArgCheckerArgs) {
				ArgCheckerArgs argCheckerArgs = (ArgCheckerArgs)stackArg;
				if (argCheckerArgs.m_TargetCards != null && argCheckerArgs.m_TargetCards.Count > 0 && targetCard == argCheckerArgs.m_TargetCards [0]) {
					return false;
				}
			}
			return true;
		}
		//卡牌的颜色不一样
		public bool IsDiffColorWithCasterCard(Fighter caster, Card casterCard, Card targetCard, CardFlag cardFlag, SkillEffectData skillEffectData, System.Object stackArg)
		{
			// Compares the colors in each card's data; equal colors fail.
			bool bSame = targetCard.GetCardData().GetColor() == casterCard.GetCardData().GetColor();
			if (bSame) {
				return false;
			}
			return true;
		}
		//忽略触发技能
		public bool IsIgnoreTriggerSkill(Fighter caster, Card casterCard, Card targetCard, CardFlag cardFlag, SkillEffectData skillEffectData, System.Object stackArg)
		{
			// A check made without a skill effect fails, so this flag rejects every target when
			// skillEffectData is null.
			if (skillEffectData == null) {
				return false;
			}
			// Only the type of the effect's owning skill matters; any type other than Trigger
			// passes.
			if (skillEffectData.m_SkillData.m_SkillType == ESkillType.Trigger) {
				return false;
			}
			return true;
		}
		//满生命值
		public bool IsFullLife(Fighter caster, Card casterCard, Card targetCard, CardFlag cardFlag, SkillEffectData skillEffectData, System.Object stackArg)
		{
			// Type and zone are checked before the cast to CreatureCard below.
			if (targetCard.GetCardData().GetType() != ECardType.Creature) {
				return false;
			}
			if (targetCard.GetCardZone().m_CardZoneType != ECardZone.Battle) {
				return false;
			}
			CreatureCard targetCreatureCard = (CreatureCard)targetCard;
			// Current life is compared with the base life in card data: with a base of 5, life of
			// 5 or 6 passes and 4 fails.
			if (targetCreatureCard.m_Life < targetCreatureCard.GetCardData().m_Life.m_Value) {
				return false;
			}
			return true;
		}
		public bool IsTargetCardIsSelf(Fighter caster, Card casterCard, Card targetCard, CardFlag cardFlag, SkillEffectData skillEffectData, System.Object stackArg)
		{
			// Here the target is a card on the stack. Its stack entry is found by index, and that
			// entry's first target must be a creature in the Battle zone controlled by the caster.
			if (targetCard == null) {
				return false;
			}
			if (targetCard.m_CardZone.GetCardZoneType() != ECardZone.Stack) {
				return false;
			}
			Scene scene = caster.GetScene ();
			int index = scene.m_StackZone.GetIndexByCard (targetCard);
			StackArg tempStackArg = scene.m_StackZone.GetStackArgByIndex (index);
			if (tempStackArg == null) {
				return false;
			}
			if (tempStackArg.m_TargetCards == null || tempStackArg.m_TargetCards.Length == 0) {
				return false;
			}
			Card tempTargetCard = tempStackArg.m_TargetCards [0];
			if (tempTargetCard == null) {
				return false;
			}
			if (tempTargetCard.GetCardData ().GetType () != ECardType.Creature) {
				return false;
			}
			if (tempTargetCard.m_CardZone.m_CardZoneType != ECardZone.Battle) {
				return false;
			}
			// Reference comparison between the first target's controller and the casting fighter.
			if (tempTargetCard.m_Controler != caster) {
				return false;
			}
			return true;
		}
		public bool IsTargetCardIsCreature(Fighter caster, Card casterCard, Card targetCard, CardFlag cardFlag, SkillEffectData skillEffectData, System.Object stackArg)
		{
			// Uses the same stack lookup as IsTargetCardIsSelf but without the controller check,
			// so a creature on either side passes.
			if (targetCard == null) {
				return false;
			}
			if (targetCard.m_CardZone.GetCardZoneType() != ECardZone.Stack) {
				return false;
			}
			Scene scene = caster.GetScene ();
			int index = scene.m_StackZone.GetIndexByCard (targetCard);
			StackArg tempStackArg = scene.m_StackZone.GetStackArgByIndex (index);
			if (tempStackArg == null) {
				return false;
			}
			if (tempStackArg.m_TargetCards == null || tempStackArg.m_TargetCards.Length == 0) {
				return false;
			}
			Card tempTargetCard = tempStackArg.m_TargetCards [0];
			if (tempTargetCard == null) {
				return false;
			}
			if (tempTargetCard.GetCardData ().GetType () != ECardType.Creature) {
				return false;
			}
			if (tempTargetCard.m_CardZone.m_CardZoneType != ECardZone.Battle) {
				return false;
			}
			return true;
		}
		//主动技
		public bool IsHasActiveSkill(Fighter caster, Card casterCard, Card targetCard, CardFlag cardFlag, SkillEffectData skillEffectData, System.Object stackArg)
		{
			if (targetCard == null) {
				return false;
			}
			// Creature and Hero cards are both accepted and then cast to CreatureCard, but only
			// after they are confirmed to be in the Battle zone.
			if (targetCard.GetCardData().GetType() != ECardType.Creature && targetCard.GetCardData().GetType() != ECardType.Hero) {
				return false;
			}
			if (targetCard.GetCardZone().m_CardZoneType != ECardZone.Battle) {
				return false;
			}
			CreatureCard targetCreatureCard = (CreatureCard)targetCard;
			if (targetCreatureCard.m_GetActiveSkills == null) {
				return false;
			}
			// A null or empty active-skill list fails.
			return targetCreatureCard.m_GetActiveSkills.Count > 0;
		}
		//入场触发与Card的发动者的墓地区交互
		public bool IsHasEntryTriggerSkill(Fighter caster, Card casterCard, Card targetCard, CardFlag cardFlag, SkillEffectData skillEffectData, System.Object stackArg)
		{
			if (targetCard == null) {
				return false;
			}
			if (targetCard.GetCardData().GetType() != ECardType.Creature) {
				return false;
			}
			// Scans the card data's trigger skills in order and looks only at the first condition
			// of each. Skills with no conditions, or whose first condition is not PlayCard, are
			// skipped.
			for (int i = 0; i < targetCard.GetCardData().m_TriggerSkillCount; ++i) {
				TriggerSkillData triggerSkillData = targetCard.GetCardData().m_TriggerSkills[i];
				if (triggerSkillData.m_TriggerConditionCount <= 0) {
					continue;
				}
				Condition condition = triggerSkillData.m_TriggerConditions [0];
				if (condition.m_ConditionType != (int)EConditionType.PlayCard) {
					continue;
				}
				// A PlayCard condition with fewer than three args, or with any of its three args
				// missing, ends the whole scan with false instead of moving on to the next skill.
				if (condition.GetArgCount () < 3) {
					return false;
				}
				CardOption cardOption = condition.GetCardOption (0);
				FighterCardZone fighterCardZone0 = condition.GetFighterCardZone (1);
				FighterCardZone fighterCardZone1 = condition.GetFighterCardZone (2);
				if (cardOption == null || fighterCardZone0 == null || fighterCardZone1 == null) {
					return false;
				}
				// Returns true at the first PlayCard condition whose arg 0 option is Caster and
				// whose arg 2 zone is Graveyard; if no skill matches, the result is false.
				if (cardOption.m_CardOption == ECardOption.Caster) {
					if (fighterCardZone1.m_CardZone == (uint)ECardZone.Graveyard) {
						return true;
					}
				}
			}
			return false;
		}
	}
}
