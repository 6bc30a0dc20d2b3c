/*
 * Drives the single-player level select screen: scene toggles switch between a linear level strip,
 * a five-chapter level grid, a training match and a weekly fifteen-stage challenge, and a shared
 * start panel shows the chosen deck, the first reward and a start button. Init wires the buttons
 * and toggles, then turns on the saved scene's toggle, whose listener calls OnSceneClick, which
 * saves the choice and runs that scene's Init method. The refresh code of each scene writes a
 * small state number into the start button's DataComponent, and OnStart reads it back to block or
 * allow a start before it works out the level id and sends it to the server. The selection is kept
 * in m_sceneType, m_SelectIndex, m_TianGongIndex and m_TianGonglvlIndex, and several methods
 * report clicks to Lua by sending a JSON message to the main camera.
 */
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using GamePlugin;

namespace GameDll
{
	/// <summary>
	/// UI instance registered under EUiTag.Pve; its own GetObject hides the base one, so lookups in
	/// this class start from an inner root when there is one.
	/// </summary>
	public class PveUI : UiBase
    {
        /// <summary>
        /// Looks up the open Pve UI through UiMgr. The as cast gives null when the UI is not open
        /// or the entry under that tag is not a PveUI.
        /// </summary>
        public static PveUI GetInstance() 
        {
            return UiMgr.GetInstance().GetUiByTag(EUiTag.Pve) as PveUI;
        }

        /// <summary>
        /// Factory that builds a new instance on every open and reads the optional IsFormResult
        /// entry from the OpenSubUIArg dictionary. A positive value sets m_IsFromResult, and the
        /// entry is then reset to 0 in the caller's dictionary, so a later open that reuses the
        /// same argument does not repeat the after-result redirect that Init performs.
        /// </summary>
        public static PveUI Create(EUiTag tag, UiOpenOptionAndStyle style)
        {
            PveUI pUi = new PveUI();
            if(style.m_CreateArg!=null)
            {
                OpenSubUIArg pArg = (OpenSubUIArg)style.m_CreateArg;
                if (pArg != null)
                {
                    Dictionary<string, int> pDict = pArg.m_Datas;
                    if (pDict != null)
                    {
                        if (pDict.ContainsKey("IsFormResult"))
                        {
                            pUi.m_IsFromResult = pDict["IsFormResult"] > 0 ? true : false;
                            pDict["IsFormResult"] = 0;
                        }
                    }
                }
            }
            
            return pUi;
        }

        /// <summary>
        /// Scene IDs. They are stored in the PveUISelectType save slot, passed to OnSceneClick and
        /// cast straight into ESceneType, so the code depends on the matching ESceneType members
        /// having these same numeric values.
        /// </summary>
        const int PenglaiSceneID = 102;
        const int WuxingSceneID = 103;
        const int TianGongSceneID = 104;
        const int TrainingSceneID = 31;
        const int YuXuGongSceneID = 108;
        /// <summary>
        /// Number of TianGong chapters. Loops run chapter indexes 0..4, and the chapter toggles are
        /// named Btn_Toggle1..Btn_Toggle5.
        /// </summary>
        const int TIANGONG_COUNT = 5;
        /// <summary>
        /// Values kept in the PveUIOpenType save slot. Init acts on a result only when the stored
        /// value is at most OPEN_TYPE_WIN_XIULIANCHANG, and moves it from 0 to 2 and from 2 to 5 as
        /// it sends the player on to the next scene.
        /// </summary>
        const int OPEN_TYPE_WIN_WUXING = 0;
        const int OPEN_TYPE_WIN_TIANGONZ = 2;
        const int OPEN_TYPE_WIN_XIULIANCHANG = 5;
        /// <summary>
        /// Bit 12 (4096) of the local player's flags. When it is set, ShowDupReward marks the
        /// training reward as got and IsNextUnPassDup returns false for training.
        /// </summary>
        const uint PLAYER_FLAG_MASK_XIULIANCHANG = 4096u;
        /// <summary>
        /// Added to the selected deck index in OnStart while the deck picker shows experience
        /// decks, so index 3 is sent as 10003.
        /// </summary>
        const int EXPERIENCE_DECK_OFFSET = 10000;
        /// <summary>
        /// Shader name checked in the head-icon load callbacks. Only materials that use it get
        /// their uvRect moved into texture offset and scale.
        /// </summary>
        const string SHADER_GRAY_EX = "ZDSD/UI/DefaultGrayEx";

        /// <summary>
        /// Position, within GetCurList(), of the selected level on the linear strip. The strip
        /// builder, the page-view callback, the arrow handlers and OnStart all share it.
        /// </summary>
        int m_SelectIndex = 0;
        /// <summary>
        /// Current scene. It starts at the enum default, which is 0 and differs from every scene ID
        /// above, so the first OnSceneClick always builds a scene.
        /// </summary>
        ESceneType m_sceneType;
        /// <summary>
        /// Selected TianGong chapter (0..4) and the selected level within that chapter.
        /// OnTianGongLvlClick reads the old level value before it overwrites it, so it can clear
        /// that slot's highlight.
        /// </summary>
        int m_TianGongIndex = 0;
        int m_TianGonglvlIndex = 0;
        /// <summary>
        /// Set by Create when the UI is opened from a result screen. Only Init reads it.
        /// </summary>
        bool m_IsFromResult = false;

        /// <summary>
        /// Panel roots that the Init* scene methods show one at a time. FirstPve serves both linear
        /// scenes; the others hold the TianGong, training and YuXuGong panels.
        /// </summary>
        GameObject m_FirstObj = null;
        GameObject m_TianGongObj = null;
        GameObject m_TrainingObj = null;
        GameObject m_YuXuGongObj = null;

        /// <summary>
        /// Static, so it outlives each instance that Create builds. It holds the level last started
        /// through OnStart, or the level the strip last animated toward. InitWuXingUI compares it
        /// with the first unstarred level to decide whether to play the move-to-next animation.
        /// </summary>
        static uint m_PlayedMoveNextDupId = 0;

        /// <summary>
        /// Opens the Pve UI as a level-1 popup scene through UiMgr; friendName is not read.
        /// </summary>
        public static void CreateSelectDeck(String friendName)
        {
            UiMgr.GetInstance().OpenUi(EUiTag.Pve, UiOpenOptionAndStyle.OPEN_POPUP_SCENE_L1);
        }
        /// <summary>
        /// Returns the start button of the open instance, or null when the UI or its object is
        /// absent. The path is resolved through the hiding GetObject, so it is relative to
        /// RectMask/Root when that node exists.
        /// </summary>
        public static Transform GetStartForm()
        {
            if (GetInstance() != null && GetInstance().GetObject() != null)
            {
                return GetInstance().GetObject().transform.Find("StartPanel/Btn_Start");
            }
            return null;
        }

        /// <summary>
        /// Same lookup as GetStartForm, but for the back button.
        /// </summary>
        public static Transform GetCloseForm()
        {
            if (GetInstance() != null && GetInstance().GetObject() != null)
            {
                return GetInstance().GetObject().transform.Find("Btn_Back");
            }
            return null;
        }
        /// <summary>
        /// Only written to the log in OnStart; the deck actually sent comes from
        /// m_DeckSelectControl.
        /// </summary>
        private int m_deckIndex = -1;

        // 卡组编辑modle
        public DeckSelectControl m_DeckSelectControl = new DeckSelectControl();

