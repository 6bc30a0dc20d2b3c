/*
 * Runs a pop-up table where cards are shown in pages, picked, reordered or just viewed, and then
 * handed back to their zones. SetTransRoot binds the scene nodes once. Each use then runs
 * ActiveTable, Init(type), PushCard for every card and PushCardEnded. CreatePageLayout clones one
 * page container per six cards and queues move actions on each card; the last queued callback runs
 * AllCardsEntryFinished, which sets labels, buttons and the right panel for the current m_BhvType.
 * Clicks and drags change card state, the confirm and close handlers pass m_Cards to the
 * registered callbacks, and CloseTable sends the cards back and resets the shared state. Because
 * ActiveTable resets m_BhvType to None, Init must come after it.
 */
using UnityEngine;
using UnityEngine.Events; // Required when Using UnityEvents
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic; // Required for List container
using GamePlugin;
using LitJson;
using DG.Tweening;
using System;

namespace GameDll
{
    public class ChooseTable
    {
        /// <summary>
        /// Table cards in slot order: page p holds indices p*m_MaxPerPage up to the next page's
        /// start. ChangeCardPos and AppendToEmptySlot keep this order in step with the slot panels.
        /// </summary>
        public List<Card> m_Cards = new List<Card>();

        /// <summary>
        /// Number of cards the player must pick. Zero or less skips the count check in
        /// OnClickFinish and hides the counter text.
        /// </summary>
        public int m_NeedChooseNum;
        /// <summary>
        /// Slots per page; with 6 slots, 14 cards give 14/6 = 2 with remainder 2, so 3 pages.
        /// </summary>
        public int m_MaxPerPage = 6;
        /// <summary>
        /// Distance between page containers; GotoPage applies it on the y axis.
        /// </summary>
        public float m_PageGap = 1600;
        /// <summary>
        /// Replaced in SetTransRoot by the local position of the CardCt template, which every
        /// cloned page starts from.
        /// </summary>
        public Vector3 m_CtOrgPos = new Vector3(0, 0, 7); 
        Animation m_Anim;

        Transform m_HiddenBtn;
        Transform m_BgTrans;
        public Transform m_TableRoot;

        /// <summary>
        /// Graveyard being browsed in SeeGraveyardCards mode; compared with the local fighter's
        /// graveyard to pick the tip text. CloseTable clears it.
        /// </summary>
        public CardZone m_GravyZone;

        Transform m_TransRoot;

        /// <summary>
        /// Template grid and slot panel under CardCt/mask; CreatePageLayout clones the slot panel
        /// once per card.
        /// </summary>
        Transform m_CardCt;
        Transform m_SamplePanel;
        public Transform m_Btn;
        Transform m_BtnClose;
        Transform m_Title;

        Transform m_WhoFirstTip;
        Transform m_SelectNumText;
        Transform m_PageText;
        Transform m_ReasonText;
        Transform m_TipsText;
        Transform m_DuiShouText;
        Transform m_CountingText;

        Transform m_RightPanel;

        Transform m_BtnPrePage;
        Transform m_BtnNextPage;

        /// <summary>
        /// Both receive the whole m_Cards list, not only the selected cards; callers read
        /// Card.m_State or use GetSelectedCards.
        /// </summary>
        public delegate void ChooseFinishedCallBack(List<Card> cards);
        public delegate void CloseButtonCallBack(List<Card> cards);

        /// <summary>
        /// Set together by SetCallBackArgs and zeroed by Init.
        /// </summary>
        uint m_ResolveSerialId = 0;
        uint m_CasterCardSerialId = 0;

        /// <summary>
        /// True from ActiveTable until CloseTable; the delayed click handlers check it again
        /// because the table may close during their 0.1 s wait.
        /// </summary>
        bool m_IsAvtived = false;

        public BhvArgType m_BhvType;

        /// <summary>
        /// Counts PushCard calls since the last Init.
        /// </summary>
        int m_CardCounter = 0;

        /// <summary>
        /// Sort-mode drag state: m_DragCard is the card picked up first and m_CollCard is the card
        /// currently hovered during a drag.
        /// </summary>
        public Card m_DragCard = null;
        public Card m_CollCard = null;

        /// <summary>
        /// Cleared by CloseTable, so each session must register them again after opening.
        /// </summary>
        public ChooseFinishedCallBack m_CallBackFun;
        public CloseButtonCallBack m_CloseCallBackFun;
        

        /// <summary>
        /// Mode-specific argument. In ConfirmTriggerMagic mode AllCardsEntryFinished casts it to
        /// ConfirmTriggerMagicBhvArg, so it must hold that type then.
        /// </summary>
        public object m_Tag = null;
        
        /// <summary>
        /// Page count from the latest CreatePageLayout and the index of the page shown, kept in
        /// 0..m_PageNum-1 by the paging methods.
        /// </summary>
        public int m_PageNum = 0;
        public int m_CurPageId = 0;

        /// <summary>
        /// Reason line; shown in ReasonText only when it is neither null nor empty.
        /// </summary>
        public string m_ResonStr = null;

        /// <summary>
        /// Init sets this back to null, so NeedSetReadyForBhv has to be called after Init to take
        /// effect; AllCardsEntryFinished calls SetReady(true) on it.
        /// </summary>
        SceneBehaviour m_SetReadySceneBhv = null;// 用以sceneBhv通知CloseTable调用，SetReady

        /// <summary>
        /// Captured in SetTransRoot so that CloseTable can undo the fade started in
        /// MoveToScreenCenter.
        /// </summary>
        Color backgroundColor;                   // 手动还原原来颜色

        public void NeedSetReadyForBhv(SceneBehaviour bhv)
        {
            m_SetReadySceneBhv = bhv;
        }
        //设置表格
        public void SetTransRoot(Transform trans)
        {
            // Binds every node the other methods use, so it must run before any of them; each path
            // is looked up exactly as written.
            m_Anim = trans.gameObject.GetComponent<Animation>();
            m_TableRoot = trans;
            m_BgTrans = trans.FindChild("background");
            // The background and hide button get touch-event components so clicks on them reach
            // the scene's touch handling.
            Util.AddComponent<SceneObjTouchEvent>(m_BgTrans.gameObject);
            m_TransRoot = trans.FindChild("root");
            m_Btn = m_TransRoot.FindChild("rightPanel/TableChooseEnd");
            UiUtil.BtnAddOnClickListener(m_Btn.gameObject, OnClickFinish);

            m_HiddenBtn = trans.FindChild("tableHiddenBtn");
            Util.AddComponent<SceneObjTouchEvent>(m_HiddenBtn.gameObject);
            // The hide button stays hidden until AllCardsEntryFinished shows it for modes that
            // allow it.
            m_HiddenBtn.gameObject.SetActive(false);

            m_BtnClose = m_TransRoot.FindChild("rightPanel/TableChooseClose");
            UiUtil.BtnAddOnClickListener(m_BtnClose.gameObject, OnClickClose);

            // The CardCt template itself never holds cards; its mask children supply the grid and
            // the sample slot panel that get cloned.
            Transform mask = m_TransRoot.FindChild("CardCt").FindChild("mask");
            m_CardCt = mask.FindChild("Grid");
            m_SamplePanel = mask.FindChild("Panel");

            m_BtnPrePage = m_TransRoot.FindChild("TablePerPage");
            m_BtnNextPage = m_TransRoot.FindChild("TableNextPage");

            UiUtil.BtnAddOnClickListener(m_BtnPrePage.gameObject, GotoPerPage);
            UiUtil.BtnAddOnClickListener(m_BtnNextPage.gameObject, GotoNextPage);

            // Pages are placed relative to this measured position rather than the field's default
            // value.
            m_CtOrgPos = m_TransRoot.FindChild("CardCt").localPosition;

            m_TransRoot.FindChild("rightPanel/layoutGroup").gameObject.SetActive(true);

            m_PageText = m_TransRoot.FindChild("PageText");
            m_TipsText = m_TransRoot.FindChild("rightPanel/layoutGroup/TipsText ");
            m_ReasonText = m_TransRoot.FindChild("rightPanel/layoutGroup/ReasonText");
            m_SelectNumText = m_TransRoot.FindChild("rightPanel/layoutGroup/SelectNumText");
            m_Title = m_TransRoot.FindChild("rightPanel/TitleText");

            m_WhoFirstTip = m_TransRoot.FindChild("rightPanel/XianshouText");
            m_DuiShouText = m_TransRoot.FindChild("rightPanel/DuishouText");
            

            m_CountingText = m_TransRoot.FindChild("Counting");

            m_RightPanel = m_TransRoot.FindChild("rightPanel");
            // The right panel and countdown start hidden; AllCardsEntryFinished and UpdateCounting
            // turn them on.
            m_RightPanel.gameObject.SetActive(false);
            m_CountingText.gameObject.SetActive(false);

            // This reads the same background material that MoveToScreenCenter fades and CloseTable
            // restores.
            backgroundColor = m_TableRoot.Find("background").GetComponent<MeshRenderer>().material.color;
            // The first call stores both layouts while the nodes are still in their authored
            // places.
            SetPanelLayout();
        }
        /// <summary>
        /// Moves the buttons, layout group and title between two stored layouts: the deal-hand
        /// layout is used for DealHandCards and DealHandCardsResult, and the normal layout for
        /// every other mode.
        /// </summary>
        public void SetPanelLayout()
        {
            bool useDealHandLayout = false;
            if(m_BhvType == BhvArgType.DealHandCards || m_BhvType == BhvArgType.DealHandCardsResult)
            {
                useDealHandLayout = true;
            }

            // NormalPos must hold a child with the same name as each moved node; it supplies that
            // node's "normal" position.
            Transform layoutNode = m_TransRoot.FindChild("rightPanel/NormalPos");


            Transform[] tr =
            {
                m_Btn,m_BtnClose,
                m_TransRoot.FindChild("rightPanel/layoutGroup"),
                m_Title,
            };

            for (int i = 0; i < tr.Length; i++)
            {
                Transform t = tr[i];
                // Positions are stored only once per node. A later call would otherwise store an
                // already-moved position as "dealhand", because the authored position counts as
                // the deal-hand one.
                if (t.gameObject.GetComponent<DataComponent>() == null)
                {
                    DataComponent dc = t.gameObject.AddComponent<DataComponent>();
                    dc.AddObject("dealhand", t.localPosition);
                    dc.AddObject("normal", layoutNode.Find(t.name).localPosition);
                }
            }

            string key = "normal";
            if(useDealHandLayout)
            {
                key = "dealhand";
            }

            for (int i = 0; i < tr.Length; i++)
            {
                Transform t = tr[i];
                Vector3 posv3 = (Vector3)t.gameObject.GetComponent<DataComponent>().GetObject(key);
                t.localPosition = posv3;
            }

            // Image1 shows only in the deal-hand layout and Image2 only in the normal layout.
            m_TransRoot.FindChild("rightPanel/Image1").gameObject.SetActive(useDealHandLayout);
            m_TransRoot.FindChild("rightPanel/Image2").gameObject.SetActive(!useDealHandLayout);
        }


