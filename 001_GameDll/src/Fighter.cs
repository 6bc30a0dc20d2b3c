/*
 * Holds one player's side of a card battle: identity, phase time limits, per-battle counters, five
 * card zones and the hero card. The constructor creates the library, hand, mana, graveyard and
 * battle zones, each linked back to this fighter. InitLibraryAndHero then sets the library size
 * and places the hero in the battle zone, and SetCardZoneTransform binds the zones to scene nodes.
 * ResetData clears per-battle state so the object can be reused, while the zones and identity
 * fields stay. The turn and refresh methods pass turn start and visual refreshes to creature cards
 * in the battle zone (and the graveyard), and HaveCanUseCardOrActiveSkill decides whether the
 * fighter still has any legal play.
 */
using System;
using UnityEngine;

namespace GameDll {
	public class Fighter {
		public string m_PlayerName = "";
		public string m_JobName = "";
		public UInt64 m_PlayerId;
		public UInt32 m_HeadIcon;//头像
		public UInt16 m_Sex;//性别,0:wel 1:men
		public UInt32 m_SettingValue;
		public UInt16 m_UseCardBackId = 0;//使用卡背ID
		public UInt16 m_FighterIndex;//玩家在场景的位置：0->1
		/// <summary>
		/// Five per-phase decision time limits, indexed as the trailing comment lists, so index 4
		/// is the last valid phase; ResetData swaps in a fresh array rather than overwriting these
		/// entries.
		/// </summary>
		public float[] m_CountingTime = new float[]{300.0f, 60.0f, 15.0f, 60.0f, 60.0f};//0:准备,1:准备确认阶段,2:响应阶段,3:再决定阶段,4:行动阶段
		public Scene m_Scene;
		public Fighter m_OpponentFighter;

		//战斗用
		public bool m_HasRedeal;
		public bool m_HasPutToMana;
		public EPriorityChangeType m_LastPriorityChangeType = EPriorityChangeType.None;
		public bool m_IsMultiResponse = false;
		public int m_Mana;
		public int m_Xiuwei;//本回合应该超过该修为使用卡牌
		public ECardColor m_LastUseCardColorThisTurn = ECardColor.None;
		public float m_UseTime;//已经用过的决策时间

		public CardZone m_LibraryZone;
		public CardZone m_HandZone;
		public CardZone m_ManaZone;
		public CardZone m_GraveyardZone;
		public CardZone m_BattleZone;

		public CreatureCard m_HeroCard;

		/// <summary>
		/// Library bookkeeping; ResetData sets all four of these back to zero or null.
		/// </summary>
		public ushort m_LibraryCardCount = 0;
		public CardData[] m_LibraryDealInfo = null;
		public int m_InitLibraryCardCount;
		public int m_MaxLibraryDealCount = 0;

		/// <summary>
		/// Each zone records its own type and a back reference to this fighter; only the library is
		/// explicitly marked hidden from the local fighter, and the other zones keep whatever
		/// default CardZone gives them.
		/// </summary>
		public Fighter() {
			m_LibraryZone = new CardZone();
			m_LibraryZone.m_CardZoneType = ECardZone.Library;
			m_LibraryZone.m_Fighter = this;
			m_LibraryZone.m_IsLocalFighterCanSee = false;

			m_HandZone = new CardZone();
			m_HandZone.m_CardZoneType = ECardZone.Hand;
			m_HandZone.m_Fighter = this;

			m_ManaZone = new CardZone();
			m_ManaZone.m_CardZoneType = ECardZone.Mana;
			m_ManaZone.m_Fighter = this;

			m_GraveyardZone = new CardZone();
			m_GraveyardZone.m_CardZoneType = ECardZone.Graveyard;
			m_GraveyardZone.m_Fighter = this;

			m_BattleZone = new CardZone();
			m_BattleZone.m_CardZoneType = ECardZone.Battle;
			m_BattleZone.m_Fighter = this;
		}

