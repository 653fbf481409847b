// Stand-in for UnityEngine.NetworkMessageInfo: who sent a network message, when, and through which view.

namespace UnityEngine
{
    public struct NetworkMessageInfo
    {
        private readonly NetworkPlayer m_sender;
        private readonly double m_timestamp;
        private readonly NetworkView m_networkView;

        internal NetworkMessageInfo(NetworkPlayer sender, double timestamp, NetworkView networkView)
        {
            m_sender = sender;
            m_timestamp = timestamp;
            m_networkView = networkView;
        }

        public NetworkPlayer sender
        {
            get { return m_sender; }
        }

        public double timestamp
        {
            get { return m_timestamp; }
        }

        public NetworkView networkView
        {
            get { return m_networkView; }
        }
    }
}
