/*
 * Mirrors the player's card collection on the client: normal and flash card counts, card pieces,
 * owned card backs and the selected back, lucky values and free-make counts, all replaced by a
 * full server snapshot in OnPacket_OwnCards. Add and Remove methods then adjust the tables
 * locally, and UseCardBack only sends a request. Counts are boxed ushort values keyed by ushort
 * card id; a flash card's id is its base id plus 10000, so EOwnCardType.All queries add both
 * tables.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameDll
{
    public class OwnCards
    {
        /// <summary>
        /// Index 0 holds normal cards and 1 flash cards; the (int)ownType indexing in this class
        /// relies on Normal and Flash casting to those indexes.
        /// </summary>
        public Hashtable[] m_Cards = new Hashtable[2];    // <cardId, cardCount> 拥有的卡牌（普通，闪卡）

        public HashSet<ushort> m_NewCards = new HashSet<ushort>();

        public HashSet<ushort> m_CardBacks = new HashSet<ushort>();

        public ushort m_UseCardBackId;

        public Player m_Player;

        public Hashtable m_CardPieces = new Hashtable();      // <cardId, cardCount> 拥有的卡牌碎片（非闪卡）

        public int m_XiyouCardLucky;

        public int m_CurMaxXiyouCardLucky;
        public ushort[] m_FreeMakeFlashCount = new ushort[3];

        public OwnCards()
        {
            for (int i = 0; i < 2; ++i)
            {
                m_Cards[i] = new Hashtable();
            }
        }

        public void Register()
        {
            NetFramework net = NetFramework.GetInstance();
            net.RegisterPacket((ushort)EDeckPacket.OwnCards, new ClientConnection.PacketEventHandler(OnPacket_OwnCards));
        }

        /// <summary>
        /// Reads a ushort table count (at most 2) and, per table, (card id, count) pairs; then
        /// piece pairs, card back ids, the selected back, two ints for the lucky values and three
        /// free-make counts. A table count above 2 returns before anything else is read, keeping
        /// all earlier state.
        /// </summary>
        public void OnPacket_OwnCards(Packet packet)
        {

            ushort count = packet.ReadUInt16();
            if (count > 2)
            {
                return;
            }
            for (int i = 0; i < count; i++)
            {
                m_Cards[i].Clear();
                ushort cardCount = packet.ReadUInt16();
                for (int j = 0; j < cardCount; j++)
                {
                    ushort cardId = packet.ReadUInt16();
                    ushort count1 = packet.ReadUInt16();
                    // Hashtable.Add throws on a repeated card id within one table, leaving the
                    // rest of the packet unread.
                    m_Cards[i].Add(cardId, count1);
                }
            }
            {
                ushort count3 = packet.ReadUInt16();
                m_CardPieces.Clear();
                for (int i = 0; i < count3; i++)
                {
                    ushort cardId = packet.ReadUInt16();
                    ushort pieceCount = packet.ReadUInt16();
                    m_CardPieces.Add(cardId, pieceCount);
                }
            }
            {
                ushort backCount = packet.ReadUInt16();
                m_CardBacks.Clear();
                for (int i = 0; i < backCount; i++)
                {
                    ushort cardId = packet.ReadUInt16();
                    // Card back ids go into a HashSet, so repeats are merged silently.
                    m_CardBacks.Add(cardId);
                }

            }
            m_UseCardBackId = packet.ReadUInt16();
            m_XiyouCardLucky = packet.ReadInt();
            m_CurMaxXiyouCardLucky = packet.ReadInt();
            for(int i = 0; i < 3; i++)
            {
                m_FreeMakeFlashCount[i] = packet.ReadUInt16();
            }
        }

        /// <summary>
        /// Normalizes the id to its base, then reads the requested table. For base 123 with 2
        /// normal copies (key 123) and 5 flash copies (key 10123), All gives 7, Flash 5 and Normal
        /// 2, each passed through CappedCount, so All gives 3 while the cap is on. Other types give
        /// 0.
        /// </summary>
        public int GetCardCount(ushort cardId, EOwnCardType ownType)
        {
            int count = 0;

            if (ownType == EOwnCardType.All)
            {
                ushort baseId = CardData.GetBaseCardId(cardId);
                for (int i = 0; i < 2; ++i)
                {
                    cardId = (ushort)(baseId + i * 10000);
                    Hashtable cards = m_Cards[i];
                    if (cards.ContainsKey(cardId))
                    {
                        count += (ushort)cards[cardId];
                    }
                }
            }
            else if (ownType == EOwnCardType.Normal || ownType == EOwnCardType.Flash)
            {
                if (ownType == EOwnCardType.Flash)
                {
                    ushort baseId = CardData.GetBaseCardId(cardId);
                    cardId = (ushort)(baseId + 10000);
                }
                else
                {
                    cardId = CardData.GetBaseCardId(cardId);
                }

                Hashtable cards = m_Cards[(int)ownType];
                if (cards.ContainsKey(cardId))
                {
                    count = (ushort)cards[cardId];
                }
            }

            return CappedCount(count);
        }

        /// <summary>
        /// Caps each card separately before summing: two cards of 5 copies give 6 under the cap,
        /// not 3.
        /// </summary>
        public int GetTotalCardCount(EOwnCardType ownType)
        {
            int count = 0;
            if(ownType == EOwnCardType.All)
            {
                for (int i = 0; i < 2; ++i)
                {
                    Hashtable cards = m_Cards[i];
                    foreach (ushort id in cards.Keys)
                    {
                        count += CappedCount((ushort)(cards[id]));
                    }
                }
            }
            else if (ownType == EOwnCardType.Normal || ownType == EOwnCardType.Flash)
            {
                Hashtable cards = m_Cards[(int)ownType];
                foreach (ushort id in cards.Keys)
                {
                    count += CappedCount((ushort)(cards[id]));
                }
            }
            return count;
        }

        // While m_ShowLishiBreak is set, each card's count is capped at 3.
        private static int CappedCount(int value)
        {
            return (OpenDeckUI.m_ShowLishiBreak && value > 3) ? 3 : value;
        }
        public int GetCardPiecesCount(ushort cardId)
        {
            int count = 0;
            if (m_CardPieces.ContainsKey(cardId))
            {
                count = (ushort)(m_CardPieces[cardId]);
            }
            return count;
        }
        /// <summary>
        /// The table is picked from the id itself, and the exact id is looked up without converting
        /// to a base id.
        /// </summary>
        public bool HasCard(ushort cardId)
        {
            EOwnCardType ownType = CardData.IsFlashCard(cardId) ? EOwnCardType.Flash : EOwnCardType.Normal;
            if (m_Cards[(int)ownType].ContainsKey(cardId))
            {
                return true;
            }
            return false;
        }
       
        /// <summary>
        /// A zero count is rejected. The sum is cast to ushort and then clamped to 255: holding 250
        /// and adding 10 stores 255.
        /// </summary>
        public bool AddCard(ushort cardId, uint cardCount = 1)
        {
            if (cardCount <= 0)
            {
                return false;
            }

            EOwnCardType ownType = CardData.IsFlashCard(cardId) ? EOwnCardType.Flash : EOwnCardType.Normal;
            Hashtable cards = m_Cards[(int)ownType];
            if (cards.ContainsKey(cardId))
            {
                cards[cardId] = (ushort)(((ushort)cards[cardId])+ (ushort)cardCount);
            }
            else
            {
                cards.Add(cardId, (ushort)cardCount);
            }
            if ((ushort)cards[cardId] >= 255) cards[cardId] = (ushort)255;
            return true;
        }

        /// <summary>
        /// Returns false for a non-positive count or a card not held. Removing as many as held or
        /// more deletes the entry and still returns true: holding 3 and removing 5 leaves none.
        /// </summary>
        public bool RemoveCard(ushort cardId, int cardCount)
        {
            if (cardCount <= 0)
            {
                return false;
            }

            EOwnCardType ownType = CardData.IsFlashCard(cardId) ? EOwnCardType.Flash : EOwnCardType.Normal;
            ushort ownCount = 0;
            Hashtable cards = m_Cards[(int)ownType];
            if (cards.ContainsKey(cardId))
            {
                ownCount = (ushort)cards[cardId];
            }
            else
            {
                return false;
            }
            if (ownCount > cardCount)
            {
                cards[cardId] = (ushort)(ownCount - (ushort)cardCount);
            }
            else
            {
                cards.Remove(cardId);
            }
            return true;
        }

        // 仅用于非闪卡
        public bool AddCardPieces(ushort cardId, ushort cardCount)
        {
            if (cardCount <= 0)
            {
                return false;
            }
            if (m_CardPieces.ContainsKey(cardId))
            {
                m_CardPieces[cardId] = (ushort)(((ushort)m_CardPieces[cardId]) + cardCount);
            }
            else
            {
                m_CardPieces.Add(cardId, cardCount);
            }
            PlayerInfoUI playerInfo = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.PlayerInfo) as PlayerInfoUI;
            if (playerInfo != null)
            {
                playerInfo.UpdateItem();
            }
            return true;
        }

        // 仅用于非闪卡
        public bool RemoveCardPieces(ushort cardId, ushort cardCount)
        {
            if (cardCount <= 0)
            {
                return false;
            }
            ushort ownCount = 0;
            if (m_CardPieces.ContainsKey(cardId))
            {
                ownCount = (ushort)m_CardPieces[cardId];
            }
            else
            {
                return false;
            }
            if (ownCount > cardCount)
            {
                m_CardPieces[cardId] = (ushort)(ownCount - cardCount);
            }
            else
            {
                m_CardPieces.Remove(cardId);
            }
            PlayerInfoUI playerInfo = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.PlayerInfo) as PlayerInfoUI;
            if (playerInfo != null)
            {
                playerInfo.UpdateItem();
            }
            return true;
        }

        public bool AddCardBcak(ushort cardBackId)
        {
            if (!m_CardBacks.Contains(cardBackId))
            {
                m_CardBacks.Add(cardBackId);
            }
            return true;
        }

        /// <summary>
        /// colorType is unsigned, so only 0 to 4 are accepted. True only when every card id listed
        /// for that color has at least one copy across both tables; an empty list gives true.
        /// </summary>
        public bool IsFullCardByColorType(ushort colorType)
        {
            if (colorType < 0 || colorType >= 5)
            {
                return false;
            }
            List<ushort> cardIds = CardDataMgr.GetInstance().m_CardDataColorMap[colorType];
            for (int i = 0; i < cardIds.Count; ++i)
            {
                if (0 >= GetCardCount(cardIds[i], EOwnCardType.All))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// For Normal, every key of the flash table must also be a key in the normal table and
        /// every normal count must be at least count; any other type runs the same test with the
        /// tables swapped. Two empty tables give true.
        /// </summary>
        public bool IsCardCountByType(ushort count, EOwnCardType type)
        {
            Hashtable normalValue = m_Cards[0];
            Hashtable flashValue = m_Cards[1];
            if (type == EOwnCardType.Normal)
            {
                foreach (ushort key in flashValue.Keys)
                {
                    if (normalValue[key] == null)
                        return false;
                }
                foreach (ushort value in normalValue.Values)
                {
                    if (value < count)
                        return false;
                }
            }
            else
            {
                foreach (ushort key in normalValue.Keys)
                {
                    if (flashValue[key] == null)
                        return false;
                }
                foreach (ushort value in flashValue.Values)
                {
                    if (value < count)
                        return false;
                }

            }
            return true;
        }

        /// <summary>
        /// Fails when the back is not owned, has no CardBack config, or the packet cannot be sent;
        /// m_UseCardBackId is not changed here.
        /// </summary>
        public bool UseCardBack(ushort cardBackId)
        {
            if (!m_CardBacks.Contains(cardBackId))
            {
                return false;
            }

            CardBack cardBack = CardDataMgr.GetInstance().GetCardBack(cardBackId);
            if (cardBack == null)
            {
                return false;
            }

            ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
            Packet packet = conn.BeginWritePacket((ushort)EDeckPacket.C2W_ChangeCardBack);
            packet.Write(cardBackId);
            if (!conn.EndPacket())
            {
                return false;
            }

            return true;
        }

        public bool HasCardBack(ushort cardBackId)
        {
            if (m_CardBacks.Contains(cardBackId))
            {
                return true;
            }
            return false;
        }
    }
}
