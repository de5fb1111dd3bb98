// Part of the Unity engine stand-in: Input, a plain stand-in of a touch screen that only the player's `touch` command touches.
//
// The tap contract (host side: Input.Tap(target), called by the player's `touch` command):
//   frame 1 after Tap (the next PlayerLoop frame): touchCount == 1, GetTouch(0) = { fingerId 0, phase Began, tapCount 1,
//       position = the middle of the screen }, GetMouseButtonDown(0) and GetMouseButton(0) are true;
//   frame 2: touchCount == 1, GetTouch(0).phase == Ended (same position, tapCount 1), GetMouseButtonUp(0) is true;
//   frame 3 and later: no touch (touchCount 0, every mouse button false), until the next Tap.
// During frames 1 and 2 Physics.Raycast hits the tapped object (hit.transform == target.transform); otherwise it hits nothing.
// The game's callers need both phases: the map and battle-defense controllers remember the touch on Began and act on Ended
// (Utilities.IsNonUIClick: one touch, phase Ended, nothing selected, nothing of the UI under the pointer), then ray-cast.
// The UI event system reports no pointer over the UI (nothing is drawn), so a tap always reaches the world.
// A Tap given while a tap is still in its Began frame starts after that tap has ended.
namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private static readonly object Gate = new object();
        private static GameObject _pending;
        private static GameObject _target;
        private static int _stage; // 0: no touch, 1: Began, 2: Ended

        // Where a tap touches the screen: its middle.
        private static Vector2 TapPosition
        {
            get { return new Vector2(Screen.width / 2f, Screen.height / 2f); }
        }

        // Host side: the player taps target; the next frames report it (see the contract above).
        public static void Tap(GameObject target)
        {
            lock (Gate)
            {
                _pending = target;
            }
            PlayerLoop.FrameStarted -= OnFrameStarted;
            PlayerLoop.FrameStarted += OnFrameStarted;
        }

        private static void OnFrameStarted()
        {
            lock (Gate)
            {
                if (_stage == 1)
                {
                    _stage = 2;
                }
                else if (_pending != null)
                {
                    _target = _pending;
                    _pending = null;
                    _stage = 1;
                }
                else
                {
                    _stage = 0;
                    _target = null;
                }
            }
        }

        // The object a tap of this frame touches, or null (used by Physics.Raycast).
        internal static GameObject TappedObject
        {
            get
            {
                lock (Gate)
                {
                    return _stage != 0 ? _target : null;
                }
            }
        }

        private static int Stage
        {
            get
            {
                lock (Gate)
                {
                    return _stage;
                }
            }
        }

        public static int touchCount
        {
            get { return Stage != 0 ? 1 : 0; }
        }

        public static Touch GetTouch(int index)
        {
            var stage = Stage;
            if (stage == 0 || index != 0)
            {
                throw new System.ArgumentException("Index out of bounds.");
            }
            return new Touch
            {
                fingerId = 0,
                position = TapPosition,
                deltaPosition = Vector2.zero,
                deltaTime = Time.deltaTime,
                tapCount = 1,
                phase = stage == 1 ? TouchPhase.Began : TouchPhase.Ended
            };
        }

        public static Vector3 mousePosition
        {
            get
            {
                var p = TapPosition;
                return new Vector3(p.x, p.y, 0f);
            }
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && Stage == 1;
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && Stage == 1;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && Stage == 2;
        }
    }
}
