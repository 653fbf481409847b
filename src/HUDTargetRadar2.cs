using UnityEngine;

/// <summary>
/// Radar arrow of a character or chest at the screen edge while it is off screen. HUDScreen
/// gives it its sprite.
/// </summary>
public class HUDTargetRadar2 : MonoBehaviour
{
    private HUDScreen m_HUDScreen = null;

    /// <summary>
    /// The arrow HUDScreen made for it.
    /// </summary>
    public GameObject radarSprite;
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
        if (radarSprite != null)
            radarSprite.SetActive(false);
    }
}
