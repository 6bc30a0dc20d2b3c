/*
 * Holds one match type's season and lifetime win, loss and streak statistics, filled from a packet
 * by ParseStream, with five generic extra-score slots whose meaning depends on the match type.
 */
namespace GameDll
{
    public class MatchInfo
    {
        public EMatchType m_MatchType;
        public uint m_SeasonDate;
        public uint m_WinStreakCount;
        public uint m_LoseStreakCount;
        public uint m_MaxWinStreakCount;
        public uint m_WinCount;
        public uint m_LoseCount;
        public uint m_TotalWinCount;//历史数据
        public uint m_TotalLoseCount;
        public uint m_ExtraScore1;
        public uint m_ExtraScore2;
        public uint m_ExtraScore3;
        public uint m_ExtraScore4;
        public uint m_ExtraScore5;
        public MatchInfo()
        {
            m_MatchType = EMatchType.PVE;
            m_SeasonDate = 0;
            m_WinCount = 0;
            m_LoseCount = 0;
            m_TotalWinCount = 0;
            m_TotalLoseCount = 0;
            m_WinStreakCount = 0;
            m_LoseStreakCount = 0;
        }
        /// <summary>
        /// Several getters share a slot: champion count, ten-win count and score all read
        /// m_ExtraScore1, and total champion and total ten-win both read m_ExtraScore2. Which name
        /// applies is not checked here.
        /// </summary>
        public uint GetChampionCount()
        {
            return m_ExtraScore1;
        }
        public uint GetTenWinCount()
        {
            return m_ExtraScore1;
        }
        public uint GetScore()
        {
            return m_ExtraScore1;
        }
        public uint GetTotalChampionCount()
        {
            return m_ExtraScore2;
        }
        public uint GetTotalTenWinCount()
        {
            return m_ExtraScore2;
        }
        public uint GetTotalSecondCount()
        {
            return m_ExtraScore3;
        }
        public uint GetTotalThirdCount()
        {
            return m_ExtraScore4;
        }
        public uint GetTotalEntryCount()
        {
            return m_ExtraScore5;
        }
        /// <summary>
        /// Reads thirteen uints in a fixed order that must match the sender: win, loss, win streak,
        /// loss streak, max win streak, season date, total win, total loss, then extra scores 1 to
        /// 5. m_MatchType is not read and keeps its value.
        /// </summary>
        public void ParseStream(Packet packet)
        {
            m_WinCount = packet.ReadUint();
            m_LoseCount = packet.ReadUint();
            m_WinStreakCount = packet.ReadUint();
            m_LoseStreakCount = packet.ReadUint();
            m_MaxWinStreakCount = packet.ReadUint();
            m_SeasonDate = packet.ReadUint();
            m_TotalWinCount = packet.ReadUint();
            m_TotalLoseCount = packet.ReadUint();
            m_ExtraScore1 = packet.ReadUint();
            m_ExtraScore2 = packet.ReadUint();
            m_ExtraScore3 = packet.ReadUint();
            m_ExtraScore4 = packet.ReadUint();
            m_ExtraScore5 = packet.ReadUint();
        }
    }
}
