using UnityEngine;

/// <summary>
/// Number part of a HUD button, such as the arrows left.
/// </summary>
public class HUDButtonNumber : HUDButtonComponents
{
    private UILabel m_Label;

    public int labelNumber = 0;

    public HUDButtonNumber(UILabel label)
    {
        m_Label = label;
    }

    /// <summary>
    /// Color.clear keeps the label's colour.
    /// </summary>
    public void SetNumber(int number, Color color)
    {
        labelNumber = number;
        m_Label.text = number.ToString();
        if (color != Color.clear)
        {
            m_Label.color = color;
        }
    }

    public override void SetEnable(bool enable)
    {
        base.SetEnable(enable);
        m_Label.gameObject.SetActiveSafe(enable);
    }

    public void SetHide()
    {
        m_Label.gameObject.SetActiveSafe(false);
    }
}
