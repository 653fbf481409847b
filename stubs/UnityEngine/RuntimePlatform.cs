// Stand-in for UnityEngine.RuntimePlatform: the platform the player runs on (here always a desktop Linux player).
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }
}
