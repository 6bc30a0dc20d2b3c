/*
 * Runs the scene's top-level behaviour queue from Unity's LateUpdate and routes incoming behaviour
 * arguments into it. Each frame it first drives the scene update, touch and right-click input and
 * an F2 debug dump. It then advances the queue head-first: the head node is activated, updated and
 * removed only once completed, so an unfinished head blocks everything behind it. PushBehaviourArg
 * places a new argument inside the first resolve node that is not force-finished, or else appends
 * it as a standalone common node with resolve id 0. The other members search the queue by type or
 * id, force-finish matching common nodes and print node state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameDll
{
    public class SceneBehaviourHandler : MonoBehaviour
    {
        public static uint DEAL_HANDS_RESOLVEID = 99999999;
        /// <summary>
        /// Top-level queue in arrival order. Index 0 is the node being processed, and nodes leave
        /// only through RemoveAt(0) in LateUpdate or through Clear.
        /// </summary>
        public List<SceneBehaviour> m_Behaviours = new List<SceneBehaviour>();
        /// <summary>
        /// Set in Start. Until then LateUpdate still updates the scene and handles input, but it
        /// does not advance the queue.
        /// </summary>
        private bool isActived = false;

        /// <summary>
        /// Also empties the static moving-card set that SceneBehaviourCommon keeps, so both are
        /// reset together.
        /// </summary>
        public void Clear()
        {
            m_Behaviours.Clear();
            SceneBehaviourCommon.s_MovingCards.Clear();
        }

        public void PushBehaviour(SceneBehaviour bhv)
        {
            m_Behaviours.Add(bhv);
        }

        /// <summary>
        /// True while any top-level node is queued; children inside a resolve are not counted
        /// separately.
        /// </summary>
        public bool IsInBehaviour()
        {
            if (m_Behaviours.Count <= 0)
            {
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Returns the first resolve node, in queue order, whose force-finish flag is still false;
        /// common nodes are skipped. This is the node that PushBehaviourArg treats as open to new
        /// sub-arguments.
        /// </summary>
        public SceneBehaviour GetUnReadyBehaviour()
        {
            foreach (SceneBehaviour bhv in m_Behaviours)
            {
                if (bhv is SceneBehaviourResolve && !bhv.IsForceFinish())
                {
                    return bhv;
                }
            }
            return null;
        }

        /// <summary>
        /// Looks only at the queue head. For a resolve head it checks its first sequential child
        /// and then every immediate child; for a common head it checks the head itself. Returns
        /// null on an empty queue or no match, even if a match sits further back; HasSceneBhv
        /// searches the whole queue.
        /// </summary>
        public SceneBehaviour GetBehaviourByType(BhvArgType type)
        {
            if (m_Behaviours.Count == 0)
            {
                return null;
            }
            SceneBehaviour bhv = m_Behaviours[0];

            SceneBehaviourResolve resoleVeBhv = bhv as SceneBehaviourResolve;
            if (resoleVeBhv != null)
            {
                if (resoleVeBhv.m_Bhvs.Count > 0)
                {
                    SceneBehaviourCommon bhv2 = resoleVeBhv.m_Bhvs[0] as SceneBehaviourCommon;
                    if (bhv2 != null && bhv2.m_BhvType == type)
                    {
                        return bhv2;
                    }
                }

                foreach (SceneBehaviour node in resoleVeBhv.m_BhvsRightNow)
                {
                    SceneBehaviourCommon bhvAction = node as SceneBehaviourCommon;
                    if (bhvAction != null && bhvAction.m_BhvType == type)
                    {
                        return bhvAction;
                    }
                }
                
            }

            SceneBehaviourCommon nodeCommnon = bhv as SceneBehaviourCommon;
            if (nodeCommnon != null && nodeCommnon.m_BhvType == type)
            {
                return nodeCommnon;
            }

            return null;
        }

        /// <summary>
        /// Matches top-level nodes only, not children inside a resolve, and the first match wins.
        /// </summary>
        public SceneBehaviour GetBehaviourById(uint id)
        {
            foreach (SceneBehaviour bhv in m_Behaviours)
            {
                if (bhv.GetResolveId() == id)
                {
                    return bhv;
                }
            }
            return null;
        }

        public void Start()
        {
            this.isActived = true;
        }

        /// <summary>
        /// The whole frame runs in one try block. An exception logs only its message and skips
        /// every later step for this frame, including the queue pass and the zone layout.
        /// </summary>
        public void LateUpdate()
        {
            try
            {
                Scene scene = SceneMgr.GetInstance().m_Scene;
                if (scene != null && scene.m_GameScene != null && scene.m_GameScene.m_ChooseTable != null)
                {
                    scene.OnUpdate(Time.deltaTime);
                    if (CardTouchEvent2.USE)
                    {
                        if (Input.GetMouseButton(0))
                        {
                            CardTouchEvent2.OnLeftMouseDown();
                        }

                        if (Input.GetMouseButtonUp(0))
                        {
                            CardTouchEvent2.OnLeftMouseUp();
                        }
                    }

                    // Handles a right-click on desktop outside watch mode. A ray from the mouse
                    // picks an object. If it is a card in the local hand while no choose table or
                    // forced skill operation is active, that card's pending use is cancelled and
                    // it is offered to OnToMana. The loop stops at the first matching card
                    // whatever OnToMana returns.
                    if (Input.GetMouseButtonDown(1) && 
                        !scene.m_IsWatchMode && 
                        Util.IsMobilePlatform() == false)
                    {
                        RaycastHit hitInfo;
                        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hitInfo))
                        {
                            CardZone cz = scene.GetLocalFighter().m_HandZone;
                            if (scene.m_SceneType != ESceneType.WelecomeScene &&
                                !SceneMgr.GetInstance().m_GameScene.m_ChooseTable.IsActived() &&
                                !Scene.GetSetSkillArgs().IsForceOperate())
                            {
                                foreach (Card itm in cz.m_EnteredCardModels)
                                {
                                    if (itm != null && itm.GetTransform() == hitInfo.transform)
                                    {
                                        //鼠标右键打出手牌 右键取消 取消使用选中的手牌
                                        PlayerOperation.OnUseCardCancel(itm);
                                        if (Scene.GetSetSkillArgs().OnToMana(itm))
                                        {
                                            break;
                                        }
                                        break;
                                    }
                                }
                            }

                        }
                    }
                }
                if (Input.GetKeyUp(KeyCode.F2))
                {
                    LogUtil.Log(" ---------------- debug m_BehaviourHandler info begin ---------------------------------------------------------");
                    int index = 0;
                    foreach (SceneBehaviour sceneBhv in m_Behaviours)
                    {
                        PrintSceneBhvDebugInfo(sceneBhv,index++);
                    }
                    LogUtil.Log(" ---------------- debug m_BehaviourHandler info end ---------------------------------------------------------");
                }

                if (!isActived)
                {
                    return;
                }

                // The count is taken before the loop, so nodes appended during this pass wait for
                // the next frame. Example: three nodes all complete while one is appended; the
                // loop runs three times and leaves the new node at the head.
                int listCount = m_Behaviours.Count;
                for (int i = 0; i < listCount && m_Behaviours.Count > 0; ++i)
                {
                    SceneBehaviour bhv = m_Behaviours[0];
                    // When the result screen shows a result of type Disconnect or above, every
                    // node except the head GameEnd node is marked active and complete. This lets
                    // the queue drain down to the game end.
                    if (scene != null && scene.m_SceneState == ESceneState.ShowResult && scene.m_BattleResultType >= EResultType.Disconnect)
                    {
                        // GetBehaviourByType can return a child of a resolve head, and that child
                        // never equals the head. A resolve head is therefore marked complete even
                        // when it holds the GameEnd node. SetActived(true) also stops Active from
                        // being called, and SetCompleted bypasses OnCompleted, so no completion
                        // hooks run.
                        SceneBehaviour gameEndBhv = GetBehaviourByType(BhvArgType.GameEnd);
                        if (bhv != gameEndBhv)
                        {
                            bhv.SetActived(true);
                            bhv.SetCompleted(true);
                        }
                    }

                    // The node is activated once, updated while incomplete, then checked again. A
                    // node that completes inside Active or OnUpdate is removed in the same pass,
                    // and the next node starts at once.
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
                    // For an activated attack resolve with a caster, this sends the server the
                    // resolve id, the caster's fighter index and the seconds from activation to
                    // completion. It happens just before the node is dropped.
                    if (bhv.GetBType()==EResolveType.Attack && 
                        bhv is SceneBehaviourResolve && 
                        bhv.m_ActiveTime > 0 &&
                        ((SceneBehaviourResolve)bhv).m_Caster!=null)//最优复赛的攻击特效耗时
                    {
                        float resolveTime = Time.realtimeSinceStartup - bhv.m_ActiveTime;
                        if (resolveTime >= 0)
                        {
                            Packet packet = scene.m_GameConn.BeginWritePacket(1110);
                            packet.Write(bhv.GetResolveId());
                            packet.Write(((SceneBehaviourResolve)bhv).m_Caster.m_FighterIndex);
                            packet.Write(resolveTime);
                            scene.m_GameConn.EndPacket();
                        }
                    }
                    m_Behaviours.RemoveAt(0);
                }


                if (scene != null)
                {
                    // Lays out the graveyard, mana and library zones of both fighters, local
                    // first: with m_LocalFighterIndex 1 the indices are 1 then 0.
                    for (int ifi = 0; ifi < 2; ++ifi)
                    {
                        Fighter fighter = scene.GetFighterByIndex((scene.m_LocalFighterIndex + ifi) % 2);
                        CardZoneLayout.ProcessSpecialShowZone(fighter.m_GraveyardZone);
                        CardZoneLayout.ProcessSpecialShowZone(fighter.m_ManaZone);
                        CardZoneLayout.ProcessSpecialShowZone(fighter.m_LibraryZone);
                    }

                    CardZoneLayout.ProcessSpecialShowZone(scene.m_OutGameZone);

                    CardZoneLayout.ProcessSpecialShowZone(scene.m_TokenGraveyardZone);
                }
            }
            catch (Exception ex)
            {
                LogUtil.LogError("LateUpdate:" + ex.Message);
            }
        }



        /// <summary>
        /// Property update arguments go through the same routing as any other argument, tied to the
        /// given resolve id.
        /// </summary>
        public void PushProptUpdateEfct(ProptUpdateArg arg,uint resolvedId)
        {
            PushBehaviourArg(arg, resolvedId);
        }


        /// <summary>
        /// If an open resolve exists and resolveId is 0 or equals its id, the argument becomes its
        /// child. Otherwise a non-zero id is logged as unmatched along with a queue dump. In both
        /// remaining cases the argument is appended as a top-level common node with id 0. Example:
        /// with open resolve 7, a resolveId of 9 gives a warning and a standalone node.
        /// </summary>
        public void PushBehaviourArg(BhvArg arg,uint resolveId = 0,bool InQueue = false)
        {
            SceneBehaviour sceneBhv = GetUnReadyBehaviour();
            if (sceneBhv is SceneBehaviourResolve)
            {
                if (resolveId == 0 || resolveId > 0 && resolveId == sceneBhv.GetResolveId())
                {
                    sceneBhv.PushSubBhvArgs(arg, InQueue);
                    return;
                }
            }
            if (resolveId > 0)
            {
                LogUtil.LogWarning("PushBehaviourArg ERROR: not find SceneBehaviourResolve id=" + resolveId);
                int index = 0;
                foreach (SceneBehaviour sceneBhv2 in m_Behaviours)
                {
                    PrintSceneBhvDebugInfo(sceneBhv2, index++);
                }
            }
            sceneBhv = SceneBehaviourCommon.Create(arg, 0);
            PushBehaviour(sceneBhv);
        }

	    
        //结束当前行为节点  不再结束完整的 sceneBehaviourResolve
        public void SetFinishSceneBhv(BhvArgType btype)
        {
            LogUtil.Log(" 服务器结束行为  ： " + btype);
       
            // Walks the whole queue and sets force-finish on every common node of the type,
            // whether top-level or in either child list of a resolve.
            foreach (SceneBehaviour bhv in m_Behaviours)
            {
                SceneBehaviourResolve resoleVeBhv = bhv as SceneBehaviourResolve;
                if (resoleVeBhv != null)
                {
                    foreach (SceneBehaviour node in resoleVeBhv.m_Bhvs)
                    {
                        SceneBehaviourCommon bhvCommnon = node as SceneBehaviourCommon;
                        if (bhvCommnon != null && bhvCommnon.m_BhvType == btype)
                        {
                            bhvCommnon.SetForceFinish(true);
                        }

                    }
                    foreach (SceneBehaviour node in resoleVeBhv.m_BhvsRightNow)
                    {
                        SceneBehaviourCommon bhvCommnon = node as SceneBehaviourCommon;
                        if (bhvCommnon != null && bhvCommnon.m_BhvType == btype)
                        {
                            bhvCommnon.SetForceFinish(true);
                        }

                    }
                }
                SceneBehaviourCommon nodeCommnon = bhv as SceneBehaviourCommon;
                if (nodeCommnon != null && nodeCommnon.m_BhvType == btype)
                {
                    nodeCommnon.SetForceFinish(true);
                }
            }

        }


        /// <summary>
        /// Uses the same search scope as SetFinishSceneBhv and returns true at the first common
        /// node of the type anywhere in the queue.
        /// </summary>
        public bool HasSceneBhv(BhvArgType btype)
        {
            foreach (SceneBehaviour bhv in m_Behaviours)
            {
                SceneBehaviourResolve resoleVeBhv = bhv as SceneBehaviourResolve;
                if (resoleVeBhv != null)
                {
                    foreach (SceneBehaviour node in resoleVeBhv.m_Bhvs)
                    {
                        SceneBehaviourCommon bhvCommnon = node as SceneBehaviourCommon;
                        if (bhvCommnon != null && bhvCommnon.m_BhvType == btype)
                        {
                            return true;
                        }

                    }
                    foreach (SceneBehaviour node in resoleVeBhv.m_BhvsRightNow)
                    {
                        SceneBehaviourCommon bhvCommnon = node as SceneBehaviourCommon;
                        if (bhvCommnon != null && bhvCommnon.m_BhvType == btype)
                        {
                            return true;
                        }

                    }
                }
                SceneBehaviourCommon nodeCommnon = bhv as SceneBehaviourCommon;
                if (nodeCommnon != null && nodeCommnon.m_BhvType == btype)
                {
                    return true;
                }
            }
            return false;

        }

        /// <summary>
        /// Logs one node's status. For a resolve it also logs the first sequential child as the
        /// current node and every immediate child. index defaults to -1 when the caller has no
        /// queue position.
        /// </summary>
        public void PrintSceneBhvDebugInfo(SceneBehaviour behhav,int index=-1)
        {
            LogUtil.Log(" --- debug SceneBehaviour info start [index:"+ index +"]-------------");
            LogUtil.Log(" --- debug  SceneBehaviour info -:  00000000000000000000000  EResolveType:" + behhav.GetDebugStatusInfor());
            bool isInType = false;
            SceneBehaviourResolve resoleVeBhv = behhav as SceneBehaviourResolve;
            if (resoleVeBhv != null)
            {
                LogUtil.Log(" --- debug SceneBehaviour info -:  --- is [SceneBehaviourResolve] ResolveId:" + resoleVeBhv.GetDebugStatusInfor());

                if (resoleVeBhv.m_Bhvs.Count > 0)
                {
                    SceneBehaviourCommon bhv2 = resoleVeBhv.m_Bhvs[0] as SceneBehaviourCommon;
                    if (bhv2 != null)
                    {
                        LogUtil.Log(" --- debug SceneBehaviour info -:  ====  ==== ( m_CurBhv ) SceneBehaviourCommon BhvType:" + bhv2.GetDebugStatusInfor());
                    }
                    else
                    {
                        LogUtil.LogWarning(" --- debug SceneBehaviour info -:  ====  ==== ( m_CurBhv ) is not SceneBehaviourCommon " + resoleVeBhv.m_Bhvs[0].GetDebugStatusInfor());
                    }
                }
                else
                {
                    LogUtil.Log(" --- debug SceneBehaviour info -:  ====  ==== ( m_CurBhv ) == null");
                }

                if (resoleVeBhv.m_BhvsRightNow!=null && resoleVeBhv.m_BhvsRightNow.Count > 0)
                {
                    int j = 0;
                    foreach (SceneBehaviour node in resoleVeBhv.m_BhvsRightNow)
                    {
                        SceneBehaviourCommon bhvAction = node as SceneBehaviourCommon;
                        if (bhvAction != null)
                        {
                            LogUtil.Log(" --- debug SceneBehaviour info -:  ====  ==== ( m_BhvsRightNow )[" + j + "] SceneBehaviourCommon BhvType: " + bhvAction.GetDebugStatusInfor());
                        }
                        else
                        {
                            LogUtil.LogWarning(" --- debug SceneBehaviour info -:  ====  ==== ( m_BhvsRightNow )[" + j + "] is not SceneBehaviourCommon " + node.GetDebugStatusInfor());
                        }
                        j++;
                    }
                }
                else
                {
                    LogUtil.Log(" --- debug SceneBehaviour info -:  ====  ==== ( m_BhvsRightNow ) == null or Count<=0");
                }
                isInType = true;
            }

            SceneBehaviourCommon bhv = behhav as SceneBehaviourCommon;
            if (bhv != null)
            {
                LogUtil.Log(" --- debug SceneBehaviour info -:  --- is [SceneBehaviourCommon] BhvType:" + bhv.GetDebugStatusInfor());
                isInType = true;
            }
            if (!isInType)
            {
                LogUtil.Log(" --- debug SceneBehaviour info -:  --- not SceneBehaviourCommon or SceneBehaviourResolve " + behhav.GetDebugStatusInfor());
            }
            LogUtil.Log(" --- debug SceneBehaviour info end [index:" + index + "]-------------");
        }

    }
}
