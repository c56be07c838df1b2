// Stand-in for the Unity engine: Camera (projection between screen, viewport and world).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public partial class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public float depth;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public RenderTexture targetTexture;

        float TargetWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        float TargetHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        /// <summary>
        /// Sized from the whole render target because this stub has no viewport rect; in Unity,
        /// pixelWidth and aspect follow Camera.rect, and aspect can also be assigned.
        /// </summary>
        public int pixelWidth { get { return (int)TargetWidth; } }
        public float aspect { get { return TargetHeight > 0f ? TargetWidth / TargetHeight : 1f; } }

        internal bool IsLive { get { return enabled && gameObject.activeInHierarchy; } }

        // The enabled camera tagged "MainCamera" in an active object.
        public static Camera main
        {
            get
            {
                foreach (Camera c in Object.HostAll<Camera>())
                {
                    if (c.IsLive && c.gameObject.tag == "MainCamera")
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        public static Camera[] allCameras
        {
            get
            {
                List<Camera> list = new List<Camera>();
                foreach (Camera c in Object.HostAll<Camera>())
                {
                    if (c.IsLive)
                    {
                        list.Add(c);
                    }
                }
                return list.ToArray();
            }
        }

        // Half width and height of the view at distance z in front of the camera.
        Vector2 HalfExtents(float z)
        {
            float h = orthographic ? orthographicSize : z * (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(h * aspect, h);
        }

        internal Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector2 e = HalfExtents(v.z);
            Vector3 local = new Vector3((v.x * 2f - 1f) * e.x, (v.y * 2f - 1f) * e.y, v.z);
            return transform.position + transform.rotation * local;
        }

        internal Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            Vector2 e = HalfExtents(local.z);
            return new Vector3((local.x / e.x + 1f) * 0.5f, (local.y / e.y + 1f) * 0.5f, local.z);
        }

        Vector3 ScreenToViewport(Vector3 s)
        {
            // Divides by the full target size, whereas Unity first maps through the camera's pixel
            // rect, so the results agree only when the rect covers the whole target.
            return new Vector3(s.x / TargetWidth, s.y / TargetHeight, s.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewport(position));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * TargetWidth, v.y * TargetHeight, v.z);
        }

        // Starts on the near plane; orthographic rays run along the view, perspective ones away from the eye.
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 v = ScreenToViewport(position);
            v.z = nearClipPlane;
            Vector3 origin = ViewportToWorldPoint(v);
            return new Ray(origin, orthographic ? transform.rotation * Vector3.forward : origin - transform.position);
        }
    }
}
