/*
 * Shows a deck picker and reports the chosen deck to the caller through the callback in CreateArg.
 * Create stores the CreateArg from the open options. Init finds the "Root" node, can embed it
 * under a caller-supplied parent, wires the OK, Send and Close buttons, and hands the "deckSelect"
 * subtree to DeckSelectControl. OK passes on only a valid deck, Send (share mode) passes whatever
 * is selected, and Close in share mode passes null. Each of these calls CloseUi before the
 * callback, so the callback runs with the dialog already closed.
 */
using UnityEngine;
using GamePlugin;
using UnityEngine.UI;

namespace GameDll
{
    public class DeckSelectUI : UiBase
    {
        /// <summary>
        /// Holds the deck pages and the current selection; OK and Send read the selected index from
        /// it.
        /// </summary>
        public DeckSelectControl m_DeckSelectControl = new DeckSelectControl();
        public Transform m_Root;
        public GameObject m_BtnOK;

        /// <summary>
        /// Set only by Create. Init, the click handlers and CloseUi all read it, so the dialog has
        /// to be opened through Create with a DeckSelectUI.CreateArg in the open options.
        /// </summary>
        CreateArg m_CreateArg;
        public class CreateArg
        {
            /// <summary>
            /// Receives the chosen deck, or null when a share-mode dialog is cancelled.
            /// </summary>
            public DeckSelectControl.OnDeckClickEventHandler m_OnDeckSelect = null;
            public Deck m_DefaultDeck =  null;
            public bool m_CanUseExperienceDecks = false;
            /// <summary>
            /// Share mode hides the OK button and the deck editing entry and shows Send instead.
            /// </summary>
            public bool m_IsForShare = false;
        }

        public static DeckSelectUI Create(EUiTag tag,  UiOpenOptionAndStyle style)
        {
            DeckSelectUI ui  = new DeckSelectUI();
            // A direct cast, so an open option carrying another argument type throws here rather
            // than leaving m_CreateArg null.
            ui.m_CreateArg = (DeckSelectUI.CreateArg)style.m_CreateArg;
            return ui;
        }

        public static DeckSelectUI GetInstance()
        {
            return UiMgr.GetInstance().GetInitedUiByTag(EUiTag.DeckSelect) as DeckSelectUI;
        }

        /// <summary>
        /// Returns the prefab's "Root" child when there is one, so that lookups, reparenting and
        /// destruction all act on that node. Falls back to the prefab object itself, or to null
        /// before it exists.
        /// </summary>
        public GameObject GetObject() {
            GameObject objUi = base.GetObject();
            if (objUi == null)
            {
                return null;
            }
            Transform node = objUi.transform.FindChild("Root");
            if(node == null)
            {
                return objUi;
            }
            return node.gameObject;
           
        }
        
        public override void Init()
        {
            m_Root = GetObject().transform;
            // An embedded dialog is reset to the origin at unit scale, and SetParent with false
            // keeps those local values under the new parent; CloseUi later destroys this root
            // itself.
            if (m_OptionAndStyle.m_ParentNode != null)
            {
                m_Root.localPosition = new Vector3(0f, 0f, 0f);
                m_Root.localScale = new Vector3(1f, 1f, 1f);
                m_Root.SetParent(m_OptionAndStyle.m_ParentNode, false);
            }
            // OnClickDeckCell ignores every click until this button is cached, so it is looked up
            // before UpdateUI initialises the deck control.
            m_BtnOK = (m_Root.FindChild("deckSelect/Btn_OK")).gameObject;
            UiUtil.BtnAddOnClickListener(m_Root, "deckSelect/Btn_OK", OnClick_OK);
            UiUtil.BtnAddOnClickListener(m_Root, "deckSelect/Btn_Send", OnClick_Send);
            UiUtil.BtnAddOnClickListener(m_Root, "Button_Close", OnClick_Cancel);
            UpdateUI();
            if (m_CreateArg.m_IsForShare == true)
            {
                m_BtnOK.gameObject.SetActive(false); 
                m_Root.FindChild("deckSelect/Edit_Deck").gameObject.SetActive(false);
                m_Root.FindChild("deckSelect/Btn_Send").gameObject.SetActive(true);
            }
            else
            {
                m_Root.FindChild("deckSelect/Btn_Send").gameObject.SetActive(false);
            }
        }

