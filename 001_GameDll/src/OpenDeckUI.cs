/*
 * Runs the card-pack opening screen. It sends open requests to the server, either one pack per
 * click or a batch sent by a static coroutine in groups of ten, one group per second. Each server
 * reply goes to OnOpenCardPacketResult, which tallies the cards into static tables split by kept
 * versus broken and by normal versus flash. Other screens read those tables through GetCardCount.
 * On the first reply it either lays one pack's cards out to be flipped by mouse-up, or opens the
 * Deck view for a batch. The static tables outlive the screen and are cleared on Init or close
 * only while no batch is running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using GamePlugin;
using Ionic.Zlib;
using UnityEngine;
using UnityEngine.UI;

namespace GameDll
{
    // 开牌UI
    public class OpenDeckUI : UiBase
    {
        /// <summary>
        /// Static and false by default. In Init it decides whether the lingshi panel is shown. In
        /// GetCardCount, a false value adds broken cards into the counts.
        /// </summary>
        public static bool m_ShowLishiBreak = false;

        // 已开启的卡 第一个下标表示玩家卡牌 第二下标表示闪卡
        public static Hashtable[] m_OpenCards = new Hashtable[2];
        /// <summary>
        /// Filled with cards whose reply carried a nonzero lingshi value. It is indexed the same
        /// way as m_OpenCards, by (int)EOwnCardType.
        /// </summary>
        public static Hashtable[] m_BreakCards = new Hashtable[2];

        public static int m_TotalBreakLingshi = 0;              // 当前累计批量收集分解得到的琉璃值
        /// <summary>
        /// Incremented once per reply with a positive total. It is reset to 0 only in Init and
        /// OnBack, and only when no batch is in progress.
        /// </summary>
        public static int m_OpenPackCount = 0;                  // 正在开卡包的index （用来表示正在处理哪个卡包）
        public static int m_TotalOpenPackCount = 0;             // 本批次要开启的卡包个数
        /// <summary>
        /// The batch size used by OpenAll. For example, 25 packs become three requests of 10, 10
        /// and 5.
        /// </summary>
        public static int m_MaxPackCountPerTime = 10;           // 每个协和开启的最大卡包个数
        public static Coroutine m_OpenAllCoroutine = null;      // 批量开包协程

        // 开卡包协议号
        private const int kMsgOpenCardPacket = 1797;

        /// <summary>
        /// Set in Init. UpdateLeftNum dereferences it, so Init must run before any count refresh.
        /// </summary>
        private Transform m_Text_LeftNum;
        /// <summary>
        /// The lingshi icon. Its parent holds the Text_Num label that SetLingshiNum edits, and its
        /// position is the end point of every flyer in ShowLingshiFlyEffect.
        /// </summary>
        private Transform m_LinshiTrans;

        // 新增一个变量来依据传进来的类标志配置开牌的参数
        public bool m_isSinglePack;

        /// <summary>
        /// The tables are static, so a new instance allocates a slot only when it is still null,
        /// and results already collected by an earlier instance are kept.
        /// </summary>
        public OpenDeckUI()
        {
            for (int i = 0; i < 2; ++i)
            {
                if (null == m_OpenCards[i])
                {
                    m_OpenCards[i] = new Hashtable();
                }

                if (null == m_BreakCards[i])
                {
                    m_BreakCards[i] = new Hashtable();
                }
            }

            // Defaults to the general pack mode. Create overwrites it from the open argument.
            m_isSinglePack = false;
        }

        // 因为传进来的函数参数只有两个，所以再定义一个create函数用来与service中的回调函数匹配
        public static OpenDeckUI Create(EUiTag tag, UiOpenOptionAndStyle style)
        {
            // Unboxes m_CreateArg straight to bool. An argument that is null or not a boxed bool
            // throws here.
            return new OpenDeckUI()
                {
                    m_isSinglePack = (bool)style.m_CreateArg
                };
        }

        /// <summary>
        /// Returns null while the OpenDeck UI is not initialized. Otherwise it returns the open-one
        /// button under the Root child chosen by GetObject.
        /// </summary>
        public static Transform GetOpenOneForm()
        {
            OpenDeckUI openDeckUi = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.OpenDeck) as OpenDeckUI;
            if (openDeckUi != null)
            {
                return openDeckUi.GetObject().transform.Find("Btn_OpenOne");
            }
            else
            {
                return null;
            }
        }

        // 获取唯一实例
        public static OpenDeckUI Get()
        {
            // Uses a direct cast rather than as, so a UI of another type registered under this tag
            // throws instead of returning null.
            return (OpenDeckUI)UiMgr.GetInstance().GetUiByTag(EUiTag.OpenDeck);
        }

        // 获取UI物体
        public GameObject GetObject()
        {
            // Declared without override, so it replaces the base lookup only when called through
            // an OpenDeckUI reference. Every Find in this class is relative to the Root child when
            // that child exists, and to the whole UI object otherwise.
            GameObject obj = base.GetObject();
            if (obj == null)
            {
                return null;
            }
            Transform root = obj.transform.FindChild("Root");
            if (null == root)
            {
                return obj;
            }
            return root.gameObject;
        }

        // 初始化
        public override void Init()
        {
            TpSdk.Share.ActiveShareBtn(true, ShareUI.ShareType.Other, "TopLeft");

            // Every later lookup in Init, and the fields it sets, depend on this object being
            // non-null.
            GameObject go = GetObject();

            m_Text_LeftNum = go.transform.FindChild("Text_LeftNum");
            m_LinshiTrans = go.transform.FindChild("lingshi/lingshiIcon");

            UiUtil.RegBuyLingshiBtn(go.transform.FindChild("lingshi"));  // 添加默认买晶石按钮事件
            // The visibility comes from the static m_ShowLishiBreak, so it stays the same for
            // every instance until that flag changes.
            UiUtil.SafeActiveObject(go.transform.FindChild("lingshi"), m_ShowLishiBreak);// 单开界面谁都不显示精石信息

            UiUtil.BtnAddOnClickListener(go.transform, "Btn_Back", OnBack);
            UiUtil.BtnAddOnClickListener(go.transform, "Btn_OpenOne", OnClick_OpenOne);
            UiUtil.BtnAddOnClickListener(go.transform, "Btn_OpenAll", OnClick_OpenAll);
            UiUtil.BtnAddOnClickListener(go.transform, "Btn_Buy", OnClick_Buy);
            UiUtil.BtnAddOnClickListener(go.transform, "Btn_View", OnClick_View);
            UiUtil.BtnAddOnClickListener(go.transform, "Btn_OK", OnClick_OK);

            // 默认关闭幸运信息
            go.transform.Find("luckyInfo").gameObject.SetActive(false);

            // Must follow the field lookups above, because UpdateLeftNum writes through
            // m_Text_LeftNum.
            UpdateLeftNum();

            // While a batch is still sending, the tallies and the pack counter are kept, so
            // reopening the screen does not drop results already received.
            if (!IsOpenAlling())
            {
                for (int i = 0; i < 2; ++i)
                {
                    m_OpenCards[i].Clear();
                    m_BreakCards[i].Clear();
                }
                m_TotalBreakLingshi = 0;
                m_OpenPackCount = 0;
            }

            // Needs m_LinshiTrans from above. It writes the current balance without adding to it
            // and without animation.
            SetLingshiNum(Player.GetLocalPlayer().m_Lingshi, false);
        }

        public void UpdateLeftNum()
        {
            // Single-pack mode counts through GetSinglePackCount. The general mode counts item
            // 10001.
            int cardPackCount = 0;
            if(m_isSinglePack)
            {
                cardPackCount = Player.GetLocalPlayer().m_Bag.GetSinglePackCount();
            }
            else
            {
                cardPackCount = Player.GetLocalPlayer().m_Bag.GetItemCount(10001);
            }

            m_Text_LeftNum.GetComponent<Text>().text = "持有:" + cardPackCount.ToString() + "包";

            // 按钮状态显示
            GetObject().transform.FindChild("Btn_OpenOne").gameObject.SetActive(true);
            // Open-all is shown only with at least 30 packs held. For example, 29 hides it and 30
            // shows it.
            GetObject().transform.FindChild("Btn_OpenAll").gameObject.SetActive(cardPackCount >= 30);
            // Buy is shown only when the count is exactly zero.
            GetObject().transform.FindChild("Btn_Buy").gameObject.SetActive(cardPackCount == 0);
            // Only kept cards (m_OpenCards) enable View. Broken cards tallied in m_BreakCards do
            // not.
            GetObject().transform.FindChild("Btn_View").gameObject.SetActive(m_OpenCards[0].Count + m_OpenCards[1].Count > 0);
            // 更新星优卡的幸运值信息
            if(!m_isSinglePack)
            {
                GetObject().transform.Find("luckyInfo/Text1").GetComponent<Text>().text = Util.GetString("XiyouCardDesc4");
                GetObject().transform.Find("luckyInfo/Text2").GetComponent<Text>().text = string.Format(Util.GetString("XiyouCardDesc5"), Player.GetLocalPlayer().m_OwnCards.m_CurMaxXiyouCardLucky);
                GetObject().transform.Find("luckyInfo/Text3").GetComponent<Text>().text = Util.GetString("XiyouCardDesc6");
                GetObject().transform.Find("luckyInfo/Text4").GetComponent<Text>().text = Player.GetLocalPlayer().m_OwnCards.m_XiyouCardLucky.ToString();
            }
        }

        // 点击返回
        public void OnBack()
        {
            // Closing is refused while IsOpenAlling is true, so a batch in progress cannot lose
            // its screen midway.
            if (IsOpenAlling())
            {
                MessageBox.ShowUpTipString("正在批量开包,不能关闭界面"); 
                return;
            }

            TpSdk.Share.ActiveShareBtn(false, ShareUI.ShareType.Other, "Center");

            // The UI is closed before the player info and shop refresh, so those screens read the
            // updated bag state.
            UiMgr.GetInstance().CloseUi(EUiTag.OpenDeck);

            // 更新玩家信息界面
            PlayerInfoUI playerInfoUi = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.PlayerInfo) as PlayerInfoUI;
            if (playerInfoUi != null)
            {
                playerInfoUi.UpdateItem();
            }

            // The method already returned above when a batch was running, so every close that
            // reaches this point clears the tallies and counters.
            if (!IsOpenAlling())
            {
                for (int i = 0; i < 2; ++i)
                {
                    m_OpenCards[i].Clear();
                    m_BreakCards[i].Clear();
                }
                m_TotalBreakLingshi = 0;
                m_OpenPackCount = 0;
            }

            ShopUI shopUi = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Shop) as ShopUI;
            if (shopUi != null)
            {
                shopUi.UpdateUI();
            }
        }

        // 点击开一包
        public void OnClick_OpenOne()
        {
            // Single opens are blocked during a batch, so the two request streams never mix.
            if (IsOpenAlling())
            {
                MessageBox.ShowUpTipString("正在批量开包,请稍后再试");
                return;
            }

            // 单开界面的开密码包行为
            if(m_isSinglePack)
            {
                if(Player.GetLocalPlayer().m_Bag.GetSinglePackCount() <= 0)
                {
                    MessageBox.ShowUpTipString(Util.GetString("Tips_NoCardpackage"));
                    return;
                }

                // 这里只需要给一个已知的id就可以开启对应的这个id的专项卡包（通过这个id可以取到背包中的单开卡包的数量）
                for(ushort i = 10002; i < 10007;++i)
                {
                    if(Player.GetLocalPlayer().m_Bag.GetItemCount(i) > 0)
                    {
                        ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
                        Packet packet = conn.BeginWritePacket(kMsgOpenCardPacket);
                        // The packet holds the item id (ushort), the pack count (ushort), the pack
                        // index (int) and the total (int). These map onto itemId, itemCount,
                        // packIndex and totalPackCount in OnOpenCardPacketResult. Index 0 with
                        // total 1 sends the reply down the single-pack animation path.
                        packet.Write(i);
                        packet.Write((ushort)1);
                        packet.Write(0);
                        packet.Write(1);
                        // The buttons are disabled only when the packet was actually sent.
                        // OnOpenCardPacketResult re-enables them when it handles a reply with pack
                        // index 0.
                        if (conn.EndPacket())
                        {
                            GetObject().transform.FindChild("Btn_OpenOne").GetComponent<Button>().interactable = false;
                            GetObject().transform.FindChild("Btn_OpenAll").GetComponent<Button>().interactable = false;
                        }
                        break;
                    }
                }
            }
            else
            {
                if (Player.GetLocalPlayer().m_Bag.GetItemCount(10001) <= 0)
                {
                    MessageBox.ShowUpTipString(Util.GetString("Tips_NoCardpackage"));
                    return;
                }

                ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
                Packet packet = conn.BeginWritePacket(kMsgOpenCardPacket);
                // Same four-field layout as the single-pack branch, with the fixed id 10001.
                packet.Write((ushort) 10001);
                packet.Write((ushort) 1);
                packet.Write(0);
                packet.Write(1);
                if (conn.EndPacket())
                {
                    GetObject().transform.FindChild("Btn_OpenOne").GetComponent<Button>().interactable = false;
                    GetObject().transform.FindChild("Btn_OpenAll").GetComponent<Button>().interactable = false;
                }
            }
            
           
        }

        // 点击开全部
        public void OnClick_OpenAll()
        {
            // Counts only item 10001 whatever m_isSinglePack says. Any positive count is accepted
            // here, while the button itself appears only at 30 or more.
            int cardPackCount = Player.GetLocalPlayer().m_Bag.GetItemCount(10001);
            if (cardPackCount == 0)
            {
                MessageBox.ShowUpTipString(Util.GetString("NotEnoughItem"));
                return;
            }

            // Set before the coroutine starts, so IsOpenAlling becomes true as soon as
            // m_OpenAllCoroutine is assigned.
            m_TotalOpenPackCount = cardPackCount;
            // An earlier batch coroutine is stopped before its reference is replaced, so at most
            // one reference is tracked.
            if (m_OpenAllCoroutine != null)
            {
                Util.StopCoroutineEx(GetObject(), m_OpenAllCoroutine);
            }
            m_OpenAllCoroutine = Util.StartCoroutineEx(null, OpenAll(m_TotalOpenPackCount));
            // The buttons are disabled only when a coroutine was actually started.
            if (m_OpenAllCoroutine != null)
            {
                GetObject().transform.FindChild("Btn_OpenOne").GetComponent<Button>().interactable = false;
                GetObject().transform.FindChild("Btn_OpenAll").GetComponent<Button>().interactable = false;
            }
            return;
        }

        // 协程函数： 批量开包
        static IEnumerator OpenAll(int totalPackCount)
        {
            LogUtil.Log("OpenAll Start");
            // Rounds up so a partial group still gets its own request. For example, 25/10 = 2.5,
            // which gives 3.
            int openTimes = (int) Math.Ceiling((float)totalPackCount/m_MaxPackCountPerTime);
            for (int i = 0; i < openTimes; ++i)
            {
                int curPackCount = m_MaxPackCountPerTime;
                // Only the last request may shrink, and only when there is a remainder. For 25 the
                // third request asks for 5. For 30 the remainder is 0, so the last request stays
                // at 10.
                if (i == openTimes - 1 && totalPackCount % m_MaxPackCountPerTime > 0)
                {
                    curPackCount = totalPackCount%m_MaxPackCountPerTime;
                }
                
                ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
                Packet packet = conn.BeginWritePacket(kMsgOpenCardPacket);
                packet.Write((ushort)10001);
                packet.Write((ushort)curPackCount);
                // The pack index is the offset of the group's first pack: 0, 10, 20. Only the
                // reply to index 0 starts the animation in OnOpenCardPacketResult. A total of 1
                // would take the single-pack path there.
                packet.Write((int)i*m_MaxPackCountPerTime);
                packet.Write(totalPackCount);
                // A failed send ends the loop early. It still falls through to the reset below, so
                // IsOpenAlling becomes false.
                if (!conn.EndPacket())
                {
                    LogUtil.Log("OpenAll Error");
                    break;
                }
                LogUtil.Log("OpenAll " + (i + 1) + "/" + openTimes);
                // 等待1秒再次开包，防止遭受服务器 NETEVENT_OPERATION 过于频繁的拒绝服务
                yield return new WaitForSeconds(1f); // 等待1秒
            }

            // Cleared after the last send plus one second, not after the last reply. Replies that
            // arrive later are tallied while IsOpenAlling is already false.
            m_OpenAllCoroutine = null;
            m_TotalOpenPackCount = 0;

            OpenDeckUI openDeckUi = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.OpenDeck) as OpenDeckUI;
            if (openDeckUi != null)
            {
                openDeckUi.UpdateLeftNum();
            }
            DeckUI deckUi = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Deck) as DeckUI;
            // The Deck view's book is rebuilt only when it is showing opened cards. That is the
            // sub-view ShowOpenAllAnim opens through OnClick_View.
            if (deckUi != null && deckUi.m_CardBookControl != null && deckUi.m_SubUIType == DeckUI.ESubUIType.ViewOpenCard)
            {
                deckUi.m_CardBookControl.DoSearch();
                deckUi.m_CardBookControl.InitPages();
            }
        }

        /// <summary>
        /// Needs both a live coroutine reference and a positive total. Both are set in
        /// OnClick_OpenAll and cleared together at the end of OpenAll.
        /// </summary>
        public static bool IsOpenAlling()
        {
            if (m_OpenAllCoroutine != null && m_TotalOpenPackCount > 0)
            {
                return true;
            }
            return false;
        }

        // 包处理结果
        public static void OnOpenCardPacketResult(ushort itemId, ushort itemCount, int packIndex, int totalPackCount, ushort[] cardIds, int[] lingshis)
        {
            // Static, so replies are tallied even when the screen is closed. All screen updates
            // below are guarded by the null check.
            OpenDeckUI openDeckUi = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.OpenDeck) as OpenDeckUI;
            // The open-deck screen may already be closed, so the display is only updated when it
            // exists.
            if (openDeckUi != null)
            {
                // Written before the loop below adds this reply's break values to m_Lingshi, so
                // the label shows the balance as it was when the reply arrived.
                openDeckUi.SetLingshiNum(Player.GetLocalPlayer().m_Lingshi, false);
            }

            // 收集开包结果
            int len = cardIds.Length;
            for (int i = 0; i < len; ++i)
            {
                ushort cardId = cardIds[i];
                int lingshi = lingshis[i];
                EOwnCardType eCardType = CardData.IsFlashCard(cardId) ? EOwnCardType.Flash : EOwnCardType.Normal;
                // A card with zero lingshi is kept. A nonzero value sends it to the break table.
                // Flash or normal then picks the slot.
                var curCards = lingshi == 0 ? m_OpenCards[(int)eCardType] : m_BreakCards[(int)eCardType];
                if (curCards.ContainsKey(cardId))
                {
                    // The stored count is a boxed ushort. The cast wraps silently past 65535,
                    // because C# arithmetic is unchecked by default.
                    curCards[cardId] = (ushort)((ushort)curCards[cardId] + 1);
                }
                else
                {
                    curCards.Add(cardId, (ushort)1);
                }
                if (lingshi > 0)
                {
                    // Only positive values are added, so a negative entry is tallied as broken but
                    // adds nothing to the balance or the batch total.
                    Player.GetLocalPlayer().m_Lingshi += (uint)lingshi;
                    m_TotalBreakLingshi += lingshi;
                }
                // This is the same array later passed to ShowOpenOneAnim. Every per-card Lingshi
                // value it stores is therefore 0, which leads OnClick_OK to shrink the cards
                // toward the View button.
                lingshis[i] = 0;    // 设置一个假的琉璃值，使飞散行为均匀
            }

            DeckUI deckUi = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Deck) as DeckUI;

            // 非批量处理
            if (totalPackCount > 0)
            {
                ++m_OpenPackCount;
                if (deckUi != null && deckUi.m_SubUIType == DeckUI.ESubUIType.ViewOpenCard)
                {
                    // Refreshes an open Deck view that is showing opened cards, so it picks up
                    // each reply as it arrives.
                    deckUi.InitOpenCardInfo();
                }
                LogUtil.Log("OnOpenCardPacketResult " + packIndex + "/" + totalPackCount + " m_OpenPackCount=" + m_OpenPackCount);
            }

            if (openDeckUi != null)
            {
                // Runs for every reply. It restores the visibility of the open, buy and view
                // buttons from the current counts, but not of Btn_Back.
                openDeckUi.UpdateLeftNum();

                // The reveal plays only while no Deck UI is initialized. Once a batch has opened
                // the Deck view, later replies skip this branch.
                if (deckUi == null) // 单开不会打开牌组卡牌的界面
                {
                    // Only the reply whose pack index is 0 starts the reveal: the single open, or
                    // the first group of a batch.
                    if (packIndex == 0)
                    {
                        SoundPlayMgr.GetInstance().PlayEffect("OpenCardBox", ESoundPlayChannel.EftOpenDeck);

                        // 隐藏可操作按钮
                        openDeckUi.GetObject().transform.FindChild("Btn_OpenOne").gameObject.SetActive(false);
                        openDeckUi.GetObject().transform.FindChild("Btn_OpenAll").gameObject.SetActive(false);
                        openDeckUi.GetObject().transform.FindChild("Btn_Back").gameObject.SetActive(false);
                        openDeckUi.GetObject().transform.FindChild("Btn_Buy").gameObject.SetActive(false);
                        openDeckUi.GetObject().transform.FindChild("Btn_View").gameObject.SetActive(false);

                        // Undoes the interactable = false set when the request was sent. The
                        // buttons stay hidden until OnClick_OK or UpdateLeftNum shows them again.
                        openDeckUi.GetObject().transform.FindChild("Btn_OpenOne").GetComponent<Button>().interactable = true;
                        openDeckUi.GetObject().transform.FindChild("Btn_OpenAll").GetComponent<Button>().interactable = true;

                        if (totalPackCount == 1)
                        {
                            openDeckUi.ShowOpenOneAnim(cardIds, totalPackCount, lingshis);
                        }
                        else
                        {
                            openDeckUi.ShowOpenAllAnim(cardIds, totalPackCount);
                        }

                        // Locks the whole screen during the reveal. The lock is lifted by the OK
                        // button's tween in OnMouseUp_Card, or by the one-second delay in
                        // ShowOpenAllAnim.
                        CanvasGroup canvasGroup = openDeckUi.GetObject().GetComponent<CanvasGroup>();
                        if (null == canvasGroup)
                        {
                            canvasGroup = openDeckUi.GetObject().AddComponent<CanvasGroup>();
                        }

                        canvasGroup.interactable = false;
                    }
                }
            }
        }

        // 创建新卡牌对象
        public Card CreateNewCardCell(CardData cardData, Transform parent)
        {
            // Builds the card model and its render object. It attaches DeckBigCardEvent pointing
            // back to this UI and stores the Card in a DataComponent. ShowIdleMove and
            // OnMouseUp_Card read that Card back.
            Card card = new Card();
            card.m_CardData = cardData;
            GameObject go = CardRenderCreator.GetRenderInstance(card, parent);
            go.transform.localPosition = new Vector3(0, 0, 0);
            go.SetActive(true);
            // The "card" name is what the "node/card" lookups in ShowOpenOneAnim and
            // OnMouseUp_Card search for.
            go.name = "card";

            CardRender cardRender = new CardRender(card, go);
            cardRender.SetTouchEventType(ECardTouchType.None);
            cardRender.SetAllCardInfo();
            // Starts unclickable. ShowIdleMove enables the box once the card has reached its slot.
            cardRender.ActiveCollBox(false);
            card.m_RenderObject = cardRender;

            DeckBigCardEvent deckCardEvent = Util.AddComponent<DeckBigCardEvent>(go);
            deckCardEvent.m_OpenDeckUI = this;
            deckCardEvent.m_Obj = go;

            Util.AddComponent<DataComponent>(go).SetObject(card);
            return card;
        }

        // 点击购买
        public void OnClick_Buy()
        {
            // The shop is refreshed before it is opened, so it shows current counts.
            ShopUI shopUi = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Shop) as ShopUI;
            if (shopUi != null)
            {
                shopUi.UpdateUI();
            }

            UiMgr.GetInstance().OpenUi(EUiTag.Shop, UiOpenOptionAndStyle.OPEN_POPUP_SCENE_L1);
        }

        // 点击查看
        public void OnClick_View()
        {
            // Passing ESceneType.None keeps the scene resource header hidden. The ViewOpenCard
            // sub-type is what OpenAll and OnOpenCardPacketResult check before refreshing the Deck
            // view.
            DeckUI.CreateArg arg = new DeckUI.CreateArg(ESceneType.None); // 开卡界面的查看操作将不会显示顶部场景资源信息
            arg.m_SubUIType = DeckUI.ESubUIType.ViewOpenCard; // 子界面类型：查看已开启的卡
            UiMgr.GetInstance().OpenUi(EUiTag.Deck, UiOpenOptionAndStyle.OPEN_FULL_SCENE_WITH_ARG(arg));
        }

        // 获取卡牌数量.【ownType EOwnCardType.All 闪卡、非闪卡都算。 EOwnCardType.Flash 闪卡，EOwnCardType.Normal 非闪卡】
        public static int GetCardCount(ushort cardId, EOwnCardType ownType)
        {
            // Counts both variants of a card. Slot i is searched for base id + i*10000. For
            // example, if GetBaseCardId returns 5, it checks 5 in slot 0 and 10005 in slot 1.
            if (ownType == EOwnCardType.All)
            {
                int marin = 0;
                ushort baseCardId = CardData.GetBaseCardId(cardId);
                for (int i = 0; i < 2; ++i)
                {
                    cardId = (ushort)(baseCardId + i * 10000);

                    Hashtable cardHt = m_OpenCards[i];
                    if (cardHt.ContainsKey(cardId))
                    {
                        // Sums into an int, so counts from several tables do not wrap the way a
                        // ushort would.
                        marin += (ushort)cardHt[cardId];
                    }
                    // Broken cards are added only while m_ShowLishiBreak is false.
                    if (!OpenDeckUI.m_ShowLishiBreak)
                    {
                        cardHt = m_BreakCards[i];
                        if (cardHt.ContainsKey(cardId))
                        {
                            marin += (ushort)cardHt[cardId];
                        }
                    }     
                }
                return marin;
            }
            else if (ownType == EOwnCardType.Normal || ownType == EOwnCardType.Flash)
            {
                int marin = 0;
                if (ownType == EOwnCardType.Flash)
                {
                    // Flash lookups use base + 10000, which matches the id layout that the All
                    // branch assumes for slot 1.
                    cardId = (ushort)(CardData.GetBaseCardId(cardId) + 10000);
                }
                else
                {
                    cardId = (ushort)CardData.GetBaseCardId(cardId);
                }

                // The enum value itself is the table index, the same mapping
                // OnOpenCardPacketResult uses when tallying.
                Hashtable cardHt = m_OpenCards[(int)ownType];
                if (cardHt.ContainsKey(cardId))
                {
                    marin += (ushort)cardHt[cardId];
                }
                if (!OpenDeckUI.m_ShowLishiBreak)
                {
                    cardHt = m_BreakCards[(int)ownType];
                    if (cardHt.ContainsKey(cardId))
                    {
                        marin += (ushort)cardHt[cardId];
                    }
                }    
               
                return marin;
            }
            else
            {
                // Any other ownType counts as zero.
                return 0;
            }
        }

        // 结束展示
        public void OnClick_OK()
        {
            GameObject root = GetObject();
            root.transform.Find("Btn_OK").gameObject.SetActive(false);

            Transform viewBtn = root.transform.Find("Btn_View");
            Transform posTrans = root.transform.Find("CardPos");

            bool isExitSpecial = false;
            // Walks every slot's node. The Lingshi value stored there by ShowOpenOneAnim picks
            // between sweeping the card away and playing the break effect.
            for (int i = 0; i < posTrans.childCount; ++i)
            {
                Transform posObj = posTrans.GetChild(i).Find("node");
                if (null != posObj && posObj.childCount > 0)
                {
                    Transform cardobj = posObj.GetChild(0);
                    if (null != cardobj)
                    {
                        CardData cData = (CardData)Util.AddComponent<DataComponent>(posObj.gameObject).GetObject("CardData");
                        // Unboxes straight to int, which throws if the node has no Lingshi entry.
                        // ShowOpenOneAnim stores one for every node that received a card.
                        var lingshi = (int)Util.AddComponent<DataComponent>(posObj.gameObject).GetObject("Lingshi");
                        if (lingshi <= 0)
                        {
                            ParticleSystemMgr.StopParticl(cardobj);
                            // A kept card shrinks to 40% and moves onto the View button over 0.5
                            // s, as if filed into the view.
                            cardobj.DOScale(cardobj.localScale * 0.4f, 0.5f).SetEase(Ease.InCubic);
                            cardobj.DOMove(viewBtn.position, 0.5f).SetEase(Ease.InCubic);
                        }
                        else
                        {
                            isExitSpecial = true;

                            // 特殊表现
                            Transform effectObj = root.transform.Find("effect/fenjie");
                            // 设置特效粒子
                            Transform copyEffect = Transform.Instantiate(effectObj);
                            // The effect is parented to the slot, not to the node. ClearOldCard
                            // empties only nodes, so the effect survives until its own 1.5 s
                            // deletion.
                            copyEffect.gameObject.SetActive(true);                  // 显示特效
                            copyEffect.SetParent(posObj.parent, false);
                            copyEffect.position = posObj.position;
                            copyEffect.localEulerAngles = Vector3.zero;
                            copyEffect.name = "effect_fenjie";

                            Util.DelayCall(1.5f, posObj.gameObject, () => 
                            {
                                    UiUtil.SafeDeleteObject(copyEffect);    // 特效结束 删除
                            });
                            // Timeline for a broken card: it is hidden at 0.4 s, its flyers start
                            // at 1 s, and the effect is removed at 1.5 s. All delays are tied to
                            // the node object.
                            Util.DelayCall(0.4f, posObj.gameObject, () =>
                            {
                                cardobj.gameObject.SetActive(false);
                            });
                            Util.DelayCall(1f, posObj.gameObject, () =>
                            {
                                ShowLingshiFlyEffect(posObj, lingshi);
                            });
                        }
                    }
                }
            }

            // With a broken card the restore waits 1.5 s instead of 0.5 s, so the flyers start
            // before the buttons return.
            float delayViewTime = 0.5f;
            if (isExitSpecial)
            {
                delayViewTime = 1.5f;
                Util.DelayCall(0.5f, root.gameObject, () =>
                {
                    // At 0.5 s the broken cards, already hidden at 0.4 s, are destroyed. View is
                    // shown but kept disabled until the final restore.
                    ClearOldCard();
                    root.transform.FindChild("Btn_View").gameObject.SetActive(true);
                    root.transform.FindChild("Btn_View").GetComponent<Button>().interactable = false;
                });
            }
            
            // Restores the idle state: buttons visible, the pack popping in from 10% scale over
            // 0.3 s, the slots emptied and the count refreshed. View is re-enabled last.
            Util.DelayCall(delayViewTime, root.gameObject, () =>
            {
                root.transform.FindChild("Btn_OpenOne").gameObject.SetActive(true);
                root.transform.FindChild("Btn_OpenAll").gameObject.SetActive(true);
                root.transform.FindChild("Btn_Back").gameObject.SetActive(true);
                root.transform.FindChild("Btn_View").gameObject.SetActive(true);

                Transform kabaoObj = GetObject().transform.Find("baoxiangObj");
                kabaoObj.gameObject.SetActive(true);

                Transform kabao = kabaoObj.Find("kabao");
                kabao.localScale = Vector3.one * 0.1f;
                kabao.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutCirc);

                ClearOldCard();
                UpdateLeftNum();

                root.transform.FindChild("Btn_View").GetComponent<Button>().interactable = true;
            });
        }

        // 设置晶石显示数量
        // attackNum： 散落的晶石数量
        // showActoin: 是否播放动画
        public void SetLingshiNum(uint attackNum, bool showActoin,bool isAdd = false)
        {
            // Depends on m_LinshiTrans from Init. The label is a sibling of the icon.
            Transform lingshiNum = m_LinshiTrans.parent.Find("Text_Num");
            if ( null != lingshiNum)
            {
                if (lingshiNum.GetComponent<UnityEngine.UI.Text>() != null)
                {
                    UnityEngine.UI.Text textCom = lingshiNum.GetComponent<UnityEngine.UI.Text>();
                    uint resultNum = attackNum;
                    if(isAdd)  // 如果是添加琉璃值的操作，则需要显示不止这次消耗的琉璃值
                    {
                        // Parses the label's current text, so the add throws if the text is not a
                        // plain non-negative number.
                        resultNum = uint.Parse(textCom.text) + attackNum;
                    }
                    
                    // The shown value is capped at the real balance. For example, a balance of
                    // 500, text of 480 and an add of 34 gives 514, which shows as 500.
                    if(Player.GetLocalPlayer().m_Lingshi < resultNum)
                    {
                        resultNum = Player.GetLocalPlayer().m_Lingshi;
                    }
                    textCom.text = resultNum + "";
                }
               
                if (showActoin)
                {
                    // Finishes any running tween on the label first, so rapid calls do not stack
                    // punches.
                    DOTween.Complete(lingshiNum.transform);
                    Vector3 normalScale = lingshiNum.transform.localScale * 1.1f;
                    const float kAniTime = 0.2f;
                    lingshiNum.transform.DOPunchScale(normalScale, kAniTime, 10, 0f);
                }
            }
        }

        private void ShowLingshiFlyEffect(Transform trans, int lingshi)
        {
            GameObject root = GetObject();
            // 确定特效伦是个数
            // 特殊表现
            int effectLingshiNum = 2;
            // The number of flyers grows with the value: 2 up to 100, 3 from 101 to 200, 5 above
            // 200.
            if (lingshi > 200)
            {
                effectLingshiNum = 5;
            }
            else if (lingshi > 100)
            {
                effectLingshiNum = 3;
            }

            // 基础飞线
            Transform linePointObj = root.transform.Find("effect/zhuzhi");

            // Chosen once per call, so every flyer from one card curves to the same side.
            bool isLeft = UnityEngine.Random.Range(0, 2) == 0;
            for (int i = 0; i < effectLingshiNum; ++i)
            {
                // 波动特效粒子
                Transform copyZhuzhiEffect = Transform.Instantiate(linePointObj, trans.parent);
                copyZhuzhiEffect.gameObject.SetActive(true);
                copyZhuzhiEffect.position = trans.position;
                copyZhuzhiEffect.localEulerAngles = Vector3.zero;
                copyZhuzhiEffect.name = "effect_zhuzhi" + i;

                // Random detour from the start, on a 10-unit grid: x from -50 to 150, y from -100
                // to 200.
                Vector3 randomPos = new Vector3(UnityEngine.Random.Range(-10, 11) * 10 + 50, UnityEngine.Random.Range(-15, 16) * 10 + 50, 0);
                randomPos = copyZhuzhiEffect.position + randomPos;

                Vector3 point1 = copyZhuzhiEffect.position;

                float dis = Vector3.Distance(m_LinshiTrans.position, point1);
                Vector3 moveDir = m_LinshiTrans.position - point1;
                Vector3 normalDir = moveDir.normalized;
                // The pull point sits 20–41% of the way to the icon, pushed 60–99 units sideways
                // along the perpendicular from the cross product with ±Z.
                Vector3 left = normalDir * (dis * UnityEngine.Random.Range(0.2f, 0.41f));
                // 确定引领方向
                Vector3 rightDir = Vector3.Cross(normalDir, new Vector3(0, 0, isLeft ? 1 : -1));
                Vector3 point2 = point1 + left + rightDir * (float)UnityEngine.Random.Range(60, 100);

                Vector3 right = normalDir * (dis * UnityEngine.Random.Range(0.5f, 0.7f));
                Vector3 leftDir = Vector3.Cross(normalDir, new Vector3(0, 0, isLeft ? -1 : 1));
                Vector3 point3 = point1 + right;

                Vector3[] points = new Vector3[] { copyZhuzhiEffect.position, randomPos, point2, m_LinshiTrans.position };
                // The Catmull-Rom path runs start → detour → pull point → icon over 0.8–1.4 s.
                // Each flyer has its own duration.
                copyZhuzhiEffect.DOPath(points, UnityEngine.Random.Range(0.8f, 1.4f), PathType.CatmullRom, PathMode.Ignore).SetEase(Ease.InSine)
                    .OnComplete(() =>
                    {
                        // Each flyer adds a rounded-up share. For example, 101 over 3 flyers adds
                        // 34 each, 102 in total, and the clamp in SetLingshiNum keeps the label at
                        // the real balance.
                        SetLingshiNum((uint)Mathf.CeilToInt((float)lingshi / (float)effectLingshiNum), true, true);
                        UiUtil.SafeDeleteObject(copyZhuzhiEffect);        // 特效结束 删除
                    });
            }
        }

        // 展示开一包的动画
        public void ShowOpenOneAnim(ushort[] cardIds, int totalPackCount, int[] lingshis)
        {
            LogUtil.Log("-- ShowOpenOneAnim totalPackCount:" + totalPackCount);

            // Empties the slots first, so a second single open does not stack on cards still
            // shown.
            ClearOldCard();

            GameObject root = GetObject();
            Transform kabao = root.transform.Find("baoxiangObj/kabao");
            Transform openEffect = root.transform.Find("OpenDeck_kaibaobaoza01");
            Transform cardPosTrans = root.transform.Find("CardPos");
            int index = 0;

            // 创建新卡
            foreach (ushort cardId in cardIds)
            {
                // The index is 1-based to match the slot names pos1, pos2 and so on. A card with
                // no matching slot is skipped, but it still advances the index, so later cards
                // keep their positions.
                ++index;
                Transform posTrans = cardPosTrans.Find("pos" + index + "/node");
                if (null == posTrans)
                {
                    continue;
                }

                CardData cardData = CardDataMgr.GetInstance().GetCardData(cardId);
                Card card = CreateNewCardCell(cardData, posTrans);
                
                GameObject go = card.GetGameObject();
                // Starts each card at the pack's world position. The tween below moves it from
                // there to its slot.
                go.transform.position = kabao.position;
                go.transform.localEulerAngles = new Vector3(0,0, 180);
                card.GetCardRender().HidenCastHpAttackAtBackState();

                // Stored on the node rather than the card, because OnClick_OK and OnMouseUp_Card
                // read it from the node after the card has been moved or destroyed.
                Util.AddComponent<DataComponent>(posTrans.gameObject).AddObject("CardData", cardData);
                Util.AddComponent<DataComponent>(posTrans.gameObject).AddObject("Lingshi", lingshis[index - 1]);

                // 特殊效果特效
                ECardRarity rarity = cardData.GetRarityEum();
                Transform primeTrans = null;
                if (rarity == ECardRarity.Copper)
                {
                    primeTrans = root.transform.Find("effect/card_baika01");
                }
                else if (rarity == ECardRarity.Silver)
                {
                    primeTrans = root.transform.Find("effect/card_lanka01");
                }
                else if (rarity == ECardRarity.Gold)
                {
                    primeTrans = root.transform.Find("effect/card_zika01");
                }

                if (null != primeTrans)
                {
                    Transform copyEffect = Transform.Instantiate(primeTrans, cardPosTrans);
                    copyEffect.gameObject.SetActive(false);
                    copyEffect.SetParent(go.transform, true);
                    copyEffect.localPosition = Vector3.zero;
                    copyEffect.name = "effect1";                  
                }
            }

            // Hides the slots and the pack while the burst effect plays.
            cardPosTrans.gameObject.SetActive(false);
            root.transform.Find("baoxiangObj").gameObject.SetActive(false);
            openEffect.gameObject.SetActive(true);   // 测试开牌

            if(!GetObject().activeInHierarchy)
            {
                LogUtil.LogError("GameDll.OpenDeckUI.ShowOpenOneAnim  GetObject().activeInHierarchy == false ");
            }
            
            // The burst stays on for 2 s, overlapping the cards that appear at 0.5 s.
            Util.DelayCall(2f, GetObject(), () =>
            {
                openEffect.gameObject.SetActive(false);                     // 关闭开牌特效
            });

            Util.DelayCall(0.5f, GetObject(), () =>
            {
                cardPosTrans.gameObject.SetActive(true);                    // 显示卡牌 结果展示

                for (int i = 0; i < cardPosTrans.childCount; ++i)
                {
                    Transform posTrans = cardPosTrans.GetChild(i);
                    if (null != posTrans)
                    {
                        Transform cardobj = posTrans.Find("node/card");
                        if (null != cardobj)
                        {
                            // Each card grows from 30% to full size while moving to its node's
                            // origin over 0.2–0.3 s. The idle motion starts only once it arrives.
                            cardobj.localScale = Vector3.one * 0.3f;
                            float time = UnityEngine.Random.Range(0.2f, 0.3f);
                            cardobj.DOScale(Vector3.one, time).SetEase(Ease.OutCubic);
                            cardobj.DOLocalMove(Vector3.zero, time).SetEase(Ease.OutCubic).OnComplete(() =>
                            {
                                // 展示卡牌的闲置表现
                                ShowIdleMove(cardobj);
                            });
                        }
                    }
                }
            });
        }

        private void ClearOldCard()
        {
            // 清空上一包卡
            Transform posTrans = GetObject().transform.Find("CardPos");
            for (int i = 0; i < posTrans.childCount; ++i)
            {
                Transform child = posTrans.GetChild(i).Find("node");
                if (null != child)
                {
                    Util.SafeDestroyObjectChildren(child);
                }
            }
        }

        // 展示卡牌的闲置表现
        void ShowIdleMove(Transform cardobj)
        {
            #region 闲置
            
            // Reads back the Card stored by CreateNewCardCell.
            Card card = Util.AddComponent<DataComponent>(cardobj.gameObject).GetObject() as Card;
            int flag = UnityEngine.Random.Range(0, 2) == 0 ? 1 : -1;
            // The idle sway tweens the node, not the card, and loops forever. The check keeps a
            // node that is already swaying from getting a second loop.
            if (!DOTween.IsTweening(cardobj.parent))
            {
                cardobj.parent.DOLocalMove(new Vector3(0.03f * flag, 0f, 0.08f), UnityEngine.Random.Range(5f, 7f)).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutCubic); // 不带随机速度 万一同时攻击 个性体现不出来
            }

            // 激活鼠标检测
            card.GetCardRender().ActiveCollBox(true);   // 设置卡牌 是可点击状态

            #endregion
        }

        // 鼠标移动进出卡牌的处理
        public void OnMouseEnterOrEixt_Card(GameObject cardObj, bool isDown)
        {
            // 卡是否已经打开状态 确定没有打开显示生效表现
            if (null != Util.AddComponent<DataComponent>(cardObj).GetObject("opened"))
            {
                return;
            }

            // Ignored once the card carries the opened flag, so the stage-one effect stops
            // reacting after a flip.
            UiUtil.SafeActiveObject(cardObj.transform.Find("effect1"),isDown);
        }

        // 抽取到天卡 播放音效表现
        public static void TriggerTianKaSound(CardData cdData)
        {
            // Only gold cards play a sound. Xiyou cards get a separate clip.
            if (cdData.GetRarityEum() == ECardRarity.Gold)
            {
                if (cdData.IsXiyouCard())
                {
                    SoundPlayMgr.GetInstance().PlayEffect("OpenCardRareSkyCard", ESoundPlayChannel.None);
                }
                else
                {
                    SoundPlayMgr.GetInstance().PlayEffect("OpenCardSkyCard", ESoundPlayChannel.None);
                }
            }
        }

        // 鼠标释放抬起卡牌 进入开牌表现
        public void OnMouseUp_Card(GameObject cardObj)
        {
            // 如果已经辩解啊了 则不在响应后续逻辑
            if (null != Util.AddComponent<DataComponent>(cardObj).GetObject("opened"))
            {
                return;
            }

            // 播放放大表现
            GameObject root = GetObject();

            Transform cardPosTrans = root.transform.Find("CardPos");

            Card card = Util.AddComponent<DataComponent>(cardObj).GetObject() as Card;
            ECardRarity rarity = card.GetCardData().GetRarityEum();

            // 琉璃值特效
            int lingshi = (int)Util.AddComponent<DataComponent>(cardObj.transform.parent.gameObject).GetObject("Lingshi");
            if (lingshi > 0)
            {
                Transform fenjiaTextObj = root.transform.Find("effect/fenjieText");
                if (null != fenjiaTextObj)
                {
                    Transform copyEffect = Transform.Instantiate(fenjiaTextObj);
                    copyEffect.gameObject.SetActive(false);
                    copyEffect.SetParent(cardObj.transform, false);
                    copyEffect.localPosition = Vector3.zero;
                    copyEffect.localEulerAngles = Vector3.zero;
                    copyEffect.localScale = Vector3.one;
                    copyEffect.name = "effect_fenjieText";
                    // 关闭原有特效
                    cardObj.transform.Find("cardCanvas/info_Text").gameObject.SetActive(false);
                    // 设置文字内容
                    copyEffect.Find("textNum").GetComponent<TextMesh>().text = lingshi.ToString();
                    // The value text appears 0.3 s after the flip.
                    Util.DelayCall(0.3f, GetObject(), () => { copyEffect.gameObject.SetActive(true); });
                }
            }

            Transform primeTrans = null;
            if (rarity == ECardRarity.Copper)
            {
                primeTrans = root.transform.Find("effect/card_baika02");
            }
            else if (rarity == ECardRarity.Silver)
            {
                primeTrans = root.transform.Find("effect/card_lanka02");
            }
            else if (rarity == ECardRarity.Gold)
            {
                primeTrans = root.transform.Find("effect/card_zika02");
            }

            if (null != primeTrans)
            {
                Transform copyEffect = Transform.Instantiate(primeTrans);
                copyEffect.gameObject.SetActive(true);

                // 将复体设置成点击这个卡的父级
                Transform posTrans = cardObj.transform.parent;
                // The stage-two effect takes the card's place in the node, and the card moves
                // under the effect's "card" child, keeping its world position.
                copyEffect.SetParent(posTrans, true);
                copyEffect.localPosition = Vector3.zero;
                copyEffect.name = "effect2";
                // 将卡设置为复体特效的子集
                cardObj.transform.SetParent(copyEffect.Find("card"), true);
                cardObj.transform.localEulerAngles = Vector3.zero;

                if (!GetObject().activeInHierarchy)
                {
                    LogUtil.LogError("GameDll.OpenDeckUI.OnMouseUp_Card  GetObject().activeInHierarchy == false ");
                }

                // Stage three starts 0.6 s later. Copper has none, silver gets one effect, and
                // gold gets an effect plus the gold sound.
                Util.DelayCall(0.6f, GetObject(), () =>
                {
                    Transform primeTrans1 = null;
                    if (rarity == ECardRarity.Copper)
                    {
                        primeTrans1 = null;
                    }
                    else if (rarity == ECardRarity.Silver)
                    {
                        primeTrans1 = root.transform.Find("effect/card_lanka03");
                    }
                    else if (rarity == ECardRarity.Gold)
                    {
                        primeTrans1 = root.transform.Find("effect/card_zika03");
                        TriggerTianKaSound(card.GetCardData());                      
                    }

                    if (null != primeTrans1)
                    {
                        Transform copy1Effect = Transform.Instantiate(primeTrans1, cardPosTrans);
                        copy1Effect.gameObject.SetActive(true);
                        copy1Effect.SetParent(cardObj.transform, true);
                        copy1Effect.localPosition = Vector3.zero;
                        copy1Effect.localEulerAngles = Vector3.zero;
                        copy1Effect.name = "effect3";
                    }
                });
            }
            

            card.GetCardRender().HidenCastHpAttackAtBackState(false);
            // Set after the effects, so a repeat mouse-up or hover on this card does nothing.
            Util.AddComponent<DataComponent>(cardObj).AddObject("opened", true);

            // 如果都是已经翻开状态了 则激活确定按钮
            bool isAllOpend = true;
            // An opened card that received a stage-two effect no longer sits at node/card, so this
            // search finds only cards still face-down.
            for (int i = 0; i < cardPosTrans.childCount; ++i)
            {
                if (null != (cardPosTrans.GetChild(i).Find("node/card")))
                {
                    isAllOpend = false;
                    break;
                }
            }
            if (isAllOpend)
            {
                // 激活按钮
                Transform Btn_OK = root.transform.Find("Btn_OK");
                Btn_OK.gameObject.SetActive(true);
                Btn_OK.localScale = Vector3.one * 0.1f;
                // The OK button pops in after 0.5 s. Its completion lifts the CanvasGroup lock set
                // in OnOpenCardPacketResult.
                Btn_OK.DOPunchScale(Vector3.one, 0.4f, 10, 1.0f).SetDelay(0.5f).OnComplete(()=>
                {
                    CanvasGroup canvasGroup = GetObject().GetComponent<CanvasGroup>();
                    if (null == canvasGroup)
                    {
                        canvasGroup = GetObject().AddComponent<CanvasGroup>();
                    }

                    canvasGroup.interactable = true;
                });
            }
        }

        // 展示开全部的动画
        public void ShowOpenAllAnim(ushort[] cardIds, int totalPackCount)
        {
            LogUtil.Log("-- ShowOpenAllAnim totalPackCount:" + totalPackCount);

            // 播放开全部动画
            Transform kaobaoOjb = GetObject().transform.Find("baoxiangObj");
            Transform openEffect = GetObject().transform.Find("OpenDeck_kaibaobaoza01");

            kaobaoOjb.gameObject.SetActive(false);          // 隐藏宝箱
            // Unlike the single-pack path, no cards are laid out. The results are shown in the
            // Deck view instead.
            openEffect.gameObject.SetActive(true);   // 测试开牌

            if (!GetObject().activeInHierarchy)
            {
                LogUtil.LogError("GameDll.OpenDeckUI.ShowOpenAllAnim  GetObject().activeInHierarchy == false ");
            }

            const float kWaitTime = 1f;
            // After 1 s it lifts the lock, opens the Deck view of opened cards and restores the
            // pack. Btn_Back is shown here because UpdateLeftNum never touches it.
            Util.DelayCall(kWaitTime, GetObject(), () =>
            {
                CanvasGroup canvasGroup = GetObject().GetComponent<CanvasGroup>();
                if (null == canvasGroup)
                {
                    canvasGroup = GetObject().AddComponent<CanvasGroup>();
                }
                canvasGroup.interactable = true;            

                // 开启详情界面
                OnClick_View();
                kaobaoOjb.gameObject.SetActive(true);          // 显示宝箱
                openEffect.gameObject.SetActive(false);   // 测试开牌
                GetObject().transform.FindChild("Btn_Back").gameObject.SetActive(true);
            });
        }

        // 重载显示
        public override void SetActive(bool active)
        {
            base.SetActive(active);
            if (active)
            {
                // Hides the chat UI each time the screen is shown. Hiding the screen leaves the
                // chat as it is.
                ChatBox.ActiveChatUi(false);
            }
        }   // 子类实现 SetActive

    }
}
