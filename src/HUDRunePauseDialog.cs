using UnityEngine;

/// <summary>
/// Pause dialog of rune battles: back, option and quit buttons whose actions the level option
/// hands in. Continue works as back.
/// </summary>
public class HUDRunePauseDialog : MonoBehaviour, IDialog
{
    public UIButton BackBtn;
    public UIButton OptionBtn;
    public UIButton QuitBtn;

    private System.Action m_fnBack = null;

    public void SetBackBtnClick(System.Action onClick)
    {
        m_fnBack = onClick;
        BackBtn.onClick.Add(new EventDelegate(() => onClick()));
    }

    public void SetOptionBtnClick(System.Action onClick)
    {
        OptionBtn.onClick.Add(new EventDelegate(() => onClick()));
    }

    public void SetQuitBtnClick(System.Action onClick)
    {
        QuitBtn.onClick.Add(new EventDelegate(() => onClick()));
    }

    public void OnContinueClick()
    {
        if (m_fnBack != null)
        {
            m_fnBack();
        }
    }
}
