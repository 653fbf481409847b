using UnityEngine;

/// <summary>
/// Cooldown part of a HUD button: the seconds left on a label and the part already run on a
/// slider over the button's icon.
/// </summary>
public class HUDButtonCD : HUDButtonComponents
{
    private UISlider m_Slider;
    private UILabel m_Label;

    public HUDButtonCD(UISlider slider, UILabel label)
    {
        m_Slider = slider;
        m_Label = label;
        SetEnable(true);
    }

    /// <summary>
    /// seconds is shown on the label; fill (0 to 1) is how much of the cooldown has run.
    /// </summary>
    public void SetCD(int seconds, float fill)
    {
        if (m_Label != null)
        {
            m_Label.gameObject.SetActiveSafe(true);
            m_Label.text = seconds.ToString();
        }
        if (m_Slider != null)
        {
            m_Slider.value = fill;
        }
    }

    public void ResetCD()
    {
        if (m_Label != null)
        {
            m_Label.gameObject.SetActiveSafe(false);
        }
        if (m_Slider != null)
        {
            m_Slider.value = 1f;
        }
    }
}
