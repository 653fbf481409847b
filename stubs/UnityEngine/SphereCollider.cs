// Stand-in for UnityEngine.SphereCollider: a sphere shape given by its local center and radius.

namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        private Vector3 m_center = Vector3.zero;
        private float m_radius = 0.5f;

        public Vector3 center
        {
            get { return m_center; }
            set { m_center = value; }
        }

        public float radius
        {
            get { return m_radius; }
            set { m_radius = value; }
        }

        internal override Vector3 LocalCenter
        {
            get { return m_center; }
        }

        internal override Vector3 LocalSize
        {
            get { return Vector3.one * (m_radius * 2f); }
        }
    }
}
