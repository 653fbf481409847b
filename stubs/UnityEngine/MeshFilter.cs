// Stand-in for UnityEngine.MeshFilter: holds the mesh that its MeshRenderer draws.

namespace UnityEngine
{
    public class MeshFilter : Component
    {
        private Mesh m_sharedMesh;
        private bool m_instanced;

        public Mesh sharedMesh
        {
            get { return m_sharedMesh; }
            set
            {
                m_sharedMesh = value;
                m_instanced = false;
            }
        }

        // This filter's own copy of its mesh, made on first use, as in Unity.
        public Mesh mesh
        {
            get
            {
                if (!m_instanced && m_sharedMesh != null)
                {
                    Mesh copy = new Mesh();
                    copy.CopyFrom(m_sharedMesh);
                    copy.name = m_sharedMesh.name + " Instance";
                    m_sharedMesh = copy;
                }
                m_instanced = true;
                return m_sharedMesh;
            }
            set { sharedMesh = value; }
        }
    }
}
