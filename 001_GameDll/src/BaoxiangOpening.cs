/*
 * Shows a chest-opening popup for a count and an item type, and tells the Lua side which item type
 * was opened. Create copies the count, item type and an optional transform out of the open
 * options. Init runs the opening display. That display hides the passed transform, shows the
 * opening node and, two seconds later, wires the background button to OnXingshouBao_Close.
 * OnXingshouBao_Close undoes the display, shows the transform again and closes the UI through
 * UiMgr.
 */
using UnityEngine;
using UnityEngine.UI;
using GamePlugin;
using GameDll;

namespace GameDll
{
    public class BaoxiangOpening : UiBase
    {
        int m_Count = 0;
        int m_ItemType = -1;
        private Transform m_BaoxiangAvtor = null;

        public class CreateArg
        {
            public int m_Count = 0;
            public int m_ItemType = -1;
            public Transform m_BaoxiangAvtor = null;
        }

        /// <summary>
        /// Moves the CreateArg values into the new UI and clears m_CreateArg, so the same style
        /// object passed to a later Create falls into the else branch.
        /// </summary>
        static public BaoxiangOpening Create(EUiTag tag, UiOpenOptionAndStyle style)
        {
            BaoxiangOpening ui = new BaoxiangOpening();
            if (style.m_CreateArg != null)
            {
                var createArg = style.m_CreateArg as CreateArg;
                ui.m_Count = createArg.m_Count;
                ui.m_ItemType = createArg.m_ItemType;
                ui.m_BaoxiangAvtor = createArg.m_BaoxiangAvtor;
                style.m_CreateArg = null;
            }
            else
            {
                ui.m_Count = 0;
                // With no CreateArg the item type becomes 0, not the field default of -1, and
                // m_BaoxiangAvtor stays null.
                ui.m_ItemType = 0;
            }
            return ui;
        }

        static public BaoxiangOpening GetInstance()
        {
            return UiMgr.GetInstance().GetUiByTag(EUiTag.BaoxiangOpening) as BaoxiangOpening;
        }

        /// <summary>
        /// Hides the base GetObject and returns the "Root" child when one exists, else the whole
        /// object, or null when the base returns null; calls made through a base-typed reference
        /// still get the base result.
        /// </summary>
        public new GameObject GetObject()
        {
            GameObject obj = base.GetObject();
            if (obj == null)
                return null;
            Transform rootTrans = obj.transform.FindChild("Root");
            if (rootTrans == null)
                return obj;
            return rootTrans.gameObject;
        }

        public override void Init()
        {
            OnXingshouBao_Baoxiang_OpenAnim(m_Count, m_ItemType);
        }

        public void OnXingshouBao_Close(GameObject obj)
        {
            Transform openTrans = GetObject().transform.FindChild("node/Bg_baoxiang_Opening");
            if (openTrans)
            {
                openTrans.gameObject.SetActive(false);
                // Clearing onDown means a second press after closing does not run this method
                // again.
                EventTriggerListener.Get(GetObject().transform.Find("node/Bg_baoxiang_Opening/bgBtn").gameObject).onDown = null;
            }
            if (m_BaoxiangAvtor)
                m_BaoxiangAvtor.gameObject.SetActive(true);
            UiMgr.GetInstance().CloseUi(EUiTag.BaoxiangOpening);
        }


        public void OnXingshouBao_Baoxiang_OpenAnim(int count, int itemType)
        {
            Transform openTrans = GetObject().transform.FindChild("node/Bg_baoxiang_Opening");
            if (openTrans)
            {
                openTrans.gameObject.SetActive(true);

                Transform t = openTrans.Find("baoxiang/UI_fafangjianli01/Image/Text");

                if (t != null)
                {
                    t.GetComponent<Text>().text = "X" + count;
                }

                // The close handler is attached only after two seconds, so presses during the
                // first two seconds do nothing.
                Util.DelayCall(2f, openTrans.gameObject, () =>
                {
                    EventTriggerListener.Get(GetObject().transform.Find("node/Bg_baoxiang_Opening/bgBtn").gameObject).onDown = OnXingshouBao_Close;

                });
            }
            if (m_BaoxiangAvtor)
                m_BaoxiangAvtor.gameObject.SetActive(false);

            // For itemType 3 the message sent to Lua is {"fun":"Baoxiang_Opening","arg":"3"}.
            LitJson.JsonData retData = new LitJson.JsonData();
            retData["fun"] = "Baoxiang_Opening";
            retData["arg"] = itemType + "";

            MainMonoBehaviour.s_MainCamera.SendMessage("OnCallLuaFunWithArg", LitJson.JsonMapper.ToJson(retData));
        }
    }
}
