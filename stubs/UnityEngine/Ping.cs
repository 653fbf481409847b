// Stand-in for UnityEngine.Ping: no peer is ever reached here, so a ping never finishes.

namespace UnityEngine
{
    public sealed class Ping
    {
        public Ping(string address)
        {
            ip = address;
        }

        public string ip { get; private set; }

        public bool isDone
        {
            get { return false; }
        }

        // Milliseconds of the round trip; -1 while not done.
        public int time
        {
            get { return -1; }
        }
    }
}
