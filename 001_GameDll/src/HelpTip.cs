/*
 * Suggests the local player's next move in a match by pushing BeginGuide behaviour arguments that
 * carry a guide id and the serial ids of the suggested cards. Update, polled repeatedly, throttles
 * itself to runs at least 0.1 s apart through the static m_markTime, bails out under many scene
 * conditions, and builds up m_DelayTime so mana and play hints wait 3 s. On the opponent's turn
 * only the stack-magic hint is tried; on the local turn, when the stack zone holds cards, it tries
 * the creature-weapon hint, TryMana (which picks between SmallMana and MoreMana), TryUse, then
 * guide 7. DoSomething runs that chain at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameDll
{
	public class HelpTip
	{
		private static HelpTip s_instance;

		/// <summary>
		/// Seconds accumulated by Update while all its gates pass; the mana, play and guide-7 hints
		/// need at least 3. Within this class only Reset sets it back to zero.
		/// </summary>
		private float m_DelayTime;

		/// <summary>
		/// Real time of the last Update that got past the throttle; static, so it is shared by
		/// every HelpTip instance. It starts at 0, so the first call passes the throttle.
		/// </summary>
		private static float m_markTime;

		public static HelpTip GetInstance()
		{
			if (s_instance == null)
			{
				s_instance = new HelpTip();
			}
			return s_instance;
		}

		/// <summary>
		/// Restarts the 3 s wait that Update requires before the mana, play and guide-7 hints.
		/// </summary>
		public void Reset()
		{
			m_DelayTime = 0f;
		}

		public void Update()
		{
			if (GuideMgr.GetInstance() == null)
			{
				return;
			}
			// Watch mode and an open choose table return before m_markTime is updated, so the
			// throttle window does not move while either holds.
			if (Scene.Get().m_IsWatchMode)
			{
				return;
			}
			if (SceneMgr.GetInstance().m_GameScene != null && SceneMgr.GetInstance().m_GameScene.m_ChooseTable != null && SceneMgr.GetInstance().m_GameScene.m_ChooseTable.IsActived())
			{
				return;
			}
			// Calls less than 0.1 s of real time after the last accepted one return at once, so
			// the rest of Update runs at most about ten times a second.
			if (Time.realtimeSinceStartup - m_markTime < 0.1f)
			{
				return;
			}
			// Measured before m_markTime is overwritten; it is the real time since the previous
			// accepted call.
			float elapsed = Time.realtimeSinceStartup - m_markTime;
			m_markTime = Time.realtimeSinceStartup;
			// The hint only runs in the Action state, with no guide in progress, at least one turn
			// played and no mana or skill clicks counted. m_markTime has already moved here, so a
			// rejected call still starts a new 0.1 s window.
			if (Scene.Get() == null || Scene.Get().m_SceneState != ESceneState.Action || GuideMgr.GetInstance() == null || GuideMgr.GetInstance().m_CurGuide != null || Scene.Get().m_TurnCount < 1 || GuideMgr.m_HasClickManaCount > 0 || GuideMgr.m_HasClickSkillCount > 0)
			{
				return;
			}
			// Only these two scene types get hints; all other scenes return here.
			if (Scene.Get().m_SceneType != ESceneType.PenglaiScene && Scene.Get().m_SceneType != ESceneType.WuXingScene)
			{
				return;
			}
			// The added time is capped at 0.1 s plus the frame delta, so after a 5 s gap between
			// calls the delay grows by only about 0.1 s plus one frame, not 5 s, and cannot jump
			// past the 3 s threshold in one step.
			m_DelayTime += Mathf.Min(elapsed, 0.1f + Time.deltaTime);
			// On the opponent's turn only the stack-magic hint is considered, and it does not wait
			// for the 3 s delay.
			if (Scene.Get().m_LocalFighterIndex != Scene.Get().m_ActiveFighterIndex)
			{
				TryUseStackMagicCard();
				return;
			}
			if (Scene.Get().m_StackZone.GetCardCount() > 0)
			{
				// The creature-weapon hint is tried before the delay check; everything after it
				// needs 3 s of accumulated delay.
				if (TryUseCreatureWeapon())
				{
					return;
				}
				if (m_DelayTime < 3f)
				{
					return;
				}
				if (TryMana())
				{
					return;
				}
				if (TryUse())
				{
					return;
				}
				// Last resort: when the turn button is shown and no BeginGuide is already queued,
				// guide 7 is pushed with an empty bundle.
				if (Scene.ShowTurnBtn() && Scene.Get().m_BehaviourHandler.GetBehaviourByType(BhvArgType.BeginGuide) == null)
				{
					GuideBoundleData boundle = new GuideBoundleData();
					BeginGuideBhvArg arg = new BeginGuideBhvArg(7, boundle);
					Scene.Get().m_BehaviourHandler.PushBehaviourArg(arg, 0u);
				}
			}
		}

		/// <summary>
		/// Same decision chain as the end of Update, but without its scene-state, turn-count and
		/// scene-type gates, the throttle or the 3 s wait, so a hint can be pushed immediately.
		/// </summary>
		public void DoSomething()
		{
			if (Scene.Get().m_IsWatchMode)
			{
				return;
			}
			if (Scene.Get().m_LocalFighterIndex != Scene.Get().m_ActiveFighterIndex)
			{
				TryUseStackMagicCard();
				return;
			}
			if (Scene.Get().m_StackZone.GetCardCount() > 0)
			{
				if (TryUseCreatureWeapon())
				{
					return;
				}
				if (TryMana())
				{
					return;
				}
				if (TryUse())
				{
					return;
				}
				if (Scene.ShowTurnBtn() && Scene.Get().m_BehaviourHandler.GetBehaviourByType(BhvArgType.BeginGuide) == null)
				{
					GuideBoundleData boundle = new GuideBoundleData();
					BeginGuideBhvArg arg = new BeginGuideBhvArg(7, boundle);
					Scene.Get().m_BehaviourHandler.PushBehaviourArg(arg, 0u);
				}
			}
		}

		/// <summary>
		/// Chooses the card to suggest for mana when Xiuwei is at most 1 (see TryMana). Stages run
		/// in order until one yields a card: a lowest-level creature among creatures whose level is
		/// shared in hand, then the best spell when two or more spells are held, then the
		/// highest-XiulianLvl card of level 5 or above, then the highest-level creature. Returns
		/// null when the hand matches none of them.
		/// </summary>
		public Card SmallMana()
		{
			Card card = null;
			List<Card> sameLevelCreatures = new List<Card>();
			for (int i = 0; i < Scene.Get().GetLocalFighter().m_HandZone.GetCardCount(); i++)
			{
				Card handCard = Scene.Get().GetLocalFighter().m_HandZone.GetCardByIndex(i);
				// GetCardCountByLvl above 1 means the hand zone reports another card of this
				// level; for example two level-2 creatures both qualify, while a lone level-3
				// creature does not.
				if (handCard != null && handCard.GetCardData().GetType() == ECardType.Creature && Scene.Get().GetLocalFighter().m_HandZone.GetCardCountByLvl(handCard.GetCardData().GetLevel().m_Value) > 1)
				{
					sameLevelCreatures.Add(handCard);
				}
			}
			// Needs at least two candidates; ties on level are broken by IsMagic and XiulianLvl in
			// favour of the later card.
			if (sameLevelCreatures.Count > 1)
			{
				int lowestLevel = 99;
				for (int j = 0; j < sameLevelCreatures.Count; j++)
				{
					if (sameLevelCreatures[j].GetCardData().GetLevel().m_Value < lowestLevel)
					{
						lowestLevel = sameLevelCreatures[j].GetCardData().GetLevel().m_Value;
						card = sameLevelCreatures[j];
					}
					else if (sameLevelCreatures[j].GetCardData().GetLevel().m_Value == lowestLevel)
					{
						if (card.GetCardData().IsMagic())
						{
							if (sameLevelCreatures[j].GetCardData().IsMagic() && sameLevelCreatures[j].GetCardData().m_XiulianLvl >= card.GetCardData().m_XiulianLvl)
							{
								card = sameLevelCreatures[j];
							}
						}
						else if (card.GetCardData().m_Type == ECardType.Creature)
						{
							if (sameLevelCreatures[j].GetCardData().IsMagic())
							{
								card = sameLevelCreatures[j];
							}
							else if (sameLevelCreatures[j].GetCardData().m_Type == ECardType.Creature && sameLevelCreatures[j].GetCardData().m_XiulianLvl >= card.GetCardData().m_XiulianLvl)
							{
								card = sameLevelCreatures[j];
							}
						}
					}
				}
			}
			if (card == null)
			{
				List<Card> spellCards = new List<Card>();
				for (int k = 0; k < Scene.Get().GetLocalFighter().m_HandZone.GetCardCount(); k++)
				{
					Card handCard = Scene.Get().GetLocalFighter().m_HandZone.GetCardByIndex(k);
					if (handCard != null && (handCard.GetCardData().GetType() == ECardType.Magic || handCard.GetCardData().GetType() == ECardType.InstantMagic))
					{
						spellCards.Add(handCard);
					}
				}
				// Among two or more spells the highest XiulianLvl wins; an equal XiulianLvl goes
				// to the lower m_LadderDeckWeight, and an equal weight to a coin flip.
				if (spellCards.Count >= 2)
				{
					int highestXiulianLvl = 0;
					for (int l = 0; l < spellCards.Count; l++)
					{
						// The first spell is always taken, since card is still null;
						// highestXiulianLvl then keeps tracking the current pick's XiulianLvl.
						if (card == null || spellCards[l].GetCardData().m_XiulianLvl > highestXiulianLvl)
						{
							highestXiulianLvl = spellCards[l].GetCardData().m_XiulianLvl;
							card = spellCards[l];
						}
						else if (spellCards[l].GetCardData().m_XiulianLvl == highestXiulianLvl)
						{
							if (spellCards[l].GetCardData().m_XiulianLvl > card.GetCardData().m_XiulianLvl)
							{
								card = spellCards[l];
								highestXiulianLvl = spellCards[l].GetCardData().m_XiulianLvl;
							}
							else if (spellCards[l].GetCardData().m_XiulianLvl == card.GetCardData().m_XiulianLvl)
							{
								if (spellCards[l].GetCardData().m_LadderDeckWeight < card.GetCardData().m_LadderDeckWeight)
								{
									card = spellCards[l];
									highestXiulianLvl = spellCards[l].GetCardData().m_XiulianLvl;
								}
								else if (spellCards[l].GetCardData().m_LadderDeckWeight == card.GetCardData().m_LadderDeckWeight)
								{
									// Random.Range(0, 2) returns 0 or 1, and 0 switches to the new
									// spell, so two spells tied on XiulianLvl and weight are each
									// picked half the time.
									card = ((UnityEngine.Random.Range(0, 2) != 0) ? card : spellCards[l]);
									highestXiulianLvl = card.GetCardData().m_XiulianLvl;
								}
							}
						}
					}
				}
				if (card == null)
				{
					List<Card> expensiveCards = new List<Card>();
					for (int m = 0; m < Scene.Get().GetLocalFighter().m_HandZone.GetCardCount(); m++)
					{
						Card handCard = Scene.Get().GetLocalFighter().m_HandZone.GetCardByIndex(m);
						// Cards of any type at level 5 or above qualify; the highest XiulianLvl
						// wins, with ties broken by IsMagic in favour of later cards.
						if (handCard != null && handCard.GetCardData().GetLevel().m_Value >= 5)
						{
							expensiveCards.Add(handCard);
						}
					}
					if (expensiveCards.Count > 0)
					{
						int highestXiulianLvl = 0;
						for (int n = 0; n < expensiveCards.Count; n++)
						{
							if (card == null || expensiveCards[n].GetCardData().m_XiulianLvl > highestXiulianLvl)
							{
								highestXiulianLvl = expensiveCards[n].GetCardData().m_XiulianLvl;
								card = expensiveCards[n];
							}
							else if (expensiveCards[n].GetCardData().m_XiulianLvl == highestXiulianLvl)
							{
								if (card.GetCardData().IsMagic())
								{
									if (expensiveCards[n].GetCardData().IsMagic() && expensiveCards[n].GetCardData().m_XiulianLvl >= card.GetCardData().m_XiulianLvl)
									{
										card = expensiveCards[n];
									}
								}
								else if (card.GetCardData().m_Type == ECardType.Creature)
								{
									if (expensiveCards[n].GetCardData().IsMagic())
									{
										card = expensiveCards[n];
									}
									else if (expensiveCards[n].GetCardData().m_Type == ECardType.Creature && expensiveCards[n].GetCardData().m_XiulianLvl >= card.GetCardData().m_XiulianLvl)
									{
										card = expensiveCards[n];
									}
								}
							}
						}
					}
					// Final fallback: the highest-level creature in hand, with ties broken by
					// IsMagic and XiulianLvl in favour of the later card.
					if (card == null)
					{
						int highestLevel = -1;
						for (int handIndex = 0; handIndex < Scene.Get().GetLocalFighter().m_HandZone.GetCardCount(); handIndex++)
						{
							Card handCard = Scene.Get().GetLocalFighter().m_HandZone.GetCardByIndex(handIndex);
							if (handCard != null && handCard.GetCardData().GetType() == ECardType.Creature)
							{
								if (handCard.GetCardData().GetLevel().m_Value > highestLevel)
								{
									highestLevel = handCard.GetCardData().GetLevel().m_Value;
									card = handCard;
								}
								else if (handCard.GetCardData().GetLevel().m_Value == highestLevel)
								{
									if (card.GetCardData().IsMagic())
									{
										if (handCard.GetCardData().IsMagic() && handCard.GetCardData().m_XiulianLvl >= card.GetCardData().m_XiulianLvl)
										{
											card = handCard;
										}
									}
									else if (card.GetCardData().m_Type == ECardType.Creature)
									{
										if (handCard.GetCardData().IsMagic())
										{
											card = handCard;
										}
										else if (handCard.GetCardData().m_Type == ECardType.Creature && handCard.GetCardData().m_XiulianLvl >= card.GetCardData().m_XiulianLvl)
										{
											card = handCard;
										}
									}
								}
							}
						}
					}
				}
			}
			return card;
		}

		/// <summary>
		/// Chooses the mana card when Xiuwei is above 1. Later stages overwrite the pick whenever
		/// they find a card: first, if the local board has at least as many creatures as the
		/// opponent's, the lowest-level creature below Xiuwei; then, with two or more spells held,
		/// either the lowest-level spell other than id 1306 or, with 6 or more local creatures, the
		/// lowest-level creature. Only if nothing was picked does the level-distance stage run.
		/// </summary>
		public Card MoreMana()
		{
			Card card = null;
			if (Scene.Get().GetLocalFighter().m_BattleZone.GetCreatureCount() >= Scene.Get().GetOpponentFighter().m_BattleZone.GetCreatureCount())
			{
				int lowestLevel = 99;
				for (int i = 0; i < Scene.Get().GetLocalFighter().m_HandZone.GetCardCount(); i++)
				{
					Card handCard = Scene.Get().GetLocalFighter().m_HandZone.GetCardByIndex(i);
					// Xiuwei minus level at least 1 means the level is strictly below Xiuwei; for
					// example Xiuwei 4 allows creatures up to level 3.
					if (handCard != null && handCard.GetCardData().GetType() == ECardType.Creature && Scene.Get().GetLocalFighter().m_Xiuwei - handCard.GetCardData().GetLevel().m_Value >= 1)
					{
						if (handCard.GetCardData().GetLevel().m_Value < lowestLevel)
						{
							lowestLevel = handCard.GetCardData().GetLevel().m_Value;
							card = handCard;
						}
						else if (handCard.GetCardData().GetLevel().m_Value == lowestLevel)
						{
							if (card.GetCardData().IsMagic())
							{
								if (handCard.GetCardData().IsMagic() && handCard.GetCardData().m_XiulianLvl >= card.GetCardData().m_XiulianLvl)
								{
									card = handCard;
								}
							}
							else if (card.GetCardData().m_Type == ECardType.Creature)
							{
								if (handCard.GetCardData().IsMagic())
								{
									card = handCard;
								}
								else if (handCard.GetCardData().m_Type == ECardType.Creature && handCard.GetCardData().m_XiulianLvl >= card.GetCardData().m_XiulianLvl)
								{
									card = handCard;
								}
							}
						}
					}
				}
			}
			List<Card> spellCards = new List<Card>();
			for (int j = 0; j < Scene.Get().GetLocalFighter().m_HandZone.GetCardCount(); j++)
			{
				Card handCard = Scene.Get().GetLocalFighter().m_HandZone.GetCardByIndex(j);
				if (handCard != null && (handCard.GetCardData().GetType() == ECardType.Magic || handCard.GetCardData().GetType() == ECardType.InstantMagic))
				{
					spellCards.Add(handCard);
				}
			}
			if (spellCards.Count >= 2)
			{
				// With fewer than 6 creatures on the local board a spell is chosen; with 6 or more
				// the lowest-level creature in hand is chosen instead.
				if (Scene.Get().GetLocalFighter().m_BattleZone.GetCreatureCount() < 6)
				{
					int lowestLevel = 99;
					for (int k = 0; k < spellCards.Count; k++)
					{
						// Spells with id 1306 are skipped; if every spell is skipped, the pick
						// from the first stage is kept.
						if (1306 != spellCards[k].GetCardData().GetId())
						{
							if (spellCards[k].GetCardData().GetLevel().m_Value < lowestLevel)
							{
								lowestLevel = spellCards[k].GetCardData().GetLevel().m_Value;
								card = spellCards[k];
							}
							else if (spellCards[k].GetCardData().GetLevel().m_Value == lowestLevel)
							{
								if (card.GetCardData().IsMagic())
								{
									if (spellCards[k].GetCardData().IsMagic() && spellCards[k].GetCardData().m_XiulianLvl >= card.GetCardData().m_XiulianLvl)
									{
										card = spellCards[k];
									}
								}
								else if (card.GetCardData().m_Type == ECardType.Creature)
								{
									if (spellCards[k].GetCardData().IsMagic())
									{
										card = spellCards[k];
									}
									else if (spellCards[k].GetCardData().m_Type == ECardType.Creature && spellCards[k].GetCardData().m_XiulianLvl >= card.GetCardData().m_XiulianLvl)
									{
										card = spellCards[k];
									}
								}
							}
						}
					}
				}
				else
				{
					int lowestLevel = 99;
					for (int l = 0; l < Scene.Get().GetLocalFighter().m_HandZone.GetCardCount(); l++)
					{
						Card handCard = Scene.Get().GetLocalFighter().m_HandZone.GetCardByIndex(l);
						if (handCard != null && handCard.GetCardData().GetType() == ECardType.Creature)
						{
							if (handCard.GetCardData().GetLevel().m_Value < lowestLevel)
							{
								lowestLevel = handCard.GetCardData().GetLevel().m_Value;
								card = handCard;
							}
							else if (handCard.GetCardData().GetLevel().m_Value == lowestLevel)
							{
								if (card.GetCardData().IsMagic())
								{
									if (handCard.GetCardData().IsMagic() && handCard.GetCardData().m_XiulianLvl >= card.GetCardData().m_XiulianLvl)
									{
										card = handCard;
									}
								}
								else if (card.GetCardData().m_Type == ECardType.Creature)
								{
									if (handCard.GetCardData().IsMagic())
									{
										card = handCard;
									}
									else if (handCard.GetCardData().m_Type == ECardType.Creature && handCard.GetCardData().m_XiulianLvl >= card.GetCardData().m_XiulianLvl)
									{
										card = handCard;
									}
								}
							}
						}
					}
				}
			}
			if (card == null)
			{
				int creatureCount = 0;
				for (int handIndex = 0; handIndex < Scene.Get().GetLocalFighter().m_HandZone.GetCardCount(); handIndex++)
				{
					Card handCard = Scene.Get().GetLocalFighter().m_HandZone.GetCardByIndex(handIndex);
					if (handCard != null && handCard.GetCardData().GetType() == ECardType.Creature)
					{
						creatureCount++;
					}
				}
				// Runs only with at least two creatures in hand.
				if (creatureCount >= 2)
				{
					int largestDistance = -1;
					Card lowLevelCreature = null;
					for (int handIndex = 0; handIndex < Scene.Get().GetLocalFighter().m_HandZone.GetCardCount(); handIndex++)
					{
						Card handCard = Scene.Get().GetLocalFighter().m_HandZone.GetCardByIndex(handIndex);
						if (handCard != null && handCard.GetCardData().GetType() == ECardType.Creature)
						{
							// A level-1 creature ends the scan and wins outright; a level-2
							// creature is remembered, the last one seen before any level-1, and
							// also overrides the distance pick.
							if (handCard.GetCardData().GetLevel().m_Value == 1)
							{
								lowLevelCreature = handCard;
								break;
							}
							if (handCard.GetCardData().GetLevel().m_Value == 2)
							{
								lowLevelCreature = handCard;
							}
							// Distance from Xiuwei + 1, and the largest distance wins: with Xiuwei
							// 3 the target is 4, so a level-8 creature (distance 4) beats a
							// level-5 one (distance 1).
							int distance = Math.Abs(handCard.GetCardData().GetLevel().m_Value - (Scene.Get().GetLocalFighter().m_Xiuwei + 1));
							if (distance > largestDistance)
							{
								largestDistance = distance;
								card = handCard;
							}
							else if (distance == largestDistance)
							{
								if (card.GetCardData().IsMagic())
								{
									if (handCard.GetCardData().IsMagic() && handCard.GetCardData().m_XiulianLvl >= card.GetCardData().m_XiulianLvl)
									{
										card = handCard;
									}
								}
								else if (card.GetCardData().m_Type == ECardType.Creature)
								{
									if (handCard.GetCardData().IsMagic())
									{
										card = handCard;
									}
									else if (handCard.GetCardData().m_Type == ECardType.Creature && handCard.GetCardData().m_XiulianLvl >= card.GetCardData().m_XiulianLvl)
									{
										card = handCard;
									}
								}
							}
						}
					}
					// A remembered level-1 or level-2 creature replaces whatever the distance
					// comparison chose.
					if (lowLevelCreature != null)
					{
						card = lowLevelCreature;
					}
				}
			}
			return card;
		}

		/// <summary>
		/// Suggests a card to put to mana with guide 200, returning false once the local fighter
		/// has already put one this turn. Xiuwei below 4 needs any non-empty hand. At 4 or 5 it
		/// counts hand cards above Xiuwei: two or more suggest, one needs a hand of 3 or more, none
		/// needs 4 or more. Xiuwei 6 or above never suggests. For example Xiuwei 5 with hand levels
		/// 2, 6 and 3 gives one card above and a hand of 3, so a card is suggested.
		/// </summary>
		public bool TryMana(bool checkFlag = true)
		{
			if (Scene.Get().GetLocalFighter().m_HasPutToMana)
			{
				return false;
			}
			bool shouldSuggest = false;
			if (Scene.Get().GetLocalFighter().m_Xiuwei < 4)
			{
				if (Scene.Get().GetLocalFighter().m_HandZone.GetCardCount() >= 1)
				{
					shouldSuggest = true;
				}
			}
			else if (Scene.Get().GetLocalFighter().m_Xiuwei >= 4 && Scene.Get().GetLocalFighter().m_Xiuwei < 6)
			{
				int aboveXiuweiCount = 0;
				for (int i = 0; i < Scene.Get().GetLocalFighter().m_HandZone.GetCardCount(); i++)
				{
					Card handCard = Scene.Get().GetLocalFighter().m_HandZone.GetCardByIndex(i);
					if (handCard != null && handCard.GetCardData().GetLevel().m_Value > Scene.Get().GetLocalFighter().m_Xiuwei)
					{
						aboveXiuweiCount++;
					}
				}
				if (aboveXiuweiCount >= 2)
				{
					shouldSuggest = true;
				}
				else if (aboveXiuweiCount == 1)
				{
					if (Scene.Get().GetLocalFighter().m_HandZone.GetCardCount() >= 3)
					{
						shouldSuggest = true;
					}
				}
				else if (Scene.Get().GetLocalFighter().m_HandZone.GetCardCount() >= 4)
				{
					shouldSuggest = true;
				}
			}
			if (shouldSuggest)
			{
				Card card = null;
				// Xiuwei above 1 uses MoreMana; 0 or 1 uses SmallMana.
				card = ((Scene.Get().GetLocalFighter().m_Xiuwei > 1) ? MoreMana() : SmallMana());
				if (card != null)
				{
					// The card is picked first either way; with checkFlag false the guide is
					// pushed even when a BeginGuide is already queued.
					if (checkFlag && Scene.Get().m_BehaviourHandler.GetBehaviourByType(BhvArgType.BeginGuide) != null)
					{
						return false;
					}
					GuideBoundleData boundle = new GuideBoundleData();
					boundle.m_CardSid = (int)card.m_SerialId;
					BeginGuideBhvArg arg = new BeginGuideBhvArg(200, boundle);
					Scene.Get().m_BehaviourHandler.PushBehaviourArg(arg, 0u);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Suggests a creature to play with guide 201. Among creatures whose level is at most
		/// m_Mana it prefers the highest level, then the higher m_UseLvl, then a higher or equal
		/// m_Rarity, so a later card wins a full tie. For example with mana 4 and creatures of
		/// level 3, 5 and 3, the level 5 is unaffordable and the better level 3 is chosen. Returns
		/// false at 6 or more local creatures or when a BeginGuide is already queued.
		/// </summary>
		public bool TryUse()
		{
			if (Scene.Get().GetLocalFighter().m_BattleZone.GetCreatureCount() >= 6)
			{
				return false;
			}
			Card card = null;
			int bestLevel = -1;
			int bestUseLvl = -1;
			int bestRarity = -1;
			for (int i = 0; i < Scene.Get().GetLocalFighter().m_HandZone.GetCardCount(); i++)
			{
				Card handCard = Scene.Get().GetLocalFighter().m_HandZone.GetCardByIndex(i);
				if (handCard != null && handCard.GetCardData().GetType() == ECardType.Creature)
				{
					bool isBetter = false;
					int cardLevel = handCard.GetCardData().GetLevel().m_Value;
					// Unaffordable creatures leave isBetter false and are never picked.
					if (Scene.Get().GetLocalFighter().m_Mana >= cardLevel)
					{
						if (cardLevel > bestLevel)
						{
							isBetter = true;
						}
						else if (cardLevel == bestLevel)
						{
							if (handCard.GetCardData().m_UseLvl > bestUseLvl)
							{
								isBetter = true;
							}
							else if (handCard.GetCardData().m_UseLvl == bestUseLvl && handCard.GetCardData().m_Rarity >= bestRarity)
							{
								isBetter = true;
							}
						}
					}
					if (isBetter)
					{
						card = handCard;
						bestLevel = cardLevel;
						bestUseLvl = handCard.GetCardData().m_UseLvl;
						bestRarity = handCard.GetCardData().m_Rarity;
					}
				}
			}
			if (card != null && Scene.Get().m_BehaviourHandler.GetBehaviourByType(BhvArgType.BeginGuide) == null)
			{
				GuideBoundleData boundle = new GuideBoundleData();
				boundle.m_CardSid = (int)card.m_SerialId;
				BeginGuideBhvArg arg = new BeginGuideBhvArg(201, boundle);
				Scene.Get().m_BehaviourHandler.PushBehaviourArg(arg, 0u);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Suggests an instant-magic card with base id 1707 against the opponent's best entered
		/// battle card, pushing guide 205 with both serial ids. It applies only on level 1011 with
		/// no star recorded there, while the local player holds priority during the opponent's
		/// Action turn, and only while m_TrigerUseStackMagicCard is 0.
		/// </summary>
		public bool TryUseStackMagicCard(bool checkFlag = true)
		{
			ushort m_LevelID = 1011;
			if (Player.GetLocalPlayer().m_DupScene.m_CurLevelId != m_LevelID)
			{
				return false;
			}
			if (Scene.Get().m_ActiveFighterIndex == Scene.Get().m_LocalFighterIndex || Scene.Get().m_PriorityFighterIndex != Scene.Get().m_LocalFighterIndex || Scene.Get().m_SceneState != ESceneState.Action)
			{
				return false;
			}
			if (Player.GetLocalPlayer().m_DupScene.GetRecordStar(m_LevelID) > 0)
			{
				return false;
			}
			if (Scene.Get().m_TrigerUseStackMagicCard != 0)
			{
				return false;
			}
			Card card = null;
			// The first affordable matching card in hand is taken; later ones are not compared.
			for (int i = 0; i < Scene.Get().GetLocalFighter().m_HandZone.GetCardCount(); i++)
			{
				Card handCard = Scene.Get().GetLocalFighter().m_HandZone.GetCardByIndex(i);
				if (handCard != null && handCard.GetCardData().GetType() == ECardType.InstantMagic && CardData.GetBaseCardId(handCard.m_CardId) == 1707)
				{
					int cardLevel = handCard.GetCardData().GetLevel().m_Value;
					if (Scene.Get().GetLocalFighter().m_Mana >= cardLevel)
					{
						card = handCard;
						break;
					}
				}
			}
			if (card == null)
			{
				return false;
			}
			Card targetCard = null;
			int bestLevel = -1;
			int bestUseLvl = -1;
			int bestRarity = -1;
			CardZone opponentBattleZone = Scene.Get().GetOpponentFighter().m_BattleZone;
			// Empty slots and cards that have not entered the zone are skipped; the target is
			// ranked by level, then m_UseLvl, then m_Rarity, with later cards winning full ties.
			for (int j = 0; j <= CardZone.MAX_SLOT_COUNT; j++)
			{
				Card battleCard = opponentBattleZone.m_CardModels[j];
				if (battleCard != null && opponentBattleZone.IsInEnteredCardModel(battleCard))
				{
					bool isBetter = false;
					int cardLevel = battleCard.GetCardData().GetLevel().m_Value;
					if (cardLevel > bestLevel)
					{
						isBetter = true;
					}
					else if (cardLevel == bestLevel)
					{
						if (battleCard.GetCardData().m_UseLvl > bestUseLvl)
						{
							isBetter = true;
						}
						else if (battleCard.GetCardData().m_UseLvl == bestUseLvl && battleCard.GetCardData().m_Rarity >= bestRarity)
						{
							isBetter = true;
						}
					}
					if (isBetter)
					{
						targetCard = battleCard;
						bestLevel = cardLevel;
						bestUseLvl = battleCard.GetCardData().m_UseLvl;
						bestRarity = battleCard.GetCardData().m_Rarity;
					}
				}
			}
			if (targetCard == null)
			{
				return false;
			}
			if (Scene.Get().m_BehaviourHandler.GetBehaviourByType(BhvArgType.BeginGuide) == null)
			{
				// The flag is set before the push, so later calls return false at the earlier flag
				// check for as long as it stays non-zero.
				Scene.Get().m_TrigerUseStackMagicCard = 1u;
				GuideBoundleData boundle = new GuideBoundleData();
				boundle.m_CardSid = (int)card.m_SerialId;
				boundle.m_OppCardSid = (int)targetCard.m_SerialId;
				BeginGuideBhvArg arg = new BeginGuideBhvArg(205, boundle);
				Scene.Get().m_BehaviourHandler.PushBehaviourArg(arg, 0u);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Suggests a creature weapon and one of the local player's own entered battle cards to
		/// equip, pushing guide 204 with both serial ids. It applies only on level 1011 with no
		/// star recorded there, and only while m_TrigerUseCreatureEquipFlag is 0; unlike the
		/// stack-magic hint it does not check whose turn it is.
		/// </summary>
		public bool TryUseCreatureWeapon(bool checkFlag = true)
		{
			ushort m_LevelID = 1011;
			if (Player.GetLocalPlayer().m_DupScene.m_CurLevelId != m_LevelID)
			{
				return false;
			}
			if (Player.GetLocalPlayer().m_DupScene.GetRecordStar(m_LevelID) > 0)
			{
				return false;
			}
			if (Scene.Get().m_TrigerUseCreatureEquipFlag != 0)
			{
				return false;
			}
			Card card = null;
			// The first affordable CreatureWeapon card in hand is used; later ones are not
			// compared.
			for (int i = 0; i < Scene.Get().GetLocalFighter().m_HandZone.GetCardCount(); i++)
			{
				Card handCard = Scene.Get().GetLocalFighter().m_HandZone.GetCardByIndex(i);
				if (handCard != null && handCard.GetCardData().GetType() == ECardType.CreatureWeapon)
				{
					int cardLevel = handCard.GetCardData().GetLevel().m_Value;
					if (Scene.Get().GetLocalFighter().m_Mana >= cardLevel)
					{
						card = handCard;
						break;
					}
				}
			}
			if (card == null)
			{
				return false;
			}
			Card targetCard = null;
			int bestLevel = -1;
			int bestUseLvl = -1;
			int bestRarity = -1;
			CardZone battleZone = Scene.Get().GetLocalFighter().m_BattleZone;
			// The target is the best entered card on the local board, ranked by level, then
			// m_UseLvl, then m_Rarity, with later cards winning full ties.
			for (int j = 0; j <= CardZone.MAX_SLOT_COUNT; j++)
			{
				Card battleCard = battleZone.m_CardModels[j];
				if (battleCard != null && battleZone.IsInEnteredCardModel(battleCard))
				{
					bool isBetter = false;
					int cardLevel = battleCard.GetCardData().GetLevel().m_Value;
					if (cardLevel > bestLevel)
					{
						isBetter = true;
					}
					else if (cardLevel == bestLevel)
					{
						if (battleCard.GetCardData().m_UseLvl > bestUseLvl)
						{
							isBetter = true;
						}
						else if (battleCard.GetCardData().m_UseLvl == bestUseLvl && battleCard.GetCardData().m_Rarity >= bestRarity)
						{
							isBetter = true;
						}
					}
					if (isBetter)
					{
						targetCard = battleCard;
						bestLevel = cardLevel;
						bestUseLvl = battleCard.GetCardData().m_UseLvl;
						bestRarity = battleCard.GetCardData().m_Rarity;
					}
				}
			}
			if (targetCard == null)
			{
				return false;
			}
			if (Scene.Get().m_BehaviourHandler.GetBehaviourByType(BhvArgType.BeginGuide) == null)
			{
				// The flag is set before the push, so the weapon hint is given once until the flag
				// is cleared.
				Scene.Get().m_TrigerUseCreatureEquipFlag = 1u;
				GuideBoundleData boundle = new GuideBoundleData();
				boundle.m_CardSid = (int)card.m_SerialId;
				boundle.m_SelfCardSid = (int)targetCard.m_SerialId;
				BeginGuideBhvArg arg = new BeginGuideBhvArg(204, boundle);
				Scene.Get().m_BehaviourHandler.PushBehaviourArg(arg, 0u);
				return true;
			}
			return false;
		}
	}
}
