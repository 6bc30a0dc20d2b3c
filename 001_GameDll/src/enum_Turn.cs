/*
 * Kinds of priority change and of data update during a turn.
 */
namespace GameDll
{
    // Turn优先结算权变更类型
    public enum EPriorityChangeType
    {
        None,
        UseCard,						// 打出卡片
        EndAction,						// 放弃操作
        StackAndPendingResolveFinish,	// 处理结算队列
    };

    // Turn DataUpdate更新类型
    public enum EDataUpdateType
    {
        None,

        SkillEffect,
        Xiulian,
        UseCard,
        UseSkill,
        OnTurnBegin,
        OnTurnEnd,
        PassiveSkill,
        WeaponAttach,
        TriggerSpecialAbility,              //能力或技能触发

        /// <summary>
        /// The explicit 10 equals the position after TriggerSpecialAbility (9), so TriggerMagic is
        /// 11.
        /// </summary>
        DupStart = 10,
        TriggerMagic,
    };
}
