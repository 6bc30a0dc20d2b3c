/*
 * Drives the shop screen. Init builds an ordered list of tab keys from the local player's state,
 * wires one toggle per key, and switches panels through OnBtnClick, which calls the matching
 * Init*Shop method after HideAllPanel has reset the shared panels. Each Init*Shop fills its panel
 * from ShopDataMgr lists and the local Player, and the Update* methods repaint prices, counts and
 * owned marks. Buy handlers check funds locally before sending a shop message; BuyHeadRsp and
 * BuyAction react afterwards by repainting cells and playing DOTween fly animations. Almost every
 * lookup is by child path under GetObject, so the prefab hierarchy must match these names.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using GamePlugin;

//商店界面
namespace GameDll
{
    /// <summary>
    /// Created through Create with an optional CreateArg. GetInstance finds the open instance
    /// through UiMgr under EUiTag.Shop.
    /// </summary>
    public class ShopUI : UiBase
    {
        /// <summary>
        /// Carries the tab index to select when the shop opens; Create copies it out and then
        /// clears the style's argument.
        /// </summary>
        public class CreateArg
        {
            public int m_OpenTagId;
        }

        private int m_ShopId;              //当前查看的id, m_ShowToggleList的索引
        /// <summary>
        /// -1 means no tab has been shown yet, so OnBtnClick's same-index guard never blocks the
        /// first switch.
        /// </summary>
        private int m_BtnIndex = -1;       //选中哪个按钮
        /// <summary>
        /// Page of the deck list. UpdateDeckShop reads entries m_DeckIndex*5 to m_DeckIndex*5+4,
        /// and InitDeckShop and InitHeadShop reset it to 0.
        /// </summary>
        private int m_DeckIndex = 0;       //当前查看的的牌包索引
        /// <summary>
        /// This is an index into m_ShowToggleList, not a fixed tab, because the position of each
        /// key depends on which optional tabs Init added.
        /// </summary>
        public int m_OpenTagId = 0;        //打开的界面tagid
        private Vector3 m_TouchPos = Vector3.zero;
        private bool m_MoveFlag = true;
        private bool m_ShowTouXiangFlag = true;
        /// <summary>
        /// Ordered tab keys. Each key K maps to BtnGroup/Toggle_K and Panel_K, and the list index
        /// is the value that OnBtnClick, GetPanelTransById and m_OpenTagId use.
        /// </summary>
        private List<string> m_ShowToggleList = new List<string>();       //界面上显示的类型
        /// <summary>
        /// Maps head id to cell Transform. InitHeadShop rebuilds it and UpdateHeadShop walks it to
        /// repaint every cell.
        /// </summary>
        private Hashtable m_ShopHeadCells = new Hashtable();              //头像显示cell
        /// <summary>
        /// InitSingleColorPackShop sets this and HideAllPanel clears it. UpdateUI and OnOpenDeck
        /// read it to tell the single-color pack from the normal deck.
        /// </summary>
        public bool m_isSinglePack = false;  //是不是点开的单系包
        /// <summary>
        /// The selected head cell. GetHeadIdByCell, OnChangeHead and the info and buy buttons all
        /// work from it.
        /// </summary>
        public Transform m_CurSelHead;       //当前选中的头像cell
        /// <summary>
        /// Copies the tab index out of the CreateArg and nulls style.m_CreateArg so the same
        /// argument is not applied to a later open. Without an argument the first tab opens.
        /// </summary>
        public static ShopUI Create(EUiTag tag, GameDll.UiOpenOptionAndStyle style)
        {
            ShopUI ui = new ShopUI();
            if (style.m_CreateArg != null)
            {
                ui.m_OpenTagId = (style.m_CreateArg as CreateArg).m_OpenTagId;
                style.m_CreateArg = null;
            }
            else
            {
                ui.m_OpenTagId = 0;
            }
            return ui;
        }

        /// <summary>
        /// Returns null when the shop is not open, or when the UI under that tag is not a ShopUI.
        /// </summary>
        public static ShopUI GetInstance()
        {
            return UiMgr.GetInstance().GetUiByTag(EUiTag.Shop) as ShopUI;
        }

        /// <summary>
        /// This hides UiBase.GetObject with new, so only calls through a ShopUI-typed reference get
        /// the Root child. If Root is absent, the whole object is returned. All path lookups in
        /// this class start from this result.
        /// </summary>
        public new GameObject GetObject()
        {
            GameObject o = base.GetObject();
            if (o == null)
            {
                return null;
            }
            Transform tr_root = o.transform.FindChild("Root");
            if (tr_root == null)
            {
                return o;
            }
            return tr_root.gameObject;
        }

        /// <summary>
        /// Gives outside code the first deck buy button of the open shop, or null when the shop or
        /// its object is missing.
        /// </summary>
        public static Transform GetBuyOneForm()
        {
            if (ShopUI.GetInstance() != null && ShopUI.GetInstance().GetObject() != null)
            {
                return ShopUI.GetInstance().GetObject().transform.Find("Panel_pack/Button_BuyBag1");
            }

            return null;
        }

        //初始化UI
        public override void Init()
        {
            // Registers fixed button listeners, builds the tab list, selects the opening tab, and
            // then refreshes money and pack info. Tabs can be shown only after this has run.
            UiUtil.BtnAddOnClickListener(GetObject().transform, "Button_Fanhui", this.OnClose);
            EventTriggerListener.Get(GetObject().transform.Find("Button_Fanhui").gameObject).onDown = this.OnCloseDown;
            UiUtil.BtnAddOnClickListener(GetObject().transform.FindChild("packInfo"), "Button_OpenDeck", this.OnOpenDeck);
            UiUtil.BtnAddOnClickListener(GetObject().transform.FindChild("Panel_pack"), "Button_Buy", this.OnBuyMoney);
            UiUtil.BtnAddOnClickListener(GetObject().transform.FindChild("HeadInfo"), "Button_Close", this.OnCloseHeadInfo);
            UiUtil.BtnAddOnClickListener(GetObject().transform.FindChild("Panel_lingshi"), "Button_Buy", this.OnBuyLingshi);
            UiUtil.BtnAddOnClickListener(GetObject().transform.FindChild("Panel_xinshoubao"), "Button_Buy", this.OnBuyNewPlayerBag);

            // Button_BuyBag1 to Button_BuyBag5 map to single-color pack indexes 0 to 4. temp is a
            // fresh copy per iteration, so each delegate keeps its own index instead of the loop's
            // final value.
            for (int i = 1; i <= 5; ++i)
            {
                string name = "Button_BuyBag" + (i).ToString();
                Button btn = GetObject().transform.FindChild("Panel_danxibao/" + name).gameObject.GetComponent<Button>();
                int temp = i - 1;
                btn.onClick.AddListener(delegate() { OnBuySingleColorPack(temp); });
            }


            // Tabs are stacked downward from y 365 in steps of 177: i = 0 gives 365, i = 2 gives
            // 11, and i = 3 gives -166. Because uint times int promotes to long, the subtraction
            // goes negative instead of wrapping.
            uint startPosY = 365;
            uint idx = 177;

            //这里需要考虑显示的标签
            m_ShowToggleList.Add("pack");
            // The order of the Add calls fixes the tab indexes. pack is always 0. danxibao appears
            // only while single-color purchases remain. xinshoubao appears only when flag
            // 0x00020000 is unset and the elapsed time since creation, modulo 518400, is below
            // 259200; for example, 600000 gives 81600, so the tab is added.
            if (Player.GetLocalPlayer().m_Bag.m_SingleColorBuyCount > 0)
            {
                m_ShowToggleList.Add("danxibao");
            }
            m_ShowToggleList.Add("touxiang");
            if (!Player.GetLocalPlayer().HasFlag(0x00020000) && (Util.GetNowTime() - Player.GetLocalPlayer().m_CreateTime) % 518400 < 259200)
            {
                m_ShowToggleList.Add("xinshoubao");
            }
            m_ShowToggleList.Add("longzhushop");


            GetObject().transform.FindChild("Image/Text");
            //toggle btn
            for (int i = 0; i < m_ShowToggleList.Count; i++)
            {
                string name = "BtnGroup/Toggle_" + m_ShowToggleList[i];
                GameObject obj = GetObject().transform.FindChild(name).gameObject;
                obj.SetActive(true);
                UnityEngine.UI.Toggle toggle = obj.GetComponent<UnityEngine.UI.Toggle>();
                // Clearing first keeps a second Init from stacking duplicate handlers on the same
                // toggle.
                toggle.onValueChanged.RemoveAllListeners();
                int temp = i;
                toggle.onValueChanged.AddListener(delegate (bool isChecked)
                {
                    // Only a toggle turning on switches panels and plays the click sound. Every
                    // change, on or off, refreshes the label through ToggleTextUpdate.
                    if (isChecked)
                    {
                        SoundPlayMgr.GetInstance().PlayEffect("ClickBox", ESoundPlayChannel.None);
                        OnBtnClick(temp);
                    }
                    UiUtil.ToggleTextUpdate(toggle);
                });
                // The listener is attached before isOn is set, so turning the opening toggle on
                // already calls OnBtnClick. The explicit call then returns at the same-index
                // guard. It still does the work when the toggle was already on and no event fired.
                if (i == m_OpenTagId)
                {
                    toggle.isOn = true;
                    OnBtnClick(i);
                }
                else
                {
                    toggle.isOn = false;
                }
                obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, startPosY - idx * i, obj.transform.localPosition.z);
                UiUtil.ToggleTextUpdate(toggle, null, false);
            }

            // Money and pack info are refreshed after the opening tab is shown, so UpdateUI sees
            // the m_isSinglePack value that tab set.
            UpdateMoney();
            UpdateUI();
            // The fade-in is skipped when the UI was opened with m_NoOpenAnim set.
            if (!m_NoOpenAnim)
            {
                UiUtil.SetChildrenFadeIn(GetObject(), 0.4f);
            }

            Transform trform = GetObject().transform.FindChild("Panel_Money/LongzhuNum/Button_Des");
            if (trform != null)
            {
                UiUtil.BtnAddOnClickListener(trform.gameObject,
                   delegate ()
                   {
                       MessageBox.ShowNormalTip(Util.GetString("Prompt"), Util.GetString("LongzhuDesc"), "__MessageBoxNormalTip__");
                   });
            }

            // The add button on the Longzhu shop's own money panel jumps back to tab 0, the pack
            // tab.
            trform = GetObject().transform.FindChild("Panel_longzhushop/Panel_Money/LongzhuNum/Button_Add");
            if (trform != null)
            {
                UiUtil.BtnAddOnClickListener(trform.gameObject,
                   delegate ()
                   {
                       // OnBtnClick(0) switches first. Setting toggle 0 on then fires its
                       // listener, which returns at the same-index guard, so only the toggle
                       // visuals change.
                       OnBtnClick(0);
                       for (int i = 0; i < m_ShowToggleList.Count; i++)
                       {
                           string name = "BtnGroup/Toggle_" + m_ShowToggleList[i];
                           UnityEngine.UI.Toggle toggle = GetObject().transform.FindChild(name).gameObject.GetComponent<UnityEngine.UI.Toggle>();
                           if (i == 0)
                           {
                               toggle.isOn = true;
                           }
                           else
                           {
                               toggle.isOn = false;
                           }
                           UiUtil.ToggleTextUpdate(toggle);
                       }
                   });
            }

            // Invokes OnCallLuaFun on the main camera with NewPlayerBagPayInfo as its argument.
            MainMonoBehaviour.s_MainCamera.SendMessage("OnCallLuaFun", "NewPlayerBagPayInfo");

            // Sends an empty packet with id 1818 when a client connection exists. With no
            // connection nothing is sent.
            ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
            if (null != conn)
            {
                conn.BeginWritePacket(1818);
                conn.EndPacket();
            }
        }

        public Transform GetPanelTransById(int index)
        {
            // Maps a tab index to its Panel_ child. An out-of-range index, including the initial
            // -1, looks up an empty name.
            string name = "";
            if (index >= 0 && index < m_ShowToggleList.Count)
            {
                name = "Panel_" + m_ShowToggleList[index];
            }

            return this.GetObject().transform.Find(name);
        }

        //点击按钮切换界面
        public void OnBtnClick(int index)
        {
            // Repeated clicks on the current tab do nothing. This also absorbs the second call
            // when a toggle event and a direct call target the same tab.
            if (index == m_BtnIndex)
            {
                return;
            }
            // Both transforms are looked up before m_BtnIndex changes, so the animation runs from
            // the old panel to the new one.
            Transform from = GetPanelTransById(m_BtnIndex);
            Transform to = GetPanelTransById(index);
            UiUtil.TogglePanelChangeAnimator(from, to);
            m_BtnIndex = index;

            // Dispatch is by key string, so a key with no branch here only plays the panel
            // animation and updates the index.
            if (m_ShowToggleList[index] == "pack")
            {
                InitDeckShop();
            }
            else if (m_ShowToggleList[index] == "lingshi")
            {
                InitLingshiShop();
            }
            else if (m_ShowToggleList[index] == "touxiang")
            {
                InitHeadShop();
            }
            else if (m_ShowToggleList[index] == "xinshoubao")
            {
                InitNewPlayerBagShop();
            }
            else if (m_ShowToggleList[index] == "danxibao")
            {
                InitSingleColorPackShop();
            }
            else if (m_ShowToggleList[index] == "longzhushop")
            {
                InitLongzhuShop();
            }
        }

        //灵石牌组
        public void InitLingshiShop()
        {
            HideAllPanel();
            GetObject().transform.Find("Panel_lingshi").gameObject.SetActive(true);
            GetObject().transform.Find("packInfo").gameObject.SetActive(false);
            UpdateLingshiShop();
        }

        //新手礼包
        public void InitNewPlayerBagShop()
        {
            HideAllPanel();
            GetObject().transform.Find("Panel_xinshoubao").gameObject.SetActive(true);
            GetObject().transform.Find("packInfo").gameObject.SetActive(true);
            UpdateNewPlayerBagShop();
            UpdateUI();
            // Uses the same window test as Init, with the elapsed time cast to int before the
            // modulo. For example, an elapsed 600000 gives 81600, which leaves 177600: 2 days, 1
            // hour, 20 minutes, 0 seconds.
            int showTime = (int)(Util.GetNowTime() - Player.GetLocalPlayer().m_CreateTime) % 518400;
            if (showTime < 259200)
            {
                showTime = 259200 - showTime;
                //倒计时
                Util.StopAllCoroutines(GetObject());
                Transform timeTran = GetObject().transform.Find("Panel_xinshoubao/LeftTime");
                int day = showTime / (24 * 3600);
                int hour = ((showTime / 3600) % 24);
                int minute = ((showTime / 60) % 60);
                int second = showTime % 60;
                timeTran.GetComponent<Text>().text = Util.GetString("LeftTime", day, hour, minute, second);
                // The delegate captures showTime itself, so each tick decrements the same counter.
                // When the counter reaches 0 the whole shop closes.
                Util.RepeatDelayCall(1.0f, -1, GetObject(), delegate
                {
                    if (--showTime <= 0)
                    {
                        OnClose();
                        return;
                    }
                    int leftDay = showTime / (24 * 3600);
                    int leftHour = ((showTime / 3600) % 24);
                    int leftMinute = ((showTime / 60) % 60);
                    int leftSecond = showTime % 60;
                    timeTran.GetComponent<Text>().text = Util.GetString("LeftTime", leftDay, leftHour, leftMinute, leftSecond);
                });
            }
        }

        //点击新手礼包
        public void OnBuyNewPlayerBag()
        {
            // Does nothing once flag 0x00020000 is set. Otherwise it passes BuyPlayerBag to
            // OnCallLuaFun on the main camera.
            if (Player.GetLocalPlayer().HasFlag(0x00020000))
            {
                return;
            }

            MainMonoBehaviour.s_MainCamera.SendMessage("OnCallLuaFun", "BuyPlayerBag");
        }
        //新手礼包
        public void UpdateNewPlayerBagShop()
        {
            // Grays the buy button once the flag is set. Nothing here un-grays it.
            if (Player.GetLocalPlayer().HasFlag(0x00020000))
            {
                UiUtil.SetImageGrayStyle(GetObject().transform.FindChild("Panel_xinshoubao/Button_Buy").gameObject, true);
            }
        }

        //单系宝包商店 
        public void InitSingleColorPackShop()
        {
            // m_isSinglePack must be set after HideAllPanel, which clears it, and before UpdateUI,
            // which reads it to count single packs.
            HideAllPanel();
            m_isSinglePack = true;
            GetObject().transform.Find("Panel_danxibao").gameObject.SetActive(true);
            GetObject().transform.Find("packInfo").gameObject.SetActive(true);
            UpdateSingleColorPack();
            UpdateUI();
            // HideAllPanel turned LongzhuNum off, so it is switched back on for this tab.
            GetObject().transform.Find("Panel_Money").Find("LongzhuNum").gameObject.SetActive(true);
        }

        public void OnBuySingleColorPack(int index)
        {
            // Checks remaining purchases first, then that all five pack entries exist, before
            // indexing with the button's 0 to 4 index.
            if (Player.GetLocalPlayer().m_Bag.m_SingleColorBuyCount <= 0)
            {
                MessageBox.ShowUpTipString(Util.GetString("SingleColorPackCount"), true);
                return;
            }

            if (ShopDataMgr.GetInstance().m_SingleColorPackMap.Count < 5)
            {
                return;
            }

            ItemShopData data = ShopDataMgr.GetInstance().m_SingleColorPackMap[index];
            this.OnClickBuyItem(data.m_ShopId, data.m_MoneyType, data.m_MoneyValue);
        }

        public void UpdateSingleColorPack()
        {
            // Shows purchases made out of 10; with 7 remaining the text reads 3/10.
            string countStr = (10 - Player.GetLocalPlayer().m_Bag.m_SingleColorBuyCount).ToString() + "/10";
            GetObject().transform.FindChild("Panel_danxibao/Text_xiangou2").gameObject.GetComponent<Text>().text = countStr;
            //修改邮保的显示
            for (int i = 1; i <= 5; ++i)
            {
                string btnName = "Button_BuyBag" + (i).ToString();
                Transform buyItemNode = GetObject().transform.FindChild("Panel_danxibao/" + btnName);

                // Reads entries 0 to 4 without a count check, so m_SingleColorPackMap needs at
                // least five items here. Money type 1 shows xianbi, 2 shows yuanbao, and any other
                // value leaves both icons as they were.
                ItemShopData data = ShopDataMgr.GetInstance().m_SingleColorPackMap[i - 1];
                if (data.m_MoneyType == 1)
                {
                    buyItemNode.FindChild("xianbi").gameObject.SetActive(true);
                    buyItemNode.FindChild("yuanbao").gameObject.SetActive(false);
                }
                else if (data.m_MoneyType == 2)
                {
                    buyItemNode.FindChild("xianbi").gameObject.SetActive(false);
                    buyItemNode.FindChild("yuanbao").gameObject.SetActive(true);
                }
                buyItemNode.FindChild("Text").gameObject.GetComponent<Text>().text = data.m_MoneyValue.ToString();
                //设置购买按钮的置灰
                if (Player.GetLocalPlayer().m_Bag.m_SingleColorBuyCount <= 0)
                {
                    // Once no purchases remain, every pack button is grayed.
                    UiUtil.SetImageGrayStyle(buyItemNode.gameObject, true, false);
                }
            }
        }

        //头像商店
        public static int ShopHeadSort(HeadShopData h1, HeadShopData h2)
        {
            // Sorts descending by weight. An owned head scores its 1-based bag position times 100;
            // an unowned one scores 1000, plus 10000 if it is new; m_Pos is added last. Example: a
            // new unowned head with m_Pos 3 scores 11003, and a head at the third bag entry with
            // m_Pos 5 scores 305. weight2.CompareTo(weight1) is then negative, so the new head
            // comes first.
            int weight1 = 0;
            int idIndex = 0;
            if (ShopUI.CheckBagHasHead(h1.m_Id, out idIndex))
            {
                weight1 = idIndex * 100;
            }
            else
            {
                weight1 = 1000;
            }

            int weight2 = 0;
            idIndex = 0;
            if (ShopUI.CheckBagHasHead(h2.m_Id, out idIndex))
            {
                weight2 = idIndex * 100;
            }
            else
            {
                weight2 = 1000;
            }

            if (h1.m_IsNew)
            {
                if (weight1 == 1000)
                {
                    weight1 = weight1 + 10000;
                }
            }
            if (h2.m_IsNew)
            {
                if (weight2 == 1000)
                {
                    weight2 = weight2 + 10000;
                }
            }

            weight1 = weight1 + h1.m_Pos;
            weight2 = weight2 + h2.m_Pos;

            return weight2.CompareTo(weight1);
        }

        public static bool CheckBagHasHead(int headId, out int id)
        {
            // Matches against the low 16 bits of each bag icon entry. On a match, id is the
            // 1-based position; otherwise id stays 0 and the result is false.
            id = 0;
            for (int i = 0; i < Player.GetLocalPlayer().m_Bag.m_HeadIconVec.Count; ++i)
            {
                if (headId == Util.GetUint16Low(Player.GetLocalPlayer().m_Bag.m_HeadIconVec[i]))
                {
                    id = i + 1;
                    return true;
                }
            }

            return false;
        }

        public void InitHeadShop()
        {
            // Rebuilds the head grid from scratch. Old children and m_ShopHeadCells are cleared,
            // the shared m_HeadMap is sorted in place with ShopHeadSort, and heads are laid out in
            // pages of ten.
            HideAllPanel();
            GetObject().transform.Find("Panel_touxiang").gameObject.SetActive(true);
            GetObject().transform.Find("packInfo").gameObject.SetActive(false);
            m_DeckIndex = 0;

            Transform PanelTouxiang = GetObject().transform.Find("Panel_touxiang");
            Transform ScrollView = PanelTouxiang.Find("ScrollPanel");

            Transform GridContent = ScrollView.FindChild("GridContent");
            Transform temp1 = PanelTouxiang.Find("temp");    //返回头像形象
            Transform temp2 = PanelTouxiang.Find("temp2");   //空节点
            Transform tempLayout = PanelTouxiang.Find("tempPage");    //翻页格子
            temp1.gameObject.SetActive(false);
            tempLayout.gameObject.SetActive(false);

            Util.SafeDestroyObjectChildren(GridContent);
            m_ShopHeadCells.Clear();
            ShopDataMgr.GetInstance().m_HeadMap.Sort(ShopUI.ShopHeadSort);
            int headListcount = ShopDataMgr.GetInstance().m_HeadMap.Count;
            uint pageGrid = 10;    //一页的格子数量
            // The page count rounds up. 23 heads give 3 pages, and the last page holds 3 heads
            // followed by 7 empty temp2 clones, so every page has ten slots.
            int allPageCount = (int)Math.Ceiling((double)headListcount / pageGrid);
            for (int pageIndex = 0; pageIndex < allPageCount; pageIndex++)
            {
                // Each page is a tempPage clone parented without keeping world position, so it
                // takes its place from the grid's layout.
                GameObject pageLayout = GameObject.Instantiate(tempLayout.gameObject) as GameObject;
                pageLayout.SetActive(true);
                pageLayout.transform.SetParent(GridContent, false);
                for (int j = 0; j < pageGrid; j++)
                {
                    int index = (int)(pageIndex * pageGrid + j);
                    if (index < headListcount)
                    {
                        HeadShopData data = ShopDataMgr.GetInstance().m_HeadMap[index];
                        GameObject clone = GameObject.Instantiate(temp1.gameObject) as GameObject;
                        if (clone)
                        {
                            Transform cell = clone.transform;
                            // The first sorted head becomes the selection before its cell is
                            // painted, so its selection frame shows.
                            if (index == 0)
                            {
                                m_CurSelHead = cell;
                            }
                            // Hashtable.Add throws on a duplicate key, so head ids in m_HeadMap
                            // must be unique.
                            m_ShopHeadCells.Add(data.m_Id, cell);
                            clone.SetActive(true);
                            cell.SetParent(pageLayout.transform, false);
                            // The cell is named by its sorted index and carries its HeadShopData
                            // in a DataComponent, which UpdateHeadShopCell and GetHeadIdByCell
                            // read back.
                            cell.name = index.ToString();
                            clone.AddComponent<GamePlugin.DataComponent>().SetObject(data);
                            UpdateHeadShopCell(cell);
                        }
                    }
                    else
                    {
                        GameObject clone = GameObject.Instantiate(temp2.gameObject) as GameObject;
                        clone.SetActive(true);
                        clone.transform.SetParent(pageLayout.transform, false);
                    }
                }
            }
            // Content size is updated after all pages exist. A PageScrollView is added only if the
            // scroll view lacks one.
            Util.UpdateContentSize(ScrollView, GridContent, false, true);
            PageScrollView pv = ScrollView.gameObject.GetComponent<PageScrollView>();
            if (pv == null)
            {
                pv = ScrollView.gameObject.AddComponent<PageScrollView>();
            }

            //初始化翻页节点
            {
                Transform preBtn = PanelTouxiang.Find("Button_Left");
                Transform nextBtn = PanelTouxiang.Find("Button_Right");
                Transform tips = PanelTouxiang.Find("Tips");
                // The paging buttons are bound and page 0 is shown through DelayCall after 0.01 s,
                // not at once.
                Util.DelayCall(0.01f, PanelTouxiang.gameObject,
                    delegate ()
                    {
                        pv.InitBtnAndTipNode(preBtn, nextBtn, tips);
                        pv.GotoPage(0);
                    });
            }

            //查看信息
            UiUtil.BtnAddOnClickListener(PanelTouxiang, "sy", this.OnClickHeadInfor);
            //购买头像
            UiUtil.BtnAddOnClickListener(PanelTouxiang, "gm", this.OnClickBuyHead);
        }

        public void UpdateHeadShopCell(Transform cell)
        {
            if (cell == null)
            {
                return;
            }

            // The cast assumes InitHeadShop set up this cell with a HeadShopData.
            HeadShopData data = (HeadShopData)(cell.gameObject.GetComponent<DataComponent>().GetObject());
            HeadImageMgr.SetPlayerIcon(cell, (uint)data.m_Id, 0, false);

            if (data.m_MoneyType == 1)
            {
                cell.Find("Button/yuanbao").gameObject.SetActive(false);
                cell.Find("Button/xianbi").gameObject.SetActive(true);
            }
            else if (data.m_MoneyType == 2)
            {
                cell.Find("Button/yuanbao").gameObject.SetActive(true);
                cell.Find("Button/xianbi").gameObject.SetActive(false);
            }
            cell.Find("Button/Text").GetComponent<Text>().text = data.m_MoneyValue.ToString();

            // Assigning onClick replaces any earlier handler, so repainting a cell does not stack
            // clicks.
            EventTriggerListener.Get(cell.Find("kuang").gameObject).onClick = delegate (GameObject go)
            {
                OnChangeHead(cell);
            };

            // gou shows when the player's current icon is this head. The price Button shows when
            // the head is not owned and hasMark when it is. xz_kuang marks the selected cell, and
            // isnew shows only for new heads not yet owned.
            int id = 0;
            bool flag = (!CheckBagHasHead(data.m_Id, out id));
            int curId = (int)(Player.GetLocalPlayer().m_IconID);
            cell.Find("gou").gameObject.SetActive((curId == data.m_Id));
            cell.Find("Button").gameObject.SetActive(flag);
            cell.Find("hasMark").gameObject.SetActive(!flag);
            cell.Find("xz_kuang").gameObject.SetActive(cell == m_CurSelHead);
            cell.Find("isnew").gameObject.SetActive(data.m_IsNew && flag);
        }

        public void UpdateHeadShop()
        {
            // Repaints every cell built by the last InitHeadShop.
            foreach (ushort headId in m_ShopHeadCells.Keys)
            {
                Transform cell = (Transform)m_ShopHeadCells[headId];
                UpdateHeadShopCell(cell);
            }
        }

        public int GetHeadIdByCell(Transform cell)
        {
            // The id comes from m_CurSelHead's data whatever cell is passed. -1 means there is no
            // selection or no data, and OnClickBuyHead skips negative ids.
            if (m_CurSelHead == null)
            {
                return -1;
            }

            HeadShopData data = (HeadShopData)m_CurSelHead.gameObject.GetComponent<DataComponent>().GetObject();
            if (data == null)
            {
                return -1;
            }
            return data.m_Id;
        }

        public void OnChangeHead(Transform cell)
        {
            if (cell == null)
            {
                return;
            }

            // The old cell is repainted after m_CurSelHead moves, so its selection frame goes
            // away; then the new cell is painted with the frame.
            Transform oldTransform = m_CurSelHead;
            m_CurSelHead = cell;
            if (oldTransform != null)
            {
                UpdateHeadShopCell(oldTransform);
            }
            UpdateHeadShopCell(m_CurSelHead);

            //设置购买钮的置灰
            int headId = GetHeadIdByCell(m_CurSelHead);
            int id = 0;
            bool flag = CheckBagHasHead(headId, out id);
            UiUtil.SetImageGrayStyle(GetObject().transform.Find("Panel_touxiang").Find("gm").gameObject, flag);
        }

        public void OnClickHeadInfor()
        {
            // Opens HeadInfo for the selected head and stores the head id as a boxed int in its
            // DataComponent. BuyHeadRsp casts it back to int, so the stored type must stay int.
            int headId = GetHeadIdByCell(m_CurSelHead);
            Transform headInfo = GetObject().transform.FindChild("HeadInfo");
            headInfo.gameObject.SetActive(true);    //头像信息提示面板
            HeadImageMgr.SetPlayerIcon(headInfo.Find("playerIcon"), (uint)(headId), Player.GetLocalPlayer().m_Sex, false, true, false);
            if (headInfo.gameObject.GetComponent<DataComponent>() == null)
            {
                headInfo.gameObject.AddComponent<DataComponent>();
            }
            headInfo.gameObject.GetComponent<DataComponent>().SetObject(headId);
            int id = 0;
            bool flag = (!CheckBagHasHead(headId, out id));
            //背包没有该头像，就要显示购买按钮
            headInfo.Find("Button_More").gameObject.SetActive(flag);

            // Linear search for the head's shop entry. Without one, the panel's buy button gets no
            // handler and the voice buttons are not bound.
            HeadShopData headData = null;
            for (int i = 0; i < ShopDataMgr.GetInstance().m_HeadMap.Count; ++i)
            {
                HeadShopData tmpData = ShopDataMgr.GetInstance().m_HeadMap[i];
                if (tmpData.m_Id == headId)
                {
                    headData = tmpData;
                    break;
                }
            }


            if (headData != null)
            {
                string moneyValue = headData.m_MoneyValue.ToString();
                if (headData.m_MoneyType == 1)
                {
                    moneyValue += "仙币";
                }
                else if (headData.m_MoneyType == 2)
                {
                    moneyValue += "元宝";
                }

                UiUtil.BtnAddOnClickListener(headInfo.Find("Button_More").gameObject,
                   delegate ()
                   {
                       OnClickBuyHead();
                   });

                //语音播放
                Transform soundRoot = headInfo.FindChild("sounds");
                // Each sound child plays the voice that SoundPlayMgr names from this head and the
                // child's name. tsoundTrans is declared inside the loop, so each handler keeps its
                // own child.
                for (int i = 0; i < soundRoot.childCount; ++i)
                {
                    Transform tsoundTrans = soundRoot.GetChild(i);
                    UiUtil.BtnAddOnClickListener(tsoundTrans.gameObject,
                       delegate ()
                       {
                           string key = SoundPlayMgr.GetSoundMessageName(headData.m_Id, tsoundTrans.name);
                           SoundPlayMgr.GetInstance().PlayPeiYin(key, (headId).ToString());
                       });
                }
            }
        }

        public void BuyHeadRsp(ushort headId)
        {
            // Handles a successful head purchase. It hides the panel's buy button when the bought
            // head is the one on display, repaints all cells, sends SendChangeHead with the new
            // head, and shows a tip.
            Transform headInfo = GetObject().transform.FindChild("HeadInfo");
            DataComponent dataCom = headInfo.GetComponent<DataComponent>();
            if (dataCom != null)
            {
                int currHeadId = (int)dataCom.GetObject();
                if (headId == currHeadId)
                {
                    //如果是购买的头像是当期正在展示的
                    headInfo.Find("Button_More").gameObject.SetActive(false);
                }
            }
            //更换新头像显示了
            this.UpdateHeadShop();

            Player.GetLocalPlayer().m_Shop.SendChangeHead(headId);
            MessageBox.ShowUpTipString(Util.GetString("ShoppingOK"), true);
        }

        public void OnClickBuyHead()
        {
            int headId = GetHeadIdByCell(m_CurSelHead);
            if (headId >= 0)
            {
                // The id is narrowed to ushort for the request.
                Player.GetLocalPlayer().m_Shop.SendBuyHead((ushort)headId);
            }
        }

        public void OnBuyLingshi()
        {
            // Requires a remaining purchase and at least one entry. Only the first entry of
            // m_LingshiMap is ever bought.
            if (Player.GetLocalPlayer().m_Bag.m_LingShiBuyCount <= 0)
            {
                MessageBox.ShowUpTipString(Util.GetString("LingshiBuyCount"), true);
                return;
            }

            if (ShopDataMgr.GetInstance().m_LingshiMap.Count <= 0)
            {
                return;
            }

            ItemShopData data = ShopDataMgr.GetInstance().m_LingshiMap[0];
            this.OnClickBuyItem(data.m_ShopId, data.m_MoneyType, data.m_MoneyValue);
        }

        public void UpdateLingshiShop()
        {
            // Shows purchases made out of 1. One remaining gives 0/1; none remaining gives 1/1 and
            // grays the button.
            string countStr = (1 - Player.GetLocalPlayer().m_Bag.m_LingShiBuyCount).ToString()
                + "/1";
            GetObject().transform.FindChild("Panel_lingshi/Text_xiangou2").gameObject.GetComponent<Text>().text = countStr;
            if (Player.GetLocalPlayer().m_Bag.m_LingShiBuyCount <= 0)
            {
                UiUtil.SetImageGrayStyle(GetObject().transform.FindChild("Panel_lingshi/Button_Buy").gameObject, true, false);
            }
        }

        /// <summary>
        /// /隐藏掉所有的面板
        /// </summary>
        public void HideAllPanel()
        {
            // Only panels named by listed tab keys are hidden, so every key must have a Panel_
            // child, or Find returns null and .gameObject throws.
            for (int i = 0; i < m_ShowToggleList.Count; i++)
            {
                GetObject().transform.Find("Panel_" + m_ShowToggleList[i]).gameObject.SetActive(false);
            }
            //是否单系宝包
            m_isSinglePack = false;

            //将个人资源显示状态归位
            GetObject().transform.Find("Panel_Money").gameObject.SetActive(true);
            // Every Init*Shop starts here, so this resets shared state: the single-pack flag is
            // cleared, the main money panel is turned on, and the LongzhuNum counter is turned
            // off. Tabs that need the counter turn it back on.
            GetObject().transform.Find("Panel_Money/LongzhuNum").gameObject.SetActive(false);
        }

        //初始化牌组商店
        public void InitDeckShop()
        {
            HideAllPanel();
            GetObject().transform.Find("Panel_pack").gameObject.SetActive(true);
            GetObject().transform.Find("packInfo").gameObject.SetActive(true);
            // Each entry into the tab starts from the first page of five deck entries.
            m_DeckIndex = 0;

            UpdateDeckShop();
            UpdateUI();
            GetObject().transform.Find("Panel_pack/luckyInfo").gameObject.SetActive(false);

            GetObject().transform.Find("Panel_Money/LongzhuNum").gameObject.SetActive(true);
        }

        //初始化龙主商店--解蠢卡商店
        public void InitLongzhuShop()
        {
            // This tab uses its own money panel inside Panel_longzhushop, so the shared
            // Panel_Money is hidden after HideAllPanel turned it on.
            HideAllPanel();
            GetObject().transform.Find("Panel_longzhushop").gameObject.SetActive(true);
            this.UpdateLongzhuShop();

            GetObject().transform.Find("Panel_Money").gameObject.SetActive(false);
            GetObject().transform.Find("Panel_longzhushop").Find("Panel_Money").gameObject.SetActive(true);
            GetObject().transform.Find("packInfo").gameObject.SetActive(false);
        }

        public void OnOpenDeck()
        {
            Shop.GotoOpenDeck(m_isSinglePack);
        }

        public void OnCloseHeadInfo()
        {
            GetObject().transform.FindChild("HeadInfo").gameObject.SetActive(false);
        }

        public void UpdateDeckShop()
        {
            // Guards only the page start. Entries m_DeckIndex*5 through m_DeckIndex*5+4 are read
            // next, so the list must hold full pages of five.
            if (m_DeckIndex >= ShopDataMgr.GetInstance().m_DeckMap.Count)
            {
                return;
            }

            for (int i = 1; i <= 5; ++i)
            {
                string name = "Panel_pack/Button_BuyBag" + (i).ToString();
                GameObject obj = GetObject().transform.FindChild(name).gameObject;
                Button btn = obj.GetComponent<Button>();
                List<ItemShopData> dataList = ShopDataMgr.GetInstance().m_DeckMap;
                // On page 0, buttons 1 to 5 map to entries 0 to 4.
                int index = m_DeckIndex * 5 + i - 1;
                int shopId = dataList[index].m_ShopId;
                Text txt = obj.transform.FindChild("Text").GetComponent<Text>();
                uint money = dataList[index].m_MoneyValue;
                if (dataList[index].m_MoneyType == 1)
                {
                    obj.transform.Find("yuanbao").gameObject.SetActive(false);
                    obj.transform.Find("xianbi").gameObject.SetActive(true);
                }
                else
                {
                    obj.transform.Find("yuanbao").gameObject.SetActive(true);
                    obj.transform.Find("xianbi").gameObject.SetActive(false);
                }
                txt.text = money.ToString();
                //单卡商店特殊处理
                if (shopId == 1 && (!Player.m_LocalPlayer.HasFlag(65536u)))
                {
                    txt.text = Util.GetString("free");
                }
                // Locals declared in this iteration are captured, so each button buys its own
                // entry. After a click on shop id 1, the price text replaces free.
                UiUtil.BtnAddOnClickListener(obj,
                   delegate ()
                   {

                       int curshopId = shopId;
                       uint curmoney = money;
                       ushort moneyType = dataList[index].m_MoneyType;
                       this.OnClickBuyItem(curshopId, moneyType, curmoney);
                       if (curshopId == 1)
                       {
                           //还原数据
                           obj.transform.FindChild("Text").GetComponent<Text>().text = curmoney.ToString();
                       }
                   });

                GameObject tips = GetObject().transform.FindChild("Panel_pack/Tips/tp" + i).gameObject;
                if (tips != null)
                {
                    //修改卡包内数量显示
                    tips.GetComponent<Text>().text = dataList[index].m_ItemCount.ToString() + Util.GetString("bao");
                }
            }
        }

        //得到卡集收集率,ownType卡的现有性质
        public static float GetCardRate(ESetNo setType, EOwnCardType ownType = EOwnCardType.All)
        {
            // Computes one set's collection rate as owned copies over three per card. Each card is
            // capped at 3, and commemorative or 65536u-flagged cards are left out. Example: two
            // cards owned 5 and 1 times count 3 + 1 = 4 of 6, about 0.667.
            float maxCount = 0.0f;
            float haveCount = 0.0f;
            List<ushort> totalCards = CardDataMgr.GetInstance().GetTotalCard();
            for (int i = 0; i < totalCards.Count; ++i)
            {
                CardData data = CardDataMgr.GetInstance().GetCardData(totalCards[i]);
                if (data.IsCommemorateCard() || data.HasOtherFlag(65536u))
                {
                    continue;
                }
                if (data.GetSetNo() != (ushort)setType)
                {
                    continue;
                }
                int currCount = Player.GetLocalPlayer().m_OwnCards.GetCardCount(totalCards[i], ownType);
                if (currCount > 3)
                {
                    currCount = 3;
                }
                haveCount += currCount;
                maxCount++;
            }

            return haveCount / (maxCount * 3);
        }

        //得到闪卡集收集率
        public float GetFlashCardRate(ushort shopId)
        {
            // Returns the fraction of all cards for which the player owns the id plus 10000.
            float haveCount = 0.0f;
            List<ushort> allCards = CardDataMgr.GetInstance().GetTotalCard();
            for (int i = 0; i < allCards.Count; i++)
            {
                if (Player.GetLocalPlayer().m_OwnCards.HasCard((ushort)(10000 + allCards[i])))
                {
                    haveCount++;
                }
            }
            float num = haveCount / allCards.Count;

            return num;
        }

        //点击购买物品
        public void OnClickBuyItem(int index, ushort moneyType, uint money)
        {
            //如果是闪卡商店第一次特殊处理
            bool flag = false;

            //如果是第一次进入拆卡商店
            if ((index == 1) && (!Player.m_LocalPlayer.HasFlag(65536u)))
            {
                flag = true;
            }

            // flag lets shop id 1 through without funds while 65536u is unset. Otherwise money
            // type 1 is checked against m_Money and type 2 against m_Yuanbao, each showing its
            // top-up prompt when short. Any other type sends nothing.
            if (!flag)
            {
                //仙币
                if (moneyType == 1)
                {
                    if (Player.GetLocalPlayer().m_Money < money)
                    {
                        //资源不足
                        BuyTipUI.ShowBuyMoneyTip();
                        return;
                    }
                }
                else if (moneyType == 2)
                {
                    if (Player.GetLocalPlayer().m_Yuanbao < money)
                    {
                        //元宝不足
                        BuyTipUI.ShowBuyYuanbaoTip(Util.GetString("BuyYuanBaoTip"));
                        return;
                    }
                }
                else
                {
                    return;
                }
            }

            // Only the shop id is sent, narrowed to ushort. The price is checked here and is not
            // part of the message.
            Player.GetLocalPlayer().m_Shop.SendBuyMsg((ushort)index);
        }

        public void OnClickItem(int index)
        {
            // Turns on sel for Item index under panel and off for the others. index is 1-based, so
            // 0 or anything above 3 clears all three.
            Transform panel = GetObject().transform.Find("panel");
            for (int i = 1; i <= 3; ++i)
            {
                GameObject sel = panel.Find("Item" + i + "/sel").gameObject;
                if (i == index)
                {
                    sel.SetActive(true);
                }
                else
                {
                    sel.SetActive(false);
                }
            }
        }

        public void UpdateMoney()
        {
            // Both money panels are refreshed because the Longzhu tab shows its own copy.
            UiUtil.UpdateMoneyNumAll(GetObject().transform.Find("Panel_Money"));
            UiUtil.UpdateMoneyNumAll(GetObject().transform.Find("Panel_longzhushop").Find("Panel_Money"));
        }

        public void OnClose()
        {
            UiMgr.GetInstance().CloseUi(EUiTag.Shop);
        }

        //刷新商店按钮回调
        public void OnClickRefresh()
        {
            Player.GetLocalPlayer().m_Shop.SendRefreshMsg();
        }

        public void OnBuyMoney()
        {
            BuyTipUI.OnClick_BuyMoney(null);
        }

        public void UpdateUI()
        {
            // PackCount is hidden first and shown only for a positive count, so a zero count
            // leaves no stale number.
            GetObject().transform.Find("packInfo")
                .Find("PackCount").gameObject.SetActive(false);
            //经济牌组
            int getCount = 0;
            // Single-pack mode counts single packs. Otherwise item 10001 is counted and the four
            // luckyInfo texts are refilled.
            if (m_isSinglePack)
            {
                getCount = Player.GetLocalPlayer().m_Bag.GetSinglePackCount();
            }
            else
            {
                getCount = Player.GetLocalPlayer().m_Bag.GetItemCount(10001);
                GetObject().transform.Find("Panel_pack/luckyInfo/Text1").GetComponent<Text>().text = Util.GetString("XiyouCardDesc1");
                GetObject().transform.Find("Panel_pack/luckyInfo/Text2").GetComponent<Text>().text = string.Format(Util.GetString("XiyouCardDesc2"), Player.GetLocalPlayer().m_OwnCards.m_CurMaxXiyouCardLucky);
                GetObject().transform.Find("Panel_pack/luckyInfo/Text3").GetComponent<Text>().text = Util.GetString("XiyouCardDesc3");
                GetObject().transform.Find("Panel_pack/luckyInfo/Text4").GetComponent<Text>().text = Player.GetLocalPlayer().m_OwnCards.m_XiyouCardLucky.ToString();
            }

            if (getCount > 0)
            {
                GetObject().transform.Find("packInfo")
                    .Find("PackCount").gameObject.SetActive(true);
                UiUtil.SetText(GetObject().transform.Find("packInfo").Find("PackCount"), "Count", getCount + "");
            }

            int cardId = ShopDataMgr.GetInstance().m_DeckMap[(m_DeckIndex * 5)].m_ItemId;


            //收集率
            float num = GetCardRate(ESetNo.One, EOwnCardType.All);

            Transform tran = GetObject().transform.FindChild("packInfo/Text_shoujilv");
            Text text = tran.GetComponent<Text>();
            if (num <= 0.0f)
            {
                text.text = "0%";
            }
            else
            {
                text.text = string.Format("{0:#0.0%}", num);
            }
        }

        //向上淡出播放
        public void FlyTo(Transform form)
        {
            // Hides the text, then rises 120 while fading in over 0.5 s, waits 1 s, and rises to
            // 160 above the start while fading out. Both targets come from the position at call
            // time, so the second leg moves 40 more.
            Text text = form.GetComponent<Text>();
            Color color = text.color;
            color.a = 0.0f;
            text.color = color;
            Sequence seq = DOTween.Sequence();
            Tweener t1 = form.DOMoveY(form.position.y + 120, 0.5f);
            Tweener t2 = form.DOMoveY(form.position.y + 160, 0.5f);
            //淡入
            Tweener t3 = text.DOColor(new Color(color.r, color.g, color.b, 1), 0.5f);
            //淡出
            Tweener t4 = text.DOColor(new Color(color.r, color.g, color.b, 0), 0.5f);
            seq.Append(t1);
            seq.Join(t3);
            seq.AppendInterval(1.0f);
            seq.Append(t2);
            seq.Join(t4);
        }

        //文字的缩放
        public void ScaleColorAction(Transform textForm)
        {
            Text text = textForm.GetComponent<Text>();
            Sequence seq = DOTween.Sequence();
            // Pops the text to 2.5 times its size over 0.1 s, then back to 1 over 0.1 s.
            Tweener t1 = textForm.DOScale(new Vector3(2.5f, 2.5f, 2.5f), 0.1f).SetEase(Ease.OutSine);
            Tweener t2 = textForm.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.1f).SetEase(Ease.InSine);
            seq.Append(t1);
            seq.Append(t2);

            seq.AppendCallback(delegate ()
                {
                });
        }

        //播放购买动作
        public void BuyAction(ushort shopId, ushort curCount = 0)
        {
            // Looks up shopId in m_DeckMap first, then in m_SingleColorPackMap. The id must be in
            // one of them: with no match, groupName stays empty and flyCard stays null.
            int index = 0;
            string groupName = "";
            bool find = false;
            //是否需要显示飞动的龙筑
            bool showLongZhuFlag = false;
            Transform flyCard = null;


            for (int i = 0; i < ShopDataMgr.GetInstance().m_DeckMap.Count; ++i)
            {
                if (shopId == ShopDataMgr.GetInstance().m_DeckMap[i].m_ShopId)
                {
                    find = true;
                    index = i;
                    groupName = "Panel_pack";
                    // A deck entry paid with money type 2 adds its m_ItemCount to the local
                    // m_Longzhu at once. The display catches up when the fly animation lands.
                    if (ShopDataMgr.GetInstance().m_DeckMap[i].m_MoneyType == 2)
                    {
                        showLongZhuFlag = true;
                        Player.GetLocalPlayer().m_Longzhu += ShopDataMgr.GetInstance().m_DeckMap[i].m_ItemCount;
                    }
                    flyCard = GetObject().transform.Find(groupName + "/TempCard");
                    break;
                }
            }

            if (!find)
            {
                for (int i = 0; i < ShopDataMgr.GetInstance().m_SingleColorPackMap.Count; ++i)
                {
                    if (shopId == ShopDataMgr.GetInstance().m_SingleColorPackMap[i].m_ShopId)
                    {
                        showLongZhuFlag = true;
                        index = i;
                        groupName = "Panel_danxibao";
                        flyCard = GetObject().transform.Find(groupName + "/TempCard/TempCard" + (i + 1));
                        // A single-color pack adds 3 to the local m_Longzhu and flies the matching
                        // TempCard1 to TempCard5 clone.
                        Player.GetLocalPlayer().m_Longzhu += 3;
                        break;
                    }
                }
            }

            // Both flying objects start at kabao index+1 in Group1 of the found panel, keeping
            // their template's z.
            Transform orignPos = GetObject().transform.FindChild(groupName + "/Group1/kabao" + (index + 1));
            GameObject flyLongzhuObj = null;
            if (showLongZhuFlag)
            {
                //获得的龙筑
                Transform tempLongzhu = GetObject().transform.Find("Templongzhu");
                flyLongzhuObj = GameObject.Instantiate(tempLongzhu.gameObject) as GameObject;
                flyLongzhuObj.SetActive(true);
                flyLongzhuObj.transform.SetParent(tempLongzhu.parent, true);
                flyLongzhuObj.transform.position = new Vector3(orignPos.position.x, orignPos.position.y, tempLongzhu.position.z);
                flyLongzhuObj.transform.localScale = tempLongzhu.localScale;
            }


            // Clones the template card under its parent while keeping world position, then moves
            // it to the start point and copies the template's scale.
            GameObject obj = GameObject.Instantiate(flyCard.gameObject) as GameObject;
            obj.SetActive(true);
            obj.transform.SetParent(flyCard.parent, true);
            obj.transform.position = new Vector3(orignPos.position.x, orignPos.position.y, flyCard.position.z);
            obj.transform.localScale = flyCard.localScale;

            Sequence seq = DOTween.Sequence();
            Vector3 prePos = obj.transform.position;
            // The middle path point bends sideways and 20 up. Index 0 to 3 goes 45 right; index 4
            // and above goes 45 left, so index 4 gives -45. The path ends on
            // packInfo/CurrentCount.
            Vector3 pos2 = prePos + new Vector3(-45 * (index <= 3 ? -1 : 1), 20, 0);
            Transform endPos = GetObject().transform.Find("packInfo/CurrentCount");
            Vector3[] posAry = new Vector3[] { prePos, pos2, endPos.position };
            seq.Append(obj.transform.DOPath(posAry, 0.6f, PathType.CatmullRom).SetEase(Ease.InCubic));
            // Path and scale run together for 0.6 s with InCubic, so the card speeds up toward the
            // counter while growing to scale 50.
            seq.Join(obj.transform.DOScale(new Vector3(50, 50, 50), 0.6f).SetEase(Ease.InCubic));
            // After the move, the clone is destroyed. The pack count is refreshed and popped only
            // when curCount is above 0.
            seq.AppendCallback(delegate ()
            {
                GameObject.Destroy(obj);
                if (curCount > 0)
                {
                    this.UpdateUI();
                    this.ScaleColorAction(GetObject().transform.Find("packInfo/PackCount/Count"));
                }
            });



            // The Longzhu icon runs its own sequence alongside the card, ending at the LongzhuNum
            // icon. There the money display is refreshed to show the amount already added above.
            if (flyLongzhuObj != null)
            {
                //播放龙筑动画
                seq = DOTween.Sequence();
                prePos = flyLongzhuObj.transform.position;
                pos2 = prePos + new Vector3(-45 * (index <= 3 ? -1 : 1), 20, 0);
                endPos = GetObject().transform.Find("Panel_Money/LongzhuNum/icon");
                posAry = new Vector3[] { prePos, pos2, endPos.position };
                seq.Append(flyLongzhuObj.transform.DOPath(posAry, 0.6f, PathType.CatmullRom).SetEase(Ease.InCubic));
                seq.Join(flyLongzhuObj.transform.DOScale(new Vector3(0.9f, 0.9f, 0.9f), 0.6f).SetEase(Ease.InCubic));
                seq.AppendCallback(delegate ()
                {
                    GameObject.Destroy(flyLongzhuObj);
                    UiUtil.UpdateMoneyNumAll(GetObject().transform.Find("Panel_Money"));
                    this.ScaleColorAction(GetObject().transform.Find("Panel_Money/LongzhuNum/Text_Num"));
                });
            }
        }

        //按下关闭按钮
        public void OnCloseDown(GameObject obj)
        {
            // Plays Sway on press, before the click handler closes the shop.
            GetObject().transform.FindChild("Back_zhuanshi").GetComponent<Animation>().Play("Sway");
        }

        public void UpdateLongzhuShop()
        {
            UiUtil.UpdateMoneyNumAll(GetObject().transform.Find("Panel_longzhushop/Panel_Money"));
            // Picks the week's offer as m_shopWeekId modulo the offer count; week id 7 with 3
            // offers selects offer 1. The offer list must not be empty.
            uint index = Player.GetLocalPlayer().m_shopWeekId % (uint)ShopDataMgr.GetInstance().m_LongzhuShopData.Count;
            LongzhuData data = ShopDataMgr.GetInstance().m_LongzhuShopData[(int)(index)];
            //获取此次的数据
            int subIndex = 1;    //显示的索引
            // Only the first three items of the offer are shown, so each offer needs at least
            // three.
            for (int i = 0; i < 3; ++i)
            {
                Button btn = null;
                // Item id 37000 fills the next head slot, so subIndex advances only for heads.
                // 36000 fills the single card-back slot, and any other id gets no button.
                if (data.m_ItemShopDataList[i].m_ItemId == 37000)
                {
                    Transform head = GetObject().transform.Find("Panel_longzhushop/headObj/head" + subIndex.ToString());
                    HeadImageMgr.SetPlayerIcon(head.Find("head"), data.m_ItemShopDataList[i].m_SubItemId, Player.GetLocalPlayer().m_Sex, false, true, false);
                    head.Find("Button_Buy").Find("Text").GetComponent<Text>().text = data.m_ItemShopDataList[i].m_MoneyValue.ToString();
                    //判断是否已经拥有该头像
                    if (Player.GetLocalPlayer().m_Bag.HasHeadIcon(data.m_ItemShopDataList[i].m_SubItemId))
                    {
                        head.Find("Button_Buy").gameObject.SetActive(false);
                        head.Find("hasbuy").gameObject.SetActive(true);
                    }
                    btn = head.Find("Button_Buy").GetComponent<Button>();
                    ++subIndex;
                }
                else if (data.m_ItemShopDataList[i].m_ItemId == 36000)
                {
                    GameObject obj = GetObject().transform.Find("Panel_longzhushop/cardBackObj").gameObject;
                    // The old card back is removed before the asynchronous load parents the new
                    // one.
                    Util.SafeDestroyObjectChildren(obj.transform.Find("cardback"));
                    obj.transform.Find("Button_Buy").Find("Text").GetComponent<Text>().text = data.m_ItemShopDataList[i].m_MoneyValue.ToString();
                    CardRenderCreator.LoadCardBackObj(data.m_ItemShopDataList[i].m_SubItemId, delegate (GameObject go)
                    {
                        Transform fa = obj.transform.Find("cardback");
                        go.transform.SetParent(fa, false);
                        // Reading .material gives this renderer its own material instance, so
                        // setting IsGray to 0 affects only this card back.
                        Material mat = go.transform.FindChild("Bg").GetComponent<MeshRenderer>().material;
                        mat.SetFloat("IsGray", 0.0f);
                        Material mat2 = go.transform.FindChild("edge").GetComponent<MeshRenderer>().material;
                        mat2.SetFloat("IsGray", 0.0f);
                    });
                    btn = obj.transform.Find("Button_Buy").GetComponent<Button>();
                    //判断是否已经拥有该卡背
                    if (Player.GetLocalPlayer().m_OwnCards.HasCardBack(data.m_ItemShopDataList[i].m_SubItemId))
                    {
                        obj.transform.Find("Button_Buy").gameObject.SetActive(false);
                        obj.transform.Find("hasbuy").gameObject.SetActive(true);
                    }

                    for (int k = 0; k < CardDataMgr.GetInstance().m_OpenCardBacks.Count; k++)
                    {
                        CardBack back = CardDataMgr.GetInstance().m_OpenCardBacks[k];
                        if (back.m_Id == data.m_ItemShopDataList[i].m_SubItemId)
                        {
                            obj.transform.FindChild("nameBg/name").GetComponent<Text>().text = back.m_Name;
                            break;
                        }
                    }
                }
                //统一添加响应事件
                if (btn != null)
                {
                    int shopId = data.m_ItemShopDataList[i].m_ShopId;
                    uint longzhu = data.m_ItemShopDataList[i].m_MoneyValue;
                    // Listeners are cleared before adding, so reopening the tab leaves one handler
                    // per button. The handler checks m_Longzhu locally and sends only the shop id.
                    btn.onClick.RemoveAllListeners();
                    btn.onClick.AddListener(delegate ()
                    {
                        if (Player.GetLocalPlayer().m_Longzhu < longzhu)
                        {
                            MessageBox.ShowUpTipString(Util.GetString("NotEnoughLongzhu"), true);
                            return;
                        }
                        Player.GetLocalPlayer().m_Shop.SendBuyMsg(shopId);
                    });

                }
            }
        }
    }
}
