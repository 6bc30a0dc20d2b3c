/*
 * Lists the recommended practice decks in three tabs, one per deck level, and hands a chosen deck
 * to the deck screen or to the Lua side. Init wires the close button and the tab toggles, then
 * picks the tab saved from the last visit. InitUI sorts the practice decks not yet bought into
 * m_DeckInfos by level and rebuilds the scroll list from the selected bucket. Each cell is cloned
 * from a template and carries its DeckInfo in a DataComponent. OnView and OnShowExample read that
 * DeckInfo back from the clicked button's parent.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using GamePlugin;
using UnityEngine.UI;
using UnityEngine.Events;

namespace GameDll
{
    public class RecommendDecksUI : UiBase
    {
        public Deck m_Deck;
        /// <summary>
        /// One list per tab, at index deck level minus 1. The constructor fills every slot so
        /// InitUI can Clear and Add without null checks.
        /// </summary>
        public List<DeckInfo>[] m_DeckInfos = new List<DeckInfo>[3];

        public RecommendDecksUI()
        {
            for (int i = 0; i < m_DeckInfos.Length; ++i )
            {
                m_DeckInfos[i] = new List<DeckInfo>();
            }
        }

        /// <summary>
        /// m_Deck is the deck passed as the open argument. It is null when that argument is not a
        /// Deck, and OnView then uses index 9999.
        /// </summary>
        public static RecommendDecksUI Create(EUiTag tag, UiOpenOptionAndStyle style)
        {
            RecommendDecksUI m_Ui = new RecommendDecksUI();
            m_Ui.m_Deck = style.m_CreateArg as Deck;

            return m_Ui;
        }

        /// <summary>
        /// Hides UiBase.GetObject with new, so only calls made through a RecommendDecksUI reference
        /// get the "Root" child. Calls typed as UiBase still get the whole object, and so does this
        /// method when there is no Root child.
        /// </summary>
        public new GameObject GetObject()
        {
            GameObject go = base.GetObject();
            if(go == null)
            {
                return null;
            }
            Transform rootTrans = go.transform.FindChild("Root");
            if(rootTrans == null)
            {
                return go;
            }
            return rootTrans.gameObject;
        }

        public override void Init()
        {
            Transform trans = GetObject().transform;
            // Local position and scale are set before SetParent with worldPositionStays false, so
            // the panel lands at the parent's origin at unit scale.
            if(m_OptionAndStyle.m_ParentNode != null)
            {
                trans.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
                trans.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                trans.SetParent(m_OptionAndStyle.m_ParentNode, false);
            }

            UiUtil.BtnAddOnClickListener(trans, "Btn_Close", OnClose);

            int tabIndex = Util.GetSaveIndex("RecommendDecksUIDefaultTab");
            // The saved index is kept only if it names one of the three tabs; a stored 5 or -1
            // falls back to 0.
            if(tabIndex < 0 || tabIndex >= m_DeckInfos.Length)
            {
                tabIndex = 0;
            }
            for (int i = 0; i < 3; ++i )
            {
                // Copied on each iteration because a for loop variable is shared by all closures.
                // Without the copy, every toggle would pass 3.
                int iTabIndex = i;

                Toggle tabToggle = trans.FindChild("Panel_Tabs/Toggle" + (i+1)).GetComponent<Toggle>();
                // Listeners are cleared and isOn is set before the new listener is added. Setting
                // the initial state therefore triggers no reload, and calling Init again does not
                // stack handlers.
                tabToggle.onValueChanged.RemoveAllListeners();
                tabToggle.isOn = (i == tabIndex);
                tabToggle.onValueChanged.AddListener((bool isChecked) =>
                {
                    // Only the toggle turning on rebuilds the list; the one turning off just
                    // refreshes its text.
                    if (isChecked)
                    {
                        OnTabClick(iTabIndex, isChecked);
                    }
                    UiUtil.ToggleTextUpdate(tabToggle, null, true);
                });
                UiUtil.ToggleTextUpdate(tabToggle, null, false);
            }

            // InitUI runs on the UI registered under EUiTag.RecommendDecks, and only while that UI
            // reports it is not inited.
            RecommendDecksUI recommendDecksUI = UiMgr.GetInstance().GetUiByTag(EUiTag.RecommendDecks) as RecommendDecksUI;
            if (recommendDecksUI != null && !recommendDecksUI.IsInited())
            {
                recommendDecksUI.InitUI(tabIndex);
            }
        }

        private void InitUI(int tabIndex)
        {
            // 用我们自己拿到的数据填充一下
            for (int i = 0; i < m_DeckInfos.Length; ++i)
            {
                m_DeckInfos[i].Clear();
            }
            for (int i = 0; i < CardDataMgr.GetInstance().m_PracticeDecks.Count; ++i)
            {
                // Decks with m_IsBuy equal to 1 are left out. m_Level must be 1 to 3: level 2 goes
                // to m_DeckInfos[1], the second tab, while 0 or 4 would throw
                // IndexOutOfRangeException.
                if(CardDataMgr.GetInstance().m_PracticeDecks[i].m_IsBuy != 1)
                {
                    m_DeckInfos[CardDataMgr.GetInstance().m_PracticeDecks[i].m_Level - 1].Add(CardDataMgr.GetInstance().m_PracticeDecks[i]);
                }
            }

            Transform scrollRect = GetObject().transform.FindChild("ScrollDecks");
            Transform content = scrollRect.FindChild("Viewport/Content");
            // Old cells are destroyed first so that switching tabs does not append to the previous
            // list.
            Util.SafeDestroyObjectChildren(content);

            foreach (DeckInfo deckInfo in m_DeckInfos[tabIndex])
            {
                CreateNewCell(deckInfo).SetParent(content, false);
            }
            Util.UpdateContentSize(scrollRect, content, true);
        }

        public Transform CreateNewCell(DeckInfo deckInfo)
        {
            // Clones the TmpCell template and activates the copy; the caller parents it.
            Transform cloneTrans = GameObject.Instantiate(GetObject().transform.FindChild("TmpCell"));
            cloneTrans.gameObject.SetActive(true);
            // The DeckInfo is stored on the cell root, so Btn_View and Btn_ShowExample must stay
            // direct children of the cell for the handlers to find it through parent.
            cloneTrans.gameObject.AddComponent<DataComponent>().SetObject(deckInfo);

            CardData heroCardData = CardDataMgr.GetInstance().GetCardData(deckInfo.m_Deck.m_HeroCardId);
            if (heroCardData != null)
            {
                UiUtil.SetHeroIcon(cloneTrans.FindChild("head/icon"), heroCardData.GetId());
            }
            UiUtil.SetText(cloneTrans, "Text_Name", deckInfo.m_Deck.m_DeckName);
            UiUtil.SetText(cloneTrans, "Text_Desc", deckInfo.m_Desc);
            int totalFee = deckInfo.m_Deck.GetTotalBuildFee();
            UiUtil.SetText(cloneTrans, "Text_Fee", "制作卡牌还要:" + totalFee + "灵石");

            UiUtil.BtnAddOnClickListenerParameter(cloneTrans, "Btn_View", OnView);
            UiUtil.BtnAddOnClickListenerParameter(cloneTrans, "Btn_ShowExample", OnShowExample);
            return cloneTrans;
        }

        public void OnTabClick(int index, bool isChecked)
        {
            InitUI(index);
            // Saved after rebuilding, so the next Init opens on this tab.
            Util.SetSaveIndex("RecommendDecksUIDefaultTab", index);
        }

        public void OnClose()
        {
            UiMgr.GetInstance().CloseUi(m_UiTag);
        }

        public void OnView(GameObject obj)
        {
            DeckInfo deckInfo = obj.transform.parent.GetComponent<DataComponent>().GetObject() as DeckInfo;
            Deck oldDeck = m_Deck;

            // Index given to the viewed deck when no deck was passed in.
            UInt16 deckIndex = 9999;
            if (oldDeck != null)
            {
                deckIndex = oldDeck.m_DeckIndex;
            }

            // An already inited deck screen is reused and refreshed in place. Otherwise this
            // window closes first and a new deck screen opens with the same data.
            DeckUI deckUI = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Deck) as DeckUI;
            if (deckUI != null)
            {
                deckUI.m_SubUIType = DeckUI.ESubUIType.ViewRecommendDeck;
                deckUI.m_Deck = deckInfo.m_Deck;
                // This writes into the Deck object held by deckInfo, so the recommended deck keeps
                // this index afterwards.
                deckUI.m_Deck.m_DeckIndex = deckIndex;
                deckUI.m_CreateArg.m_DeckInfo = deckInfo;
                deckUI.UpdateUI();
                deckUI.m_CardBookControl.DoSearch();
                deckUI.m_CardBookControl.InitPages();
                OnClose();
                return;
            }

            DeckUI.CreateArg createArg = new DeckUI.CreateArg(ESceneType.None);
            createArg.m_SubUIType = DeckUI.ESubUIType.ViewRecommendDeck;
            createArg.m_Deck = deckInfo.m_Deck;
            createArg.m_Deck.m_DeckIndex = deckIndex;
            createArg.m_DeckInfo = deckInfo;
            OnClose();
            UiMgr.GetInstance().OpenUi(EUiTag.Deck, UiOpenOptionAndStyle.OPEN_FULL_SCENE_WITH_ARG(createArg, ELayerTag.UnTaged));
        }

        public void OnShowExample(GameObject obj)
        {
            DeckInfo deckInfo = obj.transform.parent.GetComponent<DataComponent>().GetObject() as DeckInfo;
            
            LitJson.JsonData root = new LitJson.JsonData();
            root["fun"] = "OnShowExample";
            root["arg"] = deckInfo.m_Id + "";
            // For deck id 42 the message is {"fun":"OnShowExample","arg":"42"}. SendMessage calls
            // OnCallLuaFunWithArg on every script on the main camera's GameObject and logs an
            // error if none defines it.
            MainMonoBehaviour.s_MainCamera.SendMessage("OnCallLuaFunWithArg", LitJson.JsonMapper.ToJson(root));
            OnClose();
        }
    }
}
