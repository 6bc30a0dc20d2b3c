/*
 * Models one card in a Unity card game: its data and ids, the owning and controlling fighters,
 * zone links, a special-flag bitmask, a selection state and a CardRender that wraps its
 * GameObject. Create and CreateRender build the render, but only CreateRender attaches the
 * CardActionHandler that GetActionHandler and PushAction later find through the transform. Every
 * constructed card, subclasses included, takes the next value of a static local sid counter. Zone
 * queries such as InHostHand, InHostBattle and GetSlotPosition read m_CardZone and m_Controler, so
 * both must be set before they are called. CloneCard copies data and ids into a new card and
 * builds its render, making a CreatureCard for creature and hero types.
 */
using UnityEngine;
using DG.Tweening;

namespace GameDll
{
    public class Card
    {

        /// <summary>
        /// Values are distinct bits, but SetSelStatus assigns whole values, so selecting or
        /// deselecting clears any Bright or DisableSel bit.
        /// </summary>
        public enum EState
        {
            None = 0,
            Seled = 1 << 0,
            Bright = 1 << 1,
            DisableSel = 1 << 2
        }

        public bool m_isHero = false;
        public CardData m_CardData;
        public ushort m_CardId;
        public uint m_SerialId;

        public Fighter m_Owner;
        public Fighter m_Controler;

        /// <summary>
        /// Bitmask of ECardSpecialFlag values, changed bit by bit through AddCardSpecialFlag and
        /// RemoveCardSpecialFlag and replaced whole by ParseStream.
        /// </summary>
        public uint m_CardSpecialFlag = 0;

        public object m_Tag;

        public bool m_IsInOperation = false;
        public CardZone m_CardZone = null;
        /// <summary>
        /// Kept apart from m_CardZone and only read or written through GetLocationCardZone and
        /// SetLocationCardZone.
        /// </summary>
        CardZone m_LocationCardZone = null;
        public CardRender m_RenderObject = null;

        public Card.EState m_State = EState.None;

        public Vector3 m_OrgLocalPos;
        public Vector3 m_OrgLocalRotate;
        public Vector3 m_OrgLocalScale = new Vector3(1f,1f,1f);

        /// <summary>
        /// Max marks a type not yet chosen; CreateRender calls SetRenderType when it still sees
        /// Max.
        /// </summary>
        public ECardRenderType m_RenderType = ECardRenderType.Max;
        public Transform m_ParentTrans = null;

        bool m_IsInChooseTable = false;

        public static int MAX_CREATURE_WEAPON_COUNT = 2;
        public static int MAX_HERO_WEAPON_COUNT = 4;

        //local sid
        public int m_LocalSid;
        public static int s_LocalSidCounter;

        /// <summary>
        /// The counter is incremented before it is copied, so the first card gets sid 1, the second
        /// 2, and so on.
        /// </summary>
        public Card()
        {
            s_LocalSidCounter++;
            m_LocalSid = s_LocalSidCounter;
        }

        /// <summary>
        /// Builds the render at once but leaves m_RenderType at Max, adds no CardActionHandler and
        /// leaves the GameObject active.
        /// </summary>
        public static Card Create(CardData data)
        {
            Card c = new Card();
            c.m_CardData = data;
            GameObject o = CardRenderCreator.GetRenderInstance(c);
            CardRender r = new CardRender(c, o);
            r.SetAllCardInfo();
            c.m_RenderObject = r;
            return c;
        }

        public Card CloneCard()
        {
            Card card = null;
            // Creature and hero cards become CreatureCard so m_InitLife can be copied, which needs
            // ToCreatureCard on this card to return an object.
            if (m_CardData.GetType() == ECardType.Creature || m_CardData.GetType() == ECardType.Hero)
            {
                card = new CreatureCard();
                card.ToCreatureCard().m_InitLife = this.ToCreatureCard().m_InitLife;
            }
            else
            {
                card = new Card();
            }
            // Setting the type from the source card means CreateRender skips SetRenderType for the
            // clone.
            card.m_RenderType = CardRenderCreator.GetCardRenderType(this);
            card.m_CardData = m_CardData;
            card.m_SerialId = this.m_SerialId;
            card.m_CardId = this.m_CardId;
            card.CreateRender();
            return card;
        }

        public bool IsFlashCard()
        {
            return CardData.HasCardIdFlag(m_CardId, ECardIdFlag.Flash);
        }

        public bool IsToken()
        {
            return (m_CardSpecialFlag & (uint)ECardSpecialFlag.Token) != 0;
        }

