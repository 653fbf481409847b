// Stand-in for UnityEngine.HostData: a game host as listed by a master server.

namespace UnityEngine
{
    public class HostData
    {
        public string gameName { get; set; } = string.Empty;

        public string comment { get; set; } = string.Empty;

        public int connectedPlayers { get; set; }

        public int playerLimit { get; set; }

        public string[] ip { get; set; } = new string[0];

        public int port { get; set; }

        public string guid { get; set; } = string.Empty;
    }
}
