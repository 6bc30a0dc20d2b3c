/*
 * Holds the battle state of a creature or hero card: live power, life, sound type, turn count,
 * lists of abilities, power changes and skills granted or removed by other cards, and weapon
 * slots. ParseStream fills this state from a packet. The getters return the live values only while
 * the card sits in the Battle zone, and fall back to card data elsewhere. Ability queries combine
 * silence, the lost-ability list and per-entry conditions. Equipping and removing a weapon keeps
 * its zone, controller and equip target in step and strips what it granted, OnLeaveBattle wipes
 * the state, and RefreshSpecialAbilityEffect mirrors it onto the card render.
 */
using UnityEngine;
using System.Collections.Generic; 

namespace GameDll
{
	public class CreatureCard : Card
	{
        public int m_Power;
        public int m_Life;
        public int m_InitLife;
        public int m_SndType;
        public int m_TurnCount;  //在场回合数
        /// <summary>
        /// Abilities granted to the card, each carrying a source card, an m_ValueFromType bit field
        /// and optional conditions that are rechecked on every query. The list is null until the
        /// first entry is added.
        /// </summary>
        public List<SpecialAbilityValue> m_GetSpecialAbilitys;
        /// <summary>
        /// An entry whose m_Value equals an ESpecialAbilityType value cancels that ability in
        /// HasSpecialAbility and GetSpecialAbilityArg, even if granted entries of that type exist.
        /// </summary>
        public List<GetValue> m_LostSpecialAbilitys;
        public List<GetValue> m_GetPowers;
        public List<GetSkillData> m_GetActiveSkills;
        public List<GetSkillData> m_GetTriggerSkills; 


        /// <summary>
        /// Slots are indexed from 0, and every loop in this class stops at GetMaxWeaponCount, which
        /// depends on the card type.
        /// </summary>
        public Card[] m_Weapons = new Card[Card.MAX_HERO_WEAPON_COUNT];//英雄或生物的装备

        public CreatureCard() { }
        /// <summary>
        /// With no zone or outside Battle, the live field is ignored and the card data value is
        /// reported; GetLife and GetSndType follow the same rule.
        /// </summary>
        public int GetPower()
        {
            if(GetCardZone()!=null && GetCardZone().m_CardZoneType == ECardZone.Battle)
            {
                return m_Power;
            }
            return m_CardData.m_Power.m_Value;
        }
        public int GetLife()
        {
            if (GetCardZone() != null && GetCardZone().m_CardZoneType == ECardZone.Battle)
            {
                return m_Life;
            }
            return m_CardData.m_Life.m_Value;
        }
        /// <summary>
        /// Only creature cards are capped at their card data life: with base life 5, SetLife(7)
        /// stores 5 for a creature while a hero keeps 7. There is no lower bound, so life can go
        /// negative, which IsDead treats as dead.
        /// </summary>
        public void SetLife(int life)
        {
            if (m_CardData.GetType() == ECardType.Creature && life > m_CardData.m_Life.m_Value)
            {
                life = m_CardData.m_Life.m_Value;
            }
            if (m_Life != life)
            {
                m_Life = life;
            }
        }

        /// <summary>
        /// Non-creature cards report a fixed 999 instead of a card data value.
        /// </summary>
        public int GetMaxLife()
        {
            if(m_CardData.GetType() == ECardType.Creature)
            {
                return m_CardData.m_Life.m_Value;
            }
            else
            {
                return 999;
            }
        }

        public int GetSndType()
        {
            if (GetCardZone() != null && GetCardZone().m_CardZoneType == ECardZone.Battle)
            {
                return m_SndType;
            }
            return m_CardData.m_SndType;
        }
        /// <summary>
        /// Looks up a localized string keyed by the enum's integer value appended to "ESndType_".
        /// </summary>
        public static string GetSndTypeText(ESndType type)
        {
            return  Util.GetString("ESndType_" + ((int)type));
        }

