// Stand-in for UnityEngine.AudioClip: a sound asset; nothing is heard here, so it holds no samples.

namespace UnityEngine
{
    public class AudioClip : Object
    {
    }
}
