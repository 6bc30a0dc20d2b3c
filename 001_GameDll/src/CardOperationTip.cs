/*
 * Drives the highlight colors and particle effects that mark cards as usable or targetable.
 * SetCardTip decides per card: shown tips get a red or blue highlight. For creature cards in a
 * battle zone it swaps the highlight for target particles and hides the local fighter's skill
 * buttons during the local player's action phase. Clearing the tip restores the buttons.
 * SetCardsTipInZone and the ShowAll/ClearAll pair apply this to both battle zones and the stack
 * zone, including weapons held by creatures. SetCardsTipInHand separately marks playable hand
 * cards, and shown tips are registered with OperatorMgr through AddToTipTransforms.
 */
using System;
using GamePlugin;
using UnityEngine;
namespace GameDll
{
    class CardOperationTip
    {
        /// <summary>
        /// bingo marks the card as the current pick: red instead of blue highlight, and for battle
        /// creatures the select particle instead of the plain target particle. Cards without a
        /// render are ignored.
        /// </summary>
        public static void SetCardTip( bool show, Card cd, bool bingo = false, bool checkState = true )
        {
            if ( cd == null )
            {
                return;
            }

            if ( cd.GetCardRender() == null )
            {
                return;
            }

            // The transform is registered only when showing; clearing a tip does not unregister it
            // here.
            if ( show == true )
            {
                OperatorMgr.Get().AddToTipTransforms( cd.GetTransform());
            }

            if ( show )
            {
                if ( bingo )
                {
                    cd.GetCardRender().SetHighLightColor( Color.red );                    
                }
                else
                {
                    cd.GetCardRender().SetHighLightColor( Color.blue );
                }
            }

            // The usable-in-hand effect is turned off first in every case, so a card given a
            // target tip is no longer shown as playable.
            ParticleSystemMgr.ShowEffect( cd.GetTransform(), ParticleConfig.ParticleType_HandCardCanUseing, false );
            if ( show && cd.GetCardZone() != null && cd.GetCardZone().GetCardZoneType() == ECardZone.Battle && cd.ToCreatureCard() != null )
            {
                // For battle creatures the tip is carried by particles, so show is forced false
                // and the SetHighLight call at the end turns the plain highlight off.
                show = false;
                if ( cd.m_isHero )
                {
                    ParticleSystemMgr.ShowEffect( cd.GetCardAvatorTrans(), ParticleConfig.ParticleType_CardCanbeTarget_hero, true );
                }
                else
                {
                    // Exactly one of the two particles is on: the select one when bingo is true,
                    // the plain target one otherwise.
                    ParticleSystemMgr.ShowEffect( cd.GetTransform(), ParticleConfig.ParticleType_CardCanbeTarget_select, bingo, 0 );
                    ParticleSystemMgr.ShowEffect( cd.GetTransform(), ParticleConfig.ParticleType_CardCanbeTarget, !bingo, 0 );
                }

                var scene = SceneMgr.GetInstance().m_Scene;

                // Skill buttons are toggled only while it is the local player's turn in the action
                // state.
                if ( scene.m_ActiveFighterIndex == scene.m_LocalFighterIndex
                     && scene.m_SceneState == ESceneState.Action )
                {
                    scene.GetLocalFighter().ShowAllCardSkillBtn( false );
                }
            }
            else
            {
                // Reached both when hiding and when showing a tip on a card that is not a battle
                // creature; the target particles are turned off in either case.
                if ( cd.m_isHero )
                {
                    ParticleSystemMgr.ShowEffect( cd.GetCardAvatorTrans(), ParticleConfig.ParticleType_CardCanbeTarget_hero, false );
                }
                else
                {
                    ParticleSystemMgr.ShowEffect(cd.GetTransform(), ParticleConfig.ParticleType_CardCanbeTarget_select, false,0);
                    ParticleSystemMgr.ShowEffect(cd.GetTransform(), ParticleConfig.ParticleType_CardCanbeTarget, false,0);
                }

                var scene = SceneMgr.GetInstance().m_Scene;
                if ( scene.m_ActiveFighterIndex == scene.m_LocalFighterIndex
                     && scene.m_SceneState == ESceneState.Action )
                {
                    scene.GetLocalFighter().ShowAllCardSkillBtn( true );
                }
            }

            // By here show is false for battle creatures, so only other cards keep the colored
            // highlight.
            cd.GetCardRender().SetHighLight( show );
        }