        public void AddCardSpecialFlag(ECardSpecialFlag specialFlag)
        {
            m_CardSpecialFlag |= (uint)specialFlag;
        }

        public void RemoveCardSpecialFlag(ECardSpecialFlag specialFlag)
        {
            // Clearing through the complement removes only the given bits; for example, a mask of
            // 0b101 with flag 0b001 leaves 0b100.
            m_CardSpecialFlag &= ~((uint)specialFlag);
        }

        /// <summary>
        /// Only writes a log line; the card and its render are not changed.
        /// </summary>
        public void ChangeToBlack()
        {
            LogUtil.Log("ChangeToBlack XXXXXXXXXXXXXXXX  Card " + this.m_SerialId + "  Name " + (this.GetCardData() != null ? this.GetCardData().GetName() : "") +
            " Zone " + (this.m_CardZone != null ? m_CardZone.m_CardZoneType.ToString() : " Null"));
        }

        /// <summary>
        /// Frees only the render; the Card object and its zone links are left as they are.
        /// </summary>
        public void Destory()
        {
            if (GetCardRender() != null)
            {
                GetCardRender().DestroyObject();
                m_RenderObject = null;
            }
        }

        public CardZone GetCardZone()
        {
            return m_CardZone;
        }

        public void SetCardZone(CardZone zone)
        {
            m_CardZone = zone;
        }

        public CardZone GetLocationCardZone()
        {
            return m_LocationCardZone;
        }

        public void SetLocationCardZone(CardZone zone)
        {
            m_LocationCardZone = zone;
        }

        public CardData GetCardData()
        {
            return m_CardData;
        }

        public Fighter GetOwner()
        {
            return m_Owner;
        }

        public Fighter GetControler()
        {
            return m_Controler;
        }

        public void SetInChooseTable(ChooseTable table)
        {
            // With no render the method returns early, so m_IsInChooseTable keeps its old value.
            if (m_RenderObject == null)
                return;
            // A non-null table routes touches to the choose table; null switches back to battle
            // touches and passes null on, detaching the table.
            if (table != null)
            {
                m_IsInChooseTable = true;
                m_RenderObject.SetTouchEventType(ECardTouchType.ChooseTable);
            }
            else
            {
                m_RenderObject.SetTouchEventType(ECardTouchType.Battle);
                m_IsInChooseTable = false;
            }
            CardInTableTouchEvent evnet = m_RenderObject.GetObject().GetComponent<CardInTableTouchEvent>();
            if (evnet != null)
            {
                evnet.SetChooseTable(table);
            }
        }

        public bool IsInChooseTable()
        {
            return m_IsInChooseTable;
        }

        public void SetRenderType()
        {
            if (m_CardData == null)
            {
                m_RenderType = ECardRenderType.Dummy;
                return;
            }
            m_RenderType = CardRenderCreator.GetCardRenderType(this);
        }

        public void CreateRender()
        {
            bool isNew = false;

            if (m_RenderObject == null)
            {
                isNew = true;
            }

            // A wrapper whose GameObject Unity has destroyed compares equal to null here, so the
            // render is rebuilt instead of rebound.
            if (m_RenderObject != null && m_RenderObject.GetObject() == null)
                isNew = true;

            if (isNew)
            {
                if (m_RenderType == ECardRenderType.Max)
                    SetRenderType();
                // The new object is named "Card" plus the serial id, gets an action handler linked
                // back to this card and is deactivated until something else shows it.
                GameObject renderObj = CardRenderCreator.GetRenderInstance(this);
                renderObj.name = "Card" + this.m_SerialId.ToString();

                CardActionHandler actionHandler = renderObj.AddComponent<CardActionHandler>();
                actionHandler.m_Card = this;

                m_RenderObject = new CardRender(this, renderObj);
                m_RenderObject.SetAllCardInfo();
                m_RenderObject.SetTouchEventType(ECardTouchType.Battle);
                GetGameObject().SetActive(false);
            }
            else
            {
                // An existing, live render is reused and only pointed at this card.
                m_RenderObject.ReBindCard(this);
            }
        }

        public CardRender GetCardRender()
        {
            return m_RenderObject;
        }

        public GameObject GetGameObject()
        {
            if (m_RenderObject == null)
                return null;
            return m_RenderObject.GetObject();
        }

