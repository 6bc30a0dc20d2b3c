/*
 * Builds and breaks copies of the card shown in the deck UI's preview panel, then refreshes the UI
 * when the server reports the result. BuildCard and BreakCard read the previewed CardData from
 * m_Panel_Preview's DataComponent and check costs or ownership. Either they send a packet at once
 * or they open a MessageBox whose callback gets a boxed UInt16 card id and sends it later. The
 * result handlers refresh whichever sub view m_SubUIType names and trim tab 0 of the deck when
 * ownership drops below three. Only when the preview's Panel_Build is visible and shows the same
 * base card do they redraw that panel and play an effect. The effect locks the root CanvasGroup
 * until delayed callbacks unlock it. Fee and Lingshi lookups index ValueConfigs tables by set
 * number minus one, own type and a rarity column, where Xiyou cards use column 0 and commemorate
 * cards use column 4.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using GamePlugin;

using DG.Tweening;
namespace GameDll
{
    public partial class DeckUI : UiBase
    {
        /// <summary>
        /// Set 3 cards are paid in card pieces and sets 1, 2 and 4 in Lingshi; any other set number
        /// skips the affordability check. A Flash build of a card outside set 3 goes through a
        /// confirmation dialog when enough Normal copies and extra Lingshi are owned. Otherwise, or
        /// for set 3, the request is sent directly.
        /// </summary>
        public void BuildCard(EOwnCardType ownType)
        {
            CardData cd = m_Panel_Preview.GetComponent<DataComponent>().GetObject() as CardData;
            if (cd == null)
            {
                return;
            }
            int fee = GetBuildFee(cd, ownType);
            if (cd.GetSetNo() == 3)
            {
                if (Player.GetLocalPlayer().m_OwnCards.GetCardPiecesCount(cd.GetId()) < fee)
                {
                    MessageBox.ShowUpTipString(Util.GetString("NotCardCardPieces"), true, 0);
                    return;
                }
            }
            else if (cd.GetSetNo() == 1 || cd.GetSetNo() == 2 || cd.GetSetNo() == 4)
            {
                if (Player.GetLocalPlayer().m_Lingshi < fee)
                {
                    MessageBox.ShowUpTipString(Util.GetString("NotLingShi"), true, 0);
                    return;
                }
            }

            // In this branch haveCostCard is the number of Normal copies taken from
            // m_HechengFlash. Commemorate is tested after Xiyou, so a card with both flags uses
            // column 4 and the commemorate extra cost.
            if (ownType == EOwnCardType.Flash && cd.GetSetNo() != 3)
            {
                int extraCost = 0;
                int rarity = cd.GetRarity();
                if (cd.IsXiyouCard())
                {
                    rarity = 0;
                    extraCost = ValueConfigs.GetInstance().m_HechengFlashXiyouExtraLingshi;
                }
                if (cd.IsCommemorateCard())
                {
                    rarity = 4;
                    extraCost = ValueConfigs.GetInstance().m_HechengFlashJinianExtraLingshi;
                }
                int haveCostCard = ValueConfigs.GetInstance().m_HechengFlash[cd.GetSetNo() - 1, rarity];
                // The free-make slot is read with GetRarity() - 1 before the other conditions, so
                // the rarity must be at least 1 here. For example, a set 1 card of rarity 2 with
                // m_FreeMakeFlashCount[1] = 1 needs only one Normal copy and no extra Lingshi.
                if (Player.GetLocalPlayer().m_OwnCards.m_FreeMakeFlashCount[cd.GetRarity() - 1] > 0 && !cd.IsCommemorateCard() && !cd.IsXiyouCard() && cd.GetSetNo() == 1)
                {
                    haveCostCard = 1;
                    extraCost = 0;
                }
                // If either amount is short, no dialog is shown and control falls through to send
                // a plain Flash build, whose fee was already checked above.
                if (Player.GetLocalPlayer().m_OwnCards.GetCardCount(cd.GetId(), EOwnCardType.Normal) >= haveCostCard && Player.GetLocalPlayer().m_Lingshi >= extraCost)
                {
                    // The dialog passes the unflagged card id. SendPacketBuildFlashCard adds the
                    // Flash own type itself.
                    MessageBox.Show(new MessageBoxArg("Tip", Util.GetString("Prompt"), Util.GetString("DeckUI_Build1"), Util.GetString("Sure"), new UnityActionParameter(SendPacketBuildFlashCard), Util.GetString("Cancel"), null)
                    {
                        m_CallbackArg = cd.GetId()
                    });
                    return;
                }
            }

            SendPacketBuildCard(cd.GetId(), ownType);
        }

        void SendPacketBuildFlashCard(object arg)
        {
            // The type test also rejects null, so an argument that is not a boxed UInt16 sends
            // nothing.
            if(arg != null && arg is UInt16)
            {
                UInt16 cardId = (UInt16)arg;
                SendPacketBuildCard(cardId, EOwnCardType.Flash);
                
            }
        }

        /// <summary>
        /// Writes the card id, the own type narrowed to UInt16 and a level id that is always 0. The
        /// writes must sit between BeginWritePacket and EndPacket.
        /// </summary>
        void SendPacketBuildCard(UInt16 id, EOwnCardType ownType)
        {
            UInt16 serverLevelId = 0;
            ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
            Packet packet = conn.BeginWritePacket(2576);
            packet.Write(id);
            packet.Write((UInt16)ownType);
            packet.Write(serverLevelId);
            conn.EndPacket();
        }

        /// <summary>
        /// addCardId may carry the flash flag, so every comparison with the previewed card goes
        /// through GetBaseCardId. The sub-view refresh below runs only when a preview card exists.
        /// </summary>
        public void OnPacket_BuildCardResult(UInt16 addCardId, uint decLingshi)
        {
            CardData cd = m_Panel_Preview.GetComponent<DataComponent>().GetObject() as CardData;
            if(cd == null)
            {
                return;
            }
            if(m_SubUIType == ESubUIType.Deck || m_SubUIType == ESubUIType.DeckList)
            {
                // This count uses the id as received, which may carry the flash flag, to pick
                // which background the deck cell shows.
                int ownFlashCount = Player.GetLocalPlayer().m_OwnCards.GetCardCount(addCardId, EOwnCardType.Flash);
                Transform cell = GetCardCellInDeck(cd);
                if (cell != null)
                {
                    cell.FindChild("Image_Bg").gameObject.SetActive(ownFlashCount <= 0);
                    cell.FindChild("Image_Bg2").gameObject.SetActive(ownFlashCount > 0);
                }

                UInt16 noFlashId = CardData.GetBaseCardId(addCardId);
                int ownNormalCount = Player.GetLocalPlayer().m_OwnCards.GetCardCount(noFlashId, EOwnCardType.All);
                
                // The deck trim runs only outside the NowMatch and Now8Match scenes. For example,
                // if the deck holds 3 copies and 2 are owned, the inner loop removes one copy.
                if (ownNormalCount < 3 && m_SceneType != ESceneType.NowMatch && m_SceneType != ESceneType.Now8Match)
                {
                    // The loop bound and the entries both come from tab 0.
                    for (int i = 0; i < m_CardWithNums[0].Count; ++i)
                    {
                        if (m_CardWithNums[0][i].m_CardData.GetId() == noFlashId)
                        {
                            // When the deck already holds no more copies than are owned, nothing
                            // is removed. Breaking out stops the search at the first matching
                            // entry.
                            if(m_CardWithNums[0][i].m_Num <= ownNormalCount)
                            {
                                break;
                            }

                            int removeCount = m_CardWithNums[0][i].m_Num - ownNormalCount;
                            for (int k = 0; k < removeCount; ++k)
                            {
                                OnRemoveCardFromDeck(m_CardWithNums[0][i].m_CardData, false);
                            }
                            
                            break;
                        }
                    }
                }
            }
            else if(m_SubUIType == ESubUIType.Build)
            {
                InitBuildInfo();
            }
            else if(m_SubUIType == ESubUIType.ViewRecommendDeck)
            {
                UiUtil.UpdateMoneyNum(m_Panel_PracticeInfo, EMoneyType.Lingshi);
            }

            // Everything after this point needs the preview and its build panel to be on screen.
            // Otherwise only the sub-view refresh above takes effect.
            if (!m_Panel_Preview.gameObject.activeInHierarchy)
            {
                return;
            }

            if (!m_Panel_Preview.FindChild("Panel_Build").gameObject.activeInHierarchy)
            {
                return;
            }

            // This ignores a result for a card other than the one now previewed.
            if(cd.GetId() != CardData.GetBaseCardId(addCardId))
            {
                return;
            }

            InitPanelBuild(cd);

            if(m_SubUIType == ESubUIType.ViewRecommendDeck)
            {
                m_CardBookControl.UpdateAllCardNum();
            }
            else
            {
                m_CardBookControl.UpdateCardNum(cd);//需要手动更新资料简介界面的持有卡片数量显示
            }
            

            // The effect plays after InitPanelBuild, so the panel already shows the new counts
            // while the animation runs.
            PlayBuildCardAnim(addCardId);

            UpdateAddRemoveButtonStatus(true);//不管生成几张，只要返回就刷新按钮状态
        }

        /// <summary>
        /// The effect is copied under the preview's "card" node. A clone of the current render
        /// flies through it while the original is hidden. At 0.8 s the clone is hidden, and at 1.4
        /// s the preview render and the matching card book render are rebuilt and input is
        /// unlocked. If no effect template is found, none of this happens, but UpdateAllMakeEffect
        /// still runs.
        /// </summary>
        void PlayBuildCardAnim(UInt16 addCardId)
        {
            if (m_Panel_Preview != null && m_Panel_Preview.gameObject.activeInHierarchy)
            {
                string effectName = "effect/card_zhizuo";
                if (CardData.IsFlashCard(addCardId))
                {
                    effectName = "effect/card_zhizuojin";
                }
                Transform effectObj = m_Panel_Preview.Find(effectName);
                if (effectObj != null)
                {
                    //创建自定义特效进行播放
                    Transform copyObj = GameObject.Instantiate(effectObj, m_Panel_Preview.Find("card"));
                    copyObj.gameObject.SetActive(true);

                    //创建一个用于动画移动的卡片
                    Transform cardMoveRoot = copyObj.Find("card/card");
                    GameObject moveObj = GameObject.Instantiate(m_PreCard.m_RenderObject.GetObject(), cardMoveRoot);
                    // The hidden original is replaced later, because ChangeCardMode destroys it
                    // and builds a new render object.
                    m_PreCard.m_RenderObject.GetObject().SetActive(false);

                    //增加底部隔档，本次操作结束之前不可进行其他操作，避免造成异常显示
                    m_Panel_Preview.root.GetComponent<CanvasGroup>().interactable = false;

                    //到达特定时间移动卡片显示状态，实现炉中生成卡片效果
                    Util.DelayCall(0.8f, copyObj.gameObject, () =>
                    {
                        moveObj.gameObject.SetActive(false);
                    });

                    //在完整特效播放结束后，创建一个新的卡片显示，并使预览卡片可以操作
                    Util.DelayCall(1.4f, copyObj.gameObject, () => 
                    {                        
                        // hasOwn is passed as true because a build has just succeeded. The last
                        // argument marks the render as the preview card.
                        ChangeCardMode(m_PreCard, true, true);
                        Card card = m_CardBookControl.GetCard(m_PreCard.GetCardData());
                        ChangeCardMode(card, true);
                        // Within this method, input is unlocked only here, after the interactable
                        // flag was turned off above.
                        m_Panel_Preview.root.GetComponent<CanvasGroup>().interactable = true;
                        moveObj.gameObject.SetActive(false);
                    });
                }
            }
            m_CardBookControl.UpdateAllMakeEffect();
        }

        /// <summary>
        /// deckNum is the highest count of this card in any single deck, not the sum across decks.
        /// If that count is greater than zero and at least the number owned, the first warning is
        /// shown. Otherwise, owning three or fewer shows the second warning. Otherwise the break is
        /// sent at once. For example, 5 owned with at most 2 in a deck sends directly.
        /// </summary>
        public void BreakCard(EOwnCardType ownType)
        {
            CardData cd = m_Panel_Preview.GetComponent<DataComponent>().GetObject() as CardData;
            if (cd == null)
            {
                return;
            }
            // This count covers Normal and Flash copies together.
            int ownNum = Player.GetLocalPlayer().m_OwnCards.GetCardCount(cd.GetId(), EOwnCardType.All);
            if (ownNum == 0)
            {//不可能发生
                return;
            }
            //增加卡片使用中的确认提示
            UInt16 deckNum = 0;
            for(int i = 0; i < Player.GetLocalPlayer().m_Decks.GetDeckCount(); ++i)
            {
                UInt16 num = Player.GetLocalPlayer().m_Decks.GetDeckByIndex(i).GetCardCountByCardId(cd.GetId());
                if(num > deckNum)
                {
                    deckNum = num;
                }
            }
            if(deckNum > 0 && deckNum >= ownNum)
            {
                MessageBox.Show(new MessageBoxArg("Tip", Util.GetString("Prompt"), Util.GetString("DeckUI_Break1"), Util.GetString("fenjie"), OnForceBreakCard, Util.GetString("Cancel"))
                {
                    m_CallbackArg = ownType == EOwnCardType.Flash ? CardData.AddCardIdFlag(cd.GetId(), ECardIdFlag.Flash) : cd.GetId()
                });
                return;
            }
            if(ownNum <= 3)
            {
                MessageBox.Show(new MessageBoxArg("Tip", Util.GetString("Prompt"), Util.GetString("DeckUI_Break2"), Util.GetString("fenjie"), OnForceBreakCard, Util.GetString("Cancel"))
                {
                    m_CallbackArg = ownType == EOwnCardType.Flash ? CardData.AddCardIdFlag(cd.GetId(), ECardIdFlag.Flash) : cd.GetId()
                });
                return;
            }
            
            // On this direct path the third field is the combined count for all own types.
            // OnForceBreakCard writes the count for the decoded own type only.
            ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
            Packet packet = conn.BeginWritePacket(2577);
            packet.Write(cd.GetId());
            packet.Write((UInt16)ownType);
            packet.Write((UInt16)ownNum);
            packet.Write((UInt16)1);

            conn.EndPacket();
        }

        /// <summary>
        /// Clears the flag to get the base id and to choose the own type, then sends the same
        /// packet layout as BreakCard.
        /// </summary>
        public void OnForceBreakCard(object arg)
        {
            if (arg != null && arg is UInt16)
            {
                UInt16 cardId = (UInt16)arg;
                EOwnCardType ownType = CardData.HasCardIdFlag(cardId, ECardIdFlag.Flash) ? EOwnCardType.Flash : EOwnCardType.Normal;
                int totalOwnNum = Player.GetLocalPlayer().m_OwnCards.GetCardCount(CardData.GetBaseCardId(cardId), ownType);

                ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
                Packet packet = conn.BeginWritePacket(2577);
                packet.Write(CardData.GetBaseCardId(cardId));
                packet.Write((UInt16)ownType);
                packet.Write((UInt16)totalOwnNum);
                packet.Write((UInt16)1);

                conn.EndPacket();
            }
        }

        /// <summary>
        /// Unlike the build path, the view refresh here does not depend on a preview card. The
        /// preview card is read only after the visibility checks.
        /// </summary>
        public void OnPacket_BreakCardResult(UInt16 removeCardId, uint addLingshi)
        {
            if(m_SubUIType == ESubUIType.Deck || m_SubUIType == ESubUIType.DeckList)
            {
                int ownTotalNum = Player.GetLocalPlayer().m_OwnCards.GetCardCount(CardData.GetBaseCardId(removeCardId), EOwnCardType.All);
                if (ownTotalNum < 3 && m_SceneType != ESceneType.NowMatch && m_SceneType != ESceneType.Now8Match)
                {
                    for (int i = 0; i < m_CardWithNums[0].Count; ++i)
                    {
                        // As in the build path, the base id is compared with the deck entry;
                        // only one copy is removed for each result.
                        if (m_CardWithNums[0][i].m_CardData.GetId() == CardData.GetBaseCardId(removeCardId))
                        {
                            if (m_CardWithNums[0][i].m_Num <= ownTotalNum)
                            {
                                break;
                            }

                            OnRemoveCardFromDeck(m_CardWithNums[0][i].m_CardData, false);
                            
                            break;
                        }
                    }
                }
            }
            else if (m_SubUIType == ESubUIType.Build)
            {
                InitBuildInfo();
            }
            else if (m_SubUIType == ESubUIType.ViewRecommendDeck)
            {
                // In the recommended-deck view this shows the deck's recalculated total build fee
                // instead of the Lingshi balance.
                UiUtil.SetText(m_Panel_PracticeInfo, "Btn_BatchBuild/LingshiNum/Text_Num", m_Deck.GetTotalBuildFee().ToString());
            }

            if (!m_Panel_Preview.gameObject.activeInHierarchy)
            {
                return;
            }

            if (!m_Panel_Preview.FindChild("Panel_Build").gameObject.activeInHierarchy)
            {
                return;
            }
            CardData cd = m_Panel_Preview.GetComponent<DataComponent>().GetObject() as CardData;
            if (cd == null)
            {
                return;
            }
            if (cd.GetId() != CardData.GetBaseCardId(removeCardId))
            {
                return;
            }

            m_CardBookControl.UpdateCardNum(cd);//需要手动更新资料简介界面的持有卡片数量显示

            PlayBreakCardAnim(removeCardId, addLingshi);

            UpdateAddRemoveButtonStatus(true);
        }

        /// <summary>
        /// Timeline: at 1.0 s the whole card node is hidden, at 1.8 s Lingshi particles fly to the
        /// panel's icon, and at 3.0 s the preview card is restored and input unlocked. The fly
        /// callback runs once per particle, so InitPanelBuild may run 2, 3 or 5 times. It re-reads
        /// the preview card each time because the selection may have changed meanwhile.
        /// </summary>
        void PlayBreakCardAnim(UInt16 removeCardId, uint addLingshi)
        {
            if (m_Panel_Preview != null && m_Panel_Preview.gameObject.activeInHierarchy)
            {
                Transform effectObj = m_Panel_Preview.Find("effect/fenjie");
                if (effectObj != null)
                {
                    Transform copyObj = GameObject.Instantiate(effectObj, m_Panel_Preview.Find("card"));
                    copyObj.gameObject.SetActive(true);

                    //增加底部隔档，本次操作结束之前不可进行其他操作，避免造成异常显示
                    m_Panel_Preview.root.GetComponent<CanvasGroup>().interactable = false;

                    Util.DelayCall(1.0f, copyObj.gameObject, () =>
                    {
                        //整体卡片不显示
                        m_Panel_Preview.Find("card/AllCard").gameObject.SetActive(false);
                    });
                    Util.DelayCall(1.8f, copyObj.gameObject, () =>
                    {
                        ShowLingshiFlyEffect(m_Panel_Preview.Find("card"), (int)addLingshi, m_Panel_Preview.Find("Panel_Build/LingshiNum/icon"), ()=> {
                            CardData cd = m_Panel_Preview.GetComponent<DataComponent>().GetObject() as CardData;
                            if (cd == null)
                            {
                                return;
                            }
                            if (cd.GetId() != CardData.GetBaseCardId(removeCardId))
                            {
                                return;
                            }
                            InitPanelBuild(cd);
                        });
                    });
                    
                    //在完整特效播放结束后，创建一个新的卡片显示，并使预览卡片可以操作
                    Util.DelayCall(3.0f, copyObj.gameObject, () =>
                    {
                        bool previewCardIsFlash = m_PreCard.IsFlashCard();
                        int totalOwnNum = Player.m_LocalPlayer.m_OwnCards.GetCardCount(removeCardId, EOwnCardType.Flash);
                        int normalOwnNum = Player.m_LocalPlayer.m_OwnCards.GetCardCount(removeCardId, EOwnCardType.Normal);
                        // If a copy of the preview card's own kind is still owned, the existing
                        // render is shown again. Otherwise both the preview and the card book
                        // renders are rebuilt, with hasOwn true if any copy of either kind
                        // remains.
                        if ((previewCardIsFlash && totalOwnNum > 0) || (!previewCardIsFlash && normalOwnNum > 0))
                        {
                            m_PreCard.m_RenderObject.GetObject().SetActive(true);
                        }
                        else
                        {
                            ChangeCardMode(m_PreCard, totalOwnNum + normalOwnNum> 0, true);

                            Card card = m_CardBookControl.GetCard(m_PreCard.GetCardData());
                            ChangeCardMode(card, totalOwnNum + normalOwnNum > 0);
                        }

                        // The card pops back in by scaling from 0.7 to 1.0 over 0.3 s with
                        // DOTween.
                        m_PreCard.m_RenderObject.GetObject().transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
                        m_PreCard.m_RenderObject.GetObject().transform.DOScale(1.0f, 0.3f);
                        m_Panel_Preview.root.GetComponent<CanvasGroup>().interactable = true;
                    });
                }
            }
            m_CardBookControl.UpdateAllMakeEffect();
        }


        /// <summary>
        /// Spawns 2 particles for up to 100 Lingshi, 3 for 101 to 200 and 5 above 200; for example,
        /// 150 Lingshi gives 3. Each particle is cloned from the "effect_zhuzhi" template under the
        /// UI root. It starts at trans and follows a four-point Catmull-Rom path to toLinshiTrans.
        /// When it arrives it invokes call and then deletes itself.
        /// </summary>
        void ShowLingshiFlyEffect(Transform trans, int lingshi, Transform toLinshiTrans, UnityAction call)
        {
            GameObject root = GetObject();
            int count = 2;
            if (lingshi > 200)
            {
                count = 5;
            }
            else if(lingshi > 100)
            {
                count = 3;
            }

            Transform template = root.transform.Find("effect_zhuzhi");

            // One side is chosen for the whole batch, so all particles bow the same way.
            bool left = UnityEngine.Random.Range(0, 2) == 0;
            for(int i = 0; i < count; ++i)
            {
                Transform zhuzhi = GameObject.Instantiate(template, trans.parent);
                zhuzhi.gameObject.SetActive(true);
                zhuzhi.position = trans.position;
                zhuzhi.localEulerAngles = Vector3.zero;
                zhuzhi.name = "effect_zhuzhi" + i;
                // The integer Range excludes its upper bound, so x is -50 to 150 and y is -100 to
                // 200, both in steps of 10.
                Vector3 randomOffset = new Vector3(UnityEngine.Random.Range(-10, 11) * 10 + 50, UnityEngine.Random.Range(-15, 16) * 10 + 50, 0.0f);
                Vector3 p1 = zhuzhi.position + randomOffset;
                Vector3 p0 = zhuzhi.position;
                float dist = Vector3.Distance(toLinshiTrans.position, p0);
                Vector3 dir = (toLinshiTrans.position - p0).normalized;
                // The curve's midpoint lies between m_DelayMoveCardTime and 0.41 of the way along
                // the straight line to the target.
                Vector3 len = dir * (dist * UnityEngine.Random.Range(m_DelayMoveCardTime, 0.41f));
                // up is perpendicular to dir in the XY plane. For dir (1,0,0) with left true,
                // Cross gives (0,-1,0), so the path bows downward.
                Vector3 up = Vector3.Cross(dir, new Vector3(0, 0, left ? 1 : -1));
                Vector3 p2 = p0 + len + up * UnityEngine.Random.Range(60, 100); // 中点


                Vector3[] paths = new Vector3[4] { zhuzhi.position, p1, p2 ,toLinshiTrans.position };
                // Each particle takes a random 0.8 to 1.4 s with InSine easing, so callbacks
                // arrive at staggered times.
                zhuzhi.DOPath(paths, UnityEngine.Random.Range(0.8f, 1.4f), PathType.CatmullRom).SetEase(Ease.InSine).OnComplete(() =>
                {
                    if (call != null)
                    {
                        call();
                    }
                    UiUtil.SafeDeleteObject(zhuzhi);
                });
            }
        }

        /// <summary>
        /// Replaces a card's render object with a fresh one from CardRenderCreator that reflects
        /// hasOwn. It keeps the old local position, collider state and object name, then destroys
        /// the old object and refreshes the make effect. The flash flag is added to m_CardId
        /// whenever any Flash copy is owned, and this happens before the render check, so it also
        /// applies when null is returned.
        /// </summary>
        GameObject ChangeCardMode(Card preCard, bool hasOwn, bool isPreviewCard = false)
        {
            if(preCard == null)
            {
                return null;
            }
            CardRender render = preCard.m_RenderObject;
            //增加闪卡判定
            if (Player.GetLocalPlayer().m_OwnCards.GetCardCount(preCard.GetCardData().GetId(), EOwnCardType.Flash) > 0)
            {
                preCard.m_CardId = CardData.AddCardIdFlag(preCard.GetCardData().GetId(), ECardIdFlag.Flash);
            }
            if (render == null || render.GetObject() == null)
            {
                return null;
            }
            GameObject newCardRenderObj = CardRenderCreator.GetRenderInstance(preCard, render.GetObject().transform.parent,false, hasOwn);
            newCardRenderObj.transform.localPosition = render.GetObject().transform.localPosition;
            newCardRenderObj.SetActive(true);
            CardRender newCardRender = new CardRender(preCard, newCardRenderObj);
            //当为预览卡片时
            if (isPreviewCard)
            {
                // Preview renders take no touch input.
                newCardRender.SetTouchEventType(ECardTouchType.None);
                newCardRender.SetPreviewCard(true, true);
            }
            // The collider state must be copied before the old object is destroyed below.
            newCardRenderObj.GetComponent<BoxCollider>().enabled = render.GetObject().GetComponent<BoxCollider>().enabled;
            newCardRender.SetAllCardInfo();
            preCard.m_RenderObject = newCardRender;
            newCardRenderObj.name = render.GetObject().name;
            Util.SafeDestroyObject(render.GetObject());

            SetCanMakeCardEffect(preCard, isPreviewCard);

            return newCardRenderObj;
        }

        /// <summary>
        /// Checks only the Normal build fee: card pieces for set 3 and Lingshi for every other set,
        /// including sets that BuildCard does not price.
        /// </summary>
        public bool CardCanbeMake(CardData cd)
        {
            bool can = false;
            if (cd.GetSetNo() == 3)
            {
                int ownPiece = Player.m_LocalPlayer.m_OwnCards.GetCardPiecesCount(cd.GetId());
                int fee = GetBuildFee(cd, EOwnCardType.Normal);
                can = ownPiece >= fee;
            }
            else
            {
                int fee = GetBuildFee(cd, EOwnCardType.Normal);
                can = Player.GetLocalPlayer().m_Lingshi >= fee;
            }
            return can;
        }

        /// <summary>
        /// Works only in the Build sub view. An unowned card that can be made gets a
        /// "CanMakeEffect" child cloned from noOwnEffect/card{color}01; otherwise any such child is
        /// destroyed. The child's name is how an existing effect is found, so a card never gets
        /// two. A true focusShow forces can to true.
        /// </summary>
        public void SetCanMakeCardEffect(Card preCard, bool focusShow = false)
        {
            if(preCard == null)
            {
                return;
            }
            CardRender render = preCard.m_RenderObject;
            string effectName = "CanMakeEffect";
            if (m_SubUIType == ESubUIType.Build)
            {
                int maxOwnNum = Player.m_LocalPlayer.m_OwnCards.GetCardCount(preCard.GetCardData().GetId(), EOwnCardType.All);
                bool can = CardCanbeMake(preCard.GetCardData());
                if (focusShow)
                    can = focusShow;
                Transform oldInfo = preCard.GetGameObject().transform.Find(effectName);
                if (maxOwnNum <= 0 && can)
                {
                    if (oldInfo != null)
                    {
                        return;
                    }

                    string color = render.getResColorName();
                    // If no template exists for this colour name, nothing is attached.
                    Transform effectObj = m_CardBookControl.m_Root.Find("noOwnEffect/card" + color + "01");
                    if(effectObj != null)
                    {
                        Transform copyObj = GameObject.Instantiate(effectObj, preCard.GetGameObject().transform);
                        copyObj.gameObject.SetActive(true);
                        copyObj.gameObject.name = effectName;
                    }
                }
                else
                {
                    if (oldInfo != null)
                    {
                        Util.SafeDestroyObject(oldInfo.gameObject);
                    }
                }
            }
        }

        /// <summary>
        /// Sorts every usable non-hero card into buckets 0 to 3 by owned count, where bucket 3
        /// means three or more. For example, 5 owned lands in bucket 3. The first set of buckets
        /// uses the combined count, and the second uses Flash copies only.
        /// </summary>
        void InitBuildInfo()
        {
            int[] normalNum = new int[4] { 0, 0, 0, 0 };
            int[] flashNum = new int[4] { 0, 0, 0, 0 };
            foreach (CardData cd in CardDataMgr.GetInstance().m_CardDataMap.Values)
            {
                if (cd.CanPlayerUse() && cd.GetType() != ECardType.Hero)
                {
                    int ownNum = Player.GetLocalPlayer().m_OwnCards.GetCardCount(cd.GetId(), EOwnCardType.All);
                    int ownFlashNum = Player.GetLocalPlayer().m_OwnCards.GetCardCount(cd.GetId(), EOwnCardType.Flash);
                    normalNum[ownNum < 3 ? ownNum : 3]++;
                    flashNum[ownFlashNum < 3 ? ownFlashNum : 3]++;
                }
            }

            m_Panel_Build.FindChild("TotalNum_0").GetComponent<Text>().text = "零张:" + normalNum[0];
            m_Panel_Build.FindChild("TotalNum_1").GetComponent<Text>().text = "一张:" + normalNum[1];
            m_Panel_Build.FindChild("TotalNum_2").GetComponent<Text>().text = "二张:" + normalNum[2];
            m_Panel_Build.FindChild("TotalNum_3").GetComponent<Text>().text = "满编:" + normalNum[3];

            m_Panel_Build.FindChild("FlashNum_0").GetComponent<Text>().text = "零张:" + flashNum[0];
            m_Panel_Build.FindChild("FlashNum_1").GetComponent<Text>().text = "一张:" + flashNum[1];
            m_Panel_Build.FindChild("FlashNum_2").GetComponent<Text>().text = "二张:" + flashNum[2];
            m_Panel_Build.FindChild("FlashNum_3").GetComponent<Text>().text = "满编:" + flashNum[3];

            UiUtil.UpdateMoneyNum(m_Panel_Build, EMoneyType.Lingshi);
            UiUtil.RegBuyLingshiBtn(m_Panel_Build.FindChild("LingshiNum"));
        }

        /// <summary>
        /// The saved value is restored elsewhere under the same key. The search must run before
        /// InitPages so the pages are built from the filtered results.
        /// </summary>
        void OnClick_BuildHideFull(bool isChecked)
        {
            SoundPlayMgr.GetInstance().PlayEffect("ClickBox", ESoundPlayChannel.None);
            Util.SetSaveIndex("BuildUI_HideFull", isChecked ? 1 : 0);
            m_CardBookControl.m_CardSearch.m_HideTotalFullCards = isChecked;
            m_CardBookControl.DoSearch();
            m_CardBookControl.InitPages();
        }


        /// <summary>
        /// Previews a batch break per rarity 1 to 3. A card is considered only when it is usable,
        /// is not a hero, and matches both the colour and the type bit filters of the card search.
        /// It must also have more than three copies and a rarity whose toggle is on. Three copies
        /// are always kept, and the surplus is counted with its Lingshi value.
        /// </summary>
        public void InitBatchBreakInfo()
        {
            UiUtil.UpdateMoneyNum(m_Panel_BatchBreak, EMoneyType.Lingshi);

            Toggle toggle_OnlyNormal = m_Panel_BatchBreak.FindChild("Toggle_OnlyFullFlash").GetComponent<Toggle>();

            Toggle toggle3 = m_Panel_BatchBreak.FindChild("Toggle_3").GetComponent<Toggle>();
            Toggle toggle2 = m_Panel_BatchBreak.FindChild("Toggle_2").GetComponent<Toggle>();
            Toggle toggle1 = m_Panel_BatchBreak.FindChild("Toggle_1").GetComponent<Toggle>();

            bool onlyNormal = toggle_OnlyNormal.isOn;
            bool canBreakNormal = true;

            int[] normalBreakCount = new int[3] { 0, 0, 0 };
            int[] flashBreakCount = new int[3] { 0, 0, 0 };

            int[] normalTotalLingshi = new int[3] { 0, 0, 0 };
            int[] flashTotalLingshi = new int[3] { 0, 0, 0 };

            int totalLingshi = 0;

            foreach (CardData cd in CardDataMgr.GetInstance().m_CardDataMap.Values)
            {
                //首次限定的卡不能分解
                //不可使用的不能分解
                //玩家其他卡牌分解筛选过滤
                if (!cd.CanPlayerUse() || cd.GetType() == ECardType.Hero || 
                    (((uint)cd.GetColor() & m_CardBookControl.m_CardSearch.m_CardFilter.m_Color) == 0 || ((uint)cd.GetType() & m_CardBookControl.m_CardSearch.m_CardFilter.m_Type) == 0))
                {
                    continue;
                }

                int ownNormalNum = Player.GetLocalPlayer().m_OwnCards.GetCardCount(cd.GetId(), EOwnCardType.Normal);
                int ownFlashNum = Player.GetLocalPlayer().m_OwnCards.GetCardCount(cd.GetId(), EOwnCardType.Flash);
                if (ownNormalNum + ownFlashNum <= 3)
                {
                    continue;
                }

                // With Toggle_OnlyFullFlash on, only cards that already have at least three Flash
                // copies are counted.
                if(ownFlashNum < 3 && onlyNormal)
                {
                    continue;
                }

                if(cd.m_Rarity == 1 && !toggle1.isOn)
                {
                    continue;
                }
                if (cd.m_Rarity == 2 && !toggle2.isOn)
                {
                    continue;
                }
                if (cd.m_Rarity == 3 && !toggle3.isOn)
                {
                    continue;
                }
                //可分解计算
                if (canBreakNormal)
                {
                    // Example: 5 Normal and 1 Flash gives 3 breaks, all priced at the Normal rate.
                    // 2 Normal and 4 Flash breaks both Normal copies and 1 Flash copy, keeping
                    // three Flash copies.
                    if (ownFlashNum <= 3)
                    {
                        normalBreakCount[cd.m_Rarity - 1] += ownNormalNum + ownFlashNum - 3;
                        int resultLingshi = GetBreakLingshi(cd, EOwnCardType.Normal) * (ownNormalNum + ownFlashNum - 3);
                        normalTotalLingshi[cd.m_Rarity - 1] += resultLingshi;
                    }
                    else
                    {
                        normalBreakCount[cd.m_Rarity - 1] += ownNormalNum;
                        flashBreakCount[cd.m_Rarity - 1] += ownFlashNum - 3;

                        int resultLingshi1 = GetBreakLingshi(cd, EOwnCardType.Normal) * ownNormalNum;
                        normalTotalLingshi[cd.m_Rarity - 1] += resultLingshi1;

                        int resultLingshi2 = GetBreakLingshi(cd, EOwnCardType.Flash) * (ownFlashNum - 3);
                        flashTotalLingshi[cd.m_Rarity - 1] += resultLingshi2;
                    }
                }
                else
                {
                    if (ownNormalNum <= 3)
                    {
                        flashBreakCount[cd.m_Rarity - 1] += ownNormalNum + ownFlashNum - 3;
                        int resultLingshi = GetBreakLingshi(cd, EOwnCardType.Flash) * (ownNormalNum + ownFlashNum - 3);
                        flashTotalLingshi[cd.m_Rarity - 1] += resultLingshi;
                    }
                    else
                    {
                        normalBreakCount[cd.m_Rarity - 1] += ownNormalNum - 3;
                        flashBreakCount[cd.m_Rarity - 1] += ownFlashNum;

                        int resultLingshi1 = GetBreakLingshi(cd, EOwnCardType.Normal) * (ownNormalNum - 3);
                        int resultLingshi2 = GetBreakLingshi(cd, EOwnCardType.Flash) * ownFlashNum;
                        normalTotalLingshi[cd.m_Rarity - 1] += resultLingshi1;
                        flashTotalLingshi[cd.m_Rarity - 1] += resultLingshi2;
                    }
                }
             


               
            }
            //显示界面更新
            for (int i = 0; i < 3; ++i)
            {
                // The text holds the Normal count, then a separator and the Flash count when there
                // is any. If only Flash copies would break, the text begins with the separator.
                string countStr = "";
                if(normalBreakCount[i] + flashBreakCount[i] == 0)
                {
                    countStr = "0";
                }
                else
                {
                    if (normalBreakCount[i] > 0)
                    {
                        countStr = normalBreakCount[i].ToString();
                    }
                    if(flashBreakCount[i] > 0)
                    {
                        countStr += "|闪" + flashBreakCount[i].ToString();
                    }
                }

                
                m_Panel_BatchBreak.FindChild("Panel_Rarity_" + (i + 1)).GetComponent<Text>().text = countStr;

                int rarityTotal = normalTotalLingshi[i] + flashTotalLingshi[i];
                m_Panel_BatchBreak.FindChild("Lingshi_" + (i+1) + "/Text_Num").GetComponent<Text>().text = "+" + rarityTotal;
                totalLingshi += rarityTotal;
            }

            m_Panel_BatchBreak.FindChild("Lingshi_Total/Text_Num").GetComponent<Text>().text = "+" + totalLingshi;

            // The start button is greyed out when nothing would yield Lingshi.
            UiUtil.SetImageGrayStyle(m_Panel_BatchBreak.FindChild("Btn_StartBreak").gameObject, totalLingshi == 0);
        }

        /// <summary>
        /// Set 3 costs m_PiecesNum pieces, and for Flash that is multiplied by the m_HechengFlash
        /// entry; for example, 10 pieces times 3 costs 30. Other sets read m_BuildLingshis by set
        /// minus one, own type and rarity column. The set 3 branch takes the rarity from
        /// GetRarity() and the other branch from m_Rarity.
        /// </summary>
        public static int GetBuildFee(CardData cardData, EOwnCardType ownType)
        {
            int cost = 0;
            if (cardData.GetSetNo() == 3)
            {
                cost = cardData.m_PiecesNum;
                if (ownType == EOwnCardType.Flash)
                {
                    int rarity = cardData.GetRarity();
                    if (cardData.IsXiyouCard())
                    {
                        rarity = 0;
                    }
                    if (cardData.IsCommemorateCard())//纪念
                    {
                        rarity = 4;
                    }
                    int buildCostDecCount = ValueConfigs.GetInstance().m_HechengFlash[cardData.GetSetNo() - 1, rarity];
                    cost = cost * buildCostDecCount;
                }
            }
            else
            {
                int rarity = cardData.m_Rarity;
                if (cardData.IsXiyouCard())
                {
                    rarity = 0;
                }
                if (cardData.IsCommemorateCard())//纪念
                {
                    rarity = 4;
                }
                cost = ValueConfigs.GetInstance().m_BuildLingshis[cardData.GetSetNo() - 1, (int)ownType, rarity];
            }
            
            return cost;
        }

        /// <summary>
        /// Uses the same column mapping as GetBuildFee: Xiyou cards use 0, commemorate cards use 4,
        /// and commemorate wins when both flags hold.
        /// </summary>
        public static int GetBreakLingshi(CardData cardData, EOwnCardType ownType)
        {
            int rarity = cardData.m_Rarity;
            if (cardData.IsXiyouCard())
            {
                rarity = 0;
            }
            if (cardData.IsCommemorateCard())//纪念
            {
                rarity = 4;
            }
            return ValueConfigs.GetInstance().m_BreakLingshis[cardData.GetSetNo() - 1, (int)ownType, rarity];
        }

        /// <summary>
        /// Saves the toggle's current isOn rather than the isChecked argument, then recomputes the
        /// whole preview, since InitBatchBreakInfo reads that toggle.
        /// </summary>
        void OnClick_SwitchNormalFlashFirst(bool isChecked)
        {
            SoundPlayMgr.GetInstance().PlayEffect("ClickBox", ESoundPlayChannel.None);
            Toggle toggle = m_Panel_BatchBreak.FindChild("Toggle_OnlyFullFlash").GetComponent<Toggle>();
            Util.SetSaveIndex("BreakUI_OnlyFullFlash", toggle.isOn ? 1 : 0);
            InitBatchBreakInfo();
        }
    }
}
