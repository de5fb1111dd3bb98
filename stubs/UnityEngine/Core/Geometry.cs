// Part of the Unity engine stand-in: Rect, Bounds, Ray and Plane.
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
        }
    }

    public struct Bounds
    {
        public Vector3 center;
        public Vector3 extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            extents = size * 0.5f;
        }

        public Vector3 size
        {
            get { return extents * 2f; }
            set { extents = value * 0.5f; }
        }

        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }

        public override string ToString()
        {
            return string.Format("Center: {0}, Extents: {1}", center, extents);
        }
    }

    public struct Ray
    {
        private Vector3 originValue;
        private Vector3 directionValue;

        public Ray(Vector3 origin, Vector3 direction)
        {
            originValue = origin;
            directionValue = direction.normalized;
        }

        public Vector3 origin
        {
            get { return originValue; }
            set { originValue = value; }
        }

        public Vector3 direction
        {
            get { return directionValue; }
            set { directionValue = value.normalized; }
        }

        public Vector3 GetPoint(float distance)
        {
            return originValue + directionValue * distance;
        }

        public override string ToString()
        {
            return string.Format("Origin: {0}, Dir: {1}", originValue, directionValue);
        }
    }

    public struct Plane
    {
        private Vector3 normalValue;
        private float distanceValue;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            normalValue = inNormal.normalized;
            distanceValue = -Vector3.Dot(normalValue, inPoint);
        }

        public Plane(Vector3 inNormal, float d)
        {
            normalValue = inNormal.normalized;
            distanceValue = d;
        }

        public Vector3 normal
        {
            get { return normalValue; }
            set { normalValue = value; }
        }

        public float distance
        {
            get { return distanceValue; }
            set { distanceValue = value; }
        }

        public bool Raycast(Ray ray, out float enter)
        {
            float vdot = Vector3.Dot(ray.direction, normalValue);
            float ndot = -Vector3.Dot(ray.origin, normalValue) - distanceValue;
            // In this stub, a ray counts as parallel to the plane when the absolute dot product is
            // below 1E-06. Unity checks it with Mathf.Approximately against zero, which only
            // catches values extremely close to zero. So small nonzero dot products report no hit
            // here, where Unity would return a hit.
            if (Math.Abs(vdot) < 1E-06f)
            {
                enter = 0f;
                return false;
            }
            enter = ndot / vdot;
            return enter > 0f;
        }
    }
}
