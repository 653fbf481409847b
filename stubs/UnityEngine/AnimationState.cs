// Stand-in for UnityEngine.AnimationState: one clip's playing state in an Animation.
using System;

namespace UnityEngine
{
    // Serializable so that a cloned Animation gets states of its own.
    [Serializable]
    public class AnimationState
    {
        private readonly Animation m_animation;
        private WrapMode m_wrapMode;

        internal AnimationState(Animation animation, AnimationClip clip, string name)
        {
            m_animation = animation;
            this.clip = clip;
            this.name = name;
            m_wrapMode = clip != null ? clip.wrapMode : WrapMode.Default;
        }

        public AnimationClip clip { get; private set; }

        public string name { get; set; }

        public bool enabled { get; set; }

        public float weight { get; set; }

        public float speed { get; set; } = 1f;

        public float time { get; set; }

        public int layer { get; set; }

        public AnimationBlendMode blendMode { get; set; }

        // The state's own mode, else its Animation's.
        public WrapMode wrapMode
        {
            get { return m_wrapMode != WrapMode.Default || m_animation == null ? m_wrapMode : m_animation.wrapMode; }
            set { m_wrapMode = value; }
        }

        public float length
        {
            get { return clip != null ? clip.length : 0f; }
        }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }

        // A state in a condition is true while it exists, as Unity's tracked references are.
        public static implicit operator bool(AnimationState state)
        {
            return (object)state != null;
        }

        // Stopping rewinds, as in Unity.
        internal void Stop()
        {
            enabled = false;
            weight = 0f;
            time = 0f;
        }
    }
}
