/*
 * Runs step-by-step tutorial prompts for a card battle and for the chat box. GuideUseHandCard and
 * GuideSeeChat subclass GuideBase, and OnUpdate is polled to act on the shared m_Step counter.
 * Zero parks the state machine: a click callback, a later frame or a result handler such as
 * OnUseCardResult moves it on or ends the guide. Prompts come from GuideMgr tips and mask
 * highlights, and DOTween moves a "finger" child toward screen points of target cards or battle
 * zones. OnActive has to run first, because it sets m_Step to 1, and every FinishGuide call here
 * is paired with m_SceneBhv.OnCompleted.
 */
using UnityEngine;
using System.Collections.Generic;
using GamePlugin;
using LitJson;
using DG.Tweening;

namespace GameDll
{
    /// <summary>
    /// One class serves several guide types, chosen by m_Type. Most types use the m_Step state
    /// machine, and OnUseCardResult, OnPutHandCardToManaResult or OnClickedEndTurn can end the
    /// guide.
    /// </summary>
    public class GuideUseHandCard : GuideBase
    {
        /// <summary>
        /// The hand card the drag hint currently points at in the battle-teaching steps. It is
        /// compared by reference with CardTouchEvent2.s_CardOnUse to tell whether the player is
        /// holding it.
        /// </summary>
        public Card m_UseCard;
        /// <summary>
        /// The last tip object returned by ShowMsgTipOnTransPos in the battle-teaching steps.
        /// </summary>
        public GameObject m_GuidTip;
        /// <summary>
        /// Seconds to wait at battle-teaching step 1 before the first prompt. OnActive cuts it to
        /// 0.01 for MagicCard. It is never restored, so a later return to step 1 does not wait
        /// again.
        /// </summary>
        public float m_DelayTime = 0.4f;
        /// <summary>
        /// Picks the card variant for battle-teaching steps 2 and 3. With the default 0, step 2
        /// falls through to the branch that watches m_UseCard. UseOneCard sets 3 or 4 only on level
        /// 1503 at turn 9 or turn 3.
        /// </summary>
        public int m_UseType;

        public GuideUseHandCard(EGuideType type)
            : base(type)
        {
            
        }

