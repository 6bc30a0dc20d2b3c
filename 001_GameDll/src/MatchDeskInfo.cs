/*
 * Holds match table state for two-seat desks. DeskInfo keeps each seat's player number, score and
 * status flags read from a packet, and works out the winner from scores or give-ups.
 * DeskPlayerInfo links a fighter to a desk and seat. RoundInfo fills a round's desks from one
 * packet.
 */
using System;
using UnityEngine;


namespace GameDll
{
    ///////////////////////////
    //桌子上玩家的信息2
    public class   DeskPlayerInfo : FighterBaseInfo
    {
        public DeskInfo m_DeskInfo;         //当前不属于任何桌子
        public short m_PlayerNo = -1; //在牌桌上的序号
    }

    //////////////////////////////////////
    //桌子的信息
    public class   DeskInfo
    {
        public DeskInfo()
        {
            // -1 marks an empty seat, so GetPlayerIndexOfDeskByPlayerNo(-1) finds an empty seat.
            m_PlayerNos[0] = m_PlayerNos[1] = -1;
            m_Scores[0] = m_Scores[1] = 0;
            m_PlayerStatus[0] = m_PlayerStatus[1] = EDeskPlayerStatus.None;
        }

         

        public MatchRoom m_MatchRoom = null; //属于的房间指针
        public System.UInt16 m_Index;                      //在房间内的序号
        public System.UInt16 m_RoundIndex;                 //在本轮比赛中的序号
        public EDeskStatus m_Status;
        public float m_DeckEndTime;  //收到的结束时间
        public System.Int16[] m_PlayerNos = new Int16[2];
        public short[] m_Scores = new Int16[2];
        public EDeskPlayerStatus[] m_PlayerStatus = new EDeskPlayerStatus[2];

        public void ParseStream(Packet packet)
        {
            m_Status = (EDeskStatus)packet.ReadUint();
            uint leftTime = packet.ReadUint();
            // Remaining seconds become an absolute deadline on the realtimeSinceStartup clock. For
            // example, a packet received at 120.5 with 30 left gives 150.5.
            m_DeckEndTime = Time.realtimeSinceStartup + (float)leftTime;
            m_PlayerNos[0] = packet.ReadInt16();
            m_PlayerNos[1] = packet.ReadInt16();
            m_Scores[0] = packet.ReadInt16();
            m_Scores[1] = packet.ReadInt16();
            m_PlayerStatus[0] = (EDeskPlayerStatus)packet.ReadUint();
            m_PlayerStatus[1] = (EDeskPlayerStatus)packet.ReadUint();
        }

        /// <summary>
        /// 通过玩家ID查找当前玩家在桌子上的索引
        /// </summary>
        /// <returns></returns>
        public int GetPlayerIndexOfDeskByPlayerNo(int playerNo)
        {
            // Returns 0 or 1 for the seat holding playerNo, checking seat 0 first, or -1 if
            // neither seat holds it.
            for (int i = 0; i < 2; ++i)
            {
                if (m_PlayerNos[i] == playerNo)
                {
                    return i;
                }
            }
            return -1;
        }

        //没找到测返回-1，找到返回玩家ID
        public int GetWinnerNo()
        {
            // Relies on enum order: any status at or past Finish counts as over, and any earlier
            // status returns -1.
            if (m_Status >=EDeskStatus.Finish)
            {
                if (!HasDeskPlayerStatus(0, EDeskPlayerStatus.Giveup) && !HasDeskPlayerStatus(1, EDeskPlayerStatus.Giveup))
                {
                    // With no give-up, the first seat that has reached 2 points wins, seat 0
                    // checked first. Scores of 2 and 1 return seat 0's number; 1 and 1 return -1.
                    if (m_Scores[0] >= 2)
                    {
                        return m_PlayerNos[0];
                    }
                    else if (m_Scores[1] >= 2)
                    {
                        return m_PlayerNos[1];
                    }
                }
                else if (HasDeskPlayerStatus(0, EDeskPlayerStatus.Giveup) && HasDeskPlayerStatus(1, EDeskPlayerStatus.Giveup))
                {
                    ;//two players gived up;
                }
                else
                {
                    // Exactly one seat gave up here, so the other seat's number is returned.
                    if (HasDeskPlayerStatus(0, EDeskPlayerStatus.Giveup))
                    {
                        return m_PlayerNos[1];
                    }
                    if (HasDeskPlayerStatus(1, EDeskPlayerStatus.Giveup))
                    {
                        return m_PlayerNos[0];
                    }
                }

            }
            return -1;
        }

        public bool HasDeskPlayerStatus(int index, EDeskPlayerStatus status)
        {
            // Seat indexes other than 0 and 1 give false instead of an index error. Status is a
            // bit flag, tested with AND.
            return (index >=0 && index<=1)&&(m_PlayerStatus[index] & status)!=0;
        }

        public void AddDeskPlayerStatus(int index, EDeskPlayerStatus status)
        {
            if (index >= 0 && index <= 1)
            {
                // OR adds the flag bits without clearing others. Out-of-range indexes are ignored,
                // as in removal.
                m_PlayerStatus[index] = m_PlayerStatus[index] | status;   
            }
        }

        public void RemoveDeskPlayerStatus(int index, EDeskPlayerStatus status)
        {
            if (index >= 0 && index <= 1)
            {
                m_PlayerStatus[index] = m_PlayerStatus[index] & ~status;
            }
        }

    }


    ////////////////////
    //一轮的桌子情况
    public class   RoundInfo
    {
        public DeskInfo[] m_Desks;     //总共的桌子数
        public uint m_DeskCount;

        public void ParseStream(Packet packet)
        {
            // The count is read as a UInt16 and parsed into existing m_Desks entries, so the array
            // must already hold at least that many non-null desks.
            m_DeskCount = packet.ReadUInt16();
            for (int i = 0; i < m_DeskCount; ++i)
            {
                m_Desks[i].ParseStream(packet);
            }
        }
    }
}
