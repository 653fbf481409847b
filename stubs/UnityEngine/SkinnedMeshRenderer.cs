// Stand-in for UnityEngine.SkinnedMeshRenderer: a renderer of a boned mesh; keeps the mesh and bones, nothing is drawn.

namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer
    {
        private Transform[] m_bones = new Transform[0];

        public Mesh sharedMesh { get; set; }

        public Transform rootBone { get; set; }

        public Transform[] bones
        {
            get { return (Transform[])m_bones.Clone(); }
            set { m_bones = value != null ? (Transform[])value.Clone() : new Transform[0]; }
        }

        // Copies the mesh as it stands; no skinning pose is applied here, so that is the bind-pose shape.
        public void BakeMesh(Mesh mesh)
        {
            mesh.CopyFrom(sharedMesh);
        }
    }
}
