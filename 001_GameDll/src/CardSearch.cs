/*
 * Builds the sorted card list for the deck UI: DoSearch picks a source by scene, passes each card
 * through CheckCardByFilter against the CardFilter and the mode switches, and sorts the result. In
 * the two Now match scenes the source is the player's matching deck, with repeated card ids
 * reduced to one entry; in other scenes it is every loaded card except flagged ones. Three static
 * comparers order cards by level, colour, merged type and id in different priorities.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameDll
{
    public class CardSearch
    {
        /// <summary>
        /// May be null; in that case the Build sub-UI exceptions in DoSearch and CheckCardByFilter
        /// never apply.
        /// </summary>
        public DeckUI m_DeckUI;
        public CardFilter m_CardFilter;
        /// <summary>
        /// Sets both the card source in DoSearch and whether ownership is counted against the
        /// player's owned cards.
        /// </summary>
        public ESceneType m_SceneType;

        /// <summary>
        /// Mode switches read only by CheckCardByFilter; the first three each add a rejection rule,
        /// and m_IsDeckAssist changes which collection ownership is counted in.
        /// </summary>
        public bool m_IsOpenCards = false;
        public bool m_IsSeekCards = false;
        public bool m_HideFlashFullCards = false;
        public bool m_HideTotalFullCards = false;
        public bool m_IsDeckAssist = false;


        /// <summary>
        /// Builds a new list on each call, already sorted by SortByCardLvl; the list is empty when
        /// no card passes.
        /// </summary>
        public System.Collections.Generic.List<CardData> DoSearch()
        {
            List<CardData> allCardList = new List<CardData>();
            if (m_SceneType == ESceneType.NowMatch || m_SceneType == ESceneType.Now8Match)
            {
                // Ids already handled; an id is recorded even when its card fails the filter, so
                // each id is checked only once however many deck keys resolve to it.
                HashSet<ushort> tempSet = new HashSet<ushort>();
                foreach (UInt16 entityId in (m_SceneType == ESceneType.NowMatch ? Player.m_LocalPlayer.m_NowMatchDeck : Player.m_LocalPlayer.m_Now8MatchDeck).m_CardMap.Keys)
                {
                    CardData cardData = CardDataMgr.GetInstance().GetCardData(entityId);
                    // Keys with no card data are skipped without being recorded.
                    if (cardData == null || tempSet.Contains(cardData.GetId()))
                    {
                        continue;
                    }
                    if (CheckCardByFilter(cardData))
                    {
                        allCardList.Add(cardData);
                    }
                    tempSet.Add(cardData.GetId());
                }
            }
            else
            {
                // Every loaded card is a candidate here, owned or not; ownership is decided later
                // in CheckCardByFilter.
                foreach (CardData cardData in CardDataMgr.GetInstance().m_CardDataMap.Values)
                {
                    if ((cardData.HasOtherFlag(32768u)))//base\token卡不计入列表
                    {
                        continue;
                    }
                    if (m_DeckUI != null && m_DeckUI.m_SubUIType == DeckUI.ESubUIType.Build && cardData.HasOtherFlag(16384u))//组卡界面不显示奖励卡
                    {
                        continue;
                    }

                    if (CheckCardByFilter(cardData))
                    {
                        allCardList.Add(cardData);
                    }
                }
            }
            // List.Sort is not stable, but SortByCardLvl ends on the id, so cards with different
            // ids always come out in the same order.
            allCardList.Sort(SortByCardLvl);
            return allCardList;
        }

        public CardSearch()
        {
            // Each search gets its own filter, and that constructor also refreshes
            // CardFilter.s_DefaultOwnType from the saved setting.
            m_CardFilter = new CardFilter();
        }

        /// <summary>
        /// Runs the checks in a fixed order and returns false at the first one that fails; a card
        /// passes only if every active check accepts it.
        /// </summary>
        public bool CheckCardByFilter(CardData cardData)
        {
            if (!cardData.CanPlayerUse())
            {
                return false;
            }

            // Hero cards are never listed, whatever the filter holds.
            if (cardData.GetType() == ECardType.Hero)
            {
                return false;
            }

            // Colour and type are bit masks: the card's enum value is ANDed with the mask, so the
            // card passes when they share at least one bit, and a mask of 0 rejects every card.
            if (((int)cardData.GetColor() & m_CardFilter.m_Color) == 0)
            {
                return false;
            }

            if (((int)cardData.GetType() & m_CardFilter.m_Type) == 0)
            {
                return false;
            }

            #region IsOpenCards
            // With m_IsOpenCards set, only cards that OpenDeckUI counts at least one copy of can
            // pass.
            if (m_IsOpenCards && OpenDeckUI.GetCardCount(cardData.GetId(), EOwnCardType.All) == 0)
            {
                return false;
            }
            #endregion

            #region HideFlashFullCards
            // The two hide switches drop cards the player holds three or more of, counting only
            // flash copies or all copies respectively.
            if (m_HideFlashFullCards && Player.GetLocalPlayer().m_OwnCards.GetCardCount(cardData.GetId(), EOwnCardType.Flash) >= 3)
            {
                return false;
            }
            #endregion

            #region HideTotalFullCards
            if (m_HideTotalFullCards && Player.GetLocalPlayer().m_OwnCards.GetCardCount(cardData.GetId(), EOwnCardType.All) >= 3)
            {
                return false;
            }
            #endregion

            EOwnType subOwnType = m_CardFilter.m_OwnType;
            // In the Build sub-UI the ownership filter is ignored by treating it as All.
            if (m_DeckUI != null && m_DeckUI.m_SubUIType == DeckUI.ESubUIType.Build)
            {
                subOwnType = EOwnType.All;
            }

            // For Own and IsNew, copies are counted in the deck-assist collection when
            // m_IsDeckAssist is set, otherwise in owned cards but only for the None, Invite and
            // LadderMatch scenes; in other scenes no count check happens.
            if (subOwnType == EOwnType.Own || subOwnType == EOwnType.IsNew)
            {
                if (m_IsDeckAssist)
                {
                    if (Player.GetLocalPlayer().m_DeckAssist.GetCardCount(cardData.GetId(), EOwnCardType.All) == 0)
                    {
                        return false;
                    }
                }
                else if (m_SceneType == ESceneType.None || m_SceneType == ESceneType.Invite || m_SceneType==ESceneType.LadderMatch)
                {
                    if (Player.GetLocalPlayer().m_OwnCards.GetCardCount(cardData.GetId(), EOwnCardType.All) == 0)
                    {
                        return false;
                    }
                }

                // IsNew also requires the id in the player's new-card set, even in scenes where
                // the count check was skipped.
                if (subOwnType == EOwnType.IsNew && !Player.GetLocalPlayer().m_OwnCards.m_NewCards.Contains(cardData.m_Id))
                {
                    return false;
                }
            }
            else if(subOwnType == EOwnType.NotOwn)
            {
                // NotOwn mirrors the Own branch with the test reversed, so any counted copy
                // rejects the card; any other own type, such as All, skips ownership checks
                // entirely.
                if (m_IsDeckAssist)
                {
                    if (Player.GetLocalPlayer().m_DeckAssist.GetCardCount(cardData.GetId(), EOwnCardType.All) > 0)
                    {
                        return false;
                    }
                }
                else if (m_SceneType == ESceneType.None || m_SceneType == ESceneType.Invite || m_SceneType==ESceneType.LadderMatch)
                {
                    if (Player.GetLocalPlayer().m_OwnCards.GetCardCount(cardData.GetId(), EOwnCardType.All) > 0)
                    {
                        return false;
                    }
                }
            }
            // Rarity r is tested against bit r-1: with the default mask 7, rarity 2 gives 1<<1 = 2
            // and 2 & 7 = 2, so it passes, while rarity 4 gives 8 and 8 & 7 = 0, so it is dropped.
            if (((1 << (cardData.m_Rarity - 1)) & m_CardFilter.m_RarityFlag) == 0)
            {
                return false;
            }
            // A level filter of 0 means any level, 1 to 6 must match exactly, and 7 or more
            // accepts every card of level 7 and above, so a filter of 7 accepts a level 9 card.
            if (m_CardFilter.m_Level > 0)
            {
                if (m_CardFilter.m_Level < 7)
                {
                    if (cardData.m_Level.m_Value != m_CardFilter.m_Level)
                    {
                        return false;
                    }
                }
                else
                {
                    if (cardData.m_Level.m_Value < 7)
                    {
                        return false;
                    }
                }
            }
            // Set numbers above None must equal the card's set number exactly.
            if (m_CardFilter.m_SetNo > ESetNo.None)
            {
                if (cardData.GetSetNo() != (ushort)m_CardFilter.m_SetNo)
                {
                    return false;
                }
            }

            // A non-empty search string passes the card if it occurs in the name, equals the
            // sub-type text, or occurs in the type string or the rule text; string.Contains is
            // ordinal and case-sensitive.
            if (!string.IsNullOrEmpty(m_CardFilter.m_String))
            {
                bool isMatch = false;
                if (cardData.GetName().Contains(m_CardFilter.m_String))
                {
                    isMatch = true;
                }
                // The sub-type is compared only for cards with a sub-type above None, and the
                // whole search string must match it, not just a part.
                if (!isMatch && cardData.m_SndType > (int)ESndType.None)
                {
                    if (m_CardFilter.m_String == CreatureCard.GetSndTypeText((ESndType)cardData.m_SndType))
                    {
                        isMatch = true;
                    }
                }
                if (!isMatch && cardData.GetTypeString().Contains(m_CardFilter.m_String))
                {
                    isMatch = true;
                }
                if (!isMatch && cardData.GetRuleNoFormat().Contains(m_CardFilter.m_String))
                {
                    isMatch = true;
                }
                if (!isMatch)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Ascending by level, colour enum value, merged type and then id; it returns 0 only when
        /// the ids are equal.
        /// </summary>
        public static int SortByCardLvl(CardData a, CardData b)
        {
            //lvl小的在前面
            if (a.GetLevel().m_Value < b.GetLevel().m_Value)
            {
                return -1;
            }
            else if (a.GetLevel().m_Value > b.GetLevel().m_Value)
            {
                return 1;
            }
            //颜色index小的在前面
            if ((int)a.GetColor() < (int)b.GetColor())
            {
                return -1;
            }
            else if ((int)a.GetColor() > (int)b.GetColor())
            {
                return 1;
            }
            //法术=魔法，武器=生物武器排在后面
            ECardType aType = a.GetType();
            // For example, an InstantMagic and a Magic card of equal level and colour compare
            // equal on type and are ordered by id.
            if (aType == ECardType.InstantMagic)
            {
                aType = ECardType.Magic;
            }
            if (aType == ECardType.HeroWeapon)
            {
                aType = ECardType.CreatureWeapon;
            }
            ECardType bType = b.GetType();
            if (bType == ECardType.InstantMagic)
            {
                bType = ECardType.Magic;
            }
            if (bType == ECardType.HeroWeapon)
            {
                bType = ECardType.CreatureWeapon;
            }
            //cardType小的在前面
            if ((int)aType < (int)bType)
            {
                return -1;
            }
            else if ((int)aType > (int)bType)
            {
                return 1;
            }

            //Id小的排在前面
            if (a.GetId() < b.GetId())
            {
                return -1;
            }
            else if (a.GetId() > b.GetId())
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Same keys as SortByCardLvl but with colour ahead of level, so each colour forms one
        /// block across all levels.
        /// </summary>
        public static int SortByCardColor(CardData a, CardData b)
        {
            //颜色index小的在前面
            if ((int)a.GetColor() < (int)b.GetColor())
            {
                return -1;
            }
            else if ((int)a.GetColor() > (int)b.GetColor())
            {
                return 1;
            }
            //lvl小的在前面
            if (a.GetLevel().m_Value < b.GetLevel().m_Value)
            {
                return -1;
            }
            else if (a.GetLevel().m_Value > b.GetLevel().m_Value)
            {
                return 1;
            }

            //法术=魔法，武器=生物武器排在后面
            ECardType aType = a.GetType();
            if (aType == ECardType.InstantMagic)
            {
                aType = ECardType.Magic;
            }
            if (aType == ECardType.HeroWeapon)
            {
                aType = ECardType.CreatureWeapon;
            }
            ECardType bType = b.GetType();
            if (bType == ECardType.InstantMagic)
            {
                bType = ECardType.Magic;
            }
            if (bType == ECardType.HeroWeapon)
            {
                bType = ECardType.CreatureWeapon;
            }
            //cardType小的在前面
            if ((int)aType < (int)bType)
            {
                return -1;
            }
            else if ((int)aType > (int)bType)
            {
                return 1;
            }

            //Id小的排在前面
            if (a.GetId() < b.GetId())
            {
                return -1;
            }
            else if (a.GetId() > b.GetId())
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Merged type comes first, then level, colour and id, so all Magic and InstantMagic cards
        /// form one block.
        /// </summary>
        public static int SortByCardType(CardData a, CardData b)
        {
            //法术=魔法，武器=生物武器排在后面
            ECardType aType = a.GetType();
            if (aType == ECardType.InstantMagic)
            {
                aType = ECardType.Magic;
            }
            if (aType == ECardType.HeroWeapon)
            {
                aType = ECardType.CreatureWeapon;
            }
            ECardType bType = b.GetType();
            if (bType == ECardType.InstantMagic)
            {
                bType = ECardType.Magic;
            }
            if (bType == ECardType.HeroWeapon)
            {
                bType = ECardType.CreatureWeapon;
            }
            //cardType小的在前面
            if ((int)aType < (int)bType)
            {
                return -1;
            }
            else if ((int)aType > (int)bType)
            {
                return 1;
            }

            //lvl小的在前面
            if (a.GetLevel().m_Value < b.GetLevel().m_Value)
            {
                return -1;
            }
            else if (a.GetLevel().m_Value > b.GetLevel().m_Value)
            {
                return 1;
            }

            //颜色index小的在前面
            if ((int)a.GetColor() < (int)b.GetColor())
            {
                return -1;
            }
            else if ((int)a.GetColor() > (int)b.GetColor())
            {
                return 1;
            }
            
            //Id小的排在前面
            if (a.GetId() < b.GetId())
            {
                return -1;
            }
            else if (a.GetId() > b.GetId())
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// True when the colour or type filter leaves some cards out; all five colour toggles
        /// and all three type toggles on give 31 each (see CardBookControl.GenerateCardFilter).
        /// </summary>
        public bool IsOpenCardFilter()
        {
            // Rarity, level, set, ownership and search text play no part in this check.
            return m_CardFilter.m_Color != 31u || m_CardFilter.m_Type != 31u;
        }

        /// <summary>
        /// Puts a mask over the card book that asks the player to confirm an action limited to the
        /// filtered cards; okHandler runs when the player agrees.
        /// </summary>
        public void SwitchToCardMaskSearch(string name, CardMaskSearch.OnCardMaskOkHandler okHandler)
        {
            new CardMaskSearch(name, okHandler).Show();
        }
    }
}
