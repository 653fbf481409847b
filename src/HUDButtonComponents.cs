using System.Collections.Generic;

/// <summary>
/// One part of a HUD button (enabling state, cooldown, number). Its actions run every frame of
/// the button while the part is enabled or visible.
/// </summary>
public class HUDButtonComponents
{
    private bool m_bEnable = false;
    private bool m_bVisable = true;
    private List<System.Action> m_Actions = new List<System.Action>();

    public bool Enable
    {
        get { return m_bEnable; }
    }

    public bool Visable
    {
        get { return m_bVisable; }
    }

    public virtual void SetEnable(bool enable)
    {
        m_bEnable = enable;
    }

    public virtual void SetVisable(bool visable)
    {
        m_bVisable = visable;
    }

    public void AddAction(System.Action action)
    {
        m_Actions.Add(action);
    }

    public void RunActions()
    {
        for (int i = 0, imax = m_Actions.Count; i < imax; i++)
        {
            m_Actions[i]();
        }
    }

    public void ClearActions()
    {
        m_Actions.Clear();
    }
}
