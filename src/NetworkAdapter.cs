using UnityEngine;

/// <summary>
/// This peer's network identity as a host advertises it: its GUID for the NAT facilitator and
/// the UDP proxy that relays for it, read from the engine's network settings.
/// </summary>
public static class NetworkAdapter
{
    public static string guid
    {
        get { return Network.player.guid; }
    }

    public static string proxyIP
    {
        get { return Network.proxyIP; }
    }

    public static int proxyPort
    {
        get { return Network.proxyPort; }
    }
}
