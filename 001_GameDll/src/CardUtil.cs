/*
 * Finds and filters cards for skill effects in a card game. There are two entry paths. SearchCards
 * walks one or both fighters' card zones and tests each card with IsValidCard against a
 * CardOption, counting the matches and optionally collecting them, up to an optional limit.
 * GetCard and GetCardInner instead look up the CardOption's m_CardOption in a callback table that
 * Init fills on the singleton, and call the callback to append cards directly. IsValidCard parks
 * the card under test on the singleton while it checks, so the IsValidCardTarget callbacks reached
 * during that check can return it. Init must run once on the instance before GetCardInner can find
 * any callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace GameDll
{
    public class CardUtil
    {
        /// <summary>
        /// When true, IsValidCard_Inner also rejects any card that FightUtil.IsCardCanBeTarget
        /// refuses. The field is static and shared by every search, so it stays in effect for all
        /// checks until it is cleared.
        /// </summary>
        public static bool s_CheckCardFlag_CanBeTarget;
        /// <summary>
        /// Each callback appends its cards to targetCards without clearing the list, and returns
        /// false to make GetCardInner fail. Every callback shown returns true.
        /// </summary>
        public delegate bool CardSearchCallback(Fighter caster, Card casterCard, CardOption cardOption, SkillEffectData skillEffectData, object stackArg, ref List<Card> targetCards);

        /// <summary>
        /// Singleton created on first use by GetInstance. The callback table and
        /// m_IsValidCardTarget live on this one object.
        /// </summary>
        private static CardUtil instance;
        /// <summary>
        /// Maps boxed ECardOption values to CardSearchCallback delegates. It is empty until Init
        /// runs.
        /// </summary>
        private Hashtable m_CardSearchCallbacks = new Hashtable();

        public CardUtil()
        {

        }

        public static CardUtil GetInstance()
        {
            if (CardUtil.instance == null)
            {
                CardUtil.instance = new CardUtil();
            }
            return CardUtil.instance;
        }

        /// <summary>
        /// Registers one callback per supported ECardOption. Calling Init a second time throws,
        /// because Hashtable.Add rejects duplicate keys. Options missing from this table are not
        /// errors: GetCardInner treats them as matching nothing.
        /// </summary>
        public void Init()
        {
            m_CardSearchCallbacks.Add(ECardOption.Caster, new CardSearchCallback(OnCaster));
            m_CardSearchCallbacks.Add(ECardOption.CasterOpposite, new CardSearchCallback(OnCasterOpposite));
            m_CardSearchCallbacks.Add(ECardOption.All, new CardSearchCallback(OnAll));
            m_CardSearchCallbacks.Add(ECardOption.CasterHero, new CardSearchCallback(OnCasterHero));
            m_CardSearchCallbacks.Add(ECardOption.CasterOpponentHero, new CardSearchCallback(OnCasterOpponentHero));
            m_CardSearchCallbacks.Add(ECardOption.Slot1, new CardSearchCallback(OnSlot1));
            m_CardSearchCallbacks.Add(ECardOption.Slot2, new CardSearchCallback(OnSlot2));
            m_CardSearchCallbacks.Add(ECardOption.Slot3, new CardSearchCallback(OnSlot3));
            m_CardSearchCallbacks.Add(ECardOption.Slot4, new CardSearchCallback(OnSlot4));
            m_CardSearchCallbacks.Add(ECardOption.Slot5, new CardSearchCallback(OnSlot5));
            m_CardSearchCallbacks.Add(ECardOption.Slot6, new CardSearchCallback(OnSlot6));
            m_CardSearchCallbacks.Add(ECardOption.StackTop, new CardSearchCallback(OnStackTop));
            m_CardSearchCallbacks.Add(ECardOption.EquipTarget, new CardSearchCallback(OnEquipTarget));
            m_CardSearchCallbacks.Add(ECardOption.Equips, new CardSearchCallback(OnEquips));
            m_CardSearchCallbacks.Add(ECardOption.IsValidCardTarget, new CardSearchCallback(OnIsValidCardTarget));
            m_CardSearchCallbacks.Add(ECardOption.IsValidCardTargetOpposite, new CardSearchCallback(OnIsValidCardTargetOpposite));
        }

        /// <summary>
        /// Returns the number of matching cards. It also adds them to cardList when that list is
        /// not null, so passing null makes this a pure count. A maxCount of 0 or less means no
        /// limit. Both Caster and All visit the caster and then the opponent. Only the caster's
        /// pass includes the shared stack zone, so it is searched once. Example: with maxCount 3,
        /// if the caster's zones already yield 3 matches, the opponent is skipped.
        /// </summary>
        public static int SearchCards(Fighter caster, Card casterCard, CardOption cardOption, SkillEffectData skillEffectData, object stackArg, List<Card> cardList, int maxCount = 0)
        {
            int totalCount = 0;
            if (cardOption.m_FighterOption == EFighterOption.Caster || cardOption.m_FighterOption == EFighterOption.All)
            {
                SearchCardsOfFighter(caster, casterCard, cardOption, skillEffectData, stackArg, cardList, maxCount, ref totalCount, caster, true);
                if (maxCount <= 0 || totalCount < maxCount)
                {
                    SearchCardsOfFighter(caster, casterCard, cardOption, skillEffectData, stackArg, cardList, maxCount, ref totalCount, caster.GetOpponent(), false);
                }
            }
            else
            {
                // Any other fighter option is resolved to a single fighter. If it resolves to
                // null, nothing is searched and 0 is returned.
                Fighter whose = FighterUtil.GetFighter(caster, casterCard, cardOption.m_FighterOption, skillEffectData, stackArg);
                if (whose != null)
                {
                    SearchCardsOfFighter(caster, casterCard, cardOption, skillEffectData, stackArg, cardList, maxCount, ref totalCount, whose, true);
                }
            }
            return totalCount;
        }

        /// <summary>
        /// Searches whose's zones in a fixed order: library, hand, mana, battle, graveyard, then
        /// the scene's stack zone. When maxCount is limiting, the order decides which cards fill
        /// the limit first. The stack zone is searched whenever includeSceneZone is set, whatever
        /// the m_CardZone bits. IsValidCard_Inner then drops its cards if m_CardZone is nonzero and
        /// lacks the stack zone's type.
        /// </summary>
        private static void SearchCardsOfFighter(Fighter caster, Card casterCard, CardOption cardOption, SkillEffectData skillEffectData, object stackArg, List<Card> cardList, int maxCount, ref int totalCount, Fighter whose, bool includeSceneZone)
        {
            if (whose == null)
            {
                return;
            }

            // Counting-only shortcut for a hidden hand with no type or color filter. The whole
            // hand size is added without testing any card, so the id, level, flag and other
            // filters are not applied. The method also returns before reaching the stack zone.
            if (cardList == null                    // 只用于计数。
                && cardOption.m_CardZone == (uint)ECardZone.Hand        // 牌区仅为手牌区。
                && !whose.m_HandZone.m_IsLocalFighterCanSee             // 对方不可见手牌。
                && cardOption.m_CardType == 0                           // 没有指定类型。
                && cardOption.m_CardColor == 0)                         // 没有指定颜色。
            {// 直接返回对方手牌数
                totalCount += whose.m_HandZone.GetCardCount();
                return;
            }
            // Same counting-only shortcut for a hidden library. Its full card count is added and
            // the stack zone is skipped.
            if (cardList == null                    // 只用于计数。
                && cardOption.m_CardZone == (uint)ECardZone.Library     // 牌区仅为牌库。
                && !whose.m_LibraryZone.m_IsLocalFighterCanSee          // 对方不可见牌库。
                && cardOption.m_CardType == 0                           // 没有指定类型。
                && cardOption.m_CardColor == 0)                         // 没有指定颜色。
            {// 直接返回对方牌库数
                totalCount += whose.m_LibraryZone.GetCardCount();
                return;
            }

            // m_CardZone is a bitmask of ECardZone values, so several zones can be searched in one
            // call. After each zone, the search stops once totalCount reaches a positive maxCount.
            if ((cardOption.m_CardZone & (uint)ECardZone.Library) > 0)
            {
                SearchCardsOfCardZone(caster, casterCard, cardOption, skillEffectData, stackArg, cardList, maxCount, ref totalCount, whose.m_LibraryZone);
                if (maxCount > 0 && totalCount >= maxCount)
                {
                    return;
                }
            }
            if ((cardOption.m_CardZone & (uint)ECardZone.Hand) > 0)
            {
                SearchCardsOfCardZone(caster, casterCard, cardOption, skillEffectData, stackArg, cardList, maxCount, ref totalCount, whose.m_HandZone);
                if (maxCount > 0 && totalCount >= maxCount)
                {
                    return;
                }
            }
            if ((cardOption.m_CardZone & (uint)ECardZone.Mana) > 0)
            {
                SearchCardsOfCardZone(caster, casterCard, cardOption, skillEffectData, stackArg, cardList, maxCount, ref totalCount, whose.m_ManaZone);
                if (maxCount > 0 && totalCount >= maxCount)
                {
                    return;
                }
            }
            if ((cardOption.m_CardZone & (uint)ECardZone.Battle) > 0)
            {
                SearchCardsOfCardZone(caster, casterCard, cardOption, skillEffectData, stackArg, cardList, maxCount, ref totalCount, whose.m_BattleZone);
                if (maxCount > 0 && totalCount >= maxCount)
                {
                    return;
                }
            }
            if ((cardOption.m_CardZone & (uint)ECardZone.Graveyard) > 0)
            {
                SearchCardsOfCardZone(caster, casterCard, cardOption, skillEffectData, stackArg, cardList, maxCount, ref totalCount, whose.m_GraveyardZone);
                if (maxCount > 0 && totalCount >= maxCount)
                {
                    return;
                }
            }
            if (includeSceneZone)
            {
                SearchCardsOfCardZone(caster, casterCard, cardOption, skillEffectData, stackArg, cardList, maxCount, ref totalCount, whose.GetScene().m_StackZone);
            }
        }

        /// <summary>
        /// Tests each card in cardZone in index order and skips empty (null) positions. Matches are
        /// counted, and collected when cardList is not null. The method returns as soon as
        /// totalCount reaches a positive maxCount. totalCount is shared by reference, so the limit
        /// counts matches across all zones and both fighters.
        /// </summary>
        public static void SearchCardsOfCardZone(Fighter caster, Card casterCard, CardOption cardOption, SkillEffectData skillEffectData, object stackArg, List<Card> cardList, int maxCount, ref int totalCount, CardZone cardZone)
        {
            for (int cardIndex = 0; cardIndex < cardZone.GetCardCount(); ++cardIndex)
            {
                Card targetCard = cardZone.GetCardByIndex(cardIndex);
                if (targetCard != null)
                {
                    if (IsValidCard(caster, casterCard, targetCard, cardOption, skillEffectData, stackArg))
                    {
                        ++totalCount;
                        if (cardList != null)
                        {
                            cardList.Add(targetCard);
                        }
                        if (maxCount > 0 && totalCount >= maxCount)
                        {
                            return;
                        }
                    }
                    // In the battle zone, each creature's equipped weapons are tested too, even
                    // when the creature itself failed. A matching weapon under a non-matching
                    // creature still counts. The direct cast requires every card in a Battle zone
                    // to be a CreatureCard.
                    if (cardZone.m_CardZoneType == ECardZone.Battle)
                    {// 生物卡额外检测装备卡
                        CreatureCard creatureCard = (CreatureCard)targetCard;
                        // Weapon slots run from 0 to GetMaxWeaponCount()-1. Empty slots are null
                        // and are skipped.
                        for (int weaponIndex = 0; weaponIndex < creatureCard.GetMaxWeaponCount(); ++weaponIndex)
                        {
                            Card weaponCard = creatureCard.m_Weapons[weaponIndex];
                            if (weaponCard != null &&
                                IsValidCard(caster, casterCard, weaponCard, cardOption, skillEffectData, stackArg))
                            {
                                ++totalCount;
                                if (cardList != null)
                                {
                                    cardList.Add(weaponCard);
                                }
                                if (maxCount > 0 && totalCount >= maxCount)
                                {
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stores targetCard on the singleton before running the checks and clears it afterwards.
        /// Callbacks for IsValidCardTarget options, if reached during the check, can then see the
        /// card under test. Outside this call the field is null.
        /// </summary>
        public static bool IsValidCard(Fighter caster, Card casterCard, Card targetCard, CardOption cardOption, SkillEffectData skillEffectData = null, object stackArg = null)
        {
            GetInstance().m_IsValidCardTarget = targetCard;
            bool ret = IsValidCard_Inner(caster, casterCard, targetCard, cardOption, skillEffectData, stackArg);
            GetInstance().m_IsValidCardTarget = null;
            return ret;
        }

        /// <summary>
        /// Applies the filters in order and returns false at the first one that fails. It returns
        /// true only if every active filter passes. The Caster, CasterHero and CasterOpponentHero
        /// options return at once from an identity test and skip every later filter. CasterOpposite
        /// checks position and then continues through the other filters. Any other m_CardOption
        /// adds no card-direction constraint here.
        /// </summary>
        public static bool IsValidCard_Inner(Fighter caster, Card casterCard, Card targetCard, CardOption cardOption, SkillEffectData skillEffectData, object stackArg)
        {
            if (targetCard == null || cardOption == null)
            {
                return false;
            }

            // 卡片指向
            if (cardOption.m_CardOption == ECardOption.Caster)
            {
                return casterCard == targetCard;
            }
            else if (cardOption.m_CardOption == ECardOption.CasterOpposite)
            {
                // CasterOpposite needs casterCard to sit in a zone. A caster outside the battle
                // zone matches nothing.
                if (casterCard.GetCardZone().GetCardZoneType() != ECardZone.Battle)
                {
                    return false;
                }
                // A negative slot index means casterCard is not in a battle slot.
                int slotIndex = casterCard.GetCardZone().GetSlotIndex(casterCard);
                if (slotIndex < 0)
                {
                    return false;
                }
                // The target must be the card in the same slot index of the opponent's battle
                // zone. For example, a caster in slot 2 matches only the opponent's slot-2 card.
                if (casterCard.m_Controler.GetOpponent().m_BattleZone.GetCardByIndex(slotIndex) != targetCard)
                {
                    return false;
                }
            }
            else if (cardOption.m_CardOption == ECardOption.CasterHero)
            {
                return targetCard == casterCard.m_Controler.GetHeroCard();
            }
            else if (cardOption.m_CardOption == ECardOption.CasterOpponentHero)
            {
                return targetCard == casterCard.m_Controler.GetOpponent().GetHeroCard();
            }

            // 玩家指向
            if (cardOption.m_FighterOption != EFighterOption.Caster && cardOption.m_FighterOption != EFighterOption.All)
            {
                // Ownership filter for fighter options other than Caster and All. Those two apply
                // no controller or owner restriction here.
                Fighter whose = FighterUtil.GetFighter(caster, casterCard, cardOption.m_FighterOption, skillEffectData, stackArg);
                // With no control bits set, whose must control the target, but a null whose lets
                // every card pass. With bits set, Control requires whose to be the controller and
                // Own requires whose to be the owner. Both bits require both.
                if (cardOption.m_ControlOption == 0)
                {// 默认控制权
                    if (whose != null && whose != targetCard.m_Controler)
                    {
                        return false;
                    }
                }
                else
                {// 按照要求的控制权
                    if ((cardOption.m_ControlOption & (uint)EControlType.Control) > 0)
                    {// 要求控制权
                        if (whose != targetCard.m_Controler)
                        {
                            return false;
                        }
                    }
                    if ((cardOption.m_ControlOption & (uint)EControlType.Own) > 0)
                    {// 要求所有权
                        if (whose != targetCard.m_Owner)
                        {
                            return false;
                        }
                    }
                }
            }

            // A nonzero zone mask rejects cards that are in no zone, and cards whose zone type
            // shares no bit with the mask. A zero mask accepts cards in any zone or none.
            if (cardOption.m_CardZone != 0)
            {
                if (targetCard.GetCardZone() == null)
                {
                    return false;
                }
                if ((cardOption.m_CardZone & (uint)targetCard.GetCardZone().GetCardZoneType()) == 0)
                {
                    return false;
                }
            }

            // Type and color are bitmask tests. A card passes if its value shares any bit with the
            // option, so an option with two type bits accepts a card of either type. A zero option
            // value disables the test.
            if (cardOption.m_CardType != 0 &&
                ((uint)cardOption.m_CardType & (uint)targetCard.GetCardData().GetType()) == 0)
            {
                return false;
            }

            if (cardOption.m_CardColor != 0 &&
                ((uint)cardOption.m_CardColor & (uint)targetCard.GetCardData().GetColor()) == 0)
            {
                return false;
            }

            // A card id of 0 or less means any card; a positive id requires an exact match.
            if (cardOption.m_CardId > 0 && cardOption.m_CardId != targetCard.GetCardData().GetId())
            {
                return false;
            }

            // The comparison value is computed at check time by NumberUtil from the caster and
            // skill context. The card's level is then compared with it. Example: GreaterEqual with
            // a computed 3 accepts a level-4 card and rejects a level-2 card.
            if (cardOption.m_LevelCompare != null)
            {
                int value = NumberUtil.GetInstance().GetValue(cardOption.m_LevelCompare, caster, casterCard, skillEffectData, stackArg);
                if (!CompareInt(targetCard.GetCardData().GetLevel().m_Value, cardOption.m_LevelCompare.m_CompareType, value))
                {
                    return false;
                }
            }

            // Power, and life below, are checked only for creature cards. Non-creature cards pass
            // these two filters untouched.
            if (cardOption.m_PowerCompare != null)
            {
                CreatureCard targetCreatureCard = targetCard.ToCreatureCard();
                if (targetCreatureCard != null)
                {
                    int value = NumberUtil.GetInstance().GetValue(cardOption.m_PowerCompare, caster, casterCard, skillEffectData, stackArg);
                    if (!CompareInt(targetCreatureCard.m_Power, cardOption.m_PowerCompare.m_CompareType, value))
                    {
                        return false;
                    }
                }
            }

            if (cardOption.m_LifeCompare != null)
            {
                CreatureCard targetCreatureCard = targetCard.ToCreatureCard();
                if (targetCreatureCard != null)
                {
                    int value = NumberUtil.GetInstance().GetValue(cardOption.m_LifeCompare, caster, casterCard, skillEffectData, stackArg);
                    if (!CompareInt(targetCreatureCard.m_Life, cardOption.m_LifeCompare.m_CompareType, value))
                    {
                        return false;
                    }
                }
            }

            // 槽位关系
            if (cardOption.m_SlotOption != null)
            {
                // Delegates to IsValidSlotRelation. A non-null slot option that resolves to
                // anything but exactly one slot rejects every card.
                if (!IsValidSlotRelation(caster, casterCard, targetCard, cardOption.m_SlotOption, skillEffectData, stackArg))
                {
                    return false;
                }
            }

            // 卡牌标记
            if (cardOption.m_CardFlagCount > 0)
            {
                // Flag checks run only when m_CardFlagCount is positive. The first m_CardFlags
                // entries are evaluated by CardFlagUtil.
                if (!CardFlagUtil.GetInstance().CheckCardFlag(caster, casterCard, targetCard, cardOption.m_CardFlags, skillEffectData, stackArg))
                {
                    return false;
                }
            }

            // 可被指定为目标
            if (s_CheckCardFlag_CanBeTarget)
            {
                // Runs only while the static s_CheckCardFlag_CanBeTarget is set by the caller.
                if (!FightUtil.IsCardCanBeTarget(caster, casterCard, targetCard, skillEffectData))
                {
                    return false;
                }
            }

            // 系统标记
            if (cardOption.m_SndTypeCount > 0)
            {
                // A creature's live GetSndType() is used; other cards use the value from their
                // card data. A target value of 0 or less never matches. Otherwise it must equal
                // one of the first m_SndTypeCount entries.
                bool found = false;
                CreatureCard targetCreatureCard = targetCard.ToCreatureCard();
                int targetCardSndType = targetCreatureCard != null ? targetCreatureCard.GetSndType() : targetCard.GetCardData().m_SndType;
                if (targetCardSndType > 0)
                {
                    for (int index = 0; index < cardOption.m_SndTypeCount; ++index)
                    {
                        if (targetCardSndType == cardOption.m_SndTypes[index])
                        {
                            found = true;
                            break;
                        }
                    }
                }
                if (!found)
                {
                    return false;
                }
            }

            // 特殊能力判定
            if (cardOption.m_SpecialAbilitys != null)
            {
                // A non-null ability array rejects every non-creature. A creature passes if it has
                // any one of the listed abilities. An empty array rejects all cards, because found
                // stays false.
                CreatureCard targetCreatureCard = targetCard.ToCreatureCard();
                if (targetCreatureCard == null)
                {
                    return false;
                }
                bool found = false;
                for (int index = 0; index < cardOption.m_SpecialAbilitys.Length; ++index)
                {
                    if (targetCreatureCard.HasSpecialAbility(cardOption.m_SpecialAbilitys[index]))
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Resolves slotOption to slots through SlotUtil and requires exactly one. The target's
        /// position is then compared with that slot. Relation None returns true right after the
        /// single-slot check and skips the fighter check. Relations not handled below also return
        /// true.
        /// </summary>
        public static bool IsValidSlotRelation(Fighter caster, Card casterCard, Card targetCard, SlotOption slotOption, SkillEffectData skillEffectData, object stackArg)
        {
            if (slotOption == null)
            {
                return false;
            }
            List<int> slots = new List<int>();
            if (!SlotUtil.GetSlots(caster, casterCard, slotOption, skillEffectData, stackArg, ref slots, true))
            {
                return false;
            }
            if (slots.Count != 1)
            {// 必须指向一个槽位
                return false;
            }

            if (slotOption.m_SlotRelationOption == ESlotRelationOption.None)
            {
                return true;
            }

            // A slot value packs fighterIndex * 10 + slotIndex. For example, 13 gives fighter 1,
            // slot 3. The target's own slot index comes from its zone and is negative when the
            // card is not in a slot.
            int slotIndex = slots[0] % 10;
            int slotFighterIndex = slots[0] / 10;
            int targetCardSlotIndex = targetCard.GetCardZone().GetSlotIndex(targetCard);
            if (slotIndex < 0 || targetCardSlotIndex < 0)
            {
                return false;
            }

            Scene m_Scene = caster.GetScene();
            Fighter slotFighter = null;
            // SlotControler limits the target to the fighter encoded in the slot value. Other
            // non-Caster/All options resolve a fighter through FighterUtil. Caster and All leave
            // slotFighter null, so no controller check is made.
            if (slotOption.m_FighterOption != EFighterOption.Caster && slotOption.m_FighterOption != EFighterOption.All)
            {
                if (slotOption.m_FighterOption == EFighterOption.SlotControler)
                {
                    slotFighter = m_Scene.GetFighterByIndex(slotFighterIndex);
                    if (slotFighter == null)
                    {
                        return false;
                    }
                }
                else
                {
                    slotFighter = FighterUtil.GetFighter(caster, casterCard, slotOption.m_FighterOption, skillEffectData, stackArg);
                    if (slotFighter == null)
                    {
                        return false;
                    }
                }
            }

            if (slotFighter != null && targetCard.m_Controler != slotFighter)
            {
                return false;
            }

            // Signed relations compare targetSlot minus slot with m_SlotCount. With slot 2 and
            // count 1, Equal accepts target slot 3 but not slot 1 (difference -1). LessEqual
            // accepts every negative difference.
            if (slotOption.m_SlotRelationOption == ESlotRelationOption.Equal)
            {
                if (targetCardSlotIndex - slotIndex != slotOption.m_SlotCount)
                {
                    return false;
                }
            }
            else if (slotOption.m_SlotRelationOption == ESlotRelationOption.GreaterEqual)
            {
                if (targetCardSlotIndex - slotIndex < slotOption.m_SlotCount)
                {
                    return false;
                }
            }
            else if (slotOption.m_SlotRelationOption == ESlotRelationOption.LessEqual)
            {
                if (targetCardSlotIndex - slotIndex > slotOption.m_SlotCount)
                {
                    return false;
                }
            }
            else if (slotOption.m_SlotRelationOption == ESlotRelationOption.UnsignedEqual)
            {
                // Unsigned relations use the absolute distance. With slot 2 and count 1,
                // UnsignedEqual accepts both slot 1 and slot 3.
                if (Mathf.Abs(targetCardSlotIndex - slotIndex) != slotOption.m_SlotCount)
                {
                    return false;
                }
            }
            else if (slotOption.m_SlotRelationOption == ESlotRelationOption.UnsignedGreaterEqual)
            {
                if (Mathf.Abs(targetCardSlotIndex - slotIndex) < slotOption.m_SlotCount)
                {
                    return false;
                }
            }
            else if (slotOption.m_SlotRelationOption == ESlotRelationOption.UnsignedLessEqual)
            {
                if (Mathf.Abs(targetCardSlotIndex - slotIndex) > slotOption.m_SlotCount)
                {
                    return false;
                }
            }
            else if (slotOption.m_SlotRelationOption >= ESlotRelationOption.Face && slotOption.m_SlotRelationOption <= ESlotRelationOption.Opposite)
            {
                // Every relation value from Face to Opposite, in enum order, is handled the same
                // way. The target must be in the same slot index and controlled by a fighter other
                // than the one encoded in the slot.
                if (targetCardSlotIndex != slotIndex)
                {
                    return false;
                }
                if (slotFighterIndex == targetCard.m_Controler.GetFighterIndex())
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Compares value with compareValue using the given operator. Any compareType not listed
        /// returns false, so an unknown operator rejects the card.
        /// </summary>
        public static bool CompareInt(int value, ECompareType compareType, int compareValue)
        {
            switch (compareType)
            {
                case ECompareType.Equal:
                    {
                        return value == compareValue;
                    }
                case ECompareType.NotEqual:
                    {
                        return value != compareValue;
                    }
                case ECompareType.Greater:
                    {
                        return value > compareValue;
                    }
                case ECompareType.GreaterEqual:
                    {
                        return value >= compareValue;
                    }
                case ECompareType.Less:
                    {
                        return value < compareValue;
                    }
                case ECompareType.LessEqual:
                    {
                        return value <= compareValue;
                    }
            }
            return false;
        }

        /// <summary>
        /// Reads only option 0 of the skill effect. It returns false when that option is not a card
        /// option or has no CardOption; otherwise it returns GetCardInner's result. Cards are
        /// appended, so any existing entries in targetCards are kept.
        /// </summary>
        public static bool GetCard(Fighter caster, Card casterCard, SkillEffectData skillEffectData, object stackArg, ref List<Card> targetCards)
        {
            if (skillEffectData.GetOptionType(0) != EOptionType.Card)
            {
                return false;
            }
            CardOption cardOption = skillEffectData.GetCardOption(0);
            if (cardOption == null)
            {
                return false;
            }
            return GetCardInner(caster, casterCard, cardOption, skillEffectData, stackArg, ref targetCards);
        }

        /// <summary>
        /// Adds casterCard with no further filtering. Apart from OnAll, none of these callbacks
        /// runs IsValidCard, so the CardOption's other filters do not apply to what they return.
        /// </summary>
        public static bool OnCaster(Fighter caster, Card casterCard, CardOption cardOption, SkillEffectData skillEffectData, object stackArg, ref List<Card> targetCards)
        {
            targetCards.Add(casterCard);
            return true;
        }

        /// <summary>
        /// Adds the card facing the caster in the opponent's battle zone, if there is one.
        /// </summary>
        public static bool OnCasterOpposite(Fighter caster, Card casterCard, CardOption cardOption, SkillEffectData skillEffectData, object stackArg, ref List<Card> targetCards)
        {
            Card oppositeCard = GetOppositeCard(casterCard);
            if (oppositeCard != null)
            {
                targetCards.Add(oppositeCard);
            }
            return true;
        }

        /// <summary>
        /// Unlimited search over the selected fighters with all filters applied. Because
        /// m_CardOption is All, IsValidCard_Inner applies no card-direction constraint.
        /// </summary>
        public static bool OnAll(Fighter caster, Card casterCard, CardOption cardOption, SkillEffectData skillEffectData, object stackArg, ref List<Card> targetCards)
        {
            SearchCards(caster, casterCard, cardOption, skillEffectData, stackArg, targetCards, 0);
            return true;
        }

        public static bool OnCasterHero(Fighter caster, Card casterCard, CardOption cardOption, SkillEffectData skillEffectData, object stackArg, ref List<Card> targetCards)
        {
            targetCards.Add(caster.GetHeroCard());
            return true;
        }

        public static bool OnCasterOpponentHero(Fighter caster, Card casterCard, CardOption cardOption, SkillEffectData skillEffectData, object stackArg, ref List<Card> targetCards)
        {
            targetCards.Add(caster.GetOpponent().GetHeroCard());
            return true;
        }

        /// <summary>
        /// index is 0-based, so Slot1 passes 0. For Caster and All, the caster's card in that slot
        /// is added, then the opponent's, giving up to two cards. Otherwise only the resolved
        /// fighter's slot is used. Empty slots add nothing.
        /// </summary>
        private static bool OnSlotX(Fighter caster, Card casterCard, CardOption cardOption, SkillEffectData skillEffectData, object stackArg, ref List<Card> targetCards, int index)
        {
            if (cardOption.m_FighterOption == EFighterOption.Caster || cardOption.m_FighterOption == EFighterOption.All)
            {
                for (int i = 0; i < 2; ++i)
                {
                    bool getMyself = (i == 0);
                    Card targetCard = (getMyself ? caster : caster.GetOpponent()).m_BattleZone.GetCardByIndex(index);
                    if (targetCard != null)
                    {
                        targetCards.Add(targetCard);
                    }
                }
            }
            else
            {
                Fighter whose = FighterUtil.GetFighter(caster, casterCard, cardOption.m_FighterOption, skillEffectData, stackArg);
                if (whose != null)
                {
                    Card targetCard = whose.m_BattleZone.GetCardByIndex(index);
                    if (targetCard != null)
                    {
                        targetCards.Add(targetCard);
                    }
                }
            }
            return true;
        }

        public static bool OnSlot1(Fighter caster, Card casterCard, CardOption cardOption, SkillEffectData skillEffectData, object stackArg, ref List<Card> targetCards)
        {
            return OnSlotX(caster, casterCard, cardOption, skillEffectData, stackArg, ref targetCards, 0);
        }

        public static bool OnSlot2(Fighter caster, Card casterCard, CardOption cardOption, SkillEffectData skillEffectData, object stackArg, ref List<Card> targetCards)
        {
            return OnSlotX(caster, casterCard, cardOption, skillEffectData, stackArg, ref targetCards, 1);
        }

        public static bool OnSlot3(Fighter caster, Card casterCard, CardOption cardOption, SkillEffectData skillEffectData, object stackArg, ref List<Card> targetCards)
        {
            return OnSlotX(caster, casterCard, cardOption, skillEffectData, stackArg, ref targetCards, 2);
        }

        public static bool OnSlot4(Fighter caster, Card casterCard, CardOption cardOption, SkillEffectData skillEffectData, object stackArg, ref List<Card> targetCards)
        {
            return OnSlotX(caster, casterCard, cardOption, skillEffectData, stackArg, ref targetCards, 3);
        }

        public static bool OnSlot5(Fighter caster, Card casterCard, CardOption cardOption, SkillEffectData skillEffectData, object stackArg, ref List<Card> targetCards)
        {
            return OnSlotX(caster, casterCard, cardOption, skillEffectData, stackArg, ref targetCards, 4);
        }

        public static bool OnSlot6(Fighter caster, Card casterCard, CardOption cardOption, SkillEffectData skillEffectData, object stackArg, ref List<Card> targetCards)
        {
            return OnSlotX(caster, casterCard, cardOption, skillEffectData, stackArg, ref targetCards, 5);
        }

        /// <summary>
        /// Adds only the top card of the scene's stack zone, and nothing when the stack is empty.
        /// </summary>
        public static bool OnStackTop(Fighter caster, Card casterCard, CardOption cardOption, SkillEffectData skillEffectData, object stackArg, ref List<Card> targetCards)
        {
            Card card = caster.GetScene().m_StackZone.GetTopCard();
            if (card != null)
            {
                targetCards.Add(card);
            }
            return true;
        }

        /// <summary>
        /// Adds a card only when casterCard is a weapon that has an equip target.
        /// </summary>
        public static bool OnEquipTarget(Fighter caster, Card casterCard, CardOption cardOption, SkillEffectData skillEffectData, object stackArg, ref List<Card> targetCards)
        {
            WeaponCard weaponCard = casterCard.ToWeaponCard();
            if (weaponCard != null && weaponCard.m_EquipTarget != null)
            {
                targetCards.Add(weaponCard.m_EquipTarget);
            }
            return true;
        }

        /// <summary>
        /// Adds every non-null weapon equipped on casterCard when it is a creature; otherwise adds
        /// nothing.
        /// </summary>
        public static bool OnEquips(Fighter caster, Card casterCard, CardOption cardOption, SkillEffectData skillEffectData, object stackArg, ref List<Card> targetCards)
        {
            CreatureCard creatureCard = casterCard.ToCreatureCard();
            if (creatureCard != null)
            {
                for (int index = 0; index < creatureCard.GetMaxWeaponCount(); ++index)
                {
                    if (creatureCard.m_Weapons[index] != null)
                    {
                        targetCards.Add(creatureCard.m_Weapons[index]);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// The table lookup yields null for options Init never registered. In that case the method
        /// returns true with nothing added, so callers cannot tell it apart from an empty result.
        /// Only a callback returning false makes it return false.
        /// </summary>
        public static bool GetCardInner(Fighter caster, Card casterCard, CardOption cardOption, SkillEffectData skillEffectData, object stackArg, ref List<Card> targetCards)
        {
            CardSearchCallback callback = (CardSearchCallback)CardUtil.GetInstance().m_CardSearchCallbacks[cardOption.m_CardOption];
            if (callback != null)
            {
                if (!callback(caster, casterCard, cardOption, skillEffectData, stackArg, ref targetCards))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Expects card to be in a zone. It returns the card in the same slot index of the
        /// controller's opponent's battle zone. It returns null when card is not in a battle slot
        /// or that opposing slot is empty.
        /// </summary>
        public static Card GetOppositeCard(Card card)
        {
            if (card.GetCardZone().GetCardZoneType() == ECardZone.Battle)
            {
                int slotIndex = card.GetCardZone().GetSlotIndex(card);
                if (slotIndex >= 0)
                {
                    return card.m_Controler.GetOpponent().m_BattleZone.GetCardByIndex(slotIndex);
                }
            }
            return null;
        }

        /// <summary>
        /// The card IsValidCard is currently testing. It is set and cleared around each check and
        /// read by the two callbacks below.
        /// </summary>
        private Card m_IsValidCardTarget;
        /// <summary>
        /// Adds the card that IsValidCard is currently testing, so a lookup made while that check
        /// runs can refer to it. Outside such a check the field is null and nothing is added.
        /// </summary>
        public static bool OnIsValidCardTarget(Fighter caster, Card casterCard, CardOption cardOption, SkillEffectData skillEffectData, object stackArg, ref List<Card> targetCards)
        {
            if (CardUtil.GetInstance().m_IsValidCardTarget != null)
            {
                targetCards.Add(CardUtil.GetInstance().m_IsValidCardTarget);
            }
            return true;
        }

        /// <summary>
        /// Adds the card facing the card under test, found with the same-slot rule as
        /// GetOppositeCard, if both exist.
        /// </summary>
        public static bool OnIsValidCardTargetOpposite(Fighter caster, Card casterCard, CardOption cardOption, SkillEffectData skillEffectData, object stackArg, ref List<Card> targetCards)
        {
            if (CardUtil.GetInstance().m_IsValidCardTarget != null)
            {
                Card oppositeCard = GetOppositeCard(CardUtil.GetInstance().m_IsValidCardTarget);
                if (oppositeCard != null)
                {
                    targetCards.Add(oppositeCard);
                }
            }
            return true;
        }
    }
}
