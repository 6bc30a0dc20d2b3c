/*
 * Holds a replay's summary read from a network packet: scene type, replay id, winner index and the
 * two fighters.
 */
using System;
using GamePlugin;
namespace GameDll
{
    public class ReplayShowInfo
    {
        public ESceneType m_SceneType;
        public UInt64 m_ReplayId;
        public int m_WinnerIndex = -1;
        public FighterInfo[] m_FighterInfos = new FighterInfo[2];

        public ReplayShowInfo()
        {

        }

        public void ParseStream(Packet packet)
        {
            m_SceneType = (ESceneType)packet.ReadUint();
            m_ReplayId = packet.ReadUint64();
            // Read as a signed 16-bit value, so -1 can arrive here; the field also stays -1 until
            // parsing.
            m_WinnerIndex = (int)packet.ReadInt16();
            // The read order must match the sender: for each fighter, id, name, hero id, then
            // color.
            for (int i = 0; i < 2; ++i)
            {
                m_FighterInfos[i] = new FighterInfo();
                m_FighterInfos[i].m_PlayerId = packet.ReadUint64();
                m_FighterInfos[i].m_PlayerName = packet.ReadString();
                m_FighterInfos[i].m_DeckHeroId = packet.ReadUInt16();
                m_FighterInfos[i].m_DeckColor = packet.ReadUInt16();
            }
        }
    }
}
