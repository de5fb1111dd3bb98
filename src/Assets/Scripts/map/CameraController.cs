/*
 * Touch camera for the map. A one-finger drag pans, a two-finger pinch zooms by changing the field
 * of view, and a clean tap goes to MapController.ProcessTouch. Every pan and zoom moves the camera
 * through SetPositionClamped, which keeps it within a range derived from boundingBox. FocusPoint
 * starts an eased move that Update advances through ProcessFocussing on frames with no handled
 * gesture. The _moved and _zoomed flags stay set for the whole gesture, so a drag or pinch never
 * also counts as a tap.
 */
using drataVio.core;
using UnityEngine;

namespace drataVio.map
{
    public class CameraController : MonoBehaviour 
	{
		public const float MAX_FIELD_OF_VIEW = 38f;
		public const float MIN_FIELD_OF_VIEW = 12f;

        //Ground Z Plane
        private readonly Plane _moveGroundPlane = new Plane(Vector3.up, Vector3.zero);

        public MapController map;
        public Camera         camera;
        public BoxCollider    boundingBox;

        private Vector2 _startTouchPoint0;
        private Vector2 _startTouchPoint1;
        private Vector3 _moveStartPosition;
        private float   _zoomStartFieldOfView;
        private float   _zoomStartSqrDistance;
        private Vector2 _zoomCenter;

        private float _focusProgress         = 0;
        private Vector3 _focusStartPosition  = Vector3.zero;
        private float   _focusStartFieldOfView;
        private Vector3 _focusTargetPosition = Vector3.zero;
        private float   _focusTargetFieldOfView;

		private float _clampFieldOfView;
		private Vector3 _clampMinPos;
		private Vector3 _clampMaxPos;

        private bool    _moved;
        private bool    _zoomed;

        void Update() 
		{
			bool handled = false;

			// When the first finger goes down, remember its screen point and the ground point
			// under it; that ground point is the anchor for panning.
			if (0 < Input.touchCount)
			{
				Touch touch = Input.GetTouch(0);
				if (TouchPhase.Began == touch.phase)
				{
					_startTouchPoint0 = Input.GetTouch(0).position;
					_moveStartPosition = _moveGroundPlane.GetIntersection(
						camera.ScreenPointToRay( _startTouchPoint0 ));
				}
			}

			// When a second finger lands, take a snapshot of the field of view, the squared finger
			// distance and the screen midpoint, which serves as the pinch center for the whole
			// gesture.
			if (2 == Input.touchCount) 
			{
				Touch touch = Input.GetTouch(1);
				if (TouchPhase.Began == touch.phase)
				{					
					_startTouchPoint1 = Input.GetTouch(1).position;

					_zoomStartFieldOfView = camera.fieldOfView;
					_zoomStartSqrDistance = (_startTouchPoint0 - _startTouchPoint1).sqrMagnitude;
					_zoomCenter = _startTouchPoint0 + (_startTouchPoint1 - _startTouchPoint0) / 2;
				}
			}

			if (1 == Input.touchCount)   
            {
				Touch touch = Input.GetTouch(0);
				if (TouchPhase.Moved == touch.phase && !_zoomed)
				{					
					// A drag starts only after the finger has moved more than 10 screen pixels and
					// is not over UI. Once _moved is set, later frames skip both checks.
					if (_moved || (Vector2.Distance(Input.GetTouch(0).position, _startTouchPoint0) > 10f && !Utilities.IsPointerOverUIObject()))
					{
						_moved = true;
						Vector3 cameraMiddleWorldPos = _moveGroundPlane.GetIntersection(
							camera.ScreenPointToRay( Input.GetTouch(0).position ));
						// Moving the camera by the start ground point minus the current ground
						// point keeps the originally touched spot under the finger.
						SetPositionClamped(transform.position + (_moveStartPosition - cameraMiddleWorldPos));
						handled = true;
					}
				}
			}

			if (2 == Input.touchCount) 
			{
				Touch touch = Input.GetTouch(0);
				if (TouchPhase.Moved == touch.phase)
				{
					Touch touch1 = Input.GetTouch(1);

					if (TouchPhase.Moved == touch1.phase)
					{
						_zoomed = true;

						Vector3 worldPointBeforeZoom = _moveGroundPlane.GetIntersection(
							camera.ScreenPointToRay(_zoomCenter));

						var posA = Input.GetTouch(0).position;
						var posB = Input.GetTouch(1).position;
						// The floor keeps the division from hitting zero when the fingers meet.
						// Scale is the start distance over the current distance: 200 px widening
						// to 400 px gives 0.5, so 30 degrees becomes 15, always clamped to 12 to
						// 38.
						var zoomEndSqrDistance = Mathf.Max( (posA - posB).sqrMagnitude, 0.001f );
						var scale = Mathf.Sqrt(_zoomStartSqrDistance / zoomEndSqrDistance);
						camera.fieldOfView = Mathf.Clamp(_zoomStartFieldOfView * scale, MIN_FIELD_OF_VIEW, MAX_FIELD_OF_VIEW);

						Vector3 worldPointAfterZoom = _moveGroundPlane.GetIntersection(
							camera.ScreenPointToRay(_zoomCenter));

						// Moving by the difference between the ground points under _zoomCenter
						// before and after the field-of-view change keeps that point fixed on
						// screen.
						SetPositionClamped(transform.position + (worldPointBeforeZoom - worldPointAfterZoom));
						handled = true;
					}
				}
			}

			if (1 == Input.touchCount)
			{
				Touch touch = Input.GetTouch(0);
				// A tap reaches the map only if the finished touch neither panned nor zoomed and
				// Utilities.IsNonUIClick passes.
				if (TouchPhase.Ended == touch.phase && !_moved && !_zoomed && Utilities.IsNonUIClick())
				{
					map.ProcessTouch(Input.GetTouch(0).position);
					handled = true;
				}
			}

			if (!handled && _focusProgress < 1)
			{
				ProcessFocussing();
			}
			
			// The flags reset when the last finger lifts. Lifting one of two fingers leaves
			// _zoomed set, so the remaining finger neither pans nor taps.
			if ((_moved || _zoomed) && 1 == Input.touchCount)
            {
				Touch touch = Input.GetTouch(0);
				if (TouchPhase.Ended == touch.phase)
                {
					_moved = _zoomed = false;
				}
            }
			else if (0 == Input.touchCount)
			{
				_moved = _zoomed = false;
			}
        }

