// Part of the Unity engine stand-in: UnityEngine.UI.InputField; setting text raises onValueChanged, ending the edit raises onEndEdit, as in Unity.
using System;
using System.Text;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public enum ContentType
        {
            Standard,
            Autocorrected,
            IntegerNumber,
            DecimalNumber,
            Alphanumeric,
            Name,
            EmailAddress,
            Password,
            Pin,
            Custom
        }

        public enum InputType
        {
            Standard,
            AutoCorrect,
            Password
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        private string _text = string.Empty;
        private SubmitEvent _onEndEdit = new SubmitEvent();
        private OnChangeEvent _onValueChanged = new OnChangeEvent();

        public ContentType contentType { get; set; } = ContentType.Standard;
        public InputType inputType { get; set; } = InputType.Standard;
        public TouchScreenKeyboardType keyboardType { get; set; } = TouchScreenKeyboardType.Default;
        public bool shouldHideMobileInput { get; set; }
        public int characterLimit { get; set; }
        public Text textComponent { get; set; }
        public Graphic placeholder { get; set; }

        // True when the last edit ended by cancelling (never, here: no keyboard is shown).
        public bool wasCanceled { get; private set; }
        public bool isFocused { get; private set; }

        public SubmitEvent onEndEdit
        {
            get { return _onEndEdit; }
            set { _onEndEdit = value; }
        }

        public OnChangeEvent onValueChanged
        {
            get { return _onValueChanged; }
            set { _onValueChanged = value; }
        }

        // As in Unity: null becomes "", numbers-only fields keep only the characters they accept, the character limit
        // cuts the rest, and a changed text raises onValueChanged.
        public string text
        {
            get { return _text; }
            set
            {
                var newText = Validate(value ?? string.Empty);
                if (characterLimit > 0 && newText.Length > characterLimit)
                {
                    newText = newText.Substring(0, characterLimit);
                }
                if (_text == newText)
                {
                    return;
                }
                _text = newText;
                if (textComponent != null)
                {
                    textComponent.text = _text;
                }
                onValueChanged.Invoke(_text);
            }
        }

        private string Validate(string input)
        {
            if (contentType != ContentType.IntegerNumber && contentType != ContentType.Pin)
            {
                return input;
            }
            var sb = new StringBuilder(input.Length);
            foreach (var c in input)
            {
                if (c >= '0' && c <= '9')
                {
                    sb.Append(c);
                }
                else if (c == '-' && sb.Length == 0 && contentType == ContentType.IntegerNumber)
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        // Focusing the field (the player starts typing).
        public void ActivateInputField()
        {
            isFocused = true;
            wasCanceled = false;
        }

        // Ending the edit of a focused field raises onEndEdit with the text, as in Unity.
        public void DeactivateInputField()
        {
            if (!isFocused)
            {
                return;
            }
            isFocused = false;
            onEndEdit.Invoke(_text);
        }
    }
}
