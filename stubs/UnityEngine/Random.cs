// Stand-in for UnityEngine.Random: the engine's random numbers, from one seeded System.Random.
using System;

namespace UnityEngine
{
    public static class Random
    {
        /// <summary>
        /// This stub has no way to set a seed, unlike Unity's Random.seed and Random.InitState, so
        /// a run's sequence of numbers cannot be reproduced.
        /// </summary>
        private static readonly System.Random s_random = new System.Random();

        // A float in [0, 1], both ends included.
        public static float value
        {
            get { return (float)(s_random.Next(0, 16777217) / 16777216.0); }
        }

        // Inclusive of both ends.
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        // Min included, max excluded; min when the range is empty.
        public static int Range(int min, int max)
        {
            return max <= min ? min : s_random.Next(min, max);
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 p;
                do
                {
                    p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                }
                while (p.sqrMagnitude > 1f);
                return p;
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                Vector3 p;
                do
                {
                    p = insideUnitSphere;
                }
                while (p.sqrMagnitude < 1e-6f);
                return p.normalized;
            }
        }

        // A uniformly distributed rotation.
        public static Quaternion rotation
        {
            get
            {
                double u1 = s_random.NextDouble(), u2 = s_random.NextDouble() * 2.0 * Math.PI, u3 = s_random.NextDouble() * 2.0 * Math.PI;
                double a = Math.Sqrt(1.0 - u1), b = Math.Sqrt(u1);
                return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
            }
        }
    }
}
