// Part of the Unity engine stand-in: UnityEngine.UI.Slider; keeps its value in [minValue, maxValue] and raises onValueChanged as Unity does.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        public enum Direction
        {
            LeftToRight,
            RightToLeft,
            BottomToTop,
            TopToBottom
        }

        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float _minValue;
        private float _maxValue = 1f;
        private bool _wholeNumbers;
        private float _value;
        private RectTransform _fillRect;
        private SliderEvent _onValueChanged = new SliderEvent();

        public Direction direction { get; set; } = Direction.LeftToRight;
        public RectTransform handleRect { get; set; }

        public SliderEvent onValueChanged
        {
            get { return _onValueChanged; }
            set { _onValueChanged = value; }
        }

        // The fill bar. A slider of a prefab has one; a slider made without one gets a child "Fill" carrying an Image.
        public RectTransform fillRect
        {
            get
            {
                // Unity's getter returns null when no fill was assigned; this child is made only
                // by the stub.
                if (_fillRect == null)
                {
                    var fill = new GameObject("Fill");
                    fill.transform.SetParent(transform, false);
                    fill.AddComponent<Image>();
                    _fillRect = fill.transform as RectTransform;
                }
                return _fillRect;
            }
            set { _fillRect = value; }
        }

        public float minValue
        {
            get { return _minValue; }
            set
            {
                if (_minValue == value)
                {
                    return;
                }
                _minValue = value;
                Set(_value, true);
            }
        }

        public float maxValue
        {
            get { return _maxValue; }
            set
            {
                if (_maxValue == value)
                {
                    return;
                }
                _maxValue = value;
                Set(_value, true);
            }
        }

        public bool wholeNumbers
        {
            get { return _wholeNumbers; }
            set
            {
                if (_wholeNumbers == value)
                {
                    return;
                }
                _wholeNumbers = value;
                Set(_value, true);
            }
        }

        public virtual float value
        {
            get { return _wholeNumbers ? (float)Math.Round(_value) : _value; }
            set { Set(value, true); }
        }

        public float normalizedValue
        {
            get
            {
                // Unity tests Mathf.Approximately(minValue, maxValue) here, so nearly equal bounds
                // also give 0 there but not in this stub.
                if (_minValue == _maxValue)
                {
                    return 0f;
                }
                return Mathf.Clamp((value - _minValue) / (_maxValue - _minValue), 0f, 1f);
            }
            set { this.value = Mathf.Lerp(_minValue, _maxValue, value); }
        }

        private float ClampValue(float input)
        {
            var newValue = Mathf.Clamp(input, _minValue, _maxValue);
            if (_wholeNumbers)
            {
                newValue = (float)Math.Round(newValue);
            }
            return newValue;
        }

        // As in Unity: clamps (and rounds for whole numbers); raises onValueChanged only when the value changed.
        protected virtual void Set(float input, bool sendCallback)
        {
            var newValue = ClampValue(input);
            if (_value == newValue)
            {
                return;
            }
            // Unity also repositions the fill and handle rects at this point; this stub keeps only
            // the value.
            _value = newValue;
            if (sendCallback)
            {
                onValueChanged.Invoke(newValue);
            }
        }
    }
}
