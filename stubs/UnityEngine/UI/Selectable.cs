// Stand-in for Unity's UnityEngine.UI selectables (Selectable, Button, Toggle, Slider, Scrollbar): values and events, no drawing; written from this project's callers.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, selectedColor, disabledColor;
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, ISelectHandler, IDeselectHandler
    {
        public bool interactable = true;
        public ColorBlock colors = new ColorBlock { normalColor = Color.white, highlightedColor = Color.white, pressedColor = Color.grey, selectedColor = Color.white, disabledColor = Color.grey };
        public Graphic targetGraphic;
        public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }

        /// <summary>
        /// Only the interactable field counts, unlike Unity, which also turns a selectable off when
        /// an enclosing CanvasGroup is not interactable.
        /// </summary>
        public virtual bool IsInteractable() { return interactable; }

        // The next active interactable selectable in hierarchy order.
        public Selectable FindSelectableOnDown()
        {
            // The order is hierarchy order, unlike Unity, which picks the next selectable from its
            // navigation settings and screen position.
            List<Selectable> all = new List<Selectable>();
            foreach (GameObject go in GameObject.all)
                if (go != null && go.activeInHierarchy)
                    foreach (Selectable s in go.GetComponents<Selectable>())
                        if (s == this || (s.enabled && s.IsInteractable())) all.Add(s);
            int i = all.IndexOf(this);
            return i < 0 || i + 1 >= all.Count ? null : all[i + 1];
        }

        public virtual void Select() { EventSystem.current.SetSelectedGameObject(gameObject); }
        public virtual void OnPointerDown(PointerEventData eventData) { if (IsInteractable()) EventSystem.current.SetSelectedGameObject(gameObject, eventData); }
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable()) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] bool m_IsOn;
        /// <summary>
        /// The other toggles in the group are left on, unlike Unity, where turning one on turns the
        /// others in its group off.
        /// </summary>
        public bool isOn { get { return m_IsOn; } set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); } }
        public ToggleGroup group;
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable() && !(isOn && group != null && !group.allowSwitchOff)) isOn = !isOn;
        }
    }

    // A group of toggles: a click doesn't turn off the one that is on, unless allowSwitchOff.
    public class ToggleGroup : UIBehaviour { public bool allowSwitchOff; }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        [SerializeField] float m_MinValue, m_MaxValue = 1, m_Value;
        [SerializeField] bool m_WholeNumbers;

        public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value, false); } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value, false); } }
        public bool wholeNumbers { get { return m_WholeNumbers; } set { m_WholeNumbers = value; Set(m_Value, false); } }
        public float value { get { return m_Value; } set { Set(value, true); } }

        // Clamped to the range (rounded for whole numbers); the event only for a change.
        void Set(float input, bool notify)
        {
            float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_WholeNumbers) v = Mathf.Round(v);
            if (m_Value == v) return;
            m_Value = v;
            if (notify) onValueChanged.Invoke(v);
        }
    }

    public class Scrollbar : Selectable
    {
        [Serializable] public class ScrollEvent : UnityEvent<float> { }
        public ScrollEvent onValueChanged = new ScrollEvent();
        [SerializeField] float m_Value;
        public float value { get { return m_Value; } set { float v = Mathf.Clamp01(value); if (m_Value == v) return; m_Value = v; onValueChanged.Invoke(v); } }
    }
}