        /// <summary>
        /// Only LostSpecialAbility and GetPower have lists here, and any other type returns null;
        /// the two lists are themselves null until something is added.
        /// </summary>
        public List<GetValue> GetGetValueList(EGetValueType getValueType)
        {
            if(getValueType == EGetValueType.LostSpecialAbility)
            {
                return m_LostSpecialAbilitys;
            }
            else if(getValueType == EGetValueType.GetPower)
            {
                return m_GetPowers;
            }
            return null;
        }

        /// <summary>
        /// Reads m_Life directly whatever the zone, unlike GetLife.
        /// </summary>
        public bool IsDead()
        {
            return m_Life <= 0;
        }
 
        public int GetActiveSkillCount()
        {
            if(m_GetActiveSkills == null)
            {
                return 0;
            }
            return m_GetActiveSkills.Count;
        }
        /// <summary>
        /// Compares source cards by reference and returns the first matching index, or -1 when
        /// nothing matches or the list is null.
        /// </summary>
        public int FindWeaponSkillIndex(WeaponCard weaponCard)
        {
            if(m_GetActiveSkills == null)
            {
                return -1;
            }
            for(int i = 0; i< m_GetActiveSkills.Count; i++)
            {
                if(m_GetActiveSkills[i].GetSourceCard() == weaponCard)
                {
                    return i;
                }
            }

            return -1;
        }

        public override CreatureCard ToCreatureCard()
        {
            return this;
        }

        /// <summary>
        /// Field order must match the sender: special flag, power, life, sound type, turn count,
        /// then five lists that each start with a UInt16 count. Entries are appended to whatever
        /// the lists already hold, and a list with count 0 is left as it was, null if it was never
        /// created.
        /// </summary>
        public override void ParseStream(Packet packet)
        {
            m_CardSpecialFlag = packet.ReadUint();
            m_Power = packet.ReadInt();
            m_Life = packet.ReadInt();
            m_SndType = packet.ReadInt();
            m_TurnCount = packet.ReadInt();

            ushort getPowerCount = packet.ReadUInt16();
            for (int j = 0; j < getPowerCount; j++)
            {
                if (m_GetPowers == null)
                {
                    m_GetPowers = new List<GetValue>();
                }
                GetValue getValue = new GetValue();
                getValue.ParseStream(packet);
                m_GetPowers.Add(getValue);
            }


            // Unlike the other lists, special abilities are added through AddSpecialAbility.
            ushort getSpecialAbilitysCount = packet.ReadUInt16();
            for (int j = 0; j < getSpecialAbilitysCount; j++)
            {
                if (m_GetSpecialAbilitys == null)
                {
                    m_GetSpecialAbilitys = new List<SpecialAbilityValue>();
                }
                SpecialAbilityValue getValue = new SpecialAbilityValue();
                getValue.ParseStream(packet);
                AddSpecialAbility(getValue);
            }


 
            ushort lostSpecialAbilitysCount = packet.ReadUInt16();
            for (int j = 0; j < lostSpecialAbilitysCount; j++)
            {
                if (m_LostSpecialAbilitys == null)
                {
                    m_LostSpecialAbilitys = new List<GetValue>();
                }
                GetValue getValue = new GetValue();
                getValue.ParseStream(packet);
                m_LostSpecialAbilitys.Add(getValue);
            }


            ushort getActiveSkillCount = packet.ReadUInt16();
            for (int j = 0; j < getActiveSkillCount; j++)
            {
                if (m_GetActiveSkills == null)
                {
                    m_GetActiveSkills = new List<GetSkillData>();
                }
                GetSkillData getValue = new GetSkillData();
                getValue.ParseStream(packet);
                m_GetActiveSkills.Add(getValue);
            }


            ushort getTriggerSkillCount = packet.ReadUInt16();
            for (int j = 0; j < getTriggerSkillCount; j++)
            {
                if (m_GetTriggerSkills == null)
                {
                    m_GetTriggerSkills = new List<GetSkillData>();
                }
                GetSkillData getValue = new GetSkillData();
                getValue.ParseStream(packet);
                m_GetTriggerSkills.Add(getValue);

            }
        }