		/// <summary>
		/// Zones, names, ids, scene and opponent links are left as they are;
		/// m_LastUseCardColorThisTurn is not cleared here but in OnTurnBegin.
		/// </summary>
		public void ResetData() {
			m_HasRedeal = false;
			m_HasPutToMana = false;
			m_LastPriorityChangeType = EPriorityChangeType.None;
			m_IsMultiResponse = false;
			m_Mana = 0;
			m_Xiuwei = 0;
			m_UseTime = 0;
			m_CountingTime = new float[]{300.0f, 60.0f, 15.0f, 60.0f, 60.0f};//0:准备,1:准备确认阶段,2:响应阶段,3:再决定阶段,4:行动阶段
			m_HeroCard = null;
			m_LibraryCardCount = 0;
			m_LibraryDealInfo = null;
			m_InitLibraryCardCount = 0;
			m_MaxLibraryDealCount = 0;
		}

		public Scene GetScene() {
			return m_Scene;
		}

		public Fighter GetOpponent() {
			return m_OpponentFighter;
		}

		public ushort GetFighterIndex() {
			return m_FighterIndex;
		}

		public CreatureCard GetHeroCard() {
			return m_HeroCard;
		}

		//初始化牌堆数量，设置英雄卡牌，注意：不创建CardObject
		public void InitLibraryAndHero(ushort libraryCardCount, Card heroCard) {
			m_LibraryZone.SetCardCount(libraryCardCount);
			// The cast throws InvalidCastException if heroCard is not a CreatureCard, and the hero
			// must be stored before InitBattle receives it.
			m_HeroCard = (CreatureCard)heroCard;
			m_BattleZone.InitBattle(m_HeroCard);
		}

		//设置各种卡区Transform，一旦设置了这个，该卡区里的卡的坐标和父节点会自动设置
		public void SetCardZoneTransform(Transform trans) {
			// Each zone is bound to a child with a fixed name under trans; if a child is missing,
			// FindChild gives null and that null is passed on unchanged.
			m_LibraryZone.SetTransform(trans.FindChild("CZLibrary"));
			m_HandZone.SetTransform(trans.FindChild("CZHand"));
			m_ManaZone.SetTransform(trans.FindChild("CZMana"));
			m_GraveyardZone.SetTransform(trans.FindChild("CZGraveyard"));
			m_BattleZone.SetTransform(trans.FindChild("CZBattle"));
		}

		//当展示全屏需要对折牌进行遮罩
		public void ShowAllCardSkillBtn(bool isShow = true) {
			// Returns unless the battle zone list is longer than MAX_SLOT_COUNT. After that only
			// the first MAX_SLOT_COUNT slots are visited, and only creature cards whose render is
			// in mini state are toggled; the hero is toggled whenever it has a render.
			if (m_BattleZone.m_Cards.Count <= CardZone.MAX_SLOT_COUNT)
				return;
			for (int slot = 0; slot < CardZone.MAX_SLOT_COUNT; ++slot) {
				Card card = m_BattleZone.m_Cards [slot];
				if (card != null) {
					if (card.GetCardRender () != null && card.GetCardRender().IsMiniState() && card.ToCreatureCard() != null) {
						card.GetCardRender ().SetUI_ShowSkillBtn (isShow);
					}
				}
			}
			if (m_HeroCard != null) {
				if (m_HeroCard.GetCardRender () != null) {
					m_HeroCard.GetCardRender ().SetUI_ShowSkillBtn (isShow);
				}
			}
		}

