/*
 * Drives a match room screen that shows a bracket of fifteen player cells in one of three modes
 * chosen by ESubUIType: a live room, a pager through today's match records, or a plain view.
 * OpenUI either opens the screen through UiMgr or updates the instance that is already open. When
 * it opens a new screen, it passes the mode to Create in the style's m_CreateArg. Init binds the
 * buttons, captures three hidden cell templates and calls UpdateUI. UpdateUI fills each desk's two
 * cells and the winner cell from m_MatchRoom, then either sets the live buttons from the local
 * player's seat or refreshes the page label. In live mode a once-per-second coroutine keeps the
 * countdown text current, and the button handlers send packets or open other screens.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System;
using GamePlugin;

namespace GameDll
{
    /// <summary>
    /// Instances are not held directly; every static helper here asks UiMgr for whatever screen is
    /// registered under EUiTag.MatchRoom.
    /// </summary>
    public class MatchRoomUI: UiBase
    {
        /// <summary>
        /// Decides what Init shows: MatchRoom enables the live controls and the countdown,
        /// MatchRecord shows the paging panel, and ViewMatchInScene hides both.
        /// </summary>
        public enum ESubUIType
        {
            MatchRoom,
            MatchRecord,
            ViewMatchInScene,
        }

        /// <summary>
        /// Hides the base lookup and returns null when nothing is registered under the tag or when
        /// the registered UiBase is another type.
        /// </summary>
        public static new MatchRoomUI GetInstance()
        {
            UiBase ui = UiMgr.GetInstance().GetUiByTag(EUiTag.MatchRoom);
            if (ui != null && ui is MatchRoomUI)
            {
                return (MatchRoomUI)ui;
            }
            return null;
        }

        /// <summary>
        /// Factory called by UiMgr during OpenUi. The mode is applied only when m_CreateArg is an
        /// ESubUIType; any other argument leaves the default MatchRoom mode.
        /// </summary>
        public static new MatchRoomUI Create(EUiTag tag, UiOpenOptionAndStyle style)
        {
            MatchRoomUI ui = new MatchRoomUI();
            if (style.m_CreateArg != null && style.m_CreateArg is ESubUIType)
            {
                ui.m_SubUIType = (ESubUIType)style.m_CreateArg;
            }
            return ui;
        }

        /// <summary>
        /// Returns the open instance only while it is in record mode, and null in any other mode.
        /// </summary>
        public static MatchRoomUI GetMatchRecordUI()
        {
            MatchRoomUI ui = UiMgr.GetInstance().GetUiByTag(EUiTag.MatchRoom) as MatchRoomUI;
            if (ui != null && ui.m_SubUIType == ESubUIType.MatchRecord)
            {
                return ui as MatchRoomUI;
            }
            return null;
        }

        /// <summary>
        /// Uses GetInitedUiByTag and compares by reference, so it returns a screen only when that
        /// screen is initialized and shows this exact MatchRoom object.
        /// </summary>
        public static MatchRoomUI GetUIByMatch(MatchRoom match)
        {
            MatchRoomUI ui = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.MatchRoom) as MatchRoomUI;
            if (ui != null && ui.m_MatchRoom == match)
            {
                return ui;
            }
            return null;
        }

        /// <summary>
        /// With no screen open, the mode goes into style.m_CreateArg before OpenUi so Create can
        /// read it, and the match fields are set on the new instance right after OpenUi returns.
        /// With a screen open, its fields are overwritten in place.
        /// </summary>
        public static void OpenUI(UiOpenOptionAndStyle style, ESubUIType subUIType, uint matchId, MatchRoom match)
        {
            MatchRoomUI ui = UiMgr.GetInstance().GetUiByTag(EUiTag.MatchRoom) as MatchRoomUI;
            if (ui == null)
            {
                style.m_CreateArg = subUIType;
                UiMgr.GetInstance().OpenUi(EUiTag.MatchRoom, style);
                // The instance is fetched again because OpenUi is what created it. m_SceneType is
                // copied only when a match is given; otherwise the default Now8Match stays.
                MatchRoomUI matchRoomUI = MatchRoomUI.GetInstance();
                matchRoomUI.m_MatchId = matchId;
                matchRoomUI.m_MatchRoom = match;
                if(matchRoomUI.m_MatchRoom != null)
                {
                    matchRoomUI.m_SceneType = matchRoomUI.m_MatchRoom.m_SceneType;
                }
            }
            else
            {
                ui.m_SubUIType = subUIType;
                ui.m_MatchId = matchId;
                ui.m_MatchRoom = match;
                if(ui.m_MatchRoom != null)
                {
                    ui.m_SceneType = ui.m_MatchRoom.m_SceneType;
                }

                // A screen that is already initialized runs Init again, so its layout and cells
                // follow the new mode and match.
                if (ui.IsInited())
                {
                    ui.Init();
                }
            }
        }

        /// <summary>
        /// Hides the base GetObject, so every FindChild in this class works relative to a "Root"
        /// child when the prefab has one. It falls back to the whole object, and returns null when
        /// there is no object.
        /// </summary>
        public new GameObject GetObject()
        {
            GameObject obj = base.GetObject();

            if (obj == null)
            {
                return null;
            }

            Transform root = obj.transform.FindChild("Root");
            if(root == null)
            {
                return obj;
            }

            return root.gameObject;
        }

        /// <summary>
        /// Init caches these by child name so that UpdateUIByStatus and RefreshCountTime_Inner can
        /// toggle them without looking them up again.
        /// </summary>
        private Transform m_Btn_Ready;
        private Transform m_Btn_CancelReady;
        private Transform m_Btn_EditDeck;
        private Transform m_Btn_ReserveDeck;
        private Transform m_Btn_ChangeDeck;
        private Transform m_Btn_Giveup;
        private Transform m_Text_CountTime;
        private Transform m_Panel_Record;
        public Transform m_Text_PageInfo;

        /// <summary>
        /// Starts as Now8Match and is overwritten from the match by OpenUI. It selects the visible
        /// name label, the help page, the button set and the back behaviour.
        /// </summary>
        public ESceneType m_SceneType = ESceneType.Now8Match;
        public ESubUIType m_SubUIType = ESubUIType.MatchRoom;

        /// <summary>
        /// May be null. In live mode UpdateUI then returns without drawing; in record mode only the
        /// page label is refreshed while the match is requested.
        /// </summary>
        public MatchRoom m_MatchRoom;
        public UInt32 m_MatchId;
        /// <summary>
        /// One-shot flag: OnEditDeck passes it to the deck screen and then resets it to false.
        /// </summary>
        public static bool s_ShowLibraryInfo;
        /// <summary>
        /// Zero-based position in the local player's m_TodayNow8Matchs list. Init sets it from
        /// m_MatchId, and the page buttons move it with wrap-around.
        /// </summary>
        public int m_PageIndex;

        /// <summary>
        /// Indexed by GetTempCellIndex: 0 is the left template, 1 the right and 2 the centre
        /// (winner) template.
        /// </summary>
        private Transform[] m_PlayerCellTemps = new Transform[3];

        public override void Init()
        {
            GameObject obj = GetObject();
            UiUtil.BtnAddOnClickListener(obj.transform, "Button_Fanhui", OnBack);
            UiUtil.BtnAddOnClickListener(obj.transform, "Button_Help", OnHelp);
            m_Btn_Ready = obj.transform.FindChild("Button_Prepare");
            m_Btn_EditDeck = obj.transform.FindChild("Button_EditDeck");
            m_Btn_ReserveDeck = obj.transform.FindChild("Button_Reserve");
            m_Btn_ChangeDeck = obj.transform.FindChild("Button_ChangeDeck");
            m_Btn_Giveup = obj.transform.FindChild("Button_GiveUp");
            m_Btn_CancelReady = obj.transform.FindChild("Button_Cancel");
            m_Text_CountTime = obj.transform.FindChild("Count_Down");
            m_Panel_Record = obj.transform.FindChild("Panel_Record");
            // Text_PageInfo is looked up under Panel_Record, so that panel must exist in every
            // mode even though it is hidden outside record mode.
            m_Text_PageInfo = m_Panel_Record.FindChild("Text_PageInfo");

            Transform nameTransform1 = obj.transform.FindChild("Name1");
            Transform nameTransform2 = obj.transform.FindChild("Name2");

            nameTransform1.gameObject.SetActive(false);
            nameTransform2.gameObject.SetActive(false);

            // Exactly one name label stays visible: Name2 for NewPlayerLadder and Name1 for every
            // other scene type.
            if (m_SceneType == ESceneType.NewPlayerLadder)
            {
                nameTransform2.gameObject.SetActive(true);
            }
            else
            {
                nameTransform1.gameObject.SetActive(true);
            }

            if(m_SubUIType == ESubUIType.MatchRoom)
            {
                UiUtil.BtnAddOnClickListener(obj.transform, "Button_Prepare", OnReady);
                UiUtil.BtnAddOnClickListener(obj.transform, "Button_Cancel", OnCancelReady);
                UiUtil.BtnAddOnClickListener(obj.transform, "Button_EditDeck", OnEditDeck);
                UiUtil.BtnAddOnClickListener(obj.transform, "Button_Reserve", OnReserveDeck);
                UiUtil.BtnAddOnClickListener(obj.transform, "Button_ChangeDeck", OnChangeDeck);
                UiUtil.BtnAddOnClickListener(obj.transform, "Button_GiveUp", OnGiveup);
                m_Panel_Record.gameObject.SetActive(false);
                // In live mode the id comes from the room itself and replaces the one passed to
                // OpenUI.
                if(m_MatchRoom != null)
                {
                    m_MatchId = m_MatchRoom.m_MatchId;
                }
            }
            // Outside live mode the ready, cancel, edit, reserve and give-up buttons and the
            // countdown are hidden before any cell is drawn.
            if(m_SubUIType != ESubUIType.MatchRoom)
            {
                m_Btn_Ready.gameObject.SetActive(false);
                m_Btn_EditDeck.gameObject.SetActive(false);
                m_Btn_ReserveDeck.gameObject.SetActive(false);
                m_Btn_Giveup.gameObject.SetActive(false);
                m_Btn_CancelReady.gameObject.SetActive(false);
                m_Text_CountTime.gameObject.SetActive(false);
                if(m_SubUIType == ESubUIType.MatchRecord)
                {
                    m_Panel_Record.gameObject.SetActive(true);
                    UiUtil.BtnAddOnClickListener(m_Panel_Record, "Button_PrevPage", OnClickPrevPage);
                    UiUtil.BtnAddOnClickListener(m_Panel_Record, "Button_NextPage", OnClickNextPage);
                    //set m_PageIndex by matchId;
                    for(int i = 0; i < Player.GetLocalPlayer().m_MatchRecord.m_TodayNow8Matchs.Count; i++)
                    {
                        // If no entry matches m_MatchId, m_PageIndex keeps its previous value,
                        // which is 0 on a freshly created screen.
                        if(Player.GetLocalPlayer().m_MatchRecord.m_TodayNow8Matchs[i].m_MatchId == m_MatchId)
                        {
                            m_PageIndex = i;
                            break;
                        }
                    }
                }
                else
                {
                    m_Panel_Record.gameObject.SetActive(false);
                }
            }

            // The templates must be captured and hidden before UpdateUI, because each cell refresh
            // clones one of them.
            m_PlayerCellTemps[0] = obj.transform.FindChild("TempCell_Left");
            m_PlayerCellTemps[0].gameObject.SetActive(false);
            m_PlayerCellTemps[1] = obj.transform.FindChild("TempCell_Right");
            m_PlayerCellTemps[1].gameObject.SetActive(false);
            m_PlayerCellTemps[2] = obj.transform.FindChild("TempCell_Centre");
            m_PlayerCellTemps[2].gameObject.SetActive(false);

            UpdateUI();


            if(m_SubUIType == ESubUIType.MatchRoom)
            {
                // Started with no owner object. The coroutine stops itself once no initialized
                // MatchRoom screen is found.
                Util.StartCoroutineEx(null, RefreshCountTime());
            }

            if (!m_NoOpenAnim) UiUtil.SetChildrenFadeIn(obj, 0.4f);
        }

        /// <summary>
        /// Reads the local player's deck directly; it does not depend on the match being shown.
        /// </summary>
        public NowMatchDeck GetNowMatchDeck()
        {
            return Player.m_LocalPlayer.m_Now8MatchDeck;
        }

        public void UpdateUI()
        {
            GameObject obj = GetObject();

            // With no match, live mode returns before any button is touched. The other modes skip
            // the cells and go straight to the page label.
            if(m_MatchRoom == null)
            {
                if (m_SubUIType == ESubUIType.MatchRoom)
                {
                    return;
                }
            }
            else
            {
                // The title comes from the string key "ESceneType_" followed by the enum's numeric
                // value.
                obj.transform.FindChild("Text_Title").GetComponent<Text>().text = Util.GetString("ESceneType_" + (int)m_MatchRoom.m_SceneType);

                // Desks fill cells in pairs through UpdateDeskCell; for example, a desk with
                // m_Index 6 fills Player13 and Player14.
                for (int i = 0; i < m_MatchRoom.m_DeskCount; i++)
                {
                    DeskInfo deskInfo = m_MatchRoom.m_DeskPointerArray[i];
                    UpdateDeskCell(deskInfo);
                }

                // The winner comes from the last desk in the array and is drawn in Player15. A
                // negative number means no winner yet, and the cell then shows "?".
                int winnerNo = m_MatchRoom.m_DeskPointerArray[(int)m_MatchRoom.m_DeskCount - 1].GetWinnerNo();
                if (winnerNo >= 0)
                {
                    // No desk is passed for the winner cell, so only its name and icon are filled.
                    UpdatePlayerCell(GetObject().transform.FindChild("Panel/Player15"), null, m_MatchRoom.m_Players[winnerNo]);
                }
                else
                {
                    UpdatePlayerCell(GetObject().transform.FindChild("Panel/Player15"), null, null);
                }
            }

            if(m_SubUIType == ESubUIType.MatchRoom)
            {
                UpdateUIByStatus();
            }
            else
            {
                InitPage();
            }
        }

        /// <summary>
        /// Clears the cloned content from every cell, Player1 through Player15.
        /// </summary>
        public void ResetAllCells()
        {
            for(int i = 1; i <= 15; i++)
            {
                Util.SafeDestroyObjectChildren(GetObject().transform.FindChild("Panel/Player" + i));
            }
        }

        /// <summary>
        /// Each desk owns two consecutive cells, numbered m_Index*2 + i + 1: desk 0 maps to Player1
        /// and Player2, and desk 3 to Player7 and Player8.
        /// </summary>
        public void UpdateDeskCell(DeskInfo deskInfo)
        {
            for (int i = 0; i < 2; i++)
            {
                int cellId = deskInfo.m_Index * 2 + i + 1;
                Transform cellNode = GetObject().transform.FindChild("Panel/Player" + cellId);
                // A missing cell logs an error and stops processing this desk, including its
                // second seat.
                if (cellNode == null)
                {
                    LogUtil.LogError("UpdatePlayerCell Error cellNode == null cellId=" + cellId);
                    return;
                }
                DeskPlayerInfo deskPlayerInfo = null;
                // A negative player number marks an empty seat, which UpdatePlayerCell draws as
                // "?".
                int playerNo = deskInfo.m_PlayerNos[i];
                if (playerNo >= 0)
                {
                    deskPlayerInfo = m_MatchRoom.m_Players[playerNo];
                }
                UpdatePlayerCell(cellNode, deskInfo, deskPlayerInfo);
            }
        }

        public void UpdatePlayerCell(Transform cellNode, DeskInfo deskInfo, DeskPlayerInfo deskPlayerInfo)
        {
            // The cell is rebuilt from scratch: old children are destroyed, and the template
            // chosen by the node's name is cloned under cellNode at the local origin, keeping its
            // local transform.
            Util.SafeDestroyObjectChildren(cellNode);
            int tempCellIndex = GetTempCellIndex(cellNode.name);
            Transform tempCell = UnityEngine.Object.Instantiate<Transform>(m_PlayerCellTemps[tempCellIndex]);
            tempCell.gameObject.SetActive(true);
            tempCell.SetParent(cellNode, false);
            tempCell.transform.localPosition = new Vector3(0f, 0f, 0f);
            Text nameText = tempCell.FindChild("name").gameObject.GetComponent<Text>();
            // The winner cell Player15 has no status or score labels, so both stay null for it.
            Text statusText = cellNode.name == "Player15" ? null : tempCell.FindChild("status").gameObject.GetComponent<Text>();
            Text scoreText = cellNode.name == "Player15" ? null : tempCell.FindChild("Text_Score").gameObject.GetComponent<Text>();
            if (deskPlayerInfo != null)
            {
                nameText.text = deskPlayerInfo.m_PlayerName;

                HeadImageMgr.SetPlayerIcon(tempCell.FindChild("playerIcon"), deskPlayerInfo.m_HeadIcon, deskPlayerInfo.m_Sex, false, true, false);

                // Both labels start empty and are filled only when this player has a seat on the
                // given desk.
                if (statusText != null)
                {
                    statusText.text = "";
                }

                if (scoreText != null)
                {
                    scoreText.text = "";
                }

                if (deskInfo != null)
                {
                    // The score and status come from the player's seat on this desk. An index
                    // below zero means the player is not seated there, and the labels stay empty.
                    int index = deskInfo.GetPlayerIndexOfDeskByPlayerNo(deskPlayerInfo.m_PlayerNo);
                    if (index >= 0)
                    {
                        scoreText.text = deskInfo.m_Scores[index].ToString();
                        // The give-up text is written first. While the desk status is below
                        // Finish, a Ready or Decking flag overwrites it, so after Finish only the
                        // give-up text can appear.
                        if(deskInfo.HasDeskPlayerStatus(index, EDeskPlayerStatus.Giveup))
                        {
                            statusText.text = "弃权";
                        }
                        if(deskInfo.m_Status < EDeskStatus.Finish)
                        {
                            if(deskInfo.HasDeskPlayerStatus(index, EDeskPlayerStatus.Ready))
                            {
                                statusText.text = "准备完毕";
                            } 
                            else if(deskInfo.HasDeskPlayerStatus(index, EDeskPlayerStatus.Decking))
                            {
                                statusText.text = "准备中";
                            }
                        }
                    }
                }
            }
            else
            {
                // An empty seat shows "?" as its name and gets no icon.
                nameText.text = "?";
                if (statusText != null)
                {
                    statusText.text = "";
                }
            }
        }

        /// <summary>
        /// Drops the first six characters, the length of "Player", and parses the rest. Cells 1-4,
        /// 9-10 and 13 use the left template, 15 uses the centre one, and everything else uses the
        /// right one, including names that do not parse. For example, "Player11" gives 11, which
        /// maps to 1.
        /// </summary>
        private int GetTempCellIndex(string nodeName)
        {
            int delInt = 0;
            if (int.TryParse(nodeName.Substring(6), out delInt))
            {
                if (delInt >= 1 && delInt <= 4)
                {
                    return 0;
                }
                if (delInt >= 9 && delInt <= 10)
                {
                    return 0;
                }
                if (delInt == 13)
                {
                    return 0;
                }
                if (delInt == 15)
                {
                    return 2;
                }
            }
            return 1;
        }


        /// <summary>
        /// Every branch that fully configures the buttons returns early. Any other path falls
        /// through to the final block, which hides the deck and ready buttons; the give-up button
        /// is set only at the top.
        /// </summary>
        public void UpdateUIByStatus()
        {
            if (m_SubUIType == ESubUIType.MatchRoom)
            {
                int playerNo = m_MatchRoom.GetPlayerNo(Player.GetLocalPlayer().m_EntityId);
                //Btn Giveup
                m_Btn_Giveup.gameObject.SetActive(m_MatchRoom.IsPlayerStillInMatchByNo(playerNo));
                // A negative playerNo means the local player is not in this room, so the seat
                // checks are skipped.
                if (playerNo >= 0)
                {
                    DeskPlayerInfo delPlayerInfo = m_MatchRoom.m_Players[playerNo];
                    if (delPlayerInfo.m_DeskInfo != null)
                    {
                        int deskPlayerNo = delPlayerInfo.m_DeskInfo.GetPlayerIndexOfDeskByPlayerNo(delPlayerInfo.m_PlayerNo);
                        if (deskPlayerNo >= 0)
                        {
                            if(m_SceneType == ESceneType.Now8Match)
                            {
                                // For Now8Match the buttons are live in Decking, ReserveDecking or
                                // Waiting. EditDeck shows only in Decking, ReserveDeck only in
                                // ReserveDecking, and neither shows in Waiting.
                                if (delPlayerInfo.m_DeskInfo.m_Status == EDeskStatus.Decking || delPlayerInfo.m_DeskInfo.m_Status == EDeskStatus.ReserveDecking ||
                                delPlayerInfo.m_DeskInfo.m_Status == EDeskStatus.Waiting)
                                {
                                    if (delPlayerInfo.m_DeskInfo.m_Status == EDeskStatus.Decking || delPlayerInfo.m_DeskInfo.m_Status == EDeskStatus.ReserveDecking)
                                    {
                                        //Btn EditDeck
                                        m_Btn_EditDeck.gameObject.SetActive(delPlayerInfo.m_DeskInfo.m_Status == EDeskStatus.Decking);
                                        //Btn ReserveDeck
                                        m_Btn_ReserveDeck.gameObject.SetActive(delPlayerInfo.m_DeskInfo.m_Status == EDeskStatus.ReserveDecking);
                                    }
                                    if (delPlayerInfo.m_DeskInfo.m_Status == EDeskStatus.Waiting)
                                    {
                                        m_Btn_EditDeck.gameObject.SetActive(false);
                                        m_Btn_ReserveDeck.gameObject.SetActive(false);
                                    }
                                    // Ready and CancelReady are mutually exclusive, based on the
                                    // seat's Ready flag.
                                    bool playerReady = delPlayerInfo.m_DeskInfo.HasDeskPlayerStatus(deskPlayerNo, EDeskPlayerStatus.Ready);
                                    //Btn Ready
                                    m_Btn_Ready.gameObject.SetActive(!playerReady);
                                    //Btn CancelReady
                                    m_Btn_CancelReady.gameObject.SetActive(playerReady);
                                    //Btn ChangeDeck
                                    m_Btn_ChangeDeck.gameObject.SetActive(false);

                                    if (!playerReady)
                                    {
                                        // The ready button is greyed out while the local Now8Match
                                        // deck is not valid.
                                        UiUtil.SetImageGrayStyle(m_Btn_Ready.gameObject, !Player.GetLocalPlayer().m_Now8MatchDeck.m_Deck.IsValid(),false);
                                    }
                                    return;
                                }
                            }
                            else if(m_SceneType == ESceneType.NewPlayerLadder)
                            {
                                // For NewPlayerLadder in Decking or Waiting, ChangeDeck replaces
                                // the edit and reserve buttons.
                                if (delPlayerInfo.m_DeskInfo.m_Status == EDeskStatus.Decking || delPlayerInfo.m_DeskInfo.m_Status == EDeskStatus.Waiting)
                                {
                                    bool playerReady = delPlayerInfo.m_DeskInfo.HasDeskPlayerStatus(deskPlayerNo, EDeskPlayerStatus.Ready);
                                    //Btn Ready
                                    m_Btn_Ready.gameObject.SetActive(!playerReady);
                                    //Btn CancelReady
                                    m_Btn_CancelReady.gameObject.SetActive(playerReady);
                                    //Btn ChangeDeck
                                    m_Btn_ChangeDeck.gameObject.SetActive(true);
                                    m_Btn_EditDeck.gameObject.SetActive(false);
                                    m_Btn_ReserveDeck.gameObject.SetActive(false);
                                    // The chosen deck lives on a DataComponent on the ChangeDeck
                                    // button so that it survives refreshes. When none is stored
                                    // yet, the player's default ladder deck is looked up by index
                                    // and stored.
                                    Deck deck = null;
                                    DataComponent data_comp = m_Btn_ChangeDeck.GetComponent<DataComponent>();
                                    if (data_comp == null)
                                    {
                                        data_comp = m_Btn_ChangeDeck.gameObject.AddComponent<DataComponent>();
                                    }
                                    if (data_comp != null && data_comp.GetObject() != null && data_comp.GetObject() is Deck)
                                    {
                                        deck = data_comp.GetObject() as Deck;
                                    }

                                    if (deck == null)
                                    {
                                        deck = Player.GetLocalPlayer().m_Decks.GetDeckByIndex(Player.GetLocalPlayer().m_Decks.m_DefaultNewPlayerLadderDeckIndex);
                                    }
                                    data_comp.SetObject(deck);
                                    Transform parent = m_Btn_ChangeDeck.transform.FindChild("DeckHead/Panel");
                                    DeckSelectControl.ShowDeckHeroHead(deck, parent);

                                    return;
                                }
                            }
                            else
                            {
                                // Any other scene type hides the deck buttons here and then falls
                                // through, which also hides the ready buttons.
                                m_Btn_ChangeDeck.gameObject.SetActive(false);
                                m_Btn_EditDeck.gameObject.SetActive(false);
                                m_Btn_ReserveDeck.gameObject.SetActive(false);
                            }
                        }
                    }
                }
            }

            // Reached when the player is not seated, has no desk, or the desk is in a status that
            // none of the branches above handles.
            m_Btn_EditDeck.gameObject.SetActive(false);
            m_Btn_ReserveDeck.gameObject.SetActive(false);
            m_Btn_ChangeDeck.gameObject.SetActive(false);
            m_Btn_Ready.gameObject.SetActive(false);
            m_Btn_CancelReady.gameObject.SetActive(false);
        }

        /// <summary>
        /// After each one-second wait it fetches the current initialized screen instead of using
        /// this instance, so a screen that was initialized again still gets updates. The loop ends
        /// once no such screen exists.
        /// </summary>
        private IEnumerator RefreshCountTime()
        {
            while(true)
            {
                yield return new WaitForSeconds(1.0f);

                MatchRoomUI ui = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.MatchRoom) as MatchRoomUI;

                if (ui == null)
                {
                    break;
                }

                ui.RefreshCountTime_Inner();
            }                        
        }

        /// <summary>
        /// The countdown shows only while the local player is seated on a desk in Decking,
        /// ReserveDecking or Waiting and m_DeckEndTime is still ahead. Every other case hides it.
        /// </summary>
        private void RefreshCountTime_Inner()
        {
            if (m_SubUIType != ESubUIType.MatchRoom)
            {
                return;
            }

            if(m_MatchRoom == null)
            {
                return;
            }

            bool result = false;

            int playerNo = m_MatchRoom.GetPlayerNo(Player.GetLocalPlayer().m_EntityId);

            if(playerNo < 0)
            {
                m_Text_CountTime.gameObject.SetActive(result);
                return;
            }

            DeskPlayerInfo delPlayerInfo = m_MatchRoom.m_Players[playerNo];
            if (delPlayerInfo.m_DeskInfo == null)
            {
                m_Text_CountTime.gameObject.SetActive(result);
                return;
            }

            DeskInfo delDeskInfo = delPlayerInfo.m_DeskInfo;

            int deskPlayerNo = delDeskInfo.GetPlayerIndexOfDeskByPlayerNo(delPlayerInfo.m_PlayerNo);
            if (deskPlayerNo < 0)
            {
                m_Text_CountTime.gameObject.SetActive(result);
                return;
            }

            if (delDeskInfo.m_Status == EDeskStatus.Decking || delDeskInfo.m_Status == EDeskStatus.ReserveDecking || delDeskInfo.m_Status == EDeskStatus.Waiting)
            {
                float realtimeSinceStartup = Time.realtimeSinceStartup;
                int num = 0;
                // m_DeckEndTime is on the realtimeSinceStartup scale, and a value of 0 or less
                // means there is no deadline.
                if (delDeskInfo.m_DeckEndTime > 0f && realtimeSinceStartup <= delDeskInfo.m_DeckEndTime)
                {
                    // The remaining time is truncated: 125.7 seconds left gives 125, shown as
                    // "02:05". With less than one second left the value is 0 and the text is
                    // hidden.
                    num = (int)(delDeskInfo.m_DeckEndTime - realtimeSinceStartup);
                }

                if(num > 0)
                {
                    result = true;
                    string ttext = string.Format("{0:D2}:{1:D2}", num / 60, num % 60);
                    m_Text_CountTime.gameObject.GetComponent<Text>().text = ttext;
                }
            }
            m_Text_CountTime.gameObject.SetActive(result);
        }


        /// <summary>
        /// For Now8Match in live or record mode, Back opens the Now8Match entry screen and does not
        /// close this screen here. Every other case closes the screen.
        /// </summary>
        public void OnBack()
        {
            if (this.m_SubUIType == ESubUIType.MatchRoom || this.m_SubUIType == ESubUIType.MatchRecord)
            {
                if (m_SceneType == ESceneType.Now8Match)
                {
                    UiMgr.GetInstance().OpenUi(EUiTag.Now8MatchEntry, UiOpenOptionAndStyle.OPEN_FULL_SCENE_L1);
                }
                else
                {
                    UiMgr.GetInstance().CloseUi(EUiTag.MatchRoom);
                }
            }
            else
            {
                UiMgr.GetInstance().CloseUi(EUiTag.MatchRoom);
            }
        }

        /// <summary>
        /// Picks the help page by scene type; any other scene type does nothing.
        /// </summary>
        public void OnHelp()
        {
            if (m_SceneType == ESceneType.Now8Match)
            {
                UiMgr.GetInstance().OpenUi(EUiTag.Help, UiOpenOptionAndStyle.OPEN_FULL_SCENE_WITH_ARG(EHelpOpenTag.EOpenXianKai, ELayerTag.UnTaged));
            }
            else if (m_SceneType == ESceneType.NewPlayerLadder)
            {
                UiMgr.GetInstance().OpenUi(EUiTag.Help, UiOpenOptionAndStyle.OPEN_FULL_SCENE_WITH_ARG(EHelpOpenTag.ENewPlayerLadder, ELayerTag.UnTaged));
            }
            else if (m_SceneType == ESceneType.WeekQualifier || m_SceneType == ESceneType.WeekWeekend)
            {
                UiMgr.GetInstance().OpenUi(EUiTag.Help, UiOpenOptionAndStyle.OPEN_FULL_SCENE_WITH_ARG(EHelpOpenTag.EOpenGouZhu, ELayerTag.UnTaged));
            }
        }

        /// <summary>
        /// Sends an empty request. The buttons change only when UpdateUI or UpdateUIByStatus runs
        /// again, not here.
        /// </summary>
        public void OnReady()
        {
            ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
            conn.BeginWritePacket(2087);
            conn.EndPacket();
        }

        public void OnCancelReady()
        {
            ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
            conn.BeginWritePacket(2088);
            conn.EndPacket();
        }

        /// <summary>
        /// Passes the scene type and the one-shot library flag to the deck screen, then clears the
        /// flag so later opens leave it off unless it is set again.
        /// </summary>
        public void OnEditDeck()
        {
            DeckUI.CreateArg arg = new DeckUI.CreateArg(this.m_SceneType);
            arg.m_ShowLibraryInfo = s_ShowLibraryInfo;

            UiMgr.GetInstance().OpenUi(EUiTag.Deck, UiOpenOptionAndStyle.OPEN_FULL_SCENE_WITH_ARG(arg, ELayerTag.UnTaged));
            MatchRoomUI.s_ShowLibraryInfo = false;
        }

        /// <summary>
        /// Opens the reserve exchange popup and hands it the local player's Now8Match deck object.
        /// </summary>
        public void OnReserveDeck()
        {
            NowMatchDeck nowMatchDeck = Player.GetLocalPlayer().m_Now8MatchDeck;
            UiOpenOptionAndStyle style = UiOpenOptionAndStyle.CreateStyleWithArg(UiOpenOptionAndStyle.OPEN_POPUP_SCENE, nowMatchDeck);
            UiMgr.GetInstance().OpenUi(EUiTag.ExchangeReserve, style);
        }

        /// <summary>
        /// The selection popup is preselected with the deck stored on the button, and
        /// OnDeckSelected receives the new choice.
        /// </summary>
        public void OnChangeDeck()
        {
            DeckSelectUI.CreateArg createArg = new DeckSelectUI.CreateArg();
            createArg.m_OnDeckSelect = OnDeckSelected;
            DataComponent data_comp = m_Btn_ChangeDeck.GetComponent<DataComponent>();
            if (data_comp != null && data_comp.GetObject() != null && data_comp.GetObject() is Deck)
            {
                createArg.m_DefaultDeck = data_comp.GetObject() as Deck;
            }
            UiOpenOptionAndStyle style = UiOpenOptionAndStyle.CreateStyleWithArg(UiOpenOptionAndStyle.OPEN_POPUP_SCENE, createArg);
            UiMgr.GetInstance().OpenUi(EUiTag.DeckSelect, style);
        }

        /// <summary>
        /// The hero preview and the stored deck are updated before the deck index is sent. The
        /// stored deck is what UpdateUIByStatus and the next OnChangeDeck read.
        /// </summary>
        private void OnDeckSelected(Deck deck)
        {
            Transform parent = m_Btn_ChangeDeck.transform.FindChild("DeckHead/Panel");
            DeckSelectControl.ShowDeckHeroHead(deck, parent);
            DataComponent data_comp = m_Btn_ChangeDeck.GetComponent<DataComponent>();
            if (data_comp == null)
            {
                data_comp = m_Btn_ChangeDeck.gameObject.AddComponent<DataComponent>();
            }
            data_comp.SetObject(deck);

            ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
            conn.BeginWritePacket(2119).Write(deck.m_DeckIndex);
            conn.EndPacket();
        }

        public void OnGiveup()
        {
           // Only the confirm callback sends the give-up packet; cancelling does nothing.
           MessageBoxArg boxArg = new MessageBoxArg("操作确认", "是否放弃剩余比赛?", "确定", new UnityActionParameter(OnGiveupConfirm),
                "取消");

            MessageBox.Show(boxArg);
        }

        private void OnGiveupConfirm(object arg)
        {
            ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
            conn.BeginWritePacket(2090);
            conn.EndPacket();
        }

        //Record Open;
        public void OnClickPrevPage()
        {
            // Moves back one page and wraps from the first page to the last; with one match or
            // none, nothing changes. Each move reloads m_MatchRoom from the record, which may be
            // null, and requests missing data before the redraw.
            int count = Player.GetLocalPlayer().m_MatchRecord.m_TodayNow8Matchs.Count;
            if(m_PageIndex > 0)
            {
                m_PageIndex -= 1;
                MatchRecord.MatchData match = Player.GetLocalPlayer().m_MatchRecord.m_TodayNow8Matchs[m_PageIndex];
                m_MatchRoom = match.m_Match;
                m_MatchId = match.m_MatchId;
                RequestMatchDataIfNotExist(match);
                UpdateUI();
            }
            else
            {
                if(m_PageIndex == 0 && count> 1)
                {
                    m_PageIndex = count - 1;
                    MatchRecord.MatchData match = Player.GetLocalPlayer().m_MatchRecord.m_TodayNow8Matchs[m_PageIndex];
                    m_MatchRoom = match.m_Match;
                    m_MatchId = match.m_MatchId;
                    RequestMatchDataIfNotExist(match);
                    UpdateUI();
                }
            }
        }

        public void OnClickNextPage()
        {
            // Moves forward one page and wraps to 0. For example, with count 3, index 2 goes to 0;
            // with count 1, nothing changes.
            int count = Player.GetLocalPlayer().m_MatchRecord.m_TodayNow8Matchs.Count;
            if(m_PageIndex + 1 < count)
            {
                m_PageIndex += 1;
                MatchRecord.MatchData match = Player.GetLocalPlayer().m_MatchRecord.m_TodayNow8Matchs[m_PageIndex];
                m_MatchRoom = match.m_Match;
                m_MatchId = match.m_MatchId;
                RequestMatchDataIfNotExist(match);
                UpdateUI();
            }
            else
            {
                if(m_PageIndex + 1 == count && count > 1)
                {
                    m_PageIndex = 0;
                    MatchRecord.MatchData match = Player.GetLocalPlayer().m_MatchRecord.m_TodayNow8Matchs[m_PageIndex];
                    m_MatchRoom = match.m_Match;
                    m_MatchId = match.m_MatchId;
                    RequestMatchDataIfNotExist(match);
                    UpdateUI();
                }
            }
        }

        /// <summary>
        /// Requests the match from the server only when the record entry has no MatchRoom loaded.
        /// Until it arrives, UpdateUI draws no cells for the null room.
        /// </summary>
        private void RequestMatchDataIfNotExist(MatchRecord.MatchData match)
        {
            if(match.m_Match == null)
            {
                ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
                conn.BeginWritePacket(2099).Write(match.m_MatchId);
                conn.EndPacket();
            }
        }

        /// <summary>
        /// The page label is one-based, so index 2 of 5 shows "3/5"; an empty list shows "0/0".
        /// </summary>
        public void InitPage()
        {
            int count = Player.GetLocalPlayer().m_MatchRecord.m_TodayNow8Matchs.Count;
            if(count == 0)
            {
                m_Text_PageInfo.GetComponent<Text>().text = "0/0";
                return;
            }

            m_Text_PageInfo.GetComponent<Text>().text = (m_PageIndex + 1).ToString() + "/" + count;
        }
    }

}
