// Stand-in for UnityEngine.DeviceType: the kind of device the game runs on.

namespace UnityEngine
{
    public enum DeviceType
    {
        Unknown = 0,
        Handheld = 1,
        Console = 2,
        Desktop = 3
    }
}
