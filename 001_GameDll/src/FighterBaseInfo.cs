/*
 * Holds one fighter's profile as read from a packet; BanPickRoom fills its opponent slot with it.
 */
using System;

namespace GameDll
{
    public class FighterBaseInfo
    {
        public UInt64 m_PlayerId;
        public string m_PlayerName = "";
        public UInt32 m_HeadIcon;
        public UInt16 m_Sex;
        public UInt16 m_LadderLvl;
        public UInt16 m_LadderStar;
        public FighterBaseInfo()
        {

        }

        /// <summary>
        /// Reads in fixed wire order, so the sender must write id, name, icon, sex, ladder level
        /// and star in this order.
        /// </summary>
        public void ParseStream(Packet packet)
        {
            m_PlayerId = packet.ReadUint64();
            m_PlayerName = packet.ReadString();
            m_HeadIcon = packet.ReadUint();
            m_Sex = packet.ReadUInt16();
            m_LadderLvl = packet.ReadUInt16();
            m_LadderStar = packet.ReadUInt16();
        }
    }
}