        public Transform GetTransform()
        {
            if (m_RenderObject == null || m_RenderObject.GetObject() == null)
            {
                LogUtil.LogError("卡牌模型为空  SerialId=" + m_SerialId);
                return null;
            }
            return m_RenderObject.GetObject().transform;
        }

        public Transform GetCardAvatorTrans()
        {
            Transform avatorTrans = GetTransform();
            // Relies on ToCreatureCard returning an object, which the base class does not supply.
            if (ToCreatureCard().m_isHero)
            {
                string coin = "";
                // The local fighter's hero anchors to the lower line of the table canvas, any
                // other hero to the upper line; if the path is not found the card's own transform
                // is used.
                if (this == Scene.Get().GetLocalFighter().m_HeroCard)
                {
                    coin = "TabelCanvas/down/Line";
                }
                else
                {
                    coin = "TabelCanvas/up/Line";
                }
                Transform findTrans = Scene.Get().m_GameScene.GetObject().transform.Find(coin);
                if (findTrans != null)
                {
                    avatorTrans = findTrans;
                }
            }
            return avatorTrans;
        }

        /// <summary>
        /// The base returns null; CreatureCard is the type expected to return itself.
        /// </summary>
        public virtual CreatureCard ToCreatureCard()
        {
            return null;
        }

        public virtual WeaponCard ToWeaponCard()
        {
            return null;
        }

        public bool InHostHand()
        {
            // Both zone checks dereference m_CardZone and m_Controler without a null test.
            if (m_CardZone.m_CardZoneType == ECardZone.Hand && m_Controler.m_FighterIndex == SceneMgr.GetInstance().m_Scene.m_LocalFighterIndex)
            {
                return true;
            }
            return false;
        }

        public bool InHostBattle()
        {
            if (m_CardZone.m_CardZoneType == ECardZone.Battle && m_Controler.m_FighterIndex == SceneMgr.GetInstance().m_Scene.m_LocalFighterIndex)
            {
                return true;
            }
            return false;
        }

        public void OnView()
        {
            Transform trans = GetTransform();
            if (trans != null)
            {
                // Completing running tweens first makes the new moves start from their final
                // positions; the X target evaluates to 0.5.
                trans.DOComplete();
                trans.DOMoveY(6.2f, 0.3f);
                trans.DOMoveZ(-0.5f, 0.3f);
                trans.DOMoveX(-2f + 2.5f, 0.3f); ;
            }
        }

        public void OnDrag(Vector3 vpos)
        {
            Transform trans = GetTransform();
            trans.position = vpos;
        }

        public void PushAction(CardAction act)
        {
            CardActionHandler handler = GetActionHandler();
            if (handler != null)
            {
                handler.PushAction(act);
            }
            else
            {
                LogUtil.LogError("PushAction GetActionHandler==null SerialId=" + m_SerialId);
            }
        }

        public CardActionHandler GetActionHandler()
        {
            if (GetTransform() == null)
                return null;
            // Returns the handler added by CreateRender; cards made through Create have none and
            // get null.
            return GetTransform().gameObject.GetComponent<CardActionHandler>();
        }

        public virtual void ParseStream(Packet packet)
        {
            // Reads one uint from the packet as the whole special-flag mask, replacing any flags
            // already set.
            m_CardSpecialFlag = packet.ReadUint();
        }

        public int GetSlotPosition()
        {
            if (m_CardZone.GetCardZoneType() != ECardZone.Battle)
                return -1;
            int zoneSlotPos = m_CardZone.GetSlotIndex(this);
            if (zoneSlotPos < 0)
                return -1;
            // Encodes fighter and slot as fighterIndex * 10 + slot, for example fighter 1 in slot
            // 3 gives 13; the code stays unambiguous only while slots are below 10.
            return m_Controler.GetFighterIndex() * 10 + zoneSlotPos;
        }

        public void SetSelStatus(bool isSeled)
        {
            // Assigning whole values keeps m_State and the render highlight in step.
            if (isSeled)
            {
                m_State = EState.Seled;
                if (this.GetCardRender() != null)
                    this.GetCardRender().SetHighLight(true);
            }
            else
            {
                m_State = EState.None;
                if (this.GetCardRender() != null)
                    this.GetCardRender().SetHighLight(false);
            }
        }

        public string GetDebugString()
        {
            // Gives "Name(serial)", for example "Imp(42)"; with no card data only "(42)".
            string str = "";
            if (m_CardData != null)
                str += m_CardData.GetName();
            str += "(" + m_SerialId + ")";
            return str;
        }
    }
}
