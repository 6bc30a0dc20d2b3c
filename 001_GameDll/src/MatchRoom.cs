/*
 * Holds the client-side state of an eight-player knockout match and keeps it in step with server
 * packets. The constructor builds the player slots and a round-by-round bracket of desks. It also
 * lists every desk in one flat array, so a desk index read from a packet maps straight to its
 * DeskInfo. ParseStream loads a full snapshot; the OnPacket_ handlers then apply single changes
 * and ask the room's MatchRoomUI, if one exists, to redraw. Field initializers run before the
 * constructor body, so the constructor sizes everything from the defaults 8 and 3.
 */
using System;

namespace GameDll
{
	///////////////////////
	// 淘汰赛比赛房间信息
	public class MatchRoom
	{
		public MatchRoom()
		{
			uint i;

			// 初始化用户数组
			m_Players = new DeskPlayerInfo[m_PlayerCount];
			for (i = 0; i < m_PlayerCount; ++i) {
                m_Players[i] = new DeskPlayerInfo();
                // Player number equals the array slot, which GetPlayerNo and the packet handlers
                // rely on.
                m_Players[i].m_PlayerNo = (short)(i);
			}

			// 计算场数
			m_DeskCount = 0;
			m_Rounds = new RoundInfo[m_RoundCount];
			for (i = 0; i < m_RoundCount; ++i) {
				m_Rounds[i] = new RoundInfo();
				// Desks per round halve toward the final: with 3 rounds, round 0 gets 2^2=4, round
				// 1 gets 2 and round 2 gets 1, so m_DeskCount sums to 7.
				m_Rounds[i].m_DeskCount = (uint)(Math.Pow(2, (double)(m_RoundCount - 1) - i));
				m_Rounds[i].m_Desks = new DeskInfo[m_Rounds[i].m_DeskCount];
				m_DeskCount += m_Rounds[i].m_DeskCount;
			}

			// 初始化场次
			m_DeskPointerArray = new DeskInfo[m_DeskCount];
			ushort deskIndex = 0;
			for (i = 0; i < m_RoundCount; ++i)
			{
				uint j;
				for (j = 0; j < m_Rounds[i].m_DeskCount; ++j)
				{
					m_Rounds[i].m_Desks[j] = new DeskInfo();
					m_Rounds[i].m_Desks[j].m_MatchRoom= this;
					m_Rounds[i].m_Desks[j].m_RoundIndex = (ushort)i;
					// Numbering runs across rounds in order, so desks 0-3 are round 0, 4-5 are
					// round 1 and 6 is the final; m_Index is also the desk's slot in
					// m_DeskPointerArray.
					m_Rounds[i].m_Desks[j].m_Index = deskIndex;
					m_DeskPointerArray[deskIndex] = m_Rounds[i].m_Desks[j];
					++deskIndex;
				}
			}
		}

		// 用户数量
		public uint m_PlayerCount = 8;
		// 比赛总共轮数
		public uint m_RoundCount = 3;

		// 总共场数
		public uint m_DeskCount = 7;

		// 比赛结束
		public bool m_IsFinish;


		// 比赛ID
		public uint m_MatchId;
		// 比赛类别
		public ESceneType m_SceneType;

		// 用户表
		public DeskPlayerInfo[] m_Players;
		// 轮次表
		public RoundInfo[] m_Rounds;

		/// <summary>
		/// Flat view of the same DeskInfo objects held in m_Rounds, indexed by m_Index.
		/// </summary>
		public DeskInfo[] m_DeskPointerArray;

		public uint m_BeginTime;
		public uint m_EndTime;

		// 获得玩家序号
		public int GetPlayerNo(ulong playerId)
		{
			// Scans only the first m_PlayerCount slots; the first matching id wins, and -1 means
			// the id is not in this match.
			for (int i = 0; i < m_PlayerCount; ++i)
			{
				if (m_Players[i].m_PlayerId == playerId)
				{
					return i;
				}
			}

			return -1;
		}

