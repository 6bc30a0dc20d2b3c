/*
 * Turns pointer input on a card object into either starting an active-skill use for the card's
 * creature or showing and hiding the hero skill tip. A click arrives through OnMouseUpAsButton,
 * which acts only when CardTouchEvent2.USE is false, or through the static OnMouseUpByUpdate. Both
 * end in OnMouseUpAsButtonNoSysMsg, which ignores UI hits, watch mode, opponent-controlled cards
 * and any operation already in progress. With a mouse, a hover delay drives the tip: OnMouseEnter
 * stamps m_enterCounting, Update shows the panel after 0.3 seconds, and OnMouseExit resets the
 * stamp and hides the panel. On touch devices OnMouseDown shows the panel and the release hides
 * it.
 */
using System;
using GamePlugin;
using UnityEngine;

namespace GameDll
{
    class CardBtnEvent : MonoBehaviour
    {
        /// <summary>
        /// Card this object stands for; when it is null, the click does nothing and no tip is
        /// shown.
        /// </summary>
        public Card m_Card;

        /// <summary>
        /// Unscaled time in seconds at which the pointer entered, or 0 when no hover is pending;
        /// Update treats values at or below 0.01 as idle.
        /// </summary>
        float m_enterCounting = 0;

        /// <summary>
        /// Routes a release detected elsewhere into the card's click logic; returns false when the
        /// transform is null or has no CardBtnEvent, and true once the handler has run, even if the
        /// handler filtered the click out.
        /// </summary>
        public static Boolean OnMouseUpByUpdate(Transform trans)
        {
            if (trans == null)
            {
                return false;
            }
            var cdBtnEvent = trans.GetComponent<CardBtnEvent>();
            if (cdBtnEvent == null)
            {
                return false;
            }
            cdBtnEvent.OnMouseUpAsButtonNoSysMsg();
            return true;
        }


        public void Start()
        {

        }

        public void OnMouseUpAsButton()
        {
            // When CardTouchEvent2.USE is true, Unity's own click message is ignored here, so
            // clicks reach the logic only through OnMouseUpByUpdate.
            if (CardTouchEvent2.USE == false)
            {
                OnMouseUpAsButtonNoSysMsg();
                
                if (Util.IS_TOUCH_OPERATION)
                {
                    HiddenSkillPanel();
                }
            }
        }

        public void OnMouseUpAsButtonNoSysMsg()
        {
            if ( Util.IsPointOnUi() )
            {
                return;
            }

            if ( Scene.Get().m_IsWatchMode )
            {
                return;
            }

            if ( m_Card != null && m_Card.GetControler() == Scene.Get().GetOpponentFighter() )
            {
                return;
            }

            // Clicking a card while the skill-select panel is open for an active skill cancels
            // that selection instead of starting a new one.
            if ( Scene.Get().m_SetSkillArgs.m_OperateType == EOperateType.UseActiveSkill &&
                 Scene.Get().m_SetSkillArgs.m_IsSelectingSkillIndex
                 && Scene.Get().m_GameScene.m_SkillSelectPanel.IsActive() )
            {
                Scene.Get().m_GameScene.m_SkillSelectPanel.Hiden();
                Scene.Get().m_SetSkillArgs.OnOperateFailed();
                return;
            }

            // Any other operation in progress blocks starting a new skill use.
            if ( Scene.Get().m_SetSkillArgs.m_OperateType != EOperateType.None )
            {
                return;
            }

            if ( m_Card != null )
            {
                // Only creature cards can begin an active skill; other cards give null and the
                // click does nothing.
                var cc = m_Card.ToCreatureCard();

                if ( cc != null )
                {
                    Scene.Get().m_SetSkillArgs.BeginUseActiveSkill( cc );
                }
            }
        }

        public void OnMouseUp()
        {
            if (Util.IS_TOUCH_OPERATION)
            {
                if (m_Card != null)
                {
                    HiddenSkillPanel();
                }
            }
        }

        public void OnMouseOver()
        {

        }

        public void OnMouseExit()
        {
            if (!Util.IS_TOUCH_OPERATION)
            {
                if (m_Card != null)
                {
                    HiddenSkillPanel();
                }   
            }
            m_enterCounting = 0;
        }

        public void OnMouseEnter()
        {
            // Uses unscaled real time, so the hover delay in Update does not depend on the game's
            // time scale.
            m_enterCounting = Time.realtimeSinceStartup;
        }

        void Update()
        {
            if (Scene.Get() == null)
            {
                return;
            }
            // Example: entering at 10.0 shows the panel on the first Update at or after 10.3 and
            // clears the stamp, so the panel opens once per hover.
            if ( m_enterCounting > 0.01f )
            {
                if ( Time.realtimeSinceStartup - m_enterCounting >= 0.3f )
                {
                    if ( !Util.IS_TOUCH_OPERATION )
                    {
                        ShowSkillPanel();
                    }
                    // The stamp is cleared on touch devices as well, so the delay check completes
                    // at most once per enter.
                    m_enterCounting = 0;
                }
            }
        }

        Boolean isHeroCard()
        {
            // True when m_Card is the hero card of either fighter.
            return Scene.Get().GetOpponentFighter().m_HeroCard == m_Card || Scene.Get().GetLocalFighter().m_HeroCard == m_Card;
        }

        public void ShowSkillPanel()
        {
            if ( OperatorMgr.Get().IsInDragState() )
            {
                return;
            }

            if ( isHeroCard() == false )
            {
                return;
            }

            if ( Util.IsPointOnUi() )
            {
                return;
            }

            if ( m_Card != null )
            {
                // The second argument tells the panel whether this hero belongs to the local
                // player.
                HeroTipPlane.ShowHeroSkillTipPanel( true, m_Card == Scene.Get().GetLocalFighter().GetHeroCard() );
            }
        }

        public void HiddenSkillPanel()
        {
            if (isHeroCard() == false)
            {
                return;
            }

            HeroTipPlane.ShowHeroSkillTipPanel( false, m_Card == Scene.Get().GetLocalFighter().GetHeroCard() );
        }

        public void OnMouseDrag()
        {

        }

        public void OnMouseDown()
        {
            if (Util.IS_TOUCH_OPERATION)
            {
                ShowSkillPanel();
            }
        }
    }
}
