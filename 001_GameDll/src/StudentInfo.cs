/*
 * Student record: parses id, state, op time and ladder wins, then player info, in this order, plus
 * a graduation-tip flag.
 */
using UnityEngine;

namespace GameDll
{
public class StudentInfo : Friend
{
    public bool m_HasGraduationTip = false;
    public void ParseStudentStream(Packet packet)
    {
        ParseStudent(packet);
        ParsePlayerInfo(packet);
    }

    public void ParseStudent(Packet packet)
    {
        m_Id = packet.ReadUint64();
        m_FriendState = packet.ReadUInt16();
        m_OpTime = packet.ReadUint();
        m_LadderWinCount = packet.ReadUInt16();
    }
}
}