        /// <summary>
        /// 开启表格
        /// </summary>
        /// <param name="uactoin">开启动画结束回调</param>
        public void ActiveTable(UnityAction uactoin) 
        {
            // Opening an active table first closes it, which releases its old cards and clears its
            // callbacks.
            if (IsActived())
            {
                CloseTable(true);
            }

            m_TableRoot.gameObject.SetActive(true);
            m_HiddenBtn.gameObject.SetActive(false);
            m_TransRoot.gameObject.SetActive(true);
            m_PageText.gameObject.SetActive(false);
            m_BtnPrePage.gameObject.SetActive(false);
            m_BtnNextPage.gameObject.SetActive(false);

            m_IsAvtived = true;

            // Closes any open card preview before the table animation starts.
            GameScene.ClosePreviewCard(null);

            ShowHiddenText();

            // Resets the mode, so Init(bhvType) has to follow this call.
            m_BhvType = BhvArgType.None;
            // uactoin is passed to the table animation as its callback.
            Util.PlayAnimation(m_TableRoot, "choosetable", 0f, uactoin);

            // This marker on the confirm button is shown again only by AllCardsEntryFinished in
            // DealHandCards mode.
            Transform suo = m_Btn.Find("UI_kuang01");
            if(suo != null)
            {
                suo.gameObject.SetActive(false);
            }
                
        }

        public bool IsActived()
        {
            return m_IsAvtived;
        }
        //初始化表格到初始状态
        public void Init(BhvArgType bhvType)
        {

            // Removes the page containers left from the previous layout before new cards are
            // pushed.
            Util.SafeDestroyObjectChildren(m_TransRoot.FindChild("CardMaskLayer"));

            m_PageNum = 0;
            m_BhvType = bhvType;
            this.m_Cards.Clear();
            m_CardCounter = 0;
            m_NeedChooseNum = 0;
            m_ResolveSerialId = 0;
            m_CasterCardSerialId = 0;
            m_Btn.gameObject.SetActive(false);
            m_BtnClose.gameObject.SetActive(false);
            m_ResonStr = "";
            
            m_SetReadySceneBhv = null;

            m_Tag = null;

            // Runs after m_BhvType is set so the layout matches the new mode.
            SetPanelLayout();

            m_RightPanel.gameObject.SetActive(false);
        }

        /// <summary>
        /// Takes one card out of the table. It clears the card's state and highlight, moves it to
        /// the scene root at the same world position, and then destroys it, leaves it in place or
        /// sends it back to its zone, depending on kill, withAct and whether it has a zone.
        /// </summary>
        public void RemoveCard(Card cd,bool withAct = true,bool kill = true)
        {
            m_Cards.Remove(cd);

            cd.SetInChooseTable(null);

            cd.m_State = Card.EState.None;       // 将卡牌释放出表格时，状态务必设为None，避免出现与表格中无关卡牌状态及显示不同步情况
            // foucsDelete set to true removes the deal-mode mark and turns the glow off instead of
            // toggling them.
            SetCardHighLight(cd, true);
            cd.GetTransform().SetParent(GameScene.GetRootTransform(), true);



            ParticleSystemMgr.ShowEffect(cd.GetTransform(), ParticleConfig.ParticleType_CardHighLight, false);

            // A card with no zone has nowhere to return, so with kill set only its render object
            // is destroyed.
            if (cd.GetCardZone() == null && kill)
            {
                cd.GetCardRender().DestroyObject();
                return;
            }

            

            // withAct false leaves the card at the scene root with no animation.
            if(!withAct || cd.GetCardZone() == null)
            {
                return;
            }

            

            // Moves the card back into its zone over 0.3 s.
            cd.GetActionHandler().PushAction(CardAction.CreateEnterZone(0.3f, cd.GetCardZone(), 0));

            // Hand and stack zones also queue a relayout after the card arrives, so the other
            // cards make room for it.
            if(cd.GetCardZone().GetCardZoneType() == ECardZone.Hand || cd.GetCardZone().GetCardZoneType() == ECardZone.Stack)
            {
                CardAction action2 = CardAction.CreateCallBackFun();
                action2.m_CallBackFun1 += CardZoneLayout.RefreshCardZoneCallBack;
                CardZoneLayout.RefreshZoneArg arg = new CardZoneLayout.RefreshZoneArg();
                arg.m_Card = cd;
                arg.m_Zone = cd.GetCardZone();
                arg.m_IsInCard = false;

                action2.m_CallFunArg1 = (System.Object)arg;


                cd.PushAction(action2);
            }
        }


