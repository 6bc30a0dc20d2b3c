// Stand-in for Unity's UI controls (UnityEngine.UI Selectable, Button, Toggle, ToggleGroup, Slider, Dropdown,
// InputField, ScrollRect): they hold their state and fire their events; nothing is drawn.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public partial class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;

        /// <summary>Interactable, and no enabled CanvasGroup above turns interaction off (as in Unity).</summary>
        internal bool IsInteractable()
        {
            if (!interactable) return false;
            for (Transform t = transform; t != null; t = t.m_Parent)
            {
                foreach (Component c in t.gameObject.m_Components)
                    if (c is CanvasGroup group && !c.m_Destroyed && group.enabled && !group.interactable) return false;
            }
            return true;
        }
    }

    public partial class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        /// <summary>A click of the pointer: onClick if the button is active and interactable.</summary>
        internal void Press()
        {
            if (isActiveAndEnabled && IsInteractable()) onClick.Invoke();
        }
    }

    public partial class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }

        ToggleGroup m_Group;
        bool m_IsOn;

        public ToggleEvent onValueChanged = new ToggleEvent();

        internal ToggleGroup group { get { return m_Group; } set { SetToggleGroup(value, true); } }

        /// <summary>Fires onValueChanged on a change; in a group a toggle turned on turns the others off, and the
        /// last one on stays on unless the group allows switching off (as in Unity, the event fires then too).</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (m_Group != null && isActiveAndEnabled && (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.m_AllowSwitchOff)))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this);
                }
                onValueChanged.Invoke(m_IsOn);
            }
        }

        void OnEnable()
        {
            // A toggle below an object whose prefab text lists ToggleGroup belongs to that group, as the art links a tab row.
            for (Transform t = transform.parent; m_Group == null && t != null; t = t.parent)
                if (t.gameObject.FindComponent(typeof(ToggleGroup)) is ToggleGroup group && group.m_Listed) m_Group = group;
            SetToggleGroup(m_Group, false);
        }
        void OnDisable() { SetToggleGroup(null, false); }

        void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
        {
            ToggleGroup oldGroup = m_Group;
            if (m_Group != null) m_Group.UnregisterToggle(this);
            if (setMemberValue) m_Group = newGroup;
            if (newGroup != null && isActiveAndEnabled) newGroup.RegisterToggle(this);
            if (newGroup != null && newGroup != oldGroup && m_IsOn && isActiveAndEnabled) newGroup.NotifyToggleOn(this);
        }

        /// <summary>A click of the pointer: flips isOn if the toggle is active and interactable.</summary>
        internal void Press()
        {
            if (isActiveAndEnabled && IsInteractable()) isOn = !isOn;
        }
    }

    public partial class ToggleGroup : UIBehaviour
    {
        /// <summary>The enabled toggles of the group; a copy made by Instantiate starts empty and its toggles join on enable.</summary>
        sealed class ToggleList : List<Toggle>, ICloneableState
        {
            public object CloneState() { return new ToggleList(); }
        }

        readonly ToggleList m_Toggles = new ToggleList();

        internal bool m_AllowSwitchOff;
        /// <summary>Listed by a prefab text: the toggles below it belong to it.</summary>
        internal bool m_Listed;

        internal void RegisterToggle(Toggle toggle) { if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle); }
        internal void UnregisterToggle(Toggle toggle) { m_Toggles.Remove(toggle); }

        public void NotifyToggleOn(Toggle toggle)
        {
            // Unity refuses a toggle outside the group; a placeholder's toggles come without their group, so it joins here.
            if (!m_Toggles.Contains(toggle)) toggle.group = this;
            foreach (Toggle t in m_Toggles.ToArray())
                if (t != toggle) t.isOn = false;
        }

        public void SetAllTogglesOff()
        {
            bool oldAllowSwitchOff = m_AllowSwitchOff;
            m_AllowSwitchOff = true;
            foreach (Toggle t in m_Toggles.ToArray()) t.isOn = false;
            m_AllowSwitchOff = oldAllowSwitchOff;
        }

        internal bool AnyTogglesOn() { return m_Toggles.Exists(t => t.isOn); }
        public IEnumerable<Toggle> ActiveToggles() { return m_Toggles.Where(t => t.isOn); }
    }

    public partial class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        float m_Value;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        /// <summary>Clamped to 0..1 (the callers set no other range); fires onValueChanged on a change.</summary>
        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp01(value);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public partial class Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }

        public class DropdownEvent : UnityEvent<int> { }

        /// <summary>A copy made by Instantiate gets its own options, as in Unity.</summary>
        sealed class OptionDataList : List<OptionData>, ICloneableState
        {
            public object CloneState()
            {
                var copy = new OptionDataList();
                copy.AddRange(this.Select(o => new OptionData(o.text)));
                return copy;
            }
        }

        readonly OptionDataList m_Options = new OptionDataList();
        int m_Value;

        public List<OptionData> options { get { return m_Options; } }
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        /// <summary>Clamped to the options and fires onValueChanged on a change. A blank placeholder dropdown has no
        /// options; it keeps the value as given (Unity would ignore it).</summary>
        public int value
        {
            get { return m_Value; }
            set
            {
                int v = m_Options.Count > 0 ? Mathf.Clamp(value, 0, m_Options.Count - 1) : value;
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }

        public void AddOptions(List<string> options) { foreach (string s in options) m_Options.Add(new OptionData(s)); }
        public void ClearOptions() { m_Options.Clear(); m_Value = 0; }
    }

    public partial class InputField : Selectable
    {
        public enum ContentType { Standard = 0, IntegerNumber = 2, Password = 7 }

        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }

        static InputField s_Focused;
        string m_Text = string.Empty;

        public ContentType contentType { get; set; }
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

        /// <summary>Fires onValueChanged on a change.</summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? string.Empty;
                if (v == m_Text) return;
                m_Text = v;
                onValueChanged.Invoke(v);
            }
        }

        /// <summary>One field at a time has the focus.</summary>
        public bool isFocused { get { return s_Focused == this; } }

        public void ActivateInputField()
        {
            if (!isActiveAndEnabled || !IsInteractable() || isFocused) return;
            if (s_Focused != null) s_Focused.DeactivateInputField();
            s_Focused = this;
        }

        /// <summary>Ends the edit of a focused field: onEndEdit, as in Unity.</summary>
        public void DeactivateInputField()
        {
            if (!isFocused) return;
            s_Focused = null;
            onEndEdit.Invoke(m_Text);
        }

        public void ForceLabelUpdate() { }
    }

    public partial class ScrollRect : UIBehaviour, IComponentSetup
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public bool inertia { get; set; } = true;
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        void IComponentSetup.OnAdded()
        {
            // A placeholder scroll view gets the usual Viewport/Content children.
            if (gameObject.m_Placeholder && content == null) content = transform.Find("Viewport/Content") as RectTransform;
        }
    }
}
