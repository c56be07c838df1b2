// Stand-in for the Unity engine: GeometryUtility (camera frustum tests).
namespace UnityEngine
{
    public static partial class GeometryUtility
    {
        // Six planes (left, right, bottom, top, near, far) with normals pointing into the frustum.
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            // Corners come from the whole screen size through ScreenToWorldPoint, unlike Unity,
            // which builds the planes from the camera's own matrices, so results can differ for a
            // camera with a partial viewport.
            float w = Screen.width, h = Screen.height, n = camera.nearClipPlane, f = camera.farClipPlane;
            Vector3 n00 = camera.ScreenToWorldPoint(new Vector3(0f, 0f, n));
            Vector3 n10 = camera.ScreenToWorldPoint(new Vector3(w, 0f, n));
            Vector3 n01 = camera.ScreenToWorldPoint(new Vector3(0f, h, n));
            Vector3 n11 = camera.ScreenToWorldPoint(new Vector3(w, h, n));
            Vector3 f00 = camera.ScreenToWorldPoint(new Vector3(0f, 0f, f));
            Vector3 f10 = camera.ScreenToWorldPoint(new Vector3(w, 0f, f));
            Vector3 f01 = camera.ScreenToWorldPoint(new Vector3(0f, h, f));
            Vector3 f11 = camera.ScreenToWorldPoint(new Vector3(w, h, f));
            Vector3 inside = (n00 + n11 + f00 + f11) * 0.25f;
            Plane[] planes =
            {
                new Plane(n00, n01, f00), new Plane(n10, f10, n11), new Plane(n00, f00, n10),
                new Plane(n01, n11, f01), new Plane(n00, n10, n01), new Plane(f00, f01, f10)
            };
            for (int i = 0; i < planes.Length; i++)
            {
                if (planes[i].GetDistanceToPoint(inside) < 0f)
                {
                    planes[i] = new Plane(-planes[i].normal, -planes[i].distance);
                }
            }
            return planes;
        }

        // False only when the box lies wholly behind one of the planes.
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            Vector3 c = bounds.center, e = bounds.extents;
            foreach (Plane p in planes)
            {
                Vector3 nrm = p.normal;
                float reach = e.x * Mathf.Abs(nrm.x) + e.y * Mathf.Abs(nrm.y) + e.z * Mathf.Abs(nrm.z);
                if (p.GetDistanceToPoint(c) + reach < 0f)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
