/*
 * Hooks the social system-notice and system-broadcast packets into the network framework. The
 * notice handler reads a message id, its string parameters, display time, notice type and tip type
 * in that fixed order. It builds the localized text and sends it to the tips overlay, the system
 * chat channel, or both, according to the notice type.
 */
using System;
using GamePlugin;
using UnityEngine;

namespace GameDll
{
    public class SystemNotice
    {
        /// <summary>
        /// This must run before such packets arrive, or they reach no handler here.
        /// </summary>
        public static void RegisterWorld()
        {
            NetFramework nf = NetFramework.GetInstance();
            nf.RegisterPacket((ushort)ESocialPacket.SystemNotice, new ClientConnection.PacketEventHandler(OnPacket_SystemNotice));
            nf.RegisterPacket((ushort)ESocialPacket.SystemBroadcast, new ClientConnection.PacketEventHandler(OnPacket_SystemBroadcast));
        }

        // System Notice
        public static void OnPacket_SystemNotice(Packet packet)
        {
            string notice = "";

            // Fields are read in wire order, so any change to the packet layout has to be mirrored
            // here, or every later field will be misread.
            String noticeMsgID = packet.ReadString();
            UInt16 count = packet.ReadUInt16();
            // With zero parameters, the message id is looked up without format arguments.
            if (count > 0)
            {
                String[] paras = new String[count];
                for (int i = 0; i < count; i++)
                {
                    paras[i] = packet.ReadString();
                }
                notice = Util.GetString(noticeMsgID, paras);
            }
            else
            {
                notice = Util.GetString(noticeMsgID);
            }

            UInt16 noticeTime = packet.ReadUInt16();
            UInt16 noticeType = packet.ReadUInt16();
            UInt16 type = packet.ReadUInt16();

            // A tip type of 0 suppresses the overlay even for tip notice types. Otherwise the tip
            // type is passed along to AddSystemNotice.
            if (type > 0)
            {
                if (noticeType == (UInt16)ENoticeType.Notice_Tips || noticeType == (UInt16)ENoticeType.Notice_TipsWithChat)
                {
                    TipsCanvas.Instance().AddSystemNotice(notice, noticeTime, type);
                }
            }

            // A chat line is added for TipsWithChat and Chat but not for Tips. This happens
            // regardless of the tip type.
            if (noticeType == (UInt16)ENoticeType.Notice_TipsWithChat || noticeType == (UInt16)ENoticeType.Notice_Chat)
            {
                ChatBox.GetInstance().AddSystemMsg(1, (uint)EChatChannel.EChatChannel_System, notice);
            }
            LogUtil.Log("OnPacket_SystemNotice noticeType=" + " msg=" + notice);
        }

        // System Broadcast
        public static void OnPacket_SystemBroadcast(Packet packet)
        {
        }
    }
}
