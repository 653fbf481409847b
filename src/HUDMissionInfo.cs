using UnityEngine;

/// <summary>
/// Mission banner at the bottom of the battle HUD, and the goblin mission mark.
/// </summary>
public class HUDMissionInfo : MonoBehaviour
{
    public GameObject m_GoblinMission;

    public void SetGoblinMission(bool show)
    {
        m_GoblinMission.SetActiveSafe(show);
    }

    /// <summary>
    /// Shows text for duration seconds after delay.
    /// </summary>
    public void ShowMission(string text, float duration, float delay, bool sound, bool stay = false, bool timed = false)
    {
        throw new System.NotImplementedException();
    }
}
