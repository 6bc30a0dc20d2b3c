using System;

namespace GameDll
{
    /// <summary>
    /// Codes are sparse but grouped. Slot0 to Slot6 are 0x1e to 0x24 in order, and Top, Bottom and
    /// Random are 10001 to 10003.
    /// </summary>
    public enum ESlotOption
    {
        None = 0,
        Caster = 1,
        CasterOpposite = 2,
        AllEmpty = 3,
        Target = 0xa,
        Slot0 = 0x1e,
        Slot1 = 0x1f,
        Slot2 = 0x20,
        Slot3 = 0x21,
        Slot4 = 0x22,
        Slot5 = 0x23,
        Slot6 = 0x24,
        EmptySlotHasOpposite1 = 0x33,
        CurrentSkillEffectTarget = 0x65,
        TriggerSlot = 0x3ea,
        TriggerSlotToBattle = 0x3eb,
        TriggerCardSlot = 0x3f3,
        Record = 0x4b1,
        RandomEmptySlot = 0x7d1,
        RandomEmptySlotHasOpposite = 0x7d2,
        Top = 0x2711,
        Bottom = 0x2712,
        Random = 0x2713
    }
}
