/*
 * Keeps the local player's deck slots in an array that the server fills and resizes through the
 * handlers set up in Register, which must run before those packets arrive. Deck data comes one
 * deck per packet; each is parsed and rechecked locally, and a reply goes out when the local
 * validity differs from the server's flag. Save packets refresh one slot and notify whichever
 * deck-related UIs are open, and an unlock packet resizes the array while keeping existing decks
 * by position. CreateDeckIndexs packs up to five selected deck indexes into one uint.
 */
#region using

using System.Collections.Generic;
using UnityEngine;

#endregion
namespace GameDll
{
    //玩家牌组
    public class Decks
    {
        //所有牌组
        public Player m_Player;
        /// <summary>
        /// Its length tracks m_DeckCount; both are changed together in OnPacket_DeckData and
        /// OnPacket_UnlockDeck.
        /// </summary>
        public Deck[] m_Decks;
        public int m_DeckCount;
        public int m_DefaultDeckIndex=0;  //默认牌组
        //新手实时竞技的牌组
        public int m_DefaultNewPlayerLadderDeckIndex = 0;

        public int GetDeckCount()
        {
            return m_DeckCount;
        }
        /// <summary>
        /// Out-of-range indexes return null rather than throwing.
        /// </summary>
        public Deck GetDeckByIndex(int deckIndex)
        {
            if ((deckIndex >= 0) && (deckIndex < m_DeckCount))
            {
                return m_Decks[deckIndex];
            }
            else
            {
                return null;
            }
        }
        //找到一个空牌组
        public Deck GetAEmptyDeck()
        {
            // Returns the first slot with no main cards, reserve cards or hero, or null when there
            // is none.
            for (int i = 0; i < m_Decks.Length; ++i)
            {
                if (m_Decks[i].IsEmptyDeck())
                {
                    return m_Decks[i];
                }
            }
            return null;
        }
        //找一套可以玩的牌组
        public Deck GetAValidDeck()
        {
            // Uses each deck's stored m_IsValid flag without rechecking.
            for (int i = 0; i < m_Decks.Length; ++i)
            {
                if (m_Decks[i].IsValid())
                {
                    return m_Decks[i];
                }
            }
            return null;
        }
        public void Register()
        {
            NetFramework net = NetFramework.GetInstance();
            net.RegisterPacket(2561, OnPacket_DeckData);
            net.RegisterPacket(2562, OnPacket_SaveDeck);
			net.RegisterPacket(2584, OnPacket_DeckAssistSaveDeck);
            net.RegisterPacket(2564, OnPacket_UnlockDeck);
            net.RegisterPacket(2565, OnPacket_UpdateModifyCount);
        }
        
        public void OnPacket_DeckData(Packet packet)
		{
			// Layout: default deck index, new-player ladder deck index, total slot count and this
			// deck's slot index, then the record ParseStream reads.
			m_DefaultDeckIndex = packet.ReadInt16();
			m_DefaultNewPlayerLadderDeckIndex = packet.ReadInt16();
			ushort totalCount= packet.ReadUInt16();
			ushort index  = packet.ReadUInt16();
			// A changed total reallocates the array and drops every deck already received, so the
			// slot is rebuilt below.
			if (totalCount != m_DeckCount)
			{
				m_DeckCount = totalCount;
				m_Decks = new Deck[m_DeckCount];
			}
			if (m_Decks[index] == null)
			{
				Deck deck = new Deck();
				deck.m_DeckIndex = index;
				m_Decks[index] = deck;
			}
			else
			{
				m_Decks[index].m_DeckIndex = index;
			}
			m_Decks[index].ParseStream(packet);
		    // Read between ParseStream and CheckIsValid, so oldValid is the server's flag;
		    // CheckIsValid also trims cards the player no longer owns.
		    bool oldValid = m_Decks[index].IsValid();
            m_Decks[index].CheckIsValid();
            //valid state changed
            if (oldValid != m_Decks[index].IsValid())
            {
                ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
                // The reply carries the slot index and the local validity as 1 or 0.
                Packet replyPacket = conn.BeginWritePacket(2563);
                replyPacket.Write(index);
                replyPacket.Write((ushort)(m_Decks[index].IsValid() ? 1 : 0));
                conn.EndPacket();
            }
            //检查默认卡牌是否合法
            if (m_DefaultNewPlayerLadderDeckIndex >= m_DeckCount)
            {
                // An out-of-range new-player ladder index falls back to slot 0.
                m_DefaultNewPlayerLadderDeckIndex = 0;
            }
        }
        //每次只会更新一个
        public void OnPacket_SaveDeck(Packet packet)
        {
            // Indexes at or beyond the slot count are ignored; the slot must already hold a Deck
            // from OnPacket_DeckData or OnPacket_UnlockDeck.
            ushort index = packet.ReadUInt16();
            if (index >= m_DeckCount)
            {
                return;
            }

            m_Decks[index].m_DeckIndex = index;
            // No CheckIsValid here, so validity is the flag the server sent.
            m_Decks[index].ParseStream(packet);
            LadderMatchUI ladderUI = (UiMgr.GetInstance().GetInitedUiByTag(EUiTag.LadderMatch)) as LadderMatchUI;
            if (ladderUI != null)
            {
                ladderUI.OnUpdateDeck(index, m_Decks[index]);
            }
            PveUI pveUI = (UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Pve)) as PveUI;
            if (pveUI != null)
            {
                pveUI.OnUpdateDeck(index, m_Decks[index]);
            }
            if (PKInviteUI.GetInstance() != null)
            {
                PKInviteUI.GetInstance().OnUpdateDeck(index, m_Decks[index]);
            }
            DeckUI deckUI = (UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Deck)) as DeckUI;
            if (deckUI != null)
            {
                deckUI.OnDeckUpdate(m_Decks[index]);
            }
            // The saved tip appears only outside a running scene, and only when the deck is valid
            // or the deck UI shows a recommended deck.
            if ((m_Decks[index].IsValid()) || 
                (deckUI!=null && deckUI.m_SubUIType== DeckUI.ESubUIType.ViewRecommendDeck))
            {
                //弹出“牌组已保存”提示
                if (Scene.Get() == null)
                {
                    MessageBox.ShowUpTipString("牌组已保存", true);
                }
            }
            
