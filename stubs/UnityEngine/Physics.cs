// Stand-in for the Unity engine: Physics (queries, the fixed step, trigger and collision messages), RaycastHit, Collision.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial struct RaycastHit
    {
        Collider m_Collider;

        internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
        {
            m_Collider = collider;
            this.point = point;
            this.normal = normal;
            this.distance = distance;
        }

        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider { get { return m_Collider; } }
        public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
    }

    public partial struct ContactPoint
    {
        public Vector3 point;
        public Vector3 normal;
        public Collider thisCollider;
        public Collider otherCollider;
    }

    public partial class Collision
    {
        public Collider collider;
        public ContactPoint[] contacts;
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
    }

    public static partial class Physics
    {
        internal const int AllLayers = -1;
        internal const int DefaultRaycastLayers = -5;
        /// <summary>
        /// Gravity is an internal field in this stub, so game scripts cannot change it. In Unity it
        /// is a public property that scripts can set.
        /// </summary>
        internal static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        const float ContactOffset = 0.01f;

        class Contact
        {
            public Collider a, b;
            public bool trigger;
            public Collision ca, cb;
        }

        static Dictionary<long, Contact> s_Contacts = new Dictionary<long, Contact>();

        static List<Collider> LiveColliders(int layerMask)
        {
            List<Collider> list = new List<Collider>();
            foreach (Collider c in Object.HostAll<Collider>())
            {
                if (c.IsLive && (layerMask & (1 << c.gameObject.layer)) != 0)
                {
                    list.Add(c);
                }
            }
            return list;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (Collider c in LiveColliders(layerMask))
            {
                RaycastHit h;
                if (c.RayHit(ray, distance, out h) && (!found || h.distance < hitInfo.distance))
                {
                    hitInfo = h;
                    found = true;
                }
            }
            return found;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, distance, layerMask);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            List<Collider> hits = new List<Collider>();
            foreach (Collider c in LiveColliders(layerMask))
            {
                if ((c.ClosestPoint(position) - position).sqrMagnitude <= radius * radius)
                {
                    hits.Add(c);
                }
            }
            return hits.ToArray();
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers)
        {
            return OverlapSphere(position, radius, layerMask).Length > 0;
        }

        // How deep a reaches into b, with the normal pointing from b toward a; negative when apart.
        static float Penetration(Collider a, Collider b, out Vector3 normal)
        {
            if (a.IsBox && b.IsBox)
            {
                // Axis-aligned world boxes; flat boxes (no depth on an axis) never push along that axis.
                Bounds x = a.bounds, y = b.bounds;
                // Box rotation plays no part here, since each box is taken as its world bounds.
                // Unity tests the rotated box, so two turned boxes can touch in this stub where
                // Unity finds a gap.
                Vector3 o = new Vector3(Mathf.Min(x.max.x, y.max.x) - Mathf.Max(x.min.x, y.min.x),
                    Mathf.Min(x.max.y, y.max.y) - Mathf.Max(x.min.y, y.min.y), Mathf.Min(x.max.z, y.max.z) - Mathf.Max(x.min.z, y.min.z));
                float sep = Mathf.Min(o.x, Mathf.Min(o.y, o.z)), depth = float.PositiveInfinity;
                int axis = 2;
                for (int i = 0; i < 3; i++)
                {
                    float oi = Collider.Axis(o, i);
                    bool solid = Collider.Axis(x.size, i) > 1e-4f && Collider.Axis(y.size, i) > 1e-4f;
                    if (sep < 0f ? oi == sep && depth > 0f : solid && oi < depth)
                    {
                        depth = oi;
                        axis = i;
                    }
                }
                if (float.IsPositiveInfinity(depth))
                {
                    depth = sep;
                }
                float sign = Collider.Axis(x.center - y.center, axis) >= 0f ? 1f : -1f;
                normal = new Vector3(axis == 0 ? sign : 0f, axis == 1 ? sign : 0f, axis == 2 ? sign : 0f);
                return depth;
            }
            bool flip = a.IsBox;
            SphereCollider s = (SphereCollider)(flip ? b : a);
            Collider other = flip ? a : b;
            Vector3 c = s.WorldCenter, q = other.ClosestPoint(c), away = c - q;
            float dist = away.magnitude;
            normal = dist > 1e-6f ? away / dist : (c - other.bounds.center).normalized;
            if (flip)
            {
                normal = -normal;
            }
            return dist > 1e-6f ? s.WorldRadius - dist : s.WorldRadius;
        }

        static bool Dynamic(Rigidbody body) { return body != null && !body.isKinematic; }

        internal static void HostFixedStep(float dt)
        {
            foreach (Rigidbody body in new List<Rigidbody>(Object.HostAll<Rigidbody>()))
            {
                if (body != null && body.gameObject.activeInHierarchy)
                {
                    body.Integrate(dt);
                }
            }
            List<Collider> cols = LiveColliders(AllLayers);
            Rigidbody[] bodies = new Rigidbody[cols.Count];
            for (int i = 0; i < cols.Count; i++)
            {
                bodies[i] = cols[i].attachedRigidbody;
            }
            Dictionary<long, Contact> now = new Dictionary<long, Contact>();
            for (int i = 0; i < cols.Count; i++)
            {
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    Rigidbody ra = bodies[i], rb = bodies[j];
                    bool trigger = a.isTrigger || b.isTrigger;
                    if ((ra == null && rb == null) || ra == rb || (!trigger && !Dynamic(ra) && !Dynamic(rb)))
                    {
                        continue;
                    }
                    Vector3 n;
                    float depth = Penetration(a, b, out n);
                    if (depth < (trigger ? 0f : -ContactOffset))
                    {
                        continue;
                    }
                    if (!trigger && depth > 0f)
                    {
                        float share = Dynamic(ra) && Dynamic(rb) ? 0.5f : 1f;
                        if (Dynamic(ra))
                        {
                            ra.PushOut(n, depth * share);
                        }
                        if (Dynamic(rb))
                        {
                            rb.PushOut(-n, depth * share);
                        }
                    }
                    Vector3 p = b.ClosestPoint(a.bounds.center);
                    // Each Collision carries exactly one contact point: the point on b closest to
                    // a's bounds center, shared by both sides with the normal flipped. Unity
                    // reports the pair's actual contact points, often several, each with its own
                    // position.
                    now[Key(a, b)] = new Contact { a = a, b = b, trigger = trigger, ca = MakeCollision(a, b, p, n), cb = MakeCollision(b, a, p, -n) };
                }
            }
            Dictionary<long, Contact> before = s_Contacts;
            s_Contacts = now;
            foreach (KeyValuePair<long, Contact> pair in now)
            {
                string phase = before.ContainsKey(pair.Key) ? "Stay" : "Enter";
                Contact c = pair.Value;
                if (c.trigger)
                {
                    Send(c.a, "OnTrigger" + phase, c.b);
                    Send(c.b, "OnTrigger" + phase, c.a);
                }
                else
                {
                    Send(c.a, "OnCollision" + phase, c.ca);
                    Send(c.b, "OnCollision" + phase, c.cb);
                }
            }
            // Unity 4 sends no exit for a collider that was disabled, deactivated or destroyed.
            foreach (KeyValuePair<long, Contact> pair in before)
            {
                Contact c = pair.Value;
                if (!now.ContainsKey(pair.Key) && c.a.IsLive && c.b.IsLive)
                {
                    string name = c.trigger ? "OnTriggerExit" : "OnCollisionExit";
                    Send(c.a, name, c.trigger ? (object)c.b : c.ca);
                    Send(c.b, name, c.trigger ? (object)c.a : c.cb);
                }
            }
        }

        internal static void HostReset()
        {
            s_Contacts.Clear();
        }

        static long Key(Collider a, Collider b)
        {
            return ((long)a.GetInstanceID() << 32) ^ (uint)b.GetInstanceID();
        }

        static Collision MakeCollision(Collider self, Collider other, Vector3 point, Vector3 normal)
        {
            ContactPoint cp = new ContactPoint { point = point, normal = normal, thisCollider = self, otherCollider = other };
            return new Collision { collider = other, contacts = new ContactPoint[] { cp } };
        }

        // To the collider's object and, when it differs, to its rigidbody's object.
        static void Send(Collider target, string message, object arg)
        {
            if (target == null)
            {
                return;
            }
            target.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            Rigidbody body = target.attachedRigidbody;
            if (body != null && body.gameObject != target.gameObject)
            {
                body.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