        /// <summary>
        /// Cards in a zone other than the hand never show the in-use tip; the highlight is yellow,
        /// and the between-hand shadow is shown exactly when the tip is not.
        /// </summary>
        public static void SetCardUseingTips( Card cd, bool show = true )
        {
            if ( cd != null )
            {
                if ( cd.m_CardZone != null && cd.m_CardZone.GetCardZoneType() != ECardZone.Hand )
                {
                    show = false;
                }

                cd.GetCardRender().SetHighLightColor( Color.yellow );

                cd.GetCardRender().SetHighLight( show );

                ParticleSystemMgr.ShowEffect( cd.GetTransform(), ParticleConfig.ParticleType_HandCardCanUseing, show );

                if ( cd.GetCardRender() != null )
                {
                    cd.GetCardRender().ShowBetweenHandShadow( !show );
                }
            }
        }

        public static void RemoveBingoTip( Card cd )
        {
            if ( cd != null )
            {
                cd.GetCardRender().SetHighLight( false );
            }
        }

        public static void ShowAllCardsTips()
        {
            SetCardsTipInZone( true, PlayerOperation.GetScene().GetLocalFighter().m_BattleZone );
            SetCardsTipInZone( true, PlayerOperation.GetScene().GetOpponentFighter().m_BattleZone );
            SetCardsTipInZone( true, PlayerOperation.GetScene().m_StackZone );
        }

        public static void ClearAllCardsTips()
        {
            SetCardsTipInZone( false, PlayerOperation.GetScene().GetLocalFighter().m_BattleZone );
            SetCardsTipInZone( false, PlayerOperation.GetScene().GetOpponentFighter().m_BattleZone );
            SetCardsTipInZone( false, PlayerOperation.GetScene().m_StackZone );
        }

        public static void SetCardsTipInZone( bool show, CardZone zone )
        {
            if ( zone.m_CardZoneType == ECardZone.Battle )
            {
                // The bound allows MAX_SLOT_COUNT + 1 entries, but the loop returns at the end of
                // the list, and null slots are skipped.
                for ( int i = 0; i < CardZone.MAX_SLOT_COUNT + 1; i++ )
                {
                    if ( i >= zone.m_Cards.Count )
                    {
                        return;
                    }
                    var cd = zone.m_Cards[i];
                    if ( cd != null )
                    {
                        SetCardTip( show, cd );

                        var creatureCard = cd.ToCreatureCard();
                        if ( creatureCard != null )
                        {
                            // Each creature's weapons get the same tip, checking up to
                            // GetMaxWeaponCount entries of m_Weapons.
                            for ( var j = 0; j < creatureCard.GetMaxWeaponCount(); j++ )
                            {
                                var weapon = creatureCard.m_Weapons[j];
                                if ( weapon != null )
                                {
                                    SetCardTip( show, weapon );
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                for ( int i = 0; i < zone.m_Cards.Count; i++ )
                {
                    SetCardTip( show, zone.m_Cards[i] );
                }
            }
        }

        /// <summary>
        /// Only a hand the local fighter can see is processed; forceHide turns every card's
        /// playable effect off without checking whether it can be used.
        /// </summary>
        public static void SetCardsTipInHand( CardZone zone,Boolean forceHide =false )
        {
            if ( zone.m_CardZoneType == ECardZone.Hand )
            {
                if ( zone.m_IsLocalFighterCanSee == false )
                {
                    return;
                }

                for ( int i = 0; i < zone.m_CardModels.Count; i++ )
                {
                    Card cd = zone.m_CardModels[i];
                    if ( cd != null )
                    {
                        Boolean isShow = false;
                        if ( !forceHide )
                        {
                            isShow = FightUtil.CanUseHandCard( Scene.Get(), Scene.Get().GetLocalFighter(), cd, true );
                        }
                        // During the welcome scene's guide talk steps, no card is shown as
                        // playable.
                        if ( Scene.Get().m_SceneType == ESceneType.WelecomeScene
                             && GuideMgr.GetInstance().m_CurGuide != null )
                        {
                            if ( GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.ShowTalks
                                 || GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.ShowBeginTalk )
                            {
                                isShow = false;
                            }
                        }

                        ParticleSystemMgr.ShowEffect( cd.GetTransform(), ParticleConfig.ParticleType_HandCardCanUse, isShow );

                        if ( cd.GetCardRender() != null )
                        {
                            cd.GetCardRender().ShowBetweenHandShadow( !isShow );
                        }
                    }
                }
            }
        }

        public static void ClickHandCardAnim( Card cd, Boolean clicked )
        {
            var cdZone = Scene.Get().GetLocalFighter().m_HandZone;
            // Reruns the enter-zone layout for the local fighter's whole hand zone.
            CardZoneLayout.RunEnterzoneAct( cdZone, null, true );
        }
    }
}
