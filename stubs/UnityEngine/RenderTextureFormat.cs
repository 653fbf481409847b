// Stand-in for UnityEngine.RenderTextureFormat: pixel formats of a RenderTexture.

namespace UnityEngine
{
    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Depth = 1,
        Default = 7
    }
}
