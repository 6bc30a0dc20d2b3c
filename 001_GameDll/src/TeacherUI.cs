/*
 * Drives the teacher–student (mentorship) window: it finds the tab toggles and panels under the
 * "Root" child, then picks which tabs the local player may see from the teacher data on
 * Player.GetLocalPlayer().m_Teacher. Tab clicks rebuild either the "Myself" panel (own teacher or
 * student status, daily and graduation awards, editable notice and time) or the "RecommendList"
 * panel, which is filled with cells cloned from hidden templates. HiddenAllPanels runs before each
 * rebuild, so only one panel is visible at a time. User actions become network packets, sent
 * directly or through the teacher data object. Init must run before any other member, because all
 * of them rely on the transforms it caches.
 */
using GamePlugin;
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

namespace GameDll
{
    public class TeacherUI : UiBase
    {
        /// <summary>
        /// Parent of the content panels; set in Init, and every later lookup goes through it, so
        /// calling anything before Init throws.
        /// </summary>
        private Transform m_Panels;
        /// <summary>
        /// The three tab toggles, indexed by tab id: the ETeacherType.Teacher slot is the
        /// own-status tab, 1 is the recommended-teacher list and 2 is the recommended-student list.
        /// </summary>
        private Toggle[] m_TabButtons = new Toggle[3];

        private Int32[] m_RecommendTimes = new Int32[2];
        public TeacherUI() : base() { }
        static public TeacherUI Create(EUiTag tag, UiOpenOptionAndStyle style) { return new TeacherUI(); }
        /// <summary>
        /// Returns the base object's "Root" child when it exists, otherwise the base object itself,
        /// and null only when the base object is null. Init resolves every path from here, so they
        /// are relative to "Root" when it is present.
        /// </summary>
        public GameObject GetObject()
        {
            GameObject obj = base.GetObject();
            if (obj == null)
                return null;

            Transform objtr = obj.transform.FindChild("Root");
            if (objtr == null)
                return obj;

            return objtr.gameObject;
        }
        public override void Init()
        {
            GameObject obj = GetObject();
            var objtr = obj.transform;
            m_Panels = objtr.FindChild("Panels");
            m_TabButtons[(int)ETeacherType.Teacher] = obj.transform.FindChild("Panel_Tabs/Myself").gameObject.GetComponent<Toggle>();
            m_TabButtons[1] = obj.transform.FindChild("Panel_Tabs/RecommendTeacher").gameObject.GetComponent<Toggle>();
            m_TabButtons[2] = obj.transform.FindChild("Panel_Tabs/RecommendStudent").gameObject.GetComponent<Toggle>();
            for (int i = 0; i < m_TabButtons.Length; i++)
            {
                if (m_TabButtons[i] != null)
                {
                    // The copy is needed because a for loop shares a single variable across
                    // iterations; a lambda that captured i would see 3 after the loop and index
                    // past the tabs.
                    Int32 tabIndex = (Int32)i;
                    // Clearing first keeps repeated Init calls from stacking duplicate handlers on
                    // the same toggle.
                    m_TabButtons[i].onValueChanged.RemoveAllListeners();
                    m_TabButtons[i].onValueChanged.AddListener((isChecked) =>
                    {
                        // Toggles also fire when they switch off, so only the newly checked tab
                        // triggers a rebuild.
                        if (isChecked)
                            OnTabClick(tabIndex, isChecked);
                    });
                }
            }
            UiUtil.BtnAddOnClickListener(objtr, "Btn_Close", OnClose, true, true);
            var tog_JoinRecommend = objtr.FindChild("Panels/Myself/Teacher/Toggle_InRecommend").GetComponent<Toggle>();
            // Listeners are removed before isOn is set, so loading the stored setting does not
            // echo a ModifyOneSetting call back; the listener is attached only afterwards.
            tog_JoinRecommend.onValueChanged.RemoveAllListeners();
            tog_JoinRecommend.isOn = Player.GetLocalPlayer().HasSetting(EPlayerSetFlag.InRecommendTeacher);
            tog_JoinRecommend.onValueChanged.AddListener((isChecked) => { Player.GetLocalPlayer().ModifyOneSetting(EPlayerSetFlag.InRecommendTeacher, isChecked); });

            var helpbtn = objtr.FindChild("Help");
            if (helpbtn != null)
            {
                UiUtil.BtnAddOnClickListener(helpbtn.gameObject, () =>
                {
                    UiMgr.GetInstance().OpenUi(EUiTag.Help, UiOpenOptionAndStyle.OPEN_FULL_SCENE_WITH_ARG(EHelpOpenTag.ETeacher, ELayerTag.UnTaged));
                });
            }

            UpdateUI();
        }


