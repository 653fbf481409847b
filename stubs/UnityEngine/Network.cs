// Stand-in for UnityEngine.Network (legacy networking): no peer is ever reached. This machine is never a
// server or a client; a connection attempt fails in the next frame (OnFailedToConnect to every script), and
// what would go to peers goes nowhere.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Network
    {
        private static readonly NetworkPlayer s_player = new NetworkPlayer("127.0.0.1", 0);

        public static bool isServer
        {
            get { return false; }
        }

        public static bool isClient
        {
            get { return false; }
        }

        public static NetworkPeerType peerType
        {
            get { return NetworkPeerType.Disconnected; }
        }

        public static NetworkPlayer player
        {
            get { return s_player; }
        }

        public static NetworkPlayer[] connections
        {
            get { return new NetworkPlayer[0]; }
        }

        // Seconds on the network clock; with no peer to agree with, the local one.
        public static double time
        {
            get { return Time.realtimeSinceStartup; }
        }

        public static bool useProxy { get; set; }

        public static string proxyIP { get; set; } = string.Empty;

        public static int proxyPort { get; set; }

        public static string proxyPassword { get; set; } = string.Empty;

        public static string natFacilitatorIP { get; set; } = string.Empty;

        public static int natFacilitatorPort { get; set; }

        public static NetworkConnectionError Connect(string GUID)
        {
            return Failed("GUID " + GUID);
        }

        public static NetworkConnectionError Connect(string IP, int remotePort)
        {
            return Failed(IP + ":" + remotePort);
        }

        public static NetworkConnectionError Connect(string IP, int remotePort, string password)
        {
            return Failed(IP + ":" + remotePort);
        }

        public static NetworkConnectionError Connect(HostData hostData)
        {
            return Failed(hostData.gameName);
        }

        public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
        {
            Debug.LogWarning("Network: no server can be started here (port " + listenPort + ").");
            return NetworkConnectionError.CreateSocketOrThreadFailure;
        }

        private static NetworkConnectionError Failed(string target)
        {
            Debug.LogWarning("Network: no peer can be reached here (" + target + ").");
            Engine.SendNextFrame("OnFailedToConnect", NetworkConnectionError.ConnectionFailed);
            return NetworkConnectionError.NoError;
        }

        // Not connected, so there is nothing to end.
        public static void Disconnect()
        {
        }

        public static void CloseConnection(NetworkPlayer target, bool sendDisconnectionNotification)
        {
        }

        public static void RemoveRPCs(NetworkPlayer player)
        {
        }

        public static void RemoveRPCs(NetworkViewID viewID)
        {
        }

        public static void DestroyPlayerObjects(NetworkPlayer playerID)
        {
        }

        public static bool HavePublicAddress()
        {
            return false;
        }

        // -1 when there is no connection to the player, as in Unity.
        public static int GetAveragePing(NetworkPlayer player)
        {
            return -1;
        }

        // Not connected, so nothing is made, as in Unity.
        public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
        {
            Debug.LogError("Failed Network.Instantiate because we are not connected.");
            return null;
        }

        // The object is destroyed here; there is no peer to tell.
        public static void Destroy(GameObject gameObject)
        {
            Object.Destroy(gameObject);
        }

        public static void Destroy(NetworkViewID viewID)
        {
            foreach (NetworkView view in Object.FindObjectsOfType<NetworkView>())
            {
                if (view.viewID == viewID)
                {
                    Object.Destroy(view.gameObject);
                }
            }
        }
    }
}
