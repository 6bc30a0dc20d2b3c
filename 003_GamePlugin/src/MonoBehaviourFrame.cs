/*
 * Unity component that passes its Start, mouse and trigger messages on to an attached
 * MonoBehaviourDelegate, so the event logic can live in a class that is not a component. Each
 * method checks for a null delegate, so any message that arrives before SetDelegate is simply
 * dropped.
 */
using UnityEngine;

namespace GamePlugin
{
    public class MonoBehaviourFrame : MonoBehaviour
    {
        public MonoBehaviourDelegate m_Delegate;

        public string m_KeyName;

        /// <summary>
        /// Unity sends Start only once, so a delegate set after this component's Start has run
        /// never gets its own Start call.
        /// </summary>
        public void SetDelegate(MonoBehaviourDelegate degate)
        {
            m_Delegate = degate;
        }

        public void Start()
        {
            if (m_Delegate != null)
                m_Delegate.Start();
        }

        public void OnMouseUpAsButton()
        {
            if (m_Delegate != null)
                m_Delegate.OnMouseUpAsButton();
        }

        public void OnMouseUp()
        {
            if (m_Delegate != null)
                m_Delegate.OnMouseUp();
        }

        public void OnMouseOver()
        {
            if (m_Delegate != null)
                m_Delegate.OnMouseOver();
        }

        public void OnMouseExit()
        {
            if (m_Delegate != null)
                m_Delegate.OnMouseExit();
        }

        public void OnMouseEnter()
        {
            if (m_Delegate != null)
                m_Delegate.OnMouseEnter();
        }

        public void OnMouseDrag()
        {
            if (m_Delegate != null)
                m_Delegate.OnMouseDrag();
        }

        public void OnMouseDown()
        {
            if (m_Delegate != null)
                m_Delegate.OnMouseDown();
        }

        /// <summary>
        /// Unity calls these message methods by name even though they are private, passing in the
        /// other collider in the trigger contact.
        /// </summary>
        void OnTriggerEnter(Collider other)
        {
            if (m_Delegate != null)
                m_Delegate.OnTriggerEnter(other);
        }

        void OnTriggerExit(Collider other)
        {
            if (m_Delegate != null)
                m_Delegate.OnTriggerExit(other);
        }
    }
}
