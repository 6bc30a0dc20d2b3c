/*
 * Runs a set of tutorial guides as a step machine that advances once per frame, showing tips,
 * masks and talk bubbles through GuideMgr. GuideNormalTip extends GuideBase. OnActive sets m_Step
 * to 1, and OnUpdate branches first on m_Type and then on m_Step. It often parks m_Step at 0 while
 * a mask callback, a button listener or a delayed call is pending. The overrides OnClickedEndTurn,
 * OnClickedEndGraveyard, OnUseCardResult, OnUseSkillResult and OnPutHandCardToManaResult react to
 * player actions. They end the guide or, for UseTwoCard, move it between steps. A guide ends by
 * calling m_SceneBhv.OnCompleted together with GuideManager FinishGuide, in either order.
 * m_LifeTime, m_TalkTime and m_DelayTime are countdowns reduced by Time.deltaTime only in the
 * steps that read them.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
using GamePlugin;
using System.Collections.Generic;

namespace GameDll
{
    /// <summary>
    /// One class serves many EGuideType values. The type fixed at construction selects which branch
    /// of OnUpdate and of the result handlers applies. m_Step, inherited from GuideBase, holds the
    /// current phase. Step 0 means waiting on something outside OnUpdate. Step 2 is a timed phase.
    /// Step 3 and higher are waiting or checking phases. UseTwoCard also uses the negative steps -1
    /// and -2.
    /// </summary>
    public class GuideNormalTip : GuideBase
    {
        /// <summary>
        /// Seconds left in the generic step-2 timer. When it drops below zero the guide ends, or
        /// for ShowTalks the next talk is shown. It is seeded from the constructor and overwritten
        /// by ShowTalk (a talk's m_LeftTime, or 3), PlayerManaAdd (0.5), NpcManaAdd (3) and
        /// InstantMagic (5).
        /// </summary>
        private float m_LifeTime = 0;
        /// <summary>
        /// Card the current tip points at. TellUseOne compares it with CardTouchEvent2.s_CardOnUse
        /// at step 3 to tell when the player has picked up that exact card.
        /// </summary>
        public Card m_UseCard;
        /// <summary>
        /// Seconds until the current talk box plays its hide animation, counted only for ShowTalks
        /// at step 2. It starts at 2. ShowTalk replaces it only when a talk has a positive
        /// m_TalkTime, so otherwise the previous value carries over.
        /// </summary>
        private float m_TalkTime = 2.0f;
        /// <summary>
        /// Pause before SeeMagicCard and UseTwoCard show their next tip. It starts at 0.3 s, so at
        /// 60 frames per second the first tip appears after about 18 frames. UseTwoCard resets it
        /// to 0.5 or 1 when it changes step.
        /// </summary>
        private float m_DelayTime = 0.3f;
        /// <summary>
        /// The time argument becomes the initial m_LifeTime. It matters only for types that reach
        /// step 2 without overwriting that field first.
        /// </summary>
        public GuideNormalTip(EGuideType type, float time) : base(type)
        {
            m_LifeTime = time;
        }

        // 点击结束回合
        public override bool OnClickedEndTurn()
        {
            // These types treat a click on end turn as the action the guide was waiting for. Any
            // other type ignores the click.
            if (m_Type == EGuideType.FinishTurn || m_Type == EGuideType.UseSkill
                || m_Type == EGuideType.UseDamageSill || m_Type == EGuideType.PlayerSkill || m_Type == EGuideType.SeeHandCards || m_Type == EGuideType.UseTwoCard
                || m_Type == EGuideType.TellUseCardType || m_Type == EGuideType.TellUseOne || m_Type == EGuideType.SeeCard || m_Type == EGuideType.FirstAttack
                || m_Type == EGuideType.SeeNpcEquip || m_Type == EGuideType.UseSkillSed || m_Type == EGuideType.UseSkillThird || m_Type == EGuideType.HelpNoUseSkill)
            {
                // Here completion is signalled before FinishGuide. Other branches in this class
                // use the reverse order.
                m_SceneBhv.OnCompleted();
                GuideMgr.GetInstance().FinishGuide();
            } 
            
            // Returns true whether or not the current type matched, so the caller gets the same
            // answer for every guide type.
            return true;
        }

        // 点击墓地
        public override bool OnClickedEndGraveyard()
        {
            // Only SeeGraveyard ends on a graveyard click. At step 3 it may already have pointed
            // the player at the choose-table end button.
            if (m_Type == EGuideType.SeeGraveyard)
            {
                m_SceneBhv.OnCompleted();
                GuideMgr.GetInstance().FinishGuide();
            }
            
            return true;
        }


        // 把手牌放入魔力区的结果
        public override void OnPutHandCardToManaResult( Card card, bool isOk )
        {
            // A failed placement leaves every field untouched, so the guide keeps showing its
            // current tip.
            if( isOk )
            {
                // For UseTwoCard, putting a card into mana is only the first of three actions. It
                // moves the guide on instead of ending it.
                if (m_Type == EGuideType.UseTwoCard)
                {
                    // Step 0 is where UseTwoCard waits after step 1 has pointed at a hand card for
                    // mana. A placement at any other step of this type is ignored.
                    if (m_Step == 0)
                    {
                        m_Step = 3;
                        // Step 3 counts this 0.5 s down, clearing guide objects each frame, before
                        // pointing at the first card to use.
                        m_DelayTime = 0.5f;
                    }
                }
                else
                {
                    // Every other type ends on a successful placement, whether or not it was
                    // asking for one. This is how OperateManaTip and DragToManaTip complete, and
                    // HelpTip is reset afterwards.
                    GuideMgr.GetInstance().FinishGuide();
                    m_SceneBhv.OnCompleted();
                    HelpTip.GetInstance().Reset();
                }
            }
        }

        // 使用卡牌的结果
        public override void OnUseCardResult(Card cd, bool isOk)
        {
            if (isOk)
            {
                // These guides all ask for a card to be played, so any successful use ends them,
                // whichever card it was.
                if (m_Type == EGuideType.TellUseCardType || m_Type == EGuideType.TellUseOne
                    || m_Type == EGuideType.UseHandCardTip || m_Type == EGuideType.UseHandCard)
                {
                    m_SceneBhv.OnCompleted();
                    GuideMgr.GetInstance().FinishGuide();
                }
                else if (m_Type == EGuideType.UseTwoCard)
                {
                    // Step -1 is set in step 3 after the first recommended card has been
                    // highlighted. Only card id 1265 advances to step 4, with a 1 s pause. Using
                    // any other card leaves the guide at -1.
                    if (m_Step == -1)
                    {
                        if (cd.GetCardData().GetId() == 1265)
                        {
                            m_Step = 4;
                            m_DelayTime = 1;
                        }
                    }
                    else if (m_Step == -2)
                    {
                        if (cd.GetCardData().GetId() == 1318)
                        {
                            m_SceneBhv.OnCompleted();
                            GuideMgr.GetInstance().FinishGuide();
                        }
                    }
                }
            }
        }

        // 使用技能的结果
        public override void OnUseSkillResult()
        {
            // These skill guides end on any skill result. No success flag is passed or checked, so
            // the first skill resolution of any kind completes them.
            if (( m_Type == EGuideType.UseSkill || m_Type == EGuideType.PlayerSkill || m_Type == EGuideType.UseDamageSill
                || m_Type == EGuideType.UseSkillSed || m_Type == EGuideType.UseSkillThird || m_Type == EGuideType.HelpNoUseSkill )
                )
            {
                m_SceneBhv.OnCompleted();
                GuideMgr.GetInstance().FinishGuide();
            }
        }

        // 点击了获得的卡牌
        public override void OnClickAwardCard()
        {
            // The award card exists only after step 1 created it and set step 3. A click earlier,
            // or for another type, does nothing.
            if(m_Step == 3 && m_Type == EGuideType.AwardCard)
            {
                // Destroys the card under CardCt and hides the award panel. Only OnCompleted is
                // called, so FinishGuide is not invoked from this handler.
                Transform parent = Scene.Get().m_GameScene.m_AwardTrans;
                Util.SafeDestroyObjectChildren(parent.FindChild("CardCt"));
                parent.gameObject.SetActive(false);

                m_SceneBhv.OnCompleted();
            }
        }

        /// <summary>
        /// Shows the talk at m_Data.m_Index as a bubble next to one hero's head, advances the index
        /// and sets step 2 so the life timer decides when to call this again. Step 1 calls it once,
        /// and step 2 calls it each time m_LifeTime expires, which walks m_TalksData one entry per
        /// timer. When the index runs past the end, or a talk cannot be shown, the guide ends.
        /// </summary>
        public void ShowTalk()
        {
            bool finish = false;
            // Removes the previous bubble before the next one is created, so only one talk is
            // visible at a time.
            GuideMgr.GetInstance().ClearGuideObjects();
            if (m_Data.m_Index < m_Data.m_TalksData.Count)
            {
                TalkData talk = m_Data.m_TalksData[m_Data.m_Index];
                if (talk != null)
                {
                    Card talkCard = null;
                    Vector3 offset = new Vector3(0,0,0);
                    // A talk without a positive m_TalkTime keeps whatever m_TalkTime was left: 2
                    // at first, or the value from an earlier step.
                    if (talk.m_TalkTime > 0)
                    {
                        m_TalkTime = talk.m_TalkTime;
                    }

                    // m_Type 1 places the bubble at the local hero head with sample GuideTalkBox.
                    // m_Type 2 places it at the opponent hero head with GuideTalkBox2 and a
                    // different offset. Any other value shows nothing and leaves talkCard null.
                    if (talk.m_Type == 1)
                    {
                        talkCard = Scene.Get().GetLocalFighter().m_HeroCard;
                        offset = new Vector3(2.2f, 0, 0.5f);
                        m_ShowTipForm = GuideMgr.GetInstance().ShowMsgTipOnTransPosCt(Scene.Get().m_GameScene.GetHeroHeadTrans(true), "GuideTalkBox", offset, talk.m_Content, -1).transform;
                        m_ShowTipForm.name = "showTalk";
                    }
                    else if (talk.m_Type == 2)
                    {
                        talkCard = Scene.Get().GetOpponentFighter().m_HeroCard;
                        offset = new Vector3(2.0f, 0, -1.5f);
                        m_ShowTipForm = GuideMgr.GetInstance().ShowMsgTipOnTransPosCt(Scene.Get().m_GameScene.GetHeroHeadTrans(false), "GuideTalkBox2", offset, talk.m_Content, -1).transform;
                        m_ShowTipForm.name = "showTalk";
                    }


                    // talkCard is null for an unknown talk type or when that fighter has no hero
                    // card. Finish then stays false, and the guide ends below even if a bubble was
                    // created.
                    if (talkCard != null)
                    { 
                        m_Step = 2;
                        // A positive m_LeftTime sets how long this talk stays before the next.
                        // Otherwise 3 s is used. For example, m_LeftTime 0 gives 3 s and
                        // m_LeftTime 5 gives 5 s.
                        if (m_Data.m_TalksData[m_Data.m_Index].m_LeftTime > 0)
                        {
                            m_LifeTime = m_Data.m_TalksData[m_Data.m_Index].m_LeftTime;
                        }
                        else
                        {
                            m_LifeTime = 3f;
                        }
                        finish = true;
                        // Advancing here means the next timer expiry reads the following entry.
                        // With 3 talks, the fourth call finds m_Index 3, which is not below the
                        // count, and ends the guide.
                        m_Data.m_Index++;

                        // With m_Pause 0, completion is signalled at once while the bubble and the
                        // step-2 timer keep running. A non-zero m_Pause leaves that signal to the
                        // end of the talk list.
                        if (talk.m_Pause == 0)
                        {
                            m_SceneBhv.OnCompleted();
                        }
                    }
 
                }
            }
			
			// Reached when the list is exhausted, the entry is null or its type is unknown. Both
			// the completion signal and FinishGuide are sent.
			if (!finish)
			{
			    m_SceneBhv.OnCompleted();
			    GuideMgr.GetInstance().FinishGuide();
			} 
        }

        /// <summary>
        /// For every active child of GuideMgr.s_GuideRoot that has a "click" child, enables that
        /// child and attaches a click listener. It must be called after the tip is shown so the new
        /// tip is among the children. The listener reads GuideMgr's current guide when the click
        /// happens, not this instance's type. FirstAttack only moves this guide to step 3.
        /// ChangeSlotTip finishes and shows a follow-up tip. Every other case, including no current
        /// guide, ends the guide.
        /// </summary>
        public void AddClick()
        {
            Transform temp;
            for (int i = 0;i < GuideMgr.s_GuideRoot.childCount; i++)
            {
                temp = GuideMgr.s_GuideRoot.GetChild(i);
                // Inactive children are skipped, so tips hidden at the time of the call get no
                // listener even if shown later.
                if (temp != null && temp.gameObject.activeInHierarchy)
                {
                    Transform click = temp.FindChild("click");
                    if (click != null)
                    {
                        click.gameObject.SetActive(true);
                        GameObject btnObj = click.gameObject;
                        UiUtil.BtnAddOnClickListener(btnObj, delegate () {
                        if (GuideMgr.GetInstance().m_CurGuide != null)
                            {
                                if (GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.FirstAttack)
                                {
                                    // The FirstAttack click clears the tip and sets step 3 without
                                    // ending the guide. Step 3 then points at the same card with a
                                    // see-card tip.
                                    GuideMgr.GetInstance().ClearGuideObjects();
                                    m_Step = 3;
                                    return;
                                }
                                else if (GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.ChangeSlotTip)
                                {
                                    // The guide is finished first and the follow-up tip is created
                                    // afterwards. That tip is not stored in m_ShowTipForm and is
                                    // not tied to this guide's steps.
                                    m_SceneBhv.OnCompleted();
                                    GuideMgr.GetInstance().FinishGuide();
                                    Card cd = GuideMgr.GetHostBattleCard("黄飞虎");
                                    if ( cd!= null )
                                    {
                                        GuideMgr.GetInstance().ShowMsgTipOnTransPos(cd.GetTransform(),
                                        "GuideMagicCard", new Vector3(0, 0, 0), "Guide_MagicCard", -1);
                                    }
                                    return;
                                }
                            }
                            m_SceneBhv.OnCompleted();
                            GuideMgr.GetInstance().FinishGuide();
                        }, true, true);
                    }
                }
            }
        }

        /// <summary>
        /// Called every frame. The specialised types are checked first; UseSkill, HelpNoUseSkill
        /// step 2, UseSkillThird, UseSkillSed, ShowTalk_NPC and ShowTalk_Tip return early.
        /// HelpNoMana, TrigerUseStackMagicCard, TrigerUseCreatureWeapon and HelpNoUseSkill at other
        /// steps fall through to the generic m_Step checks further down. By then their m_Step has
        /// usually been moved away from the values those checks handle.
        /// </summary>
        public override void OnUpdate()
        {
            // UseSkill step 1 opens a text mask. When the mask is dismissed the callback clears
            // the mask and objects and sets step 2.
            if (m_Type == EGuideType.UseSkill)
            {
                if (m_Step == 1)
                {
                    m_CurStep = 1;
                    GuideMgr.GetInstance().ActiveMaskRectHighLight(null, delegate (GameObject obj2) {
                        GuideMgr.GetInstance().CloseMaskHighLight();
                        GuideMgr.GetInstance().ClearGuideObjects();
                        m_Step = 2;
                    }, null, "Guide_FirstUseSkill");
                    // Setting step 0 right after opening the mask keeps the following frames from
                    // opening it again. Only the callback moves the guide on.
                    m_Step = 0;
                }
                else if (m_Step == 2) //手牌内法术
                {
                    m_CurStep = 2;
                    bool hasSkill = false;
                    // The card is looked up by serial id among the local fighter's battle cards.
                    // Only its first active skill is checked for usability.
                    Card cd = GuideMgr.GetBattleCardById(m_Data.m_CardSid, Scene.Get().GetLocalFighter());
                    if (cd != null)
                    {
                        CreatureCard creature = cd.ToCreatureCard();
                        if (creature != null)
                        {
                            GetSkillData skillData = creature.m_GetActiveSkills[0];
                            if (skillData != null)
                            {
                                if (SkillSelectPanel.CanUseActiveSkill(creature, skillData))
                                {
                                    hasSkill = true;;
                                }
                            }
                        }
                    }
                    // If the skill can be used, the card is highlighted, completion is signalled
                    // and the step parks at 0. The actual end comes from OnUseSkillResult or an
                    // end-turn click. If the card, its creature form or a usable skill is missing,
                    // the guide ends at once.
                    if (hasSkill)
                    {
                        m_UseCard = cd;
                        string str = "GuideUseSkill";

                        GuideMgr.GetInstance().ClearGuideObjects();
                        GameObject tipObj = GuideMgr.GetInstance().ShowMsgTipOnTransPos(cd.GetTransform(), str, new Vector3(0, 0, 0),"", -1);
                        m_SceneBhv.OnCompleted();
                        m_Step = 0;

                        // The highlighted card's id is written back into m_Data.m_CardId,
                        // replacing whatever the guide data held.
                        m_Data.m_CardId = cd.GetCardData().GetId();
                        if (tipObj != null)
                        {
                            m_ShowTipForm = tipObj.transform;
                        }
                    }
                    else
                    {
                        m_SceneBhv.OnCompleted();
                        GuideMgr.GetInstance().FinishGuide();
                    }
                }
                // Returning keeps UseSkill out of the generic step checks below.
                return;
            } else if (m_Type == EGuideType.HelpNoMana)
            {
                if (m_Step == 1)
                {
                    // HelpNoMana shows one mask. Dismissing it ends the guide and calls
                    // HelpTip.TryMana(false).
                    GuideMgr.GetInstance().ActiveMaskRectHighLight(null, delegate (GameObject obj2) {
                        m_SceneBhv.OnCompleted();
                        GuideMgr.GetInstance().FinishGuide();
                        HelpTip.GetInstance().TryMana(false);
                    }, null, "Guide_HelpTipMan");
                    // With m_Step at 0 after the mask opens, the generic step checks below find
                    // nothing to do for this type.
                    m_Step = 0;
                }
            } 
            else if( m_Type == EGuideType.TrigerUseStackMagicCard )
            {
                if( m_Step == 1 )
                {
                    // This stack-magic guide runs in three steps. Step 1 shows a mask whose
                    // callback sets step 2. Step 2 points at the hand card. Step 3 checks every
                    // frame that the card can still be played.
                    GuideMgr.GetInstance().ActiveMaskRectHighLight(null, delegate(GameObject obj2) {
                        m_Step = 2;
                    }, null, "Guide_1003_6");
                    m_Step = 0;
                }
                else if( m_Step == 2 )
                {
                    GuideMgr.GetInstance().ClearGuideObjects();
                    // The hand card is found by m_Data.m_CardSid. If it has left the hand, the
                    // guide ends instead of pointing at nothing.
                    Card cd = GuideMgr.GetHostHandCardBySerialId(m_Data.m_CardSid);
                    if( cd != null )
                    {
                        Transform trans = cd.GetTransform();
                        GuideMgr.GetInstance().ShowMsgTipOnTransPos(trans, "GuideSeeCard", new Vector3(0, 0, 1), "Guide_SeeCard", -1);
                        m_Step = 3;
                    }
                    else
                    {
                        m_SceneBhv.OnCompleted();
                        GuideMgr.GetInstance().FinishGuide();
                        m_Step = 0;
                    }
                }
                else if( m_Step == 3 )
                {
                    // Any one failed check ends the guide. The checks are: the card is gone, mana
                    // is below the card's level value (for example level 3 with 2 mana), or the
                    // local fighter lacks priority or the scene is not in Action.
                    bool hasInvalid = false;
                    Card cd = GuideMgr.GetHostHandCardBySerialId(m_Data.m_CardSid);
                    if( cd != null )
                    {
                        int cost = cd.GetCardData().GetLevel().m_Value;
                        if( Scene.Get().GetLocalFighter().m_Mana < cost )
                        {
                            hasInvalid = true;
                        }
                    }
                    else
                    {
                        hasInvalid = true;
                    }
                    // This guide compares against the priority fighter. The weapon guide below
                    // compares against the active fighter instead.
                    if( Scene.Get().m_LocalFighterIndex != Scene.Get().m_PriorityFighterIndex || Scene.Get().m_SceneState != ESceneState.Action )
                    { 
                        hasInvalid = true;
                    }
                    if( hasInvalid )
                    {
                        m_Step = 0;
                        m_SceneBhv.OnCompleted();
                        GuideMgr.GetInstance().FinishGuide();
                    }
                    else
                    { 
                        // While the card stays playable the guide waits. It ends when
                        // m_Data.m_SeeCard is set and GameScene.CheckPreviewCard returns true.
                        if( m_Data != null && m_Data.m_SeeCard)
                        { 
                            if( GameScene.CheckPreviewCard() )
                            {
                                GuideMgr.GetInstance().ClearGuideObjects();
                                m_SceneBhv.OnCompleted();
                                GuideMgr.GetInstance().FinishGuide();
                            }
                        }
                    }
                }
            }
            else if( m_Type == EGuideType.TrigerUseCreatureWeapon )
            {
                if( m_Step == 1 )
                {
                    // The weapon guide follows the same three-step pattern as the stack-magic
                    // guide. Step 2 needs both the weapon card in hand and the target creature on
                    // the local battle field.
                    GuideMgr.GetInstance().ActiveMaskRectHighLight(null, delegate(GameObject obj2) {
                        m_Step = 2;
                    }, null, "Guide_TrigerUseCreatureWeapon");
                    m_Step = 0;
                }
                else if( m_Step == 2 )
                {
                    GuideMgr.GetInstance().ClearGuideObjects();
                    Card cd = GuideMgr.GetHostHandCardBySerialId(m_Data.m_CardSid);
                    Card targetCard = GuideMgr.GetBattleCardById(m_Data.m_SelfCardSid, Scene.Get().GetLocalFighter());
                    if( cd != null && targetCard != null )
                    {
                        // The drag tip is placed on the hand card. Its "finger" child is animated
                        // toward the target, and its "des" child is placed at the target.
                        GameObject tipObj = GuideMgr.GetInstance().ShowMsgTipOnTransPos(cd.GetTransform(), "GuideDrapTarget", new Vector3(0, 0, 0), "", -1);
                        Transform finger = tipObj.transform.Find("finger");
                        // The target's world position is converted to a screen point. Only its x
                        // and y are used later, with z set to 0.
                        Vector3 tarPos = Camera.main.WorldToScreenPoint(targetCard.GetTransform().position);
                        if (finger != null)
                        {
                            // SetLoops(-1, LoopType.Restart) makes the finger travel to the target
                            // over 2 s and jump back to its start, repeating without limit.
                            finger.DOMove(new Vector3(tarPos.x, tarPos.y, 0), 2.0f).SetLoops(-1, LoopType.Restart);
                        }
                        m_ShowTipForm = tipObj.transform;
						
                        Transform des = tipObj.transform.Find("des");
                        if( des )
                        {
                            des.position = new Vector3(tarPos.x, tarPos.y, 0);
                        }

                        // If the guide has no data object, one is created before the card ids are
                        // recorded.
                        if (m_Data == null)
                        {
                            m_Data = new GuideBoundleData();
                        }
                        // Both the weapon's card id and the target's card id are written to
                        // m_Data.
                        m_Data.m_CardId = cd.GetCardData().GetId();
                        m_Data.m_ToCardId = targetCard.GetCardData().GetId();
                        m_Step = 3;
                    }
                    else
                    {
                        m_SceneBhv.OnCompleted();
                        GuideMgr.GetInstance().FinishGuide();
                        m_Step = 0;
                    }
                }
                else if( m_Step == 3 )
                {
                    // Step 3 ends the guide when any check fails. The checks are: the weapon card
                    // is still in hand, mana covers its level value, the target is still a
                    // creature on the field with a free weapon slot, and the local fighter is
                    // active in the Action state.
                    bool hasInvalid = false;
                    Card cd = GuideMgr.GetHostHandCardBySerialId(m_Data.m_CardSid);
                    if( cd != null )
                    {
                        int cost = cd.GetCardData().GetLevel().m_Value;
                        if( Scene.Get().GetLocalFighter().m_Mana < cost )
                        {
                            hasInvalid = true;
                        }
                    }
                    else
                    {
                        hasInvalid = true;
                    }
                    // 检查武器卡是否还能使用
                    Card targetCard = GuideMgr.GetBattleCardById(m_Data.m_SelfCardSid, Scene.Get().GetLocalFighter());
                    if( targetCard != null )
                    { 
                        CreatureCard targetCreature = targetCard.ToCreatureCard();
                        if( targetCreature != null )
                        {
                            // A creature already holding its maximum weapon count cannot take this
                            // weapon. For example, 2 weapons of a maximum of 2 fails the check.
                            if( targetCreature.GetWeaponCount() >= targetCreature.GetMaxWeaponCount() )
                            {
                                hasInvalid = true;
                            }
                        }
                        else
                        {
                            hasInvalid = true;
                        }
                    }
                    else
                    {
                        hasInvalid = true;
                    }

                    if( Scene.Get().m_LocalFighterIndex != Scene.Get().m_ActiveFighterIndex || Scene.Get().m_SceneState != ESceneState.Action )
                    { 
                        hasInvalid = true;
                    }
                    // While every check passes this branch does nothing more, and the drag tip
                    // stays in place.
                    if( hasInvalid )
                    {
                        m_Step = 0;
                        m_SceneBhv.OnCompleted();
                        GuideMgr.GetInstance().FinishGuide();
                    }
                }
            }
            else if (m_Type == EGuideType.HelpNoUseSkill)
            {
                if (m_Step == 1)
                {
                    // HelpNoUseSkill step 1 shows a mask whose callback sets step 2.
                    GuideMgr.GetInstance().ActiveMaskRectHighLight(null, delegate (GameObject obj2) {
                        m_Step = 2;
                    }, null, "Guide_HelpTipSkill");
                    m_Step = 0;
                }  
                else if (m_Step == 2)
                {
                    // First scans the local hero's active skills. A skill qualifies only if its
                    // limit type has the Menu bit set and SkillSelectPanel allows it now. A match
                    // shows the hero skill tip.
                    for (int i = 0; i < Scene.Get().GetLocalFighter().GetHeroCard().GetActiveSkillCount(); i++)
                    {
                        GetSkillData skillData = Scene.Get().GetLocalFighter().GetHeroCard().m_GetActiveSkills[i];
                        ActiveSkillData skiilb = skillData.GetActiveSkillData();
                        // The limit type is a bit set. The Menu flag is tested by a bitwise AND
                        // with the enum's int value, so other bits may be set as well.
                        if (skiilb != null && (skiilb.m_UseSkillLimitType & (int)EUseSkillLimitType.Menu) > 0)
                        {
                            if (SkillSelectPanel.CanUseActiveSkill(Scene.Get().GetLocalFighter().GetHeroCard(), skillData))
                            {
                                GuideMgr.GetInstance().ClearGuideObjects();
                                Transform tran = Scene.Get().GetLocalFighter().GetHeroCard().GetTransform();
                                GuideMgr.GetInstance().ShowMsgTipOnTransPos(tran, "GuideUseSkillThird", new Vector3(0, 0, 0), "", -1);
                            }
                        }
                    }
                    // Then scans local battle-zone creatures whose first active skill is usable.
                    // Each match clears guide objects before showing its tip, so only the last
                    // match's tip remains visible.
                    for (int i = 0; i < Scene.Get().GetLocalFighter().m_BattleZone.GetCardCount(); i++)
                    {
                        Card cd = Scene.Get().GetLocalFighter().m_BattleZone.GetCardByIndex(i);
                        if (cd != null)
                        {
                            CreatureCard creature = cd.ToCreatureCard();
                            if (creature != null)
                            {
                                if (creature.GetActiveSkillCount() > 0)
                                {
                                    if (SkillSelectPanel.CanUseActiveSkill(creature, creature.m_GetActiveSkills[0]))
                                    {
                                        string str = "GuideUseSkill";
                                        // Hero cards on the battle zone get the GuideUseSkillThird
                                        // sample. Other creatures get GuideUseSkill.
                                        if (cd.GetCardData().m_Type == ECardType.Hero)
                                        {
                                            str = "GuideUseSkillThird";
                                        }

                                        GuideMgr.GetInstance().ClearGuideObjects();
                                        GuideMgr.GetInstance().ShowMsgTipOnTransPos(cd.GetTransform(), str, new Vector3(0, 0, 0), "", -1);
                                    }
                                }
                            }
                        }
                    }

                    // The step parks at 0 even when nothing matched. This guide then ends only
                    // through OnUseSkillResult or an end-turn click.
                    m_Step = 0;
                    return;
                }
            }
            else if (m_Type == EGuideType.UseSkillThird) //第三关法术
            {
                if (m_Step == 1)
                {
                    m_CurStep = 1;
                    // UseSkillThird steps 1 and 2 mirror UseSkill, with a different mask text key.
                    GuideMgr.GetInstance().ActiveMaskRectHighLight(null, delegate (GameObject obj2) {
                        GuideMgr.GetInstance().CloseMaskHighLight();
                        GuideMgr.GetInstance().ClearGuideObjects();
                        m_Step = 2;
                    }, null, "Guide_ThirdUseSkill");
                    m_Step = 0;
                }
                else if (m_Step == 2) //手牌内法术
                {
                    m_CurStep = 2;
                    bool hasSkill = false;
                    Card cd = GuideMgr.GetBattleCardById(m_Data.m_CardSid, Scene.Get().GetLocalFighter());
                    if (cd != null)
                    {
                        CreatureCard creature = cd.ToCreatureCard();
                        if (creature != null)
                        {
                            GetSkillData skillData = creature.m_GetActiveSkills[0];
                            if (skillData != null)
                            {
                                if (SkillSelectPanel.CanUseActiveSkill(creature, skillData))
                                {
                                    hasSkill = true; ;
                                }
                            }
                        }
                    }
                    if (hasSkill)
                    {
                        m_UseCard = cd;
                        string str = "GuideUseSkill";

                        GuideMgr.GetInstance().ClearGuideObjects();
                        GameObject tipObj = GuideMgr.GetInstance().ShowMsgTipOnTransPos(cd.GetTransform(), str, new Vector3(0, 0, 0), "", -1);
                        m_SceneBhv.OnCompleted();
                        m_Step = 0;

                        m_Data.m_CardId = cd.GetCardData().GetId();
                        if (tipObj != null)
                        {
                            m_ShowTipForm = tipObj.transform;
                        }
                    }
                    else
                    {
                        m_SceneBhv.OnCompleted();
                        GuideMgr.GetInstance().FinishGuide();
                    }
                }
                else if (m_Step == 3) //正在释放法术
                {
                    m_CurStep = 3;
                    if (Scene.Get().m_SetSkillArgs.m_OperateType == EOperateType.UseActiveSkill)
                    {
                        // Log id 1 is recorded every frame this block runs. If no target is found,
                        // the step stays 3 and the record repeats next frame.
                        OnRecordLogId(1);
                        GuideMgr.GetInstance().ClearGuideObjects();
                        {
                            Card cd = null;
                            // A positive m_SelfCardSid takes precedence and is searched on the
                            // local side. m_OppCardSid is searched on the opponent side only when
                            // the self sid is not positive.
                            if (m_Data.m_SelfCardSid > 0)
                            {
                                cd = GuideMgr.GetBattleCardById(m_Data.m_SelfCardSid, Scene.Get().GetLocalFighter());
                            }
                            else if (m_Data.m_OppCardSid > 0)
                            {
                                cd = GuideMgr.GetBattleCardById(m_Data.m_OppCardSid, Scene.Get().GetOpponentFighter());
                            }

                            if (cd != null)
                            {
                                GameObject tipObj = GuideMgr.GetInstance().ShowMsgTipOnTransPos(cd.GetTransform(), "GuideUseSkillSed", new Vector3(0, 0, 0), "", -1);
                                if (tipObj != null)
                                {
                                    m_ShowTipForm = tipObj.transform;
                                }

                                m_Step = 0;
                            }
                        }
                    }
                }
                return;
            }
            else if (m_Type == EGuideType.UseSkillSed) //第二关法术
            {
                // UseSkillSed step 1 looks for the card by m_Data.m_CardSid on the local battle
                // field first.
                if (m_Step == 1)
                {
                    m_CurStep = 1;
                    bool hasSkill = false;
                    Card cd = GuideMgr.GetBattleCardById(m_Data.m_CardSid, Scene.Get().GetLocalFighter());
                    if (cd != null)
                    {
                        CreatureCard creature = cd.ToCreatureCard();
                        if (creature != null)
                        {
                            GetSkillData skillData = creature.m_GetActiveSkills[0];
                            if (skillData != null)
                            {
                                if (SkillSelectPanel.CanUseActiveSkill(creature, skillData))
                                {
                                    hasSkill = true; ;
                                }
                            }
                        }
                    }
                    // If no battle card matches, the serial id is searched among the hero's weapon
                    // slots. A match makes hasSkill true if any of the hero's active skills is
                    // usable, not only one tied to that weapon.
                    if (cd == null)
                    {
                        CreatureCard heroCreature = Scene.Get().GetLocalFighter().GetHeroCard();
                        // Slots are walked up to GetMaxWeaponCount. Empty slots are skipped, and
                        // the loop stops at the first weapon whose serial id, widened to long,
                        // equals the stored sid.
                        for(int i = 0; i < heroCreature.GetMaxWeaponCount(); i++)
                        {
                            if (heroCreature.m_Weapons[i] != null)
                            {
                                if ((long)heroCreature.m_Weapons[i].m_SerialId == m_Data.m_CardSid)
                                {
                                    cd = heroCreature.m_Weapons[i];
                                    foreach (GetSkillData skill in heroCreature.m_GetActiveSkills)
                                    {
                                        if (skill != null)
                                        {
                                            if (SkillSelectPanel.CanUseActiveSkill(heroCreature, skill))
                                            {
                                                hasSkill = true; ;
                                            }
                                        }
                                    }
                                    break;
                                }

                            }
                        }
                    }
                    // Chooses the tip sample. A hero uses the equip sample when the hero card is
                    // not shown and the third-skill sample when it is. A weapon uses the equip
                    // sample. Anything else uses the plain skill sample.
                    if (hasSkill)
                    {
                        m_UseCard = cd;
                        string str = "GuideUseSkill";
                        if (m_UseCard.GetCardData().m_Type == ECardType.Hero)
                        {
                            if (!GameScene.Get().IsShowHeroCard())
                            {
                                str = "GuideUseSkillEquip";
                            }
                            else
                            {
                                str = "GuideUseSkillThird";
                            }
                        }
                        else if (m_UseCard.ToWeaponCard() != null)
                        {
                            str = "GuideUseSkillEquip";
                        }

                        GuideMgr.GetInstance().ClearGuideObjects();
                        GameObject tipObj = GuideMgr.GetInstance().ShowMsgTipOnTransPos(cd.GetTransform(), str, new Vector3(0, 0, 0), "", -1);
                        m_SceneBhv.OnCompleted();
                        m_Step = 0;

                        m_Data.m_CardId = cd.GetCardData().GetId();
                        if (tipObj != null)
                        {
                            m_ShowTipForm = tipObj.transform;
                        }
                    }
                    else
                    {
                        m_SceneBhv.OnCompleted();
                        GuideMgr.GetInstance().FinishGuide();
                    }
                }
                else if (m_Step == 2) //正在释放法术
                {
                    m_CurStep = 2;
                    if (Scene.Get().m_SetSkillArgs.m_OperateType == EOperateType.UseActiveSkill)
                    {
                        GuideMgr.GetInstance().ClearGuideObjects();
                        OnRecordLogId(1);
                        {
                            // A positive m_Slot with a positive m_DeadSid means the player must
                            // pick a card in the choose table. The guide ends if the table is
                            // missing or not active.
                            if (m_Data.m_Slot > 0)
                            {
                                if (m_Data.m_DeadSid > 0)
                                {
                                    if(SceneMgr.GetInstance().m_GameScene !=null && SceneMgr.GetInstance().m_GameScene.m_ChooseTable != null)
                                    {
                                        if (SceneMgr.GetInstance().m_GameScene.m_ChooseTable.IsActived())
                                        {
                                            List<Card> cardList = SceneMgr.GetInstance().m_GameScene.m_ChooseTable.m_Cards;
                                            for (int i = 0; i < cardList.Count; i++)
                                            {
                                                if ((long)cardList[i].m_SerialId == m_Data.m_DeadSid)
                                                {
                                                    // The step is set to 0 before scheduling so later
                                                    // frames do not schedule the delayed tip again.
                                                    m_Step = 0;
                                                    // The tip is shown after 0.5 s, tied to the table
                                                    // root. The delegate captures the loop variable i,
                                                    // which still holds the matching index because the
                                                    // loop breaks right after scheduling.
                                                    Util.DelayCall(0.5f, GameScene.GetTableRoot(), delegate ()
                                                    {
                                                        GuideMgr.GetInstance().ClearGuideObjects();
                                                        GameObject tipObj = GuideMgr.GetInstance().ShowMsgTipOnTransPos(cardList[i].GetTransform(), "GuideUseSkillSed", new Vector3(0, 0, 0), "", -1);
                                                        if (tipObj != null)
                                                        {
                                                            m_ShowTipForm = tipObj.transform;
                                                        }
                                                    }
                                                    );
                                                    break;
                                                }
                                            }

                                        }
                                        else
                                        {
                                            GuideMgr.GetInstance().FinishGuide();
                                            m_SceneBhv.OnCompleted();
                                        }

                                    }
                                    else
                                    {
                                        GuideMgr.GetInstance().FinishGuide();
                                        m_SceneBhv.OnCompleted();
                                    }
                                }
                                else
                                {
                                    // With no dead sid, the tip goes on a battle zone slot. The
                                    // path is built from the slot number, so slot 2 gives
                                    // "FighterDown/CZBattle/Zone2".
                                    Transform sedTrans = Scene.Get().m_GameScene.GetObject().transform.Find("FighterDown/CZBattle/Zone" + m_Data.m_Slot);
                                    GameObject tipObj = GuideMgr.GetInstance().ShowMsgTipOnTransPos(sedTrans, "GuideUseSkillSed", new Vector3(0, 0, 0), "", -1);
                                    if (tipObj != null)
                                    {
                                        m_ShowTipForm = tipObj.transform;
                                    }

                                    m_Step = 0;
                                }
                            }

                            // This target search runs after the slot branch. With a slot and a
                            // target sid both set, the target tip is added next to the slot tip,
                            // and the slot tip is not cleared.
                            Card cd = null;
                            if (m_Data.m_SelfCardSid > 0)
                            {
                                cd = GuideMgr.GetBattleCardById(m_Data.m_SelfCardSid, Scene.Get().GetLocalFighter());
                            }
                            else if (m_Data.m_OppCardSid > 0)
                            {
                                cd = GuideMgr.GetBattleCardById(m_Data.m_OppCardSid, Scene.Get().GetOpponentFighter());
                            }

                            // Returning is needed only here to leave step 2 early. Otherwise the
                            // method reaches the return after this type's branches anyway.
                            if (cd != null)
                            {
                                GameObject tipObj = GuideMgr.GetInstance().ShowMsgTipOnTransPos(cd.GetTransform(), "GuideUseSkillSed", new Vector3(0, 0, 0), "", -1);
                                if (tipObj != null)
                                {
                                    m_ShowTipForm = tipObj.transform;
                                }

                                m_Step = 0;
                                return;
                            }
                        }
                    }
                }
                else if (m_Step == 3) //播放动画，判定优先权
                {
                    m_CurStep = 3;
                    if ( m_Data.m_Slot > 0 && m_Data.m_DeadSid > 0 )
                    {
                        if(SceneMgr.GetInstance().m_GameScene != null && SceneMgr.GetInstance().m_GameScene.m_ChooseTable != null)
                        {
                            if (SceneMgr.GetInstance().m_GameScene.m_ChooseTable.IsActived())
                            {
                                Transform tableChoose = SceneMgr.GetInstance().m_GameScene.m_ChooseTable.m_Btn;
                                GuideMgr.GetInstance().ClearGuideObjects();
                                GameObject tipObj = GuideMgr.GetInstance().ShowMsgTipOnTransPos(tableChoose, "GuideUseSkillSed", new Vector3(0, 0, 0), "", -1);
                                if (tipObj != null)
                                {
                                    m_ShowTipForm = tipObj.transform;
                                }

                                m_Step = 0;
                            }
                            else
                            {
                                GuideMgr.GetInstance().FinishGuide();
                                m_SceneBhv.OnCompleted();
                            }
                        }
                        else
                        {
                            GuideMgr.GetInstance().FinishGuide();
                            m_SceneBhv.OnCompleted();
                        }
                    }
                    else
                    {
                        GuideMgr.GetInstance().FinishGuide();
                        m_SceneBhv.OnCompleted();
                    }
                }
                else if (m_Step == 4) //播放动画，判定优先权
                {
                    m_CurStep = 4;
                    if (m_Data.m_Slot > 0 && m_Data.m_DeadSid > 0)
                    {
                        GuideMgr.GetInstance().ClearGuideObjects();
                        {
                            Transform sedTrans = Scene.Get().m_GameScene.GetObject().transform.Find("FighterDown/CZBattle/Zone" + m_Data.m_Slot);
                            GameObject tipObj = GuideMgr.GetInstance().ShowMsgTipOnTransPos(sedTrans, "GuideUseSkillSed", new Vector3(0, 0, 0), "", -1);
                            if (tipObj != null)
                            {
                                m_ShowTipForm = tipObj.transform;
                            }

                            m_Step = 0;
                        }
                    }
                    else
                    {
                        GuideMgr.GetInstance().FinishGuide();
                        m_SceneBhv.OnCompleted();
                    }
                }
                return;
            }
            else if (m_Type == EGuideType.ShowTalk_NPC) //npc
            {
                // The NPC talk runs once. The step is zeroed first, so the delayed mask and its
                // callback are the only continuation.
                if (m_Step == 1)
                {
                    m_Step = 0;
                    m_CurStep = 1;
                    if (m_Data.m_TalksData.Count > 0)
                    {
                        // Before the mask appears, the preview card is closed and both hero tip
                        // panels are hidden. Each hiding call is made with both values of its
                        // second argument, and local operations are reverted.
                        GameScene.ClosePreviewCard(null);
                        HeroTipPlane.ShowHeroTipPanel(false, true);
                        HeroTipPlane.ShowHeroSkillTipPanel(false, true);
                        HeroTipPlane.ShowHeroTipPanel(false, false);
                        HeroTipPlane.ShowHeroSkillTipPanel(false, false);
                        PlayerOperation.RevertLocalOperations();
 
                        // Only the first talk is used. Its m_Content is passed in the position
                        // where other mask calls pass a string key such as "Guide_LoseGame".
                        string sampleName = m_Data.m_TalksData[0].m_Content;
                        // With m_TalkNeedDelay equal to 1, a plain mask covers the screen for 1 s
                        // before the text mask opens. Any other value opens the text mask at once.
                        if (m_Data.m_TalksData[0].m_TalkNeedDelay == 1)
                        {
                            GuideMgr.GetInstance().ActiveMaskRect(true);
                            Util.DelayCall(1.0f, null, delegate ()
                            {
                                GuideMgr.GetInstance().ActiveMaskRect(false);
                                GuideMgr.GetInstance().ActiveMaskRectHighLight(null, delegate (GameObject obj)
                                {
                                    // Dismissing the text mask hides the shared talk object and
                                    // ends the guide.
                                    GuideMgr.s_GuideTalk.gameObject.SetActive(false);
                                    m_SceneBhv.OnCompleted();
                                    GuideMgr.GetInstance().FinishGuide();
                                }, null, sampleName);
                            }
                            );
                        }
                        else
                        {
                            GuideMgr.GetInstance().ActiveMaskRectHighLight(null, delegate (GameObject obj)
                            {
                                GuideMgr.s_GuideTalk.gameObject.SetActive(false);
                                m_SceneBhv.OnCompleted();
                                GuideMgr.GetInstance().FinishGuide();
                            }, null, sampleName);
                        }


                    }
                    else
                    {
                        GuideMgr.GetInstance().FinishGuide();
                        m_SceneBhv.OnCompleted();
                    }
                }
                return;
            }
            else if (m_Type == EGuideType.ShowTalk_Tip)
            {
                // ShowTalk_Tip shows only the first talk. m_SampleName selects the tip prefab and
                // m_Content is its text. The tip is anchored at local battle zone 3.
                if (m_Step == 1)
                {
                    m_CurStep = 1;
                    m_Step = 0;
                    if (m_Data.m_TalksData.Count > 0)
                    {
                        GameScene.ClosePreviewCard(null);
                        HeroTipPlane.ShowHeroTipPanel(false, true);
                        HeroTipPlane.ShowHeroSkillTipPanel(false, true);
                        HeroTipPlane.ShowHeroTipPanel(false, false);
                        HeroTipPlane.ShowHeroSkillTipPanel(false, false);
                        PlayerOperation.RevertLocalOperations();
 

                        TalkData talkData = m_Data.m_TalksData[0];
                        string sample = talkData.m_SampleName;

                        Transform tran = Scene.Get().m_GameScene.GetObject().transform.Find("FighterDown/CZBattle/Zone" + 3);
                        // The talk's m_OffsetY is placed in the z component of the offset, with y
                        // fixed at 0.
                        GameObject tipObj = GuideMgr.GetInstance().ShowMsgTipOnTransPos(tran, sample, new Vector3(talkData.m_OffsetX,0, talkData.m_OffsetY), talkData.m_Content, -1);
                        if (tipObj != null)
                        {
                            m_ShowTipForm = tipObj.transform;
                        }
                        // AddClick makes a click on the tip end the guide through the listener's
                        // default path.
                        AddClick();
                    }
                    else
                    {
                        GuideMgr.GetInstance().FinishGuide();
                        m_SceneBhv.OnCompleted();
                    }
                }
                return;
            }
            
            // Generic phase. At step 1 each remaining type shows its first tip and picks the step
            // that waits for the next event. A type with no branch here ends at once.
            if (m_Step == 1)
            {
                if (m_Type == EGuideType.NoAttack)
                {
                    // GetHostBattleCard is called with a null name here. If no card comes back,
                    // the guide ends instead of showing the next-round attack hint.
                    Card cd = GuideMgr.GetHostBattleCard(null);
                    if (cd != null)
                    {
                        GuideMgr.GetInstance().ShowMsgTipOnTransPos(cd.GetTransform(),
                            "GuideTipsBoxRightUp", new Vector3(0, 0, 1), "Guide_AtkNextRound", -1);
                        // Step 3 has no NoAttack handler, so the tip stays until its click
                        // listener from AddClick ends the guide.
                        m_Step = 3;
                        AddClick();
                    }
                    else
                    {
                        m_SceneBhv.OnCompleted();
                        GuideMgr.GetInstance().FinishGuide();
                    }
                }
                else if (m_Type == EGuideType.UseHandCardTip) //推荐使用手牌
                {
                    // Finds a hand card by card id and recommends playing it. OnUseCardResult ends
                    // the guide on a successful use.
                    Card cd = GuideMgr.GetHostHandCardByCardId(m_Data.m_CardId);
                    if (cd != null)
                    {
                        GuideMgr.GetInstance().ClearGuideObjects();
                        m_UseCard = cd;
                        GameObject tipObj = GuideMgr.GetInstance().ShowMsgTipOnTransPos(cd.GetTransform(),
                            "GuideRecommendUse", new Vector3(0, 0, 0), "Guide_RecommendUse", -1);
                        m_SceneBhv.OnCompleted();
                        m_Step = 0;

                        if (m_Data == null)
                        {
                            m_Data = new GuideBoundleData();
                        }
                        // The card id and serial id of the found card are stored. The serial id is
                        // narrowed to int for m_Data.m_CardSid.
                        m_Data.m_CardId = cd.GetCardData().GetId();
                        m_Data.m_CardSid = (int)cd.m_SerialId;
                        if (tipObj != null)
                        {
                            m_ShowTipForm = tipObj.transform;
                        }
                    }
                    else
                    {
                        GuideMgr.GetInstance().FinishGuide();
                        m_SceneBhv.OnCompleted();
                    }
                }
                else if (m_Type == EGuideType.OperateManaTip) //推荐放置到魔法区
                {
                    // Same pattern as UseHandCardTip, using the "Right" lookup and the mana text.
                    // The guide ends through OnPutHandCardToManaResult on a successful placement.
                    Card cd = GuideMgr.GetHostHandCardByCardIdRight(m_Data.m_CardId);
                    if (cd != null)
                    {
                        GuideMgr.GetInstance().ClearGuideObjects();
                        m_UseCard = cd;
                        GameObject tipObj = GuideMgr.GetInstance().ShowMsgTipOnTransPos(cd.GetTransform(),
                            "GuideRecommendUse", new Vector3(0, 0, 0), "Guide_RecommendMana", -1);
                        m_SceneBhv.OnCompleted();
                        m_Step = 0;

                        if (m_Data == null)
                        {
                            m_Data = new GuideBoundleData();
                        }
                        m_Data.m_CardId = m_UseCard.GetCardData().GetId();
                        m_Data.m_CardSid = (int)cd.m_SerialId;
                        if (tipObj != null)
                        {
                            m_ShowTipForm = tipObj.transform;
                        }
                    }
                    else
                    {
                        GuideMgr.GetInstance().FinishGuide();
                        m_SceneBhv.OnCompleted();
                    }
                }
                else if (m_Type == EGuideType.Shuxing)
                {
                    // The property tutorial starts 1 s later on the table root. It shows the
                    // GuideShuXing panel with a render of the first hand card, then animates the
                    // real card out of the library and into place.
                    Util.DelayCall(1.0f, GameScene.GetTableRoot(), delegate ()
                    {
                        GuideMgr.s_GuideTalk.gameObject.SetActive(false);
                        GameObject shuxingObj = GuideMgr.GetInstance().ShowMsgTip("GuideShuXing", new Vector3(0, 0, 0), "", -1);
                        Transform cardswap = shuxingObj.transform.FindChild("temp/card");
                        Transform cardpos = GameScene.GetRootTransform().FindChild("GameTabel/GuideShuxing_cardPos");
                        Card cd = GuideMgr.GetHostHandCard(null);
                        if (cd != null)
                        {
                            // A separate Card holding only the card data is rendered inside the
                            // panel's temp/card node, so the display copy does not disturb the
                            // real hand card.
                            Card testCard = new Card();
                            testCard.m_CardData = cd.GetCardData();
                            GameObject go = CardRenderCreator.GetRenderInstance(testCard, cardswap, false, true);
                            go.transform.localPosition = new Vector3(0, 0, 0);
                            go.SetActive(true);
                            CardRender testRender = new CardRender(testCard, go);
                            testRender.SetAllCardInfo();
                            go.name = "cardobj";

                            // The real card is moved under the library zone and made visible so
                            // the "myCardSend" animation plays from there. The panel is hidden
                            // until the card arrives.
                            Transform target4 = Scene.Get().GetLocalFighter().m_LibraryZone.m_Transform;
                            cd.GetTransform().SetParent(target4);
                            cd.GetGameObject().SetActive(true);

                            GameScene.ClosePreviewCard(null);
                            shuxingObj.SetActive(false);

                            Util.PlayAnimation(cd.GetTransform().transform,"myCardSend",1.0f, delegate () {
                                Transform target3 = Scene.Get().GetLocalFighter().m_HandZone.m_Transform;
                                cd.GetTransform().SetParent(target3);
                                // Once reparented to the hand zone, the card's local scale is set
                                // to cardpos scale divided by hand-zone scale. This makes the card
                                // appear at the anchor's scale. For example, an anchor at 1.2 and
                                // a hand zone at 0.8 give 1.5.
                                cd.GetTransform().DOScale(Vector3.one * (cardpos.localScale.x / target3.localScale.x), 0.5f);
                                cd.GetTransform().DOMove(cardpos.position, 0.5f).OnComplete(() =>
                                {
                                    
                                    GameScene.ClosePreviewCard(null);
                                    // After arriving, the real card is hidden and its scale reset
                                    // to one. The panel reappears with its button fading in over
                                    // 0.2 s.
                                    cd.GetGameObject().SetActive(false);
                                    cd.GetTransform().localScale = Vector3.one;
                                    shuxingObj.SetActive(true);
                                    UiUtil.SetChildrenFadeIn(shuxingObj.transform.FindChild("Button").gameObject, 0.2f);
                                }
                                );
                            });
                        }

                        // The panel is moved under MainCanvas without keeping its world position.
                        shuxingObj.transform.SetParent(GameObject.Find("MainCanvas").transform, false);
                        Transform temp = shuxingObj.transform.Find("Button");
                        if (temp != null)
                        {
                            UiUtil.BtnAddOnClickListener(temp.gameObject, delegate ()
                            {
                                // The button destroys the panel, puts the real card back at the
                                // anchor, refreshes its zone layout, and ends the guide 0.3 s
                                // later.
                                UnityEngine.Object.DestroyObject(shuxingObj);
                                if (cd != null)
                                {
                                    cd.GetTransform().position = cardpos.position;
                                    cd.GetGameObject().SetActive(true);
                                    CardZoneLayout.RefreshCardZone(cd.GetCardZone(), cd, false);
                                }
                                Util.DelayCall(0.3f, GameScene.GetTableRoot(), delegate ()
                                {
                                    m_SceneBhv.OnCompleted();
                                    GuideMgr.GetInstance().FinishGuide();
                                }
                                );
                            }, true, true);
                        }
                    });
                    // The step is zeroed immediately, so the delayed setup runs once. If no hand
                    // card exists, the panel stays visible and its button still ends the guide.
                    m_Step = 0;
                }
                else if (m_Type == EGuideType.ShowMana)
                {
                    // Until the scene and table root exist the step stays 1, so this check repeats
                    // every frame until they do.
                    if (Scene.Get() != null && Scene.Get().m_GameScene != null && Scene.Get().m_GameScene.m_TableRoot != null)
                    {
                        Transform tran = ChatBox.GetInstance().GetObject().transform.Find("GuideNode/showMana").transform;
                        // Two masks on the chat box's showMana node are chained. The first one's
                        // callback opens the second, and only the second ends the guide.
                        GuideMgr.GetInstance().ActiveMaskRectHighLight(tran, delegate (GameObject obj) {
                            GuideMgr.GetInstance().ActiveMaskRectHighLight(tran, delegate (GameObject obj2) {
                                m_SceneBhv.OnCompleted();
                                GuideMgr.GetInstance().FinishGuide();
                            }, null, "Guide_Mana2");
                        }, null, "Guide_Mana");
                        GuideMgr.GetInstance().ShowMsgTip("GuideShowMana", new Vector3(0, 0, 0), "", -1);
                        m_Step = 3;
                    }
                }
                else if (m_Type == EGuideType.StackCardTip) //自动弹出
                {
                    // The stack card is shown and completion signalled, but FinishGuide is not
                    // called from this branch.
                    m_Step = 0;
                    GuideMgr.GetInstance().ShowStackCard();
                    m_SceneBhv.OnCompleted();
                }
                else if (m_Type == EGuideType.UseStackCardOk)
                {
                    // Dismissing the mask confirms the pending skill arguments through
                    // OnSetAllArgsOK before ending the guide.
                    GuideMgr.GetInstance().ActiveMaskRectHighLight(null, delegate (GameObject obj) {
                        Scene.GetSetSkillArgs().OnSetAllArgsOK();
                        m_SceneBhv.OnCompleted();
                        GuideMgr.GetInstance().FinishGuide();
                    }, null, "Guide_StackGood");
                    m_Step = 0;
                }
                else if (m_Type == EGuideType.AttackPlayer) //攻击玩家
                {
                    // AttackPlayer and AutoAttack point at the battle card with m_Data.m_CardSid.
                    // They rely on AddClick's default listener to end the guide.
                    Card card = GuideMgr.GetBattleCardById(m_Data.m_CardSid, Scene.Get().GetLocalFighter());
                    if (card != null)
                    {
                        GuideMgr.GetInstance().ShowMsgTipOnTransPos(card.GetTransform(), "GuideTipsBoxRightUp",
                            new Vector3(0, 0, 1), "Guide_AtkPlayer", -1);
                        m_Step = 3;
                        AddClick();
                    }
                    else
                    {
                        m_SceneBhv.OnCompleted();
                        GuideMgr.GetInstance().FinishGuide();
                    }
                }
                else if (m_Type == EGuideType.ChangeSlotTip)
                {
                    // Both named battle cards must be present. The centred tip's click then goes
                    // through the ChangeSlotTip branch of AddClick's listener, which shows a
                    // follow-up tip on one of them.
                    Card card = GuideMgr.GetHostBattleCard("人鱼仙子");
                    Card cardIns = GuideMgr.GetHostBattleCard("黄飞虎");
                    if (card != null && cardIns != null)
                    {
                        GuideMgr.GetInstance().ShowMsgTip("GuideTipsBoxMid", new Vector3(0, 0, 1), "Guide_ChangeSlot", -1);
                        AddClick();
                        m_Step = 3;
                    }
                    else
                    {
                        m_SceneBhv.OnCompleted();
                        GuideMgr.GetInstance().FinishGuide();
                    }
                }
                else if (m_Type == EGuideType.AutoAttack)
                {
                    Card card = GuideMgr.GetBattleCardById(m_Data.m_CardSid, Scene.Get().GetLocalFighter());
                    if (card != null)
                    {
                        GuideMgr.GetInstance().ShowMsgTipOnTransPos(card.GetTransform(), "GuideTipsBoxRightUp",
                            new Vector3(0, 0, 1), "Guide_AutoAtk", -1);
                        m_Step = 3;
                        AddClick();
                    }
                    else
                    {
                        m_SceneBhv.OnCompleted();
                        GuideMgr.GetInstance().FinishGuide();
                    }
                }
                else if (m_Type == EGuideType.SeeNpcCard) //自动弹出
                {
                    // The opponent battle card is found by name. Step 3 has no check for this
                    // type, so OnUpdate takes no further action once the tip is shown.
                    Card card = GuideMgr.GetOppenBattleCard("值年太岁");
                    if (card != null)
                    {
                        GuideMgr.GetInstance().ShowMsgTipOnTransPos(card.GetTransform(), "GuideSeeCard",
                            new Vector3(0, 0, 1), "Guide_SeeCard", -1);
                        m_Step = 3;
                    }
                    else
                    {
                        m_SceneBhv.OnCompleted();
                        GuideMgr.GetInstance().FinishGuide();
                    }
                }
                else if (m_Type == EGuideType.SeeMagicCard) //自动弹出
                {
                    // The tip waits for m_DelayTime to run out, subtracting the frame time each
                    // frame while the step stays 1.
                    if (m_DelayTime > 0)
                    {
                        m_DelayTime -= Time.deltaTime;
                    }
                    else
                    {
                        Card card = GuideMgr.GetHostHandCard("天山折梅");
                        if (card != null)
                        {
                            GuideMgr.GetInstance().ShowMsgTipOnTransPos(card.GetTransform(), "GuideSeeCard",
                                new Vector3(0, 0, 1), "Guide_SeeCard", -1);
                            m_Step = 3;
                        }
                        else
                        {
                            m_SceneBhv.OnCompleted();
                            GuideMgr.GetInstance().FinishGuide();
                        }
                    }
                }
                else if (m_Type == EGuideType.SeeCard) //自动弹出
                {
                    // Looks for the card id in the local hand first, then in the local battle
                    // zone's entered models, then in the opponent's. The first match wins.
                    GuideMgr.GetInstance().ClearGuideObjects();
                    Card card = GuideMgr.GetHostHandCardByCardId(m_Data.m_CardId);
                    if (card == null)
                    {
                        foreach (var cd in Scene.Get().GetLocalFighter().m_BattleZone.m_EnteredCardModels)
                        {
                            if (cd != null && cd.GetCardData().GetId() == m_Data.m_CardId)
                            {
                                card = cd;
                                break;
                            }
                        }
                    }
                    if (card == null)
                    { 
                        foreach (var cd in Scene.Get().GetOpponentFighter().m_BattleZone.m_EnteredCardModels)
                        {
                            if (cd != null && cd.GetCardData().GetId() == m_Data.m_CardId)
                            {
                                card = cd;
                                break;
                            }
                        }
                    }

                    if (card != null)
                    {
                        Transform trans = card.GetTransform();
                        // When the table is not showing hero cards, a hero is pointed at through
                        // the down_head node instead of its own transform, if that node exists.
                        if (!GameScene.Get().IsShowHeroCard() && card.m_isHero)
                        {
                            Transform temp = GameScene.Get().GetObject().transform.Find("GameTabel/di/new/shadowCanvas/table/down_head");
                            if (temp)
                            {
                                trans = temp;
                            }
                        }
                        GuideMgr.GetInstance().ShowMsgTipOnTransPos(trans, "GuideSeeCard",
                            new Vector3(0, 0, 1), "Guide_SeeCard", -1);
                        m_Step = 3;
                    }
                    else
                    {
                        m_SceneBhv.OnCompleted();
                        GuideMgr.GetInstance().FinishGuide();
                    }
                }
                else if (m_Type == EGuideType.FinishTurn)
                {
                    if (Scene.Get() != null && Scene.Get().m_GameScene != null)
                    {
                        // If the end-turn button's collider is already disabled, or the end-turn
                        // click flag is set, the guide ends at once. Otherwise it waits at step 3
                        // for OnClickedEndTurn.
                        if (!Scene.Get().m_GameScene.m_Turn.GetComponent<BoxCollider>().enabled || GuideMgr.m_ClickEndFlag)
                        {
                            m_SceneBhv.OnCompleted();
                            GuideMgr.GetInstance().FinishGuide();
                        }
                        else
                        {
                            GuideMgr.GetInstance().ShowMsgTipOnTransPos(Scene.Get().m_GameScene.m_Turn.transform,
                                "GuideEndTurn", new Vector3(0, 0, 0), "Guide_EndTurn", -1);
                            m_SceneBhv.OnCompleted();
                            m_Step = 3;
                        }
                    }
                }
                else if (m_Type == EGuideType.PlayerManaAdd)
                {
                    // Mana-gain notices only run the step-2 timer: 0.5 s for the player and 3 s
                    // for the NPC. Then the guide ends.
                    m_Step = 2;
                    m_LifeTime = 0.5f;
                    m_SceneBhv.OnCompleted();
                }
                else if (m_Type == EGuideType.NpcManaAdd)
                {
                    m_Step = 2;
                    m_LifeTime = 3f;
                    m_SceneBhv.OnCompleted();
                }
                else if (m_Type == EGuideType.WinGame)
                {
                    // Points at the opponent life display. The tip's click ends the guide through
                    // AddClick.
                    Transform tran = Scene.Get().m_GameScene.GetObject().transform.Find("TabelCanvas/up/Line/Life");
                    GameObject tipobj = GuideMgr.GetInstance().ShowMsgTipOnTransPos(tran,
                            "GuideTipsBoxRightUp", new Vector3(1, 0, -1.5f), "Guide_WinGame", -1);
                    if (tipobj != null)
                    {
                        m_ShowTipForm = tipobj.transform;
                    }
                    AddClick();
                    m_Step = 3;
                }
                else if (m_Type == EGuideType.LoseGame)
                {
                    GuideMgr.GetInstance().ActiveMaskRectHighLight(null, delegate (GameObject obj) {
                        m_SceneBhv.OnCompleted();
                        GuideMgr.GetInstance().FinishGuide();
                    }, null, "Guide_LoseGame");
                    m_Step = 3;
                }
                else if (m_Type == EGuideType.ManaOk)
                {
                    if (Scene.Get() != null && Scene.Get().m_GameScene != null && Scene.Get().m_GameScene.m_TableRoot != null)
                    {
                        Transform form = ChatBox.GetInstance().GetObject().transform.Find("GuideNode/showMana").transform;
                        GuideMgr.GetInstance().ActiveMaskRectHighLight(form, delegate (GameObject obj) {
                            m_SceneBhv.OnCompleted();
                            GuideMgr.GetInstance().FinishGuide();
                        }, null, "Guide_ManaOk");
                        GuideMgr.GetInstance().ShowMsgTip("GuideManaOK", new Vector3(0, 0, 0), "", -1);
                        m_Step = 3;
                    }
                }
                else if (m_Type == EGuideType.AutoFullMana) //自动法力值
                {
                    {
                        // The tip is offset from the mana zone by (-6, 4, 0). AddClick ends the
                        // guide when it is clicked.
                        Transform tran = Scene.Get().GetLocalFighter().m_ManaZone.m_Transform;
                        GuideMgr.GetInstance().ShowMsgTipOnTransPos(tran,
                                "GuideTipsBoxRightUp", new Vector3(-6, 4, 0), "Guide_AutoFullMana", -1);
                        m_Step = 3;
                        AddClick();
                    }
                }
                else if (m_Type == EGuideType.ShowTarget)
                {
                    if (Scene.Get() != null)
                    {
                        // The tip shows m_Data.m_String as its text, and the tip's Button child
                        // ends the guide.
                        GameObject tipObj = GuideMgr.GetInstance().ShowMsgTip("GuideSceneTarget", new Vector3(0, 0, 0), m_Data.m_String, -1);
                        m_Step = 3;
                        UiUtil.BtnAddOnClickListener(tipObj.transform.FindChild("Button").gameObject, delegate ()
                        {
                            m_SceneBhv.OnCompleted();
                            GuideMgr.GetInstance().FinishGuide();
                        }, true, true);
                    }
                }
                else if (m_Type == EGuideType.ShowBeginTalk)
                {
                    // The level number is the current level id minus 1000, raised to at least 1.
                    // Id 1003 gives key "BeforeBattle3", and an id of 1000 or below gives
                    // "BeforeBattle1".
                    int level = Player.GetLocalPlayer().m_DupScene.m_CurLevelId - 1000;
                    if (level < 1)
                    {
                        level = 1;
                    }

                    string str = "BeforeBattle" + level;
                    GuideMgr.GetInstance().ActiveMaskRectHighLight(null, delegate (GameObject obj) {
                        str = "BeforeBattleSed" + level;
                        // A second talk is shown only if Util.GetString returns a value that
                        // differs from its key and is not the empty string. With a second talk,
                        // log id 2 is recorded; without one, log id 1.
                        if (str != Util.GetString(str) && Util.GetString(str) != "")
                        {
                            GuideMgr.GetInstance().ActiveMaskRectHighLight(null, delegate (GameObject sedObj) {
                                OnRecordLogId(2);
                                GuideMgr.s_GuideTalk.gameObject.SetActive(false);
                                m_SceneBhv.OnCompleted();
                                GuideMgr.GetInstance().FinishGuide();
                            }, null, str);
                        }
                        else
                        {
                            OnRecordLogId(1);
                            GuideMgr.s_GuideTalk.gameObject.SetActive(false);
                            m_SceneBhv.OnCompleted();
                            GuideMgr.GetInstance().FinishGuide();
                        }

                    }, null, str);
                    m_Step = 3;
                }
                else if( m_Type == EGuideType.DragToManaTip ) //拖动到魔法区
                {
                    // If the local fighter has not yet put a card into mana, the guide points at
                    // the mana zone and waits at step 3. Otherwise it ends.
                    if( Scene.Get() != null && !Scene.Get().GetLocalFighter().m_HasPutToMana )
                    {
                        Transform tran = Scene.Get().GetLocalFighter().m_ManaZone.m_Transform;
                        GuideMgr.GetInstance().ShowMsgTipOnTransPos(tran,
                                "GuideCanPutMana", new Vector3(0, 0, 0), "Guide_CanPutMana", -1);
                        m_SceneBhv.OnCompleted();
                        m_Step = 3;
                    }
                    else
                    {
                        m_SceneBhv.OnCompleted();
                        GuideMgr.GetInstance().FinishGuide();
                    }
                }
                else if (m_Type == EGuideType.PlayerSkill)
                {
                    if (Scene.Get() != null && Scene.Get().m_GameScene != null && Scene.Get().m_GameScene.m_TableRoot != null)
                    {
                        // On turns 2 and 4 a mask explains the hero skill, with the text key
                        // chosen by whether the level id is 1004. Its callback moves the guide to
                        // step 3. Other turns jump straight to step 4.
                        if (Scene.Get().m_TurnCount == 4 || Scene.Get().m_TurnCount == 2)
                        {
                            string str = "";
                            if (Player.GetLocalPlayer().m_DupScene.m_CurLevelId == 1004)
                            {
                                str = "Guide_PlayerSkillTips";
                            } 
                            else
                            {
                                str = "Guide_PlayerSkillTips2";
                            }
                            Transform tran = ChatBox.GetInstance().GetObject().transform.Find("GuideNode/showSkill").transform;
                            GuideMgr.GetInstance().ActiveMaskRectHighLight(tran, delegate (GameObject obj) {
                                GuideMgr.GetInstance().CloseMaskHighLight();
                                GuideMgr.s_GuideTalk.gameObject.SetActive(false);
                                m_Step = 3;
                            }, null, str);
                            m_Step = 0;
                        }
                        else
                        {
                            m_Step = 4;
                        }
                    }
                }
                else if (m_Type == EGuideType.UseDamageSill)
                {
                    // While no active-skill selection is in progress, the named monster is pointed
                    // at. Step 3 then waits for skill selection to start.
                    if (Scene.Get().m_SetSkillArgs == null || Scene.Get().m_SetSkillArgs.m_OperateType != EOperateType.UseActiveSkill)
                    {
                        GuideMgr.GetInstance().ClearGuideObjects();
                        Card tempCard = GuideMgr.GetSceneCard("值年太岁");
                        if (tempCard != null)
                        {
                            Transform tran = tempCard.GetTransform();
                            GuideMgr.GetInstance().ShowMsgTipOnTransPos(tran, "GuideUseMonsterSkill", new Vector3(0, 0, 0), "Guide_UseSkill", -1);
                            m_Step = 3;
                        }
                    }
                }
                else if (m_Type == EGuideType.NpcSkill)
                {
                    // The mask text depends on level id 1004 or 1504. Any other level passes an
                    // empty key.
                    if (Scene.Get() != null && Scene.Get().m_GameScene != null && Scene.Get().m_GameScene.m_TableRoot != null)
                    {
                        string str = "";
                        if (Player.GetLocalPlayer().m_DupScene.m_CurLevelId == 1004)
                        {
                            str = "Guide_NpcSkill";
                        }
                        else if (Player.GetLocalPlayer().m_DupScene.m_CurLevelId == 1504)
                        {
                            str = "Guide_NpcSkill2";
                        }
                        Transform tran = ChatBox.GetInstance().GetObject().transform.Find("GuideNode/showNpc").transform;
                        GuideMgr.GetInstance().ActiveMaskRectHighLight(null, delegate (GameObject obj)
                        {
                            GuideMgr.s_GuideTalk.gameObject.SetActive(false);
                            GuideMgr.GetInstance().CloseMaskHighLight();
                            // After the mask, the tip points at opponent zone 7. Step 3 then ends
                            // the guide once the player has looked at a card and closed the
                            // preview.
                            if (Scene.Get() != null && Scene.Get().m_GameScene != null)
                            {
                                Transform form = Scene.Get().m_GameScene.GetObject().transform.Find("FighterUp/CZBattle/Zone7");
                                GuideMgr.GetInstance().ShowMsgTipOnTransPos(form, "GuideNpcSkill", new Vector3(0, 0, 1), "", -1);
                                m_Step = 3;
                            }
                            else
                            {
                                m_SceneBhv.OnCompleted();
                                GuideMgr.GetInstance().FinishGuide();
                            }
                        }, null, str);
                        m_Step = 0;
                    }
                }
                else if (m_Type == EGuideType.SeeNpcEquip) //自动弹出
                {
                    if (Scene.Get() != null && Scene.Get().m_GameScene != null && Scene.Get().m_GameScene.m_TableRoot != null)
                    {
                        Transform tran = ChatBox.GetInstance().GetObject().transform.Find("GuideNode/showNpc").transform;
                        GuideMgr.GetInstance().ActiveMaskRectHighLight(null, delegate (GameObject obj)
                        {
                            GuideMgr.s_GuideTalk.gameObject.SetActive(false);
                            GuideMgr.GetInstance().CloseMaskHighLight();
                            // The opponent's equipment card is looked up by m_Data.m_CardSid after
                            // the mask closes. If it is missing, the guide ends.
                            Card equipCard = GuideMgr.GetEquipCardById(m_Data.m_CardSid, Scene.Get().GetOpponentFighter());
                            if (Scene.Get() != null && Scene.Get().m_GameScene != null && equipCard != null)
                            {
                                Transform form = Scene.Get().m_GameScene.GetObject().transform.Find("FighterUp/CZBattle/Zone7/Equips/Equip1");
                                GuideMgr.GetInstance().ShowMsgTipOnTransPos(equipCard.GetTransform(), "GuideNpcEquip", new Vector3(0, 0, 0), "GuideNpcEquip", -1);
                                m_Step = 3;
                            }
                            else
                            {
                                m_SceneBhv.OnCompleted();
                                GuideMgr.GetInstance().FinishGuide();
                            }
                        }, null, "Guide_SeeNpcEquip");
                        m_Step = 0;
                    }
                }
                else if (m_Type == EGuideType.SeeGraveyard)
                {
                    // After the mask, the tip points at the opponent's graveyard. Step 3 then
                    // waits for the choose table to open.
                    GuideMgr.GetInstance().ActiveMaskRectHighLight(null, delegate (GameObject obj) {
                        GuideMgr.s_GuideTalk.gameObject.SetActive(false);
                        Transform form = Scene.Get().GetOpponentFighter().m_GraveyardZone.m_Transform;
                        if (form != null)
                        {
                            GuideMgr.GetInstance().ShowMsgTipOnTransPos(form, "GuideCheckGrave", new Vector3(0, 0, 0), "Guide_SeeGraveyard", -1);
                            m_Step = 3;
                        }
                    }, null, "SeeGraveyard");
                    m_Step = 0;
                }
                else if (m_Type == EGuideType.FirstAttack)
                {
                    // If the card is missing, the step stays 1 and the lookup repeats each frame.
                    // When found, the step parks at 0 until the AddClick listener sets it to 3.
                    Card card = GuideMgr.GetBattleCardById(m_Data.m_CardSid, Scene.Get().GetLocalFighter());
             
                    if (card != null)
                    {
                        GuideMgr.GetInstance().ShowMsgTipOnTransPos(card.GetTransform(),
                            "GuideTipsBoxRightUp", new Vector3(1, 0, 0), "Guide_FirstAttack", -1);
                        m_Step = 0;
                        AddClick();
                    }
                }
                else if (m_Type == EGuideType.InstantMagic)
                {
                    // The instant-magic hint stays for 5 s on the step-2 timer and is not tied to
                    // any player action. If the hand card is missing, the step stays 1 and the
                    // lookup retries.
                    Card cd = GuideMgr.GetHostHandCardBySerialId(m_Data.m_CardSid);
                    if (cd != null)
                    {
                        GuideMgr.GetInstance().ShowMsgTipOnTransPos(cd.GetTransform(), "GuideTipsBoxRightUp",
                            new Vector3(0, -10, 0), "Guide_InstantMagic", -1);
                        m_Step = 2;
                        m_LifeTime = 5;
                    }
                }
                else if (m_Type == EGuideType.ShowTalks)
                {
                    ShowTalk();
                }
                else if (m_Type == EGuideType.AwardCard)
                {
                    // The award panel is shown and a new card is created from m_Data.m_CardId,
                    // narrowed to ushort. The card is parented under CardCt without keeping its
                    // world position. OnClickAwardCard handles the rest at step 3.
                    Transform parent = Scene.Get().m_GameScene.m_AwardTrans;
                    parent.gameObject.SetActive(true);
                    Card cd = Scene.Get().CreateNewCard(0, (ushort)m_Data.m_CardId);
                    Transform container = parent.FindChild("CardCt");
                    cd.GetGameObject().SetActive(true);
                    cd.GetTransform().position = new Vector3(0, 0, 0);
                    cd.GetTransform().SetParent(container, false);
                    m_Step = 3;
                }
                else if (m_Type == EGuideType.SeeHandCards)
                {
                    Card cd = Scene.Get().GetLocalFighter().m_HeroCard;
                    if (cd != null)
                    {
                        GuideMgr.GetInstance().ShowMsgTipOnTransPos(cd.GetTransform(), "GuideSeeHandCards", new Vector3(0, 0, 0), "Guide_SeeHandCards", -1);
                        m_SceneBhv.OnCompleted();
                        m_Step = 3;
                        // m_PreCardFlag is cleared here so that step 3 ends only on a later
                        // setting of the flag, or when the hand becomes empty.
                        m_Data.m_PreCardFlag = false;
                    }
                   
                }
                else if (m_Type == EGuideType.TellUseCardType)
                {
                    Card cd = Scene.Get().GetLocalFighter().m_HeroCard;
                    if (cd != null)
                    {
                        GuideMgr.GetInstance().ShowMsgTipOnTransPos(cd.GetTransform(), "GuideCardBox", new Vector3(0, 0, 0), "Guide_TellUseCardType", -1);
                        m_SceneBhv.OnCompleted();
                        m_Step = 3;
                        AddClick();
                    }
                }
                else if (m_Type == EGuideType.TellUseOne)
                {
                    Card cd = GuideMgr.GetHostHandCard(null);
                    if (cd != null)
                    {
                        // The drag hint is shown only when the first hand card is not already
                        // being dragged. The same frame then ends the guide if the hand is empty.
                        if (CardTouchEvent2.s_CardOnUse == null || CardTouchEvent2.s_CardOnUse != cd)
                        {
                            m_UseCard = cd;
                            GuideMgr.GetInstance().ClearGuideObjects();
                            GuideMgr.GetInstance().ShowMsgTipOnTransPos(cd.GetTransform(), "GuideDragCard", new Vector3(-3, -0.5f, 0), "Guide_DragHandCard", -1);
                            m_Step = 3;
                            if (m_Data != null)
                                m_Data.m_CardId = cd.GetCardData().GetId();
                        }
                    }
                    if (Scene.Get().GetLocalFighter().m_HandZone.m_Cards.Count <= 0)
                    {
                        GuideMgr.GetInstance().FinishGuide();
                        m_SceneBhv.OnCompleted();
                    }
                }
                else if (m_Type == EGuideType.UseTwoCard)
                {
                    // If mana was already placed this turn, the first action is skipped. The guide
                    // goes straight to step 3 with a 0.5 s pause.
                    if( Scene.Get().GetLocalFighter().m_HasPutToMana )
                    {
                        m_Step = 3;
                        m_DelayTime = 0.5f;
                    }
                    else
                    {
                        if (m_DelayTime > 0)
                        {
                            m_DelayTime -= Time.deltaTime;
                        }
                        else
                        {
                            Card cd = GuideMgr.GetHostHandCard(null);
                            if (cd != null)
                            {
                                GuideMgr.GetInstance().ShowMsgTipOnTransPos(cd.GetTransform(), "GuideRecommendMana", new Vector3(0, 0, 0), "Guide_RecommendMana", -1);
                                // Step 0 waits for OnPutHandCardToManaResult, which moves the
                                // guide to step 3.
                                m_Step = 0;
                            }
                        }
                    }
                }
                else
                {
                    // Types with no step-1 branch end on their first update.
                    m_SceneBhv.OnCompleted();
                    GuideMgr.GetInstance().FinishGuide();
                }
            }
            else if (m_Step == 2)
            {
                // Generic timed phase. When m_LifeTime drops below zero the guide ends, except
                // ShowTalks, which shows the next talk, resets the timer or ends itself.
                m_LifeTime -= Time.deltaTime;
                if (m_LifeTime < 0.0f)
                {
                    if (m_Type != EGuideType.ShowTalks)
                    {
                        m_SceneBhv.OnCompleted();
                        GuideMgr.GetInstance().FinishGuide();
                    }
                    else
                    {
                        ShowTalk();
                    }
                }
                if (m_Type == EGuideType.ShowTalks)
                {
                    // For ShowTalks the talk box plays GuideTalkBoxDis once m_TalkTime runs out.
                    // Setting m_TalkTime to 1e9 keeps the animation from replaying every frame,
                    // and that value stays until a talk with a positive m_TalkTime replaces it.
                    m_TalkTime -= Time.deltaTime;
                    if (m_TalkTime < 0 && m_ShowTipForm != null)
                    {
                        if (m_ShowTipForm.Find("box") != null)
                        {
                            Animation temp = m_ShowTipForm.Find("box").GetComponent<Animation>();
                            if (temp != null)
                            {
                                temp.Play("GuideTalkBoxDis");
                                m_TalkTime = 1000000000f;
                            }
                        }
                    }
                }
            }
            else if (m_Step == 3)
            {
                // Step 3 is the waiting phase for most types. Each branch below checks the event
                // that ends or advances its own type.
                if (m_Type == EGuideType.DragToManaTip)
                {
                    if (Scene.Get().GetLocalFighter().m_HandZone.GetCardCount() == 0)
                    {
                        m_SceneBhv.OnCompleted();
                        GuideMgr.GetInstance().FinishGuide();
                    }
                }
                else if (m_Type == EGuideType.TellUseOne)
                {
                    // When the player picks up the highlighted card, the hint is cleared and the
                    // step parks at 0 until OnUseCardResult ends the guide.
                    if( CardTouchEvent2.s_CardOnUse == m_UseCard )
                    {
                        GuideMgr.GetInstance().ClearGuideObjects();
                        m_Step = 0;
                    }
                }
                else if (m_Type == EGuideType.SeeHandCards)
                {
                    if (Scene.Get().GetLocalFighter().m_HandZone.GetCardCount() == 0 || m_Data.m_PreCardFlag)
                    {
                        m_SceneBhv.OnCompleted();
                        GuideMgr.GetInstance().FinishGuide();
                    }
                }
                else if (m_Type == EGuideType.SeeCard || m_Type == EGuideType.SeeMagicCard || m_Type == EGuideType.NpcSkill || m_Type == EGuideType.SeeNpcEquip)
                {
                    // The see-card types end once m_SeeCard is set and both the card preview and
                    // the hero tip are closed.
                    if (m_Data != null && m_Data.m_SeeCard)
                    {
                        if (!GameScene.CheckPreviewCard() && !HeroTipPlane.IsActivedHeroTip())
                        {
                            GuideMgr.GetInstance().ClearGuideObjects();
                            m_SceneBhv.OnCompleted();
                            GuideMgr.GetInstance().FinishGuide();
                        }
                    }
                }
                else if (m_Type == EGuideType.FirstAttack)
                {
                    Card card = GuideMgr.GetBattleCardById(m_Data.m_CardSid, Scene.Get().GetLocalFighter());
                    if (card != null)
                    {
                        GuideMgr.GetInstance().ShowMsgTipOnTransPos(card.GetTransform(),
                            "GuideSeeCard", new Vector3(0, 0, 1), "Guide_SeeCard", -1);
                        m_Step = 4;
                    }
                    else
                    {
                        m_SceneBhv.OnCompleted();
                        GuideMgr.GetInstance().FinishGuide();
                    }
                }
                else if (m_Type == EGuideType.SeeGraveyard)
                {                  
                    // When the choose table opens, the player is pointed at its end button and the
                    // guide moves to step 4. OnClickedEndGraveyard ends the guide.
                    ChooseTable tableChoose = Scene.Get().m_GameScene.m_ChooseTable;
                    if (tableChoose.IsActived())
                    {
                        Transform tb = tableChoose.m_TableRoot.Find("root/TableChooseEnd");
                        GuideMgr.GetInstance().ClearGuideObjects();
                        GuideMgr.GetInstance().ShowMsgTipOnTransPos(tb, "GuideGraveEnd", new Vector3(0, 0, 0), "Guide_SeeGraveyardEnd", -1);
                        m_Step = 4;
                    }

                }
                else if (m_Type == EGuideType.UseDamageSill)
                {
                    // Once skill selection starts, the first opponent creature with card id 1267
                    // and life of 3 or less is highlighted, and the step returns to 1. If
                    // selection is cancelled, step 1 shows the monster tip again. With no such
                    // target the guide ends.
                    if (Scene.Get().m_SetSkillArgs != null && Scene.Get().m_SetSkillArgs.m_OperateType == EOperateType.UseActiveSkill)
                    {
                        Card targetCard = null;
                        for (int i = 0; i < Scene.Get().GetOpponentFighter().m_BattleZone.GetCardCount(); i++)
                        {
                            Card oppCd = Scene.Get().GetOpponentFighter().m_BattleZone.GetCardByIndex(i);
                            if (oppCd != null)
                            {
                                CreatureCard oppCreature = oppCd.ToCreatureCard();
                                if (oppCreature != null)
                                {
                                    if (oppCreature.m_Life <= 3 && oppCreature.GetCardData().GetId() == 1267)
                                    {

                                        targetCard = oppCd;
                                        break;
                                    }
                                }
                            }
                        }
                        if (targetCard != null)
                        {
                            GuideMgr.GetInstance().ClearGuideObjects();
                            GuideMgr.GetInstance().ShowMsgTipOnTransPos(targetCard.GetTransform(), "GuideMagicCard", new Vector3(0, 0, 0), "Guide_MagicCard", -1);
                            m_Step = 1;
                        }
                        else
                        {
                            m_SceneBhv.OnCompleted();
                            GuideMgr.GetInstance().FinishGuide();
                        }
                        return;
                    }
                }
                else if (m_Type == EGuideType.PlayerSkill)
                {
                    if (Scene.Get() != null && Scene.Get().m_GameScene != null)
                    {
                        // Points at the hero skill button, then step 4 waits for the skill to be
                        // chosen.
                        Transform form = Scene.Get().m_GameScene.GetObject().transform.Find("TabelCanvas/down/Line/HeroSkillBtn");
                        GuideMgr.GetInstance().ShowMsgTipOnTransPos(form, "GuideSeeCard", new Vector3(0, 0, 1), "Guide_PlayerSkill", -1);
                        m_Step = 4;
                    }
                    else
                    {
                        m_SceneBhv.OnCompleted();
                        GuideMgr.GetInstance().FinishGuide();
                    }
                }
                else if (m_Type == EGuideType.UseTwoCard)
                {
                    GuideMgr.GetInstance().ClearGuideObjects();
                    if (m_DelayTime > 0)
                    {
                        m_DelayTime -= Time.deltaTime;
                    }
                    else
                    {
                        Card cd = GuideMgr.GetSceneCard("虎力大仙");
                        if (cd != null)
                        {
                            GuideMgr.GetInstance().ShowMsgTipOnTransPos(cd.GetTransform(), "GuideRecommendUse", new Vector3(0, 0, 0), "Guide_RecommendUse", -1);
                            m_Step = -1;
                        }
                    }
                }
            }
            else if (m_Step == 4)
            {
                if (m_Type == EGuideType.PlayerSkill)
                {
                    // On turn 4 the hero tip is held back until m_Data.m_SeeCard is set. On other
                    // turns it appears at once.
                    bool flag = true;
                    if (Scene.Get().m_TurnCount == 4 && m_Data != null && m_Data.m_SeeCard == false)
                    {
                        flag = false;
                    }
                    if(flag)
                    { 
                        // Outside skill selection the hero is highlighted and step 5 waits for
                        // selection. Step 5 sets the step back to 4 after pointing at a target, so
                        // the two steps alternate as selection starts and stops.
                        if (Scene.Get().m_SetSkillArgs == null || Scene.Get().m_SetSkillArgs.m_OperateType != EOperateType.UseActiveSkill)
                        {
                            {
                                Card cd = Scene.Get().GetLocalFighter().m_HeroCard;
                                if (cd != null)
                                {
                                    GuideMgr.GetInstance().ClearGuideObjects();
                                    GuideMgr.GetInstance().ShowMsgTipOnTransPos(cd.GetTransform(), "GuideUseHeroSkill", new Vector3(0, 0, 0), "Guide_PlayerSkill", -1);
                                    m_Step = 5;
                                }
                            }
                        }
                    }
                }
                else if( m_Type == EGuideType.FirstAttack )
                {
                    if( m_Data != null && m_Data.m_SeeCard )
                    {
                        if( !GameScene.CheckPreviewCard() )
                        {
                            m_SceneBhv.OnCompleted();
                            GuideMgr.GetInstance().FinishGuide();
                        }
                    }
                }
                else if (m_Type == EGuideType.UseTwoCard)
                {
                    // UseTwoCard step 4 clears objects every frame until its pause ends. Then it
                    // points at the second named card and waits at step -2 for OnUseCardResult.
                    GuideMgr.GetInstance().ClearGuideObjects();
                    if (m_DelayTime > 0)
                    {
                        m_DelayTime -= Time.deltaTime;
                    }
                    else
                    {
                        Card cd = GuideMgr.GetSceneCard("分身术");
                        if (cd != null)
                        {
                            GuideMgr.GetInstance().ShowMsgTipOnTransPos(cd.GetTransform(), "GuideRecommendUse", new Vector3(0, 0, 0), "Guide_RecommendUse", -1);
                            m_Step = -2;
                        }
                    }
                }
            }
            else if (m_Step == 5)
            {
                if (m_Type == EGuideType.PlayerSkill)
                {
                    if (Scene.Get().m_SetSkillArgs != null && Scene.Get().m_SetSkillArgs.m_OperateType == EOperateType.UseActiveSkill)
                    {
                        Card targetCard = null;
                        // For level id 1004 the target is the first local battle creature whose
                        // life is below its card's base life. For level 1504 it is the first local
                        // battle card. Other levels show no target tip.
                        if (Player.GetLocalPlayer().m_DupScene.m_CurLevelId == 1004)
                        {
                            for (int i = 0; i < Scene.Get().GetLocalFighter().m_BattleZone.GetCardCount(); i++)
                            {
                                CreatureCard oppCd = (CreatureCard)Scene.Get().GetLocalFighter().m_BattleZone.GetCardByIndex(i);
                                if (oppCd != null)
                                {
                                    if (oppCd.m_Life < oppCd.GetCardData().m_Life.m_Value)
                                    {
                                        targetCard = oppCd;
                                        break;
                                    }
                                }
                            }
                        }
                        else if (Player.GetLocalPlayer().m_DupScene.m_CurLevelId == 1504)
                        {
                            for (int i = 0; i < Scene.Get().GetLocalFighter().m_BattleZone.GetCardCount(); i++)
                            {
                                CreatureCard oppCd = (CreatureCard)Scene.Get().GetLocalFighter().m_BattleZone.GetCardByIndex(i);
                                if (oppCd != null)
                                {
                                    targetCard = oppCd;
                                    break;
                                }
                            }
                        }

                        if (targetCard != null)
                        {
                            GuideMgr.GetInstance().ClearGuideObjects();
                            GuideMgr.GetInstance().ShowMsgTipOnTransPos(targetCard.GetTransform(), "GuideChooseSkillTarget", new Vector3(0, 0, 0), "Guide_SkillTarget", -1);
                            m_Step = 4;
                        }
                     }
                }
            }
        }

        /// <summary>
        /// The base activation runs first. Then step 1 is set and leftover guide objects are
        /// cleared, so the first OnUpdate shows this guide's opening tip on an empty guide layer.
        /// </summary>
        public override void OnActive()
        {
            base.OnActive();
            m_Step = 1;
            GuideMgr.GetInstance().ClearGuideObjects();
        }
        /// <summary>
        /// Overrides the base hook with an empty body, so finishing runs no extra code in this
        /// class.
        /// </summary>
        public override void OnFinished()
        {
        }
    }
}