        /// <summary>
        /// The order of steps matters. First the saved scene and the after-result redirect are
        /// worked out. Next the button and toggle listeners are attached. Only then is the default
        /// toggle turned on, because turning it on fires the listener that calls OnSceneClick and
        /// builds that scene. The visibility of locked toggles is applied last.
        /// </summary>
        public override void Init()
        {
            // A missing save (-1) and the Wuxing ID both fall back to Penglai, so the screen never
            // reopens on Wuxing by itself.
            int pevType = Util.GetSaveIndex("PveUISelectType");
            if (pevType == -1 || pevType == WuxingSceneID)
            {
                pevType = PenglaiSceneID;
            }
            GameObject go = GetObject();

            // A negative saved open type is treated as 0.
            int openType = Util.GetSaveIndex("PveUIOpenType");
            if (openType < 0)
            {
                openType = 0;
            }
            // Coming back from a result, the screen may jump ahead. If Penglai is finished, the
            // saved open type is 0 and the current level is Penglai's last level, it jumps to
            // TianGong and stores type 2. The same test on TianGong with type 2 jumps to training
            // and stores type 5. Example: last Penglai level just won with type 0 → pevType
            // becomes 104.
            if (m_IsFromResult && openType <= OPEN_TYPE_WIN_XIULIANCHANG)
            {
                if (pevType == PenglaiSceneID)
                {
                    if (Player.GetLocalPlayer().m_DupScene.IsFinishSceneType(ESceneType.PenglaiScene) && openType == OPEN_TYPE_WIN_WUXING)
                    {
                        if (Player.GetLocalPlayer().m_DupScene.m_CurLevelId == Player.GetLocalPlayer().m_DupScene.LastLevelBySceneType(ESceneType.PenglaiScene))
                        {
                            pevType = TianGongSceneID;

                            Util.SetSaveIndex("PveUIOpenType", OPEN_TYPE_WIN_TIANGONZ);
                        }
                    }
                }
                else if (pevType == TianGongSceneID)
                {
                    if (Player.GetLocalPlayer().m_DupScene.IsFinishSceneType(ESceneType.TianGongScene) && openType == OPEN_TYPE_WIN_TIANGONZ)
                    {
                        if (Player.GetLocalPlayer().m_DupScene.m_CurLevelId == Player.GetLocalPlayer().m_DupScene.LastLevelBySceneType(ESceneType.TianGongScene))
                        {
                            pevType = TrainingSceneID;

                            Util.SetSaveIndex("PveUIOpenType", OPEN_TYPE_WIN_XIULIANCHANG);
                        }
                    }
                }
            }
            // Caches the four panel roots. A missing path would make .gameObject throw, so the
            // prefab must contain all of them.
            m_FirstObj = go.transform.Find("FirstPve").gameObject;
            m_TianGongObj = go.transform.Find("TianGongPanel").gameObject;
            m_TrainingObj = go.transform.Find("TrainingPanel").gameObject;
            m_YuXuGongObj = go.transform.Find("YuXuGongPanel").gameObject;

            // Start, back and help buttons; help opens the base help page full screen.
            UiUtil.BtnAddOnClickListener(go.transform, "StartPanel/Btn_Start", OnStart);
            UiUtil.BtnAddOnClickListener(go.transform, "Btn_Back", OnBack);
            UiUtil.BtnAddOnClickListener(go.transform, "Button_Help", () => {
                UiMgr.GetInstance().OpenUi(EUiTag.Help, UiOpenOptionAndStyle.OPEN_FULL_SCENE_WITH_ARG(EHelpOpenTag.EOpenBase, ELayerTag.UnTaged));
            });

            // Gray Btn_HuiN buttons are shown in place of locked scene toggles and only show a
            // tip. Btn_Hui3 and Btn_Hui5 both show the training tip.
            UiUtil.BtnAddOnClickListener(go.transform.FindChild("BtnGroup"), "Btn_Hui1", OnNoOpenWuxingPer);
            UiUtil.BtnAddOnClickListener(go.transform.FindChild("BtnGroup"), "Btn_Hui2", OnNoOpenTianGong);
            UiUtil.BtnAddOnClickListener(go.transform.FindChild("BtnGroup"), "Btn_Hui3", OnNoOpenTraining);
            UiUtil.BtnAddOnClickListener(go.transform.FindChild("BtnGroup"), "Btn_Hui4", OnNoOpenOnNoYuxugong);
            UiUtil.BtnAddOnClickListener(go.transform.FindChild("BtnGroup"), "Btn_Hui5", OnNoOpenTraining);

            // Buttons shown in place of locked TianGong chapter toggles; InitTianGong swaps each
            // ButtonN with its Btn_ToggleN.
            UiUtil.BtnAddOnClickListener(go.transform.FindChild("TianGongPanel/TianGongGroup"), "Button2", OnNoTianWangDian);
            UiUtil.BtnAddOnClickListener(go.transform.FindChild("TianGongPanel/TianGongGroup"), "Button3", OnNoLingXiaoGong);
            UiUtil.BtnAddOnClickListener(go.transform.FindChild("TianGongPanel/TianGongGroup"), "Button4", OnNoYaoChi);
            UiUtil.BtnAddOnClickListener(go.transform.FindChild("TianGongPanel/TianGongGroup"), "Button5", OnNoPaoTaoYuan);
            // The reward button gets a DataComponent here, and the start button gets one below.
            // ShowDupReward stores the reward item on the first, and the scene refresh methods
            // store the start state on the second.
            UiUtil.BtnAddOnClickListener(go.transform.FindChild("StartPanel/RewardBg"), "Button", OnShowReward);
            go.transform.FindChild("StartPanel/RewardBg/Button").gameObject.AddComponent<DataComponent>();

            // The deck head opens the deckSelect panel; its OK button only hides the panel again.
            UiUtil.BtnAddOnClickListener(go.transform.FindChild("StartPanel/DeckdBg"), "Button", OpenDeckSelect);
            UiUtil.BtnAddOnClickListener(go.transform.FindChild("deckSelect"), "Btn_OK", CloseDeckSelect);

            UiUtil.BtnAddOnClickListener(go.transform.FindChild("YuXuGongPanel/buy_count"), "Btn_Buy", OnBuyYuxuCount);
            // The long-press card preview starts hidden.
            go.transform.Find("Preview").gameObject.SetActive(false);

            go.transform.FindChild("StartPanel/Btn_Start").gameObject.AddComponent<DataComponent>();
            // Maps Btn_Toggle0..Btn_Toggle2 to IDs 102..104 through i - PenglaiSceneID, e.g.
            // Btn_Toggle1 → 103. temp copies i so each lambda keeps its own ID. Listeners are
            // removed first, so running Init again does not stack handlers.
            for (int i = PenglaiSceneID; i <= TianGongSceneID; i++)
            {
                string path = "BtnGroup/Btn_Toggle" + (i - PenglaiSceneID);
                GameObject togBtn = go.transform.Find(path).gameObject;
                Toggle toggle = togBtn.GetComponent<Toggle>();
                toggle.onValueChanged.RemoveAllListeners();
                int temp = i;
                // Only a toggle that turns on plays the click sound, switches scene and sets
                // m_NoOpenAnim. The toggle text is refreshed for both on and off.
                toggle.onValueChanged.AddListener((isChecked) => {
                    if(isChecked)
                    {
                        SoundPlayMgr.GetInstance().PlayEffect("ClickBox", ESoundPlayChannel.None);
                        OnSceneClick(temp);
                        if(!m_NoOpenAnim)
                        {
                            m_NoOpenAnim = true;
                        }
                    }
                    UiUtil.ToggleTextUpdate(toggle);
                });
                UiUtil.ToggleTextUpdate(toggle, null, false);
            }
            {
                // Btn_Toggle4 is wired by hand to the YuXuGong ID (108), which lies outside the
                // 102..104 range of the loop.
                GameObject togBtn = go.transform.Find("BtnGroup/Btn_Toggle4").gameObject;
                Toggle toggle = togBtn.GetComponent<Toggle>();
                toggle.onValueChanged.RemoveAllListeners();

                toggle.onValueChanged.AddListener((isChecked) =>
                {
                    if (isChecked)
                    {
                        SoundPlayMgr.GetInstance().PlayEffect("ClickBox", ESoundPlayChannel.None);
                        OnSceneClick(YuXuGongSceneID);
                        if (!m_NoOpenAnim)
                        {
                            m_NoOpenAnim = true;
                        }
                    }
                    UiUtil.ToggleTextUpdate(toggle);
                });
                UiUtil.ToggleTextUpdate(toggle, null, false);
            }

            {
                // Btn_Toggle5 is wired by hand to the training ID (31).
                GameObject togBtn = go.transform.Find("BtnGroup/Btn_Toggle5").gameObject;
                Toggle toggle = togBtn.GetComponent<Toggle>();
                toggle.onValueChanged.RemoveAllListeners();

                toggle.onValueChanged.AddListener((isChecked) =>
                {
                    if (isChecked)
                    {
                        SoundPlayMgr.GetInstance().PlayEffect("ClickBox", ESoundPlayChannel.None);
                        OnSceneClick(TrainingSceneID);
                        if (!m_NoOpenAnim)
                        {
                            m_NoOpenAnim = true;
                        }
                    }
                    UiUtil.ToggleTextUpdate(toggle);
                });
                UiUtil.ToggleTextUpdate(toggle, null, false);
            }

            // Chapter toggles Btn_Toggle1..Btn_Toggle5 pass chapter indexes 0..4 to
            // OnTianGongClick when they turn on.
            for (int i = 0; i <= (TIANGONG_COUNT - 1); i++ )
            {
                string path = "TianGongPanel/TianGongGroup/Btn_Toggle" + (i + 1);
                GameObject temp = go.transform.Find(path).gameObject;
                if (temp != null)
                {
                    Toggle toggle = temp.GetComponent<Toggle>();
                    toggle.onValueChanged.RemoveAllListeners();
                    int tempIndex = i;
                    toggle.onValueChanged.AddListener((isChecked) =>
                    {
                        if (isChecked)
                        {
                            OnTianGongClick(tempIndex);
                        }
                    });
                }
            }


            // Changes nothing while the IsOpen* checks return true.
            InitSceneType();
            // Chooses the scene toggle to turn on from pevType. An ID without a matching branch
            // leaves defToggle null, and then no scene is built.
            Toggle defToggle = null;
            if (pevType == PenglaiSceneID)
            {
                defToggle = go.transform.Find("BtnGroup/Btn_Toggle0").GetComponent<Toggle>();
            }
            else if (pevType == TianGongSceneID)
            {
                defToggle = go.transform.Find("BtnGroup/Btn_Toggle2").GetComponent<Toggle>();
            }
            else if (pevType == TrainingSceneID)
            {
                defToggle = go.transform.Find("BtnGroup/Btn_Toggle5").GetComponent<Toggle>();
            }
            else if (pevType == YuXuGongSceneID)
            {
                defToggle = go.transform.Find("BtnGroup/Btn_Toggle4").GetComponent<Toggle>();
            }
            if (defToggle)
            {
                // Every toggle in the group is turned off first, so the isOn = true below is a
                // real change of state. Its listener therefore runs, and OnSceneClick builds the
                // scene.
                go.transform.Find("BtnGroup").GetComponent<ToggleGroup>().SetAllTogglesOff();
                go.transform.Find("BtnGroup").GetComponent<ToggleGroup>().NotifyToggleOn(defToggle);

                defToggle.isOn = true;
            }

            // A scene that OpenMgr has not opened has its toggle hidden and its gray Btn_Hui
            // counterpart shown. This runs after the default toggle has already been turned on.
            if (OpenMgr.IsOpenedSubUI("pve_tiangong"))
            {
                go.transform.Find("BtnGroup/Btn_Toggle2").gameObject.SetActive(true);
                go.transform.Find("BtnGroup/Btn_Hui2").gameObject.SetActive(false);
            }
            else
            {
                go.transform.Find("BtnGroup/Btn_Toggle2").gameObject.SetActive(false);
                go.transform.Find("BtnGroup/Btn_Hui2").gameObject.SetActive(true);
            }

            if (OpenMgr.IsOpenedSubUI("pve_yuxugong"))
            {
                go.transform.Find("BtnGroup/Btn_Toggle4").gameObject.SetActive(true);
                go.transform.Find("BtnGroup/Btn_Hui4").gameObject.SetActive(false);
            }
            else
            {
                go.transform.Find("BtnGroup/Btn_Toggle4").gameObject.SetActive(false);
                go.transform.Find("BtnGroup/Btn_Hui4").gameObject.SetActive(true);
            }

            if (OpenMgr.IsOpenedSubUI("pve_training"))
            {
                go.transform.Find("BtnGroup/Btn_Toggle5").gameObject.SetActive(true);
                go.transform.Find("BtnGroup/Btn_Hui5").gameObject.SetActive(false);
            }
            else
            {
                go.transform.Find("BtnGroup/Btn_Toggle5").gameObject.SetActive(false);
                go.transform.Find("BtnGroup/Btn_Hui5").gameObject.SetActive(true);
            }
            // Hides the gift effect on the reward button.
            UiUtil.SafeActiveObject(GetObject().transform.FindChild("StartPanel/RewardBg/Button/Image/UI_liwu"), false);
        }

        // 开启条件
        public void OnNoOpenTianGong()
        {
            // Each OnNo* handler shows a floating tip with a localized string; none of them reads
            // or changes state.
            MessageBox.ShowUpTipString(Util.GetString("OnNoOpenTiangong"));
        }
        public void OnNoOpenWuxingPer()
        {
            MessageBox.ShowUpTipString(Util.GetString("Open_PassPenglai"));
        }
        public void OnNoOpenYouMing()
        {
            MessageBox.ShowUpTipString(Util.GetString("OnNoOpenYouMing"));
        }
        public void OnNoOpenPengLai()
        {
            MessageBox.ShowUpTipString(Util.GetString("OnNoOpenPengLai"));
        }
        public void OnNoOpenTraining()
        {
            MessageBox.ShowUpTipString(Util.GetString("OnNoOpenTraining"));
        }
                
        public void OnNoTianWangDian()
        {
            MessageBox.ShowUpTipString(Util.GetString("OnNoTianWangDian"));
        }

        public void OnNoLingXiaoGong()
        {
            MessageBox.ShowUpTipString(Util.GetString("OnNoLingXiaoGong"));
        }

        public void OnNoYaoChi()
        {
            MessageBox.ShowUpTipString(Util.GetString("OnNoYaoChi"));
        }

        public void OnNoPaoTaoYuan()
        {
            MessageBox.ShowUpTipString(Util.GetString("OnNoPaoTaoYuan"));
        }
        public void OnNoOpenOnNoYuxugong()
        {
            MessageBox.ShowUpTipString(Util.GetString("OnNoOpenOnNoYuxugong"));
        }
        /// <summary>
        /// Returns true, so InitSceneType keeps the Btn_Xiulianchang toggle interactable.
        /// </summary>
        public bool IsOpenXiulian()
        {
            return true;
        }
        /// <summary>
        /// Returns true, so InitSceneType keeps the Btn_Yuxugong toggle interactable.
        /// </summary>
        public bool IsOpenYuxugong()
        {
            return true;
        }
        public bool IsOpenPenglaidao()
        {
            return true;
        }
        public bool IsOpenShangguyizhen()
        {
            return true;
        }
        /// <summary>
        /// Makes the Btn_Xiulianchang and Btn_Yuxugong toggles non-interactable when their IsOpen*
        /// check returns false.
        /// </summary>
        public void InitSceneType()
        {
            GameObject go = GetObject();
            if (!IsOpenXiulian())
            {
                Toggle toggle = go.transform.Find("BtnGroup/Btn_Xiulianchang").gameObject.GetComponent<Toggle>();
                toggle.interactable = false;
            }
            if (!IsOpenYuxugong())
            {
                Toggle toggle = go.transform.Find("BtnGroup/Btn_Yuxugong").gameObject.GetComponent<Toggle>();
                toggle.interactable = false;
            }
        }

        /// <summary>
        /// Shows the deck picker. YuXuGong passes false to ShowDeckGroup, and every other scene
        /// passes true.
        /// </summary>
        public void OpenDeckSelect()
        {
            GetObject().transform.FindChild("deckSelect").gameObject.SetActive(true);
            if(m_sceneType == ESceneType.YuXuGongScene)
            {
                m_DeckSelectControl.ShowDeckGroup(false);
            }
            else
            {
                m_DeckSelectControl.ShowDeckGroup(true);
            }
        }

        public void CloseDeckSelect()
        {
            GetObject().transform.FindChild("deckSelect").gameObject.SetActive(false);
        }


