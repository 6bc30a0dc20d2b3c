/*
 * Drives the on-screen side of moving cards between zones. Move is the main entry: it removes a
 * card's model from the source zone, adds it to the target zone and pushes a series of CardAction
 * steps onto the card, such as start position, hand entry, entering or leaving battle, and the
 * sleep effect. MoveEquipCard handles weapons, which dock onto their creature instead of taking a
 * zone slot. LocalOperationRefreshZone re-animates the local hand, pairing each EnterZone with a
 * callback that PushEnterModelAction builds around SetEnterCardZoneModel. ShowStackCardTips shows
 * a creature's battle-entry preview at its destination slot. s_SendHandCardTimer is the only
 * shared state and spaces out consecutive host draws.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameDll
{
    public class MoveCard
    {
        public class RefreshBlackCardZoneArg
        {
            public CardZone m_Zone;
            public Card m_Card;
        }

        /// <summary>
        /// Time.time mark that Move uses to stagger host library-to-hand draws; it can lie in the
        /// future when several draws arrive within a second of each other.
        /// </summary>
        public static float s_SendHandCardTimer;

        /// <summary>
        /// Callback target for the action built by PushEnterModelAction. The argument arrives as
        /// object and must be a CardZoneLayout.RefreshZoneArg, otherwise the cast throws
        /// InvalidCastException. It clears the card's in-operation flag and then registers the card
        /// as entered in the zone, after any actions pushed before the callback.
        /// </summary>
        public static void SetEnterCardZoneModel(object obj)
        {
            // A null argument is ignored rather than treated as an error.
            if (obj == null)
            {
                return;
            }
            CardZoneLayout.RefreshZoneArg zoneArg = (CardZoneLayout.RefreshZoneArg)obj;
            zoneArg.m_Card.m_IsInOperation = false;
            zoneArg.m_Zone.AddEnteredCardModel(zoneArg.m_Card);
        }

        /// <summary>
        /// Appends a callback action that later calls SetEnterCardZoneModel with arg; push it after
        /// the card's EnterZone action so the model registration follows the movement.
        /// </summary>
        public static void PushEnterModelAction(Card cd, CardZoneLayout.RefreshZoneArg arg)
        {
            CardAction callbackAction = CardAction.CreateCallBackFun();
            callbackAction.m_CallBackFun1 += new CardAction.CallBackFun1(MoveCard.SetEnterCardZoneModel);
            callbackAction.m_CallFunArg1 = arg;
            cd.PushAction(callbackAction);
        }

        /// <summary>
        /// Re-lays out the local fighter's hand whatever zone is passed. tozone only decides
        /// whether cd's in-operation flag is cleared here, and is then replaced by the local hand
        /// zone.
        /// </summary>
        public static void LocalOperationRefreshZone(Card cd, CardZone tozone, int index)
        {
            // For a card bound for the local hand the flag is left set here; the callbacks pushed
            // below clear it for each hand card they re-animate.
            if (tozone != Scene.Get().GetLocalFighter().m_HandZone && (cd != null))
            {
                cd.m_IsInOperation = false;
            }
            tozone = Scene.Get().GetLocalFighter().m_HandZone;
            // Only hand cards that CardZoneLayout.IsNeedDealHandCardPostion reports get new
            // actions; the rest keep their current placement.
            List<Card> needDealCards = new List<Card>();
            foreach (Card handCard in tozone.m_CardModels)
            {
                if (CardZoneLayout.IsNeedDealHandCardPostion(handCard))
                {
                    needDealCards.Add(handCard);
                }
            }
            LogUtil.Log("  LocalOperationRefreshZone  =====  >>>>>>>>>>>>>>> " + needDealCards.Count + "   Time " + Time.time);
            using (List<Card>.Enumerator needDealEnumerator = needDealCards.GetEnumerator())
            {
                Card card;
                while (needDealEnumerator.MoveNext())
                {
                    card = needDealEnumerator.Current;
                    // Cards without a game object are skipped. Each remaining card is made visible
                    // and gets an EnterZone action, followed by the callback that clears its flag
                    // and adds it through AddEnteredCardModel.
                    if ((card != null) && (card.GetGameObject() != null))
                    {
                        card.GetGameObject().SetActive(true);
                        float time = 0.3f;
                        // With CardTouchEvent2.USE set, the EnterZone duration is 0 instead of 0.3
                        // seconds, so the card snaps into place.
                        if(CardTouchEvent2.USE)
                        {
                            time = 0.0f;
                        }
                        CardAction enter = new CardAction(ECardAct.EnterZone, time);
                        enter.m_ToZone = tozone;
                        card.PushAction(enter);
                        CardZoneLayout.RefreshZoneArg arg = new CardZoneLayout.RefreshZoneArg();
                        arg.m_Card = card;
                        arg.m_Zone = tozone;
                        PushEnterModelAction(card, arg);
                    }
                }
            }
        }

        /// <summary>
        /// Creates a placeholder card that shows its back. With no render, a new Dummy render is
        /// created. Otherwise the given render is rebound to the new card, its gold flag is cleared
        /// and HidenCastHpAttackAtBackState(true) is applied. Either way the back is set up for
        /// zone, which may be null, and the serial id is forced to 0.
        /// </summary>
        public static Card CreateDummyCard(CardRender render = null, CardZone zone = null)
        {
            Card card = new Card();
            if (render == null)
            {
                card.m_RenderType = ECardRenderType.Dummy;
                card.CreateRender();
            }
            else
            {
                card.m_RenderObject = render;
                card.m_RenderObject.ReBindCard(card);
                card.m_RenderObject.m_isGoldCard = false;
                card.m_RenderObject.HidenCastHpAttackAtBackState(true);
            }
            card.m_RenderObject.SetUI_CardBack(zone);
            card.m_SerialId = 0;
            return card;
        }

        /// <summary>
        /// Copies world position and rotation only; scale and parent are untouched, and nothing
        /// happens if either card lacks a transform.
        /// </summary>
        public static void CopyPosition(Card src, Card des)
        {
            Transform srcTransform = src.GetTransform();
            Transform desTransform = des.GetTransform();
            if ((srcTransform != null) && (desTransform != null))
            {
                desTransform.position = srcTransform.position;
                desTransform.rotation = srcTransform.rotation;
            }
        }

        /// <summary>
        /// Returns true only when ecard is a WeaponCard whose m_EquipTarget gives a weapon position
        /// for it. In that case m_ParentTrans points at that position, the rest pose is 0.08 units
        /// up with zero rotation, and a MoveTo over ntime seconds is pushed. A false result makes
        /// Move place the card in the target zone instead.
        /// </summary>
        public static bool MoveEquipCard(Card ecard, float ntime = 0.5f, bool showEnterAction = false)
        {
            WeaponCard weaponCard = ecard as WeaponCard;
            if (weaponCard != null)
            {
                CreatureCard target = weaponCard.m_EquipTarget;
                if (target != null)
                {
                    GameObject weaponPos = target.GetWeaponPos(ecard);
                    if (weaponPos != null)
                    {
                        ecard.m_ParentTrans = weaponPos.transform;
                        ecard.m_OrgLocalPos = new Vector3(0f, 0.08f, 0f);
                        ecard.m_OrgLocalRotate = new Vector3(0f, 0f, 0f);
                        ecard.GetGameObject().SetActive(true);
                        CardAction action = CardAction.CreateMoveTo(weaponPos.transform, ntime, false);
                        action.m_LocalPos = Vector3.zero;
                        ecard.PushAction(action);
                        // EnterBattle is pushed only on request; Move calls this with the default
                        // false and pushes its own battle-entry actions later.
                        if (showEnterAction)
                        {
                            ecard.PushAction(CardAction.Create(ECardAct.EnterBattle, 0f));
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Shows a creature's battle-entry preview effect at the slot it is heading to. The slot
        /// comes from the first value of the first stack argument, encoded as fighterIndex * 10 +
        /// slotIndex, the same encoding NumberUtil.OnCardSlot produces. For example, 13 gives
        /// fighter 1, slot 3, and the child transform "Zone4" of that fighter's battle zone.
        /// </summary>
        public static void ShowStackCardTips(Card card, MoveCardArg moveCardArg)
        {
            if (card.m_CardData.GetType() == ECardType.Creature)
            {
                CardArgs[] args = moveCardArg.m_StackArg.m_Args;
                if ((args != null) && (args.Length > 0))
                {
                    CardArgs firstArg = args[0];
                    if ((firstArg != null) && (firstArg.m_Args != null) && (firstArg.m_Args.Length > 0))
                    {
                        int encodedSlot = (int) firstArg.m_Args[0];
                        int fighterIndex = encodedSlot / 10;
                        int slotIndex = encodedSlot % 10;
                        // Slot children are numbered from 1, hence slotIndex + 1; a missing child
                        // simply skips the preview.
                        Transform slotTransform = Scene.Get().GetFighterByIndex(fighterIndex).m_BattleZone.m_Transform.FindChild("Zone" + (slotIndex + 1));
                        if (slotTransform != null)
                        {
                            ushort sndType = card.GetCardData().m_SndType;
                            // The effect table is indexed by the card's sound type, and the
                            // preview is shown only when the card has an enter-battle effect that
                            // defines a preview name.
                            if (ParticleSystemMgr.HasEnterBatteEffect(card))
                            {
                                ParticleSystemMgr.EnterBattelEffect effect = ParticleSystemMgr.m_EnterBattelEffects[sndType];
                                if (effect.m_Effect_Preview != "")
                                {
                                    Transform previewEffect = ParticleSystemMgr.ShowEffect(slotTransform, effect.m_Effect_Preview, true, 0f, 0f);
                                    previewEffect.name = "data.m_Effect_Preview";
                                    // Kept on the render so the shown preview can be reached later
                                    // through the card.
                                    card.GetCardRender().m_previewEffect = previewEffect;
                                }
                            }
                        }
                    }
                }
            }
        }

        /*
        所有移动
        */
        public static Card Move(Card card, CardZone fromZone, CardZone toZone, MoveCardArg moveCardArg)
        {
            // moveCard may be replaced below by a back-face model taken from the source zone, and
            // that model, not card, is what Move returns.
            Card moveCard = card;
            // Unknown card leaving a zone the local player cannot see: the back-face model at
            // m_FromIndex stands in for it, is removed from the source and assigned to toZone. A
            // missing model is logged.
            if ((card == null) && !fromZone.m_IsLocalFighterCanSee)
            {
                Card backCardModel = fromZone.GetBackCardModelByIndex(moveCardArg.m_FromIndex);
                if (backCardModel == null)
                {
                    LogUtil.LogError("暗卡区到暗卡区，获取模型失败");
                }
                fromZone.RemoveCardModel(backCardModel);
                moveCard = backCardModel;
                moveCard.SetCardZone(toZone);
            }
            else if ((card != null) && !fromZone.m_IsLocalFighterCanSee)
            {
                // Known card leaving a hidden hand: the placeholder back model at m_FromIndex is
                // removed and destroyed, because the real card now represents it.
                if (fromZone.m_CardZoneType == ECardZone.Hand)
                {
                    Card handBackCardModel = fromZone.GetBackCardModelByIndex(moveCardArg.m_FromIndex);
                    if (handBackCardModel == null)
                    {
                        LogUtil.LogError("暗卡区到明卡区，获取模型失败");
                    }
                    fromZone.RemoveCardModel(handBackCardModel);
                    handBackCardModel.Destory();
                }
                // An inactive card is first placed at the source zone's transform, so its
                // animation starts from that zone.
                if (!card.GetGameObject().activeInHierarchy)
                {
                    Transform fromTrans = fromZone.m_Transform;
                    card.PushAction(CardAction.CreateInitPos(fromTrans, new Vector3(0f, 0f, 0f), true));
                }
            }

            if (moveCard != null)
            {
                moveCard.GetGameObject().SetActive(true);
            }
            if (moveCard == null)
            {
                LogUtil.LogErrorFormat("移动卡牌错误Card 空 {0}:{1}->{2}", new object[] { moveCard != null ? moveCard.GetCardData().GetName() : "", Scene.Get().GetCardZoneName(fromZone), Scene.Get().GetCardZoneName(toZone) });
            }
            else
            {
                if (moveCard.GetGameObject() == null)
                {
                    LogUtil.LogErrorFormat("移动卡牌错误Card模型空 {0}:{1}->{2} SerialId={3}", new object[] { moveCard.GetCardData()!=null? moveCard.GetCardData().GetName() : "", Scene.Get().GetCardZoneName(fromZone), Scene.Get().GetCardZoneName(toZone), moveCard.m_SerialId });
                }
                moveCard.GetGameObject().SetActive(true);
            }

            // Library-to-hand draw; host draws and opponent draws are handled separately below.
            if (((fromZone.m_CardZoneType == ECardZone.Library) && (toZone.m_CardZoneType == ECardZone.Hand)) && ((moveCard != null)))
            {
                if (fromZone.IsHostZone() && (toZone.IsHostZone()))
                {
                    // Dummy cards only start at the library; real cards get the timed hand-entry
                    // sequence.
                    if (moveCard.m_RenderType == ECardRenderType.Dummy)
                    {
                        Transform hostLibraryTransform = fromZone.m_Transform;
                        moveCard.PushAction(CardAction.CreateInitPos(hostLibraryTransform, new Vector3(0f, 0f, 0f), true));
                    }
                    else
                    {
                        float deltaTimeD = 0f;
                        float timeF = Time.time;
                        // If the last scheduled draw is less than a second ago or still ahead, the
                        // timer moves one second past it; otherwise it resets to now. Example:
                        // with the timer at 10.0 and now at 10.4, delta is 0.4 and the timer
                        // becomes 11.4. A further draw at 10.6 gives delta -0.8, so deltaTimeD is
                        // 1.8 and the timer becomes 12.4.
                        float deltaTime = timeF - s_SendHandCardTimer;
                        if (deltaTime < 1)
                        {
                            if (deltaTime > 0)
                            {
                                deltaTimeD = 1;
                            }
                            else
                            {
                                deltaTimeD = -deltaTime + 1;
                            }
                            s_SendHandCardTimer = timeF+ deltaTimeD;
                        }
                        else
                        {
                            s_SendHandCardTimer = Time.time;
                        }

                        // The sequence is HandEnter, a 0.8 s delay, then a callback that waits
                        // another 0.15 s before switching the render to BG mode. The render is
                        // null-checked when that delayed call runs.
                        moveCard.PushAction(CardAction.Create(ECardAct.HandEnter, 0f));
                        moveCard.PushAction(CardAction.CreateDelayTime(0.8f));
                        CardAction setBGModeAction = CardAction.CreateCallBackFun();
                        setBGModeAction.m_CallBackFun1 += delegate(object a)
                        {
                            Util.DelayCall(0.15f, moveCard.GetGameObject(), () => { if (moveCard.GetCardRender() != null) { moveCard.GetCardRender().Set_BGMode(true);  } });                                
                        };
                        moveCard.PushAction(setBGModeAction);
                    }
                }
                // Opponent draws start from the opponent library's transform.
                if (fromZone.IsOpponentZone() && (toZone.IsOpponentZone()))
                {
                    Transform opponentLibraryTransform = fromZone.m_Transform;
                    moveCard.PushAction(CardAction.CreateInitPos(opponentLibraryTransform, new Vector3(0f, 0f, 0f), true));
                }
            }

            // Becomes true only when a weapon is docked onto its equip target, which keeps the
            // weapon out of toZone's card list.
            bool handled = false;
            // Leaving battle for any other zone starts with ExitBattle; when entering battle, only
            // creature and hero weapons are treated specially here.
            if ((fromZone.m_CardZoneType == ECardZone.Battle) && (toZone.m_CardZoneType != ECardZone.Battle))
            {
                moveCard.PushAction(CardAction.Create(ECardAct.ExitBattle, 0f));
            }
            else if (toZone.m_CardZoneType == ECardZone.Battle)
            {
                if ((moveCard.GetCardData().GetType() == ECardType.CreatureWeapon) || (moveCard.GetCardData().GetType() == ECardType.HeroWeapon))
                {
                    handled = MoveEquipCard(moveCard);
                }
            }
            // The model is always removed from the source, and hand or stack sources are re-laid
            // out for the remaining cards.
            fromZone.RemoveCardModel(moveCard);
            if ((fromZone.GetCardZoneType() == ECardZone.Hand) || (fromZone.GetCardZoneType() == ECardZone.Stack))
            {
                CardZoneLayout.RefreshCardZone(fromZone, moveCard, false);
            }
            if (!handled)
            {
                // The card is placed at moveCardArg.m_Index. Hand and stack zones re-lay
                // themselves out, while other zones get an explicit 0.3 s EnterZone.
                toZone.AddCardModel(moveCard, moveCardArg.m_Index);
                if ((toZone.GetCardZoneType() == ECardZone.Hand) || (toZone.GetCardZoneType() == ECardZone.Stack))
                {
                    CardZoneLayout.RefreshCardZone(toZone, moveCard, true);
                }
                else
                {
                    moveCard.GetGameObject().SetActive(true);
                    // Stack-to-battle moves of cards with an enter-battle effect skip EnterZone,
                    // because the LeaveStackZone actions pushed further down move them instead.
                    if(!((toZone.m_CardZoneType == ECardZone.Battle) && (fromZone.m_CardZoneType == ECardZone.Stack) && ParticleSystemMgr.HasEnterBatteEffect(moveCard)))
                    {
						moveCard.PushAction(CardAction.CreateEnterZone(0.3f, toZone, 0));
                    }
                }
            }
            
            // Leaving the stack clears the card's arrow and highlight; the creature preview mesh
            // stays only when the card goes into battle.
            if (fromZone.m_CardZoneType == ECardZone.Stack)
            {
                moveCard.GetCardRender().ShowArrow(false, null, null);
                moveCard.GetCardRender().SetHighLight(false);
                if (toZone.m_CardZoneType != ECardZone.Battle)
                {
                    moveCard.GetCardRender().ShowCreaturePreviewMesh(false, Vector3.zero);
                }
            }
            else if (toZone.m_CardZoneType == ECardZone.Stack)
            {
                SoundPlayMgr.GetInstance().PlayEffect("liansuo", ESoundPlayChannel.None);
            }
            
            // Entering battle from another zone: stack cards with an enter-battle effect get the
            // three LeaveStackZone steps aimed at toZone (out 0.5 s, fly 0.5 s, then down), and
            // all other cards get a plain EnterBattle.
            if ((toZone.m_CardZoneType == ECardZone.Battle) && (fromZone.m_CardZoneType != ECardZone.Battle))
            {
                if((toZone.m_CardZoneType == ECardZone.Battle) && 
                    (fromZone.m_CardZoneType == ECardZone.Stack) && 
                    ParticleSystemMgr.HasEnterBatteEffect(moveCard))
                {
                    #region 入场由浮空时间轴控制
                    CardAction leaveOutAction = CardAction.Create(ECardAct.LeaveStackZone_out, 0.5f);
                    leaveOutAction.m_ToZone = toZone;
                    moveCard.PushAction(leaveOutAction);
                    CardAction leaveFlyAction = CardAction.Create(ECardAct.LeaveStackZone_Fly , 0.5f);
                    leaveFlyAction.m_ToZone = toZone;
                    moveCard.PushAction(leaveFlyAction);
                    CardAction leaveDownAction = CardAction.Create(ECardAct.LeaveStackZone_Down, 0f);
                    leaveDownAction.m_ToZone = toZone;
					moveCard.PushAction(leaveDownAction);
                    #endregion
                }
                else
                {
                    moveCard.PushAction(CardAction.Create(ECardAct.EnterBattle, 0f));
                }
                
                // A creature shows the sleep effect when its m_TurnCount is 0 or less, unless it
                // has CanAttackFirstTurn.
                CreatureCard creatureCard = moveCard.ToCreatureCard();
                if (((creatureCard != null) && (creatureCard.m_TurnCount <= 0)) && !creatureCard.HasSpecialAbility(ESpecialAbilityType.CanAttackFirstTurn))
                {
                    moveCard.PushAction(CardAction.CreateShowSleepEffect(true));
                }
            }
            else if ((fromZone.m_CardZoneType == ECardZone.Battle) && (toZone.m_CardZoneType != ECardZone.Battle))
            {
                // Leaving battle clears every effect and plays the leave voice, plus the death
                // voice when the destination is the graveyard.
                moveCard.GetCardRender().DelAllEffect(true);
                SoundPlayMgr.GetInstance().PlayCardVoice("leavebattle", moveCard, (int)moveCard.m_SerialId);
                if (toZone.m_CardZoneType == ECardZone.Graveyard)
                {
                    SoundPlayMgr.GetInstance().PlayCardVoice("dead", moveCard, (int)moveCard.m_SerialId);
                }
            }

            // Cards put into mana also lose their effects, wherever they came from.
            if(toZone.m_CardZoneType == ECardZone.Mana)
            {
                moveCard.GetCardRender().DelAllEffect(true);
            }

            // Final render update for the new zone; skipped when the card has no render.
            CardRender render = moveCard.GetCardRender();
            if (render != null)
            {
                moveCard.GetCardRender().ShowEffectOwnerUserNotSame(toZone);
                render.SetCardNameTextSize();
            }
            return moveCard;
        }
    }
}
