// Part of the Unity engine stand-in: Collider, BoxCollider and Rigidbody, a plain stand-in of physics bodies: they keep what is set on them; nothing is simulated.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        // World-space bounds: a point at the object's position for a collider without a shape.
        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);

        // The box in world space, scaled by the object's scale (rotation is not applied).
        public override Bounds bounds
        {
            get
            {
                var t = transform;
                var s = t.localScale;
                var scaled = new Vector3(size.x * s.x, size.y * s.y, size.z * s.z);
                var c = t.TransformPoint(center);
                return new Bounds(c, new Vector3(System.Math.Abs(scaled.x), System.Math.Abs(scaled.y), System.Math.Abs(scaled.z)));
            }
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float mass { get; set; } = 1f;
    }
}
