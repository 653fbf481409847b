// Stand-in for UnityEngine.Light: a light in the scene; nothing is lit here.

namespace UnityEngine
{
    public class Light : Behaviour
    {
    }
}