        private void UpdateUI()
        {
            m_DeckSelectControl.m_OnDeckClick = OnClickDeckCell;
            // The control is always initialised with the LadderMatch scene type, and experience
            // decks are offered only when CreateArg allows them.
            m_DeckSelectControl.Init(m_Root.FindChild("deckSelect"), ESceneType.LadderMatch);
            m_DeckSelectControl.ShowDeckGroup(m_CreateArg.m_CanUseExperienceDecks);
        }
        
        /// <summary>
        /// A normal cancel only closes the dialog; only share mode reports the cancel, by passing
        /// null.
        /// </summary>
        public void OnClick_Cancel()
        {
            CloseUi();
            if (m_CreateArg.m_IsForShare == true && m_CreateArg.m_OnDeckSelect != null)
            {
                m_CreateArg.m_OnDeckSelect(null);
            }   
        }

        /// <summary>
        /// Tints OK as a hint: black for no deck or an invalid deck, white otherwise. It does not
        /// disable the button, so OnClick_OK checks validity again.
        /// </summary>
        public void OnClickDeckCell(Deck deck)
        {
            if(m_BtnOK == null)
            {
                return;
            }
            if(deck == null || (deck.IsValid() == false))
            {
                m_BtnOK.GetComponent<Image>().color = new Color(0f, 0f, 0f, 1f);
                return;
            }
            m_BtnOK.GetComponent<Image>().color = new Color(255f, 255f, 255f, 1f);
        }

        public void OnUpdateDeck(int deckIndex, Deck deck)
        {
            m_DeckSelectControl.UpdateCustomDeckName();
        }

        public void OnUpdateGroupDeck()
        {
            m_DeckSelectControl.InitDecks();
            m_DeckSelectControl.UpdatePageButton();
        }

        /// <summary>
        /// A null deck is ignored silently. An invalid deck shows the "DeckNotValid" tip and keeps
        /// the dialog open, so the callback receives only a valid deck.
        /// </summary>
        void OnClick_OK()
        {
            int deckIndex = m_DeckSelectControl.GetSelectedDeckIndex();
            Deck deck = m_DeckSelectControl.GetDeck(deckIndex);
            if(deck == null)
            {
                return;
            }
            if (deck.IsValid() == false)
            {
                MessageBox.ShowUpTipString(Util.GetString("DeckNotValid"));
                return;
            }
            CloseUi();
            if (m_CreateArg.m_OnDeckSelect != null)
            {
                m_CreateArg.m_OnDeckSelect(deck);
            }   
        }
        /// <summary>
        /// No validity check here: the selected deck, even null, goes to the callback.
        /// </summary>
        void OnClick_Send()
        {
            int deckIndex = m_DeckSelectControl.GetSelectedDeckIndex();
            Deck deck = m_DeckSelectControl.GetDeck(deckIndex);
            CloseUi();
            if (m_CreateArg.m_OnDeckSelect != null)
            {
                m_CreateArg.m_OnDeckSelect(deck);
            }
        }

        /// <summary>
        /// The embedded root is destroyed here in addition to the UiMgr close. Share mode also
        /// raises UiMgr.s_SpecialProcessChat.
        /// </summary>
        public void CloseUi()
        {
            UiMgr.GetInstance().CloseUi(m_UiTag);
            if (m_OptionAndStyle.m_ParentNode != null)
            {
                Util.SafeDestroyObject(m_Root.gameObject);
            }
            if(m_CreateArg.m_IsForShare == true)
            {
                UiMgr.s_SpecialProcessChat = true;
            }
        }
    }
}