		//回合开始，重置所有生物卡牌
		public void OnTurnBegin(Fighter activeFighter) {
			m_LastUseCardColorThisTurn = ECardColor.None;
			for (int slot = 0; slot <= CardZone.MAX_SLOT_COUNT; ++slot) {//包括英雄
				// Every occupied index from 0 through MAX_SLOT_COUNT is cast straight to
				// CreatureCard, so these indices must only ever hold creatures.
				CreatureCard card = (CreatureCard)m_BattleZone.GetCardByIndex (slot);
				if (card != null) {
					card.OnTurnBegin (activeFighter);
				}
			}
			// Graveyard cards are checked by card data type before the cast, so only creatures get
			// the turn-begin call; every graveyard entry must be non-null.
			for (int i = 0; i < m_GraveyardZone.GetCardCount (); ++i) {
				Card card = m_GraveyardZone.GetCardByIndex (i);
				if (card.GetCardData ().GetType () == ECardType.Creature) {
					((CreatureCard)card).OnTurnBegin (activeFighter);
				}
			}
		}
		public void RefreshCardSleepEffect() {
			// The slot loop runs only when the battle list has at least MAX_SLOT_COUNT entries. A
			// card counts as sleeping when its transform has a child named after the
			// can't-attack-first-turn effect instance, and hiding it is queued as a card action.
			if (m_BattleZone.m_Cards != null && m_BattleZone.m_Cards.Count >= CardZone.MAX_SLOT_COUNT) {
				for (int slot = 0; slot < CardZone.MAX_SLOT_COUNT; ++slot) {
					Card card = m_BattleZone.m_Cards [slot];
					if (card != null) {
						string particleName = ParticleSystemMgr.GetEffectInstanceName (card.GetTransform(), ParticleConfig.ParticleType_CantAttackFirstTurn);
						if (card.GetTransform ().Find (particleName) != null) {
							card.PushAction (CardAction.CreateShowSleepEffect (false));
						}
					}
				}
			}
			if (m_HeroCard != null) {
				string particleName = ParticleSystemMgr.GetEffectInstanceName (m_HeroCard.GetTransform(), ParticleConfig.ParticleType_CantAttackFirstTurn);
				if (m_HeroCard.GetTransform().Find(particleName) != null) {
					m_HeroCard.PushAction(CardAction.CreateShowSleepEffect(false));
				}
			}
		}

		public bool CanXiulian() {
			return FightUtil.CanTomana (this);
		}

		/// <summary>
		/// Walks every entry of the battle zone list, not just the first MAX_SLOT_COUNT, skipping
		/// empty slots and non-creature cards.
		/// </summary>
		public void RefreshCardSpecialAbilityEffect() {
			foreach (Card card in m_BattleZone.m_Cards) {
				if (card != null) {
					CreatureCard creatureCard = card.ToCreatureCard ();
					if (creatureCard != null) {
						creatureCard.RefreshSpecialAbilityEffect ();
					}
				}
			}
		}

		//是否有可以使用的牌、再决定阶段是否Pass
		public bool HaveCanUseCardOrActiveSkill() {
			// Order matters: if putting a card to mana is allowed and the hand holds any card,
			// that counts as a play even for a hidden hand. A hidden hand then ends the check with
			// false, so neither its cards nor its active skills are examined.
			if (CanXiulian() && m_HandZone.GetCardCount() > 0)
				return true;
			//敌方手牌不可见
			if (m_HandZone.m_IsLocalFighterCanSee == false)
				return false;
			//手牌
			for (int i = 0; i < m_HandZone.m_Cards.Count; ++i) {
				Card card = m_HandZone.m_Cards [i];
				if (card != null) {
					if (FightUtil.CanUseHandCard (m_Scene, m_HandZone.m_Fighter, card, false, false)) {
						return true;
					}
				}
			}
			//英雄技能
			foreach (Card card in m_BattleZone.m_Cards) {
				if (card != null) {
					CreatureCard creatureCard = card.ToCreatureCard ();
					if (creatureCard != null) {
						int n = creatureCard.GetActiveSkillCount ();
						for (int i = 0; i < n; ++i) {
							GetSkillData skillData = creatureCard.m_GetActiveSkills [i];
							if (SkillSelectPanel.CanUseActiveSkill (creatureCard, skillData, false)) {
								return true;
							}
						}
					}
				}
			}
			return false;
		}
	}
}
