/*
 * Resolves which board slots a skill's SlotOption targets, encoding each slot as fighter index
 * times 10 plus the slot index within that fighter's zone. Init fills a singleton Hashtable that
 * maps each ESlotOption value to a callback. GetSlots looks up the callback for
 * slotOption.m_SlotOption and lets it append results to the caller's list. The caster-based
 * callbacks pass a base position to CheckSlotRelation when a relation option is set, and it
 * expands that position into related slots through AddSlot, which skips duplicates.
 * IsValidSlotValue, IsValidSlot and RemoveUnEmptySlot decode the same encoding to check or filter
 * positions afterward.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace GameDll
{
    public class SlotUtil
    {
        /// <summary>
        /// Created lazily by GetInstance on its first call, and GetSlots reaches the callback table
        /// only through it.
        /// </summary>
        static SlotUtil instance = null;

        /// <summary>
        /// Maps the int value of each ESlotOption to its SlotCallback. It stays empty until Init
        /// runs, so GetSlots called before Init finds nothing and returns false.
        /// </summary>
        private Hashtable m_SlotCallbacks = new Hashtable();

        public SlotUtil()
        {
        }

        public static SlotUtil GetInstance()
        {
            if (instance == null)
                instance = new SlotUtil();
            return instance;
        }

        /// <summary>
        /// Must run once before GetSlots. Hashtable.Add throws on a duplicate key, so a second call
        /// on the same instance fails at the first entry. Slot0 through Slot5 share OnSlotX, which
        /// derives the slot index from the option value itself.
        /// </summary>
        public void Init()
        {
            m_SlotCallbacks.Add((int)ESlotOption.None, new SlotCallback(OnNone));
            m_SlotCallbacks.Add((int)ESlotOption.Caster, new SlotCallback(OnCaster));
            m_SlotCallbacks.Add((int)ESlotOption.CasterOpposite, new SlotCallback(OnCasterOpposite));
            m_SlotCallbacks.Add((int)ESlotOption.Slot0, new SlotCallback(OnSlotX));
            m_SlotCallbacks.Add((int)ESlotOption.Slot1, new SlotCallback(OnSlotX));
            m_SlotCallbacks.Add((int)ESlotOption.Slot2, new SlotCallback(OnSlotX));
            m_SlotCallbacks.Add((int)ESlotOption.Slot3, new SlotCallback(OnSlotX));
            m_SlotCallbacks.Add((int)ESlotOption.Slot4, new SlotCallback(OnSlotX));
            m_SlotCallbacks.Add((int)ESlotOption.Slot5, new SlotCallback(OnSlotX));
        }

        #region Callback_ESlotOption
        static bool OnNone(
            Fighter caster,
            Card casterCard,
            SlotOption slotOption,
            SkillEffectData skillEffectData,
            object stackArg,
            ref List<int> slots,
            bool singleSlot)
        {
            // A request for one slot cannot be met by a list of empty slots, so it is refused with
            // false.
            if (singleSlot)
                return false;

            // None or All searches both sides, adding the caster's empty slots first and then the
            // opponent's.
            if ((slotOption.m_FighterOption == EFighterOption.None) ||                    //选择场地时的选项
                (slotOption.m_FighterOption == EFighterOption.All))    //检索场地
            {
                GetFighterEmptySlots(caster, slots);
                GetFighterEmptySlots(caster.GetOpponent(), slots);
            }
            else
            {
                Fighter fighter = FighterUtil.GetFighter(caster, casterCard, slotOption.m_FighterOption, skillEffectData, stackArg);
                // When no fighter resolves, the list stays unchanged, yet the method still reports
                // true.
                if (fighter != null)
                    GetFighterEmptySlots(fighter, slots);
            }
            return true;
        }

        static bool OnCaster(
            Fighter caster,
            Card casterCard,
            SlotOption slotOption,
            SkillEffectData skillEffectData,
            object stackArg,
            ref List<int> slots,
            bool singleSlot)
        {
            // A negative position adds nothing, but the method still returns true.
            int slotPosition = casterCard.GetSlotPosition();
            if (slotPosition >= 0)
            {
                // singleSlot skips the relation expansion, so only the caster's own position is
                // returned.
                if (slotOption.m_SlotRelationOption == ESlotRelationOption.None || singleSlot)
                {
                    slots.Add(slotPosition);
                }
                else
                {
                    CheckSlotRelation(
                        caster,
                        casterCard,
                        slotPosition,
                        slotOption,
                        slots
                    );
                }
            }
            return true;
        }

        static bool OnCasterOpposite(
            Fighter caster,
            Card casterCard,
            SlotOption slotOption,
            SkillEffectData skillEffectData,
            object stackArg,
            ref List<int> slots,
            bool singleSlot)
        {
            int curSlot = casterCard.GetCardZone().GetSlotIndex(casterCard);
            if (curSlot >= 0)
            {
                // Keeps the caster's slot index but swaps in the opponent's fighter index; for
                // example, an opponent index of 1 and curSlot 2 give 12.
                int oppPosition = casterCard.m_Controler.GetOpponent().GetFighterIndex() * 10 + curSlot;
                if (oppPosition >= 0)
                {
                    if (slotOption.m_SlotRelationOption == ESlotRelationOption.None || singleSlot)
                    {
                        slots.Add(oppPosition);
                    }
                    else
                    {
                        CheckSlotRelation(
                            caster,
                            casterCard,
                            oppPosition,
                            slotOption,
                            slots
                        );
                    }
                }
            }
            return true;
        }

        static bool OnSlotX(
           Fighter caster,
           Card casterCard,
           SlotOption slotOption,
           SkillEffectData skillEffectData,
           object stackArg,
           ref List<int> slots,
           bool singleSlot)
        {
            if (slotOption.m_FighterOption == EFighterOption.None || slotOption.m_FighterOption == EFighterOption.All)
            {
                // None or All yields one slot per fighter, two in all, so a single-slot request is
                // refused.
                if (singleSlot)
                    return false;

                for (int i = 0; i < 2; i++)
                {
                    Fighter fit = i == 0 ? caster : caster.GetOpponent();
                    // The option's offset from Slot0 is the slot index, so Slot3 gives 3. With
                    // caster index 0 and opponent index 1, this loop adds 3 and then 13.
                    int ssindex = slotOption.m_SlotOption - ESlotOption.Slot0;
                    slots.Add(fit.GetFighterIndex() * 10 + ssindex);
                }
            }
            else
            {
                Fighter fit = FighterUtil.GetFighter(caster, casterCard, slotOption.m_FighterOption, skillEffectData, stackArg);
                // If the option resolves to no fighter, nothing is added, but the result is still
                // true.
                if (fit != null)
                {
                    int ssindex = slotOption.m_SlotOption - ESlotOption.Slot0;
                    slots.Add(fit.GetFighterIndex() * 10 + ssindex);
                }
            }
            return true;
        }
        #endregion

        public static bool GetSlots(
            Fighter caster,
            Card casterCard,
            SlotOption slotOption,
            SkillEffectData skillEffectData,
            object stackArg,
            ref List<int> slots,
            bool singleSlot = false)
        {
            // The Hashtable indexer returns null for a missing key, so an option with no
            // registered callback, or a call before Init, returns false rather than throwing.
            SlotCallback callback = (SlotCallback)(SlotUtil.GetInstance().m_SlotCallbacks[(int)slotOption.m_SlotOption]);
            if (callback == null)
                return false;
            // slots is passed by ref so the callback appends to the caller's list, and the
            // returned bool is the callback's own success flag.
            return callback(
                caster,
                casterCard,
                slotOption,
                skillEffectData,
                stackArg,
                ref slots,
                singleSlot);
        }

        public static void GetFighterEmptySlots(Fighter fighter, List<int> slots)
        {
            // Checks every slot index of the fighter's battle zone and appends the encoded
            // position of each empty one in ascending order, without checking for entries already
            // in the list.
            for (int i = 0; i < CardZone.MAX_SLOT_COUNT; i++)
            {
                if (fighter.m_BattleZone.IsEmptySlot(i))
                {
                    slots.Add(fighter.GetFighterIndex() * 10 + i);
                }
            }
        }

        /// <summary>
        /// Accepts fighter 0 or 1 and slots 0..MAX_SLOT_COUNT - 1.
        /// </summary>
        public static bool IsValidSlotValue(int slotValue)
        {
            // Decodes 14 into fighter 1, slot 4. A negative value such as -3 decodes to fighter 0,
            // slot -3 under C# truncating division and is then rejected by the slot check.
            int fIndex = slotValue / 10;
            int ssIndex = slotValue % 10;
            if ((fIndex != 0 && fIndex != 1) ||
                 ssIndex < 0 || ssIndex >= CardZone.MAX_SLOT_COUNT)
                return false;
            return true;
        }

        public static bool IsValidSlot(Fighter caster, Card casterCard, int slotValue,
            SlotOption slotOption, SkillEffectData skillEffectData, object stackArg = null)
        {
            if (!IsValidSlotValue(slotValue))
                return false;

            // None or All accepts either side once the encoding is valid. Otherwise, the fighter
            // encoded in the slot must be the same object the option resolves to.
            if (slotOption.m_FighterOption == EFighterOption.None || slotOption.m_FighterOption == EFighterOption.All)
                return true;

            int fIndex = slotValue / 10;
            Scene scene = caster.GetScene();
            Fighter fighter = scene.GetFighterByIndex(fIndex);
            if (FighterUtil.GetFighter(caster, casterCard, slotOption.m_FighterOption,
                                       skillEffectData, stackArg) != fighter)
                return false;
            return true;
        }

        public static void CheckSlotRelation(
            Fighter caster,
            Card casterCard,
            int slotPosition,
            SlotOption slotOption,
            List<int> slots)
        {
            // With no relation, the position itself is the only result, and it is added without
            // duplication.
            if (slotOption.m_SlotRelationOption == ESlotRelationOption.None)
            {
                AddSlot(slots, slotPosition);
                return;
            }

            Scene scene = caster.GetScene();

            Fighter fighter = null;
            bool tryleFighter = false;
            // tryleFighter makes each relation loop below visit scene.m_Fighters[0] and [1] in
            // turn. Otherwise, only the single resolved fighter is used, and the loop stops after
            // its first pass.
            if (slotOption.m_FighterOption == EFighterOption.None || slotOption.m_FighterOption == EFighterOption.All)
            {
                tryleFighter = true;
            }
            else
            {
                // Unlike the callbacks, this resolves the fighter with null skillEffectData and
                // stackArg. If nothing resolves, no slots are added.
                fighter = FighterUtil.GetFighter(
                    caster,
                    casterCard,
                    slotOption.m_FighterOption,
                    null,
                    null);
                if (fighter == null)
                    return;
            }

            // Only the Opposite relation uses cfindex. The other relations rebuild positions from
            // each looped fighter's index and cssindex.
            int cfindex = slotPosition / 10;
            int cssindex = slotPosition % 10;
            if (slotOption.m_SlotRelationOption == ESlotRelationOption.Equal)
            {
                for (int f = 0; f < 2; f++)
                {
                    if (tryleFighter)
                        fighter = scene.m_Fighters[f];
                    else
                    {
                        if (f == 1)
                            break;
                    }

                    // Exact offset: cssindex 1 with m_SlotCount 2 picks slot 3, and a negative
                    // count picks a slot to the left. A target outside 0..MAX_SLOT_COUNT-1 adds
                    // nothing.
                    int tss = cssindex + slotOption.m_SlotCount;
                    if (tss >= 0 && tss < CardZone.MAX_SLOT_COUNT)
                    {
                        AddSlot(slots, fighter.GetFighterIndex() * 10 + tss);
                    }
                }

            }
            else if (slotOption.m_SlotRelationOption == ESlotRelationOption.GreaterEqual)
            {
                for (int f = 0; f < 2; f++)
                {
                    if (tryleFighter)
                        fighter = scene.m_Fighters[f];
                    else
                    {
                        if (f == 1)
                            break;
                    }
                    //以卡为基准向右find
                    for (int i = 0; i < CardZone.MAX_SLOT_COUNT; i++)
                    {
                        // Walking i over every offset visits each slot once, starting at the
                        // card's slot and wrapping past the end to the lower indices.
                        int tss = (cssindex + i) % (int)CardZone.MAX_SLOT_COUNT;
                        //tss在合理范围内且与cssindex的差值>=slotOption.m_SlotCount,添加
                        if (tss >= 0 && tss < CardZone.MAX_SLOT_COUNT && tss - cssindex >= slotOption.m_SlotCount)
                        {
                            // Wrapped slots below cssindex give a negative difference. So with
                            // cssindex 1 and m_SlotCount 2, only slots 3 and above are added.
                            AddSlot(slots, fighter.GetFighterIndex() * 10 + tss);
                        }
                    }
                }
            }
            else if (slotOption.m_SlotRelationOption <= ESlotRelationOption.LessEqual)
            {
                for (int f = 0; f < 2; f++)
                {
                    if (tryleFighter)
                        fighter = scene.m_Fighters[f];
                    else
                    {
                        if (f == 1)
                            break;
                    }
                    //以卡为基准向右find
                    for (int i = 0; i < CardZone.MAX_SLOT_COUNT; i++)
                    {
                        // The raw, signed difference is compared here, so wrapped slots left of
                        // the card give negative values and pass for any non-negative m_SlotCount.
                        // With cssindex 3, slot 0 gives -3 and is added.
                        int tss = (cssindex + i) % (int)CardZone.MAX_SLOT_COUNT;
                        //tss在合理范围内且与cssindex的差值<=slotOption.m_SlotCount,添加
                        if (tss >= 0 && tss < CardZone.MAX_SLOT_COUNT && tss - cssindex <= slotOption.m_SlotCount)
                        {
                            AddSlot(slots, fighter.GetFighterIndex() * 10 + tss);
                        }
                    }
                }
            }
            else if (slotOption.m_SlotRelationOption == ESlotRelationOption.UnsignedEqual)
            {
                for (int f = 0; f < 2; f++)
                {
                    if (tryleFighter)
                        fighter = scene.m_Fighters[f];
                    else
                    {
                        if (f == 1)
                            break;
                    }
                    //以卡为基准向右find
                    for (int i = 0; i < CardZone.MAX_SLOT_COUNT; i++)
                    {
                        // Math.Abs makes the check symmetric. cssindex 2 with m_SlotCount 1 adds
                        // slots 1 and 3, and m_SlotCount 0 adds only the card's own slot.
                        int tss = (cssindex + i) % (int)CardZone.MAX_SLOT_COUNT;
                        //tss在合理范围内且与cssindex的差值的绝对值==slotOption.m_SlotCount,添加
                        if (tss >= 0 && tss < CardZone.MAX_SLOT_COUNT && Math.Abs(tss - cssindex) == slotOption.m_SlotCount)
                        {
                            AddSlot(slots, fighter.GetFighterIndex() * 10 + tss);
                        }
                    }
                }
            }
            else if (slotOption.m_SlotRelationOption == ESlotRelationOption.UnsignedGreaterEqual)
            {
                for (int f = 0; f < 2; f++)
                {
                    if (tryleFighter)
                        fighter = scene.m_Fighters[f];
                    else
                    {
                        if (f == 1)
                            break;
                    }
                    //以卡为基准向右find
                    for (int i = 0; i < CardZone.MAX_SLOT_COUNT; i++)
                    {
                        int tss = (cssindex + i) % (int)CardZone.MAX_SLOT_COUNT;
                        //tss在合理范围内且与cssindex的差值的绝对值>=slotOption.m_SlotCount,添加
                        if (tss >= 0 && tss < CardZone.MAX_SLOT_COUNT && Math.Abs(tss - cssindex) >= slotOption.m_SlotCount)
                        {
                            // With cssindex 2 and m_SlotCount 2, slot 0 and any slots from 4
                            // upward are added, while slots 1, 2 and 3 are skipped.
                            AddSlot(slots, fighter.GetFighterIndex() * 10 + tss);
                        }
                    }
                }
            }
            else if (slotOption.m_SlotRelationOption <= ESlotRelationOption.UnsignedLessEqual)
            {
                for (int f = 0; f < 2; f++)
                {
                    if (tryleFighter)
                        fighter = scene.m_Fighters[f];
                    else
                    {
                        if (f == 1)
                            break;
                    }
                    //以卡为基准向右find
                    for (int i = 0; i < CardZone.MAX_SLOT_COUNT; i++)
                    {
                        int tss = (cssindex + i) % (int)CardZone.MAX_SLOT_COUNT;
                        //tss在合理范围内且与cssindex的差值的绝对值<=slotOption.m_SlotCount,添加
                        if (tss >= 0 && tss < CardZone.MAX_SLOT_COUNT && Math.Abs(tss - cssindex) <= slotOption.m_SlotCount)
                        {
                            // Keeps a window around the card: cssindex 2 with m_SlotCount 1 adds
                            // slots 1, 2 and 3.
                            AddSlot(slots, fighter.GetFighterIndex() * 10 + tss);
                        }
                    }
                }
            }
            else if (slotOption.m_SlotRelationOption == ESlotRelationOption.Opposite)
            {
                // Flips fighter index 0 to 1 and 1 to 0 while keeping the slot, so 13 becomes 3.
                // This branch ignores both tryleFighter and the resolved fighter.
                int oppo = (cfindex + 1) % 2;
                int ssIndex = oppo * 10 + cssindex;
                AddSlot(slots, ssIndex);
            }
        }

        /// <summary>
        /// The linear scan keeps the list free of repeats, so overlapping results from several
        /// relation calls are stored once.
        /// </summary>
        public static void AddSlot(List<int> slots, int slotPosition)
        {
            for (int i = 0; i < slots.Count; i++)
            {
                if (slots[i] == slotPosition)
                    return;
            }
            slots.Add(slotPosition);
        }

        public static void RemoveUnEmptySlot(Scene scene, List<int> slots)
        {
            // Iterates from the end so that RemoveAt shifts only entries that have already been
            // checked.
            for (int i = slots.Count - 1; i >= 0; i--)
            {
                int fIndex = slots[i] / 10;
                int ssIndex = slots[i] % 10;

                Fighter fighter = scene.GetFighterByIndex(fIndex);
                // Positions whose fighter index matches no fighter in the scene are also dropped.
                if (fighter == null)
                {
                    slots.RemoveAt(i);
                    continue;
                }

                // An occupied slot is removed, leaving only positions that are still free on the
                // battle zone.
                if (fighter.m_BattleZone.IsEmptySlot(ssIndex) == false)
                    slots.RemoveAt(i);
            }
        }
    }
}
