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
    /// One client behaviour per server game event, chosen by m_BhvType; Active starts it and
    /// AfterOnCompleted applies its results.
    /// </summary>
    public class SceneBehaviourCommon : SceneBehaviour
    {
        public BhvArg m_Args;
        public BhvArgType m_BhvType;
        public override string GetDebugStatusInfor()
        {
            string text = base.GetDebugStatusInfor();
            text = text + " BhvArgType " + m_BhvType;
            if (m_BhvType == BhvArgType.BeginGuide && m_Guide != null)
            {
                text = text + " GuideType " + m_Guide.m_Type + " step:" + m_Guide.m_Step;
                if (GuideMgr.GetInstance().m_CurGuide != null)
                {
                    text = text + " GuideTypeBhv_Same " + (GuideMgr.GetInstance().m_CurGuide.m_SceneBhv == this);
                }
            }

            return text;
        }

        /// <summary>
        /// The type is read from the argument after PushArgs, which decides whether a server reply
        /// is needed.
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
            m_Args = null;
        }

        /// <summary>
        /// These types finish only when the server replies, so PushArgs disables the automatic
        /// forced finish for them.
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
        /// Any other type is marked force-finish at once, so it completes as soon as it is ready.
        /// </summary>
        public override bool PushArgs(BhvArg arg)
        {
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

        public override void OnUpdate()
        {
            // Behaviours that wait on a server packet complete only after ForceFinish is set
            // externally and the behaviour is ready again.
            if (IsEndWithServerPack() && IsForceFinish() && IsReady())
            {
                OnCompleted();
            }

            // A move whose card or game object has vanished would never receive its completion
            // action; this completes it so the queue does not stall.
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
        /// Runs after completion and applies the lasting results: counters, visibility, skill
        /// buttons and entered models, according to the behaviour type.
        /// </summary>
        public override void AfterOnCompleted()
        {
            base.AfterOnCompleted();
            if (m_BhvType == BhvArgType.MoveCard)
            {
                MoveCardBhvArg moveCardBhvArg = (MoveCardBhvArg)m_Args;
                if (moveCardBhvArg.m_ToZone.GetCardZoneType() == ECardZone.Library)
                {
                    // The library count goes up by one for the owning side, matching the -1
                    // applied when a card leaves.
                    Scene.Get().m_GameScene.AddUI_LibraryNum(moveCardBhvArg.m_ToZone == Scene.Get().GetOpponentFighter().m_LibraryZone, 1);
                }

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

                if (moveCardBhvArg.m_Card == null)
                {
                    return;
                }

                if (moveCardBhvArg.m_ToZone != null && moveCardBhvArg.m_Card.GetGameObject() != null)
                {
                    bool isOn = !moveCardBhvArg.m_ToZone.m_IsLocalFighterCanSee;
                    UiUtil.SafeActiveObject(moveCardBhvArg.m_Card.GetGameObject().transform.Find("otherMesh/bg/Bg"), isOn);
                }

                // Releases the move lock taken in ActiveMoveCard. Without this, every later move
                // of the same card would be skipped as a duplicate.
                s_MovingCards.Remove(moveCardBhvArg.m_Card);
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

                    Transform transform = moveCardBhvArg.m_ToZone.m_Transform.Find("mask");
                    if ((bool)transform)
                    {
                        transform.gameObject.SetActive(moveCardBhvArg.m_ToZone.m_Transform.childCount > 1);
                    }
                }

                if (moveCardBhvArg.m_ToZone.GetCardZoneType() == ECardZone.Mana)
                {
                    SoundPlayMgr.GetInstance().PlayEffect("xiulian");
                    if (Scene.Get() != null && Scene.Get().m_GameScene != null)
                    {
                        Scene.Get().m_GameScene.ShowXLT_Anim(isOpen: false, addMana: true, moveCardBhvArg.m_ToZone == Scene.Get().GetLocalFighter().m_ManaZone);
                    }
                }

                // Leaving battle restores the card's base number display; entering battle or
                // changing battle zone decides whether its skill button shows, based on who
                // controls it.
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

                        if (moveCardBhvArg.m_Card.ToWeaponCard() != null && moveCardBhvArg.m_Card.ToWeaponCard().m_EquipTarget != null)
                        {
                            Fighter fighter = moveCardBhvArg.m_Card.GetControler().GetOpponent();
                            // The hero's button is hidden only when the new controller's opponent
                            // hero has no active skills.
                            if (moveCardBhvArg.m_Card.ToWeaponCard().m_EquipTarget.m_isHero && fighter.m_HeroCard.GetActiveSkillCount() <= 0 && moveCardBhvArg.m_Card.ToWeaponCard().m_EquipTarget.GetCardRender() != null)
                            {
                                moveCardBhvArg.m_Card.ToWeaponCard().m_EquipTarget.GetCardRender().SetUI_ShowSkillBtn(isShow: false);
                            }
                        }
                    }
                }

                if (moveCardBhvArg.m_ToZone != null)
                {
                    if (moveCardBhvArg.m_ToZone.m_CardZoneType == ECardZone.Hand && Scene.IsSelfActionStep())
                    {
                        CardOperationTip.SetCardsTipInHand(Scene.Get().GetLocalFighter().m_HandZone);
                    }

                    LogUtil.LogFormat("移卡行为结束 {0}: {1}->{2} SerialId={3} LocalSid={4}", (moveCardBhvArg.m_Card != null && moveCardBhvArg.m_Card.GetCardData() != null) ? moveCardBhvArg.m_Card.GetCardData().GetName() : "", Scene.Get().GetCardZoneName(moveCardBhvArg.m_FromZone), Scene.Get().GetCardZoneName(moveCardBhvArg.m_ToZone), moveCardBhvArg.m_Card.m_SerialId, moveCardBhvArg.m_Card.m_LocalSid);
                    // Entered models move from the source zone to the destination only after the
                    // animation, so the layout never lists a card in two zones.
                    moveCardBhvArg.m_FromZone.RemoveEnteredCardModel(moveCardBhvArg.m_Card);
                    moveCardBhvArg.m_ToZone.AddEnteredCardModel(moveCardBhvArg.m_Card);
                }

                // A card that ends in a zone the local player cannot see is swapped for a dummy
                // that copies its data and zone. The real card loses its render; if it has a
                // non-zero serial id, it gets a fresh render that is kept inactive, so it can be
                // shown again later without exposing the face.
                if (moveCardBhvArg.m_Card != null && moveCardBhvArg.m_Card.GetGameObject() != null && !moveCardBhvArg.m_ToZone.m_IsLocalFighterCanSee)
                {
                    Card card = MoveCard.CreateDummyCard(moveCardBhvArg.m_Card.GetCardRender(), moveCardBhvArg.m_ToZone);
                    card.m_CardData = moveCardBhvArg.m_Card.m_CardData;
                    card.SetCardZone(moveCardBhvArg.m_ToZone);
                    // The real card is removed from the zone's data and models before the dummy is
                    // added, so the zone never counts both.
                    moveCardBhvArg.m_ToZone.RemoveCardModel(moveCardBhvArg.m_Card);
                    moveCardBhvArg.m_ToZone.RemoveCard(moveCardBhvArg.m_Card);
                    moveCardBhvArg.m_ToZone.AddCardModel(card);
                    moveCardBhvArg.m_ToZone.AddEnteredCardModel(card);
                    moveCardBhvArg.m_ToZone.AddCard(card);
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

                // Entered models are swapped after the animation to match the new slots.
                swapSlotBhvArg.m_Zone2.AddEnteredCardModel(swapSlotBhvArg.m_Card1);
                swapSlotBhvArg.m_Zone1.AddEnteredCardModel(swapSlotBhvArg.m_Card2);
            }
            else if (m_BhvType == BhvArgType.AllCreatureMoveRight)
            {
                AllCreatureMoveRightBhvArg allCreatureMoveRightBhvArg = (AllCreatureMoveRightBhvArg)m_Args;
                for (int i = 0; i < allCreatureMoveRightBhvArg.m_MoveCards.Count; i++)
                {
                    Card card2 = allCreatureMoveRightBhvArg.m_MoveCards[i];
                    if (card2 != null && card2.GetCardZone() != null)
                    {
                        card2.GetCardZone().AddEnteredCardModel(card2);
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
                    // Off turn, the turn button rechecks after 3 s.
                    Scene.Get().m_UpdateTurnButtonCountTime = 3f;
                }

                Scene.Get().m_GameScene.SetTurnCount((int)actionStepBhvArg.m_TurnCount);
            }

            // These choice types leave skill-argument state behind, which is cleared once they
            // finish.
            if (m_BhvType == BhvArgType.SearchCard || m_BhvType == BhvArgType.SeeCard || m_BhvType == BhvArgType.SortCard || m_BhvType == BhvArgType.SetPendingSkill || m_BhvType == BhvArgType.DiscardCard || m_BhvType == BhvArgType.ConfirmTriggerMagic)
            {
                Scene.Get().m_SetSkillArgs.Clear();
            }

            if (Scene.Get() != null && Scene.Get().m_GameScene != null)
            {
                ChooseTable chooseTable = Scene.Get().m_GameScene.m_ChooseTable;
                // Closes the table only if it belongs to this behaviour's type. The deal result
                // also closes the deal table, but only for the local fighter; the deal itself
                // never closes it here.
                if (chooseTable != null && chooseTable.IsActived() && m_BhvType != BhvArgType.DealHandCards)
                {
                    if (m_BhvType == BhvArgType.DealHandCardsResult)
                    {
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
        /// The hero is placed at slot MAX_SLOT_COUNT, past the normal slots, so creature slots stay
        /// free.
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

            bool isOn = initHeroBhvArg.m_Fighter.m_FighterIndex == Scene.Get().m_LocalFighterIndex;
            // The first argument is true for the opponent's side of the UI.
            SceneMgr.GetInstance().m_GameScene.SetUI_LibraryNum(!isOn, initHeroBhvArg.m_Fighter.m_LibraryZone.GetCardCount());
            SceneMgr.GetInstance().m_GameScene.SetFighterName(initHeroBhvArg.m_Fighter);
            SceneMgr.GetInstance().m_GameScene.SetUI_ManaNum(!isOn, initHeroBhvArg.m_Fighter.m_Mana, initHeroBhvArg.m_Fighter.m_Xiuwei, showChangeAction: false, -1f);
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
        /// Only the chosen fighter sends request 1034 with its own index.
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

        private void ActiveDealHandCards()
        {
            LogUtil.Log("============ >  ActiveDealHandCards  Finish dealHand");
            DealHandCardsBhvArg dealHandCardsBhvArg = m_Args as DealHandCardsBhvArg;
            CardZone handZone = dealHandCardsBhvArg.m_Fighter.m_HandZone;
            Scene.Get().m_GameScene.SetUI_LibraryNum(dealHandCardsBhvArg.m_Fighter == Scene.Get().GetOpponentFighter(), dealHandCardsBhvArg.m_LibNum);
            // Modes other than 0 and 2 skip the choose table: the local side sends request 1036
            // with a count of 0, which keeps the whole hand.
            if (Scene.Get().m_ShowCardType != 0 && (int)Scene.Get().m_ShowCardType != 2)
            {
                if (dealHandCardsBhvArg.m_Fighter == Scene.Get().GetLocalFighter())
                {
                    Packet packet = Scene.Get().m_GameConn.BeginWritePacket(1036);
                    packet.Write((ushort)0);
                    Scene.Get().m_GameConn.EndPacket();
                }

                // In mode 1 each card leaves the library 1.5 s after the previous one: card 0 at 0
                // s, card 1 at 1.5 s, card 2 at 3 s.
                if ((int)Scene.Get().m_ShowCardType == 1)
                {
                    float num = 0f;
                    for (int i = 0; i < dealHandCardsBhvArg.m_Cards.Count; i++)
                    {
                        Card card = dealHandCardsBhvArg.m_Cards[i];
                        if (num > 0.001f)
                        {
                            card.PushAction(CardAction.CreateDelayTime(num));
                        }

                        card.GetGameObject().transform.SetParent(dealHandCardsBhvArg.m_Fighter.m_LibraryZone.m_Transform);
                        MoveCard.Move(card, dealHandCardsBhvArg.m_Fighter.m_LibraryZone, handZone, new MoveCardArg());
                        num += 1.5f;
                    }
                }
                else if (Scene.Get().m_ShowCardType == (ushort)EShowCardType.Re_Init && dealHandCardsBhvArg.m_Fighter == Scene.Get().GetLocalFighter())
                {
                    foreach (Card card2 in dealHandCardsBhvArg.m_Cards)
                    {
                        card2.GetGameObject().SetActive(value: false);
                        handZone.AddCardModel(card2);
                        handZone.AddEnteredCardModel(card2);
                    }

                    OnCompleted();
                    return;
                }

                RunHandCardEnterZoneAction(dealHandCardsBhvArg.m_Fighter);
            }
            else if (dealHandCardsBhvArg.m_Fighter == Scene.Get().GetLocalFighter())
            {
                // Readiness is held off until the table reports back through NeedSetReadyForBhv,
                // so this packet-bound behaviour cannot finish early.
                SetReady(ready: false);
                ChooseTable ctable = Scene.Get().m_GameScene.m_ChooseTable;
                ctable.ActiveTable(delegate
                {
                    ctable.Init(m_Args.GetAType());
                    if ((int)Scene.Get().m_ShowCardType != 2)
                    {
                        // Need-choose count: 2 when the local fighter goes first, 3 otherwise.
                        // Mode 2 leaves the table's own default.
                        ctable.m_NeedChooseNum = 2;
                        if (Scene.Get().m_FirstFighterIndex != Scene.Get().m_LocalFighterIndex)
                        {
                            ctable.m_NeedChooseNum = 3;
                        }
                    }
                    foreach (Card card4 in dealHandCardsBhvArg.m_Cards)
                    {
                        card4.GetGameObject().SetActive(value: true);
                        Transform parent = dealHandCardsBhvArg.m_Fighter.m_LibraryZone.m_Transform;
                        card4.PushAction(CardAction.CreateInitPos(parent, new Vector3(0f, 0f, 0f), !handZone.m_IsLocalFighterCanSee));
                        ctable.PushCard(card4);
                        Scene.Get().DebugCard("ActiveDealHandCards  Active Table》》》》》 ", card4);
                    }

                    ctable.NeedSetReadyForBhv(this);
                    ctable.PushCardEnded();
                    ctable.m_CallBackFun += OnClientDealRequest;
                });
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
        /// Shows the redeal suggestion. The first time ever, a guide highlight appears after 1 s;
        /// on listed first PvE levels the hint comes after 2.5 s, and on other levels after 6 s.
        /// Only mode 0 without watch mode shows it.
        /// </summary>
        public void RecommendChange()
        {
            if (Scene.Get().m_ShowCardType != 0 || Scene.Get().m_IsWatchMode)
            {
                return;
            }

            bool flag = false;
            for (int i = 0; i < DupDataMgr.GetInstance().m_FirstPve.Count; i++)
            {
                if (Player.GetLocalPlayer().m_DupScene.m_CurLevelId == DupDataMgr.GetInstance().m_FirstPve[i])
                {
                    flag = true;
                    break;
                }
            }

            if (Util.GetSaveIndex("ShowChangeCard") != 1)
            {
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
            else if (flag)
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
        /// Counts non-null cards in the list at the given level, skipping any that appear in the
        /// exclusion list. Levels are compared exactly.
        /// </summary>
        public static int GetSmaeLvlCount(List<Card> cardList, int lvl, List<Card> exitList)
        {
            int num = 0;
            for (int i = 0; i < cardList.Count; i++)
            {
                if (cardList[i] != null && !IsSelectCard(exitList, cardList[i]))
                {
                    int value = cardList[i].GetCardData().GetLevel().m_Value;
                    if (value == lvl)
                    {
                        num++;
                    }
                }
            }

            return num;
        }

        /// <summary>
        /// Reference-equality membership test; returns false for an empty list.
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
        /// Picks at most two cards to suggest redrawing. First it takes the highest-level card
        /// while that level is above 5. Otherwise it falls back to cards whose level is shared by
        /// another unpicked card, and takes the lowest level among them. For example, levels 7, 6,
        /// 2, 2, 3 give the 7 and then the 6; levels 4, 2, 2, 3 give one of the 2s and then stop,
        /// because only one 2 remains unpicked.
        /// </summary>
        public static List<Card> GetRecommondCard(List<Card> cardList)
        {
            List<Card> list = new List<Card>();
            bool flag = true;
            // The loop ends once two cards are chosen, or when neither rule can add a card. The
            // flag is re-armed at the start of the fallback, so one failed rule does not end the
            // search by itself.
            do
            {
                int num = -1;
                int num2 = -1;
                for (int i = 0; i < cardList.Count; i++)
                {
                    if (cardList[i] != null && !IsSelectCard(list, cardList[i]) && cardList[i].GetCardData().GetLevel().m_Value > num)
                    {
                        num = cardList[i].GetCardData().GetLevel().m_Value;
                        num2 = i;
                    }
                }

                // Stopping at level 5 or below hands the choice to the duplicate-level rule. The
                // -1 start value also lands here when no unpicked card remains.
                if (num <= 5)
                {
                    flag = false;
                }
                else if (num2 >= 0)
                {
                    list.Add(cardList[num2]);
                }
                else
                {
                    flag = false;
                }

                if (!flag)
                {
                    flag = true;
                    List<Card> list2 = new List<Card>();
                    for (int j = 0; j < cardList.Count; j++)
                    {
                        // A card qualifies only if another unpicked card has the same level. The
                        // count excludes cards already picked, so a pair is broken once one of
                        // them is chosen.
                        if (cardList[j] != null && !IsSelectCard(list, cardList[j]) && !IsSelectCard(list2, cardList[j]) && GetSmaeLvlCount(cardList, cardList[j].GetCardData().GetLevel().m_Value, list) > 1)
                        {
                            list2.Add(cardList[j]);
                        }
                    }

                    // The duplicate rule needs at least two candidates. Among cards at the lowest
                    // level, a magic card with lower rarity wins, then a weapon, and the 99
                    // sentinels mean "no magic or weapon seen yet".
                    if (list2.Count >= 2)
                    {
                        int num3 = 99;
                        int num4 = -1;
                        int num5 = 99;
                        int num6 = 99;
                        int num7 = 99;
                        for (int k = 0; k < list2.Count; k++)
                        {
                            if (list2[k] != null)
                            {
                                if (list2[k].GetCardData().GetLevel().m_Value < num3)
                                {
                                    num3 = list2[k].GetCardData().GetLevel().m_Value;
                                    num4 = k;
                                }
                                else if (list2[k].GetCardData().GetLevel().m_Value == num3)
                                {
                                    if (list2[k].GetCardData().IsMagic())
                                    {
                                        if (list2[k].GetCardData().GetRarity() < num5)
                                        {
                                            num5 = list2[k].GetCardData().GetRarity();
                                            num4 = k;
                                        }
                                    }
                                    else if (list2[k].GetCardData().IsWeapon())
                                    {
                                        if (num5 == 99 && list2[k].GetCardData().GetRarity() < num6)
                                        {
                                            num6 = list2[k].GetCardData().GetRarity();
                                            num4 = k;
                                        }
                                    }
                                    else if (list2[k].GetCardData().GetType() == ECardType.Creature && num5 == 99 && num6 == 99 && list2[k].GetCardData().GetRarity() < num7)
                                    {
                                        num7 = list2[k].GetCardData().GetRarity();
                                        num2 = k;
                                    }
                                }
                            }
                        }

                        if (num4 >= 0)
                        {
                            list.Add(list2[num4]);
                        }
                        else
                        {
                            flag = false;
                        }
                    }
                    else
                    {
                        flag = false;
                    }
                }
            }
            while (flag && list.Count < 2);
            return list;
        }

        /// <summary>
        /// Runs after a delay, so it rechecks that the deal table is still open with nothing
        /// selected; a player who has already chosen gets no hint.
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
                        GameObject gameObject = GuideMgr.GetInstance().ShowMsgTipOnTransPos(cards[j].GetTransform(), "GuideUseSkillSed", new Vector3(0f, 0f, 0f), "");
                        // The tip object is named after the serial id so it can be found for that
                        // card.
                        gameObject.name = string.Concat(recommondCard[i].m_SerialId);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Runs as the last card's action callback: it marks every hand model as entered and hides
        /// hand text, then completes the deal behaviour.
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
        /// Rebuilds a fighter's hand models from the deal or redeal argument and plays their entry.
        /// It finishes through SetHandCardZoneEnterModels once the last card's queued actions have
        /// run.
        /// </summary>
        public void RunHandCardEnterZoneAction(object fighterObj)
        {
            Fighter fighter = fighterObj as Fighter;
            CardZone handZone = fighter.m_HandZone;
            Card card = null;

            DealHandCardsBhvArg dealHandCardsBhvArg = m_Args as DealHandCardsBhvArg;
            DealHandCardsResultBhvArg dealHandCardsResultBhvArg = m_Args as DealHandCardsResultBhvArg;
            List<Card> list = new List<Card>();
            int num = 0;
            if (dealHandCardsBhvArg != null)
            {
                list = dealHandCardsBhvArg.m_Cards;
                num = dealHandCardsBhvArg.m_InitedNum;
            }

            if (dealHandCardsResultBhvArg != null)
            {
                list = dealHandCardsResultBhvArg.m_Cards;
                num = dealHandCardsResultBhvArg.m_InitedNum;
                foreach (Card delCard in dealHandCardsResultBhvArg.m_DelCards)
                {
                    if (delCard.GetGameObject() != null)
                    {
                        delCard.GetGameObject().SetActive(value: false);
                    }
                }
            }

            // The opponent's hidden hand is padded or trimmed so the model list holds exactly the
            // initial count. For example, with 3 known cards and 5 expected, two dummies are
            // created; with 6 known and 5 expected, the oldest entry is dropped, and it is
            // destroyed if it is a dummy.
            if (!handZone.m_IsLocalFighterCanSee)
            {
                foreach (Card cardModel2 in handZone.m_CardModels)
                {
                    // Existing models are appended only until the list reaches the initial count,
                    // so real models are reused before any dummy is made.
                    if (list.Count >= num)
                    {
                        break;
                    }

                    if (!list.Contains(cardModel2))
                    {
                        list.Add(cardModel2);
                    }
                }

                int num2 = list.Count - num;
                if (num2 > 0)
                {
                    for (int i = 0; i < num2; i++)
                    {
                        Card card2 = list[0];
                        list.RemoveAt(0);
                        if (card2 != null && card2.m_RenderType == ECardRenderType.Dummy)
                        {
                            Object.Destroy(card2.GetGameObject());
                        }
                    }
                }

                if (num2 < 0)
                {
                    for (int j = 0; j < -num2; j++)
                    {
                        Card card3 = MoveCard.CreateDummyCard(null, handZone);
                        card3.GetGameObject().SetActive(value: true);
                        list.Add(card3);
                    }
                }
            }

            // Every old model is hidden, and dummies no longer in the new list are destroyed. Both
            // model lists are then cleared and rebuilt from the list, so a card is never left
            // registered twice.
            foreach (Card cardModel in handZone.m_CardModels)
            {
                cardModel.GetGameObject().SetActive(value: false);
                if (!list.Contains(cardModel) && cardModel != null && cardModel.m_RenderType == ECardRenderType.Dummy)
                {
                    Object.Destroy(cardModel.GetGameObject());
                }
            }

            handZone.m_CardModels.Clear();
            foreach (Card enteredCardModel in handZone.m_EnteredCardModels)
            {
                enteredCardModel.GetGameObject().SetActive(value: false);
                if (!list.Contains(enteredCardModel) && enteredCardModel != null && enteredCardModel.m_RenderType == ECardRenderType.Dummy)
                {
                    Object.Destroy(enteredCardModel.GetGameObject());
                }
            }

            handZone.m_EnteredCardModels.Clear();
            if (fighter == Scene.Get().GetLocalFighter())
            {
                // Cards that go to the hand are taken off the open deal table, and the rest are
                // recentred. The snapshot is taken before removal, so the recentring uses the
                // table's original card set.
                ChooseTable chooseTable = Scene.Get().m_GameScene.m_ChooseTable;
                if (chooseTable.IsActived() && (chooseTable.m_BhvType == BhvArgType.DealHandCards || chooseTable.m_BhvType == BhvArgType.DealHandCardsResult))
                {
                    List<Card> list2 = new List<Card>();
                    list2.InsertRange(0, chooseTable.m_Cards);
                    foreach (Card item in list)
                    {
                        chooseTable.RemoveCard(item, false, false);
                    }

                    chooseTable.MoveToScreenCenter(list2);
                }

                if (chooseTable.m_BhvType != BhvArgType.DealHandCards && chooseTable.m_BhvType != BhvArgType.DealHandCardsResult)
                {
                    chooseTable.CloseTable();
                }
            }

            // Only the last non-null card gets the completion callback. If the list is empty,
            // completion is immediate below, so the behaviour cannot hang waiting for a card
            // action.
            foreach (Card item2 in list)
            {
                if (item2 != null)
                {
                    handZone.AddCardModel(item2);
                    card = item2;
                    Scene.Get().DebugCard(fighter.m_FighterIndex + " 初始化的手牌 ", item2);
                    // Hand text is hidden only when no choose table is open; while the table shows
                    // the cards, their text must stay visible.
                    if (!Scene.Get().m_GameScene.m_ChooseTable.IsActived() && item2 != null && item2.GetCardRender() != null)
                    {
                        item2.GetCardRender().HidenTextInHand(isHid: true);
                    }
                }
            }
            CardZoneLayout.RefreshCardZone(handZone, null, refreshENtryCardModel: true);
            if (card != null)
            {
                CardAction cardAction = CardAction.CreateCallBackFun();
                cardAction.m_CallBackFun1 += SetHandCardZoneEnterModels;
                cardAction.m_CallFunArg1 = fighter;
                card.PushAction(cardAction);
            }
            else
            {
                OnCompleted();
            }
        }

        /// <summary>
        /// Sends request 1036 with the count of selected cards and then their serial ids, in table
        /// order. The count is written before the ids, so both loops must use the same selection
        /// test.
        /// </summary>
        public void OnClientDealRequest(List<Card> cards)
        {
            Packet packet = Scene.Get().m_GameConn.BeginWritePacket(1036);
            ushort num = 0;
            foreach (Card card in cards)
            {
                if (card.m_State == Card.EState.Seled)
                {
                    num++;
                }
            }

            packet.Write(num);
            foreach (Card card2 in cards)
            {
                if (card2.m_State == Card.EState.Seled)
                {
                    packet.Write(card2.m_SerialId);
                }
            }

            Scene.Get().m_GameConn.EndPacket();
            ChooseTable chooseTable = Scene.Get().m_GameScene.m_ChooseTable;
            // Buttons are disabled after sending, so a second confirm cannot send a duplicate
            // request.
            chooseTable.EnableConfirmBtn(enable: false);
            chooseTable.EnableCancelBtn(enable: false);
            JsonData jsonData = new JsonData();
            jsonData["fun"] = "RecordDupAction_DealHandEnd";
            jsonData["arg"] = 0.ToString();
            MainMonoBehaviour.s_MainCamera.SendMessage("OnCallLuaFunWithArg", JsonMapper.ToJson(jsonData));
        }

        /// <summary>
        /// Redeal result: the replaced cards fly back to the library, then
        /// DealCardsAfterEnterLibZone brings in the new ones.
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
            // With no cards changed, the hand is simply laid out. The exception is the local
            // fighter in Re_Init mode, whose hand was already placed during the deal.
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

            bool flag = dealHandCardsReslt.m_Fighter == Scene.Get().GetLocalFighter();
            List<Card> list = handZoneModel.m_CardModels;
            // For the local fighter with an open table, the table's cards are the source and the
            // table is retagged as a result table, so later closing checks match this behaviour.
            if (flag && chooseTable.IsActived())
            {
                list = chooseTable.m_Cards;
                chooseTable.m_BhvType = m_Args.GetAType();
            }
            Card card = null;
            // When the server sends only a count, the first N cards of the current list are
            // treated as the replaced ones, which assumes the list holds at least that many.
            if (dealHandCardsReslt.m_DelCards.Count == 0)
            {
                for (int i = 0; i < dealHandCardsReslt.m_NumChanged; i++)
                {
                    dealHandCardsReslt.m_DelCards.Add(list[i]);
                }
            }

            foreach (Card item in list)
            {
                if (item != null && dealHandCardsReslt.m_DelCards.Contains(item))
                {
                    CardAction cardAction = CardAction.CreateMoveTo(dealHandCardsReslt.m_Fighter.m_LibraryZone.m_Transform, 0.5f, isBlack: false);
                    item.PushAction(cardAction);
                    card = item;
                }
            }

            foreach (Card delCard in dealHandCardsReslt.m_DelCards)
            {
                if (flag)
                {
                    chooseTable.RemoveCard(delCard, false, false);
                }

                handZoneModel.RemoveCardModel(delCard);
            }

            if (card != null)
            {
                CardAction cardAction2 = CardAction.CreateCallBackFun();
                cardAction2.m_CallBackFun += DealCardsAfterEnterLibZone;
                card.PushAction(cardAction2);
                LogUtil.Log("换掉桌面的牌，移到卡堆");
            }
            else
            {
                RunHandCardEnterZoneAction(dealHandCardsReslt.m_Fighter);
            }
        }

        public void DealCardsAfterEnterLibZone()
        {
            DealHandCardsResultBhvArg dealHandCardsReslt = m_Args as DealHandCardsResultBhvArg;
            CardZone handZone = dealHandCardsReslt.m_Fighter.m_HandZone;
            bool flag = dealHandCardsReslt.m_Fighter == Scene.Get().GetLocalFighter();
            ChooseTable chooseTable = Scene.Get().m_GameScene.m_ChooseTable;
            foreach (Card delCard in dealHandCardsReslt.m_DelCards)
            {
                delCard.GetGameObject().SetActive(value: false);
            }

            Card card = null;
            // Hidden redeals carry no card identities, so one dummy per changed card is created to
            // animate the draw.
            if (dealHandCardsReslt.m_NewCards.Count == 0)
            {
                for (int i = 0; i < dealHandCardsReslt.m_NumChanged; i++)
                {
                    Card card2 = MoveCard.CreateDummyCard(null, handZone);
                    card2.GetGameObject().SetActive(value: true);
                    dealHandCardsReslt.m_NewCards.Add(card2);
                }
            }
            if (flag)
            {
                foreach (Card newCard in dealHandCardsReslt.m_NewCards)
                {
                    if (newCard != null)
                    {
                        Transform parent = dealHandCardsReslt.m_Fighter.m_LibraryZone.m_Transform;
                        newCard.PushAction(CardAction.CreateInitPos(parent, new Vector3(0f, 0f, 0f), !handZone.m_IsLocalFighterCanSee));
                        chooseTable.AppendToEmptySlot(newCard, BhvArgType.DealHandCards);
                        handZone.AddCardModel(newCard);
                        newCard.GetGameObject().SetActive(value: true);
                        card = newCard;
                    }
                }
                // The table now holds the final hand in order; it is copied into m_Cards so the
                // hand rebuild uses the table's order.
                dealHandCardsReslt.m_Cards.Clear();
                dealHandCardsReslt.m_Cards.InsertRange(0, chooseTable.m_Cards);
                chooseTable.AllCardsEntryFinished();
                if (card != null)
                {
                    // Holds the new cards on screen for 1.5 s before they move into the hand.
                    card.PushAction(CardAction.CreateDelayTime(1.5f));
                    CardAction cardAction = CardAction.CreateCallBackFun();
                    cardAction.m_CallBackFun1 += RunHandCardEnterZoneAction;
                    cardAction.m_CallFunArg1 = dealHandCardsReslt.m_Fighter;
                    card.PushAction(cardAction);
                    LogUtil.Log("展示新换的牌");
                }
                else
                {
                    RunHandCardEnterZoneAction(dealHandCardsReslt.m_Fighter);
                }
            }
            else
            {
                foreach (Card newCard2 in dealHandCardsReslt.m_NewCards)
                {
                    handZone.AddCardModel(newCard2);
                    newCard2.GetGameObject().SetActive(value: true);
                    Transform parent2 = dealHandCardsReslt.m_Fighter.m_LibraryZone.m_Transform;
                    newCard2.PushAction(CardAction.CreateInitPos(parent2, new Vector3(0f, 0f, 0f), !handZone.m_IsLocalFighterCanSee));
                    CardAction cardAction2 = CardAction.CreateMoveTo(dealHandCardsReslt.m_Fighter.m_HandZone.m_Transform, 0.5f, isBlack: false);
                    newCard2.PushAction(cardAction2);
                    card = newCard2;
                }
                if (card != null)
                {
                    CardAction cardAction3 = CardAction.CreateCallBackFun();
                    cardAction3.m_CallBackFun1 += RunHandCardEnterZoneAction;
                    cardAction3.m_CallFunArg1 = dealHandCardsReslt.m_Fighter;
                    card.PushAction(cardAction3);
                }
                else
                {
                    RunHandCardEnterZoneAction(dealHandCardsReslt.m_Fighter);
                }
            }
        }

        /// <summary>
        /// A new action step resets the idle timer for the local player. Completion happens at 0.5
        /// s, after counting starts, and the turn button is shown at 2 s.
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
                MessageBox.ShowUpTipString("双方都没有手牌\n自动多补充一张");
            }

            // Skill buttons show only during the local player's turn; sleep and ability effects
            // refresh for both fighters.
            Scene.Get().GetLocalFighter().ShowAllCardSkillBtn(Scene.Get().GetActiveFighter() == Scene.Get().GetLocalFighter());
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
        /// Weapon objects are reparented out of the creature's weapon nodes before it leaves the
        /// battle zone, so they are not carried along or destroyed with it. The children are
        /// collected first because reparenting changes the child indices.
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
                        Transform[] array = new Transform[weaponNode.transform.childCount];
                        for (int j = 0; j < weaponNode.transform.childCount; j++)
                        {
                            array[j] = weaponNode.transform.GetChild(j);
                        }
                        for (int k = 0; k < array.Length; k++)
                        {
                            Transform transform = array[k];
                            if (transform != null && transform.gameObject.name.Contains("Card"))
                            {
                                transform.SetParent(creatureCard.GetCardRender().GetObject().transform.parent, worldPositionStays: true);
                                LogUtil.Log("TTTTTooooooRRRRRRRRemove Weapon Node " + i);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Plays a card move: it takes the move lock, adds skill visuals and death or equip
        /// effects, runs MoveCard.Move, then waits for the card's queued actions.
        /// </summary>
        private void ActiveMoveCard()
        {
            MoveCardBhvArg moveCardBhvArg = (MoveCardBhvArg)m_Args;
            if (moveCardBhvArg.m_Card != null)
            {
                // A card already mid-move defers this behaviour: it is marked inactive rather than
                // completed, so it can be activated again once the earlier move ends.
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

            // Leaving battle for any zone except the hand plays destruction: weapons show the kill
            // effect, and creatures show a death effect with sound plus 0.4 s.
            if (moveCardBhvArg.m_FromZone.GetCardZoneType() == ECardZone.Battle && moveCardBhvArg.m_ToZone.GetCardZoneType() != ECardZone.Battle && moveCardBhvArg.m_ToZone.GetCardZoneType() != ECardZone.Hand)
            {
                if (moveCardBhvArg.m_Card.GetCardData().GetType() == ECardType.CreatureWeapon || moveCardBhvArg.m_Card.GetCardData().GetType() == ECardType.HeroWeapon)
                {
                    moveCardBhvArg.m_Card.PushAction(CardAction.CreateShowEffect(ParticleConfig.ParticleType_KillEquip, isShow: true));
                }
                else
                {
                    CardAction cardAction = CardAction.CreateCallBackFun();
                    cardAction.m_CallBackFun = delegate
                    {
                        SoundPlayMgr.GetInstance().PlayEffect("siwang_guaiwu");
                        ParticleSystemMgr.ShowEffect(moveCardBhvArg.m_Card.GetGameObject().transform.parent, ParticleConfig.ParticleType_CreatureDead, true, 0f, 0f);
                    };
                    moveCardBhvArg.m_Card.PushAction(cardAction);
                    moveCardBhvArg.m_Card.PushAction(CardAction.CreateDelayTime(0.4f));
                }
            }

            if (moveCardBhvArg.m_ToZone != null && moveCardBhvArg.m_ToZone.GetCardZoneType() == ECardZone.Mana && moveCardBhvArg.m_ToZone.GetFighter() == Scene.Get().GetOpponentFighter() && Scene.Get() != null && Scene.Get().m_GameScene != null)
            {
                Scene.Get().m_GameScene.ShowXLT_Anim(isOpen: true, addMana: false);
            }

            if (moveCardBhvArg.m_ToZone != null && moveCardBhvArg.m_ToZone.GetCardZoneType() != ECardZone.Battle && moveCardBhvArg.m_Card != null && moveCardBhvArg.m_Card.GetCardRender() != null)
            {
                UiUtil.SafeDeleteObject(moveCardBhvArg.m_Card.GetCardRender().m_previewEffect);
            }
            // MoveCard.Move may create the card when the argument had none; the result is stored
            // so AfterOnCompleted works on the same card.
            Card card = MoveCard.Move(moveCardBhvArg.m_Card, moveCardBhvArg.m_FromZone, moveCardBhvArg.m_ToZone, moveCardBhvArg.m_MoveCardArg);
            if (moveCardBhvArg.m_Card == null)
            {
                moveCardBhvArg.m_Card = card;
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

                Transform transform = moveCardBhvArg.m_ToZone.m_Transform.Find("mask");
                if ((bool)transform)
                {
                    transform.gameObject.SetActive(moveCardBhvArg.m_ToZone.m_Transform.childCount > 1);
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
                Scene.Get().m_GameScene.AddUI_LibraryNum(moveCardBhvArg.m_FromZone == Scene.Get().GetOpponentFighter().m_LibraryZone, -1);
            }

            if (moveCardBhvArg.m_FromZone != null && moveCardBhvArg.m_ToZone != null && moveCardBhvArg.m_FromZone.GetCardZoneType() != ECardZone.Battle && moveCardBhvArg.m_ToZone.GetCardZoneType() == ECardZone.Battle)
            {
                CardAction cardAction2 = CardAction.CreateCallBackFun();
                cardAction2.m_CallBackFun1 += delegate
                {
                    if (moveCardBhvArg.m_Card.ToCreatureCard() != null)
                    {
                        SoundPlayMgr.GetInstance().PlayEffect("jinchang");
                    }

                    // Bit 2 of the special flag selects the token entry effect; the normal effect
                    // is skipped if one is already playing.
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
                moveCardBhvArg.m_Card.PushAction(cardAction2);
                string text = "";
                float delayTime = 0f;
                if (CreatureCardTalk.GetInstance().ShowTalk(moveCardBhvArg.m_Card, ref text, ref delayTime))
                {
                    moveCardBhvArg.m_Card.PushAction(CardAction.CreateCreatureCardTalk(text));
                    if (delayTime > 0.001f)
                    {
                        moveCardBhvArg.m_Card.PushAction(CardAction.CreateDelayTime(delayTime));
                    }
                }
            }

            // Without an action handler, nothing would run the completion action, so completion is
            // immediate.
            if (card != null && card.GetActionHandler() != null)
            {
                // When a shown opponent card listed in the guide goes from hand to stack, 0.5 s is
                // added so the guide tip can appear.
                if (card.GetOwner() != Scene.Get().GetLocalFighter() && Player.m_LocalPlayer.m_Guide != null && Player.m_LocalPlayer.m_Guide.HasGuide(EGuideType.ShowCardsTips) && moveCardBhvArg.m_FromZone.GetCardZoneType() == ECardZone.Hand && moveCardBhvArg.m_ToZone.GetCardZoneType() == ECardZone.Stack)
                {
                    bool flag = false;
                    for (int i = 0; i < Player.m_LocalPlayer.m_Guide.m_ShowCards.Count; i++)
                    {
                        if (Player.m_LocalPlayer.m_Guide.m_ShowCards[i] == card.GetCardData().GetId())
                        {
                            flag = true;
                            break;
                        }
                    }
                    if (flag)
                    {
                        card.PushAction(CardAction.CreateDelayTime(0.5f));
                    }
                }

                // Magic on the stack is held 1 s so it can be read.
                if (moveCardBhvArg.m_ToZone.GetCardZoneType() == ECardZone.Stack && card.GetCardData() != null && card.GetCardData().IsMagic())
                {
                    card.PushAction(CardAction.CreateDelayTime(1f));
                }

                PushCompleteFun(card);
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
        /// An attack blocks the defender, plays the attack, then releases the defender. Without a
        /// caster or a blocker, completion is immediate.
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

            CardAction cardAction = CardAction.Create(ECardAct.Block, 0f);
            cardAction.m_BhvArg = m_Args;
            blockCard.PushAction(cardAction);
            CardAction cardAction2 = CardAction.Create(ECardAct.ATTACK, 0f);
            cardAction2.m_BhvArg = attackArg;
            castCard.PushAction(cardAction2);
            CardAction cardAction3 = CardAction.CreateCallBackFun();
            cardAction3.m_CallBackFun1 += UnBlockAtkedCard;
            cardAction3.m_CallFunArg1 = attackArg;
            castCard.PushAction(cardAction3);
            PushCompleteFun(castCard);
            // Under a multi-attack buff the attacker stays forward; ActiveAtkEnd returns it to its
            // slot later.
            if (!attackArg.m_HasMulitAttackBuff)
            {
                CardAction cardAction4 = CardAction.CreateMoveTo(castCard.GetTransform().parent, 0.1f, isBlack: false);
                castCard.PushAction(cardAction4);
            }
        }

        /// <summary>
        /// Returns the attacker to its parent slot in 0.1 s. A card not found by serial id is
        /// ignored.
        /// </summary>
        public void ActiveAtkEnd()
        {
            AttackEnd atkedEnd = (AttackEnd)m_Args;
            Card cardBySerialId = Scene.Get().GetCardBySerialId(atkedEnd.m_CastCardId);
            if (cardBySerialId != null)
            {
                CardAction cardAction = CardAction.CreateMoveTo(cardBySerialId.GetTransform().parent, 0.1f, isBlack: false);
                cardBySerialId.PushAction(cardAction);
            }
            OnCompleted();
        }

        /// <summary>
        /// Shows a damage number when the skill has a damage effect; otherwise it applies the
        /// update directly.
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
        /// Releases the blocks set in createSkillAction. The argument type follows m_BhvType, so it
        /// must be the same argument object this behaviour holds.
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
        /// Applies a property change. Type 0 with skill info may be handled entirely by
        /// createSkillAction; other types add caster-specific effects first, then the update
        /// itself.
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
                    // Hero trigger skills start 0.3 s later, and their damage shows at 0.4 s
                    // instead of 0.5 s.
                    if (infor.m_CasterCard.m_isHero && infor.m_SkillData.m_SkillType == ESkillType.Trigger)
                    {
                        proptUpdateArg.m_Card.PushAction(CardAction.CreateDelayTime(0.3f));
                    }

                    if (proptUpdateArg.m_ProptType == CardProptType.Xiuwei)
                    {
                        // The effect is rotated 180 degrees for the opponent's side and only plays
                        // on a loss or a zero change.
                        float num = (proptUpdateArg.m_Card.GetControler() == Scene.Get().GetLocalFighter()) ? 0f : 180f;
                        if (proptUpdateArg.m_DelVal <= 0)
                        {
                            ParticleSystemMgr.ShowEffect(proptUpdateArg.m_Card.GetControler().m_HeroCard.GetTransform(), ParticleConfig.ParticleType_XiuweiDel, true, num, 0f);
                        }
                    }
                    else if (proptUpdateArg.m_ProptType == CardProptType.AtkPower)
                    {
                        Card card = infor.m_CasterCard;
                        Card dest = proptUpdateArg.m_Card;
                        if (card != null && dest != null)
                        {
                            if ((card.GetGameObject() != null && card.GetGameObject().activeInHierarchy) || (dest.GetGameObject() != null && dest.GetGameObject().activeInHierarchy))
                            {
                                if (ParticleSystemMgr.HasBigSkillEffect(card) && m_BhvType == BhvArgType.ProptUpdate)
                                {
                                    ParticleSystemMgr.BigSkillEffect data = ParticleSystemMgr.m_BigSkillEffects[(ushort)card.GetCardData().GetId()];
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
        /// Queues the skill visuals between caster and target. Returns true when this method took
        /// over the visual handling; false means there was no target or caster, and the caller
        /// plays the plain update.
        /// </summary>
        private bool createSkillAction(Card target, SkillPacketInfo skillInfor)
        {
            if (target == null)
            {
                return false;
            }

            if (skillInfor != null && skillInfor.m_CasterCard != null)
            {
                Card card = skillInfor.m_CasterCard;
                Card card2 = target;
                if (card != null && card2 != null)
                {
                    // If either card is off screen, only the target's damage figure is shown, and
                    // only for property updates where the target is visible; no projectile is
                    // sent.
                    if (card.GetGameObject() == null || !card.GetGameObject().activeInHierarchy || card2.GetGameObject() == null || !card2.GetGameObject().activeInHierarchy)
                    {
                        if (m_BhvType == BhvArgType.ProptUpdate)
                        {
                            ProptUpdateArg arg0 = (ProptUpdateArg)m_Args;
                            if (card2.GetGameObject() != null && card2.GetGameObject().activeInHierarchy)
                            {
                                PlaySkillAtkEfts(arg0);
                            }
                        }

                        return true;
                    }

                    // Cards with a big skill effect get only the hit effect, an optional delay and
                    // the damage figure on the target; the flight itself is driven by
                    // ShowBigSkillEffect.
                    if (ParticleSystemMgr.HasBigSkillEffect(card))
                    {
                        if (m_BhvType == BhvArgType.ProptUpdate)
                        {
                            ParticleSystemMgr.BigSkillEffect data = ParticleSystemMgr.m_BigSkillEffects[(ushort)card.GetCardData().GetId()];
                            CardAction cardAction = CardAction.CreateCallBackFun();
                            cardAction.m_CallBackFun = delegate
                            {
                                ParticleSystemMgr.ShowEffect(card2.GetTransform(), data.m_hitEfffectName, true, 0f, 0f);
                            };
                            card2.PushAction(cardAction);
                            if (data.m_HitDelayShowDamageTime > 0.001f)
                            {
                                card2.PushAction(CardAction.CreateDelayTime(data.m_HitDelayShowDamageTime));
                            }
                            ProptUpdateArg arg = (ProptUpdateArg)m_Args;
                            CardAction cardAction2 = CardAction.CreateCallBackFun();
                            cardAction2.m_CallBackFun1 += PlaySkillAtkEfts;
                            cardAction2.m_CallFunArg1 = arg;
                            card2.PushAction(cardAction2);
                            // An extra 0.5 s lets a dying creature's damage show before it leaves.
                            if (card2.ToCreatureCard() != null && card2.ToCreatureCard().IsDead())
                            {
                                card2.PushAction(CardAction.CreateDelayTime(0.5f));
                            }
                        }

                        return true;
                    }

                    // Checked before the block is pushed, so a skill attack already queued on the
                    // target for this resolve is not doubled.
                    bool hasAction = card2.GetActionHandler().FindActionByRsolveId(skillInfor.m_ResolveSerialId);
                    CardAction cardAction4 = CardAction.Create(ECardAct.Block, 0f);
                    cardAction4.m_BhvArg = m_Args;
                    card2.PushAction(cardAction4);
                    float delayTime = 0.5f;
                    if (skillInfor.m_CasterCard.m_isHero && skillInfor.m_SkillData.m_SkillType == ESkillType.Trigger)
                    {
                        delayTime = 0.4f;
                    }
                    // With a one-bullet effect, several targets share one projectile: the attack
                    // is queued on the caster only if it is not already there for this resolve.
                    if (ParticleSystemMgr.IsSkillBulletEffectOnlyOne(card, card2, skillInfor))
                    {
                        if (!card.GetActionHandler().FindSkillActionByRsolveId(skillInfor.m_ResolveSerialId))
                        {
                            CardAction cardAction6 = CardAction.CreateSkillAttack(target, skillInfor, delayTime);
                            card.PushAction(cardAction6);
                        }

                        if (m_BhvType == BhvArgType.ProptUpdate)
                        {
                            ProptUpdateArg arg2 = (ProptUpdateArg)m_Args;
                            CardAction cardAction7 = CardAction.CreateCallBackFun();
                            cardAction7.m_CallBackFun1 += PlaySkillAtkEfts;
                            cardAction7.m_CallFunArg1 = arg2;
                            card.PushAction(cardAction7);
                            if (card2.ToCreatureCard() != null && card2.ToCreatureCard().IsDead())
                            {
                                card.PushAction(CardAction.CreateDelayTime(0.5f));
                            }
                        }

                        CardAction cardAction9 = CardAction.CreateCallBackFun();
                        cardAction9.m_CallBackFun1 += UnBlockSkillAtkCard;
                        cardAction9.m_CallFunArg1 = m_Args;
                        card.PushAction(cardAction9);
                    }
                    else
                    {
                        // Otherwise the caster is blocked, and its attack, damage and unblock run
                        // as one sequence, so the steps cannot interleave with other queued
                        // actions.
                        CardAction cardAction10 = CardAction.Create(ECardAct.Block, 0f);
                        cardAction10.m_BhvArg = m_Args;
                        card.PushAction(cardAction10);
                        List<CardAction> list = new List<CardAction>();
                        if (!hasAction)
                        {
                            CardAction item = CardAction.CreateSkillAttack(target, skillInfor, delayTime);
                            list.Add(item);
                        }

                        if (m_BhvType == BhvArgType.ProptUpdate)
                        {
                            ProptUpdateArg arg3 = (ProptUpdateArg)m_Args;
                            CardAction cardAction11 = CardAction.CreateCallBackFun();
                            cardAction11.m_CallBackFun1 += PlaySkillAtkEfts;
                            cardAction11.m_CallFunArg1 = arg3;
                            list.Add(cardAction11);
                            if (card2.ToCreatureCard() != null && card2.ToCreatureCard().IsDead())
                            {
                                list.Add(CardAction.CreateDelayTime(0.5f));
                            }
                        }

                        CardAction cardAction13 = CardAction.CreateCallBackFun();
                        cardAction13.m_CallBackFun1 += UnBlockSkillAtkCard;
                        cardAction13.m_CallFunArg1 = m_Args;
                        list.Add(cardAction13);
                        card.GetActionHandler().RunAction(CardAction.CreateSequeue(list));
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Swaps two cards' slots: models first, then both enter animations of 0.6 s. Completion
        /// waits on the first card only.
        /// </summary>
        private void ActiveSwapSlot()
        {
            if (Player.GetLocalPlayer().m_DupScene.m_CurLevelId == 1501 && Scene.Get().m_TurnCount == 7)
            {
                GuideMgr.GetInstance().ClearGuideObjects();
            }

            SwapSlotBhvArg swapSlotBhvArg = (SwapSlotBhvArg)m_Args;
            Card card = swapSlotBhvArg.m_Card1;
            Card card2 = swapSlotBhvArg.m_Card2;
            CardZone zone = swapSlotBhvArg.m_Zone1;
            CardZone zone2 = swapSlotBhvArg.m_Zone2;
            zone.RemoveCardModel(card);
            zone2.RemoveCardModel(card2);

            zone.AddCardModel(card2, swapSlotBhvArg.m_Slot1);
            zone2.AddCardModel(card, swapSlotBhvArg.m_Slot2);

            card.GetActionHandler().PushAction(CardAction.CreateEnterZone(0.6f, zone2, swapSlotBhvArg.m_Slot2));
            card2.GetActionHandler().PushAction(CardAction.CreateEnterZone(0.6f, zone, swapSlotBhvArg.m_Slot1));
            PushCompleteFun(card);
            if (card.GetCardRender() != null)
            {
                card.GetCardRender().ShowEffectOwnerUserNotSame(zone);
            }

            if (card2.GetCardRender() != null)
            {
                card2.GetCardRender().ShowEffectOwnerUserNotSame(zone2);
            }
        }

        /// <summary>
        /// Completion follows the last card's queue, assuming all moves end together. The
        /// m_MoveToSlots entries pair with m_MoveCards by index.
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
        /// A local search hands control to the skill-argument flow; an opponent search only shows a
        /// waiting tip.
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
        /// Sends request 1083 with the resolve id, the caster serial, the count and the serials in
        /// the chosen order. Watch mode sends nothing but still closes the table.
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
                        ctable.m_ResonStr = arg.m_SkillInfor.m_CasterCard.GetCardData().GetName() + " 效果";
                    }
                    foreach (Card card2 in arg.m_Cards)
                    {
                        card2.GetGameObject().SetActive(value: true);
                        ctable.PushCard(card2);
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
        /// Sends request 1085 with the resolve and caster ids, refreshes the viewed zone, then
        /// completes.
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
                    foreach (Card card2 in arg.m_Cards)
                    {
                        card2.GetGameObject().SetActive(value: true);
                        ctable.PushCard(card2);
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
        /// Sends only when exactly m_Count cards are selected; otherwise it shows a tip and keeps
        /// the table open.
        /// </summary>
        public void OnClientDiscardResult(List<Card> cards)
        {
            DiscardCardBhvArg discardCardBhvArg = (DiscardCardBhvArg)m_Args;
            uint num = 0u;
            foreach (Card card in cards)
            {
                if (card.m_State == Card.EState.Seled)
                {
                    num++;
                }
            }

            if (num == discardCardBhvArg.m_Count)
            {
                if (!Scene.Get().m_IsWatchMode)
                {
                    Packet packet = SceneMgr.GetConn().BeginWritePacket(1089);
                    packet.Write((ushort)discardCardBhvArg.m_Count);
                    foreach (Card card2 in cards)
                    {
                        if (card2.m_State == Card.EState.Seled)
                        {
                            packet.Write(card2.m_SerialId);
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
        /// Without a skill source, the discard is for a hand over the limit; every hand card is
        /// offered.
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
                    foreach (Card cardModel2 in Scene.Get().GetLocalFighter().m_HandZone.m_Cards)
                    {
                        cardModel2.GetGameObject().SetActive(value: true);
                        ctable.PushCard(cardModel2);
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

        public void RefreshArgsAndWeapons(object aarg)
        {
            // Completion is signalled before the weapons are re-attached and the stack arrows
            // redrawn. The work below runs after the behaviour has already been marked complete.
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
                foreach (Card card2 in refreshCardZoneBhvArg.m_Zone.m_Cards)
                {
                    if (card2 != null && card2.m_SerialId > 0)
                    {
                        MoveCardArg moveCardArg = (MoveCardArg)refreshCardZoneBhvArg.m_MoveArgs[card2.m_SerialId];
                        if (moveCardArg != null)
                        {
                            card2.GetCardRender().ShowArrow(isShow: true, refreshCardZoneBhvArg.m_Zone, moveCardArg);
                            MoveCard.ShowStackCardTips(card2, moveCardArg);
                        }
                    }
                }
            }
        }

        private void ActiveRefreshZone()
        {
            RefreshCardZoneBhvArg refreshCardZoneBhvArg = (RefreshCardZoneBhvArg)m_Args;
            Card card = null;
            // During the initial deal the local hand is driven by the deal or redeal flow;
            // refreshing it here before the fighter has redealt would redraw cards the choose
            // table still owns.
            if (refreshCardZoneBhvArg.m_Zone == Scene.Get().GetLocalFighter().m_HandZone && !Scene.Get().m_IsWatchMode && Scene.Get().m_SceneState == ESceneState.Deal && !refreshCardZoneBhvArg.m_Zone.m_Fighter.m_HasRedeal)
            {
                OnCompleted();
                return;
            }

            foreach (Card cardModel in refreshCardZoneBhvArg.m_Zone.m_CardModels.ToArray())
            {
                if (cardModel != null)
                {
                    cardModel.GetGameObject().SetActive(value: true);
                    refreshCardZoneBhvArg.m_Zone.AddCardModel(cardModel, refreshCardZoneBhvArg.m_Zone.GetCardPosId(cardModel));
                    refreshCardZoneBhvArg.m_Zone.AddEnteredCardModel(cardModel);
                    card = cardModel;
                }
            }

            CardZoneLayout.RefreshCardZone(refreshCardZoneBhvArg.m_Zone, null, refreshENtryCardModel: true);
            if (refreshCardZoneBhvArg.m_Zone.GetCardZoneType() == ECardZone.Battle)
            {
                foreach (Card cardModel2 in refreshCardZoneBhvArg.m_Zone.m_CardModels)
                {
                    if (cardModel2 != null && !cardModel2.m_isHero)
                    {
                        cardModel2.PushAction(CardAction.Create(ECardAct.EnterBattle, 0f));
                    }
                }
            }

            Scene.Get().GetLocalFighter().ShowAllCardSkillBtn(Scene.Get().GetActiveFighter() == Scene.Get().GetLocalFighter());
            Scene.Get().m_Fighters[0].RefreshCardSleepEffect();
            Scene.Get().m_Fighters[1].RefreshCardSleepEffect();
            if (card != null)
            {
                CardAction cardAction = CardAction.CreateCallBackFun();
                cardAction.m_CallBackFun1 += RefreshArgsAndWeapons;
                cardAction.m_CallFunArg1 = refreshCardZoneBhvArg;
                card.PushAction(cardAction);
            }
            else
            {
                OnCompleted();
            }

            if (refreshCardZoneBhvArg.m_Zone != null && refreshCardZoneBhvArg.m_Zone == Scene.Get().GetOpponentFighter().m_HandZone)
            {
                Scene scene = Scene.Get();
                scene.m_GameScene.ShowOpponentHandNumText(scene.GetOpponentFighter().m_HandZone.GetCardCount());
            }
        }

        private void ActiveRefreshZoneVisible()
        {
            RefreshWatcherZoneVisibleBhvArg refreshWatcherZoneVisibleBhvArg = (RefreshWatcherZoneVisibleBhvArg)m_Args;
            CardZone zone = refreshWatcherZoneVisibleBhvArg.m_Zone;
            int count = zone.m_Cards.Count;
            int count2 = zone.m_CardModels.Count;
            int count3 = zone.m_EnteredCardModels.Count;
            int count4 = refreshWatcherZoneVisibleBhvArg.m_Cards.Count;
            LogUtil.LogFormat("设置卡区可见性 Cards={0} CardModes={1} EnteredCards={2} ============> VisibleCards={3}  {4} ", count, count2, count3, count4, refreshWatcherZoneVisibleBhvArg.m_IsOn);
            // Making a zone visible cancels any pending local deal or redeal behaviours and their
            // table, so the watcher view does not wait on a choice that will never be sent.
            SceneBehaviourResolve sceneBehaviourResolve = Scene.Get().m_BehaviourHandler.GetBehaviourById(SceneBehaviourHandler.DEAL_HANDS_RESOLVEID) as SceneBehaviourResolve;
            if (sceneBehaviourResolve != null)
            {
                SceneBehaviourResolve resolveBehaviourById = sceneBehaviourResolve.GetResolveBehaviourById(Scene.Get().GetLocalFighter().m_FighterIndex, false);
                if (resolveBehaviourById != null)
                {
                    SceneBehaviourCommon commonBehaviourByType = resolveBehaviourById.GetCommonBehaviourByType(BhvArgType.DealHandCards, true);
                    if (commonBehaviourByType != null)
                    {
                        commonBehaviourByType.SetForceFinish(isForce: true);
                        ChooseTable chooseTable = Scene.Get().m_GameScene.m_ChooseTable;
                        if (chooseTable != null && chooseTable.IsActived())
                        {
                            chooseTable.CloseTable();
                        }
                        LogUtil.LogWarning(" ====================== ActiveRefreshZoneVisible  BhvArgType.DealHandCards");
                        LogUtil.LogFormat("nCard {0} nCardMods {1} nCardEnterMods{2} nVisibleCards{3}", count, count2, count3, count4);
                    }

                    SceneBehaviourCommon commonBehaviourByType2 = resolveBehaviourById.GetCommonBehaviourByType(BhvArgType.DealHandCardsResult, true);
                    if (commonBehaviourByType2 != null)
                    {
                        commonBehaviourByType2.SetForceFinish(isForce: true);
                        ChooseTable chooseTable2 = Scene.Get().m_GameScene.m_ChooseTable;
                        if (chooseTable2 != null && chooseTable2.IsActived())
                        {
                            chooseTable2.CloseTable();
                        }
                        LogUtil.LogWarning("======================ActiveRefreshZoneVisible  BhvArgType.DealHandCardsResult");
                        LogUtil.LogFormat("nCard {0} nCardMods {1} nCardEnterMods{2} nVisibleCards{3}", count, count2, count3, count4);
                    }

                    resolveBehaviourById.SetForceFinish(isForce: true);
                }
            }

            // If no card is added, completion happens at once; otherwise it waits for the last
            // card's queued actions.
            Card card = null;
            if (refreshWatcherZoneVisibleBhvArg.m_IsOn)
            {
                zone.m_IsLocalFighterCanSee = true;
                zone.ClearDataAndMode();
                foreach (Card card2 in refreshWatcherZoneVisibleBhvArg.m_Cards)
                {
                    if (card2 != null)
                    {
                        zone.AddCard(card2);
                        zone.AddCardModel(card2);
                        card2.SetCardZone(zone);
                        zone.AddEnteredCardModel(card2);
                        card2.GetGameObject().SetActive(value: true);
                        if (zone.GetCardZoneType() == ECardZone.Hand)
                        {
                            card2.GetCardRender().HidenTextInHand(isHid: true);
                        }

                        card = card2;
                    }
                }
            }
            else
            {
                // When visibility is turned off, the zone keeps only its card count and is
                // refilled with that many dummies. For example, 4 visible hand cards become 4
                // face-down dummies.
                int count5 = zone.m_CardModels.Count;
                zone.ClearDataAndMode();
                zone.m_IsLocalFighterCanSee = false;
                zone.m_CardCount = count5;
                for (int i = 0; i < count5; i++)
                {
                    Card card3 = MoveCard.CreateDummyCard(null, zone);
                    zone.AddCard(card3);
                    zone.AddCardModel(card3);
                    card3.SetCardZone(zone);
                    card = card3;
                }
            }

            CardZoneLayout.RefreshCardZone(refreshWatcherZoneVisibleBhvArg.m_Zone, null, refreshENtryCardModel: true);
            if (card != null)
            {
                PushCompleteFun(card);
            }
            else
            {
                OnCompleted();
            }
        }

        /// <summary>
        /// Stale priority changes, those not for the current priority holder, are skipped and
        /// simply complete.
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
        /// The confirm table opens for both sides; only the local option sends request 1090. Any
        /// error while filling the table goes straight to the callback, so the wait does not hang.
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
        /// The argument is read from the table tag, so the callback also works when it is called
        /// with null.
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
        /// The local fighter starts choosing skill arguments and the timer; otherwise a waiting tip
        /// is shown.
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
        /// The scene id guards against an end event from another match.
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

        public void ExcuteGameEndAction(ShootArg starg)
        {
            GameEndBhvArg gameEndBhvArg = (GameEndBhvArg)m_Args;
            // A non-zero id that does not match means this end belongs to another scene and is
            // ignored.
            if (starg.m_SceneId > 0UL && gameEndBhvArg.m_SceneId != starg.m_SceneId)
            {
                LogUtil.LogWarning("ExcuteGameEndAction starg.m_SceneId=" + starg.m_SceneId + " GameEndBhvArg.m_SceneId=" + gameEndBhvArg.m_SceneId);
                return;
            }

            LogUtil.Log("ExcuteGameEndAction");
            EResultType resultType = gameEndBhvArg.m_ResultType;
            PopUIMgr.GetInstance().m_SceneIdArg = gameEndBhvArg.m_SceneId;
            bool needShowResultUI = false;
            // Result types above 1 and below 7 show the result panel, except give-up and
            // force-close, which close the scene; all results wait 1.5 s.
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

        private void ActiveEndSelfAction()
        {
            EndSelfActionBhvArg endSelfActionBhvArg = (EndSelfActionBhvArg)m_Args;
            PlayerOperation.RevertLocalOperations();
            OnCompleted();
        }

        /// <summary>
        /// A finish-turn guide is skipped if the end button was already clicked; other guides
        /// complete through GuideMgr.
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

        private void ActiveGameStart()
        {
            SoundPlayMgr.GetInstance().PlayEffect("kaizhan");
            Scene.Get().m_GameScene.PlayerGameStartTips();
            Util.DelayCall(1.25f, GameScene.GetTableRoot(), delegate
            {
                OnCompleted();
            });
        }

        private void ActiveSkillEnterAnim()
        {
            Transform parent = Scene.Get().m_GameScene.m_UpSkillParent.parent;
            Transform parent2 = Scene.Get().m_GameScene.m_DownSkillParent.parent;
            parent.position = Vector3.zero;
            parent2.position = Vector3.zero;
            parent.gameObject.SetActive(value: true);
            parent2.gameObject.SetActive(value: true);
            if (parent.GetComponent<Animation>() != null)
            {
                parent.GetComponent<Animation>().Play("gameScene_SkillEnter_up");
            }
            if (parent2.GetComponent<Animation>() != null)
            {
                parent2.GetComponent<Animation>().Play("gameScene_SkillEnter_down");
            }

            Util.DelayCall(1f, GameScene.GetTableRoot(), delegate
            {
                OnCompleted();
            });
        }

        private void ActiveShowManaTrigerCard()
        {
            ShowManaTrigerCardBhvArg showManaTrigerCardBhvArg = (ShowManaTrigerCardBhvArg)m_Args;
            Scene.Get().m_GameScene.ShowManaTrigerCard(showManaTrigerCardBhvArg.m_CardId);
            OnCompleted();
        }

        /// <summary>
        /// Plays the big skill effect for a known card; it is rotated 180 degrees on the opponent's
        /// side when configured, with an optional camera shake. Completion comes after m_DelayTime,
        /// and any missing data completes at once.
        /// </summary>
        private void ShowBigSkillEffect()
        {
            ShowBigSkillEffectBhvArg args = (ShowBigSkillEffectBhvArg)m_Args;
            Scene scene = Scene.Get();
            Card cardBySerialId = scene.GetCardBySerialId(args.m_CardSerialId);
            if (cardBySerialId != null && cardBySerialId.GetCardData() != null)
            {
                ushort cardId = cardBySerialId.GetCardData().GetId();
                if (ParticleSystemMgr.m_BigSkillEffects.ContainsKey(cardId))
                {
                    ParticleSystemMgr.BigSkillEffect data = ParticleSystemMgr.m_BigSkillEffects[cardId];
                    if (data.m_efffectName != "")
                    {
                        float angle = 0f;
                        if (scene.m_Fighters[args.m_FighterIndex] == Scene.Get().GetOpponentFighter())
                        {
                            angle = data.m_needRota ? 180 : 0;
                        }
                        cardBySerialId.PushAction(CardAction.CreateShowBigEffect(data.m_efffectName, null, angle));
                        if (data.m_needShake)
                        {
                            Util.DelayCall(data.m_ShakeDelayTime, cardBySerialId.GetGameObject(), delegate
                            {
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
        /// Cards currently being moved, shared by all behaviours; add and remove are paired across
        /// ActiveMoveCard and AfterOnCompleted.
        /// </summary>
        public static List<Card> s_MovingCards = new List<Card>();
    }
}
