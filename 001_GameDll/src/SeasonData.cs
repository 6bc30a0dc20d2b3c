/*
 * Caches paged leaderboard rows for one season and rank type, filled page by page from server
 * packets, and SeasonList groups such seasons by date. ParseStream records the total and the
 * current page and stores each row under its absolute index, so HasData can tell whether a page
 * still has to be requested.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

namespace GameDll
{
    public class SeasonData
    {
        public ERankType m_RankType = ERankType.CountOfRankList;
        public bool m_IsHistoryData;
        public uint m_SeasonDate;
        public bool m_IsInit;
        public ushort m_TotalCount;
        public int m_PageCount;
        public int m_PageIndex;
        public int m_PageSize = 8;
        /// <summary>
        /// Keys are boxed ushort indices; every lookup passes a ushort, since a boxed int of the
        /// same value would not match.
        /// </summary>
        Hashtable m_RankDatas = new Hashtable();

        public void Clear()
        {
            m_RankDatas.Clear();
            m_TotalCount = 0;
            m_PageCount = 0;
            m_PageIndex = 0;
        }

        /// <summary>
        /// A page counts as loaded when every index in it below m_TotalCount is stored: page size 8
        /// and total 19 make page 2 check 16, 17 and 18. Returns false before the first
        /// ParseStream.
        /// </summary>
        public bool HasData(int pageIndex)
        {
            if (m_IsInit == false)
            {
                return false;
            }

            for (int i = 0; i < m_PageSize; ++i)
            {
                ushort dataIndex = (ushort)(pageIndex * m_PageSize + i);
                if (dataIndex >= m_TotalCount)
                {
                    break;
                }
                if (m_RankDatas.ContainsKey(dataIndex) == false)
                {
                    return false;
                }
            }
            return true;
        }

        public RankData GetData(ushort dataIndex)
        {
            if (m_RankDatas.ContainsKey(dataIndex))
            {
                return (RankData)m_RankDatas[dataIndex];
            }
            return null;
        }

        public void AddData(ushort dataIndex, RankData data)
        {
            m_RankDatas[dataIndex] = data;
        }


        public void ParseStream(Packet packet)
        {
            ushort rankCount = packet.ReadUInt16();
            ushort beginIndex = packet.ReadUInt16();
            ushort num = packet.ReadUInt16();

            m_TotalCount = rankCount;
            m_IsInit = true;
            // Ceiling division: 19 rows at 8 per page gives 3 pages, and beginIndex 16 gives page
            // index 2.
            m_PageCount = (int)Math.Ceiling((double)m_TotalCount / (double)m_PageSize);
            m_PageIndex = beginIndex / m_PageSize;

            for (int i = 0; i < num; ++i)
            {
                ushort dataIndex = (ushort)(beginIndex + i);
                // Rows already stored at this index are reused and overwritten in place.
                RankData data = GetData(dataIndex);
                if (data == null)
                {
                    data = new RankData();
                    AddData(dataIndex, data);
                }

                // Fields are read in a fixed order that must match how the packet was written.
                data.m_PlayerId = packet.ReadUint64();
                data.m_PlayerName = packet.ReadString();
                data.m_HeadIcon = packet.ReadUint();
                data.m_Sex = packet.ReadUInt16();
                data.m_LadderLvl = packet.ReadUInt16();
                data.m_RankNo = packet.ReadUInt16();
                data.m_Data1 = packet.ReadUint();
                data.m_Data2 = packet.ReadUint();
                // Online only when the value is exactly 1.
                data.m_IsOnline = packet.ReadUInt16() == 1;
            }
        }
    }

    public class SeasonList
    {
        public ERankType m_RankType = ERankType.CountOfRankList;
        public int m_SelfRankNo = 0;
        Hashtable m_Seasons = new Hashtable();
        public List<uint> m_SeasonDateList = new List<uint>();

        public SeasonData GetData(uint seasonDate)
        {
            if(m_Seasons.ContainsKey(seasonDate))
            {
                return (SeasonData)m_Seasons[seasonDate];
            }
            return null;
        }

        /// <summary>
        /// Replaces any season with the same date in the table but always appends to
        /// m_SeasonDateList, so adding a date twice lists it twice.
        /// </summary>
        public void AddData(SeasonData seasonData)
        {
            m_Seasons[seasonData.m_SeasonDate] = seasonData;
            m_SeasonDateList.Add(seasonData.m_SeasonDate);
        }
    }
}
