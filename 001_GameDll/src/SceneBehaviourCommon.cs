/*
 * Runs one client-side scene behaviour per BhvArg and finishes it when its animation, player
 * choice or server reply is done. Create stores the argument through PushArgs, which marks the
 * choice-style types as waiting for an outside force-finish. Active then routes on m_BhvType to
 * one Active* handler. Most handlers queue CardActions on cards and tie completion to the last
 * queued card through PushCompleteFun or a callback action. The choice handlers open the shared
 * ChooseTable, send a packet from its callback, then close it. OnUpdate finishes stalled or
 * force-finished behaviours, and AfterOnCompleted does zone bookkeeping and UI refresh; the static
 * s_MovingCards list is shared by every instance.
 */
using System.Collections.Generic;
using DG.Tweening;
using GamePlugin;
using LitJson;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
namespace GameDll
{
    /// <summary>
    /// One class serves every BhvArgType that has no dedicated behaviour class, so each method
    /// branches on m_BhvType and casts m_Args to the matching argument subclass. A mismatch between
    /// the two would throw an InvalidCastException in the handler.
    /// </summary>
    public class SceneBehaviourCommon : SceneBehaviour
    {
        /// <summary>
        /// Set by PushArgs and cast by every handler to the subclass for m_BhvType; null from
        /// construction until PushArgs runs.
        /// </summary>
        public BhvArg m_Args;
        /// <summary>
        /// Copied from the argument's type in Create after PushArgs; Active, OnUpdate and
        /// AfterOnCompleted branch on this field, while IsEndWithServerPack reads the type from
        /// m_Args instead.
        /// </summary>
        public BhvArgType m_BhvType;
        /// <summary>
        /// Extends the base debug text with the behaviour type, and for a BeginGuide behaviour that
        /// has a guide, the guide's type and step plus whether the guide manager's current guide
        /// points back at this behaviour.
        /// </summary>
        public override string GetDebugStatusInfor()
        {
            string statusInfo = base.GetDebugStatusInfor();
            statusInfo = statusInfo + " BhvArgType " + m_BhvType;
            if (m_BhvType == BhvArgType.BeginGuide && m_Guide != null)
            {
                statusInfo = statusInfo + " GuideType " + m_Guide.m_Type + " step:" + m_Guide.m_Step;
                if (GuideMgr.GetInstance().m_CurGuide != null)
                {
                    // True here means the guide started by ActiveBeginGuide, which passes this
                    // behaviour to PushGuide, is still the manager's active guide.
                    statusInfo = statusInfo + " GuideTypeBhv_Same " + (GuideMgr.GetInstance().m_CurGuide.m_SceneBhv == this);
                }
            }

            return statusInfo;
        }

        /// <summary>
        /// Builds a behaviour in a fixed order: Init with no resolve type, then PushArgs, which
        /// needs m_Args and sets the force-finish flag, then m_BhvType from the same argument.
        /// resoleId defaults to 0 and is handed to the base constructor.
        /// </summary>
        public static SceneBehaviourCommon Create(BhvArg arg, uint resoleId = 0u)
        {
            SceneBehaviourCommon sceneBehaviourCommon = new SceneBehaviourCommon(resoleId);
            sceneBehaviourCommon.Init(EResolveType.None);
            sceneBehaviourCommon.PushArgs(arg);
            sceneBehaviourCommon.m_BhvType = arg.GetAType();
            return sceneBehaviourCommon;
        }

        public SceneBehaviourCommon(uint id)
            : base(id)
        {
            // Left null so that nothing reads an argument before PushArgs supplies one;
            // IsEndWithServerPack and OnUpdate would throw on a null m_Args.
            m_Args = null;
        }

