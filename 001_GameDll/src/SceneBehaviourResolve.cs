/*
 * Implements a resolve node that groups child behaviours under one resolve id and caster. Children
 * sit in two lists: m_Bhvs plays them in order, with the first unfinished child blocking the rest,
 * while every child in m_BhvsRightNow is updated each frame and dropped once complete. The node
 * completes only after both lists are empty, Active has set its ready flag and its force-finish
 * flag has been set from outside. While that flag is unset, the handler may still route new
 * arguments into it. On activation and completion it adjusts the caster card's skill tips, its
 * position and the turn button, depending on the resolve type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;

namespace GameDll
{
    public class SceneBehaviourResolve : SceneBehaviour
    {
        public Fighter                      m_Caster;
        public uint                         m_CasterId;
        public List<SceneBehaviour>         m_Bhvs;
        public List<SceneBehaviour>         m_BhvsRightNow;

        public SkillData                    m_SkillData;
        public bool                         m_HasMulitAttackBuff;
        /// <summary>
        /// Starts true and is cleared for good by the first AttackArg. While it is true, arguments
        /// pushed with inQueue false go to m_BhvsRightNow.
        /// </summary>
        private bool                        m_PlayOnce = true;

        public SceneBehaviourResolve(uint id) : base(id)
        {
            m_Bhvs = new List<SceneBehaviour>();
            m_BhvsRightNow = new List<SceneBehaviour>();
        }

        public static SceneBehaviourResolve Create(uint rsolveId, uint castId, EResolveType rtype)
        {
            SceneBehaviourResolve bhv = new SceneBehaviourResolve(rsolveId);
            bhv.Init(rtype);
            bhv.m_CasterId = castId;
            return bhv;
        }

        /// <summary>
        /// Example: a non-attack argument with inQueue false joins m_BhvsRightNow. An AttackArg
        /// clears m_PlayOnce and joins m_Bhvs, and every later argument then joins m_Bhvs whatever
        /// inQueue says. Children are created with this node's resolve id.
        /// </summary>
        public override bool PushSubBhvArgs(BhvArg arg, bool inQueue)
        {
            if (arg is AttackArg)
            {
                if (m_PlayOnce)
                {
                    m_PlayOnce = false;
                }
            }
            if (m_PlayOnce && !inQueue)
            {
                SceneBehaviour sceneBhvRightNow = SceneBehaviourCommon.Create(arg, this.GetResolveId());
                m_BhvsRightNow.Add(sceneBhvRightNow);
            }
            else
            {
                SceneBehaviour sceneBhv = SceneBehaviourCommon.Create(arg, this.GetResolveId());
                m_Bhvs.Add(sceneBhv);
            }
            return true;
        }

        /// <summary>
        /// Adds a ready-made node directly, bypassing the m_PlayOnce routing that PushSubBhvArgs
        /// applies.
        /// </summary>
        public void PushBehaviour(SceneBehaviour bhv, bool inQueue)
        {
            if (inQueue)
                this.m_Bhvs.Add(bhv);
            else
                this.m_BhvsRightNow.Add(bhv);
        }

        /// <summary>
        /// Searches only the list chosen by inQueue and returns its first nested resolve with that
        /// id, or null.
        /// </summary>
        public SceneBehaviourResolve GetResolveBehaviourById(int id, bool inQueue)
        {
            List<SceneBehaviour> destList;
            if (inQueue)
                destList = this.m_Bhvs;
            else
                destList = this.m_BhvsRightNow;

            foreach (SceneBehaviour itm in destList)
            {
                SceneBehaviourResolve itmResolve=itm as SceneBehaviourResolve;
                if (itmResolve != null && itmResolve.GetResolveId()==id)
                {
                    return itmResolve;
                }
            }
            return null;
        }

        public SceneBehaviourCommon GetCommonBehaviourByType(BhvArgType type, bool inQueue)
        {
            List<SceneBehaviour> destList;
            if (inQueue)
                destList = this.m_Bhvs;
            else
                destList = this.m_BhvsRightNow;

            foreach (SceneBehaviour itm in destList)
            {
                SceneBehaviourCommon itmCommon = itm as SceneBehaviourCommon;
                if (itmCommon != null && itmCommon.m_BhvType == type)
                {
                    return itmCommon;
                }
            }
            return null;
        }

        /// <summary>
        /// Does nothing until activated, so children never run before Active has set the ready
        /// flag.
        /// </summary>
        public override void OnUpdate()
        {
            if (!IsActived())
            {
                return;
            }

            // The count is taken up front, as in the handler's queue pass, so children added
            // during this loop wait for the next update.
            int listCount = m_Bhvs.Count;
            if (listCount > 0)
            {
                for (int i = 0; i < listCount && m_Bhvs.Count > 0; ++i)
                {
                    SceneBehaviour bhv = m_Bhvs[0];
                    if (!bhv.IsActived())
                    {
                        bhv.Active();
                    }

                    if (!bhv.IsCompleted())
                    {
                        bhv.OnUpdate();
                    }

                    if (!bhv.IsCompleted())
                    {
                        break;
                    }
                    m_Bhvs.RemoveAt(0);
                }
            }


            if (m_BhvsRightNow.Count > 0)
            {
                // Completed children are collected and removed after the foreach, because removing
                // from a List while enumerating it throws InvalidOperationException.
                List<SceneBehaviour> ListNeedRemoveNodeList = null;
                foreach (SceneBehaviour bhv in m_BhvsRightNow)
                {
                    if (!bhv.IsActived())
                    {
                        bhv.Active();
                    }

                    if (!bhv.IsCompleted())
                    {
                        bhv.OnUpdate();
                    }

                    if (bhv.IsCompleted())
                    {
                        if (ListNeedRemoveNodeList == null)
                        {
                            ListNeedRemoveNodeList = new List<SceneBehaviour>();
                        }

                        ListNeedRemoveNodeList.Add(bhv);
                    }
                }

                if (ListNeedRemoveNodeList != null)
                {
                    foreach (SceneBehaviour node in ListNeedRemoveNodeList)
                    {
                        m_BhvsRightNow.Remove(node);
                    }
                }
            }
            // All four conditions must hold. Force-finish is set outside this class, so a node
            // whose children are all done still waits here.
            if (m_BhvsRightNow.Count <= 0 && m_Bhvs.Count <= 0 && IsForceFinish() && IsReady())
            {
                OnCompleted();
            }
        }

        /// <summary>
        /// For an attack whose caster card had a multi-attack buff, this pushes a move-to action
        /// toward the card's parent transform with 0.16f. After the deal-hand resolve, when the
        /// local fighter does not go first, the turn button is disabled and its countdown is set to
        /// 5.
        /// </summary>
        public override void AfterOnCompleted()
        {
            base.AfterOnCompleted();
            if (this.GetBType() == EResolveType.Attack)
            {
                Card card = Scene.Get().GetCardBySerialId(this.m_CasterId);
                if (card != null && this.m_HasMulitAttackBuff)
                {
                    CardAction cardAction = CardAction.CreateMoveTo(card.GetTransform().parent, 0.16f, false);
                    card.PushAction(cardAction);
                }
            }

            if (this.GetBType() != EResolveType.Trigger &&
                this.GetBType() != EResolveType.TriggerSpecialAbility)
            {
                if (this.GetBType() == EResolveType.dealHand)
                {
                    if (Scene.Get().m_FirstFighterIndex != Scene.Get().m_LocalFighterIndex)
                    {
                        Scene.Get().m_GameScene.SetTurnBtn(false);
                        Scene.Get().m_UpdateTurnButtonCountTime = 5f;
                    }
                }
            }
        }

        /// <summary>
        /// Sets ready before active so the completion check in OnUpdate can pass once the children
        /// are done. Trigger types hide the caster's skill tips; the Active type shows them only
        /// for cards not controlled by the local fighter.
        /// </summary>
        public override void Active()
        {
            SetReady(true);
            SetActived(true);
            LogUtil.Log("Resolve行为开始 "+ GetBType() + "   m_ResolveId= "+GetResolveId() + " CastId "+ m_CasterId);
            if (this.GetBType() == EResolveType.Trigger ||
                this.GetBType() == EResolveType.TriggerSpecialAbility)
            {
                Card c = Scene.Get().GetCardBySerialId(this.m_CasterId);
                if (c != null && c.GetCardRender() != null)
                {
                    c.GetCardRender().ShowUseSkillTips(false);
                    c.GetCardRender().HidenUseSkillTips(true);
                }
            }
            else if (this.GetBType() == EResolveType.Active)
            {
                Card c = Scene.Get().GetCardBySerialId(this.m_CasterId);
                if (c != null && c.GetCardRender() != null)
                {
                    if (c.GetControler() != Scene.Get().GetLocalFighter())
                    {
                        c.GetCardRender().ShowUseSkillTips(true);
                        c.GetCardRender().HidenUseSkillTips(true);
                    }
                }
            }

        }
    }
}
