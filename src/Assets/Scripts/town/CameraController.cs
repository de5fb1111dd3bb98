/*
 * Controls the town camera, switching between a free town view and a fixed battle view by
 * animating position, rotation and field of view over about a second while the screen fades. In
 * the town view the player pans with one finger and pinch-zooms with two. Both gestures cast
 * screen rays onto the y=0 ground plane, and SetPositionClamped keeps the viewed ground corners
 * inside a bounding box. OnCameraReady handlers run at once when no animation is running, or once
 * when the current one ends.
 */
using drataVio.core;
using scene;
using scene.ui;
using System.Collections;
using UnityEngine;

namespace drataVio.town
{
    public class CameraController : MonoBehaviour
    {
        /// <summary>
        /// Pinch zoom clamps the field of view to this range, and MAX also scales the limit
        /// widening in CheckBoundaries.
        /// </summary>
        public const float MAX_FIELD_OF_VIEW = 13.0f;
        public const float MIN_FIELD_OF_VIEW = 4.0f;

        public const string IGNORE_DURING_VISIT_LAYER = "ignoreDuringVisit";

        // Defines the area in which the camera can move relative to the center
        private const float MIN_X = -1.5f;
        private const float MAX_X = 1.0f;
        private const float MIN_Y = -0.3f;
        private const float MAX_Y = 0.5f;


        public Camera camera;
        public ScreenFader screenFader;
        /// <summary>
        /// Its world bounds are the area whose edges the viewed ground corners may not cross in
        /// SetPositionClamped.
        /// </summary>
        public BoxCollider boundingBox;


        // Defines the state of the screen, wether the user is walking around or viewing the battleground
        public static readonly CameraView TOWN = new CameraView(new Vector3(10.61f, 11.53f, -15.28f), Quaternion.Euler(32.71193f, 326.4115f, 0.0009613037f), 12.0f, true);
        /// <summary>
        /// Battle is not changeable, so Update ignores touch input while it is the current view.
        /// </summary>
        public static readonly CameraView BATTLE = new CameraView(new Vector3(14.56f, 12.2f, -15.0f), Quaternion.Euler(33.2f, 317.1002f, 0), 6.0f, false);

        public delegate void OnCameraReadyDelegate(CameraController camera);
        protected OnCameraReadyDelegate _onCameraReady;
        /// <summary>
        /// Subscribing with no animation running calls the handler at once and stores nothing;
        /// during an animation the handler is queued and runs once when AnimateStateChange
        /// finishes.
        /// </summary>
        public event OnCameraReadyDelegate OnCameraReady
        {
            add
            {
                if (!_animationRunning)
                {
                    value(this);
                }
                else
                {
                    _onCameraReady += value;
                }
            }
            remove
            {
                _onCameraReady -= value; 
            }
        }

        // Global used variables
        private CameraView _currentState = TOWN;
        /// <summary>
        /// Horizontal plane through the origin; every pan, zoom and clamp maps screen points to
        /// ground points on it.
        /// </summary>
        private readonly Plane _groundPlane = new Plane(Vector3.up, Vector3.zero);

        // Used when zooming
        private Vector2 _zoomStartTouchPoint0;
        private Vector2 _zoomStartTouchPoint1;
        private float _zoomStartFieldOfView;
        private float _zoomStartSqrDistance;
        private Vector2 _zoomCenter;
        /// <summary>
        /// Stays true from the start of a pinch until touch 0 ends, so a finger left over from a
        /// pinch cannot pan.
        /// </summary>
        private bool _zoomed;
        private bool _animationRunning;
        private Coroutine _animation;

        // Used when moving
        private Vector3 _startMovePosition;
        /// <summary>
        /// Set in Start to face the camera's initial view direction through its initial position;
        /// clamped camera positions are projected back onto it.
        /// </summary>
        private Plane _cameraPlane;


        // Sets the state of the scene, wether the user is walking around or viewning the battleground
        public void SetView(CameraView state, bool animated = true, ScreenFader.BlackFinishedDelegate blackFinishedDelegate = null, bool skipBlackFade = false)
        {
            // Requesting the current view moves nothing but still calls the fade callback.
            if (_currentState == state)
            {
                if (blackFinishedDelegate != null)
                {
                    blackFinishedDelegate();
                }
                return;
            }

            // The running transition is stopped first so two coroutines do not write the transform
            // at once; handlers queued for it stay queued until a later animation completes.
            if (_animation != null)
            {
                GameController.instance.StopCoroutine(_animation);
            }
            _animationRunning = false;
            _currentState = state;

            if (animated)
            {
                screenFader.StartAnimation(blackFinishedDelegate, skipBlackFade);
                _animation = GameController.instance.StartCoroutine(AnimateStateChange());
            }
            else
            {
                // Without animation the camera jumps straight to the view, and queued
                // OnCameraReady handlers are not invoked.
                this.transform.position = state.position;
                this.transform.rotation = state.rotation;
                camera.fieldOfView = state.fieldOfView;
            }
        }