        public void AddSpecialAbility(SpecialAbilityValue getValue)
        {
            if (m_GetSpecialAbilitys == null)
            {
                m_GetSpecialAbilitys = new List<SpecialAbilityValue>();
            }
            m_GetSpecialAbilitys.Add(getValue);
        }

        #region SpecialAbility

        /// <summary>
        /// The entry's render effect is hidden before the entry is removed, so the card render must
        /// exist and index must be inside the list.
        /// </summary>
        public void DelSpecialAbility(int index)
        {
            if (m_GetSpecialAbilitys != null)
            {
                GetCardRender().ShowSpecialAbilityEffect(m_GetSpecialAbilitys[index], false);
                m_GetSpecialAbilitys.RemoveAt(index);
            }
        }


        /// <summary>
        /// Returns 0 when silenced (unless the query is for Silence itself) or when the lost list
        /// cancels the type. Otherwise every matching entry whose conditions pass is evaluated:
        /// CreatureCountLimit keeps the largest value, starting from 0, and other types add up. For
        /// example, values 2 and 3 give 3 for CreatureCountLimit and 5 for anything else. Entries
        /// with no number are skipped.
        /// </summary>
        public int GetSpecialAbilityArg(ESpecialAbilityType specialAbilityType)
        {
            if (specialAbilityType != ESpecialAbilityType.Silence && IsSilence())//被沉默后不能获得增加的非沉默属性
            {
                return 0;
            }


            int arg = 0;

            if (m_LostSpecialAbilitys != null)
            {
                for (int j = 0; j < m_LostSpecialAbilitys.Count; j++)
                {
                    if (m_LostSpecialAbilitys[j].m_Value == (int)specialAbilityType)
                    {
                        return 0;
                    }
                }
            }


            if (m_GetSpecialAbilitys != null)
            {
                for (int j = 0; j < m_GetSpecialAbilitys.Count; j++)
                {
                    // An entry counts when it has no conditions (count 0 or less) or when
                    // ConditionUtil accepts its conditions for the controller and this card.
                    if (m_GetSpecialAbilitys[j].m_SpecialAbility.m_SpecialAbilityType == specialAbilityType
                        && (m_GetSpecialAbilitys[j].m_SpecialAbility.m_ConditionCount <= 0
                        || ConditionUtil.GetInstance().CheckCondition(m_Controler, this, m_GetSpecialAbilitys[j].m_SpecialAbility.m_Conditions, null)))
                    {
                        Number number = m_GetSpecialAbilitys[j].m_SpecialAbility.GetNumber(0);
                        if (number != null)
                        {
                            int value = NumberUtil.GetInstance().GetValue(number, m_Controler, this);
                            if (specialAbilityType == ESpecialAbilityType.CreatureCountLimit)
                            {
                                if (value < arg)
                                {
                                    value = arg;
                                }
                                else
                                {
                                    arg = value;
                                }
                            }
                            else
                            {
                                arg += value;
                            }
                        }

                    }
                }
            }

            return arg;
        }

  
         

