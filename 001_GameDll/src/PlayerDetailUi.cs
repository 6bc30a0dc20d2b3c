/*
 * Shows one player's profile in a popup and turns the viewer's relation to that player into a set
 * of buttons. A detail packet registered in RegisterWorld is parsed by the static handler, merged
 * into the stored friend record, and passed to Open. Open either creates the popup through UiMgr
 * or redraws the one already shown. Init looks up the prefab nodes, and RegisterListener wires the
 * buttons before UpdatePlayerInfor runs, because that refresh touches the button fields directly.
 * The refresh reads friend-state bits, teacher relations, online status and the player's settings.
 * Each button handler then sends a request or opens another window, and most of them close the
 * popup.
 */
using UnityEngine;
using System;
using System.Text;
using UnityEngine.UI;
using GamePlugin;
using DG.Tweening;

namespace GameDll
{
	/// <summary>
	/// Every refresh reads two fields: m_PlayerDetail for the player being shown and m_LinkUi for
	/// where a chat should link back. Open can replace both while the popup stays open.
	/// </summary>
	public class PlayerDetailUi : UiBase
	{
        /// <summary>
        /// Carries the player and link target from Open to Create through style.m_CreateArg. The
        /// constructor does not set m_DeckIndex, so it keeps its default of 0 unless a caller
        /// assigns it.
        /// </summary>
        public class CreateArg
        {
            public CreateArg(PlayerInfo playerInfo, ELinkUI linkUI)
            {
                m_PlayerDetail = playerInfo;
                m_LinkUI = linkUI;
            }
            public PlayerInfo m_PlayerDetail;
            public ELinkUI m_LinkUI;
            public UInt16 m_DeckIndex;
        };

        /// <summary>
        /// Set in Init to the "Root" child that GetObject returns.
        /// </summary>
        public Transform m_Root;
        /// <summary>
        /// Set in Init to the "Dt_obj" node. Every GetDetailChildByName path is relative to it, so
        /// it must be assigned before RegisterListener or any text setter runs.
        /// </summary>
        public Transform m_DetailTran;
        /// <summary>
        /// Assigned in RegisterListener. UpdatePlayerInfor hides this group and m_TeachBtns first,
        /// then shows each again only for another player's profile.
        /// </summary>
        public Transform m_FriendBtns;
        public Transform m_TeachBtns;
        /// <summary>
        /// These button fields are filled in RegisterListener only when the node exists.
        /// UpdatePlayerInfor calls SetActive on them without checking, so the prefab has to contain
        /// every one of them.
        /// </summary>
        public GameObject m_BtnDel;
        public GameObject m_BtnGuanZhan;
        public GameObject m_BtnAdd;
        public GameObject m_BtnMsg;
        public GameObject m_PkBtn;
        public GameObject m_AchievementBtn;
        public GameObject m_BtnDeckRequest;
        public GameObject m_AgreeAddFriend;
        /// <summary>
        /// Looked up in Init under FriendBtns/Teacher, after RegisterListener has hidden every
        /// child of that node and routed its clicks to OnEvent.
        /// </summary>
        public Transform m_BtnBeKicked;
        public Transform m_BtnSeeGraduate;
        public Transform m_BtnApprentice;
        public Transform m_BtnAddStudent;
        /// <summary>
        /// Either a plain PlayerInfo or a Friend. UpdatePlayerInfor checks the request bits only
        /// when this object is a Friend.
        /// </summary>
        public PlayerInfo m_PlayerDetail;
        /// <summary>
        /// Passed to ChatBox.OpenPersonView when Btn_Msg opens a private chat.
        /// </summary>
        public ELinkUI m_LinkUi;
        public DeckSelectControl m_DeckSelectControl = new DeckSelectControl();

