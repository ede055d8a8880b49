// Stand-in for Unity's UnityEngine.UI InputField and Dropdown (shared with TMPro's TMP_InputField/TMP_Dropdown through a plain base): text, options, events; written from this project's callers.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // What InputField and TMP_InputField share; each shows its text in its own kind of text component.
    public abstract class InputFieldBase : Selectable, IPointerClickHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        public ContentType contentType;
        public bool readOnly;
        public Graphic placeholder;
        [SerializeField] string m_Text = "";
        int anchor, focus;

        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? "";
                if (m_Text == value) return;
                m_Text = value;
                anchor = Math.Min(anchor, value.Length); focus = Math.Min(focus, value.Length);
                ForceLabelUpdate();
                onValueChanged.Invoke(value);
            }
        }

        protected abstract void ShowText(string shown);
        public void ForceLabelUpdate() { ShowText(contentType == ContentType.Password ? new string('*', m_Text.Length) : m_Text); }
        protected virtual void Start() { ForceLabelUpdate(); }

        int Clamp(int p) { return Math.Max(0, Math.Min(p, m_Text.Length)); }
        public int caretPosition { get { return focus; } set { anchor = focus = Clamp(value); } }
        public int selectionAnchorPosition { get { return anchor; } set { anchor = Clamp(value); } }
        public int selectionFocusPosition { get { return focus; } set { focus = Clamp(value); } }
        public bool isFocused { get; private set; }

        public void ActivateInputField()
        {
            // Focus is taken at once, unlike Unity, where the field only becomes focused on a
            // later update, so isFocused is still false right after the call.
            if (!IsActive() || !IsInteractable()) return;
            isFocused = true;
            EventSystem.current.SetSelectedGameObject(gameObject);
        }
        public virtual void OnPointerClick(PointerEventData eventData) { ActivateInputField(); }
        public override void OnSelect(BaseEventData eventData) { isFocused = IsInteractable(); }
        public override void OnDeselect(BaseEventData eventData) { isFocused = false; }

        // One key as the field gets it: backspace/delete and arrows edit, a character replaces the selection.
        public bool ProcessEvent(Event e)
        {
            if (readOnly) return false;
            int a = Math.Min(anchor, focus), b = Math.Max(anchor, focus);
            switch (e.keyCode)
            {
                case KeyCode.LeftArrow: caretPosition = focus - 1; return true;
                case KeyCode.RightArrow: caretPosition = focus + 1; return true;
                case KeyCode.Home: caretPosition = 0; return true;
                case KeyCode.End: caretPosition = m_Text.Length; return true;
                case KeyCode.Backspace: if (a == b && a > 0) a--; break;
                case KeyCode.Delete: if (a == b && b < m_Text.Length) b++; break;
            }
            // The character is not checked against contentType here, unlike Unity, which for
            // instance rejects letters typed into an IntegerNumber field.
            string ins = e.keyCode == KeyCode.Backspace || e.keyCode == KeyCode.Delete || e.character == '\0' ? "" : e.character.ToString();
            if (a == b && ins == "") return false;
            text = m_Text.Substring(0, a) + ins + m_Text.Substring(b);
            caretPosition = a + ins.Length;
            return true;
        }

        // The console's typing: the whole text, then the end of the edit.
        internal void Type(string value)
        {
            ActivateInputField();
            text = value;
            caretPosition = m_Text.Length;
            onEndEdit.Invoke(m_Text);
            isFocused = false;
        }
    }

    public class InputField : InputFieldBase
    {
        public Text textComponent;
        protected override void ShowText(string shown) { if (textComponent != null) textComponent.text = shown; }
    }

    // What Dropdown and TMP_Dropdown share; each shows its caption in its own kind of text component.
    public abstract class DropdownBase : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        public DropdownEvent onValueChanged = new DropdownEvent();
        public List<OptionData> options = new List<OptionData>();
        [SerializeField] int m_Value;

        public int value { get { return m_Value; } set { Set(value, true); } }
        public void SetValueWithoutNotify(int input) { Set(input, false); }
        void Set(int v, bool notify)
        {
            if (v == m_Value || options.Count == 0) return;
            m_Value = Mathf.Clamp(v, 0, options.Count - 1);
            RefreshShownValue();
            if (notify) onValueChanged.Invoke(m_Value);
        }

        protected abstract void ShowCaption(string caption);
        public void RefreshShownValue() { ShowCaption(m_Value < options.Count ? options[m_Value].text : ""); }
        protected virtual void Start() { RefreshShownValue(); }

        public void ClearOptions() { options.Clear(); m_Value = 0; RefreshShownValue(); }
        public void AddOptions(List<string> list) { foreach (string s in list) options.Add(new OptionData(s)); RefreshShownValue(); }

        // No list is drawn: the dropdown is only marked open until a choice (or Hide).
        public bool IsExpanded { get; private set; }
        public void Show() { if (IsActive() && IsInteractable()) IsExpanded = true; }
        public void Hide() { IsExpanded = false; }
        public virtual void OnPointerClick(PointerEventData eventData) { Show(); }

        internal void Choose(int index) { Hide(); value = index; }
    }

    public class Dropdown : DropdownBase
    {
        public Text captionText;
        protected override void ShowCaption(string caption) { if (captionText != null) captionText.text = caption; }
    }
}
