/*
 * Special ability codes, with related kinds at consecutive values: damage adjustments at 11 to 15,
 * CantAttack through CantAttackFirstTurn at 51 to 53 (0x33 to 0x35), the move-zone trio at 201 to
 * 203, and the attack reactions at 1001 to 1004 (0x3e9 to 0x3ec). The other codes mostly stand
 * alone, at values such as 23, 31, 71 and 81.
 */
namespace GameDll
{
    public enum ESpecialAbilityType
    {
        None = 0,
        Sleep = 1,
        CanAttackFirstTurn = 2,
        Craze = 3,
        Bash = 4,
        MoreAttack = 5,
        DoubleAttack = 6,
        Silence = 7,
        ReduceDamage = 0xb,
        IncreaseDamage = 12,
        ReduceDamagePercent = 13,
        IncreaseDamagePercent = 14,
        NoDamage = 15,
        ReduceAddLifePercent = 0x17,
        ExtraActiveSkillCount = 0x1f,
        CantAttack = 0x33,
        CantUseSkill = 0x34,
        CantAttackFirstTurn = 0x35,
        ProtectDamage = 0x47,
        CantBeTarget = 0x51,
        CantUseCardInOpponentTurn = 0x5b,
        AoeAttack = 0x65,
        DirectAttackPlayer = 0x6f,
        ChangeMoveZone = 0xc9,
        PreventMoveZone = 0xca,
        PreventReturnHand = 0xcb,
        GetNextTurn = 0x12d,
        AttackKillChangeMoveZone = 0x191,
        CanToOpponentSlot = 0x1f5,
        XiuLianNoLimit = 0x259,
        CreatureCountLimit = 0x2bd,
        KeepHandCount = 0x321,
        OnlyOneColorOneTurn = 0x385,
        AttackDamageBack = 0x3e9,
        AttackBack = 0x3ea,
        AttackPowerDamage = 0x3eb,
        AttackAddLife = 0x3ec
    }
}
