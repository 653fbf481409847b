// Stand-in for UnityEngine.NetworkPlayer: a machine in the game's network (here only this one).

namespace UnityEngine
{
    public struct NetworkPlayer
    {
        private readonly string m_ipAddress;
        private readonly int m_port;

        internal NetworkPlayer(string ipAddress, int port)
        {
            m_ipAddress = ipAddress;
            m_port = port;
        }

        public string ipAddress
        {
            get { return m_ipAddress ?? string.Empty; }
        }

        public int port
        {
            get { return m_port; }
        }

        // With no facilitator reached, the outside address is the inside one.
        public string externalIP
        {
            get { return ipAddress; }
        }

        public int externalPort
        {
            get { return m_port; }
        }

        /// <summary>
        /// Here the guid is built from the address and the port, while Unity's guid is a separate
        /// identifier used for NAT punchthrough.
        /// </summary>
        public string guid
        {
            get { return ipAddress + ":" + m_port; }
        }

        public static bool operator ==(NetworkPlayer lhs, NetworkPlayer rhs)
        {
            return lhs.ipAddress == rhs.ipAddress && lhs.m_port == rhs.m_port;
        }

        public static bool operator !=(NetworkPlayer lhs, NetworkPlayer rhs)
        {
            return !(lhs == rhs);
        }

        public override bool Equals(object other)
        {
            return other is NetworkPlayer && this == (NetworkPlayer)other;
        }

        public override int GetHashCode()
        {
            return guid.GetHashCode();
        }

        public override string ToString()
        {
            return guid;
        }
    }
}