            LogUtil.LogFormat("卡组数据更新:{0}", index + 1);
            SoundPlayMgr.GetInstance().PlayEffect("SaveCard", ESoundPlayChannel.None);
        }

		/// <summary>
		/// Same update as OnPacket_SaveDeck except that the deck UI is not notified and no tip is
		/// shown.
		/// </summary>
		public void OnPacket_DeckAssistSaveDeck(Packet packet)
		{
			ushort index = packet.ReadUInt16();
            if (index >= m_DeckCount)
            {
                return;
            }

            m_Decks[index].m_DeckIndex = index;
            m_Decks[index].ParseStream(packet);
            LadderMatchUI ladderUI = (UiMgr.GetInstance().GetInitedUiByTag(EUiTag.LadderMatch)) as LadderMatchUI;
            if (ladderUI != null)
            {
                ladderUI.OnUpdateDeck(index, m_Decks[index]);
            }
            PveUI pveUI = (UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Pve)) as PveUI;
            if (pveUI != null)
            {
                pveUI.OnUpdateDeck(index, m_Decks[index]);
            }
            if (PKInviteUI.GetInstance() != null)
            {
                PKInviteUI.GetInstance().OnUpdateDeck(index, m_Decks[index]);
            }
            LogUtil.LogFormat("卡组数据更新:{0}", index + 1);
            SoundPlayMgr.GetInstance().PlayEffect("SaveCard", ESoundPlayChannel.None);
		}

	    //解锁开新牌组
		public void OnPacket_UnlockDeck(Packet packet)
        {
            // count is the new slot total; index is only logged.
            ushort count = packet.ReadUInt16();
            ushort index = packet.ReadUInt16();
			Deck[]  newDecks=new Deck[count];
			// Slots below the old count keep their Deck by position, new slots get empty decks
			// with their index set, and a smaller count drops trailing decks.
			for(int i=0; i<count; ++i)
			{
				if(i<m_DeckCount)
				{
					newDecks[i] = m_Decks[i];
				}
				else
				{
					newDecks[i] = new Deck();
					newDecks[i].m_DeckIndex=(ushort)i;
				}
			}
			m_Decks = newDecks;
            m_DeckCount = count;
            DeckUI deckUI=(UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Deck)) as DeckUI;
            if (deckUI != null)
            {
                if (deckUI.m_SubUIType == DeckUI.ESubUIType.DeckList)
                {
                    deckUI.InitDeckList();
                }
                else if(deckUI.m_SubUIType == DeckUI.ESubUIType.ViewRecommendDeck)
                {
                    deckUI.OnClick_SaveRecommendDeck();
                }
            }
            PveUI pveUi = (UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Pve)) as PveUI;
            if (pveUi != null)
            {
                pveUi.ReSetDeckControl();
            }
            if (PKInviteUI.GetInstance() != null)
            {
                PKInviteUI.GetInstance().OnUpdateGroupDeck();
            }
            MessageBox.ShowUpTipString("获得一个空牌组", true);
            LogUtil.LogFormat("解锁牌组:{0}",index);
        }

		public static uint CreateDeckIndexs(int[] deckIndexArray)
        {
            // Five six-bit slots use 30 bits; more than five entries yield 0.
            if(deckIndexArray.Length > 5)
            {
                return 0;
            }
            
            uint deckIndexs = 0;
            int newIndex = 0;
            for(int i = 0; i < deckIndexArray.Length; ++i)
            {
                if(deckIndexArray[i] >= 0)
                {
                    // Indexes are stored plus one so 0 means an empty slot, and negatives are
                    // skipped without taking a slot: {0, -1, 2} packs 1 into bits 0-5 and 3 into
                    // bits 6-11, giving 1 + 3 × 64 = 193. The mask keeps six bits, so index 63 or
                    // more does not fit.
                    uint newVal = (((uint)(deckIndexArray[i] + 1)) 
                        & 63);
                    deckIndexs = deckIndexs | (newVal << (newIndex * 6));
                    ++newIndex;
                }
            }
            return deckIndexs;
        }

		public static uint CreateDeckIndexs( HashSet<ushort> selectedDeckIndexs)
		{
			// Slot order follows the HashSet's enumeration order, not insertion order.
			int[] deckIndexArray=new int[selectedDeckIndexs.Count];
			int index=0;
			foreach(ushort deckIndex in selectedDeckIndexs)
			{
				deckIndexArray[index]=(int)deckIndex;
				++index;
			}
			return CreateDeckIndexs(deckIndexArray);
		}

        public void OnPacket_UpdateModifyCount(Packet packet)
        {
            ushort index = packet.ReadUInt16();
            ushort value = packet.ReadUInt16();
            m_Decks[index].m_ModifyCount = value;
        }
    }
}