        /// <summary>
        /// UiMgr calls this factory for EUiTag.PlayerDetail. A CreateArg in style.m_CreateArg
        /// copies the player and link into the new instance. A null arg leaves both fields null,
        /// and Open assigns them right after OpenUi anyway.
        /// </summary>
        public static PlayerDetailUi Create(EUiTag tag, UiOpenOptionAndStyle style)
        {
            CreateArg arg = (CreateArg)style.m_CreateArg;
            PlayerDetailUi playerDetailUi = new PlayerDetailUi();
            if (arg != null)
            {
                playerDetailUi.m_PlayerDetail = arg.m_PlayerDetail;
                playerDetailUi.m_LinkUi = arg.m_LinkUI;
            }
            return playerDetailUi;
        }
        /// <summary>
        /// The "as" cast yields null when no initialised PlayerDetail window is registered.
        /// </summary>
        public static PlayerDetailUi GetInstance()
        {
            return UiMgr.GetInstance().GetInitedUiByTag(EUiTag.PlayerDetail) as PlayerDetailUi;
        }
        /// <summary>
        /// Returns the prefab's "Root" child when there is one, otherwise the base object. Init
        /// therefore adds this child to the main canvas and uses it as m_Root.
        /// </summary>
        public GameObject GetObject()
        {
            GameObject obj = base.GetObject();
            if (obj == null)
            {
                return null;
            }
            Transform transform = obj.transform.FindChild("Root");
            if (transform == null)
            {
                return obj;
            }
            return transform.gameObject;
        }
        //当登陆完成之后调用,将相应的处理加入协议处理列表中，使得外部可以接受该类的协议处理
        public static void RegisterWorld()
        {
            // Routes packet 2310 to the static handler. The reply is handled whether or not a
            // popup instance exists yet.
            NetFramework.GetInstance().RegisterPacket(2310, S_OnPacket_ReceivDetailInfo);
            
        }
        /// <summary>
        /// Parses the packet into a fresh PlayerInfo and first updates the matching friend record,
        /// if one exists. It then chooses which object to show. If a popup is open for the same id
        /// and holds a Friend, the new data is merged into that Friend, so the request-state bits
        /// it carries survive the refresh. Otherwise the stored friend record is shown when one
        /// exists, and the bare parsed info when none does.
        /// </summary>
        private static void S_OnPacket_ReceivDetailInfo(Packet packet)
        {
            PlayerInfo playerDetail = new PlayerInfo();
            playerDetail.ParseStreamDetail(packet);
            Friend status = FriendsMrg.GetInstance().GetFriendById(playerDetail.m_Id);
            if (status != null)
            {
                status.UpdateData(playerDetail, true);
            }
            // The popup's own link target replaces this default only when it is showing the same
            // id. Example: a popup open for id 5 that receives data for id 5 keeps its link. Data
            // for id 7 reopens the popup with ELinkUI_Friend.
            ELinkUI linkUi = ELinkUI.ELinkUI_Friend;
            PlayerDetailUi existUi = UiMgr.GetInstance().GetUiByTag(EUiTag.PlayerDetail) as PlayerDetailUi;
            if (existUi != null && existUi.m_PlayerDetail.m_Id == playerDetail.m_Id
                )
            {
                linkUi = existUi.m_LinkUi;
                Friend friend = existUi.m_PlayerDetail as Friend;
                if (friend != null)
                {
                    friend.UpdateData(playerDetail, true);
                    Open(friend, linkUi);
                }
                else
                {
                    Open(status == null ? playerDetail : status, linkUi);
                }
            }
            else
            {
                Open(status == null ? playerDetail : status, linkUi);
            }

        }
        /// <summary>
        /// When no popup is registered, this opens one as a popup scene with a CreateArg. When one
        /// is open, it swaps the player and link in place. If that window is already initialised,
        /// RegisterListener and UpdatePlayerInfor run again, so the same window redraws for the new
        /// player without reopening. If it is not initialised yet, only the fields change, and Init
        /// later draws from them.
        /// </summary>
        public static void Open(PlayerInfo p, ELinkUI elink)
        {
            PlayerDetailUi ui = UiMgr.GetInstance().GetUiByTag(EUiTag.PlayerDetail) as PlayerDetailUi;
            if (ui == null)
            {
                PlayerDetailUi.CreateArg arg = new PlayerDetailUi.CreateArg(p, elink);
                UiOpenOptionAndStyle style = UiOpenOptionAndStyle.NewPopupScene();
                style.m_CreateArg = arg;
                UiMgr.GetInstance().OpenUi(EUiTag.PlayerDetail, style);
                // Reads back the instance that OpenUi has just registered and writes both fields
                // again, so the window always ends with p and elink.
                ui = UiMgr.GetInstance().GetUiByTag(EUiTag.PlayerDetail) as PlayerDetailUi;
                ui.m_LinkUi = elink;
                ui.m_PlayerDetail = p;
            }
            else
            {
                ui.m_LinkUi = elink;
                ui.m_PlayerDetail = p;
                if (ui.IsInited() == true)
                {
                    ui.ClearData();
                    ui.RegisterListener();
                    ui.UpdatePlayerInfor();
                }
            }
        }
		/// <summary>
		/// The order matters. m_DetailTran must exist before RegisterListener looks up buttons
		/// under it. RegisterListener must fill m_FriendBtns, m_TeachBtns and the button fields
		/// before UpdatePlayerInfor uses them. The "touch" and "mengban" nodes send their clicks to
		/// OnEvent. No named branch there matches them, so clicking them only closes the popup.
		/// </summary>
		public override void Init ()
		{
			m_Root = GetObject().transform;
            UiMgr.GetInstance().AddToMainCanvas(GetObject());
            m_Root.gameObject.SetActive(true);
            m_DetailTran = m_Root.FindChild("Dt_obj");
            RegisterListener();
            UiUtil.BtnAddOnClickListenerParameter(m_DetailTran.FindChild("touch").gameObject, OnEvent);
            UiUtil.BtnAddOnClickListenerParameter(m_DetailTran.FindChild("mengban").gameObject, OnEvent);
            
            m_BtnBeKicked = GetDetailChildByName("FriendBtns/Teacher/Btn_BeKicked");
            m_BtnSeeGraduate = GetDetailChildByName("FriendBtns/Teacher/Btn_SeeGraduate");
            m_BtnApprentice = GetDetailChildByName("FriendBtns/Teacher/Btn_Apprentice");
            m_BtnAddStudent = GetDetailChildByName("FriendBtns/Teacher/Btn_AddStudent");

			UpdatePlayerInfor();
		}

