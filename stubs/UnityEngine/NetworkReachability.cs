// Stand-in for UnityEngine.NetworkReachability: how the device reaches the internet (Application.internetReachability).
namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }
}
