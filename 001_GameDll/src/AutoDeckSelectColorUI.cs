/*
 * Lets the player pick one or two of the five card colours and then builds a ladder deck
 * automatically from the cards they own. Init fills each colour cell with owned-card counts by
 * rarity, scores the colours and pre-ticks two toggles, whose listeners cap the ticked count at
 * two. OnClick_Start re-checks the choice and the card supply, then runs AutoDeck into a fresh
 * Deck that keeps the target deck's index and modify count. On success it stores the deck on the
 * local player, refreshes the open deck UI and asks it to save.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;

namespace GameDll
{
    public class AutoDeckSelectColorUI : UiBase
    {
        /// <summary>
        /// The deck being rebuilt, taken from the open options; only its index and modify count are
        /// read, in OnClick_Start.
        /// </summary>
        Deck m_Deck;

        public static AutoDeckSelectColorUI Create(EUiTag tag, UiOpenOptionAndStyle style)
        {
            AutoDeckSelectColorUI com = new AutoDeckSelectColorUI();
            // The as cast leaves m_Deck null when the argument is not a Deck, and OnClick_Start
            // then fails when it reads the index.
            com.m_Deck = style.m_CreateArg as Deck;

            return com;
        }

        public new GameObject GetObject()
        {
            GameObject rootGo = base.GetObject();
            if (rootGo == null)
            {
                return null;
            }

            Transform rootBgTrans = rootGo.transform.FindChild("Root");
            if (rootBgTrans == null)
            {
                return rootGo;
            }

            return rootBgTrans.gameObject;
        }

        public override void Init()
        {
            Transform thisTrans = GetObject().transform;

            UiUtil.BtnAddOnClickListener(thisTrans, "Btn_Close", OnClose, true, true);

            UiUtil.BtnAddOnClickListener(thisTrans, "Button_Start", OnClick_Start, true, true);

            
            // Cells are named Color1 to Color5 while colour indexes run 0 to 4, so InitCell takes
            // the 1-based cell number; cells are set up before the default toggles are ticked so
            // their listeners already exist.
            for (int i = 1; i <= 5; i++)
            {
                InitCell(i);
            }

            List<AutoDeck.ColorScore> colorScores = new List<AutoDeck.ColorScore>();
            for (int i = 0; i < 5; ++i)
            {
                AutoDeck.ColorScore colorScore = new AutoDeck.ColorScore();
                colorScore.m_ColorIndex = i;
                colorScores.Add(colorScore);
            }

            // Owned cards sit in two dictionaries of card id to copy count; both are summed,
            // skipping ids with no card data or that CanPlayerUse rejects.
            for (int i = 0; i < 2; ++i)
            {
                foreach (ushort cardId in Player.GetLocalPlayer().m_OwnCards.m_Cards[i].Keys)
                {
                    CardData cardData = CardDataMgr.GetInstance().GetCardData(cardId);
                    if (cardData != null && cardData.CanPlayerUse())
                    {
                        colorScores[cardData.GetColorIndex()].m_TotalCardCount += (ushort)Player.GetLocalPlayer().m_OwnCards.m_Cards[i][cardId];

                        // Every usable card adds its copies to the count, but only rarity 3 cards
                        // add their ladder weight to the score.
                        if (cardData.m_Rarity == 3)
                        {
                            colorScores[cardData.GetColorIndex()].m_TotalScore += cardData.m_LadderDeckWeight;
                        }
                    }
                }
            }

            // Default pick is colour indexes 1 and 3, that is cells Color2 and Color4; it stands
            // unless the block below finds another pair.
            int[] defaultSelect = new int[] { 1, 3 };
            #region 当有3种颜色均可以满足时 选择赞数最高的两个
            int ableUseColorCount = 0;
            for (int i = 0; i < colorScores.Count; ++i)
            {
                if (colorScores[i].m_TotalCardCount >= 20)
                {
                    ableUseColorCount++;
                }
            }
            // The scored pick needs at least three colours holding 20 or more cards each;
            // otherwise the default stays.
            if (ableUseColorCount >= 3)
            {
                //根据准确度排序 选择两个最高的
                colorScores.Sort(AutoDeck.SortColorScore);
                // Only neighbouring entries after sorting are paired, and the pair of indexes 1
                // and 3 in either order is passed over. Example: sorted indexes 3, 1, 0 all with
                // 20 or more cards: (3,1) is skipped and (1,0) becomes the pick. If no pair
                // qualifies the default stays.
                for (int i = 0; i < colorScores.Count - 1; i++)
                {
                    if (colorScores[i].m_TotalCardCount >= 20 && colorScores[i + 1].m_TotalCardCount >= 20)
                    {
                        //不能是所有人都集齐的颜色 即火 水
                        if (colorScores[i].m_ColorIndex != 1 || colorScores[i + 1].m_ColorIndex != 3)
                        {
                            if (colorScores[i].m_ColorIndex != 3 || colorScores[i + 1].m_ColorIndex != 1)
                            {
                                defaultSelect[0] = colorScores[i].m_ColorIndex;
                                defaultSelect[1] = colorScores[i + 1].m_ColorIndex;
                                break;
                            }
                        }
                    }
                }
            }
            #endregion
            
            for (int i = 0; i < defaultSelect.Length; ++i)
            {
                // Adding 1 turns the colour index back into the cell number; setting isOn fires
                // the listener added in InitCell.
                GetObject().transform.FindChild(string.Format("Color{0}/Toggle_Select", defaultSelect[i] + 1)).GetComponent<Toggle>().isOn = true;
            }
        }

        void InitCell(int colorIndex)
        {
            Transform thisTrans = GetObject().transform;
            
            int[] ownCardCounts = new int[3];
            for (int i = 0; i < 2; ++i)
            {
                foreach (ushort cardId in Player.GetLocalPlayer().m_OwnCards.m_Cards[i].Keys)
                {
                    CardData cardData = CardDataMgr.GetInstance().GetCardData(cardId);
                    if (cardData != null && cardData.CanPlayerUse() && cardData.GetColorIndex() == colorIndex - 1)
                    {
                        // Rarity is used as a 1-based index into three slots, so card data must
                        // keep m_Rarity within 1 to 3 or this line throws.
                        ownCardCounts[cardData.m_Rarity - 1] += (ushort)Player.GetLocalPlayer().m_OwnCards.m_Cards[i][cardId];
                    }
                }
            }

            for (int i = 0; i < 3; i++)
            {
                // Slot i is shown under Image_{i+1}, so Image_1 to Image_3 show rarity 1 to 3.
                thisTrans.FindChild(string.Format("Color{0}/Image_{1}/Text_Num", colorIndex, i+1)).GetComponent<Text>().text = ownCardCounts[i].ToString();
            }

            Toggle toggle = thisTrans.FindChild(string.Format("Color{0}/Toggle_Select", colorIndex)).GetComponent<Toggle>();
            toggle.onValueChanged.RemoveAllListeners();
            toggle.onValueChanged.AddListener(delegate(bool isChecked)
            {
                if (isChecked)
                {
                    // GetSelectColors reads the toggles after this one has turned on, so a count
                    // of three means a third colour was just ticked; turning it back off re-enters
                    // this handler with false, which does nothing.
                    if (GetSelectColors().Count >= 3)
                    {
                        toggle.isOn = false;
                        MessageBox.ShowUpTipString("只能选1~2种五行");
                    }
                }
            });
        }

        public void OnClose()
        {
            UiMgr.GetInstance().CloseUi(m_UiTag);
        }

        /// <summary>
        /// Returns the 0-based colour indexes of the ticked cells, in cell order.
        /// </summary>
        List<int> GetSelectColors()
        {
            Transform thisTrans = GetObject().transform;

            List<int> selectColors = new List<int>();
            for (int i = 1; i <= 5; i++)
            {
                if (thisTrans.FindChild(string.Format("Color{0}/Toggle_Select", i)).GetComponent<Toggle>().isOn)
                {
                    selectColors.Add(i - 1);
                }
            }

            return selectColors;
        }

        public void OnClick_Start()
        {
            List<int> selectColors = GetSelectColors();
            // The toggle listener already refuses a third tick, so the over-two check below is a
            // second guard.
            if (selectColors.Count == 0)
            {
                MessageBox.ShowUpTipString("请选择一种或两种五行");
                return;
            }

            if (selectColors.Count > 2)
            {
                MessageBox.ShowUpTipString("只能选1~2种五行");
                return;
            }

            // Counts owned copies of every usable card whose colour is among the selected ones; at
            // least 40 are required.
            int ownCardCount = 0;
            for (int i = 0; i < 2; ++i)
            {
                foreach (ushort cardId in Player.GetLocalPlayer().m_OwnCards.m_Cards[i].Keys)
                {
                    CardData cardData = CardDataMgr.GetInstance().GetCardData(cardId);
                    if (cardData != null && cardData.CanPlayerUse() 
                        && selectColors.IndexOf(cardData.GetColorIndex()) >= 0)
                    {
                        ownCardCount += (ushort)Player.GetLocalPlayer().m_OwnCards.m_Cards[i][cardId];
                    }
                }
            }

            if (ownCardCount < 40)
            {
                MessageBox.ShowUpTipString("所选五行的卡牌不足40张");
                return;
            }

            AutoDeck autoDeck = new AutoDeck();
            autoDeck.m_SceneType = ESceneType.LadderMatch;
            autoDeck.m_Deck = new Deck();
            autoDeck.m_Deck.m_DeckIndex = m_Deck.m_DeckIndex;
            autoDeck.m_Deck.m_ModifyCount = m_Deck.m_ModifyCount;
            for (int i = 0; i < selectColors.Count; ++i)
            {
                // The chosen colours fill the first slots of m_MaxScoreColors in cell order; with
                // one colour only slot 0 is set.
                autoDeck.m_MaxScoreColors[i] = selectColors[i];
            }
            autoDeck.Run();

            // This only warns; the flow still reaches the validity check, so a short deck that
            // IsValid accepts is still kept.
            if (autoDeck.m_Deck.GetMainCardCount() < 40)
            {
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), "卡牌过少,不适合智能组牌");
            }

            // The new deck replaces the player's deck at the same index before the save request is
            // sent.
            if (autoDeck.m_Deck.IsValid())
            {
                Player.GetLocalPlayer().m_Decks.m_Decks[autoDeck.m_Deck.m_DeckIndex] = autoDeck.m_Deck;

                DeckUI deckUI = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Deck) as DeckUI;
                if (deckUI != null)
                {
                    // From the deck list the UI opens the deck sub-view on the new deck; from any
                    // other sub-view it reloads the deck in place. Both then send the save for the
                    // ladder scene.
                    if (deckUI.m_SubUIType == DeckUI.ESubUIType.DeckList)
                    {
                        deckUI.FadeInSubUI_Deck(autoDeck.m_Deck);

                        deckUI.SendSaveDeck(autoDeck.m_Deck, ESceneType.LadderMatch);
                    }
                    else
                    {
                        deckUI.InitDeck(autoDeck.m_Deck);

                        deckUI.SendSaveDeck(autoDeck.m_Deck, ESceneType.LadderMatch);
                    }
                }

                // The dialog closes only on success; on failure it stays open with a tip.
                OnClose();
            }
            else
            {
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), "智能组卡失败");
            }
        }
    }
}
