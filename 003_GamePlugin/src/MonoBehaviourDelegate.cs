/*
 * Base for plain C# handlers of Unity start, mouse and trigger events. A MonoBehaviourFrame
 * forwards its Unity messages to these virtual methods, which do nothing by default, so a subclass
 * overrides only the events it needs.
 */
using UnityEngine;

namespace GamePlugin
{
    public class MonoBehaviourDelegate
    {
        public MonoBehaviour m_Instance;

        public virtual void Start()
        {
        }

        public virtual void OnMouseUpAsButton()
        {
           
        }

        public virtual void OnMouseUp()
        {
            
        }

        public virtual void OnMouseOver()
        {
            
        }

        public virtual void OnMouseExit()
        {
            
        }

        public virtual void OnMouseEnter()
        {
           
        }

        public virtual void OnMouseDrag()
        {
          
        }

        public virtual void OnMouseDown()
        {
            
        }

        public virtual void OnTriggerEnter(Collider other)
        {
            
        }

        public virtual void OnTriggerExit(Collider other)
        {
           
        }
    }
}
