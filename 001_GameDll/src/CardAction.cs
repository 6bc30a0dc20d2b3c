/*
 * Drives the on-screen animations of one card as a queue of small steps, each a CardAction. Static
 * Create* helpers build an action of a given ECardAct kind and fill in only the fields that kind
 * reads. Active() starts the step: it plays a named Animation clip, starts DOTween tweens, spawns
 * particle effects or clones, or updates the card's HUD numbers. IsCompleted() is then polled
 * until the step reports done, either through the flag that tween or delay callbacks set or
 * through the clip's play state. A Sequeue action holds child actions and, on each OnUpdate call,
 * moves through them one at a time.
 */
using System;
using DG.Tweening;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using DG.Tweening.Core.Easing;
using DG.Tweening.Plugins.Core;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Core.PathCore;

namespace GameDll
{
    /// <summary>
    /// One step of card presentation. The fields below act as a union: each ECardAct kind reads
    /// only a few of them, and the Create* helpers set exactly those. The owner is expected to call
    /// Active() once and then poll IsCompleted(). Sequences must also be ticked through OnUpdate().
    /// </summary>
    public class CardAction
    {
        /// <summary>
        /// Holds the Animation component that named-clip actions play and that IsCompleted
        /// inspects. Every action whose m_AniName ends up non-null needs this set before Active or
        /// IsCompleted runs.
        /// </summary>
        public CardActionHandler m_Handler = null;
        /// <summary>
        /// The card this action moves or decorates. A Sequeue copies its own m_Card into any child
        /// whose m_Card is still null when that child is activated.
        /// </summary>
        public Card m_Card = null;

        /// <summary>
        /// Set only by Active(). A Sequeue uses it to tell a child that is not yet started from one
        /// that is running.
        /// </summary>
        bool m_Actived = false;
        /// <summary>
        /// Done flag read by IsCompleted for kinds that have no animation clip. Tween OnComplete
        /// callbacks and DelayCall callbacks raise it, sometimes long after Active returns.
        /// </summary>
        bool m_Completed = false;
        ECardAct m_ActType;
        /// <summary>
        /// Duration in seconds. Several kinds treat a value below 0.001 as "snap instantly", and
        /// some kinds overwrite it inside Active (SkillAttack, ShowAttackValue, EnterZone, the arc
        /// fly).
        /// </summary>
        float m_Time;
		/// <summary>
		/// Only DelayTime uses this. It is stamped with Time.time in Active and compared against
		/// m_Time in IsCompleted.
		/// </summary>
		float m_StartTime;
        /// <summary>
        /// Name of the Animation clip for clip-driven kinds. When it is non-null, IsCompleted
        /// ignores m_Completed and checks the clip's play state instead.
        /// </summary>
        string m_AniName = null;
        /// <summary>
        /// Target scale for MoveToTrans. It defaults to unit scale, so a MoveToTrans also resets
        /// any scaling on the card.
        /// </summary>
        public Vector3 m_LocalScale = new Vector3(1, 1, 1);
        /// <summary>
        /// Target parent for MoveToTrans.
        /// </summary>
        public Transform m_OrgParent = null;
        /// <summary>
        /// Payload for ATTACK, ShowAttackValue and UpdateProptVal. It is cast to AttackArg or
        /// ProptUpdateArg according to the kind.
        /// </summary>
        public BhvArg m_BhvArg;
        /// <summary>
        /// Both callbacks are invoked synchronously by a CallBackFun action. The action is marked
        /// complete first, so a callback that queues more work sees this step as already finished.
        /// </summary>
        public CallBackFun m_CallBackFun = null;
        public CallBackFun1 m_CallBackFun1 = null;
        public object m_CallFunArg1 = null;
        /// <summary>
        /// Target local position for MoveToTrans and MoveTo. For MoveBy it holds the offset added
        /// to the current local position instead.
        /// </summary>
        public Vector3 m_LocalPos = Vector3.zero;
        /// <summary>
        /// Target local Euler rotation for MoveToTrans. Either zero, or 180 on Z for the face-down
        /// ("isBlack") variant.
        /// </summary>
        public Vector3 m_LocalRotate = Vector3.zero;
        public string m_Msg = null;
        private bool m_isShowEffect = false;
        private string m_strEffectName = "";
        private float m_RotaY = 0f;

        /// <summary>
        /// Child steps of a Sequeue. OnUpdate removes each child from the front of this very list
        /// once it completes, so a list passed to CreateSequeue is consumed.
        /// </summary>
        public List<CardAction> m_Actions = null;
        /// <summary>
        /// The child currently at the head of m_Actions. It is cleared when that child is removed.
        /// </summary>
        CardAction m_CurAct = null;

        /// <summary>
        /// Zone and slot that the EnterZone and LeaveStackZone_* kinds pass to
        /// CardZoneLayout.UpdateLayout before reading the card's m_OrgLocal* targets.
        /// </summary>
        public CardZone m_ToZone;
        int m_SlotId;
        public delegate void CallBackFun();
        public delegate void CallBackFun1(object obj);
        /// <summary>
        /// Target card for SkillAttack. The skill effect travels from m_Card to this card.
        /// </summary>
        Card m_targetCard;
        public SkillPacketInfo m_skillpacketInfo = null;
        /// <summary>
        /// Generic factory for kinds that need no extra fields. Kinds that rely on a clip get
        /// m_AniName from InitActName.
        /// </summary>
        public static CardAction Create(ECardAct atype, float dt = 0f)
        {
            CardAction action = new CardAction(atype, dt);
            return action;
        }
        /// <summary>
        /// Wraps a list of actions into one Sequeue action that plays them strictly in order. The
        /// list itself is stored, not copied.
        /// </summary>
        public static CardAction CreateSequeue(List<CardAction> actlist)
        {
            CardAction action = new CardAction(ECardAct.Sequeue);
            action.m_Actions = actlist;
            return action;
        }
        /// <summary>
        /// The default 0.9 s is the tween length. A null zone means "use the zone the card already
        /// reports" when the action starts.
        /// </summary>
        public static CardAction CreateEnterZone(float dt = 0.9f, CardZone toZone = null, int slotId = 0)
        {
            CardAction action = new CardAction(ECardAct.EnterZone, dt);
            action.m_ToZone = toZone;
            action.m_SlotId = slotId;
            return action;
        }

        /// <summary>
        /// Moves the card under a new parent and tweens it to that parent's origin. isBlack selects
        /// a 180° Z rotation instead of zero.
        /// </summary>
        public static CardAction CreateMoveTo(Transform parent, float dt = 0f, bool isBlack = false)
        {
            CardAction action = new CardAction(ECardAct.MoveToTrans, dt);
            action.m_OrgParent = parent;
            action.m_LocalPos = new Vector3(0, 0, 0);
            if(isBlack)
            {
                action.m_LocalRotate = new Vector3(0, 0, 180f);
            }
            else
            {
                action.m_LocalRotate = new Vector3(0, 0, 0);
            }
            

            return action;
        }