        /// <summary>
        /// The first if/else chain handles the magic and group types, and the UseHandCard block
        /// follows it. The final battle-teaching block checks only m_Step, so it runs for every
        /// type and sees whatever value the earlier blocks left in this same call.
        /// </summary>
        public override void OnUpdate()
        {
            if (m_Type == EGuideType.UseMagicCard)
            {
                // Step 1 opens a text mask. Its click callback clears the guide objects and sets
                // step 2, which then points at the actual drag.
                if (m_Step == 1)
                {
                    string tag = "Guide_UseMagicCard";

                    int fightId = Player.GetLocalPlayer().m_DupScene.m_CurLevelId;
                    // Level 1502 uses a different text tag for the same mask.
                    if (fightId == 1502)
                    {
                        tag = "Guide_UseMagicCard2";
                    }

                    GuideMgr.GetInstance().ActiveMaskRectHighLight(null, new OnClickHandlerParameter(delegate(GameObject obj2)
                    {
                        GuideMgr.GetInstance().CloseMaskHighLight();
                        GuideMgr.GetInstance().ClearGuideObjects();
                        m_Step = 2;
                    }), null, tag);
                    // Parking at 0 stops the mask from reopening every frame until the click
                    // callback sets step 2.
                    m_Step = 0;
                }
                else if (m_Step == 2)
                {
                    // 魔法卡使用
                    Card hostCard = GuideMgr.GetHostHandCardBySerialId(m_Data.m_CardSid);
                    // Self serial id takes priority over the opponent's. If both are 0, or the
                    // lookup fails, no tip is shown and the step still drops to 0, so only
                    // OnUseCardResult or OnClickedEndTurn can end this guide.
                    Card slectCard = null;
                    if (m_Data.m_SelfCardSid > 0)
                    {
                        slectCard = GuideMgr.GetBattleCardById(m_Data.m_SelfCardSid, Scene.Get().GetLocalFighter());
                    }
                    else if (m_Data.m_OppCardSid > 0)
                    {
                        slectCard = GuideMgr.GetBattleCardById(m_Data.m_OppCardSid, Scene.Get().GetOpponentFighter());
                    }

                    if (hostCard != null && slectCard != null)
                    {
                        GameObject tip = GuideMgr.GetInstance().ShowMsgTipOnTransPos(hostCard.GetTransform(), "GuideDrapUse", new Vector3(0, 0, 0), "");
                        Transform finger = tip.transform.Find("finger");
                        // The target's screen position. Its z holds depth, so the code below
                        // replaces z with 0 before using the point as a UI position.
                        Vector3 pos = Camera.main.WorldToScreenPoint(slectCard.GetTransform().position);
                        if (finger != null)
                        {
                            // SetLoops(-1) repeats the 2-second move from the card to the target
                            // forever, so the gesture keeps replaying until the tip is cleared.
                            finger.DOMove(new Vector3(pos.x, pos.y, 0), 2.0f).SetLoops(-1);
                        }
                        // Stores the tip root in the base field m_ShowTipForm.
                        m_ShowTipForm = tip.transform;

                        Transform des = tip.transform.Find("des");
                        if (des)
                        {
                            // The "des" child sits on the target itself.
                            des.position = new Vector3(pos.x, pos.y, 0);
                        }

                        if (m_Data == null)
                            m_Data = new GuideBoundleData();
                        // Records the real card ids of the dragged card and its target.
                        // OnPutHandCardToManaResult later compares m_CardId with the card the
                        // player placed.
                        m_Data.m_CardId = hostCard.GetCardData().GetId();
                        m_Data.m_ToCardId = slectCard.GetCardData().GetId();
                    }
                    m_Step = 0;
                }
            }
            else if (m_Type == EGuideType.UseMagicCardSed)
            {
                // The same drag hint as UseMagicCard step 2, without the opening mask. A self
                // target may also be an equipment card, and the guide ends at once if either card
                // is missing.
                if (m_Step == 1)
                {
                    // 魔法卡使用
                    Card hostCard = GuideMgr.GetHostHandCardBySerialId(m_Data.m_CardSid);
                    Card slectCard = null;
                    if (m_Data.m_SelfCardSid > 0)
                    {
                        slectCard = GuideMgr.GetBattleCardById(m_Data.m_SelfCardSid, Scene.Get().GetLocalFighter());
                        if (slectCard == null)
                        {
                            // Falls back to the local fighter's equipment when no battle card has
                            // this serial id.
                            slectCard = GuideMgr.GetEquipCardById(m_Data.m_SelfCardSid, Scene.Get().GetLocalFighter());
                        }
                    }
                    else if (m_Data.m_OppCardSid > 0)
                    {
                        slectCard = GuideMgr.GetBattleCardById(m_Data.m_OppCardSid, Scene.Get().GetOpponentFighter());
                    }

                    if (hostCard != null && slectCard != null)
                    {
                        GameObject tip = GuideMgr.GetInstance().ShowMsgTipOnTransPos(hostCard.GetTransform(), "GuideDrapTarget", new Vector3(0, 0, 0), "");
                        Transform finger = tip.transform.Find("finger");
                        Vector3 pos = Camera.main.WorldToScreenPoint(slectCard.GetTransform().position);
                        if (finger != null)
                        {
                            finger.DOMove(new Vector3(pos.x, pos.y, 0), 2.0f).SetLoops(-1);
                        }
                        m_ShowTipForm = tip.transform;
                        Transform des = tip.transform.Find("des");
                        if (des)
                        {
                            des.position = new Vector3(pos.x, pos.y, 0);
                        }

                        if (m_Data == null)
                            m_Data = new GuideBoundleData();
                        m_Data.m_CardId = hostCard.GetCardData().GetId();
                        m_Data.m_ToCardId = slectCard.GetCardData().GetId();
                    }
                    else
                    {
                        // No usable card or target, so the guide is finished instead of waiting.
                        GuideMgr.GetInstance().FinishGuide();
                        m_SceneBhv.OnCompleted();
                    }

                    m_Step = 0;
                   
                }
            }
            else if (m_Type == EGuideType.GroupMagicCard)
            {
                // Works like UseMagicCard: a text mask first, then at step 2 a drag toward the
                // middle of the local battle zone instead of toward a card.
                if (m_Step == 1)
                {
                    GuideMgr.GetInstance().ActiveMaskRectHighLight(null, new OnClickHandlerParameter(delegate(GameObject obj2)
                    {
                        GuideMgr.GetInstance().CloseMaskHighLight();
                        GuideMgr.GetInstance().ClearGuideObjects();
                        m_Step = 2;
                    }), null, "Guide_GroupMagicCard");
                    m_Step = 0;
                }
                else if (m_Step == 2)
                {
                    Card hostCard = GuideMgr.GetHostHandCardByCardId(m_Data.m_CardId);
                    if (hostCard != null)
                    {
                        GameObject tip = GuideMgr.GetInstance().ShowMsgTipOnTransPos(hostCard.GetTransform(), "GuideDrapUse", new Vector3(0, 0, 0), "");
                        Transform finger = tip.transform.Find("finger");
                        Transform zone3 = Scene.Get().m_GameScene.GetObject().transform.Find("FighterDown/CZBattle/Zone3");
                        Transform zone4 = Scene.Get().m_GameScene.GetObject().transform.Find("FighterDown/CZBattle/Zone4");
                        // Zones 3 and 4 are found by path under the game scene's
                        // FighterDown/CZBattle node and converted to screen points.
                        Vector3 zone3Pos = Camera.main.WorldToScreenPoint(zone3.position);
                        Vector3 zone4Pos = Camera.main.WorldToScreenPoint(zone4.position);

                        if (finger != null)
                        {
                            // The finger aims between the two zones, 20 pixels above zone 4. For
                            // example, zone 3 at x=400, zone 4 at x=600 and y=300 gives the point
                            // (500, 320).
                            finger.DOMove(new Vector3((zone3Pos.x + zone4Pos.x) / 2, zone4Pos.y + 20, 0), 2.0f).SetLoops(-1);
                        }

                        Transform des = tip.transform.Find("des");
                        if (des)
                        {
                            // No single target exists, so the description label is hidden rather
                            // than moved.
                            des.gameObject.SetActive(false);
                        }

                        if (m_Data == null)
                            m_Data = new GuideBoundleData();
                        m_Data.m_CardId = hostCard.GetCardData().GetId();
                    }
                    m_Step = 0;
                }
            }
            else if (m_Type == EGuideType.GroupMagicCardSed)
            {
                // Repeats GroupMagicCard step 2 with no mask step, and does nothing else if the
                // card is missing.
                if (m_Step == 1)
                {
                    Card hostCard = GuideMgr.GetHostHandCardByCardId(m_Data.m_CardId);
                    if (hostCard != null)
                    {
                        GameObject tip = GuideMgr.GetInstance().ShowMsgTipOnTransPos(hostCard.GetTransform(), "GuideDrapUse", new Vector3(0, 0, 0), "");
                        Transform finger = tip.transform.Find("finger");
                        Transform zone3 = Scene.Get().m_GameScene.GetObject().transform.Find("FighterDown/CZBattle/Zone3");
                        Transform zone4 = Scene.Get().m_GameScene.GetObject().transform.Find("FighterDown/CZBattle/Zone4");
                        Vector3 zone3Pos = Camera.main.WorldToScreenPoint(zone3.position);
                        Vector3 zone4Pos = Camera.main.WorldToScreenPoint(zone4.position);

                        if (finger != null)
                        {
                            finger.DOMove(new Vector3((zone3Pos.x + zone4Pos.x) / 2, zone4Pos.y + 20, 0), 2.0f).SetLoops(-1);
                        }

                        Transform des = tip.transform.Find("des");
                        if (des)
                        {
                            des.gameObject.SetActive(false);
                        }

                        if (m_Data == null)
                            m_Data = new GuideBoundleData();
                        m_Data.m_CardId = hostCard.GetCardData().GetId();
                    }
                    m_Step = 0;
                }
            }

            // Step 1 drags a hand card into a battle slot, step 2 points at a follow-up target,
            // step 3 at the choose-table button, and step 4 ends the guide.
            if (m_Type == EGuideType.UseHandCard)
            {
                if (m_Step == 1)
                {
                    // 手牌
                    Card hostCard = GuideMgr.GetHostHandCardByCardId(m_Data.m_CardId);
                    if (hostCard != null)
                    {
                        // m_CurStep is a base field that mirrors which UseHandCard stage is shown.
                        m_CurStep = 1;
                        GameObject tip = GuideMgr.GetInstance().ShowMsgTipOnTransPos(hostCard.GetTransform(), "GuideDrapUse", new Vector3(0, 0, 0), "");
                        Transform finger = tip.transform.Find("finger");
                        // Default slot 4. If zone 4 (index 3) is taken, the first empty slot in
                        // the order 4,5,6,3,2,1 is used. Example: with 4 and 5 taken and 6 empty,
                        // slot becomes 6. If every slot is full, it stays 4.
                        int slot = 4;
                        if (Scene.Get().GetLocalFighter().m_BattleZone.GetCardByIndex(slot - 1) != null)
                        {
                            int[] slots = { 4, 5, 6, 3, 2, 1 };
                            for (int i = 0; i < slots.Length; i++)
                            {
                                if (Scene.Get().GetLocalFighter().m_BattleZone.GetCardByIndex(slots[i] - 1) == null)
                                {
                                    slot = slots[i];
                                    break;
                                }
                            }
                        }
                        // A configured slot from 1 to 6 overrides the search. Other values, such
                        // as 0, keep the searched slot.
                        if (m_Data.m_Slot >= 1 && m_Data.m_Slot <= 6)
                        {
                            slot = m_Data.m_Slot;
                        }

                        // The zone is found by appending the slot number to "Zone", so slot 6
                        // looks up FighterDown/CZBattle/Zone6.
                        Transform zone4 = Scene.Get().m_GameScene.GetObject().transform.Find("FighterDown/CZBattle/Zone" + slot);
                        Vector3 zone4Pos = Camera.main.WorldToScreenPoint(zone4.position);

                        if (finger != null)
                        {
                            finger.DOMove(new Vector3(zone4Pos.x, zone4Pos.y, 0), 2.0f).SetLoops(-1);
                        }

                        Transform des = tip.transform.Find("des");
                        if (des)
                        {
                            des.position = new Vector3(zone4Pos.x, zone4Pos.y, 0);
                        }

                        if (m_Data == null)
                            m_Data = new GuideBoundleData();
                        m_Data.m_CardId = hostCard.GetCardData().GetId();
                        // Saves the serial id of the card actually found, so later lookups by
                        // serial id use this exact instance.
                        m_Data.m_CardSid = (int)hostCard.m_SerialId;

                        m_Step = 0;
                        if (tip != null)
                        {
                            m_ShowTipForm = tip.transform;
                        }
                    }
                    else
                    {
                        GuideMgr.GetInstance().FinishGuide();
                        m_SceneBhv.OnCompleted();
                    }
                   
                }
                else if (m_Step == 2)
                {
                    // 拖拽目标
                    m_CurStep = 2;
                    // Target priority is self serial id, then opponent serial id, then a dead card
                    // in the choose table. "allowed" records whether any of these applies.
                    Card selectCard = null;
                    bool allowed = false;
                    if (m_Data.m_SelfCardSid > 0)
                    {
                        selectCard = GuideMgr.GetBattleCardById(m_Data.m_SelfCardSid, Scene.Get().GetLocalFighter());
                        allowed = true;
                    }
                    else if (m_Data.m_OppCardSid > 0)
                    {
                        selectCard = GuideMgr.GetBattleCardById(m_Data.m_OppCardSid, Scene.Get().GetOpponentFighter());
                        allowed = true;
                    }
                    else if (m_Data.m_DeadSid > 0)
                    {
                        //弹出选择框
                        if (SceneMgr.GetInstance().m_GameScene != null && SceneMgr.GetInstance().m_GameScene.m_ChooseTable != null && SceneMgr.GetInstance().m_GameScene.m_ChooseTable.IsActived())
                        {
                            // Only runs while the choose table is active. If the table is closed
                            // or lacks the dead card, "allowed" stays false and the guide ends
                            // below.
                            List<Card> cardList = SceneMgr.GetInstance().m_GameScene.m_ChooseTable.m_Cards;
                            for (int i = 0; i < cardList.Count; i++)
                            {
                                if (cardList[i].m_SerialId == m_Data.m_DeadSid)
                                {
                                    // Zero is set before the delay so that the delayed tip is
                                    // scheduled only once, not on every frame.
                                    m_Step = 0;
                                    Util.DelayCall(0.5f, GameScene.GetTableRoot(), delegate()
                                    {
                                        GuideMgr.GetInstance().ClearGuideObjects();
                                        // The lambda captures the loop variable i. The break right
                                        // after leaves i at the matching index, so cardList[i] is
                                        // still the dead card when the call fires 0.5 seconds
                                        // later.
                                        GameObject tip = GuideMgr.GetInstance().ShowMsgTipOnTransPos(cardList[i].GetTransform(), "GuideUseSkill", new Vector3(0, 0, 0), "");
                                        if (tip != null)
                                        {
                                            m_ShowTipForm = tip.transform;
                                        }
                                    });
                                    allowed = true;
                                    break;
                                }
                            }
                        }
                    }

                    if (allowed)
                    {
                        // If a self or opponent id is set but the card is not on the board yet,
                        // m_Step stays 2 and the lookup is retried next frame. The dead-card path
                        // leaves selectCard null, so nothing more happens here.
                        if (selectCard != null)
                        {
                            GuideMgr.GetInstance().ClearGuideObjects();
                            GameObject tip = GuideMgr.GetInstance().ShowMsgTipOnTransPos(selectCard.GetTransform(), "GuideUseSkillSed", new Vector3(0, 0, 0), "");
                            if (tip != null)
                            {
                                m_ShowTipForm = tip.transform;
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
                else if (m_Step == 3)
                {
                    //点击死亡单位选择框上的按钮
                    m_CurStep = 3;
                    // Step 3 points at the choose table's button. It needs both a dead-card id and
                    // an open table, and otherwise ends the guide.
                    if (m_Data.m_DeadSid > 0)
                    {
                        if (SceneMgr.GetInstance().m_GameScene != null && SceneMgr.GetInstance().m_GameScene.m_ChooseTable != null && SceneMgr.GetInstance().m_GameScene.m_ChooseTable.IsActived())
                        {
                            Transform cardBtn = SceneMgr.GetInstance().m_GameScene.m_ChooseTable.m_Btn;
                            GuideMgr.GetInstance().ClearGuideObjects();
                            GameObject tip = GuideMgr.GetInstance().ShowMsgTipOnTransPos(cardBtn, "GuideUseSkillSed", new Vector3(0, 0, 0), "");
                            if (tip != null)
                            {
                                m_ShowTipForm = tip.transform;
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
                else if (m_Step == 4)
                {
                    //点击关闭按钮，结束
                    GuideMgr.GetInstance().FinishGuide();
                    m_SceneBhv.OnCompleted();
                }
            }

            /////////////////////////////////////
            // 战斗教学
            /////////////////////////////////////
            if (m_Step == 1)
            {
                // The battle-teaching block reacts to m_Step for any type. Step 1 first burns
                // m_DelayTime across frames, returning early until it reaches 0 or below.
                if (m_DelayTime > 0)
                {
                    m_DelayTime -= Time.deltaTime;
                    return;
                }

                // 魔法卡使用
                if (m_Type == EGuideType.MagicCard)
                {
                    // The card is found by its name literal. If it is not in hand, step 1 repeats
                    // on each frame until it is.
                    Card card = GuideMgr.GetHostHandCard("天山折梅");
                    if (card != null)
                    {
                        m_UseCard = card;
                        // The tip is shown at offset (-3, -0.5, 0) from the card with the
                        // drag-hand text.
                        m_GuidTip = GuideMgr.GetInstance().ShowMsgTipOnTransPos(card.GetTransform(), "GuideDragCard", new Vector3(-3.0f, -0.5f, 0), "Guide_DragHandCard", -1);
                        m_Step = 2;
                    }
                }
                else if (m_Type == EGuideType.UseOneCard)
                {
                    Card card = GuideMgr.GetHostHandCardBySerialId(m_Data.m_CardSid); 
                    // Only level 1503 at turn 9 or turn 3 changes m_UseType. Otherwise it keeps
                    // its previous value, which starts at 0.
                    if (Scene.Get().m_TurnCount == 9 && Player.GetLocalPlayer().m_DupScene.m_CurLevelId == 1503)
                    {
                        m_UseType = 3;
                    }
                    else if (Scene.Get().m_TurnCount == 3 && Player.GetLocalPlayer().m_DupScene.m_CurLevelId == 1503)
                    {
                        m_UseType = 4;
                    }
                    // A missing card leaves m_Step at 1, so the check is repeated next frame.
                    if (card != null)
                    {
                        m_UseCard = card;
                        m_Step = 2;
                    }
                }
            }
            else if (m_Step == 2)
            {
                // Types 1 to 4: while the player is not holding the expected card, show the drag
                // tip on it and go to step 3. Steps 2 and 3 alternate as the card is picked up and
                // released.
                if (m_UseType == 1)
                {
                    Card hostCard = GuideMgr.GetHostHandCard("飞剑");
                    // When the player already holds this card, no new tip is drawn and the step
                    // stays at 2.
                    if (CardTouchEvent2.s_CardOnUse == null || CardTouchEvent2.s_CardOnUse != hostCard)
                    {
                        GuideMgr.GetInstance().ClearGuideObjects();
                        m_UseCard = hostCard;
                        m_GuidTip = GuideMgr.GetInstance().ShowMsgTipOnTransPos(m_UseCard.GetTransform(), "GuideDragCard", new Vector3(-3.0f, -0.5f, 0), "Guide_DragHandCard", -1);

                        m_Step = 3;
                    }
                }
                else if (m_UseType == 2)
                {
                    Card hostCard = GuideMgr.GetHostHandCard("风回雪舞");
                    if (CardTouchEvent2.s_CardOnUse == null || CardTouchEvent2.s_CardOnUse != hostCard)
                    {
                        GuideMgr.GetInstance().ClearGuideObjects();
                        m_UseCard = hostCard;
                        m_GuidTip = GuideMgr.GetInstance().ShowMsgTipOnTransPos(m_UseCard.GetTransform(), "GuideDragCard", new Vector3(-3.0f, -0.5f, 0), "Guide_DragHandCard", -1);

                        m_Step = 3;
                    }
                }
                else if (m_UseType == 3)
                {
                    Card hostCard = GuideMgr.GetHostHandCardBySerialId(m_Data.m_CardSid);
                    // Types 3 and 4 find the card by serial id rather than by name.
                    if (CardTouchEvent2.s_CardOnUse == null || CardTouchEvent2.s_CardOnUse != hostCard)
                    {
                        GuideMgr.GetInstance().ClearGuideObjects();
                        m_UseCard = hostCard;
                        m_GuidTip = GuideMgr.GetInstance().ShowMsgTipOnTransPos(m_UseCard.GetTransform(), "GuideDragCard", new Vector3(-3.0f, -0.5f, 0), "Guide_DragHandCard", -1);
                            
                        m_Step = 3;
                    }
                }
                else if (m_UseType == 4)
                {
                    Card hostCard = GuideMgr.GetHostHandCardBySerialId(m_Data.m_CardSid);
                    if (CardTouchEvent2.s_CardOnUse == null || CardTouchEvent2.s_CardOnUse != hostCard)
                    {
                        GuideMgr.GetInstance().ClearGuideObjects();
                        m_UseCard = hostCard;
                        m_GuidTip = GuideMgr.GetInstance().ShowMsgTipOnTransPos(m_UseCard.GetTransform(), "GuideDragCard", new Vector3(-3.0f, -0.5f, 0), "Guide_DragHandCard", -1);

                        m_Step = 3;
                    }
                }
                else if (CardTouchEvent2.s_CardOnUse == m_UseCard)
                {
                    GuideMgr.GetInstance().ClearGuideObjects();
                    // 魔法卡使用
                    if (m_Type == EGuideType.MagicCard)
                    {
                        Card card = GuideMgr.GetSceneCard("值年太岁");
                        if (card != null)
                        {
                            m_GuidTip = GuideMgr.GetInstance().ShowMsgTipOnTransPos(card.GetTransform(), "GuideMagicCard", new Vector3(0, 0, 0), "Guide_MagicCard", -1);
                        }
                    }

                    if (m_Type == EGuideType.MagicCard)
                    {
                        m_Step = 0;
                    }
                    else
                    {
                        m_Step = 1;
                    }
                }
            }
            else if (m_Step == 3)
            {
                // Step 3 waits until the held card is the one hinted, points at that variant's
                // target, then returns to step 2. Step 2 redraws the drag tip if the player lets
                // go.
                if (m_UseType == 1)
                {
                    if (CardTouchEvent2.s_CardOnUse == m_UseCard)
                    {
                        GuideMgr.GetInstance().ClearGuideObjects();
                        // Type 1 points at a scene card found by name. Types 3 and 4 use
                        // GetHostBattleCard instead.
                        Card card = GuideMgr.GetSceneCard("姬叔义");
                        if (card != null)
                        {
                            m_GuidTip = GuideMgr.GetInstance().ShowMsgTipOnTransPos(card.GetTransform(), "GuideMagicCard", new Vector3(0, 0, 0), "Guide_MagicCard", -1);
                        }

                        m_Step = 2;
                    }
                }
                else if (m_UseType == 2)
                {
                    if (CardTouchEvent2.s_CardOnUse == m_UseCard)
                    {
                        GuideMgr.GetInstance().ClearGuideObjects();
                        // Type 2 shows its tip with no anchor transform.
                        m_GuidTip = GuideMgr.GetInstance().ShowMsgTipOnTransPos(null, "GuideMagicCard", new Vector3(0, 0, 0), "Guide_MagicCard", -1);
                        m_Step = 2;
                    }
                }
                else if (m_UseType == 3)
                {
                    if (CardTouchEvent2.s_CardOnUse == m_UseCard)
                    {
                        GuideMgr.GetInstance().ClearGuideObjects();
                        
                        Card card = GuideMgr.GetHostBattleCard("灵感大王"); 
                        
                        if (card != null)
                        {
                            m_GuidTip = GuideMgr.GetInstance().ShowMsgTipOnTransPos(card.GetTransform(), "GuideMagicCard", new Vector3(0, 0, 0), "Guide_MagicCard", -1);
                        }
                        m_Step = 2;
                    }
                }
                else if (m_UseType == 4)
                {
                    if (CardTouchEvent2.s_CardOnUse == m_UseCard)
                    {
                        GuideMgr.GetInstance().ClearGuideObjects();
                        
                        Card card = GuideMgr.GetHostBattleCard("青牛精");
                        if (card != null)
                        {
                            m_GuidTip = GuideMgr.GetInstance().ShowMsgTipOnTransPos(card.GetTransform(), "GuideMagicCard", new Vector3(0, 0, 0), "Guide_MagicCard", -1);
                        }
                        m_Step = 2;
                    }
                }
            }
        }
        /// <summary>
        /// A successful move to mana ends the guide only for the card whose id matches
        /// m_Data.m_CardId. It also resets HelpTip.
        /// </summary>
        public override void OnPutHandCardToManaResult(Card cd, bool isOk)
        {
            if (isOk && m_Data != null &&  cd.GetCardData().GetId() == m_Data.m_CardId)
            {
                GuideMgr.GetInstance().FinishGuide();
                m_SceneBhv.OnCompleted();
                HelpTip.GetInstance().Reset();
            }
        }
        /// <summary>
        /// Ending the turn ends this guide whatever step it is at.
        /// </summary>
        public override bool OnClickedEndTurn()
        {
            m_SceneBhv.OnCompleted();
            GuideMgr.GetInstance().FinishGuide();
            return true;
        }

        /// <summary>
        /// Failed uses are ignored. UseHandCard stays open when a slot is set and a self or
        /// opponent target follows, or when a dead-card choice follows. These leave the later steps
        /// to point at the next action.
        /// </summary>
        public override void OnUseCardResult(Card cd, bool isOk)
        {
            if (isOk)
            {
                bool isFinish = true;
                if (m_Type == EGuideType.UseHandCard)
                {
                    if (m_Data.m_Slot > 0)
                    {
                        // 提示使用
                        if (m_Data.m_SelfCardSid > 0 || m_Data.m_OppCardSid > 0)
                        {
                            isFinish = false;
                        }
                    }

                    // A dead-card follow-up always keeps the guide open and clears the current
                    // tips, even when no slot is set.
                    if (m_Data.m_DeadSid > 0)
                    {
                        isFinish = false;
                        GuideMgr.GetInstance().ClearGuideObjects();
                    }
                }

                if (isFinish)
                {
                    if (m_Type == EGuideType.GroupMagicCardSed || m_Type == EGuideType.UseMagicCard ||
                        m_Type == EGuideType.UseMagicCardSed)
                    {
                        // Only these three types log a record when they finish here.
                        OnRecordLogId(1, 0);
                    }

                    m_SceneBhv.OnCompleted();
                    GuideMgr.GetInstance().FinishGuide();
                }
            }
        }

        /// <summary>
        /// Restarts at step 1. MagicCard cuts the 0.4-second default delay to 0.01 so its first
        /// prompt appears almost at once.
        /// </summary>
        public override void OnActive()
        {
            base.OnActive();
            m_Step = 1;

            if (m_Type == EGuideType.MagicCard)
            {
                m_DelayTime = 0.01f;
            }
        }
    }

    /// <summary>
    /// Three-step chat guide: highlight and open the chat button, then wait for the current guide's
    /// m_Data.m_Index to reach 1 and then 2.
    /// </summary>
    public class GuideSeeChat : GuideBase
    {
        public GuideSeeChat(EGuideType type) : base(type)
        {
            
        }

        public override void OnActive()
        {
            base.OnActive();
            // Step 1 is required. OnUpdate does nothing at step 0.
            m_Step = 1;
        }

        public override void OnUpdate()
        {
            if (m_Step == 1)
            {
                GuideMgr.GetInstance().ClearGuideObjects();
                // The chat button is found under the chat box's GuideNode/showChat path. A missing
                // node would fail here, because the code does not check for null.
                Transform chatBtn = ChatBox.GetInstance().GetObject().transform.Find("GuideNode/showChat").transform;

                // Clicking the highlighted button closes the mask and opens the chat box itself.
                GuideMgr.GetInstance().ActiveMaskRectHighLight(chatBtn, 1, delegate(GameObject obj)
                {
                    GuideMgr.GetInstance().CloseMaskHighLight();
                    ChatBox.GetInstance().OnOpenChatBox();
                }, null, "",false,false);

                GuideMgr.GetInstance().ShowMsgTip("GuideSeeChat", new Vector3(0, 0, 0), "test21", -1);
                GuideMgr.s_GuideTalk.gameObject.SetActive(false);
                // After the tip is shown, the shared mask is set up by hand: its finger is hidden
                // and its "btn" child is shown, and the talk panel is hidden.
                GuideMgr.GetInstance().SetTempBtn(true);
                GuideMgr.s_GuideMask.gameObject.SetActive(true);
                GuideMgr.s_GuideMask.Find("finger").gameObject.SetActive(false);
                GuideMgr.s_GuideMask.Find("btn").gameObject.SetActive(true);
                GuideMgr.s_GuideTalk.gameObject.SetActive(false);
                m_Step = 2;

            }
            else if (m_Step == 2)
            {
                // Reads m_Index from GuideMgr's current guide rather than from this instance, and
                // waits on every frame until it becomes 1.
                if (GuideMgr.GetInstance().m_CurGuide.m_Data != null && GuideMgr.GetInstance().m_CurGuide.m_Data.m_Index == 1)
                {
                    GuideMgr.GetInstance().ClearGuideObjects();
                    GuideMgr.GetInstance().ShowMsgTip("GuideSeeChatSed", new Vector3(0, 0, 0), "", -1);
                    m_Step = 3;
                }
            }
            else if (m_Step == 3)
            {
                // Index 2 ends the guide.
                if (GuideMgr.GetInstance().m_CurGuide.m_Data != null && GuideMgr.GetInstance().m_CurGuide.m_Data.m_Index == 2)
                {
                    m_SceneBhv.OnCompleted();
                    GuideMgr.GetInstance().FinishGuide();
                }
            }
        }

        /// <summary>
        /// Ending the turn also ends the chat guide.
        /// </summary>
        public override bool OnClickedEndTurn()
        {
            m_SceneBhv.OnCompleted();
            GuideMgr.GetInstance().FinishGuide();
            return true;
        }
    }
}
