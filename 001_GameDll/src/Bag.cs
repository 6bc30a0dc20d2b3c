/*
 * Keeps the local player's inventory on the client: item counts by item id, owned head icons, two
 * daily purchase counters, an expiry time and a shop refresh time. Server packets fill and change
 * all of it. The constructor gets the network singleton and its client connection, and Register
 * then hooks the eight packet handlers. OnPacket_InitData replaces the whole state, while
 * OnPacket_UpDate changes one count at a time. Query helpers read m_PlayerItem, and handlers push
 * results to whichever shop, player-info, hall or match UI is open. The card-pack handlers write
 * into m_Player's card collection, so m_Player must be assigned before those packets arrive.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using GamePlugin;

namespace GameDll
{
    //背包
    public class   Bag
    {
        public Bag()
        {
            m_PlayerItem = new System.Collections.Hashtable();
            m_NetFramework = NetFramework.GetInstance();
            m_WorldConn = m_NetFramework.GetClientConnection();
        }

        /// <summary>
        /// Maps item id to count. Keys are boxed UInt16 and values are boxed UInt32, as written by
        /// OnPacket_InitData and OnPacket_UpDate. Lookups must use a UInt16 key, because a boxed
        /// int with the same value doesn't match. Reads must unbox to UInt32 before any int cast.
        /// </summary>
        public System.Collections.Hashtable m_PlayerItem;
        /// <summary>
        /// Owner whose card collection the card-pack handlers update. Nothing in this class assigns
        /// it, so it must be set before those packets come in.
        /// </summary>
        public Player m_Player;

        private NetFramework m_NetFramework;
        private ClientConnection m_WorldConn;

        public int m_SingleColorBuyCount;//单色牌每日购买次数
        public int m_LingShiBuyCount;//灵石购买次数
        public uint m_ComDeckDeadTime;//牌瘾卡过期时间
        public float m_LeftRandShopRefreshTime = 0;
        /// <summary>
        /// Head icon values exactly as the server sends them. HasHeadIcon compares them through
        /// Util.GetUint16Low rather than as whole ints.
        /// </summary>
        public List<int> m_HeadIconVec = new List<int>();

        /// <summary>
        /// Call once after construction so each handler below is bound to its packet id on the
        /// shared NetFramework.
        /// </summary>
        public void Register()
        {
            m_NetFramework.RegisterPacket((ushort)EItemPacket.EItem_Init, OnPacket_InitData);
            m_NetFramework.RegisterPacket((ushort)EItemPacket.EItem_UseRsp, OnPacket_UseRsp);
            m_NetFramework.RegisterPacket((ushort)EItemPacket.EItem_UpDate, OnPacket_UpDate);
            m_NetFramework.RegisterPacket((ushort)EItemPacket.EItem_BuyHeadRsp, OnPacket_BuyHeadRsp);
            m_NetFramework.RegisterPacket((ushort)EItemPacket.OpenCardPacketResult, OnPacket_OpenCardPacketResult);
            m_NetFramework.RegisterPacket((ushort)EItemPacket.EItem_ChangeHeadRsp, OnPacket_OnChangeHeadRsp);
            m_NetFramework.RegisterPacket((ushort)EItemPacket.W2C_BuyLimitInfo, OnPacket_OnBuyLimitInfo);
            m_NetFramework.RegisterPacket((ushort)EItemPacket.C2W_NewCardList, OnPacket_OnUpdateNewCards);
        }

        //取得物品数量
        public int GetItemCount(System.UInt16 itemId)
        {
            // A missing id counts as 0. The double cast unboxes the stored UInt32 first, because
            // unboxing it straight to int would throw.
            if (m_PlayerItem.ContainsKey(itemId))
            {
                return (int)(System.UInt32)m_PlayerItem[itemId];
            }
            return 0;
        }
        //取得牌包数量
        public int GetCardPackCount()
        {
            int num_ = 0;
            // Sums the counts of every held item whose static data says CardPack. Ids with no
            // ItemDataMgr entry are skipped.
            foreach (System.UInt16 itemId in m_PlayerItem.Keys)
            {
                ItemData itemData = ItemDataMgr.GetInstance().GetItemData(itemId);
                if (itemData != null && itemData.m_ItemType == EItemType.CardPack)
                {
                    num_ += (int)(System.UInt32)m_PlayerItem[itemId];
                }

            }
            return num_;
        }
        //取得无色牌包数量
        public int GetSinglePackCount()
        {
            //目前一共只有5种颜色
            int num_ = 0;
            // Covers five consecutive ids, 10002 to 10006 inclusive. An id that isn't held adds 0
            // through GetItemCount.
            for (int i = 10002; i <= 10006; ++i)
            {
                num_ += GetItemCount((System.UInt16)i);
            }
            return num_;
        }
        public void OnPacket_BuyHeadRsp(Packet packet)
        {
            // The bought head goes into m_HeadIconVec before the open shop, if any, is told. The
            // shop receives the Util.GetUint16Low form of the value.
            int headId = packet.ReadInt();
            m_HeadIconVec.Add(headId);
            ShopUI shopUI = UiMgr.GetInstance().GetUiByTag(EUiTag.Shop) as ShopUI;
            if (shopUI != null )
            {
                shopUI.BuyHeadRsp(Util.GetUint16Low(headId));
            }
        }

        public void OnPacket_OnChangeHeadRsp(Packet packet)
        {
            UInt16 iconID = packet.ReadUInt16();
            // The new icon is stored on the local player first, so each UI refreshed below reads
            // it. Only UIs that are already open and initialised are refreshed; the tip shows
            // either way.
            Player.GetLocalPlayer().m_IconID = iconID;

            PlayerInfoUI infoUI = UiMgr.GetInstance().GetUiByTag(EUiTag.PlayerInfo) as PlayerInfoUI;
            if (infoUI != null && infoUI.IsInited())
            {
                infoUI.UpdatePlayerHead(iconID);                
            }
                
            HallScene hallScene = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Hall) as HallScene;
            if (hallScene != null && hallScene.IsInited())
            {
                hallScene.UpdatePlayerInfo();
            }
                
            ShopUI shopUI = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Shop) as ShopUI;
            if (shopUI != null &&shopUI.IsInited())
            {
                shopUI.UpdateHeadShop();
            }
                
            MessageBox.ShowUpTipString(Util.GetString("NewPlayerIcon"));
        }

        public void OnPacket_OnBuyLimitInfo(Packet packet)
        {
            // Read order (int, int, uint) must match the stream, the same three fields that
            // OnPacket_InitData reads near its end.
            m_SingleColorBuyCount = packet.ReadInt();
            m_LingShiBuyCount = packet.ReadInt();
            m_ComDeckDeadTime = packet.ReadUint();
            // The Lua activity UI is only told, through a SendMessage on the main camera, when
            // that UI is open.
            if (UiMgr.GetInstance().GetInitedUiByTag(EUiTag.LuaUi2) != null)
            {
                MainMonoBehaviour.s_MainCamera.SendMessage("OnCallLuaFun", "Activity_KeyCard_Update");
            }
                
            ShopUI shopUI = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Shop) as ShopUI;
            if (shopUI != null)
            {
                shopUI.UpdateLingshiShop(); 
                shopUI.UpdateSingleColorPack();
            }
                
        }

        public void OnPacket_InitData(Packet packet)
        {
            // Full reset: items and head icons are cleared and rebuilt, so anything held before
            // this packet is dropped.
            m_PlayerItem.Clear();

            UInt16 count = packet.ReadUInt16();
            for (int i = 0; i < count; ++i)
            {
                System.UInt16 id = packet.ReadUInt16();
                System.UInt32 num = packet.ReadUint(); 
                // Indexer assignment, so a repeated id keeps its last count.
                m_PlayerItem[id] = num;
            }

            m_HeadIconVec.Clear();
            UInt16 headCount = packet.ReadUInt16();
            for (UInt16 i = 0; i < headCount; ++i)
            {
                int iconId = packet.ReadInt();
                m_HeadIconVec.Add(iconId);
            }
            // These four fields follow both lists in the stream. The last one is read as an int
            // and widened to float.
            m_SingleColorBuyCount = packet.ReadInt();
            m_LingShiBuyCount = packet.ReadInt();
            m_ComDeckDeadTime = packet.ReadUint();
            m_LeftRandShopRefreshTime = packet.ReadInt();
        }

        public void OnPacket_UseRsp(Packet packet)
        {
            System.UInt16 wSrcItemId = packet.ReadUInt16();
            ushort wSrcNum_ = packet.ReadUInt16();
            System.UInt16 wRetVal = packet.ReadUInt16();
        }


        public void OnPacket_UpDate(Packet packet)
        {
            System.UInt16 itemId = packet.ReadUInt16();
            System.UInt32 newNum = packet.ReadUint();
            // For a known id, the new count replaces the old one, and a count of 0 removes the
            // entry so the count helpers treat it as absent. An unknown id is stored as sent.
            if (m_PlayerItem.Contains(itemId))
            {
                m_PlayerItem[itemId] = newNum;

                if ((uint)m_PlayerItem[itemId] == 0)//数量减到0就不显示了
                {
                    m_PlayerItem.Remove(itemId);
                }
            }
            else
            {
                m_PlayerItem[itemId] = newNum;
            }

            // Changes to item 101 also refresh the match UI when it is open.
            if (itemId == 101)
            {
                NowMatchUI ui = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.NowMatch) as NowMatchUI;
                if (ui != null)
                {
                    ui.UpdateUI(true);
                }
            }

            PlayerInfoUI playerInfoUI =UiMgr.GetInstance().GetInitedUiByTag(EUiTag.PlayerInfo) as PlayerInfoUI;
            if (playerInfoUI != null)
            {
                playerInfoUI.UpdateItem();
            }
        }


        public void OnTestAdd(System.UInt16 itemId, System.UInt16 subId, System.UInt32 itemCount)
        {
            // Writes id, sub id and count in that order between BeginWritePacket and EndPacket.
            Packet pkt = m_WorldConn.BeginWritePacket((ushort)EItemPacket.EItem_TestAdd);
            pkt.Write(itemId);
            pkt.Write(subId);
            pkt.Write(itemCount);
            m_WorldConn.EndPacket();
        }

        /// <summary>
        /// 收到SC_OpenCardPacketResult
        /// </summary>
        public void OnPacket_OpenCardPacketResult(Packet packet)
        {
            // Fields arrive in a fixed order: four header values, a card count with that many (id,
            // icon) pairs, then two lucky values. Reading out of order would misalign everything
            // after it.
            ushort packetId = packet.ReadUInt16();//开包ID
            ushort packetType = packet.ReadUInt16();//开包类型
            int cardId = (int)packet.ReadUint();//如果开的是礼包，是开的哪一张卡
            int remainCount = (int)packet.ReadUint();//还剩余多少张，有n张相同的卡，同时发n个这个包


            ushort cardCount = packet.ReadUInt16();
            List<ushort> newCardList = new List<ushort>();
            List<int> newCardIconList = new List<int>();
            for (int i = 0; i < cardCount; ++i)
            {
                ushort cardPlayerId = packet.ReadUInt16();
                int cardIcon = packet.ReadInt();

                // Each card is added once to the owned collection as it is read, before its
                // display slot is chosen.
                m_Player.m_OwnCards.AddCard(cardPlayerId, 1);

                // Unity's integer Range excludes its maximum, so the slot is 0..Count-1, or 0 when
                // the list is empty. Id and icon go in at the same slot, so the two lists stay
                // paired. For example, with two cards placed, the third lands at slot 0 or 1.
                int randomIndex = UnityEngine.Random.Range(0, newCardList.Count);//伪随机卡片顺序
                newCardList.Insert(randomIndex, cardPlayerId);
                newCardIconList.Insert(randomIndex, cardIcon);
            }
            // Copied index by index into the arrays OpenDeckUI takes, keeping each id next to its
            // icon.
            ushort[] newCardArray = new ushort[newCardList.Count];
            int[] newCardIconArray = new int[newCardIconList.Count];
            for (int i = 0; i < newCardList.Count; i++)
            {
                newCardArray[i] = newCardList[i];
                newCardIconArray[i] = newCardIconList[i]; 
            }
            // These two ints come after the card list in the stream, so they must be read after
            // the loop.
            m_Player.m_OwnCards.m_XiyouCardLucky = packet.ReadInt();
            m_Player.m_OwnCards.m_CurMaxXiyouCardLucky = packet.ReadInt();
            OpenDeckUI.OnOpenCardPacketResult(packetId, packetType, cardId, remainCount, newCardArray,newCardIconArray); 
        }

        public void OnPacket_OnUpdateNewCards(Packet packet)
        {
            // Replaces the player's new-card list outright. The count is an int here, unlike the
            // UInt16 counts in the other handlers.
            m_Player.m_OwnCards.m_NewCards.Clear();
            int count = packet.ReadInt();
            for (int i = 0; i < count; i++)
            {
                ushort cardId = packet.ReadUInt16();
                m_Player.m_OwnCards.m_NewCards.Add(cardId);
            }
        }

        /// <summary>
        /// Scans the local player's bag rather than this instance, comparing headId with
        /// Util.GetUint16Low of each stored value. An empty list returns false.
        /// </summary>
        public bool HasHeadIcon(int headId)
        {
            for (int i = 0; i < Player.GetLocalPlayer().m_Bag.m_HeadIconVec.Count; i++)
            {
                if (headId == Util.GetUint16Low(Player.GetLocalPlayer().m_Bag.m_HeadIconVec[i]))
                {
                    return true;
                }
            }
            return false;
        }
    }

}
