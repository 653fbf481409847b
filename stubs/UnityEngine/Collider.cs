// Stand-in for UnityEngine.Collider: a physics shape; here it only keeps its settings and gives its world bounds.

namespace UnityEngine
{
    public class Collider : Component
    {
        private bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        public bool isTrigger;

        // World-space axis-aligned box around the shape.
        public Bounds bounds
        {
            get
            {
                Vector3 halfSize = LocalSize * 0.5f;
                Matrix4x4 m = transform.localToWorldMatrix;
                Vector3 center = m.MultiplyPoint3x4(LocalCenter);
                Vector3 ax = m.MultiplyVector(new Vector3(halfSize.x, 0f, 0f));
                Vector3 ay = m.MultiplyVector(new Vector3(0f, halfSize.y, 0f));
                Vector3 az = m.MultiplyVector(new Vector3(0f, 0f, halfSize.z));
                Vector3 extents = new Vector3(
                    Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
                    Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
                    Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
                return new Bounds(center, extents * 2f);
            }
        }

        // Center and size of the shape's local box.
        internal virtual Vector3 LocalCenter
        {
            get { return Vector3.zero; }
        }

        internal virtual Vector3 LocalSize
        {
            get { return Vector3.zero; }
        }
    }
}
