/*
 * Keeps the client's weekly ladder status and answers the server's ladder packets. Register binds
 * each packet id to a handler. Each handler reads fields in exact wire order, stores them on this
 * object and, when the WeekLadder screen is already initialised, asks it to redraw. The entry,
 * cancel and give-up replies share one layout and differ only in the message shown. Score ranks go
 * into one of two SeasonData tables, and replays open the ReplayList screen.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GameDll
{
    //class for net msg handles

    public class WeekLadder
    {
        public Player        m_Player;
        public EWeekLadderState m_WeekLadderState;
        public uint                 m_State;// CharacterState
        public uint m_WeekId;

        // 晋级赛
        public ushort               m_QualifierCount;       // 本赛季晋级赛累计轮数
        //转职赛
        public ushort               m_SetCount;             // 本赛季转职赛累计场次
        public uint         m_SelectedDeckIndexs;// 选择的卡组索引胜率分析

        public BanPickRoom      m_BanPickRoom;

        public bool             m_HasGetQualifierReward; // 领取晋级赛奖励
        public uint             m_QualifierRewardMoney;

        public SeasonData       m_QualifierScoreRank;
        public SeasonData       m_WeekendScoreRank;
        /// <summary>
        /// The rank types set here match the ones OnPacket_WeekLadderMatch_ScoreRank dispatches on,
        /// so each table is refilled only by its own kind of rank packet.
        /// </summary>
        public WeekLadder()
        {
            m_QualifierScoreRank = new SeasonData();
            m_QualifierScoreRank.m_RankType = ERankType.CountOfRankList;
            m_WeekendScoreRank = new SeasonData();
            m_WeekendScoreRank.m_RankType = ERankType.WeekWeekend;
        }

        public void Register()
        {
            NetFramework nf = NetFramework.GetInstance();
            nf.RegisterPacket((int)EMatchPacket.WeekLadder_Data, new ClientConnection.PacketEventHandler(OnPacket_WeekLadder_Data));
            nf.RegisterPacket((int)EMatchPacket.WeekLadderMatch_Info, new ClientConnection.PacketEventHandler(OnPacket_WeekLadder_Info));
            nf.RegisterPacket((int)EMatchPacket.WeekLadderMatch_Entry, new ClientConnection.PacketEventHandler(OnPacket_WeekLadderMatchEntryResult));
            nf.RegisterPacket((int)EMatchPacket.WeekLadderMatch_CancelEntry, new ClientConnection.PacketEventHandler(OnPacket_WeekLadderMatchCancelEntryResult));
            nf.RegisterPacket((int)EMatchPacket.WeekLadderMatch_Giveup, new ClientConnection.PacketEventHandler(OnPacket_WeekLadderMatchGiveupResult));
            nf.RegisterPacket((int)EMatchPacket.WeekLadderMatch_ScoreRank, new ClientConnection.PacketEventHandler(OnPacket_WeekLadderMatch_ScoreRank));
            nf.RegisterPacket((int)EMatchPacket.WeekLadderMatchReplays, new ClientConnection.PacketEventHandler(OnPacket_WeekLadderMatchReplays));
        }

        /// <summary>
        /// Handles the full status snapshot, whose fields must be read in this order. The qualifier
        /// reward flag is true only when the wire value is exactly 1.
        /// </summary>
        public void OnPacket_WeekLadder_Data(Packet packet)
        {
            m_WeekId = packet.ReadUint();
            m_State = packet.ReadUint();
            m_QualifierCount = packet.ReadUInt16();
            m_SelectedDeckIndexs = packet.ReadUint();
            m_WeekLadderState = (EWeekLadderState)packet.ReadUint();
            m_SetCount = packet.ReadUInt16();
            m_HasGetQualifierReward = packet.ReadUInt16() == 1;
            m_QualifierRewardMoney = packet.ReadUint();
            WeekLadderUI ui = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.WeekLadder) as WeekLadderUI;
            if (null != ui)
            {
                ui.UpdateUI();
            }
        }

        /// <summary>
        /// Handles a lighter update that carries only the week id and ladder state; the other
        /// fields keep their last values.
        /// </summary>
        public void OnPacket_WeekLadder_Info(Packet packet)
        {
            m_WeekId = packet.ReadUint();
            m_WeekLadderState = (EWeekLadderState)packet.ReadUint();
            WeekLadderUI ui = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.WeekLadder) as WeekLadderUI;
            if (null != ui)
            {
                ui.UpdateUI();
            }
        }

        /// <summary>
        /// Result 1 means success: a tip is shown and the deck selection screen is closed. On
        /// failure, the message NotEnoughMoney opens the buy-money tip, and any other message goes
        /// through Util.GetString and is shown. The fields after result are stored whatever the
        /// outcome.
        /// </summary>
        public void OnPacket_WeekLadderMatchEntryResult(Packet packet)
        {
            uint result = packet.ReadUint();
            m_WeekId = packet.ReadUint();
            m_WeekLadderState = (EWeekLadderState)packet.ReadUint();
            string msg = packet.ReadString();
            m_State = packet.ReadUint();
            m_SelectedDeckIndexs = packet.ReadUint();
            if (result == 1)
            {
                MessageBox.ShowUpTipString("报名成功");
                UiMgr.GetInstance().CloseUi(EUiTag.MultiDeckSelect);
            }
            else if (msg == "NotEnoughMoney")
            {
                BuyTipUI.ShowBuyMoneyTip();
            }
            else
            {
                MessageBox.ShowUpTipString(Util.GetString(msg));
            }
            WeekLadderUI ui = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.WeekLadder) as WeekLadderUI;
            if (null != ui)
            {
                ui.UpdateUI();
            }
        }

        /// <summary>
        /// Uses the same layout as the entry reply. Success shows a fixed refund notice, and
        /// failure shows the looked-up message.
        /// </summary>
        public void OnPacket_WeekLadderMatchCancelEntryResult(Packet packet)
        {
            uint result = packet.ReadUint();
            m_WeekId = packet.ReadUint();
            m_WeekLadderState = (EWeekLadderState)packet.ReadUint();
            string msg = packet.ReadString();
            m_State = packet.ReadUint();
            m_SelectedDeckIndexs = packet.ReadUint();
            if (result == 1)
            {
                MessageBox.ShowUpTipString("你放弃了报名,已退还报名费");
            }
            else
            {
                MessageBox.ShowUpTipString(Util.GetString(msg));
            }
            WeekLadderUI ui = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.WeekLadder) as WeekLadderUI;
            if (null != ui)
            {
                ui.UpdateUI();
            }
        }

        /// <summary>
        /// Uses the same layout again. Success shows nothing, and the UI redraw still follows.
        /// </summary>
        public void OnPacket_WeekLadderMatchGiveupResult(Packet packet)
        {
            uint result = packet.ReadUint();
            m_WeekId = packet.ReadUint();
            m_WeekLadderState = (EWeekLadderState)packet.ReadUint();
            string msg = packet.ReadString();
            m_State = packet.ReadUint();
            m_SelectedDeckIndexs = packet.ReadUint();
            if (result == 1)
            {
            }
            else
            {
                MessageBox.ShowUpTipString(Util.GetString(msg));
            }
            WeekLadderUI ui = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.WeekLadder) as WeekLadderUI;
            if (null != ui)
            {
                ui.UpdateUI();
            }
        }

        /// <summary>
        /// Reads a ushort rank type, then a reserved uint that is dropped, then the rank data for
        /// the matching table, which is cleared first. For any other rank type, the rest of the
        /// packet is left unread and neither table changes, yet the score-rank view is still
        /// refreshed.
        /// </summary>
        public void OnPacket_WeekLadderMatch_ScoreRank(Packet packet)
        {
            ERankType type = (ERankType)packet.ReadUInt16();
            packet.ReadUint();  // reserve 
            if (type == ERankType.CountOfRankList)
            {
                m_QualifierScoreRank.Clear();
                m_QualifierScoreRank.ParseStream(packet);
            }
            else if (type == ERankType.WeekWeekend)
            {
                m_WeekendScoreRank.Clear();
                m_WeekendScoreRank.ParseStream(packet);
            }

            WeekLadderUI ui = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.WeekLadder) as WeekLadderUI;
            if (null != ui)
            {
                ui.UpdateScoreRank();
            }
        }

        /// <summary>
        /// A count of 0 shows a tip and opens nothing. Otherwise each entry parses itself from the
        /// stream in turn, and the full list goes to the ReplayList screen as its create argument.
        /// </summary>
        public void OnPacket_WeekLadderMatchReplays(Packet packet)
        {
            ushort count = packet.ReadUInt16();
            if (count == 0)
            {
                MessageBox.ShowUpTipString("暂无录像数据");
                return;
            }
            List<ReplayShowInfo> replayInfos = new List<ReplayShowInfo>();
            for (ushort i = 0; i < count; i++)
            {
                ReplayShowInfo replayInfo = new ReplayShowInfo();
                replayInfo.ParseStream(packet);
                replayInfos.Add(replayInfo);
            }
            UiOpenOptionAndStyle option = UiOpenOptionAndStyle.NewPopupScene();
            option.m_CreateArg = replayInfos;
            UiMgr.GetInstance().OpenUi(EUiTag.ReplayList, option);
        }
    }
}
