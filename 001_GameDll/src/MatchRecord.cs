/*
 * Keeps the list of today's Now8 match ids and attaches full MatchRoom details as the server sends
 * them. MatchRecordData replaces the whole list, AddMatchRecord appends one entry, and
 * MatchDataResult parses a full room and pushes it into the matching record, the open match-room
 * UI and a watch-mode scene whose ids agree.
 */
using System.Collections.Generic;

namespace GameDll
{
    public class MatchRecord
    {
        /// <summary>
        /// Entries start with only an id; m_Match stays null until a room with that id is attached.
        /// </summary>
        public List<MatchData> m_TodayNow8Matchs;

        public MatchRecord()
        {
            m_TodayNow8Matchs = new List<MatchData>();
        }

        public void Register()
        {
            NetFramework net = NetFramework.GetInstance();
            net.RegisterPacket((ushort)EMatchPacket.MatchRecordData, new ClientConnection.PacketEventHandler(OnPacket_MatchRecordData));
            net.RegisterPacket((ushort)EMatchPacket.AddMatchRecord, new ClientConnection.PacketEventHandler(OnPacket_AddMatchRecord));
            net.RegisterPacket((ushort)EMatchPacket.MatchDataResult, new ClientConnection.PacketEventHandler(OnPacket_MatchDataResult));
        }

        public void OnPacket_MatchRecordData(Packet packet)
        {
            m_TodayNow8Matchs.Clear();
            ushort count = packet.ReadUInt16();
            for (int i = 0; i < count; ++i)
            {
                uint matchId = packet.ReadUint();

                m_TodayNow8Matchs.Add(new MatchData(matchId));
            }
            Now8MatchEntryUI matchEntryUI = Now8MatchEntryUI.GetInstance();
            if (matchEntryUI != null)
            {
                matchEntryUI.UpdateUI();
            }
            LogUtil.Log("OnPacket_MatchRecordData matchCount=" + count);
        }
        public void OnPacket_AddMatchRecord(Packet packet)
        {
            uint matchId = packet.ReadUint();
            MatchData matchData = new MatchData(matchId);
            // When the new record is the room the local player is in, that room is attached at
            // once instead of leaving m_Match null.
            if (Player.GetLocalPlayer().m_MatchRoom != null && Player.GetLocalPlayer().m_MatchRoom.m_MatchId == matchId)
            {
                matchData.m_Match = Player.GetLocalPlayer().m_MatchRoom;
            }
            m_TodayNow8Matchs.Add(matchData);

            MatchRoomUI matchUI = MatchRoomUI.GetMatchRecordUI();
            if(matchUI!=null && matchUI.IsInited())
            {
                matchUI.UpdateUI();
            }
        }
        /// <summary>
        /// A ushort result of 1 means a MatchRoom follows in the packet; any other value shows a
        /// failure tip and reads nothing more.
        /// </summary>
        public void OnPacket_MatchDataResult(Packet packet)
        {
            ushort result = packet.ReadUInt16();
            if (result == 1)
            {
                MatchRoom match = new MatchRoom();
                match.ParseStream(packet);

                if (match.m_SceneType == ESceneType.Now8Match)
                {
                    // Only Now8 rooms are stored in the list, and only on the first record with
                    // the same id; a room whose id is not listed is not added.
                    for (int i = 0; i < m_TodayNow8Matchs.Count; ++i)
                    {
                        if (m_TodayNow8Matchs[i].m_MatchId == match.m_MatchId)
                        {
                            m_TodayNow8Matchs[i].m_Match = match;
                            break;
                        }
                    }
                }
                MatchRoomUI matchUI = UiMgr.GetInstance().GetUiByTag(EUiTag.MatchRoom) as MatchRoomUI;
                // The MatchRoomUI takes the room only when it shows this match id, and is redrawn
                // only if already initialized.
                if (matchUI != null && matchUI.m_MatchId == match.m_MatchId)
                {
                    matchUI.m_MatchRoom = match;
                    matchUI.m_SceneType = match.m_SceneType;
                    if(matchUI.IsInited())
                    {
                        matchUI.UpdateUI();
                    }
                }

                Scene curScene = Scene.Get();
                if (curScene!=null && curScene.m_IsWatchMode && curScene.m_MatchId == match.m_MatchId)
                {
                    curScene.m_MatchRoom = match;
                }
            }
            else
            {
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), "获取比赛数据失败");
            }
        }

        /// <summary>
        /// Pairs a match id with its MatchRoom, which is null until one of the handlers above fills
        /// it.
        /// </summary>
        public class MatchData
        {
            public uint m_MatchId;
            public MatchRoom m_Match;
            public MatchData(uint matchId)
            {
                m_MatchId = matchId;
                m_Match = null;
            }

        }
    }
}