        /// <summary>
        /// Called with a changed deck. It renames the deck's cell and, if the picker had a
        /// different deck selected, selects this one through OnDeckClick. It then refreshes the
        /// start button for Wuxing, training or TianGong and redraws the hero head. Penglai and
        /// YuXuGong get no start-button refresh here.
        /// </summary>
        public void OnUpdateDeck(int deckIndex, Deck deck)
        {
            m_DeckSelectControl.UpdateDeckName(deckIndex, deck);

            if (m_DeckSelectControl.GetSelectedDeckIndex() != deck.m_DeckIndex)
            {
                OnDeckClick(deck);
                m_DeckSelectControl.SetCellSelected(deck.m_DeckIndex);
            }

            if(m_sceneType == ESceneType.WuXingScene)
            {
                UpdateXuXingStartBtn();
            }
            else if(m_sceneType == ESceneType.TrainingScene)
            {
                UpdateTrainingSceneUpdateTianGongStartBtn();
            }
            else if(m_sceneType == ESceneType.TianGongScene)
            {
                UpdateTianGongStartBtn();
            }

            Transform deckTrans = this.GetObject().transform.FindChild("StartPanel/DeckdBg/Button/DeckHead/Panel");
            DeckSelectControl.ShowDeckHeroHead(deck, deckTrans);
        }

        /// <summary>
        /// Reads the MultiItemData that ShowDupReward stored on the reward button and queues a
        /// reward popup through PopUIMgr. A card is added by its sub id; any other item is added by
        /// item id, sub id and count.
        /// </summary>
        public void OnShowReward()
        {
            MultiItemData temp = (MultiItemData)this.GetObject().transform.FindChild("StartPanel/RewardBg/Button").gameObject.GetComponent<DataComponent>().GetObject();

            UiOpenOptionAndStyle pOpenStyle = UiOpenOptionAndStyle.NewPopupScene();
            CommonRewardUI.CreateArg pArg = new CommonRewardUI.CreateArg();
            pArg.m_ShowType = ERewardUIStyle.PveRewardShow;
            if (temp.m_ItemId == (int)EItemId.Card)
            {
                pArg.AddCard(temp.m_SubId);
            }
            else
            {
                pArg.AddItem((ushort)temp.m_ItemId, temp.m_SubId, temp.m_ItemCount);
            }
            pOpenStyle.m_CreateArg = pArg;
            PopUIMgr.GetInstance().AddPopUI(new PopUIArg(EUiTag.CommonRewardUI, pOpenStyle));
        }

        /// <summary>
        /// Callback for the deck picker. It re-evaluates the start button for TianGong, training
        /// and Wuxing, and redraws the hero head only when the picker reports an index of 0 or
        /// more.
        /// </summary>
        public void OnDeckClick(Deck deck)
        {
            int deckIndex = m_DeckSelectControl.GetSelectedDeckIndex();
            if (m_sceneType == ESceneType.TianGongScene)
            {
                UpdateTianGongStartBtn();
            }
            else if (m_sceneType == ESceneType.TrainingScene)
            {
                UpdateTrainingSceneUpdateTianGongStartBtn();
            }
            else if (m_sceneType == ESceneType.WuXingScene)
            {
                UpdateXuXingStartBtn();
            }

            if (deckIndex >= 0)
            {
                Transform deckTrans = GetObject().transform.FindChild("StartPanel/DeckdBg/Button/DeckHead/Panel");
                DeckSelectControl.ShowDeckHeroHead(deck, deckTrans);
            }
        }

        /// <summary>
        /// Sets up the picker with the Penglai scene type and routes its clicks to OnDeckClick.
        /// </summary>
        public void CommonDeckControl()
        {
            m_DeckSelectControl.Init(this.GetObject().transform.FindChild("deckSelect"), ESceneType.PenglaiScene);
            m_DeckSelectControl.m_OnDeckClick = OnDeckClick;
        }

        /// <summary>
        /// Reloads the picker's deck list and page buttons without changing the scene.
        /// </summary>
        public void ReSetDeckControl()
        {
            m_DeckSelectControl.InitDecks();
            m_DeckSelectControl.UpdatePageButton();
        }

        /// <summary>
        /// Acts only when the ID differs from the current scene, so checking the same toggle again
        /// does not rebuild it. The ID is saved to PveUISelectType for the next Init, the matching
        /// Init* method runs, and then Lua receives PveUi_OnSceneClick with the ID as a string,
        /// e.g. arg "104".
        /// </summary>
        public void OnSceneClick(int index)
        {
            if (index != (int)m_sceneType)
            {
                // Set before the Init* call, because GetCurList, UpdateWuXingUI and ShowDupReward
                // all branch on m_sceneType.
                m_sceneType = (ESceneType)index;

                Util.SetSaveIndex("PveUISelectType", index);

                if (index == PenglaiSceneID)
                {
                    InitPenglai();
                }
                else if (index == WuxingSceneID)
                {
                    InitWuxing();
                }
                else if (index == TianGongSceneID)
                {
                    InitTianGong();
                }
                else if (index == TrainingSceneID)
                {
                    InitTraining();
                }
                else if (index == YuXuGongSceneID)
                {
                    InitYuXuGong();
                }

                JsonData data = new JsonData();
                data["fun"] = "PveUi_OnSceneClick";
                data["arg"] = index + "";
                MainMonoBehaviour.s_MainCamera.SendMessage("OnCallLuaFunWithArg", JsonMapper.ToJson(data));
            }
        }

        /// <summary>
        /// Penglai and Wuxing share the FirstPve panel and InitWuXingUI. They differ only in the
        /// scene type given to the deck picker and, through m_sceneType, in the level list that
        /// GetCurList returns.
        /// </summary>
        public void InitPenglai()
        {
            m_TianGongObj.SetActive(false);
            m_TrainingObj.SetActive(false);
            m_YuXuGongObj.SetActive(false);
            m_FirstObj.SetActive(true);

            m_DeckSelectControl.Init(this.GetObject().transform.FindChild("deckSelect"), ESceneType.PenglaiScene);

            Transform deckTrans = GetObject().transform.FindChild("StartPanel/DeckdBg/Button/DeckHead/Panel");
            DeckSelectControl.ShowDeckHeroHead(m_DeckSelectControl.GetSelectedDeck(), deckTrans);
            m_DeckSelectControl.m_OnDeckClick = OnDeckClick;

            InitWuXingUI();
        }

        public void InitWuxing()
        {
            m_TianGongObj.SetActive(false);
            m_TrainingObj.SetActive(false);
            m_YuXuGongObj.SetActive(false);
            m_FirstObj.SetActive(true);

            m_DeckSelectControl.Init(this.GetObject().transform.FindChild("deckSelect"), ESceneType.WuXingScene);
            m_DeckSelectControl.m_OnDeckClick = OnDeckClick;

            Transform deckTrans = GetObject().transform.FindChild("StartPanel/DeckdBg/Button/DeckHead/Panel");
            DeckSelectControl.ShowDeckHeroHead(m_DeckSelectControl.GetSelectedDeck(), deckTrans);

            InitWuXingUI();
        }

        /// <summary>
        /// Training has no level strip. The start state is set to 1 so OnStart does not block, and
        /// ShowDupReward gets level 0 because its training branch takes the reward from
        /// m_FirstWinTrainingRewardList instead.
        /// </summary>
        public void InitTraining()
        {
            m_TianGongObj.SetActive(false);
            m_FirstObj.SetActive(false);
            m_YuXuGongObj.SetActive(false);
            m_TrainingObj.SetActive(true);
            m_DeckSelectControl.Init(this.GetObject().transform.FindChild("deckSelect"), ESceneType.TrainingScene);
            Transform deckTrans = GetObject().transform.FindChild("StartPanel/DeckdBg/Button/DeckHead/Panel");
            DeckSelectControl.ShowDeckHeroHead(m_DeckSelectControl.GetSelectedDeck(), deckTrans);
            m_DeckSelectControl.m_OnDeckClick = OnDeckClick;

            GetObject().transform.FindChild("StartPanel/Btn_Start").GetComponent<DataComponent>().SetObject(1);
            ShowDupReward(0, false);
        }

        /// <summary>
        /// Builds the linear level strip. The selected index is the first level with no star, with
        /// one exception. When the player has a current level, that level differs from
        /// m_PlayedMoveNextDupId and it is not the first entry, the level before it is selected and
        /// needMoveToNexr is set, so the page view later scrolls forward one page. If every level
        /// has a star, isFinish stays true and m_SelectIndex keeps its old value.
        /// </summary>
        public void InitWuXingUI()
        {
            List<ushort> Penglaitao = GetCurList();
            if (Penglaitao == null)
            {
                return;
            }
            
            bool isFinish = true;
            bool needMoveToNexr = false;
            for (int i = 0; i < Penglaitao.Count; i++)
            {
                ushort index = Penglaitao[i];
                if (Player.GetLocalPlayer().m_DupScene.GetRecordStar(index) <= 0)
                {
                    // Example: list [A, B, C], A starred and B not, with a current level set.
                    // After winning A through OnStart, m_PlayedMoveNextDupId is A, which differs
                    // from B: index 0 is selected, the strip animates toward B, and B is
                    // remembered. After losing on B instead, m_PlayedMoveNextDupId is B, so index
                    // 1 is selected with no animation.
                    if (m_PlayedMoveNextDupId != index)
                    {
                        if (Player.GetLocalPlayer().m_DupScene.m_CurLevelId != 0)
                        {
                            if(i > 0)
                            {
                                m_SelectIndex = i - 1;
                                needMoveToNexr = true;
                                m_PlayedMoveNextDupId = index;
                            }
                            else
                            {
                                m_SelectIndex = i;
                            }
                        }
                        else
                        {
                            m_SelectIndex = i;
                        }
                    }
                    else
                    {
                        m_SelectIndex = i;
                    }
                    isFinish = false;
                    break;
                }
            }

            // 显示关卡 icon
            Transform scrollview = GetObject().transform.FindChild("FirstPve/ScrollView");
            // Destroys the old icons and makes one clone per level from the FirstPve/PveHead child
            // named after the level's m_PicId. A level whose template is not found gets no clone.
            Transform vkey = GetObject().transform.FindChild("FirstPve/ScrollView/Viewport/Content");
            Util.SafeDestroyObjectChildren(vkey);
            for (int i = 0; i < Penglaitao.Count; i++)
            {
                LevelData data = DupDataMgr.GetInstance().GetLevelData(Penglaitao[i]);
                Transform head = GetObject().transform.FindChild("FirstPve/PveHead/" + data.m_PicId);
                
                if (head)
                {
                    Transform newHead = GameObject.Instantiate(head);
                    if (newHead)
                    {
                        newHead.SetParent(vkey, false);
                    }
                }
            }

            // Each clone stores its child position in a DataComponent. While not every level is
            // starred, icons up to m_SelectIndex stay white and later ones turn black. With
            // needMoveToNexr, the one extra icon the strip is about to scroll to also stays white.
            // Example: m_SelectIndex 0 with a move pending → icons 0 and 1 white, icon 2 onward
            // black.
            for (int i = 0; i < vkey.childCount; i++)
            {
                Transform obj = vkey.GetChild(i);

                // ShowId
                DataComponent dataCop = obj.GetComponent<DataComponent>();
                if (null == dataCop)
                {
                    dataCop = obj.gameObject.AddComponent<DataComponent>();
                }
                dataCop.SetObject(i);

                Transform icon = obj.FindChild("icon");
                icon.GetComponent<Image>().color = new Color(255, 255, 255);
                if (!isFinish)
                {
                    if (m_SelectIndex >= i)
                    {
                        icon.GetComponent<Image>().color = new Color(255, 255, 255);
                    }
                    else if (needMoveToNexr)
                    {
                        if(m_SelectIndex + 1 >= i)
                        {
                            icon.GetComponent<Image>().color = new Color(255, 255, 255);
                        }
                        else
                        {
                            icon.GetComponent<Image>().color = new Color(0, 0, 0);
                        }
                    }
                    else
                    {
                        icon.GetComponent<Image>().color = new Color(0, 0, 0);
                    }
                }
            }

            // The content size is updated before a PageScrollView is found on the scroll view or
            // added to it.
            Util.UpdateContentSize(scrollview, vkey, false, true);
            PageScrollView pv = scrollview.gameObject.GetComponent<PageScrollView>();
            if (pv == null)
            {
                pv = scrollview.gameObject.AddComponent<PageScrollView>();
            }


            Transform preBtn = GetObject().transform.FindChild("FirstPve/Button_pre");
            Transform nextBtn = GetObject().transform.FindChild("FirstPve/Button_next");
            Transform tips = GetObject().transform.FindChild("FirstPve/pageTips");
            // Hides the scroll view, then sets it up 0.01 s later through Util.DelayCall on this
            // UI's object. The delayed setup applies center-cell mode, binds the arrow buttons and
            // page tips, hooks OnWuxingGotoPage to scroll end, jumps straight to m_SelectIndex and
            // shows the view again.
            scrollview.gameObject.SetActive(false);
            Util.DelayCall(0.01f, GetObject(), delegate() {
                pv.SetShowType(PageScrollView.EShowType.CenterCell, null);
                pv.InitBtnAndTipNode(preBtn, nextBtn, tips);
                pv.m_ScrollEndCallBack += OnWuxingGotoPage;
                pv.GotoPage(m_SelectIndex, 0, true);
                scrollview.gameObject.SetActive(true);

                // In the move-to-next case, a second delayed call 0.3 s later scrolls forward over
                // 0.5 s. m_SelectIndex is stepped forward by one, so later reads such as OnStart
                // use the next level.
                if (needMoveToNexr)
                {
                    Util.DelayCall(0.3f, GetObject(), delegate() {
                        float speedSec = 0.5f;
                        pv.GotoPage(m_SelectIndex + 1, speedSec, true);
                        pv.m_ScrollEndCallBack += OnWuxingGotoPage;
                    });
                    m_SelectIndex++;
                }
            });

            // Runs at once, before the delayed callbacks, so the start panel first reflects the
            // index chosen above.
            UpdateWuXingUI();
        }

