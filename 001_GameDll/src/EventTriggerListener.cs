/*
 * Turns Unity EventSystem callbacks on one GameObject into assignable delegates. Get reuses the
 * listener already on the object or adds one, so callers share a single component per object. Each
 * overridden handler calls its delegate, when one is set, with the listener's own GameObject. Only
 * the three drag handlers also pass the PointerEventData, through the separate Arg1 delegates.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GamePlugin;

namespace GameDll
{
    public class EventTriggerListener : EventTrigger
    {
        /// <summary>
        /// Null checks skip unset delegates, so callers assign only the events they need; assigning
        /// with = replaces an earlier handler, while += chains several.
        /// </summary>
        public OnClickHandlerParameter onClick;
        public OnClickHandlerParameter onDown;
        public OnClickHandlerParameter onEnter;
        public OnClickHandlerParameter onExit;
        public OnClickHandlerParameter onUp;
        public OnClickHandlerParameter onSelect;
        public OnClickHandlerParameter onUpdateSelect;
        public OnClickHandlerParameter onDrag;

        public OnClickHandlerParameter onBeginDrag;
        public OnClickHandlerParameter onEndDrag;

        public DragDelegate onDragArg1;
        public DragDelegate onBeginDragArg1;
        public DragDelegate onEndDragArg1;

        /// <summary>
        /// Used by the Arg1 fields so drag handlers can read the pointer data, such as its position
        /// or delta.
        /// </summary>
        public delegate void DragDelegate(GameObject go, PointerEventData eventData);

        public static EventTriggerListener Get(GameObject go)
        {
            EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
            if (listener == null)
            {
                listener = go.AddComponent<EventTriggerListener>();
            }
            return listener;
        }

        /// <summary>
        /// These overrides do not call the EventTrigger base methods, so entries in the inherited
        /// triggers list are not fired by this component.
        /// </summary>
        public override void OnPointerClick(PointerEventData eventData)
        {
            if (onClick != null)
            {
                onClick(gameObject);
            }
        }
        public override void OnPointerDown(PointerEventData eventData)
        {
            if (onDown != null)
            {
                onDown(gameObject);
            }
        }
        public override void OnPointerEnter(PointerEventData eventData)
        {
            if (onEnter != null)
            {
                onEnter(gameObject);
            }
        }
        public override void OnPointerExit(PointerEventData eventData)
        {
            if (onExit != null)
            {
                onExit(gameObject);
            }
        }
        public override void OnPointerUp(PointerEventData eventData)
        {
            if (onUp != null)
            {
                onUp(gameObject);
            }
        }
        public override void OnSelect(BaseEventData eventData)
        {
            if (onSelect != null)
            {
                onSelect(gameObject);
            }
        }
        public override void OnUpdateSelected(BaseEventData eventData)
        {
            if (onUpdateSelect != null)
            {
                onUpdateSelect(gameObject);
            }
        }
        public override void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            // The GameObject-only delegate runs before the one taking event data; begin drag and
            // end drag keep the same order.
            if (onDrag != null)
            {
                onDrag(gameObject);
            }

            if (onDragArg1 != null)
            {
                onDragArg1(gameObject, eventData);
            }
        }

        public override void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            if (onBeginDrag != null)
            {
                onBeginDrag(gameObject);
            }

            if (onBeginDragArg1 != null)
            {
                onBeginDragArg1(gameObject, eventData);
            }
        }

        public override void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            if (onEndDrag != null)
            {
                onEndDrag(gameObject);
            }

            if (onEndDragArg1 != null)
            {
                onEndDragArg1(gameObject, eventData);
            }
        }
    }
}
