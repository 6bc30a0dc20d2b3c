/*
 * Handles mouse and touch input on battle cards: each card carries this component to show or close
 * its preview on hover, while the static OnLeftMouseDown and OnLeftMouseUp decide what a press and
 * a release do. A press over a hand card raises it into s_CardMouseIn. A release over that same
 * card checks whether it can be used, stores it in s_CardOnUse, and either starts its use or lays
 * out candidates in s_Confirm2Cards. Another press and release on it cancels. The static USE flag
 * gates both handlers, and CannotOperateBattle blocks most input while other UI holds the screen.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace GameDll
{
    class CardTouchEvent2 : MonoBehaviour      //卡牌的点击事件
    {
        void Start()
        {
        }

        void OnMouseUpAsButton()
        {
        }

        /// <summary>
        /// Cards laid out under the game scene's confirm transform when a hand card needs a second
        /// confirmation; a release on one of them starts its use, and the list is then emptied.
        /// </summary>
        public static List<Card>	s_Confirm2Cards = new List<Card>();
        public Card		            m_Card;
        /// <summary>
        /// Hand card raised by the last press; OnLeftMouseUp only begins using a hand card whose
        /// release matches this one.
        /// </summary>
        public static Card          s_CardMouseIn;
        /// <summary>
        /// Set through SetCardOnUse and cleared by ResetCardOnUse or Clear; a release on this same
        /// card cancels its use.
        /// </summary>
        public static Card          s_CardOnUse;                    //正在使用技能的卡牌

        /// <summary>
        /// ResetCardMouseIn removes the raised card from this list, and SetCardOnUse adds a card to
        /// it, without duplicates, when another card was already in use.
        /// </summary>
        public static List<Card>    s_UsedStayCards = new List<Card>();
        /// <summary>
        /// While false, OnLeftMouseDown and OnLeftMouseUp return at once.
        /// </summary>
        public static bool          USE = false;

        void OnMouseUp()
        {
        }

        void OnMouseOver()
        {
        }

        void OnMouseExit()
        {
            // Leaving the card closes its preview only with mouse input; in touch mode
            // OnLeftMouseUp closes it instead.
            if (CannotOperateBattle()) return;
            if (!Util.IS_TOUCH_OPERATION && m_Card != null)
            {
                GameScene.ClosePreviewCard(m_Card);
            }
        }

        void OnMouseEnter()
        { 
            if (CannotOperateBattle()) return;
            // Hover previews apply to mouse input only; touch input shows the preview from
            // OnLeftMouseDown.
            if (!Util.IS_TOUCH_OPERATION)
            {
                ShowPreviewCard();
            }
        }

        public void ShowPreviewCard()
        {
            if (CannotOperateBattle()) return;
            // No preview while the pointer is over UI.
            if (Util.IsPointOnUi())
            {
                return;
            }
            if (m_Card != null)
            {
                GameScene.ShowPreviewCard(m_Card);
            }
        }

        void OnMouseDown()
        {
           
        }

        /// <summary>
        /// Drops the card in use and the confirmation cards without the cancel callbacks that
        /// ResetCardOnUse runs.
        /// </summary>
        public static void Clear(bool isSucess = false,
            bool hasCardAction = true, bool notAddToStayList = false)
        {
            s_CardOnUse = null;
            ClearConfirm2Card();
        }

        public static void ClearConfirm2Card()
        {
            s_Confirm2Cards.Clear();

            // The objects under the confirm transform are destroyed along with emptying the list.
            Util.SafeDestroyObjectChildren(SceneMgr.GetInstance().m_GameScene.m_Confirm2CardTrans);
        }

        //判断鼠标是否命中手牌
        public static Card GetHandCardWhenMouseIn()
        {
            // Casts a ray from the main camera through the mouse position and returns the local
            // fighter's hand card whose transform was hit; a miss, or a hit on anything else,
            // gives null.
            RaycastHit hit;
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
            {
                Fighter fighter = Scene.Get().GetLocalFighter();
                foreach (Card cd in fighter.m_HandZone.m_EnteredCardModels)
                {
                    if (cd != null && cd.GetTransform() == hit.transform)
                    {
                        return cd;
                    }
                }
            }

            return null;
        }

        //点击手牌动画
        public static CardAction GetHandCardInOrOutAction(Card cd, bool resetPos)
        {
            // Builds a 0.05 second MoveTo: resetPos targets the stored original local position,
            // otherwise that position lifted by half of CardZoneLayout.CARD_WIDTH along local z.
            // The action is only returned, not pushed to the card.
            CardAction action = CardAction.Create(ECardAct.MoveTo, 0.05f);

            if (resetPos)
            {
                action.m_LocalPos = cd.m_OrgLocalPos;
            }
            else
            {
                action.m_LocalPos = cd.m_OrgLocalPos + new Vector3(0, 0, CardZoneLayout.CARD_WIDTH / 2.0f);
            }
            return action;
        }

        //当鼠标离开手牌， 重置手牌的动画
        public static void ResetCardMouseIn()
        {
            // No-op when no card is raised; otherwise ClickHandCardAnim with null undoes the
            // raise.
            if (s_CardMouseIn != null)
            {
                s_UsedStayCards.Remove(s_CardMouseIn);
                s_CardMouseIn = null;
                CardOperationTip.ClickHandCardAnim(null, false);
            }
        }

        //当鼠标取消操作该卡牌， 重置卡牌

        /// <summary>
        /// 当战斗中取消对目标卡的操作时
        /// 可能会有悬浮的卡牌，取消该卡悬浮的操作
        /// 或者取消圈定敌方目标的操作
        /// </summary>
        public static void ResetCardOnUse()
        {
            if (s_CardOnUse != null)
            {
                // The card's own cancel runs only when a card is in use, but OnUseSkillCancel
                // below runs on every call, so this also ends a pending active skill that has no
                // card.
                Scene.GetSetSkillArgs().OnUseCardCancel(s_CardOnUse);
                s_CardOnUse = null;
            }
            Scene.GetSetSkillArgs().OnUseSkillCancel();
        }

        public static void SetCardOnUse(Card cd)
        {
            // When another card is already in use, that use is cancelled through ResetCardOnUse
            // before the new card takes its place.
            if (s_CardOnUse != null)
            {
                if (!s_UsedStayCards.Contains(cd))
                {
                    s_UsedStayCards.Add(cd);
                }
                ResetCardOnUse();
            }
            s_CardOnUse = cd;

            if (cd != null)
            {
                CardOperationTip.SetCardUseingTips(cd, true);
            }
        }

        public static void OnLeftMouseDown()
        {
            if (!USE)
            {
                return;
            }
            Transform trans = OperatorMgr.GetCurMouseInTrans();
            if (trans != null)
            {
                // Touch input has no hover, so the preview is shown on press and closed again on
                // release.
                if (Util.IS_TOUCH_OPERATION)
                {
                    CardTouchEvent2 cte2 = trans.GetComponent<CardTouchEvent2>();
                    if (cte2 != null)
                    {
                        cte2.ShowPreviewCard();
                    }
                }
                // While the choose table is up, a press on one of its cards goes to that table,
                // and any other press is swallowed here or by the check below.
                if (Scene.Get().m_GameScene.m_ChooseTable.IsActived())
                {
                    CardInTableTouchEvent table_event = trans.GetComponent<CardInTableTouchEvent>();
                    if (table_event != null && table_event.m_ChooseTable != null)
                    {
                        table_event.m_ChooseTable.OnClickCard(table_event.m_Card);
                        return;
                    }
                    return;
                }
            }

            if (SceneMgr.GetInstance().m_GameScene.m_ChooseTable.IsActived() 
                || Scene.GetSetSkillArgs().IsForceOperate())     //桌面选择出现时或强制目标中不响应
            {
                return;
            }
            if (CannotOperateBattle())
            {
                return;
            }

            Card cd = GetHandCardWhenMouseIn();
            if (cd != null)
            {
                // Pressing the card that is already raised keeps it raised, so the release that
                // follows reaches the use-or-cancel logic with s_CardMouseIn unchanged.
                if (s_CardMouseIn != null && s_CardMouseIn == cd)
                {
                    //已是目标卡， 不再重置
                    return;
                }

                // A different hand card replaces the raised one; a press off every hand card
                // lowers it.
                ResetCardMouseIn();
                s_CardMouseIn = cd;
                CardOperationTip.ClickHandCardAnim(cd, true);
            }
            else
            {
                ResetCardMouseIn();
            }
        }

        /// <summary>
        /// 对战结束时， 重置该事件处理器中的数据
        /// </summary>
        public static void ClearClickData() 
        {
            // Does nothing when there is no scene or no local fighter.
            if (Scene.Get() != null && Scene.Get().GetLocalFighter()!=null)
            {
                OperatorMgr.Get().DisableScaledUseCardBtn();
                ResetCardOnUse();
                ResetCardMouseIn();
            } 
        }

        public static bool CannotOperateBattle()
        {
            // True when any full-screen UI is active, the chat box is open, or the guide talk or
            // guide mask object is active in the hierarchy.
            if (UiMgr.GetInstance().GetCurActiveFullUI() != EUiTag.None)
            {
                return true;
            }
            if (ChatBox.GetInstance().IsOpend())
            {
                return true;
            }
            if (GuideMgr.s_GuideTalk.gameObject.activeInHierarchy)
            {
                return true;
            }
            if (GuideMgr.s_GuideMask.gameObject.activeInHierarchy)
            {
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Release handlers are tried in order; the first that takes the release returns, and a
        /// release that no branch returns from falls to the reset at the end.
        /// </summary>
        public static void OnLeftMouseUp()
        {
            if (!USE)
            {
                return;
            }
            
            if (Util.IS_TOUCH_OPERATION)
            {
                GameScene.ClosePreviewCard(null);
            }
            if (CannotOperateBattle())
            {
                return;
            }
            if (Util.IsPointOnUi())
            {
                return;
            }

            Transform trans = OperatorMgr.GetCurMouseInTrans();
            // Releasing over nothing cancels everything: the scaled use button, the card in use
            // and the raised card.
            if (trans == null)
            {
                OperatorMgr.Get().DisableScaledUseCardBtn();
                ResetCardOnUse();
                ResetCardMouseIn();
                return;
            }

            // In touch mode the scaled use button shows only for the local fighter's own
            // battle-zone cards outside watch mode; any other release hides it.
            if (Util.IS_TOUCH_OPERATION)
            {
                CardTouchEvent2 cte2 = trans.GetComponent<CardTouchEvent2>();
                if (!Scene.Get().m_IsWatchMode && cte2 != null 
                    && Scene.Get().GetLocalFighter().m_BattleZone.m_CardModels.Contains(cte2.m_Card))
                {
                    cte2.m_Card.GetCardRender().EnableScaleUseBtn(true);
                }
                else
                {
                    OperatorMgr.Get().DisableScaledUseCardBtn();
                }
            }

            // Under the choose table a release goes either to the table's card or to a scene
            // object event with true, and never reaches the card logic below.
            if (Scene.Get().m_GameScene.m_ChooseTable.IsActived())
            {
                CardInTableTouchEvent table_event = trans.GetComponent<CardInTableTouchEvent>();
                if (table_event != null && table_event.m_ChooseTable != null)
                {
                    table_event.m_ChooseTable.OnReleaseCard(table_event.m_Card);
                    return;
                }
                SceneObjTouchEvent.OnMouseDownEvent(trans.name, true);
                return;
            }

            // Scene objects, then card buttons, get the release first; a true result stops it
            // here.
            if (SceneObjTouchEvent.OnMouseDownEvent(trans.name,false))
            {
                return;
            }
            if (CardBtnEvent.OnMouseUpByUpdate(trans))
            {
                return;
            }

			// A guide step that allows no action plays a refusal sound and ignores the release.
			if (GuideMgr.GetInstance().IsNoActionGuide())
			{
				SoundPlayMgr.GetInstance().PlayEffect("NoClick", ESoundPlayChannel.None);
				return;
			}

            ZoneTouchEvent zone_touch = trans.GetComponent<ZoneTouchEvent>();
            if (zone_touch != null)
            {
                // A zone slot release goes to PlayerOperation; if it is not taken, the card in use
                // is cancelled.
                if (!PlayerOperation.OnSelectZoneSlot(zone_touch.m_Zone, zone_touch.m_Id))
                {
                    ResetCardOnUse();
                }
                return;
            }
            else
            {
                CardTouchEvent2 cte2 = trans.GetComponent<CardTouchEvent2>();
                if (cte2 != null)
                {
                    if (Scene.Get().GetLocalFighter().m_HandZone.m_EnteredCardModels.Contains(cte2.m_Card))
                    {
                        // Hand cards ignore releases while a forced operation is in progress.
                        if (Scene.GetSetSkillArgs().IsForceOperate())
                        {
                            return;
                        }

                        // Example: pressing and releasing card A starts its use; pressing A again
                        // keeps it raised, and this release then cancels it.
                        if (cte2.m_Card == s_CardOnUse)
                        {
                            ResetCardOnUse();
                            ResetCardMouseIn();
                            return;
                        }
                        else if (cte2.m_Card != s_CardMouseIn)  // 如果要使用其它卡与当前已悬浮的卡牌不是同一张 那么必须先取消掉已悬浮的卡牌的操作
                        {
                            ResetCardOnUse();
                            ResetCardMouseIn();
                            return;
                        }

                        // Using a card replaces an active skill being set up.
                        if (Scene.GetSetSkillArgs().m_OperateType == EOperateType.UseActiveSkill)
                        {
                            Scene.GetSetSkillArgs().OnUseSkillCancel();
                        }

                        // Status is a bit mask: Xiulian and DirectActive can both be set. 3 means
                        // both, and 0 cancels.
                        int nUseStatus = OperatorMgr.GetHandCardUseStatus(cte2.m_Card,false);  //0不能使用 1可以使用 2可以触发 3二者都可以

                        // Watch mode forces status 0, so a spectator's release only cancels.
                        if (Scene.Get().m_IsWatchMode)
                        {
                            nUseStatus = 0;
                        }

                        // Status above 0 makes this card the one in use; each set bit then adds
                        // its own follow-up independently.
                        if (nUseStatus > 0)
                        {
                            SetCardOnUse(cte2.m_Card);

                            if ((nUseStatus & (int)E_HandCardUseStatus.Xiulian)==(int)E_HandCardUseStatus.Xiulian)
                            {
                                // The Xiulian bit highlights the mana zone slot as a target for
                                // placing the card.
                                SlotOperationTip.SetZoneSlotTip(true, Scene.Get().GetLocalFighter().m_ManaZone, 0);
                            }

                            if ((nUseStatus & (int)E_HandCardUseStatus.DirectActive) == (int)E_HandCardUseStatus.DirectActive)
                            {
                                // Cards that need confirmation do not start yet: the candidates
                                // are fetched into s_Confirm2Cards and shown, and use begins only
                                // when one of them is released.
                                if (Scene.GetSetSkillArgs().IsNeedConfirmUseMagicCard(cte2.m_Card))
                                {
                                    s_Confirm2Cards.Clear();
                                    Scene.GetSetSkillArgs().GetConfirm2Cards(cte2.m_Card, s_Confirm2Cards);

                                    Transform confirm = SceneMgr.GetInstance().m_GameScene.m_Confirm2CardTrans;

                                    confirm.gameObject.SetActive(true);

                                    // Candidates are centred 1.5 units apart. Example: with 3
                                    // cards x starts at -(3-1)*1.5/2 = -1.5, giving -1.5, 0 and
                                    // 1.5; a single card sits at 0.
                                    float offset = 1.5f;
                                    float x = -(s_Confirm2Cards.Count - 1) * offset / 2.0f;
                                    foreach (Card confirmCard in s_Confirm2Cards)
                                    {
                                        confirmCard.GetGameObject().SetActive(true);
                                        CardAction moveAction = CardAction.CreateMoveTo(confirm, 0);
                                        moveAction.m_LocalPos = new Vector3(x, 0, 0);
                                        confirmCard.PushAction(moveAction);
                                        x += offset;
                                        //卡牌可选特效
                                        if (confirmCard.GetCardData().GetColor() == ECardColor.Earth)
                                        {
                                            // Each of the five checked colours has its own
                                            // particle effect; any other colour shows none.
                                            ParticleSystemMgr.ShowEffect(confirmCard.GetTransform(), ParticleConfig.ParticleType_shiyongwumubiaofashu_tu);
                                        }
                                        else if (confirmCard.GetCardData().GetColor() == ECardColor.Fire)
                                        {
                                            ParticleSystemMgr.ShowEffect(confirmCard.GetTransform(), ParticleConfig.ParticleType_shiyongwumubiaofashu_huo);
                                        }
                                        else if (confirmCard.GetCardData().GetColor() == ECardColor.Gold)
                                        {
                                            ParticleSystemMgr.ShowEffect(confirmCard.GetTransform(), ParticleConfig.ParticleType_shiyongwumubiaofashu_jin);
                                        }
                                        else if (confirmCard.GetCardData().GetColor() == ECardColor.Wood)
                                        {
                                            ParticleSystemMgr.ShowEffect(confirmCard.GetTransform(), ParticleConfig.ParticleType_shiyongwumubiaofashu_mu);
                                        }
                                        else if (confirmCard.GetCardData().GetColor() == ECardColor.Water)
                                        {
                                            ParticleSystemMgr.ShowEffect(confirmCard.GetTransform(), ParticleConfig.ParticleType_shiyongwumubiaofashu_shui);
                                        }
                                    }
                                }
                                else
                                {
                                    Scene.GetSetSkillArgs().BeginUseCard(cte2.m_Card);
                                }
                            }
                            // Returning here keeps s_CardOnUse and s_CardMouseIn set for the next
                            // step.
                            return;
                        }
                        else
                        {
                            ResetCardOnUse();
                            ResetCardMouseIn();
                            return;
                        }
                    }
                    else
                    {
                        if (s_Confirm2Cards.Contains(cte2.m_Card))
                        {
                            // The scene's card with the same serial id is the one checked and
                            // used, not the shown candidate object.
                            Card card = Scene.Get().GetCardBySerialId(cte2.m_Card.m_SerialId);

                            if (FightUtil.CanUseHandCard(Scene.Get(), Scene.Get().GetLocalFighter(), card, false))
                            {
                                // A candidate rendered as skill data carries its skill index in
                                // m_Tag, so use starts on that specific skill.
                                if (cte2.m_Card.m_RenderType == ECardRenderType.SkillData)
                                {
                                    Scene.GetSetSkillArgs().BeginUseCard(card);
                                    CardTag_SkillData tag_SkillData = (CardTag_SkillData)cte2.m_Card.m_Tag;
                                    Scene.GetSetSkillArgs().m_SkillIndex = tag_SkillData.m_SkillIndex;
                                    Scene.GetSetSkillArgs().BeginUseCardBySkillIndex(Scene.GetSetSkillArgs().m_SkillIndex);
                                }
                                else
                                {
                                    Scene.GetSetSkillArgs().BeginUseCard(card);
                                }
                            }
                            
                            // The candidates are cleared whether or not the card could be used.
                            ClearConfirm2Card();
                            return;
                        }
                        else
                        {
                            CardZone zone = cte2.m_Card.GetLocationCardZone();
                            // A graveyard card opens its zone view, but only when no card is in
                            // use.
                            if (zone != null && zone.GetCardZoneType() == ECardZone.Graveyard && s_CardOnUse == null)
                            {
                                GameScene.OpenGraveyardZone(zone);
                                return;
                            }
                            else if (cte2.m_Card.ToWeaponCard() != null && cte2.m_Card.ToWeaponCard().m_EquipTarget == Scene.Get().GetLocalFighter().m_HeroCard && !Scene.Get().m_IsWatchMode
                                && !Scene.GetSetSkillArgs().IsForceOperate() && Scene.GetSetSkillArgs().m_OperateType == EOperateType.None)
                            {
                                //为英雄装备的武器 检测人物技能是否有与武器牌相匹配的序列号，有的话使用该技能
                                CreatureCard heroCard = Scene.Get().GetLocalFighter().m_HeroCard;
                                // For a weapon on the local hero, the hero's active skill whose
                                // source serial id matches the weapon starts; if none match,
                                // control reaches the reset at the end.
                                for (int i = 0; i < heroCard.GetActiveSkillCount(); ++i)
                                {
                                    GetSkillData skd = heroCard.m_GetActiveSkills[i];

                                    if (skd != null && skd.m_SourceCardSerialId == cte2.m_Card.m_SerialId)
                                    {
                                        Scene.Get().m_SetSkillArgs.BeginUseActiveSkillByIndex(heroCard, i);
                                        return;
                                    }
                                }
                            }
                            else
                            {
                                PlayerOperation.OnReleaseOtherCard(cte2.m_Card);
                                return;
                            }
                        }
                    }
                }
            }

            // Lowers the raised card and cancels the card in use for releases that no branch
            // returned from.
            ResetCardMouseIn();
            ResetCardOnUse();
        }
    }
}