        /// <summary>
        /// True when any Silence entry passes the same condition rule; m_LostSpecialAbilitys is not
        /// consulted here.
        /// </summary>
        public bool IsSilence()
        {
            if (m_GetSpecialAbilitys == null)
            {
                return false;
            }
            for (int j = 0; j < m_GetSpecialAbilitys.Count; j++)
            {
                if (m_GetSpecialAbilitys[j].m_SpecialAbility.m_SpecialAbilityType == ESpecialAbilityType.Silence
                                       && (m_GetSpecialAbilitys[j].m_SpecialAbility.m_ConditionCount <= 0
                                       || ConditionUtil.GetInstance().CheckCondition(m_Controler, this, m_GetSpecialAbilitys[j].m_SpecialAbility.m_Conditions, null)))
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Uses the same gate order as GetSpecialAbilityArg: silence first, then the lost list,
        /// then the first granted entry of this type whose conditions pass.
        /// </summary>
        public bool HasSpecialAbility(ESpecialAbilityType specialAbilityType)
        {
            if (specialAbilityType != ESpecialAbilityType.Silence && IsSilence())//被沉默后不能获得增加的非沉默属性
            {
                return false;
            }

            if (m_LostSpecialAbilitys != null)
            {
                for (int j = 0; j < m_LostSpecialAbilitys.Count; j++)
                {
                    if (m_LostSpecialAbilitys[j].m_Value == (int)specialAbilityType)
                    {
                        return false;
                    }
                }
            }

            if (m_GetSpecialAbilitys != null)
            {
                for (int i = 0; i < m_GetSpecialAbilitys.Count; i++)
                {
                    if (m_GetSpecialAbilitys[i].m_SpecialAbility.m_SpecialAbilityType == specialAbilityType
                        && (m_GetSpecialAbilitys[i].m_SpecialAbility.m_ConditionCount <= 0
                        || ConditionUtil.GetInstance().CheckCondition(m_Controler, this, m_GetSpecialAbilitys[i].m_SpecialAbility.m_Conditions, null)))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        #endregion
        /// <summary>
        /// Types other than LostSpecialAbility and GetPower are ignored without notice.
        /// </summary>
        public void AddGetValue(EGetValueType getValueType, GetValue getValue)
        {
            if (getValueType == EGetValueType.LostSpecialAbility)
            {
                if (m_LostSpecialAbilitys == null)
                {
                    m_LostSpecialAbilitys = new List<GetValue>();
                }
                m_LostSpecialAbilitys.Add(getValue);
            }
            else if (getValueType == EGetValueType.GetPower)
            {
                if (m_GetPowers == null)
                {
                    m_GetPowers = new List<GetValue>();
                }
                m_GetPowers.Add(getValue);
            }
        }

  
        /// <summary>
        /// m_TurnCount grows on every call whatever fighter is active, while HasUseSkill is cleared
        /// only when activeFighter is this card's controller.
        /// </summary>
        public void OnTurnBegin(Fighter activeFighter)
        {
            ++m_TurnCount;
            if (m_Controler == activeFighter)
            {
                RemoveCardSpecialFlag(ECardSpecialFlag.HasUseSkill);
            }
        }
        /// <summary>
        /// Counts the non-null slots within this card type's slot range.
        /// </summary>
        public int GetWeaponCount()
        {
            int count = 0;
            for (int i = 0; i < GetMaxWeaponCount(); i++)
            {
                if(m_Weapons[i] != null)
                {
                    count ++;
                }
            }
            return count;
        }
        public int GetMaxWeaponCount()
        {
            if (GetCardData().GetType() == ECardType.Creature)
            {
                return Card.MAX_CREATURE_WEAPON_COUNT;
            }
            return Card.MAX_HERO_WEAPON_COUNT;
        }
        /// <summary>
        /// Fills the first empty slot. If every slot is taken, the weapon is not equipped and
        /// nothing reports it.
        /// </summary>
        public void EquipWeapon(Card weaponCard)
        {
            for (int i = 0;i < GetMaxWeaponCount();i++)
            {
                if (m_Weapons[i] == null)
                {
                    EquipWeaponWithIndex(weaponCard, i);
                    break;
                }
            }
        }
        /// <summary>
        /// An occupied slot is left untouched. The weapon takes this card's zone and controller,
        /// and it must be a WeaponCard because it is cast to set its equip target.
        /// </summary>
        public void EquipWeaponWithIndex(Card weaponCard, int n)
        {
            if (m_Weapons[n] == null)
            {
                m_Weapons[n] = weaponCard;
                if (weaponCard != null)
                {
                    weaponCard.SetCardZone(GetCardZone());
                    weaponCard.m_Controler = m_Controler;
                    ((WeaponCard)weaponCard).m_EquipTarget = this;
                }

            }
        }
        /// <summary>
        /// Clears the first slot holding this exact weapon instance. It then strips the abilities,
        /// active skills and trigger skills whose source is that weapon and whose m_ValueFromType
        /// has bit value 2 set. The lists are walked backwards so that RemoveAt does not shift
        /// entries not yet visited. Abilities go through DelSpecialAbility, so their render effect
        /// is hidden too.
        /// </summary>
        public void RemoveWeapon(Card weaponCard)
        {
            for (int i = 0; i < GetMaxWeaponCount(); i++)
            {
                if (m_Weapons[i] == weaponCard)
                {
                    ((WeaponCard)m_Weapons[i]).m_EquipTarget = null;
                    m_Weapons[i] = null;

                    if (m_GetSpecialAbilitys != null)
                    {
                        for (int j = m_GetSpecialAbilitys.Count - 1; j >= 0; j--)
                        {
                            if (m_GetSpecialAbilitys[j].GetSourceCard() == weaponCard && ((m_GetSpecialAbilitys[j].m_ValueFromType & 2) > 0))
                            {
                                DelSpecialAbility(j);
                            }
                        }
                    }

                    if (m_GetActiveSkills != null)
                    {
                        for (int j = m_GetActiveSkills.Count - 1; j >= 0; j--)
                        {
                            if (m_GetActiveSkills[j].GetSourceCard() == weaponCard && ((m_GetActiveSkills[j].m_ValueFromType & 2) > 0))
                            {
                                m_GetActiveSkills.RemoveAt(j);
                            }
                        }
                    }

                    if (m_GetTriggerSkills != null)
                    {
                        for (int j = m_GetTriggerSkills.Count - 1; j >= 0; j--)
                        {
                            if (m_GetTriggerSkills[j].GetSourceCard() == weaponCard && ((m_GetTriggerSkills[j].m_ValueFromType & 2) > 0))
                            {
                                m_GetTriggerSkills.RemoveAt(j);
                            }
                        }
                    }
                    break;
                }
            }
        }
        /// <summary>
        /// Call after this card's zone or controller changes so that equipped weapons follow it.
        /// </summary>
        public void UpdateWeaponCardZone()
        {
            for (int i = 0; i < GetMaxWeaponCount(); i++)
            {
                if(m_Weapons[i] != null)
                {
                    m_Weapons[i].SetCardZone(GetCardZone());
                    m_Weapons[i].m_Controler = m_Controler;
                } 
            }
        }

        /// <summary>
        /// Creatures take the weapon node from their own render. Other cards use the scene's hero
        /// weapon node, passing true as the first argument when the controller is not the local
        /// fighter. Returns null for a null card or for one not equipped here.
        /// </summary>
        public GameObject GetWeaponPos(Card card)
        {
            if(card == null)
            {
                return null;
            }
            int count = GetMaxWeaponCount();
            for (int i = 0; i < count; i++)
            {
                if (m_Weapons[i] == card)
                {
                    if(GetCardData().GetType() == ECardType.Creature)
                    {
                        return GetCardRender().GetWeaponNode(i);
                    }
                    else
                    {
                        return Scene.Get().m_GameScene.GetHeroWeaponNode(GetControler() != Scene.Get().GetLocalFighter(), i);
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Drops all granted and lost state, empties the weapon slots and resets the turn count.
        /// m_Power and m_Life are left alone because GetPower and GetLife ignore them outside
        /// Battle. The weapons' own m_EquipTarget is not cleared here; WeaponCard.OnLeaveBattle
        /// does that.
        /// </summary>
        public void OnLeaveBattle()
        {
            m_GetSpecialAbilitys = null;
            m_LostSpecialAbilitys = null;
            m_GetActiveSkills = null;
            m_GetTriggerSkills = null; 
            m_GetPowers = null;
            for (int i = 0; i < GetMaxWeaponCount(); i++)
            {
                m_Weapons[i] = null;
            }
            m_TurnCount = 0;
            RemoveCardSpecialFlag(ECardSpecialFlag.HasUseSkill);
        }
        /// <summary>
        /// Runs only while the render is in mini state. It rebuilds the effect dictionary from
        /// scratch and shows each entry as on or off according to HasSpecialAbility, except entries
        /// that DontShowSelfEffect hides; with no list, all effects are removed. The buff-up
        /// particle follows HasGoodAbility, and the buff-down particle is always hidden.
        /// </summary>
        public void RefreshSpecialAbilityEffect()
        {
             
            if (GetCardRender().IsMiniState() == false)
            {
                return;
            }

            if (m_GetSpecialAbilitys != null)
            {
                GetCardRender().m_SpecialAbilityEffectDic.Clear();
                foreach (SpecialAbilityValue pair in m_GetSpecialAbilitys)
                {
                    ESpecialAbilityType sa = pair.m_SpecialAbility.m_SpecialAbilityType;
                    bool hasSa = HasSpecialAbility(sa);
                    if (!DontShowSelfEffect(sa, pair.m_ValueFromType))
                    {
                        GetCardRender().ShowSpecialAbilityEffect(pair, hasSa);
                    }
                }

                GetCardRender().CombinationJianshangEffect();
            }
            else
            {
                GetCardRender().DelAllSpecialAbilityEffect();
            }
            GetCardRender().ShowTokenEffect();

            bool isGoodAbility = HasGoodAbility();
            ParticleSystemMgr.ShowEffect(GetTransform(), ParticleConfig.ParticleType_Buff_PropAdd, isGoodAbility);
            bool isBadAbility = false;
            ParticleSystemMgr.ShowEffect(GetTransform(), ParticleConfig.ParticleType_Buff_PropDec, isBadAbility);

        }

        /// <summary>
        /// The effect is hidden only for entries with bit value 1 set in m_ValueFromType and a type
        /// in the list below; every other combination is shown.
        /// </summary>
        private bool DontShowSelfEffect(ESpecialAbilityType specialAbilityType, ushort valueFromType)
        {
            if ((valueFromType & 1) > 0)
            {
                switch (specialAbilityType)
                {
                    case ESpecialAbilityType.Craze:
                    case ESpecialAbilityType.Bash:
                    case ESpecialAbilityType.MoreAttack:
                    case ESpecialAbilityType.DoubleAttack:
                    case ESpecialAbilityType.ReduceDamage:
                    case ESpecialAbilityType.IncreaseDamage:
                    case ESpecialAbilityType.ReduceDamagePercent:
                    case ESpecialAbilityType.IncreaseDamagePercent:
                    case ESpecialAbilityType.NoDamage:
                    case ESpecialAbilityType.ReduceAddLifePercent:
                    case ESpecialAbilityType.CantBeTarget:
                    case ESpecialAbilityType.AoeAttack:
                    case ESpecialAbilityType.DirectAttackPlayer:
                    case ESpecialAbilityType.PreventReturnHand:
                    case ESpecialAbilityType.AttackDamageBack:
                    case ESpecialAbilityType.AttackBack:
                    case ESpecialAbilityType.AttackPowerDamage:
                    case ESpecialAbilityType.AttackAddLife:
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when at least one entry without bit value 1 is currently active and IsGoodAbility
        /// counts its type as good.
        /// </summary>
        private bool HasGoodAbility()
        {
            int goodTotal = 0;
            if (m_GetSpecialAbilitys != null)
            {
                foreach (SpecialAbilityValue pair in m_GetSpecialAbilitys)
                {
                    ESpecialAbilityType sa = pair.m_SpecialAbility.m_SpecialAbilityType;
                    if (((pair.m_ValueFromType & 1) <= 0) && HasSpecialAbility(sa))
                    {
                        goodTotal += IsGoodAbility(sa) ? 1: 0;
                    }
                }
            }
            return goodTotal > 0;
        }

        /// <summary>
        /// AttackAddLife is the only type counted as good.
        /// </summary>
        public bool IsGoodAbility(ESpecialAbilityType specialAbilityType)
        {
            if (specialAbilityType == ESpecialAbilityType.AttackAddLife)
            {
                return true;
            }


            return false;
        }


    }
}
