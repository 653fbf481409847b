// Stand-in for UnityEngine.Rigidbody: keeps its settings and the velocity that forces give it; no physics world moves it.

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        private float m_mass = 1f;

        public float mass
        {
            get { return m_mass; }
            set { m_mass = value; }
        }

        public float drag { get; set; }

        public float angularDrag { get; set; } = 0.05f;

        public bool useGravity { get; set; } = true;

        public bool isKinematic { get; set; }

        public Vector3 velocity { get; set; }

        public Collider collider
        {
            get { return GetComponent<Collider>(); }
        }

        // A kinematic body takes no force; otherwise the velocity changes as one physics step of the force would.
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic)
            {
                return;
            }
            switch (mode)
            {
                case ForceMode.Force:
                    velocity += force / m_mass * Time.fixedDeltaTime;
                    break;
                case ForceMode.Acceleration:
                    velocity += force * Time.fixedDeltaTime;
                    break;
                case ForceMode.Impulse:
                    velocity += force / m_mass;
                    break;
                case ForceMode.VelocityChange:
                    velocity += force;
                    break;
            }
        }

        // The spin the off-centre point would give is not kept: no body turns here.
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            AddForce(force, mode);
        }
    }
}
