/*
 * Defines the base node of the scene behaviour queue and the typed argument object queued into it.
 * A node carries a resolve id, a resolve type and flags for active, completed, ready and
 * force-finish. Subclasses implement Active and may override OnUpdate, PushSubBhvArgs and
 * AfterOnCompleted. OnCompleted runs the completion hook, then refreshes fighter card effects and
 * the turn and skill buttons, and only then sets the completed flag. checkTimeOut forces
 * completion of common nodes that stay active too long.
 */
using System;
using UnityEngine;


namespace GameDll
{
    public abstract class SceneBehaviour
    {
        /// <summary>
        /// SetActived stamps m_ActiveTime whenever this flag flips; Init resets it directly without
        /// stamping the time.
        /// </summary>
        private bool                    m_IsActived;
        private bool                    m_Completed;
        private bool                    m_IsBeReady;
        private bool                    m_ForceFinish;
        private EResolveType            m_Type;
        private uint                    m_ResolveId;

        /// <summary>
        /// Stays 0 until the first SetActived(true). The constructor's SetActived(false) matches
        /// the default value and changes nothing. The handler checks for a value above 0 to know
        /// the node was activated.
        /// </summary>
        public float                    m_ActiveTime;

        public GuideBase m_Guide;

        public abstract void Active();

        public SceneBehaviour(uint id)
        {
            m_ResolveId = id;
            SetForceFinish(false);
            SetActived(false);
            SetCompleted(false);
        }
        
        public virtual string GetDebugStatusInfor()
        {
            return " m_Type:" + m_Type + " m_ResolveId:" + GetResolveId() + " m_IsBeReady:" + IsForceFinish() + " m_Completed:" + IsCompleted() + " m_IsActived:" + IsActived();
        }

        public uint GetResolveId()
        {
            return m_ResolveId;
        }

        public EResolveType GetBType()
        {
            return m_Type;
        }

        /// <summary>
        /// Does its work only while m_Completed is false, so repeated calls are harmless.
        /// Completing a node through SetCompleted(true) skips AfterOnCompleted and every UI refresh
        /// here.
        /// </summary>
        public void OnCompleted()
        {
            if (!m_Completed)
            {
                AfterOnCompleted();
                if (this is SceneBehaviourResolve)
                {
                    Scene.Get().GetFighterByIndex(0).RefreshCardSpecialAbilityEffect();
                    Scene.Get().GetFighterByIndex(1).RefreshCardSpecialAbilityEffect();
                    Scene scene = SceneMgr.GetInstance().m_Scene;
                    // On the local fighter's turn in the Action state, this refreshes the turn
                    // button, restarts its 3-second countdown and shows the local skill buttons;
                    // the next check covers the opponent's turn.
                    if (scene.m_ActiveFighterIndex == scene.m_LocalFighterIndex && scene.m_SceneState == ESceneState.Action)
                    {
                        Scene.Get().UpdateTurnButtonState();
                        Scene.Get().m_UpdateTurnButtonCountTime = 3f;
                        scene.GetLocalFighter().ShowAllCardSkillBtn();
                    }

                    if (scene.m_ActiveFighterIndex != scene.m_LocalFighterIndex && scene.m_SceneState == ESceneState.Action)
                    {
                        scene.GetOpponentFighter().ShowAllCardSkillBtn();
                    }
                    LogUtil.Log("Resolve行为完成" + GetBType()  + "   m_ResolveId= " + m_ResolveId);
                }
                SceneBehaviourCommon c = this as SceneBehaviourCommon;
                if (c != null)
                {
                    // m_ResolveId is unsigned, so this test means id 0. That is the id the handler
                    // gives common nodes pushed outside any resolve. The three setup types are
                    // left out of the button refresh.
                    if (m_ResolveId <= 0 &&
                        (c.m_BhvType != BhvArgType.InitScene &&
                        c.m_BhvType != BhvArgType.InitHero &&
                        c.m_BhvType != BhvArgType.RefreshCardZone))
                    {
                        
                        Scene scene = SceneMgr.GetInstance().m_Scene;
                        if (scene.m_ActiveFighterIndex == scene.m_LocalFighterIndex && scene.m_SceneState == ESceneState.Action)
                        {
                            Scene.Get().UpdateTurnButtonState();
                            Scene.Get().m_UpdateTurnButtonCountTime = 3f;
                            scene.GetLocalFighter().ShowAllCardSkillBtn();
                        }

                        if (scene.m_ActiveFighterIndex != scene.m_LocalFighterIndex && scene.m_SceneState == ESceneState.Action)
                        {
                            scene.GetOpponentFighter().ShowAllCardSkillBtn();
                        }
                    }
                    LogUtil.Log("Common行为完成" + c.m_BhvType + "   m_ResolveId= " + m_ResolveId);
                }
                // Set last, so AfterOnCompleted and the refresh above still see the node as not
                // completed.
                m_Completed = true;
            }
        }