        // 创建发牌时的卡牌位置
        public void InitCardCtLine()
        {
            // Builds one placeholder slot per table card, named CardCtLine_1, CardCtLine_2 and so
            // on, which MoveToScreenCenter looks up by name. The line is hidden in modes other
            // than the two deal modes.
            Transform root_ctLine = m_TransRoot.FindChild("CardCtLine");
            Transform grid_ctLine = root_ctLine.FindChild("mask/Grid");
            Transform panel_ctLine = root_ctLine.FindChild("mask/Panel");

            if (BhvArgType.DealHandCards != m_BhvType && BhvArgType.DealHandCardsResult != m_BhvType)
            {
                root_ctLine.gameObject.SetActive(false);
                return;
            }

            // Old placeholders are destroyed first, so numbering starts again at 1 on every call.
            Util.SafeDestroyObjectChildren(grid_ctLine);
            root_ctLine.gameObject.SetActive(true);
            int i = 1;
            foreach (Card card in m_Cards)
            {
                Transform posTrans_ctLine = GameObject.Instantiate(panel_ctLine,grid_ctLine);
                posTrans_ctLine.gameObject.SetActive(true);
                posTrans_ctLine.name = "CardCtLine_" + i;
                ++i;
            }
        }        
        /// <summary>
        /// 移动到屏幕中心，为播放移动到手牌区动画做准备
        /// </summary>
        public float MoveToScreenCenter(List<Card> cards)
        {
            // Outside the two deal modes nothing is queued and 0 seconds is returned.
            if (BhvArgType.DealHandCards != m_BhvType && BhvArgType.DealHandCardsResult != m_BhvType)
            {
                return 0;
            }

            Transform root_ctLine = m_TransRoot.FindChild("CardCtLine");
            Transform grid_ctLine = root_ctLine.FindChild("mask/Grid");
            Transform panel_ctLine = root_ctLine.FindChild("mask/Panel");


            float moveTime = 0.4f;
            float delayTime = 0.1f;
            float toZoneTime = 0.5f;

            root_ctLine.gameObject.SetActive(true);
            int i = 1;


            // Card i (counting from 1) goes to placeholder CardCtLine_i, so the list must have no
            // more cards than the placeholders InitCardCtLine built. Each card queues: move 0.4 s,
            // wait 0.1 s, then enter its zone over 0.5 s.
            foreach (Card card in cards)
            {
                HidenHandCardText(card, false);
                Transform posTrans_ctLine = grid_ctLine.Find("CardCtLine_" + i);
                card.GetTransform().SetParent(posTrans_ctLine, true);

                SetCardHighLight(card, true);

                card.GetActionHandler().PushAction(CardAction.CreateMoveTo(posTrans_ctLine, moveTime, false));
                card.GetActionHandler().PushAction(CardAction.CreateDelayTime(delayTime));
                if (card.GetGameObject())
                {
                    // Activates the card's back-side Bg node only when the local fighter cannot
                    // see the card's zone.
                    UiUtil.SafeActiveObject(card.GetGameObject().transform.Find("otherMesh/bg/Bg"), !card.GetCardZone().m_IsLocalFighterCanSee);
                }
                // Only the final card carries the extra callbacks. Before its zone move, the
                // background fades out over 0.5 s and 0.2 s later every card switches to hand
                // shadow and BG mode.
                if (i == cards.Count)
                {
                    CardAction action = CardAction.CreateCallBackFun();


                    action.m_CallBackFun = delegate
                    {
                        m_TableRoot.Find("background").GetComponent<MeshRenderer>().material.DOFade(0, toZoneTime);

                        Util.DelayCall(0.2f, m_TableRoot.gameObject, delegate
                        {
                            foreach (Card cd in cards)
                            {
                                if (cd.GetCardRender() != null)
                                {
                                    cd.GetCardRender().ShowBetweenHandShadow(true);
                                    cd.GetCardRender().Set_BGMode(true);
                                }
                            }
                        });
                        
                    };

                    card.GetActionHandler().PushAction(action);
                }

                card.GetActionHandler().PushAction(CardAction.CreateEnterZone(toZoneTime, card.GetCardZone(), 0));
                // After the final card's zone move, the table closes, which restores the
                // background colour faded above.
                if (i == cards.Count)
                {
                    CardAction action = CardAction.CreateCallBackFun();
                    action.m_CallBackFun = delegate
                    {
                        CloseTable(true);
                    };
                    card.GetActionHandler().PushAction(action);
                }


                ++i;
            }

            // Returns 0.4 + 0.1 + 0.5 = 1.0 s, the length of one card's chain. It does not count
            // actions that were already queued on the cards.
            return moveTime + delayTime + toZoneTime;
        }

        /// <summary>
        /// 关闭表格
        /// </summary>
        /// <param name="killData">是否清除数据</param>
        public void CloseTable(bool killData = true)
        {
            
            //遍历表格中的牌
            int i = 0;

            // Zones that received cards, each listed once, so each zone is relaid out only one
            // time after the loop.
            List<CardZone> affectZone = new List<CardZone>();

            foreach (Card cd in m_Cards)
            {
                ++i;

                //让手牌不属于表格管理
                cd.SetInChooseTable(null);
                cd.m_State = Card.EState.None;
                
                SetCardHighLight(cd, true);
                // In DealHandCards mode cards go straight under their zone's transform, so each
                // card must have a zone there; in other modes they go to the scene root.
                if (BhvArgType.DealHandCards == m_BhvType)
                {
                    cd.GetTransform().SetParent(cd.GetCardZone().m_Transform,true);
                }
                else
                {
                    cd.GetTransform().SetParent(GameScene.GetRootTransform(), true);
                }
                //判断场景中是否存储这张牌
                if (!Scene.Get().m_Cards.ContainsValue(cd))
                {
                    if(cd.GetCardZone() == null)
                    {
                        cd.Destory();
                    }else if(!affectZone.Contains(cd.GetCardZone()))
                    {
                        affectZone.Add(cd.GetCardZone());
                    }

                }
                else
                {
                    if (!affectZone.Contains(cd.GetCardZone()))
                    {
                        affectZone.Add(cd.GetCardZone());
                    }

                    //会失去显示
                    if (BhvArgType.ConfirmTriggerMagic == m_BhvType)
                    {
                        if(!cd.GetCardZone().m_IsLocalFighterCanSee)
                        {
                            cd.GetGameObject().SetActive(false);
                        }
                    }
                }

                // Puts back the zone-specific text and shadow that were changed while the card was
                // in the table.
                HidenHandCardText(cd, true);

            }
            foreach(CardZone zone in affectZone)
            {
                CardZoneLayout.RefreshCardZone(zone);

            }


            // During the local player's own action step, the card tips in the local hand are
            // turned off.
            if(Scene.IsSelfActionStep())
            {
                CardOperationTip.SetCardsTipInHand(Scene.Get().GetLocalFighter().m_HandZone, false);
            }

            // Removes every page container and slot panel. The cards were moved out above, so they
            // are not destroyed with them.
            Util.SafeDestroyObjectChildren(m_TransRoot.FindChild("CardMaskLayer"));
            m_Btn.gameObject.SetActive(false);
            m_TransRoot.gameObject.SetActive(false);
            m_TableRoot.gameObject.SetActive(false);
            m_HiddenBtn.gameObject.SetActive(false);
            m_IsAvtived = false;

            // Callbacks and drag state are cleared, so a later click on a closed table calls
            // nothing.
            m_CallBackFun = null;
            m_CloseCallBackFun = null;
            m_DragCard = null;
            m_CollCard = null;
            //清空表格中放置的牌
            m_Cards.Clear();
            m_GravyZone = null;

            //隐藏文字
            m_WhoFirstTip.gameObject.SetActive(false);
            m_SelectNumText.gameObject.SetActive(false);
            m_PageText.gameObject.SetActive(false);
            m_ReasonText.gameObject.SetActive(false);
            m_TipsText.gameObject.SetActive(false);
            m_DuiShouText.gameObject.SetActive(false);
            m_CountingText.gameObject.SetActive(false);

            m_BhvType = BhvArgType.None;

            m_RightPanel.gameObject.SetActive(false);

            // Stops any fade still running on the background before its colour is restored;
            // otherwise the tween would keep changing the colour.
            m_TableRoot.Find("background").GetComponent<MeshRenderer>().material.DOKill();
            m_TableRoot.Find("background").GetComponent<MeshRenderer>().material.color = backgroundColor;
        }

        //在表格栏放入一张手牌
        public void PushCard(Card cd)
        {
            // Adds the card to the list only. It is parented, laid out and marked as being in the
            // table later, in CreatePageLayout.
            if (cd == null)
                return;

            m_Cards.Add(cd);

            cd.m_State = Card.EState.None;
            m_CardCounter++;

            HidenHandCardText(cd, false);
        }

        /// <summary>
        /// Takes an object argument so it can be queued as a card callback in CreatePageLayout; it
        /// switches the card to its in-table text state.
        /// </summary>
        void ShowHandCardText(System.Object cd)
        {

            HidenHandCardText(cd as Card, false);


        }

        /// <summary>
        /// isInHand true puts a card back in its zone look and false gives it the in-table look.
        /// Only graveyard and hand cards are affected, and cards without a zone or render are
        /// skipped.
        /// </summary>
        void HidenHandCardText(Card cd, bool isInHand)
        {
            if (cd == null)
                return;

            if (cd.GetCardZone() != null && cd.GetCardRender() != null)
            {
                // 废牌
                if (cd.GetCardZone().GetCardZoneType() == ECardZone.Graveyard)
                {
                    cd.GetCardRender().HidenTextInGraveyard(isInHand);
                }

                if (cd.GetCardZone().GetCardZoneType() == ECardZone.Hand)
                {
                    // The shadow flag is the opposite of isInHand, so the between-hand shadow
                    // shows while the card is in the table.
                    cd.GetCardRender().HidenTextInHand(isInHand);

                    //手牌底部暗影显示
                    
                    cd.GetCardRender().ShowBetweenHandShadow(!isInHand);
                    
                }
            }
        }

        // trans点击文字
        public void SetTextForTrans(Transform trans, string text)
        {
            // Writes the label through a TextMesh or a UI Text on the child named Text, or both if
            // both exist; with no such child nothing changes.
            Transform textTran = trans.FindChild("Text");
            if(textTran != null)
            {
                if (textTran.GetComponent<TextMesh>() != null)
                {
                    textTran.GetComponent<TextMesh>().text = text;
                }

                if (textTran.GetComponent<Text>() != null)
                {
                    textTran.GetComponent<Text>().text = text;
                }
            }
            
        }

