// Stand-in for UnityEngine.ParticleSystem: keeps its settings and whether it plays; no particle is made or drawn.
// A system that was never told plays when its object is active and playOnAwake is set, as it would from Awake.

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private bool m_told;
        private bool m_playing;
        private bool m_paused;
        private float m_startTime;
        private float m_pausedElapsed;

        public float duration { get; set; } = 5f;

        public bool loop { get; set; } = true;

        public bool playOnAwake { get; set; } = true;

        public float startDelay { get; set; }

        public float startLifetime { get; set; } = 5f;

        public int maxParticles { get; set; } = 1000;

        public float playbackSpeed { get; set; } = 1f;

        public bool enableEmission { get; set; } = true;

        // Seconds of the system's own time since it started.
        private float Elapsed
        {
            get { return m_playing && !m_paused ? (Time.time - m_startTime) * playbackSpeed : m_pausedElapsed; }
        }

        // A looping system plays until stopped; a one-shot until its last particle would have died.
        public bool isPlaying
        {
            get
            {
                if (!m_told)
                {
                    return playOnAwake && gameObject.activeInHierarchy;
                }
                return m_playing && !m_paused && (loop || Elapsed < startDelay + duration + startLifetime);
            }
        }

        public void Play()
        {
            Play(true);
        }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.DoPlay();
            }
        }

        public void Stop()
        {
            Stop(true);
        }

        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.m_told = true;
                ps.m_playing = false;
                ps.m_paused = false;
                ps.m_pausedElapsed = 0f;
            }
        }

        public void Clear(bool withChildren)
        {
        }

        // Moves the system's time forward by t (from zero when restart) and leaves it paused there, as Unity does.
        public void Simulate(float t, bool withChildren, bool restart)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                float elapsed = restart ? 0f : ps.Elapsed;
                ps.m_told = true;
                ps.m_playing = true;
                ps.m_paused = true;
                ps.m_pausedElapsed = elapsed + t;
            }
        }

        private void DoPlay()
        {
            float elapsed = m_told && m_playing ? Elapsed : 0f;
            if (m_told && m_playing && !loop && elapsed >= startDelay + duration + startLifetime)
            {
                elapsed = 0f;
            }
            m_told = true;
            m_playing = true;
            m_paused = false;
            m_startTime = Time.time - elapsed / (playbackSpeed != 0f ? playbackSpeed : 1f);
        }

        private ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new ParticleSystem[] { this };
        }
    }
}
