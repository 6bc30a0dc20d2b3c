/*
 * Runs a four-tab social panel whose tabs are the EFriendUI values Friend, Recommend, Temporary
 * and Teacher, through one static instance that Init must set up before any other instance method
 * is used. Init finds the panel's transforms and wires the tab toggles and the open, close, search
 * and recommend buttons. OnTabClick then records the chosen tab in m_EFriendUI, whose integer
 * value indexes m_TranView, and GetData fetches that tab's list from FriendsMrg. ReloadScoViewUI
 * clears the tab's scroll content and clones m_CellTempPanel once per entry, naming each row by
 * the friend's id so that single-row updates, chat highlights and lookups can find it later.
 * Opening and closing animate FriendMain and send a JSON message to the main camera, OnUpdate
 * feeds queued names to a timed online reminder, and recommend refreshes are limited to one per
 * five seconds.
 */
using System;
using System.Collections;
using DG.Tweening;
using GamePlugin;
using LitJson;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GameDll
{
    /// <summary>
    /// Held as one static instance: RefreshUi, UpDateFriendsCell and GetInstance all go through
    /// m_instance, and every instance method reads transform fields that stay null until Init has
    /// run.
    /// </summary>
    public class FriendsScene
    {
        public static FriendsScene m_instance;

        /// <summary>
        /// One view per tab, indexed by the integer value of EFriendUI rather than by tab position,
        /// so those enum values must match the order Init fills this array: 0 Fm_obj, 1 Rm_obj, 2
        /// Tm_obj, 3 Teacher_obj.
        /// </summary>
        public Transform[] m_TranView = new Transform[4];
        public FriendsMrg m_FriendsMrg;
        public EFriendUI m_EFriendUI;
        public Transform m_ParentRoot;
        public Transform m_FriendMain;
        /// <summary>
        /// Tab toggles in tab-index order; OnTabClick maps index 0 to Friend, 1 to Recommend, 3 to
        /// Teacher and any other index to Temporary.
        /// </summary>
        private UnityEngine.UI.Toggle[] m_TabButtons = new UnityEngine.UI.Toggle[4];
        private UnityEngine.UI.ToggleGroup m_TabButtonGroup;
        /// <summary>
        /// Row template cloned once per list entry by ReloadScoViewUI and AddSingleCellToSview;
        /// when it is null, lists are cleared but not refilled.
        /// </summary>
        public Transform m_CellTempPanel;
        public Transform m_FriendOPenBtn;
        public Transform m_FriendOpenBtnTip;
        public InputField m_Input_search;
        public Transform m_OnlineRemind;
        /// <summary>
        /// Set by SetOpenFriendButtonAnimation while the panel is hidden and cleared at the end of
        /// OnOpen.
        /// </summary>
        public bool m_IsOpenFriendButtonAnimation;
        /// <summary>
        /// Queue of friend names waiting for the online reminder: OnUpdate shows index 0, and the
        /// delayed callback in SetOnlineRemid removes it.
        /// </summary>
        public ArrayList onlineList = new ArrayList();
        /// <summary>
        /// True while no reminder is on screen; false from the moment SetOnlineRemid shows one
        /// until its fade-out ends, about seven seconds later.
        /// </summary>
        public bool IsOnlineShow = true;
        /// <summary>
        /// Cooldown flag for recommend requests: cleared when a request is sent and set again by a
        /// DOTween callback five seconds later.
        /// </summary>
        private bool Is_RequestRecommend = true;

        /// <summary>
        /// A new instance starts on the Friend tab value; its transforms stay null until Init runs.
        /// </summary>
        public FriendsScene(string path, string name)
        {
            m_EFriendUI = EFriendUI.Friend;
        }

        /// <summary>
        /// Replaces the static instance on every call, so an instance created earlier is no longer
        /// the one GetInstance returns.
        /// </summary>
        public static FriendsScene Create()
        {
            return m_instance = new FriendsScene("", "");
        }

        /// <summary>
        /// Rebuilds the current tab only while FriendMain is active. Updates arriving while the
        /// panel is closed do no work, and OnOpen rebuilds the list when the panel next opens.
        /// </summary>
        public static void RefreshUi()
        {
            var scene = GetInstance();
            if (scene != null)
            {
                if (!scene.m_FriendMain.gameObject.activeSelf)
                {
                    return;
                }
                scene.ReloadUI();
            }
        }

        /// <summary>
        /// Creates the instance lazily; an instance created here has not been through Init.
        /// </summary>
        public static FriendsScene GetInstance()
        {
            if (m_instance == null)
            {
                m_instance = Create();
            }

            return m_instance;
        }

        /// <summary>
        /// Must run before any other instance method, because they all read the transforms found
        /// here. It also stores this instance in FriendsMrg's m_FriendsScene field.
        /// </summary>
        public void Init(Transform root)
        {
            FriendsMrg.GetInstance().m_FriendsScene = this;

            m_ParentRoot = root;
            m_FriendMain = m_ParentRoot.FindChild("FriendMain");
            m_FriendOPenBtn = m_ParentRoot.FindChild("friendsBtn");
            m_Input_search = m_FriendMain.FindChild("Input_search").GetComponent<InputField>();
            m_FriendOpenBtnTip = m_FriendOPenBtn.FindChild("point");
            m_OnlineRemind = m_ParentRoot.FindChild("OnlineRemind");
            // On a fresh instance isShowFriendMain is already false, so this call returns at once
            // and leaves FriendMain's active state as it was in the scene.
            SetHigtFriendsMainUi(false, false);

            m_TabButtons[0] = m_FriendMain.FindChild("Navigation_bar/Friendbtn").gameObject.GetComponent<Toggle>();
            m_TabButtons[1] = m_FriendMain.FindChild("Navigation_bar/Tuijianbtn").gameObject.GetComponent<Toggle>();
            m_TabButtons[2] = m_FriendMain.FindChild("Navigation_bar/Tembtn").gameObject.GetComponent<Toggle>();
            m_TabButtons[3] = m_FriendMain.FindChild("Navigation_bar/Teacherbtn").gameObject.GetComponent<Toggle>();
            m_TabButtonGroup = m_FriendMain.FindChild("Navigation_bar").gameObject.GetComponent<ToggleGroup>();

            m_TranView[0] = m_FriendMain.FindChild("Fm_obj");
            m_TranView[1] = m_FriendMain.FindChild("Rm_obj");
            m_TranView[2] = m_FriendMain.FindChild("Tm_obj");
            m_TranView[3] = m_FriendMain.FindChild("Teacher_obj");

            m_CellTempPanel = m_FriendMain.FindChild("Cellpanel");
            UiUtil.BtnAddOnClickListener(m_FriendMain, "FriendClose", OnClose);
            UiUtil.BtnAddOnClickListener(m_FriendMain, "Image", OnClose);

            // Copying i into index gives each lambda its own tab index. A captured i is shared by
            // every iteration of a for loop, so each listener would see its final value of 4.
            for (int i = 0; i < 4; i++)
            {
                int index = i;
                // Clearing the listeners first keeps a repeated Init from stacking duplicate tab
                // handlers.
                m_TabButtons[i].onValueChanged.RemoveAllListeners();
                // Every change of a toggle's value plays the ClickBox sound, including changes
                // made by the isOn loop in OnTabClick.
                m_TabButtons[i].onValueChanged.AddListener((isChecked) =>
                {
                    SoundPlayMgr.GetInstance().PlayEffect("ClickBox");
                    OnTabClick(index, isChecked);
                });
                UiUtil.ToggleTextUpdate(m_TabButtons[i], null);
            }

            UiUtil.BtnAddOnClickListener(m_ParentRoot, "friendsBtn", OnOpen);
                
            // Searches only on non-empty text; ending an edit with an empty field sends nothing.
            m_Input_search.onEndEdit.AddListener(str =>
            {
                if (!string.IsNullOrEmpty(str))
                {
                    FriendsMrg.GetInstance().SendSearchPlayer(str);
                }
            });
            // Both recommend buttons live under view 1, the Recommend view.
            UiUtil.BtnAddOnClickListener(m_TranView[1], "AllAdd_btn", OnClickAddRecommend);
            UiUtil.BtnAddOnClickListener(m_TranView[1], "Reload_rm", OnClick_RefreshRecommend);

            // Selects the Friend tab. Because m_OldFriendUI starts as All, this first call counts
            // as a tab change and builds the list, as long as All differs from the four tab
            // values.
            OnTabClick(0, true);
        }

        /// <summary>
        /// Hides the open button while UiUtil.IsForbidenSocialForNewbie returns true; otherwise
        /// OpenMgr decides its visibility. The online-count badge is refreshed in both cases.
        /// </summary>
        public void UpdateFriendBtn()
        {
            if (UiUtil.IsForbidenSocialForNewbie())
            {
                m_FriendOPenBtn.gameObject.SetActive(false);
            }
            else
            {
                m_FriendOPenBtn.gameObject.SetActive(OpenMgr.IsOpenedSubUI("friendsBtn"));
                // With false this only sets m_IsOpenFriendButtonAnimation, and only while the
                // panel is hidden; the red tip is left as it is.
                SetOpenFriendButtonAnimation(false);
            }

            ReloadFriendOpenBtnCount();
        }

        /// <summary>
        /// Destroys the rows of all four views, but returns at the first view that has no ScView
        /// child, leaving the views after it untouched.
        /// </summary>
        public void ClearAll()
        {
            for (int i = 0; i < 4; i++)
            {
                Transform contentTran = m_TranView[i].FindChild("ScView");
                if (contentTran == null)
                {
                    return;
                }

                Util.SafeDestroyObjectChildren(contentTran.FindChild("content"));
            }
        }

        /// <summary>
        /// 切换到临时id
        /// </summary>
        public void ChangeTemporaryToggle()
        {
            // Index 2 reaches the else branch of OnTabClick, which selects Temporary.
            OnTabClick(2, true);
        }

        /// <summary>
        /// The last tab that was actually built. OnTabClick compares against it so that selecting
        /// the same tab again skips the rebuild, and starting at All lets the first selection count
        /// as a change.
        /// </summary>
        private EFriendUI m_OldFriendUI = EFriendUI.All;

        public void OnTabClick(int index, bool isChecked)
        {
            // The text refresh runs for every call, including for a toggle that is being switched
            // off.
            UiUtil.ToggleTextUpdate(m_TabButtons[index], null);

            if (!isChecked)
            {
                return;
            }

            // Setting isOn raises onValueChanged on each toggle whose value changes. When this
            // method is called directly, the loop can re-enter OnTabClick through the listeners
            // from Init: the inner call for the target tab builds the view, and this outer call
            // then finds the tab unchanged.
            for (int i = 0; i < 4; i++)
            {
                m_TabButtons[i].isOn = (index == i);
            }

            string str = m_TabButtons[index].gameObject.name;

            if (index == 0)
            {
                m_EFriendUI = EFriendUI.Friend;
            }
            else if (index == 1)
            {
                m_EFriendUI = EFriendUI.Recommend;
            }
            else if (index == 3)
            {
                m_EFriendUI = EFriendUI.Teacher;
            }
            else
            {
                // Cleared before m_EFriendUI becomes Temporary, because ShowTemTip does nothing
                // while Temporary is current. In the other order the marker on the tab button
                // would never be hidden here.
                ShowTemTip(false);
                m_EFriendUI = EFriendUI.Temporary;
            }

            // Taken once the tab's view is known, so the animation runs on the tab being opened.
            Transform contentTran = GetCurrScrollViewContent();

           
            // A changed tab enables the content Animation and goes on to rebuild the list.
            // Selecting the current tab again disables the Animation and returns without
            // rebuilding.
            if (m_OldFriendUI != m_EFriendUI)
            {
                m_OldFriendUI = m_EFriendUI;
                if (contentTran)
                {
                    contentTran.GetComponent<Animation>().enabled = true;
                }
            }
            else
            {
                if (contentTran)
                {
                    contentTran.GetComponent<Animation>().enabled = false;
                }
                return;
            }
            // Only the selected view stays active. Its index is the enum's integer value, which
            // must match that view's position in m_TranView.
            for (int i = 0; i < 4; i++)
            {
                m_TranView[i].gameObject.SetActive(false);
            }
            m_TranView[(int)m_EFriendUI].gameObject.SetActive(true);

            ArrayList dataList = GetData();
            // Long lists are built with only the first six rows active, because isShowCount 5
            // keeps indices 0 to 5, and PlayAnimationBack switches on the rest when the socialcell
            // animation ends. For example, with 10 entries rows 0 to 5 show at once and rows 6 to
            // 9 appear when the animation finishes.
            if (dataList.Count > 6)
            {
                ReloadScoViewUI(m_TranView[(int)m_EFriendUI], dataList, 5);
                ReloadTitleText();
                if (null != contentTran)
                {
                    Util.PlayAnimation(contentTran, "socialcell",1f, PlayAnimationBack);
                }
            }
            else
            {
                // Lists of six or fewer are built in full. On the Recommend tab this path also
                // greys or enables the add-all button and asks for a fresh recommend list, subject
                // to the five-second cooldown.
                ReloadAllAddFriendBtn(true);
                ReloadUI();
            }
        }

        /// <summary>
        /// Callback for the socialcell animation started in OnTabClick. It activates every row of
        /// the current tab, revealing the rows ReloadScoViewUI left hidden, and it uses the tab
        /// that is current when the animation ends, not when it started.
        /// </summary>
        public void PlayAnimationBack()
        {
            Transform scorll_content = m_TranView[(int)m_EFriendUI].FindChild("ScView");
            if (scorll_content == null)
            {
                return;
            }
            Transform contentTran = scorll_content.FindChild("content");
            if (contentTran == null)
            {
                return;
            }
            for (int i = 0; i < contentTran.childCount; i++)
            {
                Transform cellTrans = contentTran.GetChild(i);
                if (cellTrans)
                {
                    cellTrans.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// 是否请求推荐列表
        /// </summary>
        /// <param name="isRequst">true : 请求</param>
        public void ReloadAllAddFriendBtn(bool isRequst)
        {
            // Does nothing outside the Recommend tab. The add-all button is greyed when FriendsMrg
            // holds no recommendations and restored when it holds at least one.
            if (m_EFriendUI == EFriendUI.Recommend)
            {
                if (FriendsMrg.GetInstance().GetRecommendList().Count > 0)
                {
                    UiUtil.SetImageGrayStyle(m_TranView[(int)m_EFriendUI].FindChild("AllAdd_btn").gameObject, false);
                }
                else
                {
                    UiUtil.SetImageGrayStyle(m_TranView[(int)m_EFriendUI].FindChild("AllAdd_btn").gameObject);
                }

                if (isRequst)
                {
                    OnClick_RefreshRecommend();
                }
            }
        }

        /// <summary>
        /// Rebuilds the current tab in full with every row active (isShowCount 0), reapplies the
        /// chat highlight to the newly cloned rows and recomputes the title.
        /// </summary>
        public void ReloadUI()
        {
            Transform currentTrans = m_TranView[(int)m_EFriendUI];
            if (currentTrans != null)
            {
                ReloadScoViewUI(currentTrans, GetData(), 0);
            }

            SetSelecedCellFlash();

            ReloadTitleText();
        }

        /// <summary>
        /// Counts the entries of FriendsMrg's m_FriendMap, read as DictionaryEntry values, that
        /// have the OK state and m_Online equal to 1. With three such friends the badge text
        /// becomes 3; at zero the badge is hidden.
        /// </summary>
        public void ReloadFriendOpenBtnCount()
        {
            if (m_FriendOPenBtn != null)
            {
                int count = 0;
                foreach (var p in FriendsMrg.GetInstance().m_FriendMap)
                {
                    var f = (Friend) ((DictionaryEntry) p).Value;
                    if (f.HasState((ushort)EFriendState.EFriendState_OK) && f.m_Online == 1)
                    {
                        count++;
                    }
                }

                var countBgTrans = m_FriendOPenBtn.FindChild("bg_count");

                if (count <= 0)
                {
                    if (countBgTrans)
                    {
                        countBgTrans.gameObject.SetActive(false);
                        return;
                    }
                }
                else
                {
                    if (countBgTrans)
                    {
                        countBgTrans.gameObject.SetActive(true);
                    }

                    var countTextTran = countBgTrans.FindChild("Text");
                    if (countTextTran)
                    {
                        countTextTran.GetComponent<Text>().text = "" + count;
                    }
                }
            }
        }

        public void SetPersonViewActive(bool isShow)
        {
            Transform personViewTran = GetShowPersonView();
            if (personViewTran != null)
            {
                personViewTran.gameObject.SetActive(isShow);
            }
        }

        /// <summary>
        /// PersonView is looked up under the panel root on every call rather than cached.
        /// </summary>
        public Transform GetShowPersonView()
        {
            return m_ParentRoot.FindChild("PersonView");
        }

        public bool IsShowPersonView()
        {
            Transform personViewTran = GetShowPersonView();
            return personViewTran != null && personViewTran.gameObject.activeSelf;
        }

        /// <summary>
        /// Uses activeInHierarchy, so FriendMain counts as hidden while a parent is inactive. The
        /// value stays true through the closing animation until OnFriendMainAnimFinished
        /// deactivates FriendMain.
        /// </summary>
        public bool IsShowFriendMain()
        {
            return m_FriendMain != null && m_FriendMain.gameObject.activeInHierarchy;
        }

        /// <summary>
        /// 重新列表界面
        /// </summary>
        /// <param name="trans"></param>
        public void ReloadScoViewUI(Transform trans, ArrayList arData, int isShowCount)
        {
            // Returns without touching the list when the view or its ScView child is missing.
            if (trans == null)
            {
                return;
            }
            Transform scorllview = trans.FindChild("ScView");
            if (scorllview == null)
            {
                return;
            }
            Transform contentTran = scorllview.FindChild("content");
            //清除所有子元素
            Util.SafeDestroyObjectChildren(contentTran);

            // By this point the old rows are already destroyed, so a missing template leaves the
            // list empty and the title unchanged.
            if (m_CellTempPanel == null)
            {
                return;
            }

            int onlineCount = 0;
            // Each entry is cast to Friend, so the list must hold only Friend objects. Rows are
            // cloned in list order, which sets their display order.
            for (int i = 0; i < arData.Count; i++)
            {
                Friend friend = (Friend)arData[i];
                Transform cell = UnityEngine.Object.Instantiate(m_CellTempPanel);
                // Rows are created active. With isShowCount 0 every row stays active; otherwise
                // each row whose index is greater than isShowCount is switched off below.
                cell.gameObject.SetActive(true);
                //超出显示个数隐藏，不隐藏则会异常
                if (isShowCount > 0 && i > isShowCount)
                {
                    cell.gameObject.SetActive(false);
                }
                // Parenting with worldPositionStays false keeps the template's local layout values
                // instead of preserving its world position.
                cell.SetParent(contentTran, false);

                UpdateScorllCell(cell, friend);

                // Only m_Online equal to 1 counts as online in the title.
                if (friend.m_Online == 1)
                {
                    onlineCount++;
                }
            }

            SetTileText(arData.Count, onlineCount);
        }

        /// <summary>
        /// The title reads '&lt;tab title&gt;: online/total'. For example, 12 friends with 4 online
        /// give the friend-list title followed by ': 4/12'; the Teacher tab's title text is empty,
        /// so it shows only ': 4/12'.
        /// </summary>
        private void SetTileText(int count, int onlineCount)
        {
            Transform trans = m_TranView[(int)m_EFriendUI];
            if (trans == null)
            {
                return;
            }

            //标题显示 在线人数/总人数
            Transform titleTran = trans.FindChild("title");
            if (titleTran)
            {
                titleTran.GetComponent<Text>().text = GetTitleText() + ": " + onlineCount + "/" + count;
            }
        }

        /// <summary>
        /// Recounts from GetData rather than from the rows, so the title follows FriendsMrg's
        /// current list even when the rows have not been rebuilt.
        /// </summary>
        public void ReloadTitleText()
        {
            int onlineCount = 0;
            ArrayList arData = GetData();
            for (int i = 0; i < arData.Count; i++)
            {
                if (((Friend)arData[i]).m_Online == 1)
                {
                    onlineCount++;
                }
            }

            SetTileText(arData.Count, onlineCount);
        }

        /// <summary>
        /// 当前页面的Content
        /// </summary>
        public Transform GetCurrScrollViewContent()
        {
            // Returns null when the current view or its ScView child is missing, and callers check
            // for that.
            Transform currentTrans = m_TranView[(int)m_EFriendUI];
            if (currentTrans == null)
            {
                return null;
            }
            Transform scorllview = currentTrans.FindChild("ScView");
            if (scorllview == null)
            {
                return null;
            }

            return scorllview.FindChild("content");
        }

        /// <summary>
        /// 当前页面的数据
        /// </summary>
        public ArrayList GetData()
        {
            // Any value without a case, such as All, falls through to a new empty list, so callers
            // can iterate the result without a null check.
            switch (m_EFriendUI)
            {
                case EFriendUI.Friend:
                    return FriendsMrg.GetInstance().GetFriendList();
                case EFriendUI.Temporary:
                    return FriendsMrg.GetInstance().GetTemporaryList(true);
                case EFriendUI.Recommend:
                    return FriendsMrg.GetInstance().GetRecommendList();
                case EFriendUI.Teacher:
                    return FriendsMrg.GetInstance().GetTeacherList();
            }
            return new ArrayList();
        }

        /// <summary>
        /// 获取当前界面名称
        /// </summary>
        public string GetTitleText()
        {
            // Teacher and any other value have no title and return an empty string.
            if (m_EFriendUI == EFriendUI.Friend)
                return Util.GetString("Friend_Nat_FriendList");
            else if (m_EFriendUI == EFriendUI.Recommend)
                return Util.GetString("Friend_Nat_Recommend");
            else if (m_EFriendUI == EFriendUI.Temporary)
                return Util.GetString("Friend_Nat_Temporary");
            return "";
        }

        /// <summary>
        /// 查看好友详情
        /// </summary>
        public void OnTouchDetail(Friend friend)
        {
            // Sends a packet with id 2310 that holds a ushort 1 and the friend's id, then opens
            // the detail window. The link type passed to PlayerDetailUi depends only on whether
            // the Teacher tab is current.
            var clientConnection = NetFramework.GetInstance().GetClientConnection();
            var packet = clientConnection.BeginWritePacket(2310);
            packet.Write((ushort)1);
            packet.Write(friend.m_Id);
            clientConnection.EndPacket();


            if (m_EFriendUI == EFriendUI.Teacher)
                PlayerDetailUi.Open(friend, ELinkUI.ELinkUI_Teacher);
            else
                PlayerDetailUi.Open(friend, ELinkUI.ELinkUI_Friend);
        }

        /// <summary>
        /// 光标选中
        /// </summary>
        public void OnTouchSendMessageWind(Friend friend)
        {
            // Closes any open chat person view and reopens it for this friend, then highlights
            // that friend's row in the current tab.
            LogUtil.Log("OnTouchSendMessageWind :" + friend.m_Name);
            ChatBox.GetInstance().ClosePersonView();
            ChatBox.GetInstance().OpenPersonView(friend.m_Name, friend.m_Id, friend.m_Icon, ELinkUI.ELinkUI_Friend);

            SetSelecedCellFlash(friend.m_Id);
        }

        /// <summary>
        /// 聊天界面悬浮框显示,切换页面也设置悬浮框
        /// </summary>
        public void SetSelecedCellFlash()
        {
            // Highlights only while the chat person view is open; otherwise the rows keep whatever
            // highlight state they already have.
            if (ChatBox.GetInstance().IsPresonViewRootActive())
            {
                SetSelecedCellFlash(ChatBox.GetInstance().m_curChatPersonID);
            }
        }

        /// <summary>
        /// 好友面板中指定人好友列表item 悬浮灯光
        /// </summary>
        /// <param name="uid"></param>
        public void SetSelecedCellFlash(ulong uid)
        {
            // UpdateScorllCell names each row by friend id, so comparing the name with the id
            // string finds the row to light. Every other row that has a cell_xz child is switched
            // off, and rows without cell_xz are skipped.
            Transform contentTran = GetCurrScrollViewContent();
            if (contentTran == null)
            {
                return;
            }
            for (int i = 0; i < contentTran.childCount; i++)
            {
                GameObject cell = contentTran.GetChild(i).gameObject;
                Transform im_flash = cell.transform.FindChild("cell_xz");
                if (im_flash)
                {
                    if (cell.name == "" + uid)
                    {
                        im_flash.gameObject.SetActive(true);
                    }
                    else
                    {
                        im_flash.gameObject.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// 添加所有推荐人
        /// </summary>
        public void OnClickAddRecommend()
        {
            // Only sends the request; the grey state of the add-all button is left to
            // ReloadAllAddFriendBtn.
            FriendsMrg.GetInstance().SendAddAllRecommend();
        }

        public void OnClick_RefreshRecommend()
        {
            // A second request within the five-second window shows a tip and sends nothing.
            if (!Is_RequestRecommend)
            {
                MessageBox.ShowUpTipString(Util.GetString("Friend_Tip_Recommend"));
                return;
            }

            Is_RequestRecommend = false;

            // The reload button is looked up under the current view and captured by the callback
            // below, so the same button is re-enabled even if the tab changes during the wait.
            Transform reloadTran = m_TranView[(int)m_EFriendUI].FindChild("Reload_rm");
            if (reloadTran)
            {
                UiUtil.SetImageGrayStyle(reloadTran.gameObject);
            }

            // The sequence waits five seconds, then clears the cooldown and restores the button.
            // The request itself is sent right after the sequence is set up, without waiting.
            var seq = DOTween.Sequence();
            seq.AppendInterval(5);
            seq.AppendCallback(() =>
            {
                Is_RequestRecommend = true;
                if (reloadTran)
                {
                    UiUtil.SetImageGrayStyle(reloadTran.gameObject, false);
                }
            });
            FriendsMrg.GetInstance().SendRecommend();
        }

        /// <summary>
        /// 每桢调用
        /// </summary>
        public void OnUpdate()
        {
            // Polls each frame and shows the oldest queued name while no reminder is showing.
            // SetOnlineRemid sets IsOnlineShow to false, so the next name waits until the current
            // reminder has faded and been removed.
            if (IsOnlineShow && onlineList.Count > 0)
            {
                SetOnlineRemid(onlineList[0].ToString());
            }
        }
        /// <summary>
        /// Null or empty names are rejected, so every queued entry is a non-empty string; the same
        /// name can be queued more than once.
        /// </summary>
        public void PushOnlineRemid(string friendName)
        {
            if (string.IsNullOrEmpty(friendName))
            {
                return;
            }
            onlineList.Add(friendName);
        }
        public void SetOnlineRemid(string friendName)
        {
            if (string.IsNullOrEmpty(friendName))
            {
                return;
            }

            // Both fades have duration 0 and reset the panel and its text to full opacity at once,
            // undoing the previous reminder's fade-out.
            if (m_OnlineRemind != null)
            {
                m_OnlineRemind.gameObject.SetActive(true);
                IsOnlineShow = false;
                var upOnlineRemindText = m_OnlineRemind.GetComponentInChildren<Text>();

                upOnlineRemindText.text = string.Format("{0}\n上线了", friendName);
                m_OnlineRemind.GetComponent<Image>().DOFade(1.0f, 0);
                upOnlineRemindText.DOFade(1.0f, 0);
                // Timeline for one reminder: it shows for five seconds, fades over two and is then
                // hidden. The name is removed and IsOnlineShow reset only at the end, about seven
                // seconds after it appeared. ArrayList.Remove drops only the first matching entry,
                // so a name queued twice is shown twice.
                Util.DelayCall(5, null, () =>
                {
                    UiUtil.SetChildrenFadeOut(m_OnlineRemind.gameObject, 2);
                    Util.DelayCall(2, null, () =>
                    {
                        m_OnlineRemind.gameObject.SetActive(false);
                        if (onlineList.Contains(friendName))
                        {
                            onlineList.Remove(friendName);
                        }
                        IsOnlineShow = true;
                    });
                });
            }
        }
        /// <summary>
        /// 刷新列表cell
        /// </summary>
        private void UpdateScorllCell(Transform cell, Friend friend)
        {
            // The row's name becomes the friend id; GetCurrSviewCellById and SetSelecedCellFlash
            // find rows by this name.
            cell.name = "" + friend.m_Id;
            Transform nameTran = cell.FindChild("name");
            Transform headObjTran = cell.FindChild("headobj");
            Transform bgTran = headObjTran.FindChild("headbg");
            Transform honorTran = headObjTran.FindChild("honor");
            Transform headTran = headObjTran.FindChild("playerIcon");
            Transform stateTran = cell.FindChild("state");
            Transform touchTran = cell.FindChild("touch");
            Transform btnDetailTran = cell.FindChild("lookbtn");

            if (nameTran != null)
            {
                UiUtil.ShowPlayerName(nameTran, friend.m_Name, friend.m_BlueLevel);
            }

            Transform teacherTran = cell.FindChild("teacher");
            // The badge shows only for friends with the Teacher or Student state, and Teacher
            // takes precedence. Otherwise student_img shows when the local player's teacher data
            // returns graduated-student info for this id, and student_img2 shows when it returns
            // null.
            if (friend.HasState((ushort)EFriendState.EFriendState_Teacher) || friend.HasState((ushort)EFriendState.EFriendState_Student))
            {
                teacherTran.gameObject.SetActive(true);

                Transform teacherImgTran = teacherTran.FindChild("teacher_img");
                Transform studentImgTran = teacherTran.FindChild("student_img");
                Transform graduatedImgTran = teacherTran.FindChild("student_img2");
                teacherImgTran.gameObject.SetActive(false);
                studentImgTran.gameObject.SetActive(false);
                graduatedImgTran.gameObject.SetActive(false);

                if (friend.HasState((ushort)EFriendState.EFriendState_Teacher))
                {
                    teacherImgTran.gameObject.SetActive(true);
                }
                else
                {
                    //已出师
                    if (Player.GetLocalPlayer().m_Teacher.GetGraduatedStudentInfo(friend.m_Id) != null)
                    {
                        studentImgTran.gameObject.SetActive(true);
                    }
                    else
                    {
                        graduatedImgTran.gameObject.SetActive(true);
                    }
                }
            }
            else
            {
                teacherTran.gameObject.SetActive(false);
            }

            HeadImageMgr.SetPlayerIcon(headTran, friend.m_Icon, friend.m_Sex);
            HeadImageMgr.Instance().SetXianJieIcon(honorTran, friend.m_LadderLvl, friend.m_LadderStar);

            SetOnlineColor(cell, friend);

            if (stateTran != null)
            {
                Text stateText = stateTran.GetComponent<Text>();
                if (stateText)
                {
                    stateText.text = GetStateTextString(friend);
                }
            }

            // Row clicks depend on tab and state. On the Temporary tab, a BeInvited entry hides
            // lookbtn and its touch area opens details; a teacher or student request hides lookbtn
            // and opens details with the teacher link, without the packet OnTouchDetail sends.
            // Everything else gets a detail button plus a touch area that opens chat.
            if (friend.HasState((ushort)EFriendState.EFriendState_BeInvited) && m_EFriendUI == EFriendUI.Temporary) //组队
            {
                btnDetailTran.gameObject.SetActive(false);
                BtnAddFriendCellClickListener(touchTran.gameObject, OnTouchDetail, friend);
            }
            else
            { //临时
                if ((friend.HasState((ushort)EFriendState.EFriendState_StudentReq) || friend.HasState((ushort)EFriendState.EFriendState_TeacherReq))
                    && m_EFriendUI == EFriendUI.Temporary)
                {
                    btnDetailTran.gameObject.SetActive(false);
                    BtnAddFriendCellClickListener(touchTran.gameObject, (f)=>{
                        PlayerDetailUi.Open(friend, ELinkUI.ELinkUI_Teacher);
                    }, friend);
                }
                else
                {
                    btnDetailTran.gameObject.SetActive(true);
                    BtnAddFriendCellClickListener(btnDetailTran.gameObject, OnTouchDetail, friend);
                    BtnAddFriendCellClickListener(touchTran.gameObject, OnTouchSendMessageWind, friend);
                }
            }

            SetHeadAnimation(headObjTran, friend);
        }

        /// <summary>
        /// 头像浮动
        /// </summary>
        /// <param name="headtran"></param>
        /// <param name="friend"></param>
        private void SetHeadAnimation(Transform headtran, Friend friend)
        {
            if (friend == null)
            {
                return;
            }

            // Rewinds any tween on the head object, which returns it to its start position and
            // stops a bounce left over from an earlier update of this row.
            headtran.DORewind(true);

            // No bounce for the friend whose chat view is already open, unless that friend has the
            // BeInvited state.
            if (IsShowPersonView())
            {
                UInt64 personPalyerID = ChatBox.GetInstance().m_curChatPersonID;
                if (friend.m_Id == personPalyerID && !friend.HasState((ushort)EFriendState.EFriendState_BeInvited))
                {
                    return;
                }
            }

            bool isHavaMessage = false;
            // On the Temporary tab, a new message, the BeInvited state or a teacher or student
            // request makes the head bounce; on the other tabs heads never bounce.
            if (headtran && m_EFriendUI == EFriendUI.Temporary)
            {
                if (friend.m_IsNewMessage || friend.HasState((ushort)EFriendState.EFriendState_BeInvited))
                {
                    isHavaMessage = true;
                }
            }

            if (headtran && m_EFriendUI == EFriendUI.Temporary)
            {
                if (friend.HasState((ushort)EFriendState.EFriendState_TeacherReq) || friend.HasState((ushort)EFriendState.EFriendState_StudentReq))
                {
                    isHavaMessage = true;
                }
            }
                

            if (isHavaMessage)
            {
                // Jumps 3 units along local x relative to the current position, with power 5 and
                // one jump per 0.5 s, looping back and forth until the next DORewind.
                headtran.DOLocalJump(new Vector3(3, 0, 0), 5, 1, 0.5f).SetRelative().SetLoops(-1, LoopType.Yoyo);
            }
        }

        public void SetOpenFriendButtonAnimation(bool active = true)
        {
            // Does nothing while the panel is shown or the button is missing. Past this check the
            // panel is known to be hidden, so active true always shows the red tip, and false only
            // sets the flag.
            if (IsShowFriendMain() || m_FriendOPenBtn == null)
            {
                return;
            }

            m_IsOpenFriendButtonAnimation = true;
            if (active)
            {
                if (!IsShowFriendMain())
                {
                    SetOpenFriendButtonTip(true);
                }
                else
                {
                    SetOpenFriendButtonTip(false);
                }
            }
        }

        /// <summary>
        /// 开启红色高亮提示
        /// </summary>
        public void SetOpenFriendButtonTip(bool isShow)
        {
            if (m_FriendOpenBtnTip == null)
            {
                return;
            }
            if (isShow)
            {
                m_FriendOpenBtnTip.gameObject.SetActive(true);
            }
            else
            {
                m_FriendOpenBtnTip.gameObject.SetActive(false);
            }
        }

        public void ShowTemTip(bool isShow)
        {
            // Does nothing while the Temporary tab is current, so the marker cannot change from
            // within that tab; OnTabClick clears it just before switching there.
            if (m_EFriendUI == EFriendUI.Temporary)
                return;
            Transform temporaryTran = m_FriendMain.FindChild("Navigation_bar/Tembtn");
            if (temporaryTran)
            {
                Transform temPoint = temporaryTran.FindChild("point");
                if (temPoint == null)
                {
                    return;
                }
                if (isShow)
                {
                    temPoint.gameObject.SetActive(true);
                }
                else
                {
                    temPoint.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// 更新普通状态Cell
        /// </summary>
        public static void UpDateFriendsCell(Friend friend)
        {
            // Updates the row only when the friend already has one in the current tab. Otherwise
            // nothing happens, unlike ReloadSingleCellUi, which can rebuild the list.
            FriendsScene scene = GetInstance();
            if (scene != null)
            {
                Transform cell = scene.GetCurrSviewCellById(scene.m_EFriendUI, friend.m_Id);
                if (cell != null)
                {
                    scene.UpdateScorllCell(cell, friend);
                }
            }
        }

        /// <summary>
        /// 更新单个Cell
        /// </summary>
        /// <param name="eui">如果cell对应的界面,与现在的界面不符则退出</param>
        /// <param name="friend"></param>
        /// <param name="isAddCell">没有cell是否自动刷新界面,处理添加新cell到界面上</param>
        /// <param name="cellPosIndex">cell位置,更新后移动指定的位置</param>
        public void ReloadSingleCellUi(EFriendUI eui, Friend friend, bool isAddCell, int cellPosIndex = -1)
        {
            // Drops requests for tabs other than the current one. An existing row can first be
            // moved to sibling index cellPosIndex, where 0 puts it at the top, and is then
            // refreshed. A missing row triggers a full ReloadUI only when isAddCell is true. The
            // title is recounted whenever the checks pass.
            if (friend == null)
            {
                return;
            }

            if (eui != m_EFriendUI)
            {
                return;
            }

            Transform cell = GetCurrSviewCellById(m_EFriendUI, friend.m_Id);
            if (cell != null)
            {
                if (cellPosIndex > -1)
                {
                    cell.SetSiblingIndex(cellPosIndex);
                    cell.gameObject.SetActive(false);
                    cell.gameObject.SetActive(true);
                }

                UpdateScorllCell(cell, friend);
            }
            else
            {
                if (isAddCell)
                {
                    ReloadUI();
                }
            }

            ReloadTitleText();
        }

        /// <summary>
        /// 重新加载指定的界面
        /// </summary>
        /// <param name="eui"></param>
        public void ReloadAppointSview(EFriendUI eui)
        {
            // Rebuilds only the current tab. On the Recommend tab the add-all button state is
            // refreshed first, without asking for a new list.
            if (eui != m_EFriendUI)
            {
                return;
            }

            if (eui == EFriendUI.Recommend)
            {
                ReloadAllAddFriendBtn(false);
            }
            ReloadUI();
        }

        /// <summary>
        /// 添加指定cell到当前界面
        /// </summary>
        private Transform AddSingleCellToSview(Friend friend, int cellPosIndex)
        {
            // Appends one row cloned from the template to the current tab, optionally at sibling
            // index cellPosIndex. Returns null when the view, ScView, content or template is
            // missing, and leaves the title as it is.
            var currentTran = m_TranView[(int)m_EFriendUI];

            if (currentTran == null)
            {
                return null;
            }
            Transform scorllviewTran = currentTran.FindChild("ScView");
            if (scorllviewTran == null)
            {
                return null;
            }
            Transform contentTran = scorllviewTran.FindChild("content");
            if (contentTran == null || m_CellTempPanel == null)
            {
                return null;
            }

            Transform cell = UnityEngine.Object.Instantiate(m_CellTempPanel);
            cell.gameObject.SetActive(true);
            cell.SetParent(contentTran, false);
            if (cellPosIndex > -1)
            {
                cell.SetSiblingIndex(cellPosIndex);
                cell.gameObject.SetActive(false);
                cell.gameObject.SetActive(true);
            }

            UpdateScorllCell(cell, friend);
            return cell;
        }

        public Transform GetCurrSviewCellById(EFriendUI efriendui, UInt64 uid)
        {
            Transform currentTran = m_TranView[(int)efriendui];
            if (currentTran == null)
            {
                return null;
            }
            Transform contentTran = currentTran.FindChild("ScView/content");
            if (contentTran == null)
            {
                return null;
            }

            // FindChild returns the first row with this name, so if a friend appears twice in a
            // list only the first row is ever found.
            return contentTran.FindChild("" + uid);
        }

        /// <summary>
        /// 设置item背景
        /// </summary>
        /// <param name="type">1:正常状态; 2:下线状态; 3:默认状态</param>
        public static void SetCellBgColor(Transform cell, int type)
        {
            // Both backgrounds are switched on first and each type then hides one: 1 keeps cellbg
            // white and hides cellbgex, 2 tints to 0.5 grey and hides cellbgex, and 3 hides cellbg
            // with the colour left white. Any other type keeps both backgrounds and white.
            Transform headTran = cell.FindChild("headobj/playerIcon/headbg/head");
            Transform honorTran = cell.FindChild("headobj/honor");
            Transform cellbgTran = cell.FindChild("cellbg");
            Transform cellbgexTran = cell.FindChild("cellbgex");
            if (cellbgTran != null)
            {
                cellbgTran.gameObject.SetActive(true);
            }
            if (cellbgexTran != null)
            {
                cellbgexTran.gameObject.SetActive(true);
            }

            Color color = new Color(1.0f, 1.0f, 1.0f);
            switch (type)
            {
                case 1:
                    color = new Color(1.0f, 1.0f, 1.0f);
                    if (cellbgexTran != null)
                    {
                        cellbgexTran.gameObject.SetActive(false);
                    }
                    break;
                case 2:
                    color = new Color(0.5f, 0.5f, 0.5f);
                    if (cellbgexTran != null)
                    {
                        cellbgexTran.gameObject.SetActive(false);
                    }
                    break;
                case 3:
                    if (cellbgTran != null)
                    {
                        cellbgTran.gameObject.SetActive(false);
                    }
                    break;
            }

            // DOColor with duration 0 applies the colour at once, and the head and honor images
            // get the same tint as the background.
            if (cellbgTran != null)
            {
                cellbgTran.GetComponent<Image>().DOColor(color, 0);
            }
            headTran.GetComponent<RawImage>().DOColor(color, 0);
            honorTran.GetComponent<Image>().DOColor(color, 0);

        }

        /// <summary>
        /// 设置在线状态
        /// </summary>
        private void SetOnlineColor(Transform cell, Friend friend)
        {
            // Temporary and Recommend entries without the OK state use type 3; with it they use
            // type 1 when m_Online is 1 and type 2 otherwise. On the other tabs only m_Online 0
            // counts as offline, and any other value is drawn as online.
            if (m_EFriendUI == EFriendUI.Temporary || m_EFriendUI == EFriendUI.Recommend)
            {
                if (!friend.HasState((ushort)EFriendState.EFriendState_OK))
                {
                    SetCellBgColor(cell, 3);
                }
                else
                {
                    if (friend.HasState((ushort)EFriendState.EFriendState_OK) && friend.m_Online == 1)
                    {
                        SetCellBgColor(cell, 1);
                    }
                    else
                    {
                        SetCellBgColor(cell, 2);
                    }
                }
            }
            else
            {
                if (friend.m_Online == 0)
                {
                    SetCellBgColor(cell, 2);
                }
                else
                {
                    SetCellBgColor(cell, 1);
                }
            }
        }

        /// <summary>
        /// 获取状态字符串
        /// </summary>
        private string GetStateTextString(Friend friend)
        {
            // States are checked in a fixed priority: teacher request, then student request (both
            // with fixed text), then BeInvited, then NO. Only when none of them is set does the
            // text depend on the tab and the online status.
            string strState = "";
            if (friend.HasState((ushort)EFriendState.EFriendState_TeacherReq))
            {
                strState = "请求拜师";
            }
            else if (friend.HasState((ushort)EFriendState.EFriendState_StudentReq))
            {
                strState = "请求收徒";
            }
            else if (friend.HasState((ushort)EFriendState.EFriendState_BeInvited))
            {
                strState = Util.GetString("Friend_State_BeInvited");
            }
            else if (friend.HasState((ushort)EFriendState.EFriendState_NO))
            {
                strState = Util.GetString("Friend_State_No");
            }
            else
            {
                // On the Temporary tab the text is the time since m_ReceiveTime, or empty when
                // that value is 0 or less.
                if (m_EFriendUI == EFriendUI.Temporary)
                {
                    if (friend.m_ReceiveTime > 0)
                    {
                        strState = Util.DateStringFromNow(Util.GetTime("" + friend.m_ReceiveTime));
                    }
                    else
                    {
                        strState = "";
                    }
                }
                else if (friend.m_Online == 0)
                {
                    // An offline friend without a logout time gets the current time written into
                    // m_LogoutTime. This changes the friend object, so later calls show the time
                    // since this first display.
                    if (friend.m_LogoutTime <= 0)
                    {
                        friend.m_LogoutTime = Util.GetNowTime();
                    }
                    strState = Util.DateStringFromNow(Util.GetTime("" + friend.m_LogoutTime));
                }
                else
                {
                    // Online friends show the string FriendsMrg builds from m_PlayerStatus.
                    strState = FriendsMrg.GetFriendStateString(friend.m_PlayerStatus);
                }
            }

            return strState;
        }

        /// <summary>
        /// 关闭界面
        /// </summary>
        public void OnClose()
        {
            // Sets UiMgr's s_SpecialProcessChat flag before the close animation starts. The person
            // view is hidden at once rather than after the animation.
            UiMgr.s_SpecialProcessChat = true;
            SetHigtFriendsMainUi(false, true);

            Transform personTran = m_ParentRoot.FindChild("PersonView");
            if (personTran != null && personTran.gameObject.activeSelf)
            {
                personTran.gameObject.SetActive(false);
            }
        }

        public bool ShowFriendUI()
        {
            // Reads the Image child that SetHigtFriendsMainUi switches, so it follows the last
            // requested show state at once, while IsShowFriendMain stays true until the closing
            // animation ends.
            return m_FriendMain.FindChild("Image").gameObject.activeInHierarchy;
        }

        /// <summary>
        /// The last animated show state. Only calls with animation update it, so a call without
        /// animation changes the Image child but not this flag.
        /// </summary>
        bool isShowFriendMain = false;
        void SetHigtFriendsMainUi(bool isShow, bool isAnima)
        {
            if (isShowFriendMain == isShow)
            {
                return;
            }
            // FriendMain is activated even when hiding so that displacement1 can play backwards on
            // it; OnFriendMainAnimFinished deactivates it afterwards.
            m_FriendMain.gameObject.SetActive(true);

            m_FriendMain.FindChild("Image").gameObject.SetActive(isShow);

            if (!isAnima)
            {
                return;
            }
            float dir = 1.0f;
            isShowFriendMain = true;
            if (!isShow)
            {
                isShowFriendMain = false;
                dir = -1.0f;
            }

            // dir 1 plays displacement1 forwards to open, and -1 plays it backwards to close.
            Util.PlayAnimation(m_FriendMain, "displacement1", dir, OnFriendMainAnimFinished);
        }

        public void OnFriendMainAnimFinished()
        {
            // Only the closing run deactivates the panel. It then notifies the main camera through
            // SendMessage with a JSON object whose fun is FriendScene_OnClose and whose arg is the
            // string 0.
            if (!isShowFriendMain)
            {
                m_FriendMain.gameObject.SetActive(false);

                JsonData data = new JsonData();
                data["fun"] = "FriendScene_OnClose";
                data["arg"] = "" + 0;
                MainMonoBehaviour.s_MainCamera.SendMessage(
                    "OnCallLuaFunWithArg", JsonMapper.ToJson(data));
            }
        }

        /// <summary>
        /// 是否有临时好友的消息
        /// </summary>
        public bool hasNewMessage()
        {
            // True as soon as any temporary entry has a new message, the BeInvited state or a
            // teacher or student request, the same states that make heads bounce on the Temporary
            // tab. An empty list gives false.
            ArrayList temporaryList = FriendsMrg.GetInstance().GetTemporaryList(true);
            for (int i = 0; i < temporaryList.Count; i++)
            {
                Friend friend = (Friend)temporaryList[i];
                if (friend.m_IsNewMessage)
                {
                    return true;
                }
                if (friend.HasState((ushort)EFriendState.EFriendState_BeInvited))
                {
                    return true;
                }
                if (friend.HasState((ushort)EFriendState.EFriendState_StudentReq) || friend.HasState((ushort)EFriendState.EFriendState_TeacherReq))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 打开界面
        /// </summary>
        public void OnOpen()
        {
            // The button flag and tip are handled while the panel is still hidden. The panel is
            // then shown and a tab chosen: Temporary when hasNewMessage finds something pending,
            // Friend otherwise.
            SetOpenFriendButtonAnimation(false);
            SetHigtFriendsMainUi(true, true);

            if (hasNewMessage())
            {
                OnTabClick(2, true);
            }
            else
            {
                OnTabClick(0, true);
            }

            ScrollTop();

            SetPersonViewActive(false);

            // Rebuilds even though OnTabClick may already have built the list, because OnTabClick
            // returns without rebuilding when the chosen tab is already current.
            ReloadUI();

            SetOpenFriendButtonTip(false);
            m_IsOpenFriendButtonAnimation = false;

            // Asks for recommendations directly, bypassing the five-second cooldown in
            // OnClick_RefreshRecommend.
            if (m_EFriendUI == EFriendUI.Recommend)
            {
                FriendsMrg.GetInstance().SendRecommend();
            }

            // Notifies the main camera through SendMessage with a JSON object whose fun is
            // FriendScene_OnOpen and whose arg is the string 0.
            JsonData data = new JsonData();
            data["fun"] = "FriendScene_OnOpen";
            data["arg"] = "" + 0;
            MainMonoBehaviour.s_MainCamera.SendMessage(
                "OnCallLuaFunWithArg", JsonMapper.ToJson(data));
        }

        /// <summary>
        /// 返回最上
        /// </summary>
        public void ScrollTop()
        {
            Transform content = GetCurrScrollViewContent();
            if (content != null)
            {
                // DOMoveY with duration 0 sets the content's world-space Y to 0 at once.
                content.DOMoveY(0, 0);
            }
        }

        /// <summary>
        /// Replaces every click listener on the button with one that calls hander with the captured
        /// friend, so refreshing a reused row never stacks handlers. A null object does nothing, a
        /// missing Button logs an error, and a null hander leaves the button with no listeners.
        /// </summary>
        public static void BtnAddFriendCellClickListener(GameObject btnObj, OnClickFriendCell hander, Friend friend)
        {
            if (btnObj != null)
            {
                Button btn = btnObj.GetComponent<Button>();
                if (btn == null)
                {
                    LogUtil.LogError("BtnAddOnClickListener can not find GetComponent<Button>");
                    return;
                }
                btn.onClick.RemoveAllListeners();
                if (null != hander)
                {
                    UiUtil.BtnAddOnClickListener(btn.gameObject, () =>
                    {
                        hander(friend);
                    }, true, false);
                }
            }
        }
    }
}
