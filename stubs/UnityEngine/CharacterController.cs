// Stand-in for UnityEngine.CharacterController: an upright capsule shape; nothing collides here.

namespace UnityEngine
{
    public class CharacterController : Collider
    {
        private Vector3 m_center = Vector3.zero;
        private float m_radius = 0.5f;
        private float m_height = 2f;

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

        internal override Vector3 LocalCenter
        {
            get { return m_center; }
        }

        internal override Vector3 LocalSize
        {
            get
            {
                float diameter = m_radius * 2f;
                return new Vector3(diameter, Mathf.Max(m_height, diameter), diameter);
            }
        }
    }
}
