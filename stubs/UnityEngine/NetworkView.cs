// Stand-in for UnityEngine.NetworkView (legacy networking): keeps its settings; with no connection, RPCs go nowhere.

namespace UnityEngine
{
    public class NetworkView : Behaviour
    {
        private static int s_nextID;

        // Not copied by Instantiate: each view has its own id.
        [System.NonSerialized]
        private readonly NetworkViewID m_viewID = new NetworkViewID(++s_nextID);

        public Component observed { get; set; }

        public NetworkStateSynchronization stateSynchronization { get; set; } = NetworkStateSynchronization.ReliableDeltaCompressed;

        public int group { get; set; }

        public NetworkViewID viewID
        {
            get { return m_viewID; }
        }

        // Made on this machine, so owned by it.
        public bool isMine
        {
            get { return true; }
        }

        public void RPC(string name, RPCMode mode, params object[] args)
        {
            Debug.LogError("Can't send RPC function " + name + " since no connection was started");
        }

        public void RPC(string name, NetworkPlayer target, params object[] args)
        {
            Debug.LogError("Can't send RPC function " + name + " since no connection was started");
        }
    }
}
