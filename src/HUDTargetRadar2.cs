using UnityEngine;

/// <summary>
/// Radar arrow of a character or chest at the screen edge while it is off screen. HUDScreen
/// gives it its sprite.
/// </summary>
public class HUDTargetRadar2 : MonoBehaviour
{
    private HUDScreen m_HUDScreen = null;
    private bool m_bTurnOn = false;

    public bool isTurnOn
    {
        get { return m_bTurnOn; }
    }

    public void SetHUDScreen(HUDScreen hudScreen)
    {
        m_HUDScreen = hudScreen;
    }

    public void ToggleRadar(bool turnOn)
    {
        m_bTurnOn = turnOn;
        if (!turnOn)
        {
            Disable();
        }
    }

    /// <summary>
    /// Hides the radar sprite.
    /// </summary>
    public void Disable()
    {
        throw new System.NotImplementedException();
    }
}
