/*
 * Tracks a two-player ban/pick room driven by server packets. OnPacket_StartBan fills slot 0 with
 * the local Player and slot 1 with the opponent from the packet, then reads each side's submitted
 * deck colors and its ban, pick and win indexes. Ban, pick and room-state packets then update
 * BanPickData entries and refresh the BanPick UI. OnUpdate counts the phase timer down each frame,
 * and OnPacket_BanPickFinish clears the room and closes the UI. In BanPickData, -1 means nothing
 * chosen.
 */
using UnityEngine;
using System;

namespace GameDll
{
    public class BanPickData
    {
        public BanPickData()
        {
            Reset();
        }

        /// <summary>
        /// Sets colors to 0 and the ban, pick and all three win indexes to -1. The constructor can
        /// call this because field initializers create the arrays before the constructor body runs,
        /// even though the fields are declared below.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < m_SubmitDeckColors.Length; i++)
            {
                m_SubmitDeckColors[i] = 0;
            }
            m_BanIndex = -1;
            m_PickIndex = -1;
            for (int i = 0; i < m_WinIndexs.Length; i++)
            {
                m_WinIndexs[i] = -1;
            }
        }
        /// <summary>
        /// Holds up to five submitted decks per player. StartBan fills as many as
        /// Const.GetSubmitDeckCount returns, and a count above five would overrun this array.
        /// </summary>
        public ushort[] m_SubmitDeckColors = new ushort[5];
        public short m_BanIndex;
        public short m_PickIndex;
        /// <summary>
        /// Three slots of submitted-deck indexes, each -1 when empty.
        /// </summary>
        public short[] m_WinIndexs = new short[3];
    }
    public class BanPickRoom
    {
        /// <summary>
        /// One loop fills both arrays, relying on m_PlayerInfos and m_Datas both having length two.
        /// </summary>
        public BanPickRoom()
        {
            for (int i = 0; i < m_Datas.Length; i++)
            {
                m_PlayerInfos[i] = new FighterBaseInfo();
                m_Datas[i] = new BanPickData();
            }
        }

        public void Register()
        {
            NetFramework framework = NetFramework.GetInstance();
            framework.RegisterPacket(2110, OnPacket_StartBan);
            framework.RegisterPacket(2111, OnPacket_Ban);
            framework.RegisterPacket(2112, OnPacket_Pick);
            framework.RegisterPacket(2113, OnPacket_BanPickRoomState);
            framework.RegisterPacket(2114, OnPacket_BanPickFinish);
        }

        /// <summary>
        /// Returns 0 for the local player, 1 for the opponent and -1 for an id in neither slot; the
        /// packet handlers skip their update on -1.
        /// </summary>
        public int GetPlayerIndex(UInt64 playerId)
        {
            for (int i = 0; i < 2; i++)
            {
                if (m_PlayerInfos[i].m_PlayerId == playerId)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// A negative ban index never matches, so an unset ban of -1 does not mark a deck index of
        /// -1 as banned.
        /// </summary>
        public bool IsBan(int playerIndex, short submitDeckIndex)
        {
            short banIndex = m_Datas[playerIndex].m_BanIndex;
            if (banIndex >= 0 && banIndex == submitDeckIndex)
            {
                return true;
            }
            return false;
        }

        public bool IsPick(int playerIndex, short submitDeckIndex)
        {
            if (submitDeckIndex >= 0)
            {
                if (m_Datas[playerIndex].m_PickIndex == submitDeckIndex)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True if any of the three win slots equals a non-negative submitDeckIndex. A negative
        /// index always gives false, so empty -1 slots never match.
        /// </summary>
        public bool IsWin(int playerIndex, short submitDeckIndex)
        {
            for (int i = 0; i < m_Datas[playerIndex].m_WinIndexs.Length; i++)
            {
                if (submitDeckIndex >= 0)
                {
                    if (m_Datas[playerIndex].m_WinIndexs[i] == submitDeckIndex)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Counts down only while the room is active. For example, 0.5 left and a 0.7 frame gives
        /// -0.2, which is clamped to 0.
        /// </summary>
        public void OnUpdate()
        {
            if (m_State != EBanPickState.None)
            {
                if (m_LeftTime > 0)
                {
                    m_LeftTime -= Time.deltaTime;
                    if (m_LeftTime < 0)
                    {
                        m_LeftTime = 0;
                    }
                }
            }
        }

        public void OnPacket_StartBan(Packet packet)
        {
            LogUtil.Log("OnPacket_StartBan");
            m_RoomId = packet.ReadUint();
            m_SceneType = (ESceneType)packet.ReadUint();
            m_BanPickType = (EBanPickType)packet.ReadUint();
            m_State = (EBanPickState)packet.ReadUint();
            // Arrives as an integer and is kept as float so OnUpdate can subtract frame times in
            // seconds.
            m_LeftTime = packet.ReadUint();
            m_PlayerInfos[0].m_PlayerId = Player.GetLocalPlayer().m_EntityId;
            m_PlayerInfos[0].m_PlayerName = Player.GetLocalPlayer().m_EntityName;
            m_PlayerInfos[0].m_HeadIcon = Player.GetLocalPlayer().m_IconID;
            m_PlayerInfos[0].m_Sex = Player.GetLocalPlayer().m_Sex;
            m_PlayerInfos[0].m_LadderLvl = (ushort)Player.GetLocalPlayer().GetLadderLvl();
            m_PlayerInfos[0].m_LadderStar = Player.GetLocalPlayer().GetLadderStar();
            m_PlayerInfos[1].ParseStream(packet);
            // For side 0 and then side 1, reads the deck colors, ban index, pick index and three
            // win indexes in that order.
            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < Const.GetSubmitDeckCount(m_BanPickType); j++)
                {
                    m_Datas[i].m_SubmitDeckColors[j] = packet.ReadUInt16();
                }
                m_Datas[i].m_BanIndex = packet.ReadInt16();
                m_Datas[i].m_PickIndex = packet.ReadInt16();
                for (int j = 0; j < 3; j++)
                {
                    m_Datas[i].m_WinIndexs[j] = packet.ReadInt16();
                }
            }
            // Closing before opening replaces any open BanPick UI with one opened with this room
            // as its argument. The call below then refuses and closes any pending deck-assist
            // request box.
            UiMgr.GetInstance().CloseUi(EUiTag.BanPick);
            UiOpenOptionAndStyle option = UiOpenOptionAndStyle.CreateStyleWithArg(UiOpenOptionAndStyle.OPEN_FULL_SCENE_L1, this);
            UiMgr.GetInstance().OpenUi(EUiTag.BanPick, option);
            Player.GetLocalPlayer().m_DeckAssist.CloseExistMsgBox(0ul);
            LogUtil.Log("OnPacket_StartBan m_RoomId=" + this.m_RoomId + " Opponent=" + m_PlayerInfos[1].m_PlayerName);
        }

        public void OnPacket_Ban(Packet packet)
        {
            LogUtil.Log("OnPacket_Ban");
            UInt32 result = packet.ReadUint();
            UInt64 playerId = packet.ReadUint64();
            short banIndex = packet.ReadInt16();
            if (result == (UInt32)EBanPickError.None)
            {
                int playerIndex = GetPlayerIndex(playerId);
                if (playerIndex >= 0)
                {
                    // A ban lands on the other side: (i+1)&1 maps 0 to 1 and 1 to 0, so a ban sent
                    // by the local player marks one of the opponent's decks. Only that side is
                    // redrawn.
                    m_Datas[(playerIndex + 1) & 1].m_BanIndex = banIndex;
                    BanPickUI banPickUi = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.BanPick) as BanPickUI;
                    if ((banPickUi != null))
                    {
                        banPickUi.UpdateDecks((playerIndex + 1) & 1);
                        banPickUi.UpdateTip();
                    }
                    LogUtil.Log("OnPacket_Ban player=" + m_PlayerInfos[(playerIndex + 1) & 1].m_PlayerName + " banIndex=" + banIndex);
                }
            }
            else
            {
                // A nonzero result selects localized text by appending the code to the key; for
                // example, result 3 reads BanError_3.
                MessageBox.ShowUpTipString(Util.GetString("BanError_" + result), true, 0);
            }
        }

        public void OnPacket_Pick(Packet packet)
        {
            LogUtil.Log("OnPacket_Pick");
            UInt32 result = packet.ReadUint();
            UInt64 playerId = packet.ReadUint64();
            short pickIndex = packet.ReadInt16();
            if (result == (UInt32)EBanPickError.None)
            {
                int playerIndex = GetPlayerIndex(playerId);
                if (playerIndex >= 0)
                {
                    // Unlike a ban, a pick is stored on the picking player's own data.
                    m_Datas[playerIndex].m_PickIndex = pickIndex;
                    BanPickUI banPickUi = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.BanPick) as BanPickUI;
                    if ((banPickUi != null))
                    {
                        banPickUi.UpdateDecks(playerIndex);
                        banPickUi.UpdateTip();
                    }
                    LogUtil.Log("OnPacket_Ban player=" + m_PlayerInfos[playerIndex].m_PlayerName + " pickIndex=" + pickIndex);
                }
            }
            else
            {
                MessageBox.ShowUpTipString(Util.GetString("PickError_" + result), true, 0);
            }
        }

        public void OnPacket_BanPickRoomState(Packet packet)
        {
            LogUtil.Log("OnPacket_BanPickRoomState");
            m_State = (EBanPickState)packet.ReadUint();
            m_LeftTime = packet.ReadUint();
            BanPickUI banPickUi = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.BanPick) as BanPickUI;
            if ((banPickUi != null))
            {
                // Both sides' decks and the tip are redrawn after the new state and timer are set.
                banPickUi.UpdateDecks(0);
                banPickUi.UpdateDecks(1);
                banPickUi.UpdateTip();
            }
            LogUtil.Log("OnPacket_BanPickRoomState m_State=" + m_State + " m_LeftTime=" + (int)m_LeftTime);
        }

        /// <summary>
        /// Clears the room id, type, state, timer and both sides' ban/pick data, then closes the
        /// UI. m_PlayerInfos keep their values until the next StartBan overwrites them.
        /// </summary>
        public void OnPacket_BanPickFinish(Packet packet)
        {
            LogUtil.Log("OnPacket_BanPickFinish");
            m_RoomId = 0;
            m_SceneType = ESceneType.None;
            m_BanPickType = EBanPickType.None;
            m_State = EBanPickState.None;
            m_LeftTime = 0;
            for (int i = 0; i < m_Datas.Length; i++)
            {
                m_Datas[i].Reset();
            }
            UiMgr.GetInstance().CloseUi(EUiTag.BanPick);
            LogUtil.Log("OnPacket_BanPickFinish");
        }

        public uint m_RoomId;
        public ESceneType m_SceneType;
        public EBanPickType m_BanPickType;
        public EBanPickState m_State;
        /// <summary>
        /// Remaining phase time in seconds, counted down by OnUpdate.
        /// </summary>
        public float m_LeftTime;
        /// <summary>
        /// Index 0 is the local player and index 1 the opponent; m_Datas uses the same indexing.
        /// </summary>
        public FighterBaseInfo[] m_PlayerInfos = new FighterBaseInfo[2];
        public BanPickData[] m_Datas = new BanPickData[2];
    }
}
