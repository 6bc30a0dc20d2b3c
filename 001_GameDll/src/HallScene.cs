/*
 * Drives the main hall screen. It wires the hall's buttons and decides which purchase buttons,
 * feature entries and red points show. It also runs a four-slot carousel of scene objects that the
 * player drags, taps or steps with arrow buttons. Each carousel object carries a MainClickbtn
 * whose m_PosIndex (1–4) is its slot, and slot 1 is the front slot whose object is passed to
 * OnClickJuanzhou when tapped. SetjuanzhouPos and getPosIndex shift slots with wraparound,
 * m_posIndex mirrors and saves them, and DOTween moves objects to the matching scene/posN
 * transforms while m_JuanzhouMoveCount, m_CanDragJuanzhou and SubUIIsOpen gate input. Init must
 * run first, and a first-time guide (ShowHallGuide, GuideTalk) can cover the carousel and step
 * through scripted talks, reporting to script handlers on the main camera through SendMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using GamePlugin;
namespace GameDll
{
    public class HallScene : UiBase
    {
        NetFramework m_NetFramework;
        ClientConnection m_WorldConn;
        /// <summary>
        /// Screen position where the current drag began. Vector3.zero means no drag is being
        /// tracked: DragJuanzhou acts only when this is non-zero, and it zeroes it again once a
        /// swipe has triggered a rotation.
        /// </summary>
        Vector3 m_TouchPos;
        /// <summary>
        /// Set once a drag has moved the carousel by hand, past 5 screen units. ClickJuanzhou
        /// ignores taps while it is set, and EndDragJuanzhou clears it.
        /// </summary>
        bool m_IsDragState;
        /// <summary>
        /// Number of carousel move steps still animating. SetjuanzhouPos adds step per object, and
        /// each finished move subtracts it, so a one-step rotation of all four objects raises it to
        /// 4, then it falls back to 0. Taps, arrow buttons and the return-to-slot easing after a
        /// drag wait until it is 0 or below.
        /// </summary>
        int m_JuanzhouMoveCount = 0;
        /// <summary>
        /// Seconds per slot of carousel movement. A two-slot path takes twice this, and
        /// JuanzhouGotoFront multiplies it to report its duration.
        /// </summary>
        float m_JuanzhouMove_OneStepTime = 0.5f;
        /// <summary>
        /// Slot of each carousel object in a fixed order: [0] UnFinishDup, [1] NowMatch, [2]
        /// LadderMatch, [3] Pve. Built in Init, rewritten after every rotation and saved under
        /// posIndex0 to posIndex3.
        /// </summary>
        int[] m_posIndex;
        /// <summary>
        /// Cleared by OnClickJuanzhou when an object is opened, and set again by ResetHall. While
        /// it is false the carousel does not drag, rotate or ease back to its slots.
        /// </summary>
        bool m_CanDragJuanzhou = true;
        /// <summary>
        /// Sub-UI request assigned from outside before Init runs. Init reopens the mode, match room
        /// or UI it names, and restores the chat or friend panel from its social status.
        /// </summary>
        public OpenSubUIArg m_SubUi = null;
        /// <summary>
        /// While true, a swipe may rotate the carousel even during a running move, and tapping the
        /// slot 3 object does nothing. While false, swipes wait for moves to finish and a slot 3
        /// tap rotates two slots.
        /// </summary>
        bool m_onlyOneStepMoveJuanzhou = true;
        int m_CurrentOpenIndex = -1; // 当前打开的玩法的位置索引, 如果没打开就是-1, UiOpenOption用
        /// <summary>
        /// Visibility given to the left and right arrow buttons by Init and ResetHall.
        /// </summary>
        bool m_bShowArrowBtn = false;
        public Transform m_MoneyPanel;
        /// <summary>
        /// Set by ShowHallGuide the single time the last welcome level is seen as cleared.
        /// GuideTalk then plays the post-welcome talk list and the intro animation instead of the
        /// talk for the next uncleared level.
        /// </summary>
        bool m_HallGuide_ShowWelcomeDupFinish;
        /// <summary>
        /// Per-stage count of guide talk lines already shown, indexed by GuideTalk's curIndex. It
        /// is static, so progress outlives a HallScene instance, and it is created on the first
        /// GuideTalk call.
        /// </summary>
        public static int[] m_HallTalksIndex;
        /// <summary>
        /// Each of these names must equal a child of the hall's scene node. GetJuanzhouobj finds
        /// carousel objects by them, and ClickJuanzhou passes the hit object's name into
        /// OnClickJuanzhou, which compares it against them.
        /// </summary>
        public static string g_JuanzhouName_Pve = "juanzhou_RenJiDuiZhan";
        public static string g_JuanzhouName_LadderMatch = "juanzhou_TianTi";
        public static string g_JuanzhouName_NowMatch = "juanzhou_XianMoZhanChang";
        public static string g_JuanzhouName_UnFinish = "juanzhou_Next";

        /// <summary>
        /// Prefix of the DOTween id of each object's idle bobbing sequence. The object's name is
        /// appended, so bobs can be killed or resumed per object.
        /// </summary>
        public const string JuanzhouLoopAnimName = "JuanzhouLoopAnim";

        string[] m_OpenBtn = { "MainUiCanvas/Down/kazu", "scene/" + g_JuanzhouName_UnFinish, "scene/" + g_JuanzhouName_NowMatch, "MainUiCanvas/SealedDeck" };

        /// <summary>
        /// Static, so once OnClickPlayerInfo sets it, ShowPackageTips keeps the card package tip
        /// hidden for the rest of the run.
        /// </summary>
        public static bool g_HasShowPackageTip = false;

        /// <summary>
        /// When set, ShowHallGuide hides the guide instead of checking welcome progress.
        /// </summary>
        public static bool m_OnTest_DontShowGuide = false;

        /// <summary>
        /// Hides the same three InitAnimationPos roots that GuideTalk hides three seconds after the
        /// hall intro animation.
        /// </summary>
        void test()
        {
            // init pose
            UiUtil.SafeActiveObject(GetObject().transform.Find("scene/InitAnimationPos"), false);
            UiUtil.SafeActiveObject(GetObject().transform.Find("scene/InitAnimationPos (1)"), false);
            UiUtil.SafeActiveObject(GetObject().transform.Find("scene/InitAnimationPos (2)"), false);
        }

        public static HallScene GetInstance()
        {
            // Yields null when no UI is registered under EUiTag.Hall, or when the registered one
            // is not a HallScene, because of the as cast.
            return UiMgr.GetInstance().GetUiByTag(EUiTag.Hall) as HallScene;
        }

        public static Transform GetTaskForm()
        {
            // These static getters return null whenever the hall is not open or has no object yet,
            // so callers must check. Otherwise they return the named child, which is itself null
            // if the path is absent.
            if ( GetInstance() != null  && GetInstance().GetObject() != null )
            {
                return GetInstance().GetObject().transform.Find("MainUiCanvas/Down/task");
            }
            return null;
        }

        public static Transform Get7DayForm()
        {
            if (GetInstance() != null && GetInstance().GetObject() != null)
            {
                return GetInstance().GetObject().transform.Find("MainUiCanvas/Day5Quest");
            }
            return null;
        }

        public static Transform GetRandomShopForm()
        {
            if (GetInstance() != null && GetInstance().GetObject() != null)
            {
                return GetInstance().GetObject().transform.Find("MainUiCanvas/RandomShop");
            }
            return null;
        }

        public static Transform GetShopForm()
        {
            if (GetInstance() != null && GetInstance().GetObject() != null)
            {
                return GetInstance().GetObject().transform.Find("MainUiCanvas/shop");
            }
            return null;
        }

        public static Transform GetZukaForm()
        {
            if (GetInstance() != null && GetInstance().GetObject() != null)
            {
                return GetInstance().GetObject().transform.Find("MainUiCanvas/Down/kazu");
            }
            return null;
        }

        public static Transform GetPveNode()
        {
            if (GetInstance() != null && GetInstance().GetObject() != null)
            {
                return GetInstance().GetObject().transform.Find("MainUiCanvas/GuideNode_OpenPve");
            }
            return null;
        }

        /// <summary>
        /// Both arguments are ignored; nothing about the tag or style is kept on the instance.
        /// </summary>
        public static HallScene Create(EUiTag tag, UiOpenOptionAndStyle style)
        {
            HallScene ui = new HallScene();
            return ui;
        }

        /// <summary>
        /// Caches the client connection once, so OnClickConstructDeck writes to the connection that
        /// existed when the hall was constructed.
        /// </summary>
        public HallScene()
        {
            m_NetFramework = NetFramework.GetInstance();
            m_WorldConn = m_NetFramework.GetClientConnection();
        }

        /// <summary>
        /// Builds the hall in a fixed order. Buttons and their visibility come first, then carousel
        /// input and slots: m_posIndex must exist before the MainClickbtn slots are set and before
        /// JuanzhouRound(0) snaps the objects. After that come the m_SubUi request, red points, the
        /// guide or pop-ups, and finally a one-time login packet.
        /// </summary>
        public override void Init()
        {
            GameObject go = GetObject();

            SoundPlayMgr.GetInstance().PlayBgMusic("mainbg");

            Transform transCanvas = GetObject().transform.Find("MainUiCanvas");
            if (transCanvas != null)
            {
                Canvas canvas = transCanvas.GetComponent<Canvas>();
                if (canvas != null)
                {
                    // Gives the UI canvas the scene's Main Camera as its world camera.
                    canvas.worldCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
                }
            }

            // Carousel objects are looked up by tag; any that are missing are skipped when slots
            // are assigned below.
            Transform nowMatchTrans = GetJuanzhouobj(EUiTag.NowMatch);
            Transform pveTrans = GetJuanzhouobj(EUiTag.Pve);
            Transform ladderMatchTrans = GetJuanzhouobj(EUiTag.LadderMatch);
            Transform unFinishTrans = GetJuanzhouobj(EUiTag.UnFinishDup);
            m_MoneyPanel = go.transform.Find("MainUiCanvas/Panel_Money");
            UiUtil.UpdateMoneyNum(m_MoneyPanel, EMoneyType.Money);
            UiUtil.UpdateMoneyNum(m_MoneyPanel, EMoneyType.YuanBao);

            UiUtil.BtnAddOnClickListener(go.transform, "MainUiCanvas/Down/kazu", this.OnClickZuka);
            UiUtil.BtnAddOnClickListener(go.transform, "MainUiCanvas/Down/setting", this.OnClickSetting);
            UiUtil.BtnAddOnClickListener(go.transform, "MainUiCanvas/Down/rankBtn", this.OnClickRankBtn);
            UiUtil.BtnAddOnClickListener(go.transform, "MainUiCanvas/Down/watchRoomBtn", this.OnClickWatchListBtn);

            Transform btn_Teacher = go.transform.FindChild("MainUiCanvas/Down/Btn_Teacher");
            // Unlike most buttons here, Btn_Teacher and its point child are dereferenced directly,
            // so the prefab must contain both; the point mirrors the teacher red-point state.
            UiUtil.BtnAddOnClickListener(btn_Teacher.gameObject, this.OnClickTeacherBtn);
            btn_Teacher.FindChild("point").gameObject.SetActive(Player.GetLocalPlayer().m_Teacher.HasRedpointTip());
            UiUtil.BtnAddOnClickListener(go.transform, "MainUiCanvas/Down/task", this.OnClickQuestBtn);
            UiUtil.BtnAddOnClickListener(go.transform, "MainUiCanvas/playerInfo/Image", this.OnClickPlayerInfo);
            UiUtil.BtnAddOnClickListener(go.transform, "MainUiCanvas/shop", this.OnShopBtn);
            UiUtil.BtnAddOnClickListener(go.transform, "MainUiCanvas/SealedDeck", this.OnClickNow8Match);
            UiUtil.BtnAddOnClickListener(go.transform, "MainUiCanvas/ConstructDeck", this.OnClickConstructDeck);
            UiUtil.BtnAddOnClickListener(go.transform, "MainUiCanvas/NewPlayerLadderMatch", this.OnClickNewPlayerLadderMatch);
            UiUtil.BtnAddOnClickListener(go.transform, "MainUiCanvas/FirstChargeBtn", this.OnFirstCharge);
            UiUtil.BtnAddOnClickListener(go.transform, "MainUiCanvas/MonathCardBtn", this.OnMonathCard);
            UiUtil.BtnAddOnClickListener(go.transform, "MainUiCanvas/ChengzBtn", this.OnChengz);
            // The month card and Chengz buttons start hidden; the channel branch below turns on at
            // most one of them.
            go.transform.FindChild("MainUiCanvas/MonathCardBtn").gameObject.SetActive(false);
            go.transform.FindChild("MainUiCanvas/ChengzBtn").gameObject.SetActive(false);

            // For the channel named here, all three purchase buttons stay hidden. Otherwise the
            // first-charge red point shows when there is no first purchase and the button was
            // never clicked (IsShowFirstPay still -1), or when the first purchase exists but the
            // second tier does not. Once the second tier is bought, the first-charge button hides
            // and the month card button shows; if a month card is already valid, the Chengz button
            // shows instead until its flag is set.
            if (MainMonoBehaviour.s_ChannelName == "steam")
            {
                go.transform.FindChild("MainUiCanvas/FirstChargeBtn").gameObject.SetActive(false);
                go.transform.FindChild("MainUiCanvas/MonathCardBtn").gameObject.SetActive(false);
                go.transform.FindChild("MainUiCanvas/ChengzBtn").gameObject.SetActive(false);
            }
            else
            {
                if (!Player.GetLocalPlayer().HasFlag(((uint)EPlayerFlag.HasFirstPay))) // 没有买过首冲
                {
                    if (Util.GetSaveIndex("IsShowFirstPay") == -1) // 没有显示过
                    {
                        go.transform.FindChild("MainUiCanvas/FirstChargeBtn/point").gameObject.SetActive(true);
                    }
                }
                else if (!Player.GetLocalPlayer().HasFlag(((uint)EPlayerFlag.HasOrderSecondGearNo))) // 没有买过二档
                {
                    go.transform.FindChild("MainUiCanvas/FirstChargeBtn/point").gameObject.SetActive(true);
                }

                if (Player.GetLocalPlayer().HasFlag(((uint)EPlayerFlag.HasOrderSecondGearNo))) // 买过2档
                {
                    go.transform.FindChild("MainUiCanvas/FirstChargeBtn").gameObject.SetActive(false);

                    if (!Player.GetLocalPlayer().HasValidMonthCard())
                    {
                        go.transform.FindChild("MainUiCanvas/MonathCardBtn").gameObject.SetActive(true);
                    }
                    else if (!Player.GetLocalPlayer().HasFlag(((uint)EPlayerFlag.HasGetChengZhangJiJing)))
                    {
                        go.transform.FindChild("MainUiCanvas/ChengzBtn").gameObject.SetActive(true);
                    }
                }
            }

            // The new-player ladder entry disappears once its reward flag is set.
            if (Player.GetLocalPlayer().HasFlag(((uint)EPlayerFlag.HasGetNewPlayerLadderReward)))
            {
                go.transform.FindChild("MainUiCanvas/NewPlayerLadderMatch").gameObject.SetActive(false);
            }

            // All carousel input comes through this one touch surface. Drags rotate or nudge the
            // objects, and a click is resolved to an object by the raycast in ClickJuanzhou.
            Transform tc_2 = go.transform.FindChild("scene/TouchObj");
            if (tc_2)
            {
                EventTriggerListener.Get(tc_2.gameObject).onBeginDragArg1 = BeginDragJuanzhou;
                EventTriggerListener.Get(tc_2.gameObject).onDragArg1 = DragJuanzhou;
                EventTriggerListener.Get(tc_2.gameObject).onEndDragArg1 = EndDragJuanzhou;
                EventTriggerListener.Get(tc_2.gameObject).onClick = ClickJuanzhou;
            }

            // Built only on this instance's first Init. A missing or negative saved slot falls
            // back to the default layout UnFinishDup=2, NowMatch=3, LadderMatch=4, Pve=1, so Pve
            // starts in the front slot.
            if (m_posIndex == null)
            {
                m_posIndex = new int[4];
                m_posIndex[0] = Util.GetSaveIndex("posIndex0") >= 0 ? Util.GetSaveIndex("posIndex0") : 2;
                m_posIndex[1] = Util.GetSaveIndex("posIndex1") >= 0 ? Util.GetSaveIndex("posIndex1") : 3;
                m_posIndex[2] = Util.GetSaveIndex("posIndex2") >= 0 ? Util.GetSaveIndex("posIndex2") : 4;
                m_posIndex[3] = Util.GetSaveIndex("posIndex3") >= 0 ? Util.GetSaveIndex("posIndex3") : 1;
            }

            // Copies each saved slot onto its object's MainClickbtn. The m_posIndex order used
            // here (0 UnFinishDup, 1 NowMatch, 2 LadderMatch, 3 Pve) must match JuanzhouRound and
            // JuanzhouGotoFront.
            if ( unFinishTrans )
            {
                Util.AddComponent<MainClickbtn>(unFinishTrans.gameObject).m_PosIndex = m_posIndex[0];
            }
            if ( nowMatchTrans )
            {
                Util.AddComponent<MainClickbtn>(nowMatchTrans.gameObject).m_PosIndex = m_posIndex[1];
            }
            if ( ladderMatchTrans )
            {
                Util.AddComponent<MainClickbtn>(ladderMatchTrans.gameObject).m_PosIndex = m_posIndex[2];
            }
            if ( pveTrans )
            {
                Util.AddComponent<MainClickbtn>(pveTrans.gameObject).m_PosIndex = m_posIndex[3];
            }

            Transform left = go.transform.FindChild("scene/juanzhou_left");
            if ( left )
            {
                EventTriggerListener.Get(left.gameObject).onClick = JuanzhouRoundLeft;
                left.gameObject.SetActive(m_bShowArrowBtn);
            }
            Transform right = go.transform.FindChild("scene/juanzhou_right");
            if ( right )
            {
                EventTriggerListener.Get(right.gameObject).onClick = JuanzhouRoundRight;
                right.gameObject.SetActive(m_bShowArrowBtn);
            }

            // Direction 0 snaps every object to its saved slot without animation, starts its idle
            // bob and applies front-slot colouring. It also re-saves the slots and sends
            // OnJuanzhouMoveBegin. All of this is skipped if a carousel mode UI is already open or
            // dragging is locked.
            JuanzhouRound(0);

            UpdatePlayerInfo();

            Canvas canvas2 = go.transform.Find("MainUiCanvas").GetComponent<Canvas>();
            if (canvas2 != null)
            {
                canvas2.worldCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
            }

            ChatBox.ActiveChatUi(true);
            ChatBox.GetInstance().EnterHomeView();

            // showMsgBox stays true only when a carousel mode or the match room is being reopened;
            // in that case the guide and the first-login pop-ups below are skipped.
            bool showMsgBox = true;
            if (m_SubUi != null)
            {
                // A player still queued for a match overrides the requested sub-UI. Now8Matching
                // and NewPlayerLadderMatching reopen the match room, and WeekLadderMatching
                // reopens the week ladder UI.
                if (Player.GetLocalPlayer().HasStatus(EPlayerStatus.Now8Matching))
                {
                    m_SubUi.m_OpenSubTag = EUiTag.MatchRoom;
                }
                else if (Player.GetLocalPlayer().HasStatus(EPlayerStatus.WeekLadderMatching))
                {
                    m_SubUi.m_OpenSubTag = EUiTag.WeekLadder;
                }
                else if (Player.GetLocalPlayer().HasStatus(EPlayerStatus.NewPlayerLadderMatching))
                {
                    m_SubUi.m_OpenSubTag = EUiTag.MatchRoom;
                }
            }

            if (m_SubUi != null && m_SubUi.m_OpenSubTag == EUiTag.LadderMatch)
            {
                // Carousel modes are reopened with bImmediately true, which snaps the matching
                // object to slot 1 before opening it, and they receive m_SubUi.m_Arg.
                OnClickJuanzhou(g_JuanzhouName_LadderMatch, true, m_SubUi.m_Arg);
            }
            else if (m_SubUi != null && m_SubUi.m_OpenSubTag == EUiTag.Pve)
            {
                OnClickJuanzhou(g_JuanzhouName_Pve, true, m_SubUi.m_Arg);
            }
            else if (m_SubUi != null && m_SubUi.m_OpenSubTag == EUiTag.NowMatch)
            {
                OnClickJuanzhou(g_JuanzhouName_NowMatch, true, m_SubUi.m_Arg);
            }
            else if (m_SubUi != null && m_SubUi.m_OpenSubTag == EUiTag.MatchRoom)
            {
                // The match room reopens only while the player still holds one; otherwise nothing
                // opens on this path.
                if (Player.GetLocalPlayer().m_MatchRoom != null)
                {
                    MatchRoomUI.OpenUI(UiOpenOptionAndStyle.OPEN_FULL_SCENE_L1, MatchRoomUI.ESubUIType.MatchRoom, Player.GetLocalPlayer().m_MatchRoom.m_MatchId, Player.GetLocalPlayer().m_MatchRoom);
                }
            }
            else if (m_SubUi != null && m_SubUi.m_OpenSubTag == EUiTag.UnFinishDup)
            {
                OnClickJuanzhou(g_JuanzhouName_UnFinish, true, m_SubUi.m_Arg);
            }
            else
            {
                showMsgBox = false;
                // Any other requested tag except Hall, None and PlayerDetail opens as an ordinary
                // UI with its stored option and style; the week ladder request chosen above ends
                // up here.
                if (m_SubUi != null && m_SubUi.m_OpenSubTag != EUiTag.Hall 
                    && m_SubUi.m_OpenSubTag != EUiTag.None 
                    && m_SubUi.m_OpenSubTag != EUiTag.PlayerDetail)
                {
                    UiMgr.GetInstance().OpenUi(m_SubUi.m_OpenSubTag, m_SubUi.m_OptionAndStyle, null);
                }
            }

            UpdatePlayerMainUI();
            if ( m_SubUi != null )
            {
                if (m_SubUi.m_SocialUiStatus != null)
                {
                    if (m_SubUi.m_SocialUiStatus.m_ChatOpend)
                    {
                        ChatBox.GetInstance().OnOpenChatBox();
                    }

                    if (m_SubUi.m_SocialUiStatus.m_FriendOpend)
                    {
                        FriendsScene.GetInstance().OnOpen();
                    }
                }
            }

            ShowPlayerHeadTip();
            ShowPlayerTaskTip();
            Show7DayTip();
            ShowRandomShopTip();
            UiUtil.UpdateSocialBtn();

            // The guide and pop-ups are considered only when nothing was reopened. If
            // ShowHallGuide does not take over the screen, the next queued pop-up shows when none
            // is on screen. On the first hall entry after the welcome levels are finished,
            // NoticeUi_Open is also requested.
            if (showMsgBox == false) {
                if (ShowHallGuide(true) == false)
                {
                    // 第一次登陆弹窗公告
                    if (PopUIMgr.GetInstance().m_PopUIArgs.Count > 0
                        && PopUIMgr.GetInstance().m_CurrentPopUIArg == null)
                    {
                        PopUIMgr.GetInstance().ShowNextPopUI();
                    }

                    // 真正显示主界面
                    if (Player.m_LocalPlayer.m_IsFirstInitHall
                        && Player.GetLocalPlayer().m_DupScene.IsFinishWelcome())
                    {
                        MainMonoBehaviour.s_MainCamera.SendMessage("OnCallLuaFun", "NoticeUi_Open");
                    }
                }
            }

            // FinishedGetAllData is sent once per login, on the first hall Init. The flag is
            // cleared before the packet is written, so later Inits skip it.
            if (Player.m_LocalPlayer.m_IsFirstInitHall)
            {
                Player.m_LocalPlayer.m_IsFirstInitHall = false;

                ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
                conn.BeginWritePacket((int)EWorldLoginPacket.FinishedGetAllData);
                conn.EndPacket();
            }

            ShowPackageTips();
        }

        /// <summary>
        /// Hides the player-info red point whenever MainUiCanvas and playerInfo/point both exist;
        /// no case in it shows the point.
        /// </summary>
        public void ShowPlayerHeadTip()
        {
            Transform trans = GetObject().transform.FindChild("MainUiCanvas");
            int count = Player.GetLocalPlayer().m_Bag.GetItemCount(10001);
            if ( trans == null )
            {
                return;
            }
            Transform transPoint = trans.FindChild("playerInfo/point");
            if ( transPoint == null )
            {
                return;
            }
            transPoint.gameObject.SetActive(false);
        }

        public void ShowPlayerTaskTip()
        {
            Transform trans = GetTaskForm();
            if ( trans == null )
            {
                return;
            }
            Transform transPoint = trans.FindChild("point");
            if ( transPoint == null )
            {
                return;
            }
            // The quest red point shows only when some quest reward can be claimed and OpenMgr has
            // unlocked the Quest UI.
            bool isEnable = Player.GetLocalPlayer().m_Quest.CanRewardQuest();
            if ( OpenMgr.IsOpenedUI(EUiTag.Quest) == false )
            {
                isEnable = false;
            }
            transPoint.gameObject.SetActive(isEnable);
        }

        public void Show7DayTip()
        {
            Transform trans = Get7DayForm();
            if ( trans == null )
            {
                return;
            }
            // The whole 7-day entry is hidden when there are no 7-day quests. It is also hidden
            // when at least one reward has been taken and nothing more can be claimed. Otherwise
            // its red point follows CanReward7DayQuest, gated by LuaUi9 being unlocked.
            if ( Player.GetLocalPlayer().m_Quest.m_7DayQuests.Count <= 0 )
            {
                trans.gameObject.SetActive(false);
                return;
            }
            bool isEnable = Player.GetLocalPlayer().m_Quest.CanReward7DayQuest();
            if ( Player.GetLocalPlayer().m_Quest.m_7DayRewardGet.Count > 0 && !isEnable )
            {
                trans.gameObject.SetActive(false);
                return;
            }
            Transform transPoint = trans.FindChild("point");
            if ( transPoint == null )
            {
                return;
            }
            if ( OpenMgr.IsOpenedUI(EUiTag.LuaUi9) == false )
            {
                isEnable = false;
            }
            transPoint.gameObject.SetActive(isEnable);
        }

        public void ShowRandomShopTip()
        {
            bool isEnable = false;
            // The random shop point shows when the refresh countdown has reached 0 or below and
            // LuaUi11 is unlocked.
            if ( Player.GetLocalPlayer().m_Bag.m_LeftRandShopRefreshTime <= 0 )
            {
                isEnable = true;
            }

            Transform trans = GetRandomShopForm();
            if ( trans == null )
            {
                return;
            }
            Transform transPoint = trans.FindChild("point");
            if ( transPoint == null )
            {
                return;
            }
            if ( OpenMgr.IsOpenedUI(EUiTag.LuaUi11) == false )
            {
                isEnable = false;
            }
            transPoint.gameObject.SetActive(isEnable);
        }

        /// <summary>
        /// Always reports the kazu entry as open, so the first flag from GetPlayerMainUI is always
        /// 1.
        /// </summary>
        public bool GetKazuOpen()
        {
            return true;
        }

        /// <summary>
        /// True when the local player's level is at least lvl; the three getters below unlock at
        /// levels 4, 5 and 10.
        /// </summary>
        public bool GetOpenByLvl(ushort lvl)
        {
            if (Player.GetLocalPlayer().m_Level >= lvl)
                return true;
            return false;
        }
        public bool GetFengshen()
        {
            return GetOpenByLvl(4);
        }

        public bool GetXianmo()
        {
            return GetOpenByLvl(5);
        }

        public bool GetXiankai()
        {
            return GetOpenByLvl(10);
        }

        /// <summary>
        /// Appends four 0/1 flags to vec in a fixed order: kazu, level 4, level 5, level 10. For
        /// example, a level 5 player adds 1,1,1,0. vec is appended to, not cleared.
        /// </summary>
        public void GetPlayerMainUI( List<uint> vec )
        {
            if ( GetKazuOpen() )
            {
                vec.Add(1);
            }
            else
            {
                vec.Add(0);
            }

            if ( GetFengshen() )
            {
                vec.Add(1);
            }
            else
            {
                vec.Add(0);
            }

            if ( GetXianmo() )
            {
                vec.Add(1);
            }
            else
            {
                vec.Add(0);
            }

            if ( GetXiankai() )
            {
                vec.Add(1);
            }
            else
            {
                vec.Add(0);
            }
        }

        public void UpdatePlayerMainUI()
        {
        }

        /// <summary>
        /// Fills the player panel with the level text, the ladder icon from ladder level and stars,
        /// the head icon and an experience bar.
        /// </summary>
        public void UpdatePlayerInfo()
        {
            GameObject go = GetObject();

            Transform playerTrans = go.transform.FindChild("MainUiCanvas/playerInfo");
            Transform playerIconTrans = playerTrans.FindChild("playerIcon");
            playerTrans.FindChild("lvlBg/lvl").gameObject.GetComponent<UnityEngine.UI.Text>().text = Player.GetLocalPlayer().m_Level.ToString();

            Transform xj = playerTrans.FindChild("xj");
            Player.GetLocalPlayer().GetMaxLadderType();
            HeadImageMgr.Instance().SetXianJieIcon(xj, Player.GetLocalPlayer().GetLadderLvl(), Player.GetLocalPlayer().GetLadderStar(), true);

            HeadImageMgr.SetPlayerIcon(playerIconTrans, Player.m_LocalPlayer.m_IconID, Player.m_LocalPlayer.m_Sex);

            // The bar width is the tempExp template width scaled by exp over needed exp, never
            // below 50. With a 400-wide template, 30/120 gives 100, and 5/120 gives 16.7, which is
            // raised to 50. When needed exp is 0 the bar takes the full template width.
            Transform expTrans = go.transform.FindChild("MainUiCanvas/playerInfo/expBg/exp");
            Vector2 wh = go.transform.FindChild("MainUiCanvas/playerInfo/expBg/tempExp").GetComponent<UnityEngine.RectTransform>().sizeDelta;
            float width = wh.x;

            uint needExp = Player.GetLocalPlayer().m_UpNeedExp;
            if ( needExp > 0 )
            {
                width = Player.GetLocalPlayer().m_Exp / (float)needExp * width;

                if ( width < 50 )
                {
                    width = 50;
                }
            }
            expTrans.GetComponent<UnityEngine.RectTransform>().sizeDelta = new Vector2(width, wh.y);
        }

        /// <summary>
        /// Reads the whole file at path, from offset 0, into an array sized to the file length with
        /// a single Read call, then closes the stream.
        /// </summary>
        byte[] ReadPNG(string path)
        {
            FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
            fs.Seek(0, SeekOrigin.Begin);
            byte[] bytes = new byte[fs.Length];
            fs.Read(bytes, 0, (int)fs.Length);

            fs.Close();
            fs.Dispose();
            fs = null;

            return bytes;
        }

        /// <summary>
        /// Saves PlayerInfoSelect as 0 before opening PlayerInfo. It also marks the card package
        /// tip as seen, so it stays hidden for the rest of the run.
        /// </summary>
        public void OnClickPlayerInfo()
        {
            Util.SetSaveIndex("PlayerInfoSelect", 0);
            UiMgr.GetInstance().OpenUi(EUiTag.PlayerInfo, UiOpenOptionAndStyle.OPEN_FULL_SCENE_HIDDEN);

            g_HasShowPackageTip = true;
            Transform trans = GetObject().transform.FindChild("MainUiCanvas");
            if (trans != null)
            {
                trans.FindChild("playerInfo/hasCardPackageTip").gameObject.SetActive(false);
            }
        }

        public void OnClickSetting()
        {
            UiMgr.GetInstance().OpenUi(EUiTag.Setting, UiOpenOptionAndStyle.OPEN_POPUP_SCENE);
        }

        /// <summary>
        /// The feature buttons from here on share one pattern: open the UI when OpenMgr reports it
        /// unlocked, otherwise show that feature's localized not-open tip.
        /// </summary>
        public void OnClickRankBtn()
        {
            if (OpenMgr.IsOpenedUI(EUiTag.RankList))
            {
                UiMgr.GetInstance().OpenUi(EUiTag.RankList, UiOpenOptionAndStyle.OPEN_FULL_SCENE_HIDDEN);
            }
            else
            {
                MessageBox.ShowUpTipString(Util.GetString("Tips_RankListUiNotOpen"), true);
            }
        }

        public void OnClickWatchListBtn()
        {
            if (OpenMgr.IsOpenedUI(EUiTag.WatchList))
                UiMgr.GetInstance().OpenUi(EUiTag.WatchList, UiOpenOptionAndStyle.OPEN_FULL_SCENE_HIDDEN);
            else
                MessageBox.ShowUpTipString(Util.GetString("Tips_WatchListUiNotOpen"), true);
        }

        public void OnClickTeacherBtn()
        {
            if (OpenMgr.IsOpenedUI(EUiTag.TeccherUi))
                UiMgr.GetInstance().OpenUi(EUiTag.TeccherUi, UiOpenOptionAndStyle.OPEN_FULL_SCENE_HIDDEN);
            else
                MessageBox.ShowUpTipString(Util.GetString("Tips_TeccherUiNotOpen"), true);
        }

        public void OnClickQuestBtn()
        {
            if (OpenMgr.IsOpenedUI(EUiTag.Quest))
            {
                UiMgr.GetInstance().OpenUi(EUiTag.Quest, UiOpenOptionAndStyle.OPEN_FULL_SCENE_HIDDEN);
            }
            else
            {
                MessageBox.ShowUpTipString(Util.GetString("Tips_QuestUiNotOpen"), true);
            }
        }

        public void OnShopBtn()
        {
            if (OpenMgr.IsOpenedUI(EUiTag.Shop))
            {
                UiMgr.GetInstance().OpenUi(EUiTag.Shop, UiOpenOptionAndStyle.OPEN_FULL_SCENE_HIDDEN);
            }
            else
            {
                MessageBox.ShowUpTipString(Util.GetString("Tips_ShopUiNotOpen"), true);
            }
        }

        public void OnPersonageBtn()
        {
            UiMgr.GetInstance().OpenUi(EUiTag.PlayerInfo, UiOpenOptionAndStyle.OPEN_FULL_SCENE_HIDDEN);
        }

        public void OnClickZuka()
        {
            if (OpenMgr.IsOpenedUI(EUiTag.Deck))
            {
                // The deck UI opens with a DeckUI.CreateArg for ESceneType.None as its argument.
                UiMgr.GetInstance().OpenUi(EUiTag.Deck, UiOpenOptionAndStyle.OPEN_FULL_SCENE_WITH_ARG(new DeckUI.CreateArg(ESceneType.None)));
            }
            else
            {
                MessageBox.ShowUpTipString(Util.GetString("Tips_DeckUiNotOpen"), true);
            }
        }

        public void OnClickNow8Match()
        {
            if (OpenMgr.IsOpenedUI(EUiTag.Now8MatchEntry))
            {
                UiMgr.GetInstance().OpenUi(EUiTag.Now8MatchEntry, UiOpenOptionAndStyle.OPEN_FULL_SCENE_HIDDEN);
            }
            else
            {
                MessageBox.ShowUpTipString(Util.GetString("OnNoOpenXianKai"), true);
            }
        }

        public void OnClickConstructDeck()
        {
            if (OpenMgr.IsOpenedUI(EUiTag.WeekLadder))
            {
                // Opening the WeekLadder UI is followed by a WeekLadder_GetIn packet with no body
                // on the cached world connection.
                UiMgr.GetInstance().OpenUi(EUiTag.WeekLadder, UiOpenOptionAndStyle.OPEN_FULL_SCENE_HIDDEN);
                // 进入
                m_WorldConn.BeginWritePacket((int)EMatchPacket.WeekLadder_GetIn);
                m_WorldConn.EndPacket();
            }
            else
            {
                MessageBox.ShowUpTipString(Util.GetString("OnNoOpenGouZhu"), true);
            }
        }

        public void OnClickNewPlayerLadderMatch()
        {
            if (OpenMgr.IsOpenedUI(EUiTag.NewPlayerLadderMatch))
            {
                // An unfinished new-player ladder room is resumed in MatchRoomUI. With no room, a
                // room of another type or a finished room, the entry UI opens instead.
                MatchRoom mr = Player.GetLocalPlayer().m_MatchRoom;
                if (mr != null && mr.m_SceneType == ESceneType.NewPlayerLadder && !mr.m_IsFinish)
                {
                    MatchRoomUI.OpenUI(UiOpenOptionAndStyle.OPEN_FULL_SCENE_L1, MatchRoomUI.ESubUIType.MatchRoom, mr.m_MatchId, mr);
                }
                else
                {
                    UiMgr.GetInstance().OpenUi(EUiTag.NewPlayerLadderMatch, UiOpenOptionAndStyle.OPEN_FULL_SCENE_HIDDEN);
                }
            }
            else
            {
                MessageBox.ShowUpTipString(Util.GetString("OnNoNewPlayerLadderMatch"), true);
            }
        }

        public void OnFirstCharge()
        {
            // Saving IsShowFirstPay as 0 moves it off -1, so Init stops turning on the red point
            // for a player without the first purchase; the point is also hidden immediately.
            MainMonoBehaviour.s_MainCamera.SendMessage("OnCallLuaFun", "OpenFirstChargeUi");

            Util.SetSaveIndex("IsShowFirstPay", 0);
            this.GetObject().transform.FindChild("MainUiCanvas/FirstChargeBtn/point").gameObject.SetActive(false);

        }

        public void OnMonathCard()
        {
            // 打开充值界面
            MainMonoBehaviour.s_MainCamera.SendMessage("OnCallLuaFun", "OpenBuyUi");
        }

        public void OnChengz()
        {
            // Packs the function name and argument into a JSON object with fun and arg keys, and
            // sends it as a single string to the main camera's OnCallLuaFunWithArg handler.
            JsonData paramdata = new JsonData();
            paramdata["fun"] = "ActivityGetCommonInfo";
            paramdata["arg"] = "6"; // 6==成长基金。
            MainMonoBehaviour.s_MainCamera.SendMessage("OnCallLuaFunWithArg", JsonMapper.ToJson(paramdata));
        }

        public void SetShowChatBtn(bool isShow)
        {
            GameObject go = GetObject();
            Transform trans = go.transform.FindChild("MainUiCanvas").FindChild("chatBtn");
            // A show request is downgraded to hide when OpenMgr has not unlocked chatBtn; a hide
            // request always hides.
            if ( isShow )
            {
                if (OpenMgr.IsOpenedSubUI("chatBtn") == false)
                {
                    isShow = false;
                }
            }

            trans.gameObject.SetActive(isShow);
        }

        /// <summary>
        /// Shows or hides only MainUiCanvas; the carousel scene is left as it is.
        /// </summary>
        public void ShowUI( bool show )
        {
            if ( GetObject() == null )
            {
                return;
            }
            GetObject().transform.Find("MainUiCanvas").gameObject.SetActive(show);
        }

        /// <summary>
        /// Returns the hall to idle after a carousel mode closes. It shows the UI, re-enables
        /// dragging, resets each MainClickbtn, snaps every object to its current slot with
        /// direction 0, and zeroes the move counter. The snap is what lets SetjuanzhouPos replay
        /// the front object's open animation and fade the UI in while m_CurrentOpenIndex still
        /// records slot 1.
        /// </summary>
        public void ResetHall()
        {
            if ( GetObject() == null )
            {
                return;
            }
            ShowUI(true);
            m_CanDragJuanzhou = true;
            Transform trans1 = GetJuanzhouobj(EUiTag.NowMatch);
            Transform trans2 = GetJuanzhouobj(EUiTag.Pve);
            Transform trans3 = GetJuanzhouobj(EUiTag.LadderMatch);
            Transform trans4 = GetJuanzhouobj(EUiTag.UnFinishDup);
            trans1.GetComponent<MainClickbtn>().ResetJuanzhouBtn();
            trans2.GetComponent<MainClickbtn>().ResetJuanzhouBtn();
            trans3.GetComponent<MainClickbtn>().ResetJuanzhouBtn();
            trans4.GetComponent<MainClickbtn>().ResetJuanzhouBtn();
            SetjuanzhouPos(trans1, 0);
            SetjuanzhouPos(trans2, 0);
            SetjuanzhouPos(trans3, 0);
            SetjuanzhouPos(trans4, 0);
            m_JuanzhouMoveCount = 0;

            Transform left = GetObject().transform.FindChild("scene/juanzhou_left");
            if ( left )
            {
                left.gameObject.SetActive(m_bShowArrowBtn);
            }

            Transform right = GetObject().transform.FindChild("scene/juanzhou_right");
            if ( right )
            {
                right.gameObject.SetActive(m_bShowArrowBtn);
            }
        }

        public override void SetActive(bool active)
        {
            base.SetActive(active);

            // The carousel is reset and the guide re-evaluated only on activation with no carousel
            // mode open. The tip refreshes after this block run on both activation and
            // deactivation.
            if ( active )
            {
                if ( UiMgr.s_SpecialProcessChat )
                {
                    ChatBox.GetInstance().EnterHomeView();
                }
                if (SubUIIsOpen() == false)
                {
                    ResetHall();

                    ShowHallGuide(true);
                }
            }

            ShowPlayerHeadTip();
            ShowPlayerTaskTip();
            ShowPackageTips(false);
            Show7DayTip();
            ShowRandomShopTip();

            // refresh first pay btn show.
            GameObject go = GetObject();
            // This refresh can only turn the first-charge point on. After the first purchase and
            // before the second tier, it forces the point on again even if OnFirstCharge hid it.
            if (Player.GetLocalPlayer().HasFlag(((uint)EPlayerFlag.HasFirstPay))
                && !Player.GetLocalPlayer().HasFlag(((uint)EPlayerFlag.HasOrderSecondGearNo))) // 没有买过二档
            {
                    go.transform.FindChild("MainUiCanvas/FirstChargeBtn/point").gameObject.SetActive(true);
            }

            Transform btnPointTrans = go.transform.FindChild("MainUiCanvas/Down/Btn_Teacher").FindChild("point");
            btnPointTrans.gameObject.SetActive(Player.GetLocalPlayer().m_Teacher.HasRedpointTip());
        }

        /// <summary>
        /// The card package tip shows only when all of these hold: needHiden is false, it was not
        /// seen this run, the bag holds item 10001, the saved hasShowCardPackageTip is below 1, and
        /// the Shop is unlocked.
        /// </summary>
        public void ShowPackageTips(bool needHiden = false)
        {
            bool show = false;
            int count = Player.GetLocalPlayer().m_Bag.GetItemCount(10001);
            if (!needHiden && g_HasShowPackageTip == false && count > 0)
            {
                show = true;
            }

            string saveTag = "hasShowCardPackageTip";
            if (Util.GetSaveIndex(saveTag) >= 1)
            {
                show = false;
            }

            if (OpenMgr.IsOpenedUI(EUiTag.Shop) == false)
            {
                show = false;
            }

            Transform trans = GetObject().transform.FindChild("MainUiCanvas");
            if (trans != null)
            {
                trans.FindChild("playerInfo/hasCardPackageTip").gameObject.SetActive(show);
                // The tag is saved as 1 on every call that finds MainUiCanvas, whether or not the
                // tip showed. So only the first such call can show it, and later calls hide it for
                // as long as the saved value remains.
                Util.SetSaveIndex(saveTag, 1);
            }
        }

        public bool SubUIIsOpen()
        {
           	// True while any of the four carousel mode UIs is registered in UiMgr; carousel input,
           	// rotations and bob restarts check it.
           	if (UiMgr.GetInstance().GetUiByTag(EUiTag.NowMatch) == null && UiMgr.GetInstance().GetUiByTag(EUiTag.LadderMatch) == null && UiMgr.GetInstance().GetUiByTag(EUiTag.Pve) == null && UiMgr.GetInstance().GetUiByTag(EUiTag.UnFinishDup) == null)
                return false;
            return true;
        }
        public void BeginDragJuanzhou(GameObject obj, UnityEngine.EventSystems.PointerEventData eventData)
        {
            // A drag that begins while a mode is open records nothing. m_TouchPos stays zero, so
            // DragJuanzhou ignores the whole drag.
            if ( SubUIIsOpen() )
            {
                return;
            }
            m_TouchPos = Input.mousePosition;
        }
        public void DragJuanzhou(GameObject obj, UnityEngine.EventSystems.PointerEventData eventData )
        {
            if ( m_CanDragJuanzhou == false )
            {
                return;
            }
            // Works in two distance bands from the drag start. Beyond three times
            // Util.MOVETOUCH_MIN_DIS, the drag counts as a swipe: it rotates one slot, then zeroes
            // m_TouchPos so the rest of the drag does nothing. Between 5 and that distance, with
            // no move animating, the objects follow the pointer.
            if ( m_TouchPos.Equals(Vector3.zero) == false )
            {
                float dis = Vector3.Distance(Input.mousePosition, m_TouchPos);
                if ( dis > Util.MOVETOUCH_MIN_DIS * 3)
                {
                    if ( m_JuanzhouMoveCount <= 0 || m_onlyOneStepMoveJuanzhou )
                    {
                        // Dragging left (x decreasing) gives direction -1, which raises every slot
                        // index by one; dragging right lowers it. While m_onlyOneStepMoveJuanzhou
                        // is true this runs even during a move.
                        JuanzhouRound(Input.mousePosition.x < m_TouchPos.x ? -1 : 1);
                    } 
                    m_TouchPos = Vector3.zero;
                    return;
                }

                if ( dis > 5 && m_JuanzhouMoveCount <= 0)
                {
                    m_IsDragState = true;

                    // stop current animaiition play.
                    Transform trans1 = GetJuanzhouobj(EUiTag.NowMatch);
                    Transform trans2 = GetJuanzhouobj(EUiTag.Pve);
                    Transform trans3 = GetJuanzhouobj(EUiTag.LadderMatch);
                    Transform trans4 = GetJuanzhouobj(EUiTag.UnFinishDup);
                    // Idle bobs and return-to-slot tweens are stopped before moving by hand,
                    // otherwise they would keep writing their own positions. Return tweens are
                    // killed without completing, so their callbacks do not restart the bob.
                    DOTween.Kill(JuanzhouLoopAnimName + trans1.name);
                    DOTween.Kill(JuanzhouLoopAnimName + trans2.name);
                    DOTween.Kill(JuanzhouLoopAnimName + trans3.name);
                    DOTween.Kill(JuanzhouLoopAnimName + trans4.name);
                    DOTween.Kill("juanzhouReturn" + trans1.GetComponent<MainClickbtn>().m_PosIndex, false);
                    DOTween.Kill("juanzhouReturn" + trans2.GetComponent<MainClickbtn>().m_PosIndex, false);
                    DOTween.Kill("juanzhouReturn" + trans3.GetComponent<MainClickbtn>().m_PosIndex, false);
                    DOTween.Kill("juanzhouReturn" + trans4.GetComponent<MainClickbtn>().m_PosIndex, false);

                    int dir = Input.mousePosition.x < m_TouchPos.x ? -1 : 1;
                    // Each object moves along the unit vector toward its neighbouring slot, scaled
                    // by this frame's horizontal delta divided by 500. For example, dragging left
                    // from slot 2 aims at slot 3: the direction is pos2 minus pos3, and the
                    // negative delta flips it toward pos3, the slot a left rotation would reach.
                    Vector3 dir_f = getJuanzhouMoveDirction(trans1.GetComponent<MainClickbtn>().m_PosIndex, dir);
                    trans1.position = trans1.position + dir_f * eventData.delta.x / 500;
                    dir_f = getJuanzhouMoveDirction(trans2.GetComponent<MainClickbtn>().m_PosIndex, dir);
                    trans2.position = trans2.position + dir_f * eventData.delta.x / 500;
                    dir_f = getJuanzhouMoveDirction(trans3.GetComponent<MainClickbtn>().m_PosIndex, dir);
                    trans3.position = trans3.position + dir_f * eventData.delta.x / 500;
                    dir_f = getJuanzhouMoveDirction(trans4.GetComponent<MainClickbtn>().m_PosIndex, dir);
                    trans4.position = trans4.position + dir_f * eventData.delta.x / 500;
                }
            }
            
        }

        public void EndDragJuanzhou(GameObject obj, UnityEngine.EventSystems.PointerEventData eventData)
        {
            // Clears the drag state. If nothing is animating and the carousel is free, every
            // object eases back to its slot, which undoes drags that nudged objects without
            // reaching the swipe distance.
            m_TouchPos = Vector3.zero;
            m_IsDragState = false;
            if ( m_JuanzhouMoveCount <= 0 )
            {
                if ( SubUIIsOpen() || m_CanDragJuanzhou == false )
                {
                    return;
                }
                Transform trans1 = GetJuanzhouobj(EUiTag.NowMatch);
                Transform trans2 = GetJuanzhouobj(EUiTag.Pve);
                Transform trans3 = GetJuanzhouobj(EUiTag.LadderMatch);
                Transform trans4 = GetJuanzhouobj(EUiTag.UnFinishDup);

                moveBackToCurrentPos(trans1);
                moveBackToCurrentPos(trans2);
                moveBackToCurrentPos(trans3);
                moveBackToCurrentPos(trans4);
            }
        }

        /// <summary>
        /// Tweens the object back to scene/pos&lt;slot&gt; over 0.3 s under id
        /// juanzhouReturn&lt;slot&gt;, so a new drag can kill it. On arrival, or at once if it is
        /// already there, the bob restarts only if the carousel is still idle and free. A missing
        /// slot transform leaves the object where it is.
        /// </summary>
        void moveBackToCurrentPos(Transform trans)
        {
            Transform trans_dst = GetObject().transform.FindChild("scene/pos" + trans.GetComponent<MainClickbtn>().m_PosIndex);
            if ( trans_dst != null )
            {
                if ( trans.position.Equals(trans_dst.position) == false )
                {
                    trans.DOMove(trans_dst.position, 0.3f).OnComplete(() =>
                    {
                        if ( m_JuanzhouMoveCount <= 0
                            && SubUIIsOpen() == false
                            && m_CanDragJuanzhou )
                        {
                            playJuanzhouLoopAnimDoTween(trans, trans.GetComponent<MainClickbtn>().m_PosIndex);
                        }
                    }).SetId("juanzhouReturn" + trans.GetComponent<MainClickbtn>().m_PosIndex);
                }
                else
                {
                    if ( m_JuanzhouMoveCount <= 0
                            && SubUIIsOpen() == false
                            && m_CanDragJuanzhou )
                    {
                        playJuanzhouLoopAnimDoTween(trans, trans.GetComponent<MainClickbtn>().m_PosIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the unit vector from slot srcPos toward the slot a rotation in dir reaches,
        /// which is srcPos minus dir, wrapping 0 to 4 and 5 to 1. Its sign is set so that
        /// multiplying by a pointer delta with the same sign as dir moves toward that slot. Returns
        /// zero when either slot transform is missing.
        /// </summary>
        Vector3 getJuanzhouMoveDirction(int srcPos, int dir)
        {
            Transform trans_src = GetObject().transform.FindChild("scene/pos" + srcPos);
            if ( trans_src == null )
            {
                return Vector3.zero;
            }

            int destPos = srcPos - dir;
            if ( destPos < 1 )
            {
                destPos = 4;
            }
            if ( destPos > 4 )
            {
                destPos = 1;
            }

            Transform trans_dst = GetObject().transform.FindChild("scene/pos" + destPos);
            if ( trans_dst == null )
            {
                return Vector3.zero;
            }

            Vector3 vecRes = trans_src.position - trans_dst.position;
            if ( dir > 0 )
            {
                vecRes = trans_dst.position - trans_src.position;
            }
            vecRes.Normalize();
            return vecRes;
        }

        /// <summary>
        /// Rotates all four objects by step slots: a negative direction raises every slot index, a
        /// positive one lowers it, and 0 only snaps them in place. Does nothing while a mode is
        /// open or dragging is locked. Afterwards the new slots are copied into m_posIndex in its
        /// fixed order and saved, and OnJuanzhouMoveBegin is sent.
        /// </summary>
        public void JuanzhouRound( int dirction, int step = 1 )
        {
            if ( SubUIIsOpen() )
            {
                return;
            }
            if ( m_CanDragJuanzhou == false )
            {
                return;
            }

            Transform trans1 = GetJuanzhouobj(EUiTag.NowMatch);
            Transform trans2 = GetJuanzhouobj(EUiTag.Pve);
            Transform trans3 = GetJuanzhouobj(EUiTag.LadderMatch);
            Transform trans4 = GetJuanzhouobj(EUiTag.UnFinishDup);
            SetjuanzhouPos(trans1, dirction, step);
            SetjuanzhouPos(trans2, dirction, step);
            SetjuanzhouPos(trans3, dirction, step);
            SetjuanzhouPos(trans4, dirction, step);
            m_posIndex[0] = trans4.GetComponent<MainClickbtn>().m_PosIndex;
            m_posIndex[1] = trans1.GetComponent<MainClickbtn>().m_PosIndex;
            m_posIndex[2] = trans3.GetComponent<MainClickbtn>().m_PosIndex;
            m_posIndex[3] = trans2.GetComponent<MainClickbtn>().m_PosIndex;

            Util.SetSaveIndex("posIndex0", m_posIndex[0]);
            Util.SetSaveIndex("posIndex1", m_posIndex[1]);
            Util.SetSaveIndex("posIndex2", m_posIndex[2]);
            Util.SetSaveIndex("posIndex3", m_posIndex[3]);

            JsonData paramdata = new JsonData();
            paramdata["fun"] = "OnJuanzhouMoveBegin";
            paramdata["arg"] = 0 + "";
            MainMonoBehaviour.s_MainCamera.SendMessage("OnCallLuaFunWithArg", JsonMapper.ToJson(paramdata));
        }

        public void JuanzhouRoundLeft(GameObject obj)
        {
            // Arrow buttons rotate only when no move is animating, unlike swipes in single-step
            // mode.
            if ( m_JuanzhouMoveCount <= 0 )
            {
                JuanzhouRound(-1);
            }
        }

        public void JuanzhouRoundRight(GameObject obj)
        {
            if (m_JuanzhouMoveCount <= 0)
            {
                JuanzhouRound(1);
            }
        }

        /// <summary>
        /// Moves one object step slots along dirction, wrapping on 1–4. Going negative, 4+1=5
        /// becomes 1 and 4+2=6 becomes 2; going positive, 1−1=0 becomes 4 and 1−2=−1 becomes 3. If
        /// the target slot transform is missing, nothing changes, not even the index. The new index
        /// is stored only at the end, so MainClickbtn still holds the old slot until then.
        /// </summary>
        private void SetjuanzhouPos(Transform trans, int dirction, int step = 1)
        {
            if (trans == null)
            {
                return;
            }
            int maxCount = 4;
            int ii = trans.GetComponent<MainClickbtn>().m_PosIndex;
            if (dirction < 0)
            {
                ii += step;
                if (ii > maxCount)
                {
                    ii = ii % maxCount;
                }
            }
            else if (dirction > 0)
            {
                ii -= step;
                if (ii <= 0)
                {
                    ii += maxCount;
                }
            }

            Transform transDst = GetObject().transform.FindChild("scene/pos" + ii);
            if (transDst == null)
            {
                return;
            }

            Transform trans2 = trans.FindChild("buff");//BuffImage
            if (trans2 != null)
            {
                // The buff child shows only in slot 1.
                trans2.gameObject.SetActive(ii == 1);
            }

            if ( dirction != 0 )
            {
                // Kills the idle bob so it is rebuilt later from the new rest position.
                DOTween.Kill(JuanzhouLoopAnimName + trans.name);

                float dur = m_JuanzhouMove_OneStepTime;
                Tweener moveTween;
                // A one-step move tweens position, scale, rotation and mesh colour together over
                // one step time.
                if ( step <= 1 )
                {
                    moveTween = trans.DOMove(transDst.position, dur);

                    trans.DOScale(transDst.localScale, dur);
                    trans.DORotate(transDst.eulerAngles, dur);

                    trans.GetComponent<MainClickbtn>().SetJuanzhouMeshColorByState(ii == 1, dur);
                }
                else
                {
                    // A multi-step move follows a Catmull-Rom path through each intermediate slot,
                    // one step time per slot, while a sequence chains scale, rotation and colour
                    // per slot. The path always counts upward from the current index: from slot 3
                    // with step 2 it passes slot 4 and ends at slot 1. With four slots and step 2,
                    // that upward walk ends on the same slot as ii for either direction.
                    Sequence sq = DOTween.Sequence();
                    List<Vector3> pathPoints = new List<Vector3>();
                    for (int i = 1; i <= step; ++i)
                    {
                        int stepPos = trans.GetComponent<MainClickbtn>().m_PosIndex + i;
                        if (stepPos > maxCount)
                        {
                            stepPos = stepPos % maxCount;
                        }
                        Transform transStep = GetObject().transform.FindChild("scene/pos" + stepPos);
                        if (transStep != null)
                        {
                            pathPoints.Add(transStep.position);
                            sq.Append(trans.DOScale(transStep.localScale, dur));
                            sq.Join(trans.DORotate(transStep.eulerAngles, dur));
                            foreach (Tweener colorTween in trans.GetComponent<MainClickbtn>().SetJuanzhouMeshColorByState(stepPos == 1, dur))
                            {
                                sq.Join(colorTween);
                            }
                        }
                    }
                    moveTween = trans.DOPath(pathPoints.ToArray(), dur * step, PathType.CatmullRom, PathMode.Ignore, 10);
                }

                // Runs when this object's move ends. It reads m_PosIndex, which already holds the
                // new slot by then, so zhuangshi1 plays open in slot 1 and init elsewhere.
                moveTween.OnComplete(() =>
                {
                    m_JuanzhouMoveCount -= step;
                    if (trans.Find("zhuangshi1") != null
                        && trans.Find("zhuangshi1").gameObject.activeSelf)
                    {
                        if (trans.GetComponent<MainClickbtn>().m_PosIndex == 1)
                        {
                            trans.Find("zhuangshi1").GetComponent<Animator>().Play("open");
                        }
                        else
                        {
                            trans.Find("zhuangshi1").GetComponent<Animator>().Play("init");
                        }
                    }

                    // With four one-step moves the counter goes 4→3→2→1→0, so every completion
                    // restarts its object's bob and sends OnJuanzhouMoveEnd. With two-step moves
                    // it goes 8→6→4→2→0, so only the last two completions do.
                    if (m_JuanzhouMoveCount <= 3)
                    {
                        playJuanzhouLoopAnimDoTween(trans, trans.GetComponent<MainClickbtn>().m_PosIndex);

                        JsonData paramdata = new JsonData();
                        paramdata["fun"] = "OnJuanzhouMoveEnd";
                        paramdata["arg"] = 0 + "";
                        MainMonoBehaviour.s_MainCamera.SendMessage("OnCallLuaFunWithArg", JsonMapper.ToJson(paramdata));
                    }
                });

                // Counted after the tween is created but before it can finish, since completion
                // happens on a later frame.
                m_JuanzhouMoveCount += step;

                // for stateflag effect
                if (trans.Find("zhuangshi1") != null 
                    && trans.Find("zhuangshi1").gameObject.activeSelf
                    && ii != 1 )
                {
                    trans.Find("zhuangshi1").GetComponent<Animator>().Play("init");
                }
            }
            else
            {
                // Direction 0 snaps without animation. In slot 1, if m_CurrentOpenIndex records
                // slot 1 because an object was opened there, zhuangshi1 replays open and
                // MainUiCanvas fades in over 0.5 s; otherwise zhuangshi1 jumps to opened.
                // m_CurrentOpenIndex is cleared either way, so the fade happens once per opening.
                // Other slots reset zhuangshi1 to init.
                trans.position = transDst.position;
                trans.localScale = transDst.localScale;
                trans.eulerAngles = transDst.eulerAngles;

                if ( trans.Find("zhuangshi1") != null )
                {
                    if ( ii == 1 ) //防守位并且状态开启
                    {
                        if ( m_CurrentOpenIndex >= 0 && m_CurrentOpenIndex == ii )
                        {
                            if ( trans.Find("zhuangshi1").gameObject.activeSelf  )
                                trans.Find("zhuangshi1").GetComponent<Animator>().Play("open");
                            UiUtil.SetChildrenFadeIn(GetObject().transform.Find("MainUiCanvas").gameObject, 0.5f);
                        }
                        else
                        {
                            if (trans.Find("zhuangshi1").gameObject.activeSelf)
                                trans.Find("zhuangshi1").GetComponent<Animator>().Play("opened");
                        }
                        m_CurrentOpenIndex = -1;
                    }
                    else
                    {
                        if(trans.Find("zhuangshi1").gameObject.activeSelf)
                            trans.Find("zhuangshi1").GetComponent<Animator>().Play("init");
                    }
                }

                playJuanzhouLoopAnimDoTween(trans, ii);

                trans.GetComponent<MainClickbtn>().SetJuanzhouMeshColorByState(ii == 1, -1);
            }

            trans.GetComponent<MainClickbtn>().m_PosIndex = ii;
        }

        /// <summary>
        /// Animator-driven form of the idle loop. Slot 1 loops from the start at speed 1, while
        /// other slots start at a random phase and a speed between 0.7 and 0.8, so they do not move
        /// in step.
        /// </summary>
        void playJuanzhouLoopAnim(Transform trans, int posIndex)
        {
            if ( SubUIIsOpen() )
            {
                return;
            }

            if (posIndex == 1)
            {
                trans.GetComponent<Animator>().Play("loop");
                trans.GetComponent<Animator>().SetFloat("loopspeed", 1);
            }
            else
            {
                trans.GetComponent<Animator>().Play("loop", -1, UnityEngine.Random.Range(0.0f, 1.0f));
                trans.GetComponent<Animator>().SetFloat("loopspeed", UnityEngine.Random.Range(0.7f, 0.8f));
            }
        }

        /// <summary>
        /// Builds the idle bob as an endless DOTween sequence: down by 0.003 × speed over 1.1 ×
        /// speed seconds, then back up over 1.9 × speed seconds, eased both ways. Slot 1 uses speed
        /// 1; other slots pick 0.7–0.85, which gives a smaller, quicker, unsynchronised bob. An
        /// existing sequence with the same id is resumed, not rebuilt, so it keeps the base height
        /// it first captured.
        /// </summary>
        void playJuanzhouLoopAnimDoTween(Transform trans, int posIndex)
        {
            float animSpeed = 1.0f;
            if ( posIndex != 1 )
            {
                animSpeed = UnityEngine.Random.Range(0.7f, 0.85f);
            }

            if ( DOTween.IsTweening(JuanzhouLoopAnimName + trans.name) )
            {
                DOTween.Play(JuanzhouLoopAnimName + trans.name);
            }
            else
            {
                Vector3 vPos = trans.localPosition;
                Sequence sq = DOTween.Sequence();
                sq.Append(trans.DOLocalMoveY(vPos.y - 0.003f * animSpeed, 1.1f * animSpeed, false).SetEase(Ease.InOutSine));
                sq.Append(trans.DOLocalMoveY(vPos.y, 1.9f * animSpeed, false).SetEase(Ease.InOutSine));
                sq.SetLoops(-1);
                sq.SetId(JuanzhouLoopAnimName + trans.name);
            }
        }

        public void ClickJuanzhou(GameObject obj)
        {
            // A tap is ignored while a mode is open, a move is animating or the gesture was a hand
            // drag. It raycasts up to 1000 units from the MainBgSky/bgcamera camera through the
            // pointer, hitting only the juanzhou layer. Slot 1 opens the hit object. Slot 2
            // rotates by +1 and slot 4 by -1, both bringing the tapped object to slot 1. Slot 3
            // rotates two slots only outside single-step mode.
            if ( SubUIIsOpen() || m_JuanzhouMoveCount > 0 )
            {
                return;
            }
            if ( m_IsDragState )
            {
                return;
            }
            RaycastHit hit;
            if ( Physics.Raycast(GameObject.Find("MainBgSky/bgcamera").GetComponent<Camera>().ScreenPointToRay(
                Input.mousePosition), out hit, 1000f, 1 << LayerMask.NameToLayer("juanzhou")) )
            {
                MainClickbtn mc = hit.transform.GetComponent<MainClickbtn>();
                if ( mc == null )
                {
                    return;
                }
                if (1 == mc.m_PosIndex)
                {
                    string name = hit.transform.name;
                    OnClickJuanzhou(name);
                }
                else if (2 == mc.m_PosIndex)
                {
                    JuanzhouRound( 1 );
                }
                else if (4 == mc.m_PosIndex)
                {
                    JuanzhouRound( -1 );
                }
                else if ( 3 == mc.m_PosIndex && m_onlyOneStepMoveJuanzhou == false)
                {
                    JuanzhouRound(-1, 2);
                }
            }
        }

        /// <summary>
        /// Opens the carousel object called name. Every named mode except Pve must be unlocked in
        /// OpenMgr, or a tip shows and nothing changes. With bImmediately the object is snapped to
        /// slot 1 first. Opening locks dragging and hides the arrows until ResetHall, then hands
        /// the click to the object's MainClickbtn with arg and m_SubUi. Finally it records the
        /// object's slot for the fade-in when the hall is reset.
        /// </summary>
        public void OnClickJuanzhou(string name, bool bImmediately = false, int arg = 0)
        {
            if ( SubUIIsOpen() || m_JuanzhouMoveCount > 0 )
            {
                return;
            }

            if (name == g_JuanzhouName_LadderMatch)
            {
                if (OpenMgr.IsOpenedUI(EUiTag.LadderMatch) == false)
                {
                    MessageBox.ShowUpTipString(Util.GetString("OnNoOpenTongtian"), true);
                    return;
                }

                if ( bImmediately ) 
                    JuanzhouGotoFront(EUiTag.LadderMatch, false);
            }
            else if (name == g_JuanzhouName_UnFinish)
            {
                if (OpenMgr.IsOpenedUI(EUiTag.UnFinishDup) == false)
                {
                    MessageBox.ShowUpTipString(Util.GetString("NoOpenFengShen"), true);
                    return;
                }

                if ( bImmediately ) 
                    JuanzhouGotoFront(EUiTag.UnFinishDup, false);
            }
            else if (name == g_JuanzhouName_NowMatch)
            {
                if (OpenMgr.IsOpenedUI(EUiTag.NowMatch) == false)
                {
                    MessageBox.ShowUpTipString(Util.GetString("NoOpenXianMo"), true);
                    return;
                }
                if ( bImmediately ) 
                    JuanzhouGotoFront(EUiTag.NowMatch, false);
            }
            else if (name == g_JuanzhouName_Pve)
            {
                if ( bImmediately ) 
                    JuanzhouGotoFront(EUiTag.Pve, false);
            }
            m_CanDragJuanzhou = false;
            Transform left = GetObject().transform.FindChild("scene/juanzhou_left");
            if ( left )
            {
                left.gameObject.SetActive(false);
            }
            Transform right = GetObject().transform.FindChild("scene/juanzhou_right");
            if ( right )
            {
                right.gameObject.SetActive(false);
            }

            UiUtil.TraceCmdEvent("JuanZhou|" + name);

            Transform obj = GetObject().transform.Find("scene/" + name);
            if ( obj )
            {
                obj.GetComponent<MainClickbtn>().ClickJuanzhou(name, bImmediately, arg, m_SubUi);
                m_CurrentOpenIndex = obj.GetComponent<MainClickbtn>().m_PosIndex;

                // 门移动音效
                SoundPlayMgr.GetInstance().PlayEffect("OpenScroll",ESoundPlayChannel.None);

            }
        }

        /// <summary>
        /// Decides whether the first-time guide covers the hall, applies that choice and returns
        /// it. With show true it returns false at once when OpenMgr.m_OpenFlag is set. Otherwise
        /// the guide shows while welcome levels remain, or once when the last welcome level is
        /// current, has stars and HallGuide was never saved. A visible guide hides MainUiCanvas,
        /// the carousel and the centre cloud effects; hiding it restores the objects and effects
        /// but not MainUiCanvas.
        /// </summary>
        public bool ShowHallGuide(bool show)
        {
            if (show)
            {
                if ( OpenMgr.m_OpenFlag )
                {
                    return false;
                }
                if (m_OnTest_DontShowGuide)
                {
                    show = false;
                    m_HallGuide_ShowWelcomeDupFinish = false;
                }
                else
                {
                    bool welcomeDupJustFinished = false;
                    // 如果最后一个打完了，那么一个按钮都不显示并且放刷新动画！
                    List<ushort> wList = DupDataMgr.GetInstance().GetWelcomeList();
                    if (wList.Count > 0)
                    {
                        ushort sid = wList[wList.Count - 1];
                        if (Player.GetLocalPlayer().m_DupScene.m_CurLevelId == sid
                            && Player.GetLocalPlayer().m_DupScene.GetRecordStar(sid) > 0
                            && Util.GetSaveIndex("HallGuide") < 0) // 曾经没有执行过这个流程！
                        {
                            Util.SetSaveIndex("HallGuide", 1);
                            m_HallGuide_ShowWelcomeDupFinish = true;
                            welcomeDupJustFinished = true;
                        }
                    }

                    if (!welcomeDupJustFinished)
                    {
                        //不展示guideCanvas，并且显示mainCanvas.
                        show = !Player.GetLocalPlayer().m_DupScene.IsFinishWelcome();
                    }
                }
            }
            Transform guideCanvas = GetObject().transform.Find("GuideCanvas");
            Transform mainCanvas = GetObject().transform.Find("MainUiCanvas");

            bool bOwnerGuideShow = guideCanvas.gameObject.activeSelf;
            guideCanvas.gameObject.SetActive(show);
            if ( show )
            {
                mainCanvas.gameObject.SetActive(!show);
            }

            // buttons
            GetJuanzhouobj(EUiTag.NowMatch).gameObject.SetActive(!show);
            GetJuanzhouobj(EUiTag.Pve).gameObject.SetActive(!show);
            GetJuanzhouobj(EUiTag.LadderMatch).gameObject.SetActive(!show);
            GetJuanzhouobj(EUiTag.UnFinishDup).gameObject.SetActive(!show);

            GetObject().transform.Find("scene/cloud/zhongxin/root/huan").gameObject.SetActive(!show);
            GetObject().transform.Find("scene/cloud/zhongxin/root/diyun").gameObject.SetActive(!show);
            GetObject().transform.Find("scene/cloud/zhongxin/root/zisedi").gameObject.SetActive(!show);
            GetObject().transform.Find("scene/cloud/zhongxin/root/lizi").gameObject.SetActive(!show);

            if (show)
            {
                // Each pointer release on ClickPanel advances the talk. The first line is shown
                // immediately only when the guide canvas was hidden before, so re-showing an open
                // guide does not skip a line.
                EventTriggerListener.Get(guideCanvas.Find("ClickPanel").gameObject).onUp = GuideTalk;
                if (bOwnerGuideShow == false)
                {
                    GuideTalk(null);
                }

                // refresh my head icon.
                int bigHead = 1;
                foreach (var headData in HeadImageMgr.m_LoginHeadVec)
                {
                    if (headData.m_HeadId == Player.GetLocalPlayer().m_IconID)
                    {
                        bigHead = headData.m_BigHead;
                        break;
                    }
                }
                TextureMgs.GetInstance().LoadTexture("bighead/" + bigHead, "bighead" + bigHead, guideCanvas.Find("right/Image").GetComponent<Image>(), null);
                guideCanvas.Find("right/box/Name").GetComponent<Text>().text = Player.m_LocalPlayer.m_EntityName;
            }

            return show;
        }

        void GuideTalk(GameObject obj)
        {
            ushort sceneId = 0;
            int curIndex = GetWelcomeScene(out sceneId);
            if (m_HallGuide_ShowWelcomeDupFinish)
            {
                curIndex = DupDataMgr.GetInstance().GetWelcomeList().Count;
                sceneId = 0;
            }

            List<ushort> wList = DupDataMgr.GetInstance().GetWelcomeList();
            if (m_HallTalksIndex == null)
            {
                // Sized to the larger of the welcome list length and the number of talk lists.
                m_HallTalksIndex = new int[Math.Max(wList.Count, GuideMgr.m_HallTalks.Count)];
                for (int i = 0; i < m_HallTalksIndex.Length; i++)
                {
                    m_HallTalksIndex[i] = 0;
                }
            }

            // When this stage has no talk list, including curIndex -1, the guide is hidden.
            if (curIndex >= 0
                && GuideMgr.m_HallTalks.ContainsKey(curIndex + 1))
            {
                Transform guideCanvas = GetObject().transform.Find("GuideCanvas");
                List<GuideMgr.HallGuideTalk> list = GuideMgr.m_HallTalks[curIndex + 1];
                int talkIndex = m_HallTalksIndex[curIndex];
                // Past the end of the list. After the post-welcome stage the guide simply closes.
                // For a welcome stage, a message box appears whose two buttons both send that
                // level's start request again, and the guide canvas hides.
                if (list.Count < talkIndex)
                {
                    if (curIndex >= DupDataMgr.GetInstance().GetWelcomeList().Count)
                    {
                        m_HallGuide_ShowWelcomeDupFinish = false;
                        ShowHallGuide(false);
                        return;
                    }

                    string title = "教学关卡";
                    string content = "请再接再厉";
                    string okButton = "";
                    UnityActionParameter okAct;
                    string cancel = "";
                    UnityActionParameter cancelAct;
                    okAct = (a) =>
                    {
                        Player.GetLocalPlayer().m_DupScene.SendStart(sceneId, 0);
                    };
                    cancelAct = (a) =>
                    {
                        Player.GetLocalPlayer().m_DupScene.SendStart(sceneId, 0);
                    };

                    MessageBox.Show(new MessageBoxArg(title, content, okButton, okAct, cancel, cancelAct));

                    guideCanvas.gameObject.SetActive(false);
                    return;
                }
                else if (list.Count == talkIndex)
                {
                    // 避免CD中多次点击，暂时关闭按钮！
                    guideCanvas.Find("ClickPanel").gameObject.SetActive(false);

                    // 发消息开始关卡。
                    if (curIndex < DupDataMgr.GetInstance().GetWelcomeList().Count)
                    {
                        // End of a welcome stage's talk. ClickPanel was disabled just above, so
                        // further taps cannot fire. The level start is sent, and
                        // Util.RepeatDelayCall is set up on the hall object to send it again with
                        // the same scene id.
                        Player.GetLocalPlayer().m_DupScene.SendStart(sceneId, 0);
                        Util.RepeatDelayCall(3, -1, GetObject(),
                            () =>
                            {
                                Player.GetLocalPlayer().m_DupScene.SendStart(sceneId, 0);
                            });
                    }
                    else
                    {
                        // play juanzhou anim
                        List<Transform> juanzhoulist = new List<Transform>();
                        // End of the post-welcome talk, which plays the intro animation. Each
                        // object is parented under scene/InitAnimationPos/pos<slot> at zero local
                        // offset, so the hall Animator's HallSceneInit clip moves it. Its bob is
                        // killed and its zhuangshi1 reset to init first, which requires every
                        // carousel object to have a zhuangshi1 child.
                        juanzhoulist.Add(GetJuanzhouobj(EUiTag.LadderMatch));
                        juanzhoulist.Add(GetJuanzhouobj(EUiTag.NowMatch));
                        juanzhoulist.Add(GetJuanzhouobj(EUiTag.Pve));
                        juanzhoulist.Add(GetJuanzhouobj(EUiTag.UnFinishDup));

                        Transform initAnimaitonParent = GetObject().transform.Find("scene/InitAnimationPos/pos1");
                        GetObject().GetComponent<Animator>().enabled = true;
                        for (int i = 0; i < juanzhoulist.Count; ++i)
                        {
                            Transform trans = juanzhoulist[i];
                            int posIndex = trans.GetComponent<MainClickbtn>().m_PosIndex;
                            Transform transDst = GetObject().transform.Find("scene/InitAnimationPos/pos" + posIndex);
                            trans.SetParent(transDst, true);
                            trans.gameObject.SetActive(true);
                            trans.localPosition = Vector3.zero;
                            DOTween.Kill(JuanzhouLoopAnimName + trans.name, false);

                            // 重要！
                            if (trans.Find("zhuangshi1").gameObject.activeSelf)
                            {
                                trans.Find("zhuangshi1").GetComponent<Animator>().Play("init");
                            }
                        }
                        GetObject().GetComponent<Animator>().Play("HallSceneInit");

                        // Update(0) makes the Animator enter HallSceneInit now, so the state info
                        // read next reports that clip's length, which sets the delay before the
                        // carousel is handed back.
                        GetObject().GetComponent<Animator>().Update(0.0f);
                        AnimatorStateInfo ai = GetObject().GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
                        Util.DelayCall(ai.length, GetObject(), () =>
                        {
                            // After the clip, objects return under scene keeping their world
                            // positions and restart their bob, and the slot 1 object plays open.
                            // MainUiCanvas then reappears with a 0.4 s fade, the guide hides and
                            // the hall Animator is disabled again.
                            for (int i = 0; i < juanzhoulist.Count; ++i)
                            {
                                Transform trans = juanzhoulist[i];
                                int posIndex = trans.GetComponent<MainClickbtn>().m_PosIndex;
                                Transform transDst = GetObject().transform.Find("scene");
                                trans.SetParent(transDst, true);
                                playJuanzhouLoopAnimDoTween(trans, posIndex);
                                if ( posIndex == 1  && trans.Find("zhuangshi1").gameObject.activeSelf )
                                {
                                    trans.Find("zhuangshi1").GetComponent<Animator>().Play("open");
                                }
                            }

                            // show next main
                            GetObject().transform.Find("MainUiCanvas").gameObject.SetActive(true);
                            UiUtil.SetChildrenFadeIn(GetObject().transform.Find("MainUiCanvas").gameObject, 0.4f);

                            guideCanvas.gameObject.SetActive(false);
                            GetObject().GetComponent<Animator>().enabled = false;

                            // Three seconds later the three InitAnimationPos roots are hidden.
                            Util.DelayCall(3.0f, GetObject(), () => 
                            {
                                Transform initAnimaitonParent1 = GetObject().transform.Find("scene/InitAnimationPos");
                                Transform initAnimaitonParent2 = GetObject().transform.Find("scene/InitAnimationPos (1)");
                                Transform initAnimaitonParent3 = GetObject().transform.Find("scene/InitAnimationPos (2)");

                                UiUtil.SafeActiveObject(initAnimaitonParent1, false);
                                UiUtil.SafeActiveObject(initAnimaitonParent2, false);
                                UiUtil.SafeActiveObject(initAnimaitonParent3, false);
                            });

                            // notify lua that script runs finished.
                            JsonData _jsonData = new JsonData();
                            // OnHallGuideTalksFinish is sent only after the intro clip has
                            // finished.
                            _jsonData["fun"] = "OnHallGuideTalksFinish";
                            _jsonData["arg"] = 0 + "";
                            MainMonoBehaviour.s_MainCamera.SendMessage("OnCallLuaFunWithArg", JsonMapper.ToJson(_jsonData));
                        });
                        // Cleared right away, before the delayed callback runs, so the next
                        // GuideTalk uses the welcome-level stage again.
                        m_HallGuide_ShowWelcomeDupFinish = false;
                    }
                    // Moves the counter past the list end, so the next call takes the past-end
                    // branch.
                    m_HallTalksIndex[curIndex] += 1;
                }
                else
                {
                    // Shows one line. Type 1 uses the left panel with m_Sound0. Any other type
                    // uses the right panel with m_Sound1 when the player's head has sex 1, and
                    // m_Sound0 otherwise; no dubbing plays when the head is not found.
                    GuideMgr.HallGuideTalk talk = list[talkIndex];

                    if (talk.m_type == 1)
                    {
                        guideCanvas.Find("left").gameObject.SetActive(true);
                        guideCanvas.Find("right").gameObject.SetActive(false);
                        guideCanvas.Find("left/box/Text").GetComponent<Text>().text = Util.GetString(talk.m_content);

                        SoundPlayMgr.GetInstance().PlayGuideDubbing(talk.m_Sound0);
                    }
                    else
                    {
                        guideCanvas.Find("left").gameObject.SetActive(false);
                        guideCanvas.Find("right").gameObject.SetActive(true);

                        LoginHeadData hInfo = HeadImageMgr.GetHeadInforById(Player.GetLocalPlayer().m_IconID);
                        if (hInfo != null)
                        {
                            if (hInfo.m_Sex == 1)
                            {
                                SoundPlayMgr.GetInstance().PlayGuideDubbing(talk.m_Sound1);
                            }
                            else
                            {
                                SoundPlayMgr.GetInstance().PlayGuideDubbing(talk.m_Sound0);
                            }
                        }
                        guideCanvas.Find("right/box/Text").GetComponent<Text>().text = Util.GetString(talk.m_content);
                    }

                    // Reports the shown line index through RecordHallTalkAction, then advances the
                    // stage counter.
                    JsonData _jsonData = new JsonData();
                    _jsonData["fun"] = "RecordHallTalkAction";
                    _jsonData["arg"] = talkIndex + "";
                    MainMonoBehaviour.s_MainCamera.SendMessage("OnCallLuaFunWithArg", JsonMapper.ToJson(_jsonData));
                    m_HallTalksIndex[curIndex] += 1;
                }
            }
            else
            {
                ShowHallGuide(false);
            }
        }

        /// <summary>
        /// Returns the list position of the first welcome level with no recorded stars and outputs
        /// its scene id. Returns -1 with scene id 0 when the list is empty or every level has
        /// stars.
        /// </summary>
        int GetWelcomeScene(out ushort oSceneid)
        {
            oSceneid = 0;
            int index = -1;
            List<ushort> wList = DupDataMgr.GetInstance().GetWelcomeList();
            for ( int i = 0; i < wList.Count; i++ )
            {
                ushort sceneid = wList[i];
                if ( Player.GetLocalPlayer().m_DupScene.GetRecordStar(sceneid) <= 0 )
                {
                    index = i;
                    oSceneid = sceneid;
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// Brings the object for tag to slot 1 and returns how long that takes. It returns 0 with
        /// no such object, when it is already in front, or when a different carousel mode is open;
        /// if tag's own mode is open the move is instant. Slots 2 and 3 rotate by +1 over posIndex
        /// − 1 steps, and slot 4 by -1 over one step. Animated from slot 3, it returns 0.5 × 2 =
        /// 1.0 seconds at the default step time.
        /// </summary>
        public float JuanzhouGotoFront( EUiTag tag, bool playAnim = true)
        {
            Transform trans = GetJuanzhouobj(tag);
            if ( trans == null )
            {
                return 0;
            }
            if ( SubUIIsOpen() )
            {
                if ( UiMgr.GetInstance().GetUiByTag(tag) != null )
                {
                    playAnim = false;
                }
                else
                {
                    return 0;
                }
            }

            int posIndex = trans.GetComponent<MainClickbtn>().m_PosIndex;
            int dir = 0;
            int step = 0;
            if ( posIndex == 1 )
            {
                return 0;
            }
            else if ( posIndex < 4 )
            {
                dir = 1;
                step = posIndex - 1;
            }
            else if ( posIndex == 4 )
            {
                dir = -1;
                step = 1;
            }

            if (playAnim)
            {
                JuanzhouRound(dir, step);
                return m_JuanzhouMove_OneStepTime * Mathf.Abs(posIndex - 1);
            }
            else
            {
                // Instant path. It recomputes every slot with getPosIndex using the same direction
                // and step, writes the results to each MainClickbtn and the save, kills the bobs
                // and snaps each object with direction 0. It bypasses JuanzhouRound, so it still
                // works while the mode's UI is open, and it sends no script notification.
                Transform trans1 = GetJuanzhouobj(EUiTag.NowMatch);
                Transform trans2 = GetJuanzhouobj(EUiTag.Pve);
                Transform trans3 = GetJuanzhouobj(EUiTag.LadderMatch);
                Transform trans4 = GetJuanzhouobj(EUiTag.UnFinishDup);
                m_posIndex[0] = trans4.GetComponent<MainClickbtn>().m_PosIndex;
                m_posIndex[1] = trans1.GetComponent<MainClickbtn>().m_PosIndex;
                m_posIndex[2] = trans3.GetComponent<MainClickbtn>().m_PosIndex;
                m_posIndex[3] = trans2.GetComponent<MainClickbtn>().m_PosIndex;

                m_posIndex[0] = getPosIndex(m_posIndex[0], dir, step);
                m_posIndex[1] = getPosIndex(m_posIndex[1], dir, step);
                m_posIndex[2] = getPosIndex(m_posIndex[2], dir, step);
                m_posIndex[3] = getPosIndex(m_posIndex[3], dir, step);
                trans4.GetComponent<MainClickbtn>().m_PosIndex = m_posIndex[0];
                trans1.GetComponent<MainClickbtn>().m_PosIndex = m_posIndex[1];
                trans3.GetComponent<MainClickbtn>().m_PosIndex = m_posIndex[2];
                trans2.GetComponent<MainClickbtn>().m_PosIndex = m_posIndex[3];

                Util.SetSaveIndex("posIndex0", m_posIndex[0]);
                Util.SetSaveIndex("posIndex1", m_posIndex[1]);
                Util.SetSaveIndex("posIndex2", m_posIndex[2]);
                Util.SetSaveIndex("posIndex3", m_posIndex[3]);


                DOTween.Kill(JuanzhouLoopAnimName + trans1.name);
                DOTween.Kill(JuanzhouLoopAnimName + trans2.name);
                DOTween.Kill(JuanzhouLoopAnimName + trans3.name);
                DOTween.Kill(JuanzhouLoopAnimName + trans4.name);
                SetjuanzhouPos(trans1, 0);
                SetjuanzhouPos(trans2, 0);
                SetjuanzhouPos(trans3, 0);
                SetjuanzhouPos(trans4, 0);
            }

            return 0;
        }

        public Transform GetJuanzhouobj(EUiTag tag)
        {   
            // Maps the four carousel tags to their children under scene; any other tag gives null.
            if ( tag == EUiTag.Pve )
            {
                return GetObject().transform.Find("scene/" + g_JuanzhouName_Pve);
            }
            else if ( tag == EUiTag.LadderMatch )
            {
                return GetObject().transform.Find("scene/" + g_JuanzhouName_LadderMatch);
            }
            else if ( tag == EUiTag.NowMatch )
            {
                return GetObject().transform.Find("scene/" + g_JuanzhouName_NowMatch);
            }
            
            else if ( tag == EUiTag.UnFinishDup )
            {
                return GetObject().transform.Find("scene/" + g_JuanzhouName_UnFinish);
            }
            return null;
        }

        /// <summary>
        /// Applies the same wraparound as SetjuanzhouPos without moving anything. From 3 with
        /// direction 1 and step 2 it returns 1; from 2 with direction -1 and step 1 it returns 3.
        /// </summary>
        int getPosIndex(int cur, int dirction, int step )
        {
            int maxCount = 4;
            int ii = cur;
            if (dirction < 0)
            {
                ii += step;
                if (ii > maxCount)
                {
                    ii = ii % maxCount;
                }
            }
            else if (dirction > 0)
            {
                ii -= step;
                if (ii <= 0)
                {
                    ii += maxCount;
                }
            }
            return ii;
        }
    }
}
