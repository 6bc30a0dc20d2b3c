/*
 * Decides whether a fighter may play a hand card, use magic, equip a weapon or put a card to mana,
 * and gathers the choices a skill needs before it is used. ArgChecker fills an ArgCheckerArgs with
 * one entry per required selection and checks active conditions such as mana, life and discards.
 * Once a target is known, it checks mana again. FightUtil combines these: CanUseHandCard gates on
 * scene state, then on mana, slots, equip targets or CanUseMagicCard, which relies on
 * IsSkillHasValidTarget and the second mana check. SkillPacketInfo decodes a skill or
 * special-ability update read from a packet, and several checks briefly change shared option
 * objects or the static CardUtil target flag before restoring them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameDll
{
    //检查参数帮助类
    public class ArgCheckerArgs
    {
        //技能数据
        public SkillData m_SkillData;
        //技能索引号
        public int m_SkillIndex;
        //技能效果索引值
        public int m_CurrentSkillEffectIndex;
        //消耗的法力值
        public int m_ManaCost;
        //消耗的英雄生命值
        public int m_FighterLifeCost;
        //技能参数
        public List<int> m_SkillArgs;
        //选项数据类型
        public List<EOptionType> m_OptionTypes;
        //选项数据
        public List<System.Object> m_Options;
        //SkillEffectData
        public List<SkillEffectData> m_SkillEffectDatas;
        //所选目标列表
        public List<Card> m_TargetCards;
        //需要丢弃的卡牌数量
        public int m_NeedDiscardCardCount;
        //需要丢弃的卡牌数量
        public Number m_NeedDiscardCardNumber;
        //需要丢弃描述
        public CardOption m_DiscardCardOption;
        //已经被丢弃的卡牌列表
        public HashSet<Card> m_DiscardCards;



        /// <summary>
        /// The constructor leaves every list null, so Init must run before any list is used;
        /// otherwise IsNeedSetSkillArg and IsInDiscardCards throw on a null list.
        /// </summary>
        public ArgCheckerArgs()
        { }

        /// <summary>
        /// Resets the holder for a new skill use by replacing each collection with a fresh empty
        /// one, so entries from an earlier use never carry over. m_SkillArgs, m_OptionTypes,
        /// m_Options and m_SkillEffectDatas are parallel lists that PrepareSkillArgs appends to
        /// together, so index i in each describes the same selection.
        /// </summary>
        public void Init()
        {
            m_SkillData = null;
            m_SkillIndex = 0;
            m_CurrentSkillEffectIndex = 0;
            m_ManaCost = 0;
            m_FighterLifeCost = 0;
            m_SkillArgs = new List<int>();
            m_OptionTypes = new List<EOptionType>();
            m_Options = new List<object>();
            m_SkillEffectDatas = new List<SkillEffectData>();
            m_TargetCards = new List<Card>();
            m_NeedDiscardCardCount = 0;
            m_NeedDiscardCardNumber = null;
            m_DiscardCards = new HashSet<Card>();
        }

        //是否需要设置参数
        public  bool IsNeedSetSkillArg()
        {
            // Returns true as soon as any entry is zero or positive, and false for an empty list.
            // PrepareSkillArgs adds every entry as 0, so right after it this is true whenever at
            // least one selection was recorded.
            for (int i = 0; i < m_SkillArgs.Count; ++i)
            {
                if (m_SkillArgs[i] >= 0)
                {
                    return true;
                }
            }
            return false;
        }

        //是否在丢弃卡牌列表
        public bool IsInDiscardCards(Card targetCard)
        {
            // Membership uses the HashSet's equality for Card, so a card is held once even if it
            // is added twice.
            return m_DiscardCards.Contains(targetCard);
        }

    }


    /// <summary>
    /// Static checks that run before and after target selection. PrepareSkillArgs and
    /// PrepareActiveConditionArgs fill an ArgCheckerArgs, and the CheckActiveConditionArgsAgain
    /// pair rechecks mana once a target card is known.
    /// </summary>
    public class ArgChecker
    {
        //准备技能需要选择的参数
        public static bool PrepareSkillArgs(Fighter caster, Card card, SkillData skillData, ArgCheckerArgs checkerArgs)
        {
            // A skill with no effects has nothing to select, so it is rejected before m_SkillData
            // is set.
            if (skillData.m_SkillEffectCount == 0) {
                return false;
            }
            checkerArgs.m_SkillData = skillData;
            // Walks every argument of every effect in order and records only the arguments that
            // need the player to choose. Each record appends one item to all four parallel lists,
            // with the arg starting at 0. A false return caused by a null option leaves any
            // entries already added in place.
            for (int i = 0; i < skillData.m_SkillEffectCount; ++i) {
                SkillEffectData effectData = skillData.m_SkillEffects[i];
                for (int j = 0; j < effectData.GetArgCount(); ++j) {
                    EOptionType optionType = effectData.GetOptionType(j);
                    if (optionType == EOptionType.Fighter) {
                        // Only a fighter argument whose raw value is 10 is recorded; any other
                        // fighter argument is fixed and needs no choice.
                        if ((int)effectData.GetArg(j) == 10) { // 攻击英雄
                            checkerArgs.m_SkillArgs.Add(0);
                            checkerArgs.m_OptionTypes.Add(EOptionType.Fighter);
                            checkerArgs.m_Options.Add(null);
                            checkerArgs.m_SkillEffectDatas.Add(effectData);
                        }
                    } else if (optionType == EOptionType.Card) {
                        CardOption option = effectData.GetCardOption(j);
                        if (option == null) {
                            return false;
                        }
                        // A card option that targets a card is recorded as a card choice carrying
                        // the option. One that targets a fighter instead is recorded as a fighter
                        // choice with a null option. When both are set, the card target takes
                        // precedence.
                        if (option.m_CardOption == ECardOption.Target) {
                            checkerArgs.m_SkillArgs.Add(0);
                            checkerArgs.m_OptionTypes.Add(EOptionType.Card);
                            checkerArgs.m_Options.Add(option);
                            checkerArgs.m_SkillEffectDatas.Add(effectData);
                        } else if (option.m_FighterOption == EFighterOption.Target) {
                            checkerArgs.m_SkillArgs.Add(0);
                            checkerArgs.m_OptionTypes.Add(EOptionType.Fighter);
                            checkerArgs.m_Options.Add(null);
                            checkerArgs.m_SkillEffectDatas.Add(effectData);
                        }
                    } else if (optionType == EOptionType.Slot) {
                        SlotOption option = effectData.GetSlotOption(j);
                        if (option == null) {
                            return false;
                        }
                        // Only a slot option marked Target becomes a slot choice, carrying the
                        // option so the later selection knows which slots qualify.
                        if (option.m_SlotOption == ESlotOption.Target) {
                            checkerArgs.m_SkillArgs.Add(0);
                            checkerArgs.m_OptionTypes.Add(EOptionType.Slot);
                            checkerArgs.m_Options.Add(option);
                            checkerArgs.m_SkillEffectDatas.Add(effectData);
                        }
                    }
                }
            }
            return true;
        }

        //准备主动条件参数
        public static bool PrepareActiveConditionArgs(Fighter caster, Card card, Condition[] activeConditions, ArgCheckerArgs checkerArgs, bool needLog = true)
        {
            // With no active conditions nothing can fail, so the card is usable.
            if (activeConditions == null || activeConditions.Length == 0) {
                return true;
            }
            // Conditions are checked in order and the first failure returns false. Only discard
            // conditions with a Target option write into checkerArgs, so a later failing condition
            // can leave those fields set.
            for (int i = 0; i < activeConditions.Length; ++i) {
                Condition condition = activeConditions[i];
                if (condition.m_ConditionType == (int)(EConditionType.IsNeedMana)) {
                    Number number = condition.GetNumber(0);
                    if (number == null) {
                        return false;
                    }
                    // The required amount is evaluated for this caster and card, so a cost that
                    // depends on game state is compared against current mana. Equal mana passes;
                    // for example, a cost of 3 with 3 mana is allowed.
                    if (NumberUtil.GetInstance().GetValue(number, caster, card) > caster.m_Mana) {
                        if (needLog) {
                            LogUtil.LogWarning("使用条件检查失败:法力不足");
                            Scene.ShowTipsText("NoMana");
                        }
                        return false;
                    }
                } else if (condition.m_ConditionType == (int)(EConditionType.IsNeedLife)) {
                    // A life cost needs a creature card that is on the battlefield. Any other card
                    // or zone fails without a log or tip.
                    CreatureCard creatureCard = card.ToCreatureCard();
                    if (creatureCard == null) {
                        return false;
                    }
                    if (creatureCard.GetCardZone().m_CardZoneType != ECardZone.Battle) {
                        return false;
                    }
                    Number number = condition.GetNumber(0);
                    if (number == null) {
                        return false;
                    }
                    if (NumberUtil.GetInstance().GetValue(number, caster, card) > creatureCard.GetLife()) {
                        if (needLog) {
                            LogUtil.LogWarning("使用条件检查失败:血不足");
                            Scene.ShowTipsText("Tips_HpNotEnough");
                        }
                        return false;
                    }
                } else if (condition.m_ConditionType == (int)(EConditionType.IsNeedDiscardCard)) {
                    // The condition's first parameter is the discard count and its second is the
                    // option describing which cards may be discarded; if either is missing, the
                    // check fails.
                    Number number = condition.GetNumber(0);
                    CardOption cardOption = condition.GetCardOption(1);
                    if (number == null || cardOption == null) {
                        return false;
                    }
                    if (cardOption.m_CardOption == ECardOption.Target) {
                        // Stores the count both as the Number and as its current value, along with
                        // the option, so the later discard selection can use them.
                        checkerArgs.m_NeedDiscardCardNumber = number;
                        checkerArgs.m_NeedDiscardCardCount = NumberUtil.GetInstance().GetValue(number, caster, card);
                        checkerArgs.m_DiscardCardOption = cardOption;
                        List<Card> cardList = new List<Card>();
                        // The shared option is switched to All only for this enumeration, so every
                        // matching card is listed rather than only a chosen target. It is then put
                        // back; without the restore, the option would keep All for every later use
                        // of this condition.
                        ECardOption oldCardOption = cardOption.m_CardOption;
                        cardOption.m_CardOption = ECardOption.All;
                        CardUtil.GetCardInner(caster, card, cardOption, null, null, ref cardList);
                        cardOption.m_CardOption = oldCardOption;
                        // Fails when there are fewer candidates than required; for example, 2
                        // needed with 1 candidate fails, while exactly 2 candidates pass.
                        if (cardList.Count < checkerArgs.m_NeedDiscardCardCount) {
                            if (needLog) {
                                LogUtil.LogWarning("使用条件检查失败:牺牲或弃卡数量不够");
                                Scene.ShowTipsText("Tips_DiscardNotEnough");
                            }
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        //选择目标后再次检查主动条件
        public static bool CheckActiveConditionArgsAgain(Fighter caster, CreatureCard card, ActiveSkillData skillData, ArgCheckerArgs checkerArgs)
        {
            // Only active skills are rechecked; any other skill type is rejected.
            if (skillData.m_SkillType != ESkillType.Active) {
                return false;
            }
            int extraManaCost = 0;
            Card targetCard = null;
            // Only the first chosen target is passed on. An empty or null target list passes null,
            // which fails any mana condition that depends on a target's level.
            if (checkerArgs.m_TargetCards != null && checkerArgs.m_TargetCards.Count > 0) {
                targetCard = checkerArgs.m_TargetCards[0];
            }
            // The extra mana cost is computed but not handed back from here; only pass or fail
            // reaches the caller.
            if (!CheckActiveConditionArgsAgain_Inner(caster, card, skillData.m_ActiveConditions, targetCard, ref extraManaCost)) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Rechecks mana conditions whose amount is a targeted card's level, which cannot be known
        /// before a target is chosen. Other condition types and other number types pass unchanged.
        /// extraManaCost is written only when such a condition is found, so callers start it at 0;
        /// with several such conditions, the last one wins.
        /// </summary>
        public static bool CheckActiveConditionArgsAgain_Inner(Fighter caster, Card card, Condition[] activeConditions, Card targetCard, ref int extraManaCost)
        {
            if (activeConditions == null || activeConditions.Length == 0) {
                return true;
            }
            for (int i = 0; i < activeConditions.Length; ++i) {
                Condition condition = activeConditions[i];
                if (condition.m_ConditionType == (int)(EConditionType.IsNeedMana)) {
                    Number number = condition.GetNumber(0);
                    if (number == null) {
                        return false;
                    }
                    if (number.m_NumberType == ENumberType.CardLevel) {
                        CardOption option = number.GetCardOption(0);
                        if (option == null) {
                            return false;
                        }
                        if (option.m_CardOption == ECardOption.Target || option.m_CardOption == ECardOption.TargetCard1) {
                            if (targetCard == null) {
                                return false;
                            }
                            // The cost starts from the target's base level value, not from a value
                            // evaluated through NumberUtil.
                            int mana = targetCard.GetCardData().GetLevel().m_Value;
                            // A nonzero multiplier applies (level + Addition1) * Multiply +
                            // Addition2 and rounds by the number's rounding type. For example,
                            // level 3 with Addition1 1, Multiply 2 and Addition2 0 gives 8. A zero
                            // multiplier keeps the raw level.
                            if (number.m_Multiply != 0f) {
                                mana = NumberUtil.ToInt((mana + number.m_Addition1) * number.m_Multiply + number.m_Addition2, (ENumberRoundingType)number.m_NumberRoundingType);
                            }
                            // Only the level cost is compared with current mana here;
                            // CanUseMagicCard adds the card's own cost to extraManaCost
                            // separately.
                            if (mana > caster.m_Mana) {
                                return false;
                            }
                            extraManaCost = mana;
                        }
                    }
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Holds one decoded skill-effect or special-ability update. Object references are resolved
    /// from the scene and card data right after the ids are read.
    /// </summary>
    public class SkillPacketInfo
    {
        public EDataUpdateType m_DataUpdateType;
        public UInt32 m_ResolveSerialId;
        public UInt32 m_CasterCardSerialId;
        public UInt16 m_SkillSourceCardId;
        public ESkillType m_SkillType;
        public int m_SkillIndex;
        public int m_SkillEffectIndex;

        public Fighter m_Caster;
        public Card m_CasterCard;
        public CardData m_SkillSourceCard;
     
        public SkillData m_SkillData;
        public SkillEffectData m_SkillEffectData;

        public ESpecialAbilityType m_SpecialAbilityType;

        /// <summary>
        /// Reads fields in a fixed order and type that must match how the packet was written; a
        /// change in order or size misreads every later field. For update types other than the two
        /// handled here, only the type itself is consumed.
        /// </summary>
        public SkillPacketInfo(Scene scene, Packet packet)
        {
            m_DataUpdateType = (EDataUpdateType)packet.ReadUInt16();
            if(m_DataUpdateType == EDataUpdateType.SkillEffect)
            {
                m_ResolveSerialId = packet.ReadUint();
                // The caster fighter index sits between the resolve serial and the caster card
                // serial, and is used only to look up m_Caster.
                UInt16 casterFighterIndex = packet.ReadUInt16();
                m_CasterCardSerialId = packet.ReadUint();
                m_SkillSourceCardId = packet.ReadUInt16();
                m_SkillType = (ESkillType)packet.ReadUInt16();
                m_SkillIndex = packet.ReadInt();
                m_SkillEffectIndex = packet.ReadInt();

                m_Caster = scene.GetFighterByIndex(casterFighterIndex);
                m_CasterCard = scene.GetCardBySerialId(m_CasterCardSerialId);
                m_SkillSourceCard = CardDataMgr.GetInstance().GetCardData(m_SkillSourceCardId);

                // An unknown source card or skill stops decoding after the ids are read, leaving
                // m_SkillData and m_SkillEffectData null, so users of this object check them.
                if (m_SkillSourceCard == null)
                {
                    LogUtil.LogFormat("SkillPacketInfo.ParseStream m_SkillSourceCard == null");
                    return;
                }
                m_SkillData = m_SkillSourceCard.GetSkillData(m_SkillType, m_SkillIndex);
                if (m_SkillData == null)
                {
                    LogUtil.LogFormat("SkillPacketInfo.ParseStream skillData == null");
                    return;
                }

                // An out-of-range effect index, including a negative one, leaves m_SkillEffectData
                // null instead of throwing.
                if (m_SkillEffectIndex >= 0 && m_SkillEffectIndex < m_SkillData.m_SkillEffectCount)
                {
                    m_SkillEffectData = m_SkillData.m_SkillEffects[m_SkillEffectIndex];
                }
            }
            else if(m_DataUpdateType == EDataUpdateType.TriggerSpecialAbility)
            {
                m_ResolveSerialId = packet.ReadUint();

                UInt16 casterFighterIndex = packet.ReadUInt16();
                m_CasterCardSerialId = packet.ReadUint();
                // The ability type is read with ReadUint here, not with ReadUInt16 as the skill
                // type is in the other branch.
                m_SpecialAbilityType = (ESpecialAbilityType)packet.ReadUint();

                m_Caster = scene.GetFighterByIndex(casterFighterIndex);
                m_CasterCard = scene.GetCardBySerialId(m_CasterCardSerialId);
            }
        }
    }

    /// <summary>
    /// Static rule checks for playing cards. Most return true when the action is allowed;
    /// CheckCantUseCardInOpponentTurn returns true when its restriction applies.
    /// </summary>
    public class FightUtil
    {
        public FightUtil()
        { }
        /// <summary>
        /// Returns false only when the target is an unsilenced creature on the battlefield that has
        /// not lost CantBeTarget and holds an active CantBeTarget ability whose option matches the
        /// acting card. Every other case returns true, including non-creature targets.
        /// </summary>
        public static bool IsCardCanBeTarget(Fighter caster, Card card, Card targetCard, SkillEffectData skillEffectData = null)
        {
            CreatureCard creatureCard = targetCard.ToCreatureCard();
            if (creatureCard == null)
            {
                return true;
            }

            if (creatureCard.GetCardZone().GetCardZoneType() != ECardZone.Battle)
            {
                return true;
            }

            if (creatureCard.IsSilence())
            {
                return true;
            }
            // A CantBeTarget entry among lost abilities cancels the protection outright, before
            // gained abilities are looked at.
            if (creatureCard.m_LostSpecialAbilitys != null) {
				for (int i = 0; i < creatureCard.m_LostSpecialAbilitys.Count; ++i) {
					if (creatureCard.m_LostSpecialAbilitys [i].m_Value == (int)ESpecialAbilityType.CantBeTarget) {
						return true;
					}
				}
			}

            if (creatureCard.m_GetSpecialAbilitys != null) {
				for (int i = 0; i < creatureCard.m_GetSpecialAbilitys.Count; ++i) {
					if (creatureCard.m_GetSpecialAbilitys [i].m_SpecialAbility.m_SpecialAbilityType == ESpecialAbilityType.CantBeTarget) {
						// A gained ability with no conditions is always active; otherwise its
						// conditions are checked from the creature's controller's side. An ability
						// with no card option is skipped rather than blocking.
						if (creatureCard.m_GetSpecialAbilitys [i].m_SpecialAbility.m_ConditionCount <= 0
							|| ConditionUtil.GetInstance ().CheckCondition (creatureCard.m_Controler, creatureCard, creatureCard.m_GetSpecialAbilitys [i].m_SpecialAbility.m_Conditions)) {
							CardOption option = creatureCard.m_GetSpecialAbilitys [i].m_SpecialAbility.GetCardOption (0);
							if (option == null) {
								continue;
							}
							// The static target flag is state shared with CardUtil. It is cleared
							// for this matching test and restored on both the match and the
							// no-match path, so the caller's setting survives.
							bool oldCheckFlag = CardUtil.s_CheckCardFlag_CanBeTarget;
							CardUtil.s_CheckCardFlag_CanBeTarget = false;
							// The option is matched with the target's controller and the target as
							// the ability's owner, and the acting card as the card being tested,
							// so the option describes which cards the protection blocks.
							if (CardUtil.IsValidCard (targetCard.m_Controler, targetCard, card, option, skillEffectData)) {
								CardUtil.s_CheckCardFlag_CanBeTarget = oldCheckFlag;
								return false;
							}
							CardUtil.s_CheckCardFlag_CanBeTarget = oldCheckFlag;
						}
					}
				}
			}

            return true;
        }

        /// <summary>
        /// Returns true when the caster's hero has an active CantUseCardInOpponentTurn ability
        /// whose option matches useCard. Silence or losing that ability lifts the restriction, and
        /// an ability without an option is ignored.
        /// </summary>
        public static bool CheckCantUseCardInOpponentTurn(Fighter caster, Card useCard)
        {
            CreatureCard creatureCard = caster.GetHeroCard();
			if (creatureCard.IsSilence()) {
				return false;
			}
			if (creatureCard.m_LostSpecialAbilitys != null) {
				for (int i = 0; i < creatureCard.m_LostSpecialAbilitys.Count; ++i) {
					if (creatureCard.m_LostSpecialAbilitys [i].m_Value == (int)ESpecialAbilityType.CantUseCardInOpponentTurn) {
						return false;
					}
				}
			}
			if (creatureCard.m_GetSpecialAbilitys != null) {
				for (int i = 0; i < creatureCard.m_GetSpecialAbilitys.Count; ++i) {
					SpecialAbility sa = creatureCard.m_GetSpecialAbilitys[i].m_SpecialAbility;
					if (sa.m_SpecialAbilityType == ESpecialAbilityType.CantUseCardInOpponentTurn) {
						if (sa.m_ConditionCount <= 0
							|| ConditionUtil.GetInstance ().CheckCondition (caster, creatureCard, sa.m_Conditions)) {
							CardOption option = sa.GetCardOption (0);
							if (option == null) {
								continue;
							}
							if (CardUtil.IsValidCard (caster, creatureCard, useCard, option)) {
								return true;
							}
						}
					}
				}
			}
			return false;
        }

        /// <summary>
        /// Checks a single creature: it must be on the battlefield, a creature weapon needs a
        /// Creature-type target, a hero weapon needs the caster's own hero, and there must be room
        /// for one more weapon. Weapon types other than these two skip the type rule.
        /// </summary>
        public static bool CanEquip(Fighter caster, Card weaponCard, CreatureCard targetCreature)
        {
            if (targetCreature.GetCardZone().m_CardZoneType != ECardZone.Battle) {
                return false;
            }
            if (weaponCard.GetCardData().GetType() == ECardType.CreatureWeapon) {
                if (targetCreature.GetCardData().GetType() != ECardType.Creature) {
                    return false;
                }
			} else if (weaponCard.GetCardData().GetType() == ECardType.HeroWeapon) {
				if (targetCreature != caster.m_HeroCard) {
					return false;
				}
			}
            // Adding this weapon must not exceed the maximum; for example, a maximum of 1 with 1
            // already equipped gives 2 > 1 and fails.
            if (targetCreature.GetWeaponCount() + 1 > targetCreature.GetMaxWeaponCount()) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Scans the caster's battle zone first and then the opponent's, over slot indices 0
        /// through MAX_SLOT_COUNT, and returns at the first creature that can take the weapon.
        /// Empty slots are skipped.
        /// </summary>
        public static bool HasCanEquipTarget(Fighter caster, Card weaponCard)
        {
            for (int i = 0; i < 2; ++i) {
                Fighter temp = i == 0 ? caster : caster.GetOpponent();
                for (int j = 0; j <= CardZone.MAX_SLOT_COUNT; ++j) {
                    CreatureCard card = (CreatureCard)temp.m_BattleZone.GetCardByIndex(j);
                    if (card == null) {
                        continue;
                    }
                    if (CanEquip(caster, weaponCard, card)) {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Does the same scan as HasCanEquipTarget but collects every match. It appends to the
        /// caller's list without clearing it, so the caller supplies an empty list for a fresh
        /// result.
        /// </summary>
        public static void GetCanEquipCreatureCards(Fighter caster, Card weaponCard, List<Card> canEquipCreatures)
        {
            for (int i = 0; i < 2; ++i) {
                Fighter temp = i == 0 ? caster : caster.GetOpponent();
                for (int j = 0; j <= CardZone.MAX_SLOT_COUNT; ++j) {
                    CreatureCard card = (CreatureCard)temp.m_BattleZone.GetCardByIndex(j);
                    if (card == null) {
                        continue;
                    }
                    if (CanEquip(caster, weaponCard, card)) {
                        canEquipCreatures.Add(card);
                    }
                }
            }
        }

        /// <summary>
        /// Applies gates in order and returns at the first failure: watch mode, priority, scene
        /// state, turn and stack for non-instant cards, forced operation, hero, the one-color rule
        /// and mana, then a rule for the card type. showTip only controls whether a tip is shown
        /// for some failures; the result is the same either way.
        /// </summary>
        public static bool CanUseHandCard(Scene scene, Fighter caster, Card handCard, bool isWatchTips = false, bool showTip = false)
        {
            Scene srcScene = scene;
            // In watch mode the check fails unless isWatchTips asks for the result anyway.
            if (scene.m_IsWatchMode && !isWatchTips) {
                return false;
            }
            Fighter srcFighter = caster;
            if (srcScene.m_PriorityFighterIndex != srcFighter.m_FighterIndex) {
                return false;
            }
            if (srcScene.m_SceneState != ESceneState.Action) {
                return false;
            }
            // Instant magic may be used whenever the caster has priority. Every other card also
            // needs the caster's own turn and an empty stack.
            if (handCard.GetCardData().GetType() != ECardType.InstantMagic) {
                if (srcScene.m_ActiveFighterIndex != srcFighter.m_FighterIndex || srcScene.m_PriorityFighterIndex != srcFighter.m_FighterIndex
                    || srcScene.m_StackZone.GetCardCount() > 0) {
                    return false;
                }
            }
            if (srcScene.m_SetSkillArgs.IsForceOperate()) {
                return false;
            }
            CreatureCard hero = caster.GetHeroCard();
            if (hero == null) {
                return false;
            }
            // With OnlyOneColorOneTurn on the hero, a card whose color differs from the last one
            // used this turn is refused. While the recorded color is None, the rule blocks
            // nothing.
            if (caster.GetHeroCard().HasSpecialAbility(ESpecialAbilityType.OnlyOneColorOneTurn) &&
                caster.m_LastUseCardColorThisTurn != ECardColor.None &&
                handCard.GetCardData().GetColor() != caster.m_LastUseCardColorThisTurn) {
                if (showTip) {
                    Scene.ShowTipsText("Tips_OnlyOneColor");
                }
                return false;
            }
            // The card's level is evaluated as its mana cost for this caster and card, and a cost
            // equal to current mana is allowed.
            int mana = NumberUtil.GetInstance().GetValue(handCard.GetCardData().GetLevel(), caster, handCard);
            if (mana > srcFighter.m_Mana) {
                if (showTip) {
                    Scene.ShowTipsText("NoMana");
                }
                return false;
            }
            if (handCard.GetCardData().GetType() == ECardType.Creature) {
                bool found = false;
                // A creature with CanToOpponentSlot may be placed on either side, so one empty
                // slot in either battle zone is enough. Otherwise an empty slot on the caster's
                // own side is needed.
                if (handCard.GetCardData().HasSpecialAbility(ESpecialAbilityType.CanToOpponentSlot)) {
                    for (int i = 0; i < 2; ++i) {
                        int emptySlotNum = (i == 0 ? srcFighter.m_BattleZone : srcFighter.GetOpponent().m_BattleZone).GetEmptySlotNum();
                        if (emptySlotNum > 0) {
                            found = true;
                            break;
                        }
                    }
                } else {
                    if (srcFighter.m_BattleZone.GetEmptySlotNum() > 0) {
                        found = true;
                    }
                }
                if (!found) {
                    if (showTip) {
                        Scene.ShowTipsText("NoSlot");
                    }
                    return false;
                }
            } else if (handCard.GetCardData().GetType() == ECardType.CreatureWeapon) {
                // A creature weapon needs at least one creature, on either fighter's side, that
                // can both equip the weapon and be targeted by it. The loops stop at the first
                // such creature.
                int canEquipCount = 0;
                for (int i = 0; i < 2; ++i) {
                    for (int j = 0; j <= CardZone.MAX_SLOT_COUNT; ++j) {
                        Card card = srcScene.GetFighterByIndex(i).m_BattleZone.GetCardByIndex(j);
                        if (card == null || !CanEquip(srcFighter, handCard, (CreatureCard)card) || !IsCardCanBeTarget(srcFighter, handCard, card, null)) {
                            continue;
                        }
                        canEquipCount++;
                        break;
                    }
                    if (canEquipCount > 0) {
                        break;
                    }
                }
                if (canEquipCount == 0) {
                    return false;
                }
            } else if (handCard.GetCardData().GetType() == ECardType.HeroWeapon) {
                // When the hero card is present, it must accept the weapon and be targetable; when
                // it is null, this branch refuses nothing.
                Card card = srcScene.GetLocalFighter().m_HeroCard;
                if (card != null) {
                    if (!CanEquip(srcFighter, handCard, (CreatureCard)card)) {
                        return false;
                    }
                    if (!IsCardCanBeTarget(srcFighter, handCard, card, null)) {
                        return false;
                    }
                }
            } else if (handCard.GetCardData().IsMagic() && !CanUseMagicCard(srcFighter, handCard)){
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true if any instant magic card in hand is usable. When the local fighter cannot
        /// see this hand, the result is false without scanning.
        /// </summary>
        public static bool CanUseInstantCard(Fighter caster)
        {
            if (!caster.m_HandZone.m_IsLocalFighterCanSee) {
                return false;
            }
            for (int i = 0; i < caster.m_HandZone.GetCardCount(); ++i) {
                Card card = caster.m_HandZone.GetCardByIndex(i);
                if (card.GetCardData().GetType() != ECardType.InstantMagic) {
                    continue;
                }
                if (CanUseMagicCard(caster, card)) {
                    return true;
                }
            }
            return false;
        }

        public static bool CanUseMagicCard(Fighter caster, Card casterCard)
        {
            // The level is evaluated once as the base cost and reused below in the total with any
            // target-dependent extra cost.
            int cost  = NumberUtil.GetInstance().GetValue(casterCard.GetCardData().GetLevel(), caster, casterCard);
            if (cost > caster.m_Mana) {
                return false;
            }
            // A magic card with no magic skills can never be used.
            if (casterCard.GetCardData().m_MagicSkillCount == 0) {
                return false;
            }
            for (int i = 0; i < casterCard.GetCardData().m_MagicSkillCount; ++i) {
                MagicSkillData skillData = casterCard.GetCardData().m_MagicSkills[i];
                // Each skill whose use conditions pass, or which has none, is tried, and the card
                // is usable if any one skill works.
                if(skillData.m_UseConditionCount <= 0
                    || ConditionUtil.GetInstance().CheckCondition(caster, casterCard, skillData.m_UseConditions)) {
                    // A fresh list for each skill keeps one skill's targets from counting for
                    // another.
                    List<Card> targetCards = new List<Card>();
                    if (IsSkillHasValidTarget(caster, casterCard, skillData, targetCards)) {

					// 检查技能写的参数, 包括抉择里的主动条件参数
						foreach (var targetCard in targetCards) {
							int extraManaCost = 0;
							// A target counts only if its level-based extra cost plus the base
							// cost fits current mana. For example, mana 5 with base 2 and extra 4
							// gives 6, so that target is rejected, while a target with extra 3
							// makes the card usable.
							if (ArgChecker.CheckActiveConditionArgsAgain_Inner (caster, casterCard, skillData.m_ActiveConditions, targetCard, ref extraManaCost)) {
								if (extraManaCost + cost <= caster.m_Mana) {
									return true;
								}
							}
						}
						// A skill that collected no target candidates has no target-dependent cost
						// to check, so passing IsSkillHasValidTarget is enough.
						if (targetCards.Count == 0) {
							return true;
						}
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns false when any effect argument that asks for a card or slot target has no
        /// candidate. Targeted card candidates are appended to cardList across all effects, and
        /// CanUseMagicCard then rechecks them for cost.
        /// </summary>
        public static bool IsSkillHasValidTarget(Fighter caster, Card casterCard, SkillData skillData, List<Card> cardList)
        {
            for (int i = 0; i < skillData.m_SkillEffectCount; ++i) {
                SkillEffectData effectData = skillData.m_SkillEffects[i];
                for (int j = 0; j < effectData.GetArgCount(); ++j) {
                    EOptionType optionType = effectData.GetOptionType(j);
                    if (optionType == EOptionType.Card) {
                        CardOption option = effectData.GetCardOption(j);
                        if (option == null) {
                            return false;
                        }
                        if (option.m_CardOption == ECardOption.Target) {
                            // The list size before the search is kept, so only cards added for
                            // this argument count and cards listed by earlier arguments do not; a
                            // search that adds nothing fails the skill.
                            int canChooseCount = cardList.Count;
                            // The shared option is switched to All to list every candidate, with
                            // the static target flag turned on only for this search. Afterward the
                            // option is put back to Target, and the flag is left false rather than
                            // restored to its earlier value.
                            option.m_CardOption = ECardOption.All;
                            CardUtil.s_CheckCardFlag_CanBeTarget = true;
                            CardUtil.GetCardInner(caster, casterCard, option, effectData, null, ref cardList);
                            CardUtil.s_CheckCardFlag_CanBeTarget = false;
                            option.m_CardOption = ECardOption.Target;
                            if (cardList.Count <= canChooseCount) {
                                return false;
                            }
                        }
                    } else if(optionType == EOptionType.Slot) {
                        SlotOption option = effectData.GetSlotOption(j);
                        if (option == null) {
                            return false;
                        }
                        if (option.m_SlotOption == ESlotOption.Target) {
                            // Slot targets are found by listing the option's slots with its mode
                            // set to None, dropping occupied slots, and then restoring Target. If
                            // no empty slot remains, there is no valid target.
                            option.m_SlotOption = ESlotOption.None;
                            List<int> targetSlots = new List<int>();
                            SlotUtil.GetSlots(caster, casterCard, option, effectData, null, ref targetSlots);
                            SlotUtil.RemoveUnEmptySlot(caster.GetScene(), targetSlots);
                            option.m_SlotOption = ESlotOption.Target;
                            if (targetSlots.Count == 0) {
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Reports whether using the skill needs a choice on the battlefield or stack, of a
        /// fighter, or of a slot. The scan ends at the first argument that decides it: a
        /// card-target option in any other zone returns false at once without looking at later
        /// arguments, and so does a null option.
        /// </summary>
        public static bool IsSkillNeedSelectBattleOrStackTarget(Fighter caster, Card casterCard, SkillData skillData)
        {
            for (int i = 0; i < skillData.m_SkillEffectCount; ++i) {
                SkillEffectData effectData = skillData.m_SkillEffects[i];
                for (int j = 0; j < effectData.GetArgCount(); ++j) {
                    EOptionType optionType = effectData.GetOptionType(j);
                    if (optionType == EOptionType.Fighter) {
                        if((int)effectData.GetArg(j) == 10) { // 攻击英雄
                            return true;
                        }

                    }else if (optionType == EOptionType.Card) {
                        CardOption option = effectData.GetCardOption(j);
                        if (option == null) {
                            return false;
                        }
                        if (option.m_CardOption == ECardOption.Target) {
                            // m_CardZone is compared for equality with the Battle and Stack
                            // values, so any value other than exactly one of these two returns
                            // false.
                            if (option.m_CardZone == (uint)ECardZone.Battle
                                || option.m_CardZone == (uint)ECardZone.Stack) {
                                return true;
                            }
                            return false;
                        } else if(option.m_FighterOption == EFighterOption.Target) {
                            return true;
                        }
                    } else if (optionType == EOptionType.Slot) {
                        SlotOption option = effectData.GetSlotOption(j);
                        if (option == null) {
                            return false;
                        }
                        if (option.m_SlotOption == ESlotOption.Target) {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True when an active condition requires discarding cards the player must pick, meaning a
        /// discard condition whose card option is Target. A discard condition missing its number or
        /// option ends the scan with false.
        /// </summary>
        public static bool IsMagicNeedSelectActiveConditionTarget(Fighter caster, Card casterCard, MagicSkillData skillData)
        {
            var activeConditions = skillData.m_ActiveConditions;
            if (activeConditions == null || activeConditions.Length == 0) {
                return false;
            }
            for (int i = 0; i < activeConditions.Length; ++i) {
                var condition = activeConditions [i];
                if (condition.m_ConditionType == (int)(EConditionType.IsNeedDiscardCard)) {
                    Number number = condition.GetNumber(0);
                    CardOption cardOption = condition.GetCardOption(1);
                    if (number == null || cardOption == null) {
                        return false;
                    }
                    if (cardOption.m_CardOption == ECardOption.Target) {
						return true;
						
                    }
                }
            }
            return false;
        }
        

        /// <summary>
        /// Allows putting a card to mana only outside watch mode, in the action state, on the
        /// caster's own turn with priority, with an empty stack and a hero card. XiuLianNoLimit on
        /// the hero allows it regardless; otherwise the result is the inverse of m_HasPutToMana.
        /// </summary>
        public static bool CanTomana(Fighter caster)
        {
            Scene scene = caster.GetScene();
            if(scene.m_IsWatchMode) {
                return false;
            }
            if(scene.m_SceneState != ESceneState.Action) {
                return false;
            }
            if(scene.m_PriorityFighterIndex != caster.GetFighterIndex()) {
                return false;
            }
            if(scene.m_ActiveFighterIndex != caster.GetFighterIndex()) {
                return false;
            }
            if(scene.m_StackZone.GetCardCount() > 0) {
                return false;
            }
            if(caster.GetHeroCard() == null) {
                return false;
            }
            if(caster.GetHeroCard().HasSpecialAbility(ESpecialAbilityType.XiuLianNoLimit)){
                return true;
            }
            return !caster.m_HasPutToMana;
        }
    }
}