        /// <summary>
        /// Relative move. The delta is stored in m_LocalPos and added to whatever local position
        /// the card has when the action starts.
        /// </summary>
        public static CardAction CreateMoveBy(Vector3 delPos, float dt)
        {
            CardAction action = new CardAction(ECardAct.MoveBy, dt);
            action.m_LocalPos = delPos;

            return action;
        }




        /// <summary>
        /// Tweens a hand card back to its stored m_OrgLocal* pose over dt seconds.
        /// </summary>
        public static CardAction CreateClickHandCard(float dt)
        {
            CardAction action = new CardAction(ECardAct.ClickHandCard, dt);


            return action;
        }


        /// <summary>
        /// Same as CreateMoveTo, but the action has zero duration and an explicit local position.
        /// With m_Time 0, Active reparents with worldPositionStays false.
        /// </summary>
        public static CardAction CreateInitPos(Transform parent, Vector3 localPos, bool isBlack = false)
        {
            CardAction action = new CardAction(ECardAct.MoveToTrans, 0f);
            action.m_OrgParent = parent;
            action.m_LocalPos = new Vector3(0, 0, 0);
            action.m_LocalPos.x = localPos.x;
            action.m_LocalPos.y = localPos.y;
            action.m_LocalPos.z = localPos.z;
            if (isBlack)
            {
                action.m_LocalRotate = new Vector3(0, 0, 180f);
            }
            else
            {
                action.m_LocalRotate = new Vector3(0, 0, 0);
            }
           

            return action;
        }

       
      
        /// <summary>
        /// Completes immediately on Active after invoking m_CallBackFun and/or m_CallBackFun1. The
        /// caller assigns those fields after creating the action.
        /// </summary>
        public static CardAction CreateCallBackFun()
        {           
           return new CardAction(ECardAct.CallBackFun);
        }
        /// <summary>
        /// Pure wait of dt seconds, measured against Time.time from the moment the action is
        /// activated.
        /// </summary>
        public static CardAction CreateDelayTime(float dt= 0.9f)
        {
            return new CardAction(ECardAct.DelayTime, dt);
        }
        public ECardAct GetAType()
        {
            return m_ActType;
        }

        /// <summary>
        /// Toggles the can't-attack-this-turn particle effect on the card. isSleep false turns it
        /// off.
        /// </summary>
        public static CardAction CreateShowSleepEffect(bool isSleep = true)
        {
            CardAction action = new CardAction(ECardAct.Sleep);
            action.m_isShowEffect = isSleep;

            return action; 
        }
        /// <summary>
        /// Shows or hides a named particle effect on the card's transform. It completes at once.
        /// </summary>
        public static CardAction CreateShowEffect(string effectName,bool isShow = true)
        {
            CardAction action = new CardAction(ECardAct.ShowEffect);
            action.m_isShowEffect = isShow;
            action.m_strEffectName = effectName;
            return action;
        }
        /// <summary>
        /// Spawns a named effect under the table's "BigSkillEffect" node, using the given Y
        /// rotation. It completes at once.
        /// </summary>
        public static CardAction CreateShowBigEffect(string effectName, SkillPacketInfo skillpacketInfo, float rotaY)
        {
            CardAction action = new CardAction(ECardAct.ShowBigEffect);
            action.m_strEffectName = effectName;
            action.m_skillpacketInfo = skillpacketInfo;
            action.m_RotaY = rotaY;
            return action;
        }
        /// <summary>
        /// Carries a property change (attack, hp, mana or the Xiuwei value) to be applied to the
        /// card's UI when the action runs.
        /// </summary>
        public static CardAction CreateProptUpdate(BhvArg arg)
        {
            CardAction action = new CardAction(ECardAct.UpdateProptVal);
            action.m_BhvArg = arg;

            return action;
        }
        /// <summary>
        /// The time argument is stored but replaced with 0.35 in Active whenever both the target
        /// and the skill info are present.
        /// </summary>
        public static CardAction CreateSkillAttack(Card targetCard, SkillPacketInfo skillpacketInfo, float time= 0.5f)
        {
            CardAction action = new CardAction(ECardAct.SkillAttack, time);
            action.m_targetCard = targetCard;
            action.m_skillpacketInfo = skillpacketInfo;
            return action;
        }
        /// <summary>
        /// Shows a timed speech bubble next to the card.
        /// </summary>
        public static CardAction CreateCreatureCardTalk(string msg)
        {
            CardAction action = new CardAction(ECardAct.CreatureCardTalk);
            action.m_Msg = msg;
           

            return action;
        }

        /// <summary>
        /// Resets the runtime state. InitActName runs here while m_Card is still null, so
        /// EnterBattle and ExitBattle get no clip name yet. Active calls it again after the card
        /// has been assigned.
        /// </summary>
        public CardAction(ECardAct atype, float dt = 0f)
        {
            m_ActType = atype;
            m_Actived = false;
            m_Completed = false;
            m_Time = dt;
            m_AniName = null;
            m_isShowEffect = false;
            InitActName();
        }

        /// <summary>
        /// Maps the action kind to an Animation clip name. Kinds not listed keep m_AniName null,
        /// which makes them complete through m_Completed rather than through clip state.
        /// </summary>
        void InitActName()
        {
            switch (m_ActType)
            {
                case ECardAct.HandEnter:
                    m_AniName = "myCardSend";
                    break;
                case ECardAct.PreViewEnter:
                    m_AniName = "preViewEnter";
                    break;
                case ECardAct.PreViewExit:
                    m_AniName = "preViewExit";
                    break;
                // The clip depends on the card type. A hero uses one of two clips depending on
                // IsShowHeroCard. A type not listed here leaves the name null.
                case ECardAct.EnterBattle:
                    if (m_Card != null)
                    {
                        ECardType cardType = m_Card.GetCardData().GetType();
                        if (cardType == ECardType.Hero)
                        {
                            if (Scene.Get().m_GameScene.IsShowHeroCard())
                            {
                                m_AniName = "heroEnterBattle";
                            }
 
                            else
                                m_AniName = "heroEnterBattleHiden";

                        }
                            
                        else if (cardType == ECardType.CreatureWeapon || cardType == ECardType.HeroWeapon)
                            m_AniName = "weaponEnterBattle";
                        else if (cardType == ECardType.Creature)
                            m_AniName = "creatureEnterBattle";
                    }
                    break;
                // Same type-based choice as EnterBattle, but for leaving the battlefield.
                case ECardAct.ExitBattle:
                    if (m_Card != null)
                    {
                        ECardType cardTpye = m_Card.GetCardData().GetType();
                        if (cardTpye == ECardType.Hero)
                            m_AniName = "exitBattle";

                        else if (cardTpye == ECardType.CreatureWeapon || cardTpye == ECardType.HeroWeapon)
                            m_AniName = "weaponExitBattle";

                        else if (cardTpye == ECardType.Creature)
                            m_AniName = "creatureExitBattle";
                    }
                    break;
                case ECardAct.TurnToBack:
                    m_AniName = "turnToBack";
                    break;
                case ECardAct.TurnToFront:
                    m_AniName = "turnToFront";
                    break;

            }
        }
        /// <summary>
        /// Called from tween and delay callbacks to mark the step done, and from Active for steps
        /// that finish synchronously.
        /// </summary>
        public void SetCompleted(bool bl)
        {
            m_Completed = bl;
        }

