/*
 * Animates a number from a start value toward a target over a set time, sending each new value
 * through a callback and then a finished callback. The MonoBehaviour holds a list of timers and
 * advances the active ones by Time.deltaTime every frame. CTimerInt and CTimerFloat share the same
 * logic: the value already passed is folded into m_UsedValue and the rest stays in m_Value.
 * Continue extends a running animation, and the Play helpers clear the list first so only one
 * timer runs.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CValueTimer : MonoBehaviour
{
    List<CTimer> m_listTimer = new List<CTimer>();

    void Update()
    {
        // The loop stops at the smaller of the starting count and the current count. Timers added
        // from a callback wait until the next frame, and a Clear from a callback ends the loop.
        for (int i = 0, vCount = m_listTimer.Count; i < vCount && i < m_listTimer.Count; ++i)
        {
            if (m_listTimer[i].Active)
                m_listTimer[i].Update(Time.deltaTime);
        }
    }

    public void Clear()
    {
        m_listTimer.Clear();
    }

	public CTimerInt AddTimerInt(int v, float seconds, System.Action<int> onChange, System.Action finished)
	{
		CTimerInt vTimer = new CTimerInt(v, seconds, onChange, finished);
		m_listTimer.Add(vTimer);
		return vTimer;
	}

	public CTimerFloat AddTimerFloat(float v, float seconds, System.Action<float> onChange, System.Action finished)
	{
		CTimerFloat vTimer = new CTimerFloat(v, seconds, onChange, finished);
		m_listTimer.Add(vTimer);
		return vTimer;
	}

    /// <summary>
    /// Activates every timer in the list. Timers added by Add* stay idle until this is called.
    /// </summary>
    public void Play()
    {
        for (int i = 0, vCount = m_listTimer.Count; i < vCount; ++i)
        {
            m_listTimer[i].Active = true;
        }
    }

	public CTimerInt PlayTimerInt(int v, float seconds, System.Action<int> onChange, System.Action finished)
	{
		// Clear comes first, so the new timer is the only one this component drives.
		Clear();
		CTimerInt vTimer = AddTimerInt(v, seconds, onChange, finished);
		Play();
		return vTimer;
	}

	public CTimerFloat PlayTimerFloat(float v, float seconds, System.Action<float> onChange, System.Action finished)
	{
		Clear();
		CTimerFloat vTimer = AddTimerFloat(v, seconds, onChange, finished);
		Play();
        return vTimer;
    }

    public class CTimer
	{
		protected float m_fSeconds;
		protected float m_fTimer;
		protected System.Action m_fnFinished;
		protected bool m_bActive;

		public bool Active { get { return m_bActive; } set { m_bActive = value; } }

		public virtual void Update(float seconds) { }
		public virtual void End(bool finished) { }
	}
	public class CTimerInt : CTimer
	{
		int m_UsedValue;
		int m_Value;
		System.Action<int> m_fnTimer;

		int m_OldValue;

		public CTimerInt(int v, float seconds, System.Action<int> timer, System.Action finished)
		{
			m_Value = v;
			m_fSeconds = seconds;
			m_fnTimer = timer;
			m_fnFinished = finished;
		}

		public void Continue(int add)
		{
			m_bActive = true;

			// A change in sign restarts the animation. End(false) reports the current end value
			// without firing finished. The new run then counts from 0 toward add.
			if ((m_Value > 0 && add < 0) || (m_Value < 0 && add > 0))
			{
				End(false);
				m_Value = add;
				m_UsedValue = 0;
				m_OldValue = 0;
			}
			else
			{
				// Folds the part already animated into m_UsedValue and adds the increase to what
				// is left. For example, value 100 over 2s, with Continue(20) at 1s: v = 50, used =
				// 50, value = 70, so the next run goes from 50 to 120 over a fresh 2s.
				int v = m_fSeconds > 0f ? (int)((float)(m_Value) * Mathf.Min(m_fTimer / m_fSeconds, 1f)) : m_Value;
				m_UsedValue += v;
				m_Value -= v;
				m_Value += add;
			}
			m_fTimer = 0f;
		}

		public override void Update(float seconds)
		{
			if (m_bActive)
			{
				m_fTimer += seconds;
				// A zero duration reports the final value on the first active Update and finishes
				// at once.
				if (m_fSeconds == 0f)
				{
					if (m_fnTimer != null)
						m_fnTimer(m_UsedValue + m_Value);
					m_bActive = false;
					if (m_fnFinished != null)
						m_fnFinished();
				}
				else
				{
					// Linear progress, clamped so it never passes m_UsedValue + m_Value in either
					// direction; the cast truncates toward zero.
					int v = m_UsedValue + (int)((float)(m_Value) * m_fTimer / m_fSeconds);
					if (m_Value > 0)
					{
						if (v > m_UsedValue + m_Value)
							v = m_UsedValue + m_Value;
					}
					else
					{
						if (v < m_UsedValue + m_Value)
							v = m_UsedValue + m_Value;
					}

					// A changed value returns early, so the finished callback fires on a later
					// frame in which the value no longer changes. m_OldValue starts at 0, so a
					// value of 0 is never reported here.
					if (v != m_OldValue)
					{
						m_OldValue = v;

						if (m_fnTimer != null)
							m_fnTimer(m_OldValue);
						return;
					}

					if (m_fTimer >= m_fSeconds)
					{
						m_bActive = false;
						if (m_fnFinished != null)
							m_fnFinished();
					}
				}
			}
		}

		/// <summary>
		/// Stops at once and reports the end value; finished fires only when requested.
		/// </summary>
		public override void End(bool finished)
		{
			m_bActive = false;
			if (m_fnTimer != null)
				m_fnTimer(m_UsedValue + m_Value);

			if (finished)
			{
				if (m_fnFinished != null)
					m_fnFinished();
			}
		}
	}
	public class CTimerFloat : CTimer
	{
		float m_UsedValue;
		float m_Value;
		System.Action<float> m_fnTimer;

		float m_OldValue;

		public CTimerFloat(float v, float seconds, System.Action<float> timer, System.Action finished)
		{
			m_Value = v;
			m_fSeconds = seconds;
			m_fnTimer = timer;
			m_fnFinished = finished;
		}

		public void Continue(float add)
		{
			m_bActive = true;

			// Same restart-on-sign-change rule as the integer timer, without truncation.
			if ((m_Value > 0 && add < 0) || (m_Value < 0 && add > 0))
			{
				End(false);
				m_Value = add;
				m_UsedValue = 0;
				m_OldValue = 0;
			}
			else
			{
				float v = m_fSeconds > 0f ? (float)(m_Value) * Mathf.Min(m_fTimer / m_fSeconds, 1f) : m_Value;
				m_UsedValue += v;
				m_Value -= v;
				m_Value += add;
			}
			m_fTimer = 0f;
		}

		public override void Update(float seconds)
		{
			if (m_bActive)
			{
				m_fTimer += seconds;
				if (m_fSeconds == 0f)
				{
					if (m_fnTimer != null)
						m_fnTimer(m_UsedValue + m_Value);
					m_bActive = false;
					if (m_fnFinished != null)
						m_fnFinished();
				}
				else
				{
					float v = m_UsedValue + (float)(m_Value) * m_fTimer / m_fSeconds;
					if (m_Value > 0)
					{
						if (v > m_UsedValue + m_Value)
							v = m_UsedValue + m_Value;
					}
					else
					{
						if (v < m_UsedValue + m_Value)
							v = m_UsedValue + m_Value;
					}

					// Exact float comparison: any change in progress counts as a new value, so
					// finished waits until the value is clamped at its end.
					if (v != m_OldValue)
					{
						m_OldValue = v;

						if (m_fnTimer != null)
							m_fnTimer(m_OldValue);
						return;
					}

					if (m_fTimer >= m_fSeconds)
					{
						m_bActive = false;
						if (m_fnFinished != null)
							m_fnFinished();
					}
				}
			}
		}

		public override void End(bool finished)
		{
			m_bActive = false;
			if (m_fnTimer != null)
				m_fnTimer(m_UsedValue + m_Value);

			if (finished)
			{
				if (m_fnFinished != null)
					m_fnFinished();
			}
		}
	}
}