        /// <summary>
        /// Scroll-end callback from the page view. Page ids outside the current list are ignored;
        /// otherwise that level is selected and the start panel refreshed.
        /// </summary>
        public void OnWuxingGotoPage(int pageId)
        {
            List<ushort> list = GetCurList();
            if (list == null)
            {
                return;
            }
            if (list.Count <= pageId || pageId < 0)
            {
                return;
            }
            m_SelectIndex = pageId;
            UpdateWuXingUI();
        }

        /// <summary>
        /// Refreshes the start panel for the selected strip level. m_SelectIndex is first clamped
        /// to the last entry. finishTill is the index of the first level with no star, or 0 when
        /// every level has a star.
        /// </summary>
        public void UpdateWuXingUI()
        {
            // 根据select id 更新
            List<ushort> Penglaitao = GetCurList();
            if (Penglaitao == null)
            {
                return;
            }
            if (m_SelectIndex > Penglaitao.Count - 1)
            {
                m_SelectIndex = Penglaitao.Count - 1;
            }

            GetObject().transform.FindChild("StartPanel/Btn_Start").gameObject.SetActive(true);

            ushort dupId = Penglaitao[m_SelectIndex];
            LevelData data = DupDataMgr.GetInstance().GetLevelData(dupId);
            if (data != null)
            {
                // Example: five levels with the first two starred → finishTill 2. Selecting index
                // 3, which is unstarred, stores state 0 and blackens the start button, while index
                // 2 stays playable.
                int finishTill = 0;
                for (int i = 0; i < Penglaitao.Count; i++)
                {
                    ushort index = Penglaitao[i];
                    if (Player.GetLocalPlayer().m_DupScene.GetRecordStar(index) <= 0)
                    {
                        finishTill = i;
                        break;
                    }
                }
                
                // Penglai and Wuxing use the same start-state logic. The button is reset to state
                // 1 and white, then set to 0 and black only when the selection lies past
                // finishTill and has no star. The two scenes differ only in which background image
                // is shown.
                if (m_sceneType == ESceneType.PenglaiScene)
                {
                    if (GetObject().transform.FindChild("StartPanel/Btn_Start").GetComponent<DataComponent>() == null)
                    {
                        GetObject().transform.FindChild("StartPanel/Btn_Start").gameObject.AddComponent<DataComponent>();
                    }
                    GetObject().transform.FindChild("StartPanel/Btn_Start").GetComponent<Image>().color = new Color(255, 255, 255, 1);
                    GetObject().transform.FindChild("StartPanel/Btn_Start").GetComponent<DataComponent>().SetObject(1);
                    if (m_SelectIndex > finishTill)
                    {
                        if (Player.GetLocalPlayer().m_DupScene.GetRecordStar(dupId) <= 0)
                        {
                            GetObject().transform.FindChild("StartPanel/Btn_Start").GetComponent<DataComponent>().SetObject(0);
                            GetObject().transform.FindChild("StartPanel/Btn_Start").GetComponent<Image>().color = new Color(0, 0, 0, 1);
                        }
                    }

                    GetObject().transform.Find("FirstPve/bg/Image1").gameObject.SetActive(true);
                    GetObject().transform.Find("FirstPve/bg/Image2").gameObject.SetActive(false);
                }
                else if (m_sceneType == ESceneType.WuXingScene)
                {
                    if (GetObject().transform.FindChild("StartPanel/Btn_Start").GetComponent<DataComponent>() == null)
                    {
                        GetObject().transform.FindChild("StartPanel/Btn_Start").gameObject.AddComponent<DataComponent>();
                    }
                    GetObject().transform.FindChild("StartPanel/Btn_Start").GetComponent<Image>().color = new Color(255, 255, 255, 1);
                    GetObject().transform.FindChild("StartPanel/Btn_Start").GetComponent<DataComponent>().SetObject(1);
                    if (m_SelectIndex > finishTill)
                    {
                        if (Player.GetLocalPlayer().m_DupScene.GetRecordStar(dupId) <= 0)
                        {
                            GetObject().transform.FindChild("StartPanel/Btn_Start").GetComponent<DataComponent>().SetObject(0);
                            GetObject().transform.FindChild("StartPanel/Btn_Start").GetComponent<Image>().color = new Color(0, 0, 0, 1);
                        }
                    }

                    GetObject().transform.Find("FirstPve/bg/Image1").gameObject.SetActive(false);
                    GetObject().transform.Find("FirstPve/bg/Image2").gameObject.SetActive(true);
                }
                else
                {
                    GetObject().transform.Find("FirstPve/bg/Image1").gameObject.SetActive(false);
                    GetObject().transform.Find("FirstPve/bg/Image2").gameObject.SetActive(true);
                }

                // Shows the selected level's first drop, then sends Lua PveUi_OnDupClick with
                // finishTill rather than the selected index.
                ShowDupReward(data.m_LevelId);

                JsonData pData = new JsonData();
                pData["fun"] = "PveUi_OnDupClick";
                pData["arg"] = finishTill + "";
                MainMonoBehaviour.s_MainCamera.SendMessage("OnCallLuaFunWithArg", JsonMapper.ToJson(pData));
            }
        }

        /// <summary>
        /// Returns DupDataMgr's m_FirstPve for Penglai and m_SecondPve for Wuxing; any other scene
        /// gets a new empty list. The callers' null checks can only be hit by a null manager list.
        /// </summary>
        public List<ushort> GetCurList()
        {
            List<ushort> Penglaitao = new List<ushort>();
            if (m_sceneType == ESceneType.PenglaiScene)
            {
                Penglaitao = DupDataMgr.GetInstance().m_FirstPve;
            }
            else if (m_sceneType == ESceneType.WuXingScene)
            {
                Penglaitao = DupDataMgr.GetInstance().m_SecondPve;
            }
            return Penglaitao;
        }

        /// <summary>
        /// Moves the strip one level back, never below 0.
        /// </summary>
        public void OnClickWuXingZuo()
        {
            m_SelectIndex--;
            if (m_SelectIndex < 0)
            {
                m_SelectIndex = 0;
            }
            UpdateWuXingUI();
        }

        /// <summary>
        /// Moves the strip one level forward. The index is capped at the number of starred levels,
        /// so the first unstarred level can be reached but nothing past it, and also at the last
        /// index. Example: 5 levels with 2 starred → highest index 2; all 5 starred → cap 4.
        /// </summary>
        public void OnClickWuXingYou()
        {
            m_SelectIndex++;

            int hasFinish = 0;
            List<ushort> Penglaitao = GetCurList();
            if (Penglaitao == null)
            {
                return;
            }
            for (int i = 0; i < Penglaitao.Count; i++)
            {
                ushort index = Penglaitao[i];
                if (Player.GetLocalPlayer().m_DupScene.GetRecordStar(index) > 0)
                {
                    hasFinish++;
                }
            }
            if (hasFinish >= Penglaitao.Count)
            {
                hasFinish = Penglaitao.Count - 1;
            }
            if (m_SelectIndex > hasFinish)
            {
                m_SelectIndex = hasFinish;
            }
            UpdateWuXingUI();
        }

        /// <summary>
        /// Starts the selected strip level directly through SendStart with deck index 0, unless the
        /// start state stored on the button is 0.
        /// </summary>
        public void OnClickPengLaiStart()
        {
            List<ushort> Penglaitao = GetCurList();
            if (Penglaitao == null)
            {
                return;
            }
            if (m_SelectIndex >= 0 && m_SelectIndex < Penglaitao.Count)
            {
                ushort dubIndex = Penglaitao[(int)m_SelectIndex];
                if ((int)GetObject().transform.FindChild("StartPanel/Btn_Start").GetComponent<DataComponent>().GetObject() == 0)
                {
                    MessageBox.ShowNormalTip(Util.GetString("Prompt"), Util.GetString("PassPreLevel"));
                    return;
                }
                Player.GetLocalPlayer().m_DupScene.SendStart(dubIndex, 0);
            }
        }

        /// <summary>
        /// Hides UiBase.GetObject with new. Calls in this class get RectMask/Root when the prefab
        /// has it, otherwise the outer object, or null when there is no object. Calls made through
        /// a UiBase reference still get the outer object, because the member is hidden rather than
        /// overridden.
        /// </summary>
        public new GameObject GetObject()
        {
            GameObject pObj = base.GetObject();
            if(pObj == null)
            {
                return null;
            }
            Transform pTr = pObj.transform.FindChild("RectMask/Root");
            if(pTr == null)
            {
                return pObj;
            }
            return pTr.gameObject;
        }