        /// <summary>
        /// Chooses the visible tabs from the teacher state and opens the right one. With the
        /// default -1 it always rebuilds; with a valid tab id it does nothing unless that tab is
        /// both checked and active in the hierarchy.
        /// </summary>
        public void UpdateUI(int tabId = -1)
        {
            if (tabId >= 0 && tabId < m_TabButtons.Length)
            {
                if (!m_TabButtons[tabId].isOn || !m_TabButtons[tabId].gameObject.activeInHierarchy)
                    return;
            }

            var tdata = Player.GetLocalPlayer().m_Teacher;

            // The branches are checked in order, so a player who needs a teacher recommendation
            // gets only the teacher list, even if a later condition would also hold.
            if (tdata.NeedRecommendTeacher())
            {
                m_TabButtons[(int)ETeacherType.Teacher].gameObject.SetActive(false);
                m_TabButtons[1].gameObject.SetActive(true);
                m_TabButtons[2].gameObject.SetActive(false);
                // Setting isOn can already run OnTabClick through the tab listener when the value
                // changes; the explicit call that follows makes sure the panel is rebuilt even
                // when the toggle was already on.
                m_TabButtons[1].isOn = true;
                OnTabClick(1, true);
            }
            else if (tdata.IsStudent())
            {
                m_TabButtons[(int)ETeacherType.Teacher].gameObject.SetActive(true);
                m_TabButtons[1].gameObject.SetActive(false);
                m_TabButtons[2].gameObject.SetActive(false);
                m_TabButtons[(int)ETeacherType.Teacher].isOn = true;
                OnTabClick((int)ETeacherType.Teacher, true);
            }
            else if (tdata.ReachTeacher())
            {
                m_TabButtons[(int)ETeacherType.Teacher].gameObject.SetActive(true);
                m_TabButtons[1].gameObject.SetActive(false);
                m_TabButtons[2].gameObject.SetActive(true);
                m_TabButtons[(int)ETeacherType.Teacher].isOn = true;
                OnTabClick((int)ETeacherType.Teacher, true);
            }
            else
            {
                // No state matched, so every panel is hidden and an error is logged instead of
                // showing a half-built view.
                HiddenAllPanels();
                LogUtil.LogError("师徒数据异常！！");
            }
        }

        /// <summary>
        /// Deactivates every child of m_Panels, then looks up "Myself" and "RecommendList" by name,
        /// so both children must exist or this throws.
        /// </summary>
        public void HiddenAllPanels()
        {
            for (int i = 0; i < m_Panels.childCount; i++)
            {
                var obj = m_Panels.GetChild(i);
                if (!!obj)
                    obj.gameObject.SetActive(false);
            }
            var panelMysel = m_Panels.FindChild("Myself");
            var panelRecommend = m_Panels.FindChild("RecommendList");
            panelMysel.gameObject.SetActive(false);
            panelRecommend.gameObject.SetActive(false);
        }

