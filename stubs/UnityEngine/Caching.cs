// Stand-in for UnityEngine.Caching: the cache of downloaded asset bundles, which is always empty here.

namespace UnityEngine
{
    public static class Caching
    {
        // Cleaning an empty cache always succeeds.
        public static bool CleanCache()
        {
            return true;
        }
    }
}
