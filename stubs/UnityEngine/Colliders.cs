// Stand-in for the Unity engine: Collider, BoxCollider, SphereCollider, MeshCollider (shapes from the transform).
namespace UnityEngine
{
    public partial class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        internal bool IsLive { get { return this != null && enabled && gameObject.activeInHierarchy; } }

        // The rigidbody on this object or the nearest parent.
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody body = t.GetComponent<Rigidbody>();
                    if (body != null)
                    {
                        return body;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Computed even when the collider is disabled or its object is inactive; Unity returns an
        /// empty box in those cases.
        /// </summary>
        public Bounds bounds { get { return WorldBounds(); } }

        internal virtual Bounds WorldBounds()
        {
            Vector3 c, s;
            if (!LocalBox(out c, out s))
            {
                return new Bounds(transform.position, Vector3.zero);
            }
            Bounds b = new Bounds(transform.TransformPoint(c), Vector3.zero);
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
                b.Encapsulate(transform.TransformPoint(c + Vector3.Scale(corner, s)));
            }
            return b;
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            hitInfo = new RaycastHit();
            return IsLive && RayHit(ray, distance, out hitInfo);
        }

        // The box in local space that box-like shapes (box, mesh) occupy; false without a shape.
        internal virtual bool LocalBox(out Vector3 center, out Vector3 size)
        {
            center = size = Vector3.zero;
            return false;
        }

        internal virtual bool IsBox { get { return true; } }

        internal static float Axis(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }

        // Slab test in the box's local frame; the ray parameter stays a world distance there.
        internal virtual bool RayHit(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Vector3 c, s;
            if (!LocalBox(out c, out s))
            {
                return false;
            }
            Vector3 o = transform.InverseTransformPoint(ray.origin);
            Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
            o -= c;
            float near = 0f, far = maxDistance, side = 0f;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                float h = Mathf.Abs(Axis(s, i)) * 0.5f, oi = Axis(o, i), di = Axis(d, i);
                if (Mathf.Abs(di) < 1e-9f)
                {
                    if (oi < -h || oi > h)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (-h - oi) / di, t2 = (h - oi) / di, sign = -1f;
                if (t1 > t2)
                {
                    float x = t1; t1 = t2; t2 = x; sign = 1f;
                }
                if (t1 > near)
                {
                    near = t1; axis = i; side = sign;
                }
                far = Mathf.Min(far, t2);
                if (near > far)
                {
                    return false;
                }
            }
            if (axis < 0)
            {
                return false;
            }
            Vector3 n = new Vector3(axis == 0 ? side : 0f, axis == 1 ? side : 0f, axis == 2 ? side : 0f);
            hit = new RaycastHit(this, ray.origin + ray.direction * near, transform.rotation * n, near);
            return true;
        }

        // The point of the shape nearest to p (p itself when inside).
        internal virtual Vector3 ClosestPoint(Vector3 p)
        {
            Vector3 c, s;
            if (!LocalBox(out c, out s))
            {
                return transform.position;
            }
            Vector3 l = transform.InverseTransformPoint(p) - c, h = new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)) * 0.5f;
            l = new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z));
            return transform.TransformPoint(l + c);
        }
    }

    public partial class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override bool LocalBox(out Vector3 c, out Vector3 s)
        {
            c = center;
            s = size;
            return true;
        }
    }

    public partial class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        /// <summary>
        /// A mesh collider acts as the axis-aligned bounding box of its mesh, so rays and closest
        /// points here meet that box, while Unity tests the mesh's own triangles.
        /// </summary>
        internal override bool LocalBox(out Vector3 c, out Vector3 s)
        {
            c = sharedMesh != null ? sharedMesh.bounds.center : Vector3.zero;
            s = sharedMesh != null ? sharedMesh.bounds.size : Vector3.zero;
            return sharedMesh != null;
        }
    }

    public partial class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius { get { return m_Radius; } set { m_Radius = value; } }
        [SerializeField] float m_Radius = 0.5f;

        internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }

        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return m_Radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }

        internal override bool IsBox { get { return false; } }

        internal override Bounds WorldBounds()
        {
            return new Bounds(WorldCenter, Vector3.one * (WorldRadius * 2f));
        }

        internal override bool RayHit(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Vector3 m = ray.origin - WorldCenter;
            float r = WorldRadius, b = Vector3.Dot(m, ray.direction), c = m.sqrMagnitude - r * r;
            float disc = b * b - c;
            if (c <= 0f || b > 0f || disc < 0f)
            {
                return false;
            }
            float t = -b - Mathf.Sqrt(disc);
            if (t > maxDistance)
            {
                return false;
            }
            Vector3 point = ray.origin + ray.direction * t;
            hit = new RaycastHit(this, point, (point - WorldCenter).normalized, t);
            return true;
        }

        internal override Vector3 ClosestPoint(Vector3 p)
        {
            Vector3 d = p - WorldCenter;
            float r = WorldRadius;
            return d.sqrMagnitude <= r * r ? p : WorldCenter + d.normalized * r;
        }
    }
}