        public void SetTextForTrans(Transform trans, string text,Color color)
        {
            // Sets the text through the other overload first, then colours the same components.
            SetTextForTrans(trans, text);
            Transform textTran = trans.FindChild("Text");
            if (textTran != null)
            {
                if (textTran.GetComponent<TextMesh>() != null)
                {
                    textTran.GetComponent<TextMesh>().color = color;
                }

                if (textTran.GetComponent<Text>() != null)
                {
                    textTran.GetComponent<Text>().color = color;
                }
            }
        }

        
        public void EnableConfirmBtn(bool enable)
        {
            m_Btn.gameObject.SetActive(enable);
        }

        public void EnableCancelBtn(bool enable)
        {
            m_BtnClose.gameObject.SetActive(enable);
        }



        /// <summary>
        /// True in watch mode except when browsing a graveyard or the player's own library. The
        /// confirm, close, empty-space, click, release and drag handlers all stop on it, though
        /// clicks and releases flagged as coming from the server bypass it.
        /// </summary>
        public bool IsForbidenOperation()
        {
            return Scene.Get().m_IsWatchMode && m_BhvType != BhvArgType.SeeGraveyardCards && m_BhvType != BhvArgType.SeeSelfLibraryCards;
        }

        //展开全部展示完成
        public void AllCardsEntryFinished()
        {

            

            // Page arrows and the page counter appear only when there is more than one page.
            if (m_PageNum > 1)
            {
                m_PageText.gameObject.SetActive(true);
                m_BtnPrePage.gameObject.SetActive(true);
                m_BtnNextPage.gameObject.SetActive(true);
            }

            m_TipsText.gameObject.SetActive(false);
            m_HiddenBtn.gameObject.SetActive(true);
            m_Title.gameObject.SetActive(true);
            SetTextForTrans(m_Btn, "确定");
            m_Btn.gameObject.SetActive(true);
            // The common cancel button appears only in mode None when skill arguments do not force
            // the operation. The mode branches below can override any of these settings, since
            // they run afterwards.
            if(!Scene.Get().m_SetSkillArgs.IsForceOperate() && m_BhvType == BhvArgType.None)
            {
                m_BtnClose.gameObject.SetActive(true);
                SetTextForTrans(m_BtnClose, "取消");
            }
            else
            {
                m_BtnClose.gameObject.SetActive(false);
            }
            
            // In forbidden (watch) mode both buttons are greyed but stay visible.
            if(IsForbidenOperation())
            { 
                UiUtil.SetImageGrayStyle(m_Btn.gameObject,true);
                UiUtil.SetImageGrayStyle(m_BtnClose.gameObject, true);
            }
            else
            {
                UiUtil.SetImageGrayStyle(m_Btn.gameObject, false);
                UiUtil.SetImageGrayStyle(m_BtnClose.gameObject, false);
            }

            bool normalTableTip = true;

            if (m_BhvType == BhvArgType.DealHandCards)
            {

                // Sends a JSON object whose fun field names RecordDupAction_DealHand and whose arg
                // field is the string "0" to the main camera's OnCallLuaFunWithArg message.
                JsonData jd = new JsonData();

                jd["fun"] = "RecordDupAction_DealHand";
                jd["arg"] = "" + 0;

                MainMonoBehaviour.s_MainCamera.SendMessage("OnCallLuaFunWithArg", JsonMapper.ToJson(jd));




                ShowWhoFirst(true);

                Transform suo = m_Btn.Find("UI_kuang01");
                if (suo != null)
                {
                    suo.gameObject.SetActive(true);
                }

                CardData cardData = Scene.Get().GetOpponentFighter().m_HeroCard.GetCardData();

                {

                    // Show type 2 is view-only: a single continue button and no replacement. Other
                    // show types let the player pick up to m_NeedChooseNum cards to swap, and the
                    // reason text is filled here.
                    if (Scene.Get().m_ShowCardType == 2)
                    {
                        m_Btn.gameObject.SetActive(true);
                        m_Title.gameObject.SetActive(true);
                        m_BtnClose.gameObject.SetActive(false);

                        SetTextForTrans(m_Btn, "点击继续");
                        SetTextForTrans(m_Title, "你的初始手牌");

                        m_TipsText.gameObject.SetActive(false);
                    }
                    else
                    {
                        m_BtnClose.gameObject.SetActive(false);

                        SetTextForTrans(m_Btn, "确定");
                        SetTextForTrans(m_BtnClose, "保留");
                        SetTextForTrans(m_Title, "初始手牌");
                        SetTextForTrans(m_TipsText, "最多可更换" + m_NeedChooseNum + "张");
                        m_TipsText.gameObject.SetActive(true);
                        m_ResonStr = "更换手牌";
                    }


                }


                m_DuiShouText.gameObject.SetActive(true);
                string jobName = Scene.Get().GetOpponentFighter().m_JobName;
                // An empty job name falls back to the opponent hero card's name.
                if (jobName == "") jobName = cardData.GetName();

                SetTextForTrans(m_DuiShouText, jobName);

                Transform head = m_TransRoot.FindChild("rightPanel/DuishouText/headmask/head");
                if (head != null)
                {
                    // The head picture is the skill icon mapped to the opponent hero card's id,
                    // loaded into the head RawImage.
                    ushort avatarID = SkillIconDataMgr.GetInstance().GetIconId(cardData.GetId());
                    if (avatarID >= 0)
                    {
                        string textrueName = "skill" + avatarID;
                        TextureMgs.GetInstance().LoadTexture("ui/skillicon", textrueName, head.GetComponent<RawImage>());
                    }
                    // Hovering over the head or the player icon shows the opponent card node under
                    // DuishouText; leaving hides it.
                    EventTriggerListener.Get(head.gameObject).onEnter = ShowOppositeCard;
                    EventTriggerListener.Get(head.gameObject).onExit = HideOppositeCard;
                }



                // When hero skill tips apply, a copy of the scene's hero skill tip is placed in
                // that card node at one tenth scale.
                if (HeroTipPlane.CanShowHeroSkillTips(cardData))
                {
                    Transform p2 = Scene.Get().m_GameScene.m_TableRoot.Find("TabelCanvas/up/HeroSkillTip");
                    if(p2 != null)
                    {
                        Transform c = GameObject.Instantiate(p2,m_DuiShouText.Find("Card"));
                        c.localPosition = Vector3.zero;
                        c.localScale = new Vector3(0.1f, 0.1f, 0.1f);
                        c.gameObject.SetActive(true);
                    }
                    
                }

                EventTriggerListener.Get(m_RightPanel.Find("DuishouText/playerIcon/headbg").gameObject).onEnter = ShowOppositeCard;
                EventTriggerListener.Get(m_RightPanel.Find("DuishouText/playerIcon/headbg").gameObject).onExit = HideOppositeCard;
                HeadImageMgr.SetPlayerIcon(m_RightPanel.Find("DuishouText/playerIcon"), Scene.Get().GetOpponentFighter().m_HeadIcon, Scene.Get().GetOpponentFighter().m_Sex, true, true);

                m_RightPanel.Find("DuishouText/playerIcon/Text").GetComponent<Text>().text = Scene.Get().GetOpponentFighter().m_PlayerName;


                // Builds the placeholder line now, so MoveToScreenCenter can later find a slot for
                // each card.
                InitCardCtLine();

                // In the deal modes SetCardHighLight inverts the state, so this call makes every
                // unselected card glow at the start.
                foreach (Card cd in m_Cards)
                {
                    SetCardHighLight(cd, false);
                }

                m_HiddenBtn.gameObject.SetActive(false);
            }
            else if(m_BhvType == BhvArgType.DealHandCardsResult)
            {
                // The result view has no confirm button, no hide button and no right panel,
                // because normalTableTip is false.
                foreach (Card cd in m_Cards)
                {
                    SetCardHighLight(cd, false);
                }
                m_Btn.gameObject.SetActive(false);
                SetTextForTrans(m_Title, "更换后的手牌");
                m_HiddenBtn.gameObject.SetActive(false);
                SetTextForTrans(m_TipsText, "更换手牌完成");
                m_TipsText.gameObject.SetActive(true);

                normalTableTip = false;
            }
            else if (m_BhvType == BhvArgType.SortCard)
            {
                SetTextForTrans(m_Title, "调整排序");
                SetTextForTrans(m_Btn, "确定");
                SetTextForTrans(m_TipsText, "点击卡牌调整位置");
                m_TipsText.gameObject.SetActive(true);
                if (Scene.Get().m_IsWatchMode)
                {
                    UiUtil.SetImageGrayStyle(m_Btn.gameObject, true);
                }
            }
            else if (m_BhvType == BhvArgType.SearchCard)
            {
                SetTextForTrans(m_Title, "选择卡牌");
                SetTextForTrans(m_TipsText, "请选择" + m_NeedChooseNum + "张卡牌");
                m_TipsText.gameObject.SetActive(true);
                SetTextForTrans(m_Btn, "确定");
                if (Scene.Get().m_IsWatchMode)
                {
                    UiUtil.SetImageGrayStyle(m_Btn.gameObject, true);
                }
            }
            else if (m_BhvType == BhvArgType.SeeCard)
            {
                SetTextForTrans(m_Title, "查看卡牌");
                SetTextForTrans(m_Btn, "确定");
                if (Scene.Get().m_IsWatchMode)
                {
                    UiUtil.SetImageGrayStyle(m_Btn.gameObject, true);
                }
            }
            else if (m_BhvType == BhvArgType.SeeGraveyardCards)
            {
                m_Btn.gameObject.SetActive(true);
                SetTextForTrans(m_Title, "查看废卡堆");
                SetTextForTrans(m_Btn, "确定");

                // The tip says whose graveyard this is, judged by whether m_GravyZone is the local
                // fighter's graveyard.
                if (m_GravyZone == Scene.Get().GetLocalFighter().m_GraveyardZone)
                {
                    SetTextForTrans(m_TipsText,"查看自己的废卡堆");
                }
                else
                {
                    SetTextForTrans(m_TipsText, "查看对手的废卡堆");
                }

                m_TipsText.gameObject.SetActive(true);
                m_HiddenBtn.gameObject.SetActive(false);
            }
            else if (m_BhvType == BhvArgType.DiscardCard)
            {

                SetTextForTrans(m_Title, "弃牌");
                SetTextForTrans(m_TipsText, "请弃掉" + m_NeedChooseNum + "牌");
                m_TipsText.gameObject.SetActive(true);

                if (Scene.Get().m_IsWatchMode)
                {
                    UiUtil.SetImageGrayStyle(m_Btn.gameObject, true);
                }
            }
            else if (m_BhvType == BhvArgType.ReSelectCard)
            {
                m_Btn.gameObject.SetActive(true);
                m_BtnClose.gameObject.SetActive(true);
                SetTextForTrans(m_Title, "选择目标");
                SetTextForTrans(m_BtnClose, "取消");
                SetTextForTrans(m_TipsText, "请选择" + m_NeedChooseNum + "个目标");
                m_TipsText.gameObject.SetActive(true);
                if (Scene.Get().m_IsWatchMode)
                {
                    UiUtil.SetImageGrayStyle(m_Btn.gameObject, true);
                }
            }
            else if (m_BhvType == BhvArgType.ConfirmTriggerMagic)
            {
                m_Btn.gameObject.SetActive(true);
                m_BtnClose.gameObject.SetActive(false);
                SetTextForTrans(m_Title, "触发法术");
                SetTextForTrans(m_Btn, "确定");
                m_HiddenBtn.gameObject.SetActive(false);
                // The tip depends on whether the fighter that triggered the spell is the local
                // fighter.
                if(((ConfirmTriggerMagicBhvArg)m_Tag).m_OptFighterId == Scene.Get().m_LocalFighterIndex)
                {
                    SetTextForTrans(m_TipsText, "自己触发了法术");
                }else
                {
                    SetTextForTrans(m_TipsText, "对方触发了法术");
                }
                m_TipsText.gameObject.SetActive(true);
                if (Scene.Get().m_IsWatchMode)
                {
                    UiUtil.SetImageGrayStyle(m_Btn.gameObject, true);
                }
            }
            else if(m_BhvType == BhvArgType.SeeSelfLibraryCards)
            {
                m_Btn.gameObject.SetActive(true);
                SetTextForTrans(m_Title, "查看");
                SetTextForTrans(m_Btn, "确定");
                SetTextForTrans(m_TipsText, "查看自己的牌库");
                m_TipsText.gameObject.SetActive(true);
            }
            else if (m_BhvType == BhvArgType.SelectSkillIndex)
            {
                // Skill-index mode hides all controls. A choice is reported by releasing a card
                // (OnReleaseCard), and clicking empty space cancels.
                m_Btn.gameObject.SetActive(false);
                m_BtnClose.gameObject.SetActive(false);
                m_Title.gameObject.SetActive(false);
                m_TipsText.gameObject.SetActive(false);
                m_HiddenBtn.gameObject.SetActive(false);
            }
            else if (m_BhvType == BhvArgType.None)
            {
                m_Btn.gameObject.SetActive(true);
                m_BtnClose.gameObject.SetActive(true);
                SetTextForTrans(m_Title, "选择目标");
                SetTextForTrans(m_BtnClose, "取消");
                // A positive count is named in the tip; zero or less gives a generic tip.
                if (m_NeedChooseNum > 0)
                {
                    SetTextForTrans(m_TipsText, "请选择" + m_NeedChooseNum + "个目标");
                }
                else if(m_NeedChooseNum <= 0)
                {
                    SetTextForTrans(m_TipsText, "请选择目标");
                }
                m_TipsText.gameObject.SetActive(true);
                if (Scene.Get().m_IsWatchMode)
                {
                    UiUtil.SetImageGrayStyle(m_BtnClose.gameObject, true);
                    UiUtil.SetImageGrayStyle(m_Btn.gameObject, true);
                }
            }

            //需要选中？
            if (m_NeedChooseNum > 0 && m_BhvType != BhvArgType.DealHandCardsResult)
            {

                m_SelectNumText.gameObject.SetActive(true);
                SetSelectNumText(0, m_NeedChooseNum);
            }
            else
            {
                m_SelectNumText.gameObject.SetActive(false);
            }
            //需要描述？

            if (m_ResonStr != null && !m_ResonStr.Equals(""))
            {

                SetTextForTrans(m_ReasonText, m_ResonStr);
                m_ReasonText.gameObject.SetActive(true);

            }
            else
            {
                m_ReasonText.gameObject.SetActive(false);
            }

            // The panel's x is set to 10000 before the enter clip plays.
            if(normalTableTip)
            {
                m_RightPanel.gameObject.SetActive(true);
                Vector2 v = m_RightPanel.GetComponent<RectTransform>().anchoredPosition;
                v.x = 10000;
                m_RightPanel.GetComponent<RectTransform>().anchoredPosition = v;
                m_RightPanel.gameObject.GetComponent<Animation>().Play("ChooseTable_RightPanel_Enter");
            }

            // When Scene.TEST_RECONNECT is set, the cancel button is forced visible with a
            // different label.
            if (Scene.TEST_RECONNECT)
            {
                m_BtnClose.gameObject.SetActive(true);
                SetTextForTrans(m_BtnClose, "拔网线");
            }

            // Tells the registered scene behaviour that the table is ready now that the cards have
            // entered.
            if(m_SetReadySceneBhv != null)
            {
                m_SetReadySceneBhv.SetReady(true);
            }
            
            
        }

