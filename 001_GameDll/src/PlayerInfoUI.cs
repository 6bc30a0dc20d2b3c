/*
 * Runs the player information screen, which has five tabbed panels: the local player's profile,
 * item bag, hero unlock list, card backs and achievements. It can also show only another player's
 * achievements. Create builds the instance, and an AchCreateArg switches it into that other-player
 * mode. Init wires the buttons and toggles, then opens a starting tab. Each tab handler calls
 * InitAllPanel to hide every panel, shows its own panel, and rebuilds its list by destroying the
 * content children and cloning a hidden sample object for each entry. Selections are kept between
 * openings in the Util save indices "PlayerInfoSelect", "JobSelect" and "AchievementSelect", and
 * several actions write packets on the client connection.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using GamePlugin;

namespace GameDll
{
    /// <summary>
    /// One instance serves one opening of the screen, and the static s_instance points at the one
    /// most recently made by Create. Most lookups go through GetObject, so the child paths used
    /// below ("Panel_Bag", "Toggle_Group" and so on) are relative to the "Root" child when it
    /// exists.
    /// </summary>
    public class PlayerInfoUI : UiBase
    {
        /// <summary>
        /// Set in the constructor. The methods that send packets get the connection again from
        /// NetFramework at the time of sending.
        /// </summary>
        private NetFramework m_NetFramework;
        private ClientConnection m_WorldConn;
        /// <summary>
        /// Starts at -1, so the first OnClickToggle call with any tab index from 0 to 4 passes the
        /// "index changed" check and builds that tab's panel.
        /// </summary>
        public int m_ClickIndex = -1;
        /// <summary>
        /// The avatar chooser overlay, found in Init and shown by OnClickHead.
        /// </summary>
        public Transform m_ChangeHead;
        /// <summary>
        /// The avatar detail overlay, found in Init and filled by OnClickHeadInfo.
        /// </summary>
        public Transform m_HeadInfo;
        /// <summary>
        /// The hero introduction popup. It is hidden in Init and filled by the static
        /// OnClickChakan, which reaches it through s_instance.
        /// </summary>
        public Transform m_PanelJieShao;
        /// <summary>
        /// Set to the hero grid content each time OnClickJob rebuilds it.
        /// </summary>
        private Transform m_PanelColorScrollContent;

        /// <summary>
        /// The achievement progress entries drawn by ShowAchievement. Create replaces them with
        /// another player's list, and ShowAchievement replaces them whenever it is passed a
        /// non-null list.
        /// </summary>
        public List<PlayerAchievementData> m_AchievementDataList = new List<PlayerAchievementData>();
        /// <summary>
        /// Ids of achievement point rewards already claimed. OnClick_AchievementReward checks them
        /// to show the claimed marker instead of the Get button.
        /// </summary>
        public List<ushort> m_GetAchPointRewardList = new List<ushort>();
        /// <summary>
        /// True only when Create received an AchCreateArg. ShowAchievement then hides the tab bar
        /// and Bag_Btn, and every "chakan" detail button is hidden.
        /// </summary>
        public bool m_IsOtherPlyerAch = false;
        /// <summary>
        /// The other player's point total, shown by ShowOtherPlayerAchievement. The local player's
        /// own total is read from Player instead.
        /// </summary>
        public uint m_AchievementPoint = 0u;
        public InputField m_ChangeNameInput;

        /// <summary>
        /// Written by every Create call. The static OnClickChakan uses it, so it acts on the most
        /// recently created screen.
        /// </summary>
        private static PlayerInfoUI s_instance;
        public PlayerInfoUI()
        {
            m_NetFramework = NetFramework.GetInstance();
            m_WorldConn = m_NetFramework.GetClientConnection();
        }

        /// <summary>
        /// Looks the screen up through UiMgr by its tag rather than returning s_instance. It
        /// returns null when no initialized UI has the tag or when that UI is not a PlayerInfoUI.
        /// </summary>
        public static PlayerInfoUI GetInstance()
        {
            UiBase ui = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.PlayerInfo);
            return ui as PlayerInfoUI;
        }

        /// <summary>
        /// Builds a new screen for UiMgr. A non-null style.m_CreateArg must be an AchCreateArg; the
        /// as-cast would give null and the next line would throw. The argument is cleared after
        /// use, so a later Create with the same style object builds a normal own-profile screen.
        /// </summary>
        public static PlayerInfoUI Create(EUiTag tag, UiOpenOptionAndStyle style)
        {
            s_instance = new PlayerInfoUI();
            if (style.m_CreateArg != null)
            {
                AchCreateArg arg = style.m_CreateArg as AchCreateArg;
                s_instance.m_AchievementDataList = arg.m_AchievementDataList;
                s_instance.m_IsOtherPlyerAch = true;
                s_instance.m_AchievementPoint = arg.m_AchievementPoint;
                style.m_CreateArg = null;
            }
            return s_instance;
        }

        /// <summary>
        /// Hides UiBase.GetObject with new rather than overriding it, so the "Root" redirect
        /// applies only to calls made through a PlayerInfoUI reference. Without a "Root" child it
        /// falls back to the base object, and it passes on null when the base object does not exist
        /// yet.
        /// </summary>
        public new GameObject GetObject()
        {
            GameObject baseObj = base.GetObject();
            if (baseObj == null)
            {
                return null;
            }

            Transform root = baseObj.transform.FindChild("Root");
            if (root == null)
            {
                return baseObj;
            }

            return root.gameObject;
        }

        /// <summary>
        /// Wires every static button, builds both toggle groups, picks the first tab, and hooks up
        /// the rename controls. The saved tab is chosen by turning its toggle on, and that fires
        /// the toggle listener added a few lines earlier. So the toggle listener loop must run
        /// before the tab selection.
        /// </summary>
        public override void Init()
        {
            // A press plays the back button's sway animation through OnCloseDown, and the click
            // then closes the screen.
            EventTriggerListener.Get(GetObject().transform.Find("Btn_Back").gameObject).onDown = OnCloseDown;
            UiUtil.BtnAddOnClickListener(GetObject().transform, "Btn_Back", OnClose);
            // Both of these buttons only show the "not open yet" tip.
            UiUtil.BtnAddOnClickListener(GetObject().transform, "Btn_Perchengjiu", NoOpenTip);
            UiUtil.BtnAddOnClickListener(GetObject().transform, "Btn_Chengjiu", NoOpenTip);
            // Pressing the profile avatar background opens the avatar chooser.
            EventTriggerListener.Get(GetObject().transform.Find("Panel_Personage/playerIcon/headbg").gameObject).onDown = OnClickHead;
            UiUtil.BtnAddOnClickListener(GetObject().transform.Find("ChangeHead"), "Shade", OnClosekChangeHead);
            UiUtil.BtnAddOnClickListener(GetObject().transform.Find("ChangeHead"), "Button_Close", OnClosekChangeHead);
            UiUtil.BtnAddOnClickListener(GetObject().transform.Find("ChangeHead"), "Button_More", OnClickMore);
            UiUtil.BtnAddOnClickListener(GetObject().transform.Find("HeadInfo"), "Shade", OnCloseHeadInfo);
            UiUtil.BtnAddOnClickListener(GetObject().transform.Find("HeadInfo"), "Button_Close", OnCloseHeadInfo);
            UiUtil.BtnAddOnClickListener(GetObject().transform.Find("Panel_cardBcak/cardBackDesc"), "Back_Close", OnClick_CloseCardBackDesc);
            UiUtil.BtnAddOnClickListener(GetObject().transform.Find("Panel_Allchengjiu"), "Bag_Btn", OnClick_AchievementReward);

            // The hero introduction popup is found once here and starts hidden, so OnClickChakan
            // only has to fill it and show it.
            m_PanelJieShao = GetObject().transform.FindChild("jieshao");
            UiUtil.BtnAddOnClickListener(m_PanelJieShao, "Close", OnCloseJieShao);
            m_PanelJieShao.gameObject.SetActive(false);

            m_ChangeHead = GetObject().transform.Find("ChangeHead");
            m_HeadInfo = GetObject().transform.Find("HeadInfo");

            //标题
            Transform bgTitle = GetObject().transform.FindChild("bg/Text");
            // The array order fixes the tab index sent to OnClickToggle: 0 profile, 1 bag, 2 hero
            // list, 3 card backs, 4 achievements. The saved "PlayerInfoSelect" value indexes this
            // array.
            string[] toggleName = { "Toggle_geren", "Toggle_bag", "Toggle_profession", "Toggle_cardback", "Toggle_chengjiu" };
            for (int i = 0; i < toggleName.Length; ++i)
            {
                GameObject toggleGameObj = GetObject().transform.Find("Toggle_Group/" + toggleName[i]).gameObject;
                Toggle toggle = toggleGameObj.GetComponent<Toggle>();
                // Clearing the listeners first keeps handlers from stacking if Init runs again on
                // the same objects.
                toggle.onValueChanged.RemoveAllListeners();
                // The for-loop variable i is shared by all iterations, so each lambda captures its
                // own copy of the index; otherwise every toggle would report the final value.
                int temp = i;
                toggle.onValueChanged.AddListener((bool isChecked) =>
                {
                    if (isChecked)
                    {
                        SoundPlayMgr.GetInstance().PlayEffect("ClickBox", ESoundPlayChannel.None);
                        OnClickToggle(temp);
                    }
                    // This runs on both check and uncheck, so the title text and toggle label
                    // follow whichever tab is on.
                    UiUtil.ToggleTextUpdate(toggle, bgTitle, true);
                });
                UiUtil.ToggleTextUpdate(toggle, null, false);
            }
            // Color_1 to Color_5 map to indices 0 to 4, and OnClickJob lists heroes whose card
            // level is the index plus one. For example, Color_3 gives index 2, which shows level 3
            // heroes.
            for (int i = 0; i <= 4; ++i)
            {
                GameObject toggleGameObj = GetObject().transform.Find("Panel_Color/Color_Group/Color_" + (i + 1)).gameObject;
                Toggle toggle = toggleGameObj.GetComponent<Toggle>();
                toggle.onValueChanged.RemoveAllListeners();
                int temp = i;
                toggle.onValueChanged.AddListener((bool isChecked) =>
                {
                    if (isChecked)
                    {
                        SoundPlayMgr.GetInstance().PlayEffect("ClickBox", ESoundPlayChannel.None);
                        OnClickJob(temp);
                    }
                    UiUtil.ToggleTextUpdate(toggle, null, true);
                });
                UiUtil.ToggleTextUpdate(toggle, null, false);
            }

            UiUtil.UpdateMoneyNumAll(GetObject().transform.Find("Panel_Bag/Panel_Money"));

            //显示成就
            if (m_IsOtherPlyerAch)
            {
                ShowOtherPlayerAchievement();
            }
            else
            {
                // A negative or too large saved value is clamped into the 0 to 4 range of
                // toggleName, so the lookup below always finds an entry.
                int toggleIndex = Util.GetSaveIndex("PlayerInfoSelect");
                if (toggleIndex < 0)
                {
                    toggleIndex = 0;
                }
                if (toggleIndex > 4)
                {
                    toggleIndex = 4;
                }
                Toggle toggle = GetObject().transform.Find("Toggle_Group/" + toggleName[toggleIndex]).GetComponent<Toggle>();
                if (toggle != null)
                {
                    // ToggleGroup.SetAllTogglesOff switches every toggle off, including this one.
                    // Setting isOn afterwards is therefore a real change, which fires the listener
                    // and runs OnClickToggle to build the panel.
                    GetObject().transform.Find("Toggle_Group").GetComponent<ToggleGroup>().SetAllTogglesOff();
                    GetObject().transform.Find("Toggle_Group").GetComponent<ToggleGroup>().NotifyToggleOn(toggle);
                    toggle.isOn = true;

                    UiUtil.ToggleTextUpdate(toggle, bgTitle, false);
                }

                //开场动画
                if (!m_NoOpenAnim)
                {
                    UiUtil.SetChildrenFadeIn(GetObject());
                }
            }

            // The rename popup is wired after the tab selection, so these buttons are bound even
            // though the profile panel may already be built.
            UiUtil.BtnAddOnClickListener(GetObject().transform, "Panel_Personage/Btn_Rename", OnOpenRename);
            UiUtil.BtnAddOnClickListener(GetObject().transform, "Panel_Personage/Rename_Tips/Btn_Back", OnCloseRename);
            UiUtil.BtnAddOnClickListener(GetObject().transform, "Panel_Personage/Rename_Tips/Btn_Sure", OnChangeName);
            m_ChangeNameInput = GetObject().transform.Find("Panel_Personage/Rename_Tips/InputField").GetComponent<InputField>();
            // Copies each edit back into m_ChangeNameInput.text, and OnChangeName later reads that
            // text.
            m_ChangeNameInput.onValueChanged.AddListener(onValueChange);
        }

        /// <summary>
        /// Writes the received string back into the rename input field.
        /// </summary>
        public void onValueChange(string str)
        {
            m_ChangeNameInput.text = str;
        }


        /// <summary>
        /// The chooser's "Button_More" goes straight to the shop, the same as OnClickBuyMore.
        /// </summary>
        public void OnClickMore()
        {
            OnClickBuyMore();
        }

        //选择头像
        public void OnClickHead(GameObject obj)
        {
            m_ChangeHead.gameObject.SetActive(true);
            Transform self = m_ChangeHead;
            Transform scrollPanel = self.Find("ScrollPanel");
            Transform gridParent = scrollPanel.FindChild("GridContent");
            Transform sample = self.Find("temp");
            Transform sample2 = self.Find("temp2");
            Transform samplePageNode = self.Find("tempPage");
            // The samples stay inactive, and each clone is activated on its own.
            sample.gameObject.SetActive(false);
            samplePageNode.gameObject.SetActive(false);

            // The old cells are destroyed and the Hashtable emptied together, so m_ChangeHeadCells
            // only holds cells of the current build. Hashtable.Add throws on a repeated key, so
            // each value in m_HeadIconVec must be distinct.
            Util.SafeDestroyObjectChildren(gridParent);
            m_ChangeHeadCells.Clear();

            m_OwnHeadList.Clear();
            foreach (int headVal in Player.GetLocalPlayer().m_Bag.m_HeadIconVec)
            {
                m_OwnHeadList.Add(headVal);
            }
            m_OwnHeadList.Reverse();

            int headCount = m_OwnHeadList.Count;
            int everyPageItem = 8;
            int pageNum = (int)(Math.Ceiling( (double)headCount / (double)everyPageItem));
            for (int pageIndex = 0; pageIndex < pageNum; ++pageIndex)
            {
                GameObject newPageNode = GameObject.Instantiate(samplePageNode.gameObject) as GameObject;
                newPageNode.SetActive(true);
                newPageNode.transform.SetParent(gridParent, false);

                for (int i = 0; i < everyPageItem; i++)
                {
                    // This is the position in m_OwnHeadList. For example, page 1, slot 2 gives 1 *
                    // 8 + 2 = 10, and positions at or past headCount become placeholders.
                    int headCellDataIndex = pageIndex * everyPageItem + i;
                    if (headCellDataIndex < headCount)
                    {
                        int headVal = m_OwnHeadList[headCellDataIndex];

                        GameObject obj2 = GameObject.Instantiate(sample.gameObject) as GameObject;
                        if (obj2 != null)
                        {
                            Transform cell = obj2.transform;
                            if (headCellDataIndex == 0)
                            {
                                // Only the very first head becomes the selection, and
                                // OnChangeHeadCell below highlights it.
                                m_CurSelHead = cell;
                            }
                            m_ChangeHeadCells.Add(headVal, cell);

                            obj2.SetActive(true);
                            cell.SetParent(newPageNode.transform, false);

                            // Keeps the packed head value on the cell. GetHeadIdByCell and
                            // GetHeadSourceByCell unpack it with Util.GetUint16Low and
                            // Util.GetUint16High.
                            obj2.AddComponent<DataComponent>().SetObject(headVal);
                            UpdateHeadChangeCell(cell, headVal);
                        }
                    }
                    else
                    {
                        GameObject placeHolder = GameObject.Instantiate(sample2.gameObject) as GameObject;
                        placeHolder.SetActive(true);
                        placeHolder.transform.SetParent(newPageNode.transform, false);
                    }
                }
            }
            // Draws the selection frame, the gray state of the use button and the source text for
            // the first head.
            OnChangeHeadCell(m_CurSelHead);
            Util.UpdateContentSize(scrollPanel, gridParent, false, true);

            // The PageScrollView is added only once and reused on later openings.
            PageScrollView pv = scrollPanel.gameObject.GetComponent<PageScrollView>();
            if (pv == null)
            {
                pv = scrollPanel.gameObject.AddComponent<PageScrollView>();
            }

            Transform preBtn = self.Find("Button_PrevPage");
            Transform nextBtn = self.Find("Button_NextPage");
            Transform tips = self.Find("Tips");
            // Page buttons and tips are bound, and the view jumps to page 0, only after the
            // DelayCall delay rather than in this frame.
            Util.DelayCall(0.01f, self.gameObject, delegate ()
            {
                pv.InitBtnAndTipNode(preBtn, nextBtn, tips);
                pv.GotoPage(0, 0, true);
            });
            UiUtil.BtnAddOnClickListener(self, "Button_gh", OnClickChangeHead);
            UiUtil.BtnAddOnClickListener(self, "Button_sy", OnClickHeadInfo);
            UiUtil.BtnAddOnClickListener(self, "Button_More", OnClickBuyMore);
        }

        //头像列表
        private List<int> m_OwnHeadList = new List<int>();
        //可选择的头像的Cell
        private Hashtable m_ChangeHeadCells = new Hashtable();
        public Transform m_CurSelHead;
        /// <summary>
        /// Redraws one chooser cell. With the default -1, the packed value is read back from the
        /// cell's DataComponent, and any failure there is swallowed, leaving -1. The check mark
        /// shows when the head id equals the player's current m_IconID, and the frame shows when
        /// this cell is m_CurSelHead.
        /// </summary>
        public void UpdateHeadChangeCell(Transform cell, int headVal = -1)
        {
            if (headVal == -1)
            {
                try
                {
                    headVal = (int)cell.gameObject.GetComponent<DataComponent>().GetObject();
                }
                catch (Exception)
                {
                }
            }
            // The head id is the part of the packed value given by Util.GetUint16Low, and the same
            // split is used in GetHeadIdByCell.
            int headId = Util.GetUint16Low(headVal);

            HeadImageMgr.SetPlayerIcon(cell, (uint)headId, 0, false, true, false);

            //是否选中
            bool isGh = (headId == (long)Player.GetLocalPlayer().m_IconID);
            cell.Find("gou").gameObject.SetActive(isGh);
            cell.Find("xz_kuang").gameObject.SetActive(cell == m_CurSelHead);

            // The click handler is assigned with = rather than added, so redrawing a cell many
            // times still leaves exactly one handler.
            EventTriggerListener.Get(cell.Find("headbg").gameObject).onClick = (GameObject a) =>
            {
                OnChangeHeadCell(cell);
            };
        }

        //切换头像cell
        public void OnChangeHeadCell(Transform cell)
        {
            if (cell == null)
            {
                return;
            }
            Transform oldCell = m_CurSelHead;
            m_CurSelHead = cell;
            if (oldCell != null)
            {
                UpdateHeadChangeCell(oldCell);
            }
            UpdateHeadChangeCell(m_CurSelHead);


            //修改底下按钮状态
            bool isGh = ((long)GetHeadIdByCell(m_CurSelHead) == Player.GetLocalPlayer().m_IconID);
            UiUtil.SetImageGrayStyle(m_ChangeHead.Find("Button_gh").gameObject, isGh, true);

            //修改当前头像来源显示
            string sourceLabel = "HeadIconItemSouce" + GetHeadSourceByCell(m_CurSelHead);
            UiUtil.SetText(m_ChangeHead, "ItemSource", Util.GetString(sourceLabel));
        }

        //获取头像Id
        public int GetHeadIdByCell(Transform cell)
        {
            if (cell == null)
            {
                return  -1;
            }

            return Util.GetUint16Low((int)cell.gameObject.GetComponent<DataComponent>().GetObject());
        }

        //获取头像来源
        public int GetHeadSourceByCell(Transform cell)
        {
            if (cell == null)
            {
                return -1;
            }

            return Util.GetUint16High((int)cell.gameObject.GetComponent<DataComponent>().GetObject());
        }

        /// <summary>
        /// Opens the shop in full-scene hidden style with m_OpenTagId 2, then closes both avatar
        /// overlays so they are not left open behind the shop.
        /// </summary>
        public void OnClickBuyMore()
        {
            ShopUI.CreateArg createArg = new ShopUI.CreateArg();
            createArg.m_OpenTagId = 2;

            UiOpenOptionAndStyle style = UiOpenOptionAndStyle.CreateStyleWithArg(UiOpenOptionAndStyle.OPEN_FULL_SCENE_HIDDEN, createArg);
            UiMgr.GetInstance().OpenUi(EUiTag.Shop, style);

            OnCloseHeadInfo();
            OnClosekChangeHead();
        }

        //头像获得说明
        public void OnClickHeadInfo()
        {
            int headId = (ushort)GetHeadIdByCell(m_CurSelHead);

            m_HeadInfo.gameObject.SetActive(true);
            HeadImageMgr.SetPlayerIcon(m_HeadInfo.Find("playerIcon"), (uint)headId, Player.GetLocalPlayer().m_Sex, false, true, false);

            //配音按钮
            Transform soundsp = m_HeadInfo.FindChild("sounds");
            // Each child of "sounds" becomes a voice button. The clip name is built from the head
            // id and the child's name, and n is declared inside the loop so each closure keeps its
            // own child.
            for (int i = 0; i < soundsp.childCount; i++)
            {
                Transform n = soundsp.GetChild(i);
                UiUtil.BtnAddOnClickListener(n.gameObject, () =>
                {
                    SoundPlayMgr.GetInstance().PlayPeiYin(SoundPlayMgr.GetSoundMessageName(headId, n.name), headId.ToString());
                });
            }

            // The shop button is hidden inside this detail overlay.
            m_HeadInfo.Find("Button_More").gameObject.SetActive(false);
        }


        //选中头像
        public void OnClickChangeHead()
        {
            int cueHeadId = GetHeadIdByCell(m_CurSelHead);
            if (cueHeadId >= 0)
            {
                Player.GetLocalPlayer().m_Shop.SendChangeHead((ushort)cueHeadId);
            }
        }

        /// <summary>
        /// Hides the avatar chooser overlay.
        /// </summary>
        public void OnClosekChangeHead()
        {
            m_ChangeHead.gameObject.SetActive(false);
        }

        /// <summary>
        /// Hides the avatar detail overlay.
        /// </summary>
        public void OnCloseHeadInfo()
        {
            m_HeadInfo.gameObject.SetActive(false);
        }

        /// <summary>
        /// Shows a "not open yet, please stay tuned" tip.
        /// </summary>
        public void NoOpenTip()
        {
            MessageBox.ShowUpTipString("暂未开放,敬请期待");
        }

        /// <summary>
        /// Collects the hero ids listed in HeroOpenDataMgr whose card level equals level, sorted by
        /// SortList. Every listed hero must have card data, because GetLevel is called on the
        /// result without a null check.
        /// </summary>
        public static List<ushort> GetJobHeroByLevel(ushort level)
        {
            List<ushort> mylist = new List<ushort>();
            foreach (ushort heroId in HeroOpenDataMgr.GetInstance().m_HeroOpenData.Keys)
            {
                CardData cardData = CardDataMgr.GetInstance().GetCardData(heroId);
                if (cardData.GetLevel().m_Value == level)
                {
                    mylist.Add(heroId);
                }
            }
            mylist.Sort(SortList);
            return mylist;
        }

        /// <summary>
        /// Maps a hero to 1 when it is locked and cannot be unlocked yet, 2 when it is unlocked,
        /// and 3 when it can be unlocked now.
        /// </summary>
        public static int GetSortType(ushort heroId)
        {
            //未解锁 已经解锁 可以解锁
            int v = 1;
            if (Player.GetLocalPlayer().m_HeroOpen.IsUnlockHero(heroId))
            {
                v = 2;
            }
            else if (HeroOpen.IsHeroCanOpen(heroId))
            {
                v = 3;
            }
            return v;
        }

        /// <summary>
        /// Compares two heroes by HeroOpenData.m_Order, ascending, and returns 0 when either has no
        /// data. List.Sort is not stable, so heroes with equal order, or with missing data, can
        /// come out in any order.
        /// </summary>
        public static int SortList(ushort heroId1, ushort heroId2)
        {
            HeroOpenData heroOpenData1 = HeroOpenDataMgr.GetInstance().GetHeroOpenData(heroId1);
            HeroOpenData heroOpenData2 = HeroOpenDataMgr.GetInstance().GetHeroOpenData(heroId2);
            if (heroOpenData1 != null && heroOpenData2 != null)
            {
                if (heroOpenData1.m_Order < heroOpenData2.m_Order)
                {
                    return -1;
                }
                else if (heroOpenData1.m_Order == heroOpenData2.m_Order)
                {
                    return 0;
                }

                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Opens the "zhanji" popup with the hero's name and its win records in three match types:
        /// Ladder, Now and Now8. Each record reads m_HeroWinRates[type][heroId]. A missing record
        /// shows "won 0 games"; a record with wins shows the win count and win rate; a record with
        /// no wins shows a 0% rate. For example, 3 wins and 1 loss gives 3 / 4 = 0.75, which
        /// "{0:#0.0%}" formats as "75.0%".
        /// </summary>
        public void SeeHeroUI(ushort heroId)
        {
            Transform panelNode = GetObject().transform.Find("zhanji");
            panelNode.gameObject.SetActive(true);
            // The close button hides this same popup node.
            UiUtil.BtnAddOnClickListener(panelNode.Find("Close").GetComponent<Button>().gameObject, () =>
            {
                panelNode.gameObject.SetActive(false);
            });

            CardData cardData = CardDataMgr.GetInstance().GetCardData(heroId);
            UiUtil.SetText(panelNode, "Text_name", cardData.GetName());

            //通天模式
            string winRate = "100%";
            // The Ladder record is copied into a new WinRate, while the two later blocks read the
            // stored object directly. All three are read-only here.
            WinRate heroWinRate = Player.GetLocalPlayer().m_HeroOpen.m_HeroWinRates[(int)EMatchType.Ladder][heroId] as WinRate;
            WinRate heroWinRateShow = null;
            if (heroWinRate != null)
            {
                heroWinRateShow = new WinRate();
                heroWinRateShow.m_WinCount = (uint)(heroWinRate != null ? heroWinRate.m_WinCount : 0);
                heroWinRateShow.m_LoseCount = (uint)(heroWinRate != null ? heroWinRate.m_LoseCount : 0);
            }

            if (heroWinRateShow == null)
            {
                UiUtil.SetText(panelNode, "Text_Tongtian", "获胜0场");
            }
            else if (heroWinRateShow.m_WinCount > 0)
            {
                // Since m_WinCount is above zero, the total is at least 1, so the division below
                // always happens.
                uint allCount = heroWinRateShow.m_WinCount + heroWinRateShow.m_LoseCount;
                if (allCount > 0)
                {
                    winRate = string.Format("{0:#0.0%}", ((double)heroWinRateShow.m_WinCount) / allCount);
                }
                string text = "获胜" + heroWinRateShow.m_WinCount + "场(胜率" + winRate + ")";
                UiUtil.SetText(panelNode, "Text_Tongtian", text);
            }
            else {
                UiUtil.SetText(panelNode, "Text_Tongtian", "获胜0场(胜率0%)");
            }

            //现代模式
            winRate = "100%";
            heroWinRateShow = Player.GetLocalPlayer().m_HeroOpen.m_HeroWinRates[(int)EMatchType.Now][heroId] as WinRate;
            if (heroWinRateShow == null)
            {
                UiUtil.SetText(panelNode, "Text_Xianmo", "获胜0场");
            }
            else if (heroWinRateShow.m_WinCount > 0)
            {
                uint allCount = heroWinRateShow.m_WinCount + heroWinRateShow.m_LoseCount;
                if (allCount > 0)
                {
                    winRate = string.Format("{0:#0.0%}", ((double)heroWinRateShow.m_WinCount) / allCount);
                }
                string text = "获胜" + heroWinRateShow.m_WinCount + "场(胜率" + winRate + ")";
                UiUtil.SetText(panelNode, "Text_Xianmo", text);
            }
            else
            {
                UiUtil.SetText(panelNode, "Text_Xianmo", "获胜0场(胜率0%)");
            }

            //仙界模式
            winRate = "100%";
            heroWinRateShow = Player.GetLocalPlayer().m_HeroOpen.m_HeroWinRates[(int)EMatchType.Now8][heroId] as WinRate;
            if (heroWinRateShow == null)
            {
                UiUtil.SetText(panelNode, "Text_Xiankai", "获胜0场");
            }
            else if (heroWinRateShow.m_WinCount > 0)
            {
                uint allCount = heroWinRateShow.m_WinCount + heroWinRateShow.m_LoseCount;
                if (allCount > 0)
                {
                    winRate = string.Format("{0:#0.0%}", ((double)heroWinRateShow.m_WinCount) / allCount);
                }
                string text = "获胜" + heroWinRateShow.m_WinCount + "场(胜率" + winRate + ")";
                UiUtil.SetText(panelNode, "Text_Xiankai", text);
            }
            else
            {
                UiUtil.SetText(panelNode, "Text_Xiankai", "获胜0场(胜率0%)");
            }
        }

        /// <summary>
        /// Saves the chosen level tab and rebuilds the hero grid for card level index + 1. Each
        /// cell ends in one of three states: a "see" button for heroes already unlocked, an
        /// "unclock" button that sends an unlock request for heroes that can open now, or the
        /// unlock condition text.
        /// </summary>
        public void OnClickJob(int index)
        {
            Util.SetSaveIndex("JobSelect", index);

            Transform sample = GetObject().transform.FindChild("temp");
            Transform bg = GetObject().transform.FindChild("Panel_Color/scroll/GridContent");
            m_PanelColorScrollContent = bg;

            RectTransform bgRect = bg.gameObject.GetComponent<RectTransform>();

            // All old cells are destroyed first, so switching tabs never mixes heroes of two
            // levels.
            Util.SafeDestroyObjectChildren(bg);

            List<ushort> heroIds = GetJobHeroByLevel((ushort)(index + 1));
            for (int i = 0; i < heroIds.Count; i++)
            {
                HeroOpenData heroOpenData = HeroOpenDataMgr.GetInstance().GetHeroOpenData(heroIds[i]);
                if (null != heroOpenData)
                {
                    GameObject obj = GameObject.Instantiate(sample.gameObject) as GameObject;
                    obj.SetActive(true);
                    obj.transform.SetParent(bg, false);
                    // The hero id is boxed as a ushort. UpdateUI unboxes it with a ushort cast,
                    // which only works for a boxed ushort, so the two types must stay the same.
                    obj.AddComponent<DataComponent>().SetObject(heroIds[i]);

                    UpdateHeroInfo(obj.transform, heroIds[i]);

                    // Stays empty for an open type not listed below, or when the dungeon data for
                    // a PassDup condition is missing.
                    string condition = "";
                    if (EHeroOpenType.Level == heroOpenData.m_OpenType)
                    {
                        // Each open type puts m_Value into its own sentence: the level to reach,
                        // the daily sign-in count, the achievement points, the top-up amount, or
                        // the id of the dungeon whose scene name is shown.
                        condition = "等级达到" + heroOpenData.m_Value + "级";
                    }
                    else if (EHeroOpenType.Register == heroOpenData.m_OpenType)
                    {
                        condition = "每日签到" + heroOpenData.m_Value + "次";
                    }
                    else if (EHeroOpenType.Achievement == heroOpenData.m_OpenType)
                    {
                        condition = "成就达到" + heroOpenData.m_Value + "点";
                    }
                    else if (EHeroOpenType.ChongZhi == heroOpenData.m_OpenType)
                    {
                        condition = "充值达到" + heroOpenData.m_Value + "元";
                    }
                    else if (EHeroOpenType.PassDup == heroOpenData.m_OpenType)
                    {
                        DupData dupData = DupDataMgr.GetInstance().GetDupData((ushort)heroOpenData.m_Value);
                        if (dupData != null)
                        {
                            condition = "请先通关封神大阵的" + dupData.m_SceneName;
                        }
                    }

                    UiUtil.SetText(obj.transform.Find("condition"), "condition", condition);
                    // The unlock price is written even when the unlock button stays hidden.
                    UiUtil.SetText(obj.transform.Find("unclock"), "Money", "x" +  heroOpenData.m_Money.ToString());
                    // Both checks lead to the "see" button, so a hero that passes either is
                    // treated as viewable.
                    if (Player.GetLocalPlayer().m_HeroOpen.IsUnlockHero(heroIds[i]) || Player.GetLocalPlayer().m_HeroOpen.IsHeroUnlockOrOpen(heroIds[i]))
                    {
                        obj.transform.Find("see").gameObject.SetActive(true);
                        Button heroBtn = obj.transform.Find("see").GetComponent<Button>();
                        ushort heroId = heroIds[i];
                        UiUtil.BtnAddOnClickListener(heroBtn.gameObject, () =>
                        {
                            SeeHeroUI(heroId);
                        });
                    }
                    else if (HeroOpen.IsHeroCanOpen(heroIds[i]))
                    {
                        obj.transform.Find("unclock").gameObject.SetActive(true);
                        Button heroBtn = obj.transform.Find("unclock").GetComponent<Button>();
                        ushort heroId = heroIds[i];
                        UiUtil.BtnAddOnClickListener(heroBtn.gameObject, () =>
                        {
                            // Only sends the unlock request. UpdateUI turns this cell into a "see"
                            // cell.
                            Player.GetLocalPlayer().m_HeroOpen.SendUnlock(heroId);
                        });
                    }
                    else
                    {
                        obj.transform.Find("condition").gameObject.SetActive(true);
                    }
                }
            }
            Transform scollNode = GetObject().transform.FindChild("Panel_Color/scroll");
            // The content is resized before the paging setup, so PageScrollView works with the
            // final size.
            Util.UpdateContentSize(scollNode, bg, false, true);

            PageScrollView pv = scollNode.gameObject.GetComponent<PageScrollView>();
            if (pv == null)
            {
                pv = scollNode.gameObject.AddComponent<PageScrollView>();
            }

            Transform preBtn = GetObject().transform.FindChild("Panel_Color/Button_Left");
            Transform nextBtn = GetObject().transform.FindChild("Panel_Color/Button_Right");
            Transform tips = GetObject().transform.FindChild("Panel_Color/Tips");
            // A zero delay still runs the paging setup through DelayCall rather than in this call.
            Util.DelayCall(0.0f, GetObject(), delegate ()
            {
                pv.InitBtnAndTipNode(preBtn, nextBtn, tips);
                pv.GotoPage(0, 0, true);
            });
        }

        /// <summary>
        /// Turns one hero cell into the unlocked state: it hides "unclock", shows "see", and binds
        /// the view popup. It checks only cells with a DataComponent and stops at the first cell
        /// whose stored hero id matches. If none matches, nothing changes.
        /// </summary>
        public void UpdateUI(ushort heroId)
        {
            int index = Util.GetSaveIndex("JobSelect");
            Transform bg = GetObject().transform.FindChild("Panel_Color/scroll/GridContent");
            for (int i = 0; i < bg.childCount; i++)
            {
                Transform cellTransform = bg.GetChild(i);
                DataComponent dataComponent = cellTransform.GetComponent<DataComponent>();
                if (dataComponent != null && (ushort)dataComponent.GetObject() == heroId)
                {
                    cellTransform.Find("unclock").gameObject.SetActive(false);
                    cellTransform.Find("see").gameObject.SetActive(true);
                    Button heroBtn = cellTransform.Find("see").GetComponent<Button>();
                    ushort tempHeroId = heroId;
                    UiUtil.BtnAddOnClickListener(heroBtn.gameObject, () =>
                    {
                        SeeHeroUI(tempHeroId);
                    });
                    break;
                }
            }

        }

        //显示卡牌描述信息
        public static void SetHeroDescpWithCompleLabel(Transform trans, string orgrule, int size, float wrapwidth = 1200, int colorType = 0)
        {
            int _size = size;
            float _wrapwidth = wrapwidth;
            Color _color = Color.black;
            if (colorType == 1)
            {
                _color = MyColor.green2;
            }

            //解析文本
            try
            {
                // An existing label is cleared rather than replaced, so one CompLabel component is
                // reused across redraws.
                CompLabel cl = trans.GetComponent<CompLabel>();
                if (cl == null)
                {
                    cl = trans.gameObject.AddComponent<CompLabel>();
                }
                else
                {
                    cl.Clear();
                }

                cl.SetDefaultFont(MFontType.System);
                cl.SetDefaultSize(_size);
                cl.SetDefaultColor(_color);
                cl.m_MaxLimitWidth = _wrapwidth;

                string rule = orgrule;
                // Both the two-character sequence backslash-n and real newline characters are
                // removed before the text is parsed.
                rule = rule.Replace("\\n", "");
                rule = rule.Replace("\n", "");
                string jsonStr = "{\"Lbs\":[" + rule + "]}";
                cl.CreateWithJsonStr(jsonStr);
            }
            catch (Exception)
            {

                // Any exception while building from JSON falls through to here. The label is
                // cleared again, which drops anything partly built, and the raw rule is shown as
                // plain text with newlines and spaces removed.
                CompLabel cl = trans.GetComponent<CompLabel>();
                if (cl == null)
                {
                    cl = trans.gameObject.AddComponent<CompLabel>();
                }
                else
                {
                    cl.Clear();
                }

                cl.m_MaxLimitWidth = _wrapwidth;
                string text = orgrule;
                text = text.Replace("\\n", "");
                text = text.Replace("\n", "");
                text = text.Replace(" ", "");
 
                cl.AppendText(text, _color, _size);
                
            }
        }

        /// <summary>
        /// Fills one hero cell: its icon, name, life value, skill names and a green description
        /// wrapped at 330 with size 30. The "chakan" button stores the CardData for OnClickChakan.
        /// When the card data is missing, only that button is hidden and the other fields keep the
        /// sample's contents.
        /// </summary>
        public static void UpdateHeroInfo(Transform form, ushort heroId)
        {
            CardData cardData = CardDataMgr.GetInstance().GetCardData(heroId);
            GameObject chaKan = form.FindChild("chakan").gameObject;
            if (null != cardData)
            {
                UiUtil.SetHeroIcon(form.Find("headIcon/icon"), cardData.GetId());
                UiUtil.SetText(form, "name", cardData.GetName());
                UiUtil.SetText(form, "life", "" + cardData.GetLife().m_Value);
                string text = HeroTipPlane.GetHeroSkillName(cardData);
                UiUtil.SetText(form, "des2", text);

                SetHeroDescpWithCompleLabel(form.FindChild("des"), cardData.GetRule(), 30, 330, 1);

                UiUtil.BtnAddOnClickListenerParameter(form, "chakan", OnClickChakan);
                chaKan.AddComponent<DataComponent>().SetObject(cardData);
                chaKan.SetActive(true);
            }
            else
            {
                chaKan.SetActive(false);
            }
        }

        /// <summary>
        /// Static handler for a hero cell's "chakan" button. It reads the CardData stored on the
        /// button and shows that hero's m_GroupDec in the introduction popup of s_instance. The
        /// hero must have HeroOpenData, because its field is read without a null check.
        /// </summary>
        public static void OnClickChakan(GameObject obj)
        {
            CardData cardData = (CardData)obj.GetComponent<DataComponent>().GetObject();
            HeroOpenData heroData = HeroOpenDataMgr.GetInstance().GetHeroOpenData(cardData.GetId());

            UiUtil.SetText(s_instance.m_PanelJieShao, "Tp_xianmo", heroData.m_GroupDec);
            s_instance.m_PanelJieShao.gameObject.SetActive(true);
        }

        /// <summary>
        /// Hides the hero introduction popup.
        /// </summary>
        public void OnCloseJieShao()
        {
            m_PanelJieShao.gameObject.SetActive(false);
        }


        //Toggle
        public void OnClickToggle(int index)
        {
            if (m_ClickIndex != index)
            {
                m_ClickIndex = index;

                Util.SetSaveIndex("PlayerInfoSelect", index);


                if (m_ClickIndex == 0)
                {
                    ClickPreason();
                }
                else if (m_ClickIndex == 1)
                {
                    ClickPlayerBag();
                }
                else if (m_ClickIndex == 2)
                {
                    ClickHeroOpen();
                }
                else if (m_ClickIndex == 3)
                {
                    ClickCardBackOpen();
                }
                else if (m_ClickIndex == 4)
                {
                    ClickAchievementOpen();
                }
            }
        }

        /// <summary>
        /// Resets to a blank state: the tab bar is shown and all five content panels are hidden.
        /// Every tab handler calls it before turning its own panel on.
        /// </summary>
        public void InitAllPanel()
        {
            GetObject().transform.Find("Toggle_Group").gameObject.SetActive(true);
            GetObject().transform.Find("Panel_Personage").gameObject.SetActive(false);
            GetObject().transform.Find("Panel_Bag").gameObject.SetActive(false);
            GetObject().transform.Find("Panel_Color").gameObject.SetActive(false);
            GetObject().transform.Find("Panel_Allchengjiu").gameObject.SetActive(false);
            GetObject().transform.Find("Panel_cardBcak").gameObject.SetActive(false);
        }

        //卡背界面
        public void ClickCardBackOpen()
        {
            InitAllPanel();
            GetObject().transform.Find("Panel_cardBcak").gameObject.SetActive(true);
            Transform bg = GetObject().transform.Find("Panel_cardBcak/ScrollPanel/content");
            Transform sample = GetObject().transform.Find("Panel_cardBcak/temp");


            Util.SafeDestroyObjectChildren(bg);
            RectTransform bgRect = bg.gameObject.GetComponent<RectTransform>();

            // cardBackData is declared inside the loop, so every load callback and button lambda
            // keeps its own card back.
            for (int i = 0; i < CardDataMgr.GetInstance().m_OpenCardBacks.Count; i++)
            {
                CardBack cardBackData = CardDataMgr.GetInstance().m_OpenCardBacks[i];
                GameObject obj = GameObject.Instantiate(sample.gameObject) as GameObject;

                if (obj)
                {


                    obj.SetActive(true);
                    obj.transform.SetParent(bg, false);

                    CardRenderCreator.LoadCardBackObj(cardBackData.m_Id, delegate (GameObject cobj)
                    {

                        Transform form = obj.transform.Find("cardback");
                        cobj.transform.SetParent(form,false);
                        // Card backs the player does not own are grayed through the material's
                        // "IsGray" value and lose their use button.
                        if (Player.GetLocalPlayer().m_OwnCards.HasCardBack(cardBackData.m_Id) == false)
                        {
                            cobj.transform.FindChild("Bg").GetComponent<MeshRenderer>().material.SetFloat("IsGray", 1);
                            cobj.transform.FindChild("edge").GetComponent<MeshRenderer>().material.SetFloat("IsGray", 1);

                            obj.transform.FindChild("btnChange").gameObject.SetActive(false);
                        }
                        else {
                            cobj.transform.FindChild("Bg").GetComponent<MeshRenderer>().material.SetFloat("IsGray", 0);
                            cobj.transform.FindChild("edge").GetComponent<MeshRenderer>().material.SetFloat("IsGray", 0);
                        }
                        // The card back in use shows useImage and hides its use button. An owned
                        // card back that is not in use keeps the button as the sample has it.
                        if (Player.GetLocalPlayer().m_OwnCards.m_UseCardBackId == cardBackData.m_Id)
                        {
                            obj.transform.FindChild("useImage").gameObject.SetActive(true);
                            obj.transform.FindChild("btnChange").gameObject.SetActive(false);
                        }
                        else
                        {
                            obj.transform.FindChild("useImage").gameObject.SetActive(false);
                        }
                        
                    });
                    obj.transform.FindChild("nameBg/name").GetComponent<Text>().text = cardBackData.m_Name;
                    Button cardBackBtn = obj.transform.FindChild("cardBg").GetComponent<Button>();
                    if (cardBackBtn != null)
                    {
                        cardBackBtn.onClick.RemoveAllListeners();
                        cardBackBtn.onClick.AddListener(() =>
                        {
                            OnCardBackBtn(cardBackData);
                        });
                    }

                    Button useBtn = obj.transform.FindChild("btnChange").GetComponent<Button>();
                    if (useBtn != null)
                    {
                        useBtn.onClick.RemoveAllListeners();
                        useBtn.onClick.AddListener(() =>
                        {
                            // Only asks the player data to use this card back. UpdateCardBack
                            // rebuilds the grid to show the change.
                            Player.GetLocalPlayer().m_OwnCards.UseCardBack(cardBackData.m_Id);
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Redraws the card back tab by rebuilding it through ClickCardBackOpen.
        /// </summary>
        public void UpdateCardBack()
        {
            ClickCardBackOpen();
        }

        /// <summary>
        /// Opens the card back detail popup. The source text is set at once, and the loaded model
        /// is parented in when its callback runs. The previous model is destroyed inside that
        /// callback, so the popup shows one model at a time.
        /// </summary>
        public void OnCardBackBtn(CardBack cardBackData)
        {
            Transform cardBcakDesc = GetObject().transform.Find("Panel_cardBcak/cardBackDesc");
            cardBcakDesc.gameObject.SetActive(true);

            CardRenderCreator.LoadCardBackObj(cardBackData.m_Id, delegate (GameObject obj)
            {
                Transform form = cardBcakDesc.transform.Find("cardback");
                Util.SafeDestroyObjectChildren(form);
                obj.transform.SetParent(form, false);

                // The model's Animation component, when present, is switched on only in this
                // popup.
                Animation anim = obj.GetComponent<Animation>();
                if (anim != null)
                {
                    anim.enabled = true;
                }
            });

            cardBcakDesc.transform.FindChild("Tp_xianmo").GetComponent<Text>().text = cardBackData.m_FromDesc;
        }

        /// <summary>
        /// Hides the card back detail popup.
        /// </summary>
        public void OnClick_CloseCardBackDesc()
        {
            GetObject().transform.Find("Panel_cardBcak/cardBackDesc").gameObject.SetActive(false);
        }


        /// <summary>
        /// Opens the hero list on the saved level tab. A negative "JobSelect" value becomes 0;
        /// there is no upper clamp, so the saved value must name an existing Color_ toggle. Turning
        /// the toggle on fires its listener, which runs OnClickJob to build the grid.
        /// </summary>
        public void ClickHeroOpen()
        {
            InitAllPanel();
            GetObject().transform.Find("Panel_Color").gameObject.SetActive(true);

            int index = Util.GetSaveIndex("JobSelect");

            if (index < 0)
                index = 0;
            Toggle toggle = GetObject().transform.Find("Panel_Color/Color_Group/Color_" + (index + 1)).GetComponent<Toggle>();
            GetObject().transform.Find("Panel_Color/Color_Group").GetComponent<ToggleGroup>().SetAllTogglesOff();
            GetObject().transform.Find("Panel_Color/Color_Group").GetComponent<ToggleGroup>().NotifyToggleOn(toggle);
            toggle.isOn = true;
        }

        /// <summary>
        /// Opens the achievement panel. The two category toggles are re-bound before one of them is
        /// turned on, because setting isOn is what calls OnClickAchievementObjToggle and draws the
        /// list. If the saved index is not 0 or 1, no toggle is turned on. The method ends by
        /// writing packet 3330 with the local entity id.
        /// </summary>
        public void ClickAchievementOpen()
        {


            InitAllPanel();
            GetObject().transform.Find("Panel_Allchengjiu").gameObject.SetActive(true);

            int index = Util.GetSaveIndex("AchievementSelect");
            if (index < 0)
                index = 0;

            for (int i = 0; i < 2; ++i)
            {
                GameObject toggleGameObj = GetObject().transform.Find("Panel_Allchengjiu/Chenghao_Group/Chenghao_" + (i + 1).ToString()).gameObject;
                Toggle toggle = toggleGameObj.GetComponent<Toggle>();
                toggle.onValueChanged.RemoveAllListeners();
                int temp = i;
                toggle.onValueChanged.AddListener((bool isChecked) =>
                {
                    if (isChecked)
                    {
                        SoundPlayMgr.GetInstance().PlayEffect("ClickBox", ESoundPlayChannel.None);
                        OnClickAchievementObjToggle(temp);
                    }
                    UiUtil.ToggleTextUpdate(toggle, null, true);
                });
                if (index == i)
                {
                    GetObject().transform.Find("Panel_Allchengjiu/Chenghao_Group").GetComponent<ToggleGroup>().SetAllTogglesOff();
                    toggle.isOn = true;
                }
                UiUtil.ToggleTextUpdate(toggle, null, false);
            }
            // Shows the local player's own point total, unlike ShowOtherPlayerAchievement, which
            // shows m_AchievementPoint.
            GetObject().transform.Find("Panel_Allchengjiu/Show_Ach/Text").GetComponent<Text>().text = Player.GetLocalPlayer().m_AchievementPoint.ToString();

            ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
            conn.BeginWritePacket(3330).WriteULong(Player.GetLocalPlayer().m_EntityId);
            conn.EndPacket();
        }

        /// <summary>
        /// Saves the category and redraws the list from the cached m_AchievementDataList and
        /// m_GetAchPointRewardList.
        /// </summary>
        public void OnClickAchievementObjToggle(int index)
        {
            Util.SetSaveIndex("AchievementSelect", index);
            ShowAchievement(null, null);
        }

        /// <summary>
        /// Shows another player's achievements on the first category. InitAllPanel first turns the
        /// tab bar back on, and ShowAchievement hides it again in this mode. ShowAchievement is
        /// also called directly at the end, so the list is drawn even if turning the toggle on
        /// raised no change event.
        /// </summary>
        public void ShowOtherPlayerAchievement()
        {
            InitAllPanel();
            GetObject().transform.Find("Panel_Allchengjiu").gameObject.SetActive(true);

            GetObject().transform.Find("Panel_Allchengjiu/Show_Ach/Text").GetComponent<Text>().text = m_AchievementPoint.ToString();
            for (int i = 0; i < 2; ++i)
            {
                Toggle toggle = GetObject().transform.Find("Panel_Allchengjiu/Chenghao_Group/Chenghao_" + (i + 1).ToString()).gameObject.GetComponent<Toggle>();
                toggle.onValueChanged.RemoveAllListeners();
                int temp = i;
                toggle.onValueChanged.AddListener((bool isChecked) =>
                {
                    if (isChecked)
                    {
                        SoundPlayMgr.GetInstance().PlayEffect("ClickBox", ESoundPlayChannel.None);
                        OnClickAchievementObjToggle(temp);
                    }
                });
                if (i == 0)
                {
                    GetObject().transform.Find("Panel_Allchengjiu/Chenghao_Group").GetComponent<ToggleGroup>().SetAllTogglesOff();
                    toggle.isOn = true;
                }
            }
            ShowAchievement(null, null);
        }

        /// <summary>
        /// Draws one achievement category. Non-null arguments replace the cached lists, and null
        /// keeps them, so category switches can redraw without new data. Only entries whose m_FType
        /// equals the saved category are shown. A hidden entry (m_IsHide 1) appears only once its
        /// value reaches the first condition. Each entry must have at least one condition.
        /// </summary>
        public void ShowAchievement(List<PlayerAchievementData> dataList, List<ushort> getAchPointRewardList)
        {
            int toggleIndex = Util.GetSaveIndex("AchievementSelect");
            // Only -1 is mapped to category 0; any other saved value is used as it is.
            if (toggleIndex == -1)
                toggleIndex = 0;

            if (dataList != null)
            {
                m_AchievementDataList = dataList;
            }
            else
            {
                dataList = m_AchievementDataList;
            }
            if (dataList == null)
            {
                return;
            }

            if (getAchPointRewardList != null)
            {
                m_GetAchPointRewardList = getAchPointRewardList;
            }
            Transform parentNode = GetObject().transform.Find("Panel_Allchengjiu");
            //业绩奖励入口隐藏
            if (m_IsOtherPlyerAch)
            {
                parentNode.Find("Bag_Btn").gameObject.SetActive(false);
                GetObject().transform.Find("Toggle_Group").gameObject.SetActive(false);
            }

            Transform bg = parentNode.Find("ScrollPanel/content");
            Transform sample = parentNode.transform.Find("Ach_CellTem");

            Util.SafeDestroyObjectChildren(bg);
            RectTransform bgRect = bg.gameObject.GetComponent<RectTransform>();

            int cellAmount = 0;
            for (int i = 0; i < dataList.Count; i++)
            {
                PlayerAchievementData data = dataList[i];
                AchievementData achievementInfo = AchievementDataMgr.GetInstance().GetAchievementData(data.m_Type);
                if (achievementInfo != null && achievementInfo.m_FType == toggleIndex)
                {
                    if (achievementInfo.m_IsHide == 1)
                    {
                        AchievementCondition firstCondition = achievementInfo.m_AchievementConditionList[0];
                        if (data.m_CurVal < firstCondition.m_Value)
                        {
                            continue;
                        }
                    }

                    cellAmount++;
                    GameObject obj = GameObject.Instantiate(sample.gameObject) as GameObject;
                    if (obj)
                    {
                        obj.SetActive(true);
                        obj.transform.SetParent(bg, false);

                        bool isAllFinish = true;
                        AchievementCondition condition = null;
                        // Picks the first condition not yet met. For example, with condition
                        // values 10, 50 and 100 and a current value of 60, the loop stops at 100
                        // and the cell shows progress 60 of 100. With a current value of 120, no
                        // condition stops the loop, the last one (100) stays in condition, and the
                        // finished marker shows.
                        for (int j = 0; j < achievementInfo.m_AchievementConditionList.Count; j++)
                        {
                            condition = achievementInfo.m_AchievementConditionList[j];
                            if (condition.m_Value > data.m_CurVal)
                            {
                                isAllFinish = false;
                                break;
                            }
                        }

                        if (!isAllFinish)
                        {
                            obj.transform.FindChild("Progress").gameObject.SetActive(true);
                            if (data.m_Type == EAchievementType.WatchTotalTime)
                            {
                                // The watch-time type divides both numbers by 60 for display. For
                                // example, 7200 becomes 120.
                                obj.transform.FindChild("Progress").GetComponent<Text>().text = String.Format(Util.GetString("ProgressTxt"), data.m_CurVal / 60, condition.m_Value / 60);
                            }
                            else
                            {
                                obj.transform.FindChild("Progress").GetComponent<Text>().text = String.Format(Util.GetString("ProgressTxt"), data.m_CurVal, condition.m_Value);
                            }

                        }
                        else
                        {
                            obj.transform.FindChild("Finish_Reward").gameObject.SetActive(true);
                        }
                        obj.transform.FindChild("tips").GetComponent<Text>().text = condition.m_Name;
                        if (data.m_Type == EAchievementType.WatchTotalTime)
                        {
                            obj.transform.FindChild("CellTitle").GetComponent<Text>().text = String.Format(achievementInfo.m_Desc, condition.m_Value / 60);
                        }
                        else
                        {
                            obj.transform.FindChild("CellTitle").GetComponent<Text>().text = String.Format(achievementInfo.m_Desc, condition.m_Value);
                        }

                        //显示奖励
                        int showRewardIndex = 0;
                        for (int j = 0; j < condition.m_AchievementRewardList.Count; j++)
                        {
                            // Rewards with item id 5 go to the AchievementPoints text. The others
                            // fill slots Image1, Image2 and so on in order, and a reward with no
                            // matching slot in the cell is skipped.
                            if ((int)condition.m_AchievementRewardList[j].m_ItemId == 5)    //业绩点
                            {
                                obj.transform.FindChild("AchievementPoints/Text").GetComponent<Text>().text = condition.m_AchievementRewardList[j].m_ItemCount.ToString();
                            }
                            else
                            {
                                showRewardIndex++;

                                Transform rewardItem = obj.transform.FindChild("Image" + showRewardIndex.ToString());
                                if (rewardItem != null)
                                {
                                    rewardItem.gameObject.SetActive(true);
                                    obj.transform.FindChild("kuang" + showRewardIndex.ToString()).gameObject.SetActive(true);

                                    // Item ids 32000 and 36000 are drawn into the slot's "card"
                                    // child; every other item uses its "icon" child.
                                    if (condition.m_AchievementRewardList[j].m_ItemId == 32000 || condition.m_AchievementRewardList[j].m_ItemId == 36000)
                                    {
                                        UiUtil.SetItemIcon(rewardItem.FindChild("card"), condition.m_AchievementRewardList[j], rewardItem.FindChild("num"));
                                    }
                                    else
                                    {
                                        UiUtil.SetItemIcon(rewardItem.FindChild("icon"), condition.m_AchievementRewardList[j], rewardItem.FindChild("num"));
                                    }

                                    // item is copied per iteration, so each slot's click shows its
                                    // own reward.
                                    MultiItemData item = condition.m_AchievementRewardList[j];
                                    UiUtil.BtnAddOnClickListener(obj.transform, "Image" + showRewardIndex.ToString(), delegate ()
                                    {
                                        UiUtil.ShowCommonRewardItem(item, ERewardUIStyle.NomalReward);
                                    });
                                }
                            }
                        }

                        //查看
                        Button btn = obj.transform.FindChild("chakan").GetComponent<Button>();
                        // The detail button appears only for the local player and only when the
                        // achievement has more than one condition.
                        if (m_IsOtherPlyerAch || achievementInfo.m_AchievementConditionList.Count <= 1)
                        {
                            obj.transform.FindChild("chakan").gameObject.SetActive(false);
                        }
                        else if (btn != null)
                        {
                            btn.onClick.RemoveAllListeners();
                            btn.onClick.AddListener(() =>
                            {
                                OnAchievementInfoBtn(achievementInfo, data);
                            });
                        }
                    }
                }
            }

            Transform scollNode = parentNode.FindChild("ScrollPanel");
            // Content is resized for this grid, and the paging setup runs after a 0.5 second
            // DelayCall.
            Util.UpdateContentSize(scollNode, bg, true, true);

            PageScrollView pv = scollNode.gameObject.GetComponent<PageScrollView>();
            if (pv == null)
            {
                pv = scollNode.gameObject.AddComponent<PageScrollView>();
            }

            Transform preBtn = parentNode.FindChild("Button_PrevPage");
            Transform nextBtn = parentNode.FindChild("Button_NextPage");
            Transform tips = parentNode.FindChild("Text_PageInfo");
            Util.DelayCall(0.5f, GetObject(), delegate ()
            {
                pv.InitBtnAndTipNode(preBtn, nextBtn, tips);
                pv.GotoPage(0, 0, true);
            });
        }

        //成就详细情况
        public void OnAchievementInfoBtn(AchievementData achievementInfo, PlayerAchievementData data)
        {
            Transform infoPanel = GetObject().transform.Find("Panel_Allchengjiu/Panel_chengjiu");
            infoPanel.gameObject.SetActive(true);

            Button b = infoPanel.FindChild("Close").GetComponent<Button>();
            if (b != null)
            {
                b.onClick.RemoveAllListeners();
                b.onClick.AddListener(() =>
                {
                    infoPanel.gameObject.SetActive(false);
                });
            }

            Transform bg = infoPanel.Find("ScrollPanel/content");
            Transform sample = infoPanel.transform.Find("temp");

            Util.SafeDestroyObjectChildren(bg);
            for (int i = 0; i < achievementInfo.m_AchievementConditionList.Count; i++)
            {
                AchievementCondition condition = achievementInfo.m_AchievementConditionList[i];
                GameObject obj = GameObject.Instantiate(sample.gameObject) as GameObject;
                obj.SetActive(true);
                obj.transform.SetParent(bg, false);
                obj.transform.FindChild("tips").GetComponent<Text>().text = condition.m_Name;
                if (data.m_Type == EAchievementType.WatchTotalTime)
                {
                    obj.transform.FindChild("CellTitle").GetComponent<Text>().text = String.Format(achievementInfo.m_Desc, condition.m_Value / 60);
                }
                else
                {
                    obj.transform.FindChild("CellTitle").GetComponent<Text>().text = String.Format(achievementInfo.m_Desc, condition.m_Value);
                }

                int showRewardIndex = 0;
                for (int j = 0; j < condition.m_AchievementRewardList.Count; j++)
                {
                    if ((int)condition.m_AchievementRewardList[j].m_ItemId == 5)    //业绩点
                    {
                        obj.transform.FindChild("AchievementPoints/Text").GetComponent<Text>().text = condition.m_AchievementRewardList[j].m_ItemCount.ToString();
                    }
                    else
                    {
                        showRewardIndex++;

                        Transform rewardItem = obj.transform.FindChild("Image" + showRewardIndex.ToString());
                        if (rewardItem != null)
                        {
                            rewardItem.gameObject.SetActive(true);
                            obj.transform.FindChild("kuang" + showRewardIndex.ToString()).gameObject.SetActive(true);

                            if (condition.m_AchievementRewardList[j].m_ItemId == 32000 || condition.m_AchievementRewardList[j].m_ItemId == 36000)
                            {
                                UiUtil.SetItemIcon(rewardItem.FindChild("card"), condition.m_AchievementRewardList[j], rewardItem.FindChild("num"));
                            }
                            else
                            {
                                UiUtil.SetItemIcon(rewardItem.FindChild("icon"), condition.m_AchievementRewardList[j], rewardItem.FindChild("num"));
                            }


                            MultiItemData item = condition.m_AchievementRewardList[j];
                            UiUtil.BtnAddOnClickListener(obj.transform, "Image" + showRewardIndex.ToString(), delegate ()
                            {
                                UiUtil.ShowCommonRewardItem(item, ERewardUIStyle.NomalReward);
                            });
                        }
                    }
                }
                if (condition.m_Value > data.m_CurVal)
                {
                    obj.transform.FindChild("Progress").gameObject.SetActive(true);
                    if (data.m_Type == EAchievementType.WatchTotalTime)
                    {
                        obj.transform.FindChild("Progress").GetComponent<Text>().text = String.Format(Util.GetString("ProgressTxt"), data.m_CurVal / 60, condition.m_Value / 60);
                    }
                    else
                    {
                        obj.transform.FindChild("Progress").GetComponent<Text>().text = String.Format(Util.GetString("ProgressTxt"), data.m_CurVal, condition.m_Value);
                    }

                }
                else
                {
                    obj.transform.FindChild("Finish_Reward").gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Opens the achievement point reward popup, with one row for each configured reward. A row
        /// shows progress while the player's points are below its value, the claimed marker when
        /// its id is in m_GetAchPointRewardList, and otherwise a Get button. Each reward must list
        /// at least one item, because only the first one is drawn.
        /// </summary>
        public void OnClick_AchievementReward()
        {
            Transform infoPanel = GetObject().transform.Find("Panel_Allchengjiu/Panel_JubaoBag");
            infoPanel.gameObject.SetActive(true);

            Button b = infoPanel.FindChild("Close").GetComponent<Button>();
            if (b != null)
            {
                b.onClick.RemoveAllListeners();
                b.onClick.AddListener(() =>
                {
                    infoPanel.gameObject.SetActive(false);
                });
            }

            Transform bg = infoPanel.Find("ScrollPanel/content");
            Transform sample = infoPanel.transform.Find("temp");

            Util.SafeDestroyObjectChildren(bg);
            for (int i = 0; i < ValueConfigs.GetInstance().m_AchievementPointRewardData.Count; i++)
            {
                AchievementPointRewardData data = ValueConfigs.GetInstance().m_AchievementPointRewardData[i];
                GameObject obj = GameObject.Instantiate(sample.gameObject) as GameObject;
                obj.SetActive(true);
                obj.transform.SetParent(bg, false);
                obj.transform.FindChild("tips").GetComponent<Text>().text = data.m_Name;
                obj.transform.FindChild("tips2").GetComponent<Text>().text = data.m_Desc;

                if (data.m_Value > Player.GetLocalPlayer().m_AchievementPoint)
                {
                    obj.transform.FindChild("Progress").gameObject.SetActive(true);
                    obj.transform.FindChild("Progress").GetComponent<Text>().text = string.Format(Util.GetString("ProgressTxt"), Player.GetLocalPlayer().m_AchievementPoint, data.m_Value);
                }
                else
                {
                    if (m_GetAchPointRewardList.Contains(data.m_Id))
                    {
                        obj.transform.FindChild("Get_Reward").gameObject.SetActive(true);
                    }
                    else
                    {
                        obj.transform.FindChild("Get").gameObject.SetActive(true);
                        Button getBtn = obj.transform.FindChild("Get").GetComponent<Button>();
                        if (getBtn != null)
                        {
                            getBtn.onClick.RemoveAllListeners();
                            // The button writes packet 3331 with the reward id. When EndPacket
                            // reports success, only this row's buttons flip to claimed;
                            // m_GetAchPointRewardList changes only when ShowAchievement receives a
                            // new list.
                            getBtn.onClick.AddListener(() =>
                            {
                                ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
                                conn.BeginWritePacket(3331).WriteUInt16(data.m_Id);
                                if (conn.EndPacket())
                                {
                                    obj.transform.FindChild("Get_Reward").gameObject.SetActive(true);
                                    obj.transform.FindChild("Get").gameObject.SetActive(false);
                                }
                            });
                        }
                    }
                }

                if (data.m_achievementRewardList[0].m_ItemId == 32000 || data.m_achievementRewardList[0].m_ItemId == 36000)
                {
                    UiUtil.SetItemIcon(obj.transform.FindChild("Award/card"), data.m_achievementRewardList[0], obj.transform.FindChild("Award/num"));
                }
                else
                {
                    UiUtil.SetItemIcon(obj.transform.FindChild("Award/icon"), data.m_achievementRewardList[0], obj.transform.FindChild("Award/num"));
                }
            }
        }

        //玩家头像修改
        public void UpdatePlayerHead(ushort headId)
        {
            HeadImageMgr.SetPlayerIcon(GetObject().transform.Find("Panel_Personage").Find("playerIcon"),
                Player.m_LocalPlayer.m_IconID, Player.m_LocalPlayer.m_Sex, false, true, true);

            // Each cell is refreshed with the default argument, so it reads its own packed value
            // back from its DataComponent.
            foreach (int headVal in m_ChangeHeadCells.Keys)
            {
                Transform cell = (Transform)m_ChangeHeadCells[headVal];
                UpdateHeadChangeCell(cell);
            }
        }

        /// <summary>
        /// Static, so the selected bag item survives after the screen closes. A later UpdateItem
        /// selects the item with the same id and sub id again.
        /// </summary>
        private static SelItemInfor s_SelInfo = new SelItemInfor();

        /// <summary>
        /// Opens the profile tab, redraws it, and makes sure the rename popup starts closed.
        /// </summary>
        public void ClickPreason()
        {
            InitAllPanel();
            GetObject().transform.Find("Panel_Personage").gameObject.SetActive(true);
            UpdatePersonInfor();

            OnCloseRename();
        }

        /// <summary>
        /// Builds the "won N games" text for one match type from m_MatchInfos. For example, 5 wins
        /// and 3 losses give "获胜5", while no games or no wins give "获胜0场".
        /// </summary>
        public string GetWinCountShow(EMatchType etype)
        {
            uint allCount = Player.m_LocalPlayer.m_MatchInfos[(int)etype].m_TotalWinCount + Player.m_LocalPlayer.m_MatchInfos[(int)etype].m_TotalLoseCount;
            uint winCount = Player.m_LocalPlayer.m_MatchInfos[(int)etype].m_TotalWinCount;
            // The WeekMonthend total also adds the WeekQualifier and WeekWeekend records.
            if (etype == EMatchType.WeekMonthend)
            {
                allCount += Player.m_LocalPlayer.m_MatchInfos[(int)EMatchType.WeekQualifier].m_TotalWinCount + Player.m_LocalPlayer.m_MatchInfos[(int)EMatchType.WeekQualifier].m_TotalLoseCount;
                winCount += Player.m_LocalPlayer.m_MatchInfos[(int)EMatchType.WeekQualifier].m_TotalWinCount;
                allCount += Player.m_LocalPlayer.m_MatchInfos[(int)EMatchType.WeekWeekend].m_TotalWinCount + Player.m_LocalPlayer.m_MatchInfos[(int)EMatchType.WeekWeekend].m_TotalLoseCount;
                winCount += Player.m_LocalPlayer.m_MatchInfos[(int)EMatchType.WeekWeekend].m_TotalWinCount;
            }
            string winCountStr;
            if (allCount == 0 || winCount == 0)
            {
                winCountStr = "获胜0场";
            }
            else
            {
                winCountStr = "获胜" + winCount;
            }
            return winCountStr;
        }

        /// <summary>
        /// Formats the all-card and flash-card collection rates of one card set as rich text, with
        /// the flash rate in a colored bracket. For example, rates of 0.256 and 0.05 give
        /// "25.6%&lt;color=#98AC33FF&gt;(闪5.0%)&lt;/color&gt;". A rate of zero or below shows as
        /// "0%".
        /// </summary>
        public string GetShoujilvWithSanKa(ESetNo setType)
        {
            float rate =  ShopUI.GetCardRate(setType, EOwnCardType.All);
            string allRate = "0%";
            if (rate > 0)
            {
                allRate = string.Format("{0:#0.0%}", rate);
            }

            float flashRate = ShopUI.GetCardRate(setType, EOwnCardType.Flash);
            string flashString = "0%";
            if (flashRate > 0)
            {
                flashString = string.Format("{0:#0.0%}", flashRate);
            }

            string finalStr = string.Format("{0}<color=#98AC33FF>(闪{1})</color>", allRate, flashString);
            return finalStr;
        }

        /// <summary>
        /// Redraws the whole profile panel from the local player's data: name, level, a fixed ID
        /// text, ladder icon and rank, win counts for four match types, collection rates of three
        /// card sets, avatar, experience bar, and the teacher row.
        /// </summary>
        public void UpdatePersonInfor()
        {
            Transform parentNode = GetObject().transform.Find("Panel_Personage");

            //===名字
            UiUtil.ShowPlayerName(parentNode.Find("Name"), Player.GetLocalPlayer().m_EntityName, Player.GetLocalPlayer().m_BlueLevel);

            //===等级
            UiUtil.SetText(parentNode, "Lv/LvNum", "" + Player.GetLocalPlayer().m_Level);

            // Writes a fixed literal rather than a value from the player.
            UiUtil.SetText(parentNode, "ID", "9527");



            //===天梯
            Transform ladderNode = parentNode.FindChild("Xj");
            //仙界头像
            Player.GetLocalPlayer().GetMaxLadderType();
            // The ladder icon is drawn from GetLadderLvl and GetLadderStar.
            HeadImageMgr.Instance().SetXianJieIcon(ladderNode, Player.GetLocalPlayer().GetLadderLvl(), Player.GetLocalPlayer().GetLadderStar());
            //星级&段位
            Util.SetPlayerLadderLvlShow(parentNode.FindChild("Text_Xianjie"), true, 0, 1);

            //天梯获胜场次
            UiUtil.SetText(parentNode, "Text_Tongtian", GetWinCountShow(EMatchType.Ladder));
            //现代获胜场次
            UiUtil.SetText(parentNode, "Text_Xianmo", GetWinCountShow(EMatchType.Now));
            //仙界获胜场次
            UiUtil.SetText(parentNode, "Text_Xiankai", GetWinCountShow(EMatchType.Now8));
            UiUtil.SetText(parentNode, "Text_Gouzhu", GetWinCountShow(EMatchType.WeekMonthend));

            //==卡片收集率
            UiUtil.SetText(parentNode, "sjlTK", GetShoujilvWithSanKa(ESetNo.One));
            UiUtil.SetText(parentNode, "sjlYL", GetShoujilvWithSanKa(ESetNo.Two));
            UiUtil.SetText(parentNode, "sjlSY", GetShoujilvWithSanKa(ESetNo.Three));

            //===头像
            HeadImageMgr.SetPlayerIcon(parentNode.Find("playerIcon"), Player.m_LocalPlayer.m_IconID, Player.m_LocalPlayer.m_Sex, false, true, true);


            //===经验条
            Transform expNode = parentNode.FindChild("bg_jy/curExp");
            Vector2 expVec1 = parentNode.FindChild("bg_jy/maxExp").GetComponent<RectTransform>().sizeDelta;
            // The fill fraction of the experience bar. For example, 30 of 200 gives 0.15, so a
            // 400-wide bar fills to 60.
            float percent = (float)Player.GetLocalPlayer().m_Exp / (float)Player.GetLocalPlayer().m_UpNeedExp;

            float x = expVec1.x;
            if (Player.GetLocalPlayer().m_UpNeedExp > 0)
            {
                x = percent * x;
                // A small but positive fill is raised to 10. For example, 2 of 200 on a 400-wide
                // bar gives 4, which becomes 10. When m_UpNeedExp is 0, the bar keeps the full
                // width.
                if (x < 10)
                {
                    x = 10;
                }
            }
            expNode.GetComponent<RectTransform>().sizeDelta = new Vector2(x, expVec1.y);

            //经验值信息描述
            if (Player.GetLocalPlayer().m_Level >= 100)
            {
                UiUtil.SetText(parentNode, "preExp", "满");
                expNode.GetComponent<RectTransform>().sizeDelta = new Vector2(expVec1.x, expVec1.y);
            }
            else
            {
                string expStr = "0%";
                if (Player.GetLocalPlayer().m_Exp > 0)
                {
                    if (Player.GetLocalPlayer().m_Exp >= Player.GetLocalPlayer().m_UpNeedExp)
                    {
                        expStr = "100%";
                    }
                    else
                    {
                        // The "P1" format gives one decimal place in the current culture's percent
                        // pattern. At or above the needed amount, the text shows 100% instead.
                        expStr = string.Format("{0:P1}", percent);
                    }
                }

                UiUtil.SetText(parentNode, "preExp", expStr);
            }

            //===老师
            TeacherInfo teacherInfo = Player.GetLocalPlayer().m_Teacher.m_MyTeacherInfo;
            Transform teacherShowTrans = parentNode.FindChild("Teacher");
            GameObject teacherShowObj = teacherShowTrans.gameObject;
            // The teacher row appears only when there is teacher info with a positive id and a
            // non-empty name.
            if (teacherInfo != null && teacherInfo.m_Id > 0 && teacherInfo.m_Name.Length > 0)
            {//查看老师信息
                teacherShowObj.SetActive(true);
                UiUtil.ShowPlayerName(teacherShowTrans.Find("name"), teacherInfo.m_Name, teacherInfo.m_BlueLevel);

                Toggle togle = teacherShowTrans.FindChild("ToggleShow").GetComponent<Toggle>();
                // Listeners are removed before isOn is set and added afterwards, so loading the
                // current setting does not write it back through ModifyOneSetting.
                togle.onValueChanged.RemoveAllListeners();
                togle.isOn = !Player.GetLocalPlayer().HasSetting(EPlayerSetFlag.HiddenTeacherName);
                togle.onValueChanged.AddListener((bool isChecked) =>
                {
                    Player.GetLocalPlayer().ModifyOneSetting(EPlayerSetFlag.HiddenTeacherName, !isChecked);
                });
            }
            else
            {
                teacherShowObj.SetActive(false);
            }
        }

        //道具
        public void ClickPlayerBag()
        {
            InitAllPanel();
            GetObject().transform.Find("Panel_Bag").gameObject.SetActive(true);
            UpdateItem();
        }

        /// <summary>
        /// Fills an item cell, cloning a new one from "Panel_Bag/temp" when none is given. Both
        /// badges are turned off first, so a reused cell loses stale ones. SingleColor shows for
        /// ids 10002 to 10006. SingleZhizuo shows for an item with id 33000 when its count reaches
        /// the card's build fee; for example, 40 pieces with a fee of 40 show it. With showNum
        /// false, no click handler is bound, which is how the detail panel's copy is built.
        /// </summary>
        public Transform CreateItemCell(MultiItemData itemData, bool showNum = true, Transform cell = null)
        {
            if (cell == null)
            {
                GameObject obj = GameObject.Instantiate(GetObject().transform.FindChild("Panel_Bag/temp").gameObject) as GameObject;
                obj.SetActive(true);
                cell = obj.transform;
            }

            Transform itemBg = cell.Find("item");
            cell.Find("SingleZhizuo").gameObject.SetActive(false);
            cell.Find("SingleColor").gameObject.SetActive(false);
            if (itemData.m_ItemId >= 10002 && itemData.m_ItemId <= 10006)
            {
                cell.Find("SingleColor").gameObject.SetActive(true);
            }
            if (itemData.m_ItemId == 33000)
            {
                CardData cardData = CardDataMgr.GetInstance().GetCardData(itemData.m_SubId);
                int buildFee = DeckUI.GetBuildFee(cardData, EOwnCardType.Normal);
                if (showNum && (long)itemData.m_ItemCount >= buildFee)
                {
                    cell.Find("SingleZhizuo").gameObject.SetActive(true);
                }
            }

            itemBg.gameObject.SetActive(true);
            UiUtil.SetItemIcon(itemBg.FindChild("icon"), itemData, itemBg.FindChild("num"), false, showNum);
            Button itemBtn = itemBg.Find("icon").GetComponent<Button>();

            if (showNum)
            {
                UiUtil.BtnAddOnClickListener(itemBtn.gameObject, () =>
                {
                    OnSelectItem(itemData, cell);
                });
            }

            return cell;
        }

        /// <summary>
        /// Selects this cell when the item matches the remembered selection, and returns whether it
        /// did. UpdateItem uses the result so that later cells stop checking.
        /// </summary>
        public bool CheckCurSelItem(Transform cell, MultiItemData itemData)
        {
            bool success = false;
            if (s_SelInfo.IsItemMatched(itemData) )
            {
                success = true;
                OnSelectItem(itemData, cell);
            }
            return success;
        }

        /// <summary>
        /// The selection highlight. UpdateItem recreates it on each rebuild, and OnSelectItem moves
        /// it under the chosen cell.
        /// </summary>
        private Transform m_SelEft;
        /// <summary>
        /// Rebuilds the bag grid. Items with ids 10002 to 10006 are merged into one entry under
        /// 10002, and every card with a positive piece count becomes an entry with item id 33000.
        /// Hashtable enumeration order is not defined, so item order in the grid is not guaranteed.
        /// The previous selection is restored when a matching entry exists; otherwise the first
        /// entry, in cell 0, is selected.
        /// </summary>
        public void UpdateItem()
        {
            RectTransform bg = GetObject().transform.FindChild("Panel_Bag/scroll/GridContent") as RectTransform;
            Util.SafeDestroyObjectChildren(bg);

            GameObject obj = GameObject.Instantiate(GetObject().transform.FindChild("Panel_Bag/selSample").gameObject) as GameObject;
            obj.SetActive(true);
            if (m_SelEft != null)
            {
                Util.SafeDestroyObject(m_SelEft.gameObject);
            }
            m_SelEft = obj.transform;

            Hashtable packageDatas = new Hashtable();
            foreach (ushort itemId in Player.m_LocalPlayer.m_Bag.m_PlayerItem.Keys)
            {
                if (itemId >= 10002 && itemId <= 10006)
                {
                    if (!packageDatas.ContainsKey((ushort)10002))
                    {
                        packageDatas[(ushort)10002] = (uint)0;
                    }

                    // Counts add up under 10002. For example, 3 of 10002 and 2 of 10004 show as a
                    // single 10002 entry with count 5.
                    packageDatas[(ushort)10002] = (uint)packageDatas[(ushort)10002] + (uint)Player.m_LocalPlayer.m_Bag.m_PlayerItem[itemId];
                }
                else
                {
                    packageDatas[itemId] = (uint)Player.m_LocalPlayer.m_Bag.m_PlayerItem[itemId];
                }
            }

            int packageLength = packageDatas.Keys.Count;

            foreach (ushort cardId in Player.GetLocalPlayer().m_OwnCards.m_CardPieces.Keys)
            {
                ushort cardNum = (ushort)Player.GetLocalPlayer().m_OwnCards.m_CardPieces[cardId];
                if (cardNum > 0)
                {
                    packageLength++;
                }
            }


            // Cells fill whole rows of 4 with at least 12 cells. For example, 7 entries give 2
            // rows, so 8 cells, raised to 12; 13 entries give 4 rows, so 16 cells.
            int rowNum = (int)Math.Ceiling((packageLength / 4f));
            int packageCellAmount = rowNum * 4;
            if (packageCellAmount < 12)
            {
                packageCellAmount = 12;
            }

            Transform itemCellSample = GetObject().transform.FindChild("Panel_Bag/temp");
            for (int i = 0; i < packageCellAmount; i++)
            {
                GameObject _obj = GameObject.Instantiate(itemCellSample.gameObject) as GameObject;
                _obj.SetActive(true);
                Transform cell = _obj.transform;
                // Cells are named by their index, because OnSelectItem parses the name into the
                // selection index.
                cell.name = "" + i;
                cell.Find("item").gameObject.SetActive(false);
                cell.SetParent(bg, false);
            }

            GridLayoutGroup grid = bg.gameObject.GetComponent<GridLayoutGroup>();
            // The content height is the larger of the scroll view height and rows times the grid
            // cell height, so short bags still fill the view.
            float height = Math.Max((GetObject().transform.FindChild("Panel_Bag/scroll") as RectTransform).sizeDelta.y, rowNum * grid.cellSize.y);
            bg.sizeDelta = new Vector2(bg.sizeDelta.x, height);

            int cellIndex = 0;
            bool hasChange = false;
            MultiItemData firstItem = null;
            foreach (ushort itemId in packageDatas.Keys)
            {
                uint itemCount = (uint)packageDatas[itemId];

                MultiItemData itemData = new MultiItemData();
                itemData.m_ItemId = itemId;
                itemData.m_ItemCount = itemCount;


                Transform cell = bg.GetChild(cellIndex++);
                CreateItemCell(itemData, true, cell);

                if (!hasChange)
                {
                    hasChange = CheckCurSelItem(cell, itemData);
                }

                if (firstItem == null)
                {
                    firstItem = itemData;
                }
            }

            //卡片碎片
            foreach (ushort cardId in Player.GetLocalPlayer().m_OwnCards.m_CardPieces.Keys)
            {
                ushort cardNum = (ushort)Player.GetLocalPlayer().m_OwnCards.m_CardPieces[cardId];
                if (cardNum > 0)
                {
                    MultiItemData itemData = new MultiItemData();
                    itemData.m_ItemId = 33000;
                    itemData.m_SubId = cardId;
                    itemData.m_ItemCount = cardNum;

                    Transform cell = bg.GetChild(cellIndex++);
                    CreateItemCell(itemData, true, cell);

                    if (!hasChange)
                    {
                        hasChange = CheckCurSelItem(cell, itemData);
                    }

                    if (firstItem == null)
                    {
                        firstItem = itemData;
                    }
                }
            }

            // With an empty bag, firstItem is still null, so cell 0 is selected with null and the
            // detail panel is hidden.
            if (!hasChange)
            {
                OnSelectItem(firstItem, bg.GetChild(0));
            }
        }

        /// <summary>
        /// Selects an item. It remembers it in s_SelInfo, moves the highlight into its cell, and
        /// fills the detail panel with a non-clickable copy of the cell, its name, its description
        /// and a use button. The cell name must parse as an int. The highlight moves before the
        /// null check, so an empty bag still shows it on cell 0.
        /// </summary>
        public void OnSelectItem(MultiItemData itemData, Transform itemCell)
        {

            Transform detailPanel = GetObject().transform.FindChild("Panel_Bag/ItemDetail");
            Transform itemBg = detailPanel.Find("Cell");
            // The detail copy is rebuilt only when the selected data object changes. Selecting the
            // same object again keeps the existing copy.
            if (s_SelInfo.m_SelItemData != itemData)
            {
                Util.SafeDestroyObjectChildren(itemBg);
            }

            s_SelInfo.SetSelInfor(itemData, int.Parse(itemCell.name));

            m_SelEft.SetParent(itemCell, false);
            m_SelEft.localScale = new Vector3(1, 1, 1);
            m_SelEft.localPosition = new Vector3(0, 0, 0);

            bool isSinglePack = false;
            if (itemData == null)
            {
                detailPanel.gameObject.SetActive(false);
                return;
            }

            detailPanel.gameObject.SetActive(true);
            // Merged pack entries (ids 10002 to 10006) are opened as single packs in the shop; id
            // 10001 opens with isSinglePack false.
            if (itemData.m_ItemId >= 10002 && itemData.m_ItemId <= 10006)
            {
                isSinglePack = true;
            }

            Transform newCell = CreateItemCell(itemData, false);
            newCell.SetParent(itemBg, false);
            newCell.localPosition = new Vector3(0, 0, 0);
            newCell.localScale = new Vector3(1, 1, 1);

            UiUtil.SetText(detailPanel, "title", ItemDataMgr.GetInstance().GetItemName(itemData, false));
            UiUtil.SetText(detailPanel, "desc", ItemDataMgr.GetInstance().GetItemDesc(itemData));

            UiUtil.BtnAddOnClickListener(detailPanel.Find("Btn_Use").gameObject, () =>
            {
                // Use actions by item id, as the inline comments label them: ids 10001 to 10006 go
                // to the shop's deck opening if the shop is unlocked; id 101 opens the NowMatch
                // scroll if that mode is unlocked; ids 39000 to 39999 send a box open request; id
                // 33000 opens the deck screen on that card. For example, 39005 goes to
                // OpenItemBox. Anything else shows a "cannot use" tip.
                if (itemData.m_ItemId >= 10001 && itemData.m_ItemId <= 10006)   //卡包和卡组
                {
                    if (!OpenMgr.IsOpenedUI(EUiTag.Shop))
                    {
                        MessageBox.ShowUpTipString(Util.GetString("Tips_ShopUiNotOpen"));
                        return;
                    }

                    Shop.GotoOpenDeck(isSinglePack);
                }
                else if (itemData.m_ItemId == 101)   //剧本
                {
                    if (!OpenMgr.IsOpenedUI(EUiTag.NowMatch))
                    {
                        MessageBox.ShowUpTipString(Util.GetString("NowTicketTip"));
                        return;
                    }

                    HallScene.GetInstance().OnClickJuanzhou(HallScene.g_JuanzhouName_NowMatch, true, 0);
                }
                else if (itemData.m_ItemId >= 39000 && itemData.m_ItemId <= 39999)   //宝箱
                {
                    OpenItemBox(itemData.m_ItemId);
                }
                else if (itemData.m_ItemId == 33000)
                {
                    DeckUI.CreateArg arg = new DeckUI.CreateArg(ESceneType.None);
                    arg.m_ShowLibraryInfo = true;
                    arg.m_ActivePreviewCard = itemData.m_SubId;

                    UiMgr.GetInstance().OpenUi(EUiTag.Deck, UiOpenOptionAndStyle.OPEN_FULL_SCENE_WITH_ARG(arg, ELayerTag.UnTaged));
                }
                else
                {
                    MessageBox.ShowUpTipString(Util.GetString("CannotUse"));
                }
            });
        }

        //关闭界面
        public void OnClose()
        {
            // Closes this screen through UiMgr by its tag.
            UiMgr.GetInstance().CloseUi(EUiTag.PlayerInfo);
        }
        /// <summary>
        /// Plays the "Sway" animation on press, before OnClose runs on the click.
        /// </summary>
        public void OnCloseDown(GameObject obj)
        {
            GetObject().transform.Find("Back_zhuanshi").GetComponent<Animation>().Play("Sway");
        }

        //打开道具宝箱
        public void OpenItemBox(ushort boxId)
        {
            ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
            if (conn != null)
            {
                conn.BeginWritePacket(1820).Write(boxId);
                conn.EndPacket();
            }
        }

        //修改名字
        public void OnOpenRename()
        {
            uint cost = ValueConfigs.GetInstance().m_CMBaseMoney + ValueConfigs.GetInstance().m_CMPreMoney * Player.GetLocalPlayer().m_ChangeNameCount;
            if (cost > ValueConfigs.GetInstance().m_CMMaxMoney)
            {
                cost = ValueConfigs.GetInstance().m_CMMaxMoney;
            }

            GetObject().transform.Find("Panel_Personage/Rename_Tips").gameObject.SetActive(true);
            GetObject().transform.Find("Panel_Personage/Rename_Tips/Tips1").GetComponent<Text>().text = Util.GetString("ChangeNameTips1", Player.GetLocalPlayer().m_ChangeNameCount);
            GetObject().transform.Find("Panel_Personage/Rename_Tips/Tips2").GetComponent<Text>().text = cost.ToString();
        }

        /// <summary>
        /// Hides the rename popup.
        /// </summary>
        public void OnCloseRename()
        {
            GetObject().transform.Find("Panel_Personage/Rename_Tips").gameObject.SetActive(false);
        }
        /// <summary>
        /// Checks run in this order: cooldown, then money, then an empty name, then the word
        /// filter, and only then is packet 801 written with the name. So even an empty name gets
        /// the cooldown or money prompt first. The popup closes only when EndPacket reports
        /// success.
        /// </summary>
        public void OnChangeName()
        {
            // m_CMCD counts days, converted to seconds with 86400. A last change time of 0 means
            // no rename yet, which skips the cooldown.
            if (Player.GetLocalPlayer().m_ChangeNameTime != 0 && Player.GetLocalPlayer().m_ChangeNameTime + ValueConfigs.GetInstance().m_CMCD * 86400 >= Util.GetNowTime())
            {
                // Whole days left, rounded down and raised to at least 1. For example, with a
                // 7-day cooldown and the last change 2.5 days ago, 4.5 days remain, which shows as
                // 4; less than one day left shows as 1.
                uint dayNum = (Player.GetLocalPlayer().m_ChangeNameTime + ValueConfigs.GetInstance().m_CMCD * 86400 - Util.GetNowTime()) / 86400;
                if (dayNum <= 0)
                {
                    dayNum = 1;
                }
                MessageBox.ShowUpTipString(Util.GetString("ChangeNameCD", dayNum));
                return;
            }

            uint cost = ValueConfigs.GetInstance().m_CMBaseMoney + ValueConfigs.GetInstance().m_CMPreMoney * Player.GetLocalPlayer().m_ChangeNameCount;
            if (cost > ValueConfigs.GetInstance().m_CMMaxMoney)
            {
                cost = ValueConfigs.GetInstance().m_CMMaxMoney;
            }

            if (Player.GetLocalPlayer().m_Yuanbao < cost)
            {
                BuyTipUI.ShowBuyYuanbaoTip(Util.GetString("BuyYuanBaoTip"));
                return;
            }

            if (m_ChangeNameInput.text == null || m_ChangeNameInput.text.Length <= 0)
            {
                return;
            }

            // The filter checks the trimmed name, but the packet below carries the text as typed.
            if (MainMonoBehaviour.HasFilterString(m_ChangeNameInput.text.Trim()))
            {
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), "角色名含有敏感字", "__MessageBoxNormalTip__");
                return;
            }

            ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
            conn.BeginWritePacket(801).WriteString(m_ChangeNameInput.text);

            if (conn.EndPacket())
            {
                OnCloseRename();
            }
        }

        /// <summary>
        /// Remembers the selected bag item and its cell index between bag rebuilds. A match
        /// compares item id and sub id only, so the same item is found again after its count
        /// changes.
        /// </summary>
        public class SelItemInfor
        {
            public MultiItemData m_SelItemData;
            public int m_Index;

            /// <summary>
            /// Returns false when nothing has been selected yet, and otherwise compares only
            /// m_ItemId and m_SubId.
            /// </summary>
            public bool IsItemMatched(MultiItemData itemdata)
            {
                if (m_SelItemData == null)
                {
                    return false;
                }

                if (m_SelItemData.m_ItemId == itemdata.m_ItemId && m_SelItemData.m_SubId == itemdata.m_SubId)
                {
                    return true;
                }
                return false;
            }
            /// <summary>
            /// Stores the selection; UpdateItem later reads it through IsItemMatched.
            /// </summary>
            public void SetSelInfor(MultiItemData itemdata, int index)
            {
                m_SelItemData = itemdata;
                m_Index = index;
            }
        }
    }
}
