// Stand-in for UnityEngine.Material: a shader and the colours, floats, vectors and textures set on it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Vector4> m_vectors = new Dictionary<string, Vector4>();
        private readonly Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = string.Empty;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            CopyPropertiesFromMaterial(source);
        }

        public Shader shader { get; set; }

        /// <summary>
        /// mainTexture here and color below always use the _MainTex and _Color names in this stub;
        /// Unity uses a shader property marked as the main texture or main colour instead when the
        /// shader declares one.
        /// </summary>
        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        // A property exists once it has been set (there is no shader source here to declare it).
        public bool HasProperty(string propertyName)
        {
            return m_colors.ContainsKey(propertyName) || m_floats.ContainsKey(propertyName)
                || m_vectors.ContainsKey(propertyName) || m_textures.ContainsKey(propertyName);
        }

        public void SetColor(string propertyName, Color color)
        {
            m_colors[propertyName] = color;
        }

        public Color GetColor(string propertyName)
        {
            Color c;
            return m_colors.TryGetValue(propertyName, out c) ? c : new Color(0f, 0f, 0f, 0f);
        }

        public void SetFloat(string propertyName, float value)
        {
            m_floats[propertyName] = value;
        }

        public float GetFloat(string propertyName)
        {
            float f;
            return m_floats.TryGetValue(propertyName, out f) ? f : 0f;
        }

        public void SetVector(string propertyName, Vector4 vector)
        {
            m_vectors[propertyName] = vector;
        }

        public void SetTexture(string propertyName, Texture texture)
        {
            m_textures[propertyName] = texture;
        }

        public Texture GetTexture(string propertyName)
        {
            Texture t;
            return m_textures.TryGetValue(propertyName, out t) ? t : null;
        }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            foreach (KeyValuePair<string, Color> p in mat.m_colors)
            {
                m_colors[p.Key] = p.Value;
            }
            foreach (KeyValuePair<string, float> p in mat.m_floats)
            {
                m_floats[p.Key] = p.Value;
            }
            foreach (KeyValuePair<string, Vector4> p in mat.m_vectors)
            {
                m_vectors[p.Key] = p.Value;
            }
            foreach (KeyValuePair<string, Texture> p in mat.m_textures)
            {
                m_textures[p.Key] = p.Value;
            }
        }
    }
}
