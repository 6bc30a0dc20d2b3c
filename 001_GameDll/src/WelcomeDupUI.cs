/*
 * Shows the welcome level panel. It finds the first level in the welcome list with no recorded
 * star, fills the Center panel with that level's icon, names and description, and marks its
 * position on six read-only toggles. OnStart repeats the same scan, closes the panel and starts
 * that level, while OnClose returns to the hall. When every level has stars, the panel keeps its
 * existing content and Start does nothing.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using GamePlugin;

namespace GameDll
{
	public class WelcomeDupUI : UiBase
	{

		public static WelcomeDupUI GetInstance()
		{
			return UiMgr.GetInstance().GetUiByTag(EUiTag.Welcome) as WelcomeDupUI;
		}

		public static WelcomeDupUI Create(EUiTag tag, UiOpenOptionAndStyle style)
		{
			return new WelcomeDupUI();
		}

		public WelcomeDupUI() :base()
		{
		}

		public override void Init()
		{
			GameObject go = GetObject().transform.Find("Center").gameObject;

			UiUtil.BtnAddOnClickListener(go.transform, "close", OnClose);
			UiUtil.BtnAddOnClickListener(go.transform, "Button_Start", OnStart);

			go.transform.FindChild("close").gameObject.SetActive(true);

			InitUI();

			UiUtil.UpdateSocialBtn();
		}

		public void InitUI()
		{
			GameObject go = GetObject().transform.Find("Center").gameObject;
			if(go == null)
			{
				return;
			}


			//获得未通关的小关
			int first_complete = -1;
			List<UInt16> dupList = DupDataMgr.GetInstance().GetWelcomeList();
			int count = dupList.Count;
			for( int i = 0; i <= count - 1; i++)
			{
				UInt16 dupId = dupList[i];
				if (Player.GetLocalPlayer().m_DupScene.GetRecordStar(dupId) <= 0)
				{
					first_complete = i;
					break;
				}
			}
				     
			if (first_complete < 0)
			{
				return;
			}

			UInt16 uDupId = dupList[first_complete];
			LevelData levelData = DupDataMgr.GetInstance().GetLevelData(uDupId);
			if (levelData != null)
			{
				Transform obj = go.transform.Find("headIcon/icon");
				RawImage ri = obj.GetComponent<RawImage>();
				HeadImageMgr.Instance().SetHead(ri, levelData.m_Icon,obj.gameObject);

				UiUtil.SetText(go.transform, "Name", levelData.m_LevelName);
				UiUtil.SetText(go.transform, "Npc_Name", levelData.m_NpcName);
				UiUtil.SetText(go.transform, "Miaoshu", levelData.m_ShowMsg);

				// Toggles 1–6 mirror the list position: with first_complete 2, Toggle3 is on. From
				// index 6 upward no toggle is on. Each toggle is disabled so the player cannot
				// change it.
				for (int i = 0; i < 6; ++i)
				{
					Transform child = go.transform.Find("ToggleGroup/Toggle"+(i+1));
					if (child != null)
					{
                        Toggle toggle = child.GetComponent<Toggle>();
						if (first_complete == i)
						{
							toggle.isOn = true ;
						}
						else 
						{
							toggle.isOn = false ;
						}
						toggle.enabled = false;
					}
				}
			}
		}

		public void OnStart()
		{
			// Same scan as InitUI, so it starts the level the panel shows, as long as the star
			// records have not changed in between.
			List<UInt16> dupList = DupDataMgr.GetInstance().GetWelcomeList();
			int count = dupList.Count;
			for( int i = 0; i <= count - 1; i++)
			{
				UInt16 dupId = dupList[i];
				if (Player.GetLocalPlayer().m_DupScene.GetRecordStar(dupId) <= 0)
				{
					// The panel is closed before the start request for the found level is sent.
					UiMgr.GetInstance().CloseUi(EUiTag.Welcome);
                    Player.m_LocalPlayer.m_DupScene.SendStart(dupId, 0);
					break;
				}
			}
		}

		public void OnClose()
		{
            // The hall scene is requested before the welcome panel is closed.
            UiMgr.GetInstance().GotoHallScene(null);
            UiMgr.GetInstance().CloseUi(EUiTag.Welcome);
		}
	}
}
