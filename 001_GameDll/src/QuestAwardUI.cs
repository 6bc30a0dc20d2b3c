/*
 * Popup window that shows a quest's content and money reward. UiMgr creates it for the QuestAward
 * tag, with the quest id carried in the open options. Clicking the background hands control to
 * PopUIMgr.ShowNextPopUI, which closes the tracked popup and opens the next queued one.
 */
using UnityEngine;
using System;
using GamePlugin;

namespace GameDll
{
    public class QuestAwardUI : UiBase
    {
        //----------显示接口  ---------
        static public QuestAwardUI GetInstance()
        {
            // Null when no QuestAward UI is open or the open one is not a QuestAwardUI.
            return UiMgr.GetInstance().GetUiByTag(EUiTag.QuestAward) as QuestAwardUI;
        }

        public UInt16 m_QuestId = 0;   

        static public QuestAwardUI Create(EUiTag tag, UiOpenOptionAndStyle style)
        {
            QuestAwardUI base1 = new QuestAwardUI();
            // m_CreateArg is narrowed to UInt16, so larger values keep only their low 16 bits.
            base1.m_QuestId = (UInt16)style.m_CreateArg;
            return base1;
        }


        public QuestAwardUI()
        {      
           
        }

        /// <summary>
        /// Hides the base method with new, so callers holding a UiBase reference still get the full
        /// object rather than Root.
        /// </summary>
        public new GameObject GetObject()
        {
            GameObject obj = base.GetObject();
            if (obj == null)
            {
                return null;
            }
            // Falls back to the whole object when it has no Root child.
            Transform rootTrans = obj.transform.FindChild("Root");
            if (rootTrans == null)
            {
                return obj;
            }
            else
            {
                return rootTrans.gameObject;
            }
                
        }

        //初始化
        public override void Init()
        {
            GameObject obj = GetObject();   
        
            //关闭按钮 可点击黑色
            UiUtil.BtnAddOnClickListener(obj.transform,"bg",OnClose,true,true);

            Transform centerTrans = obj.transform.Find("Center");
            QuestData questData =  QuestDataMgr.GetInstance().GetQuestData(m_QuestId);
            // An unknown quest id leaves both texts as they are in the prefab.
            if ( questData != null)
            {
                UiUtil.SetText(centerTrans, "Conent", questData.m_Content);
                UiUtil.SetText(centerTrans, "Money", questData.m_Money.ToString());
            }
        }

        public void OnClose()
        {
            PopUIMgr.GetInstance().ShowNextPopUI();
        }
    }
}
