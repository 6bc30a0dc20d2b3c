/*
 * Stores the client's mail. EmailData reads one mail from a packet and, when the attachment flag
 * is set, decodes attachment items from its data string. Mail registers handlers that add, replace
 * and delete mails in a Hashtable keyed by the uint mail id. Its queries pick out system
 * compensation mails. GetAttachment sends a claim request and drops a compensation mail locally
 * once the send reports success.
 */
using System;
using GamePlugin;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GameDll
{
    public class   EmailData
    {
        public uint m_EmailId;                                //邮件电子邮件的唯一ID
        public ulong m_PlayerId;                                   //接收邮件的玩家ID
        public ulong m_SenderId;                                   //发送邮件的玩家ID
        public string m_SenderName;                                 //发送邮件的玩家名字
        public EEmailType m_EmailType;                                    //邮件类型
        public uint m_EmailFlag;                              //邮件状态
        public uint m_CreateTime;                             //这封邮件的创建时间
        public string m_Email_Data;                    //信息附带的数据
        public string m_Content;
        public List<MultiItemData> m_AttachmentItemList;    //附件物品

        public EmailData()
        {
            Init();
        }

        private void Init()
        {
            m_EmailId = 0;
            m_PlayerId = m_SenderId = 0;
            m_EmailType = EEmailType.None;
            m_EmailFlag = 0;
            m_CreateTime = 0;
            m_AttachmentItemList = new List<MultiItemData>();
        }

        public bool HasEmailFlag(EEmailFlag emailFlag)
        {
            // Bit test: true if any bit of emailFlag is set in m_EmailFlag.
            return (m_EmailFlag & (uint)emailFlag) != 0;
        }

        public void ParseStream(Packet packet)
        {
            // Read order must match the stream exactly; a mismatch misaligns every later mail in
            // the same packet.
            m_EmailId = packet.ReadUint();
            m_SenderId = packet.ReadUint64();
            m_SenderName = packet.ReadString();
            m_EmailType = (EEmailType)packet.ReadUint();
            m_EmailFlag = packet.ReadUint();
            m_CreateTime = packet.ReadUint();
            m_Email_Data = packet.ReadString();
            m_Content = packet.ReadString();

            if (HasEmailFlag(EEmailFlag.HasAttachment))
            {
                // Entries look like id,sub,count joined by '|', so "101,0,5|36000,7,1" yields two
                // items. Entries without exactly three fields are skipped. A non-numeric field
                // makes Convert throw.
                string[] attachments = m_Email_Data.Split('|');
                foreach (string attachment in attachments)
                {
                    string[] items = attachment.Split(',');
                    if (items.Length == 3)
                    {
                        MultiItemData itemData = new MultiItemData();
                        itemData.m_ItemId = System.Convert.ToUInt16(items[0]);
                        itemData.m_SubId = System.Convert.ToUInt16(items[1]);
                        itemData.m_ItemCount = System.Convert.ToUInt32(items[2]);

                        m_AttachmentItemList.Add(itemData);
                    }
                }
            }
        }
    }

    //邮件
    public class   Mail
    {
        private const ushort SC_AddMail = 2528;
        private const ushort SC_DelMail = 2529;
        private const ushort CS_GetMailAttachment = 2532;

        /// <summary>
        /// Mail id, a boxed uint, mapped to its EmailData.
        /// </summary>
        public System.Collections.Hashtable m_MailDatas = new System.Collections.Hashtable();
        /// <summary>
        /// Result buffer reused by every GetCompensateMailList call.
        /// </summary>
        public List<EmailData> m_MailDataList = new List<EmailData>();

        public void Register()
        {
            NetFramework netFramework = NetFramework.GetInstance();
            netFramework.RegisterPacket(SC_AddMail, OnPacket_AddMail);
            netFramework.RegisterPacket(SC_DelMail, OnPacket_DelMail);
        }

        public void OnPacket_AddMail(Packet packet)
        {
            uint count = packet.ReadUint();
            for (uint i = 0; i < count; ++i)
            {
                EmailData emailData = new EmailData();
                emailData.ParseStream(packet);
                // Remove followed by Add replaces a mail with the same id; Add alone would throw
                // on a duplicate key.
                m_MailDatas.Remove(emailData.m_EmailId);
                m_MailDatas.Add(emailData.m_EmailId, emailData);
            }
        }

        public void OnPacket_DelMail(Packet packet)
        {
            uint mailId = packet.ReadUint();
            // Removing an unknown id does nothing.
            m_MailDatas.Remove(mailId);
        }

        //是否有补偿邮件
        public bool HasCompensateMail()
        {
            foreach (uint mailId in m_MailDatas.Keys)
            {
                if (((EmailData)m_MailDatas[mailId]).m_EmailType == EEmailType.SysCompensate)
                {
                    return true;
                }
            }
            return false;
        }

        public List<EmailData> GetCompensateMailList()
        {
            // The shared list is cleared and refilled on each call, so a list returned earlier
            // changes with the next call.
            m_MailDataList.Clear();
            foreach (uint mailId in m_MailDatas.Keys)
            {
                if (((EmailData)m_MailDatas[mailId]).m_EmailType == EEmailType.SysCompensate)
                {
                    m_MailDataList.Add((EmailData)m_MailDatas[mailId]);
                }
            }
            return m_MailDataList;
        }

        //领取附件
        public void GetAttachment(uint mailId)
        {
            ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
            conn.BeginWritePacket(CS_GetMailAttachment).Write(mailId);
            // A mail is only removed locally if EndPacket returns true and the mail is a
            // compensation mail. Other mails stay until a delete packet arrives.
            if (conn.EndPacket() && m_MailDatas.ContainsKey(mailId)
                && ((EmailData)m_MailDatas[mailId]).m_EmailType == EEmailType.SysCompensate)
            {
                m_MailDatas.Remove(mailId);
            }
        }
    }
}
