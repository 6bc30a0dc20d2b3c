/*
 * Keeps the cards of one zone for one fighter in two parallel views: m_Cards holds the game-state
 * cards, m_CardModels holds the cards shown on screen, and m_EnteredCardModels lists models that
 * have arrived in the zone. Battle zones use fixed slots. InitBattle fills both lists with seven
 * entries, slots 0 to 5 for creatures and index 6 for the hero, and battle methods set entries to
 * null instead of removing them. Other zones are plain lists that grow and shrink. When the local
 * fighter cannot see the zone, only a count is kept and dummy cards stand in for the real ones,
 * while SetTransform binds touch handlers on scene objects back to the zone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameDll {
    // Token: 0x020009E6 RID: 2534
    public class CardZone {

        // Token: 0x04002920 RID: 10528
        public static uint MAX_SLOT_COUNT = 6u;

        // Token: 0x04002921 RID: 10529
        public ECardZone m_CardZoneType;

        // Token: 0x04002922 RID: 10530
        public int m_CardCount;

        // Token: 0x04002923 RID: 10531
        public List<Card> m_Cards = new List<Card> ();

        // Token: 0x04002924 RID: 10532
        public Fighter m_Fighter;

        // Token: 0x04002925 RID: 10533
        public Scene m_Scene;

        // Token: 0x04002926 RID: 10534
        public Transform m_Transform;

        /// <summary>
        /// When false, the zone is hidden from the local fighter: GetCardCount reports m_CardCount
        /// instead of the list size, SetCardCount starts storing counts, serial-id lookups return
        /// null and InitDummyCards fills the list with placeholders.
        /// </summary>
        public bool m_IsLocalFighterCanSee = true;

        // Token: 0x04002927 RID: 10535
        public List<Card> m_CardModels = new List<Card> ();

        // Token: 0x04002928 RID: 10536
        public List<Card> m_EnteredCardModels = new List<Card>();

        // Token: 0x0600A97A RID: 43386 RVA: 0x002DA8BC File Offset: 0x002D8ABC
        public void ClearDataAndMode() {
            // Models are torn down first: each card's arrow and creature preview are hidden before
            // the card is destroyed, and null entries such as empty battle slots are skipped.
            foreach (Card card in this.m_CardModels) {
                if (card != null) {
                    if (card.GetCardRender () != null)
					{
						card.GetCardRender ().ShowArrow (false, null, null);
						card.GetCardRender ().ShowCreaturePreviewMesh (false, Vector3.zero);
					}
                    card.Destory();
                }
            }
            foreach (Card dataCard in this.m_Cards) {
                if (dataCard != null) {
                    CreatureCard creatureCard = dataCard.ToCreatureCard();
                    if (creatureCard != null) {
                        // Weapons are held on their creature, not in this zone's lists, so each
                        // one is destroyed here and its weapon slot set to null.
                        for (int i = 0; i < creatureCard.GetMaxWeaponCount(); i++) {
                            if (creatureCard.m_Weapons[i] != null) {
                                creatureCard.m_Weapons[i].Destory();
                                creatureCard.m_Weapons[i] = null;
                            }
                        }
                    }
                    if (dataCard.GetCardRender () != null)
					{
						dataCard.GetCardRender ().ShowArrow (false, null, null);
						dataCard.GetCardRender ().ShowCreaturePreviewMesh (false, Vector3.zero);
					}
                    dataCard.Destory();
                }
            }
            // All three lists end empty, including the seven battle placeholders, so battle
            // methods that index m_Cards directly need InitBattle to run again before they are
            // used.
            this.m_Cards.Clear();
            this.m_CardModels.Clear();
            m_EnteredCardModels.Clear();
        }

        // Token: 0x0600A97B RID: 43387 RVA: 0x002DA9F8 File Offset: 0x002D8BF8
        public bool IsHostZone() {
            // True only when a fighter is attached and its index matches the scene's local fighter
            // index; a zone with no fighter is neither host nor opponent.
            return !(this.m_Fighter == null) && this.m_Fighter.m_FighterIndex == SceneMgr.GetInstance().m_Scene.m_LocalFighterIndex;
        }

        // Token: 0x0600A97C RID: 43388 RVA: 0x002DAA34 File Offset: 0x002D8C34
        public bool IsOpponentZone() {
            return !(this.m_Fighter == null) && this.m_Fighter.m_FighterIndex != SceneMgr.GetInstance().m_Scene.m_LocalFighterIndex;
        }

        // Token: 0x0600A97D RID: 43389 RVA: 0x0007C299 File Offset: 0x0007A499
        public ECardZone GetCardZoneType() {
            return this.m_CardZoneType;
        }

        // Token: 0x0600A97E RID: 43390 RVA: 0x002DAA70 File Offset: 0x002D8C70
        public int GetCardCount() {
            // Visible zones report the real list length; hidden zones report the count last given
            // to SetCardCount.
            return m_IsLocalFighterCanSee ? this.m_Cards.Count : this.m_CardCount;
        }

        // Token: 0x0600A97F RID: 43391 RVA: 0x002DAA98 File Offset: 0x002D8C98
        public int GetCreatureCount() {
            int creatureCount = 0;
            for (int i = 0; i < this.m_Cards.Count; i++) {
                // Null entries, such as empty battle slots, are skipped before the card data is
                // read.
                if (this.m_Cards[i] != null && this.m_Cards[i].GetCardData().GetType() == ECardType.Creature) {
                    creatureCount++;
                }
            }
            return creatureCount;
        }

        // Token: 0x0600A980 RID: 43392 RVA: 0x002DAAF4 File Offset: 0x002D8CF4
        public int GetCardCount(ushort cardId) {
            int cardCount = 0;
            for (int i = 0; i < this.m_Cards.Count; i++) {
                if (this.m_Cards[i] != null && this.m_Cards[i].GetCardData().GetId() == cardId) {
                    cardCount++;
                }
            }
            return cardCount;
        }

        // Token: 0x0600A981 RID: 43393 RVA: 0x002DAB48 File Offset: 0x002D8D48
        public int GetCardCountByLvl(int lvl) {
            int cardCount = 0;
            for (int i = 0; i < this.m_Cards.Count; i++) {
                // Counts only creature cards whose level value equals lvl; for example, two
                // level-3 creatures and one level-3 non-creature give 2 for lvl 3.
                if (this.m_Cards[i] != null && this.m_Cards[i].GetCardData().GetLevel().m_Value == lvl && this.m_Cards[i].GetCardData().m_Type == ECardType.Creature) {
                    cardCount++;
                }
            }
            return cardCount;
        }

        public void SetCardCount(int cardCount) {
            // Visible zones ignore the value because their count comes from m_Cards.
            if (!m_IsLocalFighterCanSee) {
                this.m_CardCount = cardCount;
            }
        }

        // Token: 0x0600A982 RID: 43394 RVA: 0x000203B1 File Offset: 0x0001E5B1
        public virtual bool RemoveCard(Card card) {
            // Battle zones keep their fixed layout: a creature's slot is set to null rather than
            // removed, so later slots keep their indices, and the card's zone reference is
            // cleared.
            if (this.m_CardZoneType == ECardZone.Battle) {
                if (card.GetCardData().GetType() == ECardType.Creature) {
                    for (int i = 0; i < CardZone.MAX_SLOT_COUNT; i++) {
                        if (this.m_Cards[i] == card) {
                            card.SetCardZone(null);
                            this.m_Cards[i] = null;
                            return true;
                        }
                    }
                } else if (card.GetCardData().IsWeapon()) {
                    // The weapon search walks indices 0 through MAX_SLOT_COUNT inclusive, so the
                    // hero entry at index 6 is checked too; a found weapon is detached through the
                    // owning creature's RemoveWeapon.
                    for (int j = 0; j <= CardZone.MAX_SLOT_COUNT; j++) {
                        if (this.m_Cards[j] != null) {
                            CreatureCard creatureCard = (CreatureCard)this.m_Cards[j];
                            for (int k = 0; k < creatureCard.GetMaxWeaponCount(); k++) {
                                if (creatureCard.m_Weapons[k] == card) {
                                    creatureCard.RemoveWeapon(card);
                                    return true;
                                }
                            }
                        }
                    }
                }
            } else {
                // Other zones remove the first matching entry, which shifts later cards down one
                // index; the card's zone reference is left as it is on this path.
                for (int l = 0; l < this.m_Cards.Count; l++) {
                    if (this.m_Cards[l] == card) {
                        this.m_Cards.RemoveAt(l);
                        return true;
                    }
                }
            }
            // False means the card was not found where this zone type looks for it.
            return false;
        }

        // Token: 0x0600A984 RID: 43396 RVA: 0x002DAC30 File Offset: 0x002D8E30
        public bool AddCard(Card card) {
            if (card == null) {
                return false;
            }
            // Battle cards go into a slot through AddCard(card, index), so appending is refused
            // here.
            if (this.m_CardZoneType == ECardZone.Battle) {
                return false;
            }
            this.m_Cards.Add(card);
            return true;
        }

        // Token: 0x0600A985 RID: 43397 RVA: 0x002DAC54 File Offset: 0x002D8E54
        public bool AddCard(Card card, int index) {
            if (card == null) {
                return false;
            }
            // This overload overwrites an existing entry and never grows the list, so the index
            // must already exist; in a battle zone that requires InitBattle to have run.
            if (index < 0 || index >= this.m_Cards.Count) {
                return false;
            }
            // Index 6, the hero entry, cannot be replaced through this call.
            if (this.m_CardZoneType == ECardZone.Battle && index >= CardZone.MAX_SLOT_COUNT) {
                return false;
            }
            this.m_Cards[index] = card;
            return true;
        }

        // Token: 0x0600A986 RID: 43398 RVA: 0x002DACB4 File Offset: 0x002D8EB4
        public int GetCardPosId(Card card) {
            if (card == null) {
                return -1;
            }
            for (int i = 0; i < this.m_Cards.Count; i++) {
                // Unlike GetIndexByCard, a null card is rejected, so an empty slot is never
                // reported as a match.
                if (this.m_Cards[i] != null && this.m_Cards[i] == card) {
                    return i;
                }
            }
            return -1;
        }

        // Token: 0x0600A987 RID: 43399 RVA: 0x002DACFC File Offset: 0x002D8EFC
        public int GetEmptySlotNum() {
            int emptySlotCount = 0;
            if (this.m_CardZoneType != ECardZone.Battle) {
                // Non-battle zones have no slot limit here and report the fixed value 100.
                return 100;
            }
            // Only creature slots 0 to 5 are counted; the hero entry is excluded.
            for (int i = 0; i < CardZone.MAX_SLOT_COUNT; i++) {
                if (this.m_Cards[i] == null) {
                    emptySlotCount++;
                }
            }
            return emptySlotCount;
        }

        // Token: 0x0600A988 RID: 43400 RVA: 0x002DAD40 File Offset: 0x002D8F40
        public void InitBattle(Card heroCard) {
            if (this.m_CardZoneType != ECardZone.Battle) {
                return;
            }
            // MAX_SLOT_COUNT + 1 = 7 null placeholders are appended to both m_Cards and
            // m_CardModels, giving six creature slots plus the hero entry.
            for (int i = 0; i < CardZone.MAX_SLOT_COUNT + 1u; i++) {
                this.m_Cards.Add(null);
                this.m_CardModels.Add(null);
            }
            // The hero sits after the creature slots at index MAX_SLOT_COUNT, takes this zone as
            // its zone and is marked with m_isHero.
            this.m_Cards[(int)CardZone.MAX_SLOT_COUNT] = heroCard;
            heroCard.SetCardZone(this);
            heroCard.m_isHero = true;
        }

        // Token: 0x0600A989 RID: 43401 RVA: 0x002DADB0 File Offset: 0x002D8FB0
        public Card GetCardByIndex(int index) {
            if (index < 0 || index >= this.m_Cards.Count) {
                return null;
            }
            return this.m_Cards[index];
        }

        // Token: 0x0600A98A RID: 43402 RVA: 0x002DADE4 File Offset: 0x002D8FE4
        public Card GetCardBySerialId(uint serialId) {
            // Hidden zones return null without searching, and a serial id of 0 also returns null.
            if (!m_IsLocalFighterCanSee) {
                return null;
            }
            if (serialId <= 0u) {
                return null;
            }
            for (int i = 0; i < this.m_Cards.Count; i++) {
                if (this.m_Cards[i] != null && this.m_Cards[i].m_SerialId == serialId) {
                    return this.m_Cards[i];
                }
            }
            return null;
        }

        // Token: 0x0600A98B RID: 43403 RVA: 0x002DAE40 File Offset: 0x002D9040
        public int GetIndexByCard(Card card) {
            // Compares by reference with no null guard, so passing null returns the index of the
            // first null entry, such as the first free battle slot.
            for (int i = 0; i < this.m_Cards.Count; i++) {
                if (this.m_Cards[i] == card) {
                    return i;
                }
            }
            return -1;
        }

        // Token: 0x0600A98C RID: 43404 RVA: 0x002DAE78 File Offset: 0x002D9078
        public Card GetTopCard() {
            if (this.m_Cards.Count == 0) {
                return null;
            }
            // The top card is the last list entry and the bottom card is the first; in a battle
            // zone these are the hero entry and slot 0.
            return this.m_Cards[this.m_Cards.Count - 1];
        }

        // Token: 0x0600A98D RID: 43405 RVA: 0x002DAEB0 File Offset: 0x002D90B0
        public Card GetBottomCard() {
            if (this.m_Cards.Count == 0) {
                return null;
            }
            return this.m_Cards[0];
        }

        // Token: 0x0600A98E RID: 43406 RVA: 0x002DAEE4 File Offset: 0x002D90E4
        public bool HasEmptySlot() {
            if (this.m_CardZoneType != ECardZone.Battle) {
                return false;
            }
            // Only slots 0 to 5 are checked; the hero entry never counts as free space.
            for (int i = 0; i < (int)CardZone.MAX_SLOT_COUNT; i++) {
                if (this.m_Cards[i] == null) {
                    return true;
                }
            }
            return false;
        }

        // Token: 0x0600A98F RID: 43407 RVA: 0x002DAF24 File Offset: 0x002D9124
        public bool IsEmptySlot(int slotIndex) {
            if (this.m_CardZoneType != ECardZone.Battle) {
                return false;
            }
            // An index past the list, or at or above MAX_SLOT_COUNT, returns false, so hero index
            // 6 is never an empty slot.
            if (slotIndex < 0 || slotIndex >= this.m_Cards.Count || slotIndex >= (int)CardZone.MAX_SLOT_COUNT) {
                return false;
            }
            return this.m_Cards[slotIndex] == null;
        }

        // Token: 0x0600A990 RID: 43408 RVA: 0x002DAF6C File Offset: 0x002D916C
        public int GetSlotIndex(Card card) {
            if (this.m_CardZoneType != ECardZone.Battle) {
                return -1;
            }
            // A creature reports its own slot. Any other card is treated as a WeaponCard and
            // reports the slot of the creature it is equipped to, or -1 when it has no equip
            // target.
            if (card.GetCardData().GetType() == ECardType.Creature) {
                for (int i = 0; i < (int)CardZone.MAX_SLOT_COUNT; i++) {
                    if (this.m_Cards[i] == card) {
                        return i;
                    }
                }
            } else {
                WeaponCard weaponCard = (WeaponCard)card;
                if (weaponCard.m_EquipTarget != null) {
                    for (int j = 0; j < (int)CardZone.MAX_SLOT_COUNT; j++) {
                        if (this.m_Cards[j] == weaponCard.m_EquipTarget) {
                            return j;
                        }
                    }
                }
            }
            return -1;
        }

        // Token: 0x0600A991 RID: 43409 RVA: 0x0007C2A6 File Offset: 0x0007A4A6
        public Fighter GetFighter() {
            return this.m_Fighter;
        }

        // Token: 0x0600A992 RID: 43410 RVA: 0x0007C2AE File Offset: 0x0007A4AE
        public Scene GetScene() {
            return this.m_Scene;
        }

        // Token: 0x0600A993 RID: 43411 RVA: 0x002DAFF4 File Offset: 0x002D91F4
        public void SetTransform(Transform trans) {
            this.m_Transform = trans;
            GameObject gameObject = this.m_Transform.gameObject;
            // Any existing ZoneTouchEvent is destroyed and a new one added, so the handler refers
            // to this zone instance.
            if (m_CardZoneType == ECardZone.Mana) {
                ZoneTouchEvent touchEvent = gameObject.GetComponent<ZoneTouchEvent>();
                if (touchEvent != null) GameObject.Destroy(touchEvent);
                touchEvent = gameObject.AddComponent<ZoneTouchEvent>();
                touchEvent.m_Zone = this;
            } else if (m_CardZoneType == ECardZone.Battle) {
                // Looks up child objects Zone1 to Zone6 and gives each handler a zero-based slot
                // id, so Zone1 maps to slot 0; missing children are skipped.
                for (uint i = 0; i < 6u; i++) {
                    Transform slotTrans = trans.FindChild("Zone" + (i + 1));
                    if (slotTrans != null) {
                        GameObject go = slotTrans.gameObject;
                        ZoneTouchEvent touchEvent = go.GetComponent<ZoneTouchEvent>();
                        if (touchEvent != null) GameObject.Destroy(touchEvent);
                        touchEvent = go.AddComponent<ZoneTouchEvent>();
                        touchEvent.m_Zone = this;
                        touchEvent.m_Id = (int)i;
                    }
                }
            }
        }

        // Token: 0x0600A994 RID: 43412 RVA: 0x002DB0E4 File Offset: 0x002D92E4
        public bool AddCardModel(Card card, int slotId = -1) {
            if (card == null) {
                return false;
            }
            GameObject gameObject = card.GetGameObject();
            if (gameObject) {
                string fId = "X";
                if (m_Fighter != null) {
                    fId = m_Fighter.m_FighterIndex + "";
                }
                // The object name records the serial id, the fighter index (X when there is no
                // fighter) and the zone type, for example Card12_0_Hand.
                gameObject.name = "Card" + card.m_SerialId + "_" + fId + "_" + this.m_CardZoneType;
            }
            if (this.m_CardZoneType == ECardZone.Battle) {
                // Battle models need an explicit slot; the default -1 logs an error and is
                // rejected.
                if (slotId == -1) {
                    LogUtil.LogError("向战场添加模型，需要指定卡槽位置");
                    return false;
                }
                // The slot id is taken modulo 10 before the bound check, so 13 becomes slot 3, 16
                // becomes 6 (the hero entry), and 17 becomes 7 and is rejected.
                slotId %= 0xA;
                if (slotId >= CardZone.MAX_SLOT_COUNT + 1u) {
                    LogUtil.LogError("向战场添加模型，SlotId 越界 " + slotId);
                    return false;
                }
                // The slot entry is overwritten, replacing any model already stored there.
                this.m_CardModels[slotId] = card;
            } else {
                // Non-battle zones refuse a model that is already listed and return false.
                if (this.m_CardModels.Contains(card)) {
                    return false;
                }
                this.m_CardModels.Add(card);
            }
            return true;
        }

        // Token: 0x0600A995 RID: 43413 RVA: 0x002DB1B0 File Offset: 0x002D93B0
        public void RemoveCardModel(Card card) {
            if (card == null) {
                return;
            }
            // Removing a model also drops it from the entered list and clears its location zone.
            card.SetLocationCardZone(null);
            RemoveEnteredCardModel(card);
            if (this.m_CardZoneType == ECardZone.Battle) {
                // Every battle entry holding the card is set to null in place, so the seven
                // entries remain; other zones remove only the first occurrence.
                for (int i = 0; i < CardZone.MAX_SLOT_COUNT + 1u; i++) {
                    if (this.m_CardModels[i] == card) {
                        this.m_CardModels[i] = null;
                    }
                }
            } else {
                this.m_CardModels.Remove(card);
            }
        }

        // Token: 0x0600A996 RID: 43414 RVA: 0x002D913C File Offset: 0x002D733C
        public bool HasCardModel(Card cd) {
            return this.m_CardModels.Contains(cd);
        }

        // Token: 0x0600A997 RID: 43415 RVA: 0x002DB21C File Offset: 0x002D941C
        public Card GetCardModel(uint sid) {
            // A positive serial id is only looked up in visible zones; in a hidden zone the call
            // logs an error and returns null.
            if (sid > 0u && !m_IsLocalFighterCanSee) {
                LogUtil.LogError("从暗卡区 取明牌");
                return null;
            }
            // A serial id of 0 matches the first model whose own serial id is 0.
            if (sid <= 0u) {
                foreach (Card card in this.m_CardModels) {
                    if (card != null && card.m_SerialId <= 0u) {
                        return card;
                    }
                }
            } else {
                foreach (Card cardModel in this.m_CardModels) {
                    if (cardModel != null && cardModel.m_SerialId == sid) {
                        return cardModel;
                    }
                }
            }
            // When nothing matches, a library zone may return a new dummy card from
            // MoveCard.CreateDummyCard instead of null.
            if (m_CardZoneType == ECardZone.Library && GetCardCount() >= 0) {
                return MoveCard.CreateDummyCard(null, this);
            }
            return null;
        }

        // Token: 0x0600A998 RID: 43416 RVA: 0x002DB2EC File Offset: 0x002D94EC
        public Card GetBackCardModelByIndex(int index) {
            // An out-of-range index falls back to the first model, then to a new library dummy
            // card, and otherwise to null.
            if (index >= 0 && index < m_CardModels.Count) {
                return m_CardModels[index];
            }
            if (m_CardModels.Count > 0) {
                return m_CardModels[0];
            }
            if (m_CardZoneType == ECardZone.Library && GetCardCount() >= 0) {
                return MoveCard.CreateDummyCard(null, this);
            }
            return null;
        }

        // Token: 0x0600A999 RID: 43417 RVA: 0x002DB338 File Offset: 0x002D9538
        public bool AddEnteredCardModel(Card card) {
            if (card == null) {
                return false;
            }
            // The location zone is set even when the card is already listed and the call returns
            // false.
            card.SetLocationCardZone(this);
            if (this.m_EnteredCardModels.Contains(card)) {
                return false;
            }
            this.m_EnteredCardModels.Add(card);
            return true;
        }

        // Token: 0x0600A99A RID: 43418 RVA: 0x002DB370 File Offset: 0x002D9570
        public void RemoveEnteredCardModel(Card card) {
            if (card == null) {
                return;
            }
            this.m_EnteredCardModels.Remove(card);
            card.SetLocationCardZone(null);
        }

        // Token: 0x0600A99B RID: 43419 RVA: 0x002DB394 File Offset: 0x002D9594
        public void DumpCardInfor() {
            // Each model is logged by m_LocalSid, and empty model entries print as null.
            string modelsInfo = " ZZZZZZone " + GetCardZoneType() + "  ModelS ";
            foreach (Card card in this.m_CardModels) {
                modelsInfo = modelsInfo + "  " + (card != null ? (object)card.m_LocalSid : "null");
            }
            LogUtil.Log(modelsInfo);
            string enteredModelsInfo = " ZZZZZZone " + GetCardZoneType() + "  Entered ModelS ";
            foreach (Card enteredCard in this.m_EnteredCardModels) {
                enteredModelsInfo = enteredModelsInfo + "  " + enteredCard.m_LocalSid;
            }
            LogUtil.Log(enteredModelsInfo);
        }

        // Token: 0x0600A99C RID: 43420 RVA: 0x002DB47C File Offset: 0x002D967C
        public bool IsInEnteredCardModel(Card cd) {
            return this.m_EnteredCardModels.Contains(cd);
        }

        // Token: 0x0600A99D RID: 43421 RVA: 0x002DB4AC File Offset: 0x002D96AC
        public static CardZone GetLocationCardZone(Card cd) {
            // Returns null when there is no current scene.
            Scene scene = Scene.Get();
            if (scene != null) {
                List<CardZone> searchZones = new List<CardZone>();
                // Zones are searched in a fixed order: the opponent's library, hand, mana, battle
                // and graveyard zones, the same five for the local fighter, then the stack,
                // out-game and token graveyard zones. The first zone whose model list contains the
                // card is returned.
                for (int i = 0; i < 2; i++) {
                    Fighter fighter = scene.GetOpponentFighter();
                    if (i == 1) {
                        fighter = scene.GetLocalFighter();
                    }
                    searchZones.Add(fighter.m_LibraryZone);
                    searchZones.Add(fighter.m_HandZone);
                    searchZones.Add(fighter.m_ManaZone);
                    searchZones.Add(fighter.m_BattleZone);
                    searchZones.Add(fighter.m_GraveyardZone);
                }
                searchZones.Add(scene.m_StackZone);
                searchZones.Add(scene.m_OutGameZone);
                searchZones.Add(scene.m_TokenGraveyardZone);
                foreach (CardZone cardZone in searchZones) {
                    if (cardZone.HasCardModel(cd)) {
                        return cardZone;
                    }
                }
            }
            return null;
        }

        public void InitDummyCards() {
            // Runs only for hidden zones whose list length differs from the stored count. For
            // example, a stored count of 5 with 3 entries destroys those three and creates 5 dummy
            // cards owned by this zone's fighter.
            if (!m_IsLocalFighterCanSee && this.m_Cards.Count != this.GetCardCount()) {
                ClearDataAndMode ();
                // GetCardCount still returns the stored count after the clear, because the zone is
                // hidden.
                for (int i = 0; i < GetCardCount (); i++) {
                    Card card = MoveCard.CreateDummyCard (null, this);
                    card.m_Owner = m_Fighter;
                    card.SetCardZone (this);
                    this.AddCard (card);
                }
            }
        }
    }
}
