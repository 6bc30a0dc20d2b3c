/*
 * Keeps a queue of popup windows and shows them one at a time through UiMgr. AddPopUI appends an
 * entry and InsertPopUI puts one first; both first drop any entry with the same fix name. They
 * open the head only when all of these hold: nothing is tracked as showing (or the tracked window
 * is no longer open), no Loading UI is up, and either no Scene exists or the new entry is a Result
 * popup. ShowNextPopUI closes the current entry, removes it from the queue and runs its callback,
 * then opens the new head. When the queue empties it sends the scene back to the hall.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GamePlugin;

namespace GameDll
{
    //窗口弹出管理器

    public class PopUIMgr
    {
        /// <summary>
        /// Created lazily on the first GetInstance call; the public constructor still allows
        /// separate instances.
        /// </summary>
        private static PopUIMgr s_Instance;
        public static PopUIMgr GetInstance()
        {
            if (s_Instance == null)
            {
                s_Instance = new PopUIMgr();
            }
            return s_Instance;
        }

        /// <summary>
        /// Index 0 is the next to open; the shown entry remains in this list until
        /// CloseCurrentPopUi removes it by reference.
        /// </summary>
        public List<PopUIArg> m_PopUIArgs = new List<PopUIArg>(); //窗口队列

        /// <summary>
        /// Null when no popup is tracked; AddPopUI and InsertPopUI check it to decide whether to
        /// open a popup immediately.
        /// </summary>
        public PopUIArg m_CurrentPopUIArg = null;  //当前窗口
        /// <summary>
        /// Passed to Scene.BackToHall when ShowNextPopUI closes the last queued popup, then reset
        /// to 0.
        /// </summary>
        public UInt64 m_SceneIdArg = 0;
        public PopUIMgr(){        
        }


        //窗口显示
        public void AddPopUI(PopUIArg popUIArg)
        {
            // A non-empty fix name replaces an earlier entry with the same name, closing it if it
            // is the one showing.
            RemovePopUIByName(popUIArg.m_FixName);

            m_PopUIArgs.Add(popUIArg);
            LogUtil.Log("AddPopUI m_UITag=" + popUIArg.m_UITag.ToString());

            if (m_CurrentPopUIArg == null){
                if (UiMgr.GetInstance().GetUiByTag(EUiTag.Loading) != null)
                {
                    LogUtil.Log("PopUIMgr AddPopUI 中断 m_UITag=" + popUIArg.m_UITag.ToString() + " Loading");
                    return;
                }

                // Inside a scene, only Result popups open at once; other popups wait until
                // ShowNextPopUI is called, for example from a popup's close handler.
                if (Scene.Get() == null || popUIArg.m_UITag == EUiTag.Result)
                {          
                    ShowNextPopUI();
                }
            }
            else
            {
                // The current entry is set but its UI is not open, so the queue counts as stalled
                // and the same open rules are tried again.
                if (UiMgr.GetInstance().GetUiByTag(m_CurrentPopUIArg.m_UITag) == null)
                {
                    LogUtil.LogWarning(" --- error!! PopUIMgr AddPopUI 未弹出窗口, m_CurrentPopUIArg != null: " + m_CurrentPopUIArg.m_UITag.ToString());

                    if (UiMgr.GetInstance().GetUiByTag(EUiTag.Loading) != null)
                    {
                        LogUtil.LogWarning(" --  PopUIMgr AddPopUI 中断 m_UITag=" + popUIArg.m_UITag.ToString() + " Loading");
                        return;
                    }

                    if (Scene.Get() == null || popUIArg.m_UITag == EUiTag.Result)
                    {
                        ShowNextPopUI();
                    }
                }
            }
        }


        //窗口显示
        public void InsertPopUI(PopUIArg popUIArg)
        {
            RemovePopUIByName(popUIArg.m_FixName);
            // Inserted first even while a popup shows; the shown entry moves to index 1, and
            // CloseCurrentPopUi still finds it by reference.
            m_PopUIArgs.Insert(0,popUIArg);
            LogUtil.Log("InsertPopUI m_UITag=" + popUIArg.m_UITag.ToString());
            if (m_CurrentPopUIArg == null)  {

                if (UiMgr.GetInstance().GetUiByTag( EUiTag.Loading) !=null){
                    LogUtil.Log("InsertPopUI m_UITag=" + popUIArg.m_UITag.ToString() + " Loading");
                    return;
                }

                if (Scene.Get() == null || popUIArg.m_UITag == EUiTag.Result)
                {          
                    ShowNextPopUI();
                }
            }
            else
            {
                if ( UiMgr.GetInstance().GetUiByTag(m_CurrentPopUIArg.m_UITag) == null)
                {

                    UnityEngine.Debug.LogWarning(" --- error!! PopUIMgr InsertPopUI 未弹出窗口, m_CurrentPopUIArg != null: " + m_CurrentPopUIArg.m_UITag.ToString());

                    if (UiMgr.GetInstance().GetUiByTag(EUiTag.Loading) != null)
                    {
                        LogUtil.LogWarning(" --  PopUIMgr InsertPopUI 中断 m_UITag=" + popUIArg.m_UITag.ToString() + " Loading");
                        return;
                    }

                    if (Scene.Get() == null || popUIArg.m_UITag == EUiTag.Result)
                    {
                        ShowNextPopUI();
                    }
                }
            }
        }


        //移除窗口 通过名字
        public void RemovePopUIByName(String fixName)
        {       
            if (string.IsNullOrEmpty(fixName) == false)
            {
                for (int i = 0; i < m_PopUIArgs.Count; i++)
                {
                    // Only the first match is removed. Removing the shown entry closes its UI
                    // without running its close callback and does not open the next one.
                    if (m_PopUIArgs[i].m_FixName != null && m_PopUIArgs[i].m_FixName == fixName )
                    {          
                        if (m_CurrentPopUIArg == m_PopUIArgs[i])
                        {
                            //关闭当前窗口
                            UiMgr.GetInstance().CloseUi(m_CurrentPopUIArg.m_UITag);      
                            m_CurrentPopUIArg = null;
                        }
                        m_PopUIArgs.RemoveAt(i);
                        return;
                    }
                }
            }
        }

        //关闭当前窗口
        public void CloseCurrentPopUi()
        {
            //关闭上一个窗口
            if (m_CurrentPopUIArg != null)
            {
                // Searched by reference because InsertPopUI may have moved the shown entry off
                // index 0.
                for (int i = 0; i < m_PopUIArgs.Count; i++)
                {
                    if (m_CurrentPopUIArg == m_PopUIArgs[i])
                    {
                        m_PopUIArgs.RemoveAt(i);                        
                        break;
                    }
                }        

                //关闭上一个窗口
                UiMgr.GetInstance().CloseUi(m_CurrentPopUIArg.m_UITag);     
                LogUtil.Log("ShowNextPopUI CloseUi m_UITag=" + m_CurrentPopUIArg.m_UITag.ToString());
                // The current entry is cleared before the callback runs, so the callback can queue
                // or show another popup.
                PopUIArg closedArg = m_CurrentPopUIArg;
                m_CurrentPopUIArg = null;
                if (closedArg.m_OnCloseCallback != null)
                {
                    closedArg.m_OnCloseCallback();
                }
            }
        }

        //显示下一个窗口
        public bool ShowNextPopUI()
        {
            if (m_PopUIArgs.Count == 0)
            {
                return false;
            }

            CloseCurrentPopUi();
            // Still set only if the close callback itself opened a popup, in which case that popup
            // is kept.
            if (m_CurrentPopUIArg != null)
            {
                return true;
            }
            //开始当前
            if (m_PopUIArgs.Count > 0)
            {
                // The head stays in the list while it is showing.
                m_CurrentPopUIArg = m_PopUIArgs[0];
                LogUtil.Log("ShowNextPopUI m_UITag=" + m_CurrentPopUIArg.m_UITag.ToString());
                UiMgr.GetInstance().OpenUi(m_CurrentPopUIArg.m_UITag, m_CurrentPopUIArg.m_OpenOption,null,null);
                return true;
            }
            else
            {
                // Reached only when the queue held just the closed entry, since an empty queue
                // returns at the top. Example: one popup is shown, ShowNextPopUI closes it, Count
                // becomes 0, and the scene goes back to the hall with m_SceneIdArg.
                Scene scene = Scene.Get();
                if (scene != null)
                {
                    LogUtil.Log("ShowNextPopUI BackToHall m_SceneIdArg=" + m_SceneIdArg);
                    scene.BackToHall(m_SceneIdArg);
                    m_SceneIdArg = 0;
                }
                return false;
            }
        }


        //判断存在
        public bool HasUIByName(String fixName)
        {
            if (string.IsNullOrEmpty(fixName))
            {
                return false;
            }

            // Includes the entry that is currently showing, since it stays in the list until
            // closed.
            for (int i = 0; i < m_PopUIArgs.Count; i++)
            {
                if (m_PopUIArgs[i].m_FixName == fixName)
                {
                    return true;
                   
                }
            }

            return false;
        }     
    }
}
