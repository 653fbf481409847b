/*
 * Counts a UILabel from one integer to another over a duration, calling an optional callback once
 * the end value is shown.
 */
using UnityEngine;
using System;

public class UINumberAnimation : MonoBehaviour {

    private int m_StartNumber;
    private int m_EndNumber;
    private float m_Duration;
    private float m_fTimeStamp;
    private UILabel m_uiLabel;
    private Action m_fnOnFinish;

    public void Play(int start, int end, float dur, Action onFinish = null) {
        m_StartNumber   = start;
        m_EndNumber     = end;
        m_Duration      = dur;
        m_fTimeStamp    = 0.0f;
        m_fnOnFinish    = onFinish;
        m_uiLabel = gameObject.GetComponent<UILabel>();

        // A zero or negative duration shows the end value and calls the callback at once; Update
        // then ignores the animation.
        if (m_Duration <= 0.0f) {
            if (m_uiLabel != null) {
                m_uiLabel.text = m_EndNumber.ToString();
            }
            if (m_fnOnFinish != null) {
                m_fnOnFinish();
                m_fnOnFinish = null;
            }
        }
    }

    /// <summary>
    /// Jumps to the end value and drops the callback, so it never runs for this animation.
    /// </summary>
    public void Skip(int end) {
        m_EndNumber = end;
        m_fTimeStamp = m_Duration;
        m_uiLabel = gameObject.GetComponent<UILabel>();
        m_uiLabel.text = end.ToString();
        m_fnOnFinish = null;
    }
	
    void Update () {
        if (!m_uiLabel) {
            return;
        }
        if (m_Duration <= 0.0f) {
            return;
        }
        if (m_fTimeStamp < m_Duration) {
            m_fTimeStamp += Time.deltaTime;
            int value = 0;
            // Linear interpolation: from 100 to 200 over 1 second, after 0.25 seconds the label
            // reads 100 + (int)(100 * 0.25 / 1) = 125.
            value = m_StartNumber + (int)((m_EndNumber - m_StartNumber) * m_fTimeStamp / m_Duration);
            m_uiLabel.text = value.ToString();
        } else {
            m_uiLabel.text = m_EndNumber.ToString();
            // The callback is cleared after it runs, so it fires once even though later frames
            // keep taking this branch.
            if (m_fnOnFinish != null) {
                m_fnOnFinish();
                m_fnOnFinish = null;
            }
        }
    }
    
    private void OnDestroy() {
        m_uiLabel = null;
    }
}
