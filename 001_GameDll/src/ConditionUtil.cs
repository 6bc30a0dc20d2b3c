/*
 * Evaluates lists of card-effect conditions by dispatching each one, by its condition type number,
 * to a checker registered in a lookup table. Callers get the shared instance through GetInstance,
 * call Init once to fill the table, and then call CheckCondition, which requires every condition
 * to pass. Each checker receives the casting fighter, the casting card, the condition with its
 * arguments, and an args value that is passed through to card and number lookups.
 */
using System.Collections;
using System.Collections.Generic;

namespace GameDll {
    // Token: 0x02000E9A RID: 3738
    public class ConditionUtil {

        // Token: 0x04004E54 RID: 20052
        private static ConditionUtil instance;

        // Token: 0x04004E55 RID: 20053
        private Hashtable m_ConditionCallbacks = new Hashtable();

        // Token: 0x02000E9B RID: 3739
        // (Invoke) Token: 0x060108C8 RID: 67784
        public delegate bool ConditionCallback(Fighter caster, Card casterCard, Condition conditions, object args);

        // Token: 0x060108B6 RID: 67766 RVA: 0x005098F0 File Offset: 0x00507AF0
        public static ConditionUtil GetInstance() {
            // Created on first call and reused on every later call.
            if (instance == null) {
                instance = new ConditionUtil();
            }
            return instance;
        }

        // Token: 0x060108B7 RID: 67767 RVA: 0x00509910 File Offset: 0x00507B10
        public void Init() {
            // Keys are condition type numbers. Hashtable.Add throws on a duplicate key, so Init
            // must run only once on the instance.
            m_ConditionCallbacks.Add(1, new ConditionCallback(IsInBattleZone));
            m_ConditionCallbacks.Add(2, new ConditionCallback(IsWhoseTurn));
            m_ConditionCallbacks.Add(3, new ConditionCallback(IsOppositeCard));
            m_ConditionCallbacks.Add(4, new ConditionCallback(IsOppositeEmpty));
            m_ConditionCallbacks.Add(11, new ConditionCallback(IsNumberEqual));
            m_ConditionCallbacks.Add(12, new ConditionCallback(IsNumberNotEqual));
            m_ConditionCallbacks.Add(13, new ConditionCallback(IsNumberGreater));
            m_ConditionCallbacks.Add(14, new ConditionCallback(IsNumberGreaterEqual));
            m_ConditionCallbacks.Add(15, new ConditionCallback(IsNumberLess));
            m_ConditionCallbacks.Add(16, new ConditionCallback(IsNumberLessEqual));
            m_ConditionCallbacks.Add(301, new ConditionCallback(IsCardIsCard));
        }

        // Token: 0x060108B8 RID: 67768 RVA: 0x00509A24 File Offset: 0x00507C24
        public bool CheckCondition(Fighter caster, Card casterCard, Condition[] conditions, object args = null) {
            // A null condition array passes.
            if (conditions == null) {
                return true;
            }
            foreach (Condition condition in conditions) {
                // A type missing from the table yields a null callback and is skipped, so an
                // unknown type, or any type checked before Init runs, counts as passing.
                ConditionCallback conditionCallback = (ConditionCallback)m_ConditionCallbacks [condition.m_ConditionType];
                // Checking stops at the first condition that fails.
                if (conditionCallback != null && !conditionCallback(caster, casterCard, condition, args)) {
                    return false;
                }
            }
            return true;
        }

        // Token: 0x060108B9 RID: 67769 RVA: 0x00509A94 File Offset: 0x00507C94
        public bool IsInBattleZone(Fighter caster, Card casterCard, Condition condition, object args) {
            // Passes for creature or hero cards whose current zone is a battle zone; any other
            // card type fails.
            return (casterCard.GetCardData().GetType() == ECardType.Creature || casterCard.GetCardData().GetType() == ECardType.Hero) && casterCard.GetCardZone().GetCardZoneType() == ECardZone.Battle;
        }

        // Token: 0x060108BA RID: 67770 RVA: 0x00509ADC File Offset: 0x00507CDC
        public bool IsWhoseTurn(Fighter caster, Card casterCard, Condition condition, object args) {
            // Argument 0 selects a fighter relative to the caster through FighterUtil, and the
            // condition holds when that fighter is the scene's active fighter.
            EFighterOption option = (EFighterOption)condition.GetArg(0);
            Fighter fighter = FighterUtil.GetFighter(caster, casterCard, option, null, null);
            return caster.GetScene().GetActiveFighter() == fighter;
        }

        // Token: 0x060108BB RID: 67771 RVA: 0x00509B04 File Offset: 0x00507D04
        public bool IsOppositeCard(Fighter caster, Card casterCard, Condition condition, object args) {
            // Only a creature in a battle zone has an opposite card, so anything else fails here.
            if (casterCard.GetCardData().GetType() != ECardType.Creature) {
                return false;
            }
            if (casterCard.GetCardZone().GetCardZoneType() != ECardZone.Battle) {
                return false;
            }
            int slotIndex = casterCard.GetCardZone().GetSlotIndex(casterCard);
            if (slotIndex < 0) {
                return false;
            }
            // The opposite card sits at the same index in the opponent's battle zone. For example,
            // a caster in slot 2 is compared with the opponent's entry 2, and an empty entry
            // fails.
            Card cardByIndex = caster.GetOpponent().m_BattleZone.GetCardByIndex(slotIndex);
            if (cardByIndex == null) {
                return false;
            }
            CardOption cardOption = condition.GetCardOption(0);
            // The opposite card must then satisfy card option 0 through CardUtil.IsValidCard; a
            // missing option fails.
            return cardOption != null && CardUtil.IsValidCard(caster, casterCard, cardByIndex, cardOption, null, args);
        }