        /// <summary>
        /// Plays the click sound and routes the tab id to a builder, always with isRefresh false,
        /// which makes the recommend lists send a fresh request.
        /// </summary>
        public void OnTabClick(int index, bool isChecked)
        {
            if (!isChecked)
                return;

            SoundPlayMgr.GetInstance().PlayEffect("ClickBox");


            if (index == (int)ETeacherType.Teacher)
            {
                var type = ETeacherType.Teacher;
                // The own-status tab has one toggle for both roles; a student gets the student
                // view of it instead of the teacher view.
                if (Player.GetLocalPlayer().m_Teacher.IsStudent())
                    type = ETeacherType.Student;
                UpdateMySelf(type, false);
            }
            else if (index == 1)
            {
                UpdateRecommendList(ETeacherType.Teacher, false);
            }
            else if (index == 2)
            {
                UpdateRecommendList(ETeacherType.Student, false);
            }
        }

        /// <summary>
        /// Greys the refresh button while the recommendation cooldown for this type is active.
        /// Ungreying is scheduled through Util.DelayCall(10, ...) without checking the cooldown
        /// again, and the null check skips the call when the Unity object has already been
        /// destroyed.
        /// </summary>
        public void UpdateRecommondButtonGray(GameObject obj, ETeacherType type)
        {

            if (!Player.GetLocalPlayer().m_Teacher.IsRecommentInCD(type))
            {
                UiUtil.SetImageGrayStyle(obj, false);
            }
            else
            {

                UiUtil.SetImageGrayStyle(obj);
                Util.DelayCall(10, null, () =>
                {
                    if (obj != null)
                        UiUtil.SetImageGrayStyle(obj, false);
                });
            }

        }
        //type：筛选师傅还是学徒
        public void UpdateRecommendList(ETeacherType type, bool isRefresh)
        {
            if (isRefresh)
            {
                // When isRefresh is true, the refresh is dropped if its tab is visible but not the
                // checked one, so data arriving in the background does not take over the current
                // view.
                if (type == ETeacherType.Student && !m_TabButtons[2].isOn && m_TabButtons[2].gameObject.activeInHierarchy)
                    return;
                else if (type == ETeacherType.Teacher && !m_TabButtons[1].isOn && m_TabButtons[2].gameObject.activeInHierarchy)
                    return;
            }

            HiddenAllPanels();

            var panel = m_Panels.FindChild("RecommendList");
            panel.gameObject.SetActive(true);
            var scrollView = panel.FindChild("Players/Viewport");
            var TeacherCell = panel.FindChild("CellTeacher");
            var StudentCell = panel.FindChild("CellStudent");
            StudentCell.gameObject.SetActive(false);
            TeacherCell.gameObject.SetActive(false);

            // The list is read before any request is sent, so this build shows the cached data for
            // the type rather than the reply to the request below.
            var listData = Player.GetLocalPlayer().m_Teacher.m_RecommendList[(Int32)type];

            if (!isRefresh)
            {
                Player.GetLocalPlayer().m_Teacher.SendRecommentRequest(type);
            }

            // Old cells are destroyed before new ones are added, so repeated builds do not pile up
            // entries.
            Util.SafeDestroyObjectChildren(scrollView);
            for (int i = 0; i < listData.Count; i++)
            {
                var Go = CreateNewCell(listData[i], type);
                Go.SetParent(scrollView, false);
            }


            // The first-award marker belongs to the teacher list only.
            panel.FindChild("firstAward").gameObject.SetActive(type == ETeacherType.Teacher);
            var Refresh = panel.FindChild("Button_Refresh");
            UpdateRecommondButtonGray(Refresh.gameObject, type);




            //刷新
            UiUtil.BtnAddOnClickListener(Refresh.gameObject, () =>
            {
                if (!Player.GetLocalPlayer().m_Teacher.IsRecommentInCD(type))
                {
                    Player.GetLocalPlayer().m_Teacher.SendRecommentRequest(type);
                    UpdateRecommondButtonGray(Refresh.gameObject, type);
                }


            });
        }

