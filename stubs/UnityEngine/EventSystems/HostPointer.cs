// Not a Unity type: the Unity stand-in's own API. The host's hand (start/ and the tests call it): a click or a
// typed text on a UI object, sent the way Unity's event system and input would send them.
using System;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public static class HostPointer
    {
        /// <summary>
        /// Clicks an active object: a Button's onClick, a Toggle's flip, then OnPointerDown, OnPointerUp and
        /// OnPointerClick of its enabled handlers, then the OnMouseDown, OnMouseUp and OnMouseUpAsButton messages.
        /// False if the object is not active.
        /// </summary>
        public static bool Click(GameObject target)
        {
            if (target == null || !target.activeInHierarchy) return false;
            (target.FindComponent(typeof(Button)) as Button)?.Press();
            (target.FindComponent(typeof(Toggle)) as Toggle)?.Press();
            var data = new PointerEventData(EventSystem.current);
            Send<IPointerDownHandler>(target, h => h.OnPointerDown(data));
            Send<IPointerUpHandler>(target, h => h.OnPointerUp(data));
            Send<IPointerClickHandler>(target, h => h.OnPointerClick(data));
            Engine.SendMessage(target, "OnMouseDown", null, false);
            Engine.SendMessage(target, "OnMouseUp", null, false);
            Engine.SendMessage(target, "OnMouseUpAsButton", null, false);
            return true;
        }

        /// <summary>Types into an InputField: sets its text (onValueChanged), then ends the edit (onEndEdit).</summary>
        public static bool Type(GameObject target, string text)
        {
            var input = target == null ? null : target.FindComponent(typeof(InputField)) as InputField;
            if (input == null) return false;
            input.text = text;
            input.onEndEdit.Invoke(input.text);
            return true;
        }

        /// <summary>Calls each enabled handler on the object; one that throws is logged and the others still run.</summary>
        static void Send<T>(GameObject target, Action<T> call)
        {
            foreach (Component c in target.m_Components.ToList())
            {
                if (!(c is T handler) || c.m_Destroyed || (c is Behaviour b && !b.isActiveAndEnabled)) continue;
                try { call(handler); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
