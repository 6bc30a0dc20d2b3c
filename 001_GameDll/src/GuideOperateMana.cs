/*
 * Runs a tutorial guide that leads the player to put a hand card into the mana zone and then to
 * use a card, with the behaviour picked by m_Type. OnUpdate is a per-frame state machine on
 * m_Step. OnActive starts it at 1, and each branch shows highlights or tips through GuideMgr. The
 * branch then parks the step at 0 or -1 until a UI callback or a game result moves it on.
 * OnPutHandCardToManaResult and OnUseCardResult either move the step (mostly to 3) or end the
 * guide. Those transitions share m_UseCard, m_UseList, m_DelayTime, m_Data and the saved
 * "UseGuideFlag" index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


namespace GameDll
{
    /// <summary>
    /// One class serves several guide types; every override branches on m_Type first, so a new type
    /// needs a branch in OnUpdate and in both result handlers.
    /// </summary>
    public class GuideOperateMana : GuideBase
    {
        /// <summary>
        /// The card currently being pointed at. RecommendGuide compares it by reference with
        /// CardTouchEvent2.s_CardOnUse, while the result handlers compare it by card data id.
        /// </summary>
        public Card m_UseCard;
        /// <summary>
        /// Countdown in seconds, decreased by Time.deltaTime in RecommendGuide steps 1 and 3. It
        /// starts at 0.5 and the result handlers set it to 0.7 before step 3. Once step 1 has run
        /// it down to zero or below, later returns to step 1 act without waiting.
        /// </summary>
        public float m_DelayTime = 0.5f;
        /// <summary>
        /// Holds the last tip object returned by ShowMsgTipOnTransPos in the recommend branches;
        /// cleanup goes through ClearGuideObjects rather than this field.
        /// </summary>
        public GameObject m_GuidTip;
        /// <summary>
        /// Cards highlighted together in the turn 7 / level 1002 case. Step 3 rebuilds it, and step
        /// 4 and OnUseCardResult test membership in it.
        /// </summary>
        public List<Card> m_UseList = new List<Card> { };

        /// <summary>
        /// Only forwards the type; m_Step is set when the guide is activated, not here.
        /// </summary>
        public GuideOperateMana(EGuideType type) : base(type){

        }

        /// <summary>
        /// Ends the guide whatever the type or step, and returns true.
        /// </summary>
        public override bool OnClickedEndTurn()
        {
            m_SceneBhv.OnCompleted();
            GuideMgr.GetInstance().FinishGuide();
            return true;
        }

        public override void OnUpdate()
        {

            //operatemana 营地1
            if (this.m_Type == EGuideType.OperateMana)
            {
                // The card is looked up again by the stored id on every frame, before the step
                // check. Even after step 1 has gone idle, the guide ends as soon as no matching
                // hand card is found.
                m_UseCard = GuideMgr.GetHostHandCardByCardIdRight(this.m_Data.m_CardId);
                if(m_UseCard == null)
                {
                    m_SceneBhv.OnCompleted();
                    GuideMgr.GetInstance().FinishGuide();
                    return;
                }
                // Step 1 runs once; setting the step to -1 at its end leaves only the per-frame
                // lookup above active.
                if (m_Step == 1)
                {
                    // The tip is anchored on the card, and its "finger" and "des" children are
                    // then aimed at the mana zone.
                    GameObject ttobj = GuideMgr.GetInstance().ShowMsgTipOnTransPos(this.m_UseCard.GetTransform(), "GuideDrapMana");
                    if (null != ttobj)
                    {
                        Transform manaPos = Scene.Get().m_GameScene.GetObject().transform.Find("FighterDown/CZMana"); ;
                        // Converts the mana zone's world position to screen pixels; z is forced to
                        // 0 when the children are placed.
                        Vector3 target = Camera.main.WorldToScreenPoint(manaPos.position);
                        Transform finger = ttobj.transform.Find("finger");
                        if (null != finger)
                        {
                            // SetLoops(-1) repeats the 2-second move forever, so the finger keeps
                            // sliding from the card toward the mana zone.
                            finger.DOMove(new Vector3(target.x, target.y, 0f), 2f).SetLoops(-1);
                        }

                        Transform des = ttobj.transform.Find("des");
                        if (des)
                        {
                            des.position = new Vector3(target.x, target.y, 0f);
                        }


                        // Stores the serial id next to the card id; the RecommendOne branch finds
                        // its card through m_CardSid.
                        m_Data.m_CardSid = (int)this.m_UseCard.m_SerialId;
                        if (null != ttobj)
                        {
                            m_ShowTipForm = ttobj.transform;
                        }
                    }

                    if (null == m_Data) m_Data = new GuideBoundleData();
                    m_Data.m_CardId = this.m_UseCard.GetCardData().GetId();
                    // -1 matches no branch, which keeps this guide idle until the card leaves the
                    // hand or end turn is clicked.
                    this.m_Step = -1;
                }

            }
            else if (this.m_Type == EGuideType.OperateManaFirst) //operatemanafirst 初见
            {
                // First-time flow: step 1 chains two highlights, and step 2 points at the mana
                // zone. A matching successful put sets step 3, which shows a confirmation tip, and
                // its click sets step 4, which ends the guide.
                if (m_Step == 1)
                {
                    // Reset to 0 at once so the setup runs a single time; step 2 is reached only
                    // from the nested callback below.
                    this.m_Step = 0;
                    //第一步
                    GuideMgr.GetInstance().ActiveMaskRectHighLight(null, delegate (GameObject obj)
                    {
                        GuideMgr.GetInstance().CloseMaskHighLight();
                        GuideMgr.GetInstance().ClearGuideObjects();
                        OnRecordLogId(1);
                        //下一步
                        Transform childBtn = ChatBox.GetInstance().GetObject().transform.Find("GuideNode/showMana").transform;
                        GuideMgr.GetInstance().ActiveMaskRectHighLight(childBtn, delegate (GameObject obj2)
                        {
                            OnRecordLogId(2);
                            GuideMgr.GetInstance().CloseMaskHighLight();
                            GuideMgr.GetInstance().ClearGuideObjects();
                            m_Step = 2;
                        }, null, "Guide_ManaBefore2");
                    }, null, "Guide_ManaBefore");
                    ;
                    // The talk text and the first highlighted node both switch on whether the
                    // current level id is 1501.
                    string talkKey = "GuideShowMana";
                    if (Player.GetLocalPlayer().m_DupScene.m_CurLevelId == 1501)
                        talkKey = "GuideShowManaSed";
                    GuideMgr.GetInstance().ShowMsgTip(talkKey);
                    // Two nodes are highlighted together, each with click config 1.
                    Transform[] tras = new Transform[2];
                    int[] clickConfig = new int[2];
                    if (Player.GetLocalPlayer().m_DupScene.m_CurLevelId == 1501)
                        tras[0] = ChatBox.GetInstance().GetObject().transform.Find("GuideNode/cardMana2").transform;
                    else
                        tras[0] = ChatBox.GetInstance().GetObject().transform.Find("GuideNode/cardMana1").transform;
                    clickConfig[0] = 1;
                    tras[1] = ChatBox.GetInstance().GetObject().transform.Find("GuideNode/showMana").transform;
                    clickConfig[1] = 1;
                    GuideMgr.GetInstance().ActiveMaskHighLight2(tras, clickConfig, null, null, "Guide_ManaBefore");
                    // After the highlight is built, the temp button is enabled and the mask is
                    // shown with its finger and the talk panel's black backdrop hidden.
                    GuideMgr.GetInstance().SetTempBtn(true);
                    GuideMgr.s_GuideMask.gameObject.SetActive(true);
                    GuideMgr.s_GuideMask.Find("finger").gameObject.SetActive(false);
                    GuideMgr.s_GuideTalk.Find("black").gameObject.SetActive(false);
                }
                else if (m_Step == 2)
                {
                    // Same pointing logic as the OperateMana step 1, except that the serial id is
                    // not stored.
                    m_UseCard = GuideMgr.GetHostHandCardByCardIdRight(this.m_Data.m_CardId);
                    if(m_UseCard == null)
                    {
                        m_SceneBhv.OnCompleted();
                        GuideMgr.GetInstance().FinishGuide();
                        return;
                    }
                    GameObject ttobj = GuideMgr.GetInstance().ShowMsgTipOnTransPos(this.m_UseCard.GetTransform(), "GuideDrapMana");
                    if (null != ttobj)
                    {
                        Transform manaPos = Scene.Get().m_GameScene.GetObject().transform.Find("FighterDown/CZMana"); ;
                        Vector3 target = Camera.main.WorldToScreenPoint(manaPos.position);
                        Transform finger = ttobj.transform.Find("finger");
                        if (null != finger)
                        {
                            finger.DOMove(new Vector3(target.x, target.y, 0f), 2f).SetLoops(-1);
                        }

                        Transform des = ttobj.transform.Find("des");
                        if (des)
                        {
                            des.position = new Vector3(target.x, target.y, 0f);
                        }                      

                        if (null != ttobj)
                        {
                            m_ShowTipForm = ttobj.transform;
                        }
                    }
                    if (null == m_Data) m_Data = new GuideBoundleData();
                    m_Data.m_CardId = this.m_UseCard.GetCardData().GetId();
                    // Idle at -1 until OnPutHandCardToManaResult reports a put of this card id,
                    // which sets step 3.
                    this.m_Step = -1;
                }
                else if (m_Step == 3)
                {
                    // Highlights showMana with no callback, hides the talk panel and shows the
                    // "GuideManaOK" tip.
                    Transform childBtn = ChatBox.GetInstance().GetObject().transform.Find("GuideNode/showMana").transform;
                    GuideMgr.GetInstance().ActiveMaskRectHighLight(childBtn, null, null, "");
                    GuideMgr.s_GuideTalk.gameObject.SetActive(false);
                    GameObject gameObj=GuideMgr.GetInstance().ShowMsgTip("GuideManaOK");
                    // After 2 seconds the tip's "click" child is revealed, and clicking it sets
                    // step 4. If that child is missing, nothing sets step 4 and the guide stays at
                    // 0.
                    Util.DelayCall(2f, gameObj, () =>
                    {                       
                            Transform tran = gameObj.transform.FindChild("click");
                            if (tran != null)
                            {
                            OnRecordLogId(3);
                            tran.gameObject.SetActive(true);
                                UiUtil.BtnAddOnClickListener(tran.gameObject, () =>
                                {
                                    m_Step = 4;
                                }
                                , true);
                            }                       
                    });
                    // Parks at 0 so the confirmation setup is not repeated while waiting for the
                    // click.
                    m_Step = 0;
                }
                else if (m_Step == 4)
                {
                    // Clears every highlight and tip before reporting completion and finishing.
                    GuideMgr.GetInstance().CloseMaskHighLight();
                    GuideMgr.GetInstance().ClearGuideObjects();
                    this.m_SceneBhv.OnCompleted();
                    GuideMgr.GetInstance().FinishGuide();
                    m_Step = 0;
                }
            }
            else if(this.m_Type == EGuideType.RecommendOne)
            {
                // Shows the recommendation tip only when the card found by serial id still has
                // data and the local fighter has not yet put a card into mana. Otherwise the guide
                // finishes.
                if(m_Step == 1)
                {
                    Card card = GuideMgr.GetHostHandCardBySerialId(this.m_Data.m_CardSid);
                    if(card != null && card.GetCardData() != null && (false == Scene.Get().GetLocalFighter().m_HasPutToMana))
                    {
                        GuideMgr.GetInstance().ClearGuideObjects();
                        m_UseCard = card;
                        m_GuidTip = GuideMgr.GetInstance().ShowMsgTipOnTransPos(card.GetTransform(), "GuideRecommendMana", Vector3.zero, "Guide_RecommendMana");
                        // Completion is reported right away, while the tip stays on screen; step 0
                        // stops further updates.
                        m_SceneBhv.OnCompleted();
                        m_Step = 0;

                        if (m_Data != null)
                        {
                            m_Data.m_CardId = card.GetCardData().GetId();

                        }
                    }
                    else
                    {
                        GuideMgr.GetInstance().FinishGuide();
                        m_SceneBhv.OnCompleted();
                    }
                }

            }
            else if (this.m_Type == EGuideType.CouldUseCard)
            {
                
            }
            else if(this.m_Type == EGuideType.RecommendGuide)
            {
                // RecommendGuide cycle: step 1 waits, points at a hand card and moves to 2. Step 2
                // waits until that card is held, points at the mana zone and returns to 1. A put
                // result sets step 3, and step 3 points at usable cards and moves to 4. Step 4
                // waits until a pointed card is held and returns to 3, and a use result ends the
                // guide.
                if (m_Step == 1)
                {
                    if (m_DelayTime > 0f)
                    {
                        m_DelayTime -= Time.deltaTime;
                    }
                    else
                    {                        
                        Card card = GuideMgr.GetHostHandCard();
                        if (card != null)
                        {
                                // While the player is already holding m_UseCard, the tip is not
                                // redrawn. On the first pass m_UseCard may be null, and the tip is
                                // shown when nothing is held.
                                if (CardTouchEvent2.s_CardOnUse == null || CardTouchEvent2.s_CardOnUse != m_UseCard)
                                {
                                    GuideMgr.GetInstance().ClearGuideObjects();
                                    m_UseCard = card;
                                    m_GuidTip = GuideMgr.GetInstance().ShowMsgTipOnTransPos(card.GetTransform(), "GuideRecommendMana", Vector3.zero, "Guide_RecommendMana");
                                    m_Step = 2;

                                    if (m_Data != null)
                                    {
                                        m_Data.m_CardId = card.GetCardData().GetId();
                                    }
                                }                                        
                        }


                        // Checked on every frame after the delay, even in the frame that moved to
                        // step 2. The guide ends once the hand is empty or a card has already been
                        // put into mana.
                        if ((Scene.Get().GetLocalFighter().m_HandZone.m_Cards.Count <= 0) || Scene.Get().GetLocalFighter().m_HasPutToMana)
                        {
                            GuideMgr.GetInstance().FinishGuide();
                            m_SceneBhv.OnCompleted();
                        }
                    }                    
                }
                else if (m_Step == 2)
                {

                    // Reference check: only holding the exact suggested card moves the tip to the
                    // mana zone. Step 1 then takes over, and redraws the hand-card tip if the card
                    // is released without being put.
                    if (CardTouchEvent2.s_CardOnUse == m_UseCard) {

                        Transform tran = Scene.Get().GetLocalFighter().m_ManaZone.m_Transform;
                        GuideMgr.GetInstance().ClearGuideObjects();
                        m_GuidTip = GuideMgr.GetInstance().ShowMsgTipOnTransPos(tran, "GuideDragCardToMana", Vector3.zero, "Guide_DragCardToMana");

                        m_Step = 1;
                    }
                }
                else if (m_Step == 3) {

                    // Waits out the 0.7 seconds set by the result handler before suggesting a card
                    // to use.
                    if (m_DelayTime > 0f)
                    {
                        m_DelayTime -= Time.deltaTime;
                    }
                    else
                    {
                        //判断有多少个能使用的卡，然后高亮这些卡
                        GuideMgr.GetInstance().ClearGuideObjects();
                        // Completion is reported before the next tip is chosen, so the
                        // end-of-guide path at 322 calls only FinishGuide.
                        this.m_SceneBhv.OnCompleted();
                        if ((Scene.Get().m_TurnCount == 7) &&
                            Player.GetLocalPlayer().m_DupScene.m_CurLevelId == 1002)
                        {
                            // If the held card is already in m_UseList, the list and its tips are
                            // left alone and the step stays 3, so the check repeats each frame.
                            bool containUse = false;
                            if (CardTouchEvent2.s_CardOnUse != null)
                            {
                                for (int i = 0; i < m_UseList.Count; i++)
                                {
                                    if (CardTouchEvent2.s_CardOnUse == m_UseList[i])
                                    {
                                        containUse = true;
                                        break;
                                    }
                                }
                            }
                            if (!containUse)
                            {
                                m_UseList.Clear();
                                for (int i = 0; i < Scene.Get().GetLocalFighter().m_HandZone.GetCardCount(); i++)
                                {
                                    Card card = Scene.Get().GetLocalFighter().m_HandZone.GetCardByIndex(i);
                                    // A card qualifies when the fighter's m_Mana is at least the
                                    // card's level value. For example, with mana 3 and hand levels
                                    // 2, 3 and 4, the first two are highlighted and the step
                                    // becomes 4.
                                    if (card != null && Scene.Get().GetLocalFighter().m_Mana >= card.GetCardData().GetLevel().m_Value)
                                    {
                                        m_UseList.Add(card);
                                        GuideMgr.GetInstance().ShowMsgTipOnTransPos(card.GetTransform(), "GuideRecommendUse", Vector3.zero, "Guide_RecommendUse");
                                        // If no card qualifies, the step stays 3 and the scan
                                        // repeats on later frames.
                                        m_Step = 4;
                                    }                                    
                                }
                            }
                                
                        }
                        else
                        {
                            //判断如果有能使用的卡，则引导玩家能使用的卡
                            Card card = GuideMgr.GetCouldUseCard();
                            if (card != null)
                            {
                                // Skips the tip while that card is already held; the step then
                                // stays 3 and the check repeats.
                                if (CardTouchEvent2.s_CardOnUse == null || CardTouchEvent2.s_CardOnUse != card)
                                {
                                    m_UseCard = card;
                                    m_GuidTip = GuideMgr.GetInstance().ShowMsgTipOnTransPos(card.GetTransform(), "GuideRecommendUse", Vector3.zero, "Guide_RecommendUse");
                                    m_Step = 4;

                                    if (m_Data != null)
                                    {
                                        m_Data.m_CardId = card.GetCardData().GetId();
                                    }
                                }
                            }
                            else
                            {
                                // No usable card ends the guide; completion was already reported
                                // above.
                                GuideMgr.GetInstance().FinishGuide();
                            }
                        }                        
                    }
                }
                else if (m_Step == 4) {
                    //可能有多个能使用的卡，玩家点击任意一个即可
                    if ((Scene.Get().m_TurnCount == 7) &&
                            Player.GetLocalPlayer().m_DupScene.m_CurLevelId == 1002)
                    {
                        // Holding any listed card clears the tips and returns to step 3. There the
                        // held card is found in the list, so nothing is redrawn until it is
                        // released and the list is rebuilt.
                        bool containUse = false;
                        if (CardTouchEvent2.s_CardOnUse != null)
                        {
                            for (int i = 0; i < m_UseList.Count; i++)
                            {
                                if (CardTouchEvent2.s_CardOnUse == m_UseList[i])
                                {
                                    containUse = true;
                                    break;
                                }
                            }
                        }
                        if (containUse)
                        {
                            GuideMgr.GetInstance().ClearGuideObjects();
                            m_Step = 3;
                        }
                    }
                    else
                    {
                        // Outside the special case, only holding the single suggested card counts.
                        if (CardTouchEvent2.s_CardOnUse == m_UseCard)
                        {
                            GuideMgr.GetInstance().ClearGuideObjects();
                            m_Step = 3;
                        }
                    }
                   
                }
            }
        }

        /// <summary>
        /// Only successful puts are handled; a failed put leaves the step unchanged.
        /// </summary>
        public override void OnPutHandCardToManaResult(Card cd, bool isOk)
        {
            if (isOk == true)
            {
                if (m_Type == EGuideType.OperateManaFirst)
                {
                    // Matches by card data id, not by reference, so any card with the same id
                    // counts as the guided one.
                    if (cd != null && m_UseCard != null && cd.GetCardData().GetId() == this.m_UseCard.GetCardData().GetId())
                    {
                        GuideMgr.GetInstance().CloseMaskHighLight();
                        GuideMgr.GetInstance().ClearGuideObjects();
                        m_Step = 3;
                    }
                    else
                    {
                        GuideMgr.GetInstance().FinishGuide();
                        m_SceneBhv.OnCompleted();
                    }
                }
                else
                if (this.m_Type == EGuideType.RecommendGuide)
                {
                    // Putting a card whose id differs from the suggestion sets "UseGuideFlag" to
                    // 0, so the check below then ends the guide.
                    if (this.m_UseCard != null && cd != null && cd.GetCardData().GetId() != this.m_UseCard.GetCardData().GetId())
                    {
                        LogUtil.LogFormat("useok id={0},old id={1}", cd.GetCardData().GetId(), this.m_UseCard.GetCardData().GetId());
                        Util.SetSaveIndex("UseGuideFlag", 0);
                    }
                    if (Util.GetSaveIndex("UseGuideFlag") == 1)
                    {
                        //9回合 2关卡 还会触发运用卡牌引导
                        if (Scene.Get().m_TurnCount == 9 && Player.GetLocalPlayer().m_DupScene.m_CurLevelId == 1002)
                        {
                            GuideMgr.GetInstance().FinishGuide();
                            m_SceneBhv.OnCompleted();
                        }
                        else
                        {
                            if (Player.GetLocalPlayer().m_DupScene.m_CurLevelId == 1005 && Scene.Get().m_TurnCount <= 1)
                            {
                                GuideMgr.GetInstance().FinishGuide();
                                m_SceneBhv.OnCompleted();
                            }
                            else if(Player.GetLocalPlayer().m_DupScene.m_CurLevelId == 1504 && Scene.Get().m_TurnCount == 8)
                            {
                                GuideMgr.GetInstance().FinishGuide();
                                m_SceneBhv.OnCompleted();
                            }
                            else
                            {
                                // Otherwise the tips are cleared and step 3 starts after a
                                // 0.7-second delay.
                                GuideMgr.GetInstance().ClearGuideObjects();
                                m_Step = 3;
                                m_DelayTime = 0.7f;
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
                    // Types other than OperateManaFirst and RecommendGuide end on any successful
                    // put.
                    GuideMgr.GetInstance().FinishGuide();
                    m_SceneBhv.OnCompleted();
                }
            }
        }

        public override void OnUseCardResult(Card cd, bool isOk)
        {
            if (this.m_Type == EGuideType.RecommendGuide)
            {
                if ((Scene.Get().m_TurnCount == 7) &&
                        Player.GetLocalPlayer().m_DupScene.m_CurLevelId == 1002)
                {
                    bool containUse = false;
                    // Membership is tested by card data id against the highlighted list.
                    for (int i = 0; i < m_UseList.Count; i++)
                    {
                        if (cd.GetCardData().GetId() == m_UseList[i].GetCardData().GetId())
                        {
                            containUse = true;
                            break;
                        }
                    }
                    if (!containUse)
                    {
                        //7回合的时候有两个卡可以使用，结束的时候触发使用结果立即结束引导
                        Util.SetSaveIndex("UseGuideFlag", 0);
                        this.m_SceneBhv.OnCompleted();
                        GuideMgr.GetInstance().FinishGuide();
                    }
                    else
                    {
                        // A listed card sends the guide back to step 3 after 0.7 seconds. Step 3
                        // then rebuilds the list from the cards that are still affordable, so
                        // several cards can be guided in turn.
                        m_DelayTime = 0.7f;
                        m_Step = 3;
                    }
                }
                else
                {
                    // Only at steps 3 or 4 does using a card with a different id from m_UseCard
                    // clear the saved flag; the guide ends on this path either way.
                    if(m_Step == 3 || m_Step == 4)
                    {
                        if (this.m_UseCard != null && cd.GetCardData().GetId() != this.m_UseCard.GetCardData().GetId())
                        {

                            Util.SetSaveIndex("UseGuideFlag", 0);
                        }
                    }
                
                    this.m_SceneBhv.OnCompleted();
                    GuideMgr.GetInstance().FinishGuide();
                }
            }
            else {
                // Types other than RecommendGuide end on any use result.
                this.m_SceneBhv.OnCompleted();
                GuideMgr.GetInstance().FinishGuide();
            }
        }

        /// <summary>
        /// Runs the base activation first, then sets step 1, so every type's OnUpdate starts at its
        /// first branch.
        /// </summary>
        public override void OnActive()
        {
            base.OnActive();
            this.m_Step = 1;
        }

    }
}