        // Makes the specified layer invisible by the camera
        public void IgnoreLayer(string layerToIgnore)
        {
            // Clears the layer's bit in the culling mask; for layer 8 that is mask &= ~256.
            camera.cullingMask &= ~(1 << LayerMask.NameToLayer(layerToIgnore));
        }
          
        // Makes the specified layer visible again by the camera
        public void UnignoreLayer(string layerToShow)
        {
            // Sets the layer's bit again, for example mask |= 256 for layer 8.
            camera.cullingMask |= 1 << LayerMask.NameToLayer(layerToShow);
        }


        private void Start()
        {
			Ray cameraRay = camera.ViewportPointToRay(new Vector2(.5f, .5f));
			_cameraPlane = new Plane(cameraRay.direction, this.transform.position);
        }

        // Animates the position, rotation and field of view when the state is changed
        private IEnumerator AnimateStateChange()
        {
            _animationRunning = true;
            // progress rises by Time.deltaTime each frame, so the move lasts about one second,
            // roughly 60 frames at 60 fps.
            float progress = 0;
            Quaternion startRotation = this.transform.rotation;
            Vector3 startPosition = camera.transform.position;
            float startFieldOfView = camera.fieldOfView;

            while (progress < 1)
            {
                progress = Mathf.Min(1, progress + 1 * Time.deltaTime);

                this.transform.rotation = Quaternion.Slerp(startRotation, _currentState.rotation, progress);
                this.transform.position = Vector3.Lerp(startPosition, _currentState.position, progress);
                camera.fieldOfView = Mathf.Lerp(startFieldOfView, _currentState.fieldOfView, progress);

                yield return null;
            }

            _animationRunning = false;

            // Handlers run once, then each is removed through the event's remove accessor so it
            // does not fire on the next transition.
            if (_onCameraReady != null)
            {
                _onCameraReady(this);
                foreach (var d in _onCameraReady.GetInvocationList())
                {
                    OnCameraReady -= (OnCameraReadyDelegate)d;
                }
            }
        }
        
