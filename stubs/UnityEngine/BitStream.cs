// Stand-in for UnityEngine.BitStream: the values a NetworkView sends or receives, in order.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only the int, float and Vector3 overloads of Unity's Serialize exist here; values queue as
    /// boxed objects and are read back in write order.
    /// </summary>
    public class BitStream
    {
        private readonly Queue<object> m_values;
        private readonly bool m_isWriting;

        internal BitStream(bool isWriting, Queue<object> values)
        {
            m_isWriting = isWriting;
            m_values = values;
        }

        public bool isWriting
        {
            get { return m_isWriting; }
        }

        public bool isReading
        {
            get { return !m_isWriting; }
        }

        public void Serialize(ref int value)
        {
            value = (int)Pass(value);
        }

        public void Serialize(ref float value)
        {
            value = (float)Pass(value);
        }

        public void Serialize(ref Vector3 value)
        {
            value = (Vector3)Pass(value);
        }

        // Writing adds the value; reading takes the next one.
        private object Pass(object value)
        {
            if (m_isWriting)
            {
                m_values.Enqueue(value);
                return value;
            }
            return m_values.Dequeue();
        }
    }
}