        /// <summary>
        /// Clones the hidden teacher or student template, activates the clone and attaches
        /// playerInfo through a DataComponent. The clone is returned without a parent, so the
        /// caller must attach it. With hasReq false the action button stays hidden and no click
        /// handlers are wired.
        /// </summary>
        private Transform CreateNewCell(Friend playerInfo, ETeacherType type, bool hasReq = true)
        {
            var panel = m_Panels.FindChild("RecommendList");
            Transform cell;

            if (type == ETeacherType.Teacher)
                cell = panel.FindChild("CellTeacher");
            else
                cell = panel.FindChild("CellStudent");

            Transform player = GameObject.Instantiate(cell);
            player.gameObject.SetActive(true);
            var com = player.gameObject.AddComponent<DataComponent>();
            com.SetObject(playerInfo);

            UiUtil.ShowPlayerName(player.FindChild("Text_Name"), playerInfo.m_Name, (Int32)playerInfo.m_BlueLevel);

            if (type == ETeacherType.Teacher)
            {
                // An empty time or description falls back to fixed placeholder text, so the cell
                // never shows blank fields.
                string time = playerInfo.m_TimeStr == "" ? "未知" : playerInfo.m_TimeStr;

                UiUtil.SetText(player, "Text_Time", time);
                string desc = playerInfo.m_DescStr == "" ? "这个家伙很懒,什么也没有留下." : playerInfo.m_DescStr;
                UiUtil.SetText(player, "Text_Desc", desc);
                // 最高梯队
                UiUtil.SetText(player, "Text_MaxLadder", Util.GetString("LadderLvl_" + playerInfo.m_MaxLadderLvl));
                HeadImageMgr.Instance().SetXianJieIcon(player.FindChild("Image_MaxLv"), playerInfo.m_MaxLadderLvl);

            }
            else
            {
                // Student cells show activity, total ladder wins with a unit suffix, and account
                // creation time relative to now, in place of the teacher's time and description.
                UiUtil.SetText(player, "Text_Huoyue", playerInfo.GetPlayerFrequency());
                UiUtil.SetText(player, "Text_Desc", string.Format("{0}场", playerInfo.m_TotalLadderWinCount));
                UiUtil.SetText(player, "Text_Time", Util.DateStringFromNow(Util.GetTime(playerInfo.m_CreateTime.ToString())));
            }


            HeadImageMgr.SetPlayerIcon(player.FindChild("PlayerIcon"), playerInfo.m_Icon, playerInfo.m_Sex, false);


            HeadImageMgr.Instance().SetXianJieIcon(player.FindChild("Image_Lvl"), playerInfo.m_LadderLvl, playerInfo.m_LadderStar);

            var Detail = player.FindChild("Detail").gameObject;
            var Button = player.FindChild("Button");
            // The button starts hidden so that cells built with hasReq false, such as the player's
            // own teacher in the student view, offer no request action.
            Button.gameObject.SetActive(false);

            if (hasReq)
            {
                Button.gameObject.SetActive(true);
                //拜师,学生给师傅发申请
                if (type == ETeacherType.Teacher)
                {



                    UiUtil.BtnAddOnClickListenerParameter(player, "Button", (obj) =>
                    {
                        OnApprentice(playerInfo);
                    }, true, true);

                    UiUtil.BtnAddOnClickListenerParameter(Detail, (obj) =>
                    {
                        // The InOtherUi state is added to the player before the detail window
                        // opens, for this entry point as for the student branch.
                        playerInfo.AddState((UInt32)EPlayerState.InOtherUi);
                        PlayerDetailUi.Open(playerInfo, ELinkUI.ELinkUI_Teacher);

                    });
                }
                //收徒,师傅给学生发申请
                else
                {
                    UiUtil.BtnAddOnClickListenerParameter(player, "Button", (obj) =>
                    {
                        OnAddStudent(playerInfo);
                    }, true, true);
                    UiUtil.BtnAddOnClickListenerParameter(Detail, (obj) =>
                    {
                        playerInfo.AddState((UInt32)EPlayerState.InOtherUi);
                        PlayerDetailUi.Open(playerInfo, ELinkUI.ELinkUI_Teacher);

                    });
                }
            }
            return player;
        }

