/*
 * Teacher record: reads the detail stream, then description and time strings.
 */
using UnityEngine;

namespace GameDll
{
public class TeacherInfo : Friend
{
    public void ParseTeacherStream(Packet packet)
    {
        ParseStreamDetail(packet);
        m_DescStr = packet.ReadString();
        m_TimeStr = packet.ReadString();
    }
}
}