        private void ProcessFocussing ()
        {
            if (_focusTargetPosition == Vector3.zero)
                _focusTargetPosition = transform.position;

            if (_focusTargetFieldOfView == 0)
                _focusTargetFieldOfView = camera.fieldOfView;

            // Progress gains 2.5 per second, so a focus move lasts about 0.4 seconds. Zero targets
            // were replaced above to mean "keep the current value".
            _focusProgress += Time.deltaTime * 2.5f;
            camera.fieldOfView = Mathf.Lerp(_focusStartFieldOfView, _focusTargetFieldOfView, _focusProgress);
            SetPositionClamped (Vector3.Lerp (_focusStartPosition, _focusTargetPosition, _focusProgress));

            if (_focusProgress >= 1) {
                _focusStartPosition = Vector3.zero;
                _focusStartFieldOfView = 0;
                _focusTargetPosition = Vector3.zero;
                _focusTargetFieldOfView = 0;
            }
        }

        private void SetPositionClamped(Vector3 pos)
        {
			if (_clampFieldOfView != camera.fieldOfView)
			{
				_clampFieldOfView = camera.fieldOfView;

				float distance;
				// Rays start from the box corners and run backward along the view-corner
				// directions to a horizontal plane at the camera's height. This gives the camera
				// positions where the bottom-left view corner meets bounds.min and the top-right
				// corner meets bounds.max. A missed raycast keeps the old value.
				Plane plane = new Plane(Vector3.up,transform.position);
				Ray ray = camera.ViewportPointToRay(Vector2.zero);
				ray.origin = boundingBox.bounds.min;
				ray.direction = -ray.direction;
				if(plane.Raycast(ray, out distance))
				{
					_clampMinPos = ray.GetPoint(distance);
				}
				ray = camera.ViewportPointToRay(Vector2.one);
				ray.origin = boundingBox.bounds.max;
				ray.direction = -ray.direction;
				if(plane.Raycast(ray, out distance))
				{
					_clampMaxPos = ray.GetPoint(distance);
				}
			}

			// Both clamp points lie on that plane, so y is also held to the height the camera had
			// when they were computed.
			transform.position = new Vector3 (
				Mathf.Clamp (pos.x, _clampMinPos.x, _clampMaxPos.x),
				Mathf.Clamp (pos.y, _clampMinPos.y, _clampMaxPos.y),
				Mathf.Clamp (pos.z, _clampMinPos.z, _clampMaxPos.z));
        }

        public void FocusPoint(Vector3 target, float fieldOfView = 0)
        {
            _focusProgress = 0;
            _focusStartPosition = transform.position;
            _focusStartFieldOfView = camera.fieldOfView;
            // Zero means keep the current field of view; any other value is clamped to the zoom
            // limits.
            _focusTargetFieldOfView = fieldOfView==0? camera.fieldOfView : Mathf.Clamp(fieldOfView, MIN_FIELD_OF_VIEW, MAX_FIELD_OF_VIEW);
            _focusTargetPosition = target;
        }

    }

}
