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
        // Time up to which the clip's events have fired.
        private float m_sampled = -1f;
        // Ended by itself with events up to its end not fired yet.
        private bool m_endPending;
        private bool m_deleted;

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
                m_sampled = m_time - 1e-6f;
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
                m_sampled = value - 1e-6f;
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

        // A state in a condition is true while it exists, as Unity's tracked references are; a deleted one
        // (a queued clone that has played) equals null.
        public static implicit operator bool(AnimationState state)
        {
            return (object)state != null && !state.m_deleted;
        }

        public static bool operator ==(AnimationState a, AnimationState b)
        {
            bool aLive = a;
            bool bLive = b;
            return aLive && bLive ? ReferenceEquals(a, b) : aLive == bLive;
        }

        public static bool operator !=(AnimationState a, AnimationState b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return this == other as AnimationState;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        // A copy made by CrossFadeQueued, which Unity deletes once it has played to its end.
        internal bool QueuedClone { get; set; }

        internal bool Deleted
        {
            get { return m_deleted; }
        }

        private float Elapsed
        {
            get { return m_enabled ? m_time + Math.Max(0f, Time.time - m_playStart) * m_speed : m_time; }
        }

        // The clock runs: a Once (or Default) state stops when it reaches its end, as Unity stops it;
        // ClampForever holds, Loop and PingPong go on.
        internal void Settle()
        {
            if (!m_enabled)
            {
                return;
            }
            WrapMode mode = wrapMode;
            if ((mode == WrapMode.Once || mode == WrapMode.Default) && (m_speed >= 0f ? Elapsed >= length : Elapsed <= 0f))
            {
                float sampled = m_sampled;
                Stop();
                m_sampled = sampled;
                m_endPending = true;
                m_deleted = QueuedClone;
            }
        }

        // Adds the clip's events passed since the last call (a looping state passes them every cycle), before
        // a state that plays once is stopped at its end.
        internal void CollectEvents(System.Collections.Generic.List<AnimationEvent> into)
        {
            if (clip == null || !(m_enabled || m_endPending))
            {
                return;
            }
            float now = m_enabled ? Elapsed : length;
            m_endPending = false;
            float len = length;
            WrapMode mode = wrapMode;
            bool cycles = m_enabled && (mode == WrapMode.Loop || mode == WrapMode.PingPong) && len > 0f;
            if (!cycles)
            {
                now = Math.Min(now, len);
            }
            float from = m_sampled;
            m_sampled = now;
            if (now <= from)
            {
                return;
            }
            AnimationEvent[] events = clip.Events;
            int first = cycles ? (int)Math.Floor(Math.Max(from, 0f) / len) : 0;
            int last = cycles ? Math.Min((int)Math.Floor(now / len), first + 100) : 0;
            for (int cycle = first; cycle <= last; cycle++)
            {
                foreach (AnimationEvent evt in events)
                {
                    float at = cycle * len + evt.time;
                    if (at > from && at <= now)
                    {
                        into.Add(evt);
                    }
                }
            }
        }

        // Stopping rewinds, as in Unity.
        internal void Stop()
        {
            m_enabled = false;
            weight = 0f;
            m_time = 0f;
            m_endPending = false;
        }
    }
}
