/*
 * Holds the identity and ladder rank of a player watching a match, filled from a packet.
 */
namespace GameDll
{
    public class Watcher
    {
        public ulong m_PlayerId;
        public string m_PlayerName = "";
        public uint m_HeadIcon;
        public ushort m_Sex;
        public ushort m_LadderLvl;
        public ushort m_LadderStar;
        public ushort m_WatchFighterIndex;
        public ushort m_WatchOpenHandFlag;
        public Watcher()
        {
        }
        /// <summary>
        /// Reads a ulong id, a string name, a uint icon, then sex, ladder level, ladder star and
        /// the open-hand flag as ushorts; m_WatchFighterIndex is not read here.
        /// </summary>
        public void OnPacket_Data(Packet packet)
        {
            m_PlayerId = packet.ReadUint64();
            m_PlayerName = packet.ReadString();
            m_HeadIcon = packet.ReadUint();
            m_Sex = packet.ReadUInt16();
            m_LadderLvl = packet.ReadUInt16();
            m_LadderStar = packet.ReadUInt16();
            m_WatchOpenHandFlag = packet.ReadUInt16();
        }
    }
}
