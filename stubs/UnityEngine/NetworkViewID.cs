// Stand-in for UnityEngine.NetworkViewID: the number that names a NetworkView.

namespace UnityEngine
{
    /// <summary>
    /// Only equality and text are declared here, while Unity's also offers unassigned, isMine and
    /// owner.
    /// </summary>
    public struct NetworkViewID
    {
        private readonly int m_id;

        internal NetworkViewID(int id)
        {
            m_id = id;
        }

        public static bool operator ==(NetworkViewID lhs, NetworkViewID rhs)
        {
            return lhs.m_id == rhs.m_id;
        }

        public static bool operator !=(NetworkViewID lhs, NetworkViewID rhs)
        {
            return lhs.m_id != rhs.m_id;
        }

        public override bool Equals(object other)
        {
            return other is NetworkViewID && ((NetworkViewID)other).m_id == m_id;
        }

        public override int GetHashCode()
        {
            return m_id;
        }

        public override string ToString()
        {
            return "AllocatedID: " + m_id;
        }
    }
}
