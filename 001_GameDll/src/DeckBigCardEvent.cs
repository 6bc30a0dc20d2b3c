/*
 * Forwards clicks and hover on a large card object to the open-pack UI or the deck control,
 * whichever is set, passing m_Obj. For the deck control, drags do not count as clicks: OnMouseDown
 * stores the start position and clears the drag flag, OnMouseDrag sets the flag once the pointer
 * moves far enough, and a release is ignored if dragged, still too far from the start, or if Deck
 * is not the top UI.
 */
using UnityEngine;

namespace GameDll
{
    class DeckBigCardEvent : MonoBehaviour
    {
        public CardBookControl m_DeckControl;
        public OpenDeckUI m_OpenDeckUI;         //开包UI中的buttonEvent
        public GameObject m_Obj;                //对应的UI缩略卡牌

        public void Start()
        {
            
        }

        void OnMouseUpAsButton()
        {
            if (Util.IsPointOnUi())
            {
                return;
            }

            // The open-pack UI gets the click before the drag checks, which apply to the deck
            // control only.
            if (m_OpenDeckUI != null)
            {
                m_OpenDeckUI.OnMouseUp_Card(m_Obj);
            }
            if (m_DeckControl != null)
            {
                if (m_IsDraged)
                {
                    return;
                }
                if (Vector3.Distance(Input.mousePosition, m_TouchInitPos) > Util.MOVETOUCH_MIN_DIS)
                {
                    return;
                }

                if (!UiMgr.GetInstance().IsTheTopUI(EUiTag.Deck))
                {
                    return;
                }

                m_DeckControl.OnMouseUp_Card(m_Obj);
            }
        }

        void OnMouseUp()
        {

        }

        void OnMouseOver()
        {

        }

        void OnMouseExit()
        {
            if (m_OpenDeckUI != null)
            {
                m_OpenDeckUI.OnMouseEnterOrEixt_Card(m_Obj, false);
            }
        }

        private bool m_IsDraged = false;

        private Vector3 m_TouchInitPos;

        void OnMouseEnter()
        {
            if (m_OpenDeckUI != null)
            {
                m_OpenDeckUI.OnMouseEnterOrEixt_Card(m_Obj, true);
            }
        }

        void OnMouseDrag()
        {
            // Drag threshold: 3 pixels with the mouse, Util.MOVETOUCH_MIN_DIS on mobile.
            float distance = Vector3.Distance(Input.mousePosition, m_TouchInitPos);
            float compart_length = 3;
            if (Util.IsMobilePlatform())
            {
                compart_length = Util.MOVETOUCH_MIN_DIS;
            }
            if (distance > compart_length)
            {
                m_IsDraged = true;
            }
        }

        bool m_dragInited = false;
        Vector3 m_screenSpace;
        Vector3 m_offset;
        GameObject m_DragObj;

        void OnMouseDown()
        {
            m_dragInited = false;

            m_IsDraged = false;
            m_TouchInitPos = Input.mousePosition;
        }
    }
}
