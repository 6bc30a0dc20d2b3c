/*
 * Runs the deck editor's editing side: it moves cards between the card book and the current tab's
 * list in m_CardWithNums, where index 0 holds main cards and 1 holds reserve cards, checks each
 * move, refreshes counts, tints and animations, and builds, saves and sends the deck. Clicks enter
 * through DelayAddOrDelCardToDeck, which calls CheckCanAddToDeck and then OnAddCardToDeck or
 * OnRemoveCardFromDeck. Each of those ends in UpdateStatNum, which in turn calls
 * UpdateAddRemoveButtonStatus. Saving goes from GenerateDeck to SendSaveDeck, then ShowDeckAdvise.
 * The card preview runs through a restartable delayed coroutine whose state lives in
 * m_DelayPreviewCard and m_DelayPreviewCardCoroutine.
 */
using GamePlugin;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameDll
{
	public partial class DeckUI : UiBase
	{
		/// <summary>
		/// Tints the Add and Remove buttons of one add/remove panel for the card stored on it;
		/// isLeft picks the card book's panel, otherwise the deck list's panel. The method does
		/// nothing outside the Deck and DeckAssist sub UIs, or when the panel, its DataComponent or
		/// its CardData is missing.
		/// </summary>
		public void UpdateAddRemoveButtonStatus(bool isLeft)
		{
			bool skipUpdate = this.m_SubUIType != DeckUI.ESubUIType.Deck && this.m_SubUIType != DeckUI.ESubUIType.DeckAssist;
			if (!skipUpdate)
			{
				Transform tf = (!isLeft) ? this.m_Panel_AddRemoveInDeck : this.m_CardBookControl.m_Panel_AddRemove;
                skipUpdate = (tf == null);
				if (!skipUpdate)
				{
					skipUpdate = (tf.GetComponent<DataComponent>() == null);
					if (!skipUpdate)
					{
						CardData cardData = tf.GetComponent<DataComponent>().GetObject() as CardData;
						skipUpdate = (cardData == null);
						if (!skipUpdate)
						{
							int countInDeck = this.GetSelectCardCountToDeck(cardData.GetId());
							// Add is blocked once the copies in the deck reach either the owned
							// count or the per-deck limit. For example, with 2 owned, 2 in the
							// deck and a limit of 3, the owned count stops it.
							bool cannotAddMore = countInDeck >= this.GetOwnCardCount(cardData.GetId(), EOwnCardType.All) || countInDeck >= this.GetCardNumLimitInDeck(cardData);
							if (cannotAddMore)
							{
								// Black marks the action as unavailable; the else branch restores
								// the light tint.
								tf.FindChild("Button_Add").GetComponent<Image>().color = new Color(0f, 0f, 0f, 1f);
							}
							else
							{
								tf.FindChild("Button_Add").GetComponent<Image>().color = new Color(255f, 255f, 255f, 1f);
							}
							bool noneInDeck = countInDeck == 0;
							if (noneInDeck)
							{
								tf.FindChild("Button_Remove").GetComponent<Image>().color = new Color(0f, 0f, 0f, 1f);
							}
							else
							{
								tf.FindChild("Button_Remove").GetComponent<Image>().color = new Color(255f, 255f, 255f, 1f);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns whether one more copy may go in, checking in order: main-list size against the
		/// max, then colours, then copy limits. The first two failures show a message, while the
		/// copy-limit failure returns false silently.
		/// </summary>
		public bool CheckCanAddToDeck(CardData addCardData)
		{
			ushort maxDeckCount = Deck.GetMaxDeckCount(this.m_HeroCard, this.m_SceneType);
			ushort mainCardCount = 0;
			ushort mainColorMask = 0;
			bool result;
			// Only the main list (index 0) counts toward size and colour mask here, so reserve
			// cards never block an add.
			foreach (CardWithNum current in this.m_CardWithNums[0])
			{
				mainCardCount += (ushort)current.m_Num;
				// Colours are bit flags, so OR-ing them gives the set of colours already used.
				mainColorMask |= (ushort)current.m_CardData.GetColor();
			}
			bool isDeckFull = mainCardCount >= maxDeckCount;
			if (isDeckFull)
			{
				MessageBox.ShowNormalTip(Util.GetString("Prompt"), "卡牌数量已达上限", "__MessageBoxNormalTip__");
				result = false;
			}
			else
			{
				int colorLimit = 5;
				int openColorCount = 5;
				// Match scenes keep the default of 5 open colours; other scenes read how many
				// colours the player or the assisted player has opened.
				bool isNotMatchScene = this.m_SceneType != ESceneType.NowMatch && this.m_SceneType != ESceneType.Now8Match;
				if (isNotMatchScene)
				{
					bool isDeckAssist = this.m_SubUIType == DeckUI.ESubUIType.DeckAssist;
					if (isDeckAssist)
					{
						openColorCount = (int)Player.GetLocalPlayer().m_DeckAssist.GetMaxColorCountHasOpen();
					}
					else
					{
						openColorCount = (int)Player.GetLocalPlayer().m_HeroOpen.GetMaxColorCountHasOpen();
					}
				}
				bool hasHero = this.m_HeroCard != null;
				if (hasHero)
				{
					// With a hero, its level sets the colour limit and replaces the open-colour
					// count.
					colorLimit = (int)(ushort)this.m_HeroCard.m_Level.m_Value;
				}
				else
				{
					colorLimit = openColorCount;
				}
				ushort newColorMask = (ushort)(mainColorMask | (ushort)addCardData.GetColor());
				// OR only sets bits, so the new mask is greater only when the card brings a new
				// colour. For example, mask 0b0011 plus colour 0b0100 gives 0b0111, which is three
				// colours, and with a limit of 2 the add is refused. A card of a colour already
				// present passes even when the deck is over the limit.
				bool exceedsColorLimit = newColorMask > mainColorMask && Deck.GetColorCount(newColorMask) > colorLimit;
				if (exceedsColorLimit)
				{
					bool isHeroColorLimit = this.m_HeroCard != null;
					if (isHeroColorLimit)
					{
						MessageBoxArg messageBoxArg = new MessageBoxArg("Tip", Util.GetString("Prompt"), string.Format(Util.GetString("ColorLimitBox"), this.m_HeroCard.GetName(), colorLimit, colorLimit), "确定", null, "", null);
						this.ShowMessageBoxWithTouchBlock(messageBoxArg);
					}
					else
					{
						MessageBox.ShowUpTipString("五行过多，无法加入\n你的门派不能用更多五行", true, 0);
					}
					result = false;
				}
				else
				{
					int selectCardCountToDeck = this.GetSelectCardCountToDeck(addCardData.GetId());
					bool isAtCopyLimit = selectCardCountToDeck >= this.GetOwnCardCount(addCardData.GetId(), EOwnCardType.All) || selectCardCountToDeck >= this.GetCardNumLimitInDeck(addCardData);
					result = !isAtCopyLimit;
				}
			}
			return result;
		}

		/// <summary>
		/// Throttles repeated clicks on the same card, keyed by card name in m_CardMoveTime. A move
		/// too soon after the last one is queued instead of dropped. The add check runs both now
		/// and again when the queued call fires, because the deck may have changed in between.
		/// </summary>
		public void DelayAddOrDelCardToDeck(CardData addCardData, bool isAdd)
		{
			bool cannotAdd = isAdd && !this.CheckCanAddToDeck(addCardData);
			if (!cannotAdd)
			{
				string name = addCardData.GetName();
				bool hasMoveTime = this.m_CardMoveTime.ContainsKey(name);
				if (hasMoveTime)
				{
					float timeSinceLastMove = Time.realtimeSinceStartup - this.m_CardMoveTime[name];
					bool isWithinDelay = timeSinceLastMove < DeckUI.m_DelayMoveCardTime;
					if (isWithinDelay)
					{
						// The queued call lands 0.3 s after the last recorded move. For example, a
						// second click 0.1 s after the first fires after 0.2 s.
						Util.DelayCall(0.3f - timeSinceLastMove, this.GetObject(), delegate
						{
							bool isDelayedAdd = isAdd;
							if (isDelayedAdd)
							{
								bool cannotAddNow = !this.CheckCanAddToDeck(addCardData);
								if (!cannotAddNow)
								{
									this.OnAddCardToDeck(addCardData);
								}
							}
							else
							{
								this.OnRemoveCardFromDeck(addCardData, true);
							}
						});
						// Pushing the stored time forward by one delay makes the next fast click
						// queue behind this one instead of at the same moment.
						this.m_CardMoveTime[name] += DeckUI.m_DelayMoveCardTime;
						return;
					}
				}
				// An immediate move records the current time as the start of the next throttle
				// window.
				this.m_CardMoveTime[name] = Time.realtimeSinceStartup;
				bool shouldAdd = isAdd;
				if (shouldAdd)
				{
					this.OnAddCardToDeck(addCardData);
				}
				else
				{
					this.OnRemoveCardFromDeck(addCardData, true);
				}
			}
		}

		/// <summary>
		/// Adds one copy to the current tab's list. The guard checks only the per-deck limit,
		/// because the owned count is checked in CheckCanAddToDeck. In match scenes that limit
		/// equals the owned count.
		/// </summary>
		public void OnAddCardToDeck(CardData addCardData)
		{
			bool isAtLimit = this.GetSelectCardCountToDeck(addCardData.GetId()) >= this.GetCardNumLimitInDeck(addCardData);
			if (!isAtLimit)
			{
				SoundPlayMgr.GetInstance().PlayEffect("JoinCard", ESoundPlayChannel.None);
				Transform deckContent = this.m_Scroll_Deck.FindChild("Viewport/Content");
				for (int i = 0; i < this.m_CardWithNums[this.m_TabIndex].Count; i++)
				{
					// CardData is compared by reference, so an entry matches only the same data
					// object.
					bool isSameCard = this.m_CardWithNums[this.m_TabIndex][i].m_CardData == addCardData;
					if (isSameCard)
					{
						this.m_CardWithNums[this.m_TabIndex][i].m_Num++;
						// Deck rows are looked up by list index, which relies on the content
						// children being in the same order as the list.
						Transform child = deckContent.GetChild(i);
						bool hasRow = child != null;
						if (hasRow)
						{
							// The number label and its background show only when there are at
							// least two copies.
							Text numText = child.FindChild("Text_Num").GetComponent<Text>();
							numText.text = this.m_CardWithNums[this.m_TabIndex][i].m_Num.ToString();
							numText.gameObject.SetActive(this.m_CardWithNums[this.m_TabIndex][i].m_Num > 1);
							child.FindChild("Image_Num").gameObject.SetActive(this.m_CardWithNums[this.m_TabIndex][i].m_Num > 1);
						}
						this.m_CardBookControl.UpdateCardNum(addCardData);
						this.UpdateStatNum();
						this.SetModify(true);
						// The final true plays the animation for a card already in the list.
						this.PlayAddCardInListAnim(addCardData, this.m_CardBookControl.GetCardCell(addCardData), this.GetCardCellInDeck(addCardData), true);
						return;
					}
				}
				// In match scenes the limit is the owned count, so a card owned zero times never
				// gets a row.
				bool isLimitBelowOne = this.GetCardNumLimitInDeck(addCardData) < 1;
				if (!isLimitBelowOne)
				{
					this.m_CardWithNums[this.m_TabIndex].Add(new CardWithNum(addCardData, 1));
					// After a new entry the list is re-sorted and the deck control rebuilt, so
					// rows follow list order again.
					SortCardsInDeck(this.m_CardWithNums[this.m_TabIndex]);
					this.InitDeckControl(false);
					this.m_CardBookControl.UpdateCardNum(addCardData);
					this.UpdateStatNum();
					this.SetModify(true);
					this.PlayAddCardInListAnim(addCardData, this.m_CardBookControl.GetCardCell(addCardData), this.GetCardCellInDeck(addCardData), false);
				}
			}
		}

		/// <summary>
		/// Removes one copy from the current tab's list. When the last copy goes, the entry is
		/// removed and the deck's add/remove panel is hidden. With hasAnim false, no card book cell
		/// is passed to the animation. Counts and the modify flag are refreshed whenever the card
		/// is found, even if its count was already 0.
		/// </summary>
		public void OnRemoveCardFromDeck(CardData removeCardData, bool hasAnim = true)
		{
			SoundPlayMgr.GetInstance().PlayEffect("RemoveCard", ESoundPlayChannel.None);
			Transform deckContent = this.m_Scroll_Deck.FindChild("Viewport/Content");
			for (int i = 0; i < this.m_CardWithNums[this.m_TabIndex].Count; i++)
			{
				bool isSameCard = this.m_CardWithNums[this.m_TabIndex][i].m_CardData == removeCardData;
				if (isSameCard)
				{
					bool hasCopies = this.m_CardWithNums[this.m_TabIndex][i].m_Num > 0;
					if (hasCopies)
					{
						this.m_CardWithNums[this.m_TabIndex][i].m_Num--;
						Transform child = deckContent.GetChild(i);
						bool hasRow = child != null;
						if (hasRow)
						{
							bool hasCopiesLeft = this.m_CardWithNums[this.m_TabIndex][i].m_Num > 0;
							if (hasCopiesLeft)
							{
								this.PlayDelCardInListAnim(removeCardData, hasAnim ? this.m_CardBookControl.GetCardCell(removeCardData) : null, child, true);
								Text numText = child.FindChild("Text_Num").GetComponent<Text>();
								numText.text = this.m_CardWithNums[this.m_TabIndex][i].m_Num.ToString();
								numText.gameObject.SetActive(this.m_CardWithNums[this.m_TabIndex][i].m_Num > 1);
								child.FindChild("Image_Num").gameObject.SetActive(this.m_CardWithNums[this.m_TabIndex][i].m_Num > 1);
							}
							else
							{
								this.PlayDelCardInListAnim(removeCardData, hasAnim ? this.m_CardBookControl.GetCardCell(removeCardData) : null, child, false);
								// The entry is removed after the delete animation is started with
								// the row, and the index i is not used again because the loop
								// breaks.
								this.m_CardWithNums[this.m_TabIndex].RemoveAt(i);
								this.m_Panel_AddRemoveInDeck.gameObject.SetActive(false);
							}
						}
					}
					this.m_CardBookControl.UpdateCardNum(removeCardData);
					this.UpdateStatNum();
					this.SetModify(true);
					break;
				}
			}
		}

		/// <summary>
		/// Shows the main-list size on Button_Stat, green when within the deck's min..max and red
		/// otherwise. For example, with a min of 40 and a max of 60, 39 cards show red. It then
		/// re-tints whichever add/remove panels are visible.
		/// </summary>
		public void UpdateStatNum()
		{
			int mainCardCount = 0;
			foreach (CardWithNum current in this.m_CardWithNums[0])
			{
				mainCardCount += current.m_Num;
			}
			int minDeckCount = Deck.GetMinDeckCount(this.m_HeroCard, this.m_SceneType);
			int maxDeckCount = Deck.GetMaxDeckCount(this.m_HeroCard, this.m_SceneType);
			Text statText = this.m_Panel_Deck.FindChild("Button_Stat/Text").GetComponent<Text>();
			statText.text = mainCardCount.ToString();
			bool isSizeInRange = mainCardCount >= minDeckCount && mainCardCount <= maxDeckCount;
			if (isSizeInRange)
			{
				statText.color = Color.green;
			}
			else
			{
				statText.color = Color.red;
			}
			bool isBookAddRemoveActive = this.m_CardBookControl.m_Panel_AddRemove.gameObject.activeInHierarchy;
			if (isBookAddRemoveActive)
			{
				this.UpdateAddRemoveButtonStatus(true);
			}
			bool isDeckAddRemoveActive = this.m_Panel_AddRemoveInDeck.gameObject.activeInHierarchy;
			if (isDeckAddRemoveActive)
			{
				this.UpdateAddRemoveButtonStatus(false);
			}
		}

		/// <summary>
		/// Match scenes allow as many copies as the player owns; every other scene allows 3.
		/// </summary>
		public int GetCardNumLimitInDeck(CardData cardData)
		{
			bool isMatchScene = this.m_SceneType == ESceneType.NowMatch || this.m_SceneType == ESceneType.Now8Match;
			int result;
			if (isMatchScene)
			{
				result = this.GetOwnCardCount(cardData.GetId(), EOwnCardType.All);
			}
			else
			{
				result = 3;
			}
			return result;
		}

		/// <summary>
		/// Builds a Deck from both lists. Hard errors return null: a wrong hero, a hero or card the
		/// player can't use, a Hero card in a list, or too many copies in the deck-slot scenes.
		/// Soft errors still return the deck, with m_IsValid set to false: too few owned, a bad
		/// main size, too many reserve cards, or too many colours. Tips show only when showTip is
		/// true.
		/// </summary>
		public Deck GenerateDeck(bool showTip)
		{
			Deck result;
			Deck deck = new Deck();
			deck.m_IsValid = true;
			deck.m_DeckName = this.m_DeckName;
			deck.m_DeckIndex = this.m_Deck.m_DeckIndex;
			deck.m_ModifyCount = this.m_Deck.m_ModifyCount;
			deck.m_HeroCardId = (ushort)((this.m_HeroCard == null) ? 0 : this.m_HeroCard.GetId());
			int copyLimit = 3;
			// The copy limit drops to 1, and the hero type and usability checks run, only when the
			// hero has flag 128u.
			bool hasSingleCopyHero = this.m_HeroCard != null && this.m_HeroCard.HasOtherFlag(128u);
			if (hasSingleCopyHero)
			{
				bool hasSingleCopyFlag = this.m_HeroCard.HasOtherFlag(128u);
				if (hasSingleCopyFlag)
				{
					copyLimit = 1;
				}
				bool isNotHeroType = this.m_HeroCard.GetType() != ECardType.Hero;
				if (isNotHeroType)
				{
					bool shouldShowTip = showTip;
					if (shouldShowTip)
					{
						MessageBox.ShowNormalTip(Util.GetString("Prompt"), Util.GetString("DeckError:" + 4), "__MessageBoxNormalTip__");
					}
					result = null;
					return result;
				}
				bool isHeroUnusable = !this.m_HeroCard.CanPlayerUse();
				if (isHeroUnusable)
				{
					bool shouldShowTip = showTip;
					if (shouldShowTip)
					{
						MessageBox.ShowNormalTip(Util.GetString("Prompt"), "组了玩家不能使用的门派:" + this.m_HeroCard.GetName(), "__MessageBoxNormalTip__");
					}
					result = null;
					return result;
				}
			}
			// Counts are summed per id and per colour across the main and reserve lists together,
			// so both lists share one copy limit and one colour set.
			Hashtable countById = new Hashtable();
			Hashtable countByColor = new Hashtable();
			for (int i = 0; i < 2; i++)
			{
				Hashtable targetCards = (i != 0) ? deck.m_ReserveCards : deck.m_MainCards;
				for (int j = 0; j < this.m_CardWithNums[i].Count; j++)
				{
					CardData cardData = this.m_CardWithNums[i][j].m_CardData;
					bool isHeroCard = cardData.GetType() == ECardType.Hero;
					if (isHeroCard)
					{
						bool shouldShowTip = showTip;
						if (shouldShowTip)
						{
							MessageBox.ShowNormalTip(Util.GetString("Prompt"), "卡牌类型错误:" + cardData.GetName(), "__MessageBoxNormalTip__");
						}
						result = null;
						return result;
					}
					bool isCardUnusable = !cardData.CanPlayerUse();
					if (isCardUnusable)
					{
						bool shouldShowTip = showTip;
						if (shouldShowTip)
						{
							MessageBox.ShowNormalTip(Util.GetString("Prompt"), "组了玩家不能使用的卡牌:" + cardData.GetName(), "__MessageBoxNormalTip__");
						}
						result = null;
						return result;
					}
					int colorKey = (int)cardData.GetColor();
					bool hasColor = countByColor.ContainsKey(colorKey);
					if (hasColor)
					{
						countByColor[colorKey] = (int)countByColor[colorKey] + this.m_CardWithNums[i][j].m_Num;
					}
					else
					{
						countByColor[colorKey] = this.m_CardWithNums[i][j].m_Num;
					}
					bool hasCardId = countById.ContainsKey(cardData.GetId());
					if (hasCardId)
					{
						countById[cardData.GetId()] = (int)countById[cardData.GetId()] + this.m_CardWithNums[i][j].m_Num;
					}
					else
					{
						countById[cardData.GetId()] = this.m_CardWithNums[i][j].m_Num;
					}
					// The copy limit is enforced only in the None, Invite and LadderMatch scenes.
					bool isCopyLimitScene = this.m_SceneType == ESceneType.None || this.m_SceneType == ESceneType.Invite || this.m_SceneType == ESceneType.LadderMatch;
					if (isCopyLimitScene)
					{
						bool isOverCopyLimit = (int)countById[cardData.GetId()] > copyLimit;
						if (isOverCopyLimit)
						{
							deck.m_IsValid = false;
							bool shouldShowTip = showTip;
							if (shouldShowTip)
							{
								MessageBox.ShowNormalTip(Util.GetString("Prompt"), "同张牌的数量超出限制:" + cardData.GetName(), "__MessageBoxNormalTip__");
							}
							result = null;
							return result;
						}
					}
					bool isOverOwned = (int)countById[cardData.GetId()] > this.GetOwnCardCount(cardData.GetId(), EOwnCardType.All);
					// Owning too few copies marks the deck invalid, but the loop goes on and the
					// card is still written.
					if (isOverOwned)
					{
						deck.m_IsValid = false;
						bool shouldShowTip = showTip;
						if (shouldShowTip)
						{
							MessageBox.ShowNormalTip(Util.GetString("Prompt"), "数量不足:" + cardData.GetName(), "__MessageBoxNormalTip__");
						}
					}
					// Hashtable.Add throws on a duplicate key, so a card id may appear at most
					// once within each list.
					targetCards.Add(cardData.GetId(), (ushort)this.m_CardWithNums[i][j].m_Num);
				}
			}
			int minDeckCount = Deck.GetMinDeckCount(this.m_HeroCard, this.m_SceneType);
			int maxDeckCount = Deck.GetMaxDeckCount(this.m_HeroCard, this.m_SceneType);
			// When the deck counts as empty, the min and max size checks are both skipped.
			bool checkMinSize = !deck.IsEmptyDeck();
			if (checkMinSize)
			{
				bool isTooFew = (int)deck.GetMainCardCount() < minDeckCount;
				if (isTooFew)
				{
					deck.m_IsValid = false;
					bool shouldShowTip = showTip;
					if (shouldShowTip)
					{
						MessageBox.ShowNormalTip(Util.GetString("Prompt"), string.Format("卡牌数量不足。\n需要包含{0}~{1}张卡牌", minDeckCount, maxDeckCount), "__MessageBoxNormalTip__");
					}
				}
			}
			bool checkMaxSize = !deck.IsEmptyDeck();
			if (checkMaxSize)
			{
				bool isTooMany = (int)deck.GetMainCardCount() > maxDeckCount;
				if (isTooMany)
				{
					deck.m_IsValid = false;
					bool shouldShowTip = showTip;
					if (shouldShowTip)
					{
						MessageBox.ShowNormalTip(Util.GetString("Prompt"), string.Format("卡牌数量过多。\n需要包含{0}~{1}张卡牌", minDeckCount, maxDeckCount), "__MessageBoxNormalTip__");
					}
				}
			}
			bool isTooManyReserve = deck.GetReserveCardCount() > (long)((ulong)Deck.MAX_RESERVE_CARD_COUNT);
			if (isTooManyReserve)
			{
				deck.m_IsValid = false;
				bool shouldShowTip = showTip;
				if (shouldShowTip)
				{
					MessageBox.ShowNormalTip(Util.GetString("Prompt"), "备牌数量不能超过10张", "__MessageBoxNormalTip__");
				}
			}
			// Unlike CheckCanAddToDeck, this colour check counts reserve cards too, and only
			// applies when there is a hero.
			bool isTooManyColors = this.m_HeroCard != null && countByColor.Count > (int)((int)this.m_HeroCard.GetLevel().m_Value);
			if (isTooManyColors)
			{
				deck.m_IsValid = false;
				bool shouldShowTip = showTip;
				if (shouldShowTip)
				{
					MessageBox.ShowNormalTip(Util.GetString("Prompt"), string.Format("卡牌所属的五行过多。\n【{0}】弟子只能用一种{1}行的卡牌", this.m_HeroCard.GetName(), Util.GetString("Num_" + (int)this.m_HeroCard.GetLevel().m_Value)), "__MessageBoxNormalTip__");
				}
			}
			result = deck;
			return result;
		}

		/// <summary>
		/// Returns the number of distinct colours across both lists; only the key count of the
		/// table is used.
		/// </summary>
		public int GetAreadySelectColorCount()
		{
			Hashtable countByColor = new Hashtable();
			for (int i = 0; i < 2; i++)
			{
				for (int j = 0; j < this.m_CardWithNums[i].Count; j++)
				{
					int colorKey = (int)this.m_CardWithNums[i][j].m_CardData.GetColor();
					bool hasColor = countByColor.ContainsKey(colorKey);
					if (hasColor)
					{
						countByColor[colorKey] = (int)countByColor[colorKey] + this.m_CardWithNums[i][j].m_Num;
					}
					else
					{
						countByColor[colorKey] = this.m_CardWithNums[i][j].m_Num;
					}
				}
			}
			return countByColor.Count;
		}

		/// <summary>
		/// Does nothing in the read-only PracticeDeck, ViewRecommendDeck and CheckDeck views.
		/// Otherwise it opens the hero picker with the larger of the selected colour count and the
		/// hero's level. For example, 2 colours with a level-3 hero passes 3.
		/// </summary>
		public void OnClickHero()
		{
			this.OnClick_EmptySpace(null);
			bool isReadOnlyView = this.m_SubUIType == DeckUI.ESubUIType.PracticeDeck || this.m_SubUIType == DeckUI.ESubUIType.ViewRecommendDeck || this.m_SubUIType == DeckUI.ESubUIType.CheckDeck;
			if (!isReadOnlyView)
			{
				int colorCount = this.GetAreadySelectColorCount();
				bool isLevelAboveColorCount = this.m_HeroCard != null && (int)colorCount < (int)this.m_HeroCard.m_Level.m_Value;
				if (isLevelAboveColorCount)
				{
					colorCount = (int)this.m_HeroCard.m_Level.m_Value;
				}
				this.m_HeroControl.OpenUI(this.m_HeroCard, colorCount);
			}
		}

		public void OnSelectedHero(CardData heroCardData, string deckName)
		{
			// Reference and string comparison, so re-picking the same hero and name leaves the
			// modify flag alone.
			bool isChanged = this.m_HeroCard != heroCardData || this.m_DeckName != deckName;
			if (isChanged)
			{
				this.SetModify(true);
			}
			this.m_HeroCard = heroCardData;
			this.m_DeckName = deckName;
			this.InitDeckNameAndHeroName();
		}

		public void OnClickStat()
		{
			this.OnClick_EmptySpace(null);
			this.ShowStatInfo(true);
		}

		/// <summary>
		/// The stat panel holds the sort toggles and the function buttons; the card count on
		/// Button_Stat is refreshed each time it opens.
		/// </summary>
		public void ShowStatInfo(bool isShow)
		{
			this.m_Panel_StatInfo.gameObject.SetActive(isShow);
			if (isShow)
			{
				this.UpdateStatNum();
			}
		}

		public void OnClick_CloseStat()
		{
			this.ShowStatInfo(false);
		}

		/// <summary>
		/// Does nothing in DeckAssist. Match scenes replace the editor's deck with the one built by
		/// the match deck's AutoDeck. Other scenes open the colour-select popup and pass it the
		/// current deck.
		/// </summary>
		public void OnAIAutoDeck()
		{
			this.OnClick_CloseStat();
			bool isDeckAssist = this.m_SubUIType == DeckUI.ESubUIType.DeckAssist;
			if (!isDeckAssist)
			{
				bool isMatchScene = this.m_SceneType == ESceneType.NowMatch || this.m_SceneType == ESceneType.Now8Match;
				if (isMatchScene)
				{
					Deck deck = null;
					bool isNowMatch = this.m_SceneType == ESceneType.NowMatch;
					if (isNowMatch)
					{
						deck = Player.GetLocalPlayer().m_NowMatchDeck.AutoDeck();
					}
					else
					{
						bool isNow8Match = this.m_SceneType == ESceneType.Now8Match;
						if (!isNow8Match)
						{
							return;
						}
						deck = Player.GetLocalPlayer().m_Now8MatchDeck.AutoDeck();
					}
					this.InitDeck(deck);
				}
				else
				{
					UiOpenOptionAndStyle uiOpenOptionAndStyle = UiOpenOptionAndStyle.NewPopupScene();
					uiOpenOptionAndStyle.m_CreateArg = this.m_Deck;
					UiMgr.GetInstance().OpenUi(EUiTag.AutoDeckSelectColor, uiOpenOptionAndStyle, null, null);
				}
			}
		}

		/// <summary>
		/// Confirmed from the Button_Empty box: takes every card out of the main and reserve lists
		/// and keeps the hero and the deck name.
		/// </summary>
		public void OnClick_ClearDeck(object arg)
		{
			for (int i = 0; i < this.m_CardWithNums.Length; i++)
			{
				this.m_CardWithNums[i].Clear();
			}
			// The selected row goes away with the list, so its add/remove panel is closed too.
			this.ShowAddRemoveButton(false, false);
			this.InitDeckControl(false);
			// Every card book count is refreshed, since any card may have been in the cleared
			// lists.
			this.m_CardBookControl.UpdateAllCardNum();
			this.SetModify(true);
		}

		/// <summary>
		/// Only the Deck sub UI can start a test game. Unsaved changes first ask to save, routing
		/// to OnSaveAndPlayWithNpc. Otherwise an invalid saved deck only shows a tip.
		/// </summary>
		public void OnButton_PlayWithNpc()
		{
			this.OnClick_EmptySpace(null);
			bool isDeckView = this.m_SubUIType == DeckUI.ESubUIType.Deck;
			if (isDeckView)
			{
				bool isModify = this.m_IsModify;
				if (isModify)
				{
					MessageBoxArg messageBoxArg = new MessageBoxArg("DeckTip", Util.GetString("Prompt"), "当前牌组尚未保存,是否保存?", "保存", new UnityActionParameter(this.OnSaveAndPlayWithNpc), "取消", null);
					messageBoxArg.m_IsClickAnywhereToClose = false;
					messageBoxArg.m_ShowCloseButton = true;
					this.ShowMessageBoxWithTouchBlock(messageBoxArg);
				}
				else
				{
					bool isDeckInvalid = !this.m_Deck.IsValid();
					if (isDeckInvalid)
					{
						MessageBox.ShowUpTipString("牌组无效,无法测试", true, 0);
					}
					else
					{
						this.SendPlayWithNpc();
					}
				}
			}
		}

		public void OnButton_DeckInfor()
		{
			this.OnClick_EmptySpace(null);
			DeckInforUI.CreateArg createArg = new DeckInforUI.CreateArg();
			createArg.m_Deck = this.m_Deck;
			createArg.m_Author = Player.GetLocalPlayer().m_EntityName;
			UiOpenOptionAndStyle options = UiOpenOptionAndStyle.CreateStyleWithArg(UiOpenOptionAndStyle.OPEN_POPUP_SCENE, createArg);
			UiMgr.GetInstance().OpenUi(EUiTag.DeckInfor, options, null, null);
		}

		/// <summary>
		/// The library info panel describes the card pool of the match scenes; only they keep
		/// the Button_LibraryInfo that opens it.
		/// </summary>
		public void ShowLibraryInfo(bool isShow)
		{
			this.m_Panel_LibraryInfo.gameObject.SetActive(isShow);
		}

		public void OnButton_ShowLibraryInfo()
		{
			this.OnClick_EmptySpace(null);
			this.ShowLibraryInfo(true);
		}

		public void OnClick_CloseInfo()
		{
			this.ShowLibraryInfo(false);
		}

		/// <summary>
		/// Sends the test request only when saving produced a deck whose IsValid holds, so a saved
		/// but invalid deck does not start play.
		/// </summary>
		public void OnSaveAndPlayWithNpc(object arg)
		{
			Deck deck = this.OnSaveDeckWithArg(false);
			bool isSavedValid = deck != null && deck.IsValid();
			if (isSavedValid)
			{
				this.SendPlayWithNpc();
			}
		}

		/// <summary>
		/// NowMatch sends the request without a deck index. The None, Invite and LadderMatch scenes
		/// add the deck slot index. Any other scene sends nothing.
		/// </summary>
		public void SendPlayWithNpc()
		{
			bool isNowMatch = this.m_SceneType == ESceneType.NowMatch;
			if (isNowMatch)
			{
				ClientConnection clientConnection = NetFramework.GetInstance().GetClientConnection();
				clientConnection.BeginWritePacket(2052).Write(33u);
				clientConnection.EndPacket();
			}
			else
			{
				bool isDeckSlotScene = this.m_SceneType == ESceneType.None || this.m_SceneType == ESceneType.Invite || this.m_SceneType == ESceneType.LadderMatch;
				if (isDeckSlotScene)
				{
					ClientConnection clientConnection = NetFramework.GetInstance().GetClientConnection();
					Packet packet = clientConnection.BeginWritePacket(2052);
					packet.Write(32u);
					packet.Write(this.m_Deck.m_DeckIndex);
					clientConnection.EndPacket();
				}
			}
		}

		/// <summary>
		/// Writes the save packet and returns EndPacket's result. The body is an id or index field,
		/// then the modify count, name (an empty string for null), hero id, main and reserve entry
		/// counts, and then id/count ushort pairs for main cards followed by reserve cards.
		/// DeckAssist begins with 2584 plus the target player id. Other sub UIs begin with 2562.
		/// </summary>
		public bool SendSaveDeck(Deck deck, ESceneType sceneType)
		{
			ClientConnection clientConnection = NetFramework.GetInstance().GetClientConnection();
			Packet packet = null;
			bool isDeckAssist = this.m_SubUIType == DeckUI.ESubUIType.DeckAssist;
			if (isDeckAssist)
			{
				packet = clientConnection.BeginWritePacket(2584);
				packet.Write(Player.GetLocalPlayer().m_DeckAssist.m_TargetPlayerId);
			}
			else
			{
				packet = clientConnection.BeginWritePacket(2562);
			}
			bool isMatchScene = sceneType == ESceneType.NowMatch || sceneType == ESceneType.Now8Match;
			if (isMatchScene)
			{
				// Match scenes begin the packet with 2569 and write the scene type where other
				// scenes write the deck slot index.
				packet = clientConnection.BeginWritePacket(2569);
				packet.Write((uint)sceneType);
			}
			else
			{
				bool isDeckSlotScene = sceneType == ESceneType.None || sceneType == ESceneType.Invite || sceneType == ESceneType.LadderMatch;
				if (isDeckSlotScene)
				{
					packet.Write(deck.m_DeckIndex);
				}
				else
				{
					packet.Write(deck.m_DeckIndex);
				}
			}
			packet.Write(deck.m_ModifyCount);
			packet.Write(string.IsNullOrEmpty(deck.m_DeckName) ? "" : deck.m_DeckName);
			packet.Write(deck.m_HeroCardId);
			packet.Write((ushort)deck.m_MainCards.Count);
			packet.Write((ushort)deck.m_ReserveCards.Count);
			// Pairs come out in Hashtable enumeration order, which follows no sort.
			foreach (ushort mainCardId in deck.m_MainCards.Keys)
			{
				packet.Write(mainCardId);
				packet.Write((ushort)deck.m_MainCards[mainCardId]);
			}
			foreach (ushort reserveCardId in deck.m_ReserveCards.Keys)
			{
				packet.Write(reserveCardId);
				packet.Write((ushort)deck.m_ReserveCards[reserveCardId]);
			}
			return clientConnection.EndPacket();
		}

		/// <summary>
		/// Saves in order: build with tips, send, then clear the modify flag. Unless saving on
		/// exit, it then prompts for a missing hero once the main list reaches the min size and
		/// shows deck advice. Null means building or sending failed. A returned deck may still have
		/// m_IsValid set to false.
		/// </summary>
		public Deck OnSaveDeckWithArg(bool isSaveAndExit)
		{
			this.OnClick_EmptySpace(null);
			Deck deck = this.GenerateDeck(true);
			bool isBuildFailed = deck == null;
			Deck result;
			if (isBuildFailed)
			{
				result = null;
			}
			else
			{
				bool isSendFailed = !this.SendSaveDeck(deck, this.m_SceneType);
				if (isSendFailed)
				{
					result = null;
				}
				else
				{
					this.SetModify(false);
					bool needsHeroPick = this.m_HeroCard == null && !isSaveAndExit;
					if (needsHeroPick)
					{
						ushort minDeckCount = Deck.GetMinDeckCount(this.m_HeroCard, this.m_SceneType);
						bool hasMinCards = (int)deck.GetMainCardCount() >= (int)minDeckCount;
						if (hasMinCards)
						{
							this.OnClickHero();
							MessageBox.ShowUpTipString("请先选择门派", true, 0);
						}
					}
					bool shouldShowAdvise = !isSaveAndExit;
					if (shouldShowAdvise)
					{
						this.ShowDeckAdvise(deck);
					}
					bool hasHero = deck.m_HeroCardId != 0;
					if (hasHero)
					{
						bool isHeroUnlocked = false;
						bool isDeckAssist = this.m_SubUIType == DeckUI.ESubUIType.DeckAssist;
						if (isDeckAssist)
						{
							isHeroUnlocked = Player.GetLocalPlayer().m_DeckAssist.IsHeroUnlockOrOpen(deck.m_HeroCardId);
						}
						else
						{
							isHeroUnlocked = Player.GetLocalPlayer().m_HeroOpen.IsHeroUnlockOrOpen(deck.m_HeroCardId);
						}
						// A deck with cards and a hero that is neither unlocked nor open still
						// saves, but this box warns that it will be invalid.
						bool shouldWarnLockedHero = !deck.IsEmptyDeck() && !isHeroUnlocked;
						if (shouldWarnLockedHero)
						{
							MessageBoxArg messageBoxArg = new MessageBoxArg("门派未解锁", "牌组保存后将成为无效牌组!", "", null, "", null);
							this.ShowMessageBoxWithTouchBlock(messageBoxArg);
						}
					}
					result = deck;
				}
			}
			return result;
		}

		public void OnSaveDeck()
		{
			this.OnSaveDeckWithArg(false);
		}

		/// <summary>
		/// Queues advice popups only for a valid deck of a newbie player. Each advice is skipped
		/// when its own bit, written as m_SettingValue, is already set in m_Setting2.
		/// </summary>
		public void ShowDeckAdvise(Deck deck)
		{
			bool isNewbieValidDeck = deck.m_IsValid && Player.GetLocalPlayer().IsNewbiePlayer();
			if (isNewbieValidDeck)
			{
				int mainCardCount = deck.GetMainCardCount();
				bool shouldAdviseSize = (int)mainCardCount > 50 && (Player.GetLocalPlayer().m_Setting2 & 1u) == 0u;
				if (shouldAdviseSize)
				{
					DeckAdviseUI.AdviseData createArg = new DeckAdviseUI.AdviseData
					{
						m_SettingValue = 1u,
						m_Advise = "将牌组控制在40~50张",
						m_Reason = "卡牌越少越容易抓到关键牌,特殊战术才需要更多卡牌"
					};
					UiOpenOptionAndStyle uiOpenOptionAndStyle = UiOpenOptionAndStyle.NewPopupScene();
					uiOpenOptionAndStyle.m_CreateArg = createArg;
					PopUIMgr.GetInstance().AddPopUI(new PopUIArg(EUiTag.DeckAdvise, uiOpenOptionAndStyle, null));
				}
				// This is the share of main cards of card type 1u. For example, 40 of 45 gives
				// 0.889, which is above 0.8, so the high-share advice applies. An empty main list
				// gives 0/0 = NaN, which fails both comparisons, so no share advice shows.
				float creatureShare = (float)deck.GetCardCountByCardType(1u) / (float)mainCardCount;
				bool isCreatureShareHigh = creatureShare > 0.8f;
				if (isCreatureShareHigh)
				{
					bool isHighCreatureAdviseOn = (Player.GetLocalPlayer().m_Setting2 & 2u) == 0u;
					if (isHighCreatureAdviseOn)
					{
						DeckAdviseUI.AdviseData createArg = new DeckAdviseUI.AdviseData
						{
							m_SettingValue = 2u,
							m_Advise = "生灵牌最好只占60%~80%",
							m_Reason = "站满生灵后生灵牌就无用了,且法术和装备能让战术更灵活"
						};
						UiOpenOptionAndStyle uiOpenOptionAndStyle = UiOpenOptionAndStyle.NewPopupScene();
						uiOpenOptionAndStyle.m_CreateArg = createArg;
						PopUIMgr.GetInstance().AddPopUI(new PopUIArg(EUiTag.DeckAdvise, uiOpenOptionAndStyle, null));
					}
				}
				else
				{
					bool shouldAdviseLowCreature = creatureShare < 0.6f && (Player.GetLocalPlayer().m_Setting2 & 4u) == 0u;
					if (shouldAdviseLowCreature)
					{
						DeckAdviseUI.AdviseData adviseData = new DeckAdviseUI.AdviseData();
						adviseData.m_SettingValue = 4u;
						adviseData.m_Advise = "生灵牌最好占60%~80%";
						adviseData.m_Reason = "生灵是攻防的主力,不能太少了";
						UiOpenOptionAndStyle uiOpenOptionAndStyle = UiOpenOptionAndStyle.NewPopupScene();
						uiOpenOptionAndStyle.m_CreateArg = adviseData;
						PopUIMgr.GetInstance().AddPopUI(new PopUIArg(EUiTag.DeckAdvise, uiOpenOptionAndStyle, null));
					}
				}
			}
		}

		/// <summary>
		/// The id is reduced to its base id first, so flash and normal copies count together. The
		/// source depends on the view: the assisted player's cards in DeckAssist, the match deck
		/// pool in NowMatch or Now8Match, and the player's own cards otherwise.
		/// </summary>
		public int GetOwnCardCount(ushort cardId, EOwnCardType ownType)
		{
			cardId = CardData.GetBaseCardId(cardId);
			bool isDeckAssist = this.m_SubUIType == DeckUI.ESubUIType.DeckAssist;
			int result;
			if (isDeckAssist)
			{
				result = (int)Player.GetLocalPlayer().m_DeckAssist.GetCardCount(cardId, ownType);
			}
			else
			{
				bool isNowMatch = this.m_SceneType == ESceneType.NowMatch;
				if (isNowMatch)
				{
					result = (int)Player.m_LocalPlayer.m_NowMatchDeck.GetCardCountByCardId(cardId, ownType);
				}
				else
				{
					bool isNow8Match = this.m_SceneType == ESceneType.Now8Match;
					if (isNow8Match)
					{
						result = (int)Player.m_LocalPlayer.m_Now8MatchDeck.GetCardCountByCardId(cardId, ownType);
					}
					else
					{
						result = (int)Player.GetLocalPlayer().m_OwnCards.GetCardCount(cardId, ownType);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Sums copies of the base id over both lists. Each list stops at its first match, which
		/// relies on one entry per id per list.
		/// </summary>
		public int GetSelectCardCountToDeck(ushort cardId)
		{
			int selectCount = 0;
			for (int i = 0; i < 2; i++)
			{
				foreach (CardWithNum current in this.m_CardWithNums[i])
				{
					bool isSameCard = current.m_CardData.GetId() == CardData.GetBaseCardId(cardId);
					if (isSameCard)
					{
						selectCount += current.m_Num;
						break;
					}
				}
			}
			return selectCount;
		}

		/// <summary>
		/// Restarts the delayed preview, so only the latest request shows. The card is stored after
		/// StartCoroutine, but the coroutine's first step is the wait, so it reads the card later.
		/// The inactive-object error is only logged, and the start is still attempted.
		/// </summary>
		public void ReadyShowPreviewCard(CardData cardData)
		{
			MyMonoBehaviour monoBehaviour = this.GetObject().GetComponent<MyMonoBehaviour>();
			bool hasPendingPreview = this.m_DelayPreviewCardCoroutine != null;
			if (hasPendingPreview)
			{
				monoBehaviour.StopCoroutine(this.m_DelayPreviewCardCoroutine);
			}
			this.m_DelayPreviewCardCoroutine = this.DelayShowPreviewCard();
			bool isInactive = !monoBehaviour.gameObject.activeInHierarchy;
			if (isInactive)
			{
				LogUtil.LogError("DeckUI.cd  -ReadyShowPreviewCard - MyMonoBehaviour.gameObject.activeInHierarchy == false");
			}
			monoBehaviour.StartCoroutine(this.m_DelayPreviewCardCoroutine);
			this.m_DelayPreviewCard = cardData;
		}

		/// <summary>
		/// Waits m_DelayMoveCardTime, then shows the stored card without the build panel and clears
		/// both the card and the coroutine handle. HidePreviewCard nulls the card, so a hide during
		/// the wait shows nothing.
		/// </summary>
		private IEnumerator DelayShowPreviewCard()
		{
			yield return new WaitForSeconds(DeckUI.m_DelayMoveCardTime);
			bool hasPreviewCard = this.m_DelayPreviewCard != null;
			if (hasPreviewCard)
			{
				this.ShowPreviewCard(this.m_DelayPreviewCard, false);
				this.m_DelayPreviewCard = null;
			}
			this.m_DelayPreviewCardCoroutine = null;
			yield break;
		}

		/// <summary>
		/// Shows cardData on the preview panel. A click shows it with the build panel (craft,
		/// break and fuse); holding a deck row shows the card alone. The card is stored on the
		/// panel so the build and description handlers can read it back.
		/// </summary>
		public void ShowPreviewCard(CardData cardData, bool showPanelBuild)
		{
			// The previous preview card is released first, so only one exists at a time.
			if (this.m_PreCard != null)
			{
				this.m_PreCard.Destory();
			}
			// A new Card wraps the data each time; CreatPreviewCardObject later sets its id and
			// render object.
			this.m_PreCard = new Card();
			this.m_PreCard.m_CardData = cardData;
			DataComponent dataComponent = this.m_Panel_Preview.GetComponent<DataComponent>();
			if (dataComponent == null)
			{
				dataComponent = this.m_Panel_Preview.gameObject.AddComponent<DataComponent>();
			}
			dataComponent.SetObject(cardData);
			this.m_Panel_Preview.gameObject.SetActive(true);
			this.m_Panel_Preview.FindChild("cardDesc").gameObject.SetActive(false);
			this.m_Panel_Preview.FindChild("Panel_Build").gameObject.SetActive(showPanelBuild);
			// The first render always uses the base, non-flash id.
			this.CreatPreviewCardObject(this.m_PreCard, cardData, false);
			this.InitCardFromData(cardData, showPanelBuild);
			if (showPanelBuild)
			{
				this.InitPanelBuild(cardData);
				// Shows the normal or flash part the build toggle is on, and the flash card with
				// it.
				this.OnClick_BuildCardToggle(this.m_Panel_Preview.FindChild("Panel_Build/ToggleGroup/Toggle_Normal").GetComponent<Toggle>().isOn);
			}
		}

		/// <summary>
		/// Also cancels a pending delayed preview, so a late coroutine cannot reopen the panel
		/// after it is hidden.
		/// </summary>
		public void HidePreviewCard()
		{
			this.m_Panel_Preview.gameObject.SetActive(false);
			// Clearing the "card" child removes the rendered preview instance.
			Util.SafeDestroyObjectChildren(this.m_Panel_Preview.FindChild("card"));
			this.m_DelayPreviewCard = null;
			if (this.m_DelayPreviewCardCoroutine != null)
			{
				this.GetObject().GetComponent<MyMonoBehaviour>().StopCoroutine(this.m_DelayPreviewCardCoroutine);
				this.m_DelayPreviewCardCoroutine = null;
			}
		}

		/// <summary>
		/// Match scenes, DeckAssist and CheckDeck report every card as owned. Elsewhere a card
		/// counts as owned when the player's own count is above zero.
		/// </summary>
		public bool HasCard(ushort cardid)
		{
			int cardCount = (int)Player.GetLocalPlayer().m_OwnCards.GetCardCount(cardid, EOwnCardType.All);
			bool showsAllAsOwned = this.m_SceneType == ESceneType.NowMatch || this.m_SceneType == ESceneType.Now8Match || this.m_SubUIType == DeckUI.ESubUIType.DeckAssist || this.m_SubUIType == DeckUI.ESubUIType.CheckDeck;
			bool result;
			if (showsAllAsOwned)
			{
				result = true;
			}
			else
			{
				result = (cardCount > 0);
			}
			return result;
		}

		/// <summary>
		/// Renders card under the preview's "card" child and returns the instance, or null when
		/// card is null. isFlash chooses a flash id, otherwise the base id. Old children are
		/// destroyed first, so only one render exists there.
		/// </summary>
		private GameObject CreatPreviewCardObject(Card card, CardData cardData, bool isFlash)
		{
			bool isNoCard = card == null;
			GameObject result;
			if (isNoCard)
			{
				result = null;
			}
			else
			{
				bool showFlash = isFlash;
				if (showFlash)
				{
					card.m_CardId = CardData.AddCardIdFlag(cardData.GetId(), ECardIdFlag.Flash);
				}
				else
				{
					card.m_CardId = CardData.GetBaseCardId(cardData.GetId());
				}
				Util.SafeDestroyObjectChildren(this.m_Panel_Preview.FindChild("card"));
				// HasCard's result is passed to the render creator, so in the match and assist
				// views every card renders as owned.
				GameObject renderInstance = CardRenderCreator.GetRenderInstance(card, this.m_Panel_Preview.FindChild("card"), false, this.HasCard(cardData.GetId()));
				renderInstance.transform.localPosition = new Vector3(0f, 0f, 0f);
				renderInstance.SetActive(true);
				CardRender cardRender = new CardRender(card, renderInstance);
				cardRender.SetTouchEventType(ECardTouchType.None);
				// The render takes no touch input and is set up as a preview before all its info
				// is filled.
				cardRender.SetPreviewCard(true, true);
				cardRender.SetAllCardInfo();
				card.m_RenderObject = cardRender;
				renderInstance.name = "AllCard";
				bool hasTipsCanvas = renderInstance.transform.Find("TipsCanvas") != null;
				if (hasTipsCanvas)
				{
					// Sorting override lets the tips canvas draw on its own order above the
					// preview.
					renderInstance.transform.Find("TipsCanvas").GetComponent<Canvas>().overrideSorting = true;
				}
				this.SetCanMakeCardEffect(card, true);
				result = renderInstance;
			}
			return result;
		}
	}
}
