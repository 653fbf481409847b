// Stand-in for UnityEngine.CapsuleCollider: a capsule shape along one local axis (direction 0 = x, 1 = y, 2 = z).

namespace UnityEngine
{
    public class CapsuleCollider : Collider
    {
        private Vector3 m_center = Vector3.zero;
        private float m_radius = 0.5f;
        private float m_height = 2f;
        private int m_direction = 1;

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

        public float height
        {
            get { return m_height; }
            set { m_height = value; }
        }

        public int direction
        {
            get { return m_direction; }
            set { m_direction = value; }
        }

        internal override Vector3 LocalCenter
        {
            get { return m_center; }
        }

        /// <summary>
        /// Unity's class does not expose this box size around the capsule: radius 0.5, height 3 and
        /// direction 1 give (1, 3, 1).
        /// </summary>
        internal override Vector3 LocalSize
        {
            get
            {
                float diameter = m_radius * 2f;
                Vector3 size = new Vector3(diameter, diameter, diameter);
                size[m_direction] = Mathf.Max(m_height, diameter);
                return size;
            }
        }
    }
}