        void ShowOppositeCard(GameObject obj)
        {
            m_DuiShouText.Find("Card").gameObject.SetActive(true);
        }

        void HideOppositeCard(GameObject obj)
        {
            m_DuiShouText.Find("Card").gameObject.SetActive(false);
        }



        /// <summary>
        /// Marks the end of PushCard calls and builds the pages for the pushed cards.
        /// </summary>
        public void PushCardEnded()
        {
            CreatePageLayout();
        }
        /// <summary>
        /// Puts one card into the first slot panel with no children on the given page. The page
        /// container is found by the name CreatePageLayout gave it, built from type and page.
        /// </summary>
        public void AppendToEmptySlot(Card cd, BhvArgType type, int page = 0)
        {
            HidenHandCardText(cd, false);
            string pageCtStr = "PageCt" + type + "_" + page;
            Transform cardCt = m_TransRoot.FindChild("CardMaskLayer").FindChild(pageCtStr + "/mask/Grid");

            if (cardCt != null)
            {
                for (int i = 0; i < cardCt.childCount; ++i)
                {
                    Transform panel = cardCt.GetChild(i);
                    if (panel != null)
                    {
                        if (panel.childCount <= 0)
                        {
                            // The insert index follows the slot position: page 1, slot 2 with 6
                            // per page gives index 8. It must not be larger than m_Cards.Count. If
                            // no container or empty slot is found, the card is neither added nor
                            // moved.
                            m_Cards.Insert(m_MaxPerPage * page + i, cd);
                            cd.SetInChooseTable(this);
                            cd.SetSelStatus(false);
                            Vector3 cdLocalPos = panel.transform.localPosition;
                            // The slot is flattened to z = 0 and turned to the sample panel's
                            // rotation before the card moves to it over 0.3 s.
                            panel.transform.localPosition = new Vector3(cdLocalPos.x, cdLocalPos.y, 0);
                            panel.transform.localRotation = m_SamplePanel.localRotation;
                            CardAction action = CardAction.CreateMoveTo(panel.transform, 0.3f, cd.m_RenderType == ECardRenderType.Dummy);
                            action.m_LocalPos = new Vector3(0, 0, 0);
                            cd.PushAction(action);
                            cd.GetTransform().SetParent(panel, true);

                            return;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Splits m_Cards into pages and queues each card's entry. With no cards it goes straight
        /// to AllCardsEntryFinished.
        /// </summary>
        public void CreatePageLayout()
        {
            if (m_Cards.Count <= 0)
            {
                AllCardsEntryFinished();
                return;
            }

            // Rounds the page count up: 14 cards at 6 per page gives 2 with remainder 2, so 3
            // pages.
            int pageNum = m_Cards.Count / m_MaxPerPage;
            if (m_Cards.Count % m_MaxPerPage > 0)
                pageNum += 1;

            m_PageNum = pageNum;

            Card lastCard = m_Cards[m_Cards.Count - 1];

            for (int page = 0; page < pageNum; ++page)
            {
                //拷贝容器对象
                GameObject cardCt = GameObject.Instantiate(m_TransRoot.FindChild("CardCt").gameObject);
                // The container name includes the mode and the page index; GotoPage and
                // AppendToEmptySlot find it by this name, so m_BhvType must not change while the
                // pages exist.
                cardCt.name = "PageCt" + m_BhvType + "_" + page;

                Vector3 p1 = this.m_CtOrgPos;
                p1.x += page * m_PageGap;

                cardCt.transform.SetParent(m_TransRoot.FindChild("CardMaskLayer"));
                cardCt.transform.localPosition = this.m_CtOrgPos;
                cardCt.transform.localScale = m_TransRoot.FindChild("CardCt").localScale;
                cardCt.transform.localRotation = m_TransRoot.FindChild("CardCt").localRotation;
                // Containers start inactive; GotoPage activates them when it places them.
                cardCt.SetActive(false);

                //向容器放子项
                Transform cardCtGrid = cardCt.transform.FindChild("mask").FindChild("Grid");
                int start = page * m_MaxPerPage;
                int end = start + m_MaxPerPage;

                // The last page may be short: with 14 cards, page 2 covers indices 12 and 13 only.
                if (end > m_Cards.Count)
                    end = m_Cards.Count;

                for (int i = start; i < end; ++i)
                {
                    Card subCard = m_Cards[i];
                    subCard.SetInChooseTable(this);
                    subCard.SetSelStatus(false);
                    GameObject panel = GameObject.Instantiate(m_SamplePanel.gameObject);
                    panel.SetActive(true);
                    panel.name = "Panel" + (i - start);
                    panel.transform.SetParent(cardCtGrid);
                    Vector3 cdLocalPos = panel.transform.localPosition;
                    panel.transform.localPosition = new Vector3(cdLocalPos.x, cdLocalPos.y, 0);
                    panel.transform.localRotation = m_SamplePanel.localRotation;
                    panel.transform.localScale = m_SamplePanel.localScale;

                    // Every card first switches to its in-table text, then gets the can-use
                    // effect, then moves into its slot.
                    CardAction action = CardAction.CreateCallBackFun();
                    action.m_CallBackFun1 = ShowHandCardText;
                    action.m_CallFunArg1 = subCard;
                    subCard.PushAction(action);

                    ParticleSystemMgr.ShowEffect(subCard.GetTransform(), ParticleConfig.ParticleType_HandCardCanUse, false);

                    

                    // First-page cards fly in one after another: card k waits 0.15*k s and moves
                    // in 0.3 s, so the sixth arrives at 1.05 s. Cards on later pages wait 0.3 +
                    // 0.15 * page count s and then jump into place at once.
                    if (page == 0)
                    {
                        subCard.PushAction(CardAction.CreateDelayTime(0.15f * (i - start)));
                        CardAction action1 = CardAction.CreateMoveTo(panel.transform, 0.3f, subCard.m_RenderType == ECardRenderType.Dummy);
                        action1.m_LocalPos = new Vector3(0, 0, 0);
                        subCard.PushAction(action1);

                        // lastCard ends as the last card on the first page, whose queue finishes
                        // last among the animated cards; AllCardsEntryFinished is queued on it.
                        lastCard = subCard;

                    }
                    else
                    {
                        subCard.PushAction(CardAction.CreateDelayTime(0.3f + m_PageNum * 0.15f));
                        CardAction action1 = CardAction.CreateMoveTo(panel.transform, 0f, subCard.m_RenderType == ECardRenderType.Dummy);
                        action1.m_LocalPos = new Vector3(0, 0, 0);
                        subCard.PushAction(action1);
                    }
                }
            }


            float delayTime = 0;

            // The countdown delay uses the page count unless there are no more cards than pages.
            // For example, 14 cards on 3 pages give 0.3 + 3*0.15 = 0.75 s.
            if (m_Cards.Count > m_PageNum)
            {
                delayTime = 0.3f + m_PageNum * 0.15f;
            }
            else
            {
                delayTime = 0.3f + m_Cards.Count * 0.15f;
            }

            // Only these modes start the scene countdown once the cards are in.
            if (m_BhvType == BhvArgType.DealHandCards || m_BhvType == BhvArgType.SearchCard || m_BhvType == BhvArgType.DiscardCard || m_BhvType == BhvArgType.SeeCard || m_BhvType == BhvArgType.SortCard || m_BhvType == BhvArgType.ConfirmTriggerMagic)
            {
                //开启倒计时
                Util.DelayCall(delayTime, GameScene.GetTableRoot(), delegate
                {
                    Scene.Get().BeginCounting();
                });
            }

            
            // Shows the first page; the paging controls stay hidden until AllCardsEntryFinished
            // decides on them.
            m_CurPageId = 0;
            GotoPage();
            m_PageText.gameObject.SetActive(false);
            m_BtnPrePage.gameObject.SetActive(false);
            m_BtnNextPage.gameObject.SetActive(false);

            if (m_Cards.Count == 0)
            {
                AllCardsEntryFinished();
                return;
            }

            CardAction action2 = CardAction.CreateCallBackFun();
            action2.m_CallBackFun += AllCardsEntryFinished;
           
            lastCard.PushAction(action2);

        }

        /// <summary>
        /// Only in DealHandCards mode outside dup scenes. It reads the local fighter's third
        /// countdown slot and clamps negatives to 0. From 20 s down, it shows the rounded-up
        /// seconds and a radial fill of time/20: 7.3 gives "8" and 0.365. Above 20 the counter is
        /// hidden with a full fill.
        /// </summary>
        public void UpdateCounting()
        {
            if (m_BhvType == BhvArgType.DealHandCards && !Scene.IsDupScene(Scene.Get().m_SceneType))
            {
                float radial = Scene.Get().GetLocalFighter().m_CountingTime[2];
                if (radial < 0)
                {
                    radial = 0;
                }
                if (radial <= 20)
                {
                    m_CountingText.gameObject.SetActive(true);
                    SetTextForTrans(m_CountingText, Mathf.Ceil(radial).ToString());
                    m_CountingText.Find("Radial").GetComponent<Image>().fillAmount = radial / 20.0f;
                }
                else
                {
                    m_CountingText.Find("Radial").GetComponent<Image>().fillAmount = 1;
                    m_CountingText.gameObject.SetActive(false);
                }

            }
        }

        /// <summary>
        /// Wraps around: with 3 pages, next after page 2 is page 0.
        /// </summary>
        public void GotoNextPage()
        {
            m_CurPageId++;
            if (m_CurPageId >= m_PageNum)
                m_CurPageId = 0;
            GotoPage();
        }

        /// <summary>
        /// Wraps the other way: previous before page 0 is the last page.
        /// </summary>
        public void GotoPerPage()
        {
            m_CurPageId--;
            if (m_CurPageId < 0)
                m_CurPageId = m_PageNum - 1;
            GotoPage();
        }

        /// <summary>
        /// Tweens every page container over 0.5 s so that page i sits at y = (m_CurPageId - i) *
        /// m_PageGap and the current page is at y = 0. With gap 1600 and current page 1, pages 0, 1
        /// and 2 go to 1600, 0 and -1600. The y of m_CtOrgPos is replaced rather than offset.
        /// </summary>
        public void GotoPage()
        {
            Vector3 dpos = m_CtOrgPos;
            dpos.y = m_CurPageId * this.m_PageGap;
            float dur = 0.5f;
            for (int i = 0; i < m_PageNum; ++i)
            {
                Transform page = m_TransRoot.FindChild("CardMaskLayer").FindChild("PageCt" + m_BhvType + "_" + i);

                if(!page.gameObject.activeInHierarchy)
                {
                    page.gameObject.SetActive(true);
                }

                Tweener tm = page.DOLocalMove(dpos, dur).SetEase(Ease.InOutQuad);


                if (i != m_CurPageId)
                {
                    tm.OnComplete(() =>
                    {
                        int startPos = page.name.LastIndexOf("_") + 1;
                        int pageID = int.Parse(page.name.Substring(startPos));
                    });
                }


                dpos.y -= m_PageGap;
            }

            // Page counter is 1-based, for example "2/3".
            SetTextForTrans(m_PageText, (m_CurPageId + 1) + "/" + m_PageNum);
        }

        //设置回调函数参数
        public void SetCallBackArgs(uint rid, uint cid)
        {
            m_ResolveSerialId = rid;
            m_CasterCardSerialId = cid;
        }

        /// <summary>
        /// Only skill-index mode reacts: it closes the table after the usual 0.1 s delay and
        /// reports the operation as failed at once.
        /// </summary>
        public void OnClickedEmptySpace()
        {
            if (IsForbidenOperation())
            {
                return;
            }
            if (m_BhvType == BhvArgType.SelectSkillIndex)
            {
                LogUtil.Log("ChooseTable Clicked UnderButton");
                OnClickClose();
                Scene.GetSetSkillArgs().OnOperateFailed();
            }
        }

        /// <summary>
        /// In the deal modes it plays the panel exit clip and delays every card by the clip length
        /// plus 0.3 s, so actions queued afterwards, such as MoveToScreenCenter, start once the
        /// panel is gone. The total delay is returned; other modes return 0.
        /// </summary>
        public float PlayRightPanelExitAnim()
        {
            if (m_BhvType == BhvArgType.DealHandCards || m_BhvType == BhvArgType.DealHandCardsResult)
            {

                m_RightPanel.GetComponent<Animation>().Play("ChooseTable_RightPanel_Exit");

                float ret = m_RightPanel.GetComponent<Animation>().GetClip("ChooseTable_RightPanel_Exit").length + 0.3f;

                foreach (Card card in m_Cards)
                {
                    card.PushAction(CardAction.CreateDelayTime(ret));
                }

                m_CountingText.gameObject.SetActive(false);

                return ret;
            }

            return 0;
        }

        //通过点击关闭表格
        public void OnClickFinish()
        {
            
            if (IsForbidenOperation())
            {
                return;
            }



            // The rest runs 0.1 s later, so guide and active-state checks see the state at that
            // moment.
            Util.DelayCall(0.1f, GameScene.GetTableRoot(), delegate
            {
                // The guide manager can veto the confirm click.
                if (!GuideMgr.GetInstance().OnClickedEndGraveyard())
                {
                    return;
                }

                if (!m_IsAvtived)
                    return;

                // In view-only deal mode the close callback also receives the cards before the
                // usual confirm path.
                if (m_BhvType == BhvArgType.DealHandCards)
                {
                    if (Scene.Get().m_ShowCardType == 2)
                    {
                        if(m_CloseCallBackFun != null)
                        {
                            m_CloseCallBackFun(this.m_Cards);
                        }
                    }
                }

                //需要回发消息
                if (m_NeedChooseNum > 0)
                {
                    int selectedCardCounter = 0;
                    foreach (Card cd in m_Cards)
                    {
                        if (cd.m_State == Card.EState.Seled)
                            selectedCardCounter++;
                    }


                    // Replacing starting cards allows any count up to the limit. Every other mode
                    // needs exactly the limit unless the viewer is watching. On failure a tip is
                    // shown and the table stays open.
                    if (m_BhvType == BhvArgType.DealHandCards)
                    {
                        if (selectedCardCounter > m_NeedChooseNum)
                        {
                            MessageBox.ShowNormalTip(Util.GetString("Prompt"), "最多只能更换" + m_NeedChooseNum + "张手牌", "__MessageBoxNormalTip__");
                            return;
                        }
                    }
                    else
                    {
                        if (selectedCardCounter != m_NeedChooseNum && !Scene.Get().m_IsWatchMode)
                        {
                            MessageBox.ShowNormalTip(Util.GetString("Prompt"), "必须且只能选择" + m_NeedChooseNum + "张卡", "__MessageBoxNormalTip__");
                            return;
                        }
                    }

                }

                if (GuideMgr.GetInstance().m_CurGuide == null)
                {
                    GuideMgr.GetInstance().ClearGuideObjects();
                }



                if (m_CallBackFun != null)
                {

                    // This method never closes the table itself; whatever the callback does
                    // decides what happens next.
                    m_CallBackFun(m_Cards);

                    //判断是否弃牌
                    if (GuideMgr.GetInstance().m_CurGuide != null)
                    {
                        // Confirming while a guide sits on step 3 moves it to step 4, in the same
                        // way OnClickCard moves step 2 to 3.
                        if (GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.UseSkillSed)
                        {
                            if (GuideMgr.GetInstance().m_CurGuide.m_Data.m_Slot > 0 &&
                                GuideMgr.GetInstance().m_CurGuide.m_Data.m_DeadSid > 0 &&
                                GuideMgr.GetInstance().m_CurGuide.m_CurStep == 3)
                            {
                                GuideMgr.GetInstance().m_CurGuide.m_Step = 4;
                            }
                        }
                        else if (GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.UseHandCard)
                        {
                            if (GuideMgr.GetInstance().m_CurGuide.m_Data.m_DeadSid > 0 &&
                                GuideMgr.GetInstance().m_CurGuide.m_CurStep == 3)
                            {
                                GuideMgr.GetInstance().m_CurGuide.m_Step = 4;
                            }
                        }
                    }
                }

            });

        }

        /// <summary>
        /// Returns a new list of the Seled cards in table order.
        /// </summary>
        public List<Card> GetSelectedCards()
        {
            List<Card> seledCards = new List<Card>();
            foreach (Card cd in m_Cards)
            {
                if (cd.m_State == Card.EState.Seled)
                    seledCards.Add(cd);
            }
            return seledCards;
        }

        public void OnClickClose()
        {
            if (IsForbidenOperation())
            {
                return;
            }


            // After 0.1 s the close callback runs. The table then closes, except in DealHandCards
            // mode, where it stays open.
            Util.DelayCall(0.1f, GameScene.GetTableRoot(), delegate
            {
                if (!m_IsAvtived)
                    return;

                if (m_CloseCallBackFun != null)
                {
                    m_CloseCallBackFun(this.m_Cards);
                }

                if (m_BhvType != BhvArgType.DealHandCards)
                {
                    CloseTable();
                }

            });
        }



        /// <summary>
        /// With CardTouchEvent2.USE, a second click on this card is ignored until OnReleaseCard
        /// clears it. This check runs before the active check.
        /// </summary>
        Card m_MouseInCard = null;

        //点击了表格中的卡牌
        public void OnClickCard(Card cd,bool isServerPackForceSet = false)
        {
            if (IsForbidenOperation()&& !isServerPackForceSet)
            {
                return;
            }

            if (CardTouchEvent2.USE)
            {
                if (m_MouseInCard != null && cd == m_MouseInCard)
                {
                    return;
                }

                m_MouseInCard = cd;
            }

            //如果表格非激活 点击无效
            if (!m_IsAvtived)
                return;

            // View-only modes ignore clicks on cards.
            if ((Scene.Get().m_ShowCardType == 2 && m_BhvType == BhvArgType.DealHandCards) || m_BhvType == BhvArgType.DealHandCardsResult || m_BhvType == BhvArgType.SeeCard || m_BhvType == BhvArgType.SeeGraveyardCards || m_BhvType == BhvArgType.SeeSelfLibraryCards)
            {
                return;
            }

            // Sorting only highlights the card; the swap itself happens in OnReleaseCard.
            if (m_BhvType == BhvArgType.SortCard)//调整排序
            {
                //直接显示为Highlight不改变状态
                cd.GetCardRender().SetHighLight(true);
                
            }
            else
            {
                //如果仅有的需求牌数是1，则取消选择其他牌
                if(m_NeedChooseNum == 1)
                {
                    foreach (Card ccd in m_Cards)
                    {
                        ccd.m_State = Card.EState.None;
                        SetCardHighLight(ccd);
                    }
                }




                //判断点击的卡牌是否属于表格
                if (m_Cards.IndexOf(cd) >= 0)
                {
                    if (cd.m_State == Card.EState.Seled)
                    {
                        cd.m_State = Card.EState.None;
                        SetCardHighLight(cd);
                    }
                    else
                    {
                        cd.m_State = Card.EState.Seled;
                        SetCardHighLight(cd);
                    }

                }

                //修改选择数量Text
                if (m_NeedChooseNum > 0)
                {
                    int selectedCardCounter = 0;
                    foreach (Card ccd in m_Cards)
                    {
                        if (ccd.m_State == Card.EState.Seled)
                            ++selectedCardCounter;
                    }
                    SetSelectNumText(selectedCardCounter, m_NeedChooseNum);
                }

            }
            


            // The guide sees every accepted click; a guide on step 2 moves to step 3.
            GuideMgr.GetInstance().UpdateChooseCard(cd);

            //判断是否弃牌
            if (GuideMgr.GetInstance().m_CurGuide != null)
            {
                if (GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.UseSkillSed)
                {
                    if (GuideMgr.GetInstance().m_CurGuide.m_Data.m_Slot > 0 &&
                        GuideMgr.GetInstance().m_CurGuide.m_Data.m_DeadSid > 0 &&
                        GuideMgr.GetInstance().m_CurGuide.m_CurStep == 2)
                    {
                        GuideMgr.GetInstance().m_CurGuide.m_Step = 3;
                    }
                }
                else if (GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.UseHandCard)
                {
                    if (GuideMgr.GetInstance().m_CurGuide.m_Data.m_DeadSid > 0 &&
                        GuideMgr.GetInstance().m_CurGuide.m_CurStep == 2)
                    {
                        GuideMgr.GetInstance().m_CurGuide.m_Step = 3;
                    }
                }
            }
        }

        //设置卡牌高亮状态
        void SetCardHighLight(Card ccd,bool foucsDelete = false)
        {

            bool isHightLight = (ccd.m_State == Card.EState.Seled);
            if(ccd.GetCardRender() == null)
            {
                return;
            }

            if(m_BhvType == BhvArgType.DealHandCards || m_BhvType == BhvArgType.DealHandCardsResult)
            {
                // In view-only dealing nothing is highlighted.
                if (Scene.Get().m_ShowCardType == 2)
                {
                    return;
                }

                if(!foucsDelete)
                {
                    isHightLight = !isHightLight;
                }

                ccd.GetCardRender().SetHighLight(isHightLight);


                // The mark lives in the card's parent slot, so the card must have a parent. It is
                // built once per slot from the template under root/CardCt/mask, and only when the
                // parent's name contains "Panel".
                Transform mark = ccd.GetTransform().parent.Find("mark");
                if(mark == null && !foucsDelete)
                {
                    Transform markPrefab = m_TableRoot.Find("root/CardCt/mask/mark");
                    if (markPrefab != null)
                    {
                        if(ccd.GetTransform().parent.name.Contains("Panel"))
                        {
                            mark = GameObject.Instantiate(markPrefab.gameObject).transform;
                            mark.SetParent(ccd.GetTransform().parent, false);
                            mark.localPosition = new Vector3(0,0.15f,0);
                            mark.localRotation = Quaternion.Euler(90,0,0);
                            mark.name = "mark";
                            mark.gameObject.SetActive(true);
                        }
                        
                    }
                }
                
                
                if(mark != null)
                {

                    

                    // A forced delete removes the mark and the glow effect and leaves the render
                    // highlight as set just above.
                    if (foucsDelete)
                    {
                        UiUtil.SafeDeleteObject(mark);
                        ParticleSystemMgr.ShowEffect(ccd.GetTransform(), ParticleConfig.ParticleType_CardHighLight, false);
                        return;
                    }
                    // The mark shows only when the card has no glow, that is, on selected cards.
                    mark.gameObject.SetActive(!isHightLight);
                    ParticleSystemMgr.ShowEffect(ccd.GetTransform(), ParticleConfig.ParticleType_CardHighLight, isHightLight);
                }
            }
            else
            {
                ccd.GetCardRender().SetHighLight(isHightLight);
                ParticleSystemMgr.ShowEffect(ccd.GetTransform(), ParticleConfig.ParticleType_CardHighLight, isHightLight);
            }
        }

        /// <summary>
        /// Shows "selected/limit", such as "2/3". In DealHandCards mode it is green unless the
        /// count exceeds the limit (4/3 turns red); in other modes it is red unless the two are
        /// equal.
        /// </summary>
        public void SetSelectNumText(int min,int max)
        {
            string str = min + "/" + max;
            Color color = Color.green;
            
            if (BhvArgType.DealHandCards == m_BhvType)
            {
                color = Color.green;
                if (max < min)
                {
                    color = Color.red;
                }
            }
            else
            {
                color = Color.red;
                if (max == min)
                {
                    color = Color.green;
                }
            }

            

            SetTextForTrans(m_SelectNumText, str,color);
        }

        public void ShowHiddenText()
        {
            SetTextForTrans(m_HiddenBtn, "隐藏");
        }

        public void ShowShowText()
        {
            SetTextForTrans(m_HiddenBtn, "打开");
        }

        /// <summary>
        /// Whether the background is active decides which way the table animation runs and which
        /// label the hide button gets afterwards.
        /// </summary>
        public void OnClickHidden()
        {

            if (!IsActived())
                return;

            if (m_BgTrans.gameObject.activeInHierarchy)
            {
                
                Util.PlayAnimation(m_TableRoot, "choosetable",1, ShowShowText);

                return;
            }

            Util.PlayAnimation(m_TableRoot, "choosetable",-1,ShowHiddenText);
            return;
        }

        //获取卡牌在表格中的下标
        int GetCardIndex(Card cd)
        {
            return m_Cards.IndexOf(cd);
        }

        //调换卡牌顺序
        public void ChangeCardPos(Card org, Card dest)
        {
            // Swaps two table cards. Each is queued to move into the other's slot panel over 0.4
            // s, and their list entries are swapped to match. Both cards must be in m_Cards.
            Transform orgpos = org.GetTransform().parent;

            CardAction ca1 = CardAction.CreateMoveTo(dest.GetTransform().parent, 0.4f);
            ca1.m_LocalPos = new Vector3(0, 0, 0);
            org.PushAction(ca1);

            CardAction ca2 = CardAction.CreateMoveTo(orgpos, 0.4f);
            ca2.m_LocalPos = new Vector3(0, 0, 0);
            dest.PushAction(ca2);

            int orgp = m_Cards.IndexOf(org);
            int destp = m_Cards.IndexOf(dest);
            Card t = m_Cards[orgp];
            m_Cards[orgp] = m_Cards[destp];
            m_Cards[destp] = t;

            CardOperationTip.SetCardTip(false, org, false, true);
            CardOperationTip.SetCardTip(false, dest, false, true);
        }

        //松开卡牌
        public void OnReleaseCard(Card cd,bool isServerPackSet = false)
        {
            if (IsForbidenOperation()&& !isServerPackSet)
            {
                return;
            }
            // Ends the click dedupe that OnClickCard started.
            m_MouseInCard = null;

            // Sorting takes two releases: the first stores the card, releasing the same card again
            // cancels, and a different card swaps places with it.
            if (m_BhvType == BhvArgType.SortCard)
            {
                
                
                //准备交换调整位置
                if (m_DragCard == null)
                {
                    m_DragCard = cd;
                    return;
                }
                else
                {
                    if(m_DragCard == cd)
                    {
                        CardOperationTip.SetCardTip(false, m_DragCard, false, true);
                        m_DragCard = null;
                        return;
                    }

                    ChangeCardPos(m_DragCard, cd);
                }

            }
            else if (m_BhvType == BhvArgType.SelectSkillIndex)
            {
                //回传牌ID
                m_CallBackFun(m_Cards);
            }

            // Reached after a swap or in any other mode; drag state is always cleared here.
            m_DragCard = null;
            m_CollCard = null;
        }

        //拖拽卡牌
        public void OnDragCard(Card cd, Vector3 pos)
        {
            if (IsForbidenOperation())
            {
                return;
            }

            // Every drag records the card; only sort mode moves it with the pointer and lights it.
            m_DragCard = cd;
            if (m_BhvType == BhvArgType.SortCard)
            {
                m_DragCard.OnDrag(pos);
                m_DragCard.GetCardRender().SetHighLight(true);
            }
        }

        //拖拽卡牌到卡牌上
        public void DragCardEntryCard(Card cd)
        {
            // Shows the tip on the card being dragged over; DragCardExitCard removes it only for
            // the same card.
            m_CollCard = cd;
            CardOperationTip.SetCardTip(true, cd, false, true);
        }

        //拖拽卡牌离开卡牌
        public void DragCardExitCard(Card cd)
        {
            if (m_CollCard == cd)
            {
                m_CollCard = null;
                CardOperationTip.SetCardTip(false,cd,false,true);
            }
        }

        /// <summary>
        /// The label is set even when hiding: green when the local fighter goes first and red when
        /// the opponent does.
        /// </summary>
        public void ShowWhoFirst(bool show)
        {
            if (m_WhoFirstTip == null)
            {
                return;
            }

            m_WhoFirstTip.gameObject.SetActive(show);

            if (Scene.Get().m_FirstFighterIndex == Scene.Get().m_LocalFighterIndex)
            {
                SetTextForTrans(m_WhoFirstTip, Util.GetString("Tips_LocalFirst"),Color.green);
            }
            else
            {
                SetTextForTrans(m_WhoFirstTip, Util.GetString("Tips_OpponentFirst"), Color.red);
            }
        }

    }
}