        /// <summary>
        /// Closes the window by its tag and then clears the recommendation list kept in the teacher
        /// data.
        /// </summary>
        public void OnClose()
        {
            UiMgr.GetInstance().CloseUi(base.m_UiTag);
            // 推荐师傅界面关闭
            Player.GetLocalPlayer().m_Teacher.ClearBeforeRecommendList();
        }


        /// <summary>
        /// Shows a confirm box; only on confirm does it write packet 2329 carrying the target
        /// player's id and show a tip. Cancel has no callback, so it just closes the box.
        /// </summary>
        static public void OnApprentice(PlayerInfo playerInfo)
        {
            MessageBox.Show(new MessageBoxArg(
                "拜师",
                string.Format(Util.GetString("TeacherOnApprentice"), playerInfo.m_Name),
                "确定",
                (s) =>
                {
                    ClientConnection Connection = NetFramework.GetInstance().GetClientConnection();
                    Connection.BeginWritePacket(2329).Write(playerInfo.m_Id);
                    Connection.EndPacket();

                    MessageBox.ShowUpTipString(string.Format(Util.GetString("TeacherOnApprentice1"), playerInfo.m_Name));

                },
                "取消",

                null
                ));
        }

        /// <summary>
        /// Same confirm flow as OnApprentice, but the request goes out through the teacher data
        /// object instead of a packet written here.
        /// </summary>
        static public void OnAddStudent(PlayerInfo playerInfo)
        {
            MessageBox.Show(new MessageBoxArg(
                "收徒",
                string.Format(Util.GetString("TeacherOnAddStudent"), playerInfo.m_Name),
                "确定",
                (s) =>
                {
                    Player.GetLocalPlayer().m_Teacher.SendApprenticeStudentRequest(playerInfo.m_Id);
                    MessageBox.ShowUpTipString(string.Format(Util.GetString("TeacherOnAddStudent1"), playerInfo.m_Name));

                },
                "取消",
                null
                ));
        }




