/*
 * Shows a two-player ban-then-pick screen for a BanPickRoom, with slot 0 on the Panel_Self side
 * and slot 1 on the Panel_Opponent side, each side drawn as a row of deck cells cloned from a
 * template. Create stores the room and seeds the local choices, and only then does Init find the
 * panels, build the cells and start a countdown that ticks once a second. Clicking a deck just
 * records a local ban (side 1) or pick (side 0) and redraws that side. The select button sends
 * that choice over the client connection. UpdateUIFromData reloads the choices from new room data
 * and rebuilds every cell.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using GamePlugin;

namespace GameDll
{
    public class BanPickUI : UiBase
    {
        /// <summary>
        /// The room state the whole screen reads: state, player names, submitted deck colors,
        /// recorded bans and picks, and time left. It must be set before Init, because InitUI reads
        /// it.
        /// </summary>
        public BanPickRoom m_BanPickRoom;

        /// <summary>
        /// Index 0 is the Panel_Self side and index 1 the Panel_Opponent side. m_Datas and
        /// m_PlayerInfos use the same indexing throughout.
        /// </summary>
        Transform[] m_Panel_Players = new Transform[2];
        Transform[] m_Panel_Decks = new Transform[2];
        Transform m_Btn_Select;
        /// <summary>
        /// The template that InitDeck clones for each deck. Only the clones are activated; the
        /// template is left as it is.
        /// </summary>
        Transform m_TempCell;

        /// <summary>
        /// Local choices made by clicking a deck but not yet confirmed. -1 means nothing chosen.
        /// They start from the room's values for this client's choices, so a refresh keeps a choice
        /// the server already accepted.
        /// </summary>
        public short m_BanIndex = -1;
        public short m_PickIndex = -1;

        public BanPickUI() { }
        /// <summary>
        /// Factory for the UI manager. The room arrives as the style's create argument and is
        /// loaded here, so it is already in place when Init runs.
        /// </summary>
        public static BanPickUI Create(EUiTag tag, UiOpenOptionAndStyle style)
        {
            BanPickUI instance = new BanPickUI();
            instance.InitFromData((BanPickRoom)style.m_CreateArg);
            return instance;
        }

        /// <summary>
        /// Returns the Root child of the base object when one exists, otherwise the base object, or
        /// null when there is no object yet. Every child lookup in this class starts from this
        /// result.
        /// </summary>
        override public GameObject GetObject()
        {
            GameObject uiObject = base.GetObject();
            if (uiObject == null)
            {
                return null;
            }
            Transform rootTransform = uiObject.transform.FindChild("Root");
            if (rootTransform == null)
            {
                return uiObject;
            }

            return rootTransform.gameObject;
        }

        public void InitFromData( BanPickRoom data)
        {
            m_BanPickRoom = data;

            // The ban index is this client's own ban, read from slot 1, and later marks decks
            // on the opponent's side.
            m_BanIndex = m_BanPickRoom.m_Datas[1].m_BanIndex;
            // The pick index comes from slot 0, which is the side whose cells get pick buttons.
            m_PickIndex = m_BanPickRoom.m_Datas[0].m_PickIndex;
        }

        /// <summary>
        /// Overwrites both local choices with the room's values, which drops any unconfirmed click,
        /// then rebuilds names, cells and tips. The countdown coroutine started by Init keeps
        /// running.
        /// </summary>
        public void UpdateUIFromData(BanPickRoom data)
        {
            this.InitFromData(data);
            InitUI();
        }

        /// <summary>
        /// Requires m_BanPickRoom to be set. Finds the fixed children, wires the confirm button
        /// once, draws the current state and starts the countdown. The fade-in is skipped when
        /// m_NoOpenAnim is set.
        /// </summary>
        public override void Init()
        {
            GameObject uiRoot = GetObject();
            m_Panel_Players[0] = uiRoot.transform.FindChild("Panel_Self");
            m_Panel_Players[1] = uiRoot.transform.FindChild("Panel_Opponent");
            m_Panel_Decks[0] = uiRoot.transform.FindChild("Panel_Decks_Self");
            m_Panel_Decks[1] = uiRoot.transform.FindChild("Panel_Decks_Opponent");
            m_TempCell = uiRoot.transform.FindChild("CellTemp");

            m_Btn_Select = uiRoot.transform.FindChild("Button_Select");
            UiUtil.BtnAddOnClickListener(uiRoot.transform, "Button_Select", this.OnSelectOK);
            this.InitUI();

            // 开启定时器 更新倒计时
            Util.StartCoroutineEx(GetObject(), UpdateCountTime());

            if (!m_NoOpenAnim)
            {
                //  渐现
                UiUtil.SetChildrenFadeIn(uiRoot, 0.4f);
            }
        }

        /// <summary>
        /// Both sides' cells are rebuilt before UpdateTip runs, so they are drawn with the choice
        /// indices as they were before UpdateTip resets them for the current state.
        /// </summary>
        public void InitUI() {
            for (int playerIndex = 0; playerIndex < 2; ++playerIndex)
            {
                m_Panel_Players[playerIndex].FindChild("Text_PlayerName").GetComponent<Text>().text = m_BanPickRoom.m_PlayerInfos[playerIndex].m_PlayerName;
                InitDecks(playerIndex);
            }

            UpdateTip();
            this.UpdateCountTime();
        }

        /// <summary>
        /// Sets the countdown caption and the prompt from the room state. The confirm button stays
        /// visible only while this client's choice for the phase is unrecorded:
        /// m_Datas[1].m_BanIndex in Ban, m_Datas[0].m_PickIndex in Pick. The other slot's value
        /// decides between the chosen and still-choosing note.
        /// </summary>
        public void UpdateTip() {
            Text countDownTip = GetObject().transform.FindChild("Text_TimeTip").GetComponent<Text>();
            if (m_BanPickRoom.m_State == EBanPickState.Ban || m_BanPickRoom.m_State == EBanPickState.Pick)
            {
                countDownTip.text = (m_BanPickRoom.m_State == EBanPickState.Ban) ? "封印倒计时" : "选牌倒计时";
            }
            else if (m_BanPickRoom.m_State == EBanPickState.WaitStart)
            {
                countDownTip.text = "准备战斗";
            }
            else {
                countDownTip.text = "";
            }

            string tipDesc = "";
            if (m_BanPickRoom.m_State == EBanPickState.Ban)
            {
                tipDesc = "请封印一套对方的牌\n";
                if (m_BanPickRoom.m_Datas[0].m_BanIndex >= 0)
                {
                    tipDesc += ("<对方已选好>");
                }
                else {
                    tipDesc += ("<对方还在选择>");
                }

                m_Btn_Select.gameObject.SetActive(m_BanPickRoom.m_Datas[1].m_BanIndex < 0);
            }
            else if (m_BanPickRoom.m_State == EBanPickState.Pick)
            {
                // Once the ban phase is over, the local ban is cleared, so IsBan reflects only the
                // room's record.
                m_BanIndex = -1;
                tipDesc = "请选择比赛用的牌组\n";
                if (m_BanPickRoom.m_Datas[1].m_PickIndex >= 0)
                {
                    tipDesc += ("<对方已选好>");
                }
                else {
                    tipDesc += ("<对方还在选择>");
                }

                m_Btn_Select.gameObject.SetActive(m_BanPickRoom.m_Datas[0].m_PickIndex < 0);
            }
            else {
                // Outside Ban and Pick no local choice is kept, and the confirm button keeps
                // whatever visibility it was last given.
                m_BanIndex = -1;
                m_PickIndex = -1;
            }

            GetObject().transform.FindChild("Text_Tip").GetComponent<Text>().text = tipDesc;
        }

        /// <summary>
        /// Loops forever in one-second steps, so the number first changes one second after start.
        /// Left time is truncated, so 12.7 shows as 12. In any state other than Ban, Pick or
        /// WaitStart the counter is blanked.
        /// </summary>
        IEnumerator UpdateCountTime() {
            while (true)
            {
                yield return new WaitForSeconds(1.0f);

                if (m_BanPickRoom.m_State == EBanPickState.Ban || m_BanPickRoom.m_State == EBanPickState.Pick || m_BanPickRoom.m_State == EBanPickState.WaitStart)
                {
                    GetObject().transform.FindChild("Text_Counting").GetComponent<Text>().text = ((int)m_BanPickRoom.m_LeftTime).ToString();
                    
                }
                else {
                    GetObject().transform.FindChild("Text_Counting").GetComponent<Text>().text = "";
                }
                
            }
        }

        /// <summary>
        /// Destroys the side's old cells and creates one cell per submitted deck, appended in index
        /// order. That makes child i of the panel deck i, which UpdateDecks depends on.
        /// </summary>
        void InitDecks(int playerIndex) {
            Util.SafeDestroyObjectChildren(m_Panel_Decks[playerIndex]);

            for (int deckIndex = 0; deckIndex < Const.GetSubmitDeckCount(m_BanPickRoom.m_BanPickType); ++deckIndex)
            {
                InitDeck(playerIndex, deckIndex, true);
               
                
            }
        }

        /// <summary>
        /// Redraws one side's existing cells in place. No cells are created and no listeners are
        /// added, so InitDecks must have built that side first.
        /// </summary>
        public void UpdateDecks(int playerIndex) {
            for (int deckIndex = 0; deckIndex < Const.GetSubmitDeckCount(m_BanPickRoom.m_BanPickType); ++deckIndex)
            {
                InitDeck(playerIndex, deckIndex, false);
            }
        }

        /// <summary>
        /// Creates or reuses the cell for one deck and sets its label and button from the room
        /// state. A deck that is banned, picked or won shows a label instead of a button, with ban
        /// taking priority over pick and pick over win.
        /// </summary>
        void InitDeck(int playerIndex, int submitDeckIndex, bool isCreate) {
            // The color bits are drawn into the icon only when the cell is created; a refresh
            // keeps the existing icon.
            ushort deckColors = m_BanPickRoom.m_Datas[playerIndex].m_SubmitDeckColors[submitDeckIndex];

            Transform cell = null;
            if (isCreate)
            {
                cell = (Transform)UnityEngine.Object.Instantiate(m_TempCell);
                cell.gameObject.SetActive(true);
                cell.localPosition = new Vector3(0,0);

                UiUtil.SetColorIcon(cell.FindChild("Panel_Colors"), deckColors);
            }
            else {
                cell = m_Panel_Decks[playerIndex].GetChild(submitDeckIndex);
            }

            if (m_BanPickRoom.m_State == EBanPickState.Ban)
            {
                
                // A ban chosen locally but not yet sent already shows as banned here, through
                // IsBan.
                if (IsBan(playerIndex , (short)submitDeckIndex))
                {
                    cell.FindChild("Button_Select").gameObject.SetActive(false);
                    cell.FindChild("Text_Selected").gameObject.SetActive(true);
                    cell.FindChild("Text_Selected").GetComponent<Text>().text = "<已封印>";
                }
                else
                {
                    cell.FindChild("Text_Selected").gameObject.SetActive(false);
                    // Ban buttons appear only on side 1, and only until the room records a ban in
                    // m_Datas[1].
                    cell.FindChild("Button_Select").gameObject.SetActive(playerIndex == 1 && (m_BanPickRoom.m_Datas[1].m_BanIndex < 0));
                    cell.FindChild("Button_Select/Text").GetComponent<Text>().text = "封印";
                }
            }
            else if (m_BanPickRoom.m_State == EBanPickState.Pick)
            {
                bool isBan = IsBan(playerIndex, (short)submitDeckIndex);
                // During Pick, picks are marked only on side 0. The later states mark picks on
                // both sides.
                bool isPick = (playerIndex == 0) && IsPick(playerIndex, (short)submitDeckIndex);
                bool isWin = m_BanPickRoom.IsWin(playerIndex, (short)submitDeckIndex);

                if (isBan || isPick || isWin)
                {
                    cell.FindChild("Button_Select").gameObject.SetActive(false);
                    cell.FindChild("Text_Selected").gameObject.SetActive(true);
                    cell.FindChild("Text_Selected").GetComponent<Text>().text = isBan ? "<已封印>" : isPick ? "<已选择>" : "<已取胜>";
                }
                else {
                    cell.FindChild("Text_Selected").gameObject.SetActive(false);
                    // Pick buttons appear only on side 0, and only until the room records
                    // m_Datas[0].m_PickIndex.
                    cell.FindChild("Button_Select").gameObject.SetActive(playerIndex == 0 &&  (m_BanPickRoom.m_Datas[0].m_PickIndex < 0 ));
                    cell.FindChild("Button_Select/Text").GetComponent<Text>().text = "选择";
                }
            }
            else {
                // After Ban and Pick, every cell loses its button and shows only its label.
                bool isBan = IsBan(playerIndex, (short)submitDeckIndex);
                bool isPick = IsPick(playerIndex, (short)submitDeckIndex);
                bool isWin = m_BanPickRoom.IsWin(playerIndex, (short)submitDeckIndex);

                if (isBan || isPick || isWin )
                {
                    cell.FindChild("Text_Selected").gameObject.SetActive(true);
                    cell.FindChild("Text_Selected").GetComponent<Text>().text = isBan ? "<已封印>" : isPick ? "<已选择>" : "<已取胜>";
                }
                else {
                    cell.FindChild("Text_Selected").gameObject.SetActive(false);
                }

                cell.FindChild("Button_Select").gameObject.SetActive(false);

            }

            // A listener is added once, when the cell is created. Refreshes of an existing cell
            // reuse it.
            if (m_BanPickRoom.m_State == EBanPickState.Ban || m_BanPickRoom.m_State == EBanPickState.Pick )
            {
                Button button_Select = cell.FindChild("Button_Select").GetComponent<Button>();
                if (isCreate)
                {
                    // Each cell's click passes its own deck index. OnDeckSelect reads the room
                    // state at click time, so the same button bans in one phase and picks in the
                    // next.
                    short tmpSubmitDeckIndex = (short)submitDeckIndex;
                    UiUtil.BtnAddOnClickListener(button_Select.gameObject, () => { OnDeckSelect(tmpSubmitDeckIndex); });
                }
            }

            if (isCreate)
            {
                // The cell is parented last with worldPositionStays false, so its zeroed local
                // position is kept relative to the panel.
                cell.SetParent(m_Panel_Decks[playerIndex] , false);
            }
        }

        /// <summary>
        /// Combines the room's recorded ban with this client's unsent ban, which counts only on
        /// side 1. Example: the room has no ban and m_BanIndex is 2, so deck 2 on side 1 reads
        /// banned while deck 2 on side 0 does not.
        /// </summary>
        private bool IsBan(int playerIndex , short submitDeckIndex) {
            bool isBan = m_BanPickRoom.IsBan(playerIndex, submitDeckIndex);
            if (playerIndex == 1 && m_BanIndex >=0 && m_BanIndex == submitDeckIndex) {
                isBan = true;
            }
            return isBan;
        }

        /// <summary>
        /// Combines the room's recorded pick with this client's unsent pick, which counts only on
        /// side 0.
        /// </summary>
        private bool IsPick(int playerIndex, short submitDeckIndex)
        {
            bool isPick = m_BanPickRoom.IsPick(playerIndex, submitDeckIndex);
            if (playerIndex == 0 && m_PickIndex >= 0 && m_PickIndex == submitDeckIndex)
            {
                isPick = true;
            }
            return isPick;
        }

        /// <summary>
        /// Only one local index is stored, so a new click replaces the old one. With deck 0 chosen,
        /// clicking deck 1 sets the index to 1, and the redraw clears deck 0's mark. Clicks in any
        /// other state change nothing.
        /// </summary>
        private void OnDeckSelect(short submitDeckIndex) {
            if (m_BanPickRoom.m_State == EBanPickState.Ban)
            {
                m_BanIndex = submitDeckIndex;
                UpdateDecks(1);
            }
            else if (m_BanPickRoom.m_State == EBanPickState.Pick)
            {
                m_PickIndex = submitDeckIndex;
                UpdateDecks(0);
            }
        }

        /// <summary>
        /// Sends the current local choice as message 2111 in Ban or 2112 in Pick, writing the room
        /// id followed by the index as a short, in that order. Nothing is sent when no choice has
        /// been made or in other states, and this method does not change the UI.
        /// </summary>
        void OnSelectOK()
        {
            ClientConnection conn;
            Packet pkt;
            if (m_BanPickRoom.m_State == EBanPickState.Ban)
            {
                int index = m_BanIndex;
                if (index < 0)
                {
                    return;
                }

                conn = NetFramework.GetInstance().GetClientConnection();
                pkt = conn.BeginWritePacket(2111);
                pkt.Write(m_BanPickRoom.m_RoomId);
                pkt.Write((short)index);
                conn.EndPacket();
            }
            else if (m_BanPickRoom.m_State == EBanPickState.Pick)
            {
                int index = m_PickIndex;

                if (index < 0)
                {
                    return;
                }

                conn = NetFramework.GetInstance().GetClientConnection();
                pkt = conn.BeginWritePacket(2112);
                pkt.Write(m_BanPickRoom.m_RoomId);
                pkt.Write((short)index);
                conn.EndPacket();
            }

        }
    }
}
