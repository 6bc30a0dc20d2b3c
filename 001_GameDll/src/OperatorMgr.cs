/*
 * Turns the local player's queued input commands into card play: dragging hand cards onto targets,
 * picking arguments, confirming among candidate cards, and showing previews, tips and hero panels.
 * Input code adds OptCmd entries through PushCmd or PushOptCmd, and each Update reads them by type
 * through GetCmd. Update then runs the step for the current m_State and finally clears the queue
 * in AfterProgress, so a command lives only until the end of the next Update. A drag runs through
 * BeginDragCard, then UpdateDragging and OnDragingEvent each frame, then OnDragEndEvent on mouse
 * release. That last step passes the chosen target to the object returned by Scene.GetSetSkillArgs
 * and finishes in DragEnded. m_TipsTransforms holds the valid drop targets of the current drag,
 * and the m_CurrTips fields hold the tip now on screen; an exception in Update empties the queue
 * and cancels the current state through CleanUseStatus.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

namespace GameDll
{
    /// <summary>
    /// Reached through GameScene rather than found directly, so the static helpers work only while
    /// a game scene exists.
    /// </summary>
    public class OperatorMgr : MonoBehaviour
    {
        /// <summary>
        /// Commands queued since the last Update; PushOptCmd appends and AfterProgress clears.
        /// GetCmd returns the first entry of a type, so when two commands of the same type arrive
        /// in one frame only the first is acted on.
        /// </summary>
        public List<OptCmd> m_List = new List<OptCmd>();
        /// <summary>
        /// Gates Log only; LogUtil.Log calls made directly elsewhere in this class always run.
        /// </summary>
        private bool DEBUG = false;
        public void Log(string s)
        {
            if(DEBUG)
                LogUtil.Log(s);
        }

        /// <summary>
        /// InDraging means a hand card is held with the mouse. Confirm2Cards waits for a mouse-up
        /// on one of m_Confirm2Cards. WaitForSetArg means a started card use or skill still needs
        /// arguments. ConfirmCardsForTouchUnCertainty means the choose table is open to pick one of
        /// several candidate cards.
        /// </summary>
        private enum OperatorState
        {
            None = 0,
            InDraging,
            Confirm2Cards,
            WaitForSetArg,
            ConfirmCardsForTouchUnCertainty,
            Begin,
            Processing,
            End
        }

        /// <summary>
        /// Drives the dispatch in Update; every successful or cancelled drag and every confirm
        /// callback returns it to None.
        /// </summary>
        private OperatorState m_State = OperatorState.None;
        
        /// <summary>
        /// The hand card being dragged, or null outside a drag; ClearDrag resets it, and DragEnded
        /// reads it, so it must still be set when DragEnded runs.
        /// </summary>
        private Card m_DragCard = null;
        /// <summary>
        /// World position of the mouse at the moment the current drag card was chosen, written by
        /// SetDragCard.
        /// </summary>
        private Vector3 m_SetDragCardPos;

        /// <summary>
        /// True once the dragged card has entered the use area and has at least one drop target;
        /// UpdateDragging uses it to switch from trying to activate to drawing the arrow.
        /// </summary>
        private bool m_ActivedUseMode = false;
        /// <summary>
        /// Created on first use and then only shown or hidden, so one arrow object is reused across
        /// drags.
        /// </summary>
        private ArrowMark m_ArrowMark = null;

        /// <summary>
        /// Transforms that count as valid drop targets for the current drag. OnDragingEvent and
        /// OnDragEndEvent react only when the raycast hit is in this list. It is cleared by
        /// ClearUseDragCard and ClearDrag.
        /// </summary>
        private List<Transform> m_TipsTransforms = new List<Transform>();
        /// <summary>
        /// Hover tracking used while the mouse is below the use area. A hand card hovered for 0.15
        /// seconds becomes the new drag card.
        /// </summary>
        Transform m_CurStayTranform = null;
        float m_CurStayTimer = 0f;

        /// <summary>
        /// m_CurrTipsNode is the object shown as a tip (for creatures, the card's preview mesh),
        /// and m_CurrTipsFromNode is the target it was shown for. A null from-node means no tip is
        /// active, and CleanDragingTips compares the current hover against it.
        /// </summary>
        private Transform m_CurrTipsNode = null;
        private Transform m_CurrTipsFromNode = null;

        private enum SubState
        {
            None,
            CanUse,
        }

        /// <summary>
        /// Returns null when no GameScene exists, which is why PushCmd checks the result before
        /// use.
        /// </summary>
        public static OperatorMgr Get()
        {
            if (GameScene.Get() != null)
            {
                return GameScene.Get().m_OptMgr;
            }

            return null;
        }
     
        /// <summary>
        /// Without a scene the command is dropped; PushOptCmd also drops it while
        /// CannotOperateBattle reports a blocking UI.
        /// </summary>
        public static void PushCmd(OptCmd cmd)
        {
            if (Get() != null)
                Get().PushOptCmd(cmd);
        }
        
        /// <summary>
        /// Casts a ray from the main camera through the mouse and returns the transform of the
        /// closest collider hit, or null when nothing is hit.
        /// </summary>
        public static Transform GetCurMouseInTrans()
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                return hit.transform;
            }

            return null;
        }


        public void Awake()
        {
        }
        
        public void Start()
        {
        }

        /// <summary>
        /// Static, so the candidate list is shared across instances; in the Confirm2Cards state a
        /// mouse-up on one of these cards starts its use.
        /// </summary>
        public static List<Card> m_Confirm2Cards = new List<Card>();

        public static void ClearConfirm2Card()
        {
            m_Confirm2Cards.Clear();
            // Also destroys the displayed option objects under the scene's confirm parent, so the
            // list and the visuals are emptied together.
            Util.SafeDestroyObjectChildren(SceneMgr.GetInstance().m_GameScene.m_Confirm2CardTrans);
        }

        public Card GetDragCard()
        {
            return m_DragCard;
        }

        /// <summary>
        /// A drag starts only for a card currently among the local hand's entered cards. Any other
        /// card leaves m_State at None, so Update keeps treating later input as idle input.
        /// </summary>
        private void BeginDragCard(Card cd)
        {
            bool isInHand = Scene.Get().GetLocalFighter().m_HandZone.m_EnteredCardModels.Contains(cd);
            if (isInHand && cd!=null)
            {
                m_ActivedUseMode = false;
                m_State = OperatorState.InDraging;
                GameScene.ClosePreviewCard();
                SetDragCard(cd);
            }
        }

        /// <summary>
        /// Choosing the same card again returns at once, which keeps the hand from being laid out
        /// again every frame while the hover timer stays expired.
        /// </summary>
        private void SetDragCard(Card cd)
        {
            if(cd!=null && cd == m_DragCard)
                return ;

            CardZone handzone = Scene.Get().GetLocalFighter().m_HandZone;
            // Only hand cards can become the drag card; after the switch the hand zone's
            // enter-zone layout action is run again.
            if (handzone.m_EnteredCardModels.Contains(cd)&& cd!=null)
            {
                m_SetDragCardPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                m_DragCard = cd;
                CardZoneLayout.RunEnterzoneAct(handzone);
            }
        }

        /// <summary>
        /// Lets other code register an extra drop target. ActiveUseDragCard clears the list when it
        /// activates, so only targets added after that step survive.
        /// </summary>
        public void AddToTipTransforms(Transform trans)
        {
            m_TipsTransforms.Add(trans);
        }
        
        /// <summary>
        /// With true, builds the drop-target list from the card's use-status bits and turns on use
        /// mode only when at least one target results; otherwise it cancels and restores the card
        /// preview. With false, it cancels use mode and shows the preview again.
        /// </summary>
        private void ActiveUseDragCard(bool active)
        {
            Scene sc = Scene.Get();
            if(active)
            {
                GameScene.ClosePreviewCard();
                Card cardM = GetDragCard();
                m_TipsTransforms.Clear();
                // The bits are tested separately, so one card can offer both direct-use targets
                // and the mana zone in the same drag.
                int status = GetHandCardUseStatus(m_DragCard);
                if ((status & (int)E_HandCardUseStatus.DirectActive) > 0)
                {
                    // A card that can be used by dropping it anywhere gets the battlefield-top
                    // plane as its target. Otherwise the plane is hidden and BeginUseCard is
                    // tried, and a failed start leaves this bit with no targets.
                    if (Scene.GetSetSkillArgs().CanDirectUseInDragging(cardM))
                    {
                        GameScene.Get().p_BattleFieldTop.gameObject.SetActive(true);
                        m_TipsTransforms.Add(GameScene.Get().p_BattleFieldTop);
                    }
                    else
                    {
                        GameScene.Get().p_BattleFieldTop.gameObject.SetActive(false);
                        if (!Scene.GetSetSkillArgs().BeginUseCard(cardM, false))
                            m_TipsTransforms.Clear();
                    }
                }
                
                // The Xiulian bit makes the local mana zone a target and lights its slot tip at
                // slot 0.
                if ((status & (int)E_HandCardUseStatus.Xiulian) > 0)
                {
                    Transform tipFromNode =Scene.Get().GetLocalFighter().m_ManaZone.m_Transform;
                    m_TipsTransforms.Add(tipFromNode);
                    SlotOperationTip.SetZoneSlotTip(true, Scene.Get().GetLocalFighter().m_ManaZone, 0);
                }

                // With no targets, use mode stays off, so the next in-area frame of UpdateDragging
                // checks the status and tries to activate again.
                if (m_TipsTransforms.Count == 0)
                {
                    ClearUseDragCard();
                    GameScene.ShowPreviewCard(m_DragCard);
                    return;
                }
                
                m_ActivedUseMode = true;
                CardOperationTip.SetCardsTipInHand(m_DragCard.GetCardZone(), true);
                CardOperationTip.SetCardUseingTips(m_DragCard, true);
                
                // DOComplete(false) jumps any running tweens on the card to their end without
                // firing callbacks, so the lift starts from a settled position. The card then
                // moves over 0.2 seconds to 0.2 above its original local y.
                m_DragCard.GetGameObject().transform.DOComplete(false);
                CardAction act2 = CardAction.Create(ECardAct.MoveTo, 0.2f);
                act2.m_LocalPos = m_DragCard.m_OrgLocalPos;
                act2.m_LocalPos.y += 0.2f;
                m_DragCard.PushAction(act2);
                // When the opponent is the active fighter but the local player holds priority, the
                // operate-tip object is hidden for this use.
                if (sc.GetActiveFighter()==sc.GetOpponentFighter() && sc.m_PriorityFighterIndex == sc.GetLocalFighter().m_FighterIndex)
                {
                    GameScene.Get().m_OperateTipTransform.gameObject.SetActive(false);
                }
                
            }
            else
            {
                ClearUseDragCard();
          
                GameScene.ShowPreviewCard(m_DragCard);
           
            }
        }

        /// <summary>
        /// Cancels the pending use with the skill-argument object, leaves use mode, and hides the
        /// arrow, mana slot tip and using tips. m_DragCard is kept, so the drag itself continues.
        /// </summary>
        void ClearUseDragCard()
        {
            if (m_DragCard != null)
            {
                Scene.GetSetSkillArgs().OnUseCardCancel(m_DragCard);   
            }

            m_ActivedUseMode = false;
            m_TipsTransforms.Clear();
            if (m_ArrowMark != null)
            {
                m_ArrowMark.GetObject().SetActive(false);
            }
           
            SlotOperationTip.SetZoneSlotTip(false, Scene.Get().GetLocalFighter().m_ManaZone, 0);
            CardOperationTip.SetCardUseingTips(m_DragCard, false);
        }


        /// <summary>
        /// Runs every frame while InDraging. The use area is everything above the screen y of a
        /// point 0.5 below the local hero card along z. For example, if that point projects to y
        /// 300, a mouse at y 320 is inside and one at y 280 is outside.
        /// </summary>
        public void UpdateDragging()
        {
            Vector3 mpos = Input.mousePosition;
           Vector3 deckPos =     Scene.Get().GetLocalFighter().m_HeroCard.GetTransform().position + new Vector3(0, 0, -0.5f);
           Vector3 deckScreenPos = Camera.main.WorldToScreenPoint(deckPos);
            bool isInArea = mpos.y> deckScreenPos.y;
            
            
            // Read once here but used only by the below-area branch, which lets the player hover a
            // different hand card to switch drags.
            Transform curStayTransform = GetCurMouseInTrans(); 

            if (isInArea)
            {
                GameScene.ClosePreviewCard();

                // The first in-area frame with a nonzero status activates use mode. A zero status
                // leaves the card held with no targets.
                if (!m_ActivedUseMode)
                {
                    int status = GetHandCardUseStatus(m_DragCard);
                    if (status>0)
                    {
                        Log( " >>>> 可以使用");
                        ActiveUseDragCard(true);
                    }
                }
                else
                {
                    // The arrow runs from the card to the mouse projected at the card's own screen
                    // depth, so both ends lie at the same camera distance. The 0.4 z offset is
                    // added only to the start point, after that projection.
                    Vector3 globpos = m_DragCard.GetTransform().position;
                    Vector3 cardscreenpos = Camera.main.WorldToScreenPoint(globpos);
                    Vector3 mworldpos =  Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x,Input.mousePosition.y,cardscreenpos.z));
                    globpos.z += 0.4f;
                    if (m_ArrowMark == null)
                    {
                        m_ArrowMark = new ArrowMark(globpos, mworldpos,ArrowMark.ArrowMode.Curve);
                    }
                    m_ArrowMark.GetObject().SetActive(true);
                    m_ArrowMark.updateArrowByPosition(globpos, mworldpos);

                    foreach (var tipTrans in m_TipsTransforms)
                    {
                    }
                }
            }
            else
            {    
                ClearUseDragCard();
                GameScene.ShowPreviewCard(m_DragCard);
                
                CardZone handzone =Scene.Get().GetLocalFighter().m_HandZone;
                // A change of hovered transform restarts the 0.15 second timer; an unchanged hover
                // counts it down. At 60 frames per second the switch fires after about nine
                // frames, and it only finds a card if the hovered transform belongs to a hand
                // card.
                if (curStayTransform != m_CurStayTranform)
                {
                    m_CurStayTranform = curStayTransform;
                    m_CurStayTimer = 0.15f;
                }
                else
                {
                    m_CurStayTimer -= Time.deltaTime;
                    if (m_CurStayTimer <= 0)
                    {
                        foreach (var c in handzone.m_EnteredCardModels)
                        {
                            if (c.GetTransform() == curStayTransform)
                            {
                                SetDragCard(c);
                                break;
                            }
                        }
                    }
                }

            }       
            
            
            // Runs on every drag frame, in or out of the area; with an empty target list it only
            // clears the tips.
            OnDragingEvent();
        }

        /// <summary>
        /// With null, removes whatever tip is shown. With a target, keeps the tip if that target is
        /// already the tip's source, and otherwise removes the old tip so OnDragingEvent can show a
        /// new one. The dragged card's own preview object is only hidden, because
        /// ShowCreaturePreviewMesh reuses it; any other tip node is destroyed.
        /// </summary>
        void CleanDragingTips(Transform curSelTrans)
        {
            Card dragcard = m_DragCard;

            if (curSelTrans == null)
            {
                Transform manaZoneTrans = Scene.Get().GetLocalFighter().m_ManaZone.m_Transform;
                // A tip that came from the mana zone had the XLT animation on, so the animation is
                // switched off with it.
                if (manaZoneTrans == m_CurrTipsFromNode&&Scene.Get()!=null && Scene.Get().m_GameScene!=null)
                {
                    Scene.Get().m_GameScene.ShowXLT_Anim(false,false,true);
                }
                if(m_CurrTipsNode != null)
                {
                    if (dragcard != null && dragcard.GetCardRender().m_previewObj == m_CurrTipsNode.gameObject)
                    {
                        m_CurrTipsNode.gameObject.SetActive(false);
                    }
                    else
                    {
                        Util.SafeDestroyObject(m_CurrTipsNode.gameObject);
                    }
                }
              
                // For non-creature drags, the card that had been highlighted as the target gets
                // its card tip set again with the last flag false.
                if(m_CurrTipsFromNode!=null&& dragcard!=null && !dragcard.GetCardData().IsCreature())
                {
                    CardTouchEvent cte =Util.GetComponentDelegate(m_CurrTipsFromNode, "CardTouchEvent") as CardTouchEvent;
                    if (cte != null)
                    {
                        CardOperationTip.SetCardTip(true, cte.m_Card, false);
                    }
                }
                // Turns off the battlefield-wide effect that OnDragingEvent shows for direct-use
                // drags over the top plane.
                Scene.Get().m_GameScene.ShowWumubiaofashuTeXiao(false);
                
                m_CurrTipsFromNode = null;
               
            }
            else
            {
                // The same target as last frame needs no work, so its tip stays as it is.
                if (m_CurrTipsFromNode != curSelTrans)
                {
                    if (m_CurrTipsNode != null)
                    {
                        if (dragcard != null && dragcard.GetCardRender().m_previewObj == m_CurrTipsNode.gameObject)
                        {
                            m_CurrTipsNode.gameObject.SetActive(false);
                        }
                        else
                        {
                            Util.SafeDestroyObject(m_CurrTipsNode.gameObject);
                        }
                    }
                    
                    if(m_CurrTipsFromNode!=null&& dragcard!=null && !dragcard.GetCardData().IsCreature())
                    {
                        CardTouchEvent cte =Util.GetComponentDelegate(m_CurrTipsFromNode, "CardTouchEvent") as CardTouchEvent;
                        if (cte != null)
                        {
                            CardOperationTip.SetCardTip(true, cte.m_Card, false);
                        }
                    }

                    if(Scene.Get().GetLocalFighter().m_ManaZone.m_Transform== m_CurrTipsFromNode && Scene.Get()!=null && Scene.Get().m_GameScene!=null)
                    {
                        Scene.Get().m_GameScene.ShowXLT_Anim(false,false,true);
                    }
                    m_CurrTipsFromNode = null;
                    
                }
            }
        }

        /// <summary>
        /// Accepts the hovered transform only if it is a drop target, clears stale tips, and then
        /// shows at most one tip chosen by the card's status and type. The mana and creature
        /// branches set m_CurrTipsFromNode only when it is null, so their tip is created once per
        /// target until CleanDragingTips resets it.
        /// </summary>
        void OnDragingEvent()
        {
            Scene sc = Scene.Get();
            Card dragcard = m_DragCard;
            
            Transform mp = GetCurMouseInTrans();

            Transform ts = null;
            if (m_TipsTransforms.Contains(mp))
            {
                ts = mp;
            }

            CleanDragingTips(ts);

            if (ts == null)
                return;

            if (dragcard != null)
            {
                int status = GetHandCardUseStatus(dragcard);
                // The mana zone is checked first and returns, so a card with both bits never also
                // shows a direct-use tip while over the mana zone.
                if((status & (int)E_HandCardUseStatus.Xiulian) >0 && Scene.Get().GetLocalFighter().m_ManaZone.m_Transform == ts && !Scene.GetSetSkillArgs().IsForceOperate())
                {
                    if (m_CurrTipsFromNode == null )
                    {
                        m_CurrTipsFromNode = ts;
                        m_CurrTipsNode = null;
                if (Scene.Get()!=null && Scene.Get().m_GameScene!=null)
                {
                    Scene.Get().m_GameScene.ShowXLT_Anim(true,false,true);
                }
                    }
                   return ;
                }
                if ((status & (int)E_HandCardUseStatus.DirectActive) > 0)
                {
                    // A creature over a zone slot shows its preview mesh at the slot's position,
                    // and that mesh becomes the current tip node.
                    if (dragcard.GetCardData().GetType() == ECardType.Creature)
                    {
                        if (ts != null && ts.GetComponent<ZoneTouchEvent>() != null)
                        {
                            if (m_CurrTipsFromNode == null)
                            {
                                dragcard.GetCardRender().ShowCreaturePreviewMesh(true, ts.position);
                                m_CurrTipsNode = dragcard.GetCardRender().m_previewObj.transform;
                                m_CurrTipsFromNode = ts;
                            }

                            return;
                        }
                    }
                    else if (dragcard.GetCardData().IsWeapon())
                    {
                        if (ts != null)
                        {
                            CardTouchEvent cte =Util.GetComponentDelegate(ts, "CardTouchEvent") as CardTouchEvent;
                            if (cte != null)
                            {
                                // Only CreatureWeapon cards highlight the target card. Other
                                // weapons still return here without a tip.
                                if (dragcard.GetCardData().m_Type == ECardType.CreatureWeapon)
                                {
                                    CardOperationTip.SetCardTip(true, cte.m_Card, true);
                                    m_CurrTipsFromNode = ts;
                                    m_CurrTipsNode = null;
                                }
                                return;
                            }
                        }
                    }
                    else if (dragcard.GetCardData().IsMagic())
                    {
                        //魔法卡
                        if (ts != null)
                        {
                            // A magic card over a zone slot shows no tip; only card targets get
                            // one.
                            if (ts.GetComponent<ZoneTouchEvent>() != null)
                            {
                                //不确定卡牌,不显示提示
                                return;
                            }
                            CardTouchEvent cte =Util.GetComponentDelegate(ts, "CardTouchEvent") as CardTouchEvent;
                            if (cte != null)
                            {
                                CardOperationTip.SetCardTip(true, cte.m_Card, true);
                                m_CurrTipsFromNode = ts;
                                m_CurrTipsNode = null;
                                return;
                            }
                        }
                    }
                    
                    // Reached when no type branch returned: a direct-use card over the
                    // battlefield-top plane turns on the battlefield effect.
                    if (Scene.GetSetSkillArgs().CanDirectUseInDragging(dragcard) && ts == GameScene.Get().p_BattleFieldTop)
                    {
                        Scene.Get().m_GameScene.ShowWumubiaofashuTeXiao(true);
                        return ;
                    }
                }
                
            }
            
        }
        /// <summary>
        /// Resolves the card under the transform and asks the skill-argument object whether this
        /// choice needs reselection. That call can replace selCard through ref and fills listCard
        /// with candidates. One candidate is applied at once and ends the drag; several open the
        /// choose table and wait. Returns false when there is no card, no reselection is needed,
        /// the argument is refused, or the player is watching with several candidates.
        /// </summary>
        bool CheckConfirmCard(Transform ts)
        {
            Card selCard = null;
            if (ts != null)
            {
                CardTouchEvent cte =Util.GetComponentDelegate(ts, "CardTouchEvent") as CardTouchEvent;
                if (cte != null)
                {
                    selCard = cte.m_Card;
                }
            }

            if (selCard != null)
            {
                List<Card> listCard = new List<Card>();
                if (Scene.GetSetSkillArgs().CheckNeedReSelectCards(ref selCard,listCard))
                {
                    if (listCard.Count == 1)
                    {
                        if (Scene.GetSetSkillArgs().OnSetCardArg(listCard[0]))
                        {
							CardOperationTip.SetCardTip(true, selCard, true);
							
               
                            // Ends the drag once the argument is applied, whether or not it
                            // completed the set; remaining args are awaited afterwards.
                            CheckSetArgsStatus();
                            // True keeps the card's m_IsInOperation flag set and skips re-laying
                            // out the hand.
                            DragEnded(true);
                            return true;
                        }
                    }
                    else if(listCard.Count > 1 && !Scene.Get().m_IsWatchMode)
                    {
                        ChooseTable ctable = Scene.Get().m_GameScene.m_ChooseTable;
                        // The table is filled inside the ActiveTable callback. Clones are pushed,
                        // so the live cards stay where they are and the pick is mapped back by
                        // serial id.
                        ctable.ActiveTable(()=>
                        {
                            ctable.Init(BhvArgType.ReSelectCard);
                            ctable.m_NeedChooseNum = 1;
                            foreach(Card card in listCard)
                            {
                                Card c = card.CloneCard();
                                c.GetGameObject().SetActive(true);
                                ctable.PushCard(c);
                            }
                            ctable.PushCardEnded();
                            ctable.m_CallBackFun += OnConfirmCardsCallback;
                            ctable.m_CloseCallBackFun += OnConfirmCardsCancelCallback;
                        });

                        // The drag visuals (mana slot tip, preview, arrow) are hidden while the
                        // table is open, but the drag is not ended until a callback runs.
                        SlotOperationTip.SetZoneSlotTip(false, Scene.Get().GetLocalFighter().m_ManaZone, 0);
                        GameScene.ClosePreviewCard();
                        if (m_ArrowMark != null)
                        {
                            m_ArrowMark.GetObject().SetActive(false);
                        }
                        // While this state is set, Update runs neither drag nor idle handling;
                        // both table callbacks set the state back to None.
                        m_State = OperatorState.ConfirmCardsForTouchUnCertainty;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Maps the picked clone back to the live card by serial id. An empty pick returns with the
        /// table still open. In watch mode selCard stays null, so the cancel path runs. The drag
        /// counts as done only when the argument is accepted and all arguments are then complete;
        /// every other outcome falls through to the cancel path.
        /// </summary>
        public void OnConfirmCardsCallback(List<Card> cards)
        {
            Card selCard = null;
            ChooseTable ctable = Scene.Get().m_GameScene.m_ChooseTable;
            if (!Scene.Get().m_IsWatchMode)
            {
                List<Card> selectCards = ctable.GetSelectedCards();
                if (selectCards.Count == 0)
                {
                    LogUtil.Log("没有卡牌被选择");
                    return;
                }            
                selCard = Scene.Get().GetCardBySerialId(selectCards[0].m_SerialId);
            }
            ctable.CloseTable(true);

            if(selCard != null)
            {
                if(Scene.GetSetSkillArgs().OnSetCardArg(selCard))
                {
                    CardOperationTip.SetCardTip(true, selCard, true);
                    if(CheckSetArgsStatus())
                    {
                        DragEnded(true);
                        m_State = OperatorState.None;
                        return;
                    }
                }
            }

            OnConfirmCardsCancelCallback(cards);
        }

        /// <summary>
        /// Closes the table, cancels the use and ends the drag as failed, which clears
        /// m_IsInOperation and lets the hand be laid out again. CleanUseStatus also calls this with
        /// null cards.
        /// </summary>
        public void OnConfirmCardsCancelCallback(List<Card> cards)
        {
            Scene.Get().m_GameScene.m_ChooseTable.CloseTable(true);
            ClearUseDragCard();
            DragEnded(false);
            m_State = OperatorState.None;
        }

        /// <summary>
        /// Handles the mouse release of a drag. Hits on the up or down skill parents (or their
        /// parents) are redirected to the opponent's or the local hero card, and the result counts
        /// only if it is in the target list. Each branch that succeeds ends the drag and marks the
        /// event handled; if none succeeds, the use is cancelled and the drag ends as failed.
        /// </summary>
        void OnDragEndEvent(OptCmd cmd)
        {
            bool isEventHandled = false;
            Scene sc = Scene.Get();
            Card cardM = m_DragCard;

            Transform mousept = GetCurMouseInTrans();
            if (mousept == Scene.Get().m_GameScene.m_UpSkillParent || mousept == Scene.Get().m_GameScene.m_UpSkillParent.parent)
            {
                mousept = Scene.Get().GetOpponentFighter().GetHeroCard().GetTransform();
            }
            else if (mousept == Scene.Get().m_GameScene.m_DownSkillParent || mousept == Scene.Get().m_GameScene.m_DownSkillParent.parent)
            {
                mousept = Scene.Get().GetLocalFighter().GetHeroCard().GetTransform();
            }

            Transform ts = null;
            if (m_TipsTransforms.Contains(mousept))
            {
                ts = mousept;
            }


            // The tip state is reset before acting, with the same rule as CleanDragingTips: the
            // card's own preview is hidden and any other node is deleted.
            m_CurrTipsFromNode = null;
            if (m_CurrTipsNode != null && cardM != null && cardM.GetCardRender().m_previewObj == m_CurrTipsNode.gameObject)
                m_CurrTipsNode.gameObject.SetActive(false);
            else
                UiUtil.SafeDeleteObject(m_CurrTipsNode);
            Scene.Get().m_GameScene.ShowWumubiaofashuTeXiao(false);
            if (cardM != null)
            {
                // showTip is passed on to CanUseHandCard only while the Xiulian bit is unset, so
                // the feedback appears only when the mana option is not also available.
                int status = GetHandCardUseStatus(cardM, true);
                if ((status & (int)E_HandCardUseStatus.Xiulian) > 0 && Scene.Get().GetLocalFighter().m_ManaZone.m_Transform == ts)
                {
                    // Putting the card into mana is refused during a forced operation; a refused
                    // drop only switches the XLT animation off.
                    if (!Scene.GetSetSkillArgs().IsForceOperate() && Scene.GetSetSkillArgs().OnToMana(cardM))
                    {
                        DragEnded();
                        isEventHandled = true;
                    }
                    else if (Scene.Get() != null && Scene.Get().m_GameScene != null)
                    {
                        Scene.Get().m_GameScene.ShowXLT_Anim(false,false,true);
                    }
                }

                if ((status & (int)E_HandCardUseStatus.DirectActive) > 0)
                {
                    if (cardM.GetCardData().GetType() == ECardType.Creature)
                    {
                        if (ts != null)
                        {
                            ZoneTouchEvent ze = ts.GetComponent<ZoneTouchEvent>();
                            if (ze != null)
                            {
                                if (Scene.GetSetSkillArgs().OnSelectSlot(ze.m_Zone, ze.m_Id))
                                {
                                    DragEnded();
                                    isEventHandled = true;
                                }
                            }
                        }
                    }
                    else if (cardM.GetCardData().IsWeapon())
                    {
                        if (ts != null)
                        {
                            CardTouchEvent cte =Util.GetComponentDelegate(ts, "CardTouchEvent") as CardTouchEvent;
                            if (cte != null)
                            {
                                if (Scene.GetSetSkillArgs().OnSetCardArg(cte.m_Card))
                                {
                                    DragEnded();
                                    isEventHandled = true;
                                }
                            }
                        }
                    }
                    else if (cardM.GetCardData().IsMagic())
                    {
                        // Magic cards are checked against the raw hit, not the filtered target, so
                        // a card under the mouse can be confirmed even when it is not in the
                        // target list.
                        if (CheckConfirmCard(mousept))
                        {
                            isEventHandled = true;
                        }
                        else if (ts != null)
                        {
                            // The zone check and the card check both run on the same target; each
                            // one resets the state and tries its own kind of argument.
                            ZoneTouchEvent ze = ts.GetComponent<ZoneTouchEvent>();
                            if (ze != null)
                            {
                                m_State = OperatorState.None;

                                if (Scene.GetSetSkillArgs().OnSelectSlot(ze.m_Zone, ze.m_Id))
                                {
                                    DragEnded();
                                    isEventHandled = true;
                                }
                            }
                            //魔法卡
                            CardTouchEvent cte = Util.GetComponentDelegate(ts, "CardTouchEvent") as CardTouchEvent;
                            if (cte != null)
                            {
                                //选择魔法卡当参数的
                                m_State = OperatorState.None;
                                if (Scene.GetSetSkillArgs().OnSetCardArg(cte.m_Card))
                                {
                                    DragEnded();
                                    isEventHandled = true;
                                }
                            }
                        }
                    }
                    // A direct-use card dropped on the battlefield-top plane starts its use here;
                    // with the default argument of BeginUseCard, unlike the call made during
                    // activation.
                    if (Scene.GetSetSkillArgs().CanDirectUseInDragging(cardM) && ts == GameScene.Get().p_BattleFieldTop)
                    {
                        if (Scene.GetSetSkillArgs().BeginUseCard(cardM))
                        {
                            DragEnded();
                            isEventHandled = true;
                        }
                    }
                }
            }

            // Nothing accepted the drop, so the use is cancelled and the card goes back to the
            // hand.
            if(!isEventHandled)
            { 
                ClearUseDragCard();
                DragEnded(false);
                m_State = OperatorState.None;
            }
        }

        //isLocalCheckOk，自己提交server;刷新本地从hand中覆盖
        private void DragEnded(bool isLocalCheckOk=true)
        {
            // The shared finish for every drag outcome: it clears tips and the preview, returns to
            // None, and disables the card's touch trigger. It dereferences m_DragCard and only
            // then calls ClearDrag, so it must run while the drag card is still set.
            CleanDragingTips(null);
            SlotOperationTip.SetZoneSlotTip(false, Scene.Get().GetLocalFighter().m_ManaZone, 0);
            GameScene.ClosePreviewCard();
            m_State = OperatorState.None;
            Log("拖动结束》》》》》》》》》》");


            CardTouchEvent cte = 	Util.GetComponentDelegate(m_DragCard.GetTransform(),
                "CardTouchEvent") as CardTouchEvent;
            if (cte != null)
            {
                cte.EnableTrigger(false);
            }
            
            // A failed drop releases the card from its in-operation mark; a successful one keeps
            // the mark.
            if(!isLocalCheckOk)
                m_DragCard.m_IsInOperation = false;
            // Operation tips are reset only when no arguments are pending, so a multi-argument use
            // keeps its tips after the drag ends.
            if(!IsWaitingForSetArg())
            {
                Scene.GetSetSkillArgs().ResetOperationTip();
                Scene.Get().RefreshOperateTip();
            }
            CardZone handzone = Scene.Get().GetLocalFighter().m_HandZone;
            ClearDrag();
            if (m_ArrowMark != null)
            {
                m_ArrowMark.GetObject().SetActive(false);
            }


            // The hand layout is skipped while the open choose table holds any card that is also
            // in the hand.
            bool isCardZoneActDone = true;
            ChooseTable ctable = Scene.Get().m_GameScene.m_ChooseTable;
            if(ctable.IsActived())
            {
                foreach (var c in handzone.m_CardModels)
                {
                    if(ctable.m_Cards.Contains(c))
                    {
                        isCardZoneActDone = false;
                        break;
                    }
                }
            }

            if(!isLocalCheckOk & isCardZoneActDone)
                CardZoneLayout.RunEnterzoneAct(handzone);

            // Hand-card tips are turned off only during the local player's own action step.
            if (Scene.IsSelfActionStep())
            {
                CardOperationTip.SetCardsTipInHand(Scene.Get().GetLocalFighter().m_HandZone, false);
            }
        }

        /// <summary>
        /// Hides the drop plane, empties the targets and forgets the drag card; DragEnded calls it
        /// after its last read of m_DragCard.
        /// </summary>
        private void ClearDrag()
        {
            GameScene.Get().p_BattleFieldTop.gameObject.SetActive(false);
            m_TipsTransforms.Clear();
            m_DragCard = null;
        }
        private void Switch2ConfirmCards()
        {
            m_State = OperatorState.Confirm2Cards;
        }

        private void Switch2WaitForSetArg()
        {
            m_State = OperatorState.WaitForSetArg;
        }

        private void Switch2None()
        {
            m_State = OperatorState.None;
        }

        public bool IsInDragState()
        {
            return m_State == OperatorState.InDraging;
        }
        
        /// <summary>
        /// Cancels whatever the current state has started. A drag is cancelled and ended as failed.
        /// Confirm options are cleared. A pending argument set reverts the caster card and cancels
        /// the use. An open confirm table goes through its cancel callback. In None it does
        /// nothing.
        /// </summary>
        public void CleanUseStatus()
        {
            if(IsInDragState())
            {
                ClearUseDragCard();
                DragEnded(false);
                m_State = OperatorState.None;
            }
            else if(m_State == OperatorState.Confirm2Cards)
            {
                ClearConfirm2Card();
            }
            else if(m_State == OperatorState.WaitForSetArg)
            {
                if(Scene.GetSetSkillArgs().m_CasterCard != null)
                {
                    PlayerOperation.RevertLocalOperatorCard(Scene.GetSetSkillArgs().m_CasterCard, false);
                }
                Scene.GetSetSkillArgs().OnUseCardCancel(m_DragCard);
            }
            else if(m_State == OperatorState.ConfirmCardsForTouchUnCertainty)
            {
                OnConfirmCardsCancelCallback(null);
            }
        }

        /// <summary>
        /// The per-frame order is fixed: log the queue, hide talk boxes on release, run the step
        /// for the current state, update the scaled use button, and finally clear the queue.
        /// </summary>
        public void Update()
        {
            try
            {
                PreProcess();
                CheckHidenHeroTalkBox();
                
                OptCmd cmd = null;
                Card cardM = null;
                if (m_State == OperatorState.None)
                {
                    // Pending arguments take priority over starting a new drag. The state
                    // switches, and this frame's clicks are applied as arguments at once, not one
                    // frame later.
                    if (IsWaitingForSetArg())
                    {
                        Switch2WaitForSetArg();
                        CheckCardSelectedAsArg();
                        CheckCardZoneSelected();
                    }
                    else
                    {
                        // A mouse-down on a card starts a drag; the same frame also handles
                        // active-skill clicks, previews and the hero talk box.
                        cmd = GetCmd(OptCmd.CmdType.MouseDown);
                        if (cmd != null)
                        {
                            cardM = cmd.GetArg(OptCmd.CmdArgType.OrgCard) as Card;
                            if (cardM != null)
                            {
                                BeginDragCard(cardM);
                            }
                        }
                        CheckCardSelectedAsUseActive();
                        CheckPreViewCmd();
                        CheckShowHeroTalkBox();
                    }
                }
                else if (m_State == OperatorState.InDraging)
                {
                    UpdateDragging();  

                    // Release is read from Input directly, not from the queue; cmd is still null
                    // in this branch.
                    if (Input.GetMouseButtonUp(0))
                    {
                        OnDragEndEvent(cmd);
                    }
                }
                else if (m_State == OperatorState.Confirm2Cards)
                {
                    // Only a mouse-up on one of the options counts. It is mapped to the live card
                    // by serial id, and skill-data options start by skill index instead of by
                    // card. The options are cleared after any such mouse-up, even when the card
                    // cannot be used.
                    cmd = GetCmd(OptCmd.CmdType.MouseUp);
                    if (cmd != null)
                    {
                        cardM = cmd.GetArg(OptCmd.CmdArgType.OrgCard) as Card;
                        if (m_Confirm2Cards.Contains(cardM))
                        {
                            Card target = Scene.Get().GetCardBySerialId(cardM.m_SerialId);
                            if (FightUtil.CanUseHandCard(Scene.Get(), Scene.Get().GetLocalFighter(), target,false))
                            {
                                if (cardM.m_RenderType == ECardRenderType.SkillData)
                                {
                                    CardTag_SkillData tagSkill = (CardTag_SkillData)cardM.m_Tag;
                                    Scene.GetSetSkillArgs().m_SkillIndex = tagSkill.m_SkillIndex;
                                    Scene.GetSetSkillArgs().BeginUseCardBySkillIndex(Scene.GetSetSkillArgs().m_SkillIndex);
                                }
                                else
                                {
                                    Scene.GetSetSkillArgs().BeginUseCard(target);
                                }                              
                            }

                            ClearConfirm2Card();
                        }
                    }
                }
                else if (m_State == OperatorState.WaitForSetArg)
                {
                    // Clicks are fed as arguments each frame until the skill-argument object stops
                    // waiting, and then the state returns to None; previews are handled in both
                    // cases.
                    CheckCardSelectedAsArg();
                    CheckCardZoneSelected();
                    if (!IsWaitingForSetArg())
                    {
                        CheckPreViewCmd();
                        Switch2None();
                    }
                    else
                    {
                        CheckPreViewCmd();

                    }
                }

                CheckScaledUseCardBtn();
                AfterProgress();
            }
            catch(Exception)
            {
                // The queue is emptied and the current state cancelled, so the commands from the
                // failing frame are not read again.
                m_List.Clear();
                CleanUseStatus();
            }
        }

        /// <summary>
        /// Only logs the queued commands, and only when DEBUG is on; a frame whose sole command is
        /// a MouseDrag is not logged.
        /// </summary>
        public void PreProcess()
        {
            if (m_List.Count == 0)
                return;

            if (m_List.Count == 1 &&m_List[0].GetCmd() == OptCmd.CmdType.MouseDrag)
            {
                return;
            }


            Log("==================OptCmd>>>> " + Time.frameCount);
            foreach (var op in m_List)
            {
                op.DumpLog();
            }
            Log("==================OptCmd>>>>END ");
        }
        public void AfterProgress()
        {
            m_List.Clear();
        }

        /// <summary>
        /// Commands that arrive while a blocking UI is up are dropped, so they are never replayed
        /// later.
        /// </summary>
        public void PushOptCmd(OptCmd cmd)
        {
            if (!CannotOperateBattle())
            {
                m_List.Add(cmd);
            }
        }
        
        /// <summary>
        /// A linear scan that returns the first command of the type, or null.
        /// </summary>
        public OptCmd GetCmd(OptCmd.CmdType type)
        {
            foreach (var c in m_List)
            {
                
                if (c.GetCmd() == type)
                {
                    return c;
                }
            }

            return null;
        }
        
        /// <summary>
        /// Clicking a weapon equipped on the local hero starts the hero's active skill whose source
        /// serial id matches that weapon. This needs the player not to be watching and no operation
        /// to be under way. Any other click on a card lying in a graveyard opens that graveyard.
        /// </summary>
        public void CheckCardSelectedAsUseActive()
        {
            OptCmd cmd = GetCmd(OptCmd.CmdType.MouseUpOnMe);
            if(cmd == null)
            {
                return;
            }
            Card card = cmd.GetArg(OptCmd.CmdArgType.OrgCard) as Card;
            if (card.ToWeaponCard() != null 
                && card.ToWeaponCard().m_EquipTarget == Scene.Get().GetLocalFighter().m_HeroCard
                && !Scene.Get().m_IsWatchMode
                && Scene.GetSetSkillArgs().m_OperateType ==EOperateType.None)
            {
                //二次点击主动技
                CreatureCard heroCard = Scene.Get().GetLocalFighter().m_HeroCard;
                // The loop index is the skill index that BeginUseActiveSkillByIndex expects.
                for (int i = 0; i < heroCard.GetActiveSkillCount(); i++)
                {
                    GetSkillData skill = heroCard.m_GetActiveSkills[i];
                    if (skill != null && skill.m_SourceCardSerialId == card.m_SerialId)
                    {
                        //释放主动技
                        Scene.Get().m_SetSkillArgs.BeginUseActiveSkillByIndex(heroCard, i);
                        return;
                    }
                }
            }

            //点击墓地大图
            CardZone srcZone = card.GetLocationCardZone();
            if (srcZone != null)
            {
                if (srcZone.GetCardZoneType() == ECardZone.Graveyard)
                {
                    GameScene.OpenGraveyardZone(srcZone);               
                }
            }
        }

        /// <summary>
        /// On any mouse release, hides every talk box except the one for a hero just clicked, and
        /// hides both sides' tip and skill panels. The second flag is true for the local side,
        /// matching CheckShowHeroTalkBox, which can show the box again later in the same frame.
        /// </summary>
        public void CheckHidenHeroTalkBox()
        {
            if (Input.GetMouseButtonUp(0))
            {
                bool checkSelf = false;
                bool checkOther = false;
                OptCmd cmd_start = GetCmd(OptCmd.CmdType.MouseUpOnMe);
                if (cmd_start != null)
                {
                    Card card = cmd_start.GetArg(OptCmd.CmdArgType.OrgCard) as Card;

                    // The object casts compare references, bypassing any == operator overloaded on
                    // the card types.
                    if ((object)card == (object)Scene.Get().GetOpponentFighter().GetHeroCard())
                    {
                        checkOther = true;
                    }
                    else if ((object)card == (object)Scene.Get().GetLocalFighter().GetHeroCard())
                    {
                        checkSelf = true;
                    }
                }

                if (!checkOther)
                {
                    HeroTipPlane.ShowTalkBox(false, false);
                }

                if (!checkSelf)
                {
                    HeroTipPlane.ShowTalkBox(false, true);
                }

                HeroTipPlane.ShowHeroTipPanel(false, false);
                HeroTipPlane.ShowHeroSkillTipPanel(false, false);


                HeroTipPlane.ShowHeroTipPanel(false, true);
                HeroTipPlane.ShowHeroSkillTipPanel(false, true);

            }
        }

        /// <summary>
        /// Shows the talk box for whichever hero card was clicked; any other card is ignored.
        /// </summary>
        public void CheckShowHeroTalkBox()
        {
            OptCmd cmd_start = GetCmd(OptCmd.CmdType.MouseUpOnMe);
            if (cmd_start == null)
            {
                return;
            }

            Card card = cmd_start.GetArg(OptCmd.CmdArgType.OrgCard) as Card;
            if ((object)card == (object)Scene.Get().GetOpponentFighter().GetHeroCard())
            {
                HeroTipPlane.ShowTalkBox(true, false);
            }
            else if ((object)card == (object)Scene.Get().GetLocalFighter().GetHeroCard())
            {
                HeroTipPlane.ShowTalkBox(true, true);
            }
        }

        /// <summary>
        /// A mouse-up on a card offers it as an argument; OnSelectedCardAsArg decides whether it is
        /// accepted or needs reselection.
        /// </summary>
        public void CheckCardSelectedAsArg()
        {
            OptCmd cmd = GetCmd(OptCmd.CmdType.MouseUpOnMe);
            if (cmd == null)
            {
                return;
            }
            Card card = cmd.GetArg(OptCmd.CmdArgType.OrgCard) as Card;
            OnSelectedCardAsArg(card);
        }

        /// <summary>
        /// The slot id is unboxed straight to int, so the command must store it as a boxed int.
        /// </summary>
        public void CheckCardZoneSelected()
        {
            OptCmd cmd = GetCmd(OptCmd.CmdType.ClickedZone);
            if (cmd != null)
            {
                CardZone cardZone = cmd.GetArg(OptCmd.CmdArgType.Zone) as CardZone;
                int slotIndex = (int)cmd.GetArg(OptCmd.CmdArgType.SlotId);

                Scene.GetSetSkillArgs().OnSelectSlot(cardZone, slotIndex);
            }
        }

        //显示使用按钮
        public void CheckScaledUseCardBtn()
        {
            // Touch only. On release, a tap on one of the local battlefield cards whose use button
            // is not yet scaled scales that button after scaling all the others down. Any other
            // release, including a second tap on the scaled card, scales them all down.
            if (!Util.IS_TOUCH_OPERATION)
            {
                return;
            }
            if (Input.GetMouseButtonUp(0))
            {
                OptCmd cmd = GetCmd(OptCmd.CmdType.MouseUp);
                if (!Scene.Get().m_IsWatchMode && cmd != null)
                {
                    Card card = cmd.GetArg(OptCmd.CmdArgType.OrgCard) as Card;
                    if (Scene.Get().GetLocalFighter().m_BattleZone.m_CardModels.Contains(card)
                        && !card.GetCardRender().m_IsUseBtnScaled)
                    {
                        DisableScaledUseCardBtn();
                        card.GetCardRender().EnableScaleUseBtn(true);
                        return;
                    }
                }
                DisableScaledUseCardBtn();
            }
        }

        /// <summary>
        /// Mouse play uses enter and exit for hover previews, and touch play uses down and up for
        /// press-and-hold. Hero cards get tip and skill panels, flagged by whether the hero is the
        /// local one; other cards get the card preview. Opening is skipped when the pointer is over
        /// UI, but closing is not.
        /// </summary>
        public void CheckPreViewCmd()
        {
            OptCmd cmd = null;

            if(!Util.IS_TOUCH_OPERATION)
            {
                cmd = GetCmd(OptCmd.CmdType.MouseEnter);
                if (cmd != null && !Util.IsPointOnUi())
                {
                    Card orgCard = cmd.GetArg(OptCmd.CmdArgType.OrgCard) as Card;
                    if (orgCard.m_isHero)
                    {
                        HeroTipPlane.ShowHeroTipPanel(true, (object)orgCard == (object)Scene.Get().GetLocalFighter().GetHeroCard());
                        HeroTipPlane.ShowHeroSkillTipPanel(true, (object)orgCard == (object)Scene.Get().GetLocalFighter().GetHeroCard());
                    }
                    else
                    {
                        GameScene.ShowPreviewCard(orgCard);
                    }
                }

                cmd = GetCmd(OptCmd.CmdType.MouseExit);
                if (cmd != null)
                {
                    Card orgCard = cmd.GetArg(OptCmd.CmdArgType.OrgCard) as Card;
                    if (orgCard.m_isHero)
                    {
                        HeroTipPlane.ShowHeroTipPanel(false, (object)orgCard == (object)Scene.Get().GetLocalFighter().GetHeroCard());
                        HeroTipPlane.ShowHeroSkillTipPanel(false, (object)orgCard == (object)Scene.Get().GetLocalFighter().GetHeroCard());
                    }
                    else
                    {
                        GameScene.ClosePreviewCard(orgCard);
                    }
                }
            }
            else
            {
                cmd = GetCmd(OptCmd.CmdType.MouseDown);
                if(cmd != null && !Util.IsPointOnUi())
                {
                    Card orgCard = cmd.GetArg(OptCmd.CmdArgType.OrgCard) as Card;
                    if(orgCard.m_isHero)
                    {
                        HeroTipPlane.ShowHeroTipPanel(true, orgCard == Scene.Get().GetLocalFighter().GetHeroCard());
                        HeroTipPlane.ShowHeroSkillTipPanel(true, orgCard == Scene.Get().GetLocalFighter().GetHeroCard());
                    }
                    else
                    {
                        GameScene.ShowPreviewCard(orgCard);
                    }
                }
                
                cmd = GetCmd(OptCmd.CmdType.MouseUp);
                if (cmd != null)
                {
                    Card orgCard = cmd.GetArg(OptCmd.CmdArgType.OrgCard) as Card;
                    if (orgCard.m_isHero)
                    {
                        HeroTipPlane.ShowHeroTipPanel(false, orgCard == Scene.Get().GetLocalFighter().GetHeroCard());
                        HeroTipPlane.ShowHeroSkillTipPanel(false, orgCard == Scene.Get().GetLocalFighter().GetHeroCard());
                    }
                    else
                    {
                        GameScene.ClosePreviewCard(orgCard);
                    }
                }
            }            
        }

        /// <summary>
        /// True while any other full-screen UI, the chat box, the friends panel, or the guide talk
        /// or mask is active.
        /// </summary>
        public static bool CannotOperateBattle()
        {
            if (UiMgr.GetInstance().GetCurActiveFullUI() != EUiTag.Game)
            {
                return true;
            }
            if (ChatBox.GetInstance().IsOpend())
            {
                return true;
            }
            if (FriendsScene.GetInstance().IsShowFriendMain())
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
        /// Returns 0 for null and Locked in watch mode, during the deal before the local redeal,
        /// during a forced operation, or while the choose table is open. Otherwise it returns a
        /// bitmask. For example, a fighter who can use Xiulian, outside a no-Xiulian level, holding
        /// a playable card gets Xiulian | DirectActive.
        /// </summary>
        public static int GetHandCardUseStatus(Card cd, bool showTip=false)
        {
            if(cd == null)
                return 0;
            if (Scene.Get().m_IsWatchMode)
                return (int)E_HandCardUseStatus.Locked;
            if (Scene.Get().m_SceneState == ESceneState.Deal)
            {
                if(Scene.Get().GetLocalFighter().m_HasRedeal == false)
                {
                    return (int)E_HandCardUseStatus.Locked;
                }
            }
            if (Scene.GetSetSkillArgs().IsForceOperate())
            {
                return (int)E_HandCardUseStatus.Locked;
            }
            
            if (Scene.Get().m_GameScene.m_ChooseTable.IsActived())
            {
                return (int)E_HandCardUseStatus.Locked;
            }

            int status = 0;
            if (Scene.Get().GetLocalFighter().CanXiulian() && !Util.IsNoXiulianLvl())
            {
                status |= (int)E_HandCardUseStatus.Xiulian;
            }
            // showTip reaches CanUseHandCard only when the Xiulian bit was not set.
            if(FightUtil.CanUseHandCard(Scene.Get(), Scene.Get().GetLocalFighter(), cd, false, (showTip && status == 0)))
            {
                status |= (int)E_HandCardUseStatus.DirectActive;
            }
            return status;
        }
        
        /// <summary>
        /// Finalises the use once every argument is set and reports whether it did so; callers use
        /// the result to decide whether the drag is finished.
        /// </summary>
        public static bool CheckSetArgsStatus()
        {
            if(Scene.GetSetSkillArgs().IsSetAllArgsOK())
            {
                Scene.GetSetSkillArgs().OnSetAllArgsOK();
                return true;
            }
            return false;
        }

        /// <summary>
        /// True while a card use or active skill still lacks arguments, or while a forced operation
        /// is in progress.
        /// </summary>
        public bool IsWaitingForSetArg()
        {
            if ((Scene.GetSetSkillArgs().m_OperateType == EOperateType.UseCard ||
                 Scene.GetSetSkillArgs().m_OperateType == EOperateType.UseActiveSkill)
                && !Scene.GetSetSkillArgs().IsSetAllArgsOK())
            {
                return true;
            }
            if (Scene.GetSetSkillArgs().IsForceOperate())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Applies a clicked card as an argument. When reselection is needed, one candidate is
        /// applied directly and several open the choose table. Its callback calls back in with
        /// needCheckReSelect false so the question is not asked twice, and the reselection branch
        /// always returns without applying the original card.
        /// </summary>
        public void OnSelectedCardAsArg(Card cd, bool needCheckReSelect = true)
        {
            List<Card> listCard = new List<Card>();
            if(needCheckReSelect && Scene.GetSetSkillArgs().CheckNeedReSelectCards(ref cd, listCard))
            {
                if (listCard.Count == 1)
                {
                    if (Scene.GetSetSkillArgs().OnSetCardArg(listCard[0]))
                    {
                        // cd may have been replaced through ref, so the tip goes on the card the
                        // skill-argument object chose.
                        CardOperationTip.SetCardTip(true, cd, true);
                        CheckSetArgsStatus();                     
                    }
                }
                else if (listCard.Count > 1 && !Scene.Get().m_IsWatchMode)
                {
                    ChooseTable ctable = Scene.Get().m_GameScene.m_ChooseTable;
                    ctable.ActiveTable(()=>
                    {
                        ctable.Init(BhvArgType.ReSelectCard);
                        ctable.m_NeedChooseNum = 1;
                        foreach(Card card in listCard)
                        {
                            Card c = card.CloneCard();
                            c.GetGameObject().SetActive(true);
                            ctable.PushCard(c);
                        }
                        ctable.PushCardEnded();
                        ctable.m_CallBackFun += OnReSelectCardsCallback;
                    });
                }
                return;
            }

            if(Scene.GetSetSkillArgs().OnSetCardArg(cd))
            {
                CardOperationTip.SetCardTip(true, cd, true);
                CheckSetArgsStatus();
            }
        }

        /// <summary>
        /// Maps the picked clone back to the live card by serial id and applies it without a second
        /// reselection check. An empty pick leaves the table open, and a null card (watch mode)
        /// cancels the use.
        /// </summary>
        public void OnReSelectCardsCallback(List<Card> cards)
        {
            Card selCard = null;
            ChooseTable ctable = Scene.Get().m_GameScene.m_ChooseTable;
            if (!Scene.Get().m_IsWatchMode)
            {
                List<Card> selectCards = ctable.GetSelectedCards();
                if (selectCards.Count == 0)
                {
                    LogUtil.Log("没有卡牌被选择");
                    return;
                }            
                selCard = Scene.Get().GetCardBySerialId(selectCards[0].m_SerialId);
            }
            ctable.CloseTable(false);

            if(selCard != null)
            {
                OnSelectedCardAsArg(selCard, false);
            }
            else
            {
                ClearUseDragCard();
            }
        }

        /// <summary>
        /// Scales down the use button on every local battlefield card, skipping null cards and
        /// renders.
        /// </summary>
        public void DisableScaledUseCardBtn()
        {
            if(Scene.Get() != null && Scene.Get().GetLocalFighter() != null)
            {
                foreach (Card c in Scene.Get().GetLocalFighter().m_BattleZone.m_CardModels)
                {
                    if (c != null && c.GetCardRender() != null)
                    {
                        c.GetCardRender().EnableScaleUseBtn(false);
                    }
                }
            }
        }
    }
} // GameDll
