/*
 * Turns server guide packets into tutorial steps for the current battle scene. OnPacket_GuideTip
 * reads a count of entries, and each entry holds a guide id, a payload whose fields depend on that
 * id, and a trailing log id. These are packed into a GuideBoundleData, wrapped in a
 * BeginGuideBhvArg and pushed to the scene's behaviour handler, while the id is appended to
 * m_GuideList. Some ids refill the card lists on this object, and some end the handler early.
 * OnPacket_ClickTip shows a hint near the turn button; HasGuide and RemoveGuide let other code
 * test and consume pending ids.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameDll
{
    /// <summary>
    /// 新手指引管理类
    /// </summary>
    public class Guide
    {
        public Player m_Player;
        /// <summary>
        /// Ids of guides started by OnPacket_GuideTip. The same id can appear more than once.
        /// </summary>
        public List<ushort> m_GuideList = new List<ushort>();
        /// <summary>
        /// Replaced in full by each ShowCardsTips entry.
        /// </summary>
        public List<ushort> m_ShowCards = new List<ushort>();
        /// <summary>
        /// Replaced in full by each SeeCardsTips entry.
        /// </summary>
        public List<ushort> m_SeeCards = new List<ushort>();
        /// <summary>
        /// Replaced in full by each EndTurn guide entry.
        /// </summary>
        public List<ushort> m_PropCards = new List<ushort>();
        public Guide()
        {
        }

        public void RegisterGame()
        {
            NetFramework netFramework = NetFramework.GetInstance();
            netFramework.RegisterPacket((ushort)EGuidePacket.GuideTip, this.OnPacket_GuideTip);
            netFramework.RegisterPacket((ushort)EGuidePacket.GuideClickTip, this.OnPacket_ClickTip);
        }

        public void RegisterWord()
        {
        }

        /// <summary>
        /// Compares the enum cast to ushort, which matches the raw ids OnPacket_GuideTip stores.
        /// </summary>
        public bool HasGuide(EGuideType type)
        {
            return m_GuideList.Contains((ushort)type);
        }
        /// <summary>
        /// List.Remove drops only the first match, so an id added twice needs two calls to clear.
        /// </summary>
        public void RemoveGuide(ushort guideId)
        {
            if (m_GuideList.Contains(guideId))
            {
                m_GuideList.Remove(guideId);
            }
        }
        /// <summary>
        /// Fields must be read in exactly the server's order. A wrong read count for one guide id
        /// shifts every field after it, including the trailing log id and all later entries.
        /// </summary>
        public void OnPacket_GuideTip(Packet packet)
        {
            ushort count = packet.ReadUInt16();
            for (ushort i = 0; i < count; i++)
            {
                ushort guideId = packet.ReadUInt16(); //GuideMsg 数据类型
                GuideBoundleData guideBoundleData = new GuideBoundleData();
                LogUtil.Log("GGGGGGGGGGGGGGGGuiddde Msg  " + guideId);

                if (guideId == (ushort)EGuideType.DelayInput)
                {
                    string str = packet.ReadString();
                    // Read to move the packet past this field; only the text is kept.
                    ushort delayTime = packet.ReadUInt16();
                    guideBoundleData.m_String = str;
                    LogUtil.Log("GGGGGGGGGGGGGGGGuide Msg  EEEE "  + str);
                }
                else if (guideId == (ushort)EGuideType.CHOOSE_CARD
                 || guideId == (ushort)EGuideType.SELECT_TEST_ITEM
                 || guideId == (ushort)EGuideType.SELECT_TEST_TARGET)
                {
                    // These three ids share one layout: card sid, slot, self sid, opponent sid and
                    // dead sid. The uint sids are stored as int.
                    guideBoundleData.m_CardSid = (int)packet.ReadUint();
                    guideBoundleData.m_Slot = packet.ReadUInt16();
                    guideBoundleData.m_SelfCardSid = (int)packet.ReadUint();
                    guideBoundleData.m_OppCardSid = (int)packet.ReadUint();
                    guideBoundleData.m_DeadSid = (int)packet.ReadUint();
                }
                else if (guideId == (ushort)EGuideType.RequestCardSlot)
                {
                    guideBoundleData.m_CardSid = (int)packet.ReadUint();
                }
                else if (guideId == (ushort)EGuideType.SUMMON_BATTLE_CARD
                    || guideId == (ushort)EGuideType.EQUIP_MAGIC_CARD
                    || guideId == (ushort)EGuideType.CONTROL_MAGIC_CARD
                    || guideId == (ushort)EGuideType.RequestSpecialCardTarget
                    || guideId == (ushort)EGuideType.CHOOSE_SUMMON_SLOT
                    || guideId == (ushort)EGuideType.RequestHeChengTarget
                    || guideId == (ushort)EGuideType.RequestJieHuoTarget
                    || guideId == (ushort)EGuideType.RequestEquipTarget
                    || guideId == (ushort)EGuideType.EQUIP_SKILL_CARD)
                {
                    uint cardSid = packet.ReadUint();
                    guideBoundleData.m_CardSid = (int)cardSid;
                }
                else if (guideId == (ushort)EGuideType.SUMMON_CARD
                    || guideId == (ushort)EGuideType.EQUIP_MATER_CARD
                    || guideId == (ushort)EGuideType.CONTROL_MATER_CARD
                    || guideId == (ushort)EGuideType.HangMuShenJi
                    || guideId == (ushort)EGuideType.DingBaoTa
                    || guideId == (ushort)EGuideType.ZhanYi
                    || guideId == (ushort)EGuideType.QiMenBaGua
                    || guideId == (ushort)EGuideType.RequestMaterCardForMagic)
                {
                    // The value is a ushort card id stored in m_CardId, not a sid.
                    ushort cardType = packet.ReadUInt16();
                    guideBoundleData.m_CardId = cardType;
                }
                else if (guideId == (ushort)EGuideType.TEST_CARD)
                {
                    // Same layout as the CHOOSE_CARD group, except that the first field is a
                    // ushort card id instead of a uint sid.
                    guideBoundleData.m_CardId = packet.ReadUInt16();
                    guideBoundleData.m_Slot = packet.ReadUInt16();
                    guideBoundleData.m_SelfCardSid = (int)packet.ReadUint();
                    guideBoundleData.m_OppCardSid = (int)packet.ReadUint();
                    guideBoundleData.m_DeadSid = (int)packet.ReadUint();
                }
                else if (guideId == (ushort)EGuideType.RequestShanBiTargetFiveTurn)
                {
                    uint cardSid = packet.ReadUint();
                    guideBoundleData.m_CardSid = (int)cardSid;

                    // After 1.5 seconds a message tip is placed on a host battle card looked up by
                    // name, if one is found. The return below leaves the whole handler, so no
                    // guide is queued for this entry and no later entries of the packet are
                    // handled.
                    Util.DelayCall(1.5f, GameScene.GetTableRoot(), delegate()
                    {
                        Card card = GuideMgr.GetHostBattleCard("黄飞虎");
                        if (card != null)
                        {
                            GuideMgr.GetInstance().ShowMsgTipOnTransPos(card.GetTransform(), "GuideMagicCard", new Vector3(0, 0, 0), "Guide_MagicCard");
                        }
                    });
                    return;
                }

                else if (guideId == (ushort)EGuideType.SUBMIT_MATER_CARD_FIVE)
                {
                    ushort cardId = packet.ReadUInt16();
                    ushort submitCount = packet.ReadUInt16();
                    guideBoundleData.m_CardId = cardId;
                    guideBoundleData.m_CardNum = submitCount;
                }
                else if (guideId == (ushort)EGuideType.MARK_CARD
                    || guideId == (ushort)EGuideType.MARK_TARGET)
                {
                    uint cardSid = packet.ReadUint();
                    guideBoundleData.m_CardSid = (int)cardSid;
                    guideBoundleData.m_SelfCardSid = (int)packet.ReadUint();
                    guideBoundleData.m_OppCardSid = (int)packet.ReadUint();
                }
                else if (guideId == (ushort)EGuideType.ShowCardsTips)
                {
                    // The list is cleared before reading, so this packet's ids replace the earlier
                    // ones.
                    m_ShowCards.Clear();
                    ushort count2 = packet.ReadUInt16();
                    for(int k=0;k<count2;k++)
                    {
                        ushort id2 = packet.ReadUInt16();
                        m_ShowCards.Add(id2);
                    }
                }
                else if (guideId == (ushort)EGuideType.SeeCardsTips)
                {
                    m_SeeCards.Clear();
                    ushort count2 = packet.ReadUInt16();
                    for (int k = 0; k < count2; k++)
                    {
                        ushort id2 = packet.ReadUInt16();
                        m_SeeCards.Add(id2);
                    }
                }
                else if (guideId == (ushort)EGuideType.EndTurn)
                {
                    m_PropCards.Clear();
                    ushort count2 = packet.ReadUInt16();
                    for (int k = 0; k < count2; k++)
                    {
                        ushort id2 = packet.ReadUInt16();
                        m_PropCards.Add(id2);
                    }
                }
                else if (guideId == (ushort)EGuideType.BALCOLLY_TALK)
                {
                    // Each talk line is read as type, text, pause, then two floats for left time
                    // and talk time, in that order.
                    ushort talksCount = packet.ReadUInt16();
                    for (int j = 0; j < talksCount; j++)
                    {
                        ushort type = packet.ReadUInt16();
                        string content = packet.ReadString();
                        ushort pause = packet.ReadUInt16();
                        float leftTime = packet.ReadFloat();
                        float talkTime = packet.ReadFloat();

                        TalkData data = new TalkData();
                        data.m_Type = type;
                        data.m_Content = content;
                        data.m_Pause = pause;
                        data.m_LeftTime = leftTime;
                        data.m_TalkTime = talkTime;
                        guideBoundleData.m_TalksData.Add(data);
                    }
                }
                else if (guideId == (ushort)EGuideType.MersrcInstantKillCard)
                {
                    // Skipped on level 1002 up to turn 2, and on level 1003 at turn 7 or from turn
                    // 9 on; m_CurLevelId comes from DupScene.SendStart. Otherwise the saved
                    // UseGuideFlag must be nonzero. Each skip returns from the whole handler, and
                    // this id carries no payload.
                    if (Player.GetLocalPlayer().m_DupScene.m_CurLevelId == 1002)
                    {
                        if (Scene.Get() != null && Scene.Get().m_TurnCount <= 2)
                        {
                            //第一关第二回合之前直接结束教学。
                            return;
                        }
                    }
                    else if (Player.GetLocalPlayer().m_DupScene.m_CurLevelId == 1003)
                    {
                        if (Scene.Get() != null)
                        {
                            if (Scene.Get().m_TurnCount == 7 || Scene.Get().m_TurnCount >= 9)
                            {
                                return;
                            }
                        }
                    }

                    int flag = Util.GetSaveIndex("UseGuideFlag");
                    if (flag == 0) return;

                }
                else if (guideId == (ushort)EGuideType.AcquireCost)
                {
                    // Both cost guides end the handler at once without queuing anything.
                    return;
                }
                else if (guideId == (ushort)EGuideType.FirstAcquireCost)
                {
                    return;
                }
                else if (guideId == (ushort)EGuideType.ShowTalk_NPC)
                {
                    // NPC talk keeps its delay in m_TalkNeedDelay, unlike DelayInput, which reads
                    // its delay and drops it.
                    string tempStr = packet.ReadString();
                    ushort delayTime = packet.ReadUInt16();
                    TalkData data = new TalkData();
                    data.m_Content = tempStr;
                    data.m_TalkNeedDelay = delayTime;
                    guideBoundleData.m_TalksData.Add(data);
                }
                else if (guideId == (ushort)EGuideType.ShowTalk_Tip)
                {
                    // Tip talk carries text, a sample name and an x and y offset as floats.
                    string str = packet.ReadString();
                    string spname = packet.ReadString();
                    float offsetX = packet.ReadFloat();
                    float offsetY = packet.ReadFloat();
                    TalkData data = new TalkData();
                    data.m_Content = str;
                    data.m_SampleName = spname;
                    data.m_OffsetX = offsetX;
                    data.m_OffsetY = offsetY;
                    guideBoundleData.m_TalksData.Add(data);
                }
                else if (guideId == (ushort)EGuideType.DupCardQuickSummon)
                {
                    ushort cardType = packet.ReadUInt16();
                    guideBoundleData.m_CardId = cardType;
                }
                // In Penglai and WuXing scenes, the current guide is finished and any pending
                // BeginGuide behaviour is completed before the new guide is pushed.
                if (Scene.Get() != null)
                {
                    if (Scene.Get().m_SceneType == ESceneType.PenglaiScene
                        || Scene.Get().m_SceneType == ESceneType.WuXingScene)
                    {
                        GuideMgr.GetInstance().FinishGuide();
                        if (Scene.Get().m_BehaviourHandler.GetBehaviourByType(BhvArgType.BeginGuide) != null)
                        {
                            Scene.Get().m_BehaviourHandler.GetBehaviourByType(BhvArgType.BeginGuide).OnCompleted();
                        }
                    }
                }

                // Every entry that reaches this point ends with a ushort log id, read after its
                // payload.
                ushort l = packet.ReadUInt16();
                guideBoundleData.m_LogId = l;

                // The id is recorded before the behaviour is pushed, so HasGuide already returns
                // true when the guide begins.
                m_GuideList.Add(guideId);
                BeginGuideBhvArg beginGuide = new BeginGuideBhvArg(guideId, guideBoundleData);
                Scene.Get().m_BehaviourHandler.PushBehaviourArg(beginGuide);
            }
        }

        /// <summary>
        /// EndTurn and TranToOppTurn both place a GuideClickEndBox tip on the turn button and
        /// differ only in the text key. For other ids no tip is shown, but the trailing timeout
        /// field is still read.
        /// </summary>
        public void OnPacket_ClickTip(Packet packet)
        {
            ushort guideId = packet.ReadUInt16();
            if (guideId == (ushort)EGuideType.EndTurn) //点击的是 结束本回合按钮。
            {
                GuideMgr.GetInstance().ShowMsgTipOnTransPos(Scene.Get().m_GameScene.m_Turn.transform,
                    "GuideClickEndBox", new Vector3(0, 0,0) ,"Guide_NoUseCardNoEndTurn", 5);
            }
            else if (guideId == (ushort)EGuideType.TranToOppTurn )
            {
                GuideMgr.GetInstance().ShowMsgTipOnTransPos(Scene.Get().m_GameScene.m_Turn.transform,
                  "GuideClickEndBox", new Vector3(0, 0, 0), "Guide_NoPutManaNoEndTurn", 5);
            }
            ushort timeout = packet.ReadUInt16();
        }
    }
}
