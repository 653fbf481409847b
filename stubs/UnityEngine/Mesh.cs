// Stand-in for UnityEngine.Mesh: vertex data kept in arrays (positions, uvs, bone weights, triangles per sub-mesh).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Mesh : Object
    {
        private Vector3[] m_vertices = new Vector3[0];
        private Vector2[] m_uv = new Vector2[0];
        private Vector2[] m_uv1 = new Vector2[0];
        private Vector2[] m_uv2 = new Vector2[0];
        private BoneWeight[] m_boneWeights = new BoneWeight[0];
        private Matrix4x4[] m_bindposes = new Matrix4x4[0];
        private List<int[]> m_subMeshes = new List<int[]> { new int[0] };

        public int vertexCount
        {
            get { return m_vertices.Length; }
        }

        public int subMeshCount
        {
            get { return m_subMeshes.Count; }
        }

        public Bounds bounds { get; set; }

        public Vector2[] uv
        {
            get { return (Vector2[])m_uv.Clone(); }
            // This stub takes an array of any length (as the other array setters do); Unity logs
            // an error and keeps the old data when a uv array's length differs from the vertex
            // count.
            set { m_uv = (Vector2[])value.Clone(); }
        }

        public Vector2[] uv1
        {
            get { return (Vector2[])m_uv1.Clone(); }
            set { m_uv1 = (Vector2[])value.Clone(); }
        }

        public Vector2[] uv2
        {
            get { return (Vector2[])m_uv2.Clone(); }
            set { m_uv2 = (Vector2[])value.Clone(); }
        }

        public BoneWeight[] boneWeights
        {
            get { return (BoneWeight[])m_boneWeights.Clone(); }
            set { m_boneWeights = (BoneWeight[])value.Clone(); }
        }

        public Matrix4x4[] bindposes
        {
            get { return (Matrix4x4[])m_bindposes.Clone(); }
            set { m_bindposes = (Matrix4x4[])value.Clone(); }
        }

        internal void CopyFrom(Mesh source)
        {
            m_vertices = (Vector3[])source.m_vertices.Clone();
            m_uv = (Vector2[])source.m_uv.Clone();
            m_uv1 = (Vector2[])source.m_uv1.Clone();
            m_uv2 = (Vector2[])source.m_uv2.Clone();
            m_boneWeights = (BoneWeight[])source.m_boneWeights.Clone();
            m_bindposes = (Matrix4x4[])source.m_bindposes.Clone();
            m_subMeshes = new List<int[]>();
            foreach (int[] triangles in source.m_subMeshes)
            {
                m_subMeshes.Add((int[])triangles.Clone());
            }
            bounds = source.bounds;
        }

        // Joins the meshes into this one: vertices moved by each matrix when useMatrices, sub-meshes
        // merged into one or kept one per instance. A uv set that some meshes lack is filled with zeros.
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            List<Vector3> vertices = new List<Vector3>();
            List<Vector2> uv = new List<Vector2>();
            List<Vector2> uv1 = new List<Vector2>();
            List<Vector2> uv2 = new List<Vector2>();
            List<BoneWeight> boneWeights = new List<BoneWeight>();
            List<int> merged = new List<int>();
            List<int[]> subMeshes = new List<int[]>();
            bool anyUv = false, anyUv1 = false, anyUv2 = false, anyWeights = false;
            foreach (CombineInstance ci in combine)
            {
                if (ci.mesh == null)
                {
                    continue;
                }
                anyUv |= ci.mesh.m_uv.Length > 0;
                anyUv1 |= ci.mesh.m_uv1.Length > 0;
                anyUv2 |= ci.mesh.m_uv2.Length > 0;
                anyWeights |= ci.mesh.m_boneWeights.Length > 0;
            }
            foreach (CombineInstance ci in combine)
            {
                Mesh m = ci.mesh;
                if (m == null)
                {
                    continue;
                }
                int offset = vertices.Count;
                foreach (Vector3 v in m.m_vertices)
                {
                    vertices.Add(useMatrices ? ci.transform.MultiplyPoint3x4(v) : v);
                }
                Append(uv, m.m_uv, m.vertexCount, anyUv);
                Append(uv1, m.m_uv1, m.vertexCount, anyUv1);
                Append(uv2, m.m_uv2, m.vertexCount, anyUv2);
                if (anyWeights)
                {
                    for (int i = 0; i < m.vertexCount; i++)
                    {
                        boneWeights.Add(i < m.m_boneWeights.Length ? m.m_boneWeights[i] : new BoneWeight());
                    }
                }
                int[] source = m.m_subMeshes[ci.subMeshIndex < m.m_subMeshes.Count ? ci.subMeshIndex : 0];
                int[] shifted = new int[source.Length];
                for (int i = 0; i < source.Length; i++)
                {
                    shifted[i] = source[i] + offset;
                }
                if (mergeSubMeshes)
                {
                    merged.AddRange(shifted);
                }
                else
                {
                    subMeshes.Add(shifted);
                }
            }
            if (mergeSubMeshes || subMeshes.Count == 0)
            {
                subMeshes = new List<int[]> { merged.ToArray() };
            }
            m_vertices = vertices.ToArray();
            m_uv = uv.ToArray();
            m_uv1 = uv1.ToArray();
            m_uv2 = uv2.ToArray();
            m_boneWeights = boneWeights.ToArray();
            m_subMeshes = subMeshes;
            RecalculateBounds();
        }

        private static void Append(List<Vector2> into, Vector2[] from, int count, bool wanted)
        {
            if (!wanted)
            {
                return;
            }
            for (int i = 0; i < count; i++)
            {
                into.Add(i < from.Length ? from[i] : Vector2.zero);
            }
        }

        // Reorders data for the GPU in Unity; with nothing drawn here, the data stays as it is.
        public void Optimize()
        {
        }

        public void RecalculateBounds()
        {
            if (m_vertices.Length == 0)
            {
                bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            Bounds b = new Bounds(m_vertices[0], Vector3.zero);
            foreach (Vector3 v in m_vertices)
            {
                b.Encapsulate(v);
            }
            bounds = b;
        }
    }
}
