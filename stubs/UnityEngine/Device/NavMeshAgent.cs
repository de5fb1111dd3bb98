// Part of the Unity engine stand-in: NavMeshAgent (namespace UnityEngine, as in Unity 5.5), a plain stand-in of an agent without a baked navigation mesh: no path is ever found (SetDestination answers false, hasPath stays false); Warp places the agent.
namespace UnityEngine
{
    public class NavMeshAgent : Behaviour
    {
        public float speed { get; set; } = 3.5f;
        public float angularSpeed { get; set; } = 120f;
        public float acceleration { get; set; } = 8f;
        public float stoppingDistance { get; set; }
        public bool autoBraking { get; set; } = true;
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        public Vector3 destination { get; set; }
        public Vector3 velocity { get; set; }

        public bool hasPath
        {
            get { return false; }
        }

        public bool pathPending
        {
            get { return false; }
        }

        public float remainingDistance
        {
            get { return 0f; }
        }

        public bool isOnNavMesh
        {
            get { return false; }
        }

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return false;
        }

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            return true;
        }

        public void ResetPath()
        {
        }

        public void CompleteOffMeshLink()
        {
        }

        public void Stop()
        {
        }

        public void Resume()
        {
        }
    }
}
