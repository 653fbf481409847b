using UnityEngine;
using System.Collections;

/// <summary>
/// Mission banner at the bottom of the battle HUD, and the goblin mission mark.
/// </summary>
public class HUDMissionInfo : MonoBehaviour
{
    public GameObject m_GoblinMission;
    public UILabel m_MissionLabel;

    public void SetGoblinMission(bool show)
    {
        m_GoblinMission.SetActiveSafe(show);
    }

    /// <summary>
    /// Shows text for duration seconds after delay.
    /// </summary>
    public void ShowMission(string text, float duration, float delay, bool sound, bool stay = false, bool timed = false)
    {
        // The banner replaces the one shown; the page may have been turned off for the fight's start.
        gameObject.SetActive(true);
        StopAllCoroutines();
        StartCoroutine(_ShowMission(text, duration, delay));
    }

    IEnumerator _ShowMission(string text, float duration, float delay)
    {
        m_MissionLabel.gameObject.SetActive(false);
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }
        m_MissionLabel.text = text;
        m_MissionLabel.gameObject.SetActive(true);
        yield return new WaitForSeconds(duration);
        m_MissionLabel.gameObject.SetActive(false);
    }
}
