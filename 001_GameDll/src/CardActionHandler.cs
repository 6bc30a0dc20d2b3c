/*
 * Runs a card's actions on a Unity object, advancing them once per frame in LateUpdate. Queued
 * actions run strictly one after another, each waiting for the previous one to complete, while
 * actions given to RunAction run side by side with the queue. Each accepted action is bound to
 * this handler and its card when added. Other code polls IsInAction and the lookup methods for
 * pending work, trims the queue with ClearAction, and completes Block actions with EndBlock.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using DG.Tweening;

namespace GameDll
{
    public class CardActionHandler : MonoBehaviour
    {
        /// <summary>
        /// Index 0 is the running action; it stays in the list until it reports completion.
        /// </summary>
        public List<CardAction> m_Actions = new List<CardAction>();
        public List<CardAction> m_ActionsRightNow = new List<CardAction>();
        public Animation m_Anim;
        public Card m_Card;
        public CardAction m_CurAct;

        /// <summary>
        /// An EnterZone into the local fighter's hand zone is dropped when the queue tail is the
        /// same kind of move to the same zone, so repeated moves collapse into the one already
        /// queued. Otherwise the action is bound and appended.
        /// </summary>
        public void PushAction(CardAction act)
        {
            if (act.GetAType() == ECardAct.EnterZone && m_Actions.Count > 0)
            {
                CardAction ap = m_Actions[m_Actions.Count - 1];
                if (ap.GetAType() == ECardAct.EnterZone &&
                    act.m_ToZone == ap.m_ToZone &&
                    act.m_ToZone == Scene.Get().GetLocalFighter().m_HandZone)
                {
                    if (ap.IsActived())
                    {
                        ap.Active();
                    }
                    return;
                }
            }

            act.m_Card = this.m_Card;
            act.m_Handler = this;
            m_Actions.Add(act);
        }

        public void RunAction(CardAction act)
        {
            act.m_Card = this.m_Card;
            act.m_Handler = this;
            m_ActionsRightNow.Add(act);
        }
        
        public bool HasActionType(ECardAct actType)
        {
            foreach (CardAction action in m_Actions)
            {
                if (action.GetAType() == actType)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The head may not yet have been picked up by LateUpdate, so the first queue entry is
        /// checked as well as m_CurAct.
        /// </summary>
        public bool IsInEnterZoneAct()
        {
            if (m_CurAct != null && m_CurAct.GetAType() == ECardAct.EnterZone)
            {
                return true;
            }

            if (m_Actions.Count > 0 && m_Actions[0] != null && m_Actions[0].GetAType() == ECardAct.EnterZone)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// With isRight true the whole queue and the current action are dropped; with false only
        /// the head stays, so a running action can finish while every later one is discarded. The
        /// parallel list is never touched.
        /// </summary>
        public void ClearAction(bool isRight = true)
        {
            if (isRight)
            {
                m_Actions.Clear();
                m_CurAct = null;
                return;
            }

            if (m_Actions.Count > 1)
            {
                this.m_Actions.RemoveRange(1, m_Actions.Count - 1);
            }
        }

        /// <summary>
        /// Set in Start; before that LateUpdate does nothing.
        /// </summary>
        private bool isActived;
        public void Start()
        {
            m_Anim = gameObject.GetComponent <Animation>();
            isActived = true;
        }

        public bool IsInAction()
        {
            if (m_Actions.Count > 0)
            {
                foreach(var v in m_Actions)
                {
                    if (!v.IsCompleted())
                    {
                        return true;
                    }
                }
            }

            if (m_ActionsRightNow.Count > 0)
            {
                foreach(var v in m_ActionsRightNow)
                {
                    if (!v.IsCompleted())
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The queue head takes one step per frame: it is activated, otherwise removed if complete,
        /// otherwise updated. Activation and removal each use up a frame, so a queued action is
        /// never updated in the frame it starts. Every parallel action is then activated and, in
        /// the same frame, either removed or updated.
        /// </summary>
        public void LateUpdate()
        {
            if (!isActived) return;
            int am_ActionsCount = m_Actions.Count;
            if (am_ActionsCount > 0)
            {
                m_CurAct = m_Actions[0];
                if (!m_CurAct.IsActived())
                {
                    m_CurAct.Active();
                }
                else
                if (m_CurAct.IsCompleted())
                {
                    m_Actions.RemoveAt(0);
                    m_CurAct = null;
                }
                else
                {
                    m_CurAct.OnUpdate();
                }
            }

            if (m_ActionsRightNow.Count > 0)
            {
                foreach (CardAction act in m_ActionsRightNow)
                {
                    if (!act.IsActived())
                    {
                        act.Active();
                    }
                }

                // Loops over a copy because removing from the list while enumerating it would
                // throw.
                CardAction[] cc = new CardAction[m_ActionsRightNow.Count];
                m_ActionsRightNow.CopyTo(cc);
                foreach (CardAction act in cc)
                {
                    if (act.IsCompleted())
                    {
                        m_ActionsRightNow.Remove(act);
                    }
                    else
                    {
                        act.OnUpdate();
                    }
                }
            }
        }

        public void FinishedMyCardSend()
        {
        }

        /// <summary>
        /// Marks every queued Block action whose arg equals this one as completed.
        /// </summary>
        public void EndBlock(BhvArg arg)
        {
            foreach (CardAction v in m_Actions)
            {
                if (v.GetAType() == ECardAct.Block &&
                    v.m_BhvArg == arg)
                {
                    v.SetCompleted(true);
                }
            }
        }

        /// <summary>
        /// Only queued actions with a ProptUpdate arg are checked, matched by the resolve serial id
        /// in its skill info.
        /// </summary>
        public bool FindActionByRsolveId(uint rsolveId)
        {
            foreach(var m in m_Actions)
            {
                if (m.m_BhvArg != null && 
                    m.m_BhvArg.GetAType() == BhvArgType.ProptUpdate)
                {
                    ProptUpdateArg p = m.m_BhvArg as ProptUpdateArg;
                    if (p.m_skillInfor.m_ResolveSerialId == rsolveId)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

         
        /// <summary>
        /// Only queued SkillAttack and ShowBigEffect actions are checked, matched by the resolve
        /// serial id in their packet info.
        /// </summary>
        public bool FindSkillActionByRsolveId(uint rsolveId)
        {
            foreach (var m in m_Actions)
            {
                if ( m.GetAType() == ECardAct.SkillAttack|| m.GetAType() == ECardAct.ShowBigEffect)
                {
                    if (m.m_skillpacketInfo.m_ResolveSerialId == rsolveId)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
