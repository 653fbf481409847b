// Stand-in for UnityEngine.RaycastHit: what a ray struck. With no physics world here, none is ever made by Physics.

namespace UnityEngine
{
    public struct RaycastHit
    {
        private Vector3 m_Point;
        private Collider m_Collider;

        public Vector3 point
        {
            get { return m_Point; }
            set { m_Point = value; }
        }

        public Collider collider
        {
            get { return m_Collider; }
        }

        public Transform transform
        {
            get { return m_Collider != null ? m_Collider.transform : null; }
        }
    }
}