		public void ClearData ()
		{
		}
        /// <summary>
        /// Fills the name, the state line, the ladder rank, and three win counters. The state line
        /// and its "bg_zhuangtai" backdrop appear only when IsFriend(id, true, true) holds;
        /// otherwise the line is emptied and the backdrop hidden.
        /// </summary>
        void SetText(PlayerInfo pd)
        {
            UiUtil.ShowPlayerName(GetDetailChildByName("Text_Name"), pd.m_Name, pd.m_BlueLevel);
            Transform statusTrans = GetDetailChildByName("bg_zhuangtai");
            if (FriendsMrg.GetInstance().IsFriend(pd.m_Id, true, true))
            {
                SetTextName(FriendsMrg.GetFriendStateString(pd.m_PlayerStatus), "Text_State");
                if (statusTrans != null)
                {
                    statusTrans.gameObject.SetActive(true);
                }
            }
            else
            {
                if (statusTrans != null)
                {
                    statusTrans.gameObject.SetActive(false);
                }
                SetTextName("", "Text_State");
            }
            Transform ladderLvl = GetDetailChildByName("Text_Xj_Des");
            if (ladderLvl != null)
            {
                Util.SetPlayerLadderLvlShow(ladderLvl, (int)pd.m_LadderLvl, (int)pd.m_LadderStar, true, 0, (int)EMatchType.Ladder);
            }
            // Only a value of exactly 1 shows the counts. For example, 0 or 2 both put the
            // "Friend_State_NoInfo" string into all three lines.
            if (pd.m_isShowAllInfo == 1)
            {
                // All three lines format the same "Friend_Detail_Shengli" template, each with a
                // different counter.
                SetTextName(string.Format(Util.GetString("Friend_Detail_Shengli"), pd.m_TotalLadderWinCount), "Text_Tt_Des");
                SetTextName(string.Format(Util.GetString("Friend_Detail_Shengli"), pd.m_TotalNowWinCount), "Text_Xm_Des");
                SetTextName(string.Format(Util.GetString("Friend_Detail_Shengli"), pd.m_TotalNow8WinCount), "Text_Xk_Des");
            }
            else //对方隐藏了信息
            {
                SetTextName(Util.GetString("Friend_State_NoInfo"), "Text_Tt_Des");
                SetTextName(Util.GetString("Friend_State_NoInfo"), "Text_Xm_Des");
                SetTextName(Util.GetString("Friend_State_NoInfo"), "Text_Xk_Des");
            }
        }
        /// <summary>
        /// Draws the icon from m_Icon and m_Sex, the plain level number, and the ladder icon from
        /// level and star. Any node missing from the prefab is skipped.
        /// </summary>
        public void SetHead()
        {
            Transform playerIconTransform = GetDetailChildByName("playerIcon");
            if (playerIconTransform != null)
			{
                HeadImageMgr.SetPlayerIcon(playerIconTransform, m_PlayerDetail.m_Icon, m_PlayerDetail.m_Sex);
			}

			//玩家的等级
			Transform tran_PLvl = GetDetailChildByName("Text_Lvl");
			if (tran_PLvl != null)
			{
				Text text = tran_PLvl.GetComponent<Text>();
				if (text)
				{
					text.text = string.Format("{0}", m_PlayerDetail.m_Lv);
				}
			}
			//玩家仙阶
			Transform tran_PLvlBg = GetDetailChildByName("Image_Lvlbg");

			if (tran_PLvlBg != null)
			{
				HeadImageMgr.Instance().SetXianJieIcon(tran_PLvlBg, m_PlayerDetail.m_LadderLvl, m_PlayerDetail.m_LadderStar);
			}
        }
        /// <summary>
        /// Draws the head, text and achievement area for any player. For the local player it
        /// returns at that point, so both button groups stay hidden. For anyone else it refreshes
        /// the remind toggle and teacher name. It then shows one of three teacher panels and sets
        /// the friend buttons from shield status, friend count, state bits, online flag and the
        /// player's settings.
        /// </summary>
        public void UpdatePlayerInfor(PlayerInfo p = null)
        {
            // Both groups start hidden so that the self-view branch below ends with neither shown.
            m_FriendBtns.gameObject.SetActive(false);
            m_TeachBtns.gameObject.SetActive(false);
            m_Root.gameObject.SetActive(true);
            SetHead();
            SetText(m_PlayerDetail);
            SetAchievement();

            if (m_PlayerDetail.m_Id == Player.GetLocalPlayer().m_EntityId)
            {
                return;
            }
            UpdateRemind();

            // Copies the fresh detail into the local player's stored friend record. This overload
            // is called without the second argument used elsewhere.
            Friend friend = Player.GetLocalPlayer().m_Friends.GetFriendById(m_PlayerDetail.m_Id);
            if (friend != null)
                friend.UpdateData(m_PlayerDetail);

            // The Teacher node is shown only when the player has a non-empty teacher name.
            Transform teacher = m_DetailTran.FindChild("Teacher");
            if (m_PlayerDetail.m_TeacherName != null && m_PlayerDetail.m_TeacherName.Length > 0)
            {
                teacher.gameObject.SetActive(true);
                UiUtil.SetText(teacher, "name", m_PlayerDetail.m_TeacherName);
            }
            else
            {
                teacher.gameObject.SetActive(false);
            }

            Teacher localTeacher = Player.GetLocalPlayer().m_Teacher;
            // This is null unless m_PlayerDetail is a Friend instance, and in that case the two
            // request branches below are skipped.
            Friend localFriend = m_PlayerDetail as Friend;

            m_TeachBtns.gameObject.SetActive(true);
            Transform tran_options = m_TeachBtns.FindChild("Options");
            Transform btn_request = m_TeachBtns.FindChild("Request");
            // Both panels start hidden, and exactly one of the three branches below turns one of
            // them on.
            tran_options.gameObject.SetActive(false);
            btn_request.gameObject.SetActive(false);

            // State 4096 on the friend record (a teacher's invitation, 2354) shows the accept/decline
            // bar answered with 2355, 8192 (a student's request, 2329) the same answered with 2330;
            // both close the popup after answering.
            if (localFriend != null && localFriend.HasState(4096))
            {
                btn_request.gameObject.SetActive(true);
                UiUtil.SetText(btn_request, "Title", Util.GetString("TeacherAddTeacherReuest"));
                UiUtil.BtnAddOnClickListener(btn_request, "Btn_Yes", () =>
                {
                    Teacher.SendApprenticeStuendtResponse(m_PlayerDetail.m_Id, 1);
                    OnClose();
                });
                UiUtil.BtnAddOnClickListener(btn_request, "Btn_No", () =>
                {
                    Teacher.SendApprenticeStuendtResponse(m_PlayerDetail.m_Id, 0);
                    OnClose();
                });
            }
            else if (localFriend != null && localFriend.HasState(8192))
            {
                btn_request.gameObject.SetActive(true);
                UiUtil.SetText(btn_request, "Title", Util.GetString("TeacherAddStudentReuest"));
                UiUtil.BtnAddOnClickListener(btn_request, "Btn_Yes", () =>
                {
                    Teacher.SendApprenticeResponse(m_PlayerDetail.m_Id, 1);
                    OnClose();
                });
                UiUtil.BtnAddOnClickListener(btn_request, "Btn_No", () =>
                {
                    Teacher.SendApprenticeResponse(m_PlayerDetail.m_Id, 0);
                    OnClose();
                });
            }
            else
            {
                // All three option buttons are hidden and wired, and at most one is then shown.
                // Kick is checked first: the viewer is a teacher and this player is one of their
                // students. Next comes AddStudent: the viewer qualifies as a teacher, the
                // GetStudentInfo lookup with true finds nothing, and the player is below the
                // graduation ladder level with no teacher name. Last is AddTeacher, when
                // NeedRecommendTeacher holds and the player's max ladder reaches
                // m_TeacherLadderLvl.
                tran_options.gameObject.SetActive(true);
                Transform tran_AddStudent = tran_options.FindChild("AddStudent");
                Transform tran_Teacher = tran_options.FindChild("AddTeacher");
                Transform tran_Kick = tran_options.FindChild("Kick");
                tran_AddStudent.gameObject.SetActive(false);
                tran_Teacher.gameObject.SetActive(false);
                tran_Kick.gameObject.SetActive(false);
                UiUtil.BtnAddOnClickListener(tran_AddStudent.gameObject, () =>
                {
                    TeacherUI.OnAddStudent(m_PlayerDetail);
                });
                UiUtil.BtnAddOnClickListener(tran_Teacher.gameObject, () =>
                {
                    TeacherUI.OnApprentice(m_PlayerDetail);
                });
                UiUtil.BtnAddOnClickListener(tran_Kick.gameObject, () =>
                {
                    Player.GetLocalPlayer().m_Teacher.SendKickStudentSelect(m_PlayerDetail.m_Id, m_PlayerDetail.m_Name);
                });
                if (localTeacher.IsTeacher() && localTeacher.GetStudentInfo(m_PlayerDetail.m_Id, false) != null)
                {
                    tran_Kick.gameObject.SetActive(true);
                    // Shows progress as "(wins/required)". With 10 required wins, "(3/10)" is red
                    // and "(10/10)" is green, because the test is >=.
                    UiUtil.SetText(tran_Kick, "wincount", "(" + m_PlayerDetail.m_LadderWinCount + "/" + ValueConfigs.GetInstance().m_GraduatedWinCount + ")");
                    Color color = m_PlayerDetail.m_LadderWinCount >= ValueConfigs.GetInstance().m_GraduatedWinCount ? MyColor.green : MyColor.red;
                    UiUtil.SetTextColor(tran_Kick.FindChild("wincount"), color);
                    UiUtil.SetTextColor(tran_Kick.FindChild("wincountTitle"), color);

                    // Builds the key from the max ladder level, for example "LadderLvl_4". A null
                    // lookup becomes an empty label.
                    UiUtil.SetText(tran_Kick, "maxldlv", Util.GetString("LadderLvl_" + m_PlayerDetail.m_MaxLadderLvl) ?? "");
                    Color color2 = m_PlayerDetail.m_MaxLadderLvl >= ValueConfigs.GetInstance().m_GraduatedLadderLvl ? MyColor.green : MyColor.red;
                    UiUtil.SetTextColor(tran_Kick.FindChild("maxldlv"), color2);
                    UiUtil.SetTextColor(tran_Kick.FindChild("maxldlvTitle"), color2);

                    HeadImageMgr.Instance().SetXianJieIcon(tran_Kick.FindChild("lvIcon"), m_PlayerDetail.m_MaxLadderLvl, 0);
                }
                else if (localTeacher.ReachTeacher() && localTeacher.GetStudentInfo(m_PlayerDetail.m_Id, true) == null)
                {
                    // Both checks are needed. A player at or above m_GraduatedLadderLvl, or one
                    // whose teacher name is non-empty, gets no AddStudent button.
                    if (m_PlayerDetail.m_MaxLadderLvl < ValueConfigs.GetInstance().m_GraduatedLadderLvl && (m_PlayerDetail.m_TeacherName == null || m_PlayerDetail.m_TeacherName == ""))
					{
						tran_AddStudent.gameObject.SetActive(true);
					}
				}
				else if (localTeacher.NeedRecommendTeacher() && m_PlayerDetail.m_MaxLadderLvl >= ValueConfigs.GetInstance().m_TeacherLadderLvl)
				{
					tran_Teacher.gameObject.SetActive(true);
				}
			}

            m_FriendBtns.gameObject.SetActive(true);
			bool isFriendInBlock = FriendsMrg.GetInstance().HasShieldFriendId(m_PlayerDetail.m_Id);
			int friendCounter = FriendsMrg.GetInstance().GetFriendList().Count;
			//非好友非师徒,可添加,可屏蔽
			if (friend == null || (!isFriendInBlock && friendCounter < 100 && 
				!friend.HasState(4) &&  !friend.HasState(8)))
			{
				m_BtnAdd.SetActive(true);
				m_BtnDel.SetActive(false);
				m_BtnMsg.gameObject.SetActive(IsFriendOrTeacher(friend));
			}
			else
			{
				m_BtnAdd.SetActive(false);
				m_BtnDel.SetActive(true);
				m_BtnMsg.gameObject.SetActive(true);
			}
			// activeInHierarchy also needs every ancestor to be active. m_FriendBtns was switched
			// on just above, so in practice this follows m_BtnAdd's own flag.
			if (m_BtnAdd.activeInHierarchy == true)
			{
				// A nonzero social setting lacking the AllowAddFreind bit greys the Add button;
				// OnEventAddFriend applies the same test and shows a tip instead of sending.
				if (m_PlayerDetail.m_PlayerSetting != 0 && (m_PlayerDetail.m_PlayerSetting & (uint)EPlayerSetFlag.AllowAddFreind) == 0)
				{
					UiUtil.SetImageGrayStyle(m_BtnAdd, true);
				}
				else
				{
					UiUtil.SetImageGrayStyle(m_BtnAdd, false);
				}
			}

			// Msg is in colour only for an online, unshielded player. When the player is offline,
			// the state text from SetText is also replaced with "Friend_Detail_Lixian".
			if (m_PlayerDetail.m_Online == 1 && isFriendInBlock == false)
			{
				UiUtil.SetImageGrayStyle(m_BtnMsg, false);
			}
			else
			{
				if (m_PlayerDetail.m_Online == 0)
				{
					SetTextName(Util.GetString("Friend_Detail_Lixian"), "Text_State");
				}
				UiUtil.SetImageGrayStyle(m_BtnMsg, true);
			}

			// Exactly one of Shield and UnShield is visible. Clicking it changes the shield list
			// and then calls UpdatePlayerInfor again, which swaps the pair and recomputes the Add,
			// Del and Msg buttons.
			Transform tran_BtnShield = m_FriendBtns.FindChild("Btn_Shield");
            Transform tran_BtnUnShield = m_FriendBtns.FindChild("Btn_UnShield");
			tran_BtnShield.gameObject.SetActive(false);
			tran_BtnUnShield.gameObject.SetActive(false);
			if (isFriendInBlock)
			{
				tran_BtnUnShield.gameObject.SetActive(true);
				UiUtil.BtnAddOnClickListener(tran_BtnUnShield.gameObject, () =>
				{
					FriendsMrg.GetInstance().DelShieldFriend(m_PlayerDetail);
					UpdatePlayerInfor();
					MessageBox.ShowUpTipString(Util.GetString("SocialOnUnShield"));
				});
			}
			else
			{
				tran_BtnShield.gameObject.SetActive(true);
				UiUtil.BtnAddOnClickListener(tran_BtnShield.gameObject, () =>
				{
					FriendsMrg.GetInstance().AddShieldFriend(m_PlayerDetail);
					UpdatePlayerInfor();
					MessageBox.ShowUpTipString(Util.GetString("SocialOnShield"));
				});
			}

			// Bit 4 replaces Del, GuanZhan, Pk and Achievement with the agree bar, whose Yes and
			// No buttons reach OnEvent. Otherwise those four buttons are shown greyed. Only a
			// friend or teacher who is online gets them recoloured below.
			if (friend != null && friend.HasState(4))
			{
				m_BtnDel.SetActive(false);
				m_AgreeAddFriend.SetActive(true);
				m_BtnGuanZhan.SetActive(false);
				m_PkBtn.SetActive(false);
				m_AchievementBtn.SetActive(false);
			}
			else
			{
				m_AgreeAddFriend.SetActive(false);
                m_BtnGuanZhan.SetActive(true);
                m_PkBtn.SetActive(true);
                m_AchievementBtn.SetActive(true);
                UiUtil.SetImageGrayStyle(m_BtnGuanZhan, true);
                UiUtil.SetImageGrayStyle(m_PkBtn, true);
                UiUtil.SetImageGrayStyle(m_AchievementBtn, true);

                // Shown only to a friend or teacher, and greyed unless the recolouring below runs.
                m_BtnDeckRequest.gameObject.SetActive(IsFriendOrTeacher(friend));
				UiUtil.SetImageGrayStyle(m_BtnDeckRequest, true);

				if (IsFriendOrTeacher(friend) && m_PlayerDetail.m_Online == 1)
				{
					SetWatchBtn();
					SetPKBtn();
					// For example, a player whose status has any AllFighting or LoadingMap bit
					// keeps the deck request greyed while the achievement button lights up.
					if ((m_PlayerDetail.m_PlayerStatus & (EPlayerStatus.AllFighting | EPlayerStatus.LoadingMap)) == 0)
					{
						UiUtil.SetImageGrayStyle(m_BtnDeckRequest, false);
					}
					UiUtil.SetImageGrayStyle(m_AchievementBtn, false);
				}
			}
        }
		/// <summary>
		/// Returns true when the record has any of bits 8, 512 or 1024. A null record gives false.
		/// </summary>
		public static bool IsFriendOrTeacher(Friend friend)
		{
			if (friend != null)
			{
				if (friend.HasState (8) || friend.HasState (512) || friend.HasState (1024))
				{
					return true;
				}
			}
			return false;
		}
        /// <summary>
        /// The toggle is shown only when the player is in the local friend list and IsFriend(id,
        /// false, false) holds. Listeners are removed before isOn is set, because setting isOn can
        /// fire onValueChanged. Without that order, every redraw could send a remind packet.
        /// </summary>
        public void UpdateRemind()
        {
			Friend friend = Player.GetLocalPlayer().m_Friends.GetFriendById(m_PlayerDetail.m_Id);
			Transform remindTran = GetDetailChildByName("Remind");
            if (remindTran == null)
            {
                return;
            }
            if (friend != null && FriendsMrg.GetInstance().IsFriend(m_PlayerDetail.m_Id, false, false))
            {
                remindTran.gameObject.SetActive(true);
                Toggle toggle = remindTran.GetComponent<Toggle>();
                toggle.onValueChanged.RemoveAllListeners();
                toggle.isOn = friend.HasState((ushort)EFriendState.EFriendOnlineRemoind);
                toggle.onValueChanged.AddListener((isChecked) =>
                {
                    SendOnlineRemind(isChecked);
                }
                );
            }
            else
            {
                remindTran.gameObject.SetActive(false);
            }
        }
        /**接收详细信息
        */
        public void OnPacket_ReceivDetailInfo(Packet packet)
        {
            ClearData();

            m_PlayerDetail = new Friend();
            m_PlayerDetail.ParseStreamDetail(packet);
            LogUtil.Log("服务器返回详细信息 +" + m_PlayerDetail.m_Name);

            UpdatePlayerInfor();
        }
        /// <summary>
        /// Sets or clears the remind bit on the stored friend record, then sends packet 2356
        /// carrying a UInt16 1 or 0 followed by the id. Nothing is sent when the player is not in
        /// the friend list.
        /// </summary>
        public void SendOnlineRemind(bool isChecked)
        {
            Friend friend = FriendsMrg.GetInstance().GetFriendById(m_PlayerDetail.m_Id);
            if (friend != null)
            {
                if (isChecked)
                {
                    friend.AddState((uint)EFriendState.EFriendOnlineRemoind);
                }
                else
                {
                    friend.RemoveState((uint)EFriendState.EFriendOnlineRemoind);
                }
                ClientConnection clientConnection = NetFramework.GetInstance().GetClientConnection();
                Packet packet = clientConnection.BeginWritePacket(2356);
                packet.Write(isChecked ? (UInt16)1 : (UInt16)0);
                packet.Write(m_PlayerDetail.m_Id);
                clientConnection.EndPacket();
            }
        }
        /// <summary>
        /// Returns early if any of the four nodes is missing. Otherwise it destroys every child
        /// under "ScrollView/content". The "Achement_Tem" template is a sibling of content, not a
        /// child, so it is kept.
        /// </summary>
        public void SetAchievement()
        {
            if (m_DetailTran == null)
            {
                return;
            }
            Transform achievementObj = m_DetailTran.FindChild("AchementObj");
            if (achievementObj == null)
            {
                return;
            }
            Transform scrollView = achievementObj.FindChild("ScrollView");
            Transform achevContent = achievementObj.FindChild("ScrollView/content");
            Transform achievementTem = achievementObj.FindChild("ScrollView/Achement_Tem");
            if (achevContent == null || scrollView == null || achievementTem == null)
            {
                return;
            } 
            Util.SafeDestroyObjectChildren(achevContent);
        }