        // Perform any camera movements
        private void Update()
        {
            // Views that are not changeable, and any view mid-transition, ignore touch input.
            if (!_currentState.changeable || _animationRunning)
            {
                return;
            }

            // If the user swipes with one finger move the camera
            if (Input.touchCount == 1 && !_zoomed && !Utilities.IsPointerOverUIObject())
            {
                // Get the touch and camera ray
                var touch = Input.GetTouch(0);

                if (touch.phase == TouchPhase.Began)
                {
                    _startMovePosition = _groundPlane.GetIntersection(camera.ScreenPointToRay(touch.position));
                }
                else if (touch.phase == TouchPhase.Moved)
                {
                    // Calculate the move vector and set the clamped position
                    var movePosition = _groundPlane.GetIntersection(camera.ScreenPointToRay(touch.position));
                    // Shifting by anchor minus current ground point keeps the anchor under the
                    // finger: if the finger's ground point moves from x 2 to x 3, the camera moves
                    // by -1 in x.
                    SetPositionClamped(transform.position + _startMovePosition - movePosition);
                }
            }

            // If the user is pinching with two fingers zoom
            else if (Input.touchCount == 2)
            {
                // A pinch starts when the second finger begins; positions, squared distance, field
                // of view and midpoint are cached then.
                var touch1 = Input.GetTouch(1);

                // Cache start data
                if (touch1.phase == TouchPhase.Began)
                {
                    _zoomed = true;
                    _zoomStartTouchPoint0 = Input.GetTouch(0).position;
                    _zoomStartTouchPoint1 = Input.GetTouch(1).position;
                    _zoomStartFieldOfView = camera.fieldOfView;
                    _zoomStartSqrDistance = (_zoomStartTouchPoint0 - _zoomStartTouchPoint1).sqrMagnitude;
                    _zoomCenter = _zoomStartTouchPoint0 + (_zoomStartTouchPoint1 - _zoomStartTouchPoint0) / 2;
                }
                else
                {
                    var touch0 = Input.GetTouch(0);

                    // Calculate zoom
                    if (touch0.phase == TouchPhase.Moved && touch1.phase == TouchPhase.Moved)
                    {
                        var cameraStartIntersection = _groundPlane.GetIntersection(camera.ScreenPointToRay(_zoomCenter));
                        var sqrDistance = (Input.GetTouch(0).position - Input.GetTouch(1).position).sqrMagnitude;
                        // multiplier is start distance over current distance: spreading from 100
                        // to 200 pixels gives 0.5, turning a field of view of 12 into 6; Max
                        // avoids division by zero.
                        var multiplier = (Mathf.Sqrt(_zoomStartSqrDistance / Mathf.Max(sqrDistance, 0.001f)));
                        // The value is also written into the current view object, which for TOWN
                        // is the shared static instance, so the zoom persists when that view is
                        // set again.
                        camera.fieldOfView = _currentState.fieldOfView = Mathf.Clamp(_zoomStartFieldOfView * multiplier, MIN_FIELD_OF_VIEW, MAX_FIELD_OF_VIEW);

                        var cameraDeltaIntersection = _groundPlane.GetIntersection(camera.ScreenPointToRay(_zoomCenter));
                        // Moving by the difference of the ground points under the pinch midpoint
                        // before and after the zoom keeps that point fixed on screen.
                        transform.position += cameraStartIntersection - cameraDeltaIntersection;

                        SetPositionClamped(transform.position);
                    }
                }
            }

            // If fingers off, stop zooming
            if (_zoomed && Input.touchCount >= 1)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Ended)
                {
                    _zoomed = false;
                }
            }
        }

        private void SetPositionClamped(Vector3 pos)
        {
            transform.position = pos;

            // Viewport (0,0), (1,1), (0,1) and (1,0) are cast onto the ground to find the corners
            // the view covers.
            var leftTop = _groundPlane.GetIntersection(camera.ViewportPointToRay(Vector2.zero));
            var rightBottom = _groundPlane.GetIntersection(camera.ViewportPointToRay(Vector2.one));
            var rightTop = _groundPlane.GetIntersection(camera.ViewportPointToRay(Vector2.up));
            var leftBottom = _groundPlane.GetIntersection(camera.ViewportPointToRay(Vector2.right));
            var ray = camera.ViewportPointToRay(new Vector2(.5f, .5f));
            var target = _groundPlane.GetIntersection(ray);

            var box = boundingBox.bounds;
            bool outOfBounds = false;
            // Each overshoot moves the ground target back by its amount: leftTop.z of -12 against
            // box min z of -10 adds 2 to target.z.
            if (leftTop.z < box.min.z)
            {
                target.z -= leftTop.z - box.min.z;
                outOfBounds = true;
            }

            if (rightTop.x < box.min.x)
            {
                target.x -= rightTop.x - box.min.x;
                outOfBounds = true;
            }

            if (rightBottom.z > box.max.z)
            {
                target.z -= rightBottom.z - box.max.z;
                outOfBounds = true;
            }
            if (leftBottom.x > box.max.x)
            {
                target.x -= leftBottom.x - box.max.x;
                outOfBounds = true;
            }

            if (!outOfBounds)
            {
                transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0);
                return;
            }
            // Reversing the center ray from the corrected target finds the camera position on
            // _cameraPlane that looks at that target with the same direction.
            ray.direction = -ray.direction;
            ray.origin = target;
            var nextFixedPosition = _cameraPlane.GetIntersection(ray);
			transform.position = nextFixedPosition;

            // Local z is forced to 0 in both branches.
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0);
        }

        // Checks the boundaries of the camera position
        private void CheckBoundaries()
        {

            // zoomCorrection is 0 at the maximum field of view and grows as it shrinks: at 6.5 it
            // is 1, widening each limit by 1.
            var zoomCorrection = (MAX_FIELD_OF_VIEW / camera.fieldOfView - 1);

            transform.localPosition = new Vector3(Mathf.Clamp(transform.localPosition.x, MIN_X - zoomCorrection, MAX_X + zoomCorrection), Mathf.Clamp(transform.localPosition.y, MIN_Y - zoomCorrection, MAX_Y + zoomCorrection), 0);

            // The clamped position is stored in the current view, which may be a shared static
            // instance.
            _currentState.position = transform.position;
        }

        /// <summary>
        /// Target values for a view; changeable decides whether Update accepts touch input while
        /// the view is active.
        /// </summary>
        public class CameraView
        {
            public bool changeable { get; private set; }

            public Vector3 position;
            public Quaternion rotation;
            public float fieldOfView;

            public CameraView(Vector3 position, Quaternion rotation, float fieldOfView, bool changeable)
            {
                this.position = position;
                this.rotation = rotation;
                this.fieldOfView = fieldOfView;
                this.changeable = changeable;
            }
            
        }
    }
}
