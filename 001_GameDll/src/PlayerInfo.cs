/*
 * Holds one player's profile and fills it from a network Packet. Fields are read in a fixed
 * sequence, which must match the order the sender wrote them. ParseStreamTeacher wraps
 * ParseStreamDetail, which either calls ParsePlayerInfo for the full form or reads a reduced form
 * when the leading flag is not 1. Each parser stops reading when the name it reads is empty.
 * IsAIPlayer and GetPlayerFrequency derive answers from the parsed id, creation time and login-day
 * count.
 */
using System;
using System.Collections;
using System.Net.Sockets;

namespace GameDll
{
    /// <summary>
    /// 玩家信息（基本信息和详细信息）
    /// </summary>
    public class PlayerInfo
    {        
        public ulong    m_Id { get; set; }                  //玩家账号ID
        public string   m_Name { get; set; }                //角色名称
        public UInt16   m_Sex { get; set; }                 //性别
        public uint     m_Icon { get; set; }                //图标
        public UInt16   m_Lv { get; set; }                  //等级
        public UInt16   m_Online { get; set; }              //是否在线
        public UInt32   m_LogoutTime { get; set; }          //下线时间
        public UInt16   m_LadderLvl { get; set; }           //天梯等级(不显示的，就是初始化为0)
        public UInt16   m_LadderStar { get; set; }          //天梯星
        public UInt16   m_MaxLadderLvl { get; set; }        //天梯最高等级(不显示的，就是初始化为0)
        public ulong    m_PlayerStatus { get; set; }        //玩家状态
        public uint     m_PlayerSetting { get; set; }       //玩家设置
        public uint     m_TotalLadderWinCount { get; set; } //天梯胜利数
        public uint     m_TotalNowWinCount { get; set; }    //realTime胜利数
        public uint     m_TotalNow8WinCount { get; set; }   //now8胜利数
        /// <summary>
        /// Stays null until ParseStreamDetail reads the full form. It then holds boxed ushort
        /// values.
        /// </summary>
        public ArrayList m_Achievement { get; set; }        //成就列表
        public uint     m_CreateTime { get; set; }          //角色创建时间
        public string   m_DescStr { get; set; }             //个人描述，需要详情信息
        public string   m_TimeStr { get; set; }             //上线时间描述，需要详情信息
        public uint     m_LoginDayCount { get; set; }       //最近登录天数，需要详情信息
        public ushort m_NpcId;
        public int m_BlueLevel;
        public string m_TeacherName = "";
        /// <summary>
        /// Set from the first value of a detail packet.
        /// </summary>
        public UInt16 m_isShowAllInfo = 1;          // 0 表示不能显示详细的区域信息， 默认是1
        public UInt16 m_LadderWinCount;

        /// <summary>
        /// The level starts at 1; every other number starts at 0 and every string starts empty.
        /// </summary>
        public PlayerInfo()
        {
            m_Id = 0;
            m_Name = "";
            m_Sex = 0;
            m_Icon = 0;
            m_Lv = 1;
            m_Online = 0;
            m_LogoutTime = 0;
            m_LadderLvl = 0;
            m_LadderStar = 0;
            m_MaxLadderLvl = 0;
            m_PlayerStatus = 0;
            m_PlayerSetting = 0;
            m_TotalLadderWinCount = 0;
            m_TotalNowWinCount = 0;
            m_TotalNow8WinCount = 0;
            m_CreateTime = 0;
            m_DescStr = "";
            m_TimeStr = "";
            m_LoginDayCount = 0;
        }

        // 好友基本信息
        public void ParsePlayerInfo(Packet packet)    
        {
            // An empty name ends parsing, so the fields after it keep their earlier values and are
            // not consumed from the packet.
            m_Name = packet.ReadString();
            if (m_Name == "")
                return;

            m_Sex = packet.ReadUInt16();
            m_Icon = packet.ReadUint();
            m_Lv = packet.ReadUInt16();
            m_Online = packet.ReadUInt16();                  

            m_LadderLvl = packet.ReadUInt16();
            m_LadderStar = packet.ReadUInt16();
            m_MaxLadderLvl = packet.ReadUInt16();

            // An online player carries an 8-byte status, and an offline one carries a 4-byte
            // logout time. The other field is left unchanged.
            if (m_Online == 1)
            {
                m_PlayerStatus = packet.ReadUint64();
            }
            else
            {
                m_LogoutTime = packet.ReadUint();
            }

            m_PlayerSetting = packet.ReadUint();
            m_CreateTime = packet.ReadUint();
            m_LoginDayCount = packet.ReadUint();
			m_TeacherName = packet.ReadString();
        }  
 
        /// <summary>
        /// Reads the flag and the id, then one of two layouts. For flag 1 it reads the full
        /// profile, three win totals, and a ushort count followed by that many ushort achievement
        /// ids. For any other flag it reads a reduced profile, which lacks star, status, logout
        /// time and the fields after them.
        /// </summary>
        public void ParseStreamDetail(Packet packet)
        {
            m_isShowAllInfo = packet.ReadUInt16();
            m_Id = packet.ReadUint64();
            if (m_isShowAllInfo == 1)
            {
                ParsePlayerInfo(packet);
                // Stops before the win counts when ParsePlayerInfo found an empty name.
                if (m_Name == "")
                    return;
                m_TotalLadderWinCount = packet.ReadUint();
                m_TotalNowWinCount = packet.ReadUint();
                m_TotalNow8WinCount = packet.ReadUint();

                ushort achievementSize = packet.ReadUInt16();
                m_Achievement = new ArrayList();
                for (int i = 0; i < achievementSize; i++)
                {
                    ushort achievement = packet.ReadUInt16();
                    m_Achievement.Add(achievement);
                }
            }
            else
            {
                // 屏蔽的基础信息
                m_Name = packet.ReadString();
                if (m_Name == "")
                    return;
                m_Sex = packet.ReadUInt16();
                m_Icon = packet.ReadUint();
                m_Lv = packet.ReadUInt16();
                m_Online = packet.ReadUInt16();

                m_LadderLvl = packet.ReadUInt16();
                // Unlike ParsePlayerInfo, this layout has no LadderStar between the two ladder
                // levels.
                m_MaxLadderLvl = packet.ReadUInt16();
            }
        }

        /// <summary>
        /// 解析师傅流信息
        /// </summary>
        public void ParseStreamTeacher(Packet packet)
        {
            // The description and time strings follow whatever ParseStreamDetail consumed, so both
            // layouts must end where these strings begin.
            ParseStreamDetail(packet);
            m_DescStr = packet.ReadString();
            m_TimeStr = packet.ReadString();
        }

        public bool IsAIPlayer()
        {
            // Only ids strictly greater than 10000000000 count as AI.
            return m_Id > 10000000000;
        }

        /// <summary>
        /// 玩家活跃度
        /// </summary>
        public string GetPlayerFrequency()
        {
            // Uses unsigned arithmetic: half the time elapsed since creation is compared with the
            // login-day count converted at 24*3600 per day. For example, an elapsed 864000 halves
            // to 432000, and 5 login days also give 432000; since that is not greater, the result
            // is the active label.
            uint hoursDiff = (Util.GetNowTime() - m_CreateTime) / 2;
            uint totalLoginHour = m_LoginDayCount * 24 * 3600;

            // Equality counts as active. Anything larger returns the other label.
            if (hoursDiff <= totalLoginHour)
            {
                return "活跃";
            }
            else
            {
                return "一般";
            }
        }
    }
}