        /// <summary>
        /// Only ever removes the grey. For example, if the viewer is neither fighting nor loading a
        /// map, the player is not fighting, and the player's settings have AllowFreindBattle, Pk is
        /// recoloured. In any other case it stays greyed from UpdatePlayerInfor.
        /// </summary>
        public void SetPKBtn()
        {
            if ((!Player.GetLocalPlayer().HasStatus(EPlayerStatus.AllFighting | EPlayerStatus.LoadingMap) && (m_PlayerDetail.m_PlayerStatus & (uint)EPlayerStatus.AllFighting) == 0 && (m_PlayerDetail.m_PlayerSetting & (uint)EPlayerSetFlag.AllowFreindBattle) != 0))
            {
                UiUtil.SetImageGrayStyle(m_PkBtn, false);
            }
        }
        /// <summary>
        /// Watching locally keeps the button grey. If the viewer is idle and the player is
        /// fighting, the button gets the "Friend_Detail_Watch" label when the player's settings
        /// allow it. If instead the viewer is fighting and the player is idle, the viewer's own
        /// settings decide the "Friend_Detail_Watch_Yaoqing" label. OnEventWatch chooses its action
        /// by comparing the label against these two strings.
        /// </summary>
        public void SetWatchBtn()
        {
            if (Player.GetLocalPlayer().HasStatus(EPlayerStatus.Watching))
            {
                UiUtil.SetImageGrayStyle(m_BtnGuanZhan, true);
                return;
            }
            //在主城状态,好友在战
            if (!Player.GetLocalPlayer().HasStatus(EPlayerStatus.AllFighting | EPlayerStatus.LoadingMap) && (m_PlayerDetail.m_PlayerStatus & (uint)EPlayerStatus.AllFighting) != 0)
            {
                // For example, a player whose settings allow watching only by friends is watchable
                // here only when IsFriend(id, true, true) also holds.
                if ((m_PlayerDetail.m_PlayerSetting & (uint)EPlayerSetFlag.AllowAllWatch) > 0 || ((m_PlayerDetail.m_PlayerSetting & (uint)EPlayerSetFlag.AllowFreindWatch) > 0 && FriendsMrg.GetInstance().IsFriend(m_PlayerDetail.m_Id, true, true)))
                {
                    SetGameObjectText(m_BtnGuanZhan, Util.GetString("Friend_Detail_Watch"));
                    UiUtil.SetImageGrayStyle(m_BtnGuanZhan, false);
                }
                return;
            }
            //战斗状态，主城邀请
            if (((Player.GetLocalPlayer().m_Setting & (uint)EPlayerSetFlag.AllowAllWatch) > 0 || ((Player.GetLocalPlayer().m_Setting & (uint)EPlayerSetFlag.AllowFreindWatch) > 0 && FriendsMrg.GetInstance().IsFriend(m_PlayerDetail.m_Id, true, true))))
            {
                if (Player.GetLocalPlayer().HasStatus(EPlayerStatus.AllFighting) && (m_PlayerDetail.m_PlayerStatus & (uint)EPlayerStatus.AllFighting) == 0)
                {
                    SetGameObjectText(m_BtnGuanZhan, Util.GetString("Friend_Detail_Watch_Yaoqing"));
                    UiUtil.SetImageGrayStyle(m_BtnGuanZhan, false);
                }
            }

        }
        /// <summary>
        /// Called from Init and again from Open on every redraw of an existing window. Each button
        /// is looked up under Dt_obj and wired only if found. The Add, Pk, deck request and
        /// achievement buttons have their own handlers, GuanZhan goes to OnEventWatch, and Del, Msg
        /// and the agree bar's Yes/No go to OnEvent.
        /// </summary>
        public void RegisterListener()
        {
            m_FriendBtns = GetDetailChildByName("FriendBtns");
            m_TeachBtns = GetDetailChildByName("TeachBtns");
            Transform transform = GetDetailChildByName("FriendBtns/Btn_Pk");
            if (transform)
            {
                m_PkBtn = transform.gameObject;
                UiUtil.BtnAddOnClickListener(m_PkBtn, OnEventPk);
            }
            transform = GetDetailChildByName("FriendBtns/Btn_DeckRequest");
            if (transform)
            {
                m_BtnDeckRequest = transform.gameObject;
                UiUtil.BtnAddOnClickListener(m_BtnDeckRequest, OnEventDeckRequest);
            }
            transform = GetDetailChildByName("FriendBtns/Btn_ShowAchievement");
            if (transform)
            {
                m_AchievementBtn = transform.gameObject;
                UiUtil.BtnAddOnClickListener(m_AchievementBtn, OnEventAchievement);
            }
            transform = GetDetailChildByName("FriendBtns/Btn_Del");
            if (transform)
            {
                m_BtnDel = transform.gameObject;
                UiUtil.BtnAddOnClickListenerParameter(m_BtnDel, OnEvent);
            }
            transform = GetDetailChildByName("FriendBtns/Btn_GuanZhan");
            if (transform)
            {
                m_BtnGuanZhan = transform.gameObject;
                UiUtil.BtnAddOnClickListenerParameter(m_BtnGuanZhan, OnEventWatch);
            }
            transform = GetDetailChildByName("FriendBtns/Btn_Add");
            if (transform)
            {
                m_BtnAdd = transform.gameObject;
                UiUtil.BtnAddOnClickListener(m_BtnAdd, OnEventAddFriend);
            }
            transform = GetDetailChildByName("FriendBtns/Btn_Msg");
            if (transform)
            {
                m_BtnMsg = transform.gameObject;
                UiUtil.BtnAddOnClickListenerParameter(m_BtnMsg, OnEvent);
            }
            transform = GetDetailChildByName("FriendBtns/addFriend");
            if (transform)
            {
                m_AgreeAddFriend = transform.gameObject;
                if (m_AgreeAddFriend)
                {
                    UiUtil.BtnAddOnClickListenerParameter(transform, "Btn_Yes", OnEvent);
                    UiUtil.BtnAddOnClickListenerParameter(transform, "Btn_No", OnEvent);
                }
            }
			transform = GetDetailChildByName("FriendBtns/Teacher");
			if (transform)
			{
				// Every child of the Teacher node is routed to OnEvent and hidden. Because OnEvent
				// matches none of their names, clicking one only closes the popup.
				for (int i = 0; i < transform.childCount; ++i)
				{
					Transform child = transform.GetChild(i);
					if (child != null)
					{
						UiUtil.BtnAddOnClickListenerParameter(child.gameObject, OnEvent);
						child.gameObject.SetActive(false);
					}
				}
			}
        }
        /// <summary>
        /// Reads the label that SetWatchBtn wrote. Any other text, such as an untouched default
        /// label, makes the click do nothing.
        /// </summary>
        public void OnEventWatch(GameObject obj)
        {
            if (m_PlayerDetail == null)
            {
                return;
            }
            if (m_PlayerDetail.m_Online == 0)
            {
                MessageBox.ShowUpTipString("对方已离线");
                return;
            }

            string text = obj.transform.FindChild("Text").GetComponent<Text>().text;
            if (text == Util.GetString("Friend_Detail_Watch"))
            {
                FriendsMrg.GetInstance().WatchRequest(m_PlayerDetail.m_Id);
            }
            else if (text == Util.GetString("Friend_Detail_Watch_Yaoqing"))
            {
                FriendsMrg.GetInstance().SendInvitationFriendWatchRequest(m_PlayerDetail.m_Id);
                MessageBox.ShowUpTipString(string.Format(Util.GetString("Friend_Detail_Watch_Applay"), m_PlayerDetail.m_Name));
            }

        }
        /// <summary>
        /// Refuses the click when the player is offline or fighting. If the viewer sits in a ladder
        /// or other match queue, a confirmation box runs OnFriendMatchRequestConfirm on confirm.
        /// Otherwise that method is called directly with a null argument.
        /// </summary>
        public void OnEventPk()
        {
            if (m_PlayerDetail == null)
            {
                return;
            }
            if (m_PlayerDetail.m_Online == 0)
            {
                MessageBox.ShowUpTipString("对方已离线");
                return;
            }
            if ((m_PlayerDetail.m_PlayerStatus & (uint)EPlayerStatus.AllFighting) > 0)
            {
                MessageBox.ShowUpTipString("对方正在战斗,稍后再试");
                return;
            }
            if (Player.GetLocalPlayer().HasStatus(EPlayerStatus.LadderQueue | EPlayerStatus.NowQueue | EPlayerStatus.Now8Queue))
            {
                MessageBox.Show(new MessageBoxArg("OpTip", "操作确认", "需要先放弃其他玩法的匹配,才能邀战.是否继续邀战?", "确定", OnFriendMatchRequestConfirm, "取消"));
            }
            else
            {
                OnFriendMatchRequestConfirm(null);
            }
        }
        /// <summary>
        /// Opens the PK invite popup with this player as the target and m_IsInviter set, then
        /// closes this popup.
        /// </summary>
        public void OnFriendMatchRequestConfirm(object arg)
        {
            PKInviteUI.CreateArg createArg = new PKInviteUI.CreateArg(m_PlayerDetail);
            createArg.m_IsInviter = true;
            UiOpenOptionAndStyle option = UiOpenOptionAndStyle.NewPopupScene();
            option.m_CreateArg = createArg;
            UiMgr.GetInstance().OpenUi(EUiTag.PKInvite, option);
            OnClose();
        }

