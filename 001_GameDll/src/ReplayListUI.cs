/*
 * Shows a paged list of replays, taken from the create argument, and lets the player ask to watch
 * one from either fighter's side. Create stores the list. Init wires the close and page buttons,
 * caches the panel, the page label and the hidden cell template, then calls InitPage. InitPage
 * refreshes the page label, clears the panel and builds one cell per replay on the current page.
 * Each cell stores its replay in a DataComponent, and each player panel stores its index; OnWatch
 * reads both back through the transform hierarchy.
 */
using System.Collections.Generic;
using System;
using UnityEngine.UI;

using UnityEngine;
using GamePlugin;

namespace GameDll
{
	public class ReplayListUI : UiBase
    {
        	/// <summary>
        	/// Zero-based page index. InitPage multiplies it by m_PageSize to find the first
        	/// replay, and the page buttons keep it between 0 and the page count minus one.
        	/// </summary>
        	public int m_PageIndex = 0;
        	public int m_PageSize = 8;
		/// <summary>
		/// Set only in Create. The paging code reads Count without a null check, so the create
		/// argument must be a list, which may be empty.
		/// </summary>
		public List<ReplayShowInfo> m_ReplayList; 

		private Transform m_Panel_Replays;
		public Transform m_Text_PageInfo;
		private Transform m_CellTemp;
		
		/// <summary>
		/// Hides the base GetObject so lookups in this class start from the child named Root when
		/// it exists, and from the whole object otherwise.
		/// </summary>
		public new GameObject GetObject()
		{
			GameObject obj = base.GetObject();
			if (obj == null)
			{
				return null;
			}
			Transform root = obj.transform.FindChild("Root");
			if (root == null)
			{
				return obj;
			}
			return root.gameObject;
		}

        	public static ReplayListUI GetInstance()
		{
			return UiMgr.GetInstance().GetUiByTag (EUiTag.ReplayList) as ReplayListUI;
		}

		public static ReplayListUI Create(EUiTag tag, UiOpenOptionAndStyle style)
		{
			ReplayListUI ui = new ReplayListUI ();
            ui.m_ReplayList = (List<ReplayShowInfo>)style.m_CreateArg;            
			return ui;
		}

		public override void Init()
		{
			GameObject gameObject = GetObject();

            UiUtil.BtnAddOnClickListener(gameObject.transform, "Button_Close", OnBack, true, true);
            UiUtil.BtnAddOnClickListener(gameObject.transform, "Button_PrevPage", OnClickPrevPage, true, true);
            UiUtil.BtnAddOnClickListener(gameObject.transform, "Button_NextPage", OnClickNextPage, true, true);

            m_Panel_Replays = gameObject.transform.FindChild("Panel_Replays");       
            m_Text_PageInfo = gameObject.transform.FindChild("Text_PageInfo");
            m_CellTemp = gameObject.transform.FindChild("Cell_Temp");
            m_CellTemp.gameObject.SetActive(false);

            InitPage();
		}

        	/// <summary>
        	/// Builds a detached cell for one replay, and the caller parents it. OnWatch expects
        	/// the replay on the cell and the player index 0 or 1 on each player panel.
        	/// </summary>
        	public Transform CreateNewCell(ReplayShowInfo replayInfo)
        	{
			Transform cell = Transform.Instantiate(m_CellTemp);
			cell.gameObject.SetActive(true);
			cell.gameObject.AddComponent<DataComponent>().SetObject(replayInfo);
			cell.localPosition = new Vector3(0f,0f,0f);
			cell.localScale = new Vector3(1f,1f,1f);
			
			int i;
			for(i = 0; i < 2; ++i)
			{
				Transform player = cell.FindChild("Panel_Player" + (i+1));
				player.gameObject.AddComponent<DataComponent>().SetObject(i);

				string name = replayInfo.m_FighterInfos[i].m_PlayerName;
				// Only the fighter whose index equals m_WinnerIndex gets the win suffix.
				if(i == replayInfo.m_WinnerIndex)
				{
					name += "(胜)";
				}
				UiUtil.SetText(player, "Text_Name", name);
				
				UiUtil.BtnAddOnClickListenerParameter(player, "Button_Watch", OnWatch, true, true);
				UiUtil.SetHeroIcon (player.FindChild("Image_Hero"),  replayInfo.m_FighterInfos[i].m_DeckHeroId);
				UiUtil.SetColorIcon (player.FindChild("Panel_Colors"), replayInfo.m_FighterInfos[i].m_DeckColor);
			}			
			return cell;
        	}

