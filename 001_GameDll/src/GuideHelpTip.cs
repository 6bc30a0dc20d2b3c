/*
 * Help-tip guide for the HelpTipMana and HelpTipUse types. OnActive logs and sets step 1. On the
 * next OnUpdate the guide looks up the host's hand card by the serial id in m_Data and shows a tip
 * on it, with a text key that depends on the type. It then lets the scene continue and writes the
 * card's id and serial back into m_Data. A successful card use or mana placement ends the guide
 * and resets the shared HelpTip. OnFinished closes the operate tip when a game scene exists.
 */
using UnityEngine;
using GamePlugin;
using LitJson;


namespace GameDll
{
  public class GuideHelpTip : GuideBase
  {
    public GuideHelpTip(EGuideType type) : base(type)
    {
    }

    /// <summary>
    /// A failed use leaves the tip up; only success ends the guide, lets the scene continue and
    /// resets HelpTip.
    /// </summary>
    override public void OnUseCardResult(Card cd, bool isOk)
    {
        if (isOk)
        {
            GuideMgr.GetInstance().FinishGuide();
            m_SceneBhv.OnCompleted();
            HelpTip.GetInstance().Reset();
        }
    }

    override public void OnPutHandCardToManaResult(Card cd, bool isOk)
    {
        if (isOk)
        {
            GuideMgr.GetInstance().FinishGuide();
            m_SceneBhv.OnCompleted();
            HelpTip.GetInstance().Reset();
        }
    }

    override public void OnUpdate()
    {
        // Step 1 is set by OnActive, so the card lookup runs on the first update after activation.
        if (m_Step == 1)
        {
            if (m_Type == EGuideType.HelpTipMana)
            {
                Card card = GuideMgr.GetHostHandCardBySerialId(m_Data.m_CardSid);
                if (card != null)
                {
                    GuideMgr.GetInstance().ClearGuideObjects();
                    GameObject item = GuideMgr.GetInstance().ShowMsgTipOnTransPos(card.GetTransform(), "GuideRecommendUse", new Vector3(0.0f, 0.0f, 0.0f), "Guide_RecommendMana");
                    m_SceneBhv.OnCompleted();
                    // Dropping to step 0 keeps later updates from showing the tip again every
                    // frame.
                    m_Step = 0;
                    m_Data.m_CardId = card.GetCardData().GetId();
                    m_Data.m_CardSid = (int)card.m_SerialId;
                    if (item != null)
                    {
                        m_ShowTipForm = item.transform;
                    }
                }
                else
                {
                    // If the card is no longer in hand, the guide ends at once instead of waiting.
                    GuideMgr.GetInstance().FinishGuide();
                    m_SceneBhv.OnCompleted();
                }
            }
            else if (m_Type == EGuideType.HelpTipUse)
            {
                Card cardUse = GuideMgr.GetHostHandCardBySerialId(m_Data.m_CardSid);
                if (cardUse != null)
                {
                    GuideMgr.GetInstance().ClearGuideObjects();
                    GameObject item = GuideMgr.GetInstance().ShowMsgTipOnTransPos(cardUse.GetTransform(), "GuideRecommendUse", new Vector3(0.0f, 0.0f, 0.0f), "Guide_RecommendUse");
                    m_SceneBhv.OnCompleted();
                    m_Step = 0;
                    m_Data.m_CardId = cardUse.GetCardData().GetId();
                    m_Data.m_CardSid = (int)cardUse.m_SerialId;
                    if (item != null)
                    {
                        m_ShowTipForm = item.transform;
                    }
                }
                else
                {
                    GuideMgr.GetInstance().FinishGuide();
                    m_SceneBhv.OnCompleted();
                }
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
