/*
 * Turns the Number values used by skill effects into integers. A singleton maps each ENumberType
 * to a static callback in a Hashtable filled by Init. GetValue looks up the callback for the
 * number's type and runs it with the caster, casting card, effect data and stack argument, then
 * may rescale the result with the number's addition and multiply fields and ToInt rounding.
 * Card-based callbacks resolve cards through CardUtil using the number's first CardOption, and
 * fighter-based ones resolve a fighter through FighterUtil from its first argument. Init must run
 * before GetValue, otherwise every lookup misses and GetValue returns 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace GameDll
{
    public class NumberUtil
    {
        /// <summary>
        /// Keys are ENumberType values cast to int and values are NumberCallback delegates; only
        /// Init fills it.
        /// </summary>
        private Hashtable m_NumberCallbacks = new Hashtable();

        private static NumberUtil instance;

        public NumberUtil()
        {

        }

        /// <summary>
        /// Lazily creates the shared instance on the first call; it does not call Init.
        /// </summary>
        public static NumberUtil GetInstance()
        {
            if (instance == null)
            {
                instance = new NumberUtil();
            }
            return instance;
        }

        /// <summary>
        /// Registers one callback per handled ENumberType. Hashtable.Add throws ArgumentException
        /// on an existing key, so calling Init twice on the same instance fails.
        /// </summary>
        public void Init()
        {
            this.m_NumberCallbacks.Add((int)ENumberType.None, new NumberCallback(OnNone));
            this.m_NumberCallbacks.Add((int)ENumberType.Input, new NumberCallback(OnInput));
            this.m_NumberCallbacks.Add((int)ENumberType.CardCount, new NumberCallback(OnCardCount));
            this.m_NumberCallbacks.Add((int)ENumberType.CardLevel, new NumberCallback(OnCardLevel));
            this.m_NumberCallbacks.Add((int)ENumberType.CardLife, new NumberCallback(OnCardLife));
            this.m_NumberCallbacks.Add((int)ENumberType.CardPower, new NumberCallback(OnCardPower));
            this.m_NumberCallbacks.Add((int)ENumberType.CardSlot, new NumberCallback(OnCardSlot));
            this.m_NumberCallbacks.Add((int)ENumberType.CardId, new NumberCallback(OnCardId));
            this.m_NumberCallbacks.Add((int)ENumberType.CardMaxLife, new NumberCallback(OnCardMaxLife));
            this.m_NumberCallbacks.Add((int)ENumberType.CardSndType, new NumberCallback(OnCardSndType));
            this.m_NumberCallbacks.Add((int)ENumberType.CardControler, new NumberCallback(OnCardControler));
            this.m_NumberCallbacks.Add((int)ENumberType.CardOwner, new NumberCallback(OnCardOwner));
            this.m_NumberCallbacks.Add((int)ENumberType.MaxCardPower, new NumberCallback(OnMaxCardPower));
            this.m_NumberCallbacks.Add((int)ENumberType.FighterMana, new NumberCallback(OnFighterMana));
            this.m_NumberCallbacks.Add((int)ENumberType.FighterXiuwei, new NumberCallback(OnFighterXiuwei));
            this.m_NumberCallbacks.Add((int)ENumberType.FighterLife, new NumberCallback(OnFighterLife));
            this.m_NumberCallbacks.Add((int)ENumberType.TurnCount, new NumberCallback(OnTurnCount));
        }

        /// <summary>
        /// Converts a scaled float to int. Floor is a plain cast that truncates toward zero, so 2.7
        /// gives 2 and -2.7 gives -2. Ceil rounds up, so 2.1 gives 3. FourFive adds 0.5 and then
        /// truncates, so 2.5 gives 3 and 2.4 gives 2. Any other type falls back to truncation.
        /// </summary>
        public static int ToInt(float f, ENumberRoundingType numberRoundingType)
        {
            if (numberRoundingType == ENumberRoundingType.Floor)
            {
                return (int)f;
            }
            else if (numberRoundingType == ENumberRoundingType.Ceil)
            {
                return (int)Math.Ceiling(f);
            }
            else if (numberRoundingType == ENumberRoundingType.FourFive)
            {
                return (int)(f + 0.5f);
            }

            return (int)f;
        }

        /// <summary>
        /// Returns 0 when no callback is registered for the type, because a missing Hashtable key
        /// yields null.
        /// </summary>
        public int GetValue(Number number, Fighter caster, Card casterCard, SkillEffectData skillEffectData = null, object stackArg = null)
        {
            NumberCallback fun = (NumberCallback)this.m_NumberCallbacks[(int)number.m_NumberType];
            if (fun == null)
            {
                return 0;
            }

            int value = fun(number, caster, casterCard, skillEffectData, stackArg);
            // A multiplier of exactly 0 means no scaling, and the raw callback value is returned.
            // Otherwise the value becomes ToInt((value + m_Addition1) * m_Multiply + m_Addition2).
            // For example, raw 3 with addition1 1, multiply 1.5 and addition2 0 gives 6.0, so 6.
            if (number.m_Multiply != 0.0f)
            {
                value = ToInt((value + number.m_Addition1) * number.m_Multiply + number.m_Addition2, (ENumberRoundingType)number.m_NumberRoundingType);
            }

            return value;
        }

        /// <summary>
        /// Constant number: its own m_Value, cast to int and therefore truncated.
        /// </summary>
        private static int OnNone(Number number, Fighter caster, Card casterCard, SkillEffectData skillEffectData, object stackArg)
        {
            return (int)number.m_Value;
        }

        /// <summary>
        /// Input numbers always evaluate to 0 here.
        /// </summary>
        private static int OnInput(Number number, Fighter caster, Card casterCard, SkillEffectData skillEffectData, object stackArg)
        {
            return 0;
        }

        /// <summary>
        /// The result is whatever CardUtil.SearchCards returns for the first card option, or 0 when
        /// the number has no option.
        /// </summary>
        private static int OnCardCount(Number number, Fighter caster, Card casterCard, SkillEffectData skillEffectData, object stackArg)
        {
            CardOption cardOption = number.GetCardOption(0);
            if (cardOption == null)
            {
                return 0;
            }

            return CardUtil.SearchCards(caster, casterCard, cardOption, skillEffectData, stackArg, null);
        }

        /// <summary>
        /// Like the other single-card callbacks, this resolves cards with the first option and
        /// returns 0 unless exactly one card matches, so both zero matches and several matches give
        /// 0.
        /// </summary>
        private static int OnCardLevel(Number number, Fighter caster, Card casterCard, SkillEffectData skillEffectData, object stackArg)
        {
            CardOption cardOption = number.GetCardOption(0);
            if (cardOption == null)
            {
                return 0;
            }

            List<Card> cards = new List<Card>();
            CardUtil.GetCardInner(caster, casterCard, cardOption, skillEffectData, stackArg, ref cards);
            if (cards.Count != 1)
            {
                return 0;
            }
            return cards[0].GetCardData().GetLevel().m_Value;
        }

        /// <summary>
        /// A creature in battle uses its current life, and one elsewhere uses the printed life from
        /// its card data. Non-creatures give 0.
        /// </summary>
        private static int OnCardLife(Number number, Fighter caster, Card casterCard, SkillEffectData skillEffectData, object stackArg)
        {
            CardOption cardOption = number.GetCardOption(0);
            if (cardOption == null)
            {
                return 0;
            }

            List<Card> cards = new List<Card>();
            CardUtil.GetCardInner(caster, casterCard, cardOption, skillEffectData, stackArg, ref cards);
            if (cards.Count != 1)
            {
                return 0;
            }

            CreatureCard cc = cards[0].ToCreatureCard();
            if (cc == null)
            {
                return 0;
            }

            if (cc.GetCardZone().m_CardZoneType == ECardZone.Battle)
            {
                return cc.GetLife();
            }

            return cc.GetCardData().m_Life.m_Value;
        }

        /// <summary>
        /// Uses GetMaxLife whatever zone the creature is in.
        /// </summary>
        private static int OnCardMaxLife(Number number, Fighter caster, Card casterCard, SkillEffectData skillEffectData, object stackArg)
        {
            CardOption cardOption = number.GetCardOption(0);
            if (cardOption == null)
            {
                return 0;
            }

            List<Card> cards = new List<Card>();
            CardUtil.GetCardInner(caster, casterCard, cardOption, skillEffectData, stackArg, ref cards);
            if (cards.Count != 1)
            {
                return 0;
            }

            CreatureCard cc = cards[0].ToCreatureCard();
            if (cc == null)
            {
                return 0;
            }
            return cc.GetMaxLife();
        }

        /// <summary>
        /// Same zone rule as OnCardLife: current power in battle, printed power elsewhere.
        /// </summary>
        private static int OnCardPower(Number number, Fighter caster, Card casterCard, SkillEffectData skillEffectData, object stackArg)
        {
            CardOption cardOption = number.GetCardOption(0);
            if (cardOption == null)
            {
                return 0;
            }

            List<Card> cards = new List<Card>();
            CardUtil.GetCardInner(caster, casterCard, cardOption, skillEffectData, stackArg, ref cards);
            if (cards.Count != 1)
            {
                return 0;
            }

            CreatureCard cc = cards[0].ToCreatureCard();
            if (cc == null)
            {
                return 0;
            }

            if (cc.GetCardZone().m_CardZoneType == ECardZone.Battle)
            {
                return cc.GetPower();
            }

            return cc.GetCardData().m_Power.m_Value;
        }

        /// <summary>
        /// Encodes the battle slot as controller fighter index * 10 + slot index, which
        /// MoveCard.ShowStackCardTips decodes; fighter 1, slot 3 gives 13. Cards not in battle give
        /// 0, the same code as fighter 0, slot 0. A negative slot index is returned unchanged.
        /// </summary>
        private static int OnCardSlot(Number number, Fighter caster, Card casterCard, SkillEffectData skillEffectData, object stackArg)
        {
            CardOption cardOption = number.GetCardOption(0);
            if (cardOption == null)
            {
                return 0;
            }

            List<Card> cards = new List<Card>();
            CardUtil.GetCardInner(caster, casterCard, cardOption, skillEffectData, stackArg, ref cards);
            if (cards.Count != 1)
            {
                return 0;
            }

            CreatureCard cc = cards[0].ToCreatureCard();
            if (cc == null)
            {
                return 0;
            }

            if (cc.GetCardZone().GetCardZoneType() != ECardZone.Battle)
            {
                return 0;
            }

            int slot = cc.GetCardZone().GetSlotIndex(cc);
            if (slot >= 0)
            {
                slot = cc.m_Controler.GetFighterIndex() * 10 + slot;
            }
            return slot;
        }

        private static int OnCardId(Number number, Fighter caster, Card casterCard, SkillEffectData skillEffectData, object stackArg)
        {
            CardOption cardOption = number.GetCardOption(0);
            if (cardOption == null)
            {
                return 0;
            }

            List<Card> cards = new List<Card>();
            CardUtil.GetCardInner(caster, casterCard, cardOption, skillEffectData, stackArg, ref cards);
            if (cards.Count != 1)
            {
                return 0;
            }

            return cards[0].GetCardData().GetId();
        }

        /// <summary>
        /// Non-creatures fall back to the card data's sound type; creatures use GetSndType.
        /// </summary>
        private static int OnCardSndType(Number number, Fighter caster, Card casterCard, SkillEffectData skillEffectData, object stackArg)
        {
            CardOption cardOption = number.GetCardOption(0);
            if (cardOption == null)
            {
                return 0;
            }

            List<Card> cards = new List<Card>();
            CardUtil.GetCardInner(caster, casterCard, cardOption, skillEffectData, stackArg, ref cards);
            if (cards.Count != 1)
            {
                return 0;
            }

            CreatureCard cc = cards[0].ToCreatureCard();
            if (cc == null)
            {
                return (int)cards[0].GetCardData().m_SndType;
            }

            return cc.GetSndType();
        }

        /// <summary>
        /// Identifies the controller by its hero card's serial id, cast to int.
        /// </summary>
        private static int OnCardControler(Number number, Fighter caster, Card casterCard, SkillEffectData skillEffectData, object stackArg)
        {
            CardOption cardOption = number.GetCardOption(0);
            if (cardOption == null)
            {
                return 0;
            }

            List<Card> cards = new List<Card>();
            CardUtil.GetCardInner(caster, casterCard, cardOption, skillEffectData, stackArg, ref cards);
            if (cards.Count != 1)
            {
                return 0;
            }

            return (int)cards[0].m_Controler.GetHeroCard().m_SerialId;
        }

        /// <summary>
        /// Same as OnCardControler, but reads the card's owner instead of its controller.
        /// </summary>
        private static int OnCardOwner(Number number, Fighter caster, Card casterCard, SkillEffectData skillEffectData, object stackArg)
        {
            CardOption cardOption = number.GetCardOption(0);
            if (cardOption == null)
            {
                return 0;
            }

            List<Card> cards = new List<Card>();
            CardUtil.GetCardInner(caster, casterCard, cardOption, skillEffectData, stackArg, ref cards);
            if (cards.Count != 1)
            {
                return 0;
            }

            return (int)cards[0].m_Owner.GetHeroCard().m_SerialId;
        }

        /// <summary>
        /// Unlike the other card callbacks, this accepts any number of matches and returns the
        /// largest current power among them. The maximum starts at 0, so no match, no creature, or
        /// only non-positive powers all give 0.
        /// </summary>
        private static int OnMaxCardPower(Number number, Fighter caster, Card casterCard, SkillEffectData skillEffectData, object stackArg)
        {
            CardOption cardOption = number.GetCardOption(0);
            if (cardOption == null)
            {
                return 0;
            }

            List<Card> cards = new List<Card>();
            CardUtil.GetCardInner(caster, casterCard, cardOption, skillEffectData, stackArg, ref cards);

            int max = 0;
            for (int i = 0; i < cards.Count; i++)
            {
                CreatureCard cc = cards[i].ToCreatureCard();
                if (cc != null)
                {
                    if (cc.GetPower() > max)
                    {
                        max = cc.GetPower();
                    }
                }
            }
            return max;
        }

        /// <summary>
        /// The first argument, cast to int, selects which fighter FighterUtil resolves; the result
        /// is 0 when none is found.
        /// </summary>
        private static int OnFighterMana(Number number, Fighter caster, Card casterCard, SkillEffectData skillEffectData, object stackArg)
        {
            EFighterOption option = (EFighterOption)(int)number.GetArg(0);

            Fighter fighter = FighterUtil.GetFighter(caster, casterCard, option, skillEffectData, stackArg);
            if (fighter == null)
            {
                return 0;
            }

            return fighter.m_Mana;
        }

        /// <summary>
        /// Same fighter lookup as OnFighterMana, returning m_Xiuwei.
        /// </summary>
        private static int OnFighterXiuwei(Number number, Fighter caster, Card casterCard, SkillEffectData skillEffectData, object stackArg)
        {
            EFighterOption option = (EFighterOption)(int)number.GetArg(0);

            Fighter fighter = FighterUtil.GetFighter(caster, casterCard, option, skillEffectData, stackArg);
            if (fighter == null)
            {
                return 0;
            }

            return fighter.m_Xiuwei;
        }

        /// <summary>
        /// A fighter's life is the life of that fighter's hero card.
        /// </summary>
        private static int OnFighterLife(Number number, Fighter caster, Card casterCard, SkillEffectData skillEffectData, object stackArg)
        {
            EFighterOption option = (EFighterOption)(int)number.GetArg(0);

            Fighter fighter = FighterUtil.GetFighter(caster, casterCard, option, skillEffectData, stackArg);
            if (fighter == null)
            {
                return 0;
            }

            return fighter.GetHeroCard().GetLife();
        }

        /// <summary>
        /// Ignores the number and reads the turn count from the caster's scene, so caster must not
        /// be null.
        /// </summary>
        private static int OnTurnCount(Number number, Fighter caster, Card casterCard, SkillEffectData skillEffectData, object stackArg)
        {
            return (int)caster.GetScene().m_TurnCount;
        }
    }
}
