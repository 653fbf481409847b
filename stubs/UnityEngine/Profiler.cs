// Stand-in for UnityEngine.Profiler: memory figures of this process.

namespace UnityEngine
{
    public static class Profiler
    {
        // Bytes of managed heap in use.
        public static uint usedHeapSize
        {
            get { return (uint)System.Math.Min(System.GC.GetTotalMemory(false), uint.MaxValue); }
        }
    }
}
