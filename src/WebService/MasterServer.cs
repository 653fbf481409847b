using System.Collections.Generic;
using UnityEngine;

namespace WebService
{
    /// <summary>
    /// The list of network games, kept by the game server in place of Unity's master server:
    /// a host registers its game, and clients ask for the games of a type and poll the list.
    /// </summary>
    public static class MasterServer
    {
        private static List<HostData> s_HostList = new List<HostData>();

        public static void RegisterHost(string gameType, string gameName, string comment, bool dedicated)
        {
            throw new System.NotImplementedException();
        }

        public static void UnregisterHost()
        {
            throw new System.NotImplementedException();
        }

        public static void RequestHostList(string gameType)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// The games received by the last RequestHostList.
        /// </summary>
        public static HostData[] PollHostList()
        {
            return s_HostList.ToArray();
        }

        public static void ClearHostList()
        {
            s_HostList.Clear();
        }
    }
}
