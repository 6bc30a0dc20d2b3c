/*
 * Plain record for one ranking row; SeasonData.ParseStream fills every field except m_BlueLevel
 * from a packet.
 */
using UnityEngine;

namespace GameDll
{
    public class RankData
    {
        public ushort m_RankNo;
        public string m_PlayerName = "";
        public ulong m_PlayerId;
        public uint m_HeadIcon;
        public ushort m_Sex;
        public ushort m_LadderLvl;
        public uint m_Data1;
        public uint m_Data2;
        public bool m_IsOnline;
        public uint m_BlueLevel;
    }
}
