// Part of the Unity engine stand-in: Physics, a plain stand-in whose ray-casts hit only the object the player taps (see Input.cs).
namespace UnityEngine
{
    public struct RaycastHit
    {
        public Transform transform { get; set; }
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public float distance { get; set; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers);
        }

        // Hits the tapped object during the frames of a tap, whatever the ray, distance and layers; else nothing.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            var target = Input.TappedObject;
            if (target == null)
            {
                return false;
            }
            var t = target.transform;
            hitInfo.transform = t;
            hitInfo.collider = target.GetComponent<Collider>();
            hitInfo.point = t.position;
            hitInfo.distance = Vector3.Distance(ray.origin, t.position);
            return true;
        }
    }

    public struct LayerMask
    {
        private static readonly string[] BuiltinLayers =
        {
            "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI"
        };

        private static readonly System.Collections.Generic.Dictionary<string, int> ProjectLayers =
            new System.Collections.Generic.Dictionary<string, int>();

        // Unity's built-in layers keep their numbers; a layer of the project (its tag manager is not part of the
        // stand-in) gets the next free user layer (8..31) the first time it is named, and keeps it.
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            for (var i = 0; i < BuiltinLayers.Length; i++)
            {
                if (BuiltinLayers[i] == layerName)
                {
                    return i;
                }
            }
            lock (ProjectLayers)
            {
                int layer;
                if (!ProjectLayers.TryGetValue(layerName, out layer))
                {
                    layer = 8 + ProjectLayers.Count;
                    if (layer > 31)
                    {
                        return -1;
                    }
                    ProjectLayers[layerName] = layer;
                }
                return layer;
            }
        }
    }
}
