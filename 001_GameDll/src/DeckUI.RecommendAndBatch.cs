/*
 * Adds to DeckUI the saving of a recommended deck into a free slot, a coroutine that writes the
 * edited deck to a local file, and batch break and batch build requests. Saving starts at
 * OnClick_SaveRecommendDeck, which needs a free slot and checks the hero.
 * Check_SaveRecommendDeck_Cards then either saves a full copy or offers OnClick_SaveLackRecommend
 * and OnClick_Save_Recommend_AutoDeck, and each of these saves for LadderMatch through
 * SendSaveDeck when it succeeds. SetModify writes m_IsModify and m_LastModifyTime, which
 * AutoSaveDeckToLocalFile polls. Batch requests go out as packets, and the two OnPacket methods
 * refresh the view from the values they receive.
 */
namespace GameDll
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;

    public partial class DeckUI : UiBase
    {
        /// <summary>
        /// Static, so one sort choice is shared by every DeckUI instance; it starts as CardLvl.
        /// </summary>
        public static ESortType s_SortType = ESortType.CardLvl;

        /// <summary>
        /// An endless loop that wakes every 3 seconds and writes the deck to a local file only when
        /// the Deck sub-view is open, the deck is marked modified and the scene supports auto-save.
        /// It saves only if the last modify time is later than the last save time. With a change at
        /// 10 s and a tick at 12 s, 0 &lt; 10, so it saves and records 12. Later ticks skip until
        /// SetModify(true) stamps a newer time.
        /// </summary>
        private IEnumerator AutoSaveDeckToLocalFile()
        {
            // Kept per coroutine run; starting at 0 lets the first stamped modification trigger a
            // save.
            float lastAutoSaveTime = 0f;
            while (true)
            {
                yield return new WaitForSeconds(3f);
                if (this.m_SubUIType != ESubUIType.Deck)
                {
                    continue;
                }
                if (!this.m_IsModify)
                {
                    continue;
                }
                if (!this.IsSupportAutoSave())
                {
                    continue;
                }
                if (lastAutoSaveTime < this.m_LastModifyTime)
                {
                    lastAutoSaveTime = Time.realtimeSinceStartup;
                    // When GenerateDeck returns null nothing is written, but the save time has
                    // already moved past the modification, so that same change is not tried again.
                    Deck deck = this.GenerateDeck(false);
                    if (deck != null)
                    {
                        DeckHelper.SaveDeckDataToLocalFile(deck, this.m_SceneType);
                    }
                }
            }
        }

        /// <summary>
        /// Takes an object so it fits the message box callback type, as used by the locked-hero
        /// prompt. It sums how many copies the player lacks across the recommended deck; wanting 3
        /// of a card and owning 1 adds 2. With nothing missing, the whole deck is copied into a
        /// free slot and saved. Otherwise the player chooses between saving the incomplete deck and
        /// letting the auto-fill complete it.
        /// </summary>
        public void Check_SaveRecommendDeck_Cards(object obj = null)
        {
            Deck aEmptyDeck = Player.GetLocalPlayer().m_Decks.GetAEmptyDeck();
            int missingCount = 0;
            foreach (ushort cardId in this.m_Deck.m_MainCards.Keys)
            {
                ushort cardCountByCardId = this.m_Deck.GetCardCountByCardId(cardId);
                int ownCount = Player.GetLocalPlayer().m_OwnCards.GetCardCount(cardId, EOwnCardType.All);
                if (ownCount < cardCountByCardId)
                {
                    missingCount += cardCountByCardId - ownCount;
                }
            }
            if (missingCount == 0)
            {
                // The slot takes the recommended deck's name, hero and every copy count unchanged,
                // since all copies are owned.
                aEmptyDeck.m_DeckName = this.m_Deck.m_DeckName;
                aEmptyDeck.m_HeroCardId = this.m_Deck.m_HeroCardId;
                foreach (ushort cardId in this.m_Deck.m_MainCards.Keys)
                {
                    ushort cardCount = this.m_Deck.GetCardCountByCardId(cardId);
                    aEmptyDeck.m_MainCards[cardId] = cardCount;
                }
                // Validity under the ladder rules is stored on the deck before the save, and the
                // deck is passed to SendSaveDeck whatever CheckData reports.
                aEmptyDeck.m_IsValid = aEmptyDeck.CheckData(ESceneType.LadderMatch) == EDeckErrorType.OK;
                this.SendSaveDeck(aEmptyDeck, ESceneType.LadderMatch);
            }
            else
            {
                // Both choices work from the player's own cards. OnClick_SaveLackRecommend keeps
                // only the owned copies, and OnClick_Save_Recommend_AutoDeck also fills the gaps
                // from the collection.
                MessageBoxArg arg = new MessageBoxArg("缺少" + missingCount + "张卡牌", "你可以保存残缺的牌组,缺少的牌手动去补满.也可以由系统智能补满(新手推荐)", "保存残缺牌组", new GamePlugin.UnityActionParameter(this.OnClick_SaveLackRecommend), "智能补满牌组", new GamePlugin.UnityActionParameter(this.OnClick_Save_Recommend_AutoDeck));
                arg.m_ShowCloseButton = true;
                this.ShowMessageBoxWithTouchBlock(arg);
            }
        }

        /// <summary>
        /// True for five scene types: None, Invite, LadderMatch, NowMatch and Now8Match. The
        /// auto-save coroutine skips every other scene.
        /// </summary>
        public bool IsSupportAutoSave()
        {
            return (((((this.m_SceneType == ESceneType.None) || (this.m_SceneType == ESceneType.Invite)) || ((this.m_SceneType == ESceneType.LadderMatch) || (this.m_SceneType == ESceneType.NowMatch))) || (this.m_SceneType == ESceneType.Now8Match)));
        }

        /// <summary>
        /// Ignores which toggle changed and rebuilds the whole batch break summary through
        /// InitBatchBreakInfo.
        /// </summary>
        private void OnClick_SwitchBreakRarity(Toggle toggle, bool isChecked)
        {
            SoundPlayMgr.GetInstance().PlayEffect("ClickBox", ESoundPlayChannel.None);
            this.InitBatchBreakInfo();
        }

        /// <summary>
        /// Builds a 40-card deck in a free slot from the player's collection, starting with the
        /// owned part of the recommended deck. Only cards whose color shares a bit with the
        /// recommended cards are used. Filling then runs four steps, each sorted by
        /// AutoDeck.SortByLadderWeight and each adding a copy only while the slot holds fewer than
        /// 3 of that id: up to 4 creatures at each of levels 4 to 1, creatures up to 25,
        /// non-creatures up to 10, then any card up to 40 in total.
        /// </summary>
        public void OnClick_Save_Recommend_AutoDeck(object obj)
        {
            ushort baseCardId;
            Deck aEmptyDeck = Player.GetLocalPlayer().m_Decks.GetAEmptyDeck();
            if (aEmptyDeck == null)
            {
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), "没有空牌组", "__MessageBoxNormalTip__");
                return;
            }
            aEmptyDeck.m_DeckName = this.m_Deck.m_DeckName;
            aEmptyDeck.m_HeroCardId = this.m_Deck.m_HeroCardId;
            // OR of the colors of all recommended cards that have data. An owned card qualifies
            // later when its color shares any bit with this mask.
            uint colorMask = 0;
            // Creature copies per level, indexed by GetLevel().m_Value, so a creature's level must
            // be 0 to 9 to fit these 10 lists.
            List<CardData>[] creaturesByLevel = new List<CardData>[10];
            int creatureCount = 0;
            for (int i = 0; i < creaturesByLevel.Length; i++)
            {
                creaturesByLevel[i] = new List<CardData>();
            }
            foreach (ushort cardId in this.m_Deck.m_MainCards.Keys)
            {
                CardData cardData = CardDataMgr.GetInstance().GetCardData(cardId);
                if (cardData != null)
                {
                    colorMask |= (uint) cardData.m_Color;
                    ushort cardCountByCardId = this.m_Deck.GetCardCountByCardId(cardId);
                    int cardCount = Player.GetLocalPlayer().m_OwnCards.GetCardCount(cardId, EOwnCardType.All);
                    // Cards the player owns none of are left out. Otherwise the copy count is
                    // capped at what is owned, so wanting 3 and owning 2 puts 2 in the slot.
                    if (cardCount != 0)
                    {
                        if (cardCount < cardCountByCardId)
                        {
                            cardCountByCardId = (ushort) cardCount;
                        }
                        aEmptyDeck.m_MainCards[cardId] = cardCountByCardId;
                        if (cardData.IsCreature())
                        {
                            // One entry is added per copy, so a level list's Count is a copy
                            // count, not a count of distinct cards.
                            for (int j = 0; j < cardCountByCardId; j++)
                            {
                                creaturesByLevel[cardData.GetLevel().m_Value].Add(cardData);
                            }
                            creatureCount += cardCountByCardId;
                        }
                    }
                }
            }
            int ownCountInColors = 0;
            // A copy of the player's owned-card table: variant counts from table 1 are added into
            // their base card ids in it, and the player's own table stays as it is.
            Hashtable ownCards = (Hashtable) Player.GetLocalPlayer().m_OwnCards.m_Cards[0].Clone();
            // Variant copies are folded into their base id. Owning 2 of a base card and 1 of its
            // variant gives 3 under the base id, and every later step reads that merged count.
            Hashtable ownVariantCards = Player.GetLocalPlayer().m_OwnCards.m_Cards[1];
            foreach (ushort variantCardId in ownVariantCards.Keys)
            {
                baseCardId = CardData.GetBaseCardId(variantCardId);
                if (ownCards.ContainsKey(baseCardId))
                {
                    ownCards[baseCardId] = (ushort) (((ushort) ownCards[baseCardId]) + ((ushort) ownVariantCards[variantCardId]));
                }
                else
                {
                    ownCards.Add(baseCardId, (ushort) ownVariantCards[variantCardId]);
                }
            }
            // Counts every owned copy in the deck's colors, including copies already in the slot,
            // as a first check that 40 cards are within reach.
            foreach (ushort ownCardId in ownCards.Keys)
            {
                CardData ownCardData = CardDataMgr.GetInstance().GetCardData(ownCardId);
                if ((ownCardData != null) && ((colorMask & (uint) ownCardData.m_Color) > 0))
                {
                    ownCountInColors += (ushort) ownCards[ownCardId];
                }
            }
            // Below 40 in-color copies the save is refused. Above that, the fill steps run, though
            // the 3-per-id cap can still leave the slot short of 40 when few distinct ids are
            // owned.
            if (ownCountInColors < 40)
            {
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), "保存失败，卡牌不足", "__MessageBoxNormalTip__");
                // Nothing is saved, so the slot filled above is given back empty.
                aEmptyDeck.m_DeckName = string.Empty;
                aEmptyDeck.m_HeroCardId = 0;
                aEmptyDeck.m_MainCards.Clear();
            }
            else
            {
                // Goes from level 4 down to 1 and tops each level up to 4 creature copies; levels
                // 0 and 5 to 9 are not topped up here.
                for (int i = 4; i >= 1; i--)
                {
                    if (creaturesByLevel[i].Count < 4)
                    {
                        // Candidates are owned level-i creatures in the deck's colors, with the
                        // copies already in the slot subtracted; those with nothing left are
                        // dropped.
                        List<CardWithNum> levelCandidates = new List<CardWithNum>();
                        foreach (ushort ownCardId in ownCards.Keys)
                        {
                            CardData ownCardData = CardDataMgr.GetInstance().GetCardData(ownCardId);
                            if (((ownCardData != null) && ownCardData.IsCreature()) && ((ownCardData.GetLevel().m_Value == i) && ((colorMask & (uint) ownCardData.m_Color) > 0)))
                            {
                                CardWithNum candidate = new CardWithNum(ownCardData, (ushort) ownCards[ownCardId]);
                                if (aEmptyDeck.m_MainCards.Contains(ownCardId))
                                {
                                    candidate.m_Num -= (ushort) aEmptyDeck.m_MainCards[ownCardId];
                                }
                                if (candidate.m_Num > 0)
                                {
                                    levelCandidates.Add(candidate);
                                }
                            }
                        }
                        levelCandidates.Sort(new Comparison<CardWithNum>(AutoDeck.SortByLadderWeight));
                        {
                            // Fixed before the loop, because creaturesByLevel is not updated as
                            // copies are added; a level holding 1 copy gets 3 passes.
                            int copiesToAdd = 4 - creaturesByLevel[i].Count;
                            int passIndex = 0;
                            // Each pass adds at most one copy, to the first candidate in sort
                            // order that has a copy left and fewer than 3 in the slot. The best
                            // candidate therefore reaches 3 before the next one gets a copy. A
                            // pass that finds no candidate adds nothing but still counts.
                            while (passIndex < copiesToAdd)
                            {
                                for (int j = 0; j < levelCandidates.Count; j++)
                                {
                                    ushort cardId = levelCandidates[j].m_CardData.GetId();
                                    if ((levelCandidates[j].m_Num > 0) && (aEmptyDeck.GetCardCountByCardId(cardId) < 3))
                                    {
                                        if (aEmptyDeck.m_MainCards.Contains(cardId))
                                        {
                                            aEmptyDeck.m_MainCards[cardId] = (ushort) (((ushort) aEmptyDeck.m_MainCards[cardId]) + 1);
                                        }
                                        else
                                        {
                                            aEmptyDeck.m_MainCards.Add(cardId, (ushort) 1);
                                        }
                                        levelCandidates[j].m_Num = (ushort) (levelCandidates[j].m_Num - 1);
                                        // Counted here so that the 25-creature step below sees
                                        // these copies.
                                        creatureCount++;
                                        break;
                                    }
                                }
                                passIndex++;
                            }
                        }
                    }
                }
                // Overall creature target. Copies added in the later non-creature and any-card
                // steps do not update creatureCount.
                if (creatureCount < 25)
                {
                    // Rebuilt from the slot as it now stands, so copies added in the level step
                    // are subtracted from what is left.
                    List<CardWithNum> creatureCandidates = new List<CardWithNum>();
                    foreach (ushort ownCardId in ownCards.Keys)
                    {
                        CardData ownCardData = CardDataMgr.GetInstance().GetCardData(ownCardId);
                        if (((ownCardData != null) && ownCardData.IsCreature()) && ((colorMask & (uint) ownCardData.m_Color) > 0))
                        {
                            CardWithNum candidate = new CardWithNum(ownCardData, (ushort) ownCards[ownCardId]);
                            if (aEmptyDeck.m_MainCards.Contains(ownCardId))
                            {
                                candidate.m_Num -= (ushort) aEmptyDeck.m_MainCards[ownCardId];
                            }
                            if (candidate.m_Num > 0)
                            {
                                creatureCandidates.Add(candidate);
                            }
                        }
                    }
                    creatureCandidates.Sort(new Comparison<CardWithNum>(AutoDeck.SortByLadderWeight));
                    // creatureCount does not change inside this loop, so it runs 25 -
                    // creatureCount passes; with 19 creatures that is 6 passes, each adding one
                    // copy at most.
                    for (int k = 0; k < (25 - creatureCount); k++)
                    {
                        for (int j = 0; j < creatureCandidates.Count; j++)
                        {
                            ushort cardId = creatureCandidates[j].m_CardData.GetId();
                            if ((creatureCandidates[j].m_Num > 0) && (aEmptyDeck.GetCardCountByCardId(cardId) < 3))
                            {
                                if (aEmptyDeck.m_MainCards.Contains(cardId))
                                {
                                    aEmptyDeck.m_MainCards[cardId] = (ushort) (((ushort) aEmptyDeck.m_MainCards[cardId]) + 1);
                                }
                                else
                                {
                                    aEmptyDeck.m_MainCards.Add(cardId, (ushort) 1);
                                }
                                creatureCandidates[j].m_Num = (ushort) (creatureCandidates[j].m_Num - 1);
                                break;
                            }
                        }
                    }
                }
                // Counted from the slot itself, so non-creatures kept from the recommended deck
                // count toward the 10; ids without card data are not counted.
                int nonCreatureCount = 0;
                foreach (ushort deckCardId in aEmptyDeck.m_MainCards.Keys)
                {
                    CardData deckCardData = CardDataMgr.GetInstance().GetCardData(deckCardId);
                    if ((deckCardData != null) && !deckCardData.IsCreature())
                    {
                        nonCreatureCount += (ushort) aEmptyDeck.m_MainCards[deckCardId];
                    }
                }
                if (nonCreatureCount < 10)
                {
                    List<CardWithNum> nonCreatureCandidates = new List<CardWithNum>();
                    foreach (ushort ownCardId in ownCards.Keys)
                    {
                        CardData ownCardData = CardDataMgr.GetInstance().GetCardData(ownCardId);
                        if (((ownCardData != null) && !ownCardData.IsCreature()) && ((colorMask & (uint) ownCardData.m_Color) > 0))
                        {
                            CardWithNum candidate = new CardWithNum(ownCardData, (ushort) ownCards[ownCardId]);
                            if (aEmptyDeck.m_MainCards.Contains(ownCardId))
                            {
                                candidate.m_Num -= (ushort) aEmptyDeck.m_MainCards[ownCardId];
                            }
                            if (candidate.m_Num > 0)
                            {
                                nonCreatureCandidates.Add(candidate);
                            }
                        }
                    }
                    nonCreatureCandidates.Sort(new Comparison<CardWithNum>(AutoDeck.SortByLadderWeight));
                    // Runs 10 - nonCreatureCount passes with one copy per pass at most; with 7
                    // non-creatures, that is 3 passes.
                    for (int k = 0; k < (10 - nonCreatureCount); k++)
                    {
                        for (int j = 0; j < nonCreatureCandidates.Count; j++)
                        {
                            ushort cardId = nonCreatureCandidates[j].m_CardData.GetId();
                            if ((nonCreatureCandidates[j].m_Num > 0) && (aEmptyDeck.GetCardCountByCardId(cardId) < 3))
                            {
                                if (aEmptyDeck.m_MainCards.Contains(cardId))
                                {
                                    aEmptyDeck.m_MainCards[cardId] = (ushort) (((ushort) aEmptyDeck.m_MainCards[cardId]) + 1);
                                }
                                else
                                {
                                    aEmptyDeck.m_MainCards.Add(cardId, (ushort) 1);
                                }
                                nonCreatureCandidates[j].m_Num = (ushort) (nonCreatureCandidates[j].m_Num - 1);
                                break;
                            }
                        }
                    }
                }
                // GetMainCardCount counts everything in the slot, so this step only covers the gap
                // the earlier steps left. A slot at 37 gets 3 passes, and at 40 or more the step
                // is skipped.
                int missingToForty = 40 - aEmptyDeck.GetMainCardCount();
                if (missingToForty > 0)
                {
                    // Creatures and non-creatures compete here, ordered only by
                    // SortByLadderWeight.
                    List<CardWithNum> anyCandidates = new List<CardWithNum>();
                    foreach (ushort ownCardId in ownCards.Keys)
                    {
                        CardData ownCardData = CardDataMgr.GetInstance().GetCardData(ownCardId);
                        if ((ownCardData != null) && ((colorMask & (uint) ownCardData.m_Color) > 0))
                        {
                            CardWithNum candidate = new CardWithNum(ownCardData, (ushort) ownCards[ownCardId]);
                            if (aEmptyDeck.m_MainCards.Contains(ownCardId))
                            {
                                candidate.m_Num -= (ushort) aEmptyDeck.m_MainCards[ownCardId];
                            }
                            if (candidate.m_Num > 0)
                            {
                                anyCandidates.Add(candidate);
                            }
                        }
                    }
                    anyCandidates.Sort(new Comparison<CardWithNum>(AutoDeck.SortByLadderWeight));
                    for (int k = 0; k < missingToForty; k++)
                    {
                        for (int j = 0; j < anyCandidates.Count; j++)
                        {
                            ushort cardId = anyCandidates[j].m_CardData.GetId();
                            if ((anyCandidates[j].m_Num > 0) && (aEmptyDeck.GetCardCountByCardId(cardId) < 3))
                            {
                                if (aEmptyDeck.m_MainCards.Contains(cardId))
                                {
                                    aEmptyDeck.m_MainCards[cardId] = (ushort) (((ushort) aEmptyDeck.m_MainCards[cardId]) + 1);
                                }
                                else
                                {
                                    aEmptyDeck.m_MainCards.Add(cardId, (ushort) 1);
                                }
                                anyCandidates[j].m_Num = (ushort) (anyCandidates[j].m_Num - 1);
                                break;
                            }
                        }
                    }
                }
                // The ladder validity is stored before sending, so a slot left short by the copy
                // cap is still saved with whatever CheckData reports.
                aEmptyDeck.m_IsValid = aEmptyDeck.CheckData(ESceneType.LadderMatch) == EDeckErrorType.OK;
                this.SendSaveDeck(aEmptyDeck, ESceneType.LadderMatch);
            }
        }

        /// <summary>
        /// With the card filter panel open, the break waits for the mask search's OK callback,
        /// which calls OnClick_StartBatchBreak; otherwise it starts at once.
        /// </summary>
        public void OnClick_BatchBreak()
        {
            if (!this.m_CardBookControl.m_CardSearch.IsOpenCardFilter())
            {
                this.OnClick_StartBatchBreak();
            }
            else
            {
                this.m_CardBookControl.m_CardSearch.SwitchToCardMaskSearch("FilterGUI", new CardMaskSearch.OnCardMaskOkHandler(this.OnClick_StartBatchBreak));
            }
        }

        /// <summary>
        /// The deck first needs a real slot: an index of 0x270f is replaced by the first empty
        /// slot's index. Then the hero must be unlocked. A deck with no build fee is saved straight
        /// away. Otherwise, when m_Lingshi covers GetTotalBuildFee, the cards not owned are sent in
        /// a packet. With too little m_Lingshi this method does nothing.
        /// </summary>
        public void OnClick_BatchBuild()
        {
            if (this.m_Deck.m_DeckIndex == 0x270f)
            {
                bool foundEmptySlot = false;
                Decks decks = Player.GetLocalPlayer().m_Decks;
                for (int i = 0; i < decks.GetDeckCount(); i++)
                {
                    Deck deckByIndex = decks.GetDeckByIndex(i);
                    if (deckByIndex.IsEmptyDeck())
                    {
                        foundEmptySlot = true;
                        // The index is written onto m_Deck itself, so later saves of this deck use
                        // the slot found here.
                        this.m_Deck.m_DeckIndex = deckByIndex.m_DeckIndex;
                        break;
                    }
                }
                // With no empty slot, the unlock-deck popup opens while m_Decks.Length is below
                // m_DecksConfig.m_MaxCount; at that limit only a tip is shown. In both cases
                // nothing is built.
                if (!foundEmptySlot)
                {
                    if (decks.m_Decks.Length < ValueConfigs.GetInstance().m_DecksConfig.m_MaxCount)
                    {
                        string runAttachInfo = "空牌组不足,";
                        UiOpenOptionAndStyle style = UiOpenOptionAndStyle.CreateStyleWithArg(UiOpenOptionAndStyle.OPEN_POPUP_SCENE, runAttachInfo);
                        UiMgr.GetInstance().OpenUi(EUiTag.UnlockDeck, style, null, null);
                    }
                    else
                    {
                        MessageBox.ShowUpTipString("没有空牌组，无法保存", true, 0);
                    }
                    return;
                }
            }
            CardData card = CardDataMgr.GetInstance().GetCardData(this.m_Deck.m_HeroCardId);
            // A hero id with no card data skips the lock check and goes straight to the fee step.
            if ((card != null) && !Player.GetLocalPlayer().m_HeroOpen.IsUnlockHero(this.m_Deck.m_HeroCardId))
            {
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), string.Format(Util.GetString("UnLockHero"), card.m_Name), "__MessageBoxNormalTip__");
            }
            else
            {
                int totalBuildFee = this.m_Deck.GetTotalBuildFee();
                if (totalBuildFee == 0)
                {
                    // Switches to the normal deck view and refreshes it before saving.
                    // OnPacket_BatchBuildCardResult runs the same steps once the fee reads 0.
                    this.m_SubUIType = ESubUIType.Deck;
                    this.UpdateUI();
                    this.OnSaveDeck();
                    this.m_CardBookControl.UpdateAllCardNum();
                }
                else if (Player.GetLocalPlayer().m_Lingshi >= totalBuildFee)
                {
                    // Packet layout: the entry count as a ushort, then each card's id and the
                    // count to build, both as ushorts.
                    Hashtable notOwnCards = this.m_Deck.GetNotOwnCards();
                    if (notOwnCards.Count > 0)
                    {
                        ClientConnection clientConnection = NetFramework.GetInstance().GetClientConnection();
                        Packet packet = clientConnection.BeginWritePacket(0xa13);
                        packet.Write((ushort) notOwnCards.Count);
                        foreach (ushort cardId in notOwnCards.Keys)
                        {
                            packet.Write(cardId);
                            packet.Write((ushort) notOwnCards[cardId]);
                        }
                        clientConnection.EndPacket();
                    }
                }
            }
        }

        /// <summary>
        /// Saves only the owned copies of the recommended deck into a free slot. Wanting 3 and
        /// owning 1 keeps 1, and cards with no owned copy are dropped, so the result can fall short
        /// and CheckData's verdict is stored with it.
        /// </summary>
        public void OnClick_SaveLackRecommend(object obj)
        {
            Deck aEmptyDeck = Player.GetLocalPlayer().m_Decks.GetAEmptyDeck();
            if (aEmptyDeck == null)
            {
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), "没有空牌组", "__MessageBoxNormalTip__");
            }
            else
            {
                aEmptyDeck.m_DeckName = this.m_Deck.m_DeckName;
                aEmptyDeck.m_HeroCardId = this.m_Deck.m_HeroCardId;
                foreach (ushort cardId in this.m_Deck.m_MainCards.Keys)
                {
                    ushort cardCountByCardId = this.m_Deck.GetCardCountByCardId(cardId);
                    int cardCount = Player.GetLocalPlayer().m_OwnCards.GetCardCount(cardId, EOwnCardType.All);
                    if (cardCount != 0)
                    {
                        if (cardCount < cardCountByCardId)
                        {
                            cardCountByCardId = (ushort) cardCount;
                        }
                        aEmptyDeck.m_MainCards[cardId] = cardCountByCardId;
                    }
                }
                aEmptyDeck.m_IsValid = aEmptyDeck.CheckData(ESceneType.LadderMatch) == EDeckErrorType.OK;
                this.SendSaveDeck(aEmptyDeck, ESceneType.LadderMatch);
            }
        }

        /// <summary>
        /// Entry point for saving a recommended deck. Without a free slot it offers to unlock one
        /// through OnClick_UnlockDeck_Recommend. With a slot, a locked hero first needs the
        /// player's confirmation before Check_SaveRecommendDeck_Cards runs.
        /// </summary>
        public void OnClick_SaveRecommendDeck()
        {
            Deck aEmptyDeck = Player.GetLocalPlayer().m_Decks.GetAEmptyDeck();
            if (aEmptyDeck == null)
            {
                MessageBoxArg arg = new MessageBoxArg("解锁空牌组", "你需要先解锁一个空牌组,用于保存本牌组.是否解锁?", "解锁", new GamePlugin.UnityActionParameter(this.OnClick_UnlockDeck_Recommend), "取消", null);
                this.ShowMessageBoxWithTouchBlock(arg);
            }
            else
            {
                bool isHeroUnlocked;
                // DeckAssist checks the hero against m_DeckAssist; every other sub-view checks
                // m_HeroOpen.
                if (this.m_SubUIType == ESubUIType.DeckAssist)
                {
                    isHeroUnlocked = Player.GetLocalPlayer().m_DeckAssist.IsHeroUnlockOrOpen(this.m_Deck.m_HeroCardId);
                }
                else
                {
                    isHeroUnlocked = Player.GetLocalPlayer().m_HeroOpen.IsHeroUnlockOrOpen(this.m_Deck.m_HeroCardId);
                }
                if (!isHeroUnlocked)
                {
                    MessageBoxArg lockedHeroArg = new MessageBoxArg("门派未解锁", "牌组保存后将成为无效牌组,可手动更换门派.是否继续?", "确定", new GamePlugin.UnityActionParameter(this.Check_SaveRecommendDeck_Cards), "取消", null);
                    this.ShowMessageBoxWithTouchBlock(lockedHeroArg);
                }
                else
                {
                    this.Check_SaveRecommendDeck_Cards(null);
                }
            }
        }

        /// <summary>
        /// When the Lingshi_Total object is inactive, only a tip is shown and no packet is sent.
        /// </summary>
        public void OnClick_StartBatchBreak()
        {
            Toggle onlyFullFlashToggle;
            if (!this.m_Panel_BatchBreak.FindChild("Lingshi_Total").gameObject.activeSelf)
            {
                MessageBox.ShowUpTipString("没有卡牌可分解", true, 0);
            }
            else
            {
                onlyFullFlashToggle = this.m_Panel_BatchBreak.FindChild("Toggle_OnlyFullFlash").GetComponent<Toggle>();
                Toggle rarity3Toggle = this.m_Panel_BatchBreak.FindChild("Toggle_3").GetComponent<Toggle>();
                Toggle rarity2Toggle = this.m_Panel_BatchBreak.FindChild("Toggle_2").GetComponent<Toggle>();
                Toggle rarity1Toggle = this.m_Panel_BatchBreak.FindChild("Toggle_1").GetComponent<Toggle>();
                ClientConnection clientConnection = NetFramework.GetInstance().GetClientConnection();
                // The field order has to match what the receiver reads: the full-flash flag, the
                // filter color, the filter type, then the rarity 3, 2 and 1 flags. Each flag is a
                // ushort of 0 or 1.
                Packet packet = clientConnection.BeginWritePacket(0xa12);
                packet.Write((ushort) (onlyFullFlashToggle.isOn ? 1 : 0));
                packet.Write(this.m_CardBookControl.m_CardSearch.m_CardFilter.m_Color);
                packet.Write(this.m_CardBookControl.m_CardSearch.m_CardFilter.m_Type);
                packet.Write((ushort) (rarity3Toggle.isOn ? 1 : 0));
                packet.Write((ushort) (rarity2Toggle.isOn ? 1 : 0));
                packet.Write((ushort) (rarity1Toggle.isOn ? 1 : 0));
                clientConnection.EndPacket();
            }
        }

        public void OnClick_TryDeck()
        {
            // Starts the trial with the test level and test deck ids from m_CreateArg.m_DeckInfo,
            // then keeps the deck and that info on the local player.
            Player.GetLocalPlayer().m_DupScene.SendStart((ushort) this.m_CreateArg.m_DeckInfo.m_TestLevelId, (ushort) this.m_CreateArg.m_DeckInfo.m_TestDeckId);
            Player.GetLocalPlayer().m_RecommendDeck = this.m_Deck;
            Player.GetLocalPlayer().m_RecommendDecksInfo = this.m_CreateArg.m_DeckInfo;
        }

        public void OnClick_UnlockDeck_Recommend(object obj)
        {
            ClientConnection clientConnection = NetFramework.GetInstance().GetClientConnection();
            // Sends the player's current m_DeckCount followed by 1, both as ushorts.
            Packet packet = clientConnection.BeginWritePacket(0xa04);
            packet.Write((ushort) Player.GetLocalPlayer().m_Decks.m_DeckCount);
            packet.Write((ushort) 1);
            clientConnection.EndPacket();
        }

        /// <summary>
        /// In the break view, the summary is rebuilt in the fly effect's completion callback; in
        /// other views it is rebuilt at once. Card counts and make effects are refreshed
        /// immediately in both cases.
        /// </summary>
        public void OnPacket_BatchBreakCardResult(uint addLingshi)
        {
            MessageBox.ShowUpTipString("获得灵石:" + addLingshi + "颗", true, 0);
            if (this.m_SubUIType == ESubUIType.BatchBreak)
            {
                this.ShowLingshiFlyEffect(this.m_Panel_BatchBreak.Find("arrow_2"), (int) addLingshi, this.m_Panel_BatchBreak.Find("LingshiNum"), delegate {
                    this.InitBatchBreakInfo();
                });
            }
            else
            {
                this.InitBatchBreakInfo();
            }
            this.m_CardBookControl.UpdateAllCardNum();
            this.m_CardBookControl.UpdateAllMakeEffect();
        }

        /// <summary>
        /// Saves only from the recommended-deck view and only once nothing is left to build; after
        /// a partial build the player stays in that view.
        /// </summary>
        public void OnPacket_BatchBuildCardResult(uint costLingshi)
        {
            if ((this.m_SubUIType == ESubUIType.ViewRecommendDeck) && (this.m_Deck.GetTotalBuildFee() == 0))
            {
                this.m_SubUIType = ESubUIType.Deck;
                this.UpdateUI();
                this.OnSaveDeck();
                this.m_CardBookControl.UpdateAllCardNum();
            }
        }

        /// <summary>
        /// The stamp is what AutoSaveDeckToLocalFile compares with its last save time, and each
        /// call with true refreshes it, so edits made after a save trigger another save. Clearing
        /// sets it to 0, and no save time is below 0.
        /// </summary>
        private void SetModify(bool isModify)
        {
            this.m_IsModify = isModify;
            if (this.m_IsModify)
            {
                this.m_LastModifyTime = Time.realtimeSinceStartup;
            }
            else
            {
                this.m_LastModifyTime = 0f;
            }
        }

        /// <summary>
        /// Only the scene type and the deck can be set through a constructor; every other field
        /// starts at its default and is assigned directly.
        /// </summary>
        public class CreateArg
        {
            public ESceneType m_SceneType;
            public DeckUI.ESubUIType m_SubUIType;
            public Deck m_Deck;
            public bool m_ShowLibraryInfo;
            public bool m_ShowLingshiTips;
            public DeckInfo m_DeckInfo;
            public bool m_IsBuyView;
            public bool m_CloseDeckWhenBack;
            public bool m_RecomCardFromChat;
            public ushort m_ActivePreviewCard;

            public CreateArg(ESceneType sceneType)
            {
                this.m_SceneType = sceneType;
            }

            public CreateArg(ESceneType sceneType, Deck deck)
            {
                this.m_SceneType = sceneType;
                this.m_Deck = deck;
            }
        }

        /// <summary>
        /// Selects which panel DeckUI shows. The code here branches on Deck, ViewRecommendDeck,
        /// BatchBreak and DeckAssist.
        /// </summary>
        public enum ESubUIType
        {
            DeckList,
            Deck,
            ViewOpenCard,
            PracticeDeck,
            ViewRecommendDeck,
            DupAwardCard,
            Build,
            BatchBreak,
            DeckAssist,
            CheckDeck
        }
    }
}
