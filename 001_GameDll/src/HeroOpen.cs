/*
 * Keeps the client's list of heroes the player has bought and per-match-type hero win/loss counts,
 * both filled by server packets, and answers whether a hero may be used. Register must run first
 * so the three handlers are wired to the network framework. InitData replaces the bought list and
 * the win tables, WinRateUpdate patches one entry, and UnlockSucess appends one hero and refreshes
 * open UI. SendUnlock only sends the request, and the open checks read config from HeroOpenDataMgr
 * and the local player's level, achievement points and dungeon stars.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System;

namespace GameDll
{
    public class HeroOpen
    {
        public List<ushort> m_BuyHero = new List<ushort>();
        /// <summary>
        /// One Hashtable per match type, indexed 0 to 9, mapping a ushort hero id to its WinRate;
        /// all ten are created in the constructor so the handlers can index any slot without null
        /// checks.
        /// </summary>
        public Hashtable[] m_HeroWinRates = new Hashtable[10];
        public Player m_Player;
        NetFramework m_NetFramework;
        ClientConnection m_WorldConn;

        public HeroOpen()
        {
            for (int i = 0; i < 10; i++)
            {
                m_HeroWinRates[i] = new Hashtable();
            }
            m_NetFramework = NetFramework.GetInstance();
            m_WorldConn = m_NetFramework.GetClientConnection();
        }
        public void Register()
        {
            NetFramework net = NetFramework.GetInstance();
            net.RegisterPacket((ushort)EHeroOpenPacket.EHeroOpen_InitData, new ClientConnection.PacketEventHandler(OnPacket_InitData));
            net.RegisterPacket((ushort)EHeroOpenPacket.EHeroOpen_UnlockSucess, new ClientConnection.PacketEventHandler(OnPacket_UnlockSucess));
            net.RegisterPacket((ushort)EHeroOpenPacket.WinRateUpdate, new ClientConnection.PacketEventHandler(OnPacket_WinRateUpdate));
        }
        /// <summary>
        /// Payload order: a ushort count of bought hero ids and the ids, then a ushort match-type
        /// count, and per type a ushort hero count followed by (hero id, win uint, lose uint)
        /// records.
        /// </summary>
        public void OnPacket_InitData(Packet packet)
        {
            m_BuyHero.Clear();
            ushort count = packet.ReadUInt16();
            for (int i = 0; i < count; i++)
            {
                ushort heroId = packet.ReadUInt16();
                m_BuyHero.Add(heroId);
            }
            ushort matchCount = packet.ReadUInt16();
            // With more than ten match types the rest of the packet is left unread and every win
            // table keeps its old data, although the bought list has already been replaced.
            if (matchCount > m_HeroWinRates.Length)
            {
                return;
            }
            for (int i = 0; i < matchCount; i++)
            {
                // Only the slots the packet covers are cleared: with matchCount 3, tables 3 to 9
                // keep their earlier data. Hashtable.Add throws if one type lists the same hero
                // twice.
                m_HeroWinRates[i].Clear();
                ushort heroCount = packet.ReadUInt16();
                for(int j = 0; j < heroCount; j++)
                {
                    ushort heroId = packet.ReadUInt16();
                    WinRate data = new WinRate();
                    data.m_WinCount = packet.ReadUint();
                    data.m_LoseCount = packet.ReadUint();
                    m_HeroWinRates[i].Add(heroId,data);
                }
            }
        }
        /// <summary>
        /// Upserts one hero's counts from hero id, match type, win and lose; a type of 10 or more
        /// returns before the counts are read.
        /// </summary>
        public void OnPacket_WinRateUpdate(Packet packet)
        {
            ushort heroId = packet.ReadUInt16();
            ushort matchType = packet.ReadUInt16();
            if (matchType >= m_HeroWinRates.Length)
            {
                return;
            }
            WinRate winRate = null;
            if (m_HeroWinRates[matchType].ContainsKey(heroId))
            {
                winRate = (WinRate)m_HeroWinRates[matchType][heroId];
            }
            else
            {
                winRate = new WinRate();
                m_HeroWinRates[matchType].Add(heroId,winRate);
            }
            winRate.m_WinCount = packet.ReadUint();
            winRate.m_LoseCount = packet.ReadUint();
            LogUtil.Log("OnPacket_WinRateUpdate heroId=" + heroId + " matchType=" + matchType + " win=" + winRate.m_WinCount + " lose=" + winRate.m_LoseCount);
        }
        /// <summary>
        /// The id is appended without a duplicate check; IsUnlockHero only tests membership, so a
        /// repeat does not change its answer.
        /// </summary>
        public void OnPacket_UnlockSucess(Packet packet)
        {
            ushort heroId = packet.ReadUInt16();
            m_BuyHero.Add(heroId);

            PlayerInfoUI playerInfo = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.PlayerInfo) as PlayerInfoUI;
            if(playerInfo!=null)
            {
                playerInfo.UpdateUI(heroId);
            }

            DeckUI deck = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Deck) as DeckUI;
            // The deck's hero list is refreshed only when the deck UI is on its Deck sub-view and
            // the hero panel is active in the hierarchy.
            if (deck != null && deck.m_SubUIType == DeckUI.ESubUIType.Deck && deck.m_HeroControl.m_Root.gameObject.activeInHierarchy)
            {
                deck.m_HeroControl.OnHeroUnlockSuccess((ushort)heroId);
            }
            MessageBox.ShowUpTipString(Util.GetString("HeroUnLock"));
        }
        /// <summary>
        /// Returns without sending when the hero has no open config, and shows the buy-money prompt
        /// when the local player's money is below the config price. m_BuyHero changes only when the
        /// unlock success packet arrives.
        /// </summary>
        public void SendUnlock(ushort heroId)
        {
            HeroOpenData data = HeroOpenDataMgr.GetInstance().GetHeroOpenData(heroId);
            if (data == null)
            {
                return;
            }
            if (Player.GetLocalPlayer().m_Money < data.m_Money)
            {
                BuyTipUI.ShowBuyMoneyTip();
                return;
            }
            ClientConnection conn = m_WorldConn;
            Packet packet = conn.BeginWritePacket((ushort)EHeroOpenPacket.EHeroOpen_Unlock);
            packet.Write(heroId);
            if (!conn.EndPacket())
            {
                return;
            }
        }
        public bool IsUnlockHero(ushort heroId)
        {
            if (m_BuyHero.Contains(heroId))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Static check that ignores the bought list. The Glod flag opens every hero; otherwise
        /// None and Register pass, Level and Achievement compare the player's level or achievement
        /// points with m_Value (level 10 against value 10 passes), ChongZhi never passes, and
        /// PassDup needs every level of dungeon m_Value to have a recorded star. Heroes without
        /// config are closed.
        /// </summary>
        public static bool IsHeroCanOpen(ushort heroId)
        {
            if(Player.GetLocalPlayer()!=null && Player.GetLocalPlayer().HasFlag((uint)EPlayerFlag.Glod))
            {
                return true;
            }
            HeroOpenData data = HeroOpenDataMgr.GetInstance().GetHeroOpenData(heroId);
            if (data == null)
            {
                return false;
            }
            if(data.m_OpenType ==EHeroOpenType.None)
            {
                return true;
            }
            if(data.m_OpenType == EHeroOpenType.Level)
            {
                if(Player.GetLocalPlayer().m_Level >= data.m_Value)
                {
                    return true;
                }
            }
            else if(data.m_OpenType == EHeroOpenType.Register)
            {
                return true;
            }
            else if(data.m_OpenType == EHeroOpenType.Achievement)
            {
                if(Player.GetLocalPlayer().m_AchPoint >= data.m_Value)
                {
                    return true;
                }
            }
            else if(data.m_OpenType == EHeroOpenType.ChongZhi)
            {
            }
            else if (data.m_OpenType == EHeroOpenType.PassDup)
            {
                DupData dupData = DupDataMgr.GetInstance().GetDupData((ushort)data.m_Value);
                if (dupData != null)
                {
                    bool isAllComplete = true;
                    // A dungeon with an empty level list counts as complete; an unknown dungeon id
                    // falls through to false.
                    foreach (LevelData levelData in dupData.m_DupList)
                    {
                        if (Player.GetLocalPlayer().m_DupScene.GetRecordStar(levelData.m_LevelId) <= 0)
                        {
                            isAllComplete = false;
                            break;
                        }
                    }
                    if (isAllComplete)
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Unlike IsHeroCanOpen, a bought hero passes first and the Glod flag is not checked. Level
        /// and Register types pass only when bought, because they reach the last line, which is
        /// true only for None.
        /// </summary>
        public bool IsHeroUnlockOrOpen(ushort heroId)
        {
            if (IsUnlockHero(heroId))
            {
                return true;
            }
            HeroOpenData data = HeroOpenDataMgr.GetInstance().GetHeroOpenData(heroId);
            if (data == null)
            {
                return false;
            }
            if (data.m_OpenType == EHeroOpenType.Achievement)
            {
                if (Player.GetLocalPlayer().m_AchPoint >= data.m_Value)
                {
                    return true;
                }
            }
            else if (data.m_OpenType == EHeroOpenType.ChongZhi)
            {
                return false;
            }
            else if (data.m_OpenType == EHeroOpenType.PassDup)
            {
                DupData dupData = DupDataMgr.GetInstance().GetDupData((ushort)data.m_Value);
                if (dupData != null)
                {
                    bool isAllComplete = true;
                    foreach (LevelData levelData in dupData.m_DupList)
                    {
                        if (Player.GetLocalPlayer().m_DupScene.GetRecordStar(levelData.m_LevelId) <= 0)
                        {
                            isAllComplete = false;
                            break;
                        }
                    }
                    if (isAllComplete)
                        return true;
                }
            }
            return (EHeroOpenType.None == data.m_OpenType);
        }
        /// <summary>
        /// Returns the highest card level value among player-usable hero cards whose hero is
        /// bought, open or openable, or 0 when none qualify. The first test goes through the local
        /// player's HeroOpen rather than this instance.
        /// </summary>
        public int GetMaxColorCountHasOpen()
        {
            int maxColorCount = 0;
            List<CardData> heroCards = CardDataMgr.GetInstance().m_HeroCards;
            foreach (CardData card in heroCards)
            {
                if (card.CanPlayerUse())
                {
                    if (Player.GetLocalPlayer().m_HeroOpen.IsHeroUnlockOrOpen(card.GetId()) || IsHeroCanOpen(card.GetId()))
                    {
                        if (card.m_Level.m_Value > maxColorCount)
                            maxColorCount = (ushort)card.m_Level.m_Value;
                    }
                }
            }
            return maxColorCount;
        }
    }
    
}
