// Part of the Unity engine stand-in: UnityEngine.UI.Dropdown; keeps its options and value, shows the chosen option in captionText and raises onValueChanged as Unity does.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData()
            {
            }

            public OptionData(string text)
            {
                this.text = text;
            }

            public OptionData(Sprite image)
            {
                this.image = image;
            }

            public OptionData(string text, Sprite image)
            {
                this.text = text;
                this.image = image;
            }

            public string text { get; set; }
            public Sprite image { get; set; }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        private List<OptionData> _options = new List<OptionData>();
        private int _value;
        private Text _captionText;
        private DropdownEvent _onValueChanged = new DropdownEvent();

        public List<OptionData> options
        {
            get { return _options; }
            set
            {
                _options = value ?? new List<OptionData>();
                RefreshShownValue();
            }
        }

        public DropdownEvent onValueChanged
        {
            get { return _onValueChanged; }
            set { _onValueChanged = value; }
        }

        public Image captionImage { get; set; }

        // The label showing the chosen option. A dropdown of a prefab has one; one made without gets a child "Label" Text.
        public Text captionText
        {
            get
            {
                // Unity's own getter only returns what was assigned, null when there is none;
                // creating the Label child here is particular to this stub.
                if (_captionText == null)
                {
                    var label = new GameObject("Label");
                    label.transform.SetParent(transform, false);
                    _captionText = label.AddComponent<Text>();
                    RefreshShownValue();
                }
                return _captionText;
            }
            set
            {
                _captionText = value;
                RefreshShownValue();
            }
        }

        // As in Unity: an unchanged value, or a dropdown without options, does nothing; otherwise the value is clamped to
        // the options, shown, and onValueChanged raised.
        public int value
        {
            get { return _value; }
            set
            {
                if (value == _value || options.Count == 0)
                {
                    return;
                }
                _value = Mathf.Clamp(value, 0, options.Count - 1);
                RefreshShownValue();
                onValueChanged.Invoke(_value);
            }
        }

        public void RefreshShownValue()
        {
            var all = options;
            var data = all.Count > 0 ? all[Mathf.Clamp(_value, 0, all.Count - 1)] : null;
            if (_captionText != null)
            {
                _captionText.text = data != null && data.text != null ? data.text : string.Empty;
            }
            // Unity also sets captionImage.enabled to whether it got a sprite; this stub leaves
            // enabled unchanged.
            if (captionImage != null)
            {
                captionImage.sprite = data != null ? data.image : null;
            }
        }

        public void AddOptions(List<OptionData> options)
        {
            this.options.AddRange(options);
            RefreshShownValue();
        }

        public void AddOptions(List<string> options)
        {
            foreach (var option in options)
            {
                this.options.Add(new OptionData(option));
            }
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            options.Clear();
            _value = 0;
            RefreshShownValue();
        }
    }
}