        public void SetCompleted(bool cmp)
        {
            m_Completed = cmp;
        }

        /// <summary>
        /// Stamps the time only on an actual change, so calling SetActived(true) again does not
        /// restart the timeout clock used by checkTimeOut.
        /// </summary>
        public void SetActived(bool actv)
        {
            if (m_IsActived != actv)
            {
                m_IsActived = actv;
                m_ActiveTime = Time.realtimeSinceStartup;
            }
       }

        public bool IsActived()
        {
            return m_IsActived;
        }

        public bool IsCompleted()
        {
            return m_Completed;
        }

        /// <summary>
        /// Sets the flags directly, so unlike SetActived it leaves m_ActiveTime unchanged.
        /// </summary>
        public void Init(EResolveType type)
        {
            m_Type = type;
            m_IsActived = false;
            m_Completed = false;
        }

        public void SetForceFinish(bool isForce)
        {
            m_ForceFinish = isForce;
        }
        public bool IsForceFinish()
        {
            return m_ForceFinish;
        }

        public void SetReady(bool ready)
        {
            m_IsBeReady = ready;
        }

        public bool IsReady()
        {
            return m_IsBeReady;
        }

        public virtual bool PushArgs(BhvArg obj)
        {
            return false;
        }

        /// <summary>
        /// The base node accepts and drops sub-arguments, still reporting true;
        /// SceneBehaviourResolve overrides this to store them as children.
        /// </summary>
        public virtual bool PushSubBhvArgs(BhvArg obj, bool inQueue)
        {
            return true;
        }

        public virtual void OnUpdate()
        {

        }

        public virtual void AfterOnCompleted()
        {

        }

        /// <summary>
        /// Pushes a callback action onto the card with OnCompleted as its callback, so this node
        /// completes when the card runs that action rather than from its own update.
        /// </summary>
        public void PushCompleteFun(Card cd)
        {
            CardAction at = CardAction.CreateCallBackFun();
            at.m_CallBackFun += OnCompleted;
            cd.PushAction(at);
        }
        
        /// <summary>
        /// Only active SceneBehaviourCommon nodes can time out, and the types listed below are
        /// exempt. Example: a node activated at 100.0 s and checked at 131.0 s gives 31 &gt; 30. It
        /// is then logged with its queue details and completed through OnCompleted.
        /// </summary>
        public void checkTimeOut()
        {
            if(this.IsActived())
            {
                SceneBehaviourCommon sbc = this as SceneBehaviourCommon;
                if (sbc != null)
                {
                    if (sbc.m_BhvType == BhvArgType.SetFirst) //SetFirst  先手时间 不控制
                        return;
                    if (sbc.m_BhvType == BhvArgType.DealHandCards)//DealHandCards 发牌时间不控制
                        return;
                    if (sbc.m_BhvType == BhvArgType.SearchCard)//SearchCard  搜索卡牌时间动态
                        return;
                    if (sbc.m_BhvType == BhvArgType.SortCard)//SortCard  排序卡牌时间动态
                        return;
                    if (sbc.m_BhvType == BhvArgType.SeeCard)//SeeCard  查看卡动态
                        return;
                    if (sbc.m_BhvType == BhvArgType.DiscardCard)//DiscardCard  弃卡动态
                        return;
                    if (sbc.m_BhvType == BhvArgType.ConfirmTriggerMagic)
                        return;
                    if (sbc.m_BhvType == BhvArgType.SetPendingSkill)//SetPendingSkill  挂技能动态
                        return;

                    float fTimeOut = Time.realtimeSinceStartup - m_ActiveTime;
                    if (fTimeOut > 30)
                    {
                        LogUtil.LogError(" --- ---- --- error !!! SceneBehaviour foucs end by TimeOut!");
                        Scene.Get().m_BehaviourHandler.PrintSceneBhvDebugInfo(this, 0);
                        OnCompleted();
                    }
                }
            }
        }

    }

    /// <summary>
    /// Carries only the behaviour type tag, which GetAType reads back; subclasses such as AttackArg
    /// and ProptUpdateArg are pushed through the handler.
    /// </summary>
    public class BhvArg
    {
        private BhvArgType m_Type;

        public BhvArgType GetAType()
        {
            return m_Type;
        }

        public void SetType(BhvArgType type)
        {
            m_Type = type;
        }
    }

}
