/*
 * Holds one queued popup for PopUIMgr: the UI tag and open options passed to UiMgr, an optional
 * fix name for replacing or removing it, and a close callback.
 */
using UnityEngine;

namespace GameDll
{
    //窗口弹出参数
    public class PopUIArg 
    {
        public EUiTag m_UITag;
        public UiOpenOptionAndStyle m_OpenOption;
        public string m_FixName;//关闭的时候需要，方便移除
        public float m_WaitTimeForResultUI = 0f;
        public delegate void OnCloseCallback();
        /// <summary>
        /// Run by PopUIMgr.CloseCurrentPopUi after the UI is closed and the current entry is
        /// cleared; it is not run when the entry is removed by name.
        /// </summary>
        public OnCloseCallback m_OnCloseCallback = null;
        public PopUIArg(EUiTag uiTag, UiOpenOptionAndStyle openOption,string fixName =null)
        {
            m_UITag = uiTag;
            m_OpenOption = openOption;
            m_FixName = fixName;
        }   
    }
}
