/*
 * Drives the local player's current card or skill operation, from the first click, through picking
 * every argument, to the packet sent to the game server. BeginUseCard, BeginUseActiveSkill,
 * BeginSetPendingSkillArgs and BeginSearchCard each clear the shared state, record the caster and
 * skill, and have ArgChecker fill m_ArgCheckerArgs. BeginSetArg and ShowOperateTip then highlight
 * the valid cards, slots or heroes. Clicks and choose-table picks come back through OnSelectSlot,
 * OnSetCardArg and OnSelectCards; most effect targets go through OnSetOneArg, which advances
 * m_CurrentSkillEffectIndex until OnSetAllArgsOK writes the packet. OnOperateFailed and
 * OnOperateFinish both end in Reset, and any pending discard must be finished before effect
 * arguments are asked for.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace GameDll
{
    /// <summary>
    /// Holds the state of one operation at a time in public fields that UI code also reads. m_Scene
    /// and m_LocalFighter are used without null checks in most methods, so they must be assigned
    /// before any Begin call. Reset leaves them, and m_UseCardSuccess, untouched.
    /// </summary>
    public class SetSkillArgs
    {
        public Scene m_Scene;                                       // 当前的战场
        public Fighter m_LocalFighter;                              // 本地玩家
        public SkillData m_SkillData;                               // 使用的技能数据
        public Card m_CasterCard;                                   // 发动方卡
        /// <summary>
        /// For a hand card this is the same card as the caster. For an active skill it comes from
        /// GetSkillData.GetSourceCard(). BeginSetPendingSkillArgs looks up the pending skill's data
        /// on this card rather than on the caster.
        /// </summary>
        public Card m_SourceCard;                                   // 发动方卡的来源卡  m_CasterCard.m_SourceCard

        /// <summary>
        /// Reset sets it back to 0. Only the SetPendingSkillArgs packet writes it, as its first
        /// field.
        /// </summary>
        public uint m_EffectCardSerialId;                               // 效果所在的卡牌，用于VM判断该效果的时候不再追问用这个参数
        public ESkillType m_SkillType;
        /// <summary>
        /// For magic cards this indexes m_MagicSkills. It is -1 while the player is still choosing
        /// among several skills. The UseHandCard and SetPendingSkillArgs packets write it as a
        /// ushort.
        /// </summary>
        public int m_SkillIndex;
        public uint m_GetSkillSerialId;								    // 使用的主动技能的GetSkillSerialId

        /// <summary>
        /// True only while the multi-skill choose table is open. OnSelectSlot and OnSetCardArg
        /// treat any board click in that time as a cancel. OnSelectMultiSelectSkill refuses a
        /// result once this is false again.
        /// </summary>
        public bool m_IsSelectingSkillIndex;
        public SkillPacketInfo m_SkillPacketInfo;                   // BeginSearchCard,OnSelectCards
        public Card m_CurToBattleCard;                              // BeginSearchCard,,OnSelectCards
        /// <summary>
        /// Reset sets it to 0. Only the battle-zone branch of BeginSearchCard sets it, from the
        /// behaviour's m_SearchCardCount, and OnSetCardArg collects clicks until the count is
        /// reached.
        /// </summary>
        public int m_NeedSelectCardCount;                           // BeginSearchCard,OnSelectCards,默认1

        /// <summary>
        /// Created only in the battle-zone branch of BeginSearchCard and null otherwise.
        /// OnSetCardArg ignores a card that is already in it, so the packet never lists a card
        /// twice.
        /// </summary>
        public List<Card> m_SelectCards;                            // OnSelectCards

        /// <summary>
        /// Chooses the branch taken in almost every handler below. Its value also decides, through
        /// IsForceOperate, whether the player may cancel.
        /// </summary>
        public EOperateType m_OperateType;

        /// <summary>
        /// Created once here and only re-initialized by Reset. Its parallel lists m_SkillArgs,
        /// m_OptionTypes, m_Options and m_SkillEffectDatas are all indexed by
        /// m_CurrentSkillEffectIndex. A zero entry in m_SkillArgs is what BeginSetArg treats as not
        /// yet set.
        /// </summary>
        public ArgCheckerArgs m_ArgCheckerArgs;
        /// <summary>
        /// Its m_FromFighterIndex is 0 or 1 for one fighter and 2 for both, as BeginSearchCard and
        /// OnSetCardArg read it.
        /// </summary>
        public SearchCardBhvArg m_SearchCardBhvArg;

        /// <summary>
        /// Set to true whenever a UseHandCard packet is sent. Nothing in this class sets it back to
        /// false, so whoever reads it must clear it.
        /// </summary>
        public bool m_UseCardSuccess;

        /////////////////////////////////////---------------外部接口

        public SetSkillArgs()
        {
            // The args object exists before any Reset, because Reset calls Init on it instead of
            // creating a new one.
            m_ArgCheckerArgs = new ArgCheckerArgs();
            m_ArgCheckerArgs.Init();
        }

        /// <summary>
        /// Player-started operations (none, using a hand card, using an active skill) return false.
        /// Everything else, such as SetPendingSkillArgs and SearchCard, counts as forced. Cancel
        /// handlers return early for a forced operation, and the prompt shows no cancel button.
        /// </summary>
        public bool IsForceOperate()
        {
            if (m_OperateType == EOperateType.None ||
                m_OperateType == EOperateType.UseCard ||
                m_OperateType == EOperateType.UseActiveSkill)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Starts playing a hand card and branches on its type. A creature waits for OnSelectSlot
        /// on an empty slot, a creature weapon waits for OnSetCardArg on a creature, a hero weapon
        /// needs no argument, and a magic card goes to BeginUseCardBySkillIndex or to the skill
        /// table. With realUseCard false, some tips and the immediate send are skipped, but
        /// failures still call OnOperateFailed. It returns false only after the operation has been
        /// reset.
        /// </summary>
        public bool BeginUseCard(Card handCard, bool realUseCard = true)
        {
            Reset(true);

            m_CasterCard = handCard;
            m_SourceCard = handCard;
            m_SkillType = ESkillType.None;
            m_SkillIndex = 0;
            m_IsSelectingSkillIndex = false;
            m_SkillData = null;
            m_OperateType = EOperateType.UseCard;

            LogUtil.LogFormat("BeginUseCard:{0}({1})", m_CasterCard.GetCardData().GetName(), m_CasterCard.m_SerialId);

            // 生物卡
            if (handCard.GetCardData().GetType() == ECardType.Creature)
            {
                // 检查是否有空位
                bool bHaveEmptySlot = false;
                // With CanToOpponentSlot, pass 0 checks the local battle zone and pass 1 the
                // opponent's. Every zone that has a free slot gets its empty slots highlighted,
                // and one free slot on either side is enough.
                if (handCard.GetCardData().HasSpecialAbility(ESpecialAbilityType.CanToOpponentSlot))
                {
                    for (int i = 0; i < 2; ++i)
                    {
                        CardZone battleZone = (i == 0) ? m_LocalFighter.m_BattleZone : m_LocalFighter.GetOpponent().m_BattleZone;
                        if (battleZone.GetEmptySlotNum() > 0)
                        {
                            bHaveEmptySlot = true;
                            SlotOperationTip.SetBattleZoneEmptySlotsTip(true, battleZone);
                        }
                    }
                }
                else
                {
                    CardZone battleZone = m_LocalFighter.m_BattleZone;
                    if (battleZone.GetEmptySlotNum() > 0)
                    {
                        bHaveEmptySlot = true;
                        SlotOperationTip.SetBattleZoneEmptySlotsTip(true, battleZone);
                    }
                }

                // With no free slot the operation is dropped at once. The mana check happens
                // later, in OnSelectSlot, once a slot is clicked.
                if (!bHaveEmptySlot)
                {
                    Scene.ShowTipsText("NoSlot");
                    OnOperateFailed();
                    return false;
                }
                else
                {
                    SetSelectBattleTargetTipString(m_CasterCard, EOptionType.Slot, null, null);
                }
            }
            // 装备
            else if (handCard.GetCardData().GetType() == ECardType.CreatureWeapon)
            {
                List<Card> selectList = new List<Card>();

                for (int iFighter = 0; iFighter < 2; ++iFighter)
                {
                    // Indices run from 0 through MAX_SLOT_COUNT inclusive, on both fighters'
                    // battle zones, and empty entries are skipped. Every occupied entry is cast to
                    // CreatureCard before CanEquip is called.
                    for (int i = 0; i <= CardZone.MAX_SLOT_COUNT; ++i)
                    {
                        Card card = m_Scene.GetFighterByIndex(iFighter).m_BattleZone.GetCardByIndex(i);
                        if (card == null) continue;

                        // A creature is offered only if it passes both the equip rule and the
                        // targeting rule. OnSetCardArg repeats the same three checks when the
                        // player clicks, so a stale highlight cannot slip through.
                        if (FightUtil.CanEquip(m_LocalFighter, handCard, (CreatureCard)card) &&
                                FightUtil.IsCardCanBeTarget(m_LocalFighter, handCard, card))
                        {
                            selectList.Add(card);
                        }
                    }
                }

                // The no-target tip appears only for a real use, but the reset through
                // OnOperateFailed happens either way.
                if (selectList.Count == 0)
                {
                    if (realUseCard) Scene.ShowTipsText("NoEquipTarget");
                    OnOperateFailed();
                    return false;
                }
                else
                {
                    foreach (Card card in selectList)
                    {
                        CardOperationTip.SetCardTip(true, card, false, true);
                    }
                    SetSelectBattleTargetTipString(m_CasterCard, EOptionType.Card, null, null);
                    LogUtil.Log("请选择目标装备对象");
                }
            }
            // 主角装备
            else if (handCard.GetCardData().GetType() == ECardType.HeroWeapon)
            {
                // A hero weapon takes no argument. IsSetAllArgsOK is true once no discard is
                // pending and the argument index has passed every skill argument. OnSetAllArgsOK
                // then sends the card's serial id alone.
                if (realUseCard && Scene.GetSetSkillArgs().IsSetAllArgsOK())
                {
                    Scene.GetSetSkillArgs().OnSetAllArgsOK();                   // 全部参数都获取到后发送网络包
                }
            }
            // 法术
            else if (handCard.GetCardData().IsMagic())
            {
                // With several magic skills, no skill is chosen yet (index -1). The table is shown
                // only for a real use and only when CardTouchEvent2.USE is false.
                // OnSelectMultiSelectSkill then sets m_SkillIndex and continues through
                // BeginUseCardBySkillIndex.
                if (handCard.GetCardData().m_MagicSkillCount > 1)
                {
                    m_SkillIndex = -1;
                    m_SkillData = null;
                    m_IsSelectingSkillIndex = true;
                    if (!CardTouchEvent2.USE & realUseCard)
                        ShowMultiSelectSkillTable(m_CasterCard, m_OperateType);
                }
                else
                {
                    // Zero skills makes the card unusable. The error is logged only for a real
                    // use.
                    if (handCard.GetCardData().m_MagicSkillCount == 0)
                    {
                        if (realUseCard) LogUtil.LogError("法术技能数据有错!");
                        OnOperateFailed();
                        return false;
                    }

                    m_SkillIndex = 0;
                    // On failure, BeginUseCardBySkillIndex has already called OnOperateFailed, so
                    // this only passes the result on.
                    if (!BeginUseCardBySkillIndex(m_SkillIndex,realUseCard))
                    {
                        return false;
                    }
                }
            }
            // True means either the operation is waiting for player input or its packet has
            // already been sent.
            return true;
        }

        /// <summary>
        /// Both callers set m_SkillIndex before calling, and the skill is read from that field.
        /// Activation-condition arguments are prepared before the skill's own arguments, into the
        /// same m_ArgCheckerArgs. BeginSetArg then prompts for the first missing value, and when
        /// nothing is left to pick a real use sends the packet at once.
        /// </summary>
        public bool BeginUseCardBySkillIndex(int skillIndex, bool realUseCard = true)
        {
            // With no caster it returns without OnOperateFailed, because there is nothing to undo.
            if (m_CasterCard == null)
                return false;

            m_IsSelectingSkillIndex = false;
            m_SkillData = m_CasterCard.GetCardData().m_MagicSkills[m_SkillIndex];

            if (!ArgChecker.PrepareActiveConditionArgs(m_LocalFighter, m_CasterCard, ((MagicSkillData)m_SkillData).m_ActiveConditions,
                m_ArgCheckerArgs,
                true))
            {
                // realUseCard only hides the messages here; the failure and reset always happen.
                if (realUseCard)
                {
                    LogUtil.LogError("使用法术,条件参数预处理出错!");
                    Scene.ShowTipsText("Tips_PrepareActiveCondition");
                }
                OnOperateFailed();
                return false;
            }
            // Unlike the condition step above, this failure shows its messages whatever
            // realUseCard is.
            if (!ArgChecker.PrepareSkillArgs(m_LocalFighter, m_CasterCard, m_SkillData, m_ArgCheckerArgs))
            {
                LogUtil.LogError("使用法术,参数预处理出错!");
                Scene.ShowTipsText("Tips_PrepareSkill");
                OnOperateFailed();
                return false;
            }

            if (!BeginSetArg())
            {
                OnOperateFailed();
                return false;
            }
            // If BeginSetArg left no argument to pick, send now. Otherwise later clicks reach
            // OnSetAllArgsOK through OnSetOneArg.
            if (realUseCard && Scene.GetSetSkillArgs().IsSetAllArgsOK())
            {
                Scene.GetSetSkillArgs().OnSetAllArgsOK();                   // 全部参数都获取到后发送网络包
            }

            return true;
        }

        public void BeginSetPendingSkillArgs(uint effectCardSerialId, Card casterCard, Card sourceCard, ESkillType skillType, int skillIndex)
        {
            // Local operations are reverted first. Clear(true) then drops the old operation's
            // highlight without sending the cancel notifications that a failed operation would.
            PlayerOperation.RevertLocalOperations();
            Clear(true);
            m_EffectCardSerialId = effectCardSerialId;
            m_CasterCard = casterCard;
            m_SourceCard = sourceCard;
            m_SkillType = skillType;
            m_SkillIndex = skillIndex;
            // The skill is found by type and index on the source card, so an effect granted by
            // another card resolves to that card's data.
            m_SkillData = m_SourceCard.GetCardData().GetSkillData(m_SkillType, m_SkillIndex);
            // This operation type is forced, so the player cannot cancel it: no cancel button is
            // shown and the cancel handlers ignore it.
            m_OperateType = EOperateType.SetPendingSkillArgs;

            // Only skill arguments are prepared here. Activation conditions are not re-prepared
            // for a pending skill.
            if (!ArgChecker.PrepareSkillArgs(m_LocalFighter, casterCard, m_SkillData, m_ArgCheckerArgs))
            {
                LogUtil.LogError("SetPendingSkillArgs,参数预处理出错!");
                OnOperateFailed();
                return;
            }

            BeginSetArg();
        }

        public void BeginUseActiveSkill(CreatureCard casterCard)
        {
            // A creature with no active skills makes this a silent no-op.
            if (casterCard.GetActiveSkillCount() == 0)
                return;

            // For the hero, the skill is refused while the grey overlay object is active in the
            // hierarchy, which marks the skill as unavailable.
            if (casterCard.m_isHero)
            {
                GameScene gameScene = GameScene.Get();
                if (gameScene != null && gameScene.m_SkillGrayObj != null)
                {
                    if (gameScene.m_SkillGrayObj.activeInHierarchy)
                    {
                        LogUtil.LogError("使用技能，当前不可用");
                        return;
                    }
                }
            }

            // Always takes the first granted active skill. Other indices come through
            // ShowMultiSelectSkillTable and OnSelectMultiSelectSkill.
            BeginUseActiveSkillByIndex(casterCard, 0);
        }

        /// <summary>
        /// Reset runs first, so any earlier operation is dropped even if this one is refused. Early
        /// returns before the fields are set skip OnOperateFailed, because nothing is recorded yet
        /// to undo. The checks run in this order: index range, skill data, use limits, first-turn
        /// delay, then the Sleep, Silence and CantUseSkill states.
        /// </summary>
        public void BeginUseActiveSkillByIndex(CreatureCard casterCard, int getSkillIndex)
        {
            Reset(true);
            if (getSkillIndex < 0 || getSkillIndex >= casterCard.GetActiveSkillCount())
            {
                LogUtil.LogWarning("使用技能失败:Error getSkillIndex");
                return;
            }

            GetSkillData getSkillData = casterCard.m_GetActiveSkills[getSkillIndex];

            ActiveSkillData activeSkillData = getSkillData.GetActiveSkillData();
            if (activeSkillData == null)
            {
                LogUtil.LogWarning("使用技能失败:activeSkillData == null");
                return;
            }

            // OneRound and OneTurn are bit flags in m_UseSkillLimitType. The skill is refused once
            // m_UseCount exceeds the creature's ExtraActiveSkillCount. For example, with 0 extra
            // uses a count of 0 passes and a count of 1 is refused; with 1 extra use a count of 1
            // still passes.
            if ((activeSkillData.m_UseSkillLimitType & (int)EUseSkillLimitType.OneRound) > 0 || (activeSkillData.m_UseSkillLimitType & (int)EUseSkillLimitType.OneTurn) > 0)
            {
                if (getSkillData.m_UseCount > casterCard.GetSpecialAbilityArg(ESpecialAbilityType.ExtraActiveSkillCount))
                {
                    LogUtil.LogWarning("使用技能失败:已经使用过了");
                    Scene.ShowTipsText("Tips_UseActiveSkill_Used");
                    return;
                }
            }
            if ((activeSkillData.m_UseSkillLimitType & (int)EUseSkillLimitType.NextTurn) > 0)
            {
                // A NextTurn skill needs m_TurnCount above 0, so it is refused on the turn the
                // creature came into play.
                if (casterCard.m_TurnCount <= 0)
                {
                    LogUtil.LogWarning("使用技能失败:延迟技能(进场的第一回合不能使用)");
                    Scene.ShowTipsText("Tips_UseActiveSkill_NextTurn");
                    return;
                }
            }
            if (casterCard.HasSpecialAbility(ESpecialAbilityType.Sleep))
            {
                LogUtil.LogWarning("使用技能失败:处于休息状态");
                Scene.ShowTipsText("Tips_UseActiveSkill_Sleep");
                return;
            }
            if (casterCard.HasSpecialAbility(ESpecialAbilityType.Silence))
            {
                LogUtil.LogWarning("使用技能失败:处于沉默状态");
                Scene.ShowTipsText("Tips_UseActiveSkill_Silence");
                return;
            }
            if (casterCard.HasSpecialAbility(ESpecialAbilityType.CantUseSkill))
            {
                LogUtil.LogWarning("使用技能失败:处于不能使用技能状态");
                Scene.ShowTipsText("Tips_UseActiveSkill_CantUseSkill");
                return;
            }

            // The fields are set only after the static checks pass. That way the OnOperateFailed
            // calls below know the caster and the operation type, and can hide the skill tips.
            m_CasterCard = casterCard;
            m_SourceCard = getSkillData.GetSourceCard();
            m_SkillType = ESkillType.Active;
            // m_SkillIndex comes from the skill data itself, not from getSkillIndex, which only
            // picked the entry in m_GetActiveSkills. The server is told which skill through
            // m_GetSkillSerialId.
            m_SkillIndex = getSkillData.m_SkillData.GetSkillIndex();
            m_GetSkillSerialId = getSkillData.m_SerialId;
            m_SkillData = getSkillData.GetActiveSkillData();
            m_OperateType = EOperateType.UseActiveSkill;

            // The condition check runs before any argument is prepared. A failure here still
            // resets the state that was just set.
            if (!ConditionUtil.GetInstance().CheckCondition(m_LocalFighter, casterCard, m_SkillData.m_Conditions))
            {
                LogUtil.LogWarning("使用技能失败,条件不满足!");
                Scene.ShowTipsText("Tips_UseActiveSkill_CheckCondition");
                OnOperateFailed();
                return;
            }

            if (!ArgChecker.PrepareActiveConditionArgs(m_LocalFighter, casterCard, ((ActiveSkillData)m_SkillData).m_ActiveConditions,
                m_ArgCheckerArgs,
                true))
            {
                LogUtil.LogWarning("使用技能失败,条件参数预处理出错!");
                OnOperateFailed();
                return;
            }
            if (!ArgChecker.PrepareSkillArgs(m_LocalFighter, casterCard, m_SkillData, m_ArgCheckerArgs))
            {
                LogUtil.LogWarning("使用技能失败,参数预处理出错!");
                Scene.ShowTipsText("Tips_PrepareSkill");
                OnOperateFailed();
                return;
            }

            LogUtil.LogFormat("准备使用技能:{0}", casterCard.GetCardData().GetName());

            // A skill with no arguments and no pending discard is sent at once, with no highlight
            // step.
            if (m_ArgCheckerArgs.m_SkillArgs.Count == 0 && !IsInDiscardCard())
            {
                OnSetAllArgsOK();
            }
            else
            {
                // A false result from BeginSetArg means there is no valid target to offer, so the
                // whole use is abandoned.
                if (!BeginSetArg())
                {
                    LogUtil.LogWarning("没有合适参数选择，是否应该取消该操作");
                    OnOperateFailed();
                    return;
                }
                else
                {
                    // The tutorial step is moved forward here. OnOperateFailed moves it back by
                    // one for the same guide types.
                    if (GuideMgr.GetInstance().m_CurGuide != null)
                    {
                        if (GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.UseSkillSed)
                        {
                            GuideMgr.GetInstance().m_CurGuide.m_Step = 2;
                        }
                        else if (GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.UseSkillThird)
                        {
                            GuideMgr.GetInstance().m_CurGuide.m_Step = 3;
                        }
                        else if (GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.HelpNoUseSkill)
                        {
                            GuideMgr.GetInstance().FinishGuide();
                        }
                    }
                }
            }

            // 显示按钮上的提示目标
            casterCard.GetCardRender().ShowUseSkillTips(true);
        }

        /// <summary>
        /// Clears every per-operation field and re-initializes the argument lists. It keeps
        /// m_Scene, m_LocalFighter and m_UseCardSuccess. Any caller that needs the caster or
        /// operation type, like OnOperateFailed, must read them before calling this.
        /// </summary>
        private void Reset(bool resetOperationTip)
        {
            m_EffectCardSerialId = 0;
            m_CasterCard = null;
            m_SourceCard = null;
            m_SkillType = ESkillType.None;
            m_SkillIndex = 0;
            m_GetSkillSerialId = 0;
            m_SkillData = null;
            m_IsSelectingSkillIndex = false;
            m_OperateType = EOperateType.None;

            m_SkillPacketInfo = null;
            m_CurToBattleCard = null;
            m_NeedSelectCardCount = 0;
            m_SelectCards = null;

            m_ArgCheckerArgs.Init();
            m_SearchCardBhvArg = null;

            if (resetOperationTip)
                ResetOperationTip();
        }

        /// <summary>
        /// Removes card highlights and battle-zone slot highlights together. Each prompt method
        /// re-adds only the ones it needs.
        /// </summary>
        public void ResetOperationTip()
        {
            CardOperationTip.ClearAllCardsTips();
            SlotOperationTip.ClearAllBattleZoneTips();
        }

        /// <summary>
        /// In CardTouchEvent2.USE mode, PlayerOperation hears about the cancel even for a forced
        /// operation. Only player-started operations are actually reset.
        /// </summary>
        public void OnUseCardCancel(Card cd)
        {
            if (CardTouchEvent2.USE)
            {
                PlayerOperation.OnUseCardCancel(cd);
            }

            if (IsForceOperate())
                return;

            Reset(true);
            m_Scene.RefreshOperateTip();
        }

        /// <summary>
        /// Only acts while an active skill is in progress. It hides the caster's skill tips and the
        /// argument mask before resetting.
        /// </summary>
        public void OnUseSkillCancel()
        {
            if (m_OperateType == EOperateType.UseActiveSkill)
            {
                if (m_CasterCard != null)
                {
                    m_CasterCard.GetCardRender().HidenUseSkillTips(false);
                }
                PlayerOperation.CloseSelSkillArgMaskTips();
                if (IsForceOperate())
                    return;

                Reset(true);
                m_Scene.RefreshOperateTip();
            }
        }

        /// <summary>
        /// Undoes the visible side effects of whichever input mode is active, using m_CasterCard
        /// and m_OperateType. Because of that, it must run before Reset clears them. In
        /// CardTouchEvent2.USE mode it clears the caster's in-operation flag and highlight, and
        /// tells PlayerOperation for card use; otherwise it reverts the local operator card. It
        /// always ends by resetting and refreshing the prompt.
        /// </summary>
        public void OnOperateFailed()
        {
            LogUtil.Log("OnOperateFailed");
            if (CardTouchEvent2.USE)
            {
                if (m_CasterCard != null)
                {
                    if (m_CasterCard.m_IsInOperation)
                    {
                        m_CasterCard.m_IsInOperation = false;
                        LogUtil.Log("OnOperateFailed m_CasterCard.m_IsInOperation=false");
                    }
                    m_CasterCard.GetCardRender().SetHighLight(false);

                    if (m_OperateType == EOperateType.UseCard)
                    {
                        PlayerOperation.OnUseCardResultError(m_CasterCard);
                        LogUtil.Log("OnOperateFailed EOperateType.UseCard");
                    }
                    else if (m_OperateType == EOperateType.UseActiveSkill)
                    {
                        m_CasterCard.GetCardRender().HidenUseSkillTips(false);
                        LogUtil.Log("OnOperateFailed EOperateType.UseActiveSkill");
                    }
                }
            }
            else
            {
                if (m_CasterCard != null)
                {
                    if (m_OperateType == EOperateType.UseActiveSkill)
                    {
                        m_CasterCard.GetCardRender().HidenUseSkillTips(false);
                    }
                    PlayerOperation.RevertLocalOperatorCard(m_CasterCard);
                }
            }

            Reset(true);
            m_Scene.RefreshOperateTip();

            // Rolls back the tutorial steps that BeginUseActiveSkillByIndex moved forward:
            // UseSkillSed goes from 2 to 1 and UseSkillThird from 3 to 2.
            if (GuideMgr.GetInstance().m_CurGuide != null)
            {
                if (GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.UseSkillSed)
                {
                    GuideMgr.GetInstance().m_CurGuide.m_Step = 1;
                }
                else if (GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.UseSkillThird)
                {
                    GuideMgr.GetInstance().m_CurGuide.m_Step = 2;
                }
            }
        }

        /// <summary>
        /// Called right after a packet is sent. It only resets, without notifying PlayerOperation
        /// or refreshing the operate tip the way OnOperateFailed does.
        /// </summary>
        public void OnOperateFinish()
        {
            LogUtil.Log("OnOperateFinish");
            Reset(true);
        }

        /// <summary>
        /// With isSucess false it behaves like a cancel: a hand-card use is reported to
        /// PlayerOperation and active-skill tips are hidden. With true it only clears the caster's
        /// flags and the state. Both paths end in Reset(true).
        /// </summary>
        public void Clear(bool isSucess = false)
        {
            LogUtil.Log("Clear  Time "+Time.time);
            if (m_CasterCard != null)
            {
                m_CasterCard.m_IsInOperation = false;
                m_CasterCard.GetCardRender().SetHighLight(false);

                if (!isSucess)
                {
                    if (m_OperateType == EOperateType.UseCard)
                    {
                        PlayerOperation.OnUseCardCancel(m_CasterCard);
                        LogUtil.Log("Clear EOperateType.UseCard");
                    }
                    else if (m_OperateType == EOperateType.UseActiveSkill)
                    {
                        m_CasterCard.GetCardRender().HidenUseSkillTips(false);
                    }
                }
            }

            Reset(true);
        }
        /// <summary>
        /// Falls back to the current caster when no card is given. With no card or no local fighter
        /// it reports not limited. The cost is the card's level value as evaluated by NumberUtil;
        /// for example, a cost of 3 with 2 mana returns true.
        /// </summary>
        public bool IsManaLimited(Card castCard = null)
        {
            if (castCard == null) castCard = m_CasterCard;

            if (castCard == null || m_LocalFighter == null) return false;

            int nManaNeed = NumberUtil.GetInstance().GetValue(castCard.GetCardData().GetLevel(), m_LocalFighter, castCard, null, null);
            if (m_LocalFighter.m_Mana < nManaNeed)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Puts a hand card into the mana zone. This is allowed only while the local fighter is
        /// both the active player and the priority holder, the scene is in the Action state with an
        /// empty stack, no forced operation is running, and no talk guide is showing.
        /// Util.IsNoXiulianLvl returns false quietly before any of the tips below.
        /// </summary>
        public bool OnToMana(Card card)
        {
            bool bCanXiulian = false;
            if (m_Scene.m_ActiveFighterIndex == m_LocalFighter.m_FighterIndex && m_Scene.m_PriorityFighterIndex == m_LocalFighter.m_FighterIndex)
            {
                if (m_Scene.m_SceneState == ESceneState.Action && m_Scene.m_StackZone.GetCardCount() <= 0)
                {
                    if (!IsForceOperate())
                    {
                        if (GuideMgr.GetInstance().m_CurGuide == null || ((GuideMgr.GetInstance().m_CurGuide.m_Type != EGuideType.ShowTalks) && (GuideMgr.GetInstance().m_CurGuide.m_Type != EGuideType.ShowBeginTalk)))
                        {
                            bCanXiulian = true;
                        }
                    }
                }

            }
            if (Util.IsNoXiulianLvl())
            {
                return false;
            }

            if (!bCanXiulian)
            {
                LogUtil.LogFormat("暂时不能炼化");
                Scene.ShowTipsText("Tips_CanNotXiulian");
                OnOperateFailed();
                return false;
            }
            // CanXiulian on the fighter decides whether this action is still available; the tip
            // says it was already done.
            if (!m_LocalFighter.CanXiulian())
            {
                LogUtil.LogFormat("已经炼化过了:{0}", card.GetCardData().GetName());
                Scene.ShowTipsText("Tips_HasXiulian");
                OnOperateFailed();
                return false;
            }

            // During guided play, a mana guide only accepts the card whose id the guide names. The
            // UseHandCard guide types pass the outer test but are not restricted by the inner one.
            // On turn 1, with both ActionStep and BeginGuide behaviours present, the action is
            // refused outright.
            if (GuideMgr.m_NoteFlag)
            {
                if ((GuideMgr.GetInstance().m_CurGuide != null) && (GuideMgr.GetInstance().m_CurGuide.m_Data != null))
                {
                    if ((GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.UseHandCard ||
                        GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.UseHandCardTip ||
                        GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.OperateMana ||
                        GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.OperateManaTip ||
                        GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.OperateManaFirst))
                    {

                        if ((GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.OperateMana ||
                             GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.OperateManaTip ||
                             GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.OperateManaFirst))
                        {
                            if (card.GetCardData().GetId() != GuideMgr.GetInstance().m_CurGuide.m_Data.m_CardId)
                            {
                                MessageBox.ShowUpTipString(Util.GetString("Guide_XiulianError"));
                                return false;
                            }
                        }
                    }
                }
                if ((Scene.Get().m_TurnCount == 1) && Scene.Get().m_BehaviourHandler.HasSceneBhv(BhvArgType.ActionStep) && Scene.Get().m_BehaviourHandler.HasSceneBhv(BhvArgType.BeginGuide))
                {
                    MessageBox.ShowUpTipString(Util.GetString("Guide_XiulianError"));
                    return false;
                }
            }

            // The packet carries only the card's serial id. The server decides the result, and the
            // state is cleared as soon as it is sent.
            Packet packet = m_Scene.m_GameConn.BeginWritePacket((ushort)EScenePacket.PutHandCardToManaZone);
            packet.Write(card.m_SerialId);
            m_Scene.m_GameConn.EndPacket();

            LogUtil.LogFormat("炼化一张卡:{0}", card.GetCardData().GetName());
            OnOperateFinish();
            Scene.Get().m_NoActionTime = 0;
            return true;
        }

        /// <summary>
        /// Only battle-zone slots are handled. A click while the skill table is open cancels
        /// everything. For a creature being played, mana and guide rules are checked here, then the
        /// packet is sent. Magic cards, active skills and pending skills turn the click into a slot
        /// argument. SearchCard checks the slot against the effect's own slot list.
        /// </summary>
        public bool OnSelectSlot(CardZone cardzone, int index)
        {
            if (cardzone.GetCardZoneType() != ECardZone.Battle)
                return false;

            if (m_IsSelectingSkillIndex)
            {
                OnOperateFailed();
                Scene.Get().m_GameScene.m_SkillSelectPanel.Hiden(false);
                return false;
            }

            if (m_OperateType == EOperateType.UseCard)
            {
                // 生物卡进场
                if (m_CasterCard.GetCardData().GetType() == ECardType.Creature)
                {
                    // Mana is checked only at placement, so a creature can be dragged toward a
                    // slot before the check fails.
                    int nManaNeed = NumberUtil.GetInstance().GetValue(m_CasterCard.GetCardData().GetLevel(), m_LocalFighter, m_CasterCard, null, null);
                    if (m_LocalFighter.m_Mana < nManaNeed)
                    {
                        LogUtil.LogError("使用失败:法力不足");
                        Scene.ShowTipsText("NoMana");
                        OnOperateFailed();
                        return false;
                    }
                    // In guided play, UseHandCardTip only allows the guide's card id. The mana
                    // guide types refuse creature placement entirely.
                    if (GuideMgr.m_NoteFlag && GuideMgr.GetInstance().m_CurGuide != null && GuideMgr.GetInstance().m_CurGuide.m_Data != null)
                    {
                        if ((GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.UseHandCardTip ||
                             GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.OperateMana ||
                             GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.OperateManaTip ||
                             GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.OperateManaFirst))
                        {
                            if (GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.UseHandCardTip)
                            {
                                if (m_CasterCard.GetCardData().GetId() != GuideMgr.GetInstance().m_CurGuide.m_Data.m_CardId)
                                {
                                    MessageBox.ShowUpTipString(Util.GetString("Guide_OpperateError"));
                                    return false;
                                }
                            }
                            else
                            {
                                MessageBox.ShowUpTipString(Util.GetString("Guide_XiulianError"));
                                return false;
                            }
                        }
                    }
                    // Placement needs no argument to have been collected, a free target slot, and
                    // the local zone unless the card has CanToOpponentSlot. If any of these fails,
                    // the method falls through to return false without failing the operation.
                    if (m_ArgCheckerArgs.m_CurrentSkillEffectIndex == 0 &&
                        (m_CasterCard.GetCardData().HasSpecialAbility(ESpecialAbilityType.CanToOpponentSlot) || cardzone == m_LocalFighter.m_BattleZone) &&
                        cardzone.GetCardByIndex(index) == null)
                    {
                        // Slots are encoded as fighter index times 10 plus slot index. For
                        // example, slot 2 of fighter 1 becomes 12, and it is sent as a uint after
                        // the card's serial id.
                        int slotValue = cardzone.m_Fighter.m_FighterIndex * 10 + index;

                        Packet packet = m_Scene.m_GameConn.BeginWritePacket((ushort)EScenePacket.UseHandCard);
                        packet.Write(m_CasterCard.m_SerialId);
                        packet.Write((uint)slotValue);
                        m_Scene.m_GameConn.EndPacket();
                        LogUtil.LogFormat("生物卡进场:{0}", m_CasterCard.GetCardData().GetName());
                        OnOperateFinish();
                        Scene.Get().m_NoActionTime = 0;
                        m_UseCardSuccess = true;
                        return true;
                    }
                }
                else if((m_CasterCard.GetCardData().GetType() == ECardType.Magic || m_CasterCard.GetCardData().GetType() == ECardType.InstantMagic) &&
                    cardzone.GetCardZoneType() == ECardZone.Battle && index >= 0 && index < CardZone.MAX_SLOT_COUNT)
                {
                    return OnSetCardArg_Slot(cardzone.m_Fighter.GetFighterIndex() * 10 + index);
                }
            }
            else if (m_OperateType == EOperateType.SearchCard)
            {
                int slotValue = cardzone.m_Fighter.m_FighterIndex * 10 + index;
                // The valid slots are rebuilt from the effect's slot option at position 5, the
                // same position OnSelectCards uses. A click outside that list is only logged.
                SlotOption slotOption = m_SkillPacketInfo.m_SkillEffectData.GetSlotOption(5);
                List<int> slotList = new List<int>();
                SlotUtil.GetSlots(m_SkillPacketInfo.m_Caster, m_SkillPacketInfo.m_CasterCard, slotOption, m_SkillPacketInfo.m_SkillEffectData, null, ref slotList);
                if (slotList.IndexOf(slotValue) >= 0)
                {
                    OnSearchCard_SetArg(slotValue);
                }
                else
                {
                    LogUtil.LogError("SearchCard 卡槽不合适:" + slotValue);
                }
            }
            else if (cardzone.GetCardZoneType() == ECardZone.Battle && index >= 0 && index < CardZone.MAX_SLOT_COUNT)
            {
                return OnSetCardArg_Slot(cardzone.m_Fighter.GetFighterIndex() * 10 + index);
            }

            return false;
        }

        /// <summary>
        /// No discard requirement means nothing is pending. For DiscardX any number may be
        /// discarded, so the discard stays pending only until the first card is added. Otherwise it
        /// stays pending while fewer than the required count are chosen; for example, needing 2
        /// with 1 chosen returns true.
        /// </summary>
        public bool IsInDiscardCard()
        {
            if (m_ArgCheckerArgs.m_NeedDiscardCardNumber == null)
                return false;

            if (m_ArgCheckerArgs.m_NeedDiscardCardNumber.m_NumberType == ENumberType.DiscardX)
            {
                if (m_ArgCheckerArgs.m_DiscardCards.Count == 0)
                {
                    return true;
                }
            }
            else
            {
                if (m_ArgCheckerArgs.m_NeedDiscardCardCount > 0 &&
                    m_ArgCheckerArgs.m_DiscardCards.Count < m_ArgCheckerArgs.m_NeedDiscardCardCount)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A pending discard is prompted before any effect argument. Otherwise the first zero entry
        /// in m_SkillArgs becomes the current index. With an empty argument list the index stays 0,
        /// ShowOperateTip has nothing to show and returns true, and IsSetAllArgsOK then reports
        /// done.
        /// </summary>
        public bool BeginSetArg()
        {
            if (IsInDiscardCard())
            {
                return ShowOperateTip_Card(m_ArgCheckerArgs.m_DiscardCardOption,null);
            }

            m_ArgCheckerArgs.m_CurrentSkillEffectIndex = 0;
            for (int i = 0; i < m_ArgCheckerArgs.m_SkillArgs.Count; i++)
            {
                if (m_ArgCheckerArgs.m_SkillArgs[i] == 0)
                {
                    m_ArgCheckerArgs.m_CurrentSkillEffectIndex = i;
                    break;
                }
            }

            return ShowOperateTip();
        }

        /// <summary>
        /// True only when the current argument is a card picked from the graveyard.
        /// </summary>
        public bool IsCurTargetInGraveyard()
        {
            if (m_ArgCheckerArgs.m_CurrentSkillEffectIndex >= 0 && m_ArgCheckerArgs.m_CurrentSkillEffectIndex < m_ArgCheckerArgs.m_SkillArgs.Count)
            {
                SkillEffectData skillEffect = m_ArgCheckerArgs.m_SkillEffectDatas[m_ArgCheckerArgs.m_CurrentSkillEffectIndex];
                if (m_ArgCheckerArgs.m_OptionTypes[m_ArgCheckerArgs.m_CurrentSkillEffectIndex] == EOptionType.Card &&
                 ((CardOption)m_ArgCheckerArgs.m_Options[m_ArgCheckerArgs.m_CurrentSkillEffectIndex]).m_CardZone == (uint)ECardZone.Graveyard)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Collects candidate cards from a graveyard or a hand and fills the shared choose table
        /// through a deferred callback. The return value only says whether any candidate was found.
        /// A Target card option is widened to All for the search and restored on every exit path.
        /// Graveyard with no specific fighter searches both graveyards. A hand is searched only
        /// when the fighter option names the local fighter.
        /// </summary>
        public bool ShowCardTable(Fighter caster,Card casterCard,CardOption cardOption, SkillEffectData skillEffectData,int needChooseNum)
        {
            bool haveCards = false;
            var temp_CardOption = cardOption.m_CardOption;
            if (cardOption.m_CardOption == ECardOption.Target)
            {
                cardOption.m_CardOption = ECardOption.All;
            }
            if (cardOption.m_CardZone == (uint)ECardZone.Graveyard || cardOption.m_CardZone == (uint)ECardZone.Hand)
            {
                int count = 0;
                List<Card> cardList = new List<Card>();
                if (cardOption.m_FighterOption == EFighterOption.None || cardOption.m_FighterOption == EFighterOption.All)
                {
                    if (cardOption.m_CardZone == (uint)ECardZone.Graveyard)
                    {
                        CardUtil.SearchCardsOfCardZone(caster, casterCard, cardOption, skillEffectData, null, cardList,
                               0, ref count, caster.m_GraveyardZone);

                        CardUtil.SearchCardsOfCardZone(caster, casterCard, cardOption, skillEffectData, null, cardList,
                               0, ref count, caster.GetOpponent().m_GraveyardZone);
                        cardOption.m_CardOption = temp_CardOption;
                    }
                    else
                    {
                        // A hand search with no specific fighter is refused, and no table is
                        // shown.
                        cardOption.m_CardOption = temp_CardOption;
                        return false;
                    }
                }
                else
                {
                    Fighter targetFighter = FighterUtil.GetFighter(caster, casterCard, cardOption.m_FighterOption, skillEffectData, null);
                    if (targetFighter != null)
                    {
                        if (cardOption.m_CardZone == (uint)ECardZone.Graveyard)
                        {
                            CardUtil.SearchCardsOfCardZone(caster, casterCard, cardOption, skillEffectData, null, cardList,
                                   0, ref count, targetFighter.m_GraveyardZone);
                        }
                        else if (cardOption.m_CardZone == (uint)ECardZone.Hand)
                        {
                            // Another fighter's hand is refused.
                            if (targetFighter != m_LocalFighter)
                            {
                                cardOption.m_CardOption = temp_CardOption;
                                return false;
                            }
                            CardUtil.SearchCardsOfCardZone(caster, casterCard, cardOption, skillEffectData, null, cardList,
                                   0, ref count, targetFighter.m_HandZone);
                        }
                    }
                }
                cardOption.m_CardOption = temp_CardOption;
                if (cardList.Count > 0)
                {
                    ChooseTable ctable = Scene.Get().m_GameScene.m_ChooseTable;
                    // The table contents are built inside this callback, so they are filled when
                    // ActiveTable runs it, not at this point. A pending-skill operation marks the
                    // table as SetPendingSkill.
                    ctable.ActiveTable(() =>
                    {
                        BhvArgType type = BhvArgType.None;
                        if (m_OperateType == EOperateType.SetPendingSkillArgs) type = BhvArgType.SetPendingSkill;

                        ctable.Init(type);
                        if (casterCard != null)
                        {
                            ctable.m_ResonStr = casterCard.GetCardData().GetName()+" 效果";
                        }

                        ctable.m_NeedChooseNum = needChooseNum;
                        foreach (Card card in cardList)
                        {
                            card.GetGameObject().SetActive(true);
                            ctable.PushCard(card);
                        }
                        ctable.PushCardEnded();
                        // The selection handler is added with += while the close handler is
                        // assigned. Closing the table therefore replaces any earlier close handler
                        // and leads to OnCloseCardsCallback.
                        ctable.m_CallBackFun += OnSelectCardsCallback;
                        ctable.m_CloseCallBackFun = OnCloseCardsCallback;
                    });
                    haveCards = true;
                }
            }
            else
            {
                LogUtil.Log(string.Format("ShowGraveyardCards 卡牌区域错误!!"));
            }
            cardOption.m_CardOption = temp_CardOption;
            return haveCards;
        }

        /// <summary>
        /// Builds the "select one ..." prompt from the option type. For battle-zone card options it
        /// joins one label per matching m_CardType flag with "/"; for example, a type with both the
        /// creature flag and an AllWeapon flag gives two labels. The hero label is added only when
        /// the type equals Hero exactly. If no label results, no prompt is shown.
        /// </summary>
        public void SetSelectBattleTargetTipString(Card casterCard,EOptionType optionType,CardOption cardOption, SkillEffectData skillEffectData)
        {
            if (casterCard == null) return;

            string effectCardName = null;
            string cardTypeTipName = "";
            // For trigger skills the prompt names the card whose effect is asking. A
            // weapon-sourced trigger with a card option names the weapon instead.
            if (skillEffectData != null && skillEffectData.m_SkillData != null && skillEffectData.m_SkillData.m_SkillType == ESkillType.Trigger)
            {
                effectCardName = casterCard.GetCardData().GetName();
            }

            if (optionType == EOptionType.Fighter)
            {
                cardTypeTipName = "主角";
            }
            else if (optionType == EOptionType.Card)
            {
                if (cardOption != null)
                {
                    if ((ECardZone)cardOption.m_CardZone == ECardZone.Battle)
                    {
                        if ((cardOption.m_CardType & (int)ECardType.Creature) > 0)
                            cardTypeTipName += "生灵";

                        if ((cardOption.m_CardType & (int)ECardType.AllWeapon) > 0)
                            cardTypeTipName += (cardTypeTipName == "" ? "" : "/") + "装备";

                        if (cardOption.m_CardType == (int)ECardType.Hero)
                            cardTypeTipName += (cardTypeTipName == "" ? "" : "/") + "主角";
                    }
                    else if ((ECardZone)cardOption.m_CardZone == ECardZone.Stack)
                    {
                        cardTypeTipName += "连锁区的卡牌";
                    }

                    if (skillEffectData != null && skillEffectData.m_SkillData != null && skillEffectData.m_SkillData.m_SkillType == ESkillType.Trigger && skillEffectData.m_SkillData.m_CardData != null)
                    {
                        if (skillEffectData.m_SkillData.m_CardData.IsWeapon())
                        {
                            effectCardName = skillEffectData.m_SkillData.m_CardData.GetName();
                        }
                    }
                }
                else
                {
                    // With no card option, only a creature weapon being played gets the creature
                    // label; it is the equip prompt from BeginUseCard.
                    if (m_OperateType == EOperateType.UseCard &&
                        casterCard.GetCardData().IsWeapon() &&
                        casterCard.GetCardData().GetType() == ECardType.CreatureWeapon)
                    {
                        cardTypeTipName += "生灵";
                    }
                }

            }
            else if (optionType == EOptionType.Slot)
            {
                cardTypeTipName = "空位";
            }

            if (cardTypeTipName == "") return;

            string tipString = string.Format("请选择一个{0}", cardTypeTipName);
            if (effectCardName != null)
            {
                tipString += string.Format("({0}的效果)", effectCardName);
            }

            // A forced operation gets a prompt with no cancel button. A player-started one gets a
            // cancel button, but only when no drag is in progress; during a drag no prompt is
            // shown.
            if (IsForceOperate())
            {
                GameScene.ShowOperateTip(tipString, "", null, "", null);
            }
            else
            {
                if (!OperatorMgr.Get().IsInDragState())
                {
                    GameScene.ShowOperateTip(tipString, "取消", OnClickCancelUseButton, "", null);
                }
            }
        }

        /// <summary>
        /// Ignored for forced operations. A hand-card use also clears OperatorMgr's use status
        /// before the failure reset.
        /// </summary>
        public void OnClickCancelUseButton()
        {
            if (!IsForceOperate())
            {
                if (m_OperateType == EOperateType.UseCard)
                {
                    OperatorMgr.Get().CleanUseStatus(); 
                }
                OnOperateFailed();
            }
        }

        /// <summary>
        /// Shows the candidates for one card argument according to its zone. A graveyard pick opens
        /// a table for one card. A hand pick opens a table only for a discard, sized to the needed
        /// count; without a discard it shows nothing and still returns true. Battle and stack picks
        /// highlight cards on the board. False means nothing can be picked and the caller should
        /// abandon the operation.
        /// </summary>
        public bool ShowOperateTip_Card(CardOption cardOption,SkillEffectData skillEffectData)
        {
            LogUtil.Log("请选择目标卡牌");
            if (cardOption.m_CardZone == (uint)ECardZone.Graveyard)
            {
                if (!ShowCardTable(m_LocalFighter, m_CasterCard, cardOption, skillEffectData, 1))
                {
                    LogUtil.Log("ShowOperateTip_Card 废牌区没有可选目标!!");
                    Scene.ShowTipsText("Tips_GraveyardNoTarget");
                    return false;
                }
            }
            else if (cardOption.m_CardZone == (uint)ECardZone.Hand)
            {
                if (m_ArgCheckerArgs.m_NeedDiscardCardNumber != null)
                {
                    if (!ShowCardTable(m_LocalFighter, m_CasterCard, cardOption, skillEffectData, m_ArgCheckerArgs.m_NeedDiscardCardCount))
                    {
                        LogUtil.Log("ShowOperateTip_Card 手牌区没有可选目标!!");
                        Scene.ShowTipsText("Tips_HandNoTarget");
                        return false;
                    }
                }
            }
            else if (cardOption.m_CardZone == (uint)ECardZone.Battle | cardOption.m_CardZone == (uint)ECardZone.Stack)
            {
                var temp_CardOption = cardOption.m_CardOption;
                if (cardOption.m_CardOption == ECardOption.Target)
                {
                    cardOption.m_CardOption = ECardOption.All;
                }
                List<Card> cardList = new List<Card>();
                // CardUtil.s_CheckCardFlag_CanBeTarget is a static flag read inside the card
                // search. It is set only for player-started operations and cleared straight after
                // the search, so later searches do not inherit it.
                if (m_OperateType == EOperateType.UseCard|| m_OperateType == EOperateType.UseActiveSkill || m_OperateType == EOperateType.SetPendingSkillArgs)
                {
                    CardUtil.s_CheckCardFlag_CanBeTarget = true;
                }
                CardUtil.GetCardInner(m_LocalFighter, m_CasterCard, cardOption, skillEffectData, null, ref cardList);
                CardUtil.s_CheckCardFlag_CanBeTarget = false;

                for (int i = 0; i < cardList.Count; i++)
                {
                    CardOperationTip.SetCardTip(true, cardList[i], false, true);

                    // On touch input, the creature carrying a highlighted weapon is highlighted
                    // too, so tapping the creature can lead to the weapon through
                    // CheckNeedReSelectCards.
                    if (Util.IS_TOUCH_OPERATION)
                    {
                        WeaponCard weapon = cardList[i].ToWeaponCard();
                        if (weapon != null&&weapon.m_EquipTarget!=null)
                        {
                            CardOperationTip.SetCardTip(true, weapon.m_EquipTarget, false, true);
                        }
                    }
                }
                cardOption.m_CardOption = temp_CardOption;
                if (cardList.Count == 0)
                {
                    LogUtil.Log("ShowOperateTip_Card 没有可选目标!!");
                    Scene.ShowTipsText("Tips_NoTarget");
                    return false;
                }
                else
                {
                    SetSelectBattleTargetTipString(m_CasterCard, EOptionType.Card, cardOption, skillEffectData);
                }
            }
            else
            {
                LogUtil.Log(string.Format("ShowOperateTip 卡牌区域错误!!"));
                MessageBox.ShowUpTipString("卡牌区域错误" + cardOption.m_CardZone);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Dispatches on the current argument's option type. A Fighter argument highlights both
        /// heroes. A Card argument goes to ShowOperateTip_Card. A Slot argument highlights only
        /// empty slots. If the current index is out of range there is nothing left to show, and it
        /// returns true.
        /// </summary>
        public bool ShowOperateTip()
        {
            if (IsInDiscardCard())
            {
                return ShowOperateTip_Card(m_ArgCheckerArgs.m_DiscardCardOption, null);
            }
            else
            {
                if (m_ArgCheckerArgs.m_CurrentSkillEffectIndex >= 0 && m_ArgCheckerArgs.m_CurrentSkillEffectIndex < m_ArgCheckerArgs.m_SkillArgs.Count)
                {
                    SkillEffectData skillEffect = m_ArgCheckerArgs.m_SkillEffectDatas[m_ArgCheckerArgs.m_CurrentSkillEffectIndex];
                    EOptionType optionType = m_ArgCheckerArgs.m_OptionTypes[m_ArgCheckerArgs.m_CurrentSkillEffectIndex];
                    if (optionType == EOptionType.Fighter)
                    {
                        LogUtil.Log("请选择目标玩家");
                        for (int i = 0; i < 2; ++i)
                        {
                            var heroCard = m_Scene.GetFighterByIndex(i).GetHeroCard();

                            // 显示操作提示的特效
                            CardOperationTip.SetCardTip(true, heroCard, false, true);
                        }
                        SetSelectBattleTargetTipString(m_CasterCard, optionType, null, skillEffect);
                    }
                    else if (optionType == EOptionType.Card)
                    {
                        CardOption cardOption = (CardOption)(m_ArgCheckerArgs.m_Options[m_ArgCheckerArgs.m_CurrentSkillEffectIndex]);
                        if (!ShowOperateTip_Card(cardOption, skillEffect))
                            return false;
                    }
                    else if (optionType == EOptionType.Slot)
                    {
                        LogUtil.Log("请选择目标卡槽");
                        SlotOption slotOption = (SlotOption)(m_ArgCheckerArgs.m_Options[m_ArgCheckerArgs.m_CurrentSkillEffectIndex]);
                        bool isTarget = false;
                        // A Target slot option is switched to None while the slot list is built
                        // and switched back afterwards. The shared option object is left as it was
                        // found.
                        if (slotOption.m_SlotOption == ESlotOption.Target)
                        {
                            slotOption.m_SlotOption = ESlotOption.None;
                            isTarget = true;
                        }
                        List<int> slotList = new List<int>();
                        SlotUtil.GetSlots(m_LocalFighter, m_CasterCard, slotOption, skillEffect, null, ref slotList);
                        // Occupied slots are dropped after the search, so only empty slots are
                        // offered.
                        SlotUtil.RemoveUnEmptySlot(m_Scene, slotList);
                        if (isTarget)
                        {
                            slotOption.m_SlotOption = ESlotOption.Target;
                        }

                        for (int i = 0; i < slotList.Count; i++)
                        {
                            SlotOperationTip.SetEmptySlotsTip(true, slotList[i]);
                        }
                        if (slotList.Count == 0)
                        {
                            LogUtil.Log("ShowOperateTip 没有可选卡槽");
                            MessageBox.ShowUpTipString("没有可选卡槽");
                            Scene.ShowTipsText("NoSlot");
                            return false;
                        }
                        else
                        {
                            SetSelectBattleTargetTipString(m_CasterCard, optionType, null, skillEffect);
                        }
                    }

                    return true;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns None once the index has passed the last argument, for example after every
        /// argument is set.
        /// </summary>
        public EOptionType GetCurSkillTargetType()
        {
            EOptionType targetType = EOptionType.None;
            if (m_ArgCheckerArgs.m_CurrentSkillEffectIndex >= 0 && m_ArgCheckerArgs.m_CurrentSkillEffectIndex < m_ArgCheckerArgs.m_SkillArgs.Count)
            {
                targetType = m_ArgCheckerArgs.m_OptionTypes[m_ArgCheckerArgs.m_CurrentSkillEffectIndex];
            }
            return targetType;
        }
        /// <summary>
        /// Returns null when no argument is current, so callers must handle null before casting.
        /// </summary>
        public object GetCurOption()
        {
            if (m_ArgCheckerArgs.m_CurrentSkillEffectIndex >= 0 && m_ArgCheckerArgs.m_CurrentSkillEffectIndex < m_ArgCheckerArgs.m_SkillArgs.Count)
            {
                return m_ArgCheckerArgs.m_Options[m_ArgCheckerArgs.m_CurrentSkillEffectIndex];
            }
            return null;
        }

        public SkillEffectData GetCurSkillEffectData()
        {
            if (m_ArgCheckerArgs.m_CurrentSkillEffectIndex >= 0 && m_ArgCheckerArgs.m_CurrentSkillEffectIndex < m_ArgCheckerArgs.m_SkillArgs.Count)
            {
                return m_ArgCheckerArgs.m_SkillEffectDatas[m_ArgCheckerArgs.m_CurrentSkillEffectIndex];
            }

            return null;
        }

        /// <summary>
        /// Handles a clicked or table-picked card. A creature weapon being played checks and sends
        /// the equip at once. SearchCard either picks the equip target for a weapon chosen earlier
        /// or adds a battle card to m_SelectCards. Otherwise the card fills the pending discard, or
        /// the current Fighter or Card argument through OnSetOneArg. Failures reset only
        /// player-started operations; forced ones just return false so the player can click again.
        /// </summary>
        public bool OnSetCardArg(Card targetCard)
        {
            LogUtil.Log("OnSetCardArg targetCard=" + targetCard.GetDebugString());

            if (m_IsSelectingSkillIndex)
            {
                OnOperateFailed();
                Scene.Get().m_GameScene.m_SkillSelectPanel.Hiden(false);
                return false;
            }

            if (m_OperateType == EOperateType.UseCard && m_CasterCard.GetCardData().GetType() == ECardType.CreatureWeapon)
            {
                if (targetCard.ToCreatureCard() == null)
                {
                    OnOperateFailed();
                    LogUtil.LogError("不合适的装备对象");
                    Scene.ShowTipsText("Tips_InappropriateEquip");
                    return false;
                }
                if (!FightUtil.CanEquip(m_LocalFighter, m_CasterCard, (CreatureCard)targetCard))
                {
                    OnOperateFailed();
                    LogUtil.LogError("不合适的装备对象");
                    Scene.ShowTipsText("Tips_InappropriateEquip");
                    return false;
                }

                if (!FightUtil.IsCardCanBeTarget(m_LocalFighter, m_CasterCard, targetCard))
                {
                    OnOperateFailed();
                    LogUtil.LogError("不合适的装备对象");
                    Scene.ShowTipsText("Tips_InappropriateEquip");
                    return false;
                }

                // The equip packet carries the weapon's serial id, then the target creature's
                // serial id.
                Packet packet = m_Scene.m_GameConn.BeginWritePacket((ushort)EScenePacket.UseHandCard);
                packet.Write(m_CasterCard.m_SerialId);
                packet.Write(targetCard.m_SerialId);
                m_Scene.m_GameConn.EndPacket();
                LogUtil.LogFormat("使用装备卡:{0}->{1}", m_CasterCard.GetCardData().GetName(), targetCard.GetCardData().GetName());
                OnOperateFinish();
                Scene.Get().m_NoActionTime = 0;
                m_UseCardSuccess = true;
                return true;
            }
            else if (m_OperateType == EOperateType.SearchCard)
            {
                // After OnSelectCards picked a weapon that is going to the battlefield, a click
                // must land on one of the creatures that can carry it. The creature's serial id
                // becomes the argument.
                if (m_CurToBattleCard != null && m_CurToBattleCard.GetCardData().IsWeapon())
                {
                    List<Card> cardList = new List<Card>();
                    FightUtil.GetCanEquipCreatureCards(m_LocalFighter, m_CurToBattleCard, cardList);
                    if (cardList.IndexOf(targetCard) >= 0)
                    {
                        OnSearchCard_SetArg((int)targetCard.m_SerialId);
                    }
                    else
                    {
                        LogUtil.LogError("SearchCard 装备对象不合适:"+targetCard.GetCardData().GetName());
                    }
                }
                else if (m_NeedSelectCardCount > 0 && CardUtil.IsValidCard(m_SkillPacketInfo.m_Caster, m_SkillPacketInfo.m_CasterCard
                    ,targetCard,m_SkillPacketInfo.m_SkillEffectData.GetCardOption(3), m_SkillPacketInfo.m_SkillEffectData))
                {
                    // A source fighter index of 0 or 1 limits picks to cards controlled by that
                    // fighter. 2 accepts either fighter.
                    if (m_SearchCardBhvArg.m_FromFighterIndex == 0 || m_SearchCardBhvArg.m_FromFighterIndex == 1)
                    {
                        if (targetCard.m_Controler.GetFighterIndex() != m_SearchCardBhvArg.m_FromFighterIndex)
                        {
                            return false;
                        }
                    }

                    if (m_SelectCards.IndexOf(targetCard) < 0)
                    {
                        m_SelectCards.Add(targetCard);
                        // The packet goes out once the count is reached. For example, with 2
                        // needed, the first click only adds the card; the second sends a count of
                        // 2 followed by both serial ids.
                        if (m_SelectCards.Count >= m_NeedSelectCardCount)
                        {
                            Packet packet = SceneMgr.GetConn().BeginWritePacket((ushort)EScenePacket.SearchCard);
                            packet.Write(m_SkillPacketInfo.m_ResolveSerialId);
                            packet.Write(m_SkillPacketInfo.m_CasterCardSerialId);
                            packet.Write(m_SelectCards.Count);
                            string strCards = "";
                            foreach (Card card in m_SelectCards)
                            {
                                packet.Write(card.m_SerialId);
                                strCards += card.GetCardData().GetName()+" ";
                            }
                            SceneMgr.GetConn().EndPacket();
                            LogUtil.LogFormat("SearchCard完成{0}:{1}", m_SkillPacketInfo.m_CasterCard.GetCardData().GetName(), strCards);
                        }
                    }
                }
            }
            else
            {
                // 弃牌
                if (IsInDiscardCard())
                {
                    // Discard picks are checked against the discard option. A card already chosen
                    // is ignored rather than counted twice.
                    if (!CardUtil.IsValidCard(m_LocalFighter, m_CasterCard, targetCard, m_ArgCheckerArgs.m_DiscardCardOption, null))
                    {
                        LogUtil.LogError("OnSetCardArg Error: Not valid card");
                        if (m_OperateType == EOperateType.UseCard || m_OperateType == EOperateType.UseActiveSkill)
                        {
                            OnOperateFailed();
                        }
                        return false;
                    }
                    if (m_ArgCheckerArgs.m_DiscardCards.Contains(targetCard))
                        return false;

                    LogUtil.LogFormat("设置牺牲或弃卡:{0}", targetCard.GetCardData().GetName());
                    OnSetOneArg((int)targetCard.m_SerialId);
                    return true;
                }

                if (m_ArgCheckerArgs.m_CurrentSkillEffectIndex >= 0 && m_ArgCheckerArgs.m_CurrentSkillEffectIndex < m_ArgCheckerArgs.m_SkillArgs.Count)
                {
                    EOptionType optionType = m_ArgCheckerArgs.m_OptionTypes[m_ArgCheckerArgs.m_CurrentSkillEffectIndex];

                    if (optionType == EOptionType.Fighter || optionType == EOptionType.Card)
                    {
                        LogUtil.LogFormat("OnSetCardArg:{0} SerialId={1}", targetCard.GetCardData().GetName(), targetCard.m_SerialId);
                    }

                    // Fighter
                    if (optionType == EOptionType.Fighter)
                    {
                        if (targetCard.GetCardData().GetType() != ECardType.Hero)
                        {
                            LogUtil.LogError("OnSetCardArg Error: Must Be Hero");
                            if (m_OperateType == EOperateType.UseCard || m_OperateType == EOperateType.UseActiveSkill)
                            {
                                OnOperateFailed();
                                MessageBox.ShowUpTipString(Util.GetString("Tips_TargetCardNotValid"));
                            }
                            return false;
                        }

                        // A Fighter argument is stored as the fighter index of the clicked hero's
                        // controller.
                        int targetFighterIndex = targetCard.m_Controler.m_FighterIndex;
                        LogUtil.LogFormat("设置目标玩家:{0}", targetFighterIndex == m_LocalFighter.m_FighterIndex ? "自己" : "对手");
                        OnSetOneArg(targetFighterIndex);
                        return true;
                    }
                    // Card
                    else if (optionType == EOptionType.Card)
                    {
                        CardOption cardOption = (CardOption)(m_ArgCheckerArgs.m_Options[m_ArgCheckerArgs.m_CurrentSkillEffectIndex]);
                        if (cardOption == null)
                            return false;

                        if (cardOption.m_CardOption == ECardOption.Target)
                        {
                            if (m_OperateType == EOperateType.UseCard || m_OperateType == EOperateType.UseActiveSkill)
                                CardUtil.s_CheckCardFlag_CanBeTarget = true;

                            // Target card arguments are validated with the static can-be-target
                            // flag set for player-started operations, and the flag is cleared
                            // right after.
                            var ret = (CardUtil.IsValidCard(m_LocalFighter, m_CasterCard, targetCard, cardOption, null, m_ArgCheckerArgs));

                            CardUtil.s_CheckCardFlag_CanBeTarget = false;

                            if (!ret)
                            {
                                LogUtil.LogError("OnSetCardArg Error: Not valid card");
                                if (m_OperateType == EOperateType.UseCard || m_OperateType == EOperateType.UseActiveSkill)
                                {
                                    OnOperateFailed();
                                    MessageBox.ShowUpTipString(Util.GetString("Tips_TargetCardNotValid"));
                                }
                                return false;
                            }

                            // During a UseHandCard guide with a slot set, only the card serial ids
                            // named by the guide are accepted.
                            if (GuideMgr.GetInstance().m_CurGuide != null && GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.UseHandCard
                            && GuideMgr.GetInstance().m_CurGuide.m_Data.m_Slot > 0)
                            {
                                if (GuideMgr.GetInstance().m_CurGuide.m_Data.m_SelfCardSid > 0 || GuideMgr.GetInstance().m_CurGuide.m_Data.m_OppCardSid > 0)
                                {
                                    if (targetCard.m_SerialId != GuideMgr.GetInstance().m_CurGuide.m_Data.m_SelfCardSid && targetCard.m_SerialId != GuideMgr.GetInstance().m_CurGuide.m_Data.m_OppCardSid)
                                    {
                                        return false;
                                    }
                                }
                            }
                            // In the welcome scene, with no guide running, cards listed in
                            // m_SkillCantAttckSlefIds cannot target the local fighter's own cards;
                            // a guide mask explains why.
                            if (Scene.Get() != null && Scene.Get().m_SceneType == ESceneType.WelecomeScene)
                            {
                                if (GuideMgr.GetInstance().m_CurGuide == null && targetCard.GetControler() == Scene.Get().GetLocalFighter())
                                {
                                    ushort tempCardID = m_CasterCard.GetCardData().GetId();
                                    if (GuideMgr.m_SkillCantAttckSlefIds != null && GuideMgr.m_SkillCantAttckSlefIds.Contains(tempCardID))
                                    {
                                        GuideMgr.GetInstance().ActiveMaskRectHighLight(null, (GameObject obj2) =>
                                        {
                                            GameScene.ClosePreviewCard(null);
                                            GuideMgr.s_GuideTalk.gameObject.SetActive(false);
                                        }, null, "Guide_CantUseToSelf");
                                        return false;
                                    }
                                }
                            }
                            LogUtil.LogFormat("设置目标卡:{0}", targetCard.GetCardData().GetName());
                            // The picked card is kept in m_TargetCards. OnSetAllArgsOK passes the
                            // first entry to the final condition check.
                            m_ArgCheckerArgs.m_TargetCards.Add(targetCard);
                            OnSetOneArg((int)targetCard.m_SerialId);
                            return true;
                        }
                        else if (cardOption.m_FighterOption == EFighterOption.Target)
                        {
                            if (targetCard.GetCardData().GetType() != ECardType.Hero)
                            {
                                LogUtil.LogError("OnSetCardArg Error: Must Be Hero");
                                if (m_OperateType == EOperateType.UseCard || m_OperateType == EOperateType.UseActiveSkill)
                                {
                                    OnOperateFailed();
                                }
                                return false;
                            }

                            int targetFighterIndex = targetCard.m_Controler.m_FighterIndex;
                            LogUtil.LogFormat("设置目标玩家:{0}", targetFighterIndex == m_LocalFighter.m_FighterIndex ? "自己" : "对手");
                            OnSetOneArg(targetFighterIndex);
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Decides whether a clicked card should open a follow-up choice instead of being used
        /// directly, and fills selectList with the choices. A null list is replaced by a new local
        /// list that the caller never sees. The zone option is a bit mask tested against the card's
        /// zone type. targetCard is never reassigned.
        /// </summary>
        public bool CheckNeedReSelectCards(ref Card targetCard, List<Card> selectList)
        {
            if(selectList == null)
                selectList = new List<Card>();

            if (m_ArgCheckerArgs.m_CurrentSkillEffectIndex >= 0 && m_ArgCheckerArgs.m_CurrentSkillEffectIndex < m_ArgCheckerArgs.m_SkillArgs.Count)
            {
                CardOption cardOption = m_ArgCheckerArgs.m_Options[m_ArgCheckerArgs.m_CurrentSkillEffectIndex] as CardOption;
                if (cardOption == null)
                    return false;

                if (cardOption.m_CardZone != 0)
                {
                    if (targetCard.GetCardZone() == null)
                        return false;
                    if ((cardOption.m_CardZone & (uint)targetCard.GetCardZone().GetCardZoneType()) == 0)
                        return false;
                }

                if (cardOption.m_CardOption == ECardOption.Target)
                {
                    // A stack click offers every valid card in the stack, but only when the stack
                    // holds at least 3 cards.
                    if (targetCard.GetCardZone().GetCardZoneType() == ECardZone.Stack)
                    {
                        if (targetCard.GetCardZone().GetCardCount() < 3)
                            return false;

                        foreach (var card in targetCard.GetCardZone().m_Cards)
                        {
                            if (m_OperateType == EOperateType.UseCard || m_OperateType == EOperateType.UseActiveSkill)
                                CardUtil.s_CheckCardFlag_CanBeTarget = true;
                            var ret = (CardUtil.IsValidCard(m_LocalFighter, m_CasterCard, card, cardOption, null, null));
                            CardUtil.s_CheckCardFlag_CanBeTarget = false;

                            if (ret)
                            {
                                selectList.Add(card);
                            }
                        }
                        return true;
                    }
                    else
                    {
                        // On touch input only, a tap on a creature, or on a weapon equipped to
                        // one, offers that creature's valid weapons. This requires the option to
                        // allow battle cards and creature or hero weapons.
                        if (!Util.IS_TOUCH_OPERATION) return false;
                        if (targetCard.GetCardZone().GetCardZoneType() != ECardZone.Battle) return false;

                        if ((cardOption.m_CardZone & (uint)ECardZone.Battle) == 0)
                            return false;
                        if ((cardOption.m_CardType & (int)(ECardType.CreatureWeapon | ECardType.HeroWeapon)) == 0)
                            return false;

                        // 收集战场上选取目标人的装备
                        CreatureCard creatureCard = null;
                        if ((targetCard.GetCardData().GetType() & (ECardType.Creature | ECardType.Hero)) > 0)
                            creatureCard = targetCard.ToCreatureCard();
                        else if (targetCard.GetCardData().IsWeapon())
                        {
                            WeaponCard weapon = targetCard.ToWeaponCard();
                            if (weapon != null && weapon.m_EquipTarget != null)
                                creatureCard = weapon.m_EquipTarget.ToCreatureCard();
                        }
                        if (creatureCard == null)
                            return false;

                        if (creatureCard.GetWeaponCount() == 0)
                            return false;

                        for (int i = 0; i < creatureCard.GetMaxWeaponCount(); i++)
                        {
                            if (creatureCard.m_Weapons[i] != null)
                            {
                                WeaponCard weaponCard = creatureCard.m_Weapons[i].ToWeaponCard();
                                if (weaponCard == null)
                                    continue;

                                if (m_OperateType == EOperateType.UseCard || m_OperateType == EOperateType.UseActiveSkill)
                                    CardUtil.s_CheckCardFlag_CanBeTarget = true;
                                var ret = (CardUtil.IsValidCard(m_LocalFighter, m_CasterCard, weaponCard, cardOption, null, null));
                                CardUtil.s_CheckCardFlag_CanBeTarget = false;

                                if (ret)
                                {
                                    selectList.Add(weaponCard);
                                }
                            }
                        }

                        // 去重( 如果卡牌Name和isToken 都相同，只取其中一张卡)
                        if (selectList.Count > 1)
                        {
                            bool isAllSame = true;
                            for (int i = 1; i < selectList.Count; i++)
                            {
                                if (selectList[i].GetCardData().GetId() != selectList[0].GetCardData().GetId() || selectList[i].IsToken() != selectList[0].IsToken())
                                {
                                    isAllSame = false;
                                    break;
                                }
                            }

                            // When every collected weapon shares the same card id and token flag,
                            // only the last one is kept. For example, two identical token weapons
                            // become one, so no choice is needed.
                            if (isAllSame)
                            {
                                selectList.RemoveRange(0, selectList.Count - 1);
                            }
                        }

                        if (selectList.Count == 0)
                            return false;

                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Accepts a slot only when the current argument is a Slot. The value encodes fighter index
        /// times 10 plus slot index; for example, 13 logs as the opponent's or own fourth slot for
        /// fighter 1. An invalid slot resets only player-started operations.
        /// </summary>
        public bool OnSetCardArg_Slot(int slotValue)
        {
            if (m_ArgCheckerArgs.m_CurrentSkillEffectIndex >= 0 && m_ArgCheckerArgs.m_CurrentSkillEffectIndex < m_ArgCheckerArgs.m_SkillArgs.Count
                && m_ArgCheckerArgs.m_OptionTypes[m_ArgCheckerArgs.m_CurrentSkillEffectIndex] == EOptionType.Slot)
            {
                SlotOption slotOption = (SlotOption)(m_ArgCheckerArgs.m_Options[m_ArgCheckerArgs.m_CurrentSkillEffectIndex]);
                if (slotOption == null)
                    return false;

                if (!SlotUtil.IsValidSlot(m_LocalFighter, m_CasterCard, slotValue, slotOption, null))
                {
                    LogUtil.LogError("OnSetCardArg_Slot Error: Not valid slot");
                    if (m_OperateType == EOperateType.UseCard || m_OperateType == EOperateType.UseActiveSkill)
                    {
                        OnOperateFailed();
                    }
                    return false;
                }

                LogUtil.LogFormat("设置目标卡槽:{0}的第{1}个卡槽", slotValue / 10 == m_LocalFighter.m_FighterIndex ? "自己" : "对手", slotValue % 10 + 1);
                OnSetOneArg(slotValue);
                return true;
            }

            return false;
        }

        //---------------------------------------------------------------SearchCard

        public void BeginSearchCard(SearchCardBhvArg searchCardArg, SceneBehaviour bhv)
        {
            // Starts a server-requested search, asking the local player to pick cards; it always
            // reverts local operations and clears the old state first. Candidates come from the
            // behaviour's own list, or from a search of the named zone with the effect's card
            // option at position 3. Battle-zone searches highlight cards and wait for OnSetCardArg
            // clicks. Other zones open the choose table, and the behaviour stays not ready until
            // the table sets it ready.
            PlayerOperation.RevertLocalOperations();

            Clear(true);
            m_OperateType = EOperateType.SearchCard;
            m_SkillPacketInfo = searchCardArg.m_SkillInfor;
            m_CasterCard = searchCardArg.m_SkillInfor.m_CasterCard;
            m_SkillData = searchCardArg.m_SkillInfor.m_SkillData;
            m_SkillIndex = searchCardArg.m_SkillInfor.m_SkillIndex;
            m_SearchCardBhvArg = searchCardArg;

            LogUtil.Log("BeginSearchCard : "+m_CasterCard.GetCardData().GetName());

            List<Card> cardList = null;
            if (searchCardArg.m_Cards.Count > 0)
            {
                cardList = searchCardArg.m_Cards;
            }
            else
            {
                SkillEffectData skillEffectData = m_SkillPacketInfo.m_SkillEffectData;
                CardOption cardOption = skillEffectData.GetCardOption(3);
                if (searchCardArg.m_FromCardZoneType == (uint)ECardZone.Graveyard)
                {
                    cardList = new List<Card>();
                    for (int i = 0; i < 2; ++i)
                    {
                        Fighter fighter = null;
                        if (searchCardArg.m_FromFighterIndex == 2)
                        {
                            fighter = m_Scene.GetFighterByIndex(i);
                        }
                        else if (searchCardArg.m_FromFighterIndex == i)
                        {
                            fighter = m_Scene.GetFighterByIndex(searchCardArg.m_FromFighterIndex);
                        }
                        else
                        {
                            continue;
                        }

                        int count = 0;
                        CardUtil.SearchCardsOfCardZone(m_SkillPacketInfo.m_Caster, m_SkillPacketInfo.m_CasterCard, cardOption, skillEffectData, null, cardList,
                            0, ref count, fighter.m_GraveyardZone);
                    }
                }
                else if (searchCardArg.m_FromCardZoneType == (uint)ECardZone.Hand)
                {
                    // Only the local fighter's own hand can be searched. Any other hand leaves
                    // cardList null, and the final error branch is taken.
                    if (searchCardArg.m_FromFighterIndex == m_LocalFighter.GetFighterIndex())
                    {
                        cardList = new List<Card>();
                        int count = 0;
                        CardUtil.SearchCardsOfCardZone(m_SkillPacketInfo.m_Caster, m_SkillPacketInfo.m_CasterCard, cardOption, skillEffectData, null, cardList,
                            0, ref count, m_LocalFighter.m_HandZone);
                    }
                    else
                    {
                        LogUtil.LogError("BeginSearchCard Error : 看不到对手的手卡");
                    }
                }
                else if (searchCardArg.m_FromCardZoneType == (uint)ECardZone.Battle)
                {
                    cardList = new List<Card>();
                    for (int i = 0; i < 2; ++i)
                    {
                        Fighter fighter = null;
                        if (searchCardArg.m_FromFighterIndex == 2)
                        {
                            fighter = m_Scene.GetFighterByIndex(i);
                        }
                        else if (searchCardArg.m_FromFighterIndex == i)
                        {
                            fighter = m_Scene.GetFighterByIndex(searchCardArg.m_FromFighterIndex);
                        }
                        else
                        {
                            continue;
                        }

                        int count = 0;
                        CardUtil.SearchCardsOfCardZone(m_SkillPacketInfo.m_Caster, m_SkillPacketInfo.m_CasterCard, cardOption, skillEffectData, null, cardList,
                            0, ref count, fighter.m_BattleZone);
                    }
                    for (int i = 0; i < cardList.Count; i++)
                    {
                        CardOperationTip.SetCardTip(true, cardList[i], false, true);
                    }

                    cardList = null;
                    // Battle picks are counted in m_SelectCards. The text prompt is shown only
                    // when exactly one card is needed.
                    m_NeedSelectCardCount = searchCardArg.m_SearchCardCount;
                    m_SelectCards = new List<Card>();

                    if (searchCardArg.m_SearchCardCount == 1)
                    {
                        SetSelectBattleTargetTipString(m_CasterCard, EOptionType.Card, cardOption, skillEffectData);
                    }
                    LogUtil.LogFormat("BeginSearchCard : 需要选择{0}张战场上的卡", searchCardArg.m_SearchCardCount);
                    return;
                }
            }

            if (cardList != null && cardList.Count > 0)
            {
                // The behaviour is held not ready while the table is open. NeedSetReadyForBhv
                // gives the table the job of releasing it.
                bhv.SetReady(false);

                ChooseTable ctable = Scene.Get().m_GameScene.m_ChooseTable;
                ctable.ActiveTable(() =>
                {
                    ctable.Init(BhvArgType.SearchCard);

                    if (m_SkillPacketInfo != null && m_SkillPacketInfo.m_CasterCard != null)
                    {
                        ctable.m_ResonStr = m_SkillPacketInfo.m_CasterCard.GetCardData().GetName() + " 效果";
                    }

                    ctable.m_NeedChooseNum = searchCardArg.m_SearchCardCount;
                    foreach (Card card in cardList)
                    {
                        if (card.GetGameObject()!=null)
                        {
                            card.GetGameObject().SetActive(true);
                        }
                        ctable.PushCard(card);
                    }
                    ctable.PushCardEnded();
                    ctable.m_CallBackFun += OnSelectCardsCallback;
                    ctable.NeedSetReadyForBhv(bhv);

                    if (GuideMgr.GetInstance().m_CurGuide != null && GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.UseHandCard
                        && GuideMgr.GetInstance().m_CurGuide.m_CurStep == 1 && GuideMgr.GetInstance().m_CurGuide.m_Data.m_DeadSid > 0)
                    {
                        GuideMgr.GetInstance().m_CurGuide.m_Step = 2;
                    }
                });

                // If there are fewer candidates than required, the behaviour is released at once,
                // even though the table still opens.
                if (cardList.Count < searchCardArg.m_SearchCardCount)
                {
                    bhv.SetReady(true);
                    LogUtil.LogError("BeginSearchCard ERROR cardList.Count=" + cardList.Count + " m_SearchCardCount=" + searchCardArg.m_SearchCardCount);
                }
            }
            else
            {
                LogUtil.LogError("BeginSearchCard ERROR cardList=null");
            }
        }

        /// <summary>
        /// In watch mode nothing is sent, but the table still closes. An empty selection returns
        /// early and leaves the table open.
        /// </summary>
        public void OnSelectCardsCallback(List<Card> cards)
        {
            if (!Scene.Get().m_IsWatchMode)
            {
                List<Card> selectedCards = Scene.Get().m_GameScene.m_ChooseTable.GetSelectedCards();
                if (selectedCards.Count == 0)
                {
                    LogUtil.Log("没有卡牌被选择");
                    return;
                }
                OnSelectCards(selectedCards);
            }

            Scene.Get().m_GameScene.m_ChooseTable.CloseTable(false);
        }

        /// <summary>
        /// Closing the table abandons a player-started operation. A forced one stays active.
        /// </summary>
        public void OnCloseCardsCallback(List<Card> cards)
        {
            if (!IsForceOperate())
            {
                OnOperateFailed();
            }
        }

        /// <summary>
        /// Applies choose-table picks. For a player-started use, an empty pick fails the operation.
        /// DiscardX adds every card and continues, while a counted discard feeds each card through
        /// OnSetCardArg, and anything else accepts exactly one card. For SearchCard, a battle-zone
        /// destination needs one card and asks for a slot or an equip target. Other destinations
        /// send the chosen serial ids at once.
        /// </summary>
        public void OnSelectCards(List<Card> selectCards)
        {
            if(m_OperateType == EOperateType.UseCard|| m_OperateType == EOperateType.UseActiveSkill)
            {
                if (selectCards.Count == 0)
                {
                    OnOperateFailed();
                    return;
                }

                if (IsInDiscardCard())
                {
                    if (m_ArgCheckerArgs.m_NeedDiscardCardNumber.m_NumberType == ENumberType.DiscardX)
                    {
                        foreach (Card card in selectCards)
                        {
                            m_ArgCheckerArgs.m_DiscardCards.Add(card);
                        }
                        OnDiscardCardOK();
                    }
                    else
                    {
                        foreach (Card card in selectCards)
                        {
                            OnSetCardArg(card);
                        }
                    }
                }
                else
                {
                    if (selectCards.Count == 1)
                    {
                        OnSetCardArg(selectCards[0]);
                    }
                    else
                    {
                        LogUtil.LogError("OnSelectCards Error:UseCard时,不应该选择多张卡");
                    }
                }
            }
            else if (m_OperateType == EOperateType.SearchCard)
            {
                Fighter caster = m_SkillPacketInfo.m_Caster;
                Card casterCard = m_SkillPacketInfo.m_CasterCard;
                SkillEffectData skillEffectData = m_SkillPacketInfo.m_SkillEffectData;
                CardOption cardOption = skillEffectData.GetCardOption(3);
                FighterCardZone fighterCardZone = skillEffectData.GetFighterCardZone(4);
                SlotOption slotOption = skillEffectData.GetSlotOption(5);
                // The destination comes from the effect's fighter-card-zone option at position 4.
                // Only a battlefield destination needs a second pick.
                if (fighterCardZone.m_CardZone == (uint)ECardZone.Battle)
                {
                    if (selectCards.Count == 1)
                    {
                        Card selectCard = selectCards[0];
                        m_CurToBattleCard = selectCard;
                        // The chosen card is removed from the table, so the next click on the
                        // board supplies its slot or equip target.
                        Scene.Get().m_GameScene.m_ChooseTable.RemoveCard(m_CurToBattleCard, true);

                        if (selectCard.GetCardData().GetType() == ECardType.Creature)
                        {
                            List<int> slotList = new List<int>();
                            SlotUtil.GetSlots(caster, casterCard, slotOption, skillEffectData, null, ref slotList);
                            if (slotList.Count == 0)
                            {
                                // With no valid slot, or no creature able to carry the weapon, the
                                // search is completed at once with -1 as the argument.
                                OnSearchCard_SetArg(-1);
                            }
                            else
                            {
                                for (int i = 0; i < slotList.Count; i++)
                                {
                                    SlotOperationTip.SetEmptySlotsTip(true, slotList[i]);
                                }
                                LogUtil.Log("选择一个卡槽 : " + selectCard.GetCardData().GetName());
                            }
                        }
                        else if (selectCard.GetCardData().IsWeapon())
                        {
                            List<Card> cardList = new List<Card>();
                            FightUtil.GetCanEquipCreatureCards(m_LocalFighter, selectCard, cardList);
                            if (cardList.Count == 0)
                            {
                                OnSearchCard_SetArg(-1);
                            }
                            else
                            {
                                for (int i = 0; i < cardList.Count; i++)
                                {
                                    CardOperationTip.SetCardTip(true, cardList[i], false, true);
                                }
                                LogUtil.Log("选择一个装备对象 : " + selectCard.GetCardData().GetName());
                            }
                        }
                    }
                    else
                    {
                        LogUtil.LogError("SearchCard OnSelectCards 暂不支持进场多选的情况");
                    }
                }
                else
                {
                    Packet packet = SceneMgr.GetConn().BeginWritePacket((ushort)EScenePacket.SearchCard);
                    packet.Write(m_SkillPacketInfo.m_ResolveSerialId);
                    packet.Write(m_SkillPacketInfo.m_CasterCardSerialId);
                    packet.Write(selectCards.Count);
                    foreach (Card card in selectCards)
                    {
                        packet.Write(card.m_SerialId);
                    }
                    SceneMgr.GetConn().EndPacket();
                    LogUtil.LogFormat("SearchCard完成:{0}", casterCard.GetCardData().GetName());
                }
            }
            else
            {
                if (selectCards.Count == 1)
                {
                    OnSetCardArg(selectCards[0]);
                }
            }
        }

        /// <summary>
        /// Completes a search that puts one card into play. The packet holds the resolve serial id,
        /// the caster card serial id, a count of 1, the card's serial id and arg. arg is a slot
        /// value, a target card serial id, or -1. Without a card chosen in OnSelectCards, nothing
        /// is sent.
        /// </summary>
        public void OnSearchCard_SetArg(int arg)
        {
            if (m_CurToBattleCard == null) return;

            Packet packet = SceneMgr.GetConn().BeginWritePacket((ushort)EScenePacket.SearchCard);
            packet.Write(m_SkillPacketInfo.m_ResolveSerialId);
            packet.Write(m_SkillPacketInfo.m_CasterCardSerialId);
            packet.Write(1);
            packet.Write(m_CurToBattleCard.m_SerialId);
            packet.Write(arg);
            SceneMgr.GetConn().EndPacket();
            LogUtil.LogFormat("SearchCard完成{0}:{1}->{2}", m_SkillPacketInfo.m_CasterCard.GetCardData().GetName(), m_CurToBattleCard.GetCardData().GetName(), arg);
        }

        /// <summary>
        /// After the discard is complete, tips are cleared and effect arguments are prompted. If
        /// none remain, the packet is sent at once.
        /// </summary>
        public void OnDiscardCardOK()
        {
            CardOperationTip.ClearAllCardsTips();
            SlotOperationTip.ClearAllBattleZoneTips();

            if (!BeginSetArg())
            {
                if (m_OperateType == EOperateType.UseCard || m_OperateType == EOperateType.UseActiveSkill)
                {
                    OnOperateFailed();
                }
                return;
            }

            if (IsSetAllArgsOK())
            {
                OnSetAllArgsOK();
            }
        }

        /// <summary>
        /// During a discard, arg is a card serial id that is looked up and added. The discard
        /// completes only when the count equals the required count exactly. Otherwise arg fills the
        /// current effect argument and the index advances; past the last argument the packet is
        /// sent, or else the next prompt is shown.
        /// </summary>
        public void OnSetOneArg(int arg)
        {
            if (IsInDiscardCard())
            {
                Card discardCard = m_Scene.GetCardBySerialId((uint)arg);
                m_ArgCheckerArgs.m_DiscardCards.Add(discardCard);
                if (m_ArgCheckerArgs.m_NeedDiscardCardCount > 0 && m_ArgCheckerArgs.m_DiscardCards.Count == m_ArgCheckerArgs.m_NeedDiscardCardCount)
                {
                    OnDiscardCardOK();
                }
            }
            else
            {
                CardOperationTip.ClearAllCardsTips();
                SlotOperationTip.ClearAllBattleZoneTips();

                m_ArgCheckerArgs.m_SkillArgs[m_ArgCheckerArgs.m_CurrentSkillEffectIndex] = arg;
                m_ArgCheckerArgs.m_CurrentSkillEffectIndex++;
                if (m_ArgCheckerArgs.m_CurrentSkillEffectIndex >= m_ArgCheckerArgs.m_SkillArgs.Count)
                {
                    OnSetAllArgsOK();
                }
                else
                {
                    ShowOperateTip();
                }
            }
        }

        /// <summary>
        /// Done means no discard is pending and the current index has reached the number of skill
        /// arguments.
        /// </summary>
        public bool IsSetAllArgsOK()
        {
            if (IsInDiscardCard())
                return false;

            if (m_ArgCheckerArgs.m_CurrentSkillEffectIndex >= m_ArgCheckerArgs.m_SkillArgs.Count)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sends the finished operation according to its type. A hero weapon sends just its serial
        /// id. A magic card re-checks its activation conditions and mana, then sends skill index,
        /// optional discards and arguments. An active skill re-checks, then sends the granted-skill
        /// serial id. A pending skill sends its source identity and arguments, with no discard
        /// block. Any other case is cleared as a cancel unless it is forced.
        /// </summary>
        public bool OnSetAllArgsOK()
        {
            if (m_OperateType == EOperateType.UseCard)
            {
                // 主角装备
                if (m_CasterCard.m_CardData.GetType() == ECardType.HeroWeapon)
                {
                    Packet packet = m_Scene.m_GameConn.BeginWritePacket((ushort)EScenePacket.UseHandCard);
                    packet.Write(m_CasterCard.m_SerialId);
                    m_Scene.m_GameConn.EndPacket();
                    LogUtil.LogFormat("使用主角装备卡:{0}", m_CasterCard.GetCardData().GetName());
                    OnOperateFinish();
                    Scene.Get().m_NoActionTime = 0;
                    m_UseCardSuccess = true;
                    return true;
                }
                // 手卡
                else if (m_CasterCard.m_CardData.GetType() == ECardType.Magic || m_CasterCard.m_CardData.GetType() == ECardType.InstantMagic)
                {
                    // 再次检查条件
                    int checkFlag = 0;

                    // 法术能力再次检查
                    MagicSkillData magicCardData = (MagicSkillData)m_SkillData;

                    Card targetCard = null;
                    if (m_ArgCheckerArgs.m_TargetCards != null && m_ArgCheckerArgs.m_TargetCards.Count > 0)
                        targetCard = m_ArgCheckerArgs.m_TargetCards[0];

                    int checkModifyManaValue = 0;
                    // The condition re-check can add an extra mana amount. For example, a card
                    // costing 3 with 2 extra needs 5, so it fails with 4 mana.
                    if (!ArgChecker.CheckActiveConditionArgsAgain_Inner(m_LocalFighter, m_CasterCard, magicCardData.m_ActiveConditions, targetCard, ref checkModifyManaValue))
                    {
                        checkFlag = 1;
                        Scene.ShowTipsText("NoMana");
                    }
                    else
                    {
                        int nManaNeed = NumberUtil.GetInstance().GetValue(m_CasterCard.GetCardData().GetLevel(), m_LocalFighter, m_CasterCard, null, null);
                        if (checkModifyManaValue + nManaNeed > m_LocalFighter.m_Mana)
                        {
                            checkFlag = 2;
                            Scene.ShowTipsText("NoMana");

                        }
                    }

                    if (checkFlag > 0)
                    {
                        LogUtil.LogError("使用法术失败,再次检查条件失败!");
                        Scene.ShowTipsText("Tips_SkillFaild");
                        OnOperateFailed();
                        return false;
                    }
                    if (GuideMgr.m_NoteFlag)
                    {
                        if ((GuideMgr.GetInstance().m_CurGuide != null) && (GuideMgr.GetInstance().m_CurGuide.m_Data != null))
                        {
                            if ((GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.UseMagicCard || GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.UseMagicCardSed))
                            {
                                // Guided magic use with a single argument must match both the
                                // guide's card id and the id of the battle card the argument
                                // points to.
                                if (m_ArgCheckerArgs.m_SkillArgs.Count == 1)
                                {
                                    Card tempCard = null;
                                    if (GuideMgr.GetInstance().m_CurGuide.m_Data.m_SelfCardSid > 0)
                                    {
                                        tempCard = GuideMgr.GetBattleCardById(m_ArgCheckerArgs.m_SkillArgs[0], Scene.Get().GetLocalFighter());
                                    }
                                    else if (GuideMgr.GetInstance().m_CurGuide.m_Data.m_OppCardSid > 0)
                                    {
                                        tempCard = GuideMgr.GetBattleCardById(m_ArgCheckerArgs.m_SkillArgs[0], Scene.Get().GetOpponentFighter());
                                    }
                                    if (tempCard != null)
                                    {
                                        if ((m_CasterCard.GetCardData().GetId() != GuideMgr.GetInstance().m_CurGuide.m_Data.m_CardId) || (tempCard.GetCardData().GetId() != GuideMgr.GetInstance().m_CurGuide.m_Data.m_ToCardId))
                                        {
                                            MessageBox.ShowUpTipString(Util.GetString("Guide_OpperateError"));
                                            return false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Packet order is the serial id, the skill index as a ushort, then a discard
                    // count and serials only when a discard requirement exists, then every skill
                    // argument. The server reads the fields in this order.
                    Packet packet = m_Scene.m_GameConn.BeginWritePacket((ushort)EScenePacket.UseHandCard);
                    packet.Write(m_CasterCard.m_SerialId);
                    packet.Write((ushort)m_SkillIndex);
                    Scene.Get().m_NoActionTime = 0;

                    // 弃牌
                    if (m_ArgCheckerArgs.m_NeedDiscardCardNumber != null)
                    {
                        packet.Write(m_ArgCheckerArgs.m_DiscardCards.Count);
                        foreach (Card card in m_ArgCheckerArgs.m_DiscardCards)
                        {
                            packet.Write(card.m_SerialId);
                        }
                    }

                    // 能力参数
                    for (int i = 0; i < m_ArgCheckerArgs.m_SkillArgs.Count; i++)
                    {
                        packet.Write(m_ArgCheckerArgs.m_SkillArgs[i]);
                    }

                    m_Scene.m_GameConn.EndPacket();
                    LogUtil.LogFormat("使用手卡:{0}", m_CasterCard.GetCardData().GetName());

                    OnOperateFinish();
                    m_UseCardSuccess = true;
                    return true;
                }
            }
            else if (m_OperateType == EOperateType.UseActiveSkill)
            {
                // 再次检查条件
                if (!ArgChecker.CheckActiveConditionArgsAgain(m_LocalFighter, (CreatureCard)m_CasterCard, (ActiveSkillData)m_SkillData, m_ArgCheckerArgs))
                {
                    LogUtil.LogError("使用技能失败,再次检查条件失败!");
                    Scene.ShowTipsText("Tips_SkillFaild");
                    OnOperateFailed();
                    return false;
                }

                Packet packet = m_Scene.m_GameConn.BeginWritePacket((ushort)EScenePacket.UseActiveSkill);
                packet.Write(m_CasterCard.m_SerialId);
                packet.Write(m_GetSkillSerialId);

                // 弃牌
                if (m_ArgCheckerArgs.m_NeedDiscardCardNumber != null)
                {
                    packet.Write(m_ArgCheckerArgs.m_DiscardCards.Count);
                    foreach (Card card in m_ArgCheckerArgs.m_DiscardCards)
                    {
                        packet.Write(card.m_SerialId);
                    }
                }

                // 能力参数
                for (int i = 0; i < m_ArgCheckerArgs.m_SkillArgs.Count; i++)
                {
                    packet.Write(m_ArgCheckerArgs.m_SkillArgs[i]);
                }
                m_Scene.m_GameConn.EndPacket();
                LogUtil.LogFormat("Client使用技能:{0}", m_CasterCard.GetCardData().GetName());
                OnOperateFinish();
                return true;
            }
            else if (m_OperateType == EOperateType.SetPendingSkillArgs)
            {
                // Pending-skill packets start with the effect card serial id so the server can
                // match the request it asked for, and they play the caster's after-argument voice.
                Packet packet = m_Scene.m_GameConn.BeginWritePacket((ushort)EScenePacket.SetPendingSkillArgs);
                packet.Write(m_EffectCardSerialId);
                packet.Write(m_CasterCard.m_SerialId);
                packet.Write(m_SourceCard.m_SerialId);
                packet.Write((ushort)m_SkillType);
                packet.Write((ushort)m_SkillIndex);
                for (int i = 0; i < m_ArgCheckerArgs.m_SkillArgs.Count; i++)
                {
                    packet.Write(m_ArgCheckerArgs.m_SkillArgs[i]);
                }
                m_Scene.m_GameConn.EndPacket();
                LogUtil.LogFormat("SetPendingSkillArgs完成:{0}", m_CasterCard.GetCardData().GetName());
                SoundPlayMgr.GetInstance().PlayCardVoice("aftersetskillarg", m_CasterCard, (int)m_CasterCard.m_SerialId);
                OnOperateFinish();
                return true;
            }

            // Reached only by a card use whose type has no send branch here, such as a creature.
            // That case is cleared as a cancel unless forced.
            if (!IsForceOperate())
            {
                Clear();
            }
            return false;
        }

        /// <summary>
        /// A single-skill card is cloned as one entry. A multi-skill card produces one
        /// skill-rendered card per skill; each keeps the original serial id and carries its skill
        /// and index in a CardTag_SkillData tag. A card with zero skills adds nothing.
        /// </summary>
        public void GetConfirm2Cards(Card card, List<Card> list)
        {
            if (card == null) return;

            if (card.GetCardData() == null) return;

            if (card.GetCardData().m_MagicSkillCount == 1)
            {
                Card cardNew = card.CloneCard();
                list.Add(cardNew);
                return;
            }

            for (int i = 0; i < card.GetCardData().m_MagicSkillCount; i++)
            {
                Card cardTmp = new Card();
                cardTmp.m_CardData = card.GetCardData();
                cardTmp.m_RenderType = ECardRenderType.SkillData;
                var cardTag = new CardTag_SkillData();
                cardTag.m_SkillData = card.GetCardData().m_MagicSkills[i];
                cardTag.m_SkillIndex = i;
                cardTmp.m_Tag = cardTag;
                cardTmp.m_CardZone = null;
                cardTmp.m_SerialId = card.m_SerialId;
                cardTmp.CreateRender();
                cardTmp.GetGameObject().SetActive(true);
                list.Add(cardTmp);
            }
        }

        /// <summary>
        /// Opens the skill choice for a card. The card itself is stored in the table's m_Tag so the
        /// callback can find it. Hand cards list one entry per magic skill. Creatures list one
        /// entry per granted active skill, shown with the source card's data. The tag index keeps
        /// the position in m_GetActiveSkills even when an entry with no source card is skipped.
        /// </summary>
        public void ShowMultiSelectSkillTable(Card card,EOperateType operateType)
        {
            ChooseTable ctable = Scene.Get().m_GameScene.m_ChooseTable;
            ctable.ActiveTable(() =>
            {
                ctable.Init(BhvArgType.SelectSkillIndex);
                ctable.m_NeedChooseNum = 0;

                ctable.m_Tag = card;

                if (operateType == EOperateType.UseCard)
                {

                    for (int i = 0; i < card.GetCardData().m_MagicSkillCount; i++)
                    {
                        Card cardTmp = new Card();
                        cardTmp.m_CardData = card.GetCardData();
                        cardTmp.m_RenderType = ECardRenderType.SkillData;
                        var cardTag = new CardTag_SkillData();
                        cardTag.m_SkillData = card.GetCardData().m_MagicSkills[i];
                        cardTag.m_SkillIndex = i;
                        cardTmp.m_Tag = cardTag;
                        cardTmp.m_CardZone = null;
                        cardTmp.CreateRender();
                        cardTmp.GetGameObject().SetActive(true);
                        ctable.PushCard(cardTmp);
                    }
                }
                else if (operateType == EOperateType.UseActiveSkill)
                {
                    CreatureCard creatureCard = card.ToCreatureCard();
                    for (int i = 0; i < creatureCard.GetActiveSkillCount(); i++)
                    {
                        GetSkillData getSkillData = creatureCard.m_GetActiveSkills[i];
                        Card sourceCard = getSkillData.GetSourceCard();
                        if (sourceCard == null )
                        {
                            LogUtil.LogError(string.Format("ShowMultiSelectSkillTable sourceCard == null creatureCard={0} m_GetActiveSkills[{1}]", creatureCard.GetCardData().GetName(), i));
                            continue;
                        }

                        Card cardTmp = new Card();
                        cardTmp.m_CardData = sourceCard.GetCardData();
                        cardTmp.m_RenderType = ECardRenderType.SkillData;
                        var cardTag = new CardTag_SkillData();
                        cardTag.m_SkillData = getSkillData.m_SkillData;
                        cardTag.m_SkillIndex = i;
                        cardTmp.m_Tag = cardTag;
                        cardTmp.m_CardZone = null;
                        cardTmp.CreateRender();
                        cardTmp.GetGameObject().SetActive(true);
                        ctable.PushCard(cardTmp);
                    }
                }

                ctable.PushCardEnded();
                ctable.m_CallBackFun += OnSelectMultiSelectSkill;
            });
        }

        /// <summary>
        /// Continues only with exactly one pick while a skill choice is still expected; anything
        /// else closes the table and fails. The table is closed before the operation restarts with
        /// the chosen index, and in watch mode nothing restarts.
        /// </summary>
        public void OnSelectMultiSelectSkill(List<Card> cards)
        {
            List<Card> selectCards = Scene.Get().m_GameScene.m_ChooseTable.GetSelectedCards();
            if (selectCards.Count != 1 || m_IsSelectingSkillIndex == false)
            {
                Scene.Get().m_GameScene.m_ChooseTable.CloseTable(true);
                OnOperateFailed();
                return;
            }

            Card card = (Card)(Scene.Get().m_GameScene.m_ChooseTable.m_Tag);
            CardTag_SkillData cardTag = (CardTag_SkillData)selectCards[0].m_Tag;
            int skillIndex = cardTag.m_SkillIndex;
            Scene.Get().m_GameScene.m_ChooseTable.CloseTable(true);
            if (card == null) return;
            if (!Scene.Get().m_IsWatchMode)
            {
                if (m_OperateType == EOperateType.UseCard)
                {
                    m_SkillIndex = cardTag.m_SkillIndex;
                    BeginUseCardBySkillIndex(m_SkillIndex, true);
                }
                else if (m_OperateType == EOperateType.UseActiveSkill)
                {
                    CreatureCard casterCard = card.ToCreatureCard();
                    if (casterCard == null)
                        return;

                    BeginUseActiveSkillByIndex(casterCard,skillIndex);
                }
            }
        }

        /// <summary>
        /// Non-magic cards need no confirmation, and magic cards with any skill count other than
        /// one always do. A single-skill card needs confirmation if its activation condition needs
        /// a target. It needs none if it must target a battle or stack card, and otherwise it does.
        /// </summary>
        public bool IsNeedConfirmUseMagicCard(Card casterCard)
        {
            if (!casterCard.GetCardData().IsMagic())
                return false;

            if (casterCard.GetCardData().m_MagicSkillCount !=1)
            {
                return true;
            }

            MagicSkillData magicSkillData = casterCard.GetCardData().m_MagicSkills[0];
            if (FightUtil.IsMagicNeedSelectActiveConditionTarget(casterCard.m_Controler, casterCard, magicSkillData))
            {
                return true;
            }

            if (FightUtil.IsSkillNeedSelectBattleOrStackTarget(casterCard.m_Controler, casterCard, magicSkillData))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Hero weapons and multi-skill magic cards can be used by dropping them anywhere. A
        /// single-skill magic card can too, unless it needs a battle or stack target. Every other
        /// card type returns false.
        /// </summary>
        public bool CanDirectUseInDragging(Card casterCard)
        {
            if (casterCard.GetCardData().IsHeroWeapon())
                return true;

            if (casterCard.GetCardData().IsMagic())
            {
                if (casterCard.GetCardData().m_MagicSkillCount > 1)
                    return true;
                else if (casterCard.GetCardData().m_MagicSkillCount == 1)
                {
                    MagicSkillData magicSkillData = casterCard.GetCardData().m_MagicSkills[0];
                    if (!FightUtil.IsSkillNeedSelectBattleOrStackTarget(casterCard.m_Controler, casterCard, magicSkillData))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
