/*
 * Delegate that returns a bool and takes its slots list by ref, so an implementation may replace
 * the caller's list.
 */
using System.Collections.Generic;

namespace GameDll
{
    public delegate bool SlotCallback(Fighter caster, Card casterCard, SlotOption slotOption, SkillEffectData skillEffectData, object stackArg, ref List<int> slots, bool singleSlot);
}