        /// <summary>
        /// Repeats the online and not-fighting checks, and requires a friend-or-teacher record from
        /// the manager. It then opens the deck selection as a full scene and closes this popup.
        /// </summary>
        public void OnEventDeckRequest()
        {
            if (m_PlayerDetail == null)
            {
                return;
            }
            if (m_PlayerDetail.m_Online == 0)
            {
                MessageBox.ShowUpTipString("对方已离线");
                return;
            }
            if ((m_PlayerDetail.m_PlayerStatus & (uint)EPlayerStatus.AllFighting) > 0)
            {
                MessageBox.ShowUpTipString("对方正在战斗,稍后再试");
                return;
            }
            var friend = FriendsMrg.GetInstance().GetFriendById(m_PlayerDetail.m_Id);
            if (!IsFriendOrTeacher(friend))
            {
                MessageBox.ShowUpTipString(Util.GetString("DeckAssistOnlyFriendOrTeacher"));
                return;
            }
            DeckAssistSelectDeckUI.CreateArg createArg = new DeckAssistSelectDeckUI.CreateArg(m_PlayerDetail.m_Id, m_PlayerDetail.m_Name);
            UiOpenOptionAndStyle uiStyle = UiOpenOptionAndStyle.CreateStyleWithArg(UiOpenOptionAndStyle.OPEN_FULL_SCENE_L1, createArg);
            UiMgr.GetInstance().OpenUi(EUiTag.DeckAssistSelectDeck, uiStyle);
            OnClose();
        }

