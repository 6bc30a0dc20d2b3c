/*
 * Handles clicks and trigger contacts on scene objects, routing them by the GameObject's name. A
 * mouse release over the object goes to the public static OnMouseDownEvent, unless the pointer is
 * over UI or CardTouchEvent2.USE is set. On an object named BattleZone, the dragged card's
 * rigidcoll collider entering or leaving pushes a CollideBattleZone or LeaveBattleZone command to
 * OperatorMgr. OnMouseDownEvent's turn branch ends the local player's action, or first diverts
 * into a mana guide prompt.
 */
using System;
using UnityEngine;

namespace GameDll
{
    internal class SceneObjTouchEvent : MonoBehaviour
    {
        private BoxCollider m_box;

        public void Start()
        {
            m_box = this.transform.GetComponent<BoxCollider>();
        }

        /// <summary>
        /// Fires only when the press and the release both land on this object's collider. Clicks
        /// over UI, and any click while CardTouchEvent2.USE is set, are ignored.
        /// </summary>
        public void OnMouseUpAsButton()
        {
            if (Util.IsPointOnUi())
            {
                return;
            }

            if (CardTouchEvent2.USE)
            {
                return;
            }

            OnMouseDownEvent(this.name);
        }

        /// <summary>
        /// True only when this object is named BattleZone, a card is being dragged, and trans is
        /// that dragged card's rigidcoll child. Other colliders and other zones therefore never
        /// raise commands.
        /// </summary>
        bool IsCardTriggerBattleZone(Transform trans)
        {
            if (trans == null)
            {
                return false;
            }

            if (OperatorMgr.Get() == null)
            {
                return false;
            }

            if (OperatorMgr.Get().GetDragCard() == null)
            {
                return false;
            }

            if (this.name.CompareTo("BattleZone") != 0)
            {
                return false;
            }

            Transform colObj = OperatorMgr.Get().GetDragCard().GetTransform().FindChild("rigidcoll");
            if (colObj == null)
            {
                return false;
            }

            if (trans == colObj)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The CardTouchEvent is looked up on the collider's parent, and a command is pushed only
        /// while that card is marked as in operation.
        /// </summary>
        private void OnTriggerEnter(Collider other)
        {
            if (IsCardTriggerBattleZone(other.transform))
            {
                CardTouchEvent cmp = Util.GetComponentDelegate(other.transform.parent, typeof(CardTouchEvent).Name) as CardTouchEvent;
                if (cmp != null && cmp.m_Card != null)
                {
                    if (cmp.m_Card.m_IsInOperation)
                    {
                        OptCmd optcmd = OptCmd.GetConstOptCmd(OptCmd.CmdType.CollideBattleZone);
                        optcmd.SetArg(OptCmd.CmdArgType.OrgCard, cmp.m_Card);
                        OperatorMgr.PushCmd(optcmd);
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of OnTriggerEnter, announcing that the dragged card has left the battle zone.
        /// </summary>
        private void OnTriggerExit(Collider other)
        {
            if (IsCardTriggerBattleZone(other.transform))
            {
                CardTouchEvent cmp = Util.GetComponentDelegate(other.transform.parent, typeof(CardTouchEvent).Name) as CardTouchEvent;
                if (cmp != null && cmp.m_Card != null)
                {
                    if (cmp.m_Card.m_IsInOperation)
                    {
                        OptCmd optcmd = OptCmd.GetConstOptCmd(OptCmd.CmdType.LeaveBattleZone);
                        optcmd.SetArg(OptCmd.CmdArgType.OrgCard, cmp.m_Card);
                        OperatorMgr.PushCmd(optcmd);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when tname is handled, even when the handled branch does nothing. Returns
        /// false for unknown names, and when the turn button is blocked or diverted to a guide.
        /// isOnTable blocks the turn and CZLibrary branches.
        /// </summary>
        public static bool OnMouseDownEvent(string tname, bool isOnTable = false)
        {
            if (tname == "turn")
            {
                if (GameScene.GetTableRoot() == null)
                {
                    return false;

                }
                if (isOnTable)
                {
                    return false;
                }

                if (OperatorMgr.CannotOperateBattle())
                {
                    return false;
                }

                Scene scene = SceneMgr.GetInstance().m_Scene;
                // In watch mode a click on turn returns true without ending anything.
                if (scene.m_IsWatchMode)
                {
                    return true;
                }

                // The turn cannot end while skill arguments are being forced; the message is
                // logged and also shown as a tip.
                if (scene.m_SetSkillArgs.IsForceOperate())
                {
                    LogUtil.LogError("正在强制设置参数,无法结束回合");
                    MessageBox.ShowUpTipString("正在强制设置参数,无法结束回合");
                    return true;
                }

                #region 统计可攻击数值，并判断是否显示提示
                // Once the choose table is closed, sums the power of each local creature whose
                // opposite slot is empty. For example, local powers 3 and 2 facing empty slots,
                // plus a 4 facing an occupied slot, give 5.
                if (scene.m_GameScene.m_ChooseTable.IsActived())
                {
                    return true;
                }
                int count = 0;
                for (int j = 0; j < CardZone.MAX_SLOT_COUNT; j++)
                {
                    CreatureCard cc = (CreatureCard)Scene.Get().GetLocalFighter().m_BattleZone.GetCardByIndex(j);
                    CreatureCard cco = (CreatureCard)Scene.Get().GetOpponentFighter().m_BattleZone.GetCardByIndex(j);
                    if (cc != null && cco == null)
                    {
                        count += cc.m_Power;
                    }
                }
                // If that sum is below the opponent hero's life, help tips are on, the player is
                // level 10 or lower and the scene is the Penglai type, ending the turn may be
                // diverted into a mana guide.
                if (count < Scene.Get().GetOpponentFighter().GetHeroCard().m_Life && GuideMgr.m_HelpTipFlag
                    && Player.GetLocalPlayer().m_Level <= 10 && Scene.Get() != null && Scene.Get().m_SceneType == ESceneType.PenglaiScene)
                {
                    GuideMgr.m_HasClickManaCount++;
                    bool canShowMana = false;
                    // The mana guide is offered only while m_Xiuwei is at most 2, the hand is not
                    // empty and no card has been put to mana. It is not offered while a guide of
                    // any type other than the two help-tip types is running.
                    if (Scene.Get().GetLocalFighter().m_Xiuwei <= 2 && Scene.Get().GetLocalFighter().m_HandZone.GetCardCount() > 0
                        && !Scene.Get().GetLocalFighter().m_HasPutToMana)
                    {
                        canShowMana = true;
                    }

                    if (GuideMgr.GetInstance().m_CurGuide != null
                        && GuideMgr.GetInstance().m_CurGuide.m_Type != EGuideType.HelpTipMana
                        && GuideMgr.GetInstance().m_CurGuide.m_Type != EGuideType.HelpTipUse)
                    {
                        canShowMana = false;
                    }

                    // Replaces the current guide with a new begin-guide behaviour and returns
                    // false without sending the end-turn packet.
                    if (canShowMana)
                    {
                        GuideMgr.GetInstance().FinishGuide();
                        #region 动画
                        if (Scene.Get().m_BehaviourHandler.GetBehaviourByType(BhvArgType.BeginGuide) != null)
                        {
                            Scene.Get().m_BehaviourHandler.GetBehaviourByType(BhvArgType.BeginGuide).OnCompleted();
                        }

                        GuideBoundleData data = new GuideBoundleData();
                        BeginGuideBhvArg ba = new BeginGuideBhvArg(202, data);
                        Scene.Get().m_BehaviourHandler.PushBehaviourArg(ba);
                        return false;
                        #endregion
                    }
                }
                #endregion

                // The end-turn packet is sent only when the local fighter is active and holds
                // priority in the Action state with an empty stack. Otherwise the click does
                // nothing and still returns true.
                if (scene.m_ActiveFighterIndex == scene.m_LocalFighterIndex
                    && scene.m_SceneState == ESceneState.Action
                    && scene.m_PriorityFighterIndex == scene.m_LocalFighterIndex
                    && scene.m_StackZone.GetCardCount() == 0)
                {
                    if (scene.m_SetSkillArgs.IsForceOperate())
                    {
                        return true;
                    }
                    if (scene.m_IsWatchMode)
                    {
                        return true;
                    }
                    // Pending skill arguments are cleared, and an active FinishTurn guide is
                    // completed, before the packet is written.
                    scene.m_SetSkillArgs.Clear(false);
                    if (GuideMgr.GetInstance().m_CurGuide != null && GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.FinishTurn)
                    {
                        GuideMgr.GetInstance().m_CurGuide.m_SceneBhv.OnCompleted();
                        GuideMgr.GetInstance().FinishGuide();
                    }
                    scene.m_GameConn.BeginWritePacket((ushort)EScenePacket.EndActionSelf);
                    // UI state changes only when the EndActionSelf packet was sent; the button is
                    // re-enabled after the three-second count.
                    if (scene.m_GameConn.EndPacket())
                    {
                        GuideMgr.m_ClickEndFlag = true;
                        Scene.Get().m_GameScene.m_HasClickEndTurn = true;
                        Scene.Get().m_GameScene.SetTurnBtn(false);
                        Scene.Get().m_GameScene.ShowTurnBtnTips(false);
                        Scene.Get().m_UpdateTurnButtonCountTime = 3.0f;

                    }

                    if (GuideMgr.GetInstance().m_CurGuide != null && GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.FinishTurn)
                    {
                        GuideMgr.GetInstance().m_CurGuide.OnRecordLogId(1);
                    }

                    // Local operations are reverted whether or not the packet was sent.
                    PlayerOperation.RevertLocalOperations();
                }
            }
            else if (tname == "tableHiddenBtn")
            {
                SceneMgr.GetInstance().m_GameScene.m_ChooseTable.OnClickHidden();
            }
            else if (tname == "background")
            {
                SceneMgr.GetInstance().m_GameScene.m_ChooseTable.OnClickedEmptySpace();
            }
            else if (tname == "CZLibrary")
            {
                // Opens the local library view unless the click came with isOnTable.
                if (isOnTable)
                {
                    return false;
                }

                Scene.Get().OnClickSelfLibraryZone();
            }
            else
            {
                return false;
            }

            return true;
        }
    }

}
