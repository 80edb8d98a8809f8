// Part of the plain stand-in of the Unity engine: TextMeshPro (TMPro text and input field).
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        string m_text = "";
        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public float alpha
        {
            get => color.a;
            set { Color c = color; c.a = value; color = c; }
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : Selectable
    {
        public enum CharacterValidation { None, Digit, Integer, Decimal, Alphanumeric, Name, Regex, EmailAddress, CustomValidator }

        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }

        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onSubmit = new SubmitEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
        public int characterLimit;
        /// <summary>Set in the scene; with MultiLineNewline, Enter types a line break instead of submitting.</summary>
        public LineType lineType;
        public CharacterValidation characterValidation;

        [SerializeField] TMP_Text m_TextComponent;
        string m_text = "";
        int m_caret;
        bool m_focused, m_activateNext;

        public bool isFocused => m_focused;

        public string text
        {
            get => m_text;
            set
            {
                value = value ?? "";
                if (value == m_text) return;
                SetTextWithoutNotify(value);
                onValueChanged.Invoke(value);
            }
        }

        /// <summary>As the text setter, but onValueChanged is not raised.</summary>
        public void SetTextWithoutNotify(string value)
        {
            m_text = value ?? ""; m_caret = m_text.Length;
            if (textComponent != null) textComponent.text = m_text;
        }

        public int caretPosition
        {
            get => Mathf.Clamp(m_caret, 0, m_text.Length);
            set => m_caret = Mathf.Clamp(value, 0, m_text.Length);
        }

        /// <summary>The shown text; found among the children, or made as a child "Text" when the field has none.</summary>
        public TMP_Text textComponent
        {
            // TMP's getter only returns the assigned component, null if none is set; this stub
            // searches the children and, failing that, creates a text child.
            get
            {
                if (m_TextComponent == null && gameObject != null)
                {
                    m_TextComponent = GetComponentInChildren<TMP_Text>(true);
                    if (m_TextComponent == null)
                    {
                        var child = new GameObject("Text");
                        child.transform.SetParent(transform, false);
                        m_TextComponent = child.AddComponent<TextMeshProUGUI>();
                    }
                    m_TextComponent.text = m_text;
                }
                return m_TextComponent;
            }
            set { m_TextComponent = value; if (value != null) value.text = m_text; }
        }

        /// <summary>As in TMP: asks for focus if the field is active and interactable; it takes it (and the EventSystem selection) in its next LateUpdate.</summary>
        public void ActivateInputField()
        {
            if (!isActiveAndEnabled || !IsInteractable()) return;
            m_activateNext = true;
        }

        protected virtual void LateUpdate()
        {
            if (!m_activateNext) return;
            m_activateNext = false;
            if (m_focused) return;
            m_focused = true;
            m_caret = m_text.Length;
            EventSystem es = EventSystem.current;
            if (es != null && es.currentSelectedGameObject != gameObject) es.SetSelectedGameObject(gameObject);
        }

        public void DeactivateInputField(bool clearSelection = false)
        {
            EndEdit();
            EventSystem es = EventSystem.current;
            if (clearSelection && es != null && es.currentSelectedGameObject == gameObject) es.SetSelectedGameObject(null);
        }

        void EndEdit()
        {
            if (!m_focused) return;
            m_focused = false;
            onEndEdit.Invoke(m_text);
        }

        internal override void EngineSelectionChanged(bool selected)
        {
            if (!selected) { EndEdit(); return; }
            if (isActiveAndEnabled && IsInteractable()) { m_focused = true; m_caret = m_text.Length; }
        }

        protected virtual void OnDisable() { m_focused = false; }

        internal override void EngineUpdate()
        {
            if (!m_focused || !IsInteractable()) return;
            string typed = Input.EngineTypedText;
            if (!string.IsNullOrEmpty(typed))
            {
                // Every typed character is appended at the end and Backspace removes the last one,
                // whatever caretPosition holds; TMP inserts and deletes at the caret.
                foreach (char c in typed)
                {
                    if (!m_focused) break;
                    if (c == '\b') { if (m_text.Length > 0) text = m_text.Substring(0, m_text.Length - 1); }
                    else if (Accepts(c)) text = m_text + c;
                }
            }
            bool enter = Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter);
            if (m_focused && enter && lineType == LineType.MultiLineNewline)
            {
                if (characterLimit <= 0 || m_text.Length < characterLimit) text = m_text + "\n";
            }
            else if (m_focused && enter)
            {
                // Unfocused before the callbacks, so a listener may focus the field again.
                m_focused = false;
                string t = m_text;
                onSubmit.Invoke(t);
                onEndEdit.Invoke(t);
            }
        }

        bool Accepts(char c)
        {
            if (char.IsControl(c)) return false;
            if (characterLimit > 0 && m_text.Length >= characterLimit) return false;
            bool ascii = c < 128;
            switch (characterValidation)
            {
                case CharacterValidation.Digit: return c >= '0' && c <= '9';
                case CharacterValidation.Integer: return (c >= '0' && c <= '9') || (c == '-' && m_text.Length == 0);
                case CharacterValidation.Decimal:
                    return (c >= '0' && c <= '9') || (c == '-' && m_text.Length == 0) || (c == '.' && !m_text.Contains("."));
                case CharacterValidation.Alphanumeric: return ascii && char.IsLetterOrDigit(c);
                // Name only filters characters here; TMP's Name validation also capitalizes the
                // first letter of each word as it is typed.
                case CharacterValidation.Name: return char.IsLetter(c) || c == ' ' || c == '\'' || c == '-';
                case CharacterValidation.EmailAddress: return ascii && (char.IsLetterOrDigit(c) || "@.!#$%&'*+-/=?^_`{|}~".IndexOf(c) >= 0);
                // Regex and CustomValidator land here and accept every character in this stub,
                // while TMP checks them against the set pattern or validator.
                default: return true;
            }
        }
    }
}