        // Tiangong
        public void OnTianGongClick(int index, bool flag = false)
        {
            // Selects TianGong chapter index and rebuilds its level slots when the chapter changes
            // or flag is set. A plain click also resets the level to 0; flag keeps
            // m_TianGonglvlIndex, which InitTianGong needs after it has picked the first unstarred
            // level. The background and a forced OnTianGongLvlClick always run at the end, unless
            // the chapter's level list is missing and the method returns early.
            if (m_TianGongIndex != index || flag)
            {
                m_TianGongIndex = index;

                if (!flag)
                {
                    m_TianGonglvlIndex = 0;
                }

                List<ushort> Wuxing = DupDataMgr.GetInstance().m_TianGongDatas[index] as List<ushort>;
                if (Wuxing == null)
                {
                    return;
                }

                // The chapter's scene data supplies the buff text, and the buff node is shown only
                // when that text is not empty.
                DupData dupdata = DupDataMgr.GetInstance().GetDupData((ushort)DupDataMgr.GetInstance().m_TianGongSceneIds[index]);

                Transform sceneBuffNode = GetObject().transform.Find("TianGongPanel/SceneBuff");
                if (sceneBuffNode != null)
                {
                    sceneBuffNode.gameObject.SetActive(dupdata.m_SceneBuff != "");
                    // The text is first placed in tempText to be measured. 0.1 s later the visible
                    // Text is shifted by half the width difference and filled by
                    // DrawLineOrderText. Example: Image 400 wide and text 300 wide → x = 50.
                    Transform tempText = sceneBuffNode.Find("tempText");
                    tempText.GetComponent<Text>().text = dupdata.m_SceneBuff;
                    sceneBuffNode.Find("Text").GetComponent<Text>().text = "";
                    Util.DelayCall(0.1f, GetObject(), delegate() {
                        float width = sceneBuffNode.Find("Image").GetComponent<RectTransform>().sizeDelta.x;
                        float width1 = tempText.GetComponent<RectTransform>().sizeDelta.x;
                        float delte = (width - width1) / 2.0f;
                        sceneBuffNode.Find("Text").GetComponent<RectTransform>().localPosition = new Vector3(delte, 0, 0);
                        Util.DrawLineOrderText(sceneBuffNode.Find("Text").GetComponent<Text>(), dupdata.m_SceneBuff);
                    });
                }
                // Each LevelN slot for the chapter's levels is emptied and refilled with a clone
                // of the shared temp template. The clone is named after its slot, so
                // OnTianGongLvlClick can find it as LevelN/LevelN.
                Transform temp = GetObject().transform.Find("temp");
                for (int i = 0; i < Wuxing.Count; i++)
                {
                    Transform transform = GetObject().transform.Find("TianGongPanel/Level" + (i + 1));

                    Util.SafeDestroyObjectChildren(transform);
                    LevelData data = DupDataMgr.GetInstance().GetLevelData(Wuxing[i]);
                    if ((transform != null) && (data != null))
                    {
                        Button btn = transform.GetComponent<Button>();
                        // tempIndex copies i so each slot's listener keeps its own level; old
                        // listeners are removed first.
                        int tempIndex = i;
                        btn.onClick.RemoveAllListeners();
                        btn.onClick.AddListener(delegate ()
                        {
                            OnTianGongLvlClick(tempIndex);
                        });

                        if (temp != null)
                        {
                            Transform newHead = GameObject.Instantiate(temp);
                            newHead.gameObject.SetActive(true);
                            newHead.name = transform.name;
                            newHead.localPosition = new Vector3(0, 0, 0);
                            newHead.SetParent(transform, false);
                            // The selection effect is created switched off, and the transform it
                            // returns is moved to sibling index 2.
                            ParticleSystemMgr.SetSelecedEffect(newHead, false).SetSiblingIndex(2);
                            

                            newHead.Find("lvl").gameObject.SetActive(false);
                            newHead.Find("lvlBg").gameObject.SetActive(false);
                            // The pass mark shows when the level has at least one star. Level
                            // labels are hidden in this grid.
                            if (Player.GetLocalPlayer().m_DupScene.GetRecordStar(Wuxing[i]) > 0)
                            {
                                newHead.Find("pass").gameObject.SetActive(true);
                            }
                            else
                            {
                                newHead.Find("pass").gameObject.SetActive(false);
                            }

                            Transform headIcon = newHead.transform.Find("temp/icon");
                            RawImage image = headIcon.GetComponent<RawImage>();
                            // The load callback gives the icon its own copy of the material, so
                            // the change below does not reach other users of the shared material.
                            // With the gray shader, the uvRect is moved into the _MainTex offset
                            // and scale, and the rect is reset to the full texture.
                            HeadImageMgr.Instance().SetHead(image, data.m_Icon, headIcon.gameObject, delegate () {
                                RawImage raw = headIcon.GetComponent<RawImage>();
                                if (raw != null && raw.material != null)
                                {
                                    raw.material = new Material(raw.material);
                                    if (raw.material.shader.name == SHADER_GRAY_EX)
                                    {
                                        Rect rect = raw.uvRect;
                                        raw.uvRect = new Rect(0, 0, 1, 1);
                                        raw.material.SetTextureOffset("_MainTex", rect.position);
                                        raw.material.SetTextureScale("_MainTex", rect.size);
                                    }
                                }
                            }, Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor);

                            

                            Transform name = newHead.transform.FindChild("name");
                            if (name)
                            {
                                name.GetComponent<Text>().text = data.m_LevelName;
                            }
                        }
                    }
                }
            }


            // Hides every bg child, then shows only Image{chapter+1}.
            Transform bg = this.GetObject().transform.Find("TianGongPanel/bg");
            if(bg != null)
            {
                UiUtil.SetChildrenActive(bg.gameObject, false);
                bg.gameObject.SetActive(true);
                bg.Find("Image" + (m_TianGongIndex + 1)).gameObject.SetActive(true);
            }

            // Forces the level refresh even when the level index has not changed.
            OnTianGongLvlClick(m_TianGonglvlIndex, true);
        }
        
        public void OnTianGongLvlClick(int index, bool flag = false)
        {
            // Moves the highlight from the old slot to the new one. It then shows the level's
            // reward when the index is within the chapter, stores the index, re-evaluates the
            // start button and sends Lua PveUi_OnDupClick with the level index.
            if (m_TianGonglvlIndex != index || flag)
            {
                Transform next = GetObject().transform.Find("TianGongPanel/Level" + (index + 1));
                Transform old = GetObject().transform.Find("TianGongPanel/Level" + (m_TianGonglvlIndex + 1));
                if (old != null)
                {
                    ParticleSystemMgr.SetSelecedEffect(old.FindChild("Level" + (m_TianGonglvlIndex + 1)), false);
                }
                if (next != null)
                {
                    ParticleSystemMgr.SetSelecedEffect(next.FindChild("Level" + (index + 1)), true);
                }

                // The reward is looked up in the chapter held in m_TianGongIndex, so a chapter
                // change must set that field before this runs.
                List<ushort> Wuxing = DupDataMgr.GetInstance().m_TianGongDatas[m_TianGongIndex] as List<ushort>;
                if (Wuxing != null)
                {
                    if (index < Wuxing.Count)
                    {
                        ShowDupReward(Wuxing[index]);
                    }
                }

                m_TianGonglvlIndex = index;

                UpdateTianGongStartBtn();

                JsonData pData = new JsonData();
                pData["fun"] = "PveUi_OnDupClick";
                pData["arg"] = index + "";
                MainMonoBehaviour.s_MainCamera.SendMessage("OnCallLuaFunWithArg", JsonMapper.ToJson(pData));
            }
        }

        /// <summary>
        /// Start button for training. It is shown, and turns black when no deck is selected, the
        /// deck is not valid, or the deck is one of the player's own decks (matched by reference in
        /// m_Decks) whose hero is neither unlocked nor open. Otherwise it is white. Only the colour
        /// changes; the stored start state stays as it was.
        /// </summary>
        public void UpdateTrainingSceneUpdateTianGongStartBtn()
        {
            {
                GetObject().transform.FindChild("StartPanel/Btn_Start").gameObject.SetActive(true);
                Deck deck = m_DeckSelectControl.GetSelectedDeck();
                bool unlock = true;
                Deck[] pList = Player.GetLocalPlayer().m_Decks.m_Decks;
                foreach (Deck temp in pList)
                {
                    if (temp == deck)
                    {
                        unlock = Player.GetLocalPlayer().m_HeroOpen.IsHeroUnlockOrOpen(deck.m_HeroCardId);
                        break;
                    }
                }
                if (deck == null || !deck.IsValid() || !unlock)
                {
                    GetObject().transform.FindChild("StartPanel/Btn_Start").GetComponent<Image>().color = new Color(0, 0, 0, 1);
                }
                else
                {
                    GetObject().transform.FindChild("StartPanel/Btn_Start").GetComponent<Image>().color = new Color(255, 255, 255, 1);
                }
            }
        }

        /// <summary>
        /// Same deck check as the training version, used for Wuxing.
        /// </summary>
        public void UpdateXuXingStartBtn()
        {
            {
                GetObject().transform.FindChild("StartPanel/Btn_Start").gameObject.SetActive(true);
                Deck deck = m_DeckSelectControl.GetSelectedDeck();
                bool unlock = true;
                Deck[] pList = Player.GetLocalPlayer().m_Decks.m_Decks;
                foreach(Deck temp in pList)
                {
                    if(temp == deck)
                    {
                        unlock = Player.GetLocalPlayer().m_HeroOpen.IsHeroUnlockOrOpen(deck.m_HeroCardId);
                        break;
                    }
                }
                if (deck == null || !deck.IsValid() || !unlock)
                {
                    GetObject().transform.FindChild("StartPanel/Btn_Start").GetComponent<Image>().color = new Color(0, 0, 0, 1);
                }
                else
                {
                    GetObject().transform.FindChild("StartPanel/Btn_Start").GetComponent<Image>().color = new Color(255, 255, 255, 1);
                }
            }
        }

        /// <summary>
        /// Start state for TianGong. A level can be played when it already has a star, when the
        /// level before it in the chapter has a star, when it is the first level of chapter 0, or
        /// when it is the first level of a chapter whose previous chapter is finished. A playable
        /// level gets state 1 (white) with a usable deck or 2 (black) without one. A locked level
        /// gets state 0 (black). OnStart reads this state.
        /// </summary>
        public void UpdateTianGongStartBtn()
        {
            bool canPass = false;
            GetObject().transform.FindChild("StartPanel/Btn_Start").gameObject.SetActive(true);
            List<ushort> Wuxing = DupDataMgr.GetInstance().m_TianGongDatas[m_TianGongIndex] as List<ushort>;
            if (Wuxing != null)
            {
                if (m_TianGonglvlIndex < Wuxing.Count)
                {
                    if (Player.GetLocalPlayer().m_DupScene.GetRecordStar(Wuxing[m_TianGonglvlIndex]) > 0)
                    {
                        canPass = true;
                    }
                    else
                    {
                        // Example: chapter 2, level 0, unstarred → playable only when
                        // IsFinishTianGongByIndex(1) is true.
                        if (m_TianGonglvlIndex > 0)
                        {
                            if (Player.GetLocalPlayer().m_DupScene.GetRecordStar(Wuxing[m_TianGonglvlIndex - 1]) > 0)
                            {
                                canPass = true;
                            }
                        }
                        else
                        {
                            if (m_TianGongIndex == 0)
                            {
                                canPass = true;
                            }
                            else
                            {
                                if (Player.GetLocalPlayer().m_DupScene.IsFinishTianGongByIndex(m_TianGongIndex - 1))
                                {
                                    canPass = true;
                                }
                            }
                        }
                    }
                }
            }

            int state = 0;
            if (canPass)
            {
                Deck deck = m_DeckSelectControl.GetSelectedDeck();
                bool unlock = true;
                Deck[] pList = Player.GetLocalPlayer().m_Decks.m_Decks;
                foreach (Deck temp in pList)
                {
                    if (temp == deck)
                    {
                        unlock = Player.GetLocalPlayer().m_HeroOpen.IsHeroUnlockOrOpen(deck.m_HeroCardId);
                        break;
                    }
                }
                if (deck == null || !deck.IsValid() || !unlock)
                {
                    GetObject().transform.FindChild("StartPanel/Btn_Start").GetComponent<Image>().color = new Color(0, 0, 0, 1);
                    state = 2;
                }
                else
                {
                    GetObject().transform.FindChild("StartPanel/Btn_Start").GetComponent<Image>().color = new Color(255, 255, 255, 1);
                    state = 1;
                }
            }
            else
            {
                GetObject().transform.FindChild("StartPanel/Btn_Start").GetComponent<Image>().color = new Color(0, 0, 0, 1);
            }
            GetObject().transform.FindChild("StartPanel/Btn_Start").GetComponent<DataComponent>().SetObject(state);
        }

