using UnityEngine;

/// <summary>
/// A room's thunder effect: strikes now and then, can be paused, or struck once on demand.
/// </summary>
public class ThunderController : MonoBehaviour
{
    /// <summary>
    /// Seconds between two strikes.
    /// </summary>
    public float Interval = 8f;

    bool m_bPause;
    float m_fNextStrike;

    public void SetPause(bool pause)
    {
        m_bPause = pause;
    }

    /// <summary>
    /// The thunder strikes now (its effects play), and next after its interval.
    /// </summary>
    public void DoOnce()
    {
        ParticleSystem[] strikes = GetComponentsInChildren<ParticleSystem>(true);
        for (int i = 0; i < strikes.Length; i++)
        {
            strikes[i].Play();
        }
        m_fNextStrike = Time.time + Interval;
    }

    void Update()
    {
        if (!m_bPause && Time.time >= m_fNextStrike)
        {
            DoOnce();
        }
    }
}
