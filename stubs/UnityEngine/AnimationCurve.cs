// Stand-in for UnityEngine.AnimationCurve: a curve of (time, value) keys; only its time span is used here.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keys here are bare (time, value) pairs with no tangents, and unlike Unity nothing evaluates
    /// them.
    /// </summary>
    public class AnimationCurve
    {
        private readonly List<Vector2> m_keys = new List<Vector2>();

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            AnimationCurve curve = new AnimationCurve();
            curve.m_keys.Add(new Vector2(timeStart, valueStart));
            curve.m_keys.Add(new Vector2(timeEnd, valueEnd));
            return curve;
        }

        internal float EndTime
        {
            get
            {
                float end = 0f;
                foreach (Vector2 key in m_keys)
                {
                    end = Mathf.Max(end, key.x);
                }
                return end;
            }
        }
    }
}
