/*
 * Client-side shop messaging. The constructor caches the world connection, and every Send method
 * writes to it. Register wires two incoming item packet types to their handlers. A buy response
 * carries a leading flag: one value passes the purchased slot and card to the open shop screen,
 * the other adds the card straight to the local player's collection. Each outgoing request follows
 * the same sequence: begin a packet, write its fields in the order the server reads them, then end
 * it.
 */
using System.Collections.Generic;
using GamePlugin;
using UnityEngine;

namespace GameDll
{
    public class PlayerCardData
    {
        public ushort m_ShopId;
        public ushort m_Flag;
        public PlayerCardData()
        {
            m_ShopId = 0;
            m_Flag = 0;
        }
    }

    public class Shop
    {
        NetFramework m_NetFramework;
        ClientConnection m_WorldConn;

        public Player m_Player;

        public uint m_LastUpDataTime;

        public List<PlayerCardData> m_ShopVec = new List<PlayerCardData>(); //保存免费刷新的卡牌信息
        public ushort m_RefreshCount;

        public Shop()
        {
            m_NetFramework = NetFramework.GetInstance();
            m_WorldConn = m_NetFramework.GetClientConnection();
        }

        public void Register()
        {
            NetFramework net = NetFramework.GetInstance();
            net.RegisterPacket((int)EItemPacket.EItem_ShopDataInit, OnPacket_ShopDataInit);
            net.RegisterPacket((int)EItemPacket.EItem_BuyRsp, OnPacket_BuyCardRsp);
        }


        /// <summary>
        /// Plays the award sound for every buy response before reading anything. Fields are read in
        /// server order: the flag first, then two ushorts whose meaning depends on the flag. A flag
        /// other than 1 or 2 leaves the rest of the packet unread and changes nothing. With flag 1
        /// the purchase is only shown if the shop screen is currently open.
        /// </summary>
        public void OnPacket_BuyCardRsp(Packet packet)
        {
            SoundPlayMgr.GetInstance().PlayEffect("GetAward");//购买卡牌播放声音
            ushort flag = packet.ReadUInt16();
            if (flag == 1)
            {
                ushort shopId = packet.ReadUInt16();
                ushort cardId = packet.ReadUInt16();

                ShopUI shopUi = UiMgr.GetInstance().GetUiByTag(EUiTag.Shop) as ShopUI;
                if (null != shopUi)
                {
                    shopUi.BuyAction(shopId, cardId);
                }
            }
            else if (flag == 2)
            {
                ushort buyType = packet.ReadUInt16();
                ushort cardId = packet.ReadUInt16();
                Player.GetLocalPlayer().m_OwnCards.AddCard(buyType, cardId);
            }
        }

        public static void GotoOpenDeck(bool isSinglePack)
        {
            var param = new UiOpenOptionAndStyle()
            {
                m_DestoryUnderFull = false,
                m_LayerTag = ELayerTag.UnTaged,
                m_IsFullsceneUI = true,
                m_CreateArg = isSinglePack,
            };
            UiMgr.GetInstance().OpenUi(EUiTag.OpenDeck, param);
        }


        public void OnPacket_ShopDataInit(Packet packet)
        {

        }
        /// <summary>
        /// 发送购买头像消息
        /// </summary>
        /// <param name="headId"></param>
        public void SendBuyHead(ushort headId)
        {
            // BeginWritePacket must come before any Write and EndPacket after the last one; fields
            // written outside that pair are not part of this message.
            var packet = m_WorldConn.BeginWritePacket((int)EItemPacket.EItem_BuyHead);
            packet.Write(headId);
            m_WorldConn.EndPacket();
        }
        /// <summary>
        /// 发送购买卡牌信息
        /// </summary>
        /// <param name="shopId"></param>
        public void SendBuyMsg(int shopId)
        {
            var packet = m_WorldConn.BeginWritePacket((int)EItemPacket.EItem_ShopBuy);
            // The id is truncated to 16 bits on the wire, so 65536 is sent as 0 and 65537 as 1.
            packet.Write((ushort)shopId);
            m_WorldConn.EndPacket();
        }


        /// <summary>
        /// 发送刷新卡牌信息
        /// </summary>
        public void SendRefreshMsg()
        {
            // The refresh request carries no fields; the packet id alone is the whole message.
            var packet = m_WorldConn.BeginWritePacket((int)EItemPacket.EItem_Refresh);
            m_WorldConn.EndPacket();
        }

        public void SendChangeHead(ushort headId)
        {
            var packet = m_WorldConn.BeginWritePacket((int)EItemPacket.EItem_ChangeHead);
            packet.Write(headId);
            m_WorldConn.EndPacket();
        }
    }
}