        // Token: 0x060108BC RID: 67772 RVA: 0x00509B94 File Offset: 0x00507D94
        public bool IsOppositeEmpty(Fighter caster, Card casterCard, Condition condition, object args) {
            if (casterCard.GetCardData().GetType() != ECardType.Creature) {
                return false;
            }
            if (casterCard.GetCardZone().GetCardZoneType() != ECardZone.Battle) {
                return false;
            }
            int slotIndex = casterCard.GetCardZone().GetSlotIndex(casterCard);
            // Holds when the opponent's battle slot at the caster's index is empty; IsEmptySlot
            // returns false for indices outside 0 to 5.
            return slotIndex >= 0 && caster.GetOpponent().m_BattleZone.IsEmptySlot(slotIndex);
        }

        // Token: 0x060108BD RID: 67773 RVA: 0x00509BE4 File Offset: 0x00507DE4
        private static bool IsNumberEqual(Fighter caster, Card casterCard, Condition condition, object args) {
            // Number 0 and number 1 are resolved with NumberUtil against the caster and casting
            // card; if either is missing, the condition fails.
            Number number = condition.GetNumber(0);
            Number number2 = condition.GetNumber(1);
            if (number == null || number2 == null) {
                return false;
            }
            int value = NumberUtil.GetInstance().GetValue(number, caster, casterCard, null, args);
            int value2 = NumberUtil.GetInstance().GetValue(number2, caster, casterCard, null, args);
            // The six comparison checkers share this shape and differ only in the final operator.
            return value == value2;
        }

        // Token: 0x060108BE RID: 67774 RVA: 0x00509C34 File Offset: 0x00507E34
        private static bool IsNumberNotEqual(Fighter caster, Card casterCard, Condition condition, object args) {
            Number number = condition.GetNumber(0);
            Number number2 = condition.GetNumber(1);
            if (number == null || number2 == null) {
                return false;
            }
            int value = NumberUtil.GetInstance().GetValue(number, caster, casterCard, null, args);
            int value2 = NumberUtil.GetInstance().GetValue(number2, caster, casterCard, null, args);
            // A missing number also fails here, so not-equal is not simply the negation of
            // IsNumberEqual.
            return value != value2;
        }

        // Token: 0x060108BF RID: 67775 RVA: 0x00509C84 File Offset: 0x00507E84
        private static bool IsNumberGreater(Fighter caster, Card casterCard, Condition condition, object args) {
            Number number = condition.GetNumber(0);
            Number number2 = condition.GetNumber(1);
            if (number == null || number2 == null) {
                return false;
            }
            int value = NumberUtil.GetInstance().GetValue(number, caster, casterCard, null, args);
            int value2 = NumberUtil.GetInstance().GetValue(number2, caster, casterCard, null, args);
            // Number 0 is the left operand: values 5 and 3 give true here and false in
            // IsNumberLess.
            return value > value2;
        }

        // Token: 0x060108C0 RID: 67776 RVA: 0x00509CD4 File Offset: 0x00507ED4
        private static bool IsNumberGreaterEqual(Fighter caster, Card casterCard, Condition condition, object args) {
            Number number = condition.GetNumber(0);
            Number number2 = condition.GetNumber(1);
            if (number == null || number2 == null) {
                return false;
            }
            int value = NumberUtil.GetInstance().GetValue(number, caster, casterCard, null, args);
            int value2 = NumberUtil.GetInstance().GetValue(number2, caster, casterCard, null, args);
            return value >= value2;
        }

        // Token: 0x060108C1 RID: 67777 RVA: 0x00509D24 File Offset: 0x00507F24
        private static bool IsNumberLess(Fighter caster, Card casterCard, Condition condition, object args) {
            Number number = condition.GetNumber(0);
            Number number2 = condition.GetNumber(1);
            if (number == null || number2 == null) {
                return false;
            }
            int value = NumberUtil.GetInstance().GetValue(number, caster, casterCard, null, args);
            int value2 = NumberUtil.GetInstance().GetValue(number2, caster, casterCard, null, args);
            return value < value2;
        }

        // Token: 0x060108C2 RID: 67778 RVA: 0x00509D74 File Offset: 0x00507F74
        private static bool IsNumberLessEqual(Fighter caster, Card casterCard, Condition condition, object args) {
            Number number = condition.GetNumber(0);
            Number number2 = condition.GetNumber(1);
            if (number == null || number2 == null) {
                return false;
            }
            int value = NumberUtil.GetInstance().GetValue(number, caster, casterCard, null, args);
            int value2 = NumberUtil.GetInstance().GetValue(number2, caster, casterCard, null, args);
            return value <= value2;
        }

        // Token: 0x060108C3 RID: 67779 RVA: 0x00509DC4 File Offset: 0x00507FC4
        public bool IsCardIsCard(Fighter caster, Card casterCard, Condition condition, object args) {
            CardOption cardOption = condition.GetCardOption(0);
            if (cardOption == null) {
                return false;
            }
            List<Card> cardList = new List<Card>();
            // Card option 0 must select exactly one card; a failed lookup, no cards or several
            // cards make the condition false.
            if (!CardUtil.GetCardInner(caster, casterCard, cardOption, null, args, ref cardList)) {
                return false;
            }
            if (cardList.Count != 1) {
                return false;
            }
            Card card = cardList[0];
            CardOption cardOption2 = condition.GetCardOption(1);
            // That single card must then satisfy card option 1; a missing option fails.
            return cardOption2 != null && CardUtil.IsValidCard(caster, casterCard, card, cardOption2, null, args);
        }
    }
}