		// 玩家是否进入了本轮比赛
		// return true 进入本场比赛, false 比赛结束，淘汰
		public bool IsPlayerStillInMatchByNo(int playerNo)
		{
			if (playerNo < 0 || playerNo >= m_PlayerCount)
				return false;

			// The Finish test relies on EDeskStatus ordering: any status at or past Finish counts
			// as out.
			if (m_Players[playerNo].m_DeskInfo == null ||
			    m_Players[playerNo].m_DeskInfo.m_Status >= EDeskStatus.Finish)
				return false;

			var playerIndexOfDesk =
				m_Players[playerNo].m_DeskInfo.GetPlayerIndexOfDeskByPlayerNo(playerNo);
			// A player not found in the desk's slots is still treated as in the match; only a
			// Giveup flag on their slot removes them.
			if (playerIndexOfDesk >= 0 &&
			    m_Players[playerNo].m_DeskInfo.HasDeskPlayerStatus(playerIndexOfDesk, EDeskPlayerStatus.Giveup))
				return false;
			return true;
		}

		///////////// 网络 报文
		public void ParseStream(Packet packet)
		{
			m_SceneType = (ESceneType)packet.ReadUint();
			m_MatchId = packet.ReadUint();
			m_IsFinish = (1 == packet.ReadUInt16());
			m_BeginTime = packet.ReadUint();
			m_EndTime = packet.ReadUint();
			// The player count can only be lowered to at most the allocated slots; a larger count
			// stops parsing before any player or round data is read, leaving the old values.
			var playerCount = (uint)packet.ReadUInt16();
			if (playerCount > m_Players.Length)
				return;
			m_PlayerCount = playerCount;

			// 比赛站位信息
			for (int i = 0; i < m_PlayerCount; ++i)
			{
				m_Players[i].ParseStream(packet);
				short deskIndex = packet.ReadInt16();
				// A negative or out-of-range desk index leaves the player's previous desk link
				// unchanged, but the entry is still consumed from the packet.
				if (deskIndex >= 0 && deskIndex < m_DeskPointerArray.Length)
					m_Players[i].m_DeskInfo = m_DeskPointerArray[deskIndex];
			}


			// 比赛界面信息  比赛的轮数
			var roundCount = packet.ReadUInt16();
			// Round data is read only into the rounds built by the constructor; m_DeskCount and
			// the desk arrays are not resized here.
			if (roundCount > m_Rounds.Length)
				return;
			m_RoundCount = roundCount;
			for (int i = 0; i < m_RoundCount; ++i)
			{
				m_Rounds[i].ParseStream(packet);
			}
		}

		//场次的2个玩家决定谁开始游戏
		public void OnPacket_MatchDeckReady(Packet packet)
		{
			var deskIndex = packet.ReadUInt16();
			// Rejecting the desk index returns before the player number and status are read.
			if (deskIndex >= m_DeskCount)
				return;

			var deskInfo = m_DeskPointerArray[deskIndex];
			// ============ Desk2
			var playerNo = packet.ReadInt16();
			var playerIndexOfDesk = deskInfo.GetPlayerIndexOfDeskByPlayerNo(playerNo);
			if (playerIndexOfDesk < 0)
				return;

			var deskStatus = packet.ReadUint();
			// The status read replaces the player's whole status value on that desk rather than
			// adding a flag.
			deskInfo.m_PlayerStatus[playerIndexOfDesk] = (EDeskPlayerStatus) deskStatus;
			var matchRoomUi = MatchRoomUI.GetUIByMatch(this);
			if (null != matchRoomUi)
			{
				matchRoomUi.UpdateDeskCell(deskInfo);
				matchRoomUi.UpdateUIByStatus();
            }
			LogUtil.Log("OnPacket_MatchDeckReady Desk"+deskIndex+" No."+playerNo+" DeskPlayerStatus="+deskStatus);
			// ============ End
		}

		//场次的2个玩家决定谁开始游戏
		public void OnPacket_MatchDeckCancelReady(Packet packet)
		{
			var deskIndex = packet.ReadUInt16();
			if (deskIndex >= m_DeskCount)
				return;

			var deskInfo = m_DeskPointerArray[deskIndex];
			// ============ Desk2
			var playerNo =  packet.ReadInt16();
			var playerIndexOfDesk = deskInfo.GetPlayerIndexOfDeskByPlayerNo(playerNo);
			if (playerIndexOfDesk < 0)
				return;

			var deskStatus = packet.ReadUint();
			deskInfo.m_PlayerStatus[playerIndexOfDesk] = (EDeskPlayerStatus) deskStatus;
			var matchRoomUi = MatchRoomUI.GetUIByMatch(this);
			if (null != matchRoomUi)
			{
				matchRoomUi.UpdateDeskCell(deskInfo);
				matchRoomUi.UpdateUIByStatus();
			}
			LogUtil.Log("OnPacket_MatchDeckCancelReady Desk"+deskIndex+" No."+playerNo+" DeskPlayerStatus="+deskStatus);
			// ============ End
		}
		
