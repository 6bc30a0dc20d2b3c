/*
 * Trigger codes grouped by range: turn and card events at 1 to 10 with 3 unused, movement at 50
 * and 51, combat at 101 to 107 with 102 unused, life changes at 202 and 203, then single codes at
 * 301, 401 and 501.
 */
namespace GameDll
{
    public enum ETriggerType
    {
        None,
        BeginTurn,
        EndAction,
        EndTurn = 4,
        Tomana = 5,
        UseCard = 6,
        PlayerBeAttacked = 7,
        TomanaSelf = 8,
        Discard = 9,
        Draw = 10,
        Move = 50,
        BeforeLeaveBattle = 51,
        Attack = 0x65,
        BeDamage = 0x67,
        BeforeBeDamage = 0x68,
        AttackDamage = 0x69,
        KillCreatureByDamage = 0x6a,
        KillCreature = 0x6b,
        FighterGetLife = 0xca,
        FighterLoseLife = 0xcb,
        BeTarget = 0x12d,
        DiscardSelf = 0x191,
        UseSkill = 0x1f5
    }
}