        /// <summary>
        /// Builds the TianGong grid. Finishing chapter i unlocks the toggle of chapter i+1
        /// (Btn_Toggle{i+2}) and hides its locked ButtonN; the first chapter's toggle is not
        /// touched here. The first unfinished chapter becomes m_TianGongIndex, and its first
        /// unstarred level becomes m_TianGonglvlIndex. If all five chapters are finished, both keep
        /// their previous values.
        /// </summary>
        public void InitTianGong()
        {
            m_DeckSelectControl.Init(this.GetObject().transform.FindChild("deckSelect"), ESceneType.TianGongScene);
            Transform deckTrans = GetObject().transform.FindChild("StartPanel/DeckdBg/Button/DeckHead/Panel");
            DeckSelectControl.ShowDeckHeroHead(m_DeckSelectControl.GetSelectedDeck(), deckTrans);
            m_DeckSelectControl.m_OnDeckClick = OnDeckClick;

            m_TianGongObj.SetActive(true);
            m_FirstObj.SetActive(false);
            m_TrainingObj.SetActive(false);
            m_YuXuGongObj.SetActive(false);
            bool finishAll = false;
            for (int i = 0; i <= (TIANGONG_COUNT - 1); i++)
            {
                if (Player.GetLocalPlayer().m_DupScene.IsFinishTianGongByIndex(i) == true)
                {
                    // Example: chapters 0 and 1 finished → Btn_Toggle2 and Btn_Toggle3 shown,
                    // Btn_Toggle4..5 hidden behind Button4..5, and chapter 2 selected. For i = 4
                    // the names end in 6, and the null checks skip them.
                    Transform temp = GetObject().transform.FindChild("TianGongPanel/TianGongGroup/Btn_Toggle" + (i + 1 + 1));
                    if (temp != null)
                    {
                        temp.gameObject.SetActive(true);
                    }
                    Transform temp1 = GetObject().transform.FindChild("TianGongPanel/TianGongGroup/Button" + (i + 1 + 1));
                    if (temp1 != null)
                    {
                        temp1.gameObject.SetActive(false);
                    }
                }
                else
                {
                    if (finishAll == false)
                    {
                        finishAll = true;
                        m_TianGongIndex = i;
                        List<ushort> Wuxing = DupDataMgr.GetInstance().m_TianGongDatas[m_TianGongIndex] as List<ushort>;
                        if (Wuxing != null)
                        {
                            for (int j = 0; j < Wuxing.Count; j++)
                            {
                                if (Player.GetLocalPlayer().m_DupScene.GetRecordStar(Wuxing[j]) <= 0)
                                {
                                    m_TianGonglvlIndex = j;
                                    break;
                                }
                            }
                        }
                    }

                    Transform temp = GetObject().transform.FindChild("TianGongPanel/TianGongGroup/Btn_Toggle" + (i + 1 + 1));
                    if (temp != null)
                    {
                        temp.gameObject.SetActive(false);
                    }
                    Transform temp1 = GetObject().transform.FindChild("TianGongPanel/TianGongGroup/Button" + (i + 1 + 1));
                    if (temp1 != null)
                    {
                        temp1.gameObject.SetActive(true);
                    }
                }
            }
            // Turns on only the selected chapter's toggle. Its listener may also call
            // OnTianGongClick, and the forced call that follows rebuilds the chapter in either
            // case.
            int showIndex = m_TianGongIndex + 1;

            for (int i = 1; i <= 5; i++)
            {
                Toggle toggle = (GetObject().transform.Find("TianGongPanel/TianGongGroup/Btn_Toggle" + i)).GetComponent<Toggle>();
                if (toggle)
                {
                    if (i == showIndex)
                    {
                        toggle.isOn = true;
                    }
                    else
                    {
                        toggle.isOn = false;
                    }
                }
            }
            OnTianGongClick(m_TianGongIndex, true);

            // While OpenMgr.m_OpenFlag is set, every chapter toggle is shown and every locked
            // button hidden, whatever the progress.
            if (OpenMgr.m_OpenFlag)
            {
                for (int i = 1; i <= 5; i++)
                {
                    Transform temp = GetObject().transform.FindChild("TianGongPanel/TianGongGroup/Btn_Toggle" + i);
                    if (temp != null)
                    {
                        temp.gameObject.SetActive(true);
                    }
                    Transform temp1 = GetObject().transform.FindChild("TianGongPanel/TianGongGroup/Button" + i);
                    if (temp1 != null)
                    {
                        temp1.gameObject.SetActive(false);
                    }
                    continue;
                }
            }
        }

        /// <summary>
        /// Builds the weekly YuXuGong panel: 15 stages on three pages of five. m_YuXuIndex is the
        /// current stage (0..14), and 15 is treated as all cleared. The start state is set to 1
        /// here, because OnStart runs its own count and deck checks for this scene.
        /// </summary>
        public void InitYuXuGong()
        {
            m_DeckSelectControl.Init(this.GetObject().transform.FindChild("deckSelect"), ESceneType.YuXuGongScene);

            Transform deckTrans = GetObject().transform.FindChild("StartPanel/DeckdBg/Button/DeckHead/Panel");
            DeckSelectControl.ShowDeckHeroHead(m_DeckSelectControl.GetSelectedDeck(), deckTrans);
            m_DeckSelectControl.m_OnDeckClick = OnDeckClick;

            m_TianGongObj.SetActive(false);
            m_FirstObj.SetActive(false);
            m_TrainingObj.SetActive(false);
            m_YuXuGongObj.SetActive(true);

            GetObject().transform.FindChild("StartPanel/Btn_Start").GetComponent<DataComponent>().SetObject(1);
            m_YuXuGongObj.transform.FindChild("bg_time/Text").GetComponent<Text>().text = Util.GetString("WeekUpdate");

            // Example: m_YuXuIndex 7 → page 1, and the slots show stages 5..9. m_YuXuIndex 15
            // gives page 3, so it is forced to 2 below.
            int eachCount = 5;
            int levelIndex = Player.GetLocalPlayer().m_DupScene.m_YuXuIndex;
            int pageIndex = levelIndex / eachCount;

            // The buy panel appears once the used count reaches m_YuxuMaxCount. The price is
            // m_YuxuBuyMoney[purchases so far], held at the last entry once purchases reach the
            // list length. The label shows the list length minus the purchases made. Example:
            // three prices with one purchase made → the second price is shown, with 2 purchases
            // left.
            if(Player.GetLocalPlayer().m_DupScene.m_CurYuxuCount >= ValueConfigs.GetInstance().m_YuxuMaxCount)
            {
                m_YuXuGongObj.transform.FindChild("buy_count").gameObject.SetActive(true);
                ushort price;
                if(Player.GetLocalPlayer().m_DupScene.m_BuyYuxuCount < ValueConfigs.GetInstance().m_YuxuBuyMoney.Count)
                {
                    price = ValueConfigs.GetInstance().m_YuxuBuyMoney[(int)Player.GetLocalPlayer().m_DupScene.m_BuyYuxuCount];
                }
                else
                {
                    price = ValueConfigs.GetInstance().m_YuxuBuyMoney[ValueConfigs.GetInstance().m_YuxuBuyMoney.Count - 1];
                }
                m_YuXuGongObj.transform.FindChild("buy_count/lab2").GetComponent<Text>().text = 
                    string.Format(
                        Util.GetString("YuXuBuyCount"), 
                        ValueConfigs.GetInstance().m_YuxuBuyMoney.Count - Player.GetLocalPlayer().m_DupScene.m_BuyYuxuCount);
                m_YuXuGongObj.transform.FindChild("buy_count/Btn_Buy/Text").GetComponent<Text>().text = price.ToString();
            }
            else
            {
                m_YuXuGongObj.transform.FindChild("buy_count").gameObject.SetActive(false);
            }

            if(levelIndex == 15)
            {
                pageIndex = 2;
            }

            // Shows only the current page's background; the last page also hides bg_you.
            for (int i = 0; i < 3; i++)
            {
                if(pageIndex == i)
                {
                    m_YuXuGongObj.transform.FindChild("bg/Image" + (i + 1)).gameObject.SetActive(true);
                }
                else
                {
                    m_YuXuGongObj.transform.FindChild("bg/Image" + (i + 1)).gameObject.SetActive(false);
                }
            }

            if(pageIndex == 2)
            {
                m_YuXuGongObj.transform.FindChild("bg_you").gameObject.SetActive(false);
            }

            // limitMsg collects the limit-card note for the current stage; it is appended to the
            // restriction text at the end.
            string limitMsg = "";
            Transform temp1 = GetObject().transform.Find("temp");
            for (int i = 0; i < eachCount; i++)
            {
                // curday is the stage number 0..14. It is declared inside the loop, so the reward
                // lambda captures each slot's own value.
                int curday = pageIndex * eachCount + i;
                ushort heroId = Player.GetLocalPlayer().m_DupScene.m_CurWeekYuXuHeroList[curday];

                CardData pCard = CardDataMgr.GetInstance().GetCardData(heroId);
                
                // Each LevelN slot is emptied. When the stage's hero card is known, the slot gets
                // a clone of the shared temp named level, the name that OnKillDescShow and
                // OnKillDescDis look up.
                Transform transform = GetObject().transform.Find("YuXuGongPanel/Level" + (i + 1));

                Util.SafeDestroyObjectChildren(transform);

                if (transform != null && pCard != null)
                {
                    if (temp1 != null)
                    {
                        Transform newHead = GameObject.Instantiate(temp1);
                        newHead.gameObject.SetActive(true);
                        newHead.name = "level";
                        newHead.localPosition = new Vector3(0, 0, 0);
                        newHead.SetParent(transform, false);
                        ParticleSystemMgr.SetSelecedEffect(newHead, false).SetSiblingIndex(2);

                        newHead.Find("lvl").gameObject.SetActive(true);
                        newHead.Find("lvl").GetComponent<Text>().text = string.Format(Util.GetString("LevelName"), curday + 1);

                        newHead.Find("lvlBg").gameObject.SetActive(false);
                        newHead.Find("kill_desc").gameObject.SetActive(false);

                        // kill_desc shows the hero card's rule text. If the text contains 'T':,
                        // only the quoted value after it is kept. Example: {'T':'abc'} → the quote
                        // searched from index 4 is at 5, so the start is 6; the closing quote is
                        // at 9 → abc.
                        newHead.Find("kill_desc/Text").GetComponent<Text>().text = pCard.m_Rule;
                        if(pCard.m_Rule.Contains("'T':"))
                        {
                            int tempPFortBg = pCard.m_Rule.IndexOf("'T'");
                            int tempPFortBg1 = pCard.m_Rule.IndexOf("'", tempPFortBg + 3) + 1;
                            int tempPFortBg12 = pCard.m_Rule.IndexOf("'", tempPFortBg1 + 1);
                            newHead.Find("kill_desc/Text").GetComponent<Text>().text = pCard.m_Rule.Substring(tempPFortBg1, tempPFortBg12 - tempPFortBg1);
                        }

                        // Only the last slot on the page gets a reward button. It shows the first
                        // drop of that stage's level from m_YuXuGongVec.
                        if (i == eachCount - 1)
                        {
                            newHead.Find("reward_node").gameObject.SetActive(true);
                            Button reward = newHead.Find("reward_node").GetComponent<Button>();
                            reward.onClick.RemoveAllListeners();
                            reward.onClick.AddListener(() => {
                                // 显示奖励
                                ushort dupId = DupDataMgr.GetInstance().m_YuXuGongVec[curday].m_LevelId;
                                UiUtil.ShowCommonRewardItem(DupDataMgr.GetInstance().GetLevelData(dupId).m_DropItem[0], ERewardUIStyle.PveRewardShow);
                            });
                        }
                        else
                        {
                            newHead.Find("reward_node").gameObject.SetActive(false);
                        }

                        uint cardId = 0;
                        string cardName = "";
                        // 头像
                        if (levelIndex >= curday)
                        {
                            // Stages up to the current one show the real hero: past stages get the
                            // pass mark. If the current stage's hero is in m_YuxuCardLimitMap,
                            // limitMsg is built with the hero template or the card template,
                            // depending on the limit card's type. These slots also get press and
                            // release handlers that show and hide kill_desc.
                            if (levelIndex > curday)
                            {
                                newHead.Find("pass").gameObject.SetActive(true);
                            }
                            else if(levelIndex == curday)
                            {
                                if(ValueConfigs.GetInstance().m_YuxuCardLimitMap.ContainsKey(heroId))
                                {
                                    ushort limitCard = (ushort)ValueConfigs.GetInstance().m_YuxuCardLimitMap[heroId];

                                    CardData pLimitCard = CardDataMgr.GetInstance().GetCardData(limitCard);
                                    if(pLimitCard != null)
                                    {
                                        if(pLimitCard.m_Type == ECardType.Hero)
                                        {
                                            limitMsg = string.Format(Util.GetString("YuXuLimitHero"), pLimitCard.GetName());
                                        }
                                        else
                                        {
                                            limitMsg = string.Format(Util.GetString("YuXuLimitCard"), pLimitCard.GetName());
                                        }
                                    }
                                }
                                
                            }
                            cardId = pCard.m_IconCardId;
                            cardName = pCard.m_Name;
                            EventTriggerListener.Get(transform.gameObject).onDown = OnKillDescShow;
                            EventTriggerListener.Get(transform.gameObject).onUp = OnKillDescDis;
                        }
                        else
                        {
                            // Stages after the current one show no pass mark and get a fixed card
                            // id and name instead of the hero's.
                            newHead.Find("pass").gameObject.SetActive(false);
                            cardId = 10000;
                            cardName = "未知";
                        }


                        // Only the current stage gets the selection effect.
                        if (levelIndex == curday)
                        {
                            // 当前刷新
                            ParticleSystemMgr.SetSelecedEffect(newHead, true);
                        }
                        
                        // These start-panel updates run for every built slot and give the same
                        // result each time. At 15, the last stage's reward is shown as got, the
                        // start button and buy panel are hidden and the completion text is shown.
                        // Otherwise the start button is shown white with the current stage's
                        // reward.
                        if(levelIndex == 15)
                        {
                            // 显示通关
                            ushort dupId = DupDataMgr.GetInstance().m_YuXuGongVec[levelIndex - 1].m_LevelId;
                            ShowDupReward(dupId, true);

                            // 挑战按钮
                            GetObject().transform.FindChild("StartPanel/Btn_Start").gameObject.SetActive(false);

                            // 通关文字
                            GetObject().transform.Find("YuXuGongPanel/bg_wancheng").gameObject.SetActive(true);
                            m_YuXuGongObj.transform.FindChild("buy_count").gameObject.SetActive(false);
                        }
                        else
                        {
                            // 挑战按钮

                            GetObject().transform.FindChild("StartPanel/Btn_Start").gameObject.SetActive(true);
                            ushort dupId = DupDataMgr.GetInstance().m_YuXuGongVec[levelIndex].m_LevelId;
                            ShowDupReward(dupId);

                            GetObject().transform.FindChild("StartPanel/Btn_Start").GetComponent<Image>().color = new Color(255, 255, 255, 1);
                            
                        }

                        // 缺省 helper 头像
                        Transform headIcon = newHead.transform.Find("temp/icon");
                        // Same per-instance material handling as in the TianGong grid; cardId
                        // decides which head is loaded.
                        RawImage image = headIcon.GetComponent<RawImage>();
                        HeadImageMgr.Instance().SetHead(image, cardId, headIcon.gameObject, delegate () {
                            RawImage raw = headIcon.GetComponent<RawImage>();
                            if (raw != null && raw.material != null)
                            {
                                raw.material = new Material(raw.material);
                                if (raw.material.shader.name == SHADER_GRAY_EX)
                                {
                                    Rect rect = raw.uvRect;
                                    raw.uvRect = new Rect(0, 0, 1, 1);
                                    raw.material.SetTextureOffset("_MainTex", rect.position);
                                    raw.material.SetTextureScale("_MainTex", rect.size);
                                }
                            }
                        }, Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor);



                        Transform name = newHead.transform.FindChild("name");
                        if (name)
                        {
                            name.GetComponent<Text>().text = cardName;
                        }
                    }
                }
            }

            // Remaining attempts are m_YuxuMaxCount minus m_CurYuxuCount.
            m_YuXuGongObj.transform.Find("bg_count/Text").GetComponent<Text>().text = string.Format(Util.GetString("LeftCount"),
                ValueConfigs.GetInstance().m_YuxuMaxCount - Player.GetLocalPlayer().m_DupScene.m_CurYuxuCount);


            // The page's weekly restriction value plus 162 selects a YuXuError_ string key. The
            // current stage's limit note is added in parentheses, and the text is then centred the
            // same way as the TianGong buff.
            ushort reward1 = Player.GetLocalPlayer().m_DupScene.m_CurWeekYuXuLimt[pageIndex];
            Transform sceneBuffNode = m_YuXuGongObj.transform.Find("SceneBuff");
            if (sceneBuffNode != null)
            {
                string limitDes = Util.GetString("YuXuError_" + (162 + reward1));
                if(limitMsg.Length > 0)
                {
                    limitDes = limitDes + "(" + limitMsg + ")";
                }
                sceneBuffNode.gameObject.SetActive(true);
                Transform tempText = sceneBuffNode.Find("tempText");
                tempText.GetComponent<Text>().text = limitDes;
                sceneBuffNode.Find("Text").GetComponent<Text>().text = "";
                Util.DelayCall(0.1f, GetObject(), delegate() {
                    float width = sceneBuffNode.Find("Image").GetComponent<RectTransform>().sizeDelta.x;
                    float width1 = tempText.GetComponent<RectTransform>().sizeDelta.x;
                    float delte = (width - width1) / 2.0f;
                    sceneBuffNode.Find("Text").GetComponent<RectTransform>().localPosition = new Vector3(delte, 0, 0);
                    Util.DrawLineOrderText(sceneBuffNode.Find("Text").GetComponent<Text>(), limitDes);
                });
            }
        }

