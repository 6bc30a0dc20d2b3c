/*
 * Computes where each card model in a zone should rest: its parent transform, local position,
 * rotation and scale. The layout is chosen by zone type, and the results are written into the
 * card's m_Org* target fields. RunEnterzoneAct recomputes the layout, then activates cards and
 * pushes enter-zone actions onto them. RefreshCardZone and RefreshCardZoneCallBack lead into it;
 * the callback first adds the card to the zone's entered list. ProcessSpecialShowZone separately
 * hides idle entered cards in zones whose contents are not laid out on the table, and keeps only
 * the top graveyard card shown.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameDll
{
    public class CardZoneLayout
    {
        /// <summary>
        /// Spacing unit for laid-out cards. It is the hand spacing before compression and the line
        /// spacing when a stack holds two or fewer cards; the hand's maximum span is six of these.
        /// </summary>
        public static float CARD_WIDTH = 1.04f;

        /// <summary>
        /// Z tilt given to every hand card. The fan layout negates it and makes it 1.5 times
        /// steeper for the opponent's hidden hand.
        /// </summary>
        public static int CARD_ROTA_Z = 4;

        /// <summary>
        /// Argument bundle passed as a plain object to RefreshCardZoneCallBack, which casts it
        /// back; m_IsInCard is forwarded as RunEnterzoneAct's last argument.
        /// </summary>
        public class RefreshZoneArg
        {
            public CardZone m_Zone;
            public Card m_Card;
            public bool m_IsInCard;
        }

        /// <summary>
        /// Dispatches on zone type: Hand fans, Battle places one card in its slot, Stack lines up,
        /// and Graveyard and every other type pile up. cd and slotId only matter for Battle, and
        /// with cd left null the Battle branch does nothing.
        /// </summary>
        public static void UpdateLayout(CardZone zone, Card cd = null, int slotId = 0)
        {
            if (zone.m_CardZoneType == ECardZone.Hand)
            {
                UpdateLayoutWithFan(zone, zone.m_CardModels);
            }
            else if (zone.m_CardZoneType == ECardZone.Battle)
            {
                UpdateLayoutWithBattle(zone, cd, slotId);
            }
            else if (zone.m_CardZoneType == ECardZone.Stack)
            {
                UpdateLayoutWithLine(zone);
            }
            else if (zone.m_CardZoneType == ECardZone.Graveyard)
            {
                UpdateLayoutWithPile(zone);
            }
            else
            {
                UpdateLayoutWithPile(zone);
            }
        }

        /// <summary>
        /// Decides whether a hand card takes a place in the fan. Both branches set true, so every
        /// non-null card is counted and positioned.
        /// </summary>
        public static bool IsNeedDealHandCardPostion(Card cd)
        {
            bool isNeed = false;
            if (CardTouchEvent2.USE)
            {
                isNeed = true;
            }
            else
            {
                isNeed = true;
            }
            return isNeed;
        }

        /// <summary>
        /// Writes fan targets for hand cards, then, if a card is hovered or dragged, pushes its
        /// neighbours aside and enlarges it. Example with 8 cards in the local hand: 8 × 1.04 =
        /// 8.32 exceeds the 6.24 span, so the span is clamped to 6.24 and spacing becomes 0.78,
        /// giving x from -2.6 upward in 0.78 steps.
        /// </summary>
        public static void UpdateLayoutWithFan(CardZone zone, List<Card> cards)
        {
            int cardRota = -CARD_ROTA_Z;
            float totalWidth = 6 * CARD_WIDTH;

            // When the local player cannot see the opponent's hand, it uses half the span (3.12)
            // and a steeper tilt: floor(-4 × 1.5) = -6.
            if (zone == Scene.Get().GetOpponentFighter().m_HandZone && !zone.m_IsLocalFighterCanSee)
            {
                totalWidth = totalWidth / 2;
                cardRota = Mathf.FloorToInt(cardRota * 1.5f);
            }

            int num = 0;

            foreach (var card in cards)
            {
                if (card == null)
                {
                    continue;
                }
                if (IsNeedDealHandCardPostion(card))
                {
                    num++;
                }
            }

            // Cards sit one CARD_WIDTH apart until their total width exceeds the span; after that
            // the spacing shrinks so the whole hand stays within totalWidth.
            float posX = num * CARD_WIDTH;
            float spaceX = CARD_WIDTH;
            if (posX > totalWidth)
            {
                posX = totalWidth;
                spaceX = posX / num;
            }

            float[] downPos = { 0.0f, -1.0f, -2.0f, -3.0f, -6.0f, -10.0f, -12.0f, -13.0f, -14.0f };
            float endRota = -14.0f;
            if (num < downPos.Length)
            {
                endRota = downPos[num];
            }
            float rotaSpace = (Mathf.Abs(endRota) * 2) / num;

            // Centre of the first card, so the row is centred on the zone origin: half the span to
            // the left, plus half a card.
            float startPos = -posX / 2 + CARD_WIDTH / 2;
            int idcn = 0;

            int opcPos = 0;

            // The card to highlight is the touch handler's hovered card when CardTouchEvent2.USE
            // is set, otherwise the operator's drag card.
            Card cardMouseIn = null;
            if (CardTouchEvent2.USE)
            {
                cardMouseIn = CardTouchEvent2.s_CardMouseIn;
            }
            else
            {
                cardMouseIn = OperatorMgr.Get().GetDragCard();
            }

            foreach (var card in cards)
            {
                // Recorded before the null check, so opcPos equals the number of placed cards
                // before the hovered one. If the hovered card is not in the list, opcPos stays 0.
                if (card == cardMouseIn)
                {
                    opcPos = idcn;
                }

                if (card == null)
                {
                    continue;
                }

                if (IsNeedDealHandCardPostion(card))
                {
                    card.m_ParentTrans = zone.m_Transform;
                    float tempPosX = startPos + idcn * spaceX;
                    float rt = endRota + idcn * rotaSpace;
                    float tempPosZ = 0;
                    tempPosZ = -(Mathf.Abs(idcn - (num / 2))) * rotaSpace * 0.02f * (6.0f / num);
                    tempPosZ = 0;
                    rt = 0;
                    // Each later card is raised 0.01 in y, so later cards sit above earlier ones
                    // where they overlap.
                    card.m_OrgLocalPos = new Vector3(tempPosX, 0.01f * idcn, tempPosZ);
                    card.m_OrgLocalRotate = new Vector3(0, rt, cardRota);
                    card.m_OrgLocalScale = Vector3.one;
                    idcn++;
                }
            }
            idcn = 0;
            // Cards on each side of the hovered one are shifted away from it, more the closer they
            // are. The push is 0.2 plus 0.1 per card beyond six. With 8 cards (push 0.4) and the
            // hovered card at index 3: index 2 moves -(3/3 + 0.2) × 0.4 = -0.48 and index 0 moves
            // -(1/3 + 0.2) × 0.4 ≈ -0.21. Index 4 moves ((4 - 1 + 1)/4 + 0.1) × 0.4 = 0.44 and
            // index 7 moves (1/4 + 0.1) × 0.4 = 0.14.
            if (cardMouseIn != null)
            {
                float maxPointUp = 0.2f;
                if (cards.Count > 6)
                {
                    maxPointUp += (cards.Count - 6) * 0.1f;
                }

                foreach (var card in cards)
                {
                    int distance = opcPos - idcn;
                    float change = 0.0f;

                    if (distance > 0 && opcPos > 0)
                    {
                        change = -(((float)(opcPos - distance + 1)) / opcPos + 0.2f) * maxPointUp;
                    }
                    else if (distance < 0)
                    {
                        int max = cards.Count - 1 - opcPos;
                        change = ((float)(max + distance + 1) / max + 0.1f) * maxPointUp;
                    }

                    // The shift is added to the x the first loop just wrote, so it never builds up
                    // across calls. The hovered card keeps its x and is scaled to 1.2.
                    if (card != cardMouseIn)
                    {
                        card.m_OrgLocalPos = new Vector3(card.m_OrgLocalPos.x + change, card.m_OrgLocalPos.y, card.m_OrgLocalPos.z);
                        card.m_OrgLocalScale = Vector3.one;
                    }
                    else
                    {
                        card.m_OrgLocalScale = Vector3.one * 1.2f;
                    }
                    idcn++;
                }
            }
        }

        /// <summary>
        /// Parents each occupied battle-slot card to the child transform named Zone1, Zone2, …
        /// matching its index, and resets its pose; when card is set, only that card is placed.
        /// Indexing assumes m_CardModels holds at least MAX_SLOT_COUNT + 1 entries, and slots with
        /// no matching child transform are skipped.
        /// </summary>
        public static void SetBattleCardTransPos(CardZone zone, Card card, int slotId)
        {
            for (int i = 0; i < CardZone.MAX_SLOT_COUNT + 1; ++i)
            {
                Card curCd = zone.m_CardModels[i];
                if (curCd == null)
                {
                    continue;
                }
                if (card != null && card != curCd)
                {
                    continue;
                }

                Transform slotTrans = zone.m_Transform.FindChild("Zone" + (i + 1));
                if (slotTrans == null)
                {
                    continue;
                }
                curCd.m_ParentTrans = slotTrans;
                // The extra entry at index MAX_SLOT_COUNT sits flat on its anchor; regular slots
                // are lifted 0.08.
                if (i == CardZone.MAX_SLOT_COUNT)
                {
                    curCd.m_OrgLocalPos = new Vector3(0.0f, 0.0f, 0.0f);
                }
                else
                {
                    curCd.m_OrgLocalPos = new Vector3(0.0f, 0.08f, 0.0f);
                }
                curCd.m_OrgLocalRotate = new Vector3(0.0f, 0.0f, 0.0f);
                curCd.m_OrgLocalScale = Vector3.one;
            }
        }

        /// <summary>
        /// Runs only when a specific card is given, so a full relayout through UpdateLayout(zone)
        /// leaves battle cards where they are.
        /// </summary>
        private static void UpdateLayoutWithBattle(CardZone zone, Card card = null, int slotId = 0)
        {
            if (card == null)
            {
                return;
            }

            SetBattleCardTransPos(zone, card, slotId);
        }

        /// <summary>
        /// Piles all cards at the zone origin, raising each by 0.01 per list index. Null entries
        /// still use up an index, so gaps keep their height.
        /// </summary>
        private static void UpdateLayoutWithPile(CardZone zone)
        {
            for (int i = 0; i < zone.m_CardModels.Count; ++i)
            {
                Card card = zone.m_CardModels[i];
                if (card == null)
                {
                    continue;
                }

                card.m_ParentTrans = zone.m_Transform;
                card.m_OrgLocalPos = new Vector3(0.0f, 0.01f * i, 0.0f);
                card.m_OrgLocalRotate = new Vector3(0.0f, 0.0f, 0.0f);
                card.m_OrgLocalScale = Vector3.one;
            }
        }

        /// <summary>
        /// Lines cards along z, each raised 0.07 per index. Three or more cards spread over a fixed
        /// 3-unit range from z = 1 down to z = -2; four cards, for example, sit at 1, 0, -1 and -2.
        /// One or two cards step 1.04 back from z = 0.
        /// </summary>
        private static void UpdateLayoutWithLine(CardZone zone, int dir = 0)
        {
            int maxCount = zone.m_CardModels.Count;
            float startOff = 0.0f;
            float spc = CARD_WIDTH;
            if (maxCount > 2)
            {
                startOff = 1.0f;
                spc = 3.0f / (maxCount - 1);
            }

            for (int i = 0; i < maxCount; ++i)
            {
                Card card = zone.m_CardModels[i];
                if (card == null)
                {
                    continue;
                }

                card.m_ParentTrans = zone.m_Transform;
                card.m_OrgLocalPos = new Vector3(0.0f, 0.07f * i, startOff - i * spc);
                card.m_OrgLocalRotate = new Vector3(0.0f, 0.0f, 0.0f);
                card.m_OrgLocalScale = Vector3.one;
            }
        }

        /// <summary>
        /// Deferred form of RefreshCardZone that takes a RefreshZoneArg as an object. The card is
        /// added to the zone's entered list before the layout and enter actions run.
        /// </summary>
        public static void RefreshCardZoneCallBack(object obj)
        {
            if (obj == null)
            {
                return;
            }

            RefreshZoneArg arg = (RefreshZoneArg)obj;
            arg.m_Zone.AddEnteredCardModel(arg.m_Card);
            RunEnterzoneAct(arg.m_Zone, arg.m_Card, arg.m_IsInCard);
        }

        /// <summary>
        /// Null zones are ignored. Otherwise the layout is recomputed and enter actions are queued:
        /// a battle zone animates only the given card, or all of them when card is null, and other
        /// zones animate every card.
        /// </summary>
        public static void RefreshCardZone(CardZone zone, Card card = null, bool refreshENtryCardModel = false)
        {
            if (zone == null)
            {
                return;
            }

            RunEnterzoneAct(zone, card, refreshENtryCardModel);
        }

        /// <summary>
        /// Recomputes the layout, then activates cards and queues enter-zone actions, with 0.2 for
        /// battle cards and 0.3 for cards in any other zone. Outside battle, every card with a
        /// GameObject is refreshed regardless of acard.
        /// </summary>
        public static void RunEnterzoneAct(CardZone zone, Card acard = null, bool isInCard = false)
        {
            UpdateLayout(zone);
            if (zone.m_CardZoneType == ECardZone.Battle)
            {
                // Battle slots are bounded by the list's length, so a shorter list is not overrun.
                // Without acard, every occupied slot is reactivated; with acard, only the matching
                // slot is, and only that card has its name text resized.
                for (int i = 0; i < CardZone.MAX_SLOT_COUNT + 1; ++i)
                {
                    if (i >= zone.m_CardModels.Count)
                    {
                        continue;
                    }
                    if (acard == null)
                    {
                        if (zone.m_CardModels[i] != null)
                        {
                            zone.m_CardModels[i].GetGameObject().SetActive(true);
                            zone.m_CardModels[i].PushAction(CardAction.CreateEnterZone(0.2f, zone));
                        }
                    }
                    else
                    {
                        if (acard == zone.m_CardModels[i])
                        {
                            acard.GetGameObject().SetActive(true);
                            acard.PushAction(CardAction.CreateEnterZone(0.2f, zone));
                            CardRender render = acard.GetCardRender();
                            if (render != null)
                            {
                                render.SetCardNameTextSize();
                            }
                        }
                    }
                }
                return;
            }

            for (int i = 0; i < zone.m_CardModels.Count; ++i)
            {
                Card card = zone.m_CardModels[i];
                if (card == null || card.GetGameObject() == null)
                {
                    continue;
                }
                card.GetGameObject().SetActive(true);
                card.PushAction(CardAction.CreateEnterZone(0.3f, zone));
                CardRender render = card.GetCardRender();
                if (render != null)
                {
                    render.SetCardNameTextSize();
                }
            }
        }

        /// <summary>
        /// Hides entered cards in library, mana, out-of-game and token graveyard zones. Cards still
        /// running an action or shown in the choose table are skipped.
        /// </summary>
        public static void ProcessSpecialShowZone(CardZone zone)
        {
            if (zone.GetCardZoneType() == ECardZone.Library
                || zone.GetCardZoneType() == ECardZone.Mana
                || zone.GetCardZoneType() == ECardZone.OutGame
                || zone.GetCardZoneType() == ECardZone.TokenGraveyard)
            {
                for (int i = 0; i < zone.m_EnteredCardModels.Count; ++i)
                {
                    Card tc = zone.m_EnteredCardModels[i];
                    if (tc == null || tc.GetGameObject() == null || tc.GetActionHandler().IsInAction() || tc.IsInChooseTable())
                    {
                        continue;
                    }
                    tc.GetGameObject().SetActive(false);
                }
            }
            else if (zone.GetCardZoneType() == ECardZone.Graveyard)
            {
                for (int i = 0; i < zone.m_EnteredCardModels.Count; ++i)
                {
                    Card tc = zone.m_EnteredCardModels[i];
                    if (tc == null || tc.GetGameObject() == null)
                    {
                        continue;
                    }

                    // Only the last entered graveyard card stays visible, as the top of the pile,
                    // and it is activated even while mid-action. Earlier cards are hidden once
                    // they are idle and not in the choose table.
                    if (i == zone.m_EnteredCardModels.Count - 1)
                    {
                        tc.GetGameObject().SetActive(true);
                    }
                    else if (tc == null || tc.GetActionHandler().IsInAction() || tc.IsInChooseTable())
                    {
                        continue;
                    }
                    else
                    {
                        tc.GetGameObject().SetActive(false);
                    }
                }
            }
        }
    }
}
