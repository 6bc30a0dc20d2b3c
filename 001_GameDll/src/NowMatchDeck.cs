/*
 * Holds one live-match scene's state: a card pool mapping card id to count, the current deck and
 * two exchange tables, all refreshed by the OnPacket handlers. The pool handler also refreshes or
 * opens match UI depending on scene type, and the deck handler reads the deck and then both
 * exchange tables from one packet. GetCardCountByCardId answers pool counts for normal and flash
 * copies, and AutoDeck builds a separate deck.
 */
using System;
using System.Collections;
using UnityEngine;

namespace GameDll
{
    public class NowMatchDeck
    {
        public ESceneType m_SceneType;
        public Deck m_Deck;
        public Hashtable m_CardMap;
        /// <summary>
        /// Exactly two tables, created in the constructor and cleared and refilled as a pair.
        /// </summary>
        public Hashtable[] m_ExchangeCards = new Hashtable[2];
        public class CardByWeight
        {
            public CardData m_CardData;
            public UInt16 m_Count;
        }
        public NowMatchDeck(ESceneType sceneType)
        {
            m_Deck = new Deck();
            m_CardMap = new Hashtable();
            m_SceneType = sceneType;
            for (int i = 0; i < m_ExchangeCards.Length; i++)
            {
                m_ExchangeCards[i] = new Hashtable();
            }
        }
        /// <summary>
        /// The pool is cleared and refilled from id/count pairs, where a repeated id makes
        /// Hashtable.Add throw. NowMatch refreshes its UI and, with isOpenDeck, opens the deck UI
        /// showing library info; Now8Match only sets MatchRoomUI's static flag; other scenes just
        /// store the pool.
        /// </summary>
        public void OnPacket_NowMatchCardMap(Packet packet, bool isOpenDeck)
        {
            m_CardMap.Clear();
            UInt16 totalCount = packet.ReadUInt16();
            LogUtil.Log("OnPacket_NowMatchCardMap totalCount=" + totalCount + " SceneType=" +
                             m_SceneType.ToString());
            for (UInt16 i = 0; i < totalCount; ++i)
            {
                UInt16 cardId = packet.ReadUInt16();
                UInt16 count = packet.ReadUInt16();
                m_CardMap.Add(cardId, count);
            }
           if(m_SceneType == ESceneType.NowMatch)
            {
                NowMatchUI nowMatchUI = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.NowMatch) as NowMatchUI;
                if (nowMatchUI != null)
                {
                    nowMatchUI.UpdateUI(true);
                }
                if (isOpenDeck)
                {
                    var arg = new DeckUI.CreateArg(m_SceneType);
                    arg.m_ShowLibraryInfo = true;
                    UiMgr.GetInstance().OpenUi(EUiTag.Deck, UiOpenOptionAndStyle.OPEN_FULL_SCENE_WITH_ARG(arg), null);
                }
            }
            else if (m_SceneType == ESceneType.Now8Match)	//实时竞技8人赛不用跳转到mainmenu场景(此处没法判定mainmenu了，已经进入cardbag场景了)
			{
				if (isOpenDeck)
				{
					MatchRoomUI.s_ShowLibraryInfo = true;
				}
			}
        }
        //获取卡牌数量
        public int GetCardCountByCardId(UInt16 cardId, EOwnCardType ownType)
		{
			// Normal reads the base id, Flash the flash-flagged id, All both: with 2 normal and 1
			// flash copy, All gives 3, Normal 2, Flash 1. Missing ids count 0.
			int outputCount=0;
			if(ownType==EOwnCardType.Normal || ownType==EOwnCardType.All)
			{ 
				//获取正常的数量
				UInt16 cardIdNormal=CardData.GetBaseCardId(cardId);
				if (m_CardMap.ContainsKey(cardIdNormal))
				{
					outputCount=(UInt16)m_CardMap[cardIdNormal];
				}
			}
			int flashCount=0;
			if(ownType==EOwnCardType.Flash || ownType==EOwnCardType.All)
			{
				//获取闪光的数量
				UInt16 cardIdFlash=CardData.AddCardIdFlag(cardId,ECardIdFlag.Flash);
				if (m_CardMap.ContainsKey(cardIdFlash))
				{
					flashCount=(UInt16)m_CardMap[cardIdFlash];
				}
			}
            return (outputCount+flashCount);
        }
        public void OnPacket_NowMatchDeck(Packet packet)
        {
            LogUtil.Log("OnPacket_NowMatchDeck SceneType=" + m_SceneType.ToString());
            m_Deck.ParseStream(packet);
            
            // After the deck record, each exchange table is a count followed by id/count pairs.
            for(int i=0; i<2; ++i)
            {
                m_ExchangeCards[i].Clear();
                ushort cardTotalCount=packet.ReadUInt16();
                for(int index=0; index<cardTotalCount; ++index)
                {
                    // C# evaluates arguments left to right, so the first value read is the key and
                    // the second the count.
                    m_ExchangeCards[i].Add(packet.ReadUInt16(), packet.ReadUInt16());
                }
            }

            NowMatchUI nowMatchUI = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.NowMatch) as NowMatchUI;
            if (nowMatchUI != null)
            {
                nowMatchUI.UpdateUI(true);
            }
            MatchRoomUI matchRoomUI = UiMgr.GetInstance().GetUiByTag(EUiTag.MatchRoom) as MatchRoomUI;
            if (matchRoomUI != null)
            {
                matchRoomUI.UpdateUIByStatus();
            }
        }

        public void OnPacket_ExchangeReserveResult(Packet packet)
        {
            for (int i = 0; i < 2; ++i)
            {
                m_ExchangeCards[i].Clear();
                ushort cardTotalCount = packet.ReadUInt16();
                for (int index = 0; index < cardTotalCount; ++index)
                {
                    m_ExchangeCards[i].Add(packet.ReadUInt16(), packet.ReadUInt16());
                }
            }
        }

        /// <summary>
        /// Empties both tables without reading from the packet.
        /// </summary>
        public void OnPacket_ExchangeReserveReset(Packet packet)
        {
            for (int i = 0; i < 2; ++i)
            {
                m_ExchangeCards[i].Clear();
            }
        }

        //智能组牌
        public Deck AutoDeck()
        {
            // Returns a fresh deck carrying the current modify count; m_Deck is not replaced.
            AutoDeck autoDeck = new AutoDeck();
            autoDeck.m_SceneType = m_SceneType;
            autoDeck.m_Deck = new Deck();
            autoDeck.m_Deck.m_ModifyCount = m_Deck.m_ModifyCount;
            autoDeck.Run();
            return autoDeck.m_Deck;
        }
    }
}
