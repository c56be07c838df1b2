// Stand-in for the Unity engine: Rigidbody (velocity, forces and constraints integrated each fixed step).
namespace UnityEngine
{
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezePosition = 14,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1,
        VelocityChange = 2
    }

    public partial class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1f;
        public bool isKinematic;
        public bool useGravity = true;
        public RigidbodyConstraints constraints;

        [System.NonSerialized] Vector3 m_Acceleration;
        [System.NonSerialized] bool m_MovePending, m_RotatePending;
        [System.NonSerialized] Vector3 m_MoveTarget;
        [System.NonSerialized] Quaternion m_RotateTarget;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        // Applied at the next fixed step, as the engine does.
        public void MovePosition(Vector3 position)
        {
            m_MoveTarget = position;
            m_MovePending = true;
        }

        public void MoveRotation(Quaternion rot)
        {
            m_RotateTarget = rot;
            m_RotatePending = true;
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force:
                    m_Acceleration += force / mass;
                    break;
                case ForceMode.Acceleration:
                    m_Acceleration += force;
                    break;
                case ForceMode.Impulse:
                    velocity += force / mass;
                    break;
                default:
                    velocity += force;
                    break;
            }
        }

        Vector3 Freeze(Vector3 v)
        {
            int c = (int)constraints;
            return new Vector3((c & 2) != 0 ? 0f : v.x, (c & 4) != 0 ? 0f : v.y, (c & 8) != 0 ? 0f : v.z);
        }

        internal void Integrate(float dt)
        {
            if (m_MovePending)
            {
                transform.position = m_MoveTarget;
                m_MovePending = false;
            }
            if (m_RotatePending)
            {
                transform.rotation = m_RotateTarget;
                m_RotatePending = false;
            }
            if (!isKinematic)
            {
                // Only linear motion is integrated, with no drag, so the FreezeRotation flags
                // change nothing here; Unity also applies drag and integrates angular velocity.
                velocity += (m_Acceleration + (useGravity ? Physics.gravity : Vector3.zero)) * dt;
                velocity = Freeze(velocity);
                transform.position += velocity * dt;
            }
            m_Acceleration = Vector3.zero;
        }

        // Moves the body out of a collider and stops its motion into it.
        internal void PushOut(Vector3 normal, float depth)
        {
            transform.position += Freeze(normal * depth);
            float into = Vector3.Dot(velocity, normal);
            if (into < 0f)
            {
                velocity -= normal * into;
            }
        }
    }
}
