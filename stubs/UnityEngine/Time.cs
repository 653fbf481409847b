// Stand-in for UnityEngine.Time: frame timing, advanced by Engine.Tick.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        private static readonly Stopwatch s_clock = Stopwatch.StartNew();
        private static float s_timeScale = 1f;

        public static float deltaTime { get; private set; }

        public static float unscaledDeltaTime { get; private set; }

        public static float time { get; private set; }

        public static int frameCount { get; private set; }

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float maximumDeltaTime { get; set; } = 1f / 3f;

        public static float timeScale
        {
            get { return s_timeScale; }
            set { s_timeScale = value < 0f ? 0f : value; }
        }

        public static float realtimeSinceStartup
        {
            get { return (float)s_clock.Elapsed.TotalSeconds; }
        }

        internal static void Advance(float realDelta)
        {
            frameCount++;
            unscaledDeltaTime = realDelta;
            // deltaTime keeps this one per-frame value everywhere, unlike Unity, where it reads as
            // fixedDeltaTime inside FixedUpdate.
            deltaTime = System.Math.Min(realDelta, maximumDeltaTime) * s_timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            time = 0f;
            frameCount = 0;
            s_timeScale = 1f;
            fixedDeltaTime = 0.02f;
            maximumDeltaTime = 1f / 3f;
        }
    }
}