		// 得到场次信息
		public void OnPacket_MatchRoomDeskData(Packet packet)
		{
			//场次
			var deskIndex = packet.ReadUInt16();
			if (deskIndex >= m_DeskCount)
				return;

			var deskInfo = m_DeskPointerArray[deskIndex];
			deskInfo.ParseStream(packet);

			var matchRoomUi = MatchRoomUI.GetUIByMatch(this);
			if (null != matchRoomUi)
			{
				matchRoomUi.UpdateDeskCell(deskInfo);
				matchRoomUi.UpdateUIByStatus();
            }
			LogUtil.Log("OnPacket_MatchRoomDeskData Desk" + deskIndex);
		}

		// 决出冠亚军
		public void OnPacket_MatchRoomFinish(Packet packet)
		{
			// Only the end time is stored; the two placing player numbers are read just for the
			// log line.
			m_EndTime = packet.ReadUint();
			var playerNoFirst = packet.ReadInt16();
			var playerNoSecond = packet.ReadInt16();

			var matchRoomUi = MatchRoomUI.GetUIByMatch(this);
			if (null != matchRoomUi)
			{
				matchRoomUi.UpdateUI();
			}
			LogUtil.Log("OnPacket_MatchRoomFinish First:No."+playerNoFirst + " Second:No." + playerNoSecond);
		}

		// 淘汰并更新场次信息
		public void OnPacket_MatchRoomToNextDesk(Packet packet)
		{
			var playerNo = packet.ReadInt16();
			var deskIndexOld = packet.ReadUInt16();
			var deskIndex = packet.ReadUInt16();
			// All three fields are read before any check, and both the live count and the array
			// length bound the indexes; the old desk index only appears in the log.
			if (playerNo < 0 || playerNo >= m_PlayerCount || playerNo >= m_Players.Length)
				return;
			if (deskIndex >= m_DeskCount || deskIndex >= m_DeskPointerArray.Length)
				return;
			m_Players[playerNo].m_DeskInfo = m_DeskPointerArray[deskIndex];

			var matchRoomUi = MatchRoomUI.GetUIByMatch(this);
			if (null != matchRoomUi)
			{
				matchRoomUi.UpdateDeskCell(m_Players[playerNo].m_DeskInfo);
				matchRoomUi.UpdateUIByStatus();
			}
			LogUtil.Log("OnPacket_MatchRoomToNextDesk No."+playerNo + " Desk" +deskIndexOld+ " -> Desk"+deskIndex);
		}

		///////////// 输出调试信息
		public void DebugLog()
		{
			string playersInfo = "";
			for (int i = 0; i < m_PlayerCount; ++i)
			{
				var player = m_Players[i];
				playersInfo += "No." + i + ":" + player.m_PlayerName + " ";
			}
			LogUtil.Log("(------------------MatchRoom::DebugLog BEGIN MatchId=" + m_MatchId + " SceneType=" + m_SceneType + " m_IsFinish =" + m_IsFinish);
			// 用户
			LogUtil.Log(playersInfo);

			// 时间进度
			for (int i = 0; i < m_RoundCount; ++i)
			{
				LogUtil.Log("--------Round" + i + "--------");
				
				var round = m_Rounds[i];

				for (int j = 0; j < round.m_DeskCount; ++j)
				{
					var desk = round.m_Desks[j];
					LogUtil.Log("------Desk" + desk.m_Index + " m_Status=" + desk.m_Status + "------");

					// Each desk is logged as two player slots, indexes 0 and 1.
					LogUtil.LogFormat("players={0},{1} scores={2},{3} status={4},{5}",
						desk.m_PlayerNos[0], desk.m_PlayerNos[1],
						desk.m_Scores[0], desk.m_Scores[1],
						desk.m_PlayerStatus[0].ToString(), desk.m_PlayerStatus[1].ToString());
					LogUtil.Log(" ");
				}
				LogUtil.Log(" ");
			}

			LogUtil.Log("------------------MatchRoom::DebugLog END " + m_MatchId + "----------------------");
		}
	};
}
