/*
 * Keeps the client's record of cleared dungeon levels and the weekly YuXu state, which server
 * packets fill and completion checks read. Register binds the OnPacket_ handlers into
 * NetFramework. Each handler reads its fields in the exact order the server wrote them, then
 * updates m_DupSceneRecord or the YuXu fields, and some also refresh or queue UI. The send methods
 * write requests through the world connection taken in the constructor. The completion queries
 * look up level lists in DupDataMgr and count a level as cleared when GetRecordStar returns a
 * nonzero star.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GameDll
{
    //关卡信息
    public class DupInfo
    {
        /// <summary>
        /// Zero means no clear is recorded. The handlers here only ever write 1, and every
        /// completion check treats any nonzero value as cleared.
        /// </summary>
        public ushort star;                       //评价星星
        /// <summary>
        /// Set together with tipsVec by UpdateBuyTips packets. It stays 0 for levels whose entry
        /// was created by other handlers.
        /// </summary>
        public ushort maxTipsCount;
        public List<string> tipsVec;      //用参数控制提示信息的显示。
        public DupInfo()
        {
            star = 0;
            maxTipsCount = 0;
            tipsVec = new List<string>();
        }
    }



    public class DupScene
    {
        /// <summary>
        /// Keys are boxed ushort level ids, so lookups must pass a ushort: an int with the same
        /// number boxes to a different key and misses. A missing key reads as null rather than
        /// throwing.
        /// </summary>
        public Hashtable m_DupSceneRecord;            //<关卡ID,DupInfo>
        public Player m_Player;
        public List<ushort> m_PaySceneList;
        /// <summary>
        /// Holds one rule code per group of five YuXu levels. YuXuGongLimit picks entry m_YuXuIndex
        /// / 5 and compares it against codes 0 to 9.
        /// </summary>
        public List<ushort> m_CurWeekYuXuLimt;
        public List<ushort> m_CurWeekYuXuHeroList;
        NetFramework m_NetFramework;
        ClientConnection m_WorldConn;
        public uint m_YuXuLeftTime;
        public ushort m_CurYuxuCount;
        /// <summary>
        /// Indexes DupDataMgr's m_YuXuGongVec and also selects the week's limit rule group.
        /// </summary>
        public ushort m_YuXuIndex;
        /// <summary>
        /// Set by SendStart when a level is requested. Guide compares it with specific level ids to
        /// skip some tutorial steps.
        /// </summary>
        public ushort m_CurLevelId;

        public ushort m_BuyYuxuCount;
        public ushort m_YuxuWeekFallCount;
        public DupScene()
        {
            m_DupSceneRecord = new Hashtable();
            m_PaySceneList = new List<ushort>();
            m_NetFramework = NetFramework.GetInstance();
            // Fetched once here, and every send method below writes through this same connection.
            m_WorldConn = m_NetFramework.GetClientConnection();
            m_CurLevelId = 0;
            m_CurWeekYuXuLimt = new List<ushort>();
            m_CurWeekYuXuHeroList = new List<ushort>();
            m_CurYuxuCount = 0;
            m_YuXuIndex = 0;
            m_YuXuLeftTime = 0;
            m_YuxuWeekFallCount = 0;

        }


        /// <summary>
        /// Binds each server packet id to its handler method on this instance.
        /// </summary>
        public void Register()
        {
            NetFramework netFramework = NetFramework.GetInstance();
            netFramework.RegisterPacket((ushort)EDupScenePacket.RecordData, this.OnPacket_RecordData);
            netFramework.RegisterPacket((ushort)EDupScenePacket.UpdateData, this.OnPacket_UpdateData);
            netFramework.RegisterPacket((ushort)EDupScenePacket.DupAward, this.OnPacket_DupAward);
            netFramework.RegisterPacket((ushort)EDupScenePacket.UpdateBuyTips, this.OnPacket_UpdateBuyTips);
            netFramework.RegisterPacket((ushort)EDupScenePacket.S2C_YuXuInfo, this.OnPacket_YuXuInfo);
            netFramework.RegisterPacket((ushort)EDupScenePacket.W2C_YuxuComplete, this.OnPacket_YuxuComplete);
        }

        /// <summary>
        /// Writes the money type as a uint, then the scene id. This write order is the wire layout
        /// of the request.
        /// </summary>
        public void SendBuyUnFinish(EMoneyType moneyType, ushort sceneId)
        {
            Packet packet = m_WorldConn.BeginWritePacket((ushort)EDupScenePacket.BuyUnFinish);
            packet.Write((uint)moneyType);
            packet.Write(sceneId);
            m_WorldConn.EndPacket();
        }


        /// <summary>
        /// m_CurLevelId is updated even when EndPacket reports failure, so it holds the last
        /// requested level, not necessarily a level that started.
        /// </summary>
        public bool SendStart(ushort sceneId, ushort deckId = 0)
        {
            Packet packet = m_WorldConn.BeginWritePacket((ushort)EDupScenePacket.StartDupScene);
            packet.Write(sceneId);
            packet.Write(deckId);
            bool ret = m_WorldConn.EndPacket();
            m_CurLevelId = sceneId;
            return ret;
        }

        public void BuyTips(ushort levelId)
        {
            Packet packet = m_WorldConn.BeginWritePacket((ushort)EDupScenePacket.RequestBuyTips);
            packet.Write(levelId);
            m_WorldConn.EndPacket();
        }

        /// <summary>
        /// Linear scan of m_PaySceneList; an empty list gives false.
        /// </summary>
        public bool IsPayScene(ushort sceneId)
        {
            for (int i = 0; i < m_PaySceneList.Count; ++i)
            {
                if (sceneId == m_PaySceneList[i])
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// The payload is a count followed by that many level ids. Each listed level gets a fresh
        /// DupInfo with star 1 that replaces any stored entry, so tips stored earlier for that
        /// level are dropped.
        /// </summary>
        public void OnPacket_RecordData(Packet packet)
        {
            ushort count = packet.ReadUInt16();
            for (ushort i = 0; i < count; i++)
            {
                DupInfo dupInfo = new DupInfo();
                ushort levelId = packet.ReadUInt16();
                dupInfo.star = 1;
                m_DupSceneRecord[levelId] = dupInfo;
            }
        }


        /// <summary>
        /// Reads, in order: YuXu count, index, left time as a uint, a counted list of limit codes,
        /// a counted list of hero ids, the buy count and the weekly fall count. Every later field
        /// depends on this order.
        /// </summary>
        public void OnPacket_YuXuInfo(Packet packet)
        {
            m_CurYuxuCount = packet.ReadUInt16();
            m_YuXuIndex = packet.ReadUInt16();
            m_YuXuLeftTime = packet.ReadUint();
            ushort count = packet.ReadUInt16();

            // These lists are emptied first, so a second info packet replaces the old entries.
            m_CurWeekYuXuLimt.Clear();
            for (int i = 0; i < count; i++)
            {
                m_CurWeekYuXuLimt.Add(packet.ReadUInt16());
            }

            count = packet.ReadUInt16();
            m_CurWeekYuXuHeroList.Clear();

            for (int i = 0; i < count; i++)
            {
                m_CurWeekYuXuHeroList.Add(packet.ReadUInt16());
            }
            m_BuyYuxuCount = packet.ReadUInt16();
            m_YuxuWeekFallCount = packet.ReadUInt16();

            // The Pve UI is refreshed only if it has already been created.
            PveUI Ui = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Pve) as PveUI;
            if (Ui != null)
            {
                Ui.UpdateYuXuCount();
            }
        }

        /// <summary>
        /// Stores the new weekly fall count, then queues a popup whose create argument is
        /// YuXuGongScene.
        /// </summary>
        public void OnPacket_YuxuComplete(Packet packet)
        {
            m_YuxuWeekFallCount = packet.ReadUInt16();

            UiOpenOptionAndStyle openOption = UiOpenOptionAndStyle.NewPopupScene();
            openOption.m_CreateArg = ESceneType.YuXuGongScene;
            PopUIMgr.GetInstance().AddPopUI(new PopUIArg(EUiTag.NowMatchWin12, openOption));
        }

        /// <summary>
        /// Layout: level id, max tip count, tip count, then that many strings. A level with no
        /// record gets a new DupInfo with star 0, so receiving tips alone does not mark it cleared.
        /// </summary>
        public void OnPacket_UpdateBuyTips(Packet packet)
        {
            ushort levelId = packet.ReadUInt16();
            ushort maxTipCount = packet.ReadUInt16();
            ushort count = packet.ReadUInt16();

            DupInfo dupInfo = null;
            if (m_DupSceneRecord[levelId] == null)
            {
                dupInfo = new DupInfo();
                m_DupSceneRecord[levelId] = dupInfo;
            }
            else
            {
                dupInfo = m_DupSceneRecord[levelId] as DupInfo;
            }
            // Tips are replaced, not appended: after a packet carrying 3 strings, tipsVec holds
            // exactly those 3.
            dupInfo.tipsVec.Clear();
            dupInfo.maxTipsCount = maxTipCount;
            for (int i = 0; i < count; i++)
            {
                string tips = packet.ReadString();
                dupInfo.tipsVec.Add(tips);
            }

            //刷新提示界面。
            GameScene gameScene = GameScene.Get();
            if (gameScene == null || gameScene.m_CanvasTop == null) return;

            // The help panel is pushed again only while it is visible in the hierarchy, so a
            // closed panel stays closed.
            Transform helpUITf = gameScene.m_CanvasTop.FindChild("HelpTips");

            if (helpUITf != null && helpUITf.gameObject.activeInHierarchy)
            {
                GameScene.PushHelpTipsUI();
            }

        }

        /// <summary>
        /// Only the level id is read and the star is fixed at 1. An existing DupInfo is kept, so
        /// its tips survive the update.
        /// </summary>
        public void OnPacket_UpdateData(Packet packet)
        {
            ushort levelId = packet.ReadUInt16();
            ushort star = 1;
            DupInfo dupInfo = null;
            if (m_DupSceneRecord[levelId] == null)
            {
                dupInfo = new DupInfo();
                m_DupSceneRecord[levelId] = dupInfo;
            }
            else
            {
                dupInfo = m_DupSceneRecord[levelId] as DupInfo;
            }
            dupInfo.star = star;
            m_DupSceneRecord[levelId] = dupInfo;
        }

        /// <summary>
        /// Each entry starts with a type. Type 1 is a card with a ushort id and ushort count; type
        /// 2 is a resource with a ushort id and uint amount. Cards go into the local player's
        /// collection before the zero check, and a DupAward popup is queued only when both id and
        /// count are nonzero. Each resource entry queues its own CommonRewardUI popup holding one
        /// item.
        /// </summary>
        public void OnPacket_DupAward(Packet packet)
        {
            ushort count = packet.ReadUInt16();
            for (int i = 0; i < count; i++)
            {
                ushort type = packet.ReadUInt16();
                if (type == 1)
                {
                    ushort id = packet.ReadUInt16();
                    ushort cardCount = packet.ReadUInt16();
                    Player.GetLocalPlayer().m_OwnCards.AddCard(id, cardCount);

                    if (id > 0 && cardCount > 0)
                    {
                        UiOpenOptionAndStyle option = UiOpenOptionAndStyle.NewPopupScene();
                        option.m_CreateArg = new DupAwardUI.CreateArg(id, cardCount);
                        PopUIMgr.GetInstance().AddPopUI(new PopUIArg(EUiTag.DupAward, option));
                    }
                }
                else if (type == 2)
                {
                    ushort res_id = packet.ReadUInt16();
                    uint res_num = packet.ReadUint(); 

                    MultiItemData multiItem = new MultiItemData(res_id, res_num, 0);
                    UiOpenOptionAndStyle option = UiOpenOptionAndStyle.NewPopupScene();
                    CommonRewardUI.CreateArg createArg = new CommonRewardUI.CreateArg();
                    createArg.m_Items.Add(multiItem);
                    option.m_CreateArg = createArg;
                    PopUIMgr.GetInstance().AddPopUI(new PopUIArg(EUiTag.CommonRewardUI, option));
                }
            }
        }

        /// <summary>
        /// 根据地图ID，获得关卡的星数
        /// </summary>
        /// <param name="levelId"></param>
        public ushort GetRecordStar(ushort levelId)
        {
            // Returns 0 for a level that was never recorded, which every completion check below
            // treats as not cleared.
            if (m_DupSceneRecord[levelId] != null)
            {
                return (m_DupSceneRecord[levelId] as DupInfo).star;
            }
            return 0;
        }

        /// <summary>
        /// 根据列表是否完成对应通过关卡数
        /// </summary>
        /// <param name="list">列表</param>
        /// <param name="passlevelcount">通过关卡</param>
        /// <returns></returns>
        public bool IsAchieveRecordStar(List<ushort> list, ushort passlevelcount)
        {
            // The empty-list test comes before the zero test, so an empty list with passlevelcount
            // 0 still returns false.
            if (list == null || list.Count <= 0) return false;
            if (passlevelcount == 0) return true;

            uint starCount = 0;
            // Counts only the leading run of cleared levels. For levels A, B, C with A cleared, B
            // not and C cleared, starCount stops at 1, so passlevelcount 2 gives false even though
            // two levels are cleared.
            for (int i = 0; i < list.Count; ++i)
            {
                if (GetRecordStar(list[i]) <= 0)
                {
                    break;
                }
                starCount++;//无论是完美通关还是没有完美通关都是已经通关的那个,所以+1
            }
            if (starCount >= passlevelcount)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True when every welcome level has a nonzero star; an empty welcome list returns true.
        /// </summary>
        public bool IsFinishWelcome()
        {
            List<ushort> levels = DupDataMgr.GetInstance().GetWelcomeList();
            for (int j = 0; j < levels.Count; j++)
            {
                ushort id = (ushort)levels[j];
                if (GetRecordStar(id) <= 0)
                {
                    return false;
                }
            }
            return true;
        }

        public bool IsFinishTianGongByIndex(int index)
        {
            // An out-of-range index, or an entry that is not a List<ushort>, gives false. An
            // existing but empty level list gives true.
            if (index >= 0 && index < DupDataMgr.GetInstance().m_TianGongDatas.Count)
            {
                List<ushort> levels = DupDataMgr.GetInstance().m_TianGongDatas[index] as List<ushort>;

                if (levels != null)
                {
                    bool pass = true;
                    for (int j = 0; j < levels.Count; j++)
                    {
                        if (GetRecordStar(levels[j]) <= 0)
                        {
                            pass = false;
                            break;
                        }
                    }
                    return pass;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the final level id of the data list for the given scene type, or 0 when the type
        /// isn't handled or its list is empty. For TianGongScene this is the last level of the last
        /// group in m_TianGongDatas.
        /// </summary>
        public ushort LastLevelBySceneType(ESceneType sceneType)
        {
            ushort levelid = 0;
            if (sceneType == ESceneType.PenglaiScene)
            {
                if (DupDataMgr.GetInstance().m_FirstPve.Count > 0)
                {
                    levelid = DupDataMgr.GetInstance().m_FirstPve[DupDataMgr.GetInstance().m_FirstPve.Count - 1];
                }
            }
            else if (sceneType == ESceneType.WuXingScene)
            {
                if (DupDataMgr.GetInstance().m_SecondPve.Count > 0)
                {
                    levelid = DupDataMgr.GetInstance().m_SecondPve[DupDataMgr.GetInstance().m_SecondPve.Count - 1];
                }
            }
            else if (sceneType == ESceneType.TianGongScene)
            {
                if (DupDataMgr.GetInstance().m_TianGongDatas.Count > 0)
                {
                    List<ushort> tianGongLevels = DupDataMgr.GetInstance().m_TianGongDatas[DupDataMgr.GetInstance().m_TianGongDatas.Count - 1] as List<ushort>;
                    if (tianGongLevels.Count > 0)
                    {
                        levelid = tianGongLevels[tianGongLevels.Count - 1];
                    }
                }
            }
            else if (sceneType == ESceneType.ShuijinGongScene)
            {
                if (DupDataMgr.GetInstance().m_TianGongDatas.Count > 0)
                {
                    List<ushort> shuijinGongLevels = DupDataMgr.GetInstance().m_TianGongDatas[5 + DupDataMgr.GetInstance().m_TianGongDatas.Count - 1] as List<ushort>;
                    if (shuijinGongLevels.Count > 0)
                    {
                        levelid = shuijinGongLevels[shuijinGongLevels.Count - 1];
                    }
                }
            }
            return levelid;
        }


        /// <summary>
        /// Starts from an empty list, so a scene type not handled here, or TianGong data with no
        /// groups, returns true with nothing checked.
        /// </summary>
        public bool IsFinishSceneType(ESceneType sceneType)
        {
            List<ushort> levels = new List<ushort>();
            if (sceneType == ESceneType.PenglaiScene)
            {
                levels = DupDataMgr.GetInstance().m_FirstPve;
            }
            else if (sceneType == ESceneType.WuXingScene)
            {
                levels = DupDataMgr.GetInstance().m_SecondPve;
            }
            else if (sceneType == ESceneType.ShuijinGongScene)
            {
                if (DupDataMgr.GetInstance().m_TianGongDatas.Count > 0)
                {
                    levels = DupDataMgr.GetInstance().m_TianGongDatas[5 + DupDataMgr.GetInstance().m_TianGongDatas.Count - 1] as List<ushort>;
                }
            }
            else if (sceneType == ESceneType.TianGongScene)
            {
                if (DupDataMgr.GetInstance().m_TianGongDatas.Count > 0)
                {
                    levels = DupDataMgr.GetInstance().m_TianGongDatas[DupDataMgr.GetInstance().m_TianGongDatas.Count - 1] as List<ushort>;
                }
            }

            bool pass = true;
            for (int j = 0; j < levels.Count; j++)
            {
                ushort id = (ushort)levels[j];
                if (GetRecordStar(id) <= 0)
                {
                    pass = false;
                    break;
                }
            }
            return pass;
        }

        /// <summary>
        /// Returns 0 when m_YuXuIndex is past the end of m_YuXuGongVec, for example index 12 with
        /// 12 entries.
        /// </summary>
        public ushort GetCurYuXuGonglevelId()
        {
            if (m_YuXuIndex >= DupDataMgr.GetInstance().m_YuXuGongVec.Count)
            {
                return 0;
            }
            return DupDataMgr.GetInstance().m_YuXuGongVec[m_YuXuIndex].m_LevelId;
        }


        /// <summary>
        /// Returns 161 for a null deck, a rule group above 2, or a main-deck card with no CardData.
        /// Otherwise the first main-deck card that breaks the week's rule decides a code from 162
        /// to 171, and 0 means no card did. With m_YuXuIndex 7 the group is 1, and if
        /// m_CurWeekYuXuLimt[1] is 2, any Water card returns 164.
        /// </summary>
        public uint YuXuGongLimit(Deck deck)
        {
            if (null == deck)
            {
                return 161u;
            }
            // Five levels share each rule: indices 0 to 4 use entry 0, 5 to 9 entry 1 and 10 to 14
            // entry 2. Index 15 and above gives group 3 and returns 161.
            int index = m_YuXuIndex / 5;
            if (index > 2)
            {
                return 161u;
            }

            foreach (ushort card in deck.m_MainCards.Keys)
            {
                ushort cardCount = (ushort)deck.m_MainCards[card];
                CardData cardData = CardDataMgr.GetInstance().GetCardData(card);
                if (null == cardData)
                {
                    return 161u;
                }

                if (m_CurWeekYuXuLimt[index] == 0 && cardData.GetColor() == ECardColor.Gold)
                {
                    return 162u;
                }
                if (m_CurWeekYuXuLimt[index] == 1 && cardData.GetColor() == ECardColor.Wood)
                {
                    return 163u;
                }
                if (m_CurWeekYuXuLimt[index] == 2 && cardData.GetColor() == ECardColor.Water)
                {
                    return 164u;
                }
                if (m_CurWeekYuXuLimt[index] == 3 && cardData.GetColor() == ECardColor.Fire)
                {
                    return 165u;
                }
                if (m_CurWeekYuXuLimt[index] == 4 && cardData.GetColor() == ECardColor.Earth)
                {
                    return 166u;
                }
                // Codes 5 and 6 match magic cards by AllMagic flag, split into levels below 4 and
                // above 3. Codes 7 and 8 need the type to equal Creature exactly and reject levels
                // below 3 or above 4, so creatures of level 3 or 4 pass both.
                if (m_CurWeekYuXuLimt[index] == 5 && cardData.GetLevel().m_Value < 4 && (cardData.GetType() & ECardType.AllMagic) != 0)
                {
                    return 167u;
                }
                if (m_CurWeekYuXuLimt[index] == 6 && cardData.GetLevel().m_Value > 3 && (cardData.GetType() & ECardType.AllMagic) != 0)
                {
                    return 168u;
                }
                if (m_CurWeekYuXuLimt[index] == 7 && cardData.GetLevel().m_Value < 3 && cardData.GetType() == ECardType.Creature)
                {
                    return 169u;
                }
                if (m_CurWeekYuXuLimt[index] == 8 && cardData.GetLevel().m_Value > 4 && cardData.GetType() == ECardType.Creature)
                {
                    return 170u;
                }
                // Code 9 rejects any card carrying an AllWeapon flag, whatever its level or color.
                if (m_CurWeekYuXuLimt[index] == 9 && (cardData.GetType() & ECardType.AllWeapon) != 0)
                {
                    return 171u;
                }
            }
            return 0;
        }

    }
}