        /// <summary>
        /// True for the types whose end is decided from outside: the player-choice and
        /// pending-skill types plus hand dealing. For these, OnUpdate completes the behaviour only
        /// once some other code sets force finish, as ActiveRefreshZoneVisible does for the deal
        /// behaviours.
        /// </summary>
        public bool IsEndWithServerPack()
        {
            if (m_Args.GetAType() == BhvArgType.SetPendingSkill || m_Args.GetAType() == BhvArgType.SearchCard || m_Args.GetAType() == BhvArgType.SortCard || m_Args.GetAType() == BhvArgType.SeeCard || m_Args.GetAType() == BhvArgType.DiscardCard || m_Args.GetAType() == BhvArgType.DealHandCards || m_Args.GetAType() == BhvArgType.ConfirmTriggerMagic || m_Args.GetAType() == BhvArgType.DealHandCards)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Replaces the stored argument and sets force finish to the opposite of
        /// IsEndWithServerPack, so a server-ended type starts unfinished and every other type
        /// starts force-finished. Returns true in every case.
        /// </summary>
        public override bool PushArgs(BhvArg arg)
        {
            // Assigned first because IsEndWithServerPack reads the type from m_Args.
            m_Args = arg;
            if (IsEndWithServerPack())
            {
                SetForceFinish(false);
            }
            else
            {
                SetForceFinish(true);
            }

            return true;
        }

        /// <summary>
        /// Polled by the behaviour handler; covers two ways a behaviour can end without its own
        /// handler calling OnCompleted.
        /// </summary>
        public override void OnUpdate()
        {
            // Server-ended types complete here as soon as outside code has set force finish and
            // the behaviour is ready; a choice handler that called SetReady(false) stays open
            // until the table restores readiness.
            if (IsEndWithServerPack() && IsForceFinish() && IsReady())
            {
                OnCompleted();
            }

            // A card move whose card object has gone away while the behaviour is active would
            // otherwise stay active waiting on a card that no longer exists, so it is completed
            // here.
            if (m_BhvType == BhvArgType.MoveCard && IsActived() && IsReady() && !IsCompleted())
            {
                MoveCardBhvArg moveCardBhvArg = (MoveCardBhvArg)m_Args;
                if (moveCardBhvArg.m_Card == null || moveCardBhvArg.m_Card.GetGameObject() == null)
                {
                    OnCompleted();
                }
            }
        }

        /// <summary>
        /// Runs after completion and does the per-type bookkeeping: entered-model registration in
        /// zones, counters, skill buttons and table closing. MoveCard has the most work because the
        /// card may now sit in a zone the local fighter cannot see.
        /// </summary>
        public override void AfterOnCompleted()
        {
            base.AfterOnCompleted();
            if (m_BhvType == BhvArgType.MoveCard)
            {
                MoveCardBhvArg moveCardBhvArg = (MoveCardBhvArg)m_Args;
                // The library count shown for the side owning the target zone grows by one; the
                // first argument is true when that zone is the opponent's library.
                if (moveCardBhvArg.m_ToZone.GetCardZoneType() == ECardZone.Library)
                {
                    Scene.Get().m_GameScene.AddUI_LibraryNum(moveCardBhvArg.m_ToZone == Scene.Get().GetOpponentFighter().m_LibraryZone, 1);
                }

                // A card that reached a hand refreshes the opponent's hand counter, hides in-hand
                // text on the card and flags on the scene that a move happened.
                if (moveCardBhvArg.m_ToZone.GetCardZoneType() == ECardZone.Hand)
                {
                    Scene scene = Scene.Get();
                    scene.m_GameScene.ShowOpponentHandNumText(scene.GetOpponentFighter().m_HandZone.GetCardCount());
                    if (moveCardBhvArg.m_Card != null && moveCardBhvArg.m_Card.GetCardRender() != null)
                    {
                        moveCardBhvArg.m_Card.GetCardRender().HidenTextInHand(isHid: true);
                    }

                    scene.m_HasMoveCard = true;
                }

                // Returning here also skips the shared tail of this method, so the skill-argument
                // clearing and table closing below do not run for a MoveCard without a card.
                if (moveCardBhvArg.m_Card == null)
                {
                    return;
                }

                if (moveCardBhvArg.m_ToZone != null && moveCardBhvArg.m_Card.GetGameObject() != null)
                {
                    // The back face child is shown only when the target zone is hidden from the
                    // local fighter, mirroring the flip done in ActiveMoveCard.
                    bool isOn = !moveCardBhvArg.m_ToZone.m_IsLocalFighterCanSee;
                    UiUtil.SafeActiveObject(moveCardBhvArg.m_Card.GetGameObject().transform.Find("otherMesh/bg/Bg"), isOn);
                }

                // Releases the card so a later MoveCard behaviour for it is no longer turned away
                // by the guard in ActiveMoveCard.
                s_MovingCards.Remove(moveCardBhvArg.m_Card);
                // A card placed on the stack gets its target arrow and stack tip built from the
                // move arguments.
                if (moveCardBhvArg.m_ToZone.GetCardZoneType() == ECardZone.Stack)
                {
                    if (moveCardBhvArg.m_Card.GetCardRender() != null)
                    {
                        moveCardBhvArg.m_Card.GetCardRender().ShowArrow(isShow: true, moveCardBhvArg.m_ToZone, moveCardBhvArg.m_MoveCardArg);
                    }

                    MoveCard.ShowStackCardTips(moveCardBhvArg.m_Card, moveCardBhvArg.m_MoveCardArg);
                }

                if (moveCardBhvArg.m_ToZone.GetCardZoneType() == ECardZone.Graveyard)
                {
                    if (moveCardBhvArg.m_Card.GetCardRender() != null)
                    {
                        moveCardBhvArg.m_Card.GetCardRender().HidenTextInGraveyard(isInGraveyard: true);
                    }

                    // The graveyard's mask child counts toward childCount, so with the mask and
                    // one card (2 children) the mask shows, and with the mask alone (1 child) it
                    // hides.
                    Transform maskTransform = moveCardBhvArg.m_ToZone.m_Transform.Find("mask");
                    if ((bool)maskTransform)
                    {
                        maskTransform.gameObject.SetActive(moveCardBhvArg.m_ToZone.m_Transform.childCount > 1);
                    }
                }

                if (moveCardBhvArg.m_ToZone.GetCardZoneType() == ECardZone.Mana)
                {
                    // Entering a mana zone plays a sound and closes the mana animation with
                    // addMana set; the last argument is true when the zone belongs to the local
                    // fighter.
                    SoundPlayMgr.GetInstance().PlayEffect("xiulian");
                    if (Scene.Get() != null && Scene.Get().m_GameScene != null)
                    {
                        Scene.Get().m_GameScene.ShowXLT_Anim(isOpen: false, addMana: true, moveCardBhvArg.m_ToZone == Scene.Get().GetLocalFighter().m_ManaZone);
                    }
                }

                // Three cases by battle-zone crossing: leaving the battle zone refreshes the
                // number display, entering it turns skill buttons on for a locally controlled
                // card, and moving between two different battle zones sets them by controller.
                if (moveCardBhvArg.m_FromZone.GetCardZoneType() == ECardZone.Battle && moveCardBhvArg.m_ToZone.GetCardZoneType() != ECardZone.Battle)
                {
                    if (moveCardBhvArg.m_Card.GetCardRender() != null)
                    {
                        moveCardBhvArg.m_Card.GetCardRender().SetCardNumInfo();
                    }
                }
                else if (moveCardBhvArg.m_FromZone.GetCardZoneType() != ECardZone.Battle && moveCardBhvArg.m_ToZone.GetCardZoneType() == ECardZone.Battle)
                {
                    if (moveCardBhvArg.m_Card.GetControler() == Scene.Get().GetLocalFighter())
                    {
                        if (moveCardBhvArg.m_Card.GetCardRender() != null)
                        {
                            moveCardBhvArg.m_Card.GetCardRender().SetUI_ShowSkillBtn(isShow: true);
                        }

                        // For a weapon equipped on a hero that has at least one active skill, the
                        // hero's skill button is shown as well, since the weapon now sits with a
                        // locally controlled hero.
                        if (moveCardBhvArg.m_Card.ToWeaponCard() != null && moveCardBhvArg.m_Card.ToWeaponCard().m_EquipTarget != null && moveCardBhvArg.m_Card.ToWeaponCard().m_EquipTarget.m_isHero && moveCardBhvArg.m_Card.ToWeaponCard().m_EquipTarget.GetActiveSkillCount() > 0 && moveCardBhvArg.m_Card.ToWeaponCard().m_EquipTarget.GetCardRender() != null)
                        {
                            moveCardBhvArg.m_Card.ToWeaponCard().m_EquipTarget.GetCardRender().SetUI_ShowSkillBtn(isShow: true);
                        }
                    }
                }
                else if (moveCardBhvArg.m_FromZone.GetCardZoneType() == ECardZone.Battle && moveCardBhvArg.m_ToZone.GetCardZoneType() == ECardZone.Battle && moveCardBhvArg.m_FromZone != moveCardBhvArg.m_ToZone)
                {
                    if (moveCardBhvArg.m_Card.GetControler() == Scene.Get().GetLocalFighter())
                    {
                        if (moveCardBhvArg.m_Card.GetCardRender() != null)
                        {
                            moveCardBhvArg.m_Card.GetCardRender().SetUI_ShowSkillBtn(isShow: true);
                        }

                        if (moveCardBhvArg.m_Card.ToWeaponCard() != null && moveCardBhvArg.m_Card.ToWeaponCard().m_EquipTarget != null && moveCardBhvArg.m_Card.ToWeaponCard().m_EquipTarget.m_isHero && moveCardBhvArg.m_Card.ToWeaponCard().m_EquipTarget.GetActiveSkillCount() > 0 && moveCardBhvArg.m_Card.ToWeaponCard().m_EquipTarget.GetCardRender() != null)
                        {
                            moveCardBhvArg.m_Card.ToWeaponCard().m_EquipTarget.GetCardRender().SetUI_ShowSkillBtn(isShow: true);
                        }
                    }
                    else
                    {
                        if (moveCardBhvArg.m_Card.GetCardRender() != null)
                        {
                            moveCardBhvArg.m_Card.GetCardRender().SetUI_ShowSkillBtn(isShow: false);
                        }

                        // An opponent-controlled weapon hides the equipped hero's button only when
                        // the hero card of the controller's opponent has no active skills.
                        if (moveCardBhvArg.m_Card.ToWeaponCard() != null && moveCardBhvArg.m_Card.ToWeaponCard().m_EquipTarget != null)
                        {
                            Fighter controllerOpponent = moveCardBhvArg.m_Card.GetControler().GetOpponent();
                            if (moveCardBhvArg.m_Card.ToWeaponCard().m_EquipTarget.m_isHero && controllerOpponent.m_HeroCard.GetActiveSkillCount() <= 0 && moveCardBhvArg.m_Card.ToWeaponCard().m_EquipTarget.GetCardRender() != null)
                            {
                                moveCardBhvArg.m_Card.ToWeaponCard().m_EquipTarget.GetCardRender().SetUI_ShowSkillBtn(isShow: false);
                            }
                        }
                    }
                }

                // With a target zone, the entered-model registration moves from the source zone to
                // the target zone after logging; hand tips are recomputed when a card lands in
                // hand during the local player's action step.
                if (moveCardBhvArg.m_ToZone != null)
                {
                    if (moveCardBhvArg.m_ToZone.m_CardZoneType == ECardZone.Hand && Scene.IsSelfActionStep())
                    {
                        CardOperationTip.SetCardsTipInHand(Scene.Get().GetLocalFighter().m_HandZone);
                    }

                    LogUtil.LogFormat("移卡行为结束 {0}: {1}->{2} SerialId={3} LocalSid={4}", (moveCardBhvArg.m_Card != null && moveCardBhvArg.m_Card.GetCardData() != null) ? moveCardBhvArg.m_Card.GetCardData().GetName() : "", Scene.Get().GetCardZoneName(moveCardBhvArg.m_FromZone), Scene.Get().GetCardZoneName(moveCardBhvArg.m_ToZone), moveCardBhvArg.m_Card.m_SerialId, moveCardBhvArg.m_Card.m_LocalSid);
                    moveCardBhvArg.m_FromZone.RemoveEnteredCardModel(moveCardBhvArg.m_Card);
                    moveCardBhvArg.m_ToZone.AddEnteredCardModel(moveCardBhvArg.m_Card);
                }

                // When the target zone is hidden from the local fighter, the real card is replaced
                // in the zone by a dummy carrying the same card data. The real card drops its
                // render object, and if it has a non-zero serial id gets a fresh render that
                // starts hidden.
                if (moveCardBhvArg.m_Card != null && moveCardBhvArg.m_Card.GetGameObject() != null && !moveCardBhvArg.m_ToZone.m_IsLocalFighterCanSee)
                {
                    // The dummy is built from the current render before m_RenderObject is cleared
                    // below, so this line must stay ahead of that assignment.
                    Card dummyCard = MoveCard.CreateDummyCard(moveCardBhvArg.m_Card.GetCardRender(), moveCardBhvArg.m_ToZone);
                    dummyCard.m_CardData = moveCardBhvArg.m_Card.m_CardData;
                    dummyCard.SetCardZone(moveCardBhvArg.m_ToZone);
                    moveCardBhvArg.m_ToZone.RemoveCardModel(moveCardBhvArg.m_Card);
                    moveCardBhvArg.m_ToZone.RemoveCard(moveCardBhvArg.m_Card);
                    moveCardBhvArg.m_ToZone.AddCardModel(dummyCard);
                    moveCardBhvArg.m_ToZone.AddEnteredCardModel(dummyCard);
                    moveCardBhvArg.m_ToZone.AddCard(dummyCard);
                    moveCardBhvArg.m_Card.m_RenderObject = null;
                    if (moveCardBhvArg.m_Card.m_SerialId != 0)
                    {
                        moveCardBhvArg.m_Card.CreateRender();
                        moveCardBhvArg.m_Card.GetGameObject().SetActive(value: false);
                    }
                }
            }
            else if (m_BhvType == BhvArgType.SwapSlot)
            {
                SwapSlotBhvArg swapSlotBhvArg = (SwapSlotBhvArg)m_Args;
                if (swapSlotBhvArg.m_Card1 != null && swapSlotBhvArg.m_Card1.GetCardRender() != null)
                {
                    swapSlotBhvArg.m_Card1.GetCardRender().SetUI_ShowSkillBtn(swapSlotBhvArg.m_Card1.GetControler() == Scene.Get().GetLocalFighter());
                }

                if (swapSlotBhvArg.m_Card2 != null && swapSlotBhvArg.m_Card2.GetCardRender() != null)
                {
                    swapSlotBhvArg.m_Card2.GetCardRender().SetUI_ShowSkillBtn(swapSlotBhvArg.m_Card2.GetControler() == Scene.Get().GetLocalFighter());
                }

                swapSlotBhvArg.m_Zone2.AddEnteredCardModel(swapSlotBhvArg.m_Card1);
                swapSlotBhvArg.m_Zone1.AddEnteredCardModel(swapSlotBhvArg.m_Card2);
            }
            else if (m_BhvType == BhvArgType.AllCreatureMoveRight)
            {
                AllCreatureMoveRightBhvArg allCreatureMoveRightBhvArg = (AllCreatureMoveRightBhvArg)m_Args;
                for (int i = 0; i < allCreatureMoveRightBhvArg.m_MoveCards.Count; i++)
                {
                    Card movedCard = allCreatureMoveRightBhvArg.m_MoveCards[i];
                    if (movedCard != null && movedCard.GetCardZone() != null)
                    {
                        movedCard.GetCardZone().AddEnteredCardModel(movedCard);
                    }
                }
            }
            else if (m_BhvType == BhvArgType.PriorityChange)
            {
                if (Scene.IsSelfActionStep())
                {
                    CardOperationTip.SetCardsTipInHand(Scene.Get().GetLocalFighter().m_HandZone);
                }
            }
            else if (m_BhvType == BhvArgType.ActionStep)
            {
                ActionStepBhvArg actionStepBhvArg = (ActionStepBhvArg)m_Args;
                if (actionStepBhvArg.m_ActiveFighterIndex == Scene.Get().GetLocalFighter().GetFighterIndex())
                {
                    Scene.Get().UpdateTurnButtonState();
                }
                else
                {
                    Scene.Get().UpdateTurnButtonState();
                    Scene.Get().m_UpdateTurnButtonCountTime = 3f;
                }

                Scene.Get().m_GameScene.SetTurnCount((int)actionStepBhvArg.m_TurnCount);
            }

            // The choice and pending-skill types each borrow the scene's skill-argument state, so
            // it is cleared once they end.
            if (m_BhvType == BhvArgType.SearchCard || m_BhvType == BhvArgType.SeeCard || m_BhvType == BhvArgType.SortCard || m_BhvType == BhvArgType.SetPendingSkill || m_BhvType == BhvArgType.DiscardCard || m_BhvType == BhvArgType.ConfirmTriggerMagic)
            {
                Scene.Get().m_SetSkillArgs.Clear();
            }

            if (Scene.Get() != null && Scene.Get().m_GameScene != null)
            {
                ChooseTable chooseTable = Scene.Get().m_GameScene.m_ChooseTable;
                // The table is closed only when it belongs to this behaviour type; DealHandCards
                // never closes it here because the same table carries on into the redeal result.
                if (chooseTable != null && chooseTable.IsActived() && m_BhvType != BhvArgType.DealHandCards)
                {
                    if (m_BhvType == BhvArgType.DealHandCardsResult)
                    {
                        // A deal result closes the table only for the local fighter and only while
                        // the table still shows the deal or the result.
                        if ((m_Args as DealHandCardsResultBhvArg).m_Fighter == Scene.Get().GetLocalFighter() && (chooseTable.m_BhvType == BhvArgType.DealHandCards || chooseTable.m_BhvType == BhvArgType.DealHandCardsResult))
                        {
                            chooseTable.CloseTable();
                        }
                    }
                    else if (chooseTable.m_BhvType == m_BhvType)
                    {
                        chooseTable.CloseTable();
                    }
                }
            }
        }

        /// <summary>
        /// Marks the behaviour ready and active before routing, so handlers that wait for player
        /// input must call SetReady(false) afterwards. Types not listed here get no handler, and
        /// InitScene's handler is empty.
        /// </summary>
        public override void Active()
        {
            SetReady(ready: true);
            SetActived(actv: true);
            if (m_BhvType == BhvArgType.InitScene)
            {
                ActiveInitScene();
            }
            else if (m_BhvType == BhvArgType.SetPendingSkill)
            {
                ActiveSetPendingSkill();
            }
            else if (m_BhvType == BhvArgType.InitHero)
            {
                ActiveHeroEntry();
            }
            else if (m_BhvType == BhvArgType.SetFirst)
            {
                ActiveSetFirst();
            }
            else if (m_BhvType == BhvArgType.DealHandCards)
            {
                ActiveDealHandCards();
            }
            else if (m_BhvType == BhvArgType.DealHandCardsResult)
            {
                ActiveDealHandCardsResult();
            }
            else if (m_BhvType == BhvArgType.ActionStep)
            {
                ActiveActionStep();
            }
            else if (m_BhvType == BhvArgType.AttackStep)
            {
                ActiveAttackStep();
            }
            else if (m_BhvType == BhvArgType.SearchCard)
            {
                ActiveSearchCard();
            }
            else if (m_BhvType == BhvArgType.Atk)
            {
                ActiveAtkCard();
            }
            else if (m_BhvType == BhvArgType.AtkEnd)
            {
                ActiveAtkEnd();
            }
            else if (m_BhvType == BhvArgType.MoveCard)
            {
                ActiveMoveCard();
            }
            else if (m_BhvType == BhvArgType.ProptUpdate)
            {
                ActivePropUpdate();
            }
            else if (m_BhvType == BhvArgType.SwapSlot)
            {
                ActiveSwapSlot();
            }
            else if (m_BhvType == BhvArgType.AllCreatureMoveRight)
            {
                ActiveAllCreatureMoveRight();
            }
            else if (m_BhvType == BhvArgType.SortCard)
            {
                ActiveSortCards();
            }
            else if (m_BhvType == BhvArgType.SeeCard)
            {
                ActiveSeeCards();
            }
            else if (m_BhvType == BhvArgType.DiscardCard)
            {
                ActiveDiscardCards();
            }
            else if (m_BhvType == BhvArgType.RefreshCardZone)
            {
                ActiveRefreshZone();
            }
            else if (m_BhvType == BhvArgType.RefreshZoneVisible)
            {
                ActiveRefreshZoneVisible();
            }
            else if (m_BhvType == BhvArgType.PriorityChange)
            {
                ActivePriorityChange();
            }
            else if (m_BhvType == BhvArgType.ConfirmTriggerMagic)
            {
                ActiveConfirmTriggerMagic();
            }
            else if (m_BhvType == BhvArgType.GameEnd)
            {
                ActiveGameEnd();
            }
            else if (m_BhvType == BhvArgType.EndSelfAction)
            {
                ActiveEndSelfAction();
            }
            else if (m_BhvType == BhvArgType.BeginGuide)
            {
                ActiveBeginGuide();
            }
            else if (m_BhvType == BhvArgType.GameStartTips)
            {
                ActiveGameStart();
            }
            else if (m_BhvType == BhvArgType.ShowManaTrigerCard)
            {
                ActiveShowManaTrigerCard();
            }
            else if (m_BhvType == BhvArgType.ShowBigSkillEffect)
            {
                ShowBigSkillEffect();
            }
            else if (m_BhvType == BhvArgType.SkillEnterAnim)
            {
                ActiveSkillEnterAnim();
            }
        }

        /// <summary>
        /// Places the hero card on the battlefield. It shows the hero object, or logs an error and
        /// carries on, then fills the library, name and mana UI for that side. The first argument
        /// to those UI calls is true for the opponent. The hero is added at slot index
        /// CardZone.MAX_SLOT_COUNT, and its enter-zone and EnterBattle actions are queued. The
        /// layout is refreshed, completion is tied to the hero's action queue, and the hero skill
        /// and sex icon UI is set up.
        /// </summary>
        public void ActiveHeroEntry()
        {
            InitHeroBhvArg initHeroBhvArg = (InitHeroBhvArg)m_Args;
            if (initHeroBhvArg.m_CardHero.GetGameObject() != null)
            {
                initHeroBhvArg.m_CardHero.GetGameObject().SetActive(value: true);
            }
            else
            {
                LogUtil.LogError("ActiveHeroEntry arg.m_CardHero.GetGameObject()=null SerialId=" + initHeroBhvArg.m_CardHero.m_SerialId);
            }

            bool isLocalFighter = initHeroBhvArg.m_Fighter.m_FighterIndex == Scene.Get().m_LocalFighterIndex;
            SceneMgr.GetInstance().m_GameScene.SetUI_LibraryNum(!isLocalFighter, initHeroBhvArg.m_Fighter.m_LibraryZone.GetCardCount());
            SceneMgr.GetInstance().m_GameScene.SetFighterName(initHeroBhvArg.m_Fighter);
            SceneMgr.GetInstance().m_GameScene.SetUI_ManaNum(!isLocalFighter, initHeroBhvArg.m_Fighter.m_Mana, initHeroBhvArg.m_Fighter.m_Xiuwei, showChangeAction: false, -1f);
            // The same slot index is used for the model and for the enter-zone action so the card
            // animates to the slot it is registered in.
            initHeroBhvArg.m_CardHero.GetCardZone().AddCardModel(initHeroBhvArg.m_CardHero, (int)CardZone.MAX_SLOT_COUNT);
            initHeroBhvArg.m_CardHero.PushAction(CardAction.CreateEnterZone(0f, initHeroBhvArg.m_CardHero.GetCardZone(), (int)CardZone.MAX_SLOT_COUNT));
            initHeroBhvArg.m_CardHero.PushAction(CardAction.Create(ECardAct.EnterBattle, 0f));
            CardZoneLayout.RefreshCardZone(initHeroBhvArg.m_Fighter.m_BattleZone, initHeroBhvArg.m_CardHero, refreshENtryCardModel: true);
            PushCompleteFun(initHeroBhvArg.m_CardHero);
            LogUtil.Log("ActiveHeroEntry " + Time.time + "  " + initHeroBhvArg.m_CardHero.m_SerialId);
            Scene.Get().m_GameScene.InitHeroSkill();
            Scene.Get().m_GameScene.InitSexIcon();
        }

        /// <summary>
        /// When the chosen fighter id is the local fighter, packet 1034 carrying the local index is
        /// sent; the behaviour completes immediately in both cases.
        /// </summary>
        private void ActiveSetFirst()
        {
            if (((SetFirstBhvArg)m_Args).m_FighterId == Scene.Get().m_LocalFighterIndex)
            {
                Packet packet = Scene.Get().m_GameConn.BeginWritePacket(1034);
                packet.Write(Scene.Get().m_LocalFighterIndex);
                Scene.Get().m_GameConn.EndPacket();
                LogUtil.LogFormat("自动选择先手");
            }

            OnCompleted();
        }

        /// <summary>
        /// Starts the opening deal with one of three paths. A non-zero m_ShowCardType other than 2
        /// runs the automatic path. Type 0 or 2 lets the local player pick cards on the choose
        /// table. The opponent gets a plain deal animation.
        /// </summary>
        private void ActiveDealHandCards()
        {
            LogUtil.Log("============ >  ActiveDealHandCards  Finish dealHand");
            DealHandCardsBhvArg dealHandCardsBhvArg = m_Args as DealHandCardsBhvArg;
            CardZone handZone = dealHandCardsBhvArg.m_Fighter.m_HandZone;
            Scene.Get().m_GameScene.SetUI_LibraryNum(dealHandCardsBhvArg.m_Fighter == Scene.Get().GetOpponentFighter(), dealHandCardsBhvArg.m_LibNum);
            // Automatic path: the local side sends packet 1036 with a count of 0 and no serial
            // ids, the same layout OnClientDealRequest writes when nothing is selected.
            if (Scene.Get().m_ShowCardType != 0 && (int)Scene.Get().m_ShowCardType != 2)
            {
                if (dealHandCardsBhvArg.m_Fighter == Scene.Get().GetLocalFighter())
                {
                    Packet packet = Scene.Get().m_GameConn.BeginWritePacket(1036);
                    packet.Write((ushort)0);
                    Scene.Get().m_GameConn.EndPacket();
                }

                if ((int)Scene.Get().m_ShowCardType == 1)
                {
                    // Staggers the deal: the first card gets no delay because 0 is below the 0.001
                    // threshold, the second waits 1.5 s and the third 3.0 s before moving from the
                    // library to the hand.
                    float delayTime = 0f;
                    for (int i = 0; i < dealHandCardsBhvArg.m_Cards.Count; i++)
                    {
                        Card card = dealHandCardsBhvArg.m_Cards[i];
                        if (delayTime > 0.001f)
                        {
                            card.PushAction(CardAction.CreateDelayTime(delayTime));
                        }

                        // Reparented to the library first so the move animation starts from the
                        // library's position.
                        card.GetGameObject().transform.SetParent(dealHandCardsBhvArg.m_Fighter.m_LibraryZone.m_Transform);
                        MoveCard.Move(card, dealHandCardsBhvArg.m_Fighter.m_LibraryZone, handZone, new MoveCardArg());
                        delayTime += 1.5f;
                    }
                }
                else if (Scene.Get().m_ShowCardType == (ushort)EShowCardType.Re_Init && dealHandCardsBhvArg.m_Fighter == Scene.Get().GetLocalFighter())
                {
                    // For the local Re_Init case the cards are only registered as hand models and
                    // as entered, hidden, and the behaviour completes at once without the enter
                    // animation.
                    foreach (Card dealtCard in dealHandCardsBhvArg.m_Cards)
                    {
                        dealtCard.GetGameObject().SetActive(value: false);
                        handZone.AddCardModel(dealtCard);
                        handZone.AddEnteredCardModel(dealtCard);
                    }

                    OnCompleted();
                    return;
                }

                RunHandCardEnterZoneAction(dealHandCardsBhvArg.m_Fighter);
            }
            else if (dealHandCardsBhvArg.m_Fighter == Scene.Get().GetLocalFighter())
            {
                // Not ready while the player chooses; the table is given this behaviour through
                // NeedSetReadyForBhv inside the delegate.
                SetReady(ready: false);
                ChooseTable ctable = Scene.Get().m_GameScene.m_ChooseTable;
                ctable.ActiveTable(delegate
                {
                    ctable.Init(m_Args.GetAType());
                    if ((int)Scene.Get().m_ShowCardType != 2)
                    {
                        // Sets how many cards the player must pick: 2, or 3 when the local fighter
                        // does not go first. When m_ShowCardType is 2 this is skipped and the
                        // count set by Init stays.
                        ctable.m_NeedChooseNum = 2;
                        if (Scene.Get().m_FirstFighterIndex != Scene.Get().m_LocalFighterIndex)
                        {
                            ctable.m_NeedChooseNum = 3;
                        }
                    }
                    foreach (Card dealtCard in dealHandCardsBhvArg.m_Cards)
                    {
                        dealtCard.GetGameObject().SetActive(value: true);
                        Transform libraryTransform = dealHandCardsBhvArg.m_Fighter.m_LibraryZone.m_Transform;
                        // Each card starts at the library position; the last argument is true when
                        // the hand zone is hidden from the local fighter.
                        dealtCard.PushAction(CardAction.CreateInitPos(libraryTransform, new Vector3(0f, 0f, 0f), !handZone.m_IsLocalFighterCanSee));
                        ctable.PushCard(dealtCard);
                        Scene.Get().DebugCard("ActiveDealHandCards  Active Table》》》》》 ", dealtCard);
                    }

                    ctable.NeedSetReadyForBhv(this);
                    ctable.PushCardEnded();
                    // The player's confirmation goes to OnClientDealRequest, which sends the
                    // choice; the behaviour itself then waits for force finish because
                    // DealHandCards is server-ended.
                    ctable.m_CallBackFun += OnClientDealRequest;
                });
                // Only dungeon scenes get the suggested-swap tips.
                if (Scene.Get() != null && Scene.IsDupScene(Scene.Get().m_SceneType))
                {
                    RecommendChange();
                }
            }
            else
            {
                RunHandCardEnterZoneAction(dealHandCardsBhvArg.m_Fighter);
            }
        }

        /// <summary>
        /// Schedules tips suggesting which opening cards to swap, only when m_ShowCardType is 0 and
        /// the client is not watching. The first time the saved "ShowChangeCard" flag is missing, a
        /// guide highlight appears after 1 s. Its callback waits 0.1 s more, hides the guide talk
        /// and shows the tips. Otherwise the tips come after 2.5 s on a first PVE level, or 6 s
        /// elsewhere.
        /// </summary>
        public void RecommendChange()
        {
            if (Scene.Get().m_ShowCardType != 0 || Scene.Get().m_IsWatchMode)
            {
                return;
            }

            bool isFirstPveLevel = false;
            for (int i = 0; i < DupDataMgr.GetInstance().m_FirstPve.Count; i++)
            {
                if (Player.GetLocalPlayer().m_DupScene.m_CurLevelId == DupDataMgr.GetInstance().m_FirstPve[i])
                {
                    isFirstPveLevel = true;
                    break;
                }
            }

            if (Util.GetSaveIndex("ShowChangeCard") != 1)
            {
                // The saved flag is written before the delayed highlight runs, so the highlight is
                // offered only once even if the deal is left early.
                Util.SetSaveIndex("ShowChangeCard", 1);
                Util.DelayCall(1f, GameScene.GetTableRoot(), delegate
                {
                    GuideMgr.GetInstance().ActiveMaskRectHighLight(null, delegate
                    {
                        Util.DelayCall(0.1f, GameScene.GetTableRoot(), delegate
                        {
                            GuideMgr.s_GuideTalk.gameObject.SetActive(false);
                            RecommendChangeSed();
                        });
                    }, null, "ChangeCard");
                });
            }
            else if (isFirstPveLevel)
            {
                Util.DelayCall(2.5f, GameScene.GetTableRoot(), delegate
                {
                    RecommendChangeSed();
                });
            }
            else
            {
                Util.DelayCall(6f, GameScene.GetTableRoot(), delegate
                {
                    RecommendChangeSed();
                });
            }
        }

        /// <summary>
        /// Counts non-null cards in cardList with level lvl that are not already in exitList; a
        /// null or empty exitList entry set means every card is counted.
        /// </summary>
        public static int GetSmaeLvlCount(List<Card> cardList, int lvl, List<Card> exitList)
        {
            int sameLevelCount = 0;
            for (int i = 0; i < cardList.Count; i++)
            {
                if (cardList[i] != null && !IsSelectCard(exitList, cardList[i]))
                {
                    int cardLevel = cardList[i].GetCardData().GetLevel().m_Value;
                    if (cardLevel == lvl)
                    {
                        sameLevelCount++;
                    }
                }
            }

            return sameLevelCount;
        }

        /// <summary>
        /// Linear reference-equality search; returns false for an empty list.
        /// </summary>
        public static bool IsSelectCard(List<Card> cardList, Card card)
        {
            for (int i = 0; i < cardList.Count; i++)
            {
                if (cardList[i] == card)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Picks at most two cards to suggest swapping. Phase one repeatedly takes the
        /// highest-level unpicked card while that level is above 5. After that, phase two looks at
        /// unpicked cards whose level is shared by at least two unpicked cards and, when there are
        /// two or more, takes the lowest level among them. Example levels [7, 4, 4, 2]: 7 is taken,
        /// then the highest left is 4, so phase two collects both 4s and takes the first. Result
        /// [7, 4]. An empty list returns an empty list.
        /// </summary>
        public static List<Card> GetRecommondCard(List<Card> cardList)
        {
            List<Card> recommendedCards = new List<Card>();
            bool keepSearching = true;
            do
            {
                int highestLevel = -1;
                int highestIndex = -1;
                for (int i = 0; i < cardList.Count; i++)
                {
                    if (cardList[i] != null && !IsSelectCard(recommendedCards, cardList[i]) && cardList[i].GetCardData().GetLevel().m_Value > highestLevel)
                    {
                        highestLevel = cardList[i].GetCardData().GetLevel().m_Value;
                        highestIndex = i;
                    }
                }

                // A highest level of 5 or less, or -1 when nothing is left, ends phase one and
                // falls through to phase two in the same iteration.
                if (highestLevel <= 5)
                {
                    keepSearching = false;
                }
                else if (highestIndex >= 0)
                {
                    recommendedCards.Add(cardList[highestIndex]);
                }
                else
                {
                    keepSearching = false;
                }

                if (!keepSearching)
                {
                    // Phase two resets the flag and clears it again only if it cannot add a card,
                    // so a successful pick lets the loop run another round.
                    keepSearching = true;
                    List<Card> sameLevelCards = new List<Card>();
                    for (int j = 0; j < cardList.Count; j++)
                    {
                        if (cardList[j] != null && !IsSelectCard(recommendedCards, cardList[j]) && !IsSelectCard(sameLevelCards, cardList[j]) && GetSmaeLvlCount(cardList, cardList[j].GetCardData().GetLevel().m_Value, recommendedCards) > 1)
                        {
                            sameLevelCards.Add(cardList[j]);
                        }
                    }

                    if (sameLevelCards.Count >= 2)
                    {
                        // The sentinel 99 stands above any level or rarity compared here, so the
                        // first candidate always sets lowestLevel.
                        int lowestLevel = 99;
                        int pickedIndex = -1;
                        int lowestMagicRarity = 99;
                        int lowestWeaponRarity = 99;
                        int lowestCreatureRarity = 99;
                        for (int k = 0; k < sameLevelCards.Count; k++)
                        {
                            if (sameLevelCards[k] != null)
                            {
                                if (sameLevelCards[k].GetCardData().GetLevel().m_Value < lowestLevel)
                                {
                                    lowestLevel = sameLevelCards[k].GetCardData().GetLevel().m_Value;
                                    pickedIndex = k;
                                }
                                else if (sameLevelCards[k].GetCardData().GetLevel().m_Value == lowestLevel)
                                {
                                    if (sameLevelCards[k].GetCardData().IsMagic())
                                    {
                                        if (sameLevelCards[k].GetCardData().GetRarity() < lowestMagicRarity)
                                        {
                                            lowestMagicRarity = sameLevelCards[k].GetCardData().GetRarity();
                                            pickedIndex = k;
                                        }
                                    }
                                    else if (sameLevelCards[k].GetCardData().IsWeapon())
                                    {
                                        if (lowestMagicRarity == 99 && sameLevelCards[k].GetCardData().GetRarity() < lowestWeaponRarity)
                                        {
                                            lowestWeaponRarity = sameLevelCards[k].GetCardData().GetRarity();
                                            pickedIndex = k;
                                        }
                                    }
                                    else if (sameLevelCards[k].GetCardData().GetType() == ECardType.Creature && lowestMagicRarity == 99 && lowestWeaponRarity == 99 && sameLevelCards[k].GetCardData().GetRarity() < lowestCreatureRarity)
                                    {
                                        lowestCreatureRarity = sameLevelCards[k].GetCardData().GetRarity();
                                        highestIndex = k;
                                    }
                                }
                            }
                        }

                        if (pickedIndex >= 0)
                        {
                            recommendedCards.Add(sameLevelCards[pickedIndex]);
                        }
                        else
                        {
                            keepSearching = false;
                        }
                    }
                    else
                    {
                        keepSearching = false;
                    }
                }
            }
            while (keepSearching && recommendedCards.Count < 2);
            return recommendedCards;
        }

        /// <summary>
        /// Shows a tip over each suggested card, but only while the table is open for DealHandCards
        /// with nothing selected yet; a delayed call arriving after the player picked or the table
        /// closed does nothing.
        /// </summary>
        public void RecommendChangeSed()
        {
            if (SceneMgr.GetInstance().m_GameScene == null || SceneMgr.GetInstance().m_GameScene.m_ChooseTable == null || !SceneMgr.GetInstance().m_GameScene.m_ChooseTable.IsActived() || SceneMgr.GetInstance().m_GameScene.m_ChooseTable.GetSelectedCards().Count != 0 || SceneMgr.GetInstance().m_GameScene.m_ChooseTable.m_BhvType != BhvArgType.DealHandCards)
            {
                return;
            }

            List<Card> cards = SceneMgr.GetInstance().m_GameScene.m_ChooseTable.m_Cards;
            List<Card> recommondCard = GetRecommondCard(cards);
            for (int i = 0; i < recommondCard.Count; i++)
            {
                for (int j = 0; j < cards.Count; j++)
                {
                    if (recommondCard[i] == cards[j])
                    {
                        // The tip object is named after the card's serial id, so each tip can be
                        // told apart by card.
                        GameObject tipObject = GuideMgr.GetInstance().ShowMsgTipOnTransPos(cards[j].GetTransform(), "GuideUseSkillSed", new Vector3(0f, 0f, 0f), "");
                        tipObject.name = string.Concat(recommondCard[i].m_SerialId);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Runs as the callback at the end of the last hand card's action queue, after every card's
        /// enter animation. It registers each non-null model as entered, hides in-hand text, then
        /// completes the behaviour.
        /// </summary>
        public void SetHandCardZoneEnterModels(object arg)
        {
            CardZone handZone = (arg as Fighter).m_HandZone;
            foreach (Card cardModel in handZone.m_CardModels)
            {
                if (cardModel != null)
                {
                    handZone.AddEnteredCardModel(cardModel);
                    if (cardModel != null && cardModel.GetCardRender() != null)
                    {
                        cardModel.GetCardRender().HidenTextInHand(isHid: true);
                    }
                }
            }

            OnCompleted();
        }

        /// <summary>
        /// Rebuilds the fighter's hand after a deal or redeal from whichever of the two deal
        /// arguments m_Args holds. Deleted cards are hidden, then the card list is fitted to
        /// m_InitedNum when the hand is hidden. Old models are cleared and the list is re-added as
        /// models with a layout refresh. Completion waits on the last card through
        /// SetHandCardZoneEnterModels, or happens at once if there is none.
        /// </summary>
        public void RunHandCardEnterZoneAction(object fighterObj)
        {
            Fighter fighter = fighterObj as Fighter;
            CardZone handZone = fighter.m_HandZone;
            Card lastCard = null;

            DealHandCardsBhvArg dealHandCardsBhvArg = m_Args as DealHandCardsBhvArg;
            DealHandCardsResultBhvArg dealHandCardsResultBhvArg = m_Args as DealHandCardsResultBhvArg;
            List<Card> handCards = new List<Card>();
            int initialCount = 0;
            if (dealHandCardsBhvArg != null)
            {
                // handCards is the argument's own list, not a copy, so padding and trimming below
                // change the argument's m_Cards as well.
                handCards = dealHandCardsBhvArg.m_Cards;
                initialCount = dealHandCardsBhvArg.m_InitedNum;
            }

            if (dealHandCardsResultBhvArg != null)
            {
                handCards = dealHandCardsResultBhvArg.m_Cards;
                initialCount = dealHandCardsResultBhvArg.m_InitedNum;
                foreach (Card delCard in dealHandCardsResultBhvArg.m_DelCards)
                {
                    if (delCard.GetGameObject() != null)
                    {
                        delCard.GetGameObject().SetActive(value: false);
                    }
                }
            }

            // In a hidden hand the list is fitted to exactly initialCount. First it is padded with
            // existing models, then trimmed from the front or topped up with dummies. Example with
            // initialCount 5: a list of 3 plus 4 other models gains 2 and stops at 5. A list of 7
            // loses its first 2, destroying any that are dummies. A list of 2 with no other models
            // gains 3 new dummies.
            if (!handZone.m_IsLocalFighterCanSee)
            {
                foreach (Card existingModel in handZone.m_CardModels)
                {
                    if (handCards.Count >= initialCount)
                    {
                        break;
                    }

                    if (!handCards.Contains(existingModel))
                    {
                        handCards.Add(existingModel);
                    }
                }

                int excessCount = handCards.Count - initialCount;
                if (excessCount > 0)
                {
                    for (int i = 0; i < excessCount; i++)
                    {
                        Card removedCard = handCards[0];
                        handCards.RemoveAt(0);
                        if (removedCard != null && removedCard.m_RenderType == ECardRenderType.Dummy)
                        {
                            Object.Destroy(removedCard.GetGameObject());
                        }
                    }
                }

                if (excessCount < 0)
                {
                    for (int j = 0; j < -excessCount; j++)
                    {
                        Card dummyCard = MoveCard.CreateDummyCard(null, handZone);
                        dummyCard.GetGameObject().SetActive(value: true);
                        handCards.Add(dummyCard);
                    }
                }
            }

            // Every old model is hidden and any dummy not kept in the new list is destroyed before
            // the list is cleared, so no orphan dummy object stays in the scene.
            foreach (Card cardModel in handZone.m_CardModels)
            {
                cardModel.GetGameObject().SetActive(value: false);
                if (!handCards.Contains(cardModel) && cardModel != null && cardModel.m_RenderType == ECardRenderType.Dummy)
                {
                    Object.Destroy(cardModel.GetGameObject());
                }
            }

            handZone.m_CardModels.Clear();
            foreach (Card enteredCardModel in handZone.m_EnteredCardModels)
            {
                enteredCardModel.GetGameObject().SetActive(value: false);
                if (!handCards.Contains(enteredCardModel) && enteredCardModel != null && enteredCardModel.m_RenderType == ECardRenderType.Dummy)
                {
                    Object.Destroy(enteredCardModel.GetGameObject());
                }
            }

            handZone.m_EnteredCardModels.Clear();
            // For the local fighter the table is updated. While it still shows the deal, the hand
            // cards are taken off and the remaining table cards move to screen centre. The
            // snapshot was copied before the removals, so it still holds every card that had been
            // on the table. A table showing another type is closed.
            if (fighter == Scene.Get().GetLocalFighter())
            {
                ChooseTable chooseTable = Scene.Get().m_GameScene.m_ChooseTable;
                if (chooseTable.IsActived() && (chooseTable.m_BhvType == BhvArgType.DealHandCards || chooseTable.m_BhvType == BhvArgType.DealHandCardsResult))
                {
                    List<Card> tableCards = new List<Card>();
                    tableCards.InsertRange(0, chooseTable.m_Cards);
                    foreach (Card handCard in handCards)
                    {
                        chooseTable.RemoveCard(handCard, false, false);
                    }

                    chooseTable.MoveToScreenCenter(tableCards);
                }

                if (chooseTable.m_BhvType != BhvArgType.DealHandCards && chooseTable.m_BhvType != BhvArgType.DealHandCardsResult)
                {
                    chooseTable.CloseTable();
                }
            }

            foreach (Card handCard in handCards)
            {
                if (handCard != null)
                {
                    handZone.AddCardModel(handCard);
                    lastCard = handCard;
                    Scene.Get().DebugCard(fighter.m_FighterIndex + " 初始化的手牌 ", handCard);
                    // In-hand text is hidden only when the table is not open, leaving cards still
                    // on the table fully visible.
                    if (!Scene.Get().m_GameScene.m_ChooseTable.IsActived() && handCard != null && handCard.GetCardRender() != null)
                    {
                        handCard.GetCardRender().HidenTextInHand(isHid: true);
                    }
                }
            }
            CardZoneLayout.RefreshCardZone(handZone, null, refreshENtryCardModel: true);
            if (lastCard != null)
            {
                // The callback is attached to the last re-added card so completion waits for the
                // layout animation queued by RefreshCardZone.
                CardAction cardAction = CardAction.CreateCallBackFun();
                cardAction.m_CallBackFun1 += SetHandCardZoneEnterModels;
                cardAction.m_CallFunArg1 = fighter;
                lastCard.PushAction(cardAction);
            }
            else
            {
                OnCompleted();
            }
        }

        /// <summary>
        /// Confirm callback of the deal table. It sends packet 1036 with the selected count as a
        /// ushort followed by each selected serial id. Both passes use the same list and state
        /// check, so the count matches the ids written. Both table buttons are disabled to stop a
        /// second send. A JSON message naming RecordDupAction_DealHandEnd with argument "0" goes to
        /// the main camera's OnCallLuaFunWithArg. The behaviour is not completed here.
        /// </summary>
        public void OnClientDealRequest(List<Card> cards)
        {
            Packet packet = Scene.Get().m_GameConn.BeginWritePacket(1036);
            ushort selectedCount = 0;
            foreach (Card card in cards)
            {
                if (card.m_State == Card.EState.Seled)
                {
                    selectedCount++;
                }
            }

            packet.Write(selectedCount);
            foreach (Card tableCard in cards)
            {
                if (tableCard.m_State == Card.EState.Seled)
                {
                    packet.Write(tableCard.m_SerialId);
                }
            }

            Scene.Get().m_GameConn.EndPacket();
            ChooseTable chooseTable = Scene.Get().m_GameScene.m_ChooseTable;
            chooseTable.EnableConfirmBtn(enable: false);
            chooseTable.EnableCancelBtn(enable: false);
            JsonData jsonData = new JsonData();
            jsonData["fun"] = "RecordDupAction_DealHandEnd";
            jsonData["arg"] = 0.ToString();
            MainMonoBehaviour.s_MainCamera.SendMessage("OnCallLuaFunWithArg", JsonMapper.ToJson(jsonData));
        }

        /// <summary>
        /// Plays the redeal result. With nothing changed, the hand is rebuilt directly, or for the
        /// local Re_Init case simply completed. Otherwise the swapped-out cards are flown back to
        /// the library, removed from the table and hand models, and DealCardsAfterEnterLibZone
        /// continues after the last one lands.
        /// </summary>
        private void ActiveDealHandCardsResult()
        {
            DealHandCardsResultBhvArg dealHandCardsReslt = m_Args as DealHandCardsResultBhvArg;
            if (GuideMgr.GetInstance().m_CurGuide == null)
            {
                GuideMgr.GetInstance().ClearGuideObjects();
            }

            ChooseTable chooseTable = Scene.Get().m_GameScene.m_ChooseTable;
            if (dealHandCardsReslt.m_Fighter == Scene.Get().GetLocalFighter() && chooseTable.IsActived())
            {
                chooseTable.PlayRightPanelExitAnim();
            }
            CardZone handZoneModel = dealHandCardsReslt.m_Fighter.m_HandZone;
            if (dealHandCardsReslt.m_NumChanged == 0)
            {
                if (!(dealHandCardsReslt.m_Fighter == Scene.Get().GetLocalFighter()) || Scene.Get().m_ShowCardType != (ushort)EShowCardType.Re_Init)
                {
                    RunHandCardEnterZoneAction(dealHandCardsReslt.m_Fighter);
                }
                else
                {
                    OnCompleted();
                }

                return;
            }

            bool isLocalFighter = dealHandCardsReslt.m_Fighter == Scene.Get().GetLocalFighter();
            List<Card> sourceCards = handZoneModel.m_CardModels;
            // For the local player with an open table the cards come from the table, and the table
            // is retagged with this result type so AfterOnCompleted's closing rule matches it.
            if (isLocalFighter && chooseTable.IsActived())
            {
                sourceCards = chooseTable.m_Cards;
                chooseTable.m_BhvType = m_Args.GetAType();
            }
            Card lastReturnedCard = null;
            // With no explicit removed cards from the argument, the first m_NumChanged cards of
            // the source list are used; for m_NumChanged 2 that is sourceCards[0] and
            // sourceCards[1].
            if (dealHandCardsReslt.m_DelCards.Count == 0)
            {
                for (int i = 0; i < dealHandCardsReslt.m_NumChanged; i++)
                {
                    dealHandCardsReslt.m_DelCards.Add(sourceCards[i]);
                }
            }

            foreach (Card sourceCard in sourceCards)
            {
                if (sourceCard != null && dealHandCardsReslt.m_DelCards.Contains(sourceCard))
                {
                    // Each returned card flies to the library transform over 0.5 s.
                    CardAction moveToLibraryAction = CardAction.CreateMoveTo(dealHandCardsReslt.m_Fighter.m_LibraryZone.m_Transform, 0.5f, isBlack: false);
                    sourceCard.PushAction(moveToLibraryAction);
                    lastReturnedCard = sourceCard;
                }
            }

            foreach (Card delCard in dealHandCardsReslt.m_DelCards)
            {
                if (isLocalFighter)
                {
                    chooseTable.RemoveCard(delCard, false, false);
                }

                handZoneModel.RemoveCardModel(delCard);
            }

            // The continuation is queued behind the last return animation, so new cards appear
            // only after every old card has reached the library.
            if (lastReturnedCard != null)
            {
                CardAction callbackAction = CardAction.CreateCallBackFun();
                callbackAction.m_CallBackFun += DealCardsAfterEnterLibZone;
                lastReturnedCard.PushAction(callbackAction);
                LogUtil.Log("换掉桌面的牌，移到卡堆");
            }
            else
            {
                RunHandCardEnterZoneAction(dealHandCardsReslt.m_Fighter);
            }
        }

        /// <summary>
        /// Second half of the redeal, run after the returned cards reach the library. It hides them
        /// and, without explicit new cards, creates m_NumChanged face-down dummies. The local side
        /// places new cards in empty table slots and shows them for 1.5 s. The opponent side flies
        /// them from library to hand over 0.5 s. Both then call RunHandCardEnterZoneAction.
        /// </summary>
        public void DealCardsAfterEnterLibZone()
        {
            DealHandCardsResultBhvArg dealHandCardsReslt = m_Args as DealHandCardsResultBhvArg;
            CardZone handZone = dealHandCardsReslt.m_Fighter.m_HandZone;
            bool isLocalFighter = dealHandCardsReslt.m_Fighter == Scene.Get().GetLocalFighter();
            ChooseTable chooseTable = Scene.Get().m_GameScene.m_ChooseTable;
            foreach (Card delCard in dealHandCardsReslt.m_DelCards)
            {
                delCard.GetGameObject().SetActive(value: false);
            }

            Card lastNewCard = null;
            if (dealHandCardsReslt.m_NewCards.Count == 0)
            {
                for (int i = 0; i < dealHandCardsReslt.m_NumChanged; i++)
                {
                    Card dummyCard = MoveCard.CreateDummyCard(null, handZone);
                    dummyCard.GetGameObject().SetActive(value: true);
                    dealHandCardsReslt.m_NewCards.Add(dummyCard);
                }
            }
            if (isLocalFighter)
            {
                foreach (Card newCard in dealHandCardsReslt.m_NewCards)
                {
                    if (newCard != null)
                    {
                        Transform libraryTransform = dealHandCardsReslt.m_Fighter.m_LibraryZone.m_Transform;
                        newCard.PushAction(CardAction.CreateInitPos(libraryTransform, new Vector3(0f, 0f, 0f), !handZone.m_IsLocalFighterCanSee));
                        chooseTable.AppendToEmptySlot(newCard, BhvArgType.DealHandCards);
                        handZone.AddCardModel(newCard);
                        newCard.GetGameObject().SetActive(value: true);
                        lastNewCard = newCard;
                    }
                }
                // The argument's card list is replaced by the table's full contents because
                // RunHandCardEnterZoneAction reads m_Cards from this argument to rebuild the hand.
                dealHandCardsReslt.m_Cards.Clear();
                dealHandCardsReslt.m_Cards.InsertRange(0, chooseTable.m_Cards);
                chooseTable.AllCardsEntryFinished();
                if (lastNewCard != null)
                {
                    lastNewCard.PushAction(CardAction.CreateDelayTime(1.5f));
                    CardAction callbackAction = CardAction.CreateCallBackFun();
                    callbackAction.m_CallBackFun1 += RunHandCardEnterZoneAction;
                    callbackAction.m_CallFunArg1 = dealHandCardsReslt.m_Fighter;
                    lastNewCard.PushAction(callbackAction);
                    LogUtil.Log("展示新换的牌");
                }
                else
                {
                    RunHandCardEnterZoneAction(dealHandCardsReslt.m_Fighter);
                }
            }
            else
            {
                foreach (Card newCard in dealHandCardsReslt.m_NewCards)
                {
                    handZone.AddCardModel(newCard);
                    newCard.GetGameObject().SetActive(value: true);
                    Transform libraryTransform = dealHandCardsReslt.m_Fighter.m_LibraryZone.m_Transform;
                    newCard.PushAction(CardAction.CreateInitPos(libraryTransform, new Vector3(0f, 0f, 0f), !handZone.m_IsLocalFighterCanSee));
                    CardAction moveToHandAction = CardAction.CreateMoveTo(dealHandCardsReslt.m_Fighter.m_HandZone.m_Transform, 0.5f, isBlack: false);
                    newCard.PushAction(moveToHandAction);
                    lastNewCard = newCard;
                }
                if (lastNewCard != null)
                {
                    CardAction callbackAction = CardAction.CreateCallBackFun();
                    callbackAction.m_CallBackFun1 += RunHandCardEnterZoneAction;
                    callbackAction.m_CallFunArg1 = dealHandCardsReslt.m_Fighter;
                    lastNewCard.PushAction(callbackAction);
                }
                else
                {
                    RunHandCardEnterZoneAction(dealHandCardsReslt.m_Fighter);
                }
            }
        }

        /// <summary>
        /// Starts a turn's action step. The local player's idle timer resets, a sound plays, the
        /// action tip appears when the stack is empty in the Action state, and skill buttons and
        /// sleep and ability effects refresh for both fighters. After 0.5 s counting starts for the
        /// local player and the behaviour completes. After 2 s the local turn button's delayed-show
        /// flag is cleared and the button refreshed, which happens after completion.
        /// </summary>
        private void ActiveActionStep()
        {
            ActionStepBhvArg actionStepBhvArg = (ActionStepBhvArg)m_Args;
            if (actionStepBhvArg.m_ActiveFighterIndex == Scene.Get().m_LocalFighterIndex)
            {
                Scene.Get().m_NoActionTime = 0f;
            }
            SoundPlayMgr.GetInstance().PlayEffect("kaishi");
            if (Scene.Get().m_StackZone.GetTopCard() == null && Scene.Get().m_SceneState == ESceneState.Action)
            {
                GameScene.SetOptionTipString((actionStepBhvArg.m_ActiveFighterIndex == Scene.Get().m_LocalFighterIndex) ? "我方行动" : "对方行动");
            }

            if (actionStepBhvArg.m_ExtraDrawCardCount > 0)
            {
                // A positive m_ExtraDrawCardCount shows a fixed notice string.
                MessageBox.ShowUpTipString("双方都没有手牌\n自动多补充一张");
            }

            Scene.Get().GetLocalFighter().ShowAllCardSkillBtn(Scene.Get().GetActiveFighter() == Scene.Get().GetLocalFighter());
            // Both fighter slots 0 and 1 are refreshed, so every fighter's board reflects the new
            // turn.
            Scene.Get().m_Fighters[0].RefreshCardSleepEffect();
            Scene.Get().m_Fighters[1].RefreshCardSleepEffect();
            Scene.Get().GetFighterByIndex(0).RefreshCardSpecialAbilityEffect();
            Scene.Get().GetFighterByIndex(1).RefreshCardSpecialAbilityEffect();
            float delayTime = 0.8f;
            Scene.Get().m_GameScene.ShowActionStartTips(actionStepBhvArg.m_ActiveFighterIndex == Scene.Get().m_LocalFighterIndex, delayTime);
            Util.DelayCall(0.5f, GameScene.GetTableRoot(), delegate
            {
                if (actionStepBhvArg.m_ActiveFighterIndex == Scene.Get().m_LocalFighterIndex)
                {
                    Scene.Get().BeginCounting();
                }
                OnCompleted();
            });

            Util.DelayCall(2f, GameScene.GetTableRoot(), delegate
            {
                if (actionStepBhvArg.m_ActiveFighterIndex == Scene.Get().m_LocalFighterIndex)
                {
                    Scene.Get().m_DelayShowTurnBtn = false;
                    Scene.Get().UpdateTurnButtonState();
                }
            });
        }

        /// <summary>
        /// Enters the attack step by clearing operation and option tips, hiding skill buttons on
        /// both sides, hiding the mana effect and turn button, and recomputing hand tips; completes
        /// immediately.
        /// </summary>
        private void ActiveAttackStep()
        {
            AttackStepBhvArg attackStepBhvArg = (AttackStepBhvArg)m_Args;
            GameScene.CloseOperateTip();
            GameScene.SetOptionTipString("");
            Scene.Get().GetLocalFighter().ShowAllCardSkillBtn(isShow: false);
            Scene.Get().GetOpponentFighter().ShowAllCardSkillBtn(isShow: false);
            CardOperationTip.SetCardsTipInHand(Scene.Get().GetLocalFighter().m_HandZone);
            Scene.Get().m_GameScene.ShowCantToManaEffect(show: false);
            Scene.Get().m_GameScene.SetTurnBtn(visible: false);
            OnCompleted();
        }

        /// <summary>
        /// For a creature leaving the battlefield, weapon card objects hanging under its weapon
        /// nodes are moved up to the creature render's parent with world position kept, so they are
        /// no longer carried along by the creature's own move.
        /// </summary>
        private void DetachEquipCards(MoveCardBhvArg mArg)
        {
            CreatureCard creatureCard = mArg.m_Card.ToCreatureCard();
            if (creatureCard != null && mArg.m_ToZone != null && mArg.m_ToZone.GetCardZoneType() != ECardZone.Battle)
            {
                for (int i = 0; i < creatureCard.GetMaxWeaponCount(); i++)
                {
                    GameObject weaponNode = creatureCard.GetCardRender().GetWeaponNode(i);
                    if (weaponNode != null && weaponNode.transform.childCount > 0)
                    {
                        // The children are copied into an array first because SetParent removes a
                        // child from the node and would shift indices during a direct loop.
                        Transform[] weaponChildren = new Transform[weaponNode.transform.childCount];
                        for (int j = 0; j < weaponNode.transform.childCount; j++)
                        {
                            weaponChildren[j] = weaponNode.transform.GetChild(j);
                        }
                        for (int k = 0; k < weaponChildren.Length; k++)
                        {
                            Transform weaponChild = weaponChildren[k];
                            // Only children whose name contains "Card" are moved; other node
                            // children stay with the creature.
                            if (weaponChild != null && weaponChild.gameObject.name.Contains("Card"))
                            {
                                weaponChild.SetParent(creatureCard.GetCardRender().GetObject().transform.parent, worldPositionStays: true);
                                LogUtil.Log("TTTTTooooooRRRRRRRRemove Weapon Node " + i);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Animates a card moving between zones. A card already in s_MovingCards is refused,
        /// otherwise it is registered and given a render. Exit effects for leaving the battlefield
        /// are queued ahead of MoveCard.Move, then source and target UI are updated. Enter-battle
        /// effects and talk are queued, and completion is tied to the moved card's queue.
        /// </summary>
        private void ActiveMoveCard()
        {
            MoveCardBhvArg moveCardBhvArg = (MoveCardBhvArg)m_Args;
            if (moveCardBhvArg.m_Card != null)
            {
                // A card already being moved by another behaviour turns this one inactive without
                // completing it, so two moves never animate the same card at once.
                if (s_MovingCards.Contains(moveCardBhvArg.m_Card))
                {
                    SetActived(actv: false);
                    return;
                }
                s_MovingCards.Add(moveCardBhvArg.m_Card);
            }

            if (moveCardBhvArg.m_Card != null)
            {
                moveCardBhvArg.m_Card.CreateRender();
                ParticleSystemMgr.ShowEffect(moveCardBhvArg.m_Card.GetTransform(), ParticleConfig.ParticleType_HandCardCanUseing, false, 0f, 0f);
            }

            if (moveCardBhvArg.m_Card != null && moveCardBhvArg.m_Card.GetActionHandler() != null)
            {
                ChooseTable chooseTable = Scene.Get().m_GameScene.m_ChooseTable;
                // A card being viewed in the graveyard table is taken off that table before it
                // moves away.
                if (chooseTable.IsActived() && chooseTable.m_BhvType == BhvArgType.SeeGraveyardCards && moveCardBhvArg.m_Card.IsInChooseTable())
                {
                    chooseTable.RemoveCard(moveCardBhvArg.m_Card, true, true);
                }

                DetachEquipCards(moveCardBhvArg);
            }

            SkillPacketInfo skillInfor = moveCardBhvArg.m_skillInfor;
            if (skillInfor != null)
            {
                createSkillAction(moveCardBhvArg.m_Card, skillInfor);
            }

            // Leaving the battlefield for any zone other than hand: weapon cards show the
            // kill-equip effect, and other cards queue a death sound and effect callback followed
            // by a 0.4 s pause. All of this is queued before the movement itself.
            if (moveCardBhvArg.m_FromZone.GetCardZoneType() == ECardZone.Battle && moveCardBhvArg.m_ToZone.GetCardZoneType() != ECardZone.Battle && moveCardBhvArg.m_ToZone.GetCardZoneType() != ECardZone.Hand)
            {
                if (moveCardBhvArg.m_Card.GetCardData().GetType() == ECardType.CreatureWeapon || moveCardBhvArg.m_Card.GetCardData().GetType() == ECardType.HeroWeapon)
                {
                    moveCardBhvArg.m_Card.PushAction(CardAction.CreateShowEffect(ParticleConfig.ParticleType_KillEquip, isShow: true));
                }
                else
                {
                    CardAction deathEffectAction = CardAction.CreateCallBackFun();
                    deathEffectAction.m_CallBackFun = delegate
                    {
                        SoundPlayMgr.GetInstance().PlayEffect("siwang_guaiwu");
                        ParticleSystemMgr.ShowEffect(moveCardBhvArg.m_Card.GetGameObject().transform.parent, ParticleConfig.ParticleType_CreatureDead, true, 0f, 0f);
                    };
                    moveCardBhvArg.m_Card.PushAction(deathEffectAction);
                    moveCardBhvArg.m_Card.PushAction(CardAction.CreateDelayTime(0.4f));
                }
            }

            // A card heading to the opponent's mana zone opens the mana animation without adding
            // mana; AfterOnCompleted closes it later.
            if (moveCardBhvArg.m_ToZone != null && moveCardBhvArg.m_ToZone.GetCardZoneType() == ECardZone.Mana && moveCardBhvArg.m_ToZone.GetFighter() == Scene.Get().GetOpponentFighter() && Scene.Get() != null && Scene.Get().m_GameScene != null)
            {
                Scene.Get().m_GameScene.ShowXLT_Anim(isOpen: true, addMana: false);
            }

            if (moveCardBhvArg.m_ToZone != null && moveCardBhvArg.m_ToZone.GetCardZoneType() != ECardZone.Battle && moveCardBhvArg.m_Card != null && moveCardBhvArg.m_Card.GetCardRender() != null)
            {
                UiUtil.SafeDeleteObject(moveCardBhvArg.m_Card.GetCardRender().m_previewEffect);
            }
            Card movedCard = MoveCard.Move(moveCardBhvArg.m_Card, moveCardBhvArg.m_FromZone, moveCardBhvArg.m_ToZone, moveCardBhvArg.m_MoveCardArg);
            // When the argument had no card, the card returned by Move is adopted so
            // AfterOnCompleted can read it.
            if (moveCardBhvArg.m_Card == null)
            {
                moveCardBhvArg.m_Card = movedCard;
            }

            if (moveCardBhvArg.m_ToZone != null && moveCardBhvArg.m_Card.GetGameObject() != null && !moveCardBhvArg.m_ToZone.m_IsLocalFighterCanSee)
            {
                UiUtil.SafeActiveObject(moveCardBhvArg.m_Card.GetGameObject().transform.Find("otherMesh/bg/Bg"), true);
            }

            if (moveCardBhvArg.m_FromZone != null && moveCardBhvArg.m_FromZone.GetCardZoneType() == ECardZone.Graveyard)
            {
                if (moveCardBhvArg.m_Card.GetCardRender() != null)
                {
                    moveCardBhvArg.m_Card.GetCardRender().HidenTextInGraveyard(isInGraveyard: false);
                }

                // The mask is looked up under the target zone, using the same childCount above 1
                // rule as in AfterOnCompleted.
                Transform maskTransform = moveCardBhvArg.m_ToZone.m_Transform.Find("mask");
                if ((bool)maskTransform)
                {
                    maskTransform.gameObject.SetActive(moveCardBhvArg.m_ToZone.m_Transform.childCount > 1);
                }
            }

            if (moveCardBhvArg.m_FromZone != null && moveCardBhvArg.m_FromZone.GetCardZoneType() == ECardZone.Hand)
            {
                Scene scene = Scene.Get();
                scene.m_GameScene.ShowOpponentHandNumText(scene.GetOpponentFighter().m_HandZone.GetCardCount());
                if (moveCardBhvArg.m_Card.GetCardRender() != null)
                {
                    moveCardBhvArg.m_Card.GetCardRender().HidenTextInHand(isHid: false);
                }

                ParticleSystemMgr.ShowEffect(moveCardBhvArg.m_Card.GetTransform(), ParticleConfig.ParticleType_HandCardCanUse, false, 0f, 0f);
            }

            if (moveCardBhvArg.m_FromZone.GetCardZoneType() == ECardZone.Library)
            {
                // Leaving a library lowers that side's shown library count by one;
                // AfterOnCompleted raises it again for cards arriving in a library.
                Scene.Get().m_GameScene.AddUI_LibraryNum(moveCardBhvArg.m_FromZone == Scene.Get().GetOpponentFighter().m_LibraryZone, -1);
            }

            if (moveCardBhvArg.m_FromZone != null && moveCardBhvArg.m_ToZone != null && moveCardBhvArg.m_FromZone.GetCardZoneType() != ECardZone.Battle && moveCardBhvArg.m_ToZone.GetCardZoneType() == ECardZone.Battle)
            {
                // Entering the battlefield from another zone queues a callback that plays the
                // entry sound for creatures. When bit 2 of m_CardSpecialFlag is clear it shows the
                // normal enter effect, unless one is already present; when set it shows the token
                // enter effect. It then plays the card's voice.
                CardAction enterBattleAction = CardAction.CreateCallBackFun();
                enterBattleAction.m_CallBackFun1 += delegate
                {
                    if (moveCardBhvArg.m_Card.ToCreatureCard() != null)
                    {
                        SoundPlayMgr.GetInstance().PlayEffect("jinchang");
                    }

                    if ((moveCardBhvArg.m_Card.m_CardSpecialFlag & 2) == 0)
                    {
                        if (!ParticleSystemMgr.HasEnterBatteEffect(moveCardBhvArg.m_Card))
                        {
                            ParticleSystemMgr.ShowEffect(moveCardBhvArg.m_Card.GetTransform(), ParticleConfig.ParticleType_CreatureEnter, true, 0f, 0f);
                        }
                    }
                    else
                    {
                        ParticleSystemMgr.ShowEffect(moveCardBhvArg.m_Card.GetTransform(), ParticleConfig.ParticleType_TokenCreatureEnter, true, 0f, 0f);
                    }

                    SoundPlayMgr.GetInstance().PlayCardVoice("enterbattle", moveCardBhvArg.m_Card, (int)moveCardBhvArg.m_Card.m_SerialId);
                };
                moveCardBhvArg.m_Card.PushAction(enterBattleAction);
                string talkText = "";
                float delayTime = 0f;
                // ShowTalk fills the text and delay by reference; a delay of 0.001 s or less adds
                // no pause.
                if (CreatureCardTalk.GetInstance().ShowTalk(moveCardBhvArg.m_Card, ref talkText, ref delayTime))
                {
                    moveCardBhvArg.m_Card.PushAction(CardAction.CreateCreatureCardTalk(talkText));
                    if (delayTime > 0.001f)
                    {
                        moveCardBhvArg.m_Card.PushAction(CardAction.CreateDelayTime(delayTime));
                    }
                }
            }

            if (movedCard != null && movedCard.GetActionHandler() != null)
            {
                // While the ShowCardsTips guide is active, an opponent card listed in the guide's
                // show-card ids that goes from hand to stack gets a 0.5 s pause so the guide can
                // show it.
                if (movedCard.GetOwner() != Scene.Get().GetLocalFighter() && Player.m_LocalPlayer.m_Guide != null && Player.m_LocalPlayer.m_Guide.HasGuide(EGuideType.ShowCardsTips) && moveCardBhvArg.m_FromZone.GetCardZoneType() == ECardZone.Hand && moveCardBhvArg.m_ToZone.GetCardZoneType() == ECardZone.Stack)
                {
                    bool isGuideShowCard = false;
                    for (int i = 0; i < Player.m_LocalPlayer.m_Guide.m_ShowCards.Count; i++)
                    {
                        if (Player.m_LocalPlayer.m_Guide.m_ShowCards[i] == movedCard.GetCardData().GetId())
                        {
                            isGuideShowCard = true;
                            break;
                        }
                    }
                    if (isGuideShowCard)
                    {
                        movedCard.PushAction(CardAction.CreateDelayTime(0.5f));
                    }
                }

                // A magic card reaching the stack is held for 1 s before the queue moves on.
                if (moveCardBhvArg.m_ToZone.GetCardZoneType() == ECardZone.Stack && movedCard.GetCardData() != null && movedCard.GetCardData().IsMagic())
                {
                    movedCard.PushAction(CardAction.CreateDelayTime(1f));
                }

                // Completion follows the moved card's action queue; without a card or an action
                // handler the behaviour completes at once.
                PushCompleteFun(movedCard);
            }
            else
            {
                OnCompleted();
            }

            if (moveCardBhvArg.m_ToZone.m_CardZoneType == ECardZone.Battle && Scene.IsSelfActionStep())
            {
                CardOperationTip.SetCardsTipInHand(Scene.Get().GetLocalFighter().m_HandZone);
            }
        }

        /// <summary>
        /// Callback queued after the attack: releases the block placed on the defending card, doing
        /// nothing when there is no blocker.
        /// </summary>
        public void UnBlockAtkedCard(object arg)
        {
            AttackArg attackArg = (AttackArg)arg;
            Card blockCard = attackArg.m_BlockCard;
            if (blockCard == null)
            {
                return;
            }

            blockCard.GetActionHandler().EndBlock(attackArg);
        }

        /// <summary>
        /// Plays a combat exchange. Without an attacker or blocker it completes at once. Otherwise
        /// the blocker gets a Block action and the attacker gets ATTACK then the unblock callback.
        /// Completion is tied to the attacker. Without a multi-attack buff the attacker then moves
        /// back to its parent over 0.1 s. With that buff it stays forward until ActiveAtkEnd brings
        /// it back.
        /// </summary>
        private void ActiveAtkCard()
        {
            AttackArg attackArg = (AttackArg)m_Args;
            Card castCard = attackArg.m_CastCard;
            Card blockCard = attackArg.m_BlockCard;
            if (castCard == null || blockCard == null)
            {
                OnCompleted();
                return;
            }

            CardAction blockAction = CardAction.Create(ECardAct.Block, 0f);
            blockAction.m_BhvArg = m_Args;
            blockCard.PushAction(blockAction);
            CardAction attackAction = CardAction.Create(ECardAct.ATTACK, 0f);
            attackAction.m_BhvArg = attackArg;
            castCard.PushAction(attackAction);
            CardAction unblockAction = CardAction.CreateCallBackFun();
            unblockAction.m_CallBackFun1 += UnBlockAtkedCard;
            unblockAction.m_CallFunArg1 = attackArg;
            castCard.PushAction(unblockAction);
            PushCompleteFun(castCard);
            if (!attackArg.m_HasMulitAttackBuff)
            {
                CardAction moveBackAction = CardAction.CreateMoveTo(castCard.GetTransform().parent, 0.1f, isBlack: false);
                castCard.PushAction(moveBackAction);
            }
        }

        /// <summary>
        /// Moves the attacker, found by serial id, back to its parent over 0.1 s and completes at
        /// once without waiting for that move; an unknown id just completes.
        /// </summary>
        public void ActiveAtkEnd()
        {
            AttackEnd atkedEnd = (AttackEnd)m_Args;
            Card castCard = Scene.Get().GetCardBySerialId(atkedEnd.m_CastCardId);
            if (castCard != null)
            {
                CardAction cardAction = CardAction.CreateMoveTo(castCard.GetTransform().parent, 0.1f, isBlack: false);
                castCard.PushAction(cardAction);
            }
            OnCompleted();
        }

        /// <summary>
        /// Callback that applies a skill's damage or property change to the target. A damage effect
        /// runs ShowAttackValue after 0.5 s, or 0.4 s for a hero's trigger skill; otherwise the
        /// property update runs directly. A null target card does nothing.
        /// </summary>
        public void PlaySkillAtkEfts(object arg)
        {
            ProptUpdateArg proptUpdateArg = (ProptUpdateArg)arg;
            Card card = proptUpdateArg.m_Card;
            if (card != null)
            {
                SkillPacketInfo infor = proptUpdateArg.m_skillInfor;
                if (ParticleSystemMgr.IsSkillShowDamageEffect(infor.m_CasterCard, proptUpdateArg.m_Card, infor))
                {
                    float delayTime = 0.5f;
                    if (infor.m_CasterCard.m_isHero && infor.m_SkillData.m_SkillType == ESkillType.Trigger)
                    {
                        delayTime = 0.4f;
                    }

                    CardAction cardAction = CardAction.Create(ECardAct.ShowAttackValue, delayTime);
                    cardAction.m_BhvArg = proptUpdateArg;
                    card.GetActionHandler().RunAction(cardAction);
                }
                else
                {
                    proptUpdateArg.m_Card.GetActionHandler().RunAction(CardAction.CreateProptUpdate(proptUpdateArg));
                }
            }
        }

        /// <summary>
        /// Callback that ends the Block placed by createSkillAction. It reads the card and skill
        /// info from a ProptUpdateArg or MoveCardBhvArg depending on m_BhvType, then ends the block
        /// on the target and on the caster card.
        /// </summary>
        public void UnBlockSkillAtkCard(object arg)
        {
            Card card = null;
            SkillPacketInfo skillPacketInfo = null;
            if (m_BhvType == BhvArgType.ProptUpdate)
            {
                ProptUpdateArg proptUpdateArg = (ProptUpdateArg)arg;
                card = proptUpdateArg.m_Card;
                skillPacketInfo = proptUpdateArg.m_skillInfor;
            }
            else if (m_BhvType == BhvArgType.MoveCard)
            {
                MoveCardBhvArg moveCardBhvArg = (MoveCardBhvArg)arg;
                card = moveCardBhvArg.m_Card;
                skillPacketInfo = moveCardBhvArg.m_skillInfor;
            }

            if (card != null)
            {
                card.GetActionHandler().EndBlock((BhvArg)arg);
            }

            if (skillPacketInfo != null && skillPacketInfo.m_Caster != null)
            {
                skillPacketInfo.m_CasterCard.GetActionHandler().EndBlock((BhvArg)arg);
            }
        }

        /// <summary>
        /// Applies a property change, possibly as the hit of a skill. With skill info and
        /// m_ProptType 0, createSkillAction queues the skill animation and, when it succeeds,
        /// completion is tied to the card. For other property types a caster's trigger may add a
        /// 0.3 s pause and a Xiuwei loss or big-skill hit effect. The update itself then runs and
        /// completion is tied to the card.
        /// </summary>
        private void ActivePropUpdate()
        {
            ProptUpdateArg proptUpdateArg = (ProptUpdateArg)m_Args;
            if (proptUpdateArg.m_Card == null)
            {
                OnCompleted();
                return;
            }

            SkillPacketInfo infor = proptUpdateArg.m_skillInfor;
            if (infor != null)
            {
                // When createSkillAction returns true it has already queued PlaySkillAtkEfts where
                // needed, so the update below is skipped to avoid applying it twice.
                if (proptUpdateArg.m_ProptType == 0)
                {
                    if (createSkillAction(proptUpdateArg.m_Card, infor))
                    {
                        PushCompleteFun(proptUpdateArg.m_Card);
                        return;
                    }
                }
                else if (infor.m_CasterCard != null && infor.m_SkillData != null)
                {
                    if (infor.m_CasterCard.m_isHero && infor.m_SkillData.m_SkillType == ESkillType.Trigger)
                    {
                        proptUpdateArg.m_Card.PushAction(CardAction.CreateDelayTime(0.3f));
                    }

                    if (proptUpdateArg.m_ProptType == CardProptType.Xiuwei)
                    {
                        // The Xiuwei loss effect is turned 180 degrees for a card controlled by
                        // the opponent and drawn at the controller's hero; it shows only when
                        // m_DelVal is 0 or less.
                        float effectAngle = (proptUpdateArg.m_Card.GetControler() == Scene.Get().GetLocalFighter()) ? 0f : 180f;
                        if (proptUpdateArg.m_DelVal <= 0)
                        {
                            ParticleSystemMgr.ShowEffect(proptUpdateArg.m_Card.GetControler().m_HeroCard.GetTransform(), ParticleConfig.ParticleType_XiuweiDel, true, effectAngle, 0f);
                        }
                    }
                    else if (proptUpdateArg.m_ProptType == CardProptType.AtkPower)
                    {
                        Card casterCard = infor.m_CasterCard;
                        Card dest = proptUpdateArg.m_Card;
                        if (casterCard != null && dest != null)
                        {
                            // The big-skill hit effect plays only if caster or target is visible
                            // in the hierarchy and the caster's card id has an entry in
                            // m_BigSkillEffects.
                            if ((casterCard.GetGameObject() != null && casterCard.GetGameObject().activeInHierarchy) || (dest.GetGameObject() != null && dest.GetGameObject().activeInHierarchy))
                            {
                                if (ParticleSystemMgr.HasBigSkillEffect(casterCard) && m_BhvType == BhvArgType.ProptUpdate)
                                {
                                    ParticleSystemMgr.BigSkillEffect data = ParticleSystemMgr.m_BigSkillEffects[(ushort)casterCard.GetCardData().GetId()];
                                    CardAction cardAction = CardAction.CreateCallBackFun();
                                    cardAction.m_CallBackFun = delegate
                                    {
                                        ParticleSystemMgr.ShowEffect(dest.GetTransform(), data.m_hitEfffectName, true, 0f, 0f);
                                    };
                                    dest.PushAction(cardAction);
                                    if (data.m_HitDelayShowDamageTime > 0.001f)
                                    {
                                        dest.PushAction(CardAction.CreateDelayTime(data.m_HitDelayShowDamageTime));
                                    }
                                }
                            }
                        }
                    }
                }
            }

            CardActionHandler actionHandler = proptUpdateArg.m_Card.GetActionHandler();
            if (actionHandler != null)
            {
                actionHandler.RunAction(CardAction.CreateProptUpdate(proptUpdateArg));
            }
            PushCompleteFun(proptUpdateArg.m_Card);
        }

        /// <summary>
        /// Queues the skill animation between caster and target and returns whether the caller
        /// should treat it as handled. It returns false when there is no target or no caster card.
        /// If either object is missing or inactive, the animation is skipped and, for a property
        /// update, effects apply at once when the target is visible. A big-skill caster gets its
        /// hit effect and damage on the target queue. Otherwise the target is blocked while the
        /// caster plays the skill attack, damage and unblock.
        /// </summary>
        private bool createSkillAction(Card target, SkillPacketInfo skillInfor)
        {
            if (target == null)
            {
                return false;
            }

            if (skillInfor != null && skillInfor.m_CasterCard != null)
            {
                Card casterCard = skillInfor.m_CasterCard;
                Card targetCard = target;
                if (casterCard != null && targetCard != null)
                {
                    if (casterCard.GetGameObject() == null || !casterCard.GetGameObject().activeInHierarchy || targetCard.GetGameObject() == null || !targetCard.GetGameObject().activeInHierarchy)
                    {
                        if (m_BhvType == BhvArgType.ProptUpdate)
                        {
                            ProptUpdateArg proptUpdateArg = (ProptUpdateArg)m_Args;
                            if (targetCard.GetGameObject() != null && targetCard.GetGameObject().activeInHierarchy)
                            {
                                PlaySkillAtkEfts(proptUpdateArg);
                            }
                        }

                        // True even though nothing animates, so ActivePropUpdate does not also run
                        // the update itself.
                        return true;
                    }

                    if (ParticleSystemMgr.HasBigSkillEffect(casterCard))
                    {
                        if (m_BhvType == BhvArgType.ProptUpdate)
                        {
                            ParticleSystemMgr.BigSkillEffect data = ParticleSystemMgr.m_BigSkillEffects[(ushort)casterCard.GetCardData().GetId()];
                            CardAction hitEffectAction = CardAction.CreateCallBackFun();
                            hitEffectAction.m_CallBackFun = delegate
                            {
                                ParticleSystemMgr.ShowEffect(targetCard.GetTransform(), data.m_hitEfffectName, true, 0f, 0f);
                            };
                            targetCard.PushAction(hitEffectAction);
                            if (data.m_HitDelayShowDamageTime > 0.001f)
                            {
                                targetCard.PushAction(CardAction.CreateDelayTime(data.m_HitDelayShowDamageTime));
                            }
                            ProptUpdateArg proptUpdateArg = (ProptUpdateArg)m_Args;
                            CardAction damageAction = CardAction.CreateCallBackFun();
                            damageAction.m_CallBackFun1 += PlaySkillAtkEfts;
                            damageAction.m_CallFunArg1 = proptUpdateArg;
                            targetCard.PushAction(damageAction);
                            // A creature that dies from the hit gets 0.5 s more so the death can
                            // show before the queue continues.
                            if (targetCard.ToCreatureCard() != null && targetCard.ToCreatureCard().IsDead())
                            {
                                targetCard.PushAction(CardAction.CreateDelayTime(0.5f));
                            }
                        }

                        return true;
                    }

                    // Read before the target gets its Block action, so it reflects only actions
                    // queued by earlier behaviours for the same resolve id.
                    bool hasAction = targetCard.GetActionHandler().FindActionByRsolveId(skillInfor.m_ResolveSerialId);
                    CardAction targetBlockAction = CardAction.Create(ECardAct.Block, 0f);
                    targetBlockAction.m_BhvArg = m_Args;
                    targetCard.PushAction(targetBlockAction);
                    float delayTime = 0.5f;
                    if (skillInfor.m_CasterCard.m_isHero && skillInfor.m_SkillData.m_SkillType == ESkillType.Trigger)
                    {
                        delayTime = 0.4f;
                    }
                    // When one bullet serves every target, the caster gets a single skill attack
                    // per resolve id, checked through FindSkillActionByRsolveId, and the damage
                    // and unblock callbacks go on the caster's queue after it.
                    if (ParticleSystemMgr.IsSkillBulletEffectOnlyOne(casterCard, targetCard, skillInfor))
                    {
                        if (!casterCard.GetActionHandler().FindSkillActionByRsolveId(skillInfor.m_ResolveSerialId))
                        {
                            CardAction skillAttackAction = CardAction.CreateSkillAttack(target, skillInfor, delayTime);
                            casterCard.PushAction(skillAttackAction);
                        }

                        if (m_BhvType == BhvArgType.ProptUpdate)
                        {
                            ProptUpdateArg proptUpdateArg = (ProptUpdateArg)m_Args;
                            CardAction damageAction = CardAction.CreateCallBackFun();
                            damageAction.m_CallBackFun1 += PlaySkillAtkEfts;
                            damageAction.m_CallFunArg1 = proptUpdateArg;
                            casterCard.PushAction(damageAction);
                            if (targetCard.ToCreatureCard() != null && targetCard.ToCreatureCard().IsDead())
                            {
                                casterCard.PushAction(CardAction.CreateDelayTime(0.5f));
                            }
                        }

                        CardAction unblockAction = CardAction.CreateCallBackFun();
                        unblockAction.m_CallBackFun1 += UnBlockSkillAtkCard;
                        unblockAction.m_CallFunArg1 = m_Args;
                        casterCard.PushAction(unblockAction);
                    }
                    else
                    {
                        // Otherwise the caster is blocked and a sequence of skill attack, damage,
                        // optional death pause and unblock runs on its handler. The attack is left
                        // out when the target already had an action for this resolve id.
                        CardAction casterBlockAction = CardAction.Create(ECardAct.Block, 0f);
                        casterBlockAction.m_BhvArg = m_Args;
                        casterCard.PushAction(casterBlockAction);
                        List<CardAction> actionSequence = new List<CardAction>();
                        if (!hasAction)
                        {
                            CardAction skillAttackAction = CardAction.CreateSkillAttack(target, skillInfor, delayTime);
                            actionSequence.Add(skillAttackAction);
                        }

                        if (m_BhvType == BhvArgType.ProptUpdate)
                        {
                            ProptUpdateArg proptUpdateArg = (ProptUpdateArg)m_Args;
                            CardAction damageAction = CardAction.CreateCallBackFun();
                            damageAction.m_CallBackFun1 += PlaySkillAtkEfts;
                            damageAction.m_CallFunArg1 = proptUpdateArg;
                            actionSequence.Add(damageAction);
                            if (targetCard.ToCreatureCard() != null && targetCard.ToCreatureCard().IsDead())
                            {
                                actionSequence.Add(CardAction.CreateDelayTime(0.5f));
                            }
                        }

                        CardAction unblockAction = CardAction.CreateCallBackFun();
                        unblockAction.m_CallBackFun1 += UnBlockSkillAtkCard;
                        unblockAction.m_CallFunArg1 = m_Args;
                        actionSequence.Add(unblockAction);
                        casterCard.GetActionHandler().RunAction(CardAction.CreateSequeue(actionSequence));
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Swaps two cards between slots. Both models are removed before either is re-added, so
        /// neither slot is occupied when the other card arrives. Each card then animates into the
        /// other's zone and slot over 0.6 s with completion tied to the first card, and each render
        /// gets ShowEffectOwnerUserNotSame with the zone that card left.
        /// </summary>
        private void ActiveSwapSlot()
        {
            if (Player.GetLocalPlayer().m_DupScene.m_CurLevelId == 1501 && Scene.Get().m_TurnCount == 7)
            {
                GuideMgr.GetInstance().ClearGuideObjects();
            }

            SwapSlotBhvArg swapSlotBhvArg = (SwapSlotBhvArg)m_Args;
            Card firstCard = swapSlotBhvArg.m_Card1;
            Card secondCard = swapSlotBhvArg.m_Card2;
            CardZone firstZone = swapSlotBhvArg.m_Zone1;
            CardZone secondZone = swapSlotBhvArg.m_Zone2;
            firstZone.RemoveCardModel(firstCard);
            secondZone.RemoveCardModel(secondCard);

            firstZone.AddCardModel(secondCard, swapSlotBhvArg.m_Slot1);
            secondZone.AddCardModel(firstCard, swapSlotBhvArg.m_Slot2);

            firstCard.GetActionHandler().PushAction(CardAction.CreateEnterZone(0.6f, secondZone, swapSlotBhvArg.m_Slot2));
            secondCard.GetActionHandler().PushAction(CardAction.CreateEnterZone(0.6f, firstZone, swapSlotBhvArg.m_Slot1));
            PushCompleteFun(firstCard);
            if (firstCard.GetCardRender() != null)
            {
                firstCard.GetCardRender().ShowEffectOwnerUserNotSame(firstZone);
            }

            if (secondCard.GetCardRender() != null)
            {
                secondCard.GetCardRender().ShowEffectOwnerUserNotSame(secondZone);
            }
        }

        /// <summary>
        /// Shifts creatures to new slots, where m_MoveToSlots[i] is the target slot for
        /// m_MoveCards[i]. Each model is re-added in its current zone at the new slot and a 0.6 s
        /// enter-zone action is queued; completion is tied to the last card in the list.
        /// </summary>
        private void ActiveAllCreatureMoveRight()
        {
            AllCreatureMoveRightBhvArg allCreatureMoveRightBhvArg = (AllCreatureMoveRightBhvArg)m_Args;
            for (int i = 0; i < allCreatureMoveRightBhvArg.m_MoveCards.Count; i++)
            {
                Card card = allCreatureMoveRightBhvArg.m_MoveCards[i];
                card.GetCardZone().RemoveCardModel(card);
                card.GetCardZone().AddCardModel(card, allCreatureMoveRightBhvArg.m_MoveToSlots[i]);
                card.GetActionHandler().PushAction(CardAction.CreateEnterZone(0.6f, card.GetCardZone(), 0));
                if (i == allCreatureMoveRightBhvArg.m_MoveCards.Count - 1)
                {
                    PushCompleteFun(card);
                }
            }
        }

        /// <summary>
        /// Starts a search choice: sets the option tip by operator and, for the local operator,
        /// hands this behaviour to the skill-argument state's BeginSearchCard. For the opponent it
        /// clears that state, marks it as waiting on the opponent, shows a waiting tip and
        /// refreshes the turn button.
        /// </summary>
        private void ActiveSearchCard()
        {
            LogUtil.Log("ActiveSearchCard");
            SearchCardBhvArg searchCardBhvArg = (SearchCardBhvArg)m_Args;
            GameScene.SetOptionTipString((searchCardBhvArg.m_OperatorId == Scene.Get().m_LocalFighterIndex) ? "我方选择" : "对方选择");
            GameScene.CloseOperateTip();
            if (Scene.Get().m_LocalFighterIndex == searchCardBhvArg.m_OperatorId)
            {
                Scene.GetSetSkillArgs().BeginSearchCard(searchCardBhvArg, this);
                return;
            }

            Scene.GetSetSkillArgs().Clear();
            Scene.Get().m_SetSkillArgs.m_OperateType = EOperateType.OpponentSearchCard;
            GameScene.ShowOperateTip("等待对手选择");
            Scene.Get().UpdateTurnButtonState();
        }

        /// <summary>
        /// Confirm callback of the sort table. Outside watch mode it sends packet 1083 with the
        /// resolve id, caster serial id, card count and each serial id in the order the table
        /// returns. It then closes the table and completes.
        /// </summary>
        public void OnClientSortResult(List<Card> cards)
        {
            LogUtil.Log("卡牌排序 ClientFinish ===== ");
            SortCardBhvArg sortCardBhvArg = (SortCardBhvArg)m_Args;
            if (!Scene.Get().m_IsWatchMode)
            {
                Packet packet = SceneMgr.GetConn().BeginWritePacket(1083);
                packet.Write(sortCardBhvArg.m_SkillInfor.m_ResolveSerialId);
                packet.Write(sortCardBhvArg.m_SkillInfor.m_CasterCardSerialId);
                packet.Write(cards.Count);
                foreach (Card card in cards)
                {
                    packet.Write(card.m_SerialId);
                }

                SceneMgr.GetConn().EndPacket();
            }

            Scene.Get().m_GameScene.m_ChooseTable.CloseTable();
            OnCompleted();
        }

        /// <summary>
        /// Starts a sort choice; the local operator gets the choose table filled with the
        /// argument's cards and OnClientSortResult as callback, the opponent side shows a waiting
        /// tip. Reverting local operations first drops any half-made play so the table gets the
        /// player's full input.
        /// </summary>
        private void ActiveSortCards()
        {
            LogUtil.Log("卡牌排序 BBBBBegin》》》》 ");
            SortCardBhvArg arg = (SortCardBhvArg)m_Args;
            GameScene.SetOptionTipString((arg.m_OperatorId == Scene.Get().m_LocalFighterIndex) ? "我方选择" : "对方选择");
            GameScene.CloseOperateTip();
            Scene.GetSetSkillArgs().Clear();
            if (arg.m_OperatorId == Scene.Get().m_LocalFighterIndex)
            {
                PlayerOperation.RevertLocalOperations();
                Scene.GetSetSkillArgs().m_OperateType = EOperateType.SortCard;
                SetReady(false);
                ChooseTable ctable = Scene.Get().m_GameScene.m_ChooseTable;
                ctable.ActiveTable(delegate
                {
                    ctable.Init(m_Args.GetAType());
                    if (arg.m_SkillInfor != null && arg.m_SkillInfor.m_CasterCard != null)
                    {
                        // The reason line uses the caster card's name when the skill info has a
                        // caster card, otherwise Init's default stays.
                        ctable.m_ResonStr = arg.m_SkillInfor.m_CasterCard.GetCardData().GetName() + " 效果";
                    }
                    foreach (Card cardToSort in arg.m_Cards)
                    {
                        cardToSort.GetGameObject().SetActive(value: true);
                        ctable.PushCard(cardToSort);
                    }
                    ctable.PushCardEnded();
                    ctable.NeedSetReadyForBhv(this);
                    ctable.m_CallBackFun += OnClientSortResult;
                });
            }
            else
            {
                Scene.Get().m_SetSkillArgs.m_OperateType = EOperateType.OpponentSortCard;
                GameScene.ShowOperateTip("等待对手选择");
                Scene.Get().UpdateTurnButtonState();
            }
        }

        /// <summary>
        /// Confirm callback of the view table. Outside watch mode it sends packet 1085 with only
        /// the resolve id and caster serial id. It then refreshes the viewed zone's layout,
        /// completes and closes the table.
        /// </summary>
        public void OnClientSeeResult(List<Card> cards)
        {
            SeeCardBhvArg seeCardBhvArg = (SeeCardBhvArg)m_Args;

            if (!Scene.Get().m_IsWatchMode)
            {
                Packet packet = SceneMgr.GetConn().BeginWritePacket(1085);
                packet.Write(seeCardBhvArg.m_SkillInfor.m_ResolveSerialId);
                packet.Write(seeCardBhvArg.m_SkillInfor.m_CasterCardSerialId);
                SceneMgr.GetConn().EndPacket();
            }

            LogUtil.Log("查看对方卡牌 ======ClientFinish ");
            CardZoneLayout.RefreshCardZone(seeCardBhvArg.m_FromZone, null, refreshENtryCardModel: true);
            OnCompleted();
            Scene.Get().m_GameScene.m_ChooseTable.CloseTable();
        }

        /// <summary>
        /// Starts a view-cards choice with the same local/opponent split as ActiveSortCards,
        /// putting the argument's cards on the table with OnClientSeeResult as callback.
        /// </summary>
        private void ActiveSeeCards()
        {
            LogUtil.Log("查看对方卡牌 BBBBBegin》》》》 ");
            SeeCardBhvArg arg = (SeeCardBhvArg)m_Args;
            Scene.GetSetSkillArgs().Clear();
            GameScene.SetOptionTipString((arg.m_OperatorId == Scene.Get().m_LocalFighterIndex) ? "我方选择" : "对方选择");
            GameScene.CloseOperateTip();
            if (arg.m_OperatorId == Scene.Get().m_LocalFighterIndex)
            {
                PlayerOperation.RevertLocalOperations();
                Scene.GetSetSkillArgs().m_OperateType = EOperateType.SeeCard;
                SetReady(false);
                ChooseTable ctable = Scene.Get().m_GameScene.m_ChooseTable;
                ctable.ActiveTable(delegate
                {
                    ctable.Init(m_Args.GetAType());
                    if (arg.m_SkillInfor != null && arg.m_SkillInfor.m_CasterCard != null)
                    {
                        ctable.m_ResonStr = arg.m_SkillInfor.m_CasterCard.GetCardData().GetName() + " 效果";
                    }
                    foreach (Card cardToSee in arg.m_Cards)
                    {
                        cardToSee.GetGameObject().SetActive(value: true);
                        ctable.PushCard(cardToSee);
                    }

                    ctable.PushCardEnded();
                    ctable.m_CallBackFun += OnClientSeeResult;
                    ctable.NeedSetReadyForBhv(this);
                });
            }
            else
            {
                Scene.Get().m_SetSkillArgs.m_OperateType = EOperateType.OpponentSeeCard;
                GameScene.ShowOperateTip("等待对手选择");
                Scene.Get().UpdateTurnButtonState();
            }
        }

        /// <summary>
        /// Confirm callback of the discard table. It accepts the choice only when the selected
        /// count equals m_Count. Outside watch mode it then sends packet 1089 with the count as a
        /// ushort and each selected serial id, finishes the operation, closes the table and
        /// refreshes the hand. Example with m_Count 2 and three cards selected: a prompt asks for
        /// exactly 2, nothing is sent and the table stays open.
        /// </summary>
        public void OnClientDiscardResult(List<Card> cards)
        {
            DiscardCardBhvArg discardCardBhvArg = (DiscardCardBhvArg)m_Args;
            uint selectedCount = 0u;
            foreach (Card card in cards)
            {
                if (card.m_State == Card.EState.Seled)
                {
                    selectedCount++;
                }
            }

            if (selectedCount == discardCardBhvArg.m_Count)
            {
                if (!Scene.Get().m_IsWatchMode)
                {
                    Packet packet = SceneMgr.GetConn().BeginWritePacket(1089);
                    packet.Write((ushort)discardCardBhvArg.m_Count);
                    foreach (Card tableCard in cards)
                    {
                        if (tableCard.m_State == Card.EState.Seled)
                        {
                            packet.Write(tableCard.m_SerialId);
                        }
                    }

                    SceneMgr.GetConn().EndPacket();
                }

                Scene.GetSetSkillArgs().OnOperateFinish();
                Scene.Get().m_GameScene.m_ChooseTable.CloseTable();
                CardZoneLayout.RefreshCardZone(Scene.Get().GetLocalFighter().m_HandZone, null, refreshENtryCardModel: true);
            }
            else
            {
                LogUtil.Log("数量不合规定 " + discardCardBhvArg.m_Count);
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), "必须且只能选择" + discardCardBhvArg.m_Count + "张卡");
            }
        }

        /// <summary>
        /// Starts a discard choice; the local operator gets every card in the local hand's card
        /// list on the table and must pick exactly m_Count. The reason is the caster's name or,
        /// without a caster, a fixed hand-limit string.
        /// </summary>
        private void ActiveDiscardCards()
        {
            DiscardCardBhvArg arg = (DiscardCardBhvArg)m_Args;
            GameScene.SetOptionTipString((arg.m_OptFighterId == Scene.Get().m_LocalFighterIndex) ? "我方选择" : "对方选择");
            GameScene.CloseOperateTip();
            Scene.GetSetSkillArgs().Clear();
            if (arg.m_OptFighterId == Scene.Get().m_LocalFighterIndex)
            {
                PlayerOperation.RevertLocalOperations();
                Scene.GetSetSkillArgs().m_OperateType = EOperateType.DiscardMoreHand;
                SetReady(false);
                ChooseTable ctable = Scene.Get().m_GameScene.m_ChooseTable;
                ctable.ActiveTable(delegate
                {
                    ctable.Init(m_Args.GetAType());
                    ctable.m_NeedChooseNum = (int)arg.m_Count;
                    if (arg.m_SkillInfor != null && arg.m_SkillInfor.m_CasterCard != null)
                    {
                        ctable.m_ResonStr = arg.m_SkillInfor.m_CasterCard.GetCardData().GetName() + " 效果";
                    }
                    else
                    {
                        ctable.m_ResonStr = "手牌超过上限";
                    }
                    foreach (Card handCard in Scene.Get().GetLocalFighter().m_HandZone.m_Cards)
                    {
                        handCard.GetGameObject().SetActive(value: true);
                        ctable.PushCard(handCard);
                    }
                    ctable.PushCardEnded();
                    ctable.m_CallBackFun += OnClientDiscardResult;
                    ctable.NeedSetReadyForBhv(this);
                });
            }
            else
            {
                Scene.Get().m_SetSkillArgs.m_OperateType = EOperateType.OpponentDiscardMoreHand;
                GameScene.ShowOperateTip("等待对手选择");
                Scene.Get().UpdateTurnButtonState();
            }
        }

        /// <summary>
        /// Callback run after the last card's refresh animation. It completes the behaviour first,
        /// then re-attaches every weapon of each battlefield creature with a zero-time
        /// MoveEquipCard. For a stack zone it rebuilds each card's arrow and tip from m_MoveArgs
        /// looked up by serial id. Stack cards with serial id 0 are skipped.
        /// </summary>
        public void RefreshArgsAndWeapons(object aarg)
        {
            OnCompleted();
            RefreshCardZoneBhvArg refreshCardZoneBhvArg = (RefreshCardZoneBhvArg)aarg;
            if (refreshCardZoneBhvArg.m_Zone.GetCardZoneType() == ECardZone.Battle)
            {
                foreach (Card card in refreshCardZoneBhvArg.m_Zone.m_Cards)
                {
                    if (card != null)
                    {
                        CreatureCard creatureCard = card.ToCreatureCard();
                        if (creatureCard != null)
                        {
                            for (int i = 0; i < creatureCard.m_Weapons.Length; i++)
                            {
                                if (creatureCard.m_Weapons[i] != null)
                                {
                                    MoveCard.MoveEquipCard(creatureCard.m_Weapons[i], 0f, true);
                                }
                            }
                        }
                    }
                }
            }

            if (refreshCardZoneBhvArg.m_Zone.GetCardZoneType() == ECardZone.Stack)
            {
                foreach (Card stackCard in refreshCardZoneBhvArg.m_Zone.m_Cards)
                {
                    if (stackCard != null && stackCard.m_SerialId > 0)
                    {
                        // A missing entry for a serial id yields null here and that card gets no
                        // arrow.
                        MoveCardArg moveCardArg = (MoveCardArg)refreshCardZoneBhvArg.m_MoveArgs[stackCard.m_SerialId];
                        if (moveCardArg != null)
                        {
                            stackCard.GetCardRender().ShowArrow(isShow: true, refreshCardZoneBhvArg.m_Zone, moveCardArg);
                            MoveCard.ShowStackCardTips(stackCard, moveCardArg);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Re-lays out a whole zone from its current models. The local hand during the Deal state
        /// before any redeal is left alone and completed at once, since the deal behaviours own it
        /// then. Otherwise each model is shown and re-added at its own position and registered as
        /// entered. Battle creatures replay EnterBattle and completion waits on the last card
        /// through RefreshArgsAndWeapons.
        /// </summary>
        private void ActiveRefreshZone()
        {
            RefreshCardZoneBhvArg refreshCardZoneBhvArg = (RefreshCardZoneBhvArg)m_Args;
            Card lastCard = null;
            if (refreshCardZoneBhvArg.m_Zone == Scene.Get().GetLocalFighter().m_HandZone && !Scene.Get().m_IsWatchMode && Scene.Get().m_SceneState == ESceneState.Deal && !refreshCardZoneBhvArg.m_Zone.m_Fighter.m_HasRedeal)
            {
                OnCompleted();
                return;
            }

            // Iterates a copy so re-adding models can change m_CardModels without breaking the
            // enumeration.
            foreach (Card cardModel in refreshCardZoneBhvArg.m_Zone.m_CardModels.ToArray())
            {
                if (cardModel != null)
                {
                    cardModel.GetGameObject().SetActive(value: true);
                    refreshCardZoneBhvArg.m_Zone.AddCardModel(cardModel, refreshCardZoneBhvArg.m_Zone.GetCardPosId(cardModel));
                    refreshCardZoneBhvArg.m_Zone.AddEnteredCardModel(cardModel);
                    lastCard = cardModel;
                }
            }

            CardZoneLayout.RefreshCardZone(refreshCardZoneBhvArg.m_Zone, null, refreshENtryCardModel: true);
            if (refreshCardZoneBhvArg.m_Zone.GetCardZoneType() == ECardZone.Battle)
            {
                foreach (Card battleCardModel in refreshCardZoneBhvArg.m_Zone.m_CardModels)
                {
                    // Heroes are excluded from EnterBattle because ActiveHeroEntry places them
                    // separately.
                    if (battleCardModel != null && !battleCardModel.m_isHero)
                    {
                        battleCardModel.PushAction(CardAction.Create(ECardAct.EnterBattle, 0f));
                    }
                }
            }

            Scene.Get().GetLocalFighter().ShowAllCardSkillBtn(Scene.Get().GetActiveFighter() == Scene.Get().GetLocalFighter());
            Scene.Get().m_Fighters[0].RefreshCardSleepEffect();
            Scene.Get().m_Fighters[1].RefreshCardSleepEffect();
            if (lastCard != null)
            {
                CardAction cardAction = CardAction.CreateCallBackFun();
                cardAction.m_CallBackFun1 += RefreshArgsAndWeapons;
                cardAction.m_CallFunArg1 = refreshCardZoneBhvArg;
                lastCard.PushAction(cardAction);
            }
            else
            {
                OnCompleted();
            }

            // Refreshing the opponent's hand also refreshes the opponent hand counter.
            if (refreshCardZoneBhvArg.m_Zone != null && refreshCardZoneBhvArg.m_Zone == Scene.Get().GetOpponentFighter().m_HandZone)
            {
                Scene scene = Scene.Get();
                scene.m_GameScene.ShowOpponentHandNumText(scene.GetOpponentFighter().m_HandZone.GetCardCount());
            }
        }

        /// <summary>
        /// Switches whether the local fighter sees a zone's real cards. It first force-finishes the
        /// local fighter's pending deal and redeal behaviours, closing the table, so their OnUpdate
        /// can complete them. A zone turned visible is rebuilt from the given cards. A zone turned
        /// hidden is rebuilt as the same number of dummies, so 4 models become 4 dummies and
        /// m_CardCount is 4.
        /// </summary>
        private void ActiveRefreshZoneVisible()
        {
            RefreshWatcherZoneVisibleBhvArg refreshWatcherZoneVisibleBhvArg = (RefreshWatcherZoneVisibleBhvArg)m_Args;
            CardZone zone = refreshWatcherZoneVisibleBhvArg.m_Zone;
            int cardCount = zone.m_Cards.Count;
            int cardModelCount = zone.m_CardModels.Count;
            int enteredModelCount = zone.m_EnteredCardModels.Count;
            int visibleCardCount = refreshWatcherZoneVisibleBhvArg.m_Cards.Count;
            LogUtil.LogFormat("设置卡区可见性 Cards={0} CardModes={1} EnteredCards={2} ============> VisibleCards={3}  {4} ", cardCount, cardModelCount, enteredModelCount, visibleCardCount, refreshWatcherZoneVisibleBhvArg.m_IsOn);
            // The deal resolve is found by the fixed id DEAL_HANDS_RESOLVEID and the local
            // fighter's sub-resolve by fighter index; missing either skips the force-finish step.
            SceneBehaviourResolve dealHandsResolve = Scene.Get().m_BehaviourHandler.GetBehaviourById(SceneBehaviourHandler.DEAL_HANDS_RESOLVEID) as SceneBehaviourResolve;
            if (dealHandsResolve != null)
            {
                SceneBehaviourResolve localFighterResolve = dealHandsResolve.GetResolveBehaviourById(Scene.Get().GetLocalFighter().m_FighterIndex, false);
                if (localFighterResolve != null)
                {
                    SceneBehaviourCommon dealBehaviour = localFighterResolve.GetCommonBehaviourByType(BhvArgType.DealHandCards, true);
                    if (dealBehaviour != null)
                    {
                        dealBehaviour.SetForceFinish(isForce: true);
                        ChooseTable chooseTable = Scene.Get().m_GameScene.m_ChooseTable;
                        if (chooseTable != null && chooseTable.IsActived())
                        {
                            chooseTable.CloseTable();
                        }
                        LogUtil.LogWarning(" ====================== ActiveRefreshZoneVisible  BhvArgType.DealHandCards");
                        LogUtil.LogFormat("nCard {0} nCardMods {1} nCardEnterMods{2} nVisibleCards{3}", cardCount, cardModelCount, enteredModelCount, visibleCardCount);
                    }

                    SceneBehaviourCommon dealResultBehaviour = localFighterResolve.GetCommonBehaviourByType(BhvArgType.DealHandCardsResult, true);
                    if (dealResultBehaviour != null)
                    {
                        dealResultBehaviour.SetForceFinish(isForce: true);
                        ChooseTable chooseTable = Scene.Get().m_GameScene.m_ChooseTable;
                        if (chooseTable != null && chooseTable.IsActived())
                        {
                            chooseTable.CloseTable();
                        }
                        LogUtil.LogWarning("======================ActiveRefreshZoneVisible  BhvArgType.DealHandCardsResult");
                        LogUtil.LogFormat("nCard {0} nCardMods {1} nCardEnterMods{2} nVisibleCards{3}", cardCount, cardModelCount, enteredModelCount, visibleCardCount);
                    }

                    // The local fighter's resolve is force-finished even when neither deal
                    // behaviour was found.
                    localFighterResolve.SetForceFinish(isForce: true);
                }
            }

            Card lastCard = null;
            if (refreshWatcherZoneVisibleBhvArg.m_IsOn)
            {
                zone.m_IsLocalFighterCanSee = true;
                zone.ClearDataAndMode();
                foreach (Card visibleCard in refreshWatcherZoneVisibleBhvArg.m_Cards)
                {
                    if (visibleCard != null)
                    {
                        zone.AddCard(visibleCard);
                        zone.AddCardModel(visibleCard);
                        visibleCard.SetCardZone(zone);
                        zone.AddEnteredCardModel(visibleCard);
                        visibleCard.GetGameObject().SetActive(value: true);
                        if (zone.GetCardZoneType() == ECardZone.Hand)
                        {
                            visibleCard.GetCardRender().HidenTextInHand(isHid: true);
                        }

                        lastCard = visibleCard;
                    }
                }
            }
            else
            {
                // Counted before ClearDataAndMode empties the lists, since the dummies must match
                // the old model count.
                int dummyCount = zone.m_CardModels.Count;
                zone.ClearDataAndMode();
                zone.m_IsLocalFighterCanSee = false;
                zone.m_CardCount = dummyCount;
                for (int i = 0; i < dummyCount; i++)
                {
                    Card dummyCard = MoveCard.CreateDummyCard(null, zone);
                    zone.AddCard(dummyCard);
                    zone.AddCardModel(dummyCard);
                    dummyCard.SetCardZone(zone);
                    lastCard = dummyCard;
                }
            }

            CardZoneLayout.RefreshCardZone(refreshWatcherZoneVisibleBhvArg.m_Zone, null, refreshENtryCardModel: true);
            if (lastCard != null)
            {
                PushCompleteFun(lastCard);
            }
            else
            {
                OnCompleted();
            }
        }

        /// <summary>
        /// Acts only when the argument's fighter index equals the scene's current priority holder.
        /// It then refreshes hand tips if priority left the local player and clears the option tip.
        /// For change type 0 or StackAndPendingResolveFinish, with an empty stack in the Action
        /// state and the local player active, it shows the action tip. It then notifies the scene
        /// and reverts local operations. Completes in every case.
        /// </summary>
        private void ActivePriorityChange()
        {
            PriorityChangeBhvArg priorityChangeBhvArg = (PriorityChangeBhvArg)m_Args;
            if (priorityChangeBhvArg.m_PriorityFighterIndex == Scene.Get().m_PriorityFighterIndex)
            {
                if (priorityChangeBhvArg.m_PriorityFighterIndex != Scene.Get().m_LocalFighterIndex)
                {
                    CardOperationTip.SetCardsTipInHand(Scene.Get().GetLocalFighter().m_HandZone);
                }

                GameScene.SetOptionTipString("");
                if (priorityChangeBhvArg.m_PriorityChangeType == 0 || priorityChangeBhvArg.m_PriorityChangeType == EPriorityChangeType.StackAndPendingResolveFinish)
                {
                    if (Scene.Get().m_StackZone.GetTopCard() == null && Scene.Get().m_SceneState == ESceneState.Action && Scene.Get().m_ActiveFighterIndex == Scene.Get().m_LocalFighterIndex)
                    {
                        GameScene.CloseOperateTip();
                        GameScene.SetOptionTipString((Scene.Get().m_ActiveFighterIndex == Scene.Get().m_LocalFighterIndex) ? "我方行动" : "对方行动");
                    }
                }

                Scene.Get().OnPriorityChangeCallback(priorityChangeBhvArg.m_PriorityChangeType);
                PlayerOperation.RevertLocalOperations();
            }
            OnCompleted();
        }

        /// <summary>
        /// Opens the confirm table for a triggered magic on both sides, unlike the other choice
        /// types, with only the caster card on it. The argument goes into the table's m_Tag so
        /// OnConfirmTriggerMagicCallback can read it back. Only the local operator's confirmation
        /// sends a packet.
        /// </summary>
        private void ActiveConfirmTriggerMagic()
        {
            SetReady(false);
            LogUtil.Log("ActiveConfirmTriggerMagic");
            ConfirmTriggerMagicBhvArg confirmTriggerMagicBhvArg = (ConfirmTriggerMagicBhvArg)m_Args;
            Scene.GetSetSkillArgs().Clear();
            GameScene.CloseOperateTip();
            if (confirmTriggerMagicBhvArg.m_OptFighterId == Scene.Get().m_LocalFighterIndex)
            {
                PlayerOperation.RevertLocalOperations();
                Scene.GetSetSkillArgs().m_OperateType = EOperateType.ConfirmTriggerMagic;
            }
            else
            {
                Scene.GetSetSkillArgs().m_OperateType = EOperateType.OpponentConfirmTriggerMagic;
            }
            ChooseTable ctable = Scene.Get().m_GameScene.m_ChooseTable;
            SetReady(false);
            ctable.ActiveTable(delegate
            {
                try
                {
                    ctable.Init(BhvArgType.ConfirmTriggerMagic);
                    ctable.m_Tag = confirmTriggerMagicBhvArg;
                    ctable.NeedSetReadyForBhv(this);
                    confirmTriggerMagicBhvArg.m_CasterCard.GetGameObject().SetActive(value: true);
                    ctable.PushCard(confirmTriggerMagicBhvArg.m_CasterCard);
                    ctable.PushCardEnded();
                    ctable.m_CallBackFun += OnConfirmTriggerMagicCallback;
                    ctable.NeedSetReadyForBhv(this);
                }
                catch (System.Exception)
                {
                    OnConfirmTriggerMagicCallback(null);
                }
            });
        }

        /// <summary>
        /// Reads the argument back from the table tag. When the local fighter is the operator and
        /// not watching, it sends packet 1090 with effect, caster and source serial ids plus skill
        /// type and index. The table is closed in every case.
        /// </summary>
        public void OnConfirmTriggerMagicCallback(List<Card> cards)
        {
            ChooseTable chooseTable = Scene.Get().m_GameScene.m_ChooseTable;
            ConfirmTriggerMagicBhvArg confirmTriggerMagicBhvArg = chooseTable.m_Tag as ConfirmTriggerMagicBhvArg;
            if (confirmTriggerMagicBhvArg != null && confirmTriggerMagicBhvArg.m_OptFighterId == Scene.Get().m_LocalFighterIndex && !Scene.Get().m_IsWatchMode)
            {
                Packet packet = Scene.Get().m_GameConn.BeginWritePacket(1090);
                packet.Write(confirmTriggerMagicBhvArg.m_EffectCardSerialId);
                packet.Write(confirmTriggerMagicBhvArg.m_CasterCardSerialId);
                packet.Write(confirmTriggerMagicBhvArg.m_SourceCardSerialId);
                packet.Write(confirmTriggerMagicBhvArg.m_SkillType);
                packet.Write(confirmTriggerMagicBhvArg.m_SkillIndex);
                Scene.Get().m_GameConn.EndPacket();
            }

            chooseTable.CloseTable();
        }

        private void ActiveInitScene()
        {
        }

        /// <summary>
        /// Starts choosing targets for a pending skill. The local fighter begins the skill-argument
        /// selection and the countdown; the opponent side clears that state, marks it as waiting
        /// and refreshes the turn button. The caster card, when given, shows its skill-use tips.
        /// The behaviour waits for force finish because SetPendingSkill is server-ended.
        /// </summary>
        private void ActiveSetPendingSkill()
        {
            PendingSkillBhvArg pendingSkillBhvArg = (PendingSkillBhvArg)m_Args;
            GameScene.SetOptionTipString("");
            if (pendingSkillBhvArg.m_FighterIndex == Scene.Get().m_LocalFighterIndex)
            {
                Scene.Get().m_SetSkillArgs.BeginSetPendingSkillArgs(pendingSkillBhvArg.m_effectCardSerialId, pendingSkillBhvArg.m_CasterCard, pendingSkillBhvArg.m_SourceCard, pendingSkillBhvArg.m_SkillType, pendingSkillBhvArg.m_SkillIndex);
                Scene.Get().BeginCounting();
            }
            else
            {
                Scene.GetSetSkillArgs().Clear();
                Scene.Get().m_SetSkillArgs.m_OperateType = EOperateType.OpponentSetPendingSkillArgs;
                GameScene.ShowOperateTip("等待对手选择");
                Scene.Get().UpdateTurnButtonState();
            }

            if (pendingSkillBhvArg.m_CasterCard != null)
            {
                pendingSkillBhvArg.m_CasterCard.GetCardRender().ShowUseSkillTips(isAvtiveSkill: false);
            }
        }

        /// <summary>
        /// Packs the argument's scene id and ExcuteGameEndAction as callback into a ShootArg and
        /// runs that action immediately with it.
        /// </summary>
        private void ActiveGameEnd()
        {
            LogUtil.Log("ActiveGameEnd");
            GameEndBhvArg gameEndBhvArg = (GameEndBhvArg)m_Args;
            ShootArg shootArg = new ShootArg();
            shootArg.m_CallBack = ExcuteGameEndAction;
            shootArg.m_SceneId = gameEndBhvArg.m_SceneId;
            ExcuteGameEndAction(shootArg);
        }

        /// <summary>
        /// Ends the game for the matching scene. A non-zero ShootArg scene id that differs from the
        /// argument's is logged and ignored. Result types 2 through 6 show the result UI, except
        /// Giveup and ForceClose, which close the game scene like every other type. The UI step and
        /// completion happen after 1.5 s.
        /// </summary>
        public void ExcuteGameEndAction(ShootArg starg)
        {
            GameEndBhvArg gameEndBhvArg = (GameEndBhvArg)m_Args;
            if (starg.m_SceneId > 0UL && gameEndBhvArg.m_SceneId != starg.m_SceneId)
            {
                LogUtil.LogWarning("ExcuteGameEndAction starg.m_SceneId=" + starg.m_SceneId + " GameEndBhvArg.m_SceneId=" + gameEndBhvArg.m_SceneId);
                return;
            }

            LogUtil.Log("ExcuteGameEndAction");
            EResultType resultType = gameEndBhvArg.m_ResultType;
            PopUIMgr.GetInstance().m_SceneIdArg = gameEndBhvArg.m_SceneId;
            bool needShowResultUI = false;
            if ((int)resultType > 1 && (int)resultType < 7)
            {
                needShowResultUI = true;
                if (resultType == EResultType.Giveup || resultType == EResultType.ForceClose)
                {
                    needShowResultUI = false;
                }
            }

            Util.DelayCall(1.5f, GameScene.GetTableRoot(), delegate
            {
                if (needShowResultUI)
                {
                    LogUtil.Log("DelayCall ShowGameResultUI");
                    Scene.Get().m_GameScene.ShowGameResultUI(show: true, gameEndBhvArg.m_Title, gameEndBhvArg.m_Text);
                }
                else
                {
                    LogUtil.Log("DelayCall OnCloseGameScene");
                    Scene.Get().m_GameScene.OnCloseGameScene();
                }

                OnCompleted();
            });
        }

        /// <summary>
        /// Drops any half-made local operation and completes at once.
        /// </summary>
        private void ActiveEndSelfAction()
        {
            EndSelfActionBhvArg endSelfActionBhvArg = (EndSelfActionBhvArg)m_Args;
            PlayerOperation.RevertLocalOperations();
            OnCompleted();
        }

        /// <summary>
        /// A FinishTurn guide is skipped and completed when GuideMgr.m_ClickEndFlag is set.
        /// Otherwise the guide is pushed with this behaviour, which GetDebugStatusInfor later
        /// compares against the current guide's m_SceneBhv.
        /// </summary>
        private void ActiveBeginGuide()
        {
            BeginGuideBhvArg beginGuideBhvArg = (BeginGuideBhvArg)m_Args;
            LogUtil.Log("ActiveBeginGuide 开启引导  " + beginGuideBhvArg.m_GuideType);
            if (beginGuideBhvArg.m_GuideType == EGuideType.FinishTurn && GuideMgr.m_ClickEndFlag)
            {
                OnCompleted();
            }
            else
            {
                GuideMgr.GetInstance().PushGuide(beginGuideBhvArg.m_GuideType, this, beginGuideBhvArg.m_Data);
            }
        }

        /// <summary>
        /// Plays the battle-start sound and tips, then completes after a fixed 1.25 s.
        /// </summary>
        private void ActiveGameStart()
        {
            SoundPlayMgr.GetInstance().PlayEffect("kaizhan");
            Scene.Get().m_GameScene.PlayerGameStartTips();
            Util.DelayCall(1.25f, GameScene.GetTableRoot(), delegate
            {
                OnCompleted();
            });
        }

        /// <summary>
        /// Resets both skill panel roots to the world origin, shows them and plays each named clip
        /// if the root has an Animation component; completion comes after a fixed 1 s whether or
        /// not a clip played.
        /// </summary>
        private void ActiveSkillEnterAnim()
        {
            Transform upSkillRoot = Scene.Get().m_GameScene.m_UpSkillParent.parent;
            Transform downSkillRoot = Scene.Get().m_GameScene.m_DownSkillParent.parent;
            upSkillRoot.position = Vector3.zero;
            downSkillRoot.position = Vector3.zero;
            upSkillRoot.gameObject.SetActive(value: true);
            downSkillRoot.gameObject.SetActive(value: true);
            if (upSkillRoot.GetComponent<Animation>() != null)
            {
                upSkillRoot.GetComponent<Animation>().Play("gameScene_SkillEnter_up");
            }
            if (downSkillRoot.GetComponent<Animation>() != null)
            {
                downSkillRoot.GetComponent<Animation>().Play("gameScene_SkillEnter_down");
            }

            Util.DelayCall(1f, GameScene.GetTableRoot(), delegate
            {
                OnCompleted();
            });
        }

        /// <summary>
        /// Shows the triggered mana card by id and completes without waiting for the display.
        /// </summary>
        private void ActiveShowManaTrigerCard()
        {
            ShowManaTrigerCardBhvArg showManaTrigerCardBhvArg = (ShowManaTrigerCardBhvArg)m_Args;
            Scene.Get().m_GameScene.ShowManaTrigerCard(showManaTrigerCardBhvArg.m_CardId);
            OnCompleted();
        }

        /// <summary>
        /// Plays a card's big-skill effect when its card id has an entry with a non-empty effect
        /// name. For the opponent's side the effect turns 180 degrees if m_needRota is set. A
        /// camera shake follows after m_ShakeDelayTime when enabled, and completion comes after
        /// m_DelayTime. Any missing piece completes at once.
        /// </summary>
        private void ShowBigSkillEffect()
        {
            ShowBigSkillEffectBhvArg args = (ShowBigSkillEffectBhvArg)m_Args;
            Scene scene = Scene.Get();
            Card skillCard = scene.GetCardBySerialId(args.m_CardSerialId);
            if (skillCard != null && skillCard.GetCardData() != null)
            {
                ushort cardId = skillCard.GetCardData().GetId();
                if (ParticleSystemMgr.m_BigSkillEffects.ContainsKey(cardId))
                {
                    ParticleSystemMgr.BigSkillEffect data = ParticleSystemMgr.m_BigSkillEffects[cardId];
                    if (data.m_efffectName != "")
                    {
                        float angle = 0f;
                        // The fighter is indexed straight from the argument, so m_FighterIndex
                        // must be a valid index into m_Fighters.
                        if (scene.m_Fighters[args.m_FighterIndex] == Scene.Get().GetOpponentFighter())
                        {
                            angle = data.m_needRota ? 180 : 0;
                        }
                        skillCard.PushAction(CardAction.CreateShowBigEffect(data.m_efffectName, null, angle));
                        if (data.m_needShake)
                        {
                            Util.DelayCall(data.m_ShakeDelayTime, skillCard.GetGameObject(), delegate
                            {
                                // The shake offset is the strength applied to x and y only, so the
                                // camera never shakes in depth.
                                Camera.main.DOShakePosition(data.m_ShakeTime, new Vector3(1f, 1f, 0f) * data.m_ShakeStrength, data.m_ShakeVibrato);
                            });
                        }
                        Util.DelayCall(data.m_DelayTime, null, delegate
                        {
                            OnCompleted();
                        });
                        return;
                    }
                }
            }
            OnCompleted();
        }

        /// <summary>
        /// Cards with a MoveCard behaviour in progress, shared by every instance because it is
        /// static; ActiveMoveCard adds a card and AfterOnCompleted removes it, and a second move
        /// for a listed card is held inactive.
        /// </summary>
        public static List<Card> s_MovingCards = new List<Card>();
    }
}