        /// <summary>
        /// Rebuilds the "Myself" panel for the given role; all three sub-panels start hidden and
        /// only the matching ones are switched back on.
        /// </summary>
        public void UpdateMySelf(ETeacherType type, bool isRefresh)
        {
            HiddenAllPanels();

            var tdata = Player.GetLocalPlayer().m_Teacher;

            var panel = m_Panels.FindChild("Myself");
            panel.gameObject.SetActive(true);
            var panelGraduate = panel.FindChild("GraduateTip");
            var panelTeacher = panel.FindChild("Teacher");
            var panelStudent = panel.FindChild("Student");
            panelTeacher.gameObject.SetActive(false);
            panelStudent.gameObject.SetActive(false);

            panelGraduate.gameObject.SetActive(false);

            // The graduation prompt appears only for a student who already meets the graduation
            // condition; clicking it just sends the request.
            if (tdata.IsStudent() && tdata.ReachGraduatedCondition())
            {
                panelGraduate.gameObject.SetActive(true);

                UiUtil.BtnAddOnClickListener(panelGraduate.gameObject, () =>
                {
                    tdata.SendGraduateRequest();
                });

            }

            if (type == ETeacherType.Teacher)
            {
                panelTeacher.gameObject.SetActive(true);

                SetTeacherDesc(panelTeacher, "Notice");
                SetTeacherDesc(panelTeacher, "Time");
                //处理status和award panel
                UiUtil.SetText(panelTeacher, "status/ct1", (tdata.m_StudentMap.Count + "/" + ValueConfigs.GetInstance().m_StudentsLimited));
                UiUtil.SetText(panelTeacher, "status/ct2", (tdata.m_GraduatedStudentMap.Count + ""));
                UiUtil.SetText(panelTeacher, "status/ct3", (tdata.m_InvitePlayCount + "次"));
                UiUtil.SetText(panelTeacher, "status/ct4", (tdata.m_WatchPlayCount + "次"));
                panelTeacher.FindChild("award/point").gameObject.SetActive(tdata.HasRedpointTipInTeacherPanel());

                UiUtil.BtnAddOnClickListener(panelTeacher, "award", () =>
                {
                    OpenTeacherAward();
                });

                UpdateTodayAward(type, panelTeacher);


                //== 如果领奖面板已打开，刷新其内容。
                if ((panelTeacher.FindChild("PanelAward")).gameObject.activeInHierarchy) {
                    OpenTeacherAward();
                }

                // At most one graduation notice is shown per rebuild. Its callback clears that
                // student's flag and calls UpdateUI, which rebuilds the panel, so any other
                // student GetGraduationTipStudent returns then gets its own notice.
                StudentInfo tipStudent = tdata.GetGraduationTipStudent();
                if (tipStudent != null)
                {
                    MessageBox.Show(new MessageBoxArg("徒弟出师", tipStudent.m_Name + "已顺利出师，今后将成为独当一面的五行师。", "", null, "", 
                        (object a) => 
                        {
                            tipStudent.m_HasGraduationTip = false;
                            UpdateUI();
                        }
                        ));
                }

            }
            else
            {
                panelStudent.gameObject.SetActive(true);
                var root = panelStudent.FindChild("master");

                // The teacher cell is rebuilt on every call, so the old one is destroyed first.
                Util.SafeDestroyObjectChildren(root);

                Transform TheBase = CreateNewCell(tdata.m_MyTeacherInfo, ETeacherType.Teacher, false);
                TheBase.localPosition = new Vector3(0, 0, 0);
                TheBase.localScale = new Vector3(1, 1, 1);
                // With worldPositionStays false, the local position and scale set above are kept
                // after parenting.
                TheBase.SetParent(root, false);

                // Ladder wins against the graduation target: 4 wins of 10 reads "(4/10)" in red,
                // and the finish mark appears only once wins reach the target.
                UiUtil.SetText(panelStudent, "status/ct1", "(" + tdata.m_LadderWinCount + "/" + ValueConfigs.GetInstance().m_GraduatedWinCount + ")");
                var IsTrue = tdata.m_LadderWinCount >= ValueConfigs.GetInstance().m_GraduatedWinCount;
                var Color = IsTrue ? MyColor.green : MyColor.red;

                UiUtil.SetTextColor(panelStudent.FindChild("status/ct1"), Color);
                panelStudent.FindChild("status/ct1/finish").gameObject.SetActive(IsTrue);
                // The text shows the current ladder level, but its colour and finish mark below
                // depend on the maximum ladder level reached; the ?? turns a missing string into
                // empty text.
                UiUtil.SetText(panelStudent, "status/ct2", Util.GetString("LadderLvl_" + Player.GetLocalPlayer().GetLadderLvl()) ?? "");

                IsTrue = Player.GetLocalPlayer().GetMaxLadderLvl() >= ValueConfigs.GetInstance().m_GraduatedLadderLvl;
                Color = IsTrue ? MyColor.green : MyColor.red;

                UiUtil.SetTextColor(panelStudent.FindChild("status/ct2"), Color);
                UiUtil.SetTextColor(panelStudent.FindChild("status/ct2Title"), Color);

                panelStudent.FindChild("status/ct2/finish").gameObject.SetActive(IsTrue);




                HeadImageMgr.Instance().SetXianJieIcon(panelStudent.FindChild("status/ct2/xj"), Player.GetLocalPlayer().GetLadderLvl(), Player.GetLocalPlayer().GetLadderStar());

                //断绝关系
                UiUtil.BtnAddOnClickListener(panelStudent, "Leave", () =>
                {
                    tdata.SendLeaveTeacherSelect();
                });

                UpdateTodayAward(type, panelStudent);
            }
        }

