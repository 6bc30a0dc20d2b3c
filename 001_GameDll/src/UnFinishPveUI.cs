/*
 * Drives a chapter-and-level picker. Up to four chapter toggles are built from
 * DupDataMgr.m_UnFinishSceneVec, and picking one fills a paged strip of level entries with normal
 * and hard start buttons. Control runs from Init to SetUnFinishScene, whose toggle change fires
 * OnUnFinishSceneClick, then OnClickUnFinishStart and InitDupList, which ends in OnClickLevel and
 * UpdateClickBtn. OnClickLevel writes enable flags into DataComponents on the two start buttons,
 * and OnStart and OnHardStart read those flags before sending a start request. The chosen chapter
 * and the last level picked in each of the first three chapters are kept in save indexes, so
 * reopening restores them.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;

using GamePlugin;

using UnityEngine.EventSystems;

namespace GameDll
{
    public class UnFinishPveUI : UiBase
    {
        /// <summary>
        /// Each page holds five level entries, so page p covers m_TempHeroHead indexes p*5 to
        /// p*5+4.
        /// </summary>
        private int m_PageIndex = 0;// 当前页  从0开始
        /// <summary>
        /// Index of the selected level in both GetShowList and m_TempHeroHead, or -1 when none is
        /// selected. InitDupList resets it so that its closing OnClickLevel call always passes the
        /// "same index" check.
        /// </summary>
        private int m_deckIndex = -1;
        /// <summary>
        /// Index into m_UnFinishSceneVec of the chapter being shown. Starting at -1 lets the first
        /// toggle callback pass the change check in OnUnFinishSceneClick.
        /// </summary>
        public int m_unFinishIndex = -1;
        /// <summary>
        /// Chapter index restored from the "UnFinishIndex" save key. SetUnFinishScene uses it to
        /// choose which toggle to turn on.
        /// </summary>
        private int m_unPreFinishIndex = -1;
        /// <summary>
        /// Last selected level for chapters 0, 1 and 2, loaded from the save in Init and rewritten
        /// by OnClickLevel. A fourth chapter has no slot, so its selection is never remembered.
        /// </summary>
        public int m_preDeckUnFinish1 = -1;
        public int m_preDeckUnFinish2 = -1;
        public int m_preDeckUnFinish3 = -1;
        private bool m_IsLoadEnd = false;

        /// <summary>
        /// Level entries created by InitDupList, in show-list order. Paging and selection index
        /// into this list, and OnClickLevel relies on its order matching the grid's child order.
        /// </summary>
        public List<GameObject> m_TempHeroHead = new List<GameObject>();

        /// <summary>
        /// Returns null when no UI is registered under UnFinishDup, or when the registered UI is
        /// not this type, because of the "as" cast.
        /// </summary>
        public static UnFinishPveUI GetInstance()
        {
            return UiMgr.GetInstance().GetUiByTag(EUiTag.UnFinishDup) as UnFinishPveUI;
        }

        public static UnFinishPveUI Create(EUiTag tag, UiOpenOptionAndStyle style)
        {
            UnFinishPveUI ui = new UnFinishPveUI();
            return ui;
        }

        public int GetDeckIndex()
        {
            return m_deckIndex;
        }

        /// <summary>
        /// Opens this window through the UI manager under the UnFinishDup tag, which is the tag
        /// GetInstance looks up.
        /// </summary>
        public static void CreateSelectDeck(string friendName)
        {
            UiMgr.GetInstance().OpenUi(EUiTag.UnFinishDup, UiOpenOptionAndStyle.OPEN_POPUP_SCENE_L1, null, null);
        }
  

        /// <summary>
        /// Every Find path in this class is relative to the RectMask/Root child when it exists;
        /// otherwise the whole base object is used. A null base object gives null.
        /// </summary>
        override public GameObject GetObject()
        {
            GameObject obj = base.GetObject();
            if (obj == null)
            {
                return null;
            }
            Transform objects = obj.transform.FindChild("RectMask/Root");
            if (objects == null)
            {
                return obj;
            }
            return objects.gameObject;
        }

        override public void Init()
        {
            // Each saved value overwrites its -1 default only when it is non-negative.
            if (Util.GetSaveIndex("PreDeckUnFinish1") >= 0)
            {
                m_preDeckUnFinish1 = Util.GetSaveIndex("PreDeckUnFinish1");
            }
            if (Util.GetSaveIndex("PreDeckUnFinish2") >= 0)
            {
                m_preDeckUnFinish2 = Util.GetSaveIndex("PreDeckUnFinish2");
            }
            if (Util.GetSaveIndex("PreDeckUnFinish3") >= 0)
            {
                m_preDeckUnFinish3 = Util.GetSaveIndex("PreDeckUnFinish3");
            }
            if (Util.GetSaveIndex("UnFinishIndex") >= 0)
            {
                m_unPreFinishIndex = Util.GetSaveIndex("UnFinishIndex");
            }

            // All five panel buttons after Back and Help are looked up under ShangguPanel2 of the
            // same root.
            GameObject root = GetObject();
            UiUtil.BtnAddOnClickListener(root.transform, "Btn_Back", OnBack);
            UiUtil.BtnAddOnClickListener(root.transform, "Btn_Help", OnHelp);
            UiUtil.BtnAddOnClickListener(GetObject().transform.FindChild("ShangguPanel2"), "Btn_Start", OnStart);
            UiUtil.BtnAddOnClickListener(GetObject().transform.FindChild("ShangguPanel2"), "Btn_HardStart", OnHardStart);
            UiUtil.BtnAddOnClickListener(GetObject().transform.FindChild("ShangguPanel2"), "Button_zuo", OnClickZuo);
            UiUtil.BtnAddOnClickListener(GetObject().transform.FindChild("ShangguPanel2"), "Button_you", OnClickYou);
            UiUtil.BtnAddOnClickListener(GetObject().transform.FindChild("ShangguPanel2"), "Btn_Check",OnClick_Award);

            m_IsLoadEnd = false;
            // The start buttons get a DataComponent here so that OnClickLevel can store their
            // enable flags. This must happen before SetUnFinishScene below, which reaches
            // OnClickLevel through the toggle listener.
            Transform btn_Start = root.transform.Find("ShangguPanel2/Btn_Start");
            btn_Start.gameObject.AddComponent<DataComponent>();

            Transform btn_HardStart = root.transform.Find("ShangguPanel2/Btn_HardStart");
            btn_HardStart.gameObject.AddComponent<DataComponent>();
            // Toggles Btn_Zhen1 to Btn_Zhen4 map to chapters 0 to 3. Toggles beyond the chapter
            // count are left as they are, and a chapter with an empty level list hides its toggle.
            for (int i = 1; i <= 4; ++i)
            {
                if (i - 1 < DupDataMgr.GetInstance().m_UnFinishSceneVec.Count)
                {
                    ushort duId = DupDataMgr.GetInstance().m_UnFinishSceneVec[i - 1];
                    DupData duData = DupDataMgr.GetInstance().GetDupData(duId);
                    GameObject toggle = GetObject().transform.Find("ShangguPanel/ShangguGroup/Btn_Zhen" + i).gameObject;
                    if (duData.m_DupList.Count > 0)
                    {
                        toggle.SetActive(true);
                        Toggle com = toggle.GetComponent<Toggle>();
                        com.onValueChanged.RemoveAllListeners();
                        // The loop variable is shared by all iterations, so without this copy
                        // every listener would see i after the loop ends, which is 5.
                        int temp = i - 1;
                        // Only the toggle that turns on acts. The group also fires false for the
                        // toggle it switches off.
                        com.onValueChanged.AddListener((bool isChecked) =>
                           {
                               if (isChecked)
                               {
                                   OnUnFinishSceneClick(temp);
                               }
                           });

                        // A chapter above the player's level hides its toggle and shows the grey
                        // Btn_Hui counterpart. That button pops a tip naming the required level.
                        if (duData.m_OpenLvl > 0 && Player.GetLocalPlayer().GetLevel() < duData.m_OpenLvl)
                        {
                            toggle.SetActive(false);
                            GameObject lockToggle = GetObject().transform.Find("ShangguPanel/ShangguGroup/Btn_Hui" + i).gameObject;
                            lockToggle.SetActive(true);

                            Button lockBtn = lockToggle.GetComponent<Button>();
                            if (lockBtn != null)
                            {
                                lockBtn.onClick.RemoveAllListeners();
                                lockBtn.onClick.AddListener(() =>
                                {
                                    OnLockBtn(duData.m_OpenLvl);
                                });
                            }

                        }
                    }
                    else
                    {
                        toggle.SetActive(false);
                    }
                }
            }

            // Must run after the listeners above are attached, because turning a toggle on is what
            // builds the level list.
            SetUnFinishScene();

            if (m_OpenArg > 0 )
            {
                // An open argument of 107 with a saved chapter also rebuilds the level list
                // directly for m_unFinishIndex.
                if (107 == m_OpenArg && m_unPreFinishIndex >= 0)
                {
                    OnClickUnFinishStart();
                }
            }

            // Stored in a base-class callback; when it is invoked, it shows the cut model through
            // SetCut3DShow.
            m_juanzhouOpenedCallBack = () =>
            {
                SetCut3DShow(true);
            };
        }

        public void SetUnFinishScene()
        {
            // index is a 1-based toggle number. For example, a saved chapter 2 gives toggle
            // Btn_Zhen3, and nothing saved gives Btn_Zhen1.
            int index = m_unPreFinishIndex >= 0 ? m_unPreFinishIndex+1 : 1;

            // Past the end it wraps to toggle 1; with no chapters at all the lookup below throws.
            if (index > DupDataMgr.GetInstance().m_UnFinishSceneVec.Count)
            {
                index = 1;
                m_unPreFinishIndex = 0;
            }

            ushort duId = DupDataMgr.GetInstance().m_UnFinishSceneVec[index - 1];
            DupData duData = DupDataMgr.GetInstance().GetDupData(duId);

            // If the chosen chapter is still above the player's level, selection falls back to
            // toggle 1.
            if (duData.m_OpenLvl > 0 && Player.GetLocalPlayer().GetLevel() < duData.m_OpenLvl)
            {
                index = 1;
                m_unPreFinishIndex = 1;
            }

            // All toggles are turned off first so that setting isOn to true is a real change.
            // Unity only fires onValueChanged on a change, so this makes the chapter listener run
            // even if this toggle started on.
            Toggle temp = GetObject().transform.Find("ShangguPanel/ShangguGroup/Btn_Zhen" + index).GetComponent<Toggle>();
            if (temp != null)
            {
                GetObject().transform.Find("ShangguPanel/ShangguGroup").GetComponent<ToggleGroup>().SetAllTogglesOff();
                GetObject().transform.Find("ShangguPanel/ShangguGroup").GetComponent<ToggleGroup>().NotifyToggleOn(temp);
                temp.isOn = true;
            }
        }

        public void OnHelp()
        {
            UiMgr.GetInstance().OpenUi(EUiTag.Help, UiOpenOptionAndStyle.OPEN_FULL_SCENE_WITH_ARG(EHelpOpenTag.EOpenFenShen, ELayerTag.UnTaged));
        }


        public void OnClickAward(int index)
        {
            // The ShowCard container is cleared, then refilled.
            GameObject targetObj = GetObject().transform.Find("ShowCard").gameObject;
            targetObj.SetActive(true);
            Util.SafeDestroyObjectChildren(targetObj.transform);
            // Uses m_unFinishIndex directly, so a chapter must already be selected.
            ushort duId = DupDataMgr.GetInstance().m_UnFinishSceneVec[m_unFinishIndex];
            DupData duData = DupDataMgr.GetInstance().GetDupData(duId);
            // Walks every drop of every level in the chapter and shows a preview for each card
            // whose rarity equals index. Drops with item id 32000 are skipped. A card dropped by
            // several levels appears once per drop.
            for (int i = 0; i < duData.m_DupList.Count; ++i)
            {
                LevelData cData = duData.m_DupList[i];
                for (int j = 0; j < cData.m_DropItem.Count; ++j)
                {
                    MultiItemData mData = cData.m_DropItem[j];
                    if (mData.m_ItemId != 32000)
                    {
                        CardData cardData = CardDataMgr.GetInstance().GetCardData(mData.m_SubId);
                        if (cardData != null && cardData.GetRarity() == index)
                        {
                            Card card = new Card();
                            card.m_CardData = cardData;

                            GameObject obj = CardRenderCreator.GetRenderInstance(card, targetObj.transform);
                            CardRender cr = new CardRender(card, obj);
                            cr.SetPreviewCard(true, false);
                            cr.SetAllCardInfo();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// true shows the level strip and paging arrows and hides the First_Top and Lock_Bg panels;
        /// false does the reverse. OpenLock stays hidden either way. Nothing changes unless all
        /// five nodes are found, and UpdateClickBtn may hide the arrows again afterwards.
        /// </summary>
        public void ShowTopNavigation(bool isShow)
        {
            Transform t_placeText = GetObject().transform.FindChild("ShangguPanel2/First_Top");
            Transform t_lockText = GetObject().transform.FindChild("ShangguPanel2/Lock_Bg");
            Transform t_modelShow = GetObject().transform.FindChild("ShangguPanel2/scroll");
            Transform t_nextPage = GetObject().transform.FindChild("ShangguPanel2/Button_zuo");
            Transform t_upPage = GetObject().transform.FindChild("ShangguPanel2/Button_you");
            if (t_placeText && t_lockText && t_modelShow && t_nextPage && t_upPage)
            {
                if (isShow)
                {
                    t_placeText.gameObject.SetActive(false);
                    t_lockText.gameObject.SetActive(false);
                    t_lockText.Find("OpenLock").gameObject.SetActive(false);
                    t_modelShow.gameObject.SetActive(true);
                    t_nextPage.gameObject.SetActive(true);
                    t_upPage.gameObject.SetActive(true);
                }
                else
                {
                    t_placeText.gameObject.SetActive(true);
                    t_lockText.gameObject.SetActive(true);
                    t_lockText.Find("OpenLock").gameObject.SetActive(false);
                    t_modelShow.gameObject.SetActive(false);
                    t_nextPage.gameObject.SetActive(false);
                    t_upPage.gameObject.SetActive(false);
                }
            }
        }

        public void OnClickUnFinishStart()
        {
            List<ushort> showList = GetShowList();
            // The show list's own length is passed as maxCount, which InitDupList uses to find the
            // final entry.
            InitDupList(showList, GetObject().transform.FindChild("ShangguPanel2/scroll/GridContent"), (ushort)showList.Count);
        }

        public void OnLockBtn(ushort OpenLvl)
        {
            MessageBox.ShowUpTipString(Util.GetString("UnFinishNotOpen",OpenLvl));
        }

        /// <summary>
        /// Selecting the chapter that is already shown does nothing, apart from playing the click
        /// sound.
        /// </summary>
        public void OnUnFinishSceneClick(int index)
        {
            SoundPlayMgr.GetInstance().PlayEffect("ClickBox", ESoundPlayChannel.None);
            if (m_unFinishIndex != index)
            {
                ShowTopNavigation(true);
                Transform t_placeText = GetObject().transform.FindChild("ShangguPanel2/Lock_Bg");
                Transform t_modelShow = GetObject().transform.FindChild("ShangguPanel2/scroll");
                m_unFinishIndex = index;
                ushort duId = DupDataMgr.GetInstance().m_UnFinishSceneVec[index];
                DupData duData = DupDataMgr.GetInstance().GetDupData(duId);
                // 记录哪个副本玩家已经查看过，就无需再看打字机挪移的效果了
                if (duData != null && m_unFinishIndex == 0 && -1 == Util.GetSaveIndex(m_unFinishIndex + "IsDrawText"))
                {
                    // The typewriter intro runs only for chapter 0, and only while its
                    // "0IsDrawText" key is unset. The key is saved right away rather than in the
                    // completion callback, so leaving mid-animation does not replay the intro.
                    // Navigation stays hidden until the text finishes.
                    ShowTopNavigation(false);
                    Util.DrawLineOrderText(GetObject().transform.FindChild("ShangguPanel2/First_Top/Desc").GetComponent<Text>(), duData.m_SceneMsg, 0.05f, () =>
                    {
                        ShowTopNavigation(true);
                    });
                    Util.SetSaveIndex(m_unFinishIndex + "IsDrawText", 1);
                }

                // The list is rebuilt before the chapter index is saved, so the saved value is the
                // chapter now on screen.
                OnClickUnFinishStart();
                Util.SetSaveIndex("UnFinishIndex", m_unFinishIndex);
            }
        }

        /// <summary>
        /// 返回显示副本列表
        /// </summary>
        public List<ushort> GetShowList()
        {
            // The result is the chapter's levels in m_DupList order, keeping only those whose
            // LevelData has a hard id above 0. It is empty when the chapter index is out of range
            // or the chapter data is missing. InitDupList applies the same filter, so positions in
            // this list line up with m_TempHeroHead.
            List<ushort> vec = new List<ushort>();
            if (m_unFinishIndex >= 0 && m_unFinishIndex < DupDataMgr.GetInstance().m_UnFinishSceneVec.Count)
            {
                ushort duId = DupDataMgr.GetInstance().m_UnFinishSceneVec[m_unFinishIndex];
                DupData duData = DupDataMgr.GetInstance().GetDupData(duId);
                if (duData != null)
                {
                    for (int i = 0; i < duData.m_DupList.Count; ++i)
                    {
                        ushort ccId = duData.m_DupList[i].m_LevelId;

                        LevelData ccData = DupDataMgr.GetInstance().GetLevelData(ccId);
                        if (ccData != null && ccData.m_HardId > 0)
                        {
                            vec.Add(ccId);
                        }
                    }
                }
            }
            return vec;
        }

        /// <summary>
        /// Returns null for any index outside the list, so callers can skip missing entries.
        /// </summary>
        public GameObject  GetHeroHeadByIndex(int index)
        {
            if (index >= m_TempHeroHead.Count)
            {
                return null;
            }
            if (index < 0)
            {
                return null;
            }
            return m_TempHeroHead[index];
        }

        /// <summary>
        /// you is 1 after the page index has gone up and 0 after it has gone down. Entries of pages
        /// already passed are tweened further off to one side; the new page slides into place over
        /// 0.3 s.
        /// </summary>
        public void SetPageAnmiation(int you)//向右1,向左0
        {
            Transform content = GetObject().transform.FindChild("ShangguPanel2/scroll/GridContent");
            RectTransform contentRecT = this.GetObject().transform.FindChild("ShangguPanel2/scroll/GridContent").gameObject.GetComponent<RectTransform>();
            float time = 0.3f;

            if (you == 1)//向右
            {

                // Entries on earlier pages move to x = -(anchoredX*3.5 - (i%5)*300). Entries on
                // later pages are not moved when going right, since they are already parked on the
                // right.
                for (int i = 0; i < m_PageIndex * 5; ++i)//前面的都隐藏起来
                {
                    GameObject tempHeroHeadObj = GetHeroHeadByIndex(i);
                    if (tempHeroHeadObj)
                    {
                        tempHeroHeadObj.transform.DOLocalMove(new Vector3(-(contentRecT.anchoredPosition.x * 3.5f - (i % 5) * 300), 0, 0), time);
                    }
                }

            }
            else
            {
                // Going left, entries on later pages are parked at x = anchoredX + 10 + (i%5)*300,
                // and earlier pages stay where they are.
                for (int i = (m_PageIndex + 1) * 5; i < m_TempHeroHead.Count; ++i)
                {
                    GameObject tempHeroHeadObj = GetHeroHeadByIndex(i);
                    if (tempHeroHeadObj)
                    {
                        tempHeroHeadObj.transform.DOLocalMove(new Vector3(contentRecT.anchoredPosition.x + 10 + (i % 5) * 300, 0, 0), time);
                    }
                }

            }
            if (content)
            {
                int showIndex = m_PageIndex > 0 ? m_PageIndex * 5 : 0;
                for (int i = 0; i < 5 && (showIndex + i < m_TempHeroHead.Count); ++i)
                {
                    GameObject tempHeroHeadObj = m_TempHeroHead[showIndex + i];
                    if (tempHeroHeadObj)
                    {
                        // Slot i lands at x = 241*i - anchoredX; with anchoredX at 0 that gives 0,
                        // 241, 482, 723 and 964. Going right, the delays run 0 to 0.4 s from the
                        // leftmost slot; going left they run 0.5 to 0.1 s, so the rightmost slot
                        // moves first.
                        tempHeroHeadObj.transform.DOLocalMoveX(i - contentRecT.anchoredPosition.x + (i * 240), time).SetDelay(you == 1 ? (i * 0.1f) : ((5 - i) * 0.1f));
                    }
                }
            }
        }

        public void InitDupList(List<ushort> vec, Transform gridContent, ushort maxCount)
        {
            // Reset so that the OnClickLevel call at the end always runs, even when it picks the
            // same index as before.
            m_deckIndex = -1;
            Transform temp = GetObject().transform.FindChild("temp");          
            Util.SafeDestroyObjectChildren(gridContent);        
            RectTransform scrollRecT = gridContent.gameObject.GetComponent<RectTransform>();

            int count = vec.Count;
            int lastDeckIndex = 0;
            bool bFirst = true;
            int realShowCounter = 0;//实际的显示个数
            // Old entries were destroyed above, so the list is cleared to match the new grid.
            m_TempHeroHead.Clear();

            for (int i = 0; i < count; ++i)
            {
                ushort ccId = vec[i];
                LevelData ccData = DupDataMgr.GetInstance().GetLevelData(ccId);
                // Same filter as GetShowList, so when vec comes from GetShowList nothing is
                // skipped and i is also the entry's index in m_TempHeroHead.
                if (ccData == null || ccData.m_HardId <= 0)
                {
                    continue;
                }
                GameObject obj = GameObject.Instantiate(temp.gameObject) as GameObject;
                if (obj)
                {
                    realShowCounter++;
                    obj.SetActive(true);
                    obj.transform.SetParent(gridContent, false);
                    ParticleSystemMgr.SetSelecedEffect(obj.transform, false).SetSiblingIndex(2);
                    m_TempHeroHead.Add(obj);
                    Transform headIcon = obj.transform.Find("temp/icon");
                    RawImage headImg = headIcon.GetComponent<RawImage>();
                    // In the load callback, the head image gets its own copy of the material so
                    // that texture changes do not spread to other images sharing it. With the gray
                    // shader, the crop moves from uvRect into the material: a uvRect of (0.5, 0,
                    // 0.5, 1) becomes offset (0.5, 0) and scale (0.5, 1), with uvRect reset to the
                    // full image.
                    HeadImageMgr.Instance().SetHead(headImg, ccData.m_Icon, headIcon.gameObject, () =>
                        {
                            RawImage source = headIcon.GetComponent<RawImage>();
                            if (source != null && source.material != null)
                            {
                                source.material = new Material(source.material);
                                if (source.material.shader.name == "LANBENOR/UI/DefaultGrayEx")
                                {
                                    Rect rect = source.uvRect;
                                    source.uvRect = new Rect(0f, 0f, 1f, 1f);
                                    source.material.SetTextureOffset("_MainTex", rect.position);
                                    source.material.SetTextureScale("_MainTex", rect.size);
                                }
                            }
                        }, false);                 

                    obj.transform.FindChild("name").gameObject.GetComponent<Text>().text = ccData.m_LevelName;

                    Text lvlLabel = obj.transform.FindChild("lvl").gameObject.GetComponent<Text>();
                    // Shows a 1-based running number for each entry.
                    lvlLabel.text = realShowCounter + "";
                    headImg.color = Color.white;

                    // When all levels fit on one page of five, the number and its "Image"
                    // background are hidden.
                    if (count <= 5)
                    {
                        lvlLabel.text = "";
                        obj.transform.FindChild("Image").gameObject.SetActive(false);
                    }

                    int isAbledFlag = 1;
                    // 正常挑战

                    if (Player.GetLocalPlayer().m_DupScene.GetRecordStar(ccId) <= 0)
                    {
                        if (bFirst)
                        {
                            lastDeckIndex = i;
                            bFirst = false;
                        }
                        else
                        {
                            headImg.color = Color.black;
                            isAbledFlag = 0;
                        }
                    }
                    else if (Player.GetLocalPlayer().m_DupScene.GetRecordStar(ccData.m_HardId) <= 0)
                    {
                        obj.transform.FindChild("onepass").gameObject.SetActive(true);
                    }
                    else
                    {
                        obj.transform.FindChild("pass").gameObject.SetActive(true);
                    }

                    // The 1 or 0 flag stored here is read by OnClickLevel to enable or disable the
                    // start buttons.
                    obj.AddComponent<DataComponent>().SetObject(isAbledFlag);
                    int tempIndex = i;
                    Button btn = obj.AddComponent<Button>();
                    UiUtil.BtnAddOnClickListener(obj.GetComponent<Button>().gameObject,() =>
                        {
                            OnClickLevel(tempIndex);
                        });
                    // If no unplayed level was found by the last entry, the last level becomes the
                    // default. For example, with 7 levels all cleared and maxCount 7,
                    // lastDeckIndex is 6.
                    if (((i == maxCount - 1) && bFirst))
                    {
                        lastDeckIndex = i;
                    }
                }
            }
            // A saved selection for chapters 0 to 2 overrides the computed default. A saved index
            // past the end of the list makes OnClickLevel return without selecting anything.
            if (m_unFinishIndex == 0 && m_preDeckUnFinish1 >= 0)
            {
                lastDeckIndex = m_preDeckUnFinish1;
            }
            else if (m_unFinishIndex == 1 && m_preDeckUnFinish2 >= 0)
            {
                lastDeckIndex = m_preDeckUnFinish2;
            }
            else if (m_unFinishIndex == 2 && m_preDeckUnFinish3 >= 0)
            {
                lastDeckIndex = m_preDeckUnFinish3;
            }

            // For example, lastDeckIndex 7 gives page 1, which shows entries 5 to 9.
            m_PageIndex = (int)System.Math.Floor(lastDeckIndex / 5f);

            // 设置默认页面的位置
            int showIndex = m_PageIndex > 0 ? m_PageIndex * 5 : 0;
            // Places entries with the same formulas as SetPageAnmiation, but with a 0.001 s tween,
            // so they appear in place almost at once.
            for (int i = 0; i < 5 && (showIndex + i < m_TempHeroHead.Count); ++i)
            {
                GameObject tempHeroHeadObj = GetHeroHeadByIndex(showIndex + i);
                if (tempHeroHeadObj)
                {
                    tempHeroHeadObj.transform.DOLocalMove(new Vector3(i - scrollRecT.anchoredPosition.x + (i * 240), 0, 0), 0.001f);
                }
            }
            if (showIndex > 0)
            {
                for (int i = 0; i < m_PageIndex * 5; ++i)//前面的都隐藏起来
                {
                    GameObject tempHeroHeadObj = GetHeroHeadByIndex(i);
                    if (tempHeroHeadObj)
                    {
                        tempHeroHeadObj.transform.DOLocalMove(new Vector3(-(scrollRecT.anchoredPosition.x * 3.5f - (i % 5) * 300), 0, 0), 0.001f);
                    }
                }
            }

            for (int i = (m_PageIndex + 1) * 5; i < m_TempHeroHead.Count; ++i)//更后面的都隐藏起来
            {
                GameObject tempHeroHeadObj = GetHeroHeadByIndex(i);
                if (tempHeroHeadObj)
                {
                    tempHeroHeadObj.transform.DOLocalMove(new Vector3(scrollRecT.anchoredPosition.x + 10 + (i % 5) * 300, 0, 0), 0.001f);
                }
            }

            // Selection has to come before UpdateClickBtn, since the arrow state depends on
            // m_PageIndex as set above.
            OnClickLevel(lastDeckIndex);
            UpdateClickBtn();

        }

        public void OnClickLevel(int index)
        {
            // Clicking the level that is already selected does nothing.
            if (m_deckIndex != index)
            {
                GameObject root = GetObject();
                Transform content = root.transform.FindChild("ShangguPanel2/scroll/GridContent");
                if (content.childCount <= 0)
                {
                    return;
                }

                if (m_deckIndex >= 0)
                {
                    // The old highlight is found by grid child index, which assumes the children
                    // are in the same order as m_TempHeroHead.
                    ParticleSystemMgr.SetSelecedEffect(content.GetChild(m_deckIndex), false);
                }

                List<ushort> showList = GetShowList();
                // An out-of-range index returns after the old highlight is cleared but before
                // m_deckIndex changes.
                if (index < 0 || index >= showList.Count)
                {
                    return;
                }

                Transform child = m_TempHeroHead[index].transform;
                ParticleSystemMgr.SetSelecedEffect(child, true);

                ushort ccId = showList[index];
                LevelData ccData = DupDataMgr.GetInstance().GetLevelData(ccId);
                if (ccData != null)
                {
                    child.FindChild("name").gameObject.GetComponent<Text>().text = ccData.m_LevelName;

                    Transform normalItem = root.transform.FindChild("ShangguPanel2/Btn_Start/EasyItem");
                    // Before the normal level has stars, its first drop's icon and count preview
                    // the reward; afterwards finishTip is shown instead.
                    if (Player.GetLocalPlayer().m_DupScene.GetRecordStar(ccId) <= 0)
                    {
                        normalItem.FindChild("ItemPic").gameObject.SetActive(true);
                        normalItem.FindChild("ItemCount").gameObject.SetActive(true);
                        normalItem.FindChild("finishTip").gameObject.SetActive(false);

                        if (ccData.m_DropItem.Count > 0 && ccData.m_DropItem[0].m_ItemId > 0)
                        {
                            Sprite spr = HeadImageMgr.Instance().GetHeadSprite("Item_" + ccData.m_DropItem[0].m_ItemId);
                            if (spr)
                            {
                                normalItem.FindChild("ItemPic").GetComponent<Image>().sprite = spr;
                            }
                            normalItem.FindChild("ItemCount").GetComponent<Text>().text = ccData.m_DropItem[0].m_ItemCount + "";
                        }

                    }
                    else
                    {
                        normalItem.FindChild("ItemPic").gameObject.SetActive(false);
                        normalItem.FindChild("ItemCount").gameObject.SetActive(false);
                        normalItem.FindChild("finishTip").gameObject.SetActive(true);
                    }
                }

                // The hard preview follows the same rule, keyed on the stars of m_HardId.
                LevelData hardCcData = DupDataMgr.GetInstance().GetLevelData(ccData.m_HardId);

                if (hardCcData != null)
                {
                    Transform hardItem = root.transform.FindChild("ShangguPanel2/Btn_HardStart/HardItem");
                    if (Player.GetLocalPlayer().m_DupScene.GetRecordStar(ccData.m_HardId) <= 0)
                    {
                        hardItem.FindChild("ItemPic").gameObject.SetActive(true);
                        hardItem.FindChild("ItemCount").gameObject.SetActive(true);
                        hardItem.FindChild("finishTip").gameObject.SetActive(false);
                        if (hardCcData.m_DropItem != null && hardCcData.m_DropItem.Count > 0 && hardCcData.m_DropItem[0].m_ItemId > 0)
                        {
                            Sprite spr = HeadImageMgr.Instance().GetHeadSprite("Item_" + hardCcData.m_DropItem[0].m_ItemId);
                            if (spr)
                            {
                                hardItem.FindChild("ItemPic").GetComponent<Image>().sprite = spr;
                            }
                            hardItem.FindChild("ItemCount").GetComponent<Text>().text = hardCcData.m_DropItem[0].m_ItemCount + "";
                        }
                    }
                    else
                    {
                        hardItem.FindChild("ItemPic").gameObject.SetActive(false);
                        hardItem.FindChild("ItemCount").gameObject.SetActive(false);
                        hardItem.FindChild("finishTip").gameObject.SetActive(true);
                    }
                }
                m_deckIndex = index;
                // Start flags: normal is 1 when this entry is playable and 0 otherwise. Hard is 1
                // when normal already has stars, 2 when it is playable but normal has no stars,
                // and 0 when the entry is locked. Disabled buttons are tinted black.
                int isShow = (int)((DataComponent)child.GetComponent<DataComponent>()).GetObject();

                int isNormalAbled = 0;
                int isHardAbled = 0;
                if (isShow == 1)
                {
                    root.transform.Find("ShangguPanel2/Btn_Start").GetComponent<Image>().color = new Color(255, 255, 255, 1f);
                    isNormalAbled = 1;
                    if (Player.GetLocalPlayer().m_DupScene.GetRecordStar(ccId) > 0)
                    {
                        root.transform.Find("ShangguPanel2/Btn_HardStart").GetComponent<Image>().color = new Color(255, 255, 255, 1f);
                        isHardAbled = 1;
                    }
                    else
                    {
                        root.transform.Find("ShangguPanel2/Btn_HardStart").GetComponent<Image>().color = new Color(0, 0, 0, 1f);
                        isHardAbled = 2;
                    }
                }
                else
                {
                    root.transform.Find("ShangguPanel2/Btn_Start").GetComponent<Image>().color = new Color(0, 0, 0, 1f);
                    root.transform.Find("ShangguPanel2/Btn_HardStart").GetComponent<Image>().color = new Color(0, 0, 0, 1f);
                }

                root.transform.Find("ShangguPanel2/Btn_Start").gameObject.GetComponent<DataComponent>().SetObject(isNormalAbled);
                root.transform.Find("ShangguPanel2/Btn_HardStart").gameObject.GetComponent<DataComponent>().SetObject(isHardAbled);

                // Remembers this level for the current chapter, both in memory and in the save,
                // for the next InitDupList.
                if (m_unFinishIndex == 0)
                {
                    Util.SetSaveIndex("PreDeckUnFinish1", m_deckIndex);
                    m_preDeckUnFinish1 = m_deckIndex;
                }
                else if (m_unFinishIndex == 1)
                {
                    Util.SetSaveIndex("PreDeckUnFinish2", m_deckIndex);
                    m_preDeckUnFinish2 = m_deckIndex;
                }
                else if (m_unFinishIndex == 2)
                {
                    Util.SetSaveIndex("PreDeckUnFinish3", m_deckIndex);
                    m_preDeckUnFinish3 = m_deckIndex;
                }

            }
        }

        private void UpdateClickBtn()
        {
            // Clamps m_unFinishIndex into the chapter range before indexing.
            if (m_unFinishIndex >= DupDataMgr.GetInstance().m_UnFinishSceneVec.Count)
            {
                m_unFinishIndex = DupDataMgr.GetInstance().m_UnFinishSceneVec.Count - 1;
            }
            else if (m_unFinishIndex < 0)
            {
                m_unFinishIndex = 0;
            }
            ushort duId = DupDataMgr.GetInstance().m_UnFinishSceneVec[m_unFinishIndex];
            DupData duData = DupDataMgr.GetInstance().GetDupData(duId);
            // Chapters with 10 levels or fewer hide both paging arrows.
            if (duData.m_DupList.Count <= 10)
            {
                GetObject().transform.FindChild("ShangguPanel2/Button_zuo").gameObject.SetActive(false);
                GetObject().transform.FindChild("ShangguPanel2/Button_you").gameObject.SetActive(false);
                return;
            }
            GetObject().transform.FindChild("ShangguPanel2/Button_zuo").gameObject.SetActive(true);
            GetObject().transform.FindChild("ShangguPanel2/Button_you").gameObject.SetActive(true);
            UiUtil.SetImageGrayStyle(GetObject().transform.Find("ShangguPanel2/Button_zuo").gameObject, false);
            UiUtil.SetImageGrayStyle(GetObject().transform.Find("ShangguPanel2/Button_you").gameObject, false);

            // count/2 is integer division, done before dividing by 5. For example, 23 levels give
            // 11, then 11/5 = 2.2, which rounds up to 3 pages.
            Int32 pageCount = (Int32)Math.Ceiling(duData.m_DupList.Count / 2 / 5f);
            // Arrows at either end are only greyed, not disabled, so the click handlers still run
            // and do their own clamping.
            if (m_PageIndex >= pageCount - 1)
            {
                UiUtil.SetImageGrayStyle(GetObject().transform.Find("ShangguPanel2/Button_you").gameObject, true);
            }
            if (m_PageIndex <= 0)
            {
                UiUtil.SetImageGrayStyle(GetObject().transform.Find("ShangguPanel2/Button_zuo").gameObject, true);
            }


        }

        public void OnClickYou()
        {
            m_PageIndex = m_PageIndex + 1;

            ushort duId = DupDataMgr.GetInstance().m_UnFinishSceneVec[m_unFinishIndex];
            DupData duData = DupDataMgr.GetInstance().GetDupData(duId);
             // The clamp is to pageCount itself. With 3 pages, a click from page 2 sets 3, and 3
             // is kept.
             Int32 pageCount = (Int32)Math.Ceiling(duData.m_DupList.Count / 2 / 5f);
            if (m_PageIndex > pageCount) 
            {
                m_PageIndex = pageCount;             
            }
            
            SetPageAnmiation(1);
            UpdateClickBtn();
        }

        public void OnClickZuo()
        {
            m_PageIndex = m_PageIndex - 1;
            // Stops at page 0.
            if (m_PageIndex <= 0)
            {
                m_PageIndex = 0;
            }
            SetPageAnmiation(0);
            UpdateClickBtn();
        }

        public void OnHardStart()
        {
            LogUtil.Log("OnStart m_deckIndex=" + m_deckIndex);
            // A flag of 0 means the level is locked. A flag of 2 means the normal level has not
            // been cleared yet. Each case shows its own tip and stops.
            DataComponent isAbledComponent = GetObject().transform.Find("ShangguPanel2/Btn_HardStart").gameObject.GetComponent<DataComponent>();
            if (isAbledComponent != null)
            {
                int isAbled = (int)((DataComponent)isAbledComponent).GetObject();
                if (isAbled == 0)
                {
                    MessageBox.ShowNormalTip(Util.GetString("Prompt"), Util.GetString("PassPreLevel"), UiConst.MessageBoxNormalTip);
                    return;
                }
                else if (isAbled == 2)
                {
                    MessageBox.ShowNormalTip(Util.GetString("Prompt"), Util.GetString("PassPreNormal"), UiConst.MessageBoxNormalTip);
                    return;
                }
            }

            List<ushort> showList = GetShowList();
            if (m_deckIndex >= 0 && m_deckIndex < showList.Count)
            {
                ushort ccId = showList[m_deckIndex];
                LevelData ccData = DupDataMgr.GetInstance().GetLevelData(ccId);
                if (ccData == null || ccData.m_HardId <= 0)
                {
                    MessageBox.ShowNormalTip(Util.GetString("Prompt"), "关卡id错误", UiConst.MessageBoxNormalTip);
                    return;
                }
                // The request is sent for the level's hard id, not the normal id.
                Player.GetLocalPlayer().m_DupScene.SendStart(ccData.m_HardId, 0);
            }
        }

        public void OnStart()
        {
            LogUtil.Log("OnStart m_deckIndex=" + m_deckIndex);
            DataComponent isAbledComponent = GetObject().transform.Find("ShangguPanel2/Btn_Start").gameObject.GetComponent<DataComponent>();
            if (isAbledComponent != null)
            {
                int isAbled = (int)((DataComponent)isAbledComponent).GetObject();
                // Only a flag of exactly 1 allows a start.
                if (isAbled != 1)
                {
                    MessageBox.ShowNormalTip(Util.GetString("Prompt"), Util.GetString("PassPreLevel"), UiConst.MessageBoxNormalTip);
                    return;
                }
            }
            List<ushort> showList = GetShowList();
            if (m_deckIndex >= 0 && m_deckIndex < showList.Count)
            {
                ushort ccId = showList[m_deckIndex];
                if (ccId <= 0)
                {
                    MessageBox.ShowNormalTip(Util.GetString("Prompt"), "关卡id错误", UiConst.MessageBoxNormalTip);
                    return;
                }
                Player.GetLocalPlayer().m_DupScene.SendStart(ccId, 0);
            }
        }

        public void SetCut3DShow(bool isShow)
        {
            Transform t_cutModel = GetObject().transform.FindChild("ShangguPanel2/temp/card");
            if (null == t_cutModel)
            {
                return;
            }
            // true activates the card node; false destroys its children but leaves the node itself
            // active.
            if (isShow)
            {
                t_cutModel.gameObject.SetActive(isShow);
                m_IsLoadEnd = isShow;
            }else
            {
                Util.SafeDestroyObjectChildren(t_cutModel);
            }
        }

        public void OnBack()
        {
            // The cut model is cleared before the main menu handles the back action.
            SetCut3DShow(false);
            MainClickbtn.OnBack(EUiTag.UnFinishDup);
        }

        public void OnClick_Award()
        {

            // Opens the deck UI in its dungeon-award sub-mode as a full scene.
            DeckUI.CreateArg arg = new DeckUI.CreateArg(ESceneType.None);
            arg.m_SubUIType = DeckUI.ESubUIType.DupAwardCard;
            UiMgr.GetInstance().OpenUi(EUiTag.Deck, UiOpenOptionAndStyle.OPEN_FULL_SCENE_WITH_ARG( arg ));
        }
        public override void SetActive(bool active)
        {
            base.SetActive(active);
            // Activating this UI also activates the hall scene object when it exists; deactivating
            // leaves the hall as it is.
            GameObject hall = HallScene.GetInstance().GetObject();
            if (active && hall != null)
            {
                hall.SetActive(true);
            }
        }
    }
}