        /// <summary>
        /// Refreshes the buy panel, the price and the remaining attempts after the counts change,
        /// but only while the YuXuGong panel is active.
        /// </summary>
        public void UpdateYuXuCount()
        {
            if(m_YuXuGongObj.activeSelf == false)
            {
                return;
            }

            if (Player.GetLocalPlayer().m_DupScene.m_CurYuxuCount >= ValueConfigs.GetInstance().m_YuxuMaxCount)
            {
                m_YuXuGongObj.transform.FindChild("buy_count").gameObject.SetActive(true);
                ushort price;
                if (Player.GetLocalPlayer().m_DupScene.m_BuyYuxuCount < ValueConfigs.GetInstance().m_YuxuBuyMoney.Count)
                {
                    price = ValueConfigs.GetInstance().m_YuxuBuyMoney[(int)Player.GetLocalPlayer().m_DupScene.m_BuyYuxuCount];
                }
                else
                {
                    price = ValueConfigs.GetInstance().m_YuxuBuyMoney[ValueConfigs.GetInstance().m_YuxuBuyMoney.Count - 1];
                }
                m_YuXuGongObj.transform.FindChild("buy_count/Btn_Buy/Text").GetComponent<Text>().text = price.ToString();
            }
            else
            {
                m_YuXuGongObj.transform.FindChild("buy_count").gameObject.SetActive(false);
            }


            m_YuXuGongObj.transform.Find("bg_count/Text").GetComponent<Text>().text = string.Format(Util.GetString("LeftCount"),
                ValueConfigs.GetInstance().m_YuxuMaxCount - Player.GetLocalPlayer().m_DupScene.m_CurYuxuCount);
        }

        /// <summary>
        /// obj is the LevelN slot that got the listener in InitYuXuGong, and kill_desc lives under
        /// its level clone. It is shown on press and hidden again by OnKillDescDis on release.
        /// </summary>
        public void OnKillDescShow(GameObject obj)
        {
            // 子node，描述信息
            obj.transform.Find("level/kill_desc").gameObject.SetActive(true);
            
        }

        public void OnKillDescDis(GameObject obj)
        {
            obj.transform.Find("level/kill_desc").gameObject.SetActive(false);
        }

        /// <summary>
        /// Buys one more attempt. If purchases remain, it compares m_Yuanbao with the price of the
        /// next purchase. Too little shows the buy-currency tip; otherwise it sends
        /// C2W_BuyYuxuCount with no payload and hides the buy panel once EndPacket reports success.
        /// With no purchases left, an error tip is shown. No counts are changed here.
        /// </summary>
        public void OnBuyYuxuCount()
        {
            if(Player.GetLocalPlayer().m_DupScene.m_BuyYuxuCount < ValueConfigs.GetInstance().m_YuxuBuyMoney.Count)
            {
                if(Player.GetLocalPlayer().m_Yuanbao < ValueConfigs.GetInstance().m_YuxuBuyMoney[(int)Player.GetLocalPlayer().m_DupScene.m_BuyYuxuCount])
                {
                    BuyTipUI.ShowBuyYuanbaoTip(Util.GetString("BuyYuanBaoTip"));
                }
                else
                {
                    ClientConnection client = NetFramework.GetInstance().GetClientConnection();
                    client.BeginWritePacket((ushort)EDupScenePacket.C2W_BuyYuxuCount);
                    if (client.EndPacket())
                    {
                        m_YuXuGongObj.transform.FindChild("buy_count").gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), Util.GetString("YuXuBuyCountError"));
            }
        }

        /// <summary>
        /// Ends a long press: destroys the preview card, hides the preview and clears the press
        /// state that Update reads.
        /// </summary>
        public void OnClickUp(GameObject go)
        {
            Util.SafeDestroyObjectChildren(GetObject().transform.Find("Preview/card"));
            GetObject().transform.Find("Preview").gameObject.SetActive(false);
            
            m_DownFlag = false;
            m_ClickForm = null;
        }

        /// <summary>
        /// Long-press state. OnClickDown starts timing the pressed transform, Update adds
        /// Time.deltaTime, and OnClickUp clears it.
        /// </summary>
        float m_ClickTime = 0.0f;
        bool m_DownFlag = false;
        Transform m_ClickForm = null;
        public void OnClickDown(GameObject go)
        {
            m_ClickTime = 0.0f;
            m_DownFlag = true;
            m_ClickForm = go.transform;
        }

        /// <summary>
        /// After a press has been held for more than 0.3 s, reads the pressed object's
        /// DataComponent as an int and takes it modulo 100000 as the level id, e.g. 200015 → 15. If
        /// the level or its skill card is unknown, it returns with m_DownFlag still set, so the
        /// lookup repeats every 0.3 s until release.
        /// </summary>
        public void Update()
        {
            if(m_DownFlag && m_ClickForm!=null)
            {
                m_ClickTime += Time.deltaTime;
                if(m_ClickTime > 0.3f)
                {
                    m_ClickTime = 0.0f;
                    int id = ((int)m_ClickForm.GetComponent<DataComponent>().GetObject()) % 100000;

                    LevelData data = DupDataMgr.GetInstance().GetLevelData((ushort)id);
                    if (data == null)
                    {
                        return;
                    }
                    CardData ptemp = CardDataMgr.GetInstance().GetCardData((ushort)data.m_SkillId);
                    if (ptemp == null)
                    {
                        return;
                    }

                    // Cleared only after both lookups succeed, so the preview is built once per
                    // press.
                    m_DownFlag = false;

                    GetObject().transform.Find("Preview").gameObject.SetActive(true);
                    Transform parent = GetObject().transform.Find("Preview/card");
                    // The preview is a throwaway hero Card built from the level's name and icon
                    // plus the skill card's level and rule. It is rendered under Preview/card with
                    // its HP group and quality mesh hidden.
                    Card pCardShow = new Card();
                    pCardShow.m_CardData = new CardData();
                    pCardShow.m_CardData.m_Type = ECardType.Hero;
                    pCardShow.m_CardData.m_Name = data.m_LevelName;
                    pCardShow.m_CardData.m_Level = ptemp.GetLevel();
                    pCardShow.m_CardData.m_Id = data.m_Icon;
                    pCardShow.m_CardData.m_IconCardId = data.m_Icon;
                    pCardShow.m_CardData.m_Rule = ptemp.m_Rule;

                    GameObject pObj = CardRenderCreator.GetRenderInstance(pCardShow, parent, false, true);
                    pObj.transform.localPosition = new Vector3(0, 0, 0);
                    pObj.SetActive(true);


                    // 绑定渲染部分代码
                    CardRender pCardRender = new CardRender(pCardShow, pObj);
                    pCardRender.SetPreviewCard(true, false);
                    pCardRender.SetAllCardInfo();
                    if(pCardRender.getHpObj())
                    {
                        pCardRender.getHpObj().transform.parent.gameObject.SetActive(false);
                    }
                    pCardRender.GetObject().transform.Find("otherMesh/quality").gameObject.SetActive(false);
                }
            }
        }
        