        //领取教学奖励
        public void UpdateTodayAward(ETeacherType type, Transform parent)
        {
            EPlayerFlag flag = EPlayerFlag.TodayTeacherReward;
            if (type == ETeacherType.Student)
                flag = EPlayerFlag.TodayStudentReward;
            var get = parent.FindChild("today/get");
            var hasget = parent.FindChild("today/hasget");
            // Both states start hidden, so only the branch taken below decides which one is
            // visible.
            get.gameObject.SetActive(false);
            hasget.gameObject.SetActive(false);

            if (Player.GetLocalPlayer().HasFlag((UInt32)flag))
            {
                hasget.gameObject.SetActive(true);

                return;
            }
            get.gameObject.SetActive(true);
            get.FindChild("point").gameObject.SetActive(true);



            //教学奖励
            if (type == ETeacherType.Teacher && Player.GetLocalPlayer().m_Teacher.m_StudentMap.Count <= 0)
            {

                UiUtil.SetImageGrayStyle(get.gameObject, true, false);
                get.FindChild("point").gameObject.SetActive(false);
                UiUtil.BtnAddOnClickListener(get.gameObject, () =>
                {
                    MessageBox.ShowUpTipString(Util.GetString("TeacherTodayAwardTip"));
                }, true, true);

                return;

            }




            UiUtil.BtnAddOnClickListener(get.gameObject, () =>
            {
                ClientConnection Connection = NetFramework.GetInstance().GetClientConnection();
                Connection.BeginWritePacket(794).Write((type == ETeacherType.Student) ? 0u : 1u);
                Connection.EndPacket();
            });
        }


        /// <summary>
        /// Wires one editable text block ("Notice" or "Time") under the parent and does nothing if
        /// the block is missing. The field starts read-only with the stored text, and the Edit
        /// button unlocks it.
        /// </summary>
        public void SetTeacherDesc(Transform tranParen, String name)
        {
            var tran = tranParen.FindChild(name);
            if (tran == null)
                return;

            var tdata = Player.GetLocalPlayer().m_Teacher;

            var inputTextTran = tran.FindChild("InputField");
            UiUtil.BtnAddOnClickListener(tran.FindChild("Edit").gameObject, () =>
            {
                var input = inputTextTran.GetComponent<InputField>();
                if (!!input)
                    input.interactable = true;
            });

            if (!!inputTextTran)
            {
                var inputText = inputTextTran.GetComponent<InputField>();
                if (!!inputText)
                {
                    var desc = tdata.m_DescStr;
                    if (name == "Time")
                        desc = tdata.m_TimeStr;
                    inputText.text = desc;
                    inputText.interactable = false;
                    inputText.onEndEdit.RemoveAllListeners();
                    inputText.onEndEdit.AddListener((str) =>
                    {
                        // The relock is scheduled 0.1 seconds later, before validation, so the
                        // field locks again even when the text is rejected. Rejected text stays in
                        // the field but is neither stored nor sent.
                        Sequence seq = DOTween.Sequence();
                        seq.AppendInterval(0.1f);
                        seq.AppendCallback(() =>
                        {
                            inputText.interactable = false;
                        });

                        if (Util.HasNotSupportString(str))
                        {
                            MessageBox.ShowNormalTip(Util.GetString("Prompt"), "修改失败:含有系统不支持的字符");
                            return;
                        }
                        // The local notice or time is stored only after the support check passes.
                        if (name == "Notice")
                            tdata.m_DescStr = str;
                        else
                            tdata.m_TimeStr = str;
                        ClientConnection Connection = NetFramework.GetInstance().GetClientConnection();
                        // Notice and time always travel together in one packet, so editing one
                        // resends the other as it is stored.
                        var packet = Connection.BeginWritePacket(2352);
                        packet.Write(tdata.m_DescStr);
                        packet.Write(tdata.m_TimeStr);
                        Connection.EndPacket();

                        LogUtil.Log("Send C2W_TeacherDeclare " + tdata.m_DescStr + "  |  " + tdata.m_TimeStr);
                    });
                }
            }

        }



