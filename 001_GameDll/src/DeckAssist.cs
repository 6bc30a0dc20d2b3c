/*
 * Client side of deck-assist sessions, in which one player asks another to help build a deck.
 * Server packets bound in Register drive the flow. An incoming request shows an agree/refuse box,
 * and the answer goes back as packet 2582. Result and response packets set the session status and
 * target. The own-cards packet loads the deck, card tables and hero set and opens the deck UI in
 * assist mode. m_Status, m_TargetPlayerId, m_TargetPlayerName, m_DeckIndex and m_Cards are shared
 * session state; End, Reset and an Update to None clear them together, and most handlers end by
 * refreshing the deck UI's list status if that UI exists.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace GameDll
{
    public class DeckAssist
    {
        public Player m_Player;
        /// <summary>
        /// Status as last sent by the server; Reset compares its numeric value with 2 to decide
        /// whether to tell the server the session is over.
        /// </summary>
        public EDeckAssistStatus m_Status;
        public UInt64 m_TargetPlayerId;
        public string m_TargetPlayerName = "";
        public UInt16 m_DeckIndex;
        public Deck m_Deck;
        /// <summary>
        /// Two owned-card tables mapping card id to count, both stored as boxed UInt16.
        /// GetCardCount reads index 0 with base ids and index 1 with base ids plus 10000. Lookups
        /// must use ushort keys, since a boxed int key would not match an entry.
        /// </summary>
        public Hashtable[] m_Cards = new Hashtable[2];
        /// <summary>
        /// Hero ids filled from the own-cards packet; the hero queries at the end of the class
        /// answer only from this set.
        /// </summary>
        public HashSet<ushort> m_BuyHero = new HashSet<ushort>();
        /// <summary>
        /// Creates both tables up front so the Clear and Add calls in the handlers never meet a
        /// null entry.
        /// </summary>
        public DeckAssist()
        {
            for (int i = 0; i < m_Cards.Length; i++)
            {
                m_Cards[i] = new Hashtable();
            }
        }

        /// <summary>
        /// Handlers run only after this registration. Id 2585 is both the end notice received here
        /// and the packet Reset sends.
        /// </summary>
        public void Register()
        {
            NetFramework framework = NetFramework.GetInstance();
            framework.RegisterPacket(2580, OnPacket_DeckAssistRequest);
            framework.RegisterPacket(2581, OnPacket_DeckAssistRequestResult);
            framework.RegisterPacket(2582, OnPacket_DeckAssistResponse);
            framework.RegisterPacket(2583, OnPacket_DeckAssistOwnCards);
            framework.RegisterPacket(2585, OnPacket_DeckAssistEnd);
            framework.RegisterPacket(2586, OnPacket_DeckAssistUpdate);
        }

        /// <summary>
        /// Closes the pending request box whoever sent it; the reason only tells why.
        /// </summary>
        public void CloseExistMsgBox(EDeckAssistReason reason)
        {
            CloseExistMsgBox(0ul);
        }

        /// <summary>
        /// Finds the box by its fixed name and expects its data object to hold the requester id as
        /// a ulong. A box from any requester other than cmpPlayerId is refused through
        /// OnClick_Refuse and then removed; a box from cmpPlayerId is kept. With the default 0,
        /// every box holding a nonzero id is refused and closed.
        /// </summary>
        public void CloseExistMsgBox(ulong cmpPlayerId = 0)
        {
            Transform textOrPic = TipsCanvas.Instance().GetUiByFixName("DeckAssist");
            if ((textOrPic != null))
            {
                GamePlugin.DataComponent dataCom = textOrPic.GetComponent<GamePlugin.DataComponent>();
                if ((dataCom != null) && (dataCom.GetObject() != null) && (dataCom.GetObject() is ulong) && (ulong)dataCom.GetObject() != cmpPlayerId)
                {
                    OnClick_Refuse(dataCom.GetObject());
                    TipsCanvas.Instance().RemoveUiByFixName("DeckAssist");
                    LogUtil.Log("ClientInterrupt TargetPlayerId=" + (UInt64)dataCom.GetObject());
                }
            }
        }

        /// <summary>
        /// Reads the request in wire order: id, name, icon, a UInt16, then the message. An empty
        /// message gets a fixed default text. A box from a different requester is refused and
        /// closed first. The new box carries the requester id as its callback argument, so both
        /// buttons receive that id, and clicking outside it does not close it.
        /// </summary>
        public void OnPacket_DeckAssistRequest(Packet packet)
        {
            UInt64 playerId = packet.ReadUint64();
            string playerName = packet.ReadString();
            UInt32 headIcon = packet.ReadUint();
            UInt16 welcome = packet.ReadUInt16();
            string words = packet.ReadString();
            if (words == "")
            {
                words = "请帮忙组一套牌";
            }
            CloseExistMsgBox(playerId);
            MessageBox.Show(new MessageBoxArg("DeckAssist", "组牌求助", string.Format("<color=#ff3600ff>{0}</color>:\n{1}", playerName, words), "同意", OnClick_Agree, "婉拒", OnClick_Refuse) { m_CallbackArg = playerId, m_IsClickAnywhereToClose = false });
            // Records the requester as a personal-channel chat sender with their name and icon.
            ChatBox.Message chatMessage = new ChatBox.Message()
            {
                channelId = (int)EChatChannel.EChatChannel_Person,
                senderId = playerId.ToString(),
                senderName = playerName,
                senderIcon = (int)headIcon,
            };
            FriendsMrg.GetInstance().UpdateMessage(chatMessage, false);
            LogUtil.Log("OnPacket_DeckAssistRequest m_Status=" + m_Status + " requestPlayerName=" + playerName);
        }

        /// <summary>
        /// Sends packet 2582 with the requester id and 1 for agreement.
        /// </summary>
        public void OnClick_Agree(object arg)
        {
            UInt64 playerId = (UInt64)arg;
            ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
            Packet packet = conn.BeginWritePacket(2582);
            packet.Write(playerId);
            packet.Write((UInt16)1);
            conn.EndPacket();
        }

        /// <summary>
        /// Sends the same packet as OnClick_Agree, but with 0 for refusal. A zero id sends nothing.
        /// </summary>
        public void OnClick_Refuse(object arg)
        {
            UInt64 playerId = (UInt64)arg;
            if (playerId <= 0)
            {
                return;//关闭弹窗时使用
            }
            ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
            Packet packet = conn.BeginWritePacket(2582);
            packet.Write(playerId);
            packet.Write((UInt16)0);
            conn.EndPacket();
        }

        /// <summary>
        /// Handles the answer to this client's own request by setting the status, target and deck
        /// index. Requesting shows a waiting tip. None clears the card tables but leaves the target
        /// fields as read. The deck list is refreshed and the target is added as a chat sender.
        /// </summary>
        public void OnPacket_DeckAssistRequestResult(Packet packet)
        {
            m_Status = (EDeckAssistStatus)packet.ReadUint();
            m_TargetPlayerId = packet.ReadUint64();
            m_TargetPlayerName = packet.ReadString();
            UInt32 headIcon = packet.ReadUint();
            m_DeckIndex = packet.ReadUInt16();
            if (m_Status == EDeckAssistStatus.Requesting)
            {
                MessageBox.ShowUpTipString("已发出协助组牌请求,等待对方回应", true, 0);
            }
            else if (m_Status == EDeckAssistStatus.None)
            {
                for (int i = 0; i < m_Cards.Length; i++)
                {
                    m_Cards[i].Clear();
                }
            }
            DeckUI deckUI = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Deck) as DeckUI;
            if (deckUI != null)
            {
                deckUI.UpdateDeckListStatus();
            }
            ChatBox.Message chatMessage = new ChatBox.Message()
            {
                channelId = (int)EChatChannel.EChatChannel_Person,
                senderId = m_TargetPlayerId.ToString(),
                senderName = m_TargetPlayerName,
                senderIcon = (int)headIcon,
            };
            FriendsMrg.GetInstance().UpdateMessage(chatMessage, false);
            LogUtil.Log("OnPacket_DeckAssistRequestResult m_Status=" + m_Status + " m_TargetPlayerName=" + m_TargetPlayerName + " m_DeckIndex=" + m_DeckIndex);
        }

        /// <summary>
        /// isAgree is true only for the value 1; any other value counts as a refusal. On refusal
        /// the target id, name and deck index are cleared after the tip has used the name, while
        /// m_Status keeps the value from the packet.
        /// </summary>
        public void OnPacket_DeckAssistResponse(Packet packet)
        {
            m_Status = (EDeckAssistStatus)packet.ReadUint();
            m_TargetPlayerId = packet.ReadUint64();
            m_TargetPlayerName = packet.ReadString();
            bool isAgree = packet.ReadUInt16() == 1;
            if (isAgree)
            {
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), string.Format(Util.GetString("TargetPlayerAcceptDeckAssist"), m_TargetPlayerName), "__MessageBoxNormalTip__");
            }
            else
            {
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), string.Format(Util.GetString("TargetPlayerIsBusyForDeckAssist"), m_TargetPlayerName), "__MessageBoxNormalTip__");
                m_TargetPlayerId = 0;
                m_TargetPlayerName = "";
                m_DeckIndex = 0;
            }
            DeckUI deckUI = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Deck) as DeckUI;
            if (deckUI != null)
            {
                deckUI.UpdateDeckListStatus();
            }
            LogUtil.Log("OnPacket_DeckAssistResponse m_Status=" + m_Status + " m_TargetPlayerName=" + m_TargetPlayerName + " isAgree=" + isAgree);
        }

        /// <summary>
        /// Wire order: status, target, deck index, deck body parsed by Deck.ParseStream, and the
        /// table count. Each table then has a pair count followed by (card id, count) pairs. A hero
        /// count and the hero ids come last. The UI is opened only after all of this, so it sees
        /// the new deck, tables and hero set.
        /// </summary>
        public void OnPacket_DeckAssistOwnCards(Packet packet)
        {
            m_Status = (EDeckAssistStatus)packet.ReadUint();
            m_TargetPlayerId = packet.ReadUint64();
            m_TargetPlayerName = packet.ReadString();
            m_DeckIndex = packet.ReadUInt16();
            m_Deck = new Deck();
            m_Deck.m_DeckIndex = m_DeckIndex;
            m_Deck.ParseStream(packet);
            // More than two tables would overrun m_Cards, so the handler stops here. Status,
            // target and m_Deck are already replaced, but the hero set and UI are left untouched.
            // Tables beyond cardAmount keep their old contents.
            UInt16 cardAmount = packet.ReadUInt16();
            if (cardAmount > 2)
            {
                return;
            }
            for (int i = 0; i < cardAmount; i++)
            {
                m_Cards[i].Clear();
                UInt16 count = packet.ReadUInt16();
                for (int j = 0; j < count; j++)
                {
                    UInt16 cardId = packet.ReadUInt16();
                    UInt16 num = packet.ReadUInt16();
                    // Hashtable.Add throws ArgumentException if a card id repeats within one
                    // table.
                    m_Cards[i].Add(cardId, num);
                }
            }
            m_BuyHero.Clear();
            {
                ushort heroAmount = packet.ReadUInt16();
                for (ushort i = 0; i < heroAmount; ++i)
                {
                    ushort heroId = packet.ReadUInt16();
                    m_BuyHero.Add(heroId);
                }
            }
            DeckUI.CreateArg deckUiArg = new DeckUI.CreateArg(ESceneType.LadderMatch, null);
            deckUiArg.m_SubUIType = DeckUI.ESubUIType.DeckAssist;
            deckUiArg.m_Deck = m_Deck;
            // While watching a game, the UI is not opened now. The open request is stored as the
            // UI manager's watch-mode back argument, and the watched game is given up through
            // OnGiveup. Otherwise the deck UI opens full scene in DeckAssist mode with m_Deck.
            if (Scene.Get() != null && Scene.Get().m_IsWatchMode)
            {
                OpenSubUIArg arg = new OpenSubUIArg();
                arg.m_OpenSubTag = EUiTag.Deck;
                arg.m_OptionAndStyle = UiOpenOptionAndStyle.OPEN_FULL_SCENE_WITH_ARG(deckUiArg);
                UiMgr.GetInstance().m_WatchModeBackArg = arg;
                GameScene.Get().OnGiveup();
            }
            else
            {
                UiMgr.GetInstance().OpenUi(EUiTag.Deck, UiOpenOptionAndStyle.OPEN_FULL_SCENE_WITH_ARG(deckUiArg));
            }
            // If a deck UI exists in another sub mode, it is switched to DeckAssist, given m_Deck
            // and redrawn, so an existing UI shows the assist deck too.
            DeckUI deckUI = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Deck) as DeckUI;
            if (deckUI != null)
            {
                deckUI.UpdateDeckListStatus();
                if (deckUI.m_SubUIType != DeckUI.ESubUIType.DeckAssist)
                {
                    deckUI.m_SubUIType = DeckUI.ESubUIType.DeckAssist;
                    deckUI.m_Deck = m_Deck;
                    deckUI.UpdateUI();
                }
            }
            LogUtil.Log("OnPacket_DeckAssistOwnCards m_Status=" + m_Status + " m_TargetPlayerName=" + m_TargetPlayerName + " m_DeckIndex=" + m_DeckIndex);
        }

        /// <summary>
        /// Reads the saved flag, reason, target id and a message. With no local session (None) and
        /// a nonzero target, it only removes the pending request box if that box belongs to the
        /// target, then returns without touching state. Otherwise the tip depends on saved (1)
        /// versus interrupted, on the local status and on whether reason is "LeaveGame". After
        /// that, the session fields and card tables are cleared, while m_Deck and m_BuyHero stay as
        /// they were.
        /// </summary>
        public void OnPacket_DeckAssistEnd(Packet packet)
        {
            UInt16 isSavedDeck = packet.ReadUInt16();
            string reason = packet.ReadString();
            UInt64 targetPlayerId = packet.ReadUint64();
            string words = packet.ReadString();
            if (m_Status == EDeckAssistStatus.None && targetPlayerId > 0)
            {
                Transform textOrPic = TipsCanvas.Instance().GetUiByFixName("DeckAssist");
                if ((textOrPic != null))
                {
                    GamePlugin.DataComponent dataCom = textOrPic.GetComponent<GamePlugin.DataComponent>();
                    if ((dataCom != null) && (dataCom.GetObject() != null) && (dataCom.GetObject() is ulong) && (ulong)dataCom.GetObject() == targetPlayerId)
                    {
                        TipsCanvas.Instance().RemoveUiByFixName("DeckAssist");
                        LogUtil.Log("OnPacket_DeckAssistEnd TargetPlayerId=" + (UInt64)dataCom.GetObject());
                    }
                }
                return;
            }
            if (isSavedDeck == 1)
            {
                // RequestOK shows a normal tip naming the target. For Accepted or SavedDeck,
                // reason "LeaveGame" shows a box whose close callback shuts the assist deck UI;
                // any other reason shows a short up tip. Any other status shows nothing but still
                // resets below.
                if (m_Status == EDeckAssistStatus.RequestOK)
                {
                    if (reason == "LeaveGame")
                    {
                        MessageBox.ShowNormalTip(Util.GetString("Prompt"), Util.GetString("TargetPlayerLeaveGameFinish", m_TargetPlayerName), "__MessageBoxNormalTip__");
                    }
                    else
                    {
                        MessageBox.ShowNormalTip(Util.GetString("Prompt"), Util.GetString("TargetPlayerDeckFinish", m_TargetPlayerName), "__MessageBoxNormalTip__");
                    }
                }
                else if (m_Status == EDeckAssistStatus.Accepted || m_Status == EDeckAssistStatus.SavedDeck)
                {
                    if (reason == "LeaveGame")
                    {
                        MessageBox.Show(new MessageBoxArg("DeckAssist", Util.GetString("Prompt"), Util.GetString("RequesterLeaveGameDeckInterrupt", m_TargetPlayerName), "", null, "", OnCloseDeckUI));
                    }
                    else
                    {
                        MessageBox.ShowUpTipString(Util.GetString("DeckAssistFinish"), true, 0);
                    }
                }
            }
            else
            {
                if (m_Status == EDeckAssistStatus.RequestOK)
                {
                    if (reason == "LeaveGame")
                    {
                        MessageBox.ShowNormalTip(Util.GetString("Prompt"), Util.GetString("TargetPlayerLeaveGameInterrupt", m_TargetPlayerName), "__MessageBoxNormalTip__");
                    }
                    else
                    {
                        MessageBox.ShowNormalTip(Util.GetString("Prompt"), Util.GetString("TargetPlayerDeckInterrupt", m_TargetPlayerName), "__MessageBoxNormalTip__");
                    }
                }
                else if (m_Status == EDeckAssistStatus.Accepted || m_Status == EDeckAssistStatus.SavedDeck)
                {
                    if (reason == "LeaveGame")
                    {
                        MessageBox.Show(new MessageBoxArg("DeckAssist", Util.GetString("Prompt"), Util.GetString("RequesterLeaveGameDeckInterrupt", m_TargetPlayerName), "", null, "", OnCloseDeckUI));
                    }
                    else
                    {
                        MessageBox.ShowUpTipString(Util.GetString("DeckAssistInterrupt"), true, 0);
                    }
                }
            }
            m_Status = EDeckAssistStatus.None;
            m_TargetPlayerId = 0;
            m_TargetPlayerName = "";
            m_DeckIndex = 0;
            for (int i = 0; i < m_Cards.Length; i++)
            {
                m_Cards[i].Clear();
            }
            DeckUI deckUI = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Deck) as DeckUI;
            if (deckUI != null)
            {
                deckUI.UpdateDeckListStatus();
            }
            LogUtil.Log("OnPacket_DeckAssistEnd isSavedDeck=" + isSavedDeck + " reason=" + reason);
        }

        /// <summary>
        /// Only a deck UI in DeckAssist mode is closed, so a deck UI opened for ordinary editing
        /// stays open when the box closes.
        /// </summary>
        public void OnCloseDeckUI(object arg)
        {
            DeckUI deckUI = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Deck) as DeckUI;
            if (deckUI == null || deckUI.m_SubUIType != DeckUI.ESubUIType.DeckAssist)
            {
                return;
            }
            UiMgr.GetInstance().CloseUi(EUiTag.Deck);
        }

        /// <summary>
        /// Status-only update. None clears the target, deck index and card tables; any other value
        /// keeps them.
        /// </summary>
        public void OnPacket_DeckAssistUpdate(Packet packet)
        {
            m_Status = (EDeckAssistStatus)packet.ReadUint();
            if (m_Status == EDeckAssistStatus.None)
            {
                m_TargetPlayerId = 0;
                m_TargetPlayerName = "";
                m_DeckIndex = 0;
                for (int i = 0; i < m_Cards.Length; i++)
                {
                    m_Cards[i].Clear();
                }
            }
            DeckUI deckUI = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Deck) as DeckUI;
            if (deckUI != null)
            {
                deckUI.UpdateDeckListStatus();
            }
            LogUtil.Log("OnPacket_DeckAssistUpdate m_Status=" + m_Status);
        }

        /// <summary>
        /// All adds the counts from both tables for the base id and for the base id plus 10000. For
        /// example, base 123 with 2 in table 0 and 1 stored as 10123 in table 1 gives 3. Normal and
        /// Flash look in the table indexed by the enum's numeric value, which must be 0 or 1, using
        /// the id mapped the same way. Any other type, or a missing id, gives 0.
        /// </summary>
        public int GetCardCount(UInt16 cardId, EOwnCardType ownType)
        {
            if (ownType == EOwnCardType.All)
            {
                int cardCount = 0;
                ushort baseCardId = CardData.GetBaseCardId(cardId);
                for (int i = 0; i < 2; ++i)
                {
                    cardId = (ushort)(baseCardId + i * 10000);
                    Hashtable cards = m_Cards[i];
                    if (cards.ContainsKey(cardId))
                    {
                        cardCount += (UInt16)cards[cardId];
                    }
                }
                return cardCount;
            }
            else if (ownType == EOwnCardType.Normal || ownType == EOwnCardType.Flash)
            {
                if (ownType == EOwnCardType.Flash)
                {
                    cardId = (ushort)(CardData.GetBaseCardId(cardId) + 10000);
                }
                else
                {
                    cardId = CardData.GetBaseCardId(cardId);
                }
                Hashtable cards = m_Cards[(int)ownType];
                if (cards.ContainsKey(cardId))
                {
                    return (UInt16)cards[cardId];
                }
            }
            return 0;
        }

        /// <summary>
        /// When the numeric status is above 2, an empty packet 2585 tells the server to end the
        /// session. Local state is then cleared as in OnPacket_DeckAssistEnd, but no tip is shown.
        /// </summary>
        public void Reset()
        {
            if ((int)m_Status > 2)
            {
                ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
                conn.BeginWritePacket(2585);
                conn.EndPacket();
            }
            m_Status = EDeckAssistStatus.None;
            m_TargetPlayerId = 0;
            m_TargetPlayerName = "";
            m_DeckIndex = 0;
            for (int i = 0; i < m_Cards.Length; i++)
            {
                m_Cards[i].Clear();
            }
            DeckUI deckUI = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Deck) as DeckUI;
            if (deckUI != null)
            {
                deckUI.UpdateDeckListStatus();
            }
        }

        /// <summary>
        /// Returns the highest level among usable hero cards that are in m_BuyHero, or 0 if none
        /// qualify. For example, usable bought heroes at levels 2 and 3 give 3.
        /// </summary>
        public int GetMaxColorCountHasOpen()
        {
            int level = 0;
            foreach (CardData cardData in CardDataMgr.GetInstance().m_HeroCards)
            {
                if (cardData.CanPlayerUse() && m_BuyHero.Contains(cardData.GetId()) && cardData.m_Level.m_Value > level)
                {
                    level = (ushort)cardData.m_Level.m_Value;
                }
            }
            return level;
        }

        /// <summary>
        /// Looks up the card for each open-hero key. A key is kept when its card's level equals
        /// level and the card's id is in m_BuyHero; results follow the dictionary's key enumeration
        /// order.
        /// </summary>
        public List<ushort> GetJobHeroByLevel(ushort level)
        {
            List<ushort> list = new List<ushort>();
            foreach (ushort key in HeroOpenDataMgr.GetInstance().m_HeroOpenData.Keys)
            {
                CardData heroCardData = CardDataMgr.GetInstance().GetCardData(key);
                if (heroCardData.GetLevel().m_Value == level && m_BuyHero.Contains(heroCardData.GetId()))
                {
                    list.Add(key);
                }
            }
            return list;
        }

        /// <summary>
        /// True only for ids present in m_BuyHero.
        /// </summary>
        public bool IsHeroUnlockOrOpen(ushort heroId)
        {
            if (m_BuyHero.Contains(heroId))
            {
                return true;
            }
            return false;
        }
    }
}