        /// <summary>
        /// Checks and starts the selected level. A non-null start state of 0, 2 or 3 shows a tip
        /// and stops; 1, or no stored state, goes on. The deck index gets EXPERIENCE_DECK_OFFSET
        /// for experience decks, and the level id then comes from the current scene.
        /// </summary>
        public void OnStart()
        {
            LogUtil.Log("OnStart m_deckIndex=" + m_deckIndex);

            if (GetObject().transform.FindChild("StartPanel/Btn_Start").GetComponent<DataComponent>().GetObject() != null)
            {
                int temp = (int)GetObject().transform.FindChild("StartPanel/Btn_Start").GetComponent<DataComponent>().GetObject();
                if (temp == 0)
                {
                    MessageBox.ShowNormalTip(Util.GetString("Prompt"), Util.GetString("PassPreLevel"));
                    return;
                }
                else if (temp == 2)
                {
                    MessageBox.ShowNormalTip(Util.GetString("Prompt"), "请选择有效的卡组");
                    return;
                }
                else if (temp == 3)
                {
                    MessageBox.ShowNormalTip(Util.GetString("Prompt"), Util.GetString("PassWuxing"));
                    return;
                }
            }

            int deckIndex = m_DeckSelectControl.GetSelectedDeckIndex();
            
            if(m_DeckSelectControl.m_isExperienceDecks) 
            {
                deckIndex += EXPERIENCE_DECK_OFFSET;
            }
            
            ushort clickLevelID = 0;
            if (m_sceneType == ESceneType.TianGongScene)
            {
                List<ushort> tianGongs = DupDataMgr.GetInstance().m_TianGongDatas[m_TianGongIndex] as List<ushort>;
                if (tianGongs != null)
                {
                    if ((int)m_TianGonglvlIndex < tianGongs.Count)
                    {
                        clickLevelID = tianGongs[(int)m_TianGonglvlIndex];
                    }
                }
            }
            else if(m_sceneType == ESceneType.TrainingScene)
            {
                {
                    // Training sends no level id: it sends C2W_NowMatchPlayWithNpc with the scene
                    // type and the deck index as ushort, then returns before SendStart.
                    ClientConnection client = NetFramework.GetInstance().GetClientConnection();
                    Packet pPacket = client.BeginWritePacket((ushort)EMatchPacket.C2W_NowMatchPlayWithNpc);
                    pPacket.Write((uint)m_sceneType);
                    pPacket.Write((ushort)deckIndex);
                    client.EndPacket();
                    return;
                }
            }
            else if (m_sceneType == ESceneType.WuXingScene || m_sceneType == ESceneType.PenglaiScene)
            {
                List<ushort> PenglaiTao = GetCurList();
                if (PenglaiTao == null)
                {
                    return;
                }
                if ((int)m_SelectIndex >= 0 && (int)m_SelectIndex < PenglaiTao.Count)
                {
                    clickLevelID = PenglaiTao[(int)m_SelectIndex];
                }
            }
            else if(m_sceneType == ESceneType.YuXuGongScene)
            {
                // An index above 14 means all 15 stages are cleared, so the method stops without a
                // tip; a used-up count shows a tip instead. The deck is then checked by
                // YuXuGongLimit, whose nonzero result becomes a YuXuError_ key, and against the
                // current hero's limit card. A hero limit blocks a deck led by that hero; any
                // other limit blocks a deck whose main cards include it by base card id.
                if(Player.GetLocalPlayer().m_DupScene.m_YuXuIndex > 14)
                {
                    return;
                }
                if(Player.GetLocalPlayer().m_DupScene.m_CurYuxuCount >= ValueConfigs.GetInstance().m_YuxuMaxCount)
                {
                    MessageBox.ShowNormalTip(Util.GetString("Prompt"), Util.GetString("YuXuCountError"));
                    return;
                }

                // The deck is fetched with the index after the experience offset was added.
                Deck deck = Player.GetLocalPlayer().m_Decks.GetDeckByIndex(deckIndex);

                uint errorId = Player.GetLocalPlayer().m_DupScene.YuXuGongLimit(deck);
                if(errorId != 0)
                {
                    MessageBox.ShowNormalTip(Util.GetString("Prompt"), Util.GetString("YuXuError_" + errorId));
                    return;
                }
                else
                {
                    ushort heroId = Player.GetLocalPlayer().m_DupScene.m_CurWeekYuXuHeroList[Player.GetLocalPlayer().m_DupScene.m_YuXuIndex];

                    if(ValueConfigs.GetInstance().m_YuxuCardLimitMap.ContainsKey(heroId))
                    {
                        ushort limitCard = (ushort)ValueConfigs.GetInstance().m_YuxuCardLimitMap[heroId];

                        CardData pCard = CardDataMgr.GetInstance().GetCardData(limitCard);
                        if(pCard != null)
                        {
                            if(pCard.m_Type == ECardType.Hero)
                            {
                                if(deck.m_HeroCardId == limitCard)
                                {
                                    MessageBox.ShowNormalTip(Util.GetString("Prompt"), string.Format(Util.GetString("YuXuLimitHero"), pCard.GetName()));
                                    return;
                                }
                            }
                            else
                            {
                                foreach (ushort id in deck.m_MainCards.Keys)
                                {
                                    if (CardData.GetBaseCardId(id) == limitCard)
                                    {
                                        MessageBox.ShowNormalTip(Util.GetString("Prompt"), string.Format(Util.GetString("YuXuLimitCard"), pCard.GetName()));
                                        return;
                                    }
                                }
                            }
                        }
                    }

                    

                    clickLevelID = Player.GetLocalPlayer().m_DupScene.GetCurYuXuGonglevelId();
                }
            }

            // A level id of 0, which is left when the selection is out of range or the chapter
            // list is missing, shows an error tip.
            if (clickLevelID <= 0)
            {
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), "关卡id错误");
                return;
            }

            // When SendStart succeeds, the level is stored in the static m_PlayedMoveNextDupId for
            // InitWuXingUI and the start button is hidden.
            if (Player.GetLocalPlayer().m_DupScene.SendStart(clickLevelID, (ushort)deckIndex))
            {
                m_PlayedMoveNextDupId = clickLevelID;
                GetObject().transform.FindChild("StartPanel/Btn_Start").gameObject.SetActive(false);
            }

            GuideMgr.GetInstance().HidenIdleGuideFinger();

            // For a Penglai level with no star, Lua receives RecordDupAction_pveBtn with the level
            // id.
            if (m_sceneType == ESceneType.PenglaiScene)
            {
                ushort HandBookLevel = clickLevelID;
                if (Player.GetLocalPlayer().m_DupScene.GetRecordStar(HandBookLevel) <= 0)
                {
                    JsonData pData = new JsonData();
                    pData["fun"] = "RecordDupAction_pveBtn";
                    pData["arg"] = (int)HandBookLevel + "";
                    MainMonoBehaviour.s_MainCamera.SendMessage("OnCallLuaFunWithArg", JsonMapper.ToJson(pData));
                }
            }
        }
        
        /// <summary>
        /// Hands closing to MainClickbtn and hides the gift effect on the reward button.
        /// </summary>
        public void OnBack()
        {
            MainClickbtn.OnBack(EUiTag.Pve);

            UiUtil.SafeActiveObject(GetObject().transform.FindChild("StartPanel/RewardBg/Button/Image/UI_liwu"), false);
        }

        /// <summary>
        /// Also turns the hall scene object on whenever this UI is shown and the hall exists;
        /// hiding the UI leaves the hall as it is.
        /// </summary>
        public override void SetActive(bool active)
        {
            base.SetActive(active);
            GameObject hall = HallScene.GetInstance().GetObject();
            if (active && hall != null)
            {
                hall.SetActive(true);
            }
        }

        /// <summary>
        /// True when the selection is the next level the player has not passed. For the strip
        /// scenes, m_SelectIndex must equal the first unstarred index. For TianGong, the first
        /// unfinished chapter must be the selected one and m_TianGonglvlIndex must be its first
        /// unstarred level. For training, it is true until the training flag bit is set. Any other
        /// case, including no unpassed level, gives false.
        /// </summary>
        public bool IsNextUnPassDup()
        {
            if (m_sceneType == ESceneType.PenglaiScene || m_sceneType == ESceneType.WuXingScene)
            {
                List<ushort> list = GetCurList();
                if (list != null)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        ushort dubId = list[i];
                        if (Player.GetLocalPlayer().m_DupScene.GetRecordStar(dubId) <= 0)
                        {
                            return m_SelectIndex == i;
                        }
                    }
                }
            }
            else if (m_sceneType == ESceneType.TianGongScene)
            {
                for(int i = 0; i < TIANGONG_COUNT; i++)
                {
                    if (!Player.GetLocalPlayer().m_DupScene.IsFinishTianGongByIndex(i))
                    {
                        if(m_TianGongIndex != i)
                        {
                            break;
                        }
                        List<ushort> list = DupDataMgr.GetInstance().m_TianGongDatas[m_TianGongIndex] as List<ushort>;
                        if (list ==null)
                        {
                            break;
                        }
                        for (int j = 0; j < list.Count; j++)
                        {
                            ushort dubId = list[j];
                            if (Player.GetLocalPlayer().m_DupScene.GetRecordStar(dubId) <= 0)
                            {
                                return m_TianGonglvlIndex == j;
                            }
                        }
                        break;
                    }
                }
            }
            else if(m_sceneType == ESceneType.TrainingScene)
            {
                return !Player.GetLocalPlayer().HasFlag(PLAYER_FLAG_MASK_XIULIANCHANG);
            }
            return false;
        }

        /// <summary>
        /// Fills the reward box. The got mark follows the training flag in training, the isShowGet
        /// argument in YuXuGong, and the level's stars in the other scenes. The label is cleared,
        /// then set to the item name, and the item is stored on the reward button for OnShowReward.
        /// Training uses the first entry of m_FirstWinTrainingRewardList and ignores levelId; the
        /// other scenes use the level's first drop.
        /// </summary>
        public void ShowDupReward(ushort levelId, bool isShowGet = false)
        {
            GameObject go = GetObject();

            if(m_sceneType == ESceneType.TrainingScene)
            {
                if (Player.GetLocalPlayer().HasFlag(PLAYER_FLAG_MASK_XIULIANCHANG))
                {
                    isShowGet = true;
                }
                else
                {
                    isShowGet = false;
                }
            }
            else if (m_sceneType != ESceneType.YuXuGongScene)
            {
                if (Player.GetLocalPlayer().m_DupScene.GetRecordStar(levelId) <= 0)
                {
                    isShowGet = false;
                }
                else
                {
                    isShowGet = true;
                }
            }

            go.transform.FindChild("StartPanel/RewardBg/Get").gameObject.SetActive(isShowGet);
            UiUtil.SetText(go.transform, "StartPanel/RewardBg/Button/Text", "");

            if (m_sceneType == ESceneType.TrainingScene)
            {
                if(ValueConfigs.GetInstance().m_FirstWinTrainingRewardList.Count > 0)
                {
                    string name = ItemDataMgr.GetInstance().GetItemName(ValueConfigs.GetInstance().m_FirstWinTrainingRewardList[0]);
                    UiUtil.SetText(go.transform, "StartPanel/RewardBg/Button/Text", name);
                    go.transform.FindChild("StartPanel/RewardBg/Button").GetComponent<DataComponent>().SetObject(ValueConfigs.GetInstance().m_FirstWinTrainingRewardList[0]);
                }
            }
            else
            {
                LevelData data = DupDataMgr.GetInstance().GetLevelData(levelId);
                if (data != null && data.m_DropItem.Count > 0)
                {
                    string name = ItemDataMgr.GetInstance().GetItemName(data.m_DropItem[0]);
                    UiUtil.SetText(go.transform, "StartPanel/RewardBg/Button/Text", name);
                    go.transform.FindChild("StartPanel/RewardBg/Button").GetComponent<DataComponent>().SetObject(data.m_DropItem[0]);
                }
            }
        }
    }
}
