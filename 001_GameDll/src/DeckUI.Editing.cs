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
		public void UpdateAddRemoveButtonStatus(bool isLeft)
		{
			// Button tinting only applies in the Deck and DeckAssist views; with no panel,
			// component or card data it does nothing.
			bool flag = this.m_SubUIType != DeckUI.ESubUIType.Deck && this.m_SubUIType != DeckUI.ESubUIType.DeckAssist;
			if (!flag)
			{
				Transform tf = (!isLeft) ? this.m_Panel_AddRemoveInDeck : this.m_CardBookControl.m_Panel_AddRemove;
                flag = (tf == null);
				if (!flag)
				{
					flag = (tf.GetComponent<DataComponent>() == null);
					if (!flag)
					{
						CardData cardData = tf.GetComponent<DataComponent>().GetObject() as CardData;
						flag = (cardData == null);
						if (!flag)
						{
							int num = this.GetSelectCardCountToDeck(cardData.GetId());
							// Add is greyed out once the deck holds as many copies as are owned or
							// as the per-card limit allows, whichever is reached first.
							bool flag2 = num >= this.GetOwnCardCount(cardData.GetId(), EOwnCardType.All) || num >= this.GetCardNumLimitInDeck(cardData);
							if (flag2)
							{
								tf.FindChild("Button_Add").GetComponent<Image>().color = new Color(0f, 0f, 0f, 1f);
							}
							else
							{
								tf.FindChild("Button_Add").GetComponent<Image>().color = new Color(255f, 255f, 255f, 1f);
							}
							bool flag3 = num == 0;
							if (flag3)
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

		public bool CheckCanAddToDeck(CardData addCardData)
		{
			ushort maxDeckCount = Deck.GetMaxDeckCount(this.m_HeroCard, this.m_SceneType);
			ushort num = 0;
			ushort num2 = 0;
			bool result;
			// Only the main list (index 0) counts towards deck size and colours here; reserve
			// cards are left out.
			foreach (CardWithNum current in this.m_CardWithNums[0])
			{
				num += (ushort)current.m_Num;
				num2 |= (ushort)current.m_CardData.GetColor();
			}
			bool flag = num >= maxDeckCount;
			if (flag)
			{
				MessageBox.ShowNormalTip(Util.GetString("Prompt"), "卡牌数量已达上限", "__MessageBoxNormalTip__");
				result = false;
			}
			else
			{
				int num3 = 5;
				int num4 = 5;
				// In NowMatch and Now8Match the unlocked-colour limit is never read and stays at
				// 5.
				bool flag2 = this.m_SceneType != ESceneType.NowMatch && this.m_SceneType != ESceneType.Now8Match;
				if (flag2)
				{
					bool flag3 = this.m_SubUIType == DeckUI.ESubUIType.DeckAssist;
					if (flag3)
					{
						num4 = (int)Player.GetLocalPlayer().m_DeckAssist.GetMaxColorCountHasOpen();
					}
					else
					{
						num4 = (int)Player.GetLocalPlayer().m_HeroOpen.GetMaxColorCountHasOpen();
					}
				}
				bool flag4 = this.m_HeroCard != null;
				if (flag4)
				{
					// With a hero chosen, the hero's level is the colour limit; the unlocked
					// colour count only applies when no hero is set.
					num3 = (int)(ushort)this.m_HeroCard.m_Level.m_Value;
				}
				else
				{
					num3 = num4;
				}
				// Colours are combined as bit flags, so a card whose colour is already in the deck
				// leaves the mask unchanged and is never blocked by the colour limit. For example,
				// a mask of 0b0011 plus a 0b0010 card stays 0b0011.
				ushort num5 = (ushort)(num2 | (ushort)addCardData.GetColor());
				// Both conditions must hold: the card adds a new colour, and the new total goes
				// past the allowed count.
				bool flag5 = num5 > num2 && Deck.GetColorCount(num5) > num3;
				if (flag5)
				{
					bool flag6 = this.m_HeroCard != null;
					if (flag6)
					{
						MessageBoxArg messageBoxArg = new MessageBoxArg("Tip", Util.GetString("Prompt"), string.Format(Util.GetString("ColorLimitBox"), this.m_HeroCard.GetName(), num3, num3), "确定", null, "", null);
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
					bool flag7 = selectCardCountToDeck >= this.GetOwnCardCount(addCardData.GetId(), EOwnCardType.All) || selectCardCountToDeck >= this.GetCardNumLimitInDeck(addCardData);
					result = !flag7;
				}
			}
			return result;
		}

		public void DelayAddOrDelCardToDeck(CardData addCardData, bool isAdd)
		{
			bool flag = isAdd && !this.CheckCanAddToDeck(addCardData);
			if (!flag)
			{
				string name = addCardData.GetName();
				bool flag2 = this.m_CardMoveTime.ContainsKey(name);
				if (flag2)
				{
					float num = Time.realtimeSinceStartup - this.m_CardMoveTime[name];
					bool flag3 = num < DeckUI.m_DelayMoveCardTime;
					if (flag3)
					{
						// A second request for the same card inside the delay window is not
						// dropped but queued, so rapid taps still each take effect once the
						// earlier move has had time to play.
						Util.DelayCall(0.3f - num, this.GetObject(), delegate
						{
							bool isAdd2 = isAdd;
							if (isAdd2)
							{
								// The add check runs again when the delayed call fires, because
								// the deck may have reached a copy, colour or size limit while
								// this call was waiting.
								bool flag5 = !this.CheckCanAddToDeck(addCardData);
								if (!flag5)
								{
									this.OnAddCardToDeck(addCardData);
								}
							}
							else
							{
								this.OnRemoveCardFromDeck(addCardData, true);
							}
						});
						// Pushing the stored time forward by one delay step spaces queued moves
						// apart, so a third tap in the window lands one step after the second
						// rather than on top of it.
						this.m_CardMoveTime[name] += DeckUI.m_DelayMoveCardTime;
						return;
					}
				}
				// Only a move that runs straight away records the current time; the next tap on
				// this card within the delay window is measured against it.
				this.m_CardMoveTime[name] = Time.realtimeSinceStartup;
				bool flag4 = isAdd;
				if (flag4)
				{
					this.OnAddCardToDeck(addCardData);
				}
				else
				{
					this.OnRemoveCardFromDeck(addCardData, true);
				}
			}
		}

		public void OnAddCardToDeck(CardData addCardData)
		{
			bool flag = this.GetSelectCardCountToDeck(addCardData.GetId()) >= this.GetCardNumLimitInDeck(addCardData);
			if (!flag)
			{
				SoundPlayMgr.GetInstance().PlayEffect("JoinCard", ESoundPlayChannel.None);
				Transform transform = this.m_Scroll_Deck.FindChild("Viewport/Content");
				for (int i = 0; i < this.m_CardWithNums[this.m_TabIndex].Count; i++)
				{
					bool flag2 = this.m_CardWithNums[this.m_TabIndex][i].m_CardData == addCardData;
					if (flag2)
					{
						this.m_CardWithNums[this.m_TabIndex][i].m_Num++;
						// This relies on the deck content's child order matching the list order of
						// the current tab.
						Transform child = transform.GetChild(i);
						bool flag3 = child != null;
						if (flag3)
						{
							Text component = child.FindChild("Text_Num").GetComponent<Text>();
							component.text = this.m_CardWithNums[this.m_TabIndex][i].m_Num.ToString();
							component.gameObject.SetActive(this.m_CardWithNums[this.m_TabIndex][i].m_Num > 1);
							child.FindChild("Image_Num").gameObject.SetActive(this.m_CardWithNums[this.m_TabIndex][i].m_Num > 1);
						}
						this.m_CardBookControl.UpdateCardNum(addCardData);
						this.UpdateStatNum();
						this.SetModify(true);
						this.PlayAddCardInListAnim(addCardData, this.m_CardBookControl.GetCardCell(addCardData), this.GetCardCellInDeck(addCardData), true);
						return;
					}
				}
				// A card with a limit below one is never put in the list, which keeps zero-count
				// entries out of the deck.
				bool flag4 = this.GetCardNumLimitInDeck(addCardData) < 1;
				if (!flag4)
				{
					this.m_CardWithNums[this.m_TabIndex].Add(new CardWithNum(addCardData, 1));
					// The new entry is sorted in and the deck view is rebuilt, because the child
					// index of each row has to keep matching its list index for the count updates
					// above.
					SortCardsInDeck(this.m_CardWithNums[this.m_TabIndex]);
					this.InitDeckControl(false);
					this.m_CardBookControl.UpdateCardNum(addCardData);
					this.UpdateStatNum();
					this.SetModify(true);
					this.PlayAddCardInListAnim(addCardData, this.m_CardBookControl.GetCardCell(addCardData), this.GetCardCellInDeck(addCardData), false);
				}
			}
		}

		public void OnRemoveCardFromDeck(CardData removeCardData, bool hasAnim = true)
		{
			SoundPlayMgr.GetInstance().PlayEffect("RemoveCard", ESoundPlayChannel.None);
			Transform transform = this.m_Scroll_Deck.FindChild("Viewport/Content");
			for (int i = 0; i < this.m_CardWithNums[this.m_TabIndex].Count; i++)
			{
				bool flag = this.m_CardWithNums[this.m_TabIndex][i].m_CardData == removeCardData;
				if (flag)
				{
					// An entry that is already at zero is not decremented, but the book count,
					// stats and modified flag are still refreshed.
					bool flag2 = this.m_CardWithNums[this.m_TabIndex][i].m_Num > 0;
					if (flag2)
					{
						this.m_CardWithNums[this.m_TabIndex][i].m_Num--;
						Transform child = transform.GetChild(i);
						bool flag3 = child != null;
						if (flag3)
						{
							bool flag4 = this.m_CardWithNums[this.m_TabIndex][i].m_Num > 0;
							if (flag4)
							{
								// With hasAnim false no book cell is passed, so the removal
								// animation has no source in the card book.
								this.PlayDelCardInListAnim(removeCardData, hasAnim ? this.m_CardBookControl.GetCardCell(removeCardData) : null, child, true);
								Text component = child.FindChild("Text_Num").GetComponent<Text>();
								component.text = this.m_CardWithNums[this.m_TabIndex][i].m_Num.ToString();
								component.gameObject.SetActive(this.m_CardWithNums[this.m_TabIndex][i].m_Num > 1);
								child.FindChild("Image_Num").gameObject.SetActive(this.m_CardWithNums[this.m_TabIndex][i].m_Num > 1);
							}
							else
							{
								this.PlayDelCardInListAnim(removeCardData, hasAnim ? this.m_CardBookControl.GetCardCell(removeCardData) : null, child, false);
								// An entry is removed from the list once its count reaches zero;
								// the per-card add/remove panel is hidden because it may still
								// point at the row that is gone.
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

		public void UpdateStatNum()
		{
			int num = 0;
			foreach (CardWithNum current in this.m_CardWithNums[0])
			{
				num += current.m_Num;
			}
			int minDeckCount = Deck.GetMinDeckCount(this.m_HeroCard, this.m_SceneType);
			int maxDeckCount = Deck.GetMaxDeckCount(this.m_HeroCard, this.m_SceneType);
			Text component = this.m_Panel_Deck.FindChild("Button_Stat/Text").GetComponent<Text>();
			component.text = num.ToString();
			// The count is green only when the main deck is within the min–max size for this hero
			// and scene, both ends included.
			bool flag = num >= minDeckCount && num <= maxDeckCount;
			if (flag)
			{
				component.color = Color.green;
			}
			else
			{
				component.color = Color.red;
			}
			bool activeInHierarchy = this.m_CardBookControl.m_Panel_AddRemove.gameObject.activeInHierarchy;
			if (activeInHierarchy)
			{
				this.UpdateAddRemoveButtonStatus(true);
			}
			bool activeInHierarchy2 = this.m_Panel_AddRemoveInDeck.gameObject.activeInHierarchy;
			if (activeInHierarchy2)
			{
				this.UpdateAddRemoveButtonStatus(false);
			}
		}

		public int GetCardNumLimitInDeck(CardData cardData)
		{
			// In NowMatch and Now8Match the per-card limit is however many copies the match pool
			// gives, so it can be zero or more than three; elsewhere it is a fixed three.
			bool flag = this.m_SceneType == ESceneType.NowMatch || this.m_SceneType == ESceneType.Now8Match;
			int result;
			if (flag)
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
		/// Builds a Deck from the current lists. It returns null on a hard error (hero of the wrong
		/// type, a hero card in the list, an unusable card, too many copies) and otherwise a deck
		/// whose m_IsValid is false when a soft rule fails.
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
			int num = 3;
			// A hero with flag 128 lowers the per-card copy limit from three to one; the same
			// check guards the whole block below.
			bool flag = this.m_HeroCard != null && this.m_HeroCard.HasOtherFlag(128u);
			if (flag)
			{
				bool flag2 = this.m_HeroCard.HasOtherFlag(128u);
				if (flag2)
				{
					num = 1;
				}
				bool flag3 = this.m_HeroCard.GetType() != ECardType.Hero;
				if (flag3)
				{
					bool flag4 = showTip;
					if (flag4)
					{
						MessageBox.ShowNormalTip(Util.GetString("Prompt"), Util.GetString("DeckError:" + 4), "__MessageBoxNormalTip__");
					}
					result = null;
					return result;
				}
				bool flag5 = !this.m_HeroCard.CanPlayerUse();
				if (flag5)
				{
					bool flag6 = showTip;
					if (flag6)
					{
						MessageBox.ShowNormalTip(Util.GetString("Prompt"), "组了玩家不能使用的门派:" + this.m_HeroCard.GetName(), "__MessageBoxNormalTip__");
					}
					result = null;
					return result;
				}
			}
			Hashtable hashtable = new Hashtable();
			Hashtable hashtable2 = new Hashtable();
			// Pass 0 fills the main cards and pass 1 the reserve cards. Per-id and per-colour
			// totals run across both, so copy limits count main and reserve together.
			for (int i = 0; i < 2; i++)
			{
				Hashtable hashtable3 = (i != 0) ? deck.m_ReserveCards : deck.m_MainCards;
				for (int j = 0; j < this.m_CardWithNums[i].Count; j++)
				{
					CardData cardData = this.m_CardWithNums[i][j].m_CardData;
					bool flag5 = cardData.GetType() == ECardType.Hero;
					if (flag5)
					{
						bool flag6 = showTip;
						if (flag6)
						{
							MessageBox.ShowNormalTip(Util.GetString("Prompt"), "卡牌类型错误:" + cardData.GetName(), "__MessageBoxNormalTip__");
						}
						result = null;
						return result;
					}
					bool flag7 = !cardData.CanPlayerUse();
					if (flag7)
					{
						bool flag8 = showTip;
						if (flag8)
						{
							MessageBox.ShowNormalTip(Util.GetString("Prompt"), "组了玩家不能使用的卡牌:" + cardData.GetName(), "__MessageBoxNormalTip__");
						}
						result = null;
						return result;
					}
					int key = (int)cardData.GetColor();
					bool flag9 = hashtable2.ContainsKey(key);
					if (flag9)
					{
						hashtable2[key] = (int)hashtable2[key] + this.m_CardWithNums[i][j].m_Num;
					}
					else
					{
						hashtable2[key] = this.m_CardWithNums[i][j].m_Num;
					}
					bool flag10 = hashtable.ContainsKey(cardData.GetId());
					if (flag10)
					{
						hashtable[cardData.GetId()] = (int)hashtable[cardData.GetId()] + this.m_CardWithNums[i][j].m_Num;
					}
					else
					{
						hashtable[cardData.GetId()] = this.m_CardWithNums[i][j].m_Num;
					}
					// The copy limit is only enforced for Undefined, Invite and LadderMatch;
					// exceeding it aborts and returns null instead of an invalid deck.
					bool flag11 = this.m_SceneType == ESceneType.None || this.m_SceneType == ESceneType.Invite || this.m_SceneType == ESceneType.LadderMatch;
					if (flag11)
					{
						bool flag12 = (int)hashtable[cardData.GetId()] > num;
						if (flag12)
						{
							deck.m_IsValid = false;
							bool flag13 = showTip;
							if (flag13)
							{
								MessageBox.ShowNormalTip(Util.GetString("Prompt"), "同张牌的数量超出限制:" + cardData.GetName(), "__MessageBoxNormalTip__");
							}
							result = null;
							return result;
						}
					}
					// Having too few owned copies marks the deck invalid but still builds it, so
					// it can be saved and shown as invalid.
					bool flag14 = (int)hashtable[cardData.GetId()] > this.GetOwnCardCount(cardData.GetId(), EOwnCardType.All);
					if (flag14)
					{
						deck.m_IsValid = false;
						bool flag15 = showTip;
						if (flag15)
						{
							MessageBox.ShowNormalTip(Util.GetString("Prompt"), "数量不足:" + cardData.GetName(), "__MessageBoxNormalTip__");
						}
					}
					// Hashtable.Add throws if an id repeats within one list, so each list must
					// hold a card id at most once.
					hashtable3.Add(cardData.GetId(), (ushort)this.m_CardWithNums[i][j].m_Num);
				}
			}
			int minDeckCount = Deck.GetMinDeckCount(this.m_HeroCard, this.m_SceneType);
			int maxDeckCount = Deck.GetMaxDeckCount(this.m_HeroCard, this.m_SceneType);
			// An empty deck skips both size checks, so saving an empty deck stays valid.
			bool flag16 = !deck.IsEmptyDeck();
			if (flag16)
			{
				bool flag17 = (int)deck.GetMainCardCount() < minDeckCount;
				if (flag17)
				{
					deck.m_IsValid = false;
					bool flag18 = showTip;
					if (flag18)
					{
						MessageBox.ShowNormalTip(Util.GetString("Prompt"), string.Format("卡牌数量不足。\n需要包含{0}~{1}张卡牌", minDeckCount, maxDeckCount), "__MessageBoxNormalTip__");
					}
				}
			}
			bool flag19 = !deck.IsEmptyDeck();
			if (flag19)
			{
				bool flag20 = (int)deck.GetMainCardCount() > maxDeckCount;
				if (flag20)
				{
					deck.m_IsValid = false;
					bool flag21 = showTip;
					if (flag21)
					{
						MessageBox.ShowNormalTip(Util.GetString("Prompt"), string.Format("卡牌数量过多。\n需要包含{0}~{1}张卡牌", minDeckCount, maxDeckCount), "__MessageBoxNormalTip__");
					}
				}
			}
			bool flag22 = deck.GetReserveCardCount() > (long)((ulong)Deck.MAX_RESERVE_CARD_COUNT);
			if (flag22)
			{
				deck.m_IsValid = false;
				bool flag23 = showTip;
				if (flag23)
				{
					MessageBox.ShowNormalTip(Util.GetString("Prompt"), "备牌数量不能超过10张", "__MessageBoxNormalTip__");
				}
			}
			// The colour check counts the distinct colours over main and reserve cards against the
			// hero's level.
			bool flag24 = this.m_HeroCard != null && hashtable2.Count > (int)((int)this.m_HeroCard.GetLevel().m_Value);
			if (flag24)
			{
				deck.m_IsValid = false;
				bool flag25 = showTip;
				if (flag25)
				{
					MessageBox.ShowNormalTip(Util.GetString("Prompt"), string.Format("卡牌所属的五行过多。\n【{0}】弟子只能用一种{1}行的卡牌", this.m_HeroCard.GetName(), Util.GetString("Num_" + (int)this.m_HeroCard.GetLevel().m_Value)), "__MessageBoxNormalTip__");
				}
			}
			result = deck;
			return result;
		}

		public int GetAreadySelectColorCount()
		{
			Hashtable hashtable = new Hashtable();
			for (int i = 0; i < 2; i++)
			{
				for (int j = 0; j < this.m_CardWithNums[i].Count; j++)
				{
					int key = (int)this.m_CardWithNums[i][j].m_CardData.GetColor();
					bool flag = hashtable.ContainsKey(key);
					if (flag)
					{
						hashtable[key] = (int)hashtable[key] + this.m_CardWithNums[i][j].m_Num;
					}
					else
					{
						hashtable[key] = this.m_CardWithNums[i][j].m_Num;
					}
				}
			}
			return hashtable.Count;
		}

		public void OnClickHero()
		{
			this.OnClick_EmptySpace(null);
			bool flag = this.m_SubUIType == DeckUI.ESubUIType.PracticeDeck || this.m_SubUIType == DeckUI.ESubUIType.ViewRecommendDeck || this.m_SubUIType == DeckUI.ESubUIType.CheckDeck;
			if (!flag)
			{
				int num = this.GetAreadySelectColorCount();
				// The hero panel is opened with at least the hero's level as the colour count,
				// even if fewer colours are in use.
				bool flag2 = this.m_HeroCard != null && (int)num < (int)this.m_HeroCard.m_Level.m_Value;
				if (flag2)
				{
					num = (int)this.m_HeroCard.m_Level.m_Value;
				}
				this.m_HeroControl.OpenUI(this.m_HeroCard, num);
			}
		}

		public void OnSelectedHero(CardData heroCardData, string deckName)
		{
			// Picking the same hero and name again does not mark the deck as modified.
			bool flag = this.m_HeroCard != heroCardData || this.m_DeckName != deckName;
			if (flag)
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

		public void OnAIAutoDeck()
		{
			this.OnClick_CloseStat();
			bool flag = this.m_SubUIType == DeckUI.ESubUIType.DeckAssist;
			if (!flag)
			{
				// Match scenes build the deck straight from the match pool; other scenes open the
				// colour picker with the current deck instead.
				bool flag2 = this.m_SceneType == ESceneType.NowMatch || this.m_SceneType == ESceneType.Now8Match;
				if (flag2)
				{
					Deck deck = null;
					bool flag3 = this.m_SceneType == ESceneType.NowMatch;
					if (flag3)
					{
						deck = Player.GetLocalPlayer().m_NowMatchDeck.AutoDeck();
					}
					else
					{
						bool flag4 = this.m_SceneType == ESceneType.Now8Match;
						if (!flag4)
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
			this.m_CardBookControl.UpdateAllCardNum();
			this.SetModify(true);
		}

		public void OnButton_PlayWithNpc()
		{
			this.OnClick_EmptySpace(null);
			bool flag = this.m_SubUIType == DeckUI.ESubUIType.Deck;
			if (flag)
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
					bool flag2 = !this.m_Deck.IsValid();
					if (flag2)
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

		public void OnSaveAndPlayWithNpc(object arg)
		{
			Deck deck = this.OnSaveDeckWithArg(false);
			// The NPC match only starts when saving gave back a valid deck; a null or invalid
			// result ends the flow quietly after any tips.
			bool flag = deck != null && deck.IsValid();
			if (flag)
			{
				this.SendPlayWithNpc();
			}
		}

		public void SendPlayWithNpc()
		{
			bool flag = this.m_SceneType == ESceneType.NowMatch;
			if (flag)
			{
				ClientConnection clientConnection = NetFramework.GetInstance().GetClientConnection();
				clientConnection.BeginWritePacket(2052).Write(33u);
				clientConnection.EndPacket();
			}
			else
			{
				// Other scenes send the saved deck's index; NowMatch sends no index at all.
				bool flag2 = this.m_SceneType == ESceneType.None || this.m_SceneType == ESceneType.Invite || this.m_SceneType == ESceneType.LadderMatch;
				if (flag2)
				{
					ClientConnection clientConnection2 = NetFramework.GetInstance().GetClientConnection();
					Packet packet = clientConnection2.BeginWritePacket(2052);
					packet.Write(32u);
					packet.Write(this.m_Deck.m_DeckIndex);
					clientConnection2.EndPacket();
				}
			}
		}

		public bool SendSaveDeck(Deck deck, ESceneType sceneType)
		{
			ClientConnection clientConnection = NetFramework.GetInstance().GetClientConnection();
			Packet packet = null;
			bool flag = this.m_SubUIType == DeckUI.ESubUIType.DeckAssist;
			if (flag)
			{
				packet = clientConnection.BeginWritePacket(2584);
				packet.Write(Player.GetLocalPlayer().m_DeckAssist.m_TargetPlayerId);
			}
			else
			{
				packet = clientConnection.BeginWritePacket(2562);
			}
			// In match scenes the packet begun above is replaced by a new one, so the save goes
			// out under the match id with the scene type written in place of a deck index.
			bool flag2 = sceneType == ESceneType.NowMatch || sceneType == ESceneType.Now8Match;
			if (flag2)
			{
				packet = clientConnection.BeginWritePacket(2569);
				packet.Write((uint)sceneType);
			}
			else
			{
				bool flag3 = sceneType == ESceneType.None || sceneType == ESceneType.Invite || sceneType == ESceneType.LadderMatch;
				if (flag3)
				{
					packet.Write(deck.m_DeckIndex);
				}
				else
				{
					packet.Write(deck.m_DeckIndex);
				}
			}
			// The server reads the fields in this order: modify count, name (never null), hero id,
			// the two list sizes, then id/count pairs for main and then reserve.
			packet.Write(deck.m_ModifyCount);
			packet.Write(string.IsNullOrEmpty(deck.m_DeckName) ? "" : deck.m_DeckName);
			packet.Write(deck.m_HeroCardId);
			packet.Write((ushort)deck.m_MainCards.Count);
			packet.Write((ushort)deck.m_ReserveCards.Count);
			foreach (ushort key in deck.m_MainCards.Keys)
			{
				packet.Write(key);
				packet.Write((ushort)deck.m_MainCards[key]);
			}
			foreach (ushort key2 in deck.m_ReserveCards.Keys)
			{
				packet.Write(key2);
				packet.Write((ushort)deck.m_ReserveCards[key2]);
			}
			return clientConnection.EndPacket();
		}

		public Deck OnSaveDeckWithArg(bool isSaveAndExit)
		{
			this.OnClick_EmptySpace(null);
			Deck deck = this.GenerateDeck(true);
			bool flag = deck == null;
			Deck result;
			if (flag)
			{
				result = null;
			}
			else
			{
				bool flag2 = !this.SendSaveDeck(deck, this.m_SceneType);
				if (flag2)
				{
					result = null;
				}
				else
				{
					// The modified flag is cleared once the packet is sent, even when the deck was
					// built as invalid.
					this.SetModify(false);
					// Without a hero, a deck that already meets the minimum size opens hero
					// selection; this is skipped when saving before exit.
					bool flag3 = this.m_HeroCard == null && !isSaveAndExit;
					if (flag3)
					{
						ushort num = Deck.GetMinDeckCount(this.m_HeroCard, this.m_SceneType);
						bool flag4 = (int)deck.GetMainCardCount() >= (int)num;
						if (flag4)
						{
							this.OnClickHero();
							MessageBox.ShowUpTipString("请先选择门派", true, 0);
						}
					}
					bool flag5 = !isSaveAndExit;
					if (flag5)
					{
						this.ShowDeckAdvise(deck);
					}
					bool flag6 = deck.m_HeroCardId != 0;
					if (flag6)
					{
						bool flag7 = false;
						bool flag8 = this.m_SubUIType == DeckUI.ESubUIType.DeckAssist;
						if (flag8)
						{
							flag7 = Player.GetLocalPlayer().m_DeckAssist.IsHeroUnlockOrOpen(deck.m_HeroCardId);
						}
						else
						{
							flag7 = Player.GetLocalPlayer().m_HeroOpen.IsHeroUnlockOrOpen(deck.m_HeroCardId);
						}
						// A deck whose hero is locked can still be saved, but the player is
						// warned, unless the deck is empty.
						bool flag9 = !deck.IsEmptyDeck() && !flag7;
						if (flag9)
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

		public void ShowDeckAdvise(Deck deck)
		{
			bool flag = deck.m_IsValid && Player.GetLocalPlayer().IsNewbiePlayer();
			if (flag)
			{
				int num = deck.GetMainCardCount();
				// Each advice is shown only while its bit (1, 2 or 4) in m_Setting2 is clear, so
				// one the player has turned off never comes back.
				bool flag2 = (int)num > 50 && (Player.GetLocalPlayer().m_Setting2 & 1u) == 0u;
				if (flag2)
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
				// Creature share is type-1 cards over the main count. For example, 36 of 45 is
				// 0.8, which is not above 0.8, so no advice is shown. A zero main count divides to
				// NaN or infinity here.
				float num2 = (float)deck.GetCardCountByCardType(1u) / (float)num;
				bool flag3 = num2 > 0.8f;
				if (flag3)
				{
					bool flag4 = (Player.GetLocalPlayer().m_Setting2 & 2u) == 0u;
					if (flag4)
					{
						DeckAdviseUI.AdviseData createArg2 = new DeckAdviseUI.AdviseData
						{
							m_SettingValue = 2u,
							m_Advise = "生灵牌最好只占60%~80%",
							m_Reason = "站满生灵后生灵牌就无用了,且法术和装备能让战术更灵活"
						};
						UiOpenOptionAndStyle uiOpenOptionAndStyle2 = UiOpenOptionAndStyle.NewPopupScene();
						uiOpenOptionAndStyle2.m_CreateArg = createArg2;
						PopUIMgr.GetInstance().AddPopUI(new PopUIArg(EUiTag.DeckAdvise, uiOpenOptionAndStyle2, null));
					}
				}
				else
				{
					bool flag5 = num2 < 0.6f && (Player.GetLocalPlayer().m_Setting2 & 4u) == 0u;
					if (flag5)
					{
						DeckAdviseUI.AdviseData adviseData = new DeckAdviseUI.AdviseData();
						adviseData.m_SettingValue = 4u;
						adviseData.m_Advise = "生灵牌最好占60%~80%";
						adviseData.m_Reason = "生灵是攻防的主力,不能太少了";
						UiOpenOptionAndStyle uiOpenOptionAndStyle3 = UiOpenOptionAndStyle.NewPopupScene();
						uiOpenOptionAndStyle3.m_CreateArg = adviseData;
						PopUIMgr.GetInstance().AddPopUI(new PopUIArg(EUiTag.DeckAdvise, uiOpenOptionAndStyle3, null));
					}
				}
			}
		}

		public int GetOwnCardCount(ushort cardId, EOwnCardType ownType)
		{
			// Owned counts are looked up by base id, so a flagged copy shares its count with the
			// plain card.
			cardId = CardData.GetBaseCardId(cardId);
			bool flag = this.m_SubUIType == DeckUI.ESubUIType.DeckAssist;
			int result;
			if (flag)
			{
				result = (int)Player.GetLocalPlayer().m_DeckAssist.GetCardCount(cardId, ownType);
			}
			else
			{
				bool flag2 = this.m_SceneType == ESceneType.NowMatch;
				if (flag2)
				{
					result = (int)Player.m_LocalPlayer.m_NowMatchDeck.GetCardCountByCardId(cardId, ownType);
				}
				else
				{
					bool flag3 = this.m_SceneType == ESceneType.Now8Match;
					if (flag3)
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

		public int GetSelectCardCountToDeck(ushort cardId)
		{
			int num = 0;
			for (int i = 0; i < 2; i++)
			{
				foreach (CardWithNum current in this.m_CardWithNums[i])
				{
					// Both sides are compared by base id, so a flagged id such as a flash copy
					// counts against the same card's total.
					bool flag = current.m_CardData.GetId() == CardData.GetBaseCardId(cardId);
					if (flag)
					{
						num += current.m_Num;
						// Each list is assumed to hold a card at most once, so the scan stops at
						// the first match in each list.
						break;
					}
				}
			}
			return num;
		}

		public void ReadyShowPreviewCard(CardData cardData)
		{
			MyMonoBehaviour component = this.GetObject().GetComponent<MyMonoBehaviour>();
			bool flag = this.m_DelayPreviewCardCoroutine != null;
			if (flag)
			{
				component.StopCoroutine(this.m_DelayPreviewCardCoroutine);
			}
			// Only one preview delay runs at a time; a new request stops the old coroutine so only
			// the last card shown gets the preview.
			this.m_DelayPreviewCardCoroutine = this.DelayShowPreviewCard();
			bool flag2 = !component.gameObject.activeInHierarchy;
			if (flag2)
			{
				LogUtil.LogError("DeckUI.cd  -ReadyShowPreviewCard - MyMonoBehaviour.gameObject.activeInHierarchy == false");
			}
			component.StartCoroutine(this.m_DelayPreviewCardCoroutine);
			// The card is stored after the coroutine starts; this still works because the
			// coroutine waits before it reads the field.
			this.m_DelayPreviewCard = cardData;
		}

		private IEnumerator DelayShowPreviewCard()
		{
			yield return new WaitForSeconds(DeckUI.m_DelayMoveCardTime);
			bool flag = this.m_DelayPreviewCard != null;
			if (flag)
			{
				this.ShowPreviewCard(this.m_DelayPreviewCard, false);
				this.m_DelayPreviewCard = null;
			}
			// The handle is cleared so the next request does not try to stop a coroutine that has
			// already finished.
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
			Util.SafeDestroyObjectChildren(this.m_Panel_Preview.FindChild("card"));
			this.m_DelayPreviewCard = null;
			if (this.m_DelayPreviewCardCoroutine != null)
			{
				this.GetObject().GetComponent<MyMonoBehaviour>().StopCoroutine(this.m_DelayPreviewCardCoroutine);
				this.m_DelayPreviewCardCoroutine = null;
			}
		}

		public bool HasCard(ushort cardid)
		{
			int cardCount = (int)Player.GetLocalPlayer().m_OwnCards.GetCardCount(cardid, EOwnCardType.All);
			// In match, assist and check views every card is rendered as owned; elsewhere the
			// player's own collection decides.
			bool flag = this.m_SceneType == ESceneType.NowMatch || this.m_SceneType == ESceneType.Now8Match || this.m_SubUIType == DeckUI.ESubUIType.DeckAssist || this.m_SubUIType == DeckUI.ESubUIType.CheckDeck;
			bool result;
			if (flag)
			{
				result = true;
			}
			else
			{
				result = (cardCount > 0);
			}
			return result;
		}

		private GameObject CreatPreviewCardObject(Card card, CardData cardData, bool isFlash)
		{
			bool flag = card == null;
			GameObject result;
			if (flag)
			{
				result = null;
			}
			else
			{
				bool flag2 = isFlash;
				if (flag2)
				{
					// The preview card id carries the flash flag or is reduced to its base id, so
					// the same card data can show either form.
					card.m_CardId = CardData.AddCardIdFlag(cardData.GetId(), ECardIdFlag.Flash);
				}
				else
				{
					card.m_CardId = CardData.GetBaseCardId(cardData.GetId());
				}
				// Old preview children are destroyed first, so only one preview card is ever under
				// the "card" node.
				Util.SafeDestroyObjectChildren(this.m_Panel_Preview.FindChild("card"));
				GameObject renderInstance = CardRenderCreator.GetRenderInstance(card, this.m_Panel_Preview.FindChild("card"), false, this.HasCard(cardData.GetId()));
				renderInstance.transform.localPosition = new Vector3(0f, 0f, 0f);
				renderInstance.SetActive(true);
				CardRender cardRender = new CardRender(card, renderInstance);
				cardRender.SetTouchEventType(ECardTouchType.None);
				cardRender.SetPreviewCard(true, true);
				cardRender.SetAllCardInfo();
				card.m_RenderObject = cardRender;
				renderInstance.name = "AllCard";
				bool flag3 = renderInstance.transform.Find("TipsCanvas") != null;
				if (flag3)
				{
					// Sorting is overridden on the tips canvas so the tips are drawn above other
					// canvases.
					renderInstance.transform.Find("TipsCanvas").GetComponent<Canvas>().overrideSorting = true;
				}
				this.SetCanMakeCardEffect(card, true);
				result = renderInstance;
			}
			return result;
		}
	}
}
