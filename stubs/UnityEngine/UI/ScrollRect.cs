// Part of the Unity engine stand-in: UnityEngine.UI.ScrollRect; keeps its scroll position (nothing scrolls by itself) and raises onValueChanged when it is moved.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        public enum MovementType
        {
            Unrestricted,
            Elastic,
            Clamped
        }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        private Vector2 _normalizedPosition = new Vector2(0f, 1f);
        private ScrollRectEvent _onValueChanged = new ScrollRectEvent();

        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public MovementType movementType { get; set; } = MovementType.Elastic;

        public ScrollRectEvent onValueChanged
        {
            get { return _onValueChanged; }
            set { _onValueChanged = value; }
        }

        // (0, 1) is the top left, as in Unity; a change raises onValueChanged.
        public Vector2 normalizedPosition
        {
            get { return _normalizedPosition; }
            set
            {
                if (_normalizedPosition.x == value.x && _normalizedPosition.y == value.y)
                {
                    return;
                }
                // Only the stored value changes and content does not move; Unity shifts content to
                // match.
                _normalizedPosition = value;
                onValueChanged.Invoke(_normalizedPosition);
            }
        }

        public float horizontalNormalizedPosition
        {
            get { return _normalizedPosition.x; }
            set { normalizedPosition = new Vector2(value, _normalizedPosition.y); }
        }

        public float verticalNormalizedPosition
        {
            get { return _normalizedPosition.y; }
            set { normalizedPosition = new Vector2(_normalizedPosition.x, value); }
        }

        /// <summary>
        /// Empty here, while Unity sets the scroll velocity to zero.
        /// </summary>
        public void StopMovement()
        {
        }
    }
}
