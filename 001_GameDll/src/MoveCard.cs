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

        public static float s_SendHandCardTimer;

        /// <summary>
        /// Callback for a queued card action: obj must be a CardZoneLayout.RefreshZoneArg, and a
        /// null argument does nothing.
        /// </summary>
        public static void SetEnterCardZoneModel(object obj)
        {
            if (obj == null)
            {
                return;
            }
            CardZoneLayout.RefreshZoneArg zoneArg = (CardZoneLayout.RefreshZoneArg)obj;
            zoneArg.m_Card.m_IsInOperation = false;
            zoneArg.m_Zone.AddEnteredCardModel(zoneArg.m_Card);
        }

        public static void PushEnterModelAction(Card cd, CardZoneLayout.RefreshZoneArg arg)
        {
            CardAction card = CardAction.CreateCallBackFun();
            card.m_CallBackFun1 += new CardAction.CallBackFun1(MoveCard.SetEnterCardZoneModel);
            card.m_CallFunArg1 = arg;
            cd.PushAction(card);
        }

        /// <summary>
        /// Any hand-layout card whose position must be handled is animated back into the local
        /// hand; the card itself is released from operation only when the target zone is not the
        /// hand.
        /// </summary>
        public static void LocalOperationRefreshZone(Card cd, CardZone tozone, int index)
        {
            if (tozone != Scene.Get().GetLocalFighter().m_HandZone && (cd != null))
            {
                cd.m_IsInOperation = false;
            }
            tozone = Scene.Get().GetLocalFighter().m_HandZone;
            List<Card> list = new List<Card>();
            foreach (Card card2 in tozone.m_CardModels)
            {
                if (CardZoneLayout.IsNeedDealHandCardPostion(card2))
                {
                    list.Add(card2);
                }
            }
            LogUtil.Log("  LocalOperationRefreshZone  =====  >>>>>>>>>>>>>>> " + list.Count + "   Time " + Time.time);
            using (List<Card>.Enumerator enumerator2 = list.GetEnumerator())
            {
                Card card;
                while (enumerator2.MoveNext())
                {
                    card = enumerator2.Current;
                    if ((card != null) && (card.GetGameObject() != null))
                    {
                        card.GetGameObject().SetActive(true);
                        float time = 0.3f;
                        // With the touch mode flag on, cards snap straight into the hand rather
                        // than sliding over 0.3s.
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
                        // The callback added after the enter action runs only once the move is
                        // done, clearing m_IsInOperation and registering the card as entered.
                        PushEnterModelAction(card, arg);
                    }
                }
            }
        }

        /// <summary>
        /// Without a render a new dummy render is built; a supplied render is rebound to the new
        /// card and forced to a non-gold back with hidden stats. The serial id is always 0.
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

        public static void CopyPosition(Card src, Card des)
        {
            Transform transform = src.GetTransform();
            Transform transform2 = des.GetTransform();
            if ((transform != null) && (transform2 != null))
            {
                transform2.position = transform.position;
                transform2.rotation = transform.rotation;
            }
        }

        /// <summary>
        /// Returns true only when the card is a weapon with an equip target that gives a weapon
        /// position; the caller then skips the ordinary zone add.
        /// </summary>
        public static bool MoveEquipCard(Card ecard, float ntime = 0.5f, bool showEnterAction = false)
        {
            WeaponCard card = ecard as WeaponCard;
            if (card != null)
            {
                CreatureCard target = card.m_EquipTarget;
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
        /// Only creature cards show a preview, and only when the first stack argument holds an
        /// encoded battle slot.
        /// </summary>
        public static void ShowStackCardTips(Card card, MoveCardArg moveCardArg)
        {
            if (card.m_CardData.GetType() == ECardType.Creature)
            {
                CardArgs[] args = moveCardArg.m_StackArg.m_Args;
                if ((args != null) && (args.Length > 0))
                {
                    CardArgs args2 = args[0];
                    if ((args2 != null) && (args2.m_Args != null) && (args2.m_Args.Length > 0))
                    {
                        int num = (int) args2.m_Args[0];
                        // The encoded value packs fighter index and slot as fighterIndex * 10 +
                        // slot, e.g. 13 means fighter 1, slot 3; child names are one-based, so
                        // slot 3 finds "Zone4".
                        int index = num / 10;
                        int num3 = num % 10;
                        Transform transform = Scene.Get().GetFighterByIndex(index).m_BattleZone.m_Transform.FindChild("Zone" + (num3 + 1));
                        if (transform != null)
                        {
                            ushort sndType = card.GetCardData().m_SndType;
                            if (ParticleSystemMgr.HasEnterBatteEffect(card))
                            {
                                ParticleSystemMgr.EnterBattelEffect effect = ParticleSystemMgr.m_EnterBattelEffects[sndType];
                                if (effect.m_Effect_Preview != "")
                                {
                                    Transform transform2 = ParticleSystemMgr.ShowEffect(transform, effect.m_Effect_Preview, true, 0f, 0f);
                                    transform2.name = "data.m_Effect_Preview";
                                    card.GetCardRender().m_previewEffect = transform2;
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
            Card moveCard = card;
            // A hidden zone gives no card from the caller, so the face-down model at the source
            // index is taken and reused as the moving card.
            if ((card == null) && !fromZone.m_IsLocalFighterCanSee)
            {
                Card card2 = fromZone.GetBackCardModelByIndex(moveCardArg.m_FromIndex);
                if (card2 == null)
                {
                    LogUtil.LogError("暗卡区到暗卡区，获取模型失败");
                }
                fromZone.RemoveCardModel(card2);
                moveCard = card2;
                moveCard.SetCardZone(toZone);
            }
            else if ((card != null) && !fromZone.m_IsLocalFighterCanSee)
            {
                if (fromZone.m_CardZoneType == ECardZone.Hand)
                {
                    Card card3 = fromZone.GetBackCardModelByIndex(moveCardArg.m_FromIndex);
                    if (card3 == null)
                    {
                        LogUtil.LogError("暗卡区到明卡区，获取模型失败");
                    }
                    fromZone.RemoveCardModel(card3);
                    card3.Destory();
                }
                // An inactive revealed card is first placed at the source zone so it animates out
                // of there instead of from its last position.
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

            if (((fromZone.m_CardZoneType == ECardZone.Library) && (toZone.m_CardZoneType == ECardZone.Hand)) && ((moveCard != null)))
            {
                if (fromZone.IsHostZone() && (toZone.IsHostZone()))
                {
                    if (moveCard.m_RenderType == ECardRenderType.Dummy)
                    {
                        Transform transform3 = fromZone.m_Transform;
                        moveCard.PushAction(CardAction.CreateInitPos(transform3, new Vector3(0f, 0f, 0f), true));
                    }
                    else
                    {
                        // Draws that arrive less than a second apart are pushed onto a running
                        // timer; deltaTimeD is computed but not applied to any action here.
                        float deltaTimeD = 0f;
                        float timeF = Time.time;
                        float deltaTime = timeF - s_SendHandCardTimer;
                        if (deltaTime < 1)
                        {
                            // A positive gap under one second moves the timer one second past now,
                            // e.g. drawing 0.4s after the last one sets the timer to now + 1.
                            if (deltaTime > 0)
                            {
                                deltaTimeD = 1;
                            }
                            else
                            {
                                // A zero or negative gap means the timer is still ahead of now; it
                                // is pushed one second further, e.g. a gap of -0.5 gives now +
                                // 1.5.
                                deltaTimeD = -deltaTime + 1;
                            }
                            s_SendHandCardTimer = timeF+ deltaTimeD;
                        }
                        else
                        {
                            s_SendHandCardTimer = Time.time;
                        }

                        moveCard.PushAction(CardAction.Create(ECardAct.HandEnter, 0f));
                        moveCard.PushAction(CardAction.CreateDelayTime(0.8f));
                        CardAction action3 = CardAction.CreateCallBackFun();
                        action3.m_CallBackFun1 += delegate(object a)
                        {
                            // The background mode switch runs 0.15s after the callback fires and
                            // checks the render again, since the card may have lost it in the
                            // meantime.
                            Util.DelayCall(0.15f, moveCard.GetGameObject(), () => { if (moveCard.GetCardRender() != null) { moveCard.GetCardRender().Set_BGMode(true);  } });                                
                        };
                        moveCard.PushAction(action3);
                    }
                }
                if (fromZone.IsOpponentZone() && (toZone.IsOpponentZone()))
                {
                    Transform transform4 = fromZone.m_Transform;
                    moveCard.PushAction(CardAction.CreateInitPos(transform4, new Vector3(0f, 0f, 0f), true));
                }
            }

            bool handled = false;
            if ((fromZone.m_CardZoneType == ECardZone.Battle) && (toZone.m_CardZoneType != ECardZone.Battle))
            {
                moveCard.PushAction(CardAction.Create(ECardAct.ExitBattle, 0f));
            }
            else if (toZone.m_CardZoneType == ECardZone.Battle)
            {
                if ((moveCard.GetCardData().GetType() == ECardType.CreatureWeapon) || (moveCard.GetCardData().GetType() == ECardType.HeroWeapon))
                {
                    // A weapon that equips onto its target is parented to the weapon position and
                    // never added to the battle zone model; when equipping fails it is added like
                    // any other card.
                    handled = MoveEquipCard(moveCard);
                }
            }
            // The model leaves the source zone before the relayout so the remaining hand or stack
            // cards close the gap it leaves.
            fromZone.RemoveCardModel(moveCard);
            if ((fromZone.GetCardZoneType() == ECardZone.Hand) || (fromZone.GetCardZoneType() == ECardZone.Stack))
            {
                CardZoneLayout.RefreshCardZone(fromZone, moveCard, false);
            }
            if (!handled)
            {
                toZone.AddCardModel(moveCard, moveCardArg.m_Index);
                if ((toZone.GetCardZoneType() == ECardZone.Hand) || (toZone.GetCardZoneType() == ECardZone.Stack))
                {
                    CardZoneLayout.RefreshCardZone(toZone, moveCard, true);
                }
                else
                {
                    moveCard.GetGameObject().SetActive(true);
                    // Stack-to-battle cards with an enter effect skip the plain enter-zone move
                    // because the three LeaveStackZone actions further down carry them into place.
                    if(!((toZone.m_CardZoneType == ECardZone.Battle) && (fromZone.m_CardZoneType == ECardZone.Stack) && ParticleSystemMgr.HasEnterBatteEffect(moveCard)))
                    {
						moveCard.PushAction(CardAction.CreateEnterZone(0.3f, toZone, 0));
                    }
                }
            }
            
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
            
            if ((toZone.m_CardZoneType == ECardZone.Battle) && (fromZone.m_CardZoneType != ECardZone.Battle))
            {
                if((toZone.m_CardZoneType == ECardZone.Battle) && 
                    (fromZone.m_CardZoneType == ECardZone.Stack) && 
                    ParticleSystemMgr.HasEnterBatteEffect(moveCard))
                {
                    #region 入场由浮空时间轴控制
                    CardAction act = CardAction.Create(ECardAct.LeaveStackZone_out, 0.5f);
                    act.m_ToZone = toZone;
                    moveCard.PushAction(act);
                    CardAction act2 = CardAction.Create(ECardAct.LeaveStackZone_Fly , 0.5f);
                    act2.m_ToZone = toZone;
                    moveCard.PushAction(act2);
                    CardAction act3 = CardAction.Create(ECardAct.LeaveStackZone_Down, 0f);
                    act3.m_ToZone = toZone;
					moveCard.PushAction(act3);
                    #endregion
                }
                else
                {
                    moveCard.PushAction(CardAction.Create(ECardAct.EnterBattle, 0f));
                }
                
                CreatureCard card6 = moveCard.ToCreatureCard();
                // Creatures with no turns yet show the sleep effect unless they may attack on
                // their first turn.
                if (((card6 != null) && (card6.m_TurnCount <= 0)) && !card6.HasSpecialAbility(ESpecialAbilityType.CanAttackFirstTurn))
                {
                    moveCard.PushAction(CardAction.CreateShowSleepEffect(true));
                }
            }
            else if ((fromZone.m_CardZoneType == ECardZone.Battle) && (toZone.m_CardZoneType != ECardZone.Battle))
            {
                moveCard.GetCardRender().DelAllEffect(true);
                SoundPlayMgr.GetInstance().PlayCardVoice("leavebattle", moveCard, (int)moveCard.m_SerialId);
                if (toZone.m_CardZoneType == ECardZone.Graveyard)
                {
                    SoundPlayMgr.GetInstance().PlayCardVoice("dead", moveCard, (int)moveCard.m_SerialId);
                }
            }

            if(toZone.m_CardZoneType == ECardZone.Mana)
            {
                moveCard.GetCardRender().DelAllEffect(true);
            }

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
