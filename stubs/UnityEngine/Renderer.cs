// Stand-in for the Unity engine: Renderer, MeshRenderer, MeshFilter and Mesh (state only; nothing is drawn).
namespace UnityEngine
{
    public partial class Renderer : Component
    {
        public bool enabled = true;
        [SerializeField] Material m_Material;
        [System.NonSerialized] Material m_Instance;

        public Material sharedMaterial { get { return m_Material; } set { m_Material = value; } }

        // The first read gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (m_Material != null && m_Material != m_Instance)
                {
                    m_Instance = new Material(m_Material);
                    m_Instance.name = m_Material.name + " (Instance)";
                    m_Material = m_Instance;
                }
                return m_Material;
            }
            set
            {
                m_Material = m_Instance = value;
            }
        }

        // The world box of the mesh beside it, or of a unit quad scaled by the transform.
        public Bounds bounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                Bounds local = filter != null && filter.sharedMesh != null ? filter.sharedMesh.bounds : new Bounds(Vector3.zero, new Vector3(1f, 1f, 0f));
                Bounds b = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = new Vector3((i & 1) == 0 ? -1f : 1f, (i & 2) == 0 ? -1f : 1f, (i & 4) == 0 ? -1f : 1f);
                    b.Encapsulate(transform.TransformPoint(local.center + Vector3.Scale(corner, local.extents)));
                }
                return b;
            }
        }

        // Enabled, active and inside some enabled camera's view.
        public bool isVisible
        {
            // This stub tests the bounds against each camera's frustum on every read, while Unity
            // reports whether the renderer was actually rendered, which also counts shadow passes
            // and Scene view cameras.
            get
            {
                if (!enabled || !gameObject.activeInHierarchy)
                {
                    return false;
                }
                Bounds b = bounds;
                foreach (Camera cam in Camera.allCameras)
                {
                    if (GeometryUtility.TestPlanesAABB(GeometryUtility.CalculateFrustumPlanes(cam), b))
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }

    public partial class MeshRenderer : Renderer
    {
    }

    public partial class MeshFilter : Component
    {
        public Mesh sharedMesh;

        public Mesh mesh
        {
            // This stub hands back the shared mesh itself, unlike Unity, which gives the filter
            // its own copy on first read.
            get
            {
                if (sharedMesh == null)
                {
                    sharedMesh = new Mesh();
                }
                return sharedMesh;
            }
            set { sharedMesh = value; }
        }
    }

    public partial class Mesh : Object
    {
        public Bounds bounds;
    }
}
