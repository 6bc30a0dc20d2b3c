/*
 * Skill effect codes, grouped by range. Changes to a value come in Add, Dec, Set triples at
 * consecutive codes: AddMana 11, DecMana 12 and SetMana 13, then Xiuwei at 0x15 to 0x17 and
 * creature life at 0x41b to 0x41d. These codes are numbered apart from EScenePacket, so SearchCard
 * here is 0x29 while the scene message with that name is 0x439.
 */
namespace GameDll
{
    public enum ESkillEffect
    {
        None,
        AddMana = 11,
        DecMana = 12,
        SetMana = 13,
        AddXiuwei = 0x15,
        DecXiuwei = 0x16,
        SetXiuwei = 0x17,
        Draw = 0x1f,
        SearchCard = 0x29,
        SortCard = 0x2d,
        SeeCard = 0x2e,
        Shuffle = 0x33,
        RecordRandomCard = 0x3d,
        Win = 0x6f,
        AllCreatureMoveRight = 0x79,
        SelectCard = 0x3e8,
        MoveCard = 0x3e9,
        KillCreature = 0x3ea,
        CreatureAddLife = 0x41b,
        CreatureDecLife = 0x41c,
        CreatureSetLife = 0x41d,
        GetSpecialAbility = 0x425,
        LostSpecialAbility = 0x426,
        GetTriggerSkill = 0x427,
        RemoveSpecialAbility = 0x428,
        AddPower = 0x42f,
        DecPower = 0x430,
        SetSndType = 0x439,
        CreateToken = 0x44d,
        ChangeToToken = 0x44e,
        EquipToken = 0x44f,
        ResetUseSkillCount = 0x457,
        RecordCardNumber = 0x4b1,
        Attack = 0x515,
        SwapSlot = 0x579,
        RemoveToBattleTrigger = 0x5dd,
        ChangeTargetCard = 0x5de,
        CopyActiveSkill = 0x641,
        /// <summary>
        /// TargetBewteen through EquipTarget fill 0x7d1 to 0x7df with no gaps.
        /// </summary>
        TargetBewteen = 0x7d1,
        TargetFirstAttack = 0x7d2,
        MaxAttack = 0x7d3,
        SmallAttack = 0x7d4,
        MaxLvl = 0x7d5,
        SmallLvl = 0x7d6,
        MaxLife = 0x7d7,
        SmallLife = 0x7d8,
        LeftSlot = 0x7d9,
        RightSlot = 0x7da,
        OnChange = 0x7db,
        MaxOppent = 0x7dc,
        MaxSelf = 0x7dd,
        NoAttak = 0x7de,
        EquipTarget = 0x7df
    }
}
