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
        private bool m_enabled;
        private float m_speed = 1f;
        private float m_time;
        // Game time when m_time was last taken.
        private float m_playStart;

        internal AnimationState(Animation animation, AnimationClip clip, string name)
        {
            m_animation = animation;
            this.clip = clip;
            this.name = name;
            m_wrapMode = clip != null ? clip.wrapMode : WrapMode.Default;
        }

        public AnimationClip clip { get; private set; }

        public string name { get; set; }

        // Playing; a state that plays once stops by itself when its time has passed its length.
        public bool enabled
        {
            get
            {
                Settle();
                return m_enabled;
            }
            set
            {
                if (value == m_enabled)
                {
                    return;
                }
                m_time = Elapsed;
                m_playStart = Time.time;
                m_enabled = value;
            }
        }

        public float weight { get; set; }

        public float speed
        {
            get { return m_speed; }
            set
            {
                m_time = Elapsed;
                m_playStart = Time.time;
                m_speed = value;
            }
        }

        // Seconds into the clip; it runs on with the game clock (times speed) while the state plays.
        public float time
        {
            get
            {
                Settle();
                return Elapsed;
            }
            set
            {
                m_time = value;
                m_playStart = Time.time;
            }
        }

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

        private float Elapsed
        {
            get { return m_enabled ? m_time + Math.Max(0f, Time.time - m_playStart) * m_speed : m_time; }
        }

        // Nothing is animated, but the clock runs: a Once (or Default) state stops when it reaches its end,
        // as Unity stops it; ClampForever holds, Loop and PingPong go on.
        private void Settle()
        {
            if (!m_enabled)
            {
                return;
            }
            WrapMode mode = wrapMode;
            if ((mode == WrapMode.Once || mode == WrapMode.Default) && (m_speed >= 0f ? Elapsed >= length : Elapsed <= 0f))
            {
                Stop();
            }
        }

        // Stopping rewinds, as in Unity.
        internal void Stop()
        {
            m_enabled = false;
            weight = 0f;
            m_time = 0f;
        }
    }
}
