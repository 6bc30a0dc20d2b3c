/*
 * Defines the typed argument objects that carry one gameplay event each, such as scene init, card
 * moves, property changes, attacks and game end, as public fields. Every BhvArg subclass calls
 * SetType in its constructor, so a consumer can read the BhvArgType, cast to the matching class
 * and read the fields. Constructors fill only some fields. The rest keep their defaults until the
 * creator assigns them or appends through the Push helpers. AttackArg can hold other BhvArgs in
 * m_Efts, so one attack carries the effects that it triggered.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GamePlugin;

namespace GameDll
{
    public class SceneInitBhvArg : BhvArg
    {
        public Scene m_Scene;

        public SceneInitBhvArg(Scene scene)
        {
            SetType(BhvArgType.InitScene);
            m_Scene = scene;
        }
    }

    public class BeginGuideBhvArg : BhvArg
    {
        public EGuideType m_GuideType;
        public GuideBoundleData m_Data;

        public BeginGuideBhvArg(int id, GuideBoundleData data)
        {
            SetType(BhvArgType.BeginGuide);
            // The raw id is cast straight to EGuideType with no range check, so an id with no
            // named member still yields an enum value.
            m_GuideType = (EGuideType)id;
            m_Data = data;
        }
    }

    public class ShowBigSkillEffectBhvArg : BhvArg
    {
        //用于展示的卡牌数据id，多态时不一定和sid相等
        public UInt32 m_CardSerialId = 0;
        public Int32 m_FighterIndex = 0;

        public ShowBigSkillEffectBhvArg(UInt32 cardSerialId, UInt16 fighterIndex)
        {
            SetType(BhvArgType.ShowBigSkillEffect);
            m_CardSerialId = cardSerialId;
            // The UInt16 index is widened into an Int32 field, so every value from 0 to 65535
            // fits.
            m_FighterIndex = fighterIndex;
        }
    }

    public class PendingSkillBhvArg : BhvArg
    {
        //用于展示的卡牌数据id，多态时不一定和sid相等
        public UInt32 m_effectCardSerialId = 0;

        public Int32 m_FighterIndex = 0;

        public Card m_CasterCard = null;

        public Card m_SourceCard = null;

        public ESkillType m_SkillType;

        public Int32 m_SkillIndex = 0;
        /// <summary>
        /// Only the effect serial id and the fighter index are set here. The caster card and source
        /// card stay null, and the skill type and skill index keep their defaults, until the
        /// creator assigns them.
        /// </summary>
        public PendingSkillBhvArg(UInt32 eftSid, Int32 fid)
        {
            SetType(BhvArgType.SetPendingSkill);
            m_effectCardSerialId = eftSid;
            m_FighterIndex = fid;
        }
    }

    public class MoveCardBhvArg : BhvArg
    {
        public Card m_Card = null;
        public CardZone m_FromZone = null;
        public CardZone m_ToZone = null;
        public MoveCardArg m_MoveCardArg = null;
        public SkillPacketInfo m_skillInfor = null;
        /// <summary>
        /// All five references are stored as given, and any of them may be null. m_skillInfor can
        /// be set here directly, unlike ProptUpdateArg, which takes it through a setter.
        /// </summary>
        public MoveCardBhvArg(Card card, CardZone fromZone, CardZone toZone, MoveCardArg moveCardArg, SkillPacketInfo skillPacketInfo)
        {
            SetType(BhvArgType.MoveCard);
            m_Card = card;
            m_FromZone = fromZone;
            m_ToZone = toZone;
            m_MoveCardArg = moveCardArg;
            m_skillInfor = skillPacketInfo;
        }
    }

    public class ProptUpdateArg : BhvArg
    {
        public Card m_Card = null;
        public Int32 m_DelVal = 0;
        public int m_ToVal = 0;
        public int m_DisplayValue = 0;
        public CardProptType m_ProptType;
        public bool m_IsDel = false;
        public SkillPacketInfo m_skillInfor = null;

        public ProptUpdateArg(Card card, CardProptType ptype, Int32 delVal, int toVal, bool isDel)
        {
            SetType(BhvArgType.ProptUpdate);
            m_ProptType = ptype;
            m_Card = card;
            m_DelVal = delVal;
            m_IsDel = isDel;
            m_ToVal = toVal;
            // The display value starts as the delta, not the target value. For delVal -3 and toVal
            // 5, m_DisplayValue is -3 until someone overwrites the public field.
            m_DisplayValue = delVal;
        }

        /// <summary>
        /// The skill info is not a constructor parameter, so it stays null unless it is attached
        /// here after construction.
        /// </summary>
        public void SetSkillPacketInfo(SkillPacketInfo infor)
        {
            m_skillInfor = infor;
        }
    }

    public class InitHeroBhvArg : BhvArg
    {
        public Card m_CardHero;
        public Fighter m_Fighter;
        public UInt32 m_libCardNum;

        public InitHeroBhvArg(Card card, Fighter fighter, UInt32 libCount)
        {
            SetType(BhvArgType.InitHero);
            m_CardHero = card;
            m_Fighter = fighter;
            m_libCardNum = libCount;
        }
    }

    public class SetFirstBhvArg : BhvArg
    {
        public UInt32 m_FighterId;

        public SetFirstBhvArg(UInt32 fid)
        {
            SetType(BhvArgType.SetFirst);
            m_FighterId = fid;
        }
    }

    public class DealHandCardsBhvArg : BhvArg
    {
        public Int32 m_LibNum = 0;
        public Fighter m_Fighter = null;
        public Int32 m_InitedNum = 0;
        public List<Card> m_Cards = new List<Card>();
        /// <summary>
        /// The constructor only sets the type. The fighter and the counts stay null or 0, and
        /// m_Cards starts empty for the creator to fill.
        /// </summary>
        public DealHandCardsBhvArg()
        {
            SetType(BhvArgType.DealHandCards);
        }
    }

    public class DealHandCardsResultBhvArg : BhvArg
    {
        /// <summary>
        /// -1 marks a deal result that has not been set. The other fields start at null, 0 or empty
        /// lists until the creator fills them.
        /// </summary>
        public int m_DealResult = -1;
        public Fighter m_Fighter = null;
        public Int32 m_NumChanged = 0;
        public Int32 m_InitedNum = 0;
        public List<Card> m_DelCards = new List<Card>();
        public List<Card> m_NewCards = new List<Card>();
        public List<Card> m_Cards = new List<Card>();
        public DealHandCardsResultBhvArg()
        {
            SetType(BhvArgType.DealHandCardsResult);
        }
    }

    public class ActionStepBhvArg : BhvArg
    {
        public UInt32 m_TurnCount;
        public UInt32 m_ActiveFighterIndex;
        public UInt32 m_PriorityFighterIndex;
        /// <summary>
        /// The extra draw count is not a constructor parameter and stays 0 unless assigned
        /// afterwards.
        /// </summary>
        public UInt16 m_ExtraDrawCardCount = 0;

        public ActionStepBhvArg(UInt32 ct, UInt32 actId, UInt32 priId)
        {
            SetType(BhvArgType.ActionStep);
            m_TurnCount = ct;
            m_ActiveFighterIndex = actId;
            m_PriorityFighterIndex = priId;
        }
    }

    public class AttackStepBhvArg : BhvArg
    {
        public UInt32 m_ActiveFighterIndex;
        public UInt32 m_PriorityFighterIndex;

        public AttackStepBhvArg(UInt32 actId, UInt32 priId)
        {
            SetType(BhvArgType.AttackStep);
            m_ActiveFighterIndex = actId;
            m_PriorityFighterIndex = priId;
        }
    }

    public class RefreshWatcherZoneVisibleBhvArg : BhvArg
    {
        public CardZone m_Zone = null;
        public bool m_IsOn = false;
        public List<Card> m_Cards = new List<Card>();
        /// <summary>
        /// Only the zone is set. m_IsOn stays false and m_Cards stays empty until the creator sets
        /// them.
        /// </summary>
        public RefreshWatcherZoneVisibleBhvArg(CardZone zone) 
        {
            SetType(BhvArgType.RefreshZoneVisible);
            m_Zone = zone;
        }
    }

    public class RefreshCardZoneBhvArg : BhvArg
    {
        public CardZone m_Zone = null;
        /// <summary>
        /// The move-argument table stays null until assigned, so readers must allow for a null
        /// m_MoveArgs.
        /// </summary>
        public Hashtable m_MoveArgs = null;
        
        public RefreshCardZoneBhvArg(CardZone zone)
        {
            SetType(BhvArgType.RefreshCardZone);
            m_Zone = zone;
        }
    }

    public class SwapSlotBhvArg: BhvArg
    {
        public SkillPacketInfo m_SkillInfor = null;
        public Card m_Card1 = null;
        public CardZone m_Zone1 = null;
        public Card m_Card2 = null;
        public CardZone m_Zone2 = null;
        public Int32 m_Slot1 = 0;
        public Int32 m_Slot2 = 0;
        /// <summary>
        /// The parameters come as both cards, then both zones, then both slots. The fields pair up
        /// by suffix, so cd1, zone1 and s1 describe one side and cd2, zone2 and s2 the other.
        /// </summary>
        public SwapSlotBhvArg(SkillPacketInfo skillInfor, Card cd1, Card cd2, CardZone zone1, CardZone zone2, Int32 s1, Int32 s2)
        {
            SetType(BhvArgType.SwapSlot);
            m_Card1 = cd1;
            m_Card2 = cd2;
            m_SkillInfor = skillInfor;
            m_Slot1 = s1;
            m_Slot2 = s2;
            m_Zone1 = zone1;
            m_Zone2 = zone2;
        }
    }

    public class AllCreatureMoveRightBhvArg: BhvArg
    {
        public SkillPacketInfo m_SkillInfor = null;
        public List<Card> m_MoveCards = null;
        public List<int> m_MoveToSlots = null;
        /// <summary>
        /// Both lists are stored by reference. Later changes to the caller's lists are visible
        /// through this object.
        /// </summary>
        public AllCreatureMoveRightBhvArg(SkillPacketInfo skillInfor, List<Card> moveCards, List<int> moveToSlots)
        {
            SetType(BhvArgType.AllCreatureMoveRight);
            m_SkillInfor = skillInfor;
            m_MoveCards = moveCards;
            m_MoveToSlots = moveToSlots;
        }
    }

    public class SearchCardBhvArg: BhvArg
    {
        public SkillPacketInfo m_SkillInfor = null;
        public Int32 m_FromFighterIndex = 0;
        public UInt32 m_FromCardZoneType = 0;
        public Int32 m_SearchCardCount = 0;
        public List<Card> m_Cards = null;
        public Int32 m_OperatorId;
        /// <summary>
        /// m_SearchCardCount keeps the requested number, while m_Cards starts empty and grows
        /// through PushCard. The two can differ, for example a count of 3 with only 2 cards pushed.
        /// </summary>
        public SearchCardBhvArg(SkillPacketInfo skillinfor, int searchNum)
        {
            SetType(BhvArgType.SearchCard);
            m_SkillInfor = skillinfor;
            m_SearchCardCount = searchNum;
            m_Cards = new List<Card>();
        }

        public void PushCard(Card cd)
        {
            m_Cards.Add(cd);
        }
    }

    public class SortCardBhvArg : BhvArg
    {
        public SkillPacketInfo m_SkillInfor = null;
        public UInt32 m_SortNum = 0;
        public List<Card> m_Cards = null;
        public Int32 m_OperatorId;
        /// <summary>
        /// m_SortNum is stored as given and is independent of how many cards are later pushed into
        /// the fresh m_Cards list.
        /// </summary>
        public SortCardBhvArg(SkillPacketInfo skillinfor, UInt32 sortNum)
        {
            SetType(BhvArgType.SortCard);
            m_SkillInfor = skillinfor;
            m_SortNum = sortNum;
            m_Cards = new List<Card>();
        }

        public void PushCard(Card cd)
        {
            m_Cards.Add(cd);
        }
    }

    public class ShowManaTrigerCardBhvArg : BhvArg
    {
        public UInt16 m_CardId = 0;
        public ShowManaTrigerCardBhvArg(UInt16 cardId)
        {
            SetType(BhvArgType.ShowManaTrigerCard);
            m_CardId = cardId;
        }
    }

    public class GameEndBhvArg : BhvArg
    {
        public EResultType m_ResultType;
        public UInt64 m_SceneId = 0;
        /// <summary>
        /// 结算提示
        /// </summary>
        public string m_Title = "";
        /// <summary>
        /// 结算附加文本
        /// </summary>
        public string m_Text = "";

        public GameEndBhvArg(EResultType resultType, string title, string text)
        {
            SetType(BhvArgType.GameEnd);
            m_ResultType = resultType;
            m_Title = title;
            m_Text = text;
        }
    }

    public class EndSelfActionBhvArg : BhvArg
    {
        public UInt32 m_TurnCount = 0;

        public EndSelfActionBhvArg(UInt32 turnCount)
        {
            m_TurnCount = turnCount;
            SetType(BhvArgType.EndSelfAction);
        }
    }

    /// <summary>
    /// A plain pair of serial id and data id. It is not a BhvArg and has no type tag, and
    /// SeeCardBhvArg collects these in m_CardInfors.
    /// </summary>
    public class CardInfor
    {
        public UInt32 m_Sid = 0;
        public UInt32 m_DataId = 0;

        public CardInfor(UInt32 sid, UInt32 dataid)
        {
            m_Sid = sid;
            m_DataId = dataid;
        }
    }

    public class SeeCardBhvArg : BhvArg
    {
        public SkillPacketInfo m_SkillInfor = null;
        public UInt32 m_SortNum = 0;
        public List<Card> m_Cards = null;
        public List<CardInfor> m_CardInfors = null;
        public CardZone m_FromZone = null;
        public Int32 m_fromFighterIndex;
        public Int32 m_OperatorId;
        /// <summary>
        /// Both lists are created empty. PushCard and PushCardInfor fill them independently, so
        /// their lengths need not match.
        /// </summary>
        public SeeCardBhvArg(SkillPacketInfo skillinfor, UInt32 sortNum)
        {
            SetType(BhvArgType.SeeCard);
            m_SkillInfor = skillinfor;
            m_SortNum = sortNum;
            m_Cards = new List<Card>();
            m_CardInfors = new List<CardInfor>();
        }

        public void PushCard(Card cd)
        {
            m_Cards.Add(cd);
        }
        public void PushCardInfor(CardInfor cdInfor)
        {
            m_CardInfors.Add(cdInfor);
        }
    }

    public class DiscardCardBhvArg : BhvArg
    {
        public SkillPacketInfo m_SkillInfor = null;
        public UInt32 m_Count = 0;
        public Int32 m_OptFighterId;
        public DiscardCardBhvArg(SkillPacketInfo skillinfor, UInt32 count)
        {
            SetType(BhvArgType.DiscardCard);
            m_SkillInfor = skillinfor;
            m_Count = count;
        }
    }

    public class PriorityChangeBhvArg : BhvArg
    {
        public EPriorityChangeType m_PriorityChangeType;
        public int m_PriorityFighterIndex = 0;
        public int m_TotalTime = 0;
        public int m_TurnTime = 0;
        public int m_OptTime = 0;
        /// <summary>
        /// The first parameter becomes m_PriorityFighterIndex. The three time values are stored
        /// unchanged, in the order total, turn, operation.
        /// </summary>
        public PriorityChangeBhvArg(int propFtId, EPriorityChangeType priorityChangeType, int totalTime, int turnTime, int optTime)
        {
            SetType(BhvArgType.PriorityChange);
            m_PriorityChangeType = priorityChangeType;
            m_PriorityFighterIndex = propFtId;
            m_TotalTime = totalTime;
            m_TurnTime = turnTime;
            m_OptTime = optTime;
        }
    }

    public class ConfirmTriggerMagicBhvArg : BhvArg
    {
        public Card m_CasterCard;//施放者
        public UInt32 m_EffectCardSerialId = 0;//实际效果id
        public UInt32 m_CasterCardSerialId = 0;//施放者id
        public UInt32 m_SourceCardSerialId = 0;//来源者id
        public UInt16 m_SkillType = 0;
        public UInt16 m_SkillIndex = 0;
        
        public Int32 m_OptFighterId;
        /// <summary>
        /// Only the caster card is set. The serial ids, skill type and skill index stay 0 until
        /// assigned.
        /// </summary>
        public ConfirmTriggerMagicBhvArg(Card casterCard)
        {
            SetType(BhvArgType.ConfirmTriggerMagic);
            m_CasterCard = casterCard;
        }
    }

    //打包一次攻击
    public class AttackArg : BhvArg
    {
        public Card m_CastCard = null;
        public Card m_BlockCard = null;
        public Int32 m_Damage = 0;
        //服务器触发的技能表现
        public List<BhvArg> m_Efts = null;
        public bool m_HasMulitAttackBuff = false;
        /// <summary>
        /// The effect list is always created, so PushEftArgs never sees a null list. With a null
        /// caster the multi-attack flag stays false. Otherwise the caster is read through
        /// ToCreatureCard and checked for AoeAttack, then MoreAttack, then DoubleAttack, and the
        /// checks stop at the first ability found. The flag ends true if the caster has any of the
        /// three.
        /// </summary>
        public AttackArg(Card cast, Card block, Int32 damage)
        {
            SetType(BhvArgType.Atk);
            m_CastCard = cast;
            m_BlockCard = block;
            m_Damage = damage;
            m_Efts = new List<BhvArg>();
            if (m_CastCard != null)
            {
                bool tmp = m_CastCard.ToCreatureCard().HasSpecialAbility(ESpecialAbilityType.AoeAttack);
                if(!tmp)tmp = m_CastCard.ToCreatureCard().HasSpecialAbility(ESpecialAbilityType.MoreAttack);
                if(!tmp)tmp = m_CastCard.ToCreatureCard().HasSpecialAbility(ESpecialAbilityType.DoubleAttack);
                m_HasMulitAttackBuff = tmp;
            }
        }

        /// <summary>
        /// Appends in call order, so m_Efts keeps the order in which the triggered effects were
        /// pushed.
        /// </summary>
        public void PushEftArgs(BhvArg arg)
        {
            m_Efts.Add(arg);
        }
    }

    /// <summary>
    /// Marks the end of an attack and carries only the caster's id, unlike AttackArg, which holds
    /// card references.
    /// </summary>
    public class AttackEnd : BhvArg
    {
        public UInt32 m_CastCardId = 0;

        public AttackEnd(UInt32 castId)
        {
            SetType(BhvArgType.AtkEnd);
            m_CastCardId = castId;
        }
    }

    public class GameStartArg : BhvArg
    {
        /// <summary>
        /// The type tag is the whole message, because the class has no fields.
        /// </summary>
        public GameStartArg()
        {
            SetType(BhvArgType.GameStartTips);
        }
    }

    public class SkillEnterAnimArg : BhvArg
    {
        public SkillEnterAnimArg()
        {
            SetType(BhvArgType.SkillEnterAnim);
        }
    }
}
