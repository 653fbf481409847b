// The host's settings (host/settings.json): where the game-server stand-in listens, and the addresses that
// take the place of the fixed ones the code names, all on this machine.
using System.IO;
using System.Text.Json;
using UnityEngine;

public class HostSettings
{
    public string ServerPrefix { get; set; }
    public string AreaURL { get; set; }
    public string PortalURL { get; set; }
    public string NatFacilitatorIP { get; set; }
    public int NatFacilitatorPort { get; set; }
    public string ProxyIP { get; set; }
    public int ProxyPort { get; set; }
    public string PlayerPrefsFile { get; set; }
    public int FramesPerSecond { get; set; }

    public static HostSettings Load(string file)
    {
        return JsonSerializer.Deserialize<HostSettings>(File.ReadAllText(file));
    }

    // Points the addresses at this machine: the area and portal URLs before the login scene starts.
    public void ApplyAddresses()
    {
        WebService.CWebService.m_sAreaURL = AreaURL;
        WebService.CWebService.m_sPortalURL = PortalURL;
        ApplyNetworkAddresses();
    }

    // NetworkController.Awake writes its fixed NAT facilitator and proxy addresses into Network;
    // the host puts these back after each frame, before any later frame can use them.
    public void ApplyNetworkAddresses()
    {
        Network.natFacilitatorIP = NatFacilitatorIP;
        Network.natFacilitatorPort = NatFacilitatorPort;
        Network.proxyIP = ProxyIP;
        Network.proxyPort = ProxyPort;
    }
}
