/*
 * Builds a battle log of the match's operations inside the chat box. Each round gets a title
 * label, and each logged action is appended as a new coloured line under that title: refining a
 * card to mana, playing a card, using a skill, or a triggered effect. Every record method follows
 * the same order: CheckRoundStart, then StartIndent, then the text, then EndIndent to refresh the
 * chat box. Card names become underlined, touchable links that carry their CardData. Pressing a
 * link shows a preview through the shared m_PreViewCard field, and releasing it closes the
 * preview. SceneStartData is a plain holder for the scene id, the local fighter index and a
 * reconnect flag.
 */
using LitJson;
using DG.Tweening;
using GamePlugin;
using System;
using UnityEngine;

namespace GameDll
{
    public class OperateRecord
    {
        /// <summary>
        /// Label of the current round. It stays null until StartRound runs, and CheckRoundStart
        /// relies on that null to open the first round.
        /// </summary>
        ChatLable m_CurLab;
        /// <summary>
        /// Card built for the press-and-hold preview. Any older one is destroyed before a new one
        /// is made, so at most one rendered preview exists.
        /// </summary>
        Card m_PreViewCard;
        bool m_IsFirstLine;
        /// <summary>
        /// Clears the chat box's earlier operator records so a new log starts empty.
        /// </summary>
        public OperateRecord()
        {
            ChatBox.GetInstance().ClearOperatorRecord();
            m_PreViewCard = null;
        }

