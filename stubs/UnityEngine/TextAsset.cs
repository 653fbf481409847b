// Stand-in for UnityEngine.TextAsset: a text or binary file under Resources (see Engine.ResourcesFolder).
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] m_bytes;

        internal TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            m_bytes = bytes;
        }

        public string text
        {
            get { return new UTF8Encoding(false).GetString(m_bytes).TrimStart('\uFEFF'); }
        }

        /// <summary>
        /// This stub returns its stored array itself, so a caller that changes it changes later
        /// text and bytes reads; Unity gives a new array on each call.
        /// </summary>
        public byte[] bytes
        {
            get { return m_bytes; }
        }

        public override string ToString()
        {
            return text;
        }
    }
}
