/*
 * Drives a hero-picking panel for a deck editor. DeckUI hands itself over through Init, then
 * OpenUI records the pre-selected hero and a color count and opens the HeroSelectUi screen, whose
 * root arrives through OnInitRoot. Five color tabs each stand for a level, and switching tabs
 * rebuilds the scrolling grid of hero cells for that level, filtered by scene type. Each cell's
 * select and unlock buttons reflect whether the hero is open, can be unlocked, or is blocked by
 * the deck's already-selected color count. Closing and saving both validate the deck name and pass
 * the chosen hero and name back to DeckUI.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GamePlugin;

namespace GameDll
{
	public class HeroControl
	{
		/// <summary>
		/// Must run before OnInitRoot, because OpenUIWithData and the cell logic read m_DeckUI.
		/// </summary>
		public void Init(DeckUI deckUI)
		{
			this.m_DeckUI = deckUI;
		}

		public void OnInitRoot(Transform root)
		{
			// Root setup runs once; a second call returns without refreshing tabs or the list.
			if (this.m_Root != null)
			{
				return;
			}
			this.m_Root = root;
			this.m_Scroll_Hero = this.m_Root.FindChild("Scroll_Hero");
			this.m_Cell_Hero = this.m_Root.FindChild("Cell_Hero");
			this.m_Input_DeckName = this.m_Root.FindChild("InputField_DeckName").GetComponent<InputField>();
			this.m_Jieshao = this.m_Root.FindChild("jieshao");
			// The five tabs are found by the paths Color_1 to Color_5 and reset with their
			// listeners cleared; OpenUIWithData wires the usable ones afterwards.
			for (int i = 0; i < 5; i++)
			{
				this.m_TabButtons[i] = this.m_Root.FindChild("Color_Group/Color_" + (i + 1)).gameObject.GetComponent<Toggle>();
				this.m_TabButtons[i].onValueChanged.RemoveAllListeners();
				this.m_TabButtons[i].isOn = false;
				UiUtil.ToggleTextUpdate(this.m_TabButtons[i], null, false);
			}
			UiUtil.BtnAddOnClickListener(this.m_Root, "Btn_Close", new OnClickHandler(this.OnClose), true, true);
			UiUtil.BtnAddOnClickListener(this.m_Root, "Button_OK", new OnClickHandler(this.OnSave), true, true);
			UiUtil.BtnAddOnClickListener(this.m_Jieshao, "Close", new OnClickHandler(this.OnCloseJieshao), true, true);
			// Populating here depends on m_ColorCount, so OpenUI must have set it first.
			this.OpenUIWithData();
		}

		/// <summary>
		/// A given hero's level overrides colorCount, and zero or negative values become 1. For
		/// example, no hero and colorCount 0 give m_ColorCount 1, which later selects the first
		/// tab.
		/// </summary>
		public void OpenUI(CardData selectedHero, int colorCount)
		{
			this.m_SelectedHero = selectedHero;
			if (this.m_SelectedHero != null)
			{
				colorCount = this.m_SelectedHero.m_Level.m_Value;
			}
			if (colorCount <= 0)
			{
				colorCount = 1;
			}
			this.m_ColorCount = colorCount;
			// The opened HeroSelectUi is then given this instance through its m_HeroControl field.
			UiMgr.GetInstance().OpenUi(EUiTag.HeroSelectUi, UiOpenOptionAndStyle.OPEN_FULL_SCENE_WITH_ARG(null, ELayerTag.UnTaged), null, null);
			(UiMgr.GetInstance().GetUiByTag(EUiTag.HeroSelectUi) as HeroSelectUi).m_HeroControl = this;
		}

		public void OpenUIWithData()
		{
			this.m_Root.gameObject.SetActive(true);
			this.m_Input_DeckName.text = ((this.m_DeckUI.m_DeckName == null) ? "" : this.m_DeckUI.m_DeckName);
			// In NowMatch and Now8Match scenes all five tabs are usable; elsewhere the count comes
			// from the local player's deck-assist or hero-open data, depending on the sub-UI type.
			int openCount = 5;
			if (this.m_DeckUI != null && this.m_DeckUI.m_SceneType != ESceneType.NowMatch && this.m_DeckUI.m_SceneType != ESceneType.Now8Match)
			{
				if (this.m_DeckUI != null && this.m_DeckUI.m_SubUIType == DeckUI.ESubUIType.DeckAssist)
				{
					openCount = Player.GetLocalPlayer().m_DeckAssist.GetMaxColorCountHasOpen();
				}
				else
				{
					openCount = Player.GetLocalPlayer().m_HeroOpen.GetMaxColorCountHasOpen();
				}
			}
			for (int j = 0; j < openCount; j++)
			{
				Toggle toggle = this.m_TabButtons[j];
				toggle.gameObject.SetActive(true);
				toggle.onValueChanged.RemoveAllListeners();
				toggle.isOn = false;
				// Copying j gives each listener its own tab number, since a for-loop variable is
				// shared by all closures that capture it.
				int index = j;
				toggle.onValueChanged.AddListener(delegate(bool isChecked)
				{
					this.OnTabClick(index, isChecked);
					UiUtil.ToggleTextUpdate(toggle, null, true);
				});
				UiUtil.ToggleTextUpdate(toggle, null, false);
			}
			// Tabs beyond openCount stay visible but are non-interactive and grayed.
			for (int k = openCount; k < 5; k++)
			{
				this.m_TabButtons[k].gameObject.SetActive(true);
				this.m_TabButtons[k].isOn = false;
				this.m_TabButtons[k].interactable = false;
				UiUtil.SetImageGrayStyle(this.m_TabButtons[k].transform.FindChild("Background").gameObject, true, false);
				UiUtil.ToggleTextUpdate(this.m_TabButtons[k], null, true);
			}
			// m_ColorCount is 1-based. For example, m_ColorCount 4 with openCount 2 gives 3,
			// clamped to 1, the second tab.
			int selectedIndex = this.m_ColorCount - 1;
			if (selectedIndex >= openCount)
			{
				selectedIndex = openCount - 1;
			}
			// Switching the tab on fires its listener, which builds the list through OnTabClick.
			// If the tab was already on, no event fires, so the list is built directly.
			if (!this.m_TabButtons[selectedIndex].isOn)
			{
				this.m_TabButtons[selectedIndex].isOn = true;
				UiUtil.ToggleTextUpdate(this.m_TabButtons[selectedIndex], null, true);
			}
			else
			{
				this.InitHeroList(selectedIndex + 1);
			}
			// The deck-name input and its label are hidden in the two match scene types.
			this.m_Input_DeckName.gameObject.SetActive(this.m_DeckUI.m_SceneType != ESceneType.NowMatch && this.m_DeckUI.m_SceneType != ESceneType.Now8Match);
			this.m_Root.FindChild("Text_DeckName").gameObject.SetActive(this.m_DeckUI.m_SceneType != ESceneType.NowMatch && this.m_DeckUI.m_SceneType != ESceneType.Now8Match);
		}

		public void OnTabClick(int index, bool isChecked)
		{
			// Skips the off event a toggle raises when another tab takes over, so the list is
			// rebuilt once per switch.
			if (!isChecked)
			{
				return;
			}
			SoundPlayMgr.GetInstance().PlayEffect("ClickBox", ESoundPlayChannel.None);
			this.InitHeroList(index + 1);
		}

		/// <summary>
		/// colorCount is the 1-based tab number. Old cells are destroyed first, so the grid holds
		/// only this level's heroes.
		/// </summary>
		private void InitHeroList(int colorCount)
		{
			Transform p_GridTrans = this.m_Scroll_Hero.FindChild("GridContent");
			Util.SafeDestroyObjectChildren(p_GridTrans);
			List<ushort> list = null;
			if (this.m_DeckUI != null && this.m_DeckUI.m_SubUIType == DeckUI.ESubUIType.DeckAssist)
			{
				list = Player.GetLocalPlayer().m_DeckAssist.GetJobHeroByLevel((ushort)colorCount);
			}
			else
			{
				list = PlayerInfoUI.GetJobHeroByLevel((ushort)colorCount);
			}
			for (int i = 0; i < list.Count; i++)
			{
				CardData cardData = CardDataMgr.GetInstance().GetCardData(list[i]);
				// Cards missing from CardDataMgr or failing CanPlayerUse are skipped.
				if (cardData != null && cardData.CanPlayerUse())
				{
					// In match scenes, cards with other-flag 32 are left out; outside match
					// scenes, cards with flag 64 are left out.
					if ((this.m_DeckUI.m_SceneType != ESceneType.NowMatch && this.m_DeckUI.m_SceneType != ESceneType.Now8Match) || !cardData.HasOtherFlag(32U))
					{
						if (this.m_DeckUI.m_SceneType == ESceneType.NowMatch || this.m_DeckUI.m_SceneType == ESceneType.Now8Match || !cardData.HasOtherFlag(64U))
						{
							Transform transform = this.CreateHeroCell(cardData);
							transform.SetParent(p_GridTrans, false);
						}
					}
				}
			}
			Util.UpdateContentSize(this.m_Scroll_Hero, p_GridTrans, false, true);
			PageScrollView pv = this.m_Scroll_Hero.gameObject.GetComponent<PageScrollView>();
			if (pv == null)
			{
				pv = this.m_Scroll_Hero.gameObject.AddComponent<PageScrollView>();
			}
			Transform preBtn = this.m_Root.FindChild("Button_Left");
			Transform nextBtn = this.m_Root.FindChild("Button_Right");
			Transform tips = this.m_Root.FindChild("Tips");
			// Paging buttons and tips are bound after a 0.01-second delay on the root object, and
			// the view then jumps to page 0.
			Util.DelayCall(0.01f, this.m_Root.gameObject, delegate
			{
				pv.InitBtnAndTipNode(preBtn, nextBtn, tips);
				pv.GotoPage(0, 0f, true);
			});
		}

		public void OnCloseJieshao()
		{
			this.m_Jieshao.gameObject.SetActive(false);
		}

		/// <summary>
		/// Reads the CardData that CreateHeroCell attached to the clicked button and shows that
		/// hero's group description in the m_Jieshao panel.
		/// </summary>
		public void OnClickChakan(GameObject obj)
		{
			CardData cardData = (CardData)obj.GetComponent<DataComponent>().GetObject();
			HeroOpenData heroOpenData = HeroOpenDataMgr.GetInstance().GetHeroOpenData(cardData.GetId());
			UiUtil.SetText(this.m_Jieshao, "Tp_xianmo", heroOpenData.m_GroupDec);
			this.m_Jieshao.gameObject.SetActive(true);
		}

		/// <summary>
		/// Clones the template m_Cell_Hero, names the clone by card id and stores the CardData in a
		/// DataComponent, which OnHeroUnlockSuccess and OnClick_Use read back.
		/// </summary>
		private Transform CreateHeroCell(CardData cardData)
		{
			Transform cell = UnityEngine.Object.Instantiate<Transform>(this.m_Cell_Hero);
			cell.name = cardData.GetId().ToString();
			cell.gameObject.SetActive(true);
			cell.localPosition = new Vector3(0f, 0f, 0f);
			cell.gameObject.AddComponent<DataComponent>().SetObject(cardData);
			HeroOpenData heroOpenData = HeroOpenDataMgr.GetInstance().GetHeroOpenData(cardData.GetId());
			// The condition text depends on the open type and m_Value; for PassDup, m_Value is
			// used as a dup id, and the text stays empty when no DupData is found.
			string text = "";
			if (heroOpenData.m_OpenType == EHeroOpenType.Level)
			{
				text = "等级达到" + heroOpenData.m_Value + "级";
			}
			else if (heroOpenData.m_OpenType == EHeroOpenType.Register)
			{
				text = "每日签到" + heroOpenData.m_Value + "次";
			}
			else if (heroOpenData.m_OpenType == EHeroOpenType.Achievement)
			{
				text = "成就达到" + heroOpenData.m_Value + "点";
			}
			else if (heroOpenData.m_OpenType == EHeroOpenType.ChongZhi)
			{
				text = "充值达到" + heroOpenData.m_Value + "元";
			}
			else if (heroOpenData.m_OpenType == EHeroOpenType.PassDup)
			{
				DupData dupData = DupDataMgr.GetInstance().GetDupData((ushort)heroOpenData.m_Value);
				if (dupData != null)
				{
					text = "请先通关封神大阵的" + dupData.m_SceneName;
				}
			}
			// Deck-assist cells show no condition text.
			if (this.m_DeckUI != null && this.m_DeckUI.m_SubUIType == DeckUI.ESubUIType.DeckAssist)
			{
				text = "";
			}
			UiUtil.SetText(cell.transform.Find("condition"), "condition", text);
			// The unlock node starts hidden; UpdateSelectButton may show it again.
			cell.FindChild("unclock").gameObject.SetActive(false);
			this.UpdateSelectButton(cell, cardData);
			bool isOpen = false;
			if (this.m_DeckUI != null && this.m_DeckUI.m_SubUIType == DeckUI.ESubUIType.DeckAssist)
			{
				isOpen = Player.GetLocalPlayer().m_DeckAssist.IsHeroUnlockOrOpen(cardData.GetId());
			}
			else
			{
				isOpen = Player.GetLocalPlayer().m_HeroOpen.IsHeroUnlockOrOpen(cardData.GetId());
			}
			// Overrides the marker UpdateSelectButton set, so the selected hero is marked only
			// when it is also open.
			cell.FindChild("select").gameObject.SetActive(cardData == this.m_SelectedHero && isOpen);
			UiUtil.SetHeroIcon(cell.FindChild("head/icon"), cardData.GetId());
			cell.FindChild("name").GetComponent<Text>().text = cardData.GetName();
			cell.FindChild("life").GetComponent<Text>().text = cardData.m_Life.m_Value.ToString();
			PlayerInfoUI.SetHeroDescpWithCompleLabel(cell.FindChild("des"), cardData.m_Rule, 30, 330f, 1);
			UiUtil.SetText(cell, "des2", HeroTipPlane.GetHeroSkillName(cardData));
			GameObject gameObject = cell.FindChild("chakan").gameObject;
			UiUtil.BtnAddOnClickListenerParameter(cell, "chakan", new OnClickHandlerParameter(this.OnClickChakan), true, true);
			// The button carries its own DataComponent so OnClickChakan can find the card from the
			// button object alone.
			gameObject.AddComponent<DataComponent>().SetObject(cardData);
			return cell;
		}

		/// <summary>
		/// Sets up the cell's buttons for the current selection. If the deck's selected color count
		/// exceeds the hero's level, the select button is grayed; for example, count 3 and level 2
		/// gray it. Otherwise, outside match scenes, a locked hero shows either an unlock price
		/// button or its condition text, and an open hero shows the select button.
		/// </summary>
		private void UpdateSelectButton(Transform cell, CardData cardData)
		{
			cell.FindChild("selectBtn").gameObject.SetActive(cardData != this.m_SelectedHero);
			cell.FindChild("select").gameObject.SetActive(cardData == this.m_SelectedHero);
			if (this.m_DeckUI != null)
			{
				if (this.m_DeckUI.GetAreadySelectColorCount() > cardData.m_Level.m_Value)
				{
					UiUtil.SetImageGrayStyle(cell.FindChild("selectBtn").gameObject, true, false);
				}
				else if (this.m_DeckUI.m_SceneType != ESceneType.NowMatch && this.m_DeckUI.m_SceneType != ESceneType.Now8Match)
				{
					bool isOpen = false;
					if (this.m_DeckUI != null && this.m_DeckUI.m_SubUIType == DeckUI.ESubUIType.DeckAssist)
					{
						isOpen = Player.GetLocalPlayer().m_DeckAssist.IsHeroUnlockOrOpen(cardData.GetId());
					}
					else
					{
						isOpen = Player.GetLocalPlayer().m_HeroOpen.IsHeroUnlockOrOpen(cardData.GetId());
					}
					if (!isOpen)
					{
						bool canOpen = false;
						if (this.m_DeckUI != null && this.m_DeckUI.m_SubUIType == DeckUI.ESubUIType.DeckAssist)
						{
							// Deck-assist heroes never offer an unlock button here.
							canOpen = false;
						}
						else
						{
							canOpen = HeroOpen.IsHeroCanOpen(cardData.GetId());
						}
						if (canOpen)
						{
							HeroOpenData heroOpenData = HeroOpenDataMgr.GetInstance().GetHeroOpenData(cardData.GetId());
							cell.transform.Find("unclock").gameObject.SetActive(true);
							UiUtil.SetText(cell.transform.Find("unclock"), "Money", "x" + heroOpenData.m_Money.ToString());
							UiUtil.BtnAddOnClickListener(cell.transform.Find("unclock").GetComponent<Button>().gameObject, delegate()
							{
								this.OnClick_UnlockHero(cardData);
							}, true, true);
						}
						else
						{
							cell.transform.Find("unclock").gameObject.SetActive(false);
							cell.transform.Find("condition").gameObject.SetActive(true);
						}
						cell.FindChild("selectBtn").gameObject.SetActive(false);
					}
					else
					{
						cell.transform.Find("unclock").gameObject.SetActive(false);
						cell.transform.Find("condition").gameObject.SetActive(false);
						cell.FindChild("selectBtn").gameObject.SetActive(true);
						cell.FindChild("selectBtn/Text").GetComponent<Text>().text = "选择门派";
					}
				}
			}
			// Unselected cells route clicks to OnClick_Use; the selected cell's button is hidden.
			if (cardData != this.m_SelectedHero)
			{
				CardData tempData = cardData;
				UiUtil.BtnAddOnClickListener(cell, "selectBtn", delegate()
				{
					this.OnClick_Use(tempData);
				}, true, true);
			}
			else
			{
				cell.FindChild("selectBtn").gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Finds the cell by the card id in its DataComponent, refreshes only that cell and stops
		/// at the first match.
		/// </summary>
		public void OnHeroUnlockSuccess(ushort heroId)
		{
			Transform transform = this.m_Scroll_Hero.FindChild("GridContent");
			for (int i = 0; i < transform.childCount; i++)
			{
				Transform child = transform.GetChild(i);
				CardData cardData = child.GetComponent<DataComponent>().GetObject() as CardData;
				if (cardData.GetId() == heroId)
				{
					this.UpdateSelectButton(child, cardData);
					break;
				}
			}
		}

		public void OnClick_UnlockHero(CardData selectedHeroData)
		{
			// Only sends the unlock request through the hero-open data; the cell is not changed
			// here.
			Player.GetLocalPlayer().m_HeroOpen.SendUnlock(selectedHeroData.GetId());
		}

		/// <summary>
		/// Repeats the checks in UpdateSelectButton. Too many colors, or a locked hero outside
		/// match scenes, shows a tip and leaves the selection unchanged. Otherwise every cell is
		/// refreshed.
		/// </summary>
		public void OnClick_Use(CardData selectedHeroData)
		{
			if (this.m_DeckUI != null)
			{
				if (this.m_DeckUI.GetAreadySelectColorCount() > selectedHeroData.m_Level.m_Value)
				{
					MessageBox.ShowUpTipString("当前牌组包含的五行过多", true, 0);
					return;
				}
				if (this.m_DeckUI.m_SceneType != ESceneType.NowMatch && this.m_DeckUI.m_SceneType != ESceneType.Now8Match)
				{
					bool isOpen = false;
					if (this.m_DeckUI != null && this.m_DeckUI.m_SubUIType == DeckUI.ESubUIType.DeckAssist)
					{
						isOpen = Player.GetLocalPlayer().m_DeckAssist.IsHeroUnlockOrOpen(selectedHeroData.GetId());
					}
					else
					{
						isOpen = Player.GetLocalPlayer().m_HeroOpen.IsHeroUnlockOrOpen(selectedHeroData.GetId());
					}
					if (!isOpen)
					{
						MessageBox.ShowUpTipString("该门派还没解锁", true, 0);
						return;
					}
				}
			}
			this.m_SelectedHero = selectedHeroData;
			Transform transform = this.m_Scroll_Hero.FindChild("GridContent");
			for (int i = 0; i < transform.childCount; i++)
			{
				Transform child = transform.GetChild(i);
				CardData cardData = child.GetComponent<DataComponent>().GetObject() as CardData;
				this.UpdateSelectButton(child, cardData);
				child.FindChild("select").gameObject.SetActive(cardData == this.m_SelectedHero);
				if (cardData == this.m_SelectedHero)
				{
					// The newly selected cell's button loses its listeners, so clicking it does
					// nothing.
					child.FindChild("selectBtn").GetComponent<Button>().onClick.RemoveAllListeners();
				}
			}
		}

		/// <summary>
		/// Closing and saving share one path, so closing also commits the selection.
		/// </summary>
		public void OnClose()
		{
			this.SaveAndClose();
		}

		public void OnSave()
		{
			this.SaveAndClose();
		}

		private void SaveAndClose()
		{
			// A trimmed name over 6 characters, or one containing filtered text, shows a tip and
			// keeps the screen open. For example, "  abcdefg " trims to 7 characters and is
			// rejected.
			string text = this.m_Input_DeckName.text.Trim();
			if (text.Length > 6)
			{
				MessageBox.ShowNormalTip(Util.GetString("Prompt"), "牌组名不能超过6个字", "__MessageBoxNormalTip__");
				return;
			}
			if (MainMonoBehaviour.HasFilterString(text))
			{
				MessageBox.ShowNormalTip(Util.GetString("Prompt"), "牌组名包含敏感词", "__MessageBoxNormalTip__");
				return;
			}
			this.m_DeckUI.OnSelectedHero(this.m_SelectedHero, text);
			UiMgr.GetInstance().CloseUi(EUiTag.HeroSelectUi);
		}

		public DeckUI m_DeckUI;

		public Transform m_Root;

		public Transform m_Scroll_Hero;

		public Transform m_Cell_Hero;

		private InputField m_Input_DeckName;

		public CardData m_SelectedHero;

		public int m_ColorCount;

		private Transform m_Jieshao;

		/// <summary>
		/// Fixed at five, matching Color_1 to Color_5 and the loop bound of 5.
		/// </summary>
		private Toggle[] m_TabButtons = new Toggle[5];
	}
}
