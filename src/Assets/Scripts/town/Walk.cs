/*
 * Moves a rigidbody in a loop through Waypoints at constant Speed from index curWaypoint: each
 * waypoint sets the velocity toward it and turns the object to face it, and Update advances to the
 * next, wrapping to zero.
 */
using UnityEngine;

namespace drataVio.town
{
    public class Walk : MonoBehaviour
    {
        public Transform[] Waypoints;
        public float Speed;
        public int curWaypoint;

        private Rigidbody _rigidBody;

        private int _waypoint;
        private Vector3 _target;
        void Start()
        {
            _rigidBody = GetComponent<Rigidbody>();
            _waypoint = curWaypoint;
            NextWaypoint();
        }
        
        private void NextWaypoint()
        {
            _target = Waypoints[_waypoint].position;
            Vector3 moveDirection = _target - transform.position;
            _rigidBody.velocity = moveDirection.normalized * Speed;
            transform.LookAt(_target);
        }

        void Update()
        {
            // Being within one unit of the target (squared distance below 1) counts as reaching
            // it.
            if ((_target - transform.position).sqrMagnitude < 1)
            {
                _waypoint++;
                if (_waypoint >= Waypoints.Length)
                {
                    _waypoint = 0;
                }
                NextWaypoint();
            }
        }
    }
}
