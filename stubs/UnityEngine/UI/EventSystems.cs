// Part of the Unity engine stand-in: UnityEngine.EventSystems, with no pointer over the UI (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected UIBehaviour()
        {
        }

        // Unity's test: the component is enabled and its object active in the hierarchy.
        public virtual bool IsActive()
        {
            return enabled && gameObject.activeInHierarchy;
        }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public class BaseEventData
    {
        private readonly EventSystem _eventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            _eventSystem = eventSystem;
        }

        public GameObject selectedObject
        {
            get { return _eventSystem != null ? _eventSystem.currentSelectedGameObject : null; }
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }
        public int clickCount { get; set; }
        public GameObject pointerPress { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public float distance;
        public Vector2 screenPosition;
    }

    // The UI event system. Nothing is drawn, so no pointer is ever over a UI element and the UI raycast finds nothing;
    // nothing is selected unless the code selects it.
    public class EventSystem : UIBehaviour
    {
        private static EventSystem _current;
        private GameObject _selected;

        // In Unity the scene's EventSystem object makes itself current; a scene built without one gets one here,
        // so that code reading EventSystem.current always finds it.
        public static EventSystem current
        {
            get
            {
                if (_current == null)
                {
                    var go = new GameObject("EventSystem");
                    _current = go.AddComponent<EventSystem>();
                }
                return _current;
            }
            set { _current = value; }
        }

        protected virtual void OnEnable()
        {
            _current = this;
        }

        protected virtual void OnDisable()
        {
            if (ReferenceEquals(_current, this))
            {
                _current = null;
            }
        }

        public GameObject currentSelectedGameObject
        {
            get { return _selected != null ? _selected : null; }
        }

        /// <summary>
        /// Only stores the object; unlike Unity, no deselect or select event goes to the old or the
        /// new object.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            _selected = selected;
        }

        public bool IsPointerOverGameObject()
        {
            return false;
        }

        public bool IsPointerOverGameObject(int pointerId)
        {
            return false;
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
        }
    }
}