        public void Clear()
        {
            
        }
        /// <summary>
        /// Creates the round title, green for our turn and red for the opponent's. For example,
        /// count 3 with isMyturn true gives "第3回合（我方回合）". The label is added to the chat box list
        /// and becomes m_CurLab, so later entries append to its content with indent 1.
        /// </summary>
        public void StartRound(int count,bool isMyturn)
        {
            ChatLable lab = new ChatLable(0);
            lab.Init(DirectionStr.Left,-1,0,0);
            if(isMyturn)
                lab.m_Title.AppendText("第"+count+"回合（我方回合）——————————",MyColor.green);
            else
                lab.m_Title.AppendText("第" + count + "回合（对手回合）——————————",MyColor.red);
            lab.DisableContentBg();
            ChatBox.GetInstance().m_OperatorRecordLableList.Add(lab);
            m_CurLab = lab;
            m_IsFirstLine = true;
            m_CurLab.m_Content.SetIndent(1);
        }
        /// <summary>
        /// Starts each entry on its own line inside the round content.
        /// </summary>
        void StartIndent()
        {
            m_CurLab.m_Content.AppendTextWhite("\n");
        }
        void EndIndent()
        {
            // Called after an entry's text is complete so the chat box redraws the record.
            ChatBox.GetInstance().RefreshOperateRecord();
        }
        public void CheckRoundStart()
        {
            // Opens a round from scene state only when no label exists yet. It is our turn when
            // the local fighter index equals the active index.
            if(m_CurLab == null)
            {
                StartRound((int)Scene.Get().m_TurnCount,Scene.Get().m_LocalFighterIndex==Scene.Get().m_ActiveFighterIndex);
            }
        }
        /// <summary>
        /// Pointer-down handler for links made by AppendCardWithLink, which attach the
        /// DataComponent holding the CardData read here.
        /// </summary>
        public void OnShowPreviewCard(GameObject obj)
        {
            CardData cd = (CardData)(obj.GetComponent<DataComponent>().GetObject());
            if(cd == null)
            {
                return;
            }
            if (m_PreViewCard != null)
            {
                if (m_PreViewCard.GetCardRender() != null)
                {
                    m_PreViewCard.GetCardRender().DestroyObject();
                }
                m_PreViewCard = null;
            }
            // Heroes get a skill tip panel placed under the preview transform instead of a
            // rendered card, so m_PreViewCard stays null for them.
            if(cd.GetType() == ECardType.Hero)
            {
                HeroTipPlane.ShowHeroSkillTipPanelOutGame(ChatBox.GetInstance().m_PreviewCardTrans,cd);
                ChatBox.GetInstance().m_PreviewCardTrans.gameObject.SetActive(true);       
                return;
            }
            //创建card
            m_PreViewCard = new Card();
            m_PreViewCard.m_CardData = cd;
            GameObject newCard = CardRenderCreator.GetRenderInstance(m_PreViewCard);
            CardRender cr = new CardRender(m_PreViewCard, newCard);
            cr.SetPreviewCard(true,false);
            cr.SetAllCardInfo();
            m_PreViewCard.m_RenderObject = cr;
            Transform cardObj = newCard.transform;
            cardObj.localScale = new Vector3(1, 1, 1);
            cardObj.localPosition = new Vector3(0, 0, 0);
            // A duration of 0 applies the 270° X rotation at once, with no animation.
            cardObj.DOLocalRotate(new Vector3(270, 0, 0), 0);
            ChatBox.GetInstance().ShowPreviewCard(m_PreViewCard);
        }
        /// <summary>
        /// Pointer-up handler that pairs with OnShowPreviewCard.
        /// </summary>
        public void OnClosePreviewCard(GameObject obj)
        {
            ChatBox.GetInstance().ClosePreviewCard();
        }
        //添加，卡牌点击事件
        public void OnClickCardInRecord(object obj)
        {
            // Without a scene there is nothing to resolve, so it returns. Otherwise the argument's
            // text must parse as an int, or int.Parse throws FormatException.
            if(Scene.Get() == null)
            {
                return;
            }
            LogUtil.Log("CCCCCCCClicked " + obj.ToString());

            uint cardSId = (uint)int.Parse(obj.ToString());
        }
        /// <summary>
        /// Appends a card reference to lb. With renchen set and cd equal to a fighter's hero card,
        /// it writes plain 【自己】 or 【对手】 with no link. Otherwise it writes the name in brackets as a
        /// link, using the hero skill name when cdData is either hero's data.
        /// </summary>
        public void AppendCardWithLink(CompLabel lb,CardData cdData,bool renchen = false,Card cd = null)
        {
            if (cdData == null)
            {
                return;
            }
            // If cd is null the hero check is skipped and a named link is written, even when
            // renchen is true.
            if (renchen && cd != null)
            {
                if (cd == Scene.Get().GetLocalFighter().m_HeroCard)
                {
                    lb.AppendText("【自己】", MyColor.green);
                    return;
                }
                if(cd == Scene.Get().GetOpponentFighter().m_HeroCard)
                    {
                    lb.AppendText("【对手】", MyColor.red);
                    return;
                    }
            }
            string name = cdData.GetName();
            if(cdData == Scene.Get().GetLocalFighter().m_HeroCard.GetCardData() || cdData == Scene.Get().GetOpponentFighter().m_HeroCard.GetCardData())
            {
                name = HeroTipPlane.GetHeroSkillName(cdData);
            }
            // AppendText returns the link id, and the label names the link's rects by it. The
            // first segment is "id". Wrapped segments are "id_i" for i from 1 to wrapNum−1. For
            // example, link 5 spread over 3 lines gives "5", "5_1" and "5_2", and each one gets
            // the underline, touch handling and press handlers.
            int linkId = lb.AppendText("【" + name + "】", MyColor.blue, 0,true);
            //添加具体超链接
            RectTransform rectTrans = lb.GetRectTrans("" + linkId);
            if(rectTrans != null)
            {
                lb.AddUnderLine(rectTrans,3, MyColor.blue);
                lb.EnableTouchEvent(rectTrans, true);
                DataComponent dc = rectTrans.gameObject.AddComponent<DataComponent>();
                dc.SetObject(cdData);
                EventTriggerListener.Get(rectTrans.gameObject).onDown = this.OnShowPreviewCard;
                EventTriggerListener.Get(rectTrans.gameObject).onUp = this.OnClosePreviewCard;
            }
            // A failure while decorating wrapped segments is only logged as a warning, so the
            // entry text already appended is kept.
            try
            {
                LitJson.JsonData propMap = lb.GetPropById(linkId);
                if (propMap != null)
                {
                    int wrapNum = lb.GetWrapNum(propMap);
                    for (int i = 1; i < wrapNum; i++)
                    {
                        rectTrans = lb.GetRectTrans("" + linkId + "_" + i);
                        if (rectTrans != null)
                        {
                            lb.AddUnderLine(rectTrans,3, MyColor.blue);
                            lb.EnableTouchEvent(rectTrans, true);
                            DataComponent dc = rectTrans.gameObject.AddComponent<DataComponent>();
                            dc.SetObject(cdData);
                            EventTriggerListener.Get(rectTrans.gameObject).onDown = this.OnShowPreviewCard;
                            EventTriggerListener.Get(rectTrans.gameObject).onUp = this.OnClosePreviewCard;
                        }
                    }
                }
            }
            catch(Exception e)
            {
                LogUtil.LogWarning("XXXXXXXXXX " + e.Message);
            }

        }
        //炼化
        public void OnPutToManaResult(int figherId, uint cardsid)
        {
            // Only the local player's refined card is shown as a link. The opponent's entry is
            // generic text that does not reveal the card.
            CheckRoundStart();
            StartIndent();
            if (figherId == Scene.Get().m_LocalFighterIndex)
            {
                Card cd = Scene.Get().GetCardBySerialId(cardsid);
                m_CurLab.m_Content.AppendText("【炼化】你炼化了", MyColor.green);
                AppendCardWithLink(m_CurLab.m_Content, cd.GetCardData());
            }
            else
            {
                m_CurLab.m_Content.AppendText("【炼化】对手炼化了一张卡牌", MyColor.red);
            }
            EndIndent();
        }
        /// <summary>
        /// Writes the tag, who played, the card type name and a link to the card, then the targets.
        /// </summary>
        public void OnUseCardResult(bool isLocalPlayer,Card card, StackArg stackArg,Scene scene)
        {
            CheckRoundStart();
            StartIndent();
            Color color = isLocalPlayer ? MyColor.green : MyColor.red;
            if (isLocalPlayer)
            {
                m_CurLab.m_Content.AppendText("【出牌】",color);
                m_CurLab.m_Content.AppendText("你使用",color);
            }
            else
            {
                m_CurLab.m_Content.AppendText("【出牌】", color);
                m_CurLab.m_Content.AppendText("对手使用", color);
            }
            string name = GetCardTypeName(card.GetCardData());
            m_CurLab.m_Content.AppendText(name, color);
            AppendCardWithLink(m_CurLab.m_Content, card.GetCardData());
            //如果是装备牌，添加装备目标
            if (card.GetCardData().IsWeapon())
            {
                // For non-hero weapons, the first value of the first argument is the equipped
                // card's serial id. If no card matches, no target is written.
                if (stackArg.m_ArgCount > 0 && card.GetCardData().IsHeroWeapon() == false)
                {
                    int weaponTargetId = (int)stackArg.m_Args[0].m_Args[0];
                    Card wc = scene.GetCardBySerialId((uint)weaponTargetId);
                    if (wc != null)
                    {
                        m_CurLab.m_Content.AppendText(",目标", color);
                        AppendCardWithLink(m_CurLab.m_Content, wc.GetCardData());
                    }
                }
            }
            else if (stackArg.m_TargetCards != null && stackArg.m_TargetCards.Length > 0)
            {
                m_CurLab.m_Content.AppendText(",目标", color);
                for (int i = 0; i < stackArg.m_TargetCards.Length; ++i)
                {
                    if(i>0)
                    {
                        m_CurLab.m_Content.AppendText(",", color);
                    }
                    AppendCardWithLink(m_CurLab.m_Content, stackArg.m_TargetCards[i].GetCardData(),true,stackArg.m_TargetCards[i]);
                }
            }
            EndIndent();
        }

