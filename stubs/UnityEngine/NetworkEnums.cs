// Stand-in for the legacy networking enums of UnityEngine: RPCMode, NetworkConnectionError, NetworkPeerType,
// NetworkStateSynchronization, MasterServerEvent, NetworkDisconnection.

namespace UnityEngine
{
    public enum RPCMode
    {
        Server = 0,
        Others = 1,
        All = 2,
        OthersBuffered = 5,
        AllBuffered = 6
    }

    /// <summary>
    /// Only three of Unity's many connection error values are declared here.
    /// </summary>
    public enum NetworkConnectionError
    {
        NoError = 0,
        CreateSocketOrThreadFailure = -2,
        ConnectionFailed = 15
    }

    public enum NetworkPeerType
    {
        Disconnected = 0,
        Server = 1,
        Client = 2,
        Connecting = 3
    }

    public enum NetworkStateSynchronization
    {
        Off = 0,
        ReliableDeltaCompressed = 1,
        Unreliable = 2
    }

    public enum MasterServerEvent
    {
        RegistrationFailedGameName = 0,
        RegistrationFailedGameType = 1,
        RegistrationFailedNoServer = 2,
        RegistrationSucceeded = 3,
        HostListReceived = 4
    }

    /// <summary>
    /// This stub's enum is empty, while Unity's has LostConnection and Disconnected.
    /// </summary>
    public enum NetworkDisconnection
    {
    }
}
