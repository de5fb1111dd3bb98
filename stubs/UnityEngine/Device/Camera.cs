// Part of the Unity engine stand-in: Camera and Screen, a plain stand-in of a perspective camera on a 1280x720 screen (nothing is rendered).
using System;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width
        {
            get { return 1280; }
        }

        public static int height
        {
            get { return 720; }
        }
    }

    // Rays and screen points follow the camera's transform and field of view, as Unity computes them.
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public int cullingMask { get; set; } = -1;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }

        public float aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }

        // The enabled camera of an active object tagged "MainCamera", as in Unity; a scene whose camera carries no tag
        // still gets its one active camera.
        public static Camera main
        {
            get
            {
                Camera any = null;
                foreach (var camera in Resources.FindObjectsOfTypeAll<Camera>())
                {
                    if (camera == null || !camera.enabled || !camera.gameObject.activeInHierarchy)
                    {
                        continue;
                    }
                    if (camera.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                    if (any == null)
                    {
                        any = camera;
                    }
                }
                return any;
            }
        }

        private float TanHalfFov
        {
            get { return (float)Math.Tan(fieldOfView * 0.5 * Math.PI / 180.0); }
        }

        private static Vector3 Rotate(Quaternion q, Vector3 v)
        {
            return q * v;
        }

        private static Quaternion Inverse(Quaternion q)
        {
            return new Quaternion(-q.x, -q.y, -q.z, q.w);
        }

        // position: x, y in [0, 1] from the bottom left of the screen.
        public Ray ViewportPointToRay(Vector3 position)
        {
            var t = transform;
            var nx = position.x * 2f - 1f;
            var ny = position.y * 2f - 1f;
            Vector3 localOrigin;
            Vector3 localDirection;
            if (orthographic)
            {
                localOrigin = new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, nearClipPlane);
                localDirection = new Vector3(0f, 0f, 1f);
            }
            else
            {
                var d = new Vector3(nx * TanHalfFov * aspect, ny * TanHalfFov, 1f);
                localOrigin = d * nearClipPlane;
                localDirection = d;
            }
            var origin = t.position + Rotate(t.rotation, localOrigin);
            var direction = Rotate(t.rotation, localDirection).normalized;
            return new Ray(origin, direction);
        }

        // position: pixels from the bottom left of the screen.
        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
        }

        // Pixels from the bottom left of the screen; z is the distance in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var t = transform;
            var local = Rotate(Inverse(t.rotation), position - t.position);
            float vx;
            float vy;
            if (orthographic)
            {
                vx = local.x / (orthographicSize * aspect);
                vy = local.y / orthographicSize;
            }
            else
            {
                var z = Math.Abs(local.z) < 1e-6f ? 1e-6f : local.z;
                vx = local.x / (z * TanHalfFov * aspect);
                vy = local.y / (z * TanHalfFov);
            }
            return new Vector3((vx + 1f) * 0.5f * Screen.width, (vy + 1f) * 0.5f * Screen.height, local.z);
        }
    }
}
