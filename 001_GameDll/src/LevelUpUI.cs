/*
 * Shows a level-up popup with the new level and plays the "Upgrade" sound. Taps on the background
 * are ignored for the first 1.5 seconds, and a tap after that hands control to PopUIMgr's popup
 * queue.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using GamePlugin;

namespace GameDll
{
    public class LevelUpUI : UiBase
    {
        public CreateArg m_CreateArg;

        public static LevelUpUI GetInstance()
        {
            return UiMgr.GetInstance().GetUiByTag(EUiTag.LevelUp) as LevelUpUI;
        }

        public static LevelUpUI Create(EUiTag tag, UiOpenOptionAndStyle style)
        {
            LevelUpUI ret = new LevelUpUI();
            ret.m_CreateArg = (LevelUpUI.CreateArg)style.m_CreateArg;
            return ret;
        }

        public class CreateArg
        {
            /// <summary>
            /// Shows 1 when the caller does not set a level.
            /// </summary>
            public uint m_level = 1;
        }

        public override void Init()
        {
            GameObject obj = GetObject();
            UiUtil.BtnAddOnClickListener(obj.transform, "bg", OnClose);
            obj.transform.Find("Center/Level_Text").GetComponent<Text>().text= m_CreateArg.m_level.ToString();
            // "bg" is the close button, so turning off its raycast target keeps an early tap from
            // dismissing the popup. DelayCall turns it back on after 1.5 s.
            obj.transform.Find("bg").GetComponent<Image>().raycastTarget = false;
            Util.DelayCall(1.5f, obj, delegate()
            {
                obj.transform.Find("bg").GetComponent<Image>().raycastTarget = true;
            });


            SoundPlayMgr.GetInstance().PlayEffect("Upgrade", ESoundPlayChannel.None);

        }

        /// <summary>
        /// Dismissal goes through PopUIMgr.ShowNextPopUI, as in the other reward popups.
        /// </summary>
        public  void OnClose()
        {
            PopUIMgr.GetInstance().ShowNextPopUI();
        }

    }
}
