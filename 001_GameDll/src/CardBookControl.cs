/*
 * Drives the card-collection pane of the deck screen. It reads the colour, type, rarity,
 * ownership, set, cost and keyword controls into the shared `m_CardSearch.m_CardFilter`, then gets
 * a result list, either from `CardSearch` or from a list the deck UI supplies for some sub-UI
 * types. It splits that list into pages of `m_PageSize` cards and fills page panels with card
 * cells. `Init` must run first, because every other method uses the transforms and controls it
 * looks up. A filter change runs `OnBaseFilterChanged`, `GenerateCardFilter`, `DoSearch`,
 * `InitPages`, `GotoToPage`, `BeginInitPage`, `InitPage` and `CreateNewCardCell` in that order.
 * Card render objects are cached per `CardData` in `m_CardsMap`, and the count badges on each cell
 * are recomputed by `UpdateCardNum_Inner` for the current scene and sub-UI type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using GamePlugin;

namespace GameDll
{

	public class CardBookControl
	{
		/// <summary>
		/// Picks between two page layouts. When true, an `AutoCircleLayout` on "Viewport/Content"
		/// receives one freshly built panel per page move. When false, every page container is
		/// stacked under "Viewport/dummyPanel" and the content is tweened. `Init`, `GotoToPage`,
		/// `BeginInitPage`, `InitPages` and the scroll handlers all read it, so changing it after
		/// `Init` leaves `m_BigCardScrollViewCt` pointing at the other container.
		/// </summary>
		static public bool USE_AUTOCYCLEPAGE = true;

		public DeckUI m_DeckUI;
		public Transform m_Root;
		public Transform m_Panel_CardFilter;
		public Transform m_Panel_Base;
		public Transform m_Panel_Adv;
		public Transform m_Button_Adv;
		public Transform m_Button_ResetAdv;
		RectTransform m_BigCardScrollViewCt;
		
		/// <summary>
		/// Vertical grid spacing between page panels. It is read only in the stacked layout, so it
		/// stays 0 when `USE_AUTOCYCLEPAGE` is set. Panel height plus this gap is the distance from
		/// one page to the next.
		/// </summary>
		float m_PageGap;

		/// <summary>
		/// Inactive template page panel. Every shown page is an `Instantiate` copy named with its
		/// zero-based page index, and that name is how `FindChild(id.ToString())` locates pages
		/// later.
		/// </summary>
		RectTransform m_Panel_Cards;
		public Transform m_Cell_TempCard;
		
		public Transform m_Button_PrevPage;
		public Transform m_Button_NextPage;
		public Transform m_Text_PageInfo;
		public Transform m_Panel_AddRemove;
		public Transform m_Text_CountTime;

		/// <summary>
		/// The sizes of these toggle arrays must match the 5, 3, 3 and 7 iterations of the loops in
		/// `Init` and `GenerateCardFilter`. A toggle's array index is also the bit or level it
		/// contributes to the filter.
		/// </summary>
		Toggle[] m_Toggle_Colors = new Toggle[5];
		Toggle[] m_Toggle_Types = new Toggle[3];
		Toggle[] m_Toggle_Raritys = new Toggle[3];

		Dropdown m_Dropdown_Own;
		Dropdown m_Dropdown_Set;

		Toggle[] m_Toggle_Levels = new Toggle[7];

		InputField m_InputField_String;

		/// <summary>
		/// Cards per page. For example, 20 results give Ceiling(20 / 8) = 3 pages, and the last
		/// page holds 4 cards.
		/// </summary>
		public int m_PageSize = 8;

		/// <summary>
		/// Ids of cards whose "isnew" badge was shown while the current page was being built.
		/// `InitPage` sends them to the local player and clears the list after each page.
		/// </summary>
		List<ushort> m_OpenedNewCards = new List<ushort>();

		public CardSearch m_CardSearch;
		public List<CardData> m_SearchResult;

        /// <summary>
        /// Maps a `CardData` reference to its `Card`, which carries the render object. Rebuilding a
        /// page reparents the cached card object instead of creating it again. `CreateNewCardCell`
        /// drops entries whose `GameObject` has been destroyed.
        /// </summary>
        Hashtable m_CardsMap = new Hashtable();

		/// <summary>
		/// Zero-based index of the current page; `UpdatePageNumTips` shows it plus one.
		/// </summary>
		public int m_PageIndex = 0;
		public int m_PageCount = 0;
		public float m_ClickCheckTime = 0.2f;
		public float m_MouseDownTime;

		bool m_IsGoing;
		AutoCircleLayout m_AutoCycleLayout;

		/// <summary>
		/// Creates the search object in the constructor so that its filter exists before `Init`
		/// wires controls to it.
		/// </summary>
		public CardBookControl()
		{
			m_CardSearch = new CardSearch();
		}

		/// <summary>
		/// Looks up every child transform and control by fixed name and wires all listeners. Apart
		/// from `m_Text_PageInfo` in `ShowTextPageInfo`, none of these lookups is null-checked
		/// later, so each named child must exist under `root` or under the deck UI's
		/// "Panel_CardBook/Panel_CardFilter/Panel_Adv".
		/// </summary>
		public void Init(DeckUI deckUI, Transform root)
		{
			m_DeckUI = deckUI;
			m_Root = root;
			m_CardSearch.m_DeckUI = m_DeckUI;

			// 左侧放式卡的筛选项
			m_Panel_CardFilter = m_Root.FindChild("Panel_CardFilter");

			// 右侧放卡的区域
			m_Panel_Cards = m_Root.FindChild("Panel_Cards") as RectTransform;
			// The template stays inactive; each page copy is activated on its own.
			m_Panel_Cards.gameObject.SetActive(false);

			Transform bigCardScrollViewCt = m_Root.FindChild("BigCardScrollViewCt");
            ScrollRect sr = bigCardScrollViewCt.GetComponent<ScrollRect>();
            // Clearing the listeners first means that calling `Init` again on the same hierarchy
            // does not stack a second drag handler.
            sr.onValueChanged.RemoveAllListeners();
            // Any movement of the scroll view hides the add/remove panel, because it is positioned
            // over a cell that is moving away.
            sr.onValueChanged.AddListener(OnBigCardScrollViewDraged);

			if (USE_AUTOCYCLEPAGE)
			{
				m_BigCardScrollViewCt = bigCardScrollViewCt.FindChild("Viewport/Content") as RectTransform;
			}
			else
			{
				m_BigCardScrollViewCt = bigCardScrollViewCt.FindChild("Viewport/dummyPanel") as RectTransform;

				GridLayoutGroup layout = m_BigCardScrollViewCt.GetComponent<GridLayoutGroup>();
				// The grid spacing is read once here; `GotoToPage` and `InitPages` use it as the
				// gap between page panels.
				m_PageGap = layout.spacing.y;
			}


			// Pressing records the pointer position, and releasing compares the vertical drag
			// distance to decide between next page, previous page and rolling back.
			EventTriggerListener.Get(bigCardScrollViewCt.gameObject).onUp = OnBigCardCtScrollEnd;
			EventTriggerListener.Get(bigCardScrollViewCt.gameObject).onDown = OnBigCardCtScrollStart;

			m_Cell_TempCard = m_Root.FindChild("cell_tempcard");

			m_Button_PrevPage = m_Root.FindChild("Button_PrevPage");
			m_Button_NextPage = m_Root.FindChild("Button_NextPage");
			m_Text_PageInfo = m_Root.FindChild("Text_PageInfo");

			m_Panel_AddRemove = m_Root.FindChild("Panel_AddRemove");

			m_Text_CountTime = m_Root.FindChild("Text_CountTime");
			m_Text_CountTime.gameObject.SetActive(false);
			
			UiUtil.BtnAddOnClickListener(m_Root, "Button_PrevPage", OnClickPrevPage);
			UiUtil.BtnAddOnClickListener(m_Root, "Button_NextPage", OnClickNextPage);

			UiUtil.BtnAddOnClickListener(m_Panel_AddRemove, "Button_Add", OnClick_Add);
			UiUtil.BtnAddOnClickListener(m_Panel_AddRemove, "Button_Remove", OnClick_Remove);
			UiUtil.BtnAddOnClickListener(m_Panel_AddRemove, "Button_Preview", OnClick_Preview);


			m_Panel_Base = m_Panel_CardFilter.FindChild("Panel_Base");
			m_Panel_Base.gameObject.SetActive(true);

			m_Button_Adv = m_Panel_CardFilter.FindChild("Button_Adv");
			m_Button_Adv.gameObject.SetActive(true);

			m_Button_ResetAdv = m_Panel_CardFilter.FindChild("Button_ResetAdv");
			m_Button_ResetAdv.gameObject.SetActive(false);

			for (int i = 0; i < 5; i++)
			{
				m_Toggle_Colors[i] = m_Panel_Base.FindChild("Toggle_Color_" + (i + 1)).GetComponent<Toggle>();
                m_Toggle_Colors[i].onValueChanged.RemoveAllListeners();
                m_Toggle_Colors[i].onValueChanged.AddListener((isChecked) => {
					SoundPlayMgr.GetInstance().PlayEffect("ClickBox", ESoundPlayChannel.None);
					OnBaseFilterChanged();
				});
			}
			for (int i = 0; i < 3; i++)
			{
				m_Toggle_Types[i] = m_Panel_Base.FindChild("Toggle_Type_" + (i + 1)).GetComponent<Toggle>();
                m_Toggle_Types[i].onValueChanged.RemoveAllListeners();
                m_Toggle_Types[i].onValueChanged.AddListener((isChecked) => { OnBaseFilterChanged(); });
			}

			// The advanced panel is found from the deck UI's root by full path, not under
			// `m_Root`.
			m_Panel_Adv = m_DeckUI.GetObject().transform.FindChild("Panel_CardBook/Panel_CardFilter/Panel_Adv");
			m_Panel_Adv.gameObject.SetActive(false);
			for (int i = 0; i < 3; i++)
			{
				m_Toggle_Raritys[i] = m_Panel_Adv.FindChild("Toggle_Rarity_" + (i + 1)).GetComponent<Toggle>();
                m_Toggle_Raritys[i].onValueChanged.RemoveAllListeners();
                m_Toggle_Raritys[i].onValueChanged.AddListener((isChecked) => {
					// The advanced controls react only while their panel is visible. Values set
					// from code while it is hidden, as in `ShowAdv` or `OnSetOwnType`, therefore
					// start no search.
					if (m_Panel_Adv.gameObject.activeSelf && m_Panel_Adv.gameObject.activeInHierarchy)
					{
						OnBaseFilterChanged();
					}
				});
			}


			// The saved own-type index must lie in 0..3, so the dropdown is assumed to have four
			// options. A missing or stale value such as -1 or 4 falls back to the default.
			int initOwnType = Util.GetSaveIndex("LastDeckUIDefaultOwnType");
			if (initOwnType < 0 || initOwnType >= 4)
			{
				initOwnType = (int)CardFilter.s_DefaultOwnType;// 避免因为默认值的调整，而导致保存的savedata不匹配
			}

			m_Dropdown_Own = m_Panel_Adv.FindChild("Dropdown_Own").GetComponent<Dropdown>();
			// The value is set before the listener is added, so restoring it does not trigger
			// `OnOwnTypeChanged` during setup.
			m_Dropdown_Own.value = initOwnType;
            m_Dropdown_Own.onValueChanged.AddListener((selectedIndex) => {
				if (m_Panel_Adv.gameObject.activeSelf && m_Panel_Adv.gameObject.activeInHierarchy)
				{
					OnOwnTypeChanged();
				}
			});


			m_Dropdown_Set = m_Panel_Adv.FindChild("Dropdown_Set").GetComponent<Dropdown>();
			m_Dropdown_Set.value = 0;
            m_Dropdown_Set.onValueChanged.AddListener((selectedIndex) => {
				if (m_Panel_Adv.gameObject.activeSelf && m_Panel_Adv.gameObject.activeInHierarchy)
				{
					OnBaseFilterChanged();
				}
			});


			for (int i = 0; i < 7; i++)
			{
				m_Toggle_Levels[i] = m_Panel_Adv.FindChild("Panel_Levels/Toggle_Level_" + (i + 1)).GetComponent<Toggle>();
                m_Toggle_Levels[i].onValueChanged.RemoveAllListeners();
                m_Toggle_Levels[i].onValueChanged.AddListener((isChecked) => {
					if (m_Panel_Adv.gameObject.activeSelf && m_Panel_Adv.gameObject.activeInHierarchy)
					{
						OnBaseFilterChanged();
					}
				});
			}

			m_InputField_String = m_Panel_Adv.FindChild("InputField_String").GetComponent<InputField>();
            m_InputField_String.onEndEdit.AddListener((str) => {
				if (m_Panel_Adv.gameObject.activeSelf && m_Panel_Adv.gameObject.activeInHierarchy)
				{
					OnBaseFilterChanged();
				}
			});


			UiUtil.BtnAddOnClickListener(m_Panel_CardFilter, "Button_Adv", OnClick_Adv);
			UiUtil.BtnAddOnClickListener(m_Panel_CardFilter, "Button_ResetAdv", OnClick_ResetAdv);

			UiUtil.BtnAddOnClickListener(m_Panel_Adv, "Button_Close", OnClick_CloseAdv);

			// Passes the scene and the sub-UI mode into the search. `ViewOpenCard` hides the
			// ownership and set dropdowns, because those results come from the opened cards.
			m_CardSearch.m_SceneType = m_DeckUI.m_SceneType;
			if (m_DeckUI.m_SubUIType == DeckUI.ESubUIType.ViewOpenCard)
			{
				m_CardSearch.m_IsOpenCards = true;
				m_Dropdown_Own.gameObject.SetActive(false);
				m_Dropdown_Set.gameObject.SetActive(false);
			}
			else if (m_DeckUI.m_SubUIType == DeckUI.ESubUIType.DeckAssist)
			{
				m_CardSearch.m_IsDeckAssist = true;
			}


			// Only fills the filter from the initial control states. The first actual search
			// happens when `OnBaseFilterChanged` or `DoSearch` with `InitPages` is called.
			GenerateCardFilter();


			if (m_DeckUI.m_SceneType == ESceneType.Now8Match)
			{
				// In `Now8Match` a static coroutine with no owner refreshes the countdown label
				// once per second. It ends by itself once the Deck UI is no longer found.
				Util.StartCoroutineEx(null, RefreshCountTime());
			}
		}

		public void ShowTextPageInfo(bool isShow)
		{
			if (m_Text_PageInfo != null)
			{
				m_Text_PageInfo.gameObject.SetActive(isShow);
			}

		}

		/// <summary>
		/// Toggles the advanced panel. Opening it also shows the reset button and clears the
		/// highlight on the selected card.
		/// </summary>
		public void OnClick_Adv()
		{
			if (m_Panel_Adv.gameObject.activeInHierarchy)
			{
				OnClick_CloseAdv();
			}
			else
			{
				m_Panel_Adv.gameObject.SetActive(true);
				m_Button_ResetAdv.gameObject.SetActive(true);
				// 消除右侧选中卡牌的脸色
				m_DeckUI.OnClick_EmptySpace(null);

			}
		}


		/// <summary>
		/// Passing true activates the whole filter column; passing false hides only the advanced
		/// panel. The reset button appears only when the pane is shown and some advanced criterion
		/// differs from its default. In both cases the ownership dropdown is made interactive again
		/// and reloaded from the saved index.
		/// </summary>
		public void ShowAdv(bool isShow)
		{
			if (isShow)
			{
				m_Panel_CardFilter.gameObject.SetActive(true);
			}
			else
			{
				m_Panel_Adv.gameObject.SetActive(isShow);
			}

			m_Button_Adv.gameObject.SetActive(isShow);
			m_Button_ResetAdv.gameObject.SetActive(isShow && IsHasAdvArg() );

			m_Panel_Adv.FindChild("Dropdown_Own").GetComponent<Dropdown>().interactable = true;
            m_Panel_Adv.FindChild("Dropdown_Own").FindChild("Arrow").gameObject.SetActive(true);
			int initOwnType = Util.GetSaveIndex("LastDeckUIDefaultOwnType");
			if (initOwnType < 0 || initOwnType >= 4)
			{
				initOwnType = (int)CardFilter.s_DefaultOwnType;// 避免因为默认值的调整，而导致保存的savedata不匹配
			}
			m_Dropdown_Own.value = initOwnType;
		}


		/// <summary>
		/// Restores every advanced criterion to its default and then runs one search. The dropdown
		/// listeners are removed before their values are set and added again afterwards, so the
		/// reset does not start a search for each dropdown. The advanced panel is already inactive,
		/// so the rarity and level toggle listeners skip too. The single `OnBaseFilterChanged` at
		/// the end rebuilds the filter from the reset controls, which overwrite the fields assigned
		/// directly below.
		/// </summary>
		public void OnClick_ResetAdv()
		{
			m_Panel_Base.gameObject.SetActive(true);
			m_Panel_Adv.gameObject.SetActive(false);
			m_Button_ResetAdv.gameObject.SetActive(false);

			// 高级属性
			// 品质
			m_CardSearch.m_CardFilter.m_RarityFlag = 7u;
			for (int i = 0; i < 3; i++)
			{
				m_Toggle_Raritys[i].isOn = true;
			}

			m_CardSearch.m_CardFilter.m_OwnType = CardFilter.s_DefaultOwnType;
			m_CardSearch.m_CardFilter.m_Level = 0;
			m_CardSearch.m_CardFilter.m_SetNo = ESetNo.None;
			m_CardSearch.m_CardFilter.m_String = null;
			m_Dropdown_Own.onValueChanged.RemoveAllListeners();
			m_Dropdown_Own.value = (int)CardFilter.s_DefaultOwnType;

			if (m_DeckUI != null &&
				m_DeckUI.m_SubUIType == DeckUI.ESubUIType.Build)
			{
				// The Build sub-UI overrides the default with ownership index 0, and that index is
				// also what gets saved below.
				m_Dropdown_Own.value = 0;
			}
            m_Dropdown_Own.onValueChanged.AddListener((selectedIndex) => {
				if (m_Panel_Adv.gameObject.activeSelf && m_Panel_Adv.gameObject.activeInHierarchy)
				{
					OnOwnTypeChanged();
				}
			});

			// 赛季
			m_Dropdown_Set.onValueChanged.RemoveAllListeners();
			m_Dropdown_Set.value = 0;
            m_Dropdown_Set.onValueChanged.AddListener((selectedIndex) => {
				if (m_Panel_Adv.gameObject.activeSelf && m_Panel_Adv.gameObject.activeInHierarchy)
				{
					OnBaseFilterChanged();
				}
			});

			// 花费
			for (int i = 0; i < 7; i++)
			{
				m_Toggle_Levels[i].isOn = false;
			}

			// 关键字
			m_InputField_String.text = "";



			m_DeckUI.OnClick_EmptySpace(null);
			OnBaseFilterChanged();

			// The chosen ownership index is persisted so that the next `Init` or `ShowAdv`
			// restores it.
			Util.SetSaveIndex("LastDeckUIDefaultOwnType", m_Dropdown_Own.value);

		}

		public void OnClick_CloseAdv()
		{
			m_Panel_Base.gameObject.SetActive(true);
			m_Panel_Adv.gameObject.SetActive(false);
			m_Button_ResetAdv.gameObject.SetActive(IsHasAdvArg());

			m_DeckUI.OnClick_EmptySpace(null);
		}

		/// <summary>
		/// Returns true when any advanced criterion differs from its default: not all three rarity
		/// bits set, a non-default ownership type, a cost level chosen, a set chosen, or a
		/// non-empty keyword. It decides whether the reset button is visible.
		/// </summary>
		bool IsHasAdvArg()
		{
			if (m_CardSearch.m_CardFilter.m_RarityFlag != 7u ||
				m_CardSearch.m_CardFilter.m_OwnType != CardFilter.s_DefaultOwnType ||
				m_CardSearch.m_CardFilter.m_Level > 0 ||
				m_CardSearch.m_CardFilter.m_SetNo != ESetNo.None ||
				!string.IsNullOrEmpty( m_CardSearch.m_CardFilter.m_String)
				)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Overwrites every field of the shared filter from the current controls and runs no
		/// search. The dropdown indices are cast straight to `EOwnType` and `ESetNo`, so the option
		/// order must match the enum values. The keyword is trimmed, so whitespace-only input
		/// counts as no keyword.
		/// </summary>
		public void GenerateCardFilter()
		{
			//==========================================
			// 左侧alway显示的值
			// 元素
			m_CardSearch.m_CardFilter.m_Color = 0;
			// Colour toggle i sets bit i. For example, toggles 1 and 3 on give 1 | 4 = 5, and no
			// toggles on give 0.
			for (int i = 0; i < 5; i++)
			{
				if (m_Toggle_Colors[i].isOn)
				{
					m_CardSearch.m_CardFilter.m_Color |= 1u << i;
				}
			}

			// 类型
			m_CardSearch.m_CardFilter.m_Type = 0;
			// The three type toggles map to bit groups: toggle 0 to bit 0, toggle 1 to bits 1 and
			// 2 (6), and toggle 2 to bits 3 and 4 (24). All three on give 31.
			if (m_Toggle_Types[0].isOn)
			{
				m_CardSearch.m_CardFilter.m_Type |= 1u;

			}
			if (m_Toggle_Types[1].isOn)
			{
				m_CardSearch.m_CardFilter.m_Type |= 6u;

			}
			if (m_Toggle_Types[2].isOn)
			{
				m_CardSearch.m_CardFilter.m_Type |= 24u;

			}

			// 品质
			m_CardSearch.m_CardFilter.m_RarityFlag = 0;
			for (int i = 0; i < 3; i++)
			{
				if (m_Toggle_Raritys[i].isOn)
				{
					m_CardSearch.m_CardFilter.m_RarityFlag |= 1u << i;
				}
			}

			// 高级属性
			// ownType
			m_CardSearch.m_CardFilter.m_OwnType = (EOwnType)m_Dropdown_Own.value;

			// 赛季
			m_CardSearch.m_CardFilter.m_SetNo = (ESetNo)m_Dropdown_Set.value;

			// 花费
			m_CardSearch.m_CardFilter.m_Level = 0;// 7个时候表示全部，所以这里从零开始
			// When several cost toggles are on, the highest checked index wins. For example,
			// toggles 2 and 5 on give level 6, and none on gives 0.
			for (int i = 0; i < 7; i++)
			{
				if (m_Toggle_Levels[i].isOn)
				{
					m_CardSearch.m_CardFilter.m_Level = (uint)i + 1;
				}
			}

			// 关键字
			m_CardSearch.m_CardFilter.m_String = m_InputField_String.text.Trim();

		}

		/// <summary>
		/// Common entry point after any filter change. It clears the card selection, rebuilds the
		/// filter, and then either lets the deck UI refresh its batch-break view or searches and
		/// rebuilds the pages.
		/// </summary>
		public void OnBaseFilterChanged()
		{
			SoundPlayMgr.GetInstance().PlayEffect("ClickBox", ESoundPlayChannel.None);
			m_DeckUI.OnClick_EmptySpace(null);

			GenerateCardFilter();
			if (m_DeckUI.m_SubUIType == DeckUI.ESubUIType.BatchBreak)
			{
				m_DeckUI.InitBatchBreakInfo();
			}
			else
			{
				DoSearch();
				InitPages();
			}
		}

		/// <summary>
		/// The search runs before the index is saved, so the saved value always matches the
		/// dropdown that was just applied.
		/// </summary>
		public void OnOwnTypeChanged()
		{
			OnBaseFilterChanged();
			Util.SetSaveIndex("LastDeckUIDefaultOwnType", m_Dropdown_Own.value);
		}

		/// <summary>
		/// Changes the ownership type in both the dropdown and the filter without searching. The
		/// dropdown listener reacts only if the advanced panel is visible at that moment.
		/// </summary>
		public void OnSetOwnType(EOwnType type)
		{
			m_Dropdown_Own.value = (int)type;

			m_CardSearch.m_CardFilter.m_OwnType = type;

		}

		/// <summary>
		/// Chooses where the results come from by sub-UI type. Practice, recommended and check
		/// decks use the current deck's list and ignore the filter, and duplicate-award mode uses
		/// the award list. `BatchBreak`, and `ViewOpenCard` while `OpenDeckUI.IsOpenAlling()` is
		/// true, give null. Every path resets the page index to 0.
		/// </summary>
		public void DoSearch()
		{
			if (m_DeckUI == null)
			{
				m_SearchResult = m_CardSearch.DoSearch();
			}
			else
			{
				if (m_DeckUI.m_SubUIType == DeckUI.ESubUIType.PracticeDeck || 
					m_DeckUI.m_SubUIType == DeckUI.ESubUIType.ViewRecommendDeck || 
					m_DeckUI.m_SubUIType == DeckUI.ESubUIType.CheckDeck)
				{
					m_SearchResult = m_DeckUI.GetSearchResultOfCurDeck();
				}
				else if (m_DeckUI.m_SubUIType == DeckUI.ESubUIType.DupAwardCard)
				{
					m_SearchResult = UiUtil.GetDupAwardCard();
				}
				else if (m_DeckUI.m_SubUIType == DeckUI.ESubUIType.BatchBreak)
				{
					m_SearchResult = null;
				}
				else if (m_DeckUI.m_SubUIType == DeckUI.ESubUIType.ViewOpenCard && 
					OpenDeckUI.IsOpenAlling () )
				{
					m_SearchResult = null;
				}
				else
				{
					m_SearchResult = m_CardSearch.DoSearch();
				}
			}

			m_PageIndex = 0;
			m_PageCount = 0;
			if (m_SearchResult != null)
			{
				// The division is done in double because integer division would round down. For
				// example, 17 results with 8 per page give 2.125, which rounds up to 3 pages. A
				// null list leaves the count at 0, and so does an empty one.
				m_PageCount = (int)Math.Ceiling((double)m_SearchResult.Count / m_PageSize);
			}
		}

		/// <summary>
		/// Pointer position when the drag started; it is compared on release.
		/// </summary>
		Vector3 m_ScrollRecPos;
		public void OnBigCardCtScrollStart(GameObject obj)
		{
			m_ScrollRecPos = Input.mousePosition;
			if (USE_AUTOCYCLEPAGE && m_AutoCycleLayout != null)
			{
				m_AutoCycleLayout.RollStart();
			}
		}

		/// <summary>
		/// A release that moves the pointer less than `Util.MOVETOUCH_MIN_DIS` vertically in either
		/// direction counts as no page change, and the view snaps back to the current page.
		/// </summary>
		public void OnBigCardCtScrollEnd(GameObject obj)
		{
			float distY = Input.mousePosition.y - m_ScrollRecPos.y;
			// An upward drag, where the y value increases, advances to the next page.
			if (distY > Util.MOVETOUCH_MIN_DIS)
			{
				// 下一页
				OnClickNextPage();
				return;
			}
			else if (distY < -Util.MOVETOUCH_MIN_DIS)
			{
				// 上一页
				OnClickPrevPage();
				return;
			}

			if (USE_AUTOCYCLEPAGE && m_AutoCycleLayout != null)
			{
				// 滚回原位
				m_AutoCycleLayout.RollBack();
			}
			else
			{
				// With time 0 the stacked layout jumps back at once, and because time is 0 the
				// page label also gets its pulse animation.
				GotoToPage(m_PageIndex, 0);
			}
			
		}


        public void OnBigCardScrollViewDraged(Vector2 off)
        {
            // 恢复初始状态及选中状态
            if (m_Panel_AddRemove != null)
            {
                m_Panel_AddRemove.gameObject.SetActive(false);
            }
        }

		/// <summary>
		/// 更新显示当前页码
		/// </summary>
		/// <param name="withAct">是否要显示稍微有点变化</param>
		public void UpdatePageNumTips(bool withAct)
		{
			// Shows a one-based position such as "3/5", or "0/0" when there are no pages.
			if(m_PageCount == 0)
			{
				m_Text_PageInfo.GetComponent<Text>().text = "0/0";
			}
			else
			{
				m_Text_PageInfo.GetComponent<Text>().text = (m_PageIndex + 1) + "/" + m_PageCount;
			}

			// The pulse scales the label to 1.5 over 0.2 s, holds for 0.2 s and shrinks back over
			// 0.2 s, 0.6 s in total.
			if (withAct)
			{
				Sequence s = DOTween.Sequence();
				Tweener y = m_Text_PageInfo.DOScale(new Vector3(1.5f, 1.5f, 1.5f), 0.2f).SetEase(Ease.OutSine);
				Tweener y1 = m_Text_PageInfo.DOScale(new Vector3(1f, 1f, 1f), 0.2f).SetEase(Ease.InSine);
				s.Append(y);
				s.AppendInterval(0.2f);
				s.Append(y1);
			}

		}

		/// <summary>
		/// Sets the current page and starts building it. In the auto-cycle layout the coroutine
		/// started by `BeginInitPage` does the movement. In the stacked layout this method kills
		/// any running tween, moves the content and, when the tween completes, empties distant
		/// pages, fills the current and adjacent ones, and refreshes their counts.
		/// </summary>
		public void GotoToPage(int id,int dir,float time = 0.7f)
		{
			// Only an instant move (time 0) gets the label pulse.
			UpdatePageNumTips(time == 0f?true:false);

			m_IsGoing = true;
			m_PageIndex = id;

			BeginInitPage(id, dir, time);
			if (!USE_AUTOCYCLEPAGE)
			{
				m_BigCardScrollViewCt.DOKill(false);

				// Page offset equals the index times the panel height plus the gap. For example, a
				// 400-unit panel with a 20-unit gap puts page 2 at y = 840.
				float update_y = id * (m_Panel_Cards.sizeDelta.y + m_PageGap);
				Tweener t = m_BigCardScrollViewCt.DOLocalMove(new Vector3(0f, update_y, 0f), time, false);
				if (time > 0f)
				{
					t.SetEase(Ease.InOutQuad);
				}
				t.OnComplete(() =>
				{
					for (int i = 0; i < m_PageCount; i++)
					{
						// Only the current page and its two neighbours keep their cells. For
						// example, at page 3 of 6, pages 0, 1 and 5 are emptied, while pages 2, 3
						// and 4 are kept or filled.
						if (i != m_PageIndex && i != m_PageIndex - 1 && i != m_PageIndex + 1)
						{
							Util.SafeDestroyObjectChildren(m_BigCardScrollViewCt.FindChild(i.ToString()));
						}
						else
						{
							// `needCreate` ends up true exactly when the panel already has cells,
							// and only in that case is the rebuild skipped. Missing or empty
							// panels go to `BeginInitPage`.
							bool needCreate = false;
							Transform panel = m_BigCardScrollViewCt.FindChild(i.ToString());
							if (panel != null)
							{
								// 如果存在或正在创建
								if (panel.childCount > 0)
								{
									// m_BigCardScrollViewCt已存在该Panel
									needCreate = true;
								}
							}
							if (!needCreate)
							{
								BeginInitPage(i, 0, 0f);
							}

						}
					}
					m_IsGoing = false;

					UpdateAllCardNum();

				});
			}
		}

		/// <summary>
		/// Looks up the page panel by its index name and returns null when none exists. Every
		/// caller treats null as nothing to update.
		/// </summary>
		public Transform GetCurrentPanelCards()
		{
			return m_BigCardScrollViewCt.FindChild(m_PageIndex.ToString());
		}

		/// <summary>
		/// Only changes children whose active state differs from the requested one.
		/// </summary>
		void SetActivePageChlid(Transform page, bool active)
		{
			if (page == null)
			{
				return;
			}

			for (int i = 0; i < page.childCount; i++)
			{
				Transform go = page.GetChild(i);
				if (active != go.gameObject.activeInHierarchy)
				{
					go.gameObject.SetActive(active);
				}
			}
		}

		/// <summary>
		/// The page-build coroutine currently running. `BeginInitPage` stops it before starting a
		/// newer one, and the coroutine sets this back to null when it finishes.
		/// </summary>
		IEnumerator m_CreatePageCoroutine = null;
		/// <summary>
		/// Defers page building to a later frame. In the auto-cycle layout it clones a new panel
		/// named after the page, fills it through `InitPage` with the panel passed in directly,
		/// adds it at the top when `dir` is -1 or at the bottom otherwise, and scrolls the layout
		/// to it over `time`.
		/// </summary>
		public IEnumerator InitPageWithCoroutine(int id, int dir, float time)
		{
			yield return new WaitForSeconds(0f);

			if (USE_AUTOCYCLEPAGE)
			{
				Transform panel = GameObject.Instantiate(m_Panel_Cards) as Transform;
				panel.gameObject.SetActive(true);
				panel.name = id.ToString();

				// 生成一页
				InitPage(id, panel);

				if (m_AutoCycleLayout != null)
				{
					if (dir == -1)
					{
						m_AutoCycleLayout.AppendToTop(panel);
					}
					else
					{
						m_AutoCycleLayout.AppendToBottom(panel);
					}
					// 移动到指定页
					m_AutoCycleLayout.GotoTrans(panel, time);

				}

			}
			else
			{
				// 生成一页
				InitPage(id);
			}

			// 清理状态
			m_CreatePageCoroutine = null;
		}

		/// <summary>
		/// Fills one page panel with cells. An id outside 0..`m_PageCount`-1 does nothing, and a
		/// panel that already has children is only reactivated. Otherwise it creates cells for
		/// result indices from id*size up to the next page boundary, stopping at the end of the
		/// list. For example, page 2 of 19 results gives indices 16 to 18. `DoSearch` leaves
		/// `m_PageCount` at 0 for a null list, so a non-null list is guaranteed whenever an id
		/// passes the range check.
		/// </summary>
		public void InitPage(int id, Transform panel2 = null)
		{
			if (id < 0 || id >= m_PageCount)
			{
				return;
			}


			Transform panel = m_BigCardScrollViewCt.FindChild(id.ToString());
			if (panel2 != null)
			{
				// 已经创建出来了，没有必要再次查询
				panel = panel2;
			}

			if (panel == null)
			{
				return;
			}

			// 如果存在或正在创建
			if (panel.childCount > 0)
			{
				// A panel that already has cells was built earlier, or is being built, so it is
				// only made visible again.
				SetActivePageChlid(panel, true);
				return;
			}


			int begin = id * m_PageSize;
			for (int j = begin; j < (begin + m_PageSize) && j < m_SearchResult.Count; ++j)
			{
				Transform cc = CreateNewCardCell(m_SearchResult[j]);
				cc.SetParent(panel, false);

				// 某些引导开始的时候需要用到
				if (m_SearchResult[j].GetRarityEum() == ECardRarity.Gold &&
					DeckUI.GetInstance() != null && DeckUI.GetInstance().m_GoldTorm == null)
				{
					// Records the first gold wood or fire card that deck 0 holds fewer than 3 of,
					// and fewer of than the player owns, as the guide target `m_GoldTorm`. Once
					// set, it is not replaced.
					if (m_SearchResult[j].GetColor() == ECardColor.Wood ||
						m_SearchResult[j].GetColor() == ECardColor.Fire)
					{
						ushort ocnum = Player.m_LocalPlayer.m_Decks.GetDeckByIndex(0).GetCardCountByCardId(m_SearchResult[j].GetId());
						int ownCount = Player.m_LocalPlayer.m_OwnCards.GetCardCount(m_SearchResult[j].GetId(), EOwnCardType.All);
						if (ocnum < 3
							&& ocnum < ownCount)
						{
							DeckUI.GetInstance().m_GoldTorm = cc;
						}
					}

				}
				// `m_ShuxingTorm` takes the first cell created while it is still null.
				if (DeckUI.GetInstance() != null && DeckUI.GetInstance().m_ShuxingTorm == null)
				{
					DeckUI.GetInstance().m_ShuxingTorm = cc;
				}

			}

			SetActivePageChlid(panel, true);

			//=====================================================
			// @ 标识牌的新属性
			if (!IsSystemOfferCards())
			{
				// The new-card ids gathered while building this page are reported once and then
				// cleared, so the next page reports only its own.
				if (m_OpenedNewCards.Count > 0)
				{
					Player.GetLocalPlayer().SendNewCardList(m_OpenedNewCards);
				}
				m_OpenedNewCards.Clear();
			}

		}

		/// <summary>
		/// The stacked layout fills an existing container synchronously. The auto-cycle layout
		/// stops any page build still in progress, because the latest page move takes priority, and
		/// then runs the build on the deck UI object's `MyMonoBehaviour`.
		/// </summary>
		public void BeginInitPage(int index, int dir,float time)
		{
			if (!USE_AUTOCYCLEPAGE)
			{
				InitPage(index);
				return;
			}

			MyMonoBehaviour mono = m_DeckUI.GetObject().GetComponent<MyMonoBehaviour>();

			if (m_CreatePageCoroutine != null)
			{
				// 停止掉之前的异步执行态，因为当前的滚动优先级大
				mono.StopCoroutine(m_CreatePageCoroutine);
			}

			m_CreatePageCoroutine = InitPageWithCoroutine(index, dir, time);
			// Unity does not start coroutines on inactive objects, so this error marks the case
			// where no page would appear.
			if( !mono.gameObject.activeInHierarchy)
            {
				LogUtil.LogError("CardBookControl.cs  - BeginInitPage gameObject.activeInHierarchy == false ");
			}
			mono.StartCoroutine(m_CreatePageCoroutine);
		}

		/// <summary>
		/// Throws away every page and sets up fresh containers for the current result. A null
		/// result also hides both page buttons and shows no page. After setup it moves to page 0,
		/// or to the guide page when the guide applies.
		/// </summary>
		public void InitPages()
		{
			// Destroying the old children also destroys cached card objects parented inside them.
			// `CreateNewCardCell` detects those dead entries later and builds replacements.
			Util.SafeDestroyObjectChildren(m_BigCardScrollViewCt);

			m_Panel_AddRemove.gameObject.SetActive(false);

			if (m_SearchResult == null)
			{
				m_Button_PrevPage.gameObject.SetActive(false);
				m_Button_NextPage.gameObject.SetActive(false);
				return;
			}
			else
			{
				m_IsGoing = false;
				if (!USE_AUTOCYCLEPAGE)
				{
					// 生成所有页容器，要帮定效果的时候，则不需要生成所有是Panel容器了
					for (int i = 0; i < m_PageCount; i++)
					{
						// The stacked layout gets one empty container per page, named "0" to
						// "N-1"; `InitPage` fills them later by that name.
						Transform panel = GameObject.Instantiate(m_Panel_Cards) as Transform;
						panel.gameObject.SetActive(true);
						panel.SetParent(m_BigCardScrollViewCt, false);
						panel.name = i.ToString();
					}
				}
				else
				{
					// The grid is disabled so it does not reposition panels that the auto-cycle
					// layout manages. An existing layout is cleared and reused instead of adding a
					// second one.
					m_BigCardScrollViewCt.GetComponent<GridLayoutGroup>().enabled = false;
					m_AutoCycleLayout = m_BigCardScrollViewCt.GetComponent<AutoCircleLayout>();
					if (m_AutoCycleLayout != null)
					{
						m_AutoCycleLayout.Clear(false);
					}
					else
					{
						m_AutoCycleLayout = m_BigCardScrollViewCt.gameObject.AddComponent<AutoCircleLayout>();
					}
					m_AutoCycleLayout.m_InitPos = new Vector3(0f, 0f, 16f);
					m_AutoCycleLayout.m_PageSpace = m_Panel_Cards.sizeDelta.y + m_PageGap;

					// The content is sized to exactly one page: 1 × (height + gap) − gap = height.
					// For example, a 400-unit panel gives a content height of 400.
					m_BigCardScrollViewCt.sizeDelta = new Vector2(m_Panel_Cards.sizeDelta.x, (1f * (m_Panel_Cards.sizeDelta.y + m_PageGap) - m_PageGap));


				}

				// For this guide step, the view jumps to the page holding the first gold wood or
				// fire card that can still be added to deck 0. For example, result index 13 with 8
				// per page gives page 1. If no such card is found, the error is logged and the
				// page index stays at 0, as set by `DoSearch`.
				if (GuideMgr.GetInstance().m_CurCommonGuideType == 33554432u)
				{
					Deck deck1 = Player.m_LocalPlayer.m_Decks.GetDeckByIndex(0);
					CardData cardData = null;
					for( int i = 0; i < m_SearchResult.Count; i++)
					{
						if(m_SearchResult[i].GetRarityEum() == ECardRarity.Gold)
						{
							if (m_SearchResult[i].GetColor() == ECardColor.Wood ||
								m_SearchResult[i].GetColor() == ECardColor.Fire)
							{

								ushort ocnum = deck1.GetCardCountByCardId(m_SearchResult[i].GetId());
								int ownCount = Player.m_LocalPlayer.m_OwnCards.GetCardCount(m_SearchResult[i].GetId(), EOwnCardType.All);
								if (ocnum < 3
									&& ocnum < ownCount)
								{
									m_PageIndex = i / m_PageSize;
									cardData = m_SearchResult[i];
									break;
								}
							}
						}
					}
					if( cardData == null)
					{
						Debug.LogError("添加卡牌到卡组的引导,无找到可用的木火系天卡");
					}

					GotoToPage(m_PageIndex, 0);
				}
				else
				{
					// 默认时 0页
					GotoToPage(0,0);
				}


				// Both page buttons are greyed out when there is at most one page.
				UiUtil.SetImageGrayStyle(m_Button_PrevPage.gameObject, (m_PageCount <= 1), true);
				UiUtil.SetImageGrayStyle(m_Button_NextPage.gameObject, (m_PageCount <= 1), true);

				// Both page buttons are hidden whenever there are 8 or fewer results.
				if (m_SearchResult.Count <= 8)
				{
					m_Button_PrevPage.gameObject.SetActive(false);
					m_Button_NextPage.gameObject.SetActive(false);
				}
				else
				{
					m_Button_PrevPage.gameObject.SetActive(true);
					m_Button_NextPage.gameObject.SetActive(true);
				}
			
			}
		}


		

		/// <summary>
		/// Returns the cached `Card` for this `CardData` reference, or null when none has been
		/// created yet.
		/// </summary>
		public Card GetCard(CardData cardData)
		{
			Card card = null;
			if (m_CardsMap.Contains(cardData))
			{
				card = m_CardsMap[cardData] as Card;
			}
			return card;
		}

		/// <summary>
		/// Clones the cell template and puts a card object in it, either the cached one or a newly
		/// rendered one. The card's collider is disabled so that input reaches the cell's
		/// "Panel_MouseEvent" child and its `DeckBigCardEvent`. The `CardData` is attached to both
		/// the cell and that child through `DataComponent`, which `UpdateAllCardNum`, `GetCardCell`
		/// and `OnMouseUp_Card` all depend on.
		/// </summary>
		public Transform CreateNewCardCell(CardData cardData)
		{

			Transform cc = GameObject.Instantiate(m_Cell_TempCard);
			cc.gameObject.SetActive(true);

			// @ 开始隐藏掉 if can make
			Transform canMake = cc.FindChild("canMake");
			if (canMake != null)
			{
				canMake.gameObject.SetActive(false);
			}

			Card card = null;
			if (m_CardsMap.Contains(cardData))
			{
				card = m_CardsMap[cardData] as Card;
				// Unity's overloaded equality makes a destroyed `GameObject` compare equal to
				// null. A card whose old cell was destroyed is therefore dropped from the cache
				// here and rebuilt below.
				if (card != null && card.GetGameObject() == null)
				{
					card = null;
					m_CardsMap.Remove(cardData);
				}
			}

			if (card == null)
			{
                card = new Card();
                card.m_CardData = cardData;
                //@ 多闪
                int flashCount = m_DeckUI.GetOwnCardCount(cardData.GetId(), EOwnCardType.Flash);
				// When the player owns any flash copy, the card is rendered with the flash flag on
				// its id, except in open-card viewing.
				if(flashCount > 0 && m_DeckUI.m_SubUIType != DeckUI.ESubUIType.ViewOpenCard)
				{
					card.m_CardId = CardData.AddCardIdFlag(cardData.GetId(), ECardIdFlag.Flash);
				}
				var go = CardRenderCreator.GetRenderInstance(card, cc.FindChild("card").transform, false, m_DeckUI.HasCard(cardData.GetId()));
                CardRender cr = new CardRender(card, go);
                cr.SetAllCardInfo();
                card.m_RenderObject = cr;
                m_CardsMap.Add(cardData, card);
			}

            // Reparenting moves the cached object, so a card object leaves any cell that held it
            // before.
            GameObject cardgo = card.GetGameObject();
            cardgo.transform.SetParent(cc.FindChild("card").transform, false);

            cardgo.transform.localPosition = new Vector3(0f, 0f, 0f);
            cardgo.transform.localScale = new Vector3(1f, 1f, 1f);
            cardgo.GetComponent<BoxCollider>().enabled = false;
            cardgo.SetActive(true);

            // @ 开始隐藏掉 if can make
            m_DeckUI.SetCanMakeCardEffect(card, false);

			UpdateCardNum_Inner(cc, cardData);

			cc.gameObject.AddComponent<DataComponent>().SetObject(cardData);
			Transform mouseTrans = cc.FindChild("Panel_MouseEvent");
			mouseTrans.gameObject.AddComponent<DataComponent>().SetObject(cardData);
			// The mouse handler gets a back-reference to this control so that it can call
			// `OnMouseUp_Card`.
			DeckBigCardEvent dce = Util.AddComponent<DeckBigCardEvent>(mouseTrans.gameObject);
            
			dce.m_DeckControl = this;

			dce.m_Obj = mouseTrans.gameObject;
			Transform _new = cc.FindChild("isnew");
			if (_new)
			{
				ushort _id = card.GetCardData().m_Id;
				// The "new" badge shows only for ids in the player's new-card set, and never in
				// match-offered scenes. Each id shown is queued for `InitPage` to report.
				if (Player.GetLocalPlayer().m_OwnCards.m_NewCards.Contains(_id) && !IsSystemOfferCards())
				{
					_new.gameObject.SetActive(true);
					m_OpenedNewCards.Add(_id);
				}
				else
				{
					_new.gameObject.SetActive(false);
				}
			}
			return cc;
		}

		
		/// <summary>
		/// Refreshes the count badges of every cell on the current page only. Every child is
		/// expected to carry a `DataComponent`.
		/// </summary>
		public void UpdateAllCardNum()
		{
			Transform cards = GetCurrentPanelCards();
			if (cards == null)
			{
				return;
			}

			for (int i = 0; i < cards.childCount; i++)
			{
				Transform cell = cards.GetChild(i);
				UpdateCardNum_Inner(cell, cell.GetComponent<DataComponent>().GetObject() as CardData);
			}
		}

		/// <summary>
		/// Turns off the can-make effect for each cached card on the current page.
		/// </summary>
		public void UpdateAllMakeEffect()
		{
			Transform cards = GetCurrentPanelCards();
			if (cards == null)
			{
				return;
			}

			for (int i = 0; i < cards.childCount; i++)
			{
				Transform cell = cards.GetChild(i);
				CardData cardData = cell.GetComponent<DataComponent>().GetObject() as CardData;

				Card card = GetCard(cardData);
				if (card != null)
				{
					m_DeckUI.SetCanMakeCardEffect(card, false);
				}
			}
		}

		/// <summary>
		/// Refreshes only the first cell on the current page whose data is the same `CardData`
		/// reference; nothing happens if the card is on another page.
		/// </summary>
		public void UpdateCardNum(CardData cardData)
		{
			Transform cards = GetCurrentPanelCards();
			if (cards == null)
			{
				return;
			}

			for (int i = 0; i < cards.childCount; i++)
			{
				Transform cell = cards.GetChild(i);
				if (cell.GetComponent<DataComponent>().GetObject() != cardData)
				{
					continue;
				}

				UpdateCardNum_Inner(cell, cardData);
				return;
			}

		}

		/// <summary>
		/// Match scenes supply their own card pool, so new-card badges and reporting are skipped
		/// there.
		/// </summary>
		public bool IsSystemOfferCards()
		{
			return m_DeckUI.m_SceneType == ESceneType.NowMatch ||
				m_DeckUI.m_SceneType == ESceneType.Now8Match;
		}

		/// <summary>
		/// Fills a cell's count, flash, deck-count, score and can-make badges. Recommended-deck
		/// viewing has its own layout and returns early. Every other mode picks the counts by scene
		/// first and then by sub-UI type.
		/// </summary>
		public void UpdateCardNum_Inner(Transform cell, CardData cardData)
		{
			
			if (m_DeckUI.m_SubUIType == DeckUI.ESubUIType.ViewRecommendDeck)
			{
				// 获取自己某个卡牌的张数
				int ownNum = Player.GetLocalPlayer().m_OwnCards.GetCardCount(cardData.GetId(), EOwnCardType.All);
				int needNum = m_DeckUI.GetCardCountOfCurDeck(cardData.GetId());

				// 显示卡
				cell.FindChild("Image_InDeckNum").gameObject.SetActive(false);
				cell.FindChild("Image_Total2").gameObject.SetActive(true);
				// 里面显示的数字
				var text_Total = cell.FindChild("Image_Total2/Text_Total").GetComponent<Text>();
				text_Total.text = ownNum + "/" + needNum;

				// 隐藏掉闪卡
				cell.FindChild("Image_flashbg").gameObject.SetActive(false);

				// For example, owning 1 of 3 needed copies shows "1/3" in red. Only such a
				// shortfall can reveal the can-make icon, and only if the card can be made.
				bool ison = ownNum >= needNum;
				// 设置颜色
				text_Total.color = ison? Color.green : Color.red;

				// 显示左上角合成图标
				Transform canMake = cell.FindChild("canMake");
				if(canMake != null)
				{
					canMake.gameObject.SetActive(false);
					if(!ison && m_DeckUI.CardCanbeMake( cardData))
					{
						canMake.gameObject.SetActive(true);
					}
				}
				cell.FindChild("score").gameObject.SetActive(false);
				return;
			


			}

			int num = 0;
			int flashNum = 0;
			if (m_DeckUI.m_SceneType == ESceneType.NowMatch)
			{
				// Match scenes count cards from the match deck and show the card's weight divided
				// by 10 with one decimal. For example, a weight of 73 shows "7.3".
				num = Player.m_LocalPlayer.m_NowMatchDeck.GetCardCountByCardId(cardData.GetId(), EOwnCardType.Normal);
				flashNum = Player.m_LocalPlayer.m_NowMatchDeck.GetCardCountByCardId(cardData.GetId(), EOwnCardType.Flash);

				cell.FindChild("score").gameObject.SetActive(true);
				cell.FindChild("score/Text").GetComponent<Text>().text = (cardData.m_NowDeckWeight/10f).ToString("f1");
			}
			else if (m_DeckUI.m_SceneType == ESceneType.Now8Match)
			{
				num = Player.m_LocalPlayer.m_Now8MatchDeck.GetCardCountByCardId(cardData.GetId(), EOwnCardType.Normal);
				flashNum = Player.m_LocalPlayer.m_Now8MatchDeck.GetCardCountByCardId(cardData.GetId(), EOwnCardType.Flash);

				cell.FindChild("score").gameObject.SetActive(true);
				cell.FindChild("score/Text").GetComponent<Text>().text = (cardData.m_NowDeckWeight / 10f).ToString("f1");
			}
			else
			{
				// 有限的是闪卡
				if (m_DeckUI.m_SubUIType == DeckUI.ESubUIType.ViewOpenCard)
				{
					num = OpenDeckUI.GetCardCount(cardData.GetId(), EOwnCardType.Normal);
					flashNum = OpenDeckUI.GetCardCount(cardData.GetId(), EOwnCardType.Flash);
				}
				else if (m_DeckUI.m_SubUIType == DeckUI.ESubUIType.PracticeDeck ||
					(m_DeckUI.m_SubUIType == DeckUI.ESubUIType.CheckDeck)
					)
				{
					// Splits the deck's need between flash copies, capped at 3, and normal copies.
					// For example, needing 3 while owning 1 flash gives 2 normal and 1 flash.
					// Needing 2 while owning 5 flash gives 0 normal and 2 flash.
					int hasOwnFlash = Player.m_LocalPlayer.m_OwnCards.GetCardCount(cardData.GetId(), EOwnCardType.Flash);

					int bigCardCanCopyNum = m_DeckUI.GetCardCountOfCurDeck(cardData.GetId());
					
					hasOwnFlash = hasOwnFlash > 3 ? 3 : hasOwnFlash;
					if (bigCardCanCopyNum > hasOwnFlash)
					{
						// 普通的张数
						num = bigCardCanCopyNum - hasOwnFlash;
						// 闪的张数
						flashNum = hasOwnFlash;
					}
					else
					{
						// 不用闪卡就可以
						num = 0;
						flashNum = bigCardCanCopyNum;
					}
				}
				else if (m_DeckUI.m_SubUIType == DeckUI.ESubUIType.DupAwardCard)
				{
					num = (int)UiUtil.GetAwardCardCount(cardData.GetId());
					flashNum = 0;
				}
				else if (m_DeckUI.m_SubUIType == DeckUI.ESubUIType.DeckAssist)
				{
					//==================================
					// @ 卡牌助手
					num = Player.GetLocalPlayer().m_DeckAssist.GetCardCount(cardData.GetId(), EOwnCardType.Normal);
					flashNum = Player.GetLocalPlayer().m_DeckAssist.GetCardCount(cardData.GetId(), EOwnCardType.Flash);
				}
				else
				{
					num = Player.GetLocalPlayer().m_OwnCards.GetCardCount(cardData.GetId(), EOwnCardType.Normal);
					flashNum = Player.GetLocalPlayer().m_OwnCards.GetCardCount(cardData.GetId(), EOwnCardType.Flash);
				}
				cell.FindChild("score").gameObject.SetActive(false);
			}

			// Score colour bands are grey below 60, teal from 60 to 79 and orange from 80 to 100.
			// Above 100 the text keeps its current colour. The colour is applied even when the
			// score is hidden.
			if (cardData.m_NowDeckWeight < 60)
			{
				cell.FindChild("score/Text").GetComponent<Text>().color = new Color(0.47f, 0.47f, 0.47f);
			}
			else if (cardData.m_NowDeckWeight < 80)
			{
				cell.FindChild("score/Text").GetComponent<Text>().color = new Color(0.0f, 0.5f, 0.65f);
			}
			else if (cardData.m_NowDeckWeight <= 100)
			{
				cell.FindChild("score/Text").GetComponent<Text>().color = new Color(1.0f, 0.42f, 0f);
			}

			// 显示常规数
			string content = (num < 100 ? num.ToString() : "99+");
			cell.FindChild("Image_Total2/Text_Total").GetComponent<Text>().text = content;

			// 设置是否显示闪卡
			cell.FindChild("Image_flashbg").gameObject.SetActive(flashNum > 0);
			// 设置闪卡张数
			if (flashNum > 0)
			{
				cell.FindChild("Image_flashbg/Text_FlashNum").GetComponent<Text>().text = "" + flashNum;
			}


			// 设置该选择当前卡组中张数
			int iToDeckCount = 0;
			if (m_DeckUI.m_SubUIType == DeckUI.ESubUIType.Deck ||
				m_DeckUI.m_SubUIType == DeckUI.ESubUIType.DeckAssist)
			{
				// 御灵卡组中选择了该卡之后，增加的张数
				iToDeckCount = m_DeckUI.GetSelectCardCountToDeck(cardData.GetId());
			}
			// 设置是否显示卡组中张数
			cell.FindChild("Image_InDeckNum").gameObject.SetActive(iToDeckCount > 0);
			if (iToDeckCount > 0)
			{
				// 里面显示的数字
				cell.FindChild("Image_InDeckNum/Text_InDeckNum").GetComponent<Text>().text = iToDeckCount.ToString();
			}


			// 试练中属性可合成的概率空卡显示可合成
			if (m_DeckUI.m_SubUIType == DeckUI.ESubUIType.DeckList && cardData.GetSetNo() == 3)
			{
				// This branch only switches the can-make icon on. The icon starts hidden from
				// `CreateNewCardCell` and is never switched off here.
				Transform canMake = cell.FindChild("canMake");
				if(canMake != null)
				{
					// 标识可以合成
					if (m_DeckUI.CardCanbeMake(cardData) )
					{
						canMake.gameObject.SetActive(true);
					}
				}
				
			}

		}

		/// <summary>
		/// Finds the cell on the current page by `CardData` reference, or returns null when the
		/// card is not shown there.
		/// </summary>
		public Transform GetCardCell(CardData cardData)
		{
			Transform cells = GetCurrentPanelCards();
			if (cells == null)
			{
				return null;
			}

			for (int i = 0; i < cells.childCount; i++)
			{
				Transform cell = cells.GetChild(i);
				if ((CardData)cell.GetComponent<DataComponent>().GetObject() != cardData)
				{
					continue;
				}
				return cell;
			}
			return null;
		}


		/// <summary>
		/// In the deck-editing modes, places the add/remove panel over the card's cell and stores
		/// the card on the panel for the add, remove and preview buttons. The card must be on the
		/// current page.
		/// </summary>
		public void OnClick_Card(CardData cardData)
		{
			if (m_DeckUI != null)
			{
				if (m_DeckUI.m_SubUIType == DeckUI.ESubUIType.Deck || 
					m_DeckUI.m_SubUIType == DeckUI.ESubUIType.DeckAssist)
				{
					Transform cardCell = GetCardCell(cardData);

					m_Panel_AddRemove.position = new Vector3(cardCell.transform.position.x, cardCell.transform.position.y, m_Panel_AddRemove.position.z);
					DataComponent dc = m_Panel_AddRemove.GetComponent<DataComponent>();
					if (dc == null)
					{
						dc = m_Panel_AddRemove.gameObject.AddComponent<DataComponent>();
					}

					dc.SetObject(cardData);
					m_DeckUI.ShowAddRemoveButton(true, false);
				}
			}
		}

		/// <summary>
		/// Wraps around: from page 0 with more than one page it goes to the last page, and a single
		/// page stays at 0. Passing `dir` -1 makes the auto-cycle layout add the new page at the
		/// top.
		/// </summary>
		public void OnClickPrevPage()
		{
			SoundPlayMgr.GetInstance().PlayEffect("Paging", ESoundPlayChannel.None);

			m_DeckUI.OnClick_EmptySpace(null);

			if (m_PageIndex > 0)
			{
				m_PageIndex--;
			}
			else if (m_PageIndex == 0 && m_PageCount > 1)
			{
				m_PageIndex = m_PageCount - 1;
			}

			GotoToPage(m_PageIndex,-1);
		}

		/// <summary>
		/// From the last page it wraps to page 0. Passing `dir` 1 adds the new page at the bottom.
		/// </summary>
		public void OnClickNextPage()
		{
			SoundPlayMgr.GetInstance().PlayEffect("Paging", ESoundPlayChannel.None);

			m_DeckUI.OnClick_EmptySpace(null);

			if (m_PageIndex + 1 < m_PageCount)
			{
				m_PageIndex++;
			}
			else if (m_PageIndex + 1 == m_PageCount && m_PageCount > 1)
			{
				m_PageIndex = 0;
			}


			GotoToPage(m_PageIndex,1);
		}



		/// <summary>
		/// Handles a release on a card cell. The release is ignored while the hero panel, the stat
		/// panel or the advanced filter is open, or while the pointer is inside the in-deck
		/// add/remove panel. If a preview is open, the release only closes it. Otherwise, deck
		/// editing shows the add/remove panel for the card, and other modes show the preview.
		/// </summary>
		public void OnMouseUp_Card(GameObject cell)
		{
			// 如果基地界面激活，则不触发
			if (m_DeckUI.m_HeroControl.m_Root != null &&
				m_DeckUI.m_HeroControl.m_Root.gameObject.activeInHierarchy)
			{
				return;
			}	
			if (m_DeckUI.m_Panel_StatInfo.gameObject.activeInHierarchy &&
				m_DeckUI.m_Panel_StatInfo.gameObject.activeSelf)
			{
				return;
			}	
			if (m_Panel_Adv.gameObject.activeInHierarchy &&
				m_Panel_Adv.gameObject.activeSelf)
			{
				return;
			}

			if (UiUtil.PointIsInRectTransform(m_DeckUI.GetBaseObject(), m_DeckUI.m_Panel_AddRemoveInDeck))
			{
				return;
			}


			CardData cardData = cell.GetComponent<DataComponent>().GetObject() as CardData;


			if (cardData == null)
			{
				return;
			}

			if (m_DeckUI != null && m_DeckUI.m_Panel_Preview.gameObject.activeInHierarchy)
			{
				m_DeckUI.HidePreviewCard();
				return;
			}
			else
			{
				if (m_DeckUI != null)
				{
					if (m_DeckUI.m_SubUIType == DeckUI.ESubUIType.Deck || 
							m_DeckUI.m_SubUIType == DeckUI.ESubUIType.DeckAssist)
					{
						m_Panel_AddRemove.position = new Vector3(cell.transform.position.x, cell.transform.position.y, m_Panel_AddRemove.position.z);
						DataComponent dc = m_Panel_AddRemove.GetComponent<DataComponent>();
						if (dc == null)
						{
							dc = m_Panel_AddRemove.gameObject.AddComponent<DataComponent>();
						}

						dc.SetObject(cardData);
						m_DeckUI.ShowAddRemoveButton(true, false);
					}
					else
					{
						// Card selection is blocked during the two guide types listed here.
						if (GuideMgr.GetInstance().m_CurCommonGuideType == 2048u ||
							GuideMgr.GetInstance().m_CurCommonGuideType == 33554432u)
						{
							// # after match 引导页面中，不许选择卡牌(getNewCard界面等同牌库界面)
							return;
						}
						{
							m_DeckUI.ShowAddRemoveButton(false, false);
							m_DeckUI.ShowPreviewCard(cardData, true);

						}

					}
				}

			}
			// Resets the press timer after a release that reached this point.
			m_MouseDownTime = 0f;

		}

		/// <summary>
		/// Reads the card stored on the add/remove panel by `OnClick_Card` or `OnMouseUp_Card` and
		/// queues adding it. This applies only in the two deck-editing modes.
		/// </summary>
		public void OnClick_Add()
		{
			CardData cardData = m_Panel_AddRemove.GetComponent<DataComponent>().GetObject() as CardData;
			if (cardData == null)
			{
				return;
			}

			// @ 响应
			if (m_DeckUI != null)
			{
				if (m_DeckUI.m_SubUIType == DeckUI.ESubUIType.Deck ||
						m_DeckUI.m_SubUIType == DeckUI.ESubUIType.DeckAssist)
				{
					m_DeckUI.DelayAddOrDelCardToDeck(cardData, true);
				}
			}
		}

		/// <summary>
		/// Same as `OnClick_Add`, but queues the removal of one copy.
		/// </summary>
		public void OnClick_Remove()
		{
			CardData cardData = m_Panel_AddRemove.GetComponent<DataComponent>().GetObject() as CardData;
			if (cardData == null)
			{
				return;
			}

			// @ 响应
			if (m_DeckUI != null)
			{
				if (m_DeckUI.m_SubUIType == DeckUI.ESubUIType.Deck ||
						m_DeckUI.m_SubUIType == DeckUI.ESubUIType.DeckAssist)
				{
					m_DeckUI.DelayAddOrDelCardToDeck(cardData, false);
				}
			}
		}

		/// <summary>
		/// Opens the preview for the card stored on the add/remove panel, in any sub-UI mode.
		/// </summary>
		public void OnClick_Preview()
		{
			CardData cardData = m_Panel_AddRemove.GetComponent<DataComponent>().GetObject() as CardData;
			if (cardData == null)
			{
				return;
			}

			// @ 响应
			if (m_DeckUI != null)
			{
				m_DeckUI.ShowPreviewCard(cardData, true);
			}
		}



        

		/// <summary>
		/// Static so that it can outlive this instance. Every second it looks up the current Deck
		/// UI by tag and updates that UI's own `CardBookControl`. It stops once the Deck UI is no
		/// longer found.
		/// </summary>
		public static IEnumerator RefreshCountTime()
		{
			while (true)
			{
				yield return new WaitForSeconds(1);

				DeckUI inst = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Deck) as DeckUI;
				// 如果当前不是卡练则停止
				if (inst == null)
				{
					yield break;
				}

				inst.m_CardBookControl.RefreshCountTime_Inner();
			}
		}

		/// <summary>
		/// Hides the countdown unless the local player is seated at a desk in a match room. While
		/// the desk is in `Decking` status, it shows the remaining minutes and seconds.
		/// </summary>
		void RefreshCountTime_Inner()
		{
			bool isVisible = false;
			MatchRoom room = Player.GetLocalPlayer().m_MatchRoom;
			if (room == null)
			{
				m_Text_CountTime.gameObject.SetActive(isVisible);
				return;
			}
			int playerNo = room.GetPlayerNo(Player.GetLocalPlayer().m_EntityId);
			if (playerNo < 0)
			{
				m_Text_CountTime.gameObject.SetActive(isVisible);
				return;
			}
			DeskPlayerInfo deskPlayer = room.m_Players[playerNo];
			if (deskPlayer.m_DeskInfo == null)
			{
				m_Text_CountTime.gameObject.SetActive(isVisible);
				return;
			}
			DeskInfo deskInfo = deskPlayer.m_DeskInfo;
			int playerIndex = deskInfo.GetPlayerIndexOfDeskByPlayerNo(deskPlayer.m_PlayerNo);
			if (playerIndex < 0)
			{
				m_Text_CountTime.gameObject.SetActive(isVisible);
				return;
			}

			if (deskInfo.m_Status == EDeskStatus.Decking)
			{
				// 剩余时间
				float nowTime = Time.realtimeSinceStartup;

				int leftSec = 0;
				// The end time is compared against `Time.realtimeSinceStartup`, so it lives on
				// that clock. An end time of 0, or one already passed, shows "00:00".
				if (deskInfo.m_DeckEndTime > 0 &&
					nowTime <= deskInfo.m_DeckEndTime)
				{
					leftSec = (int)(deskInfo.m_DeckEndTime - nowTime);
				}
				
				isVisible = true;
				// The seconds are truncated first. For example, 125.7 s gives 125, which shows as
				// "02:05".
				string content = string.Format("{0:D2}:{1:D2}", (leftSec / 60), (leftSec % 60));
				m_Text_CountTime.gameObject.GetComponent<Text>().text = content;

				
			}

			m_Text_CountTime.gameObject.SetActive(isVisible);
		}
		



	}
}