        /// <summary>
        /// Resolved in three ways. DelayTime recomputes the flag from the elapsed time. Clip-driven
        /// actions report done once the clip is not playing or its normalizedTime has reached 1.
        /// All other actions return the stored flag.
        /// </summary>
        public bool IsCompleted()
        {
            // Example: activated at Time.time 10.0 with m_Time 0.9, this stays false until
            // Time.time is at least 10.9.
            if (ECardAct.DelayTime == m_ActType)
            {
                m_Completed = (Time.time - m_StartTime) >= m_Time;
            }
            else if (m_AniName != null)
            {
                // A clip that stopped early, or was never started, counts as complete, because
                // both parts of the condition must hold for "still running".
                return !(m_Handler.m_Anim.IsPlaying(m_AniName) && (m_Handler.m_Anim[m_AniName].normalizedTime < 1));
            }

            return m_Completed;
        }
        public bool IsActived()
        {
            return m_Actived;
        }

        /// <summary>
        /// Advances a Sequeue by at most one step per call: start the head child, or drop it once
        /// complete, or tick it (so nested sequences progress). For [A, B], the first call
        /// activates A; later calls tick A; the call that sees A complete removes it; the next call
        /// activates B. When the list is empty the sequence marks itself complete.
        /// </summary>
        public void OnUpdate()
        {
            // Only sequences have children to drive. Every other kind progresses through tweens,
            // callbacks or clips.
            if (m_ActType != ECardAct.Sequeue)
                return;

            if (m_Actions.Count > 0)
            {
                m_CurAct = m_Actions[0];
                if (!m_CurAct.IsActived())
                {
                    // A child created without a card inherits the sequence's card. Only m_Card is
                    // filled in here; m_Handler is not.
                    if (m_CurAct.m_Card == null)
                    {
                        m_CurAct.m_Card = m_Card;
                    }
                    m_CurAct.Active();
                }
                else
                {
                    if (m_CurAct.IsCompleted())
                    {
                        // Removing the child here means the next child starts on the following
                        // call, not in the same frame.
                        m_Actions.RemoveAt(0);
                        m_CurAct = null;
                    }
                    else
                    {
                        m_CurAct.OnUpdate();
                    }
                }
            }
            else
                SetCompleted(true);
        }
        /// <summary>
        /// Starts the step. InitActName runs again first so card-type-dependent clip names are
        /// resolved now that m_Card is set. Most branches either call SetCompleted(true)
        /// synchronously or arrange for a tween or delay callback to do it later.
        /// </summary>
        public void Active()
        {
            InitActName();
            m_Actived = true;
            switch (m_ActType)
            {
                // Marked complete before the callbacks run. An exception thrown inside a callback
                // therefore still leaves the step finished.
                case ECardAct.CallBackFun:
                    SetCompleted(true);
                    if (m_CallBackFun != null)
                        m_CallBackFun();

                    if (m_CallBackFun1 != null)
                        m_CallBackFun1(m_CallFunArg1);

                    break;
                // DOTween.Complete jumps any running tweens on this transform to their end values,
                // so the new rotation, scale and move start from a settled pose instead of
                // fighting older tweens.
                case ECardAct.MoveToTrans:
                    {
                        Transform trans = m_Card.GetTransform();
                        DOTween.Complete(trans);
                        trans.DOLocalRotate(m_LocalRotate, m_Time).SetEase(Ease.Linear);
                        trans.DOScale(m_LocalScale, m_Time).SetEase(Ease.Linear);
                        
                        // With zero duration, reparenting keeps the local values, so the tween's
                        // endpoint applies directly. Otherwise the world position is kept, so the
                        // card visibly travels from where it was to the new parent's local target.
                        if (m_Time == 0)
                        {
                            trans.SetParent(m_OrgParent, false);
                        }
                        else
                            trans.SetParent(m_OrgParent, true);
                        // Only the move tween signals completion. It has the same duration and
                        // linear ease as the rotate and scale tweens, so all three finish
                        // together.
                        trans.DOLocalMove(m_LocalPos, m_Time).SetEase(Ease.Linear).OnComplete(()=> {
                            SetCompleted(true);
                        });
                    
                    }
                    break;
                // Plain local move with DOTween's default ease. The parent is not changed.
                case ECardAct.MoveTo:
                    {
                        Transform trans = m_Card.GetTransform();
                        DOTween.Complete(trans);
                        trans.DOLocalMove(m_LocalPos, m_Time).OnComplete(() => {
                            SetCompleted(true);
                        });
                    }
                    break;
                case ECardAct.MoveBy:
                    {
                        Transform trans = m_Card.GetTransform();
                        DOTween.Complete(trans);
                        // Computed after Complete(), so earlier moves count. For example, local
                        // (1,0,0) plus a delta of (0,2,0) gives (1,2,0).
                        Vector3 dest = trans.localPosition + m_LocalPos;
                        trans.DOLocalMove(dest, m_Time).OnComplete(() => {
                            SetCompleted(true);
                        });
                    }
                    break;

                // Returns a hand card to its stored resting pose. Unlike the other moves it kills
                // only its own three tweens, identified by ID, instead of completing everything on
                // the transform.
                case ECardAct.ClickHandCard:
                    {
                        Transform trans = m_Card.GetTransform();
                        // The tween IDs are derived from the transform's instance ID. For an
                        // instance ID of -1234 the base is 8766, giving IDs 8767 (rotate), 8768
                        // (scale) and 8769 (move). A repeated click therefore cancels the previous
                        // return tween for the same card.
                        int actId = 10000 + trans.GetInstanceID();

                        DOTween.Kill(actId + 1);
                        DOTween.Kill(actId + 2);
                        DOTween.Kill(actId + 3);
                        trans.DOLocalRotate(m_Card.m_OrgLocalRotate, m_Time).SetEase(Ease.Linear).SetId(actId + 1);
                        trans.DOScale(m_Card.m_OrgLocalScale, m_Time).SetEase(Ease.Linear).SetId(actId + 2);
                        // Only the move tween carries the completion callback.
                        trans.DOLocalMove(m_Card.m_OrgLocalPos, m_Time).SetEase(Ease.Linear).SetId(actId + 3).OnComplete(() => {
                            SetCompleted(true);
                        });
                    }
                    break;
                // Places the card in its zone. The layout call runs first, then the card is
                // reparented to m_Card.m_ParentTrans and tweened or snapped to the card's
                // m_OrgLocalRotate, m_OrgLocalScale and m_OrgLocalPos.
                case ECardAct.EnterZone:
                    // Falls back to the card's current zone. If there is still no zone, or no
                    // transform, the step completes without moving anything.
                    if (m_ToZone == null)
                    {
                        m_ToZone = m_Card.GetCardZone();
                    }
                    if (m_ToZone == null)
                    {
                        SetCompleted(true);
                        break;
                    }

                    Transform tr = m_Card.GetTransform();
                    if (tr == null)
                    {
                        SetCompleted(true);
                        break;
                    }
                    // The m_OrgLocal* fields are read after this call, so the layout for the given
                    // slot has to be computed before any tween targets are taken.
                    CardZoneLayout.UpdateLayout(m_ToZone, m_Card, m_SlotId);
                    // On the battlefield, an active preview object overrides the resting local
                    // position with (0, 0.5, 0) and is sent to the parent's world position plus
                    // that offset. The preview mesh is hidden either at once or when its move
                    // finishes.
                    if (m_ToZone.GetCardZoneType() == ECardZone.Battle)
                    {
                        GameObject previewObj = m_Card.GetCardRender().m_previewObj;
                        if (previewObj != null && previewObj.activeInHierarchy) // 特效
                        {
                            m_Card.m_OrgLocalPos = new Vector3(0f, 0.5f, 0f);
                            if (m_Time < 0.001f)
                            {
                                previewObj.transform.position = m_Card.m_ParentTrans.position + m_Card.m_OrgLocalPos;
                                m_Card.GetCardRender().ShowCreaturePreviewMesh(false, Vector3.zero);
                            }
                            else
                            {
                                previewObj.transform.DOMove(m_Card.m_ParentTrans.position + m_Card.m_OrgLocalPos, m_Time).SetEase(Ease.Linear).OnComplete(() => {
                                    m_Card.GetCardRender().ShowCreaturePreviewMesh(false, Vector3.zero);
                                });
                            }
                        }
                    }
                    // A card still sitting at the renderer's initial spawn position is snapped
                    // into place instead of tweened in from that spot.
                    if (tr.position.Equals(CardRenderCreator.m_InitPosition))
                    {
                        m_Time = 0f;
                    }
                    // worldPositionStays true keeps the card where it is on screen, so the local
                    // tween below animates it from there into the slot.
                    tr.SetParent(m_Card.m_ParentTrans, true);
                    // Zones the local fighter cannot see get a 180° Z flip. Hand zones add
                    // CARD_ROTA_Z on top of it, so a face-down hand card is flipped and tilted.
                    if (!m_ToZone.m_IsLocalFighterCanSee)
                    {
                        m_Card.m_OrgLocalRotate.z = 180;
                        if (m_ToZone.GetCardZoneType() == ECardZone.Hand)
                            m_Card.m_OrgLocalRotate.z = 180 + CardZoneLayout.CARD_ROTA_Z;

                    }

                    // Pending tweens are only forced to finish when the card has data. Cards
                    // without data keep whatever tweens they are running.
                    if (m_Card.GetCardData() != null)
                        DOTween.Complete(tr);

                    // Durations under 1 ms are applied directly and complete synchronously.
                    // Otherwise three linear tweens run, and the move tween completes the step.
                    if (m_Time < 0.001f)
                    {
                        tr.localEulerAngles = m_Card.m_OrgLocalRotate;
                        tr.localScale = m_Card.m_OrgLocalScale;
                        tr.localPosition = m_Card.m_OrgLocalPos;
                        SetCompleted(true);
                    }
                    else
                    {
                        tr.DOLocalRotate(m_Card.m_OrgLocalRotate, m_Time).SetEase(Ease.Linear);
                        tr.DOScale(m_Card.m_OrgLocalScale, m_Time).SetEase(Ease.Linear);
                        tr.DOLocalMove(m_Card.m_OrgLocalPos, m_Time).SetEase(Ease.Linear).OnComplete(() => {
                            SetCompleted(true);
                        });
                    }
                    break;
                // Lifts the card's render object 1 unit along world Y in 0.1 s. The move's
                // completion ends the step.
                case ECardAct.ATTACK_PRE:
                    {
                        float dist = 1.0f;
                        GameObject go = m_Card.GetCardRender().GetObject();
                        Vector3 dest = go.transform.position + new Vector3(0, dist, 0);
                        go.transform.DOMove(dest, 0.1f).SetEase(Ease.Linear).OnComplete(() => {
                            SetCompleted(true);
                        });
                    }
                    break;

                // Plays the attacker-to-defender animation. The first callback queues a
                // ShowAttackValue action carrying the same AttackArg on the defender's own
                // handler. The second callback completes this step.
                case ECardAct.ATTACK:
                    {
                        AttackArg aarg = (AttackArg)m_BhvArg;

                        if (aarg == null)
                            break;

                        Card cast = aarg.m_CastCard;
                        Card dest = aarg.m_BlockCard;

                        // A missing attacker or defender, or a missing render object for either,
                        // ends the step immediately with no animation.
                        if (cast == null || dest == null)
                        {
                            SetCompleted(true);
                            break;
                        }

                        GameObject castObj = cast.GetCardRender().GetObject();
                        GameObject destObj = dest.GetCardRender().GetObject();
                        if (castObj == null || destObj == null)
                        {
                            SetCompleted(true);
                            break;
                        }
                        TweenAction.DoAttackAction(castObj, destObj, () => {
                            CardAction da = CardAction.Create(ECardAct.ShowAttackValue, 0f);
                            da.m_BhvArg = aarg;
                            dest.GetActionHandler().RunAction(da);
                        }, () => {
                            SetCompleted(true);
                        }, aarg.m_HasMulitAttackBuff);
                    }
                    break;
                // Only records the start time. IsCompleted does the actual timing.
                case ECardAct.DelayTime:
                    m_StartTime = Time.time;
                    break;
                case ECardAct.Sleep:
                    {
                        ParticleSystemMgr.ShowEffect(m_Card.GetTransform(), ParticleConfig.ParticleType_CantAttackFirstTurn, m_isShowEffect);
                        SetCompleted(true);
                    }
                    break;
                case ECardAct.ShowEffect:
                    {
                        ParticleSystemMgr.ShowEffect(m_Card.GetTransform(), m_strEffectName, m_isShowEffect);
                        SetCompleted(true);
                    }
                    break;
                // The effect is parented to the table's "BigSkillEffect" child, not to the card.
                case ECardAct.ShowBigEffect:
                    {
                        ParticleSystemMgr.ShowEffect(Scene.Get().m_GameScene.m_TableRoot.Find("BigSkillEffect"), m_strEffectName, true, m_RotaY);
                        SetCompleted(true);
                    }
                    break;
                // ShowSkillAttackEffect runs with a travel time of 0.35 s. Its returned value is
                // passed to Util.DelayCall as the delay, and the step completes once that delay
                // has passed.
                case ECardAct.SkillAttack:
                    {
                        if (m_targetCard != null && m_skillpacketInfo != null)
                        {
                            m_Time = 0.35f;
                            Util.DelayCall(ParticleSystemMgr.ShowSkillAttackEffect(m_Card, m_targetCard, m_skillpacketInfo,m_Time), GameScene.GetTableRoot(), () =>
                            {
                                SetCompleted(true);
                            });
                        }
                        else
                        {
                            SetCompleted(true);
                        }
                    }
                    break;
                // Shows a damage or heal number on this card, updates its HP display and plays the
                // matching shake, particle and sound feedback. It completes synchronously; the
                // floating number and shakes play on after the step reports done.
                case ECardAct.ShowAttackValue:
                    {
                        int delVal = 0;
                        int displayValue = 0;
                        bool isChange = true;
                        if (m_BhvArg.GetAType() == BhvArgType.Atk)
                        {
                            AttackArg arg = m_BhvArg as AttackArg;
                            if (arg != null)
                            {
                               delVal = arg.m_Damage;
                               displayValue = arg.m_Damage;
                            }
                            
                        }
                        else if (m_BhvArg.GetAType() == BhvArgType.ProptUpdate)
                        {
                            ProptUpdateArg arg = m_BhvArg as ProptUpdateArg;
                            if (arg != null)
                            {
                                delVal = arg.m_DelVal;
                                displayValue = arg.m_DisplayValue;
                                // A ProptUpdateArg that is not a delta carries an absolute target.
                                // That value is written with SetUI_HpNum further down instead of
                                // being added, and the shake and sound branch is skipped.
                                if (arg.m_IsDel == false)
                                {
                                    delVal = arg.m_ToVal;
                                    isChange = false;
                                }
                                ParticleSystemMgr.ShowSkillBeAttackEffect(arg.m_Card, arg.m_skillInfor);
                            }
                        }                        
                        // A duration of 0 or less than 1 ms defaults the floating number to 0.3 s.
                        if (m_Time <= 0.001f)
                        {
                            m_Time = 0.3f;
                        }                        
                        TweenAction.DoShowDamageAction(m_Card.GetCardRender().GetObject(), displayValue, null, m_Time);
                        // SetUI_HpAddNum returns the resulting HP. That value decides below
                        // whether a hero gets the death sound instead of a hit sound.
                        if (isChange)
                        {
                            int hp = m_Card.m_RenderObject.SetUI_HpAddNum(delVal, true);
                            if (delVal < 0)
                            {
                                //受到伤害抖动
                                Transform avator = m_Card.GetCardAvatorTrans();
                                if (m_BhvArg.GetAType() == BhvArgType.Atk)
                                {
                                    // The intensity tiers follow the size of the loss. A loss of
                                    // 1–4 shakes only the avatar slightly. A loss of 5–6 shakes it
                                    // harder and adds a 0.2 s camera shake. A loss of 7 or more
                                    // gives the strongest avatar and camera shake. For example,
                                    // delVal -5 takes the middle tier.
                                    if (delVal >= -4)
                                    {
                                        avator.DOShakePosition(0.1f, new Vector3(0.15f, 0, 0.15f), 10, 90);
                                    }
                                    else if (delVal >= -6)
                                    {
                                        avator.DOShakePosition(0.1f, new Vector3(0.2f, 0f, 0.2f), 20, 90);
                                        Camera.main.DOShakePosition(0.2f, new Vector3(0.1f, 0.1f, 0), 14, 90, true);
                                    }
                                    else
                                    {
                                        avator.DOShakePosition(0.1f, new Vector3(0.25f, 0f, 0.25f), 25, 90);
                                        Camera.main.DOShakePosition(0.25f, new Vector3(0.25f, 0.25f, 0), 14, 90, true);
                                    }

                                    // For real attacks, a directional hit effect points from the
                                    // attacker toward this card. The heavy variant is used once
                                    // the loss exceeds 6, the same cut-off as the strongest shake
                                    // tier.
                                    AttackArg arg = m_BhvArg as AttackArg;
                                    if (arg != null)
                                    {
                                        ParticleSystemMgr.ShowEffectWithDirection(m_Card.GetTransform(), arg.m_CastCard.GetTransform(), ParticleConfig.ParticleType_DecHp1);
                                        if (delVal < -6)
                                        {
                                            ParticleSystemMgr.ShowEffect(m_Card.GetTransform(), ParticleConfig.ParticleType_DecHp_da);
                                        }
                                        else
                                        {
                                            ParticleSystemMgr.ShowEffect(m_Card.GetTransform(), ParticleConfig.ParticleType_DecHp);
                                        }
                                    }
                                }
                                else if (m_BhvArg.GetAType() == BhvArgType.ProptUpdate)
                                {
                                    avator.DOShakePosition(0.1f, new Vector3(0.15f, 0, 0), 15, 90);
                                }
                                // isLocalHero is true when this card is the hero of either the
                                // local fighter or the opponent fighter. It selects the
                                // hero-specific sound and the beAttack overlay.
                                CreatureCard crad = m_Card.ToCreatureCard();
                                bool isLocalHero = (crad == Scene.Get().GetLocalFighter().m_HeroCard || crad == Scene.Get().GetOpponentFighter().m_HeroCard);
                                //播放攻击音效
                                if (hp <= 0 && isLocalHero)
                                {
                                    // The special sound plays only when the HP returned above has
                                    // reached 0 or below for one of the two hero cards. Otherwise
                                    // a hit sound is chosen by the argument type.
                                    SoundPlayMgr.GetInstance().PlayEffect("siwang_zhujue");
                                }
                                else
                                {
                                    string effectKey = m_BhvArg.GetAType() == BhvArgType.Atk ? "hit" : "Blood_Hit";
                                    if (isLocalHero)
                                    {
                                        effectKey = m_BhvArg.GetAType() == BhvArgType.Atk ? "hit_hero" : "hit_hero";

                                        Transform beAttackDuihuakuang = null;
                                        if (crad == Scene.Get().GetLocalFighter().m_HeroCard)
                                        {
                                            beAttackDuihuakuang = GameScene.GetRootTransform().Find("GameTabel/down_hero_beAttack");
                                        }
                                        else
                                        {
                                            beAttackDuihuakuang = GameScene.GetRootTransform().Find("GameTabel/up_hero_beAttack");
                                        }
                                        // The scene's down_hero_beAttack or up_hero_beAttack node,
                                        // chosen by which side's hero was hit, is cloned under its
                                        // own parent, shown, and destroyed 4 s later. Repeated
                                        // hits therefore stack independent copies.
                                        if (beAttackDuihuakuang != null)
                                        {
                                            Transform copyObj = GameObject.Instantiate(beAttackDuihuakuang, beAttackDuihuakuang.parent);
                                            copyObj.gameObject.SetActive(true);
                                            Util.DelayCall(4, copyObj.gameObject, () =>
                                            {
                                                Util.SafeDestroyObject(copyObj.gameObject);
                                            });
                                        }
                                    }
                                    SoundPlayMgr.GetInstance().PlayEffect(effectKey);
                                }
                            }
                            else if (delVal > 0)
                            {
                                // A positive change plays the heal effect and sound. Exactly zero
                                // plays the "miss" sound.
                                ParticleSystemMgr.ShowEffect(m_Card.GetTransform(), ParticleConfig.ParticleType_AddHp);
                                SoundPlayMgr.GetInstance().PlayEffect("zhiliao");
                            }
                            else if (delVal == 0)
                            {
                                SoundPlayMgr.GetInstance().PlayEffect("miss");
                            }
                        }
                        else
                            m_Card.m_RenderObject.SetUI_HpNum(delVal, true);
                        // For a dead hero, the displayed HP text is parsed, defaulting to "0" when
                        // no Text component exists. The hero-death particle appears 0.5 s later
                        // only if the shown value is 0 or below.
                        if (m_Card.m_isHero && m_Card.ToCreatureCard().IsDead())
                        {
                            string str = "0";
                            Text vText = m_Card.m_RenderObject.getHpObj().GetComponent<Text>();
                            if (vText != null)
                                str = vText.text;
                            if(int.Parse(str) <= 0)
                            {
                                Util.DelayCall(0.5f, GameScene.GetTableRoot(), () =>
                                {
                                    ParticleSystemMgr.ShowEffect(m_Card.GetTransform(), ParticleConfig.ParticleType_HeroDead);
                                });
                            }
                        }
                        SetCompleted(true);
                    }
                    break;

                // Applies one property change to the card's HUD and completes synchronously.
                // m_BhvArg is cast directly, so this kind requires a ProptUpdateArg.
                case ECardAct.UpdateProptVal:
                    {
                        ProptUpdateArg arg = (ProptUpdateArg)m_BhvArg;
                        CardProptType propt = arg.m_ProptType;
                        switch (propt)
                        {
                            // A delta adds to the shown attack and plays the down or up sound and
                            // effect according to its sign. A zero delta only updates the number.
                            // A non-delta sets the value outright with no feedback.
                            case CardProptType.AtkPower:
                                if (arg.m_IsDel)
                                {
                                    m_Card.m_RenderObject.SetUI_AttackAddNum(arg.m_DelVal, true);
                                    if (arg.m_DelVal < 0)
                                    {
                                        SoundPlayMgr.GetInstance().PlayEffect("gongji_down");
                                        ParticleSystemMgr.ShowEffect(m_Card.GetTransform(), ParticleConfig.ParticleType_DecPower);
                                    }
                                    else if (arg.m_DelVal > 0)
                                    {
                                        SoundPlayMgr.GetInstance().PlayEffect("gongji_up");
                                        ParticleSystemMgr.ShowEffect(m_Card.GetTransform(), ParticleConfig.ParticleType_AddPower);
                                    }
                                }
                                else
                                {
                                    m_Card.m_RenderObject.SetUI_AttackNum(arg.m_ToVal, true);

                                }

                                break;
                            case CardProptType.Hp:
                                if (arg.m_IsDel)
                                {
                                    m_Card.m_RenderObject.SetUI_HpAddNum(arg.m_DelVal, true);
                                }
                                else
                                {
                                    m_Card.m_RenderObject.SetUI_HpNum(arg.m_ToVal, true);
                                }
                                break;
                            // Mana is drawn on the fighter's side panel rather than on the card.
                            // The first argument is true for the opponent.
                            case CardProptType.Mana:
                                {                                    
                                    bool isLocalFighter = arg.m_Card.GetControler() == Scene.Get().GetLocalFighter();
                                    // The new mana is written together with the controller's
                                    // current m_Xiuwei. The Xiuwei case below is the mirror image:
                                    // the current m_Mana with the new Xiuwei value, and a true
                                    // final flag.
                                    Scene.Get().m_GameScene.SetUI_ManaNum(!isLocalFighter, arg.m_ToVal, arg.m_Card.GetControler().m_Xiuwei, true, -1f, false);
                                    Scene.Get().m_GameScene.ShowManaTips(arg.m_DisplayValue, false, isLocalFighter);
                                    // Only the local player's hand tips are refreshed, since a
                                    // mana change can alter which hand cards can be played.
                                    if (isLocalFighter)
                                    {
                                        CardOperationTip.SetCardsTipInHand(Scene.Get().GetLocalFighter().m_HandZone);
                                    }
                                    
                                }
                                break;
                            case CardProptType.Xiuwei:
                                {
                                    bool isLocalFighter = arg.m_Card.GetControler() == Scene.Get().GetLocalFighter();
                                    Scene.Get().m_GameScene.SetUI_ManaNum(!isLocalFighter, arg.m_Card.GetControler().m_Mana, arg.m_ToVal, true, -1f, true);
                                    Scene.Get().m_GameScene.ShowManaTips(arg.m_DisplayValue, true, isLocalFighter);
                                }
                                break;
                        }
                        SetCompleted(true);
                    }
                    break;
                // The bubble is placed at offset (1.5, 0, 1) from the card and lasts 2 s. It is
                // named "showTalk". The step completes immediately and does not wait for the
                // bubble to close.
                case ECardAct.CreatureCardTalk:
                    {
                        Vector3 dori = new Vector3(1.5f, 0f, 1f);
                        GameObject tipGO = GuideMgr.GetInstance().ShowMsgTipOnTransPosCt(m_Card.GetTransform(), "GuideTalkBox", dori, m_Msg, 2f);
                        tipGO.name = "showTalk";
                        SetCompleted(true);
                    }
                    break;

                // Plays the "leave stack" exit effect configured for this card's m_SndType. When
                // no configuration exists, or m_Card is null, the step falls through to the
                // SetCompleted below and finishes at once.
                case ECardAct.LeaveStackZone_out:
                    {
                        if (m_Card != null)
                        {
                            ushort enterBattelKey = m_Card.GetCardData().m_SndType;
                            if (ParticleSystemMgr.m_EnterBattelEffects.ContainsKey(enterBattelKey))
                            {
                                ParticleSystemMgr.EnterBattelEffect effects = ParticleSystemMgr.m_EnterBattelEffects[enterBattelKey];
                                // The layout is updated before the card is hidden, so the card's
                                // m_OrgLocal* targets already describe its new slot.
                                CardZoneLayout.UpdateLayout(m_ToZone, m_Card, m_SlotId);

                                // An empty effect name disables each optional part. The slot
                                // effect is stopped after m_Time seconds, independently of when
                                // the step completes.
                                if (effects.m_Effect_Fly_Slot != "")
                                {
                                    Transform effectObj = ParticleSystemMgr.ShowEffect(m_Card.m_ParentTrans, effects.m_Effect_Fly_Slot);
                                    Util.DelayCall(m_Time, m_Card.m_ParentTrans.gameObject, () =>
                                    {
                                        ParticleSystemMgr.StopParticl(effectObj);
                                    });
                                }
                                Transform effect = null;
                                Transform copyObj = null;
                                // After m_EffectOutDelayTime, the move-out effect spawns at the
                                // card's world position. If the effect has the m_CardParent child
                                // and a fly type other than None, a copy of the card with its
                                // collider disabled is put inside it.
                                if (effects.m_Effect_MoveOut != "")
                                {
                                    Util.DelayCall(effects.m_EffectOutDelayTime, m_Card.GetTransform().gameObject, () =>
                                    {
                                        effect = ParticleSystemMgr.ShowEffect(m_Card.GetTransform().parent, effects.m_Effect_MoveOut);
                                        effect.position = m_Card.GetTransform().position;
                                        Transform cardParent = effect.Find(effects.m_CardParent);
                                        if (cardParent != null)
                                        {
                                            if (effects.m_FlyType != ParticleSystemMgr.EnterBattelEffect.CardFlyType.None)
                                            {
                                                copyObj = GameObject.Instantiate(m_Card.GetTransform(),cardParent);
                                                // This compensates for the card parent's scale. With
                                                // a parent X scale of 0.5, the copy gets scale 2, so
                                                // it appears at full size inside the effect.
                                                copyObj.localScale = Vector3.one / m_Card.GetTransform().parent.localScale.x;
                                                copyObj.gameObject.GetComponent<Animation>().Play("creatureDragEnter");
                                                BoxCollider bc = copyObj.GetComponent<BoxCollider>();
                                                if (bc != null)
                                                    bc.enabled = false; 
                                            }
                                            
                                        }
                                    });
                                }

                                // Decides how the real card disappears. Each variant ends with
                                // m_OrgLocalScale at 0.001, either instantly or when its tween
                                // completes, so a later layout tween keeps the card hidden. The
                                // two MoveToLeft variants slide it 3 world units to the left over
                                // 0.4 s.
                                switch (effects.m_CardType)
                                {
                                    case ParticleSystemMgr.EnterBattelEffect.CardActiveType.Hiden:
                                        {
                                            m_Card.GetTransform().localScale = new Vector3(0.001f, 0.001f, 0.001f);
                                            m_Card.m_OrgLocalScale = new Vector3(0.001f, 0.001f, 0.001f);
                                        }
                                        break;
                                    case ParticleSystemMgr.EnterBattelEffect.CardActiveType.MoveToLeft:
                                        {
                                            m_Card.GetTransform().DOMove(m_Card.GetTransform().position + new Vector3(-3f, 0, 0), 0.4f).OnComplete(() =>
                                            {
                                                m_Card.m_OrgLocalScale = new Vector3(0.001f, 0.001f, 0.001f);
                                            });
                                        }
                                        break;
                                    case ParticleSystemMgr.EnterBattelEffect.CardActiveType.ScaleToHiden:
                                        {
                                            m_Card.GetTransform().DOScale(new Vector3(0.001f, 0.001f, 0.001f), 0.3f).OnComplete(() =>
                                            {
                                                m_Card.m_OrgLocalScale = new Vector3(0.001f, 0.001f, 0.001f);
                                            });
                                        }
                                        break;

                                    case ParticleSystemMgr.EnterBattelEffect.CardActiveType.ChangeToMini:
                                        {
                                            m_Card.GetTransform().localScale = new Vector3(0.001f, 0.001f, 0.001f);
                                            m_Card.m_OrgLocalScale = new Vector3(0.001f, 0.001f, 0.001f);
                                            m_Handler.m_Anim.Play("creatureDragEnter");
                                        }
                                        break;

                                    case ParticleSystemMgr.EnterBattelEffect.CardActiveType.MoveToLeftToMini:
                                        {
                                            m_Card.GetTransform().DOMove(m_Card.GetTransform().position + new Vector3(-3f, 0, 0), 0.4f).OnComplete(() =>
                                            {
                                                m_Card.GetTransform().localScale = new Vector3(0.001f, 0.001f, 0.001f);
                                                m_Card.m_OrgLocalScale = new Vector3(0.001f, 0.001f, 0.001f);
                                                m_Handler.m_Anim.Play("creatureDragEnter");
                                            });
                                        }
                                        break;
                                }

                                // Completion waits m_EffectFlyDelayTime and then removes the card
                                // copy and stops the move-out effect. Both are variables captured
                                // by reference, so they are only non-null if the out-delay
                                // callback has already run.
                                Util.DelayCall(effects.m_EffectFlyDelayTime, m_Card.GetTransform().gameObject, () =>
                                {
                                    SetCompleted(true);

                                    UiUtil.SafeDeleteObject(copyObj);
                                    ParticleSystemMgr.StopParticl(effect);
                                });


                                // This break leaves the outer switch, so the immediate
                                // SetCompleted after this block is skipped and the delayed
                                // callback alone finishes the step.
                                break;
                            }
                        }
                    }
                    SetCompleted(true);
                    break;
                // Flies a clone of the card into its slot while the real card is shrunk to 0.001.
                // The clone carries the configured m_Effect_Fly. When there is no configuration or
                // fly effect, the step completes immediately.
                case ECardAct.LeaveStackZone_Fly:
                    {
                        if (m_Card != null)
                        {
                            ushort enterBattelKey = m_Card.GetCardData().m_SndType;
                            if (ParticleSystemMgr.m_EnterBattelEffects.ContainsKey(enterBattelKey))
                            {
                                ParticleSystemMgr.EnterBattelEffect effects = ParticleSystemMgr.m_EnterBattelEffects[enterBattelKey];
                                CardZoneLayout.UpdateLayout(m_ToZone, m_Card, m_SlotId);

                                if (effects.m_Effect_Fly != "")
                                {
                                    Transform copyObj = GameObject.Instantiate(m_Card.GetTransform());
                                    // The clone has already been taken, so resetting the real card
                                    // to unit scale here does not affect it. The real card is
                                    // shrunk again a few lines later.
                                    m_Card.GetTransform().localScale = Vector3.one;
                                    BoxCollider bc = copyObj.GetComponent<BoxCollider>();
                                    if (bc != null)
                                        bc.enabled = false;
                                    // For the Hiden card type, every child of the clone is
                                    // deactivated, so only the fly effect is visible in flight.
                                    if (effects.m_CardType == ParticleSystemMgr.EnterBattelEffect.CardActiveType.Hiden)
                                    {
                                        for (int i = 0; i < copyObj.childCount; i++)
                                        {
                                            copyObj.GetChild(i).gameObject.SetActive(false);
                                        }
                                    }
                                    Transform effectObj = ParticleSystemMgr.ShowEffect(copyObj, effects.m_Effect_Fly);
                                    copyObj.SetParent(m_Card.m_ParentTrans, true);
                                    // If the small creature view is not active, the clone copies
                                    // the parent's local scale. Otherwise it gets unit scale. The
                                    // world position is then matched to the real card.
                                    if (!m_Card.GetTransform().Find("Small/creatureSmall").gameObject.activeInHierarchy)
                                    {
                                        copyObj.localScale = m_Card.GetTransform().parent.localScale;
                                    }
                                    else
                                    {
                                        copyObj.localScale = Vector3.one;
                                    }
                                    copyObj.position = m_Card.GetTransform().position;
                                    m_Card.GetTransform().localScale = new Vector3(0.001f, 0.001f, 0.001f);
                                    // The arc type lengthens the flight by 0.3 s, for example 0.9
                                    // s becomes 1.2 s, and tweens rotation, scale and position to
                                    // the slot. LineEx does the same without the extra time. Any
                                    // other type skips the scale tween and aims 1.9 units above
                                    // the slot in local Y.
                                    if (effects.m_FlyType == ParticleSystemMgr.EnterBattelEffect.CardFlyType.arc)
                                    {
                                        m_Time += 0.3f;
                                        copyObj.DOLocalRotate(m_Card.m_OrgLocalRotate, m_Time).SetEase(Ease.Linear);
                                        copyObj.DOScale(m_Card.m_OrgLocalScale, m_Time).SetEase(Ease.Linear);
                                        copyObj.DOLocalMove(m_Card.m_OrgLocalPos, m_Time).SetEase(Ease.Linear);
                                    }
                                    else if (effects.m_FlyType == ParticleSystemMgr.EnterBattelEffect.CardFlyType.LineEx)
                                    {
                                        copyObj.DOLocalRotate(m_Card.m_OrgLocalRotate, m_Time).SetEase(Ease.Linear);
                                        copyObj.DOScale(m_Card.m_OrgLocalScale, m_Time).SetEase(Ease.Linear);
                                        copyObj.DOLocalMove(m_Card.m_OrgLocalPos, m_Time).SetEase(Ease.Linear);
                                    }
                                    else
                                    {
                                        copyObj.DOLocalRotate(m_Card.m_OrgLocalRotate, m_Time).SetEase(Ease.Linear);
                                        copyObj.DOLocalMove(m_Card.m_OrgLocalPos + new Vector3(0f, 1.9f, 0), m_Time).SetEase(Ease.Linear);
                                    }

                                    // After m_Time, which includes any arc extension, the step
                                    // completes. The effect is detached to the scene root before
                                    // it is stopped, and the clone is destroyed.
                                    Util.DelayCall(m_Time, m_Card.GetTransform().gameObject, () =>
                                    {
                                        SetCompleted(true);
                                        effectObj.SetParent(null,true);
                                        ParticleSystemMgr.StopParticl(effectObj);
                                        Util.SafeDestroyObject(copyObj.gameObject);
                                    });
                                    // Leaves the outer switch so the fallback completion below is
                                    // not reached once the fly is scheduled.
                                    break;
                                }
                            }
                        }
                    }
                    SetCompleted(true);
                    break;

                // Drops the card straight into its slot. Any preview effect is deleted, the card
                // is snapped to its m_OrgLocal* pose, and the drag-enter clip is played on the
                // handler.
                case ECardAct.LeaveStackZone_Down:
                    {

                        if (m_Card != null)
                        {

                            // The reference is cleared after deletion so later code does not reuse
                            // a destroyed object.
                            if (m_Card.GetCardRender().m_previewEffect != null)
                            {

                                UiUtil.SafeDeleteObject(m_Card.GetCardRender().m_previewEffect);
                                m_Card.GetCardRender().m_previewEffect = null;
                            }

                            

                            CardZoneLayout.UpdateLayout(m_ToZone, m_Card, m_SlotId);
                            Transform srcObj = m_Card.GetTransform();
                            if(srcObj != null)
                            {
                                srcObj.SetParent(m_Card.m_ParentTrans, true);
                                srcObj.localEulerAngles = m_Card.m_OrgLocalRotate;
                                srcObj.localScale = m_Card.m_OrgLocalScale;
                                srcObj.localPosition = m_Card.m_OrgLocalPos;
                            }
                            
                            // The clip plays on the handler's Animation, but this kind has no
                            // m_AniName, so completion is still driven by m_Completed.
                            m_Handler.m_Anim.Play("creatureDragEnter");
                            ushort enterBattelKey = m_Card.GetCardData().m_SndType;
                            if (ParticleSystemMgr.m_EnterBattelEffects.ContainsKey(enterBattelKey))
                            {
                                ParticleSystemMgr.EnterBattelEffect effects = ParticleSystemMgr.m_EnterBattelEffects[enterBattelKey];
                                // With a configured down effect, a clone of the card plays the
                                // same clip inside the effect's m_CardParent node, while the real
                                // card stays at 0.001 scale. After m_EffectDownFinishTime the real
                                // card returns to unit scale and the step completes.
                                if (effects.m_Effect_Down != "")
                                {
                                    Transform copyObj = GameObject.Instantiate(m_Card.GetTransform());
                                    copyObj.gameObject.GetComponent<Animation>().Play("creatureDragEnter");
                                    BoxCollider bc = copyObj.GetComponent<BoxCollider>();
                                    if (bc != null)
                                        bc.enabled = false;
                                    Transform effectObj = ParticleSystemMgr.ShowEffect(m_Card.GetTransform().parent, effects.m_Effect_Down);
                                    // worldPositionStays false places the clone at the local pose
                                    // it already has, inside the effect node.
                                    copyObj.SetParent(effectObj.Find(effects.m_CardParent), false);
                                    copyObj.localScale = new Vector3(0.001f, 0.001f, 0.001f);
                                    // The clone starts at 0.001 scale and is restored to unit
                                    // scale through a zero-delay DelayCall.
                                    Util.DelayCall(0f, copyObj.gameObject, () =>
                                    {
                                        copyObj.localScale = Vector3.one;
                                    });


                                    // m_OrgLocalScale is lowered as well, so a layout pass during
                                    // the effect does not re-show the real card early.
                                    srcObj.localScale = new Vector3(0.001f, 0.001f, 0.001f);
                                    m_Card.m_OrgLocalScale = srcObj.localScale;

                                    Util.DelayCall(effects.m_EffectDownFinishTime, m_Card.GetTransform().gameObject, () =>
                                    {
                                        m_Card.GetTransform().localScale = Vector3.one;
                                        m_Card.m_OrgLocalScale = Vector3.one;
                                        SetCompleted(true);

                                        Util.SafeDestroyObject(copyObj.gameObject);
                                        ParticleSystemMgr.StopParticl(effectObj);
                                    });
                                    // Leaves the outer switch so the immediate completion and
                                    // scale reset below run only when no down effect is
                                    // configured.
                                    break;
                                }
                            }

                        }
                    }
                    SetCompleted(true);
                    m_Card.GetTransform().localScale = Vector3.one;
                    m_Card.m_OrgLocalScale = Vector3.one;
                    break;
                // Block and every kind without its own case go here. They act only when
                // InitActName gave them a clip name; otherwise Active returns without completing
                // them.
                case ECardAct.Block:
                default:
                    if (m_AniName != null)
                    {
                        // The hand-entry clip runs 1.3 times faster than authored.
                        if (m_ActType == ECardAct.HandEnter)
                        {
                            m_Handler.m_Anim[m_AniName].speed = 1.3f;
                        }
                        // Animation.Play returns false when the clip cannot be played. The step is
                        // then completed at once, although IsCompleted will report done either way
                        // because the clip is not playing.
                        if (!m_Handler.m_Anim.Play(m_AniName))
                        {
                            SetCompleted(true);
                        }
                        // Entering battle shows the card's shadow. Exiting calls the same method
                        // with an extra false argument.
                        if (m_ActType == ECardAct.EnterBattle)
                        {
                            m_Card.GetCardRender().ShowCardShadow(true);
                        }
                        else if (m_ActType == ECardAct.ExitBattle)
                        {
                            m_Card.GetCardRender().ShowCardShadow(true,false);
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Queues a DelayTime action of the given length through the target card's PushAction,
        /// which holds up the later steps in that card's queue.
        /// </summary>
        public void TargetCradAddDelayTime(Card card, float delaytime) {
            CardAction delay = CardAction.CreateDelayTime(delaytime);
            card.PushAction(delay);
        }

    }
}