        public void OnUseSkillResult(bool isLocalPlayer, Card card,GetSkillData getSkillData, StackArg stackArg, Scene scene)
        {
            CheckRoundStart();
            StartIndent();
            Color color = isLocalPlayer ? MyColor.green : MyColor.red;
            if (isLocalPlayer)
            {
                m_CurLab.m_Content.AppendText("【技能】", color);
                m_CurLab.m_Content.AppendText("你使用", color);
            }
            else
            {
                m_CurLab.m_Content.AppendText("【技能】", color);
                m_CurLab.m_Content.AppendText("对手使用", color);
            }
            // For hero skills, the real source comes from getSkillData. If the source is the hero
            // itself, the line reads "门派技能:" plus the link; otherwise it reads "<link>的技能".
            if (card == Scene.Get().GetLocalFighter().m_HeroCard || card == Scene.Get().GetOpponentFighter().m_HeroCard)
            {
                Card skillSourceCard = Scene.Get().GetCardBySerialId(getSkillData.m_SourceCardSerialId);
                if (skillSourceCard == card)
                {
                    m_CurLab.m_Content.AppendText("门派技能:", color);
                    AppendCardWithLink(m_CurLab.m_Content, skillSourceCard.GetCardData());
                }
                else
                {
                    AppendCardWithLink(m_CurLab.m_Content, skillSourceCard.GetCardData());
                    m_CurLab.m_Content.AppendText("的技能", color);
                }
            }
            else
            {
                AppendCardWithLink(m_CurLab.m_Content, card.GetCardData());
                m_CurLab.m_Content.AppendText("的技能", color);
            }
           if (stackArg.m_TargetCards != null && stackArg.m_TargetCards.Length > 0)
            {
                m_CurLab.m_Content.AppendText(",目标:" , color);
                for (int i = 0; i < stackArg.m_TargetCards.Length; ++i)
                {
                    if (i > 0)
                    {
                        m_CurLab.m_Content.AppendText(",", color);
                    }
                    // Targets are passed with a null Card, so heroes among them appear as
                    // skill-name links, not 【自己】 or 【对手】.
                    AppendCardWithLink(m_CurLab.m_Content, stackArg.m_TargetCards[i].GetCardData(), true, null);
                }
            }
            EndIndent();
        }
        public void OnTriggerResolve(bool isLocalPlayer, Card card, CardData sourceCard, SkillData skillData, StackArg stackArg, Scene scene)
        {
            CheckRoundStart();
            StartIndent();
            // Uses the skill text and falls back to the source card's rule when the skill text is
            // empty.
            string text = skillData.m_Text;
            if (string.IsNullOrEmpty(text))
            {
                text = sourceCard.GetRuleNoFormat();
            }
            Color color = isLocalPlayer ? MyColor.green : MyColor.red;
            m_CurLab.m_Content.AppendText("【触发】", color);
            AppendCardWithLink(m_CurLab.m_Content, sourceCard);
            // Text enclosed in braces is treated as JSON and laid out by AppendJsonFormatLabs. Any
            // other text is appended as written.
            if (text.StartsWith("{") && text.EndsWith("}"))
            {
                m_CurLab.m_Content.AppendText("触发效果:", color);
                m_CurLab.m_Content.AppendJsonFormatLabs(text, color, 38);
            }
            else
            {
                m_CurLab.m_Content.AppendText("触发效果:" + text, color);
            }
            //具体的执行效果
            if (skillData.m_SkillType == ESkillType.Trigger)
            {
                // Only Trigger skills list targets. Null entries are skipped, but the separator
                // test uses the index, so if entry 0 is null, entry 1 still gets a leading space.
                if (stackArg != null && stackArg.m_TargetCards != null)
                {
                    m_CurLab.m_Content.AppendText("。目标:", color);
                    for (int i=0;i<stackArg.m_TargetCards.Length;++i)
                    {
                        if(stackArg.m_TargetCards[i] != null)
                        {
                            if (i > 0)
                            {
                                m_CurLab.m_Content.AppendText(" ", color);
                            }
                            AppendCardWithLink(m_CurLab.m_Content, stackArg.m_TargetCards[i].GetCardData(),true);
                        }
                    }
                }
            }
            EndIndent();
        }

        /// <summary>
        /// Checks run in order: creature, magic, weapon, hero. A card matching none returns "",
        /// which adds no visible text.
        /// </summary>
        public string GetCardTypeName(CardData cardData)
        {
            if(cardData.GetType() == ECardType.Creature)
                return "生灵牌";
            else if (cardData.IsMagic())
            {
                return "法术牌";
            }
            else if (cardData.IsWeapon())
            {
                return "装备牌";
            }else if(cardData.GetType() == ECardType.Hero)
            {
                return "主角";
            }
            return "";
        }
    }
    //战斗开始数据
    public class SceneStartData
    {
        //场景战斗编号
        public UInt64 m_SceneId;
        //自己的编号
        public ushort m_FighterIndex;
        //是否是重连
        public ushort m_IsReconnectGame;
        /// <summary>
        /// All fields keep their default of zero until assigned.
        /// </summary>
        public SceneStartData()
        {

        }
    }
}
