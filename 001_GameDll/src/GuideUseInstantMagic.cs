/*
 * Walks the player through playing one instant-magic card, named by serial id in m_Data, with
 * m_Step as a state machine run by OnUpdate. Step 1 masks the screen, and a click moves to step 2.
 * Step 2 shows a tip on the hand card and remembers it as m_UseCard. Step 3 waits until that card
 * is in use, points at a target creature and returns to step 2. OnUseCardResult for m_UseCard ends
 * the guide on success or restarts at step 1. Step 4 shows a confirm mask whose click confirms the
 * skill arguments and ends the guide.
 */
using UnityEngine;
using GamePlugin;
using LitJson;


namespace GameDll
{
  public class GuideUseInstantMagic : GuideBase
	{
        public Card m_UseCard;
        public GameObject m_GuidTip;
        public GuideUseInstantMagic(EGuideType type) : base(type){ }

        override public void OnUpdate()
        {
            // The mask is requested once and the step drops to 0 right after, so nothing runs
            // until the click callback moves the guide to step 2.
            if (m_Step == 1)
            {
                //屏蔽其它卡
                GuideMgr.GetInstance().ActiveMaskRectHighLight(null, delegate(GameObject obj)
                {
                    //如果点击了这个卡,就允许打出去
                    Card card = GuideMgr.GetHostHandCardBySerialId(m_Data.m_CardSid);
                    // The click only advances when the card is still in hand and no card is being
                    // used.
                    if (card != null && CardTouchEvent2.s_CardOnUse == null)
                    {
                        GuideMgr.GetInstance().CloseMaskHighLight();
                        m_Step = 2;
                    }
                    return;
                }
                , null, "Guide_UseStackCard");
                m_Step = 0;
                return;
            }

            if (m_Step == 2)
            {
                Card card = GuideMgr.GetHostHandCardBySerialId(m_Data.m_CardSid);
                // If the card is missing or another card is in use, the step stays 2 and retries
                // on the next update.
                if (card != null && CardTouchEvent2.s_CardOnUse == null)
                {
                    GuideMgr.GetInstance().ClearGuideObjects();
                    m_UseCard = card;
                    m_GuidTip = GuideMgr.GetInstance().ShowMsgTipOnTransPos(card.GetTransform(), "GuideUseInstantMagic", new Vector3(0.0f, 0.0f, 0.0f), "Guide_UseSkill");
                    m_Step = 3;
                    return;
                }
            }
            else if (m_Step == 3)
            {
                if (CardTouchEvent2.s_CardOnUse == m_UseCard)
                {
                    GuideMgr.GetInstance().ClearGuideObjects();
                    Card BestCard = null;
                    // Picks the battle-zone creature with the lowest life below 99: lives 5, 2 and
                    // 7 take bestLife from 99 to 5 to 2, so the tip points at the life-2 creature;
                    // if none is found the step stays 3.
                    int bestLife = 99;
                    for (int i = 0; i < Scene.Get().GetLocalFighter().m_BattleZone.GetCardCount(); ++i)
                    {
                        CreatureCard card = (CreatureCard)Scene.Get().GetLocalFighter().m_BattleZone.GetCardByIndex(i);
                        if (card != null && card.m_Life < bestLife)
                        {
                            bestLife = card.m_Life;
                            BestCard = Scene.Get().GetLocalFighter().m_BattleZone.GetCardByIndex(i);
                        }
                    }
                    if (BestCard != null)
                    {
                        m_GuidTip = GuideMgr.GetInstance().ShowMsgTipOnTransPos(BestCard.GetTransform(), "GuideChooseInstantCard", new Vector3(0f, 0f, 0f), "Guide_UseInstantMagicTarg");
                        m_Step = 2;
                        return;
                    }
                }
            }
            else if (m_Step == 4) //点击确认
            {
                GuideMgr.GetInstance().ActiveMaskRectHighLight(null, delegate(GameObject obj)
                {
                    Scene.GetSetSkillArgs().OnSetAllArgsOK();
                    //继续剧情
                    m_SceneBhv.OnCompleted();
                    GuideMgr.GetInstance().FinishGuide();
                    return;
                }
                , null, "Guide_StackGood");
            }
        }

        override public void OnUseCardResult(Card cd, bool isOk)
        {
            if (cd == m_UseCard)
            {
                if (isOk)
                {
                    //完成
                    GuideMgr.GetInstance().FinishGuide();
                }
                else
                {
                    // A failed play sends the guide back to step 1, which shows the mask again.
                    m_Step = 1;//回退
                }
            }
        }
        override public void OnActive()
        {
            base.OnActive();
            m_Step = 1;
        }
        override public void OnFinished()
        {
            var scene = GameScene.Get();
            if (scene != null)
            {
                GameScene.CloseOperateTip();
            }
        }
	}
}
