/*
 * Holds one player deck as two card-id-to-count tables, main and reserve, plus a hero id, name,
 * icon, modify count and validity flag. A deck is filled from a server record (ParseStream), from
 * an XML config node (LoadFromXml) or from the shorter layout of DeserializeFromPacket, and
 * SerializeToPacket writes that shorter layout back. Counting helpers walk the tables and look
 * each id up in CardDataMgr, skipping ids it cannot resolve. CheckIsValid first trims main counts
 * down to what the local player owns, then stores whether CheckData for the ladder scene returned
 * OK.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
namespace GameDll
{
    //玩家牌组数据
    public class Deck
    {
        public static  uint MAX_RESERVE_CARD_COUNT = 10;   //备选最大数量
        public ushort m_DeckIndex;
        public string m_DeckName;
        /// <summary>
        /// Zero means no hero; IsEmptyDeck, GetShowDeckName and CheckData all treat it that way.
        /// </summary>
        public ushort m_HeroCardId=0;
        //主牌
        public Hashtable m_MainCards;
        //备选牌
        public Hashtable m_ReserveCards;
        //是否为合法牌组
        public bool m_IsValid;
        //修改计数
        public ushort m_ModifyCount;
        //牌组图标
        public ushort m_DeckIcon;

        /// <summary>
        /// Keys are ushort card ids and values ushort copy counts; the (ushort) unboxing casts in
        /// every getter need exactly that boxed type.
        /// </summary>
        public Deck()
        {
            m_MainCards = new Hashtable();
            m_ReserveCards = new Hashtable();
        }
        /// <summary>
        /// Fixed read order: modify count, name, validity flag (only 1 means valid), hero id, main
        /// entry count, reserve entry count, then all main id/count pairs followed by all reserve
        /// pairs.
        /// </summary>
        public void ParseStream(Packet packet)
        {
            m_ModifyCount = packet.ReadUInt16();
            m_DeckName = packet.ReadString();
            m_IsValid = packet.ReadUInt16() == 1;
            m_HeroCardId = packet.ReadUInt16();
            ushort mainCardTypeCount = packet.ReadUInt16();
            ushort reserveCardTypeCount = packet.ReadUInt16();
            // Clearing happens after the header is read, so the pair loops replace the old
            // contents; a card id repeated within one section makes Hashtable.Add throw.
            m_MainCards.Clear();
            m_ReserveCards.Clear();
            for (int i = 0; i < mainCardTypeCount; ++i)
            {
                ushort cardId = packet.ReadUInt16();
                ushort cardCount = packet.ReadUInt16();
                m_MainCards.Add(cardId, cardCount);
            }
            for (int i = 0; i < reserveCardTypeCount; ++i)
            {
                ushort cardId = packet.ReadUInt16();
                ushort cardCount = packet.ReadUInt16();
                m_ReserveCards.Add(cardId, cardCount);
            }
        }
        public bool IsValid()
        {
            return m_IsValid;
        }
        /// <summary>
        /// Sums copies, not distinct ids: main {5:3, 9:2} gives 5; an empty table gives 0. Only
        /// this main total is checked against the deck size limits.
        /// </summary>
        public int GetMainCardCount()
        {
            int cardCount = 0;
            foreach (ushort deckCardCount in m_MainCards.Values)
            {
                cardCount += deckCardCount;
            }
            return cardCount;
        }

        public int GetReserveCardCount()
        {
            int cardCount = 0;
            foreach (ushort deckCardCount in m_ReserveCards.Values)
            {
                cardCount += deckCardCount;
            }
            return cardCount;
        }
        //获取卡牌的个数
        public int GetCardCountByCardType(uint cardType)
        {
            // cardType is a bit mask, so a card counts when its type shares any bit with it and
            // callers can OR several types into one query. Only main cards count.
            int cardCount = 0;
            foreach (ushort deckCardId in m_MainCards.Keys)
            {
                CardData data = CardDataMgr.GetInstance().GetCardData(deckCardId);
                if (data != null && ((uint)data.m_Type & cardType) > 0)
                {
                    ushort deckCardCount = (ushort)m_MainCards[deckCardId];
                    cardCount += deckCardCount;
                }
            }
            return cardCount;
        }
        //是否为空牌组
        public bool IsEmptyDeck()
        {
            // Reserve cards count here, while GetShowDeckName looks only at main cards and the
            // hero.
            return m_MainCards.Count == 0 && m_ReserveCards.Count == 0 && m_HeroCardId == 0;
        }
        /// <summary>
        /// A stored name wins; an unnamed deck with no main cards and no hero gets the empty-deck
        /// label, and any other unnamed deck is numbered from m_DeckIndex + 1, so index 2 shows as
        /// 3.
        /// </summary>
        public string GetShowDeckName()
        {
            if (string.IsNullOrEmpty(m_DeckName))
            {
                if (m_MainCards.Count == 0 && m_HeroCardId==0)
                {
                    return "<空牌组>";
                }
                else
                {
                    return "牌组" + (m_DeckIndex + 1);
                }               
            }
            else
            {
                return m_DeckName;
            }
        }
        //获取指定稀有度的卡牌数量
        public ushort GetCardCountByRarity(ECardRarity cardRarity)
        {
            ushort cardCount = 0;
            foreach (ushort deckCardId in m_MainCards.Keys)
            {
                CardData data = CardDataMgr.GetInstance().GetCardData(deckCardId);
                if (data != null && data.GetRarityEum() == cardRarity)
                {
                    cardCount += (ushort)m_MainCards[deckCardId];
                }
            }
            return cardCount;
        }

        public ushort GetCardCountByCardId(ushort cardId)
        {
            // The id is reduced to its base id first, and that id's copies in both main and
            // reserve tables are summed.
            cardId=CardData.GetBaseCardId(cardId);
            ushort cardCount = 0;
            for (int i = 0; i < 2; ++i)//0表示main,1表示备选
            {
                Hashtable cardMap = (i==0)?m_MainCards: m_ReserveCards;
                if (cardMap.ContainsKey(cardId))
                {
                    cardCount += (ushort)cardMap[cardId];       
                }
            }

            return cardCount;

        }

        public ushort GetDeckColor()
        {
            // ORs the color bits of every resolvable main card, so repeated colors add nothing;
            // reserve cards are left out here but included in CheckData. GetColorCount turns the
            // mask into a count.
            ushort color = 0;
            foreach (ushort deckCardId in m_MainCards.Keys)
            {
                CardData data = CardDataMgr.GetInstance().GetCardData(deckCardId);
                if (data != null)
                {
                    color = (ushort)((uint)color | (uint)data.GetColor());
                }
            }
            return color;
        }
        #region InitFromXml
        public bool LoadFromXml(XmlElement deckNode)
        {
            // Name and ShowIcon are optional, defaulting to empty and 0; a non-numeric ShowIcon
            // makes ushort.Parse throw.
            m_DeckName = deckNode.HasAttribute("Name") ? deckNode.GetAttribute("Name") : "";
            m_DeckIcon = deckNode.HasAttribute("ShowIcon") ? ushort.Parse(deckNode.GetAttribute("ShowIcon")) : (ushort)0;
            // The Hero element, its Card child and the Main element must all exist, since the
            // results are used without null checks.
            XmlElement heroNode = (XmlElement)deckNode.SelectSingleNode("Hero");
            XmlElement heroCardNode = (XmlElement)heroNode.SelectSingleNode("Card");
            m_HeroCardId = ushort.Parse(heroCardNode.GetAttribute("Id"));
            XmlElement mainsNode = (XmlElement)deckNode.SelectSingleNode("Main");
            // Each child element under Main is one copy: three children with Id 5 end as entry 5
            // with count 3. The tables are not cleared first, so existing counts are added to.
            foreach (XmlElement mainCardNode in mainsNode.SelectNodes("*"))
            {
                ushort cardId = ushort.Parse(mainCardNode.GetAttribute("Id"));
                if (m_MainCards.ContainsKey(cardId))
                {
                    m_MainCards[cardId]=(ushort)((ushort)m_MainCards[cardId] + 1);
                }
                else
                {
                    m_MainCards.Add(cardId,(ushort)1);
                }
            }
            // Validity is set without running CheckData, and the method returns true whenever it
            // finishes.
            m_IsValid = true;
            return true;
        }
        #endregion

        /// <summary>
        /// NowMatch and Now8Match use a fixed 40 (80 in GetMaxDeckCount) whatever the hero; other
        /// scenes use the hero's own limit, or the same fixed value when heroCard is null.
        /// </summary>
        static public ushort GetMinDeckCount(CardData heroCard, ESceneType sceneType)
        {
            if (sceneType == ESceneType.NowMatch || sceneType == ESceneType.Now8Match)
            {
                return 40;
            }
            else
            {
                if (heroCard != null)
                {
                    return heroCard.m_MinDeckCount;
                }
                return 40;
            }
        }
        static public ushort GetMaxDeckCount(CardData heroCard, ESceneType sceneType)
        {
            if (sceneType == ESceneType.NowMatch || sceneType==ESceneType.Now8Match)
            {
                return 80;
            }
            else
            {
                if (heroCard != null)
                {
                    return heroCard.m_MaxDeckCount;
                }
                return 80;
            }
        }
        //获取颜色数量
        static public int GetColorCount(ushort deckColor)
        {
            // Only the low five bits are counted, so higher bits are ignored: a mask of 22 (binary
            // 10110) has bits 1, 2 and 4 set and gives 3.
            int colorCount = 0;
            for (int i = 0; i < 5; ++i)
            {
                if ((deckColor & (1 << i)) != 0)
                {
                    colorCount++;
                }
            }
            return colorCount;
        }
        //删除不存在的卡牌
        public void RemoveMissingCard()
        {
            Hashtable cardMap = m_MainCards;
            //引用的牌库比本地牌库多出来的
            Hashtable mapMissing = new Hashtable();
            foreach (ushort cardId in cardMap.Keys)
            {
                int cardCount = (ushort)cardMap[cardId];
                int ownCount = Player.GetLocalPlayer().m_OwnCards.GetCardCount(cardId, EOwnCardType.All);
                //missing
                if (cardCount > ownCount)
                {
                    mapMissing[cardId] = (ushort)(cardCount - ownCount);
                }
            }
            foreach (ushort cardId in mapMissing.Keys)
            {
                // With 3 copies in the deck and 1 owned the excess is 2 and the entry drops to 1;
                // with none owned it reaches 0 and is removed. Reserve cards are not touched.
                cardMap[cardId] = (ushort)((ushort)cardMap[cardId] - (ushort)mapMissing[cardId]);
                if ((ushort)cardMap[cardId] == 0)
                {
                    cardMap.Remove(cardId);
                }
            }
        }

        /// <summary>
        /// Caps one main entry at the owned count, removing it when none are owned, and returns
        /// true only when the entry was lowered; an absent or fully owned id returns false.
        /// </summary>
        public bool RemoveMissingCardByCardId(ushort cardId)
        {
            Hashtable cardMap = m_MainCards;
            if (cardMap.ContainsKey(cardId))
            {
                int cardCount = (ushort)cardMap[cardId];
                int ownCount = Player.GetLocalPlayer().m_OwnCards.GetCardCount(cardId, EOwnCardType.All);
                //missing
                if (cardCount > ownCount)
                {
                    if (ownCount == 0)
                    {
                        cardMap.Remove(cardId);
                    }
                    else
                    {
                        cardMap[cardId] = (ushort)ownCount;
                    }
                    return true;
                }
            }
            return false;
        }


        //检查牌组是否合法
        public EDeckErrorType CheckData(ESceneType sceneType)
        {
            // The do/while(false) block lets each failed check break straight to the return.
            // Checks run in order: hero set, resolvable and of hero type, main size within range,
            // hero usable, per-card rules, then color count. None is only the start value; OK is
            // set only when all pass, so callers compare against OK.
            EDeckErrorType errorType = EDeckErrorType.None;
            do
            {
                //查找英雄卡牌
                if (m_HeroCardId == 0)
                {
                    errorType = EDeckErrorType.NoHero;
                    break;
                }

                CardData heroData = CardDataMgr.GetInstance().GetCardData(m_HeroCardId);
                if (heroData == null)
                {
                    errorType = EDeckErrorType.ErrorHeroId;
                    break;
                }
                if (heroData.GetType() != ECardType.Hero)
                {
                    errorType = EDeckErrorType.ErrorHeroType;
                    break;
                }
                //相同卡牌数量
                int maxSameCardCount = 3;
                //命运英雄相同卡牌数量限制
                if (heroData.HasOtherFlag((uint)ECardOtherFlag.OneSameCard))
                {
                    // Heroes with the OneSameCard flag allow one copy of each card instead of
                    // three.
                    maxSameCardCount = 1;
                }

                uint mainCardCount = (uint)GetMainCardCount();
                if (mainCardCount < GetMinDeckCount(heroData, sceneType))
                {
                    errorType = EDeckErrorType.MainCardCountMin;
                    break;
                }
                if (mainCardCount > GetMaxDeckCount(heroData, sceneType))
                {
                    errorType = EDeckErrorType.MainCardCountMax;
                    break;
                }
                if (!heroData.CanPlayerUse())
                {
                    errorType = EDeckErrorType.PlayerCantUse;
                    break;
                }
                // The hero's level value is the most distinct colors allowed, compared below with
                // the color count of main and reserve cards together.
                int colorCountMax = heroData.m_Level.m_Value;
                ushort deckColor = 0;

                // Pass 0 walks main cards and pass 1 reserve cards; every entry must resolve, must
                // not be a hero and must be usable by the player.
                for (int mr = 0; mr < 2; ++mr)  //在 正牌中和远牌中 查找
                {
                    Hashtable cardMap = (mr == 0) ? m_MainCards : m_ReserveCards;
                    foreach (ushort deckCardId in cardMap.Keys)
                    {
                        CardData data = CardDataMgr.GetInstance().GetCardData(deckCardId);
                        if (data == null)
                        {
                            errorType = EDeckErrorType.CardIdError;
                            // These breaks leave only the foreach; the errorType test after the
                            // for loop ends the whole check.
                            break;
                        }
                        if (data.GetType() == ECardType.Hero)
                        {
                            errorType = EDeckErrorType.CardTypeError;
                            break;
                        }
                        if (!data.CanPlayerUse())
                        {
                            errorType = EDeckErrorType.PlayerCantUse;
                            break;
                        }
                        
                        //最终的数量
                        int deckCardCount = (ushort)cardMap[deckCardId];
                        // A main entry's count includes the same id's reserve copies: main 2 plus
                        // reserve 2 gives 4 and fails a limit of 3. A reserve entry is checked
                        // with its own count.
                        if (mr == 0)
                        {
                            if (m_ReserveCards.ContainsKey(deckCardId))
                            {
                                deckCardCount += (ushort)m_ReserveCards[deckCardId];
                            }
                            //如果为竞技或实时对战
                            if (sceneType == ESceneType.LadderMatch || sceneType == ESceneType.NowMatch ||
                                sceneType == ESceneType.Invite)
                            {
                                // Only in ladder, live-match and invite scenes must the combined
                                // copies not exceed what the local player owns.
                                if ((deckCardCount >
                                     Player.GetLocalPlayer().m_OwnCards.GetCardCount(deckCardId, EOwnCardType.All)))
                                {
                                    //卡牌不足 不能完成制作
                                    errorType = EDeckErrorType.NotEnoughCard;
                                    break;
                                }
                            }
                        }
                        if (deckCardCount > maxSameCardCount)
                        {
                            //卡牌数量超过最大数量限制
                            errorType = EDeckErrorType.SameCardCountLimit;
                            break;
                        }
                        deckColor |= (ushort)data.GetColor();
                    }
                }
                if (errorType != EDeckErrorType.None)
                {
                    break;
                }
                //检查颜色数量
                int deckColorCount = GetColorCount(deckColor);
                if (deckColorCount > colorCountMax)
                {
                    errorType = EDeckErrorType.ColorLimit;
                    break;
                }
                errorType = EDeckErrorType.OK;
            } while (false);
            return errorType;
        }
        //更新牌组合法性
        public void CheckIsValid()
        {
            // Trimming runs first, so the ladder ownership check sees playable counts; this
            // changes the main table as a side effect.
            RemoveMissingCard();
            m_IsValid = (CheckData(ESceneType.LadderMatch) == EDeckErrorType.OK);
        }
 
        //牌组制作所需费用
        public int GetTotalBuildFee()
        {
            // Adds the normal-type build fee once for each lacking copy: 3 in the deck, 1 owned
            // and a fee of 40 add 2 × 40 = 80. Fully owned cards and unresolvable ids add nothing.
            int buildFee = 0;
            foreach (ushort deckCardId in m_MainCards.Keys)
            {
                CardData data = CardDataMgr.GetInstance().GetCardData(deckCardId);
                if (data != null)
                {
                    ushort deckCardCount = (ushort)m_MainCards[deckCardId];
                    int ownCount = Player.GetLocalPlayer().m_OwnCards.GetCardCount(deckCardId, EOwnCardType.All);
                    if (ownCount < deckCardCount)
                    {
                        //要制作的卡牌
                        buildFee += (DeckUI.GetBuildFee(data, EOwnCardType.Normal)) * (deckCardCount - ownCount);
                    }
                }
            }
            return buildFee;
        }
        //获取为拥有的卡
        public Hashtable GetNotOwnCards()
        {
            // Same shortfall rule as GetTotalBuildFee, returned as data.GetId() mapped to the
            // missing copy count.
            Hashtable notOwnTable = new Hashtable();
            foreach (ushort deckCardId in m_MainCards.Keys)
            {
                CardData data = CardDataMgr.GetInstance().GetCardData(deckCardId);
                if (data != null)
                {
                    ushort deckCardCount = (ushort)m_MainCards[deckCardId];
                    int ownCount = Player.GetLocalPlayer().m_OwnCards.GetCardCount(deckCardId, EOwnCardType.All);
                    if (ownCount < deckCardCount)
                    {
                        //要制作的卡牌
                        notOwnTable[data.GetId()]=(ushort)(deckCardCount - ownCount);
                    }
                }
            }
            return notOwnTable;
        }
        public void SerializeToPacket(Packet packet)
        {
            // Shorter layout than ParseStream: name, hero id, main entry count and main pairs
            // only, with no modify count, validity or reserve cards; DeserializeFromPacket reads
            // exactly this.
            packet.Write(m_DeckName);
            packet.Write(m_HeroCardId);
            packet.Write((ushort)m_MainCards.Count);
            foreach (ushort cardId in m_MainCards.Keys)
            {
                packet.Write(cardId);
                packet.Write((ushort)m_MainCards[cardId]);
            }
        }
        public void DeserializeFromPacket(Packet packet)
        {
            m_DeckName = packet.ReadString();
            m_HeroCardId = packet.ReadUInt16();
            ushort mainCardTypeCount = packet.ReadUInt16();
            // Only the main table is replaced; reserve cards, icon, modify count and validity keep
            // their values.
            m_MainCards.Clear();
            for (ushort i = 0; i < mainCardTypeCount; ++i)
            {
                ushort cardId = packet.ReadUInt16();
                ushort cardCount = packet.ReadUInt16();
                m_MainCards.Add(cardId, cardCount);
            }
        }
 
    }
}