        	public void UpdateUI()
        	{
        		for(int i = 0; i < m_Panel_Replays.childCount; ++i)
			{
				Transform replay = m_Panel_Replays.GetChild(i);
				if(replay != null)
				{
					Watcher watcher = (Watcher)(replay.GetComponent<DataComponent>().GetObject());
					if(watcher.m_WatchOpenHandFlag == 1)
					{
						replay.FindChild("Button_OpenHand").gameObject.SetActive(false);
						replay.FindChild("Button_CloseHand").gameObject.SetActive(true);
					}
					else
					{
						replay.FindChild("Button_OpenHand").gameObject.SetActive(true);
						replay.FindChild("Button_CloseHand").gameObject.SetActive(false);
					}
				}
			}
        	}

		/// <summary>
		/// obj is the Watch button. Its parent is the player panel holding the index, and that
		/// panel's parent is the cell holding the replay.
		/// </summary>
		public void OnWatch(GameObject obj)
		{
			ReplayShowInfo replayInfo = (ReplayShowInfo)(obj.transform.parent.parent.GetComponent<DataComponent>().GetObject());
			int playerIndex = (int)obj.transform.parent.GetComponent<DataComponent>().GetObject();
			ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
			// Packet 2078 carries the replay id, then the player index narrowed to ushort.
			Packet pkt = conn.BeginWritePacket(2078);
			pkt.Write(replayInfo.m_ReplayId);
			pkt.Write((ushort)playerIndex);
			conn.EndPacket();
		}

		public void OnBack()
		{
			UiMgr.GetInstance().CloseUi(m_UiTag);
		}

		public void OnClickPrevPage()
        {
			if(m_PageIndex > 0)
			{
				m_PageIndex--;
				InitPage();
			}
		}

		public void OnClickNextPage()
		{
			// With 17 replays and a page size of 8, ceiling(2.125) gives 3 pages, so the index can
			// rise to 2. The double division avoids integer truncation.
			int maxPage = (int)Math.Ceiling(m_ReplayList.Count / (double)m_PageSize);
			if(m_PageIndex < maxPage - 1)
			{
				m_PageIndex++;
				InitPage();
			}
		}

		public void UpdatePageInfo()
		{
			int maxPage = (int)Math.Ceiling(m_ReplayList.Count / (double)m_PageSize);
			if(maxPage == 0)
			{
				m_Text_PageInfo.GetComponent<Text>().text = "0/0";
			}
			else
			{
				m_Text_PageInfo.GetComponent<Text>().text = (m_PageIndex+1).ToString() + "/" + maxPage;
			}

			// With more than one page the buttons stay visible and are greyed at either end. With
			// one or zero pages both are hidden.
			if(maxPage > 1)
			{
				UiUtil.SetImageGrayStyle(GetObject().transform.FindChild("Button_PrevPage").gameObject, m_PageIndex <= 0, true);
				UiUtil.SetImageGrayStyle(GetObject().transform.FindChild("Button_NextPage").gameObject, m_PageIndex >= maxPage - 1, true);
			}
			else
			{
				GetObject().transform.FindChild("Button_PrevPage").gameObject.SetActive(false);
				GetObject().transform.FindChild("Button_NextPage").gameObject.SetActive(false);
			}
		}

		public void InitPage()
		{	
			UpdatePageInfo();		
			Util.SafeDestroyObjectChildren(m_Panel_Replays);
			int trueIndex = m_PageIndex * m_PageSize;
			// The Count bound cuts the last page short. For example, page index 2 of 17 replays
			// builds only replay 16.
			for(int i = trueIndex; i < trueIndex+m_PageSize && i < m_ReplayList.Count; ++i)
			{
				// Passing false keeps the zeroed local position and unit scale set in
				// CreateNewCell.
				CreateNewCell(m_ReplayList[i])
							.SetParent(m_Panel_Replays,false);
			}
		}
    }
} 