        /// <summary>
        /// Opens and fills the teacher award sub-panel. Claimable packs enable a button sending
        /// packet 794 with 2; otherwise the button is greyed and its red point hidden.
        /// </summary>
        public void OpenTeacherAward()
        {
            var tdata = Player.GetLocalPlayer().m_Teacher;


            var panelTeacher = m_Panels.FindChild("Myself/Teacher");
            var awardp = panelTeacher.FindChild("PanelAward");
            awardp.gameObject.SetActive(true);

            UiUtil.BtnAddOnClickListener(awardp, "Close", () =>
            {
                awardp.gameObject.SetActive(false);
            });

            int waitGetPackNum = tdata.CanGetTeacherAwardPackNum();
            if (waitGetPackNum > 0)
            {
                awardp.FindChild("lingqu/point").gameObject.SetActive(true);
                UiUtil.SetImageGrayStyle(awardp.FindChild("lingqu").gameObject, false);
                UiUtil.BtnAddOnClickListener(awardp, "lingqu", () =>
                {
                    ClientConnection Connection = NetFramework.GetInstance().GetClientConnection();
                    Connection.BeginWritePacket(794).Write(2u);
                    Connection.EndPacket();
                });
            }
            else
            {
                awardp.FindChild("lingqu/point").gameObject.SetActive(false);
                UiUtil.SetImageGrayStyle(awardp.FindChild("lingqu").gameObject, true);
            }
            
            // The pack count is prefixed with "X", so 3 packs read "X3".
            UiUtil.SetText(awardp, "count", "X" + waitGetPackNum);

            UiUtil.SetText(awardp, "awdprogress", "(" + tdata.m_GraduatedStudentMap.Count + "/" + tdata.m_NextAwardStudentsNum + ")");
            UiUtil.SetText(awardp, "jinianprogress", "(" + tdata.m_JinianCardFenzi + "/" + tdata.m_JinianCardFenmu + ")");
            
            var awdpct = tdata.GetTeacherAwdJinianPct();
            var thebackImgTran = awardp.FindChild("bg_awd") as RectTransform;
            var thebackImgPctTran = awardp.FindChild("bg_awd/cur") as RectTransform;

            // The bar width is the percentage times the background width, held between 50 and the
            // full width: with a 400 background, 0.3 gives 120, 0.05 gives 20 and is raised to 50,
            // and 1.5 gives 600 and is cut to 400.
            var width = awdpct * thebackImgTran.sizeDelta.x;
            if(width > thebackImgTran.sizeDelta.x)
            {
                width = thebackImgTran.sizeDelta.x;
            }

            if(width < 50)
            {
                width = 50f;
            }

            thebackImgPctTran.sizeDelta = new Vector2(width, thebackImgPctTran.sizeDelta.y);


            // The card reward can be claimed only when the bar is full and the card count is still
            // below its total; claiming sends packet 794 with 3.
            if (awdpct >= 1 && tdata.m_JinianCardFenzi < tdata.m_JinianCardFenmu)
            {
                awardp.FindChild("Reward/CanGet").gameObject.SetActive(true);
                UiUtil.BtnAddOnClickListener(awardp, "Reward/BtnGet", () =>
                {
                    ClientConnection Connection = NetFramework.GetInstance().GetClientConnection();
                    Connection.BeginWritePacket(794).Write(3u);
                    Connection.EndPacket();
                });
            }
            else
            {
                awardp.FindChild("Reward/CanGet").gameObject.SetActive(false);
            }

           



        }




    }
}
