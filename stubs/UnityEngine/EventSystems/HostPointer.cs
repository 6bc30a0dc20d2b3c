// Not a Unity type: the Unity stand-in's own API. The host's hand (start/ and the tests call it): a click, a drag or
// a typed text on a UI object, sent the way Unity's event system and input would send them.
using System;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public static class HostPointer
    {
        /// <summary>Frames a drag takes between its press and its release.</summary>
        const int DragFrames = 4;

        /// <summary>The object under the pointer: Physics.Raycast hits it, from any camera and whatever the layer mask.</summary>
        public static GameObject Under { get; private set; }

        /// <summary>The UI object the pointer is over (the one clicked, or dragged from and then to): GraphicRaycaster hits it.</summary>
        public static GameObject Over { get; private set; }

        /// <summary>
        /// Clicks an active object over two frames, in Unity's order. The press: OnPointerDown of its enabled handlers and
        /// OnMouseDown, then a frame in which Input.GetMouseButtonDown(0) is true. The release: OnPointerUp, then the
        /// click (a Button's onClick, a Toggle's flip, OnPointerClick), OnMouseUpAsButton and OnMouseUp, then a frame in
        /// which GetMouseButtonUp(0) is true. Meanwhile the pointer is over the target and the 3D object under it is
        /// `under` (the target itself when null). False if the object is not active.
        /// </summary>
        public static bool Click(GameObject target, GameObject under = null)
        {
            if (target == null || !target.activeInHierarchy) return false;
            Under = under ?? target;
            Over = target;
            var data = Press(target);
            Send<IPointerUpHandler>(target, h => h.OnPointerUp(data));
            if (target.activeInHierarchy)
            {
                (target.FindComponent(typeof(Button)) as Button)?.Press();
                (target.FindComponent(typeof(Toggle)) as Toggle)?.Press();
                Send<IPointerClickHandler>(target, h => h.OnPointerClick(data));
                Engine.SendMessage(target, "OnMouseUpAsButton", null, false);
            }
            Engine.SendMessage(target, "OnMouseUp", null, false);
            Release();
            return true;
        }

        /// <summary>
        /// Drags from one active object to another: the press over `from` as in a click, begin-drag, then a few frames
        /// with the button held in which the pointer moves from `from`'s screen point to `to`'s (OnDrag and OnMouseDrag
        /// each frame, the object under the pointer `to` for the second half), then the release over `to`: OnPointerUp,
        /// OnEndDrag and OnMouseUp on `from`, no click. False if either object is not active.
        /// </summary>
        public static bool Drag(GameObject from, GameObject to)
        {
            if (from == null || !from.activeInHierarchy || to == null || !to.activeInHierarchy) return false;
            Vector3 start = ScreenPoint(from), end = ScreenPoint(to);
            Input.mousePosition = start;
            Under = Over = from;
            var data = Press(from);
            Send<IBeginDragHandler>(from, h => h.OnBeginDrag(data));
            for (int i = 1; i <= DragFrames; i++)
            {
                Input.mousePosition = start + (end - start) * ((float)i / DragFrames);
                data.position = Input.mousePosition;
                if (i * 2 >= DragFrames) Under = Over = to;
                Send<IDragHandler>(from, h => h.OnDrag(data));
                Engine.SendMessage(from, "OnMouseDrag", null, false);
                Engine.Step();
            }
            Send<IPointerUpHandler>(from, h => h.OnPointerUp(data));
            Send<IEndDragHandler>(from, h => h.OnEndDrag(data));
            Engine.SendMessage(from, "OnMouseUp", null, false);
            Release();
            return true;
        }

        static PointerEventData Press(GameObject target)
        {
            var data = new PointerEventData(EventSystem.current) { position = Input.mousePosition, pressPosition = Input.mousePosition };
            Send<IPointerDownHandler>(target, h => h.OnPointerDown(data));
            Engine.SendMessage(target, "OnMouseDown", null, false);
            Input.HoldMouse(0, true);
            Engine.Step();
            return data;
        }

        static void Release()
        {
            Input.HoldMouse(0, false);
            Engine.Step();
            Under = Over = null;
        }

        /// <summary>Where the main camera sees the object on the screen (the pointer's position over it).</summary>
        static Vector3 ScreenPoint(GameObject go)
        {
            Camera camera = Camera.main;
            return camera == null ? Input.mousePosition : camera.WorldToScreenPoint(go.transform.position);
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
