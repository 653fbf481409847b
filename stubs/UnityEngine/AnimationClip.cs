// Stand-in for UnityEngine.AnimationClip: a clip's length, wrap mode and events; its curves only give it length.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        private readonly List<AnimationEvent> m_events = new List<AnimationEvent>();
        private float m_length;

        public AnimationClip()
        {
            name = string.Empty;
        }

        public float length
        {
            get { return m_length; }
        }

        public WrapMode wrapMode { get; set; } = WrapMode.Default;

        internal AnimationEvent[] Events
        {
            get { return m_events.ToArray(); }
        }

        public void AddEvent(AnimationEvent evt)
        {
            m_events.Add(evt);
        }

        // The clip lasts as long as its longest curve.
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            if (curve != null)
            {
                m_length = Mathf.Max(m_length, curve.EndTime);
            }
        }
    }
}
