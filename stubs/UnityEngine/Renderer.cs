// Stand-in for UnityEngine.Renderer: keeps its materials and settings; nothing is drawn.

namespace UnityEngine
{
    public class Renderer : Component
    {
        private bool m_enabled = true;
        private Material[] m_sharedMaterials = new Material[0];
        // Which of the materials are this renderer's own copies (made by material/materials, as in Unity).
        private bool[] m_instanced = new bool[0];

        public bool enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        public bool castShadows { get; set; } = true;

        public bool receiveShadows { get; set; } = true;

        public bool useLightProbes { get; set; }

        public int sortingOrder { get; set; }

        // Seen when enabled, active, and in front of an enabled camera that draws its layer, within its view.
        public bool isVisible
        {
            get
            {
                if (!m_enabled || !gameObject.activeInHierarchy)
                {
                    return false;
                }
                foreach (Camera cam in Camera.allCameras)
                {
                    // Only the transform's position is tested, whereas Unity culls against the
                    // renderer's bounds, so an object whose pivot is out of view but whose mesh
                    // shows reads false here.
                    if ((cam.cullingMask & (1 << gameObject.layer)) != 0 && cam.Sees(transform.position))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public Material sharedMaterial
        {
            get { return m_sharedMaterials.Length > 0 ? m_sharedMaterials[0] : null; }
            set
            {
                if (m_sharedMaterials.Length == 0)
                {
                    sharedMaterials = new Material[] { value };
                    return;
                }
                m_sharedMaterials[0] = value;
                m_instanced[0] = false;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_sharedMaterials.Clone(); }
            set
            {
                m_sharedMaterials = value != null ? (Material[])value.Clone() : new Material[0];
                m_instanced = new bool[m_sharedMaterials.Length];
            }
        }

        // The renderer's own copy of its first material, made on first use.
        public Material material
        {
            get
            {
                if (m_sharedMaterials.Length == 0)
                {
                    return null;
                }
                Instance(0);
                return m_sharedMaterials[0];
            }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_sharedMaterials.Length; i++)
                {
                    Instance(i);
                }
                return (Material[])m_sharedMaterials.Clone();
            }
            set { sharedMaterials = value; }
        }

        private void Instance(int index)
        {
            if (!m_instanced[index] && m_sharedMaterials[index] != null)
            {
                Material copy = new Material(m_sharedMaterials[index]);
                copy.name = m_sharedMaterials[index].name + " (Instance)";
                m_sharedMaterials[index] = copy;
            }
            m_instanced[index] = true;
        }
    }
}
