/*
 * Builds the visual row for one chat message from the "MsgBox" template and holds the small data
 * types the chat panel shares. ChatBox.CreateMsgLab calls Init to clone and size a row, appends
 * title and content through CompLabel, and the layout later calls ActiveMsgBox to size and place
 * it once the content is known. Clear destroys the row and drops its voice entries from the
 * panel's voice map. LocalUSpeak connects the speech component to the panel by compressing
 * recorded audio and handing it to the current chat input.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using RalriVel.USpeak.Core;
using RalriVel.USpeak.Interface;
using UnityEngine.EventSystems;

namespace GameDll
{
    /// <summary>
    /// The values are the suffixes of the template's bubble backgrounds, "BgL", "BgM" and "BgR",
    /// and ChatLable.Init matches them by string value.
    /// </summary>
    public class DirectionStr
    {
        public static string Left  = "L";
        public static string Mid   = "M";
        public static string Right = "R";
        public static string[] List = new string[] { Left, Mid, Right };
    }

    public class ChatLable
    {
        /// <summary>
        /// Row padding and the gap between avatar and text used by ActiveMsgBox.
        /// </summary>
        public static float s_PanelOffX     = 20f;
        public static float s_PanelOffY     = 12f;
        public static float s_IconGap       = 30f;

        public GameObject   m_LableCeches;
        public float        m_OffsetX;
        public float        m_Height;
        public float        m_Width;
        public int          m_OneLineMaxHeight;
        public float        m_OneLineMaxWidth;

        public uint         m_channelID;                // 消息频道ID
        public string       m_PosType;                  // 消息脸头文本气泡的位置
        public CompLabel    m_Title;                    // 标题
        public CompLabel    m_Content;                  // 内容
        public int          m_SId;
        public Transform    m_MsgBox;
        public int          m_HeadId = -1;              // 头像Id
        public int          m_Sex = 1;                  // 性别ID
        public List<string> m_SoundList;                // 语音的ID
        public RectTransform m_ContentBg;               // 内容的背景
        public RectTransform m_Icon;                    // 头像

        /// <summary>
        /// m_channelID defaults to 1 and CreateMsgLab overwrites it with the message's channel.
        /// </summary>
        public ChatLable(int id)
        {
            m_OffsetX = 0;
            m_OneLineMaxHeight = 0;
            m_OneLineMaxWidth = 0;
            m_Height = 0f;
            m_Width = 0f;
            m_SId = id;
            m_channelID = 1u;
            m_SoundList = new List<string>();
        }

        // 初始化数据
        public void Init(string posType, int headId = -1, int sex = 0, float maxWidth = 0)
        {
            // Must run before any other member, since it creates m_MsgBox, m_Title and m_Content;
            // the row is named after the message uid so ClearMsgLabPool can tell rows apart.
            m_PosType = posType;
            m_MsgBox = UnityEngine.Object.Instantiate<Transform>(ChatBox.GetInstance().GetObject().transform.FindChild("MsgBox"));
            m_HeadId = headId;
            m_Sex = sex;

            Transform pngBox = m_MsgBox.FindChild("Icon");
            m_Icon = pngBox as RectTransform;
            Transform playerIcon = pngBox.FindChild("playerIcon");
            // Text width reserves 60 units without an avatar; with one it reserves the avatar
            // width plus 60, so an 80-wide avatar reserves 140.
            float PanelOffX = 60f;
            float iconX = PanelOffX;
            // 有设置头像要求，且头像存在
            if (playerIcon && m_HeadId >= 0)
            {
                // 设置头像
                HeadImageMgr.SetPlayerIcon(playerIcon, (uint)m_HeadId, (uint)m_Sex, false, true, false); 
                iconX = m_Icon.sizeDelta.x + PanelOffX;
            }

            m_MsgBox.gameObject.SetActive(false);
            m_MsgBox.gameObject.name = m_SId.ToString();
            RectTransform msgboxrt = m_MsgBox.transform as RectTransform;
            if(maxWidth > 0)
            {
                msgboxrt.sizeDelta = new Vector2(maxWidth, msgboxrt.sizeDelta.y);
            }
            m_Width = msgboxrt.sizeDelta.x;

            // 先设置 姓名
            m_Title  = m_MsgBox.FindChild("Title").gameObject.AddComponent<CompLabel>();
            // 先设置 宽度
            m_Title.m_MaxLimitWidth = m_Width- iconX;

            // 再设置 聊天内容
            m_Content = m_MsgBox.FindChild("Panel").gameObject.AddComponent<CompLabel>();
            // Content width also loses twice the panel padding: a 600-wide row with a 140
            // reservation leaves 600 - 40 - 140 = 420.
            m_Content.m_MaxLimitWidth = m_Width - s_PanelOffX*2 - iconX;

            // 最后设置 聊天位置
            m_MsgBox.transform.SetParent(MainMonoBehaviour.s_MsgChcheParent, false);


            // Keeps only the background for this row's side, renamed "Bg", and destroys the other
            // two, so posType must be one of DirectionStr.List and Init runs once per row.
            for (int i = 0; i < DirectionStr.List.Length; i++)
            {
                string direc = DirectionStr.List[i];
                if (m_PosType == direc)
                {
                    m_Content.transform.FindChild("Bg"+ direc).gameObject.name = "Bg";
                }
                else
                {
                    Util.SafeDestroyObject(m_Content.transform.FindChild("Bg" + direc).gameObject);
                }
            }

            m_ContentBg = m_Content.transform.FindChild("Bg") as RectTransform;
        }


        // 添加语音消息
        public void AppendSound(string soundkey, string soundTime, string posType)
        {
            // The key is recorded so Clear can remove the clip from the voice map later.
            m_SoundList.Add(soundkey);
            m_Content.AppendSound(soundkey, soundTime, posType);
        }

        // 清除数据
        public void Clear()
        {
            // 清除自己
            if (m_MsgBox != null)
            {
                // Destroys the row, then removes its voice clips, after which OnPlayVoice for
                // those keys only logs a warning.
                Util.SafeDestroyObject(m_MsgBox.gameObject);
            }

            // 清除语音
            foreach (string soundKey in m_SoundList)
            {
                ChatBox.GetInstance().m_VoiceMap.Remove(soundKey);
            }
        }

        // 激活消息显示框
        public void ActiveMsgBox()
        {
            // Call only after all content is appended, since every size comes from the CompLabel
            // panel sizes.
            m_MsgBox.gameObject.SetActive(true);
            m_MsgBox.transform.localScale = new Vector3(1, 1, 1);

            float offTittText = 10f;         // 标题离 文本框的偏移量
            float offText = 6f;         // 文本框离 BG上边的距离
            float iconOffY = -20f;      // 头像槽相对BG的下移量

            if (m_Content.transform == null) { return; }
            RectTransform contentRectTransform = m_Content.transform as RectTransform;
            contentRectTransform.sizeDelta = m_Content.GetPanelSize();
            m_Content.transform.localPosition = new Vector3(0, 0, 0);
            m_ContentBg.localPosition = new Vector3(-30, 10, 0);
            // The background pads the content by 68x20 with a 92x72 minimum: a 10x30 panel gives
            // 78x50, raised to 92x72.
            Vector2 bgSize = m_Content.GetPanelSize() + new Vector2(68, 20);
            bgSize.x = Math.Max(bgSize.x, 92);
            bgSize.y = Math.Max(bgSize.y, 72);
            m_ContentBg.sizeDelta = bgSize;
            RectTransform titleRectTransform = m_Title.transform as RectTransform;
            titleRectTransform.sizeDelta = m_Title.GetPanelSize();
            RectTransform msgBoxRT = (m_MsgBox).transform as RectTransform;
            // Height is title + content + 24 padding + 16 offsets, e.g. 30 + 40 + 40 = 110, and is
            // raised to the avatar height plus 24 when that is taller.
            m_Height = titleRectTransform.sizeDelta.y + contentRectTransform.sizeDelta.y + s_PanelOffY * 2 + offTittText + offText;
            m_Title.transform.localScale = new Vector3(1, 1, 1);
            m_Content.transform.localScale = new Vector3(1, 1, 1);
            float contentOffY = -1 * (titleRectTransform.sizeDelta.y + s_PanelOffY + offTittText);
            RectTransform iconBg = m_Icon;
            bool hasIcon = (m_HeadId >= 0);
            if (hasIcon)
            {
                iconBg.gameObject.SetActive(true);
                iconBg.localScale = new Vector3(1, 1, 1);
            }
            else
            {
                iconBg.gameObject.SetActive(false);
            }
            m_Height = System.Math.Max(m_Height, iconBg.sizeDelta.y + s_PanelOffY * 2);
            msgBoxRT.sizeDelta = new Vector2(msgBoxRT.sizeDelta.x, m_Height);

            float curStartX = s_PanelOffX;
            // Left rows put the avatar at x 0 and start text after padding, avatar width and gap.
            if (m_PosType == DirectionStr.Left)
            {
                if (hasIcon) 
                {
                    iconBg.localPosition = new Vector3(0, iconOffY, 0);
                    curStartX = s_PanelOffX + iconBg.sizeDelta.x + s_IconGap;
                }
                m_Title.transform.localPosition = new Vector3(curStartX, -offText, 0);
                m_Content.transform.localPosition = new Vector3(curStartX, contentOffY, 0);
            }
            else if (m_PosType == DirectionStr.Right)
            {
                // Right rows mirror the left layout from m_Width, and the background moves right
                // by the content width plus 70.
                if (hasIcon)
                {
                    iconBg.localPosition = new Vector3(m_Width - iconBg.sizeDelta.x, iconOffY, 0);
                    curStartX = s_PanelOffX + iconBg.sizeDelta.x + s_IconGap;
                }

                m_Title.transform.localPosition = new Vector3(m_Width - m_Title.GetPanelSize().x - curStartX, -offText, 0);
                m_Content.transform.localPosition = new Vector3(m_Width - m_Content.GetPanelSize().x - curStartX - 28, contentOffY, 0);
                m_ContentBg.localPosition = m_ContentBg.localPosition + new Vector3(m_Content.GetPanelSize().x + 70, 0, 0);
            }
            else
            {
                // Middle rows hide the avatar and center the content horizontally.
                iconBg.gameObject.SetActive(false);
                m_Content.transform.localPosition = new Vector3((m_Width - m_Content.GetPanelSize().x) / 2, contentOffY, 0);
            }
        }

        // 去掉背景图片
        public void DisableContentBg()
        {
            m_Content.transform.FindChild("Bg").gameObject.SetActive(false);
        }

        // 去掉背景色
        public void SetContentBgColor(Color cl)
        {
            m_Content.transform.FindChild("Bg").gameObject.GetComponent<Image>().color = cl;
        }
    }

    /// <summary>
    /// Voice clip shared through ChatBox.m_VoiceMap; m_VoiceBtn is set by GetVoiceBtn so playback
    /// can animate the button.
    /// </summary>
    public class VoiceMsg
    {
        public byte[] m_voiceData;      // 语音数据
        public float m_voiceTime;       // 语音时长
        public string m_voiceKey;       // 语音key， 用于播放
        public Transform m_VoiceBtn;

        public VoiceMsg()
        {
            m_voiceTime = 0;
            m_voiceData = null;
        }
    }

    public class PersonMsg
    {
        public string m_msg;            // 聊天信息
        public bool m_isMy;             // 是否是自己的信息
        public DateTime m_sendTime;     // 发送时间
        public VoiceMsg m_voiceMsg;     // 语音数据

        public PersonMsg()
        {
            m_msg = "";
            m_isMy = false;
            m_voiceMsg = new VoiceMsg();
        }
    }

    /// <summary>
    /// Per-player entry in the chat panel's player map; OpenPersonView trims m_MsgList to 30 items
    /// and zeroes m_noReadCount.
    /// </summary>
    public class MsgPlayerInfo
    {
        public uint m_senderIcon;
        public uint m_senderLv;
        public uint m_senderDanLvl;
        public uint m_senderWinrate;
        public ulong m_playerID;//玩家ID
        public List<PersonMsg> m_MsgList;
        public uint m_noReadCount;//未读消息数量

        public MsgPlayerInfo()
        {
            m_senderIcon = 0;
            m_senderLv = 0;
            m_senderDanLvl = 0;
            m_senderWinrate = 0;
            m_playerID = 0;
            m_MsgList = new List<PersonMsg>();
            m_noReadCount =0;
        }
    }

    /// <summary>
    /// Speech data handler attached by ChatBox.EnableSpeaker; it needs ChatBox.m_ChatInput to exist
    /// when a recording finishes.
    /// </summary>
    public class LocalUSpeak : MonoBehaviour, ISpeechDataHandler
    {
        public void USpeakOnSerializeAudio(byte[] data, float time)
        {
            // Recorded audio is compressed before sending, and PlayVoice unzips it on receipt.
            byte[] compoundData = Util.SevenZip(data);
            ChatBox.GetInstance().m_ChatInput.OnSendVoiceMsg(compoundData, time);
        }

        public void USpeakInitializeSettings(int data)
        {
            USpeaker.Get(this).InitializeSettings(data);
        }
    }
}
