using System;
using System.Collections.Generic;
using UnityEngine;

namespace WebService
{
    /// <summary>
    /// The list of network games, kept by the game server in place of Unity's master server:
    /// a host registers its game, and clients ask for the games of a type and poll the list.
    /// As Unity's master server does, the list's arrival is told to NetworkController
    /// (OnMasterServerEvent, HostListReceived).
    /// </summary>
    public static class MasterServer
    {
        private static List<HostData> s_HostList = new List<HostData>();

        public static void RegisterHost(string gameType, string gameName, string comment, bool dedicated)
        {
            CWebService.Request("masterserver/registerhost", new Dictionary<string, object>
            {
                { "gameType", gameType },
                { "gameName", gameName },
                { "comment", comment },
                { "dedicated", dedicated }
            }, null, result => { });
        }

        public static void UnregisterHost()
        {
            CWebService.Request("masterserver/unregisterhost", "{}", null, result => { });
        }

        /// <summary>
        /// Replaces the list with the games of this type that the server keeps (HostList: gameName,
        /// comment, connectedPlayers, playerLimit, ip, port, guid).
        /// </summary>
        public static void RequestHostList(string gameType)
        {
            CWebService.Request("masterserver/requesthostlist", new Dictionary<string, object> { { "gameType", gameType } }, null, result =>
            {
                if (result.IsError || !result.jsonValue.Contains("HostList"))
                {
                    return;
                }
                s_HostList.Clear();
                foreach (object item in result.jsonValue.Get<List<object>>("HostList"))
                {
                    Dictionary<string, object> host = (Dictionary<string, object>)item;
                    s_HostList.Add(new HostData
                    {
                        gameName = Convert.ToString(host["gameName"]),
                        comment = Convert.ToString(host["comment"]),
                        connectedPlayers = Convert.ToInt32(host["connectedPlayers"]),
                        playerLimit = Convert.ToInt32(host["playerLimit"]),
                        ip = ((List<object>)host["ip"]).ConvertAll(Convert.ToString).ToArray(),
                        port = Convert.ToInt32(host["port"]),
                        guid = Convert.ToString(host["guid"])
                    });
                }
                if (NetworkController.InstanceCreated)
                {
                    Singleton<NetworkController>.Instance.gameObject.SendMessage("OnMasterServerEvent", MasterServerEvent.HostListReceived, SendMessageOptions.DontRequireReceiver);
                }
            });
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
