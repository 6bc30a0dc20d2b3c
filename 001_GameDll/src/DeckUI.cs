using GamePlugin;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GameDll
{
	public partial class DeckUI : UiBase
	{
		/// <summary>
		/// Gives the outer object, bypassing the Root lookup done by GetObject.
		/// </summary>
		public GameObject GetBaseObject()
		{
			return base.GetObject();
		}
		/// <summary>
		/// 为了方便查找子物体，修改了控件层级，在Root和父物体间加了Root。
		/// Root用于存放UI资源上挂载的组件。
		/// </summary>
		public GameObject GetObject()
		{
			GameObject uiObj = base.GetObject();
			if (uiObj == null)
			{
				return null;
			}
			Transform rootTrans = uiObj.transform.FindChild("Root");
			if (rootTrans == null)
			{
				return uiObj;
			}

			return rootTrans.gameObject;
		}

		public static DeckUI GetInstance()
		{
			return UiMgr.GetInstance().GetUiByTag(EUiTag.Deck) as DeckUI;
		}

		//注册所有新手引导会使用到的UI界面节点,必须要写成静态的否则如果UI隐藏
		//了，再重新打开UI，注册的微视图节点会失效(正常的UI状态是永远不会隐
		//藏的，所以要写成静态的)
		public static Transform GetShuxingForm()
		{
			if (GetInstance() != null && GetInstance().m_ShuxingTorm != null)
			{
				return GetInstance().m_ShuxingTorm;
			}
			return null;
		}
		public static Transform GetLeftForm()
		{
			if (GetInstance() != null && GetInstance().m_GoldTorm != null)
			{
				return GetInstance().m_GoldTorm;
			}
			return null;
		}

		public static Transform GetRightSedForm()
		{
			if (GetInstance() != null && GetInstance().GetObject() != null)
			{
				return GetInstance().GetObject().transform.Find("GuideNode/rightSed");
			}
			return null;
		}

		public static Transform GetLeftSamllForm()
		{
			if (GetInstance() != null && GetInstance().m_GoldTorm != null)
			{
				return GetInstance().m_GoldTorm;
			}
			return null;
		}

		public static Transform GetRightForm()
		{
			if (GetInstance() != null && GetInstance().GetObject() != null)
			{
				return GetInstance().GetObject().transform.Find("GuideNode/right");
			}
			return null;
		}
		public static Transform GetCloseForm()
		{
			if (GetInstance() != null && GetInstance().GetObject() != null)
			{
				return GetInstance().GetObject().transform.Find("Button_Back");
			}
			return null;
		}
		public static Transform GetSaveForm()
		{
			if (GetInstance() != null && GetInstance().GetObject() != null)
			{
				return GetInstance().GetObject().transform.Find("Panel_Deck/Button_Save");
			}
			return null;
		}
		public static Transform GetUpForm()
		{
			if (GetInstance() != null && GetInstance().GetObject() != null)
			{
				return GetInstance().GetObject().transform.Find("GuideNode/up");
			}
			return null;
		}

#if DUPLICATE_DECLARATION // the ESubUIType of DeckUI.RecommendAndBatch.cs is the one built
		//用于表示当前牌组界面的状态
		public enum ESubUIType
		{
			DeckList,//牌组列表
			Book,//所有卡牌
			Hero,//英雄
			Deck,//牌组
		};
#endif

		public DeckUI()
		{
			m_CardBookControl = new CardBookControl();
			m_HeroControl = new HeroControl();
			// One list per slot of m_CardWithNums, which is declared with length 2.
			for (int i = 0; i < 2; i++)
			{
				m_CardWithNums[i] = new List<CardWithNum>();
			}
			m_CardMoveTime = new Dictionary<string, float>();
		}

		/// <summary>
		/// Deck takes precedence over the default list view when a deck is passed, and any explicit
		/// non-DeckList sub-UI in the argument overrides both. Example: m_Deck set and m_SubUIType
		/// Hero gives Hero; m_Deck set and DeckList gives Deck.
		/// </summary>
		public static DeckUI Create(EUiTag tag, UiOpenOptionAndStyle style)
		{
			DeckUI ui = new DeckUI();
			CreateArg arg = style.m_CreateArg as CreateArg;
			ui.m_SceneType = arg.m_SceneType;
			ui.m_Deck = arg.m_Deck;
			if (ui.m_Deck != null)
			{
				ui.m_SubUIType = ESubUIType.Deck;
			}
			if (arg.m_SubUIType != ESubUIType.DeckList)
			{
				ui.m_SubUIType = arg.m_SubUIType;
			}
			ui.m_CreateArg = arg;
			return ui;
		}

		public CardBookControl m_CardBookControl;
		public HeroControl m_HeroControl;

		public CreateArg m_CreateArg;
		public ESceneType m_SceneType;

		public List<CardWithNum>[] m_CardWithNums = new List<CardWithNum>[2];
		public ESubUIType m_SubUIType = ESubUIType.DeckList;
		public bool m_StayInWhenSubUiBack = true;

		public Deck m_Deck;
		public string m_DeckName;//记录当前编辑的牌组名字

		public CardData m_HeroCard;
		public int m_TabIndex;


		public CardData m_DelayPreviewCard;
		private IEnumerator m_DelayPreviewCardCoroutine;

		public Transform m_Panel_CardBook;
		public Transform m_Panel_DeckList;
		public Transform m_Scroll_DeckList;

		public Transform m_Panel_Deck;
		public Transform m_Panel_Hero;
		public Transform m_Scroll_Deck;

		public Transform m_Panel_OpenCardInfo;
		public Transform m_Panel_PracticeInfo;
		public Transform m_Panel_DupAwardInfo;
		public Transform m_Panel_Tabs;

		public Transform m_Text_HeroName;
		public Transform m_Button_Hero;
		public Transform m_Button_HeroPos;

		public Transform m_Panel_AddRemoveInDeck;
		public Transform m_Panel_Preview;
		public Transform m_Panel_LibraryInfo;
		public Transform m_Panel_StatInfo;
		public Transform m_Panel_Build;
		public Transform m_Panel_BatchBreak;

		public Transform m_GoldTorm;
		public Transform m_ShuxingTorm;
		public Transform m_RightSedTorm;

		private Transform m_TitleTrans;
		private Transform m_CardTouchEvtMask;

		private Toggle[] m_Toggle_SortType = new Toggle[3];

		public void ActiveCardTouchEvtMask(bool enable)
		{
			if (m_CardTouchEvtMask != null)
			{
				m_CardTouchEvtMask.gameObject.SetActive(enable);
			}
		}

		/// <summary>
		/// Wraps both callbacks so the card touch mask is raised while the box is open and lowered
		/// after either button, keeping clicks from reaching cards underneath. The caller's
		/// delegates still run first with the original callback argument.
		/// </summary>
		public void ShowMessageBoxWithTouchBlock(MessageBoxArg arg)
		{
			// The close button is hidden because closing that way would skip both wrapped
			// delegates and leave the touch mask active.
			arg.m_ShowCloseButton = false;

			this.ActiveCardTouchEvtMask(true);

			UnityActionParameter ok_delegate = arg.m_OkDelegate;
			UnityActionParameter cancel_delegate = arg.m_CancelDelegate;
			arg.m_OkDelegate = (object go) =>
			{
				if (ok_delegate != null)
				{
					ok_delegate(arg.m_CallbackArg);
				}

				this.ActiveCardTouchEvtMask(false);
			};
			arg.m_CancelDelegate = (object go) =>
			{
				if (cancel_delegate != null)
				{
					cancel_delegate(arg.m_CallbackArg);
				}

				this.ActiveCardTouchEvtMask(false);
			};
			MessageBox.Show(arg);
		}


		private Transform m_Root;
		public override void Init()
		{
			GameObject uiObj = this.GetObject();
			// m_Root is the outer object, not the inner Root returned by GetObject, so reparenting
			// moves the whole UI.
			m_Root = base.GetObject().transform;
			if (m_OptionAndStyle.m_ParentNode != null)
			{
				m_Root.localPosition = new Vector3(0, 0, 0);
				m_Root.localScale = new Vector3(1, 1, 1);
				m_Root.SetParent(m_OptionAndStyle.m_ParentNode, false);
			}
			uiObj.AddComponent<GamePlugin.MyMonoBehaviour>();

			m_Panel_CardBook = uiObj.transform.FindChild("Panel_CardBook");
			m_Panel_DeckList = uiObj.transform.FindChild("Panel_DeckList");
			m_Scroll_DeckList = m_Panel_DeckList.FindChild("Scroll_DeckList");
			m_Panel_Hero = uiObj.transform.FindChild("Panel_Hero");
			m_Text_HeroName = m_Panel_Hero.FindChild("Text_HeroName");
			m_Button_Hero = m_Panel_Hero.FindChild("Button_Hero");
			m_Button_HeroPos = m_Panel_Hero.FindChild("Button_HeroPos");

			m_CardTouchEvtMask = uiObj.transform.FindChild("CardTouchEvtMask");
			ActiveCardTouchEvtMask(false);

			m_Panel_Deck = uiObj.transform.FindChild("Panel_Deck");
			m_Scroll_Deck = m_Panel_Deck.FindChild("Scroll_Deck");
			m_Scroll_Deck = m_Panel_Deck.FindChild("Scroll_Deck");
			m_Panel_Tabs = m_Panel_Deck.FindChild("Panel_Tabs");

			m_Panel_AddRemoveInDeck = m_Panel_Deck.FindChild("Panel_AddRemoveInDeck");

			m_Panel_OpenCardInfo = uiObj.transform.FindChild("Panel_OpenCardInfo");
			m_Panel_PracticeInfo = uiObj.transform.FindChild("Panel_PracticeInfo");
			m_Panel_DupAwardInfo = uiObj.transform.FindChild("Panel_DupAwardInfo");
			m_Panel_Preview = uiObj.transform.FindChild("Panel_Preview");
			m_Panel_Tabs.gameObject.SetActive(false);
			m_Panel_LibraryInfo = uiObj.transform.FindChild("Panel_LibraryInfo");
			m_Panel_StatInfo = uiObj.transform.FindChild("Panel_StatInfo");
			m_Panel_Build = uiObj.transform.FindChild("Panel_Build");
			m_Panel_BatchBreak = uiObj.transform.FindChild("Panel_BatchBreak");

			m_TitleTrans = m_Panel_CardBook.FindChild("Panel_CardFilter/Text");

			m_CardBookControl.Init(this, m_Panel_CardBook);
			m_HeroControl.Init(this);

			ShowAddRemoveButton(false, false);

			UiUtil.BtnAddOnClickListener(uiObj.transform, "Button_Back", OnBack, true, true);
			UiUtil.BtnAddOnClickListener(uiObj.transform, "Button_Finish", OnFinish, true, true);
			UiUtil.BtnAddOnClickListener(m_Panel_Hero, "Button_Hero", OnClickHero, true, true);
			UiUtil.BtnAddOnClickListener(m_Panel_Deck, "Button_Stat", OnClickStat, true, true);
			UiUtil.BtnAddOnClickListener(m_Panel_Deck, "Button_Save", OnSaveDeck, true, true);

			UiUtil.BtnAddOnClickListener(m_Panel_Deck, "Button_Empty", () =>
			{
				MessageBoxArg arg = new MessageBoxArg(null, "清空牌组", "确定要清空牌组吗?", "确定", OnClick_ClearDeck, "取消");
				arg.m_IsClickAnywhereToClose = false;
				ShowMessageBoxWithTouchBlock(arg);

			}, true, true);

			UiUtil.BtnAddOnClickListener(m_Panel_Deck, "Button_Capacity", OnAIAutoDeck, true, true);
			UiUtil.BtnAddOnClickListener(m_Panel_DeckList, "Btn_Recommend", OnClick_RecommendUI, true, true);
			UiUtil.BtnAddOnClickListener(m_Panel_DeckList, "Btn_Break", OnClick_GotoBreakUI, true, true);
			UiUtil.BtnAddOnClickListener(m_Panel_BatchBreak, "Btn_StartBreak", OnClick_StartBatchBreak, true, true);
			UiUtil.BtnAddOnClickListener(m_Panel_DeckList, "Btn_Build", OnClick_GotoBuildUI, true, true);
			UiUtil.BtnAddOnClickListener(m_Panel_PracticeInfo, "Btn_TryDeck", OnClick_TryDeck, true, true);
			UiUtil.BtnAddOnClickListener(m_Panel_PracticeInfo, "Btn_SaveDeck", OnClick_SaveRecommendDeck, true, true);
			Transform help = uiObj.transform.FindChild("Help");
			if (help != null)
			{
				UiUtil.BtnAddOnClickListener(help.gameObject, () =>
				{
					UiMgr.GetInstance().OpenUi(EUiTag.Help, UiOpenOptionAndStyle.OPEN_FULL_SCENE_WITH_ARG(EHelpOpenTag.EOpenDeck, ELayerTag.UnTaged), null);
				}, true, true);
			}

			// A saved value of 1 means checked; any other value, including an unsaved one, leaves
			// the toggle off.
			int nSaveHideFull = Util.GetSaveIndex("BuildUI_HideFull");
			Toggle toggle_HideFull = m_Panel_Build.FindChild("Toggle_HideFull").GetComponent<Toggle>();
			toggle_HideFull.onValueChanged.RemoveAllListeners();
			toggle_HideFull.isOn = (nSaveHideFull == 1);
			toggle_HideFull.onValueChanged.AddListener((bool isChecked) =>
			{
				OnClick_BuildHideFull(isChecked);
			});

			int nSaveOnlyFullSpaceFlashFirst = Util.GetSaveIndex("BreakUI_OnlyFullFlash");
			Toggle toggle_OnlyNormalFlash = m_Panel_BatchBreak.FindChild("Toggle_OnlyFullFlash").GetComponent<Toggle>();
			toggle_OnlyNormalFlash.onValueChanged.RemoveAllListeners();
			toggle_OnlyNormalFlash.isOn = (nSaveOnlyFullSpaceFlashFirst == 1);
			toggle_OnlyNormalFlash.onValueChanged.AddListener((bool isChecked) =>
			{
				OnClick_SwitchNormalFlashFirst(isChecked);
			});

			// The three rarity toggles are named Toggle_1 to Toggle_3 and all start checked; each
			// closure captures its own toggle since the variable is declared inside the loop.
			for (int i = 1; i <= 3; i++)
			{
				Toggle toggle_Rarity = m_Panel_BatchBreak.FindChild("Toggle_" + i).GetComponent<Toggle>();
				toggle_Rarity.onValueChanged.RemoveAllListeners();
				toggle_Rarity.isOn = true;
				toggle_Rarity.onValueChanged.AddListener((bool isChecked) =>
				{
					OnClick_SwitchBreakRarity(toggle_Rarity, isChecked);
				});
			}

			UiUtil.BtnAddOnClickListener(m_Panel_AddRemoveInDeck, "Button_Add", OnClick_AddInDeck);
			UiUtil.BtnAddOnClickListener(m_Panel_AddRemoveInDeck, "Button_Remove", OnClick_RemoveInDeck);
			UiUtil.BtnAddOnClickListener(m_Panel_AddRemoveInDeck, "Button_Preview", OnClick_Preview);
			UiUtil.BtnAddOnClickListener(m_Panel_Preview, "Button_Close", () => { HidePreviewCard(); });

			UiUtil.BtnAddOnClickListener(m_Panel_Preview, "Panel_Build/Button_CloseBuild", () => { HidePreviewCard(); });
			UiUtil.BtnAddOnClickListener(m_Panel_Preview, "Panel_Build/createFlashCard/Button_BuildFlash", OnClick_BuildFlash);
			UiUtil.BtnAddOnClickListener(m_Panel_Preview, "Panel_Build/createNormalCard/Button_BuildNormal", OnClick_BuildNormal);

			UiUtil.BtnAddOnClickListener(m_Panel_Preview, "Panel_Build/createFlashCard/break/Button_BreakFlash", OnClick_BreakFlash);
			UiUtil.BtnAddOnClickListener(m_Panel_Preview, "Panel_Build/createNormalCard/break/Button_BreakNormal", OnClick_BreakNormal);
			UiUtil.BtnAddOnClickListener(m_Panel_Preview, "Panel_Build/createFlashCard/hecheng/Button_HechengFlash", OnClick_HechengFlash);

			UiUtil.BtnAddOnClickListener(m_Panel_Preview, "Panel_Build/Button_CardDesc", OnClick_CardDesc);
			UiUtil.BtnAddOnClickListener(m_Panel_Preview, "cardDesc/Close", OnClick_CloseCardDesc);
			UiUtil.BtnAddOnClickListener(m_Panel_Preview, "cardDesc/Back_Close", OnClick_CloseCardDesc);

			UiUtil.BtnAddOnClickListener(m_Panel_LibraryInfo, "Btn_CloseInfo", OnClick_CloseInfo);
			UiUtil.BtnAddOnClickListener(m_Panel_StatInfo, "Button_CloseStat", OnClick_CloseStat);
			UiUtil.BtnAddOnClickListener(m_Panel_StatInfo, "Panel_Function/Button_PlayWithNpc", OnButton_PlayWithNpc);
			UiUtil.BtnAddOnClickListener(m_Panel_StatInfo, "Panel_Function/Button_DeckInfor", OnButton_DeckInfor);
			// 今日一战或者快速PK
			if (this.m_SceneType == ESceneType.NowMatch || this.m_SceneType == ESceneType.Now8Match)
			{
				UiUtil.BtnAddOnClickListener(m_Panel_StatInfo, "Panel_Function/Button_LibraryInfo", OnButton_ShowLibraryInfo);
				if (this.m_SceneType == ESceneType.Now8Match)
				{
					Util.SafeDestroyObject(m_Panel_StatInfo.FindChild("Panel_Function/Button_PlayWithNpc").gameObject);
				}
			}
			else
			{
				Util.SafeDestroyObject(m_Panel_StatInfo.FindChild("Panel_Function/Button_LibraryInfo").gameObject);
			}

			EventTriggerListener.Get(uiObj.transform.FindChild("bg").gameObject).onDown = OnClick_EmptySpace;
			EventTriggerListener.Get(m_Scroll_Deck.gameObject).onUp = OnClick_ScrollDeck;
			EventTriggerListener.Get(m_Scroll_DeckList.gameObject).onDown = OnClick_EmptySpace;

			// A stored value of zero or below means nothing was saved yet, so sorting by the first
			// type is the default.
			int nSaveSortType = Util.GetSaveIndex("DeckSortType");
			if (nSaveSortType <= 0)
			{
				nSaveSortType = 1;
			}
			s_SortType = (ESortType)nSaveSortType;
			// Listeners are removed before isOn is set so restoring the saved sort type does not
			// fire OnSortTypeChanged during Init.
			for (int i = 0; i < 3; i++)
			{
				m_Toggle_SortType[i] = m_Panel_StatInfo.FindChild("Panel_Sort/Toggle_" + (i + 1)).GetComponent<Toggle>();
				m_Toggle_SortType[i].onValueChanged.RemoveAllListeners();
			}
			m_Toggle_SortType[0].isOn = (s_SortType == ESortType.CardLvl);
			m_Toggle_SortType[1].isOn = (s_SortType == ESortType.CardColor);
			m_Toggle_SortType[2].isOn = (s_SortType == ESortType.CardType);
			// Only the toggle turning on triggers a re-sort; the one turning off in the same group
			// is ignored to avoid sorting twice.
			for (int i = 0; i < 3; i++)
			{
				m_Toggle_SortType[i].onValueChanged.AddListener((bool isChecked) =>
				{
					if (isChecked)
					{
						OnSortTypeChanged();
					}
				});
			}

			// In the two quick-match scenes the deck passed in the create argument is discarded
			// and replaced by the local player's match deck, so these scenes always open on the
			// deck editor regardless of the argument.
			if (this.m_SceneType == ESceneType.NowMatch || this.m_SceneType == ESceneType.Now8Match)
			{
				m_SubUIType = DeckUI.ESubUIType.Deck;
				m_Deck = null;
				if (this.m_SceneType == ESceneType.NowMatch)
				{
					m_Deck = Player.m_LocalPlayer.m_NowMatchDeck.m_Deck;
				}
				else if (this.m_SceneType == ESceneType.Now8Match)
				{
					m_Deck = Player.m_LocalPlayer.m_Now8MatchDeck.m_Deck;
				}

				if (this.m_SceneType == ESceneType.Now8Match)
				{
					m_Panel_Tabs.gameObject.SetActive(true);
				}
			}


			if (!m_NoOpenAnim)
			{
				UiUtil.SetChildrenFadeIn(this.GetObject(), 0.4f);
			}

			// UpdateUI, the search and the page setup run 0.3 seconds after Init, after the 0.4
			// second fade has started; anything that must exist before the first refresh has to be
			// set up above this call, not inside it.
			Util.DelayCall(0.3f, this.GetObject(), () =>
			{
				UpdateUI();

				if (m_CreateArg.m_ShowLingshiTips)
				{
					m_CardBookControl.OnSetOwnType(EOwnType.Own);

					MessageBoxArg ms = new MessageBoxArg("tip", Util.GetString("Prompt"), Util.GetString("BuyLingshiTip_0"), "", null, "", null);
					ms.m_ShowCloseButton = false;
					ms.m_IsClickAnywhereToClose = true;
					this.ShowMessageBoxWithTouchBlock(ms);
				}

				m_CardBookControl.DoSearch();
				m_CardBookControl.InitPages();

				ShowLibraryInfo(m_CreateArg.m_ShowLibraryInfo);

				if (!this.GetObject().activeInHierarchy)
				{
					LogUtil.LogError("DeckUI.cs - Init GetObject().activeInHierarchy == false ");
				}

				// The auto-save coroutine is bound to the UI object, so it only runs while that
				// object is active; the error log above reports the case where it is not.
				Util.StartCoroutineEx(this.GetObject(), AutoSaveDeckToLocalFile());

				if (m_CreateArg.m_ActivePreviewCard > 0)
				{
					CardData cd = CardDataMgr.GetInstance().GetCardData(m_CreateArg.m_ActivePreviewCard);
					ShowPreviewCard(cd, true);
				}

			});


			// Looks at the canvas root, not the preview panel itself, and adds a CanvasGroup only
			// if there is none.
			if (m_Panel_Preview.root.GetComponent<CanvasGroup>() == null)
			{
				m_Panel_Preview.root.gameObject.AddComponent<CanvasGroup>();
			}

			Toggle toggle_Card = m_Panel_Preview.FindChild("Panel_Build/ToggleGroup/Toggle_Normal").GetComponent<Toggle>();
			if (toggle_Card)
			{
				toggle_Card.onValueChanged.RemoveAllListeners();
				toggle_Card.onValueChanged.AddListener((bool isChecked) =>
				{
					OnClick_BuildCardToggle(isChecked);
				});
			}

			// The red point stays visible until the recommend button has been clicked once and a
			// value is saved under this key.
			if (Util.GetSaveIndex("Click_DeckUIRecommend") == -1)
			{
				m_Panel_DeckList.Find("Btn_Recommend/point").gameObject.SetActive(true);
			}
			else
			{
				m_Panel_DeckList.Find("Btn_Recommend/point").gameObject.SetActive(false);
			}
		}



		public Dictionary<string, float> m_CardMoveTime;
		float m_LastModifyTime;
		const float m_DelayMoveCardTime = 0.2f;

		bool m_IsModify;

		ESubUIType m_PreBatchUIType;
		Deck m_PreBatchDeck;
		Coroutine m_AnimOpenAllingCoroutine;

		public ushort GetCardCountOfCurDeck(ushort cardId)
		{
			// The deck keeps base card ids, so a variant id is counted under its base card.
			ushort baseCardId = CardData.GetBaseCardId(cardId);
			if (m_Deck.m_MainCards.ContainsKey(baseCardId))
			{
				return (ushort)m_Deck.m_MainCards[baseCardId];
			}
			return 0;
		}

		/// <summary>
		/// Lists the current deck's distinct cards sorted by level; ids without card data are
		/// skipped, and counts are not included.
		/// </summary>
		public List<CardData> GetSearchResultOfCurDeck()
		{
			List<CardData> result = new List<CardData>();

			foreach (ushort cardId in m_Deck.m_MainCards.Keys)
			{
				CardData cd = CardDataMgr.GetInstance().GetCardData(cardId);
				if (cd != null)
				{
					result.Add(cd);
				}
			}

			result.Sort(CardSearch.SortByCardLvl);

			return result;
		}



		Card m_PreCard;
	};
}