        /// <summary>
        /// Applies the same test that greyed the Add button. A setting of 0 counts as allowing the
        /// request.
        /// </summary>
        public void OnEventAddFriend()
        {
            if (m_PlayerDetail.m_PlayerSetting != 0 && (m_PlayerDetail.m_PlayerSetting & (uint)EPlayerSetFlag.AllowAddFreind) == 0)
            {
                MessageBox.ShowUpTipString(Util.GetString("Friend_Detail_Tip_No"));
            }
            else
            {
                FriendsMrg.GetInstance().SendAddFriendRequest(m_PlayerDetail.m_Name, m_PlayerDetail.m_Id, true);
            }
        }
        /// <summary>
        /// Dispatches on the clicked object's name. Btn_Msg for an offline player shows a tip and
        /// keeps the popup open. For an online player it closes the popup and opens the private
        /// chat. Every other path, including Yes, No, Del, "touch", "mengban" and the teacher
        /// children, ends in OnClose.
        /// </summary>
        public void OnEvent(GameObject go)
        {
            if (go.name == "Btn_Msg")
            {
                if (m_PlayerDetail != null)
                {
                    if (m_PlayerDetail.m_Online == 0)
                    {
                        MessageBox.ShowUpTipString("对方已离线");
                        return;
                    }
                    OnClose();
                    ChatBox.GetInstance().OpenPersonView(m_PlayerDetail.m_Name, m_PlayerDetail.m_Id, m_PlayerDetail.m_Icon, m_LinkUi);
                    return;
                }
            }
            else if (go.name == "Btn_Yes")
            {
                FriendsMrg.GetInstance().AgreeInviteFriend(m_PlayerDetail, true);
            }
            else if (go.name == "Btn_No")
            {
                FriendsMrg.GetInstance().AgreeInviteFriend(m_PlayerDetail, false);
            }
            else if (go.name == "Btn_Del")
            {
                OnDelFriend();
            }
            // Del also reaches this line right after its confirmation box is shown, so the box
            // outlives the popup.
            OnClose();
        }
        public void OnClose()
        {
            UiMgr.GetInstance().CloseUi(EUiTag.PlayerDetail);
        }
        /// <summary>
        /// Does nothing when the local player has no teacher object. The box passes m_PlayerDetail
        /// as its callback argument, so removal uses the id of the player shown when the box
        /// opened, even after the popup has closed.
        /// </summary>
        public void OnDelFriend()
        {
            if (Player.GetLocalPlayer().m_Teacher == null)
                return;
            MessageBox.Show(new MessageBoxArg("OpTip", "操作确认", "确定要删除好友[" + m_PlayerDetail.m_Name + "]吗", "确定", (object arg) =>
            {
                PlayerInfo playerInfo = (PlayerInfo)arg;
                FriendsMrg.GetInstance().RemoveFriend(playerInfo.m_Id);
            }, "取消") { m_CallbackArg = m_PlayerDetail });

        }
        /// <summary>
        /// Makes the button visible and coloured, then writes the text into the first Text found
        /// among its children.
        /// </summary>
        public void SetGameObjectText(GameObject go, string str)
        {
            go.SetActive(true);
            UiUtil.SetImageGrayStyle(go, false);
            Text text = go.GetComponentInChildren<Text>();
            if (text)
            {
                text.text = str;
            }
        }
        /// <summary>
        /// Silently does nothing when the node or its Text component is missing.
        /// </summary>
        public void SetTextName(string value, string tranText)
        {
            Transform tran = GetDetailChildByName(tranText);
            if (tran)
            {
                Text text = tran.GetComponent<Text>();
                if (text)
                {
                    text.text = value;
                }
            }

        }
        /// <summary>
        /// Accepts slash-separated paths, such as "FriendBtns/Btn_Pk", relative to Dt_obj. It
        /// returns null when nothing matches.
        /// </summary>
        public Transform GetDetailChildByName(string name)
        {
            return m_DetailTran.FindChild(name);
        }

        /// <summary>
        /// Offline players get a tip. Otherwise this sends packet 3330 with the id written as an
        /// unsigned long, and changes nothing on screen here.
        /// </summary>
        public void OnEventAchievement()
        {
            if (m_PlayerDetail == null)
            {
                return;
            }
            if (m_PlayerDetail.m_Online == 0)
            {
                MessageBox.ShowUpTipString(Util.GetString("PlayerOffline"));
                return;
            }
            ClientConnection clientConnection = NetFramework.GetInstance().GetClientConnection();
            Packet packet = clientConnection.BeginWritePacket(3330);
            packet.WriteULong(Convert.ToUInt64(m_PlayerDetail.m_Id));
            clientConnection.EndPacket();
        }
	}
}
