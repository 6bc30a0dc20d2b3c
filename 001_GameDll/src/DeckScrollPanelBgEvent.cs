/*
 * Calls the optional m_OnClick callback, after logging, whenever Unity reports a mouse release for
 * a press that began on this object's collider; every other mouse handler is empty.
 */
using UnityEngine;

namespace GameDll
{
    class DeckScrollPanelBgEvent : MonoBehaviour
    {
        public delegate void OnClickEventHandler();
        public OnClickEventHandler m_OnClick;

        public void Start()
        {
            
        }

        void OnMouseUpAsButton()
        {

        }

        void OnMouseUp()
        {
            LogUtil.Log("DDDDDDDDDeck UI   Scroll BBBBGGGGG   OnMouseUp ");
            if (m_OnClick != null)
            {
                m_OnClick();
            }
        }

        void OnMouseOver()
        {

        }

        void OnMouseExit()
        {

        }

        void OnMouseEnter()
        {

        }

        void OnMouseDrag()
        {

        }

        void OnMouseDown()
        {

        }
    }
}
