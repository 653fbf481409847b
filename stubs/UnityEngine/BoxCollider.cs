// Stand-in for UnityEngine.BoxCollider: a box shape given by its local center and size.

namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        private Vector3 m_center = Vector3.zero;
        private Vector3 m_size = Vector3.one;

        public Vector3 center
        {
            get { return m_center; }
            set { m_center = value; }
        }

        public Vector3 size
        {
            get { return m_size; }
            set { m_size = value; }
        }

        internal override Vector3 LocalCenter
        {
            get { return m_center; }
        }

        internal override Vector3 LocalSize
        {
            get { return m_size; }
        }
    }
}
